/*
 * Inflates and floats an object after Activate adds a gravity-free Rigidbody; Update then scales
 * it to four times its size over one second along PopCurve.
 */
using UnityEngine;

public class BalloonTrap : MonoBehaviour {

    private bool Gonfle;
    private float OriginalScale;
    private float Pop;
    public AnimationCurve PopCurve;

    private Rigidbody bod;

    void Start()
    {
        OriginalScale = transform.localScale.x;
    }

    void Update()
    {
        if (Gonfle)
        {
            if (Pop < 1)
            {
                Pop = Mathf.Min(1, Pop + Time.deltaTime);
                transform.localScale = Vector3.one * Mathf.Lerp(OriginalScale, OriginalScale * 4, PopCurve.Evaluate(Pop));

            }

            // Vertical speed is held at 2 while horizontal speed and spin are damped each frame,
            // so the damping depends on frame rate.
            bod.velocity = new Vector3(bod.velocity.x * 0.8f, 2, bod.velocity.z * 0.8f);
            bod.angularVelocity = bod.angularVelocity * 0.97f;

        }
    }

    public void Activate()
    {
        Gonfle = true;
        bod = gameObject.AddComponent<Rigidbody>();
        bod.useGravity = false;
        bod.isKinematic = false;
        bod.interpolation = RigidbodyInterpolation.Extrapolate;

    }
}
