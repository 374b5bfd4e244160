/*
 * A barrack spawns enemy waves and, once its highest-numbered wave is cleared, burns and
 * collapses. StartWave picks the Waves entry whose waveNumber matches. On the first valid call it
 * also plays the door animation and shows the rotating light. Update waits for the door countdown
 * and grows the light. It then works through the current wave's spawn groups in order, each with
 * its own start delay, spawn interval and count, and adds spawned cops and alerted copters to
 * coplist and copterList. When every group is done and both lists are empty, the wave ends, and
 * DestroyBarrack runs if this was the highest wave number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Barrack : MonoBehaviour {

	public bool InWave;
	public Transform Gyrophare;
	private Transform Gyrolight;
	public Material Mat_BrokenBarrack;
	public int actWave = 0;
	public BarrackWave[] Waves;
	
	/// <summary>
	/// Spawned cops are added here and get this barrack as myspawnbarrack; a wave only ends when
	/// this list and copterList both hold zero entries.
	/// </summary>
	internal List<CuteCop> coplist = new List<CuteCop>(); 
	internal List<Copter> copterList = new List<Copter>(); 
	
	private bool animationPlayed;
	
	/// <summary>
	/// Starts true so Update does no wave work until StartWave succeeds.
	/// </summary>
	internal bool WaveOver = true;

	private float GyroScale = 0.5f;
	/// <summary>
	/// -1 means the door has never opened. StartWave sets 1, and Update lowers it by 1/1.5 per
	/// second, so it reaches 0 after 1.5 seconds, which is when spawning may begin.
	/// </summary>
	private float DoorOpening = -1;
	
	public ProtectPoint protectPoint;
	
	public DoorDevice[] DoorsToOpenonStart;
	
	public Renderer[] FakeShadows;
	
	private bool Destroyed;
	public GameObject BarrackDestroyed;
	
	internal DestructibleStructPart[] Parts;
	
	public LensFlare Flare1;
	public LensFlare Flare2;
	
	public ParticleSystem GyroParts;
		
	public AnimationCurve BurnScaleCurve;
	public Color ColorBurn;
	public Color ColorBurn2;
	
	// Use this for initialization
	void Start () {
		Flare1.brightness = 0;
		Flare2.brightness = 0;
		GyroParts.enableEmission = false;
		Gyrophare.localScale = Vector3.one * GyroScale;
		// The first child of the light mesh is the part that spins in Update.
		Gyrolight = Gyrophare.GetChild(0);
	}
	
	public void DestroyBarrack() {
		// The flag makes destruction run once, and setting WaveOver stops any further spawning in
		// Update.
		if (!Destroyed) {
			Destroyed = true;
			WaveOver = true;
			StartCoroutine(DestroyBarrackAnim());
		}
	}
	
	private bool MustRotateGyro;
	
	private IEnumerator DestroyBarrackAnim() {
		// One material copy is shared by all meshes under the first two child levels, so tinting
		// it once recolors the whole building together.
		Material MatBurn = (Material) Instantiate(transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Renderer>().material);
		yield return new WaitForSeconds(0.5f);
		foreach (Transform t in transform.GetChild(0).GetChild(0)) {
			if (t.GetComponent<MeshRenderer>()) t.GetComponent<MeshRenderer>().material = MatBurn;
		}
				
		float Burn = 0;
		GetComponent<AudioSource>().Play();
		while (Burn<1) {
			// Burn rises 0.8 per second, so the shake lasts 1.25 seconds. The random jitter grows
			// with Burn (up to 0.05 at Burn 0.5) and is dropped from 0.9 on, so the final shape
			// settles on the curve value.
			Burn = Mathf.Min(1, Burn + Time.deltaTime * 0.8f );
			float Sc = BurnScaleCurve.Evaluate(Burn) + Random.Range(0f, 0.1f) * Burn * (Burn<0.9f?1:0);
			
			// Squashes the model: width and depth grow by Sc while height shrinks by the same
			// amount.
			transform.GetChild(0).localScale = new Vector3(1+Sc, 1-Sc, 1+Sc);
			// The inner blend flickers between the two burn colors five times over the burn (sine
			// of Burn times 10 pi), with its weight scaled by Burn, while the outer blend fades
			// from white. At Burn 1 the sine is 0, leaving the midpoint of ColorBurn and
			// ColorBurn2.
			MatBurn.SetColor("_Color", Color.Lerp(Color.white, Color.Lerp(ColorBurn, ColorBurn2, (0.5f + Mathf.Sin( Burn*Mathf.PI*10 )/2f) * Burn ), Burn) );
			yield return null;
		}
		
		// Collapse
		yield return null;
		foreach (Transform t in transform.GetChild(0).GetChild(0)) {
			if (t.GetComponent<MeshRenderer>()) t.GetComponent<MeshRenderer>().enabled = false;
		}
		// Swaps the hidden intact meshes for the broken version, whose parts are then flung
		// outward.
		BarrackDestroyed.SetActive(true);
		Parts = BarrackDestroyed.GetComponentsInChildren<DestructibleStructPart>();
		BarrackDestroyed.transform.GetChild(0).GetComponent<Renderer>().material = Mat_BrokenBarrack;
		for (int i = 0; i < Parts.Length; i++) {
			Parts[i].CanBeCleaned = true;
			Parts[i].GetComponent<Renderer>().material = Mat_BrokenBarrack;
			Rigidbody bod = Parts[i].GetComponent<Rigidbody>();
			// Outward speed equals the part's distance from the barrack centre, so a part 3 units
			// away leaves at 3 units per second.
			bod.velocity = (Parts[i].transform.position - transform.position)*1f;
			bod.angularVelocity = Random.insideUnitSphere*40f;
		}
	
		foreach (Renderer rend in FakeShadows) {
			rend.enabled = false;
		}
		Vector3 Pos = Gyrophare.position - Vector3.up*2;
		ManagerGame.instance.Explosion(Pos, 0, false, 1, Particle.manager.ExplosionHeavyFast, gameObject, true, 0f,false);
		// Once the light is destroyed, Gyrolight compares equal to null, so Update stops rotating
		// it.
		Destroy(Gyrophare.gameObject);
		// Fires
		for (int i = 0; i < 4;i++) {
			// Each fire lands up to 3 units from the centre along the barrack's right and forward
			// axes.
			GameObject feu = Particle.manager.MiniFire.GetOne(transform.position+ Random.Range(-1.5f, 1.5f)*transform.right*2 + Random.Range(-1.5f, 1.5f)*transform.forward*2,true);
			feu.GetComponent<ParticleSystem>().enableEmission = true;
		}
	}
	
	/// <summary>
	/// Returns false when no wave has this number, but the doors are switched off even then.
	/// actWave becomes the index of the first matching entry.
	/// </summary>
	public bool StartWave(int waveNumber) {
		bool Valid = false;
		if (DoorsToOpenonStart != null) {
			for (int i = 0; i < DoorsToOpenonStart.Length; i++) {
				if (DoorsToOpenonStart[i] != null) DoorsToOpenonStart[i].GetComponent<Device>().Lit = false;
			}
		}
		
		int t = 0;
		foreach (BarrackWave wav in Waves) {
			if (wav.waveNumber == waveNumber) {
				actWave = t;
				Valid = true;	
				break;
			}
			t++;
		}
		if (Valid) {
			InWave = true;
			WaveOver = false;
			// The door animation and light appear only on the first valid call. Later waves find
			// DoorOpening already at 0 and spawn without waiting.
			if(!animationPlayed) {
				animationPlayed = true;
				DoorOpening = 1;
				transform.GetChild(0).GetChild(0).GetComponent<Animation>()["open"].speed = 1.25f;
				transform.GetChild(0).GetChild(0).GetComponent<Animation>().Play();
				Sound.Manager.BarrackOpen.Play(Random.Range(0.8f, 1.2f), 1f);
				Gyrophare.GetComponent<Renderer>().enabled = true;
				Gyrolight.GetComponent<Renderer>().enabled = true;
				// Disabling the obstacle lets spawned agents path out through the barrack.
				GetComponent<NavMeshObstacle>().enabled = false;
			}
			
			return true;
		}
		return false;
	}
	

	// Update is called once per frame
	void Update () {
		// Debug key that logs whatever is still counted in the two lists.
		if (Input.GetKeyDown(KeyCode.M) && !ManagerGame.keyboardFrozen) {
			foreach (CuteCop cop in coplist) {
				Debug.Log("CopLeft:" + cop);
			}

			foreach (Copter cop in copterList) {
				Debug.Log("CopterLeft:" + cop);
			}
		}
		// MustRotateGyro is only ever set true, so after the first wave the light keeps spinning
		// at 300 degrees per second, even when WaveOver is true.
		if (MustRotateGyro && Gyrolight != null) Gyrolight.Rotate(Vector3.forward * Time.deltaTime * 300); 
		if (InWave && !WaveOver ){
			MustRotateGyro = true;
			// Scale up visuals
			if (GyroScale < 1 && DoorOpening != -1 && DoorOpening < 0.75f) {
				GyroScale = Mathf.Min(1, GyroScale + Time.deltaTime * 1);
				Gyrophare.localScale = Vector3.one*GyroScale;
				float Pow = Mathf.Clamp01((GyroScale - 0.9f)*10f);
				Flare1.brightness = 2.5f * Pow;
				Flare2.brightness = 2.5f * Pow;	
				if (GyroScale == 1) GyroParts.enableEmission = true;
			}

			if (DoorOpening>0) {
				DoorOpening = Mathf.Max(0, DoorOpening - Time.deltaTime/1.5f);
			}

			BarrackWave act = Waves[actWave];
			// actWaveCops indexes the spawn group currently being worked through.
			BarrackWaveCops act2 = act.waveCops[act.actWaveCops];
			
			// Am I done spawning ?
			if(!act.doneSpawning) {
				
				// Spawning waits until the door countdown has reached exactly 0.
				if (!act2.doneSpawning && DoorOpening == 0) {
					// I am not done spawning
					if (act2.actWaitBeforeFirstSpawn<act2.waitBeforeFirstSpawn) {
						//Wait before 1st spawns
						act2.actWaitBeforeFirstSpawn+=Time.deltaTime;
					} else {
						// Spawn cops if it's their time
						if (act2.actWaitBetweenSpawns<act2.waitBetweenSpawns) {
							// The interval timer starts at 0, so the first cop appears only after
							// both delays: with waitBeforeFirstSpawn 2 and waitBetweenSpawns 1,
							// about 3 seconds after the door opens.
							act2.actWaitBetweenSpawns+=Time.deltaTime;
						} else {
							// Call copters
							if (act2.callCopter != null && act2.callCopter.Length > 0) {
								// A group's copters are alerted once. Those whose name contains
								// Backup are not tracked, so they do not keep the wave open.
								if (!act2.copterCalled) {
									act2.copterCalled = true;
									foreach (Copter cop in act2.callCopter) {
										// Alert all copters from this wave
										cop.Detect();
										cop.rotatespeed = 50;
										cop.mySpawnBarrack = this;
										if (!cop.transform.name.Contains("Backup")) copterList.Add(cop);
									}
								}		
							}
							// Spawn a cop
							act2.actWaitBetweenSpawns = 0;
							if (act2.prefabCop) {
								Transform cop = (Transform) Instantiate(act2.prefabCop.transform, transform.position, transform.rotation);
								cop.position = transform.position;

								if (cop.GetComponent<CuteCop>()) {
									CuteCop copInstance = cop.GetComponent<CuteCop>();
									PlayerController.copsActive.Add(copInstance);
									copInstance.characterActive = true;
									coplist.Add(copInstance);
									coplist[coplist.Count - 1].myspawnbarrack = this;
									copInstance.canFlee = false;
									// Classic cops go straight for the protect point; other types,
									// and all cops when no point is set, chase the crowd.
									if (protectPoint) {
										if (copInstance.typeCops == CuteCop.CopType.Classic) {
											copInstance.Attack(protectPoint.gameObject);
										} else {
											copInstance.crowdChase = true;
										}
									} else {
										copInstance.crowdChase = true;	
									}
								}
								if (cop.GetComponent<CharacterDrone>()) {
									// Drones target the first active rioter and are lifted to a
									// height of 2.
									cop.GetComponent<CharacterDrone>().CallAllies(PlayerController.riotersActive[0].gameObject);
									cop.transform.position = new Vector3(cop.transform.position.x, 2, cop.transform.position.z);
								}
								act2.nbSpawned++;

							}
							if (act2.nbSpawned >= act2.nbToSpawn) {
								act2.doneSpawning = true;
								act.actWaveCops++;
								if (act.actWaveCops >= act.waveCops.Length) {
									// Steps back to the last group so the index stays valid for
									// the lookup at the top of later frames.
									act.actWaveCops--;
									act.doneSpawning = true;
								}
							}
						}
					}
				}
			} else {
				// Runs once all groups are done. The highest waveNumber among all Waves decides
				// whether clearing this wave destroys the barrack.
				if (coplist.Count <= 0 && copterList.Count <= 0) {
					int maxWave = -1;
					for (int i = 0; i < Waves.Length; i++) {
						maxWave = Mathf.Max(maxWave, Waves[i].waveNumber);
					}
					if (maxWave == Waves[actWave].waveNumber) {
						DestroyBarrack();
					}	
					
					// Ends the wave either way, which stops Update's wave block until the next
					// StartWave.
					WaveOver = true;
				}
			}
		}
	}
}

/// <summary>
/// Inspector-configured wave; the hidden fields hold runtime progress through its spawn groups.
/// </summary>
[System.Serializable()]
public class BarrackWave {
	public int waveNumber = 1;
	public BarrackWaveCops[] waveCops;

	
	[HideInInspector()]
	public int actWaveCops = 0;
	[HideInInspector()]
	public bool doneSpawning;
	[HideInInspector()]
	public bool cleared;
}

/// <summary>
/// One spawn group: nbToSpawn copies of prefabCop after the given delays, plus copters that are
/// alerted when its first cop is due.
/// </summary>
[System.Serializable()]
public class BarrackWaveCops {
	public GameObject prefabCop;
	public int nbToSpawn = 1;
	[HideInInspector()]
	public int nbSpawned = 0;
	[HideInInspector()]
	public float actWaitBeforeFirstSpawn;
	public float waitBeforeFirstSpawn;
	[HideInInspector()]
	public float actWaitBetweenSpawns;
	public float waitBetweenSpawns;
	[HideInInspector()]
	public bool doneSpawning;
	public Copter[] callCopter;
	[HideInInspector()]
	public bool copterCalled;
}
