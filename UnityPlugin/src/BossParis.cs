using UnityEngine;

/// <summary>
/// Boss fight driven frame by frame from Update: entry animation, then a loop of state 0 (turn), 1
/// (fire waves) and 2 (pause), gated by the Wait timer and ended when lives reaches 0.
/// </summary>
public class BossParis : MonoBehaviour 
{

	public int lives = 3;										// Nombre de vies
	public int state;											// State : 0 -> rotation, 1 -> shooting wave, 2 -> wait

	public bool capotOpen;										// Is the capot open

	/// <summary>
	/// Indexed by lives, so each per-life array needs at least 4 entries (index 0 to 3) to match
	/// lives = 3 down to 0.
	/// </summary>
	public float[] rotationSpeed;								// Rotation speed depending on life
	public float timeWait = 1f;									// Time to wait, just after coming back from Stun
	public float timeWaitWin = 6f;								// Time to wait before player win after boss death

	public GameObject missileExplosive;							// Missile classique
	public GameObject missileCops;								// Missile policier
	public GameObject BossCore;									// Hit point visuel

	public bool newCannonsSets = true;							// When using a new set of cannons, rotate the boss to the center of players
	public float[] timeShoot;									// Time between waves
	private float actTimeShoot;									// Actual time between waves
	public float[] timeWaitBeforeShoot;							// Time between call and shot
	private float actTimeWaitBeforeShoot;						// Actual time between call and shot
	public int[] missilesPerWave;								// Number of missile per wave
	private int waveNumber;										// Actual number of missile sent
	public float[] timeBetweenWave;								// Time between 2 missile
	private float actTimeBetweenWave;							// Actual time between 2 missile
	public float[] timeWaitAfterShoot;							// After all the missile are shot, time to wait
	private float actTimeWaitAfterShoot;						// Actual time to wait

	public GameObject[] cannonsPosition1Lives;					// Cannons positions for lives 1
	public GameObject[] cannonsPosition2Lives;					// Cannons positions for lives 2
	public GameObject[] cannonsPosition3Lives;					// Cannons positions for lives 3

	public float[] missileTimeToTarget;							// Time to target
	public float[] missilePrecisionRandomness;					// Boss precision
	public float[] missilePrecisionPrediction;					// Boss target players movement ?
	public int[] missileBrokenEveryXMissiles;					// Broken every x missiles
	public int[] missileCopsChance;								// Every x missile = police missile
	private int missilesLaunchedSinceBroken;					// Used to broke the missiles

	private Animation bossAnimation;							// Boss animation, when he appear in the scene
	private AudioMultiSound audioBoss;							// Sounds boss
	private Transform boss;										// Center of the graph
	/// <summary>
	/// Advances only forward: 0 while the fall animation plays, 1 during the untargetable wait, 2
	/// once the fight loop runs.
	/// </summary>
	private int bossEntry; 										// 0 -> animation en cours, 1 -> Wait , 2 -> fin sequence boss

	private float actTimeWait;									// Time to wait actuel
	public bool bossWin;										// Player win after boss defeat
	private float actTimeWaitWin;								// Time actuel to wait

	public bool rotationStun;									// Rotation stun after hurting the boss
	public float timeRotationStun = 1.5f;						// How many time rotation stun last
	public float actTimeRotationStun;							// Actual rotation stun time
	public float speedRotationStun = 500f;						// Speed des rotations stun
	public AnimationCurve curveRotationStun;					// Calcul speed

	/// <summary>
	/// Static, so it is shared with BossParisCore and survives between instances; Start does not
	/// reset it.
	/// </summary>
	public static bool invulnerable = false;					// Is the boss invulnerable
	public float actTimeInvulnerable;							// Act time boss is invulnerable
	public float timeInvulnerable = 3f;							// How many time is the boss invulnerable before being hurted again

	private GameObject crater;									// Crater folder visual
	private GameObject floorBeforeCrater;							// Floor before the boss fall
	private GameObject bossCarcasse;							// Carcasse du boss
	private GameObject decalsExplosion;							// Decals crater

	public float timeWaitEntry = 6f;							
	private float actTimeWaitEntry;

	public Material BossMat;									// Material to change when hurted
	public float Hit;											// Val to index to change material when hurted

	public static BossParis Instance;							// Unique instance

