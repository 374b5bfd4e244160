/*
 * Runs a boss fight as a per-frame state machine in Update. Phase -1 is an intro cutscene, 0 sets
 * up a wait, 1 launches tsunami waves, 2 flies across the island dropping mines, and 3 raises
 * pillars topped by an aquarium that the boss moves into. Other scripts move it on through
 * PillarDestroyed, AquariumBroken and Damage. A shared timer set by Wait blocks the phase logic
 * and may turn the island pivot. MoveTo runs a separate rise, hold and descend motion. actStep
 * counts down the rounds left and selects each round's settings from steps.
 */
using UnityEngine;
using System.Collections;

public class SharkBoss : MonoBehaviour {

    public static SharkBoss instance;

    public float islandRadius = 40;

    [HideInInspector]
    public Transform centerOfIsland;

    public GameObject tsunamiPrefab;
    public GameObject dangerZone;
    private bool dead = false;

    private Vector3 previousPosition;

    private Animator animatorFish;
    public ParticleSystem partSwim;
    public TrailRenderer trailRendererSwim;

    [HideInInspector]
    public int actStep = 3;

    private int phase = -1;
    /// <summary>
    /// Health for the current round. Damage lowers it only in phase 3 and refills it to stepLifeMax
    /// when a round is lost without the boss dying.
    /// </summary>
    public float stepLife = 250;
    public float stepLifeMax = 250;

    // wait
    public float actTimeWait = 0;
    public float timeWait = 0;
    private bool waitAndTurn = false;
    private bool afterWaitNextPhase = false;

    // danger zone
    public float dangerZoneSize = 10f;
    private Material dangerZoneMat;

    // tsunamies
    private int tsunamiState = 0;
    private int actNbWaves = 0;
    private bool prepareForTsunami = false;
    private bool tsunamiShake = false;
    public GameObject[] randomPropsSpawned;

    // mines
    private Vector3 minesDropStartPosition;
    private Vector3 minesDropFinalDestination;
    private float heightDropMines = 50;
    private float actTimeDropMines = 0;
    public GameObject prefabMines;
    private float actDropCurMine = 0;
    private float timeDropCurMine = 0;
    public AnimationCurve animDropMines;
    public AnimationCurve animCurMine;
    public AnimationCurve animCurMineY;

    private bool minesFeedbacksStartDone = false;

    // pillars
    [HideInInspector]
    public Vector3 positionBeforePillar;
    private Vector3 pillarsPosition;
    public GameObject[] pillars;
    public GameObject pillarAquarium;
    public GameObject pillarBase;
    private bool pillarsCreated;
    /// <summary>
    /// Vertical gap between stacked pillars, and also how far each standing pillar drops in
    /// PillarDestroyed.
    /// </summary>
    private float pillarOffset = 2;
    /// <summary>
    /// Overwritten in Awake with the starting local height. It is the low end of the jump arc in
    /// the cutscene and the mine run.
    /// </summary>
    private float baseYposition = 21;
    public BossSharkBase basePillar;
    public bool inAquarium;
    public Animation animationCouvercle;

    //particules
    public ParticleSystem partSandAppear;
    public ParticleSystem partSandDig;
    public ParticleSystem partSandPreTsunami;

    private float actTimeAutoEndPillars;
    /// <summary>
    /// Picked when the pillars are created: 45 seconds if any wreck ball is carried by the crowd,
    /// else 30. After that time the aquarium breaks without costing a round.
    /// </summary>
    private float timeAutoEndPillars = 10;
    private float timeAutoEndPillarsWithBalls = 45;
    private float timeAutoEndPillarsWithoutBalls = 30;

    // steps
    public BossStep[] steps;

    // moveto
    public Vector3 basePositionMoveTo;
    public Vector3 endPositionMoveTo;
    private float actTimeMoveTo = 0;
    /// <summary>
    /// Durations of MoveTo's rise, hold and descent, so at least three entries are needed.
    /// AquariumBroken waits for their sum.
    /// </summary>
    public float[] moveToTime;
    private int moveToStep = 0;
    private bool isMovingTo = false;
    public AnimationCurve animMoveToOut;
    public AnimationCurve animMoveToIn;
    private float moveToHeight = 35;

