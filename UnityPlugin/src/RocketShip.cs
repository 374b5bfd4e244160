/*
 * Plays a rocket launch. Fire starts a camera cutscene and the Decollage coroutine. Decollage
 * opens the door, pulls the ProtectPoint object into the rocket with a squash, closes the door,
 * plays the launchpad animation and then sets Fired. Once Fired is set, Update lifts the rocket at
 * 5 units per second, shakes the camera until it passes height 20, and flickers the flares
 * brighter with height.
 */
using UnityEngine;
using System.Collections;

public class RocketShip : MonoBehaviour 
{
	internal float DoorOpeningProgress;
	public Transform Door;
	public bool Fired=false;
	public ParticleSystem FlyParticles;
	public ParticleSystem PadPart1;
	public ParticleSystem PadPart2;
	public ParticleSystem PadPart3;
	public Transform[] CamPoints;
	public AnimationCurve LoadPosCurve;
	public AnimationCurve LoadScaleCurve;
	public Animation Launchpad;

	public LensFlare[] flares;

	// Use this for initialization
	void Start () 
	{
		FlyParticles.enableEmission=false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Fired)
		{
			FlyParticles.enableEmission=true;
			transform.position+=Vector3.up*Time.deltaTime*5;
			if(transform.position.y<20)
			{
				AnarCam.instance.Shake(1,0.8f);
			}

			for(int i=0;i<flares.Length;i++){

				// Brightness grows with height up to 15 units, times a random 0.8 to 2, times 1.2.
				// At height 7.5 it ranges from 0.48 to 1.2.
				flares[i].brightness=Mathf.Clamp01(transform.position.y/15)*Random.Range(0.8f,2)*1.2f;

			}
		}
	}

	public void Fire()
	{
		AnarCam.instance.PlayMiniCutscene(CamPoints,CutSceneTrigger.CutsceneSkippableMode.SkippableHold,true,false);
		StartCoroutine(Decollage());
	}


	IEnumerator Decollage()
	{

		Music.Manager.StopAllMusic();

		float Open=0;
		yield return new WaitForSeconds(0.2f);
		while(Open<1)
		{	
			// The door slides along local z from 2.43 to 6 in about 0.77 seconds.
			Open=Mathf.Min(1,Open+Time.deltaTime*1.3f);
			Door.localPosition=new Vector3(2.39f,0,Mathf.Lerp(2.43f,6,Open));
			yield return null;
		}

		yield return new WaitForSeconds(0.2f);
		// GameObject.Find returns null when no active object has this name, so a ProtectPoint must
		// exist for the rest of the coroutine to run.
		Transform Cart=GameObject.Find("ProtectPoint").transform;
		Vector3 OriginalPos=Cart.position;
		Vector3 OriginalScale=Cart.localScale;
		transform.GetChild(0).GetComponent<AudioSource>().Play();

		float GetIn=0;
		while(GetIn<1)
		{	
				GetIn=Mathf.Min(1,GetIn+Time.deltaTime*0.8f);
				// The cart moves toward the rocket's x and z at its own height over 1.25 seconds.
				// LerpUnclamped lets curve values outside 0 to 1 overshoot the path.
				Cart.position=Vector3.LerpUnclamped(OriginalPos,new Vector3(transform.position.x,OriginalPos.y,transform.position.z),LoadPosCurve.Evaluate(GetIn));
				float sc=-LoadScaleCurve.Evaluate(GetIn);

				// sc is the negated curve, so a positive curve value narrows x and z and stretches
				// y.
				Cart.localScale=new Vector3(OriginalScale.x*(1+sc),OriginalScale.y*(1-sc),OriginalScale.z*(1+sc));
		yield return null;
		}

		Music.Manager.PlayVictoryRightNow();
		// Dropping the cart 40 units below the scene hides it once it has boarded.
		Cart.position-=Vector3.up*40;
		AnarCam.instance.Shake(0.6f,0.8f);
		yield return new WaitForSeconds(0.4f);

		// Open is still 1 here, so the door closes with the same speed and path in reverse.
		while(Open>0)
		{	
			Open=Mathf.Max(0,Open-Time.deltaTime*1.3f);
			Door.localPosition=new Vector3(2.39f,0,Mathf.Lerp(2.43f,6,Open));
			yield return null;
		}

		AnarCam.instance.Shake(0.6f,0.8f);
		yield return new WaitForSeconds(0.4f);

		Launchpad.GetComponent<AudioSource>().Play();
		Launchpad.Play();
		yield return new WaitForSeconds(1.5f);
		
		Fired=true;
		GetComponent<AudioSource>().Play();
		PadPart1.Play();
		PadPart2.Play();
		PadPart3.Play();
		FlyParticles.Play();
		yield return null;
	}



}
