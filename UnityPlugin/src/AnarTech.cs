/*
 * Drives scene lighting, fog, bloom, particles and material colours from one value between 0 and
 * 1. UpdateAnarTech turns counts of sleeping units into the target anarScale. Update then moves
 * anarScaleTemp toward that target and calls ApplyAnarTech, which evaluates every gradient and
 * curve at the current scale. SetupAnartech must run first, because it creates the particle
 * instances that ApplyAnarTech starts and stops. With anarSolo set, Start applies scale 0 once and
 * Update never applies anything. AlarmOverride blends the ambient colours toward red on top of the
 * gradients.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ATDirectionalLight{
	public bool directionalToggle;

	public Light directionalLight;
	public float directionalIntensityStart=0f;
	public float directionalIntensityEnd=1f;
	public Gradient directionalColor;
	public Vector3 directionalRotationStart=Vector3.zero;
	public Vector3 directionalRotationEnd=Vector3.zero;
    }

[System.Serializable]
public class ATTriLight {
	public Gradient ambientSky;
	public Gradient ambientEquator;
	public Gradient ambientGround;
	}

[System.Serializable]
public class ATParticles {
	public GameObject particles;
	/// <summary>
	/// Filled in by SetupAnartech from the particles prefab; it stays null until then.
	/// </summary>
	[HideInInspector]public GameObject particlesInGame;
	[HideInInspector]public ParticleSystem particlesSystemInGame;
	public float start=0.5f;
	public float end=1f;
}

[System.Serializable]
public class ATMaterials {

	internal Material saveMatforExit;
	public Material material;
	public Gradient color ;
	public bool albedoActive;
	public Gradient colorAlbedo ;
	public bool anarlandMaterial;
}

public class AnarTech : MonoBehaviour {

	[Range(0f,1f)][Header ("AnarScale")]
	public float anarScale;
	[Range(0f,1f)]
	public float anarScaleTemp;

	public float anarScaleSpeed=0.5f;

	public bool anarSolo;
	public bool anarScaleBypass=false;

	[Header ("Light")]
	public ATDirectionalLight AnarTechDirectionalLight;
	[HideInInspector]
	public Light mainLight;
	public float ambientIntensityStart=1;
	public float ambientIntensityEnd=1;
	public UnityEngine.Rendering.AmbientMode ambientSource=UnityEngine.Rendering.AmbientMode.Flat;
	public Gradient ambientFlat;
	public ATTriLight AnarTechTriLight;

	[Header ("Fog")]
	public bool fog;
	public Gradient fogColor;
	public float fogDensityFactor;
	public AnimationCurve fogDensity;
	
	[Header ("Bloom")]
	public float bloomBaseIntensity=1f;
	public AnimationCurve bloomIntensity;

	[Header ("Particles")]
	public ATParticles[] particles;

	[Header ("Materials")]
	public ATMaterials[] materials;

	private bool firstInit=false;
	
	/// <summary>
	/// 0 leaves the ambient colours unchanged and 1 makes them pure red. A change is picked up by
	/// Update even when the scale itself is steady.
	/// </summary>
	internal float AlarmOverride = 0;


	// Use this for initialization
	void Start () {	
		SetupAnartech();
		mainLight=AnarTechDirectionalLight.directionalLight;
		if(anarSolo==true)
		{
			ApplyAnarTech(0);
		}
        UpdateDirectionalQuality();
    }

    public void UpdateDirectionalQuality()
    {
    }

	public void  SetupAnartech () {
		RenderSettings.ambientMode=ambientSource;


		if(fog==true)
		{
			RenderSettings.fog=fog;
		}

		foreach (ATParticles item in particles) {
			// Each prefab is instantiated once per SetupAnartech call, so calling it again creates
			// further copies.
			item.particlesInGame=Instantiate(item.particles);
			item.particlesSystemInGame=item.particlesInGame.GetComponent<ParticleSystem>();
		}
	}
	
	private float prevAlarmOverride = -1;
	// Update is called once per frame
	void Update () {
		if(anarSolo==false)
		{
			// Re-applies on the first update, on any scale difference and on any AlarmOverride
			// change. Otherwise it skips the work once the scale has settled.
			if(anarScaleTemp!=anarScale || firstInit==false || prevAlarmOverride!=AlarmOverride)
			{
				firstInit=true;
				// The scale rises at anarScaleSpeed per second but drops at once. For example,
				// with a target of 0.8, a current value of 0.2, a speed of 0.5 and a 0.1 s frame,
				// the value becomes 0.25. If the target then falls to 0.1, Min snaps the value
				// straight to 0.1.
				anarScaleTemp=Mathf.Min(anarScale,anarScaleTemp+Time.deltaTime*anarScaleSpeed);
				
				ApplyAnarTech(anarScaleTemp);
				prevAlarmOverride = AlarmOverride;
			}
		}
	}

	public void ApplyAnarTech (float _anarScale)
	{
		if(AnarTechDirectionalLight.directionalToggle==true && AnarTechDirectionalLight.directionalLight)
		{
			// Mathf.Lerp and Quaternion.Lerp clamp their factor to 0–1, so scales outside that
			// range hold the end values.
			AnarTechDirectionalLight.directionalLight.intensity=Mathf.Lerp(AnarTechDirectionalLight.directionalIntensityStart,AnarTechDirectionalLight.directionalIntensityEnd,_anarScale);
			AnarTechDirectionalLight.directionalLight.color=AnarTechDirectionalLight.directionalColor.Evaluate(_anarScale);
			
			AnarTechDirectionalLight.directionalLight.transform.rotation=Quaternion.Lerp(Quaternion.Euler(AnarTechDirectionalLight.directionalRotationStart),Quaternion.Euler(AnarTechDirectionalLight.directionalRotationEnd),_anarScale);
		}

		if(ambientSource==UnityEngine.Rendering.AmbientMode.Flat)
		{
			// In Flat mode one gradient feeds all three ambient slots, so they always match.
			RenderSettings.ambientSkyColor=ambientFlat.Evaluate(_anarScale);
			RenderSettings.ambientEquatorColor=ambientFlat.Evaluate(_anarScale);
			RenderSettings.ambientGroundColor=ambientFlat.Evaluate(_anarScale);
		}
		else
		{
			RenderSettings.ambientSkyColor=AnarTechTriLight.ambientSky.Evaluate(_anarScale);
			RenderSettings.ambientEquatorColor=AnarTechTriLight.ambientEquator.Evaluate(_anarScale);
			RenderSettings.ambientGroundColor=AnarTechTriLight.ambientGround.Evaluate(_anarScale);
		}

		if (AlarmOverride != 0)
		{
			// Applied after the gradients, so red blends over whichever colours were just chosen.
			// For example, an AlarmOverride of 0.5 lands halfway to red.
			RenderSettings.ambientSkyColor = Color.Lerp(RenderSettings.ambientSkyColor, Color.red, AlarmOverride);
			RenderSettings.ambientEquatorColor = Color.Lerp(RenderSettings.ambientEquatorColor, Color.red, AlarmOverride);
			RenderSettings.ambientGroundColor = Color.Lerp(RenderSettings.ambientGroundColor, Color.red, AlarmOverride);
		}			

		if(fog==true)
		{
			RenderSettings.fogColor=fogColor.Evaluate(_anarScale);
			RenderSettings.fogDensity=fogDensity.Evaluate(_anarScale)*fogDensityFactor;
		}

		if (bloomIntensity != null && AnarCam.instance != null && AnarCam.instance.bloom != null)
		{
			// The 0.5 offset is added on top of the curve, so a curve value of 1 with a base of 1
			// gives a bloom intensity of 1.5.
			AnarCam.instance.bloom.bloomIntensity = 0.5f+ bloomIntensity.Evaluate(_anarScale)*bloomBaseIntensity;
		}

		foreach (ATParticles item in particles) {
			if (item.particlesSystemInGame) {
				// The active window runs from start to end + 0.01, inclusive. Play and Stop are
				// called only on a state change, so a running system is not restarted each call.
				if (_anarScale>=item.start && _anarScale <= item.end+0.01f) {
					if (!item.particlesSystemInGame.isPlaying)
						item.particlesSystemInGame.Play();
				}
				else if (item.particlesSystemInGame.isPlaying)
					item.particlesSystemInGame.Stop();
			}
		}

		foreach (ATMaterials item in materials) {
			if (item.anarlandMaterial) {
				// Materials flagged as anarland receive the gradient as "_EmissionStrength". All
				// others get it as both "_EmissionColor" and "_TintColor", plus "_Color" from
				// colorAlbedo when albedoActive is set.
				item.material.SetColor("_EmissionStrength",item.color.Evaluate(_anarScale));
			}
			else {
				item.material.SetColor("_EmissionColor",item.color.Evaluate(_anarScale));
				item.material.SetColor("_TintColor",item.color.Evaluate(_anarScale));
				if (item.albedoActive)
					item.material.SetColor("_Color",item.colorAlbedo.Evaluate(_anarScale));
				}
		}
	}

	public void UpdateAnarTech(int nbSleeping,int nbSleepingAtStart,bool setAnarscale=false) 
	{ 
		// A non-positive starting count is replaced so the division cannot be by zero, and the
		// result becomes 0.
		if(nbSleepingAtStart<=0) {// fool proof
			nbSleepingAtStart=1;
			nbSleeping=1;
		}
		// The result is the fraction of units no longer sleeping. For example, 3 still sleeping
		// out of 12 gives 0.75.
		anarScale=1-((float)(nbSleeping)/(float)(nbSleepingAtStart));
	}

	void OnApplicationQuit()
	{
	}
}