    public bool closeAfterAnim = false;

    // turn in aquarium
    private float actTimeTurnInAquarium = 0;
    private float turnInAquariumBaseRotation = 0;
    public AnimationCurve animTurnInAquarium;

    // map
    private Material MatWet = null;
    private float prevWet = -1;
    private float WetPlaya = 0f;

    // trail water
    public Transform TrailWater = null;
    private Vector3 startTrailPos;
    private float TrailAngle = 0f;

    //cutScene
    private int cutSceneState = 0;
    public Transform basePositionCutscene;
    private Vector3 baseStartPosition;
    private float actTimeCutScene = 0;
    private float timeTurnInAquarium = 1.0f;
    private float timeCutScene = 4;
    private bool slowMoIntroDone;

    private float timeSplashDead = 3;
    private float actTimeSplashDead = 0;

    public bool bossDebugEnd;

    void Awake() {
        // Debug start at round 1 in the mine phase with a 1 second mine interval, which skips the
        // intro cutscene.
        if (bossDebugEnd) {
            actStep = 1;
            phase = 2;
            timeDropCurMine = 1.0f;
            pillarAquarium.GetComponent<BossSharkPillar>().glassState = 2;
        }
        instance = this;
        // Only y and z are reused; Update replaces x with the sideways sway.
        startTrailPos = TrailWater.localPosition;
        // The parent is the island pivot. Turning waits rotate it, and the boss, as its child,
        // turns along.
        centerOfIsland = transform.parent;
        dangerZoneMat = dangerZone.GetComponent<MeshRenderer>().material;
        animatorFish = GetComponentInChildren<Animator>();
        baseYposition = transform.localPosition.y;
        previousPosition = transform.position;
        baseStartPosition = transform.position;
        actTimeMoveTo = 0;
        // Starting the spin timer at its end keeps the aquarium spin from playing at startup.
        actTimeTurnInAquarium = timeTurnInAquarium;

        // Needs a scene object named WetPlaya with a Renderer, whose material the wetness value
        // drives.
        MatWet = GameObject.Find("WetPlaya").GetComponent<Renderer>().material;

    }

    void Start() {
        // Unparents CamPoint3 so later movement of its former parent no longer carries it.
        GameObject.Find("CamPoint3").transform.parent = null;
    }

