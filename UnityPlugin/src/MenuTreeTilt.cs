/*
 * Sways the object around its starting rotation with small sine and cosine tilts. Phases and X
 * speed are seeded from world position, so neighbouring objects move out of step.
 */
using UnityEngine;

public class MenuTreeTilt : MonoBehaviour {

    Quaternion originalRotation;
    float XAngle;
    float YAngle;

    // Use this for initialization
    void Start () {
        originalRotation = transform.rotation;
        XAngle = transform.position.x * 13 % 2;
        YAngle = transform.position.z * 27 % 2;
	}
	
	// Update is called once per frame
	void Update () {
        XAngle += Time.deltaTime * (3 + Mathf.Abs(transform.position.x * 3) % 3) * 0.4f;
        YAngle += Time.deltaTime * (4.7f / 2);
        // Tilt stays within 0.6 degrees about X and 1.5 about Z, applied in world axes before the
        // original rotation.
        transform.rotation = Quaternion.Euler(Vector3.right * 0.6f * Mathf.Sin(XAngle) + Vector3.forward * 1.5f * Mathf.Cos(YAngle)) * originalRotation;
    }
}
