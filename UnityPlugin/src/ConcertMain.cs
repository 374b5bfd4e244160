/*
 * Drives a concert level whose intensity, concertPower, rises with each wave. Until the explosion,
 * each frame it shakes the camera when the rioters are near, turns the DJ, eases power toward its
 * target and sets speaker vibration, spotlight speed, music pitch, sparkles and a gauge needle
 * from it. Guards jump for joy until one is alerted or attacking. That starts wave 0, and each
 * later wave starts once every barrack reports its wave over. After the last wave a cutscene
 * plays; 5 seconds later the stage explodes, and after 3 more seconds the objective completes.
 */
using UnityEngine;
using System.Collections;

public class ConcertMain : MonoBehaviour {
	private bool exploded;
	public AnimationCurve shakeDistanceCurve;
	public float distanceMaxScreenShake = 20;
	public float shakeFactor = 1;

	public CuteCop[] cuteCops;

	public Transform dj;
	public Oscillation oscillationDj;

	private Quaternion djEndRotation;
	private float actTimeDjRotation;
	public float timeDjRotation = 3;
	public Vector3[] djRotations;
	private float actTimeJump;
	private	float timeJump = 0.1f;
	public float actTimeCheckDetected;
	public float timeCheckDetected = 2;
	public bool alertLaunched;

	public GameObject aiguille;

	[Range(0,1)]
	public float concertPower;
	[Range(0,1)]
	public float concertPowerToGo;
	public AnimationCurve concertPowerCurved;
	public AnimationCurve concertPowerMusicCurved;

	public PeignoirTech peignoirTech;
	public Oscillation[] oscillationsProjos;
	public ConcertVibrations[] vibrationsBaffles;
	public ParticleSystem[] SparklesHigh;
	private float actTimeSparklesHigh;
	private float timeSparklesHigh = 1;
	private AudioSource musicSource;

	public Transform[] explosionPos;

	public Barrack[] barracks;
	/// <summary>
	/// Starts at -1, so the first NextWave call begins wave 0.
	/// </summary>
	int actWave = -1;
	public int maxWaves = 5;

	private bool levelEnded;
	public Transform finalCamPoint;
	public Transform finalCamPoint2;

	private float actTimeBeforeExplode;
	private float timeBeforeExplode = 5;

	private float actTimeBeforeComplete;
	private float timeBeforeComplete = 3;

	private Objectif objectif;
	// Use this for initialization
	void Start () {
		peignoirTech = GetComponent<PeignoirTech>();
		musicSource =  GetComponent<AudioSource>();
		actTimeDjRotation = timeDjRotation;
		djEndRotation = Quaternion.Euler(Vector3.zero);
		objectif = GetComponent<Objectif>();
	}
	