	// Update is called once per frame
	void Update () {
        // TrailAngle cycles through 0..1 at 1.5 cycles per second and gives a sway of up to 1.3
        // units. For example, 0.25 gives x = sin(pi/2) * 1.3 = 1.3.
        TrailAngle = (TrailAngle + Time.deltaTime * 1.5f) % 1f;
        TrailWater.localPosition = new Vector3(Mathf.Sin(TrailAngle * 3.14159265f * 2f) * 1.3f, startTrailPos.y, startTrailPos.z);

        // Writes the material only when SetWetPlaya changed the value; prevWet starts at -1 so the
        // first frame writes. WetPlaya 0 maps to -0.873, 1 to 0.65, and 0.5 to about -0.11.
        if (prevWet != WetPlaya)
        {
            prevWet = WetPlaya;
            MatWet.SetFloat("_Progress", Mathf.Lerp(-0.873f, 0.65f, WetPlaya));
        }

        // Keypad plus triples game speed and keypad minus restores it, unless the keyboard is
        // frozen.
        if (Input.GetKeyDown(KeyCode.KeypadPlus) && !ManagerGame.keyboardFrozen)
        {
            Time.timeScale = 3;
        }
        if (Input.GetKeyDown(KeyCode.KeypadMinus) && !ManagerGame.keyboardFrozen)
        {
            Time.timeScale = 1;
        }

        // Stage 0 lifts from the start point by moveToHeight, stage 1 holds, and stage 2 descends
        // from above the target. Each stage runs moveToTime[stage] seconds along its curve, with
        // the timer reset between stages.
        if (isMovingTo) {
			if(actTimeMoveTo < moveToTime[moveToStep]) {
				actTimeMoveTo += Time.deltaTime ;
				if(moveToStep == 0) {
					//en haut
                    transform.position = Vector3.Lerp(basePositionMoveTo, basePositionMoveTo + new Vector3(0, moveToHeight, 0), animMoveToOut.Evaluate(actTimeMoveTo / moveToTime[moveToStep]));
                } else if(moveToStep == 1) {
					//attente
				} else if(moveToStep == 2) {
					//descendre
                    transform.position = Vector3.Lerp(endPositionMoveTo + new Vector3(0, moveToHeight, 0), endPositionMoveTo, animMoveToIn.Evaluate(actTimeMoveTo / moveToTime[moveToStep]));
				}
				if(actTimeMoveTo >= moveToTime[moveToStep]) {
					actTimeMoveTo = 0;
					moveToStep ++;
					// After the descent the move ends, and if closeAfterAnim is set the lid
					// closes.
					if(moveToStep >= 3) {
						// mouvement fini
						isMovingTo = false;
						moveToStep = 0;
						if(closeAfterAnim) {
                            animationCouvercle.Play("animCouvercleCloseB");
						}
					}
				}
			}
		}
		if(!dead) {
			// TurnInAquarium resets this timer. For timeTurnInAquarium seconds the boss spins one
			// full turn around y following animTurnInAquarium, then the swim animation and
			// particles stop.
			if(actTimeTurnInAquarium < timeTurnInAquarium) {
				actTimeTurnInAquarium += Time.deltaTime ;
				transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, turnInAquariumBaseRotation + 360 * animTurnInAquarium.Evaluate(actTimeTurnInAquarium / timeTurnInAquarium), transform.rotation.eulerAngles.z));
				if(actTimeTurnInAquarium >= timeTurnInAquarium) {
					animatorFish.SetBool("aquariumSwim", false);
					partSwim.Stop();
				}
			} else {
				// Outside the aquarium the boss faces its direction of travel since last frame. If
				// it did not move, the rotation is kept, which avoids a zero direction.
				if(!inAquarium) {
					if(previousPosition != transform.position) {
						Vector3 movingDir = (transform.position - previousPosition).normalized;
						transform.rotation = Quaternion.LookRotation(movingDir);
					}
				} else {
					transform.LookAt(PlayerController.meanPointRioters);
				}
			}

