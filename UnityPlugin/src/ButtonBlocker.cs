/*
 * Opens a glass guard once its linked device is not lit, or when K is pressed, but no sooner than
 * two seconds after start. Update latches Opened and starts a coroutine that plays a short camera
 * cutscene. The coroutine then swings the glass 90 degrees along OpenCurve over about 1.25 s,
 * while widening the NavMesh obstacle toward a width of 1.5 centred at x = 1.0.
 */
using UnityEngine;
using System.Collections;

public class ButtonBlocker : MonoBehaviour
{
	public AnimationCurve OpenCurve;

	bool Opened;
	float TimeWait;

	public Transform[] CamPointOpen;

	public Device myDevice;

	public Transform Glass;

	Vector3 navSize;

	Vector3 navCenter;

	public NavMeshObstacle obstacle;

	// Use this for initialization
	void Start ()
	{
		navSize = obstacle.size;
		navCenter = obstacle.center;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// TimeWait caps at 2, so the delay counts only from the start, and Opened makes the
		// opening run only once.
		TimeWait = Mathf.Min (2.0f, TimeWait + Time.deltaTime);
		if ((!myDevice.Lit || Input.GetKeyDown (KeyCode.K))) {
			if (TimeWait >= 2.0f && !Opened) {
				Opened = true;
				StartCoroutine (OpenProtection ());
			}
		}
	}

	IEnumerator OpenProtection ()
	{
		float open = 0;

		AnarCam.instance.PlayMiniCutscene (CamPointOpen, CutSceneTrigger.CutsceneSkippableMode.Skippable, true, false);

		yield return new WaitForSeconds (0.5f);
		while (open < 1.0f) {
			open = Mathf.Min (1.0f, open + Time.deltaTime * 0.8f);
			Glass.localRotation = Quaternion.Euler (-Vector3.up * OpenCurve.Evaluate (open) * -90.0f);
			obstacle.size = new Vector3 (Mathf.Lerp (navSize.x, 1.5f, open), navSize.y, navSize.z);
			obstacle.center = new Vector3 (Mathf.Lerp (navCenter.x, 1.0f, open), navCenter.y, navCenter.z);
			yield return null;
		}
		yield return new WaitForSeconds (0.8f);
	}
}
