/*
 * Animates one cutscene prop each frame according to its chosen behaviour: pop-in text bubbles,
 * wobbling and squashing laugh or fire shapes, and steady or bouncing rotations. Start seeds
 * random phase angles so copies do not move in step, and stores the base scale that the scaling
 * behaviours multiply.
 */
using UnityEngine;

public class Script_CutsceneElement : MonoBehaviour
{
	private float angle1;
	private float angle2;
	public CutsceneBehaviour behaviour;
	public float Parameter1;
	
	public AnimationCurve BubbleAngle;
	public AnimationCurve BubblePop;
	
	
	private float BubbleLife;
	private float BubbleAppear;
	
	private Vector3 StartScale;
	private float startscaler; 
	
	void Start()
	{
		angle1 = Random.Range(0f,360f);
		angle2 = Random.Range(0f,360f);
		if (behaviour == CutsceneBehaviour.Textbubble)
		{
			StartScale = transform.localScale;
			transform.localScale = Vector3.zero;
		}
		
		if(behaviour == CutsceneBehaviour.Fire || behaviour == CutsceneBehaviour.Laugh)
		{
			// Only Fire and Laugh read startscaler; other behaviours leave it at 0.
			startscaler = transform.localScale.y;
		}
	}
	
	void Update()
	{
		if (behaviour == CutsceneBehaviour.Textbubble)
		{
			BubbleLife += Time.deltaTime;
			// Parameter1 is the delay in seconds before the bubble appears; BubbleAppear then
			// climbs from 0 to 1 over one second and drives both curves.
			if(BubbleLife >= Parameter1)
			{
				BubbleAppear = Mathf.Min (1f, BubbleAppear+Time.deltaTime);
				transform.localScale = BubblePop.Evaluate(BubbleAppear)*StartScale;
				// The angle curve is scaled to degrees around z, so a curve value of 0.5 tilts the
				// bubble 15 degrees while its current y rotation is kept.
				transform.localRotation = Quaternion.Euler(new Vector3(0, transform.localRotation.eulerAngles.y, BubbleAngle.Evaluate(BubbleAppear)*30));
			}
		}
		
		if (behaviour == CutsceneBehaviour.Laugh)
		{
			angle1 = (angle1 + Time.deltaTime*150)%360;
			angle2 = (angle2 + Time.deltaTime*1100)%360;
            transform.localRotation = Quaternion.Euler(new Vector3(-90f + Mathf.Sin(angle1 * Mathf.Deg2Rad) * 10f, 90, 90));
			float bend = Mathf.Sin(angle2*Mathf.Deg2Rad) * 0.03f;
            // bend swings ±0.03 at 1100 degrees per second, squashing x against z, and the sign of
            // the x scale is kept so a mirrored prop stays mirrored.
            transform.localScale = new Vector3(((1f-bend)) * Mathf.Sign(transform.localScale.x), 1, (1f+bend))*startscaler;
		}
		if (behaviour == CutsceneBehaviour.Fire)
		{
			angle2 = (angle2 + Time.deltaTime*1100)%360;
			float bend = Mathf.Sin(angle2*Mathf.Deg2Rad) * 0.1f;
			transform.localScale = new Vector3(1f-bend, 1, (1f+bend))*startscaler;
		}
		
		if (behaviour == CutsceneBehaviour.Rotate)
		{
			// Parameter1 is the spin speed in degrees per second around the local forward axis.
			transform.Rotate(Vector3.forward*Time.deltaTime*Parameter1);
		}
		if (behaviour == CutsceneBehaviour.RotateBounce)
		{
			angle1 = (angle1 + Time.deltaTime*400)%360;
            transform.localRotation = Quaternion.Euler(new Vector3(-90f + Mathf.Sin(angle1 * Mathf.Deg2Rad) * 10f, -90, 90));
		}
		
	}
	
	public enum CutsceneBehaviour
	{
		Laugh,
		Rotate,
		RotateBounce,
		Textbubble,
		Fire
	};
}
