/*
 * Turns each listed object from its current local rotation to its endRotation over timeAnimation
 * seconds, shaped by animationCurve. The motion starts once when a CuteRioter enters the trigger,
 * or whenever Play is called.
 */
using UnityEngine;

[System.Serializable]
public class RotatedElement
{
	public GameObject rotatedObject;
	[HideInInspector]
	public Vector3 baseRotation;
	public Vector3 endRotation;
}



public class RotatorTrigger : MonoBehaviour
{
	public AnimationCurve animationCurve;
	public float timeAnimation=2f;
	public bool played=false;
	public RotatedElement[] rotatedElements;
	float actTimeAnimation;
	public bool ironGateSound=false;
	public bool SetAsIfMonkeyWasSaved;

	void Start () 
	{
		// Starting at timeAnimation keeps Update idle until Play resets the timer to 0.
		actTimeAnimation=timeAnimation;

	}


	public void OnTriggerEnter(Collider other)
	{
		if(!played && other.GetComponent<CuteRioter>())
		{
			Play();
		}
	}

	void Update () 
	{
		if(actTimeAnimation<timeAnimation)
		{
			actTimeAnimation+=Time.deltaTime;
			foreach (var rotEl in rotatedElements) 
			{
				
				// Time is advanced before evaluating, so the last frame uses a ratio at or past 1.
				rotEl.rotatedObject.transform.localRotation=Quaternion.Lerp(Quaternion.Euler(rotEl.baseRotation), Quaternion.Euler( rotEl.endRotation),animationCurve.Evaluate(actTimeAnimation/timeAnimation));
			}
		}

	}

	public void Play()
	{
		if(SetAsIfMonkeyWasSaved)
		{
			SaveLoad.SetInt("MonkeySaved",1);
		}

		foreach (RotatedElement rotEl in rotatedElements) 
		{
			// Recording the current pose as the start lets Play restart from wherever each object
			// is; Play itself does not check played.
			rotEl.baseRotation=rotEl.rotatedObject.transform.localRotation.eulerAngles;
		}

		if(ironGateSound){Sound.Manager.IronGate.Play();}
		played=true;
		actTimeAnimation=0;
	}
}
