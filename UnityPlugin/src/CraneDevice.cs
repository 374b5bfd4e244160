/*
 * Runs a rotating crane whose hook carries a physics prop. While its Device is lit, the rotator
 * yaws, sparkles play and a looping sound fades with distance from the rioters' mean point. Start
 * welds the first rigidbody found just under the hooked body to a FixedJoint. DetachHook swaps in
 * the cut base, after which Update collapses the cable points one by one, then hides the cable and
 * releases the hook's body. In edit mode it can draw a debug circle.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CraneDevice : MonoBehaviour
{
    public float rotationSpeed = 10;
    private Device device;
    private SpringJoint hookJoint;
    private FixedJoint fixedJoint;
    private ParticleSystem partSparkles, partDestroyed;
    public GameObject craneRotator;
    public GameObject signRotation;
    public GameObject cutBase;
    public GameObject cutBaseCut;
    public Transform[] cablePoints;
    LineRenderer cableRenderer;
    float actTimeAnimCable;
    float actTimeAnimCablePoint;
    public float timeAnimCable = 10;
    float timeAnimCablePoint = 1;
    int animCableIndex = 0;
    public bool activateDebugRadius = false;
    public bool canDetach = true;
    bool detached;
    bool cableAnimationEnded;

    public float timeInvertRotation = 0;
    public float actTimeInvertRotation = 0;

    AudioSource mySound;
    float VolSound;

	void Start () 
    {
        if (Application.isPlaying)
        {
            mySound = this.GetComponent<AudioSource>();
            partSparkles = transform.FindChild("PE - Sparkles").GetComponent<ParticleSystem>();
            partDestroyed = transform.FindChild("PE - CutableDestroyed").GetComponent<ParticleSystem>();
            hookJoint = GetComponentInChildren<SpringJoint>();
            device = GetComponent<Device>();
            cableRenderer = GetComponent<LineRenderer>();
            fixedJoint = GetComponentInChildren<FixedJoint>();
            cutBaseCut.SetActive(false);
            if (hookJoint.connectedBody)
                hookJoint.connectedBody.interpolation = RigidbodyInterpolation.Interpolate;

            if (rotationSpeed > 0)
                signRotation.transform.localScale = new Vector3(-1, 1, 1);

            // Splits the total cable animation evenly across the points, e.g. 10 s over 5 points
            // gives 2 s per point.
            timeAnimCablePoint = timeAnimCable / cablePoints.Length;

            UpdateCable();

            // Raycast to find the physic prop below
            if (!hookJoint.connectedBody)
                return;
            // Casts one unit straight down from half a unit above the hooked body and skips the
            // FixedJoint's own object, so only a prop resting right under the hook gets welded.
            Ray downard = new Ray(hookJoint.connectedBody.transform.position + Vector3.up * 0.5f, -Vector3.up);
            RaycastHit[] hits = Physics.RaycastAll(downard, 1);
            foreach (RaycastHit hit in hits)
            {
                if (hit.rigidbody != null && hit.transform != fixedJoint.transform)
                {
                    fixedJoint.connectedBody = hit.rigidbody;
                    fixedJoint.connectedBody.interpolation = RigidbodyInterpolation.Interpolate;

                    if (fixedJoint.connectedBody.GetComponent<Props>())
                        fixedJoint.connectedBody.GetComponent<Props>().thrown = true;
                    break;
                }
            }
        }
	}
	
	void Update () 
    {
        if (Application.isPlaying)
        {
            if (detached && !cableAnimationEnded)
            {
                actTimeAnimCable += Time.deltaTime;
                actTimeAnimCablePoint += Time.deltaTime;

                // Every timeAnimCablePoint seconds one more point joins the collapse, and the
                // per-point timer restarts.
                if (actTimeAnimCablePoint > timeAnimCablePoint)
                {
                    actTimeAnimCablePoint = 0;
                    animCableIndex++;
                }

                int i = 0;
                foreach (Transform point in cablePoints)
                {
                    // Each point up to the current index slides toward its successor; the last
                    // point has no successor and stays put, so the cable shrinks toward its end.
                    if (i <= animCableIndex && i + 1 < cablePoints.Length)
                        point.transform.position = Vector3.Lerp(point.transform.position, cablePoints[i + 1].transform.position, actTimeAnimCablePoint / timeAnimCablePoint);
                    i++;
                }

                // Once the whole duration has passed, the cable is hidden, a carried WreckingBall
                // loses its effect and the hook lets go of its body.
                if (actTimeAnimCable > timeAnimCable)
                {
                    cableRenderer.enabled = false;
                    cableAnimationEnded = true;

                    if (fixedJoint && fixedJoint.connectedBody && fixedJoint.connectedBody.GetComponent<WreckingBall>())
                        fixedJoint.connectedBody.GetComponent<WreckingBall>().hasEffect = false;
                    hookJoint.connectedBody = null;
                }
            }

            if (device.Lit)
            {
                // The factor is 1 within 10 units of the rioters' mean point and falls linearly to
                // 0 at 50 units, e.g. 30 units gives (40 - 20) / 40 = 0.5, played at volume 0.3.
                float newVolSound = Mathf.Clamp01((40 - Mathf.Max(Vector3.Distance(this.transform.position, PlayerController.meanPointRioters) - 10, 0)) / 40);
                if (newVolSound != 0 && VolSound == 0)
                {
                    mySound.Play();
                }
                VolSound = newVolSound;
                mySound.volume = VolSound * 0.6f;

                craneRotator.transform.rotation = Quaternion.Euler(craneRotator.transform.rotation.eulerAngles + new Vector3(0, rotationSpeed * Time.deltaTime, 0));

                // A non-zero timeInvertRotation reverses the spin each time that many seconds
                // pass.
                if (timeInvertRotation != 0)
                {
                    actTimeInvertRotation += Time.deltaTime;
                    if (actTimeInvertRotation > timeInvertRotation)
                    {
                        actTimeInvertRotation = 0;
                        rotationSpeed *= -1;
                    }
                }

                if (!partSparkles.isPlaying)
                    partSparkles.Play();
            }
            else if (VolSound != 0)
            {
                // Runs once when the device goes dark while sound was audible: it stops the loop,
                // plays the release cue only if the rioters are within 30 units, and stops the
                // sparkles.
                VolSound = 0;
                mySound.Stop();
                if (Vector3.Distance(this.transform.position, PlayerController.meanPointRioters) < 30)
                    Sound.Manager.CraneRelease.Play();
                partSparkles.Stop();
            }

            if (!cableAnimationEnded)
                UpdateCable();
        }
        else if (activateDebugRadius)
        {
            float radius = 10;
            Vector3 origin = new Vector3(this.transform.position.x, Mathf.Max(0.1f, this.transform.position.y), this.transform.position.z);
            // Ten 36-degree segments of radius 10 close the circle; y is kept at no lower than
            // 0.1.
            for (int i = 0; i < 10; ++i)
                Debug.DrawLine(origin + Quaternion.Euler(Vector3.up * i * 36) * Vector3.right * radius, origin + Quaternion.Euler(Vector3.up * (i + 1) * 36) * Vector3.right * radius, new Color(1, 1, 1, 0.5f));
        }
	}

    public void DetachHook()
    {
        // Works once, and only when canDetach is set; the detached flag hands the cable animation
        // over to Update.
        if (canDetach && !detached)
        {
            cutBase.SetActive(false);
            cutBaseCut.SetActive(true);
            detached = true;
            AnarCam.instance.Shake(0.5f, 0.8f);
            partDestroyed.Play();
        }
    }

    /// <summary>
    /// Copies each cable point into the matching LineRenderer slot, so the renderer needs at least
    /// as many positions as there are points.
    /// </summary>
    void UpdateCable()
    {
        int i = 0;
        foreach (Transform point in cablePoints)
        {
            cableRenderer.SetPosition(i, point.transform.position);
            i++;
        }
    }
}
