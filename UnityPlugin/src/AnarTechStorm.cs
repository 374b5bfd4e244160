/*
 * Adds periodic lightning to the AnarTech on the same object. When the gap timer expires, it plays
 * thunder and disables AnarTech so its Update stops writing lighting. It then drives the main
 * light's intensity along the curve toward 8. When the flash ends, it re-enables AnarTech and
 * reapplies the current scale to restore the light.
 */
using UnityEngine;


public class AnarTechStorm : MonoBehaviour {

	private AnarTech anarTech;

	private float lightBaseIntensity;
	private Color anarTechBaseColor;

	public Gradient lightningColor;
	public AnimationCurve lightningIntensity;
	float timeLightning=0.5f;
	public float timeLightningMin=0.5f;
	public float timeLightningMax=1.5f;
	private float actTimeLightning;
	float timeBetweenLightning=0.5f;
	public float timeBetweenLightningMin=5;
	public float timeBetweenLightningMax=10;
	private float actTimeBetweenLightning;

    public bool activated = true; 


	void Start () {
		anarTech=GetComponent<AnarTech>();
		// Needs AnarTech.mainLight to be assigned already when this Start runs.
		lightBaseIntensity=anarTech.mainLight.intensity;
		// Starting at the full length means no flash plays until the first gap ends, which is 0.5
		// s before later gaps become random.
		actTimeLightning=timeLightning;
	}

	void Update () {
		actTimeBetweenLightning +=Time.deltaTime;
        // Clearing activated blocks new strikes, but a flash already in progress still runs to its
        // end.
        if(actTimeBetweenLightning>timeBetweenLightning && activated)
		{
			actTimeBetweenLightning=0;
            Sound.Manager.Thunder.Play();
            anarTech.enabled=false;
			actTimeLightning=0;
			timeBetweenLightning=Random.Range(timeBetweenLightningMin,timeBetweenLightningMax);
		}


		if(actTimeLightning<timeLightning)
		{
			actTimeLightning+=Time.deltaTime;
			// The curve is read over the flash's progress from 0 to 1, and Lerp clamps the curve's
			// output to that range.
			anarTech.mainLight.intensity=Mathf.Lerp(lightBaseIntensity,8,lightningIntensity.Evaluate(actTimeLightning/timeLightning));
		}
		else if (!anarTech.enabled)
		{
			// The next flash gets a new random length only once this one has finished.
			timeLightning=Random.Range(timeLightningMin,timeLightningMax);
			actTimeLightning=timeLightning;
			anarTech.enabled=true;
			anarTech.ApplyAnarTech(anarTech.anarScale);
		}
	}
}