	// Update is called once per frame
	void Update () {
		if (exploded && !objectif.completed) {
			actTimeBeforeComplete+=Time.deltaTime;
			if(actTimeBeforeComplete>timeBeforeComplete){
				objectif.Completed();
			}
		}
		if(!exploded){
			if(levelEnded){
				actTimeBeforeExplode+=Time.deltaTime;
				if(actTimeBeforeExplode>timeBeforeExplode){
					Explode();
				}
			}
			float distanceToEye = Vector3.Distance(PlayerController.meanPointRioters, transform.position);
			if(distanceToEye<distanceMaxScreenShake){
				// The shake grows as the crowd nears; at distance 5 with the default maximum of
				// 20, the curve is sampled at 0.75.
				AnarCam.instance.Shake(shakeDistanceCurve.Evaluate(1-distanceToEye/distanceMaxScreenShake)*shakeFactor, 0.8f);
			}
			actTimeDjRotation += Time.deltaTime;
			// Higher power shortens the pause between DJ turns, from 5 seconds at curved power 0
			// down to 1 second at 1.
			timeDjRotation = Mathf.Lerp(5, 1, concertPowerCurved.Evaluate(concertPower));
			if(actTimeDjRotation >= timeDjRotation){
				actTimeDjRotation = 0;
				djEndRotation = Quaternion.Euler(djRotations[Random.Range(0, djRotations.Length)]);
			}
			dj.localRotation = Quaternion.Lerp(dj.localRotation, djEndRotation, Time.deltaTime * 5);
			// Eases toward concertPowerToGo at a rate of 3 per second, so after a new wave the
			// intensity climbs over about a second.
			concertPower = Mathf.Lerp(concertPower, concertPowerToGo , Time.deltaTime*3);
			if(concertPower>0.7f){
				actTimeSparklesHigh += Time.deltaTime;
				if(actTimeSparklesHigh > timeSparklesHigh){
					actTimeSparklesHigh = 0;
					timeSparklesHigh = Mathf.Lerp(2, 0.5f, concertPowerCurved.Evaluate(concertPower));
					int iNb = Random.Range(1, 3);
					for (int i = 0; i < iNb; i++) {
						SparklesHigh[Random.Range(0, SparklesHigh.Length)].Play();
					}
				}
			}
			peignoirTech.timeMultiplicator = Mathf.Lerp(1, 12, concertPowerCurved.Evaluate(concertPower));
			foreach (ConcertVibrations vib in vibrationsBaffles) {
				vib.vibrationFactor = Mathf.Lerp(0.2f, 0.4f, concertPowerCurved.Evaluate(concertPower));
				vib.timeDelay = Mathf.Lerp(0.5f, 0.2f, concertPowerCurved.Evaluate(concertPower));
			}
			foreach (Oscillation o in oscillationsProjos) {
				o.speed = Mathf.Lerp(1.5f, 4, concertPowerCurved.Evaluate(concertPower));
			}
			oscillationDj.speed = Mathf.Lerp(5, 15, concertPowerCurved.Evaluate(concertPower));
			musicSource.pitch = Mathf.Lerp(1, 5, concertPowerMusicCurved.Evaluate(concertPower));

			Quaternion movementquat =  Quaternion.Lerp(Quaternion.Euler(new Vector3(66,0,90)), Quaternion.Euler(new Vector3(66,0,-90)), concertPowerCurved.Evaluate(concertPower)); // la rotation "normale" de l'aiguille
			// The jitter scales with frame time. At full curved power and 60 frames per second, 15
			// times 1/60 times 30 gives up to 7.5 degrees either way.
			float rndFactor = Mathf.Lerp(0, 15, concertPowerCurved.Evaluate(concertPower)) * Time.deltaTime * 30;  //l'erreur que l'on rajoute, en fonction de la curve
			Vector3 rndQuat = movementquat.eulerAngles + new Vector3(0,0,Random.Range(-rndFactor,rndFactor)); // le calcul de la erreur
			aiguille.transform.rotation = Quaternion.Euler(rndQuat); // le calcul de la rotation total de l'aiguille


			if(alertLaunched){
				bool over = true;
				// The next wave starts only once every barrack has finished its current one.
				foreach (Barrack b in barracks)
				{
					if(!b.WaveOver){
						over = false;
						break;
					}
				}
				if(over){
					NextWave();
				}
			}else{
				// Before any alert, a random 1 to 9 guard picks trigger a jump at random gaps of
				// 0.1 to 0.7 seconds; a guard can be picked twice, and destroyed guards are
				// skipped.
				actTimeJump += Time.deltaTime;
				if(actTimeJump>timeJump){
					actTimeJump = 0;
					timeJump = Random.Range(0.1f, 0.7f);
					int nbJumps = Random.Range(1, 10);
					for (int i = 0; i < nbJumps; i++) {
						int rndCopChose = Random.Range(0, cuteCops.Length);
						if(cuteCops[rndCopChose]){
							cuteCops[rndCopChose].animator.SetTrigger("joyjumpTrigger");
						}
					}
				}

				actTimeCheckDetected += Time.deltaTime;
				// Checked every timeCheckDetected seconds; the first alerted or attacking guard
				// starts wave 0 and switches the level to wave mode.
				if(actTimeCheckDetected>timeCheckDetected){
					actTimeCheckDetected = 0;
					for (int i = 0; i < cuteCops.Length; i++) {
						if(cuteCops[i]){
							if (cuteCops[i].alerted || cuteCops[i].attackTarget)
							{
								NextWave();
								alertLaunched = true;
								break;
							}
						}
					}
				}
			}
		}
		// Pressing Space ends the level at once and skips any remaining waves, unless keyboard
		// input is frozen.
		if(Input.GetKeyDown(KeyCode.Space) && !ManagerGame.keyboardFrozen){
			levelEnded = true;
			AnarCam.instance.PlayMiniCutscene(finalCamPoint, finalCamPoint2);
		}
	}

	private void NextWave(){
		if(actWave <= maxWaves){
			actWave++;
			// With maxWaves 5, wave 0 targets power 0.2 and wave 4 targets 1.0.
			concertPowerToGo = (actWave+1) / (float) maxWaves;
			// Reaching maxWaves schedules the ending, and the barracks still receive that wave
			// index.
			if (actWave >= maxWaves) {
				StartCoroutine(EndLevel());
			}
			foreach (Barrack b in barracks) {
				b.StartWave(actWave);
			}
		}
	}

	IEnumerator EndLevel ()
	{
		// After this 3 second wait, levelEnded starts the 5 second countdown to Explode in Update.
		yield return new WaitForSeconds(3);
		levelEnded = true;
		AnarCam.instance.PlayMiniCutscene(finalCamPoint, finalCamPoint2);
	}

	public void EveryoneJump(){
		for (int i = 0; i < cuteCops.Length; i++) {
			if(cuteCops[i]){
				cuteCops[i].animator.SetTrigger("joyjumpTrigger");
			}
		}
	}

	public void Explode(){
		exploded = true;
		peignoirTech.StopPeignoirTech();

		Destroy(dj.gameObject,1);
		GetComponent<BoxCollider>().enabled = false;
		musicSource.volume = 0;
		// Child rigidbodies become dynamic, and their vibration and oscillation scripts are turned
		// off so the explosions move them; otherwise ConcertVibrations would keep resetting their
		// positions.
		Rigidbody[] rbs = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rb in rbs) {
			rb.isKinematic = false;
			if(rb.GetComponent<ConcertVibrations>()){
				rb.GetComponent<ConcertVibrations>().enabled = false;
			}
			if(rb.GetComponent<Oscillation>()){
				rb.GetComponent<Oscillation>().enabled = false;
			}
		}
		foreach (Transform t in explosionPos) {
			// One explosion of strength 100 at each listed point.
			ManagerGame.instance.Explosion(t.position, 100, true);
		}
	}
}