			// Pins the boss 4 units above the aquarium, except while MoveTo is animating it there
			// or back.
			if(inAquarium && !isMovingTo) {
                transform.position = pillarAquarium.transform.position + new Vector3(0, 4f, 0);
            }
			previousPosition = transform.position;
			// While a wait runs, the phase logic in the else branch is skipped and only the
			// wait-time effects below run.
			if(actTimeWait < timeWait) {
				actTimeWait += Time.deltaTime;
				if(waitAndTurn) {
					// Turns the island pivot by the round's rotateArroundSpeed in degrees per
					// second.
					centerOfIsland.transform.Rotate(new Vector3(0, steps[actStep].rotateArroundSpeed * Time.deltaTime, 0));
				}
				
				if(actTimeWait >= timeWait && afterWaitNextPhase) {
					afterWaitNextPhase = false;
					phase ++;
				}

                // In phase 3 this wait is the 5 second warning before the pillars. The danger zone
                // grows along the player's gauge curve and switches to the last-chance colour for
                // the final 2 seconds.
                if (phase == 3)
                {
                    //dangerZone
                    dangerZone.transform.localScale = Vector3.one * dangerZoneSize * PlayerController.instance.gaugePopCurve.Evaluate(actTimeWait / timeWait);
                    partSandDig.transform.localScale = dangerZone.transform.localScale;
                    if (actTimeWait > timeWait - 2)
                    {
                        dangerZoneMat.SetColor("_Col", ManagerGame.instance.colorDangerZoneLastChance);
                    }
                }

                // Four seconds before a tsunami interval ends, this shakes the camera and starts
                // the pre-tsunami sand. It happens once per wave, because tsunamiShake is cleared
                // after each wave.
                if(phase == 1 && !tsunamiShake && actTimeWait > steps[actStep].timeSpawnTsunami -4) {
					AnarCam.instance.Shake(6f, 0.25f);
                    partSandPreTsunami.Play();
                    tsunamiShake = true;
                    Sound.Manager.Earthquake.Play();
                }
            } else {
				// State 0 slides from the cutscene point to the start over timeCutScene seconds.
				// State 1 jumps to the mirrored side, with height on animDropMines and slow motion
				// after 0.5 seconds. State 2 only splashes. The timer is not reset on leaving
				// state 2, so the next frame moves to state 3 and the fight begins.
				if(phase == -1) {
					actTimeCutScene += Time.deltaTime ;
					if(cutSceneState == 0) {
						//plouf dans l'eau
                        transform.position = Vector3.Lerp(basePositionCutscene.position, baseStartPosition, actTimeCutScene / timeCutScene);
					} else if(cutSceneState == 1) {
						//mouvement pour le tsunami (sauter en l'air)
						transform.localPosition = Vector3.Lerp(minesDropStartPosition, minesDropFinalDestination, actTimeCutScene / timeCutScene);
						transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(baseYposition, heightDropMines, animDropMines.Evaluate(actTimeCutScene / timeCutScene)), transform.localPosition.z);

                        if(actTimeCutScene > 0.5f && !slowMoIntroDone) {
                            //slowmo
                            ManagerGame.instance.SlowMotion(4f);
                            slowMoIntroDone = true;
                        }
                    }
					if(actTimeCutScene > timeCutScene) {
						cutSceneState ++;
						if(cutSceneState == 1) {
							minesDropStartPosition = transform.localPosition;
							// Negating local x and z mirrors through the pivot to the opposite
							// side, so (10, y, -5) becomes (-10, y, 5).
							minesDropFinalDestination = new Vector3(transform.localPosition.x * -1, transform.localPosition.y, transform.localPosition.z * -1);
							actTimeCutScene = 0;
                            Particle.manager.BossWaterSplash.PlayOneShot(transform.position);
                            Sound.Manager.WaterSplash.Play();
                        }
                        if (cutSceneState == 2)
                        {
                            //boom
                            Particle.manager.BossWaterSplash.PlayOneShot(transform.position);
                            Sound.Manager.WaterSplash.Play();
                        }
                    }
					if(cutSceneState > 2) {
						phase = 0;
					}

                    // If the camera reports cutscene position 1, the intro is cut short: the boss
                    // is placed at a fixed local point, it splashes, slow motion stops and the
                    // fight starts.
                    if (AnarCam.instance.CutscenePos == 1)
                    {
                        transform.localPosition = new Vector3(19.7f, 27.53f, -20.3f);
                        Particle.manager.BossWaterSplash.PlayOneShot(transform.position);
                        Sound.Manager.WaterSplash.Play();
                        ManagerGame.instance.StopSlowMotion();
                        phase = 0;
                    }
                } else if(phase == 0) {
					// attente
					Wait(steps[actStep].timeSpawnTsunami, true, false);
					phase = 1;
					tsunamiState = 0;
				} else if(phase == 1) {
					// tsunami
					if(prepareForTsunami) {
						Tsunami();
						actNbWaves ++;

                        prepareForTsunami = false;
                        tsunamiShake = false;
                        // After nbWaves waves, the boss waits waitBeforeMines, then flies the same
                        // mirrored path as the intro. The mine interval is timeDropMines /
                        // (nbMines + 1), for example 5 / (4 + 1) = 1 second.
                        if (actNbWaves >= steps[actStep].nbWaves) {
							actNbWaves = 0;
							Wait(steps[actStep].waitBeforeMines, true, false);
							// next phase (mines)
							minesDropStartPosition = transform.localPosition;
							minesDropFinalDestination = new Vector3(transform.localPosition.x * -1, transform.localPosition.y, transform.localPosition.z * -1);
							phase = 2;
							actTimeDropMines = 0;
							timeDropCurMine = steps[actStep].timeDropMines / ((float)steps[actStep].nbMines + 1);

                            Particle.manager.BossWaterSplash.PlayOneShot(transform.position);
                            Sound.Manager.WaterSplash.Play();
                        }
                    } else {
						prepareForTsunami = true;
						animatorFish.SetTrigger("tsunami");

                        Particle.manager.BossWaterSplash.PlayOneShot(transform.position);
                        Sound.Manager.WaterSplash.Play();
                        partSandPreTsunami.Stop();
                        Wait(0.75f, false, false);
					}
				} else if(phase == 2) {
					// mines
					actTimeDropMines += Time.deltaTime;

					// Start splash once per mine run; the flag is cleared when the run ends.
					if(!minesFeedbacksStartDone) {
						minesFeedbacksStartDone = true;
                        Particle.manager.BossWaterSplash.PlayOneShot(transform.position);
                        Sound.Manager.WaterSplash.Play();
                    }
					// When the run ends, the pillar phase begins with a 5 second warning. The spot
					// is up to 20 units from the island centre in a random direction. The Vector2
					// direction's y becomes the world z offset.
					if(actTimeDropMines >= steps[actStep].timeDropMines) {
                        Particle.manager.BossWaterSplash.PlayOneShot(transform.position);
                        Sound.Manager.WaterSplash.Play();
                        phase = 3;
                        Wait(5, true, false);
						pillarsCreated = false;
                        // pillars fall there
                        float pillarsOriginPosition = 20f;
                        Vector3 randomDirection = Random.insideUnitCircle.normalized * Random.Range(0, pillarsOriginPosition);
						pillarsPosition = centerOfIsland.position + new Vector3(randomDirection.x, 0, randomDirection.y);
						pillarsPosition = new Vector3(pillarsPosition.x, 0.68f, pillarsPosition.z);

						dangerZoneMat.SetColor("_Col", ManagerGame.instance.colorDangerZone);
						dangerZone.transform.position = new Vector3(pillarsPosition.x, 0.1f, pillarsPosition.z);
						partSandDig.transform.position = dangerZone.transform.position;
						partSandDig.Play();
                        Sound.Manager.Earthquake.Play();
                        minesFeedbacksStartDone = false;
                    } else {
						// Horizontal path is linear to the mirrored point, while height follows
						// animDropMines between baseYposition and heightDropMines.
						transform.localPosition = Vector3.Lerp(minesDropStartPosition, minesDropFinalDestination, actTimeDropMines / steps[actStep].timeDropMines);
						transform.localPosition = new Vector3(transform.localPosition.x, Mathf.Lerp(baseYposition, heightDropMines, animDropMines.Evaluate(actTimeDropMines / steps[actStep].timeDropMines)), transform.localPosition.z);

						// The mine timer only advances between 30% and 70% of the run, near the
						// top of the arc. It is not cleared between runs, so leftover time carries
						// over.
						if(actTimeDropMines / steps[actStep].timeDropMines > 0.3f && actTimeDropMines / steps[actStep].timeDropMines < 0.7f) {
							actDropCurMine += Time.deltaTime;
						}
						if(actDropCurMine >= timeDropCurMine) {
							// Each mine is started and disengaged at once. It then gets a drop
							// component that lands it at y -0.11, at most 14 units horizontally
							// from the boss, since the integer range gives 1 to 14 and the
							// direction is flattened.
							GameObject mine = Instantiate(prefabMines, transform.position, prefabMines.transform.rotation) as GameObject;
							mine.GetComponent<Mine>().Start();
							mine.GetComponent<Mine>().Disengage(true);
							BossSharkMineDrop drop = mine.AddComponent<BossSharkMineDrop>();
							Vector3 randomDir = Random.insideUnitSphere.normalized;
                            drop.endPosition = new Vector3(transform.position.x, -0.11f, transform.position.z) + randomDir * (Random.Range(1, 15));
                            drop.endPosition = new Vector3(drop.endPosition.x, -0.11f, drop.endPosition.z);
							drop.animDropMine = animCurMine;
							drop.animDropMineY = animCurMineY;
                            actDropCurMine = 0;
						}
					}
				} else if(phase == 3) {
					// pillars
					if(!pillarsCreated) {
						// creation
						//particules sable
						partSandAppear.transform.position = new Vector3(pillarsPosition.x, pillarsPosition.y, pillarsPosition.z);

						// couvercle
						animationCouvercle.Play("animCouvercleOpenB");
						Sound.Manager.ExplosionHeavy.Play();

                        float pillarsOffset = 1.8f;

						float baseOffset = 1.02f;
						// Rounds already played, so 0 in the first round.
						basePillar.actStep = 3 - actStep;
						for(int i = 0 ; i < steps[actStep].nbPillars ; i++) {
                            pillars[i].transform.position = new Vector3(pillarsPosition.x, pillarsPosition.y + pillarsOffset + pillarOffset * i, pillarsPosition.z);
                            pillars[i].GetComponent<BossSharkPillar>().RestorePillar();
							if(i == 0) {
								pillars[i].GetComponent<BossSharkPillar>().pillarActive = true;
								pillars[i].GetComponent<BossSharkPillar>().canBeDestroyed = true;
								pillarBase.transform.position = new Vector3(pillars[i].transform.position.x, baseOffset, pillars[i].transform.position.z);
							}
							if(i >= steps[actStep].nbPillars - 1) {
                                pillarAquarium.transform.position = new Vector3(pillars[i].transform.position.x, pillars[i].transform.position.y + 1.57f, pillars[i].transform.position.z);
							}
						}
						actTimeAutoEndPillars = 0;

						WreckBallProp[] gizmos = GameObject.FindObjectsOfType<WreckBallProp>();
						bool WreckBallFound = false;

						foreach (WreckBallProp TestGizmo in gizmos) {
							if (TestGizmo.CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCrowd) {
								WreckBallFound = true;
								break;
							}
						}

						if (WreckBallFound) {
							timeAutoEndPillars = timeAutoEndPillarsWithBalls;
						} else {
							timeAutoEndPillars = timeAutoEndPillarsWithoutBalls;
						}

						pillarsCreated = true;


						// position before pillar
						positionBeforePillar = transform.position;
						closeAfterAnim = true;
                        // Flies into the aquarium; the lid closes after arrival because
                        // closeAfterAnim is set.
                        MoveTo(pillarAquarium.transform.position + new Vector3(0, 4f, 0));

                        animatorFish.SetBool("inAquarium", true);
						inAquarium = true;
						partSwim.Stop();

						//friction
						RaycastHit[] hits;
						Ray ray = new Ray(new Vector3(pillarsPosition.x, 0.1f, pillarsPosition.z), Vector3.down);
						hits = Physics.SphereCastAll(ray, dangerZoneSize / 2, 2);
						foreach(RaycastHit hit in hits) {
							if(hit.transform.tag == "Props") {
								Vector3 dir = (hit.transform.position - new Vector3(pillarsPosition.x, 0.1f, pillarsPosition.z)).normalized;
								hit.transform.position = new Vector3(pillarsPosition.x, 2f, pillarsPosition.z) + dir * dangerZoneSize / 2;
								Props prop = hit.transform.GetComponent<Props>();
								if(prop != null && prop.propRigidbody != null) {
									prop.propRigidbody.AddForce(dir * 3, ForceMode.Impulse);
								}
							} else if(hit.transform.tag == "Character") {
								CuteCharacters character = hit.transform.GetComponent<CuteCharacters>();
								if(character.type == 0) {
									// riot we can push him
									character.DamagesReceived(50, null);
								} else {
									// cop we kill him
									character.DamagesReceived(1000, null);
								}
							} else if(hit.transform.GetComponent<Mine>()) {
								hit.transform.GetComponent<Mine>().DestroyMine();
							}
						}

						dangerZone.transform.localScale = Vector3.zero;
						partSandDig.Stop();
						AnarCam.instance.Shake(2f, 0.8f);
						partSandAppear.Play();
						//Black sand fall and push the persons
						foreach(CuteRioter rioter in PlayerController.riotersActive) {
							float distance = Vector3.Distance(rioter.transform.position, pillarAquarium.transform.position);
							if(distance < 25f) {
								Vector3 repulseDirection = (rioter.transform.position - new Vector3(pillarAquarium.transform.position.x, rioter.transform.position.y, pillarAquarium.transform.position.z)).normalized;
								rioter.navMeshAgent.ResetPath();
								rioter.navMeshAgent.velocity = repulseDirection * 35 * (1 - (distance / 20));
							}
						}
					} else {
						// restoration
						actTimeAutoEndPillars += Time.deltaTime;
						// The timeout breaks the aquarium with reallyBroken false, returning the
						// boss without losing a round.
						if(actTimeAutoEndPillars > timeAutoEndPillars) {
							actTimeAutoEndPillars = 0;
							pillarAquarium.GetComponent<BossSharkPillar>().BreakAquarium(false);
						}
					}
					basePillar.baseActive = true;
				}
			}
		} else {
			actTimeSplashDead += Time.deltaTime ;
			// After death, splash sounds play at random 0.2 to 0.35 second gaps, the first after 3
			// seconds.
			if(actTimeSplashDead > timeSplashDead) {
				timeSplashDead = Random.Range(0.2f, 0.35f);
				Sound.Manager.SploshFish.Play();
				actTimeSplashDead = 0;
			}
		}
	}

    /// <summary>
    /// Counts only in phase 3 while alive. Emptying stepLife ends the round: actStep drops, and at
    /// 0 the boss is marked dead, otherwise health refills. Surplus damage is not carried into the
    /// next round.
    /// </summary>
    public void Damage (int nbDamages) {
		if(phase == 3 && !dead) {
			stepLife -= nbDamages;

			if(stepLife <= 0) {
				actStep --;
				if(actStep <= 0) {
					// FEU ROULE
					dead = true;
				} else {
					stepLife = stepLifeMax;
				}
			}
		}
	}

	/// <summary>
	/// Each standing pillar falls pillarOffset lower, staggered 0.25 seconds apart. The first one
	/// found becomes active with its shot 0.5 seconds away, and the boss spins in the aquarium.
	/// When none stand, the boss returns to phase 0 with the island turn off.
	/// </summary>
	public void PillarDestroyed() {
		int nbPillarsActive = 0;
		BossSharkPillar pillarToActivate = null;
		int j = 0;
		foreach(GameObject pilla in pillars) {
			BossSharkPillar pillarScript = pilla.GetComponent<BossSharkPillar>();
			if(!pillarScript.destroyed) {
				nbPillarsActive ++;
				pillarScript.PillarFall(j * 0.25f, 0.5f, pillarScript.transform.position - new Vector3(0, pillarOffset, 0));
				if(j == 0) pillarToActivate = pillarScript;
				j ++;
			}
		}
		basePillar.actStep = 3 - actStep;
		if(pillarToActivate != null) {
			pillarToActivate.pillarActive = true;
			pillarToActivate.actTimeBeforeShoot = pillarToActivate.timeBeforeShoot - 0.5f;
		}
		TurnInAquarium();
		if(nbPillarsActive <= 0) {
			phase = 0;
			waitAndTurn = false;
			Damage(250);
		}	
	}

	/// <summary>
	/// Flies the boss back to positionBeforePillar and waits the full MoveTo time so phase 0 does
	/// not act before landing, for example 1 + 0.5 + 1 = 2.5 seconds. Only a real break costs a
	/// round.
	/// </summary>
	public void AquariumBroken(bool reallyBroken = true) {
        float waitBack = moveToTime[0] + moveToTime[1] + moveToTime[2];
		Wait(waitBack, false, false);
		MoveTo(positionBeforePillar);
		closeAfterAnim = true;
		basePillar.baseActive = false;
		inAquarium = false;
		partSwim.Play();
		animatorFish.SetBool("inAquarium", false);
		if(reallyBroken) {
			// fight phase finished
			actStep --;
			if(actStep <= 0) {
				// feux roules
				StartCoroutine(KillBoss());
			}
		}
		// StartCoroutine runs KillBoss up to its first yield at once, so on the final break dead
		// is already true and the base is hidden instead of sinking.
		if(dead) {
			basePillar.gameObject.SetActive(false);
		} else {
			basePillar.SandDisappear();
		}
		phase = 0;
	}

    /// <summary>
    /// Plays victory music, stops the swim effects and marks the boss dead, then after 5 seconds
    /// starts the camera's win animation.
    /// </summary>
    public IEnumerator KillBoss() {
		Music.Manager.PlayVictory();
		dead = true;
		transform.rotation = Quaternion.Euler(0 , 0, 0);
        pillarAquarium.GetComponent<BossSharkPillar>().StopFalling();
        animatorFish.SetBool("dead", true);
		trailRendererSwim.enabled = false;
		partSwim.Stop();

        yield return new WaitForSeconds(5f);
		AnarCam.instance.PlayWinAnimation();
	}

    /// <summary>
    /// Restarts the shared wait and replaces any wait in progress. Update skips the phase logic
    /// until actTimeWait reaches _timeWait.
    /// </summary>
    public void Wait(float _timeWait, bool _waitAndTurn = true, bool _afterWaitNextPhase = true) {
		actTimeWait = 0;
		timeWait = _timeWait;
		waitAndTurn = _waitAndTurn;
		afterWaitNextPhase = _afterWaitNextPhase;
	}

    /// <summary>
    /// Spawns a wave at the boss's x and z at height -1, set up from the round's tsunamies entry at
    /// tsunamiState, then advances that index. tsunamies therefore needs at least nbWaves entries.
    /// It also starts the next interval wait.
    /// </summary>
    public void Tsunami () {
		Vector3 bossPos = new Vector3(transform.position.x, -1f, transform.position.z);
		GameObject tsunami = Instantiate(tsunamiPrefab, bossPos, Quaternion.identity) as GameObject;
		BossSharkTsunami tsunamiScript = tsunami.GetComponent<BossSharkTsunami>();
		tsunamiScript.speed = steps[actStep].tsunamies[tsunamiState].speed;
		tsunamiScript.enemiesToSpawn = steps[actStep].tsunamies[tsunamiState].enemiesToSpawn;
		tsunamiScript.enemiesNb = steps[actStep].tsunamies[tsunamiState].enemiesNb;
		tsunamiScript.propsToSpawn = steps[actStep].tsunamies[tsunamiState].propsToSpawn;
		tsunamiState ++;
		AnarCam.instance.Shake(6f, 0.2f);
		Wait(steps[actStep].timeSpawnTsunami, true, false);
	}

    public void TurnInAquarium() {
		animatorFish.SetBool("aquariumSwim", true);
		actTimeTurnInAquarium = 0;
		partSwim.Play();
		// Records the current yaw so Update's spin adds 0 to 360 degrees from here.
		turnInAquariumBaseRotation = transform.rotation.eulerAngles.y;
	}

    /// <summary>
    /// Restarts at stage 0 from the current position, so a call during a move begins again from
    /// wherever the boss is.
    /// </summary>
    public void MoveTo(Vector3 positionToMove) {
		isMovingTo = true;
		moveToStep = 0;
		basePositionMoveTo = transform.position;
		endPositionMoveTo = positionToMove;
		actTimeMoveTo = 0;
	}

	/// <summary>
	/// Mathf.Lerp in Update clamps, so values outside 0..1 act as the nearest end.
	/// </summary>
	public void SetWetPlaya(float value) {
		WetPlaya = value;
	}
}

/// <summary>
/// Settings for one round, chosen by actStep; index 0 is never reached while the fight runs.
/// </summary>
[System.Serializable]
public class BossStep {
	[Header("Tsunami")]
	public TsunamiLaunch[] tsunamies;

	[Header("Damages")]
	public GameObject[] objectsActivatedOnDamage;

	public float rotateArroundSpeed = 30;

	public float timeSpawnTsunami = 10;
	public int nbWaves = 1;

	[Header("Mines")]
	public int nbMines = 1;
	public float timeDropMines = 5;
	public float waitBeforeMines = 10;

	[Header("Pillars")]
	public int nbPillars = 1;
	public float timeAutoReturn = 15;
}
