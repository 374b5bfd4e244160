/*
 * Hides an object below a trapdoor and, when opened, slides the two door halves apart and raises
 * the object. While it is hidden, the object is untagged so auto-aim skips it, and it gets the
 * "AutoAimable" tag back only once it has fully risen.
 */
using System.Collections;
using UnityEngine;

public class TrapDoor : MonoBehaviour
{
	public GameObject doorOne;

	public GameObject doorTwo;

	public GameObject objectHidden;

	public bool open;

	private bool autoAimableDeactivated;

	public bool activateAutoAimable = true;

	public float objectDepth = 1.7f;

	private void Start()
	{
		// Sinks the object by objectDepth; the rise in the coroutine moves it back by the same
		// amount.
		objectHidden.transform.position -= Vector3.up * objectDepth;
	}

	public void Update()
	{
		// Untags the object on the first frame it is enabled, so it is not auto-aimable
		// until the door opens and it has risen.
		if (activateAutoAimable && !autoAimableDeactivated)
		{
			objectHidden.tag = "Untagged";
			autoAimableDeactivated = true;
		}
	}

	public void OpenTrapDoor()
	{
		StartCoroutine(OpenTrapDoorRoutine());
	}

	private IEnumerator OpenTrapDoorRoutine()
	{
		// Setting open first makes later calls do nothing, even while the first animation is still
		// running.
		if (!open)
		{
			open = true;
			Sound.Manager.BarrackOpen.Play();
			float actTimeAnim = 0f;
			float timeAnim = 2f;
			Vector3 doorOneStartPosition = doorOne.transform.position;
			Vector3 doorTwoStartPosition = doorTwo.transform.position;
			// The halves slide 1.7 units in opposite directions along their own up axes.
			Vector3 doorOneEndPosition = doorOne.transform.position + doorOne.transform.up * -1.7f;
			Vector3 doorTwoEndPosition = doorTwo.transform.position + doorTwo.transform.up * 1.7f;
			while (actTimeAnim < timeAnim)
			{
				actTimeAnim += Time.deltaTime;
				// actTimeAnim can overshoot timeAnim on the last frame, but Vector3.Lerp clamps
				// its factor, so each door stops exactly at its end point.
				doorOne.transform.position = Vector3.Lerp(doorOneStartPosition, doorOneEndPosition, actTimeAnim / timeAnim);
				doorTwo.transform.position = Vector3.Lerp(doorTwoStartPosition, doorTwoEndPosition, actTimeAnim / timeAnim);
				yield return null;
			}
			actTimeAnim = 0f;
			timeAnim = 0.7f;
			// Runs only after the doors finish: the object rises objectDepth in 0.7 s.
			Vector3 objectBasePosition = objectHidden.transform.position;
			Vector3 objectEndPosition = objectHidden.transform.position + Vector3.up * objectDepth;
			while (actTimeAnim < timeAnim)
			{
				actTimeAnim += Time.deltaTime;
				objectHidden.transform.position = Vector3.Lerp(objectBasePosition, objectEndPosition, actTimeAnim / timeAnim);
				yield return null;
			}
			if (activateAutoAimable)
			{
				objectHidden.tag = "AutoAimable";
			}
		}
	}
}
