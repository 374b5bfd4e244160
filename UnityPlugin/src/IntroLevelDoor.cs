/*
 * Opens the door once enough rioters are active: it plays a sound and an optional cutscene, then
 * eases its two parts 1.08 units apart over one second.
 */
using UnityEngine;

public class IntroLevelDoor : MonoBehaviour
{
	public Transform[] Parts;

	public Transform camPoint;

	private float opening;

	private bool active = true;

	public int RioterToOpen = 4;

	private void Start()
	{
	}

	private void Update()
	{
		if (active)
		{
			if (PlayerController.nbActiveRioters >= RioterToOpen)
			{
				active = false;
				Sound.Manager.BarrackOpen.Play();

				if (camPoint)
				{
					AnarCam.instance.PlayMiniCutscene(camPoint, false);
				}
			}
		}
		else if (opening < 1f)
		{
			opening = Mathf.Min(1f, opening + Time.deltaTime);
			float t = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f).Evaluate(opening);
			Parts[0].localPosition = -Vector3.forward * 1.08f * t;
			Parts[1].localPosition = Vector3.forward * 1.08f * t;
		}
	}
}
