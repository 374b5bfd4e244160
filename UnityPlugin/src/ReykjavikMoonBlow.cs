/*
 * Drives a scripted moon-destruction sequence through separate public steps: animation, music and
 * sound, hiding renderers, particles, lava geysers and the first falling fragment. Start swaps the
 * scene skybox for a private copy of its material and records that copy's starting tint. While
 * shaking is on, Update shakes the camera every frame. When redambient is below 1, Update also
 * ramps it back to 1, driving both the AnarTech scale and the skybox tint with it.
 */
using UnityEngine;

public class ReykjavikMoonBlow : MonoBehaviour
{

	public Transform[] HideOnBlowUp;
	public ParticleSystem RocketFume;
	public ParticleSystem PartBlowUp;
	public ParticleSystem ParticleStar;
	public LavaGeyser LavaStart;
	public LavaGeyser LavaStart2;
	public LavaGeyser LavaStart3;
	public Animation MoonAnim;

	bool shaking=false;
	float redambient=1f;
	AnarTech anartechref;

	Color tintLightBox;
	Material MatLightBox;
	public Color ColDarkSky;
	public MoonLanding FirstFragment;

	void Start () {
		anartechref=FindObjectOfType<AnarTech>();
		RocketFume.enableEmission=false;
		// Cloning the skybox material means the tint changes in Update alter this copy and not the
		// shared skybox asset.
		MatLightBox=Instantiate(RenderSettings.skybox);
		tintLightBox=MatLightBox.GetColor("_Tint");

		RenderSettings.skybox=MatLightBox;
	}

	void Update () {
	if(shaking)
		{
			AnarCam.instance.Shake(0.15f,0.8f);
			if(redambient<1){
			// Rises by deltaTime/2, so it climbs from 0 to 1 in two seconds. At 0 the Lerp gives
			// the recorded tint and at 1 it gives ColDarkSky.
			redambient=Mathf.Min(1f,redambient+Time.deltaTime/2f);
			anartechref.anarScale=redambient;
			MatLightBox.SetColor("_Tint",Color.Lerp(tintLightBox,ColDarkSky,redambient));
			}
		}	
	}
	public void Play()
	{
		GetComponent<Animator>().SetTrigger("PlayAnimation");
		Music.Manager.StopAllMusic();
		GetComponent<AudioSource>().Play();
	}

	public void BlowUpTheMoon()
	{
		MoonAnim.Play();
		AchievementsSystem.SendStat(AchievementsSystem.Achievement.BREAK_MOON,1,false);
		// Every listed transform has all of its child renderers switched off, so the pieces vanish
		// while keeping their objects and colliders.
		for (var i = 0; i < HideOnBlowUp.Length; i++) {
			Renderer[] rend=HideOnBlowUp[i].GetComponentsInChildren<Renderer>();
			for (int j = 0; j < rend.Length; j++) {
				rend[j].enabled=false;
			}
			if(HideOnBlowUp[i].GetComponent<Renderer>()){HideOnBlowUp[i].GetComponent<Renderer>().enabled=false;}
		}
		PartBlowUp.Play();
	}
	public void ActivateFume()
	{
		RocketFume.enableEmission=true;
	}
	public void StartLava()
	{
		LavaStart.Warming=true;
		LavaStart2.Warming=true;
		LavaStart3.Warming=true;
	}
	/// <summary>
	/// Each name is checked on its own, and an unmatched name plays nothing.
	/// </summary>
	public void playSound(string name)
	{
		if(name=="pop"){
			Sound.Manager.PickupProp.Play ();
		}
		if(name=="warm"){
			Sound.Manager.Earthquake.Play ();
		}		
		if(name=="explosion"){
			Sound.Manager.ExplosionHeavy.Play();
		}
		if(name=="ting"){
			Sound.Manager.TingStar.Play ();
			ParticleStar.Play();
		}
		if(name=="requiem")
		{
			Music.Manager.PlayTrack(TrackData.TrackPlace.Apocalypse);
		}
	}
	public void FallMoon()
	{
		FirstFragment.Activate();
	}
	public void SwitchShake()
	{
		shaking=!shaking;
		// Turning shaking off ends with one stronger shake of 2.
		if(!shaking){AnarCam.instance.Shake(2f,0.8f);}
	}
}
