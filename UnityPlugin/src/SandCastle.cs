/*
 * Collapses a sand castle once, when an object tagged Character enters its trigger. A coroutine
 * plays a cutscene and shakes the whole castle for a second. It then swaps the castle for separate
 * top and bottom pieces and moves the top to TopTarget. The monkey then cries and screams, and the
 * BREAK_SANDCASTLE stat is sent. Start poses the slowed monkey animator and stores the rest
 * transforms that the collapse animates from.
 */
using UnityEngine;
using System.Collections;

public class SandCastle : MonoBehaviour 
{
	public Transform[] CamPointsFinal;
	bool Collapsed=false;
	public Animator MonkeyAnim;
	public Transform CastleTop;
	public Transform CastleBottom;
	public Transform CastleFull;
	public Transform TopTarget;
	Vector3 OriginalFullCastlePos;
	Vector3 OriginalCastleTopPos;
	Quaternion OriginalCastleTopRot;
	public ParticleSystem PartCastleBreak;
	public AnimationCurve SandCastleCurve;
	public ParticleSystem MonkeyTear;
	// Use this for initialization
	void Start () 
	{
		MonkeyAnim.SetFloat("sitBlend",0.7f);
		MonkeyAnim.SetFloat("sitActiveBlend",0.7f);
		MonkeyAnim.speed=0.1f;

		OriginalFullCastlePos=CastleFull.localPosition;
		// Stored in world space because the top is lerped toward TopTarget's world position and
		// rotation.
		OriginalCastleTopPos=CastleTop.position;
		OriginalCastleTopRot=CastleTop.rotation;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnTriggerEnter(Collider col)
	{
		if(!Collapsed && col.tag=="Character")
		{
			Collapsed=true;
			StartCoroutine(Collapse());
		}
	}


	IEnumerator Collapse()
	{
		AnarCam.instance.PlayMiniCutscene(CamPointsFinal,CutSceneTrigger.CutsceneSkippableMode.SkippableHold,true,false);
		yield return new WaitForSeconds(0.3f);

		float shake=0;
		Sound.Manager.BuildingGravel.Play();
		while(shake<1)
		{
			shake=Mathf.Min(1,shake+Time.deltaTime);
			// Perlin noise along separate lines for x and z maps to ±0.1, scaled by 0.3, so the
			// castle jitters by at most 0.03 units per axis.
			CastleFull.localPosition=OriginalFullCastlePos+0.3f*(Vector3.right*Mathf.Lerp(-0.1f,0.1f,Mathf.PerlinNoise(0,shake*40))+Vector3.forward*Mathf.Lerp(-0.1f,0.1f,Mathf.PerlinNoise(shake*40,0.5f)));
			yield return null;
		}

		CastleFull.GetComponent<Renderer>().enabled=false;
		CastleTop.GetComponent<Renderer>().enabled=true;
		CastleBottom.GetComponent<Renderer>().enabled=true;
		PartCastleBreak.Play();
		float crumble=0;
		float prevcrumble=0;
		Sound.Manager.ShockwaveSand.Play();
		while(crumble<1)
		{
			prevcrumble=crumble;
			crumble=Mathf.Min(1,crumble+Time.deltaTime/1.4f);
			// Crumble takes 1.4 seconds. The particles replay each time crumble*5 crosses a whole
			// number, five times in all, on top of the first play.
			if(Mathf.Floor(crumble*5)!=Mathf.Floor(prevcrumble*5))
			{PartCastleBreak.Play();}
			CastleTop.position=Vector3.Lerp(OriginalCastleTopPos,TopTarget.position,SandCastleCurve.Evaluate(crumble));
			CastleTop.rotation=Quaternion.Lerp(OriginalCastleTopRot,TopTarget.rotation,SandCastleCurve.Evaluate(crumble));
			yield return null;
		}
		Sound.Manager.RioterWahou.Play();
		yield return new WaitForSeconds(1.3f);
		MonkeyTear.Play();
		Sound.Manager.MonkeyScream.Play(0.4f,0.2f);
		yield return new WaitForSeconds(2);
		AchievementsSystem.SendStat(AchievementsSystem.Achievement.BREAK_SANDCASTLE,1,false);
		yield return null;
	}



}