	public Transform BodyToShake;								// Variable contient l'objet a shake quand le boss bouge
	private float inclinaison; 									// Variable d'inclinaison du boss, pour rendre le mouvement moins sec

	// -- Pourrissement graphique : particules et Panels --
	public ParticleSystem[] GrindParticles; 					// Grind particle
	public Transform[] Panels;
	public Vector3[] PanelMove;
	private float PanelAngle;
	public float PanelX;
	public float PanelYBase;
	public float PanelY;
	public float PanelZBase;
	public float PanelZ;
	private float[] PanelSwitch = new float[3];
	// -----------------------------------------------

	public Animator capotAnimator;								// Animator for capot
	public ParticleSystem stunStars;							// When the boss is stun
	/// <summary>
	/// -1 means the death sequence has not started; a positive value counts down at half speed and
	/// FinalDeath runs when it hits 0.
	/// </summary>
	private float AmorceDeath = -1;								// Death
	/// <summary>
	/// Positive while counting down to hiding the Graph child; -1 or 0 means idle.
	/// </summary>
	private float alarmkillgraph = -1;
	public ParticleSystem[] dieParticles;						// Particles FX when dying
	public LightFlash lightFlash;								// Flash cored boss
	public Transform cutSceneDead;								// Cutscene when the boss die

	void Start () 
	{
		// Staggered first timers so the three panels don't switch texture on the same frame.
		for (int i=0; i<3; i++)
		{
			PanelSwitch[i] = Random.Range(2f, 4f);
		}
		Instance = this;

		BossMat.SetFloat("_Hit",0);																	
		boss = transform.FindChild("Graph");
		crater = GameObject.Find("BossTokyoCratere");
		bossCarcasse = crater.transform.FindChild("m_bossTokyoCarcasse").gameObject;
		bossCarcasse.SetActive(false);
		floorBeforeCrater = GameObject.Find("FloorBeforeCrater");
		decalsExplosion = crater.transform.FindChild("Decals").gameObject;
		decalsExplosion.SetActive(false);
		crater.SetActive(false);
		audioBoss = GetComponent<AudioMultiSound>();		

		// Resets hp from hpMax, so the inspector value of hp is ignored at start.
		hp = hpMax;

		bossAnimation = boss.GetComponent<Animation>();
		// Queued so "fall" starts only after "idle" ends; bossEntry stays 0 until both finish.
		bossAnimation.PlayQueued("idle");
		bossAnimation.PlayQueued("fall");

		BossCore.GetComponent<MeshRenderer>().material.SetFloat("_batteryEnergy",0.01f);

		// Init cannons arm/disarm
		cannonsPosition1Lives[0].GetComponentInChildren<Animation>().Play("disarm");
		cannonsPosition1Lives[1].GetComponentInChildren<Animation>().Play("disarm");
		cannonsPosition1Lives[2].GetComponentInChildren<Animation>().Play("disarm");
	}

	void Update () 
	{
	
		if(alarmkillgraph>0)
		{
			// Clamped at 0 so the equality test below fires on exactly one frame.
			alarmkillgraph = Mathf.Max(0, alarmkillgraph - Time.deltaTime);
			if(alarmkillgraph ==0)
			{
				transform.FindChild("Graph").gameObject.SetActive(false);
			}
		}

		if (AmorceDeath != -1 && AmorceDeath != 0)
		{
			float prev = AmorceDeath;
			// Halved delta makes the 1.5 start last 3 seconds.
			AmorceDeath = Mathf.Max(0,AmorceDeath - Time.deltaTime/2);
			// Floor(x*6) changes every 1/6 of AmorceDeath, so an explosion spawns about every
			// third of a second until it drops to 0.5.
			if (Mathf.Floor(prev*6) != Mathf.Floor(AmorceDeath*6) && AmorceDeath > 0.5f)
				ManagerGame.instance.Explosion(transform.position + Vector3.up*5 + Random.insideUnitSphere * 5, 5, false, 1, Particle.manager.ExplosionSimple,null);
			if (AmorceDeath == 0)
				FinalDeath();
		}

		// End of the boss is dead, player go to tokyo
		if (lives == 0 && !bossWin)
		{
			actTimeWaitWin += Time.deltaTime;
			if (actTimeWaitWin > timeWaitWin)
			{
				bossWin = true;
				PlayerController.instance.WinGame();
			}
		}

		for (int i=0; i<3; i++)
		{
			PanelSwitch[i] = Mathf.Max(0,PanelSwitch[i]-Time.deltaTime);
			if (PanelSwitch[i] == 0)
			{
				PanelSwitch[i] = Random.Range(3f, 5f);
				SwitchPanelTexture(false, Panels[i]);
			}
		}
		// Wrapped at 2π so the angle stays small over a long fight.
		PanelAngle = (PanelAngle + Time.deltaTime/3) % (Mathf.PI*2);

		// Shake effects
		for (int i=0; i<3; i++)
		{
			// Offsets of a third of a turn keep the three panels evenly spaced on their orbit.
			float a = PanelAngle + i/3f*Mathf.PI*2;
			Vector3 right = AnarCam.instance.transform.right;
			Vector3 fwd = AnarCam.instance.transform.forward;
			right = new Vector3(right.x,0,right.z);
			fwd = new Vector3(fwd.x,0,fwd.z);
			Panels[i].rotation = Quaternion.LookRotation(right,-fwd);
			// Moves a tenth of the way to the target each frame, so panels trail the body
			// smoothly; the step depends on frame rate.
			Panels[i].position += (
				BodyToShake.position +
				BodyToShake.up*(PanelZBase + Mathf.Sin(a) * PanelZ) +
				BodyToShake.forward*(PanelYBase + PanelY * Mathf.Abs(Mathf.Sin(a))) +
				BodyToShake.right*(Mathf.Cos(a) * PanelX) - Panels[i].position)/10;
			Panels[i].GetChild(0).RotateAround(Panels[i].GetChild(0).position,Vector3.up,Time.deltaTime * 200);
			if (Hit > 0)
				Panels[i].position += Random.insideUnitSphere * Hit * 0.4f;
		}

		// If the boss is moving, replace particles
		if (state != 0)
		{
			for (int i = 0; i < GrindParticles.Length; i++)
			{
				GrindParticles[i].enableEmission = false;
			}
		}
		// Decays the lean by 1/40 per frame toward 0.
		inclinaison += -inclinaison/40; 

		if (Input.GetKeyDown(KeyCode.X) && !ManagerGame.keyboardFrozen) // Touche X -> enleve une vie au boss pour assurer la progression
		{
			ChangeLife(0);
		}

		if (Input.GetKeyDown(KeyCode.C) && !ManagerGame.keyboardFrozen) // Touche C -> Stun le boss pour debug
		{
			Stun();
		}

		// Manage shake of the boss when hurt
		if (Hit > 0)
		{
			Hit = Mathf.Max(0, Hit - Time.deltaTime * 1.5f);
			BossMat.SetFloat("_Hit", Hit);
			// Immediately overwritten by the line below, which adds the lean term.
			BodyToShake.localRotation = Quaternion.Euler(new Vector3(0, 10 * Hit * Mathf.Sin(Hit * Mathf.PI * 2 * 4), 0));
		}
		// Hit falls from 1 to 0 in about 0.67 s; sin(Hit·8π) gives about 2.7 swings fading out, up
		// to ±10 degrees.
		BodyToShake.localRotation = Quaternion.Euler(new Vector3(0, inclinaison/2.5f + 10 * Hit * Mathf.Sin(Hit * Mathf.PI * 2 * 4), 0));

		// While Wait's timer runs, the whole fight loop and the entry sequence are paused.
		if (actTimeWait < timeWait) // Juste apres un stun, ou attends derriere un couvercle, attends un moment aleatoire
		{
			actTimeWait += Time.deltaTime;

			// Rotation stun curve when he's hurted
			if (rotationStun)
			{
				// 1 - curve(t/T) scales the spin speed; with a curve rising from 0 to 1 the spin
				// starts at speedRotationStun and eases to a stop.
				transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + (1-curveRotationStun.Evaluate(actTimeRotationStun/timeRotationStun)) * speedRotationStun * Time.deltaTime, transform.rotation.eulerAngles.z);

				actTimeRotationStun += Time.deltaTime;
				if (actTimeRotationStun > timeRotationStun)
				{
					actTimeRotationStun = 0;
					rotationStun = false;
				}
			}
		}
		else
		{
			if (lives > 0)
			{
				// A stun opens the capot with Wait(10); once that wait elapses the capot is closed
				// here.
				if (capotOpen && lives > 0)
				{
					CloseCapot();
				}

				if (bossEntry < 2)
				{
					if (bossEntry == 0)
					{
						if (!bossAnimation.isPlaying)
						{
							bossEntry = 1;
							ParticleSystem[] parts = boss.GetComponentsInChildren<ParticleSystem>();
							foreach (ParticleSystem p in parts)
								p.Stop();
							crater.SetActive(true);
							Destroy(floorBeforeCrater);
							crater.GetComponentInChildren<ParticleSystem>().Play();
							// The sphere turns solid only after landing, so players are not
							// blocked during the fall.
							GetComponent<SphereCollider>().isTrigger = false;
							AnarCam.instance.Shake(1.5f,0.8f);
							cannonsPosition1Lives[1].GetComponentInChildren<Animation>().Play("arm");
							audioBoss.PlaySpecific(0, 1);
						}
					}
					else if (bossEntry == 1)
					{
						// Boss fall
						tag = "Untagged";

						actTimeWaitEntry += Time.deltaTime;

						if (actTimeWaitEntry > timeWaitEntry)
						{
							bossEntry = 2;
							tag = "AutoAimable";
						}
					}
				}
				else
				{
					if (invulnerable) // When hurt the boss, be invulnerable
					{
						actTimeInvulnerable += Time.deltaTime;
						if (actTimeInvulnerable > timeInvulnerable)
						{
							invulnerable = false;
							actTimeInvulnerable = 0;
						}
					}

					if (state == 0) // Rotate the boss to the center of the group of players
					{
						// Points from the players to the boss; the result then faces away from the
						// players, and fire direction uses -forward to match.
						Vector3 dir = (transform.position - PlayerController.meanPointRioters).normalized;
						Quaternion lookRot = Quaternion.LookRotation(dir);
						// Lean gets the turn error clamped to ±10 degrees, divided by 40, so sharp
						// turns don't jerk the body.
						inclinaison += Mathf.Min(10, Mathf.Max(-10, lookRot.eulerAngles.y - transform.localRotation.eulerAngles.y - inclinaison))/40;
						Vector3 old = transform.forward;
						// rotationSpeed[lives] + 2 keeps a minimum turn rate even if an entry is
						// 0.
						transform.localRotation = Quaternion.Slerp(transform.rotation, lookRot, Time.deltaTime * (rotationSpeed[lives]+2));
						if (Vector3.Distance(old,transform.forward) > 0.05f)
						{
							for (int i = 0; i < GrindParticles.Length; i++)
							{
								GrindParticles[i].enableEmission = true;
								if (!GrindParticles[i].isPlaying)
									GrindParticles[i].Play();
							}
						}

						// After a life change this is false; the boss must first face the players
						// within 10 degrees and swap cannon sets before the shooting timer runs
						// again.
						if (newCannonsSets)
						{
							actTimeShoot += Time.deltaTime;
							if (actTimeShoot > timeShoot[lives])
							{
								actTimeShoot = 0;
								state = 1;
							}
						}
						else if (Quaternion.Angle(transform.rotation, lookRot) < 10)
						{
							audioBoss.PlaySpecific(2, 1);
							newCannonsSets = true;

							// Close Arm Disarm Cannon
							if (lives == 2)
							{
								cannonsPosition1Lives[0].GetComponentInChildren<Animation>().Play("arm");
								cannonsPosition1Lives[1].GetComponentInChildren<Animation>().Play("disarm");
								cannonsPosition1Lives[2].GetComponentInChildren<Animation>().Play("arm");
							}
							else if (lives == 1)
							{
								cannonsPosition1Lives[1].GetComponentInChildren<Animation>().Play("arm");
							}
							else if (lives == 0)
							{
							}
						}
					}
					else if (state == 1) // Cannons shoot wave
					{
						actTimeWaitBeforeShoot += Time.deltaTime;

						// Any lives value above 3 leaves this null and the foreach below throws.
						GameObject[] cannons = null;
						if (lives == 3)
						{
							cannons = cannonsPosition3Lives;
						}
						else if (lives == 2)
						{
							cannons = cannonsPosition2Lives;
						}
						else if (lives <= 1)
						{
							cannons = cannonsPosition1Lives;
						}

						actTimeBetweenWave += Time.deltaTime;
						if (actTimeBetweenWave > timeBetweenWave[lives])
						{
							actTimeBetweenWave = 0;
							audioBoss.PlaySpecific(3, 1);
							foreach (GameObject obj in cannons)
							{
								Transform top = obj.transform.FindChild("m_boss_sentry");
								top.GetComponent<Animation>().Play("shoot");
								top.GetChild(0).GetChild(0).GetComponent<ParticleSystem>().Play();

								GameObject missileKind = missileExplosive;
								// A cops missile is only picked while the broken counter has not
								// reached its limit.
								if (Random.Range(0, 100) < missileCopsChance[lives] && missilesLaunchedSinceBroken < missileBrokenEveryXMissiles[lives])
								{
									missileKind = missileCops;
								}

								// Rotation is taken from the explosive prefab for both kinds.
								GameObject missile = Instantiate(missileKind,obj.transform.position - obj.transform.up*1,missileExplosive.transform.rotation) as GameObject;
								Missile mi = missile.GetComponent<Missile>(); 
								if (missileKind == missileCops)
									missile.transform.position = obj.transform.position;

								mi.timeToGetToTarget = missileTimeToTarget[lives];
								mi.precisionRandomness = missilePrecisionRandomness[lives];
								mi.precisionPrediction = missilePrecisionPrediction[lives];
								mi.firedirection = -obj.transform.forward;

								missilesLaunchedSinceBroken++;
								// Counter goes past the limit: with a limit of 5, the 6th missile
								// is broken and the count restarts.
								if (missilesLaunchedSinceBroken > missileBrokenEveryXMissiles[lives])
								{
									missilesLaunchedSinceBroken = 0;
									mi.broken = true;
								}

								mi.Launch();
							}
							waveNumber++;
						}

						// Despite the name, this counts volleys: every cannon fires once per
						// volley.
						if (waveNumber >= missilesPerWave[lives])
						{
							waveNumber = 0;
							state = 2;
						}
					}
					else if (state == 2)// After shoot, close all cannons
					{
						actTimeWaitAfterShoot += Time.deltaTime;


						if (actTimeWaitAfterShoot > timeWaitAfterShoot[lives])
						{
							actTimeWaitAfterShoot = 0;
							state = 0;
						}
					}
				}
			}

			if (Input.GetKeyDown(KeyCode.O) && !ManagerGame.keyboardFrozen) // Touche O -> stun le boss pour debug
			{
				Stun();
			}
		}
	}

	public void Stun() // Appel le stun du boss, dont l'animation : couvercle ouvert et particules tourbillon
	{
		rotationStun = true;
		timeRotationStun = Random.Range (1.5f, 2f);
		Hurt();
		audioBoss.PlaySpecific(1, 1);
		stunStars.Play();
		// 10 s pause: rotation and shooting stop while the capot is open for damage.
		Wait(10f);
		OpenCapot();
	}


	// ***************
	// DAMAGES
	// ***************

	public int hpMax = 300;
	public int hp = 300;

	public void Damages(int nbDamages) // Fonction appelee au touche de la ball, lie au script BossParisCore -> appellee par PlayerController
	{
		hp -= nbDamages;
		BossCore.GetComponent<MeshRenderer>().material.SetFloat("_batteryEnergy", Mathf.Lerp(0.15f, 0.95f, 1 - (float)hp / (float)hpMax));
		// Integer division: with hpMax 300 the thresholds are 100 and 200. Checking the lower one
		// first means one big hit can drop from 3 lives straight to 1.
		if (hp < hpMax / 3 * 1 && lives > 1)
		{
			ChangeLife(1);
			CloseCapot();
		}
		else if (hp < hpMax / 3 * 2 && lives > 2)
		{
			ChangeLife(2);
			CloseCapot();
		}
		
		AnarCam.instance.Shake(0.3f, 0.8f);
		Hurt();
		audioBoss.PlaySpecific(3, 1);
		// hp ≤ 0 forces lives to 0 even if the core steps skipped lives 1 or 2.
		if (hp <= 0 && lives != 0)
		{
			hp = 0;
			ChangeLife(0);
			OpenCapot();
			tag = "Untagged";
		}
	}

	public void CloseCapot() // Appel pour fermer le couvercle pour le gameplay et arreter les visuels
	{
		capotOpen = false;
		capotAnimator.SetTrigger("Close");
		tag = "AutoAimable";
	}

	public void OpenCapot() // Appel pour ouvrir le couvercle pour le gameplay et activer les visuels
	{
		capotAnimator.SetTrigger("Open");
		capotOpen = true;
		tag = "Untagged";
	}

	public void ChangeLife(int newLife) // Change le nombre de vie, change ensuite le gameplay (vitesse, rotation, type de missiles, etc..)
	{
		lives = newLife;
		// False makes state 0 rotate and re-arm cannons before the next shot.
		newCannonsSets = false;
		audioBoss.PlaySpecific(1, 1);
		// Wait(1) replaces any longer wait in progress, including the 10 s stun wait.
		Wait(1);
		// The AmorceDeath check keeps the death cutscene from starting twice.
		if (lives <= 0 && AmorceDeath == -1)
		{
			Sound.Manager.EnergyFail.Play();
			AmorceDeath = 1.5f;
			AnarCam.instance.PlayMiniCutscene(cutSceneDead,false);
		}
	}
	
	public void FinalDeath()
	{
		for (int i=0; i<Panels.Length; i++)
		{
			Panels[i].localScale = Vector3.zero;
			ManagerGame.instance.Explosion(Panels[i].position,0f,true,1,Particle.manager.ExplosionHeavyFast,null);
		}
		Music.Manager.PlayVictory();
		transform.FindChild("Part").GetComponent<ParticleSystem>().Play();
		audioBoss.PlaySpecific(4, 1);
		ManagerGame.instance.SlowMotion(5);
		// Graph is hidden 0.4 s later so the explosion effects play over it first.
		alarmkillgraph = 0.4f;
		foreach (ParticleSystem s in dieParticles)
		{
			s.Play();
		}
		lightFlash.enabled = true;
		bossCarcasse.SetActive(true);
		decalsExplosion.SetActive(true);
		tag = "Untagged";
		BossCore.transform.parent.tag = "Untagged";
		Sound.Manager.ExplosionHeavy.Play();
	}
	
	/// <summary>
	/// Restarts the pause; calling it again sets a new duration, it does not add to the old one.
	/// </summary>
	private void Wait(float _timeWait)
	{
		timeWait = _timeWait;
		actTimeWait = 0;
	}
	
	public void Hurt()
	{
		Hit = 1;
		BossMat.SetFloat("_Hit",Hit);
		for (int i=0; i<3; i++)
		{
			SwitchPanelTexture(true, Panels[i]);
			// Hurt textures hold for 2 to 3 s before Update switches back to normal ones.
			PanelSwitch[i] = Random.Range(2f, 3f);
		}
	}
	
	public void SwitchPanelTexture(bool hurt, Transform panel)
	{
		// Range with int arguments excludes 3, so r is 0, 1 or 2.
		int r = Random.Range(0,3);
		
		if (!hurt)
		{
			if (r == 0) { panel.GetComponent<Renderer>().material.SetFloat("_mainTexXOffset",0f);
			panel.GetComponent<Renderer>().material.SetFloat("_mainTexYOffset",0); }
			if (r == 1) { panel.GetComponent<Renderer>().material.SetFloat("_mainTexXOffset",0f);
			panel.GetComponent<Renderer>().material.SetFloat("_mainTexYOffset",-0.2f); }
			if (r == 2) { panel.GetComponent<Renderer>().material.SetFloat("_mainTexXOffset",0.33f);
			panel.GetComponent<Renderer>().material.SetFloat("_mainTexYOffset",0); }
		}
		else
		{
			if (r == 0) { panel.GetComponent<Renderer>().material.SetFloat("_mainTexXOffset",0.33f);
			panel.GetComponent<Renderer>().material.SetFloat("_mainTexYOffset",-0.2f); }
			if (r == 1) { panel.GetComponent<Renderer>().material.SetFloat("_mainTexXOffset",0.66f);
			panel.GetComponent<Renderer>().material.SetFloat("_mainTexYOffset",-0.2f); }
			if (r == 2) { panel.GetComponent<Renderer>().material.SetFloat("_mainTexXOffset",0.66f);
			panel.GetComponent<Renderer>().material.SetFloat("_mainTexYOffset",0f); }
		}
	}
}
