/*
 * Runs a staged boss fight as a timed state machine. Update counts actTimeWait up to the limit set
 * by Wait, and only then acts on phase: hands go to hold points, FlyToSky moves the world to the
 * step's sky position, and crush and spawn attacks run on timers while OnSky. LostHand counts down
 * currentLife, which FlyToSky sets to the number of held hands. At zero, FallToGround brings the
 * world back, stuns the boss and drops its head. When HeadRecover is called below step 3, it
 * advances actStep and restarts at PutHands. Every phase reads its tuning from
 * bossDonutSteps[actStep], and the intro, end cutscene, floor, cloud and light effects run as
 * separate coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms.Impl;

public class BossDonut : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake so other scripts can reach the boss; EndCutScene also starts its routine
	/// through this reference.
	/// </summary>
	public static BossDonut instance;
	
	/// <summary>
	/// Update steps through PutHands, FlyToSky and OnSky in order and does nothing in FallToGround
	/// or Stunned. FallToGround sets those two phases, and HeadRecover sets PutHands again.
	/// </summary>
	public enum DonutPhase
	{
		PutHands,
		FlyToSky,
		OnSky,
		FallToGround,
		Stunned
	}

	/// <summary>
	/// Index into bossDonutSteps for every phase. HeadRecover raises it while it is below 3, and
	/// debugEnd sets it to 3, so the fight reads entries 0 to 3.
	/// </summary>
	public int actStep;

	public BossDonutStep[] bossDonutSteps;

	/// <summary>
	/// Set by FlyToSky to the step's nbHandsHold and lowered by LostHand; reaching zero starts
	/// FallToGround.
	/// </summary>
	public int currentLife;

	public AnarTech anarTech;
	public AnarTechStorm anarTechStorm;
	public GameObject handsHolder;
	public GameObject handsIdleHolder;
	public GameObject world;
	public GameObject bossHead;
	public BossDonutHand[] hands;
	public ParticleSystem partSmokeCrash;
	public SpriteRenderer spriteWhiteCloud;
	public MeshRenderer windUpMeshRenderer;
	public MeshRenderer windDownMeshRenderer;
	public MeshRenderer heatMeshRenderer;
	/// <summary>
	/// Filled from Renderer.material in Awake, which gives per-renderer instances, so color changes
	/// here touch only these renderers.
	/// </summary>
	Material windUpMaterial;
	Material windDownMaterial;
	Material heatMaterial;

	/// <summary>
	/// Assigned materials changed directly, so Awake and the end cutscene write the base colors and
	/// snow value back into them.
	/// </summary>
	public Material groundLight1Material;
	public Material groundLight2Material;
	public Material groundMaterial;

	/// <summary>
	/// Base ground-light colors applied in Awake and restored in EndCutSceneRoutine; GroundLight
	/// blends between per-step colors instead.
	/// </summary>
	public Color baseGrountLight2Color2;
	public Color baseGrountLight2Color3;
	
	public Color baseGrountLight1Color2;
	public Color baseGrountLight1Color3;

	AudioSource audioSourceRocketFly;

	public GameObject[] moneyArround;

	/// <summary>
	/// Collected in Start after the dispensed props are instantiated, so PropsBump also reaches
	/// those props; props created later are not in this array.
	/// </summary>
	Props[] allProps;

	public AnimationCurve animWorldFly;
	public AnimationCurve animWorldFall;
	public AnimationCurve animHeadFall;
	public AnimationCurve animHeadRecover;
	public AnimationCurve animFrozenFloor;
	public AnimationCurve animMoneyOut;

	public GameObject[] frozenFloors;

	Coroutine attackHandCircleRoutine;

	public float minSpawnRadius = 3;
	public float maxSpawnRadius = 4;
	
	/// <summary>
	/// Crush candidates chosen in FlyToSky as distinct idle hands; the attack methods shuffle this
	/// list in place.
	/// </summary>
	List<BossDonutHand> handsCrushing = new List<BossDonutHand>();

	public DonutPhase phase;
	/// <summary>
	/// actTimeWait counts up toward timeWait; the phase logic in Update runs only once it has
	/// reached timeWait.
	/// </summary>
	public float actTimeWait;
	/// <summary>
	/// Accumulates OnSky time between crush checks and resets to zero at each check.
	/// </summary>
	float actTimeCheckCrush;
	/// <summary>
	/// Accumulates OnSky time between enemy spawns; FlyToSky seeds it so the first spawn comes
	/// early.
	/// </summary>
	float actTimeSpawn;
	public float timeWait;

	[Header("CutScene")]
	public GameObject monkey;
	public GameObject doorCore;
	public GameObject[] partShield;
	public ParticleSystem partsMoney;
	public Animator monkeyAnimator;
	public GameObject monkeyEndPosition;
	public AnimationCurve animMonkeyJumpXZ;
	public AnimationCurve animMonkeyJumpY;	
	public AnimationCurve animDoorCore;
	public AnimationCurve animCutSceneHands;
	
	public GameObject[] cutSceneHandPoints;
	/// <summary>
	/// Hand 2's position from before the intro, used both to return that hand at the end of the
	/// intro and to snap it there in SkipIntro.
	/// </summary>
	Vector3 endPosLastHand;

	/// <summary>
	/// Keeps the skip check in Update from calling SkipIntro more than once.
	/// </summary>
	bool introSkipped;

	/// <summary>
	/// Stored handles so SkipIntro can stop the intro and the last hand's vibration mid-way.
	/// </summary>
	IEnumerator introRoutine;
	IEnumerator vibrateLastHand;

	[Header("CutScene End")]
	public bool debugEnd;
	[HideInInspector]
	public bool endLaunched;
	public ParticleSystem deathEnergy;
	public ParticleSystem deathExplosion;
	public MeshRenderer meshGlass;
	public AudioSource audioAmbient;
	public GameObject camPointEnd;
	public GameObject[] deActivateOnEnd;
	public GameObject[] activateOnEnd;

	/// <summary>
	/// Applies the base ground colors and zero snow at load, since these assigned materials may
	/// keep values from the last session.
	/// </summary>
	private void Awake()
	{
		instance = this;
		windUpMaterial = windUpMeshRenderer.material;
		windDownMaterial = windDownMeshRenderer.material;
		heatMaterial = heatMeshRenderer.material;

		groundLight1Material.SetColor("_color2", baseGrountLight1Color2);
		groundLight1Material.SetColor("_color3", baseGrountLight1Color3);
		groundLight2Material.SetColor("_color2", baseGrountLight2Color2);
		groundLight2Material.SetColor("_color3", baseGrountLight2Color3);
		
		groundMaterial.SetFloat("_snow", 0);

		audioSourceRocketFly = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Fades the camera in from white over 3 seconds, then either plays the intro or, with
	/// debugEnd, jumps to the stunned last step.
	/// </summary>
	void Start()
	{
		StartCoroutine(FadeCam(3));

		if (debugEnd)
		{
			// Debug path: starts and skips the intro at once so the hands and shield reach their
			// post-intro state, then drops the head and hides the money and shield.
			actStep = 3;

			// The routine is stored before SkipIntro runs so StopCoroutine has a handle to stop.
			StartCoroutine(introRoutine = IntroCutScene());
			SkipIntro();

			StartCoroutine(HeadFall());
			StartCoroutine(MoneyOut(true));

			phase = DonutPhase.Stunned;
			foreach (GameObject shield in partShield)
			{
				shield.SetActive(false);
			}
		}
		else
		{
			StartCoroutine(introRoutine = IntroCutScene());
		}

		ManagerGame.instance.DangerHeightNormal = 0.46f;
		ManagerGame.instance.DangerHeightImportant = 0.465f;

		AnarCam.instance.GetComponent<Camera>().farClipPlane = 700f;
		
		// For every rioter of every step, Random.Range(0, 99) with ints gives 0 to 98, so 70 of 99
		// values pass, about 71%. The first nbExplosivesDispensed rioters that pass get an
		// explosive prop and the rest a regular one. For example, with 2 explosives and five
		// passing rioters, the first two get explosives and the last three get regular props.
		for (int i = 0; i < bossDonutSteps.Length; i++)
		{
			var actDispenserNb = bossDonutSteps[i].nbExplosivesDispensed;
			var hasExplosive = false;

			foreach (var rioter in bossDonutSteps[i].rioters)
			{
				rioter.cuteRioter.makeSound = false;
				
				if (UnityEngine.Random.Range(0, 99) < 70)
				{
					hasExplosive = false;

					var randDispensed = bossDonutSteps[i].propsDispensed[UnityEngine.Random.Range(0, bossDonutSteps[i].propsDispensed.Length)];

					if (actDispenserNb > 0)
					{
						randDispensed = bossDonutSteps[i].propsExplosivesDispensed[UnityEngine.Random.Range(0, bossDonutSteps[i].propsExplosivesDispensed.Length)];
						actDispenserNb--;
						hasExplosive = true;
					}

					// Spawned 2 units above the rioter and parented to world, so the prop moves
					// with the world during the fly and fall animations.
					var myObj = Instantiate(randDispensed, rioter.transform.position + Vector3.up * 2, randDispensed.transform.rotation) as GameObject;
					myObj.transform.parent = world.transform;
					if (hasExplosive)
						myObj.GetComponent<Props>().noEffectBeforeCarried = true;

				}
			}
		}

		allProps = FindObjectsOfType<Props>();
		
		foreach (var actMoney in moneyArround)
		{
			// Money is shrunk to almost nothing so it stays hidden until MoneyOut(false) grows it
			// at the end of the intro or in SkipIntro.
			actMoney.transform.localScale = Vector3.one * 0.001f;
		}
		
		// Initial 12-second wait before PutHands; SkipIntro cuts it short by setting actTimeWait
		// to timeWait.
		Wait(12f);
	}

	void Update()
	{
		if (actTimeWait < timeWait)
		{
			actTimeWait += Time.deltaTime;

			// Skip intro input
			if (AnarCam.instance.CutscenePos >= 1 && !introSkipped)
			{
				SkipIntro();
			}

		}
		else
		{
			// Sends the first nbHandsHold hands, in array order, to the step's hold points, so
			// positionsHandsHold needs that many entries. The phase then waits 3 seconds before
			// flying.
			if (phase == DonutPhase.PutHands)
			{
				for (int i = 0; i < bossDonutSteps[actStep].nbHandsHold; i++)
				{
					StartCoroutine(hands[i].GoHold(bossDonutSteps[actStep].positionsHandsHold[i].transform));
				}
				Wait(3f);
				phase = DonutPhase.FlyToSky;
			}

			else if (phase == DonutPhase.FlyToSky)
			{
				// FlyToSky runs up to its first yield inside this call, so its own Wait(timeToGo +
				// 2) replaces the timer now. The OnSky logic therefore starts 2 seconds after the
				// flight ends.
				StartCoroutine(FlyToSky());
				phase = DonutPhase.OnSky;
				// Seeds the spawn timer so the first spawn comes 3 seconds into OnSky. With an
				// interval of 10, it starts at 7 and fires after 3 seconds.
				actTimeSpawn = bossDonutSteps[actStep].intervalSpawnEnemies - 3;
				
			}
			else if (phase == DonutPhase.OnSky)
			{
				// Attempts a crush every timeCheckCrush seconds; AttackHandCrush starts nothing
				// while a hand is already crushing.
				actTimeCheckCrush += Time.deltaTime;
				if (actTimeCheckCrush > bossDonutSteps[actStep].timeCheckCrush)
				{
					actTimeCheckCrush = 0;
					StartCoroutine(AttackHandCrush());
				}
				
				// AI SPAWN ?
				if (PlayerController.copsActive.Count < 10)
				{
					actTimeSpawn += Time.deltaTime;
					if (actTimeSpawn > bossDonutSteps[actStep].intervalSpawnEnemies)
					{
						actTimeSpawn = 0;
						StartCoroutine(AttackSpawnEnemies());
					}
				}
				
			}
			else if (phase == DonutPhase.FallToGround)
			{
			}
			else if (phase == DonutPhase.Stunned)
			{
			}
		}
		
		if (endLaunched)
		{
			// The look target keeps the monkey's own height, so it only turns around the vertical
			// axis.
			monkey.transform.LookAt(new Vector3(AnarCam.instance.transform.position.x, monkey.transform.position.y, AnarCam.instance.transform.position.z));
		}
		else
		{
			monkey.transform.LookAt(new Vector3(PlayerController.meanPointRioters.x, monkey.transform.position.y, PlayerController.meanPointRioters.z));
		}

		foreach (var actMoney in moneyArround)
		{
			actMoney.transform.Rotate(new Vector3(0, 0, 100f*Time.deltaTime), Space.Self);
		}
		
		handsIdleHolder.transform.Rotate(new Vector3(0, 40f*Time.deltaTime, 0), Space.Self);
	}

	/// <summary>
	/// Restarts the countdown; Update's phase logic stays blocked for _timeWait seconds.
	/// </summary>
	public void Wait(float _timeWait)
	{
		actTimeWait = 0f;
		timeWait = _timeWait;
	}

	/// <summary>
	/// Lerps the world toward the step's sky position over timeToGo seconds, then sets up the sky
	/// phase: each held hand becomes one life, and the hands become hittable.
	/// </summary>
	public IEnumerator FlyToSky()
	{
		currentLife = bossDonutSteps[actStep].nbHandsHold;
		float actTimeGo = 0;
		float timeGo = bossDonutSteps[actStep].skyStrate.timeToGo;
		Wait(timeGo + 2f);

		Vector3 basePosition = world.transform.position;

		audioSourceRocketFly.Play();

		var needToFreeze = true;
		var needToActivateClouds = true;

		while (actTimeGo < timeGo)
		{
			actTimeGo += Time.deltaTime;
			float cur = actTimeGo / timeGo;
			// LerpUnclamped lets animWorldFly overshoot the target if the curve goes past 1.
			world.transform.position = Vector3.LerpUnclamped(basePosition,
				new Vector3(bossDonutSteps[actStep].skyStrate.cityCoordinate.x, bossDonutSteps[actStep].skyStrate.yPosition, bossDonutSteps[actStep].skyStrate.cityCoordinate.z),
				animWorldFly.Evaluate(cur));

			// anarScale follows world height: y = -650 gives 0.5 and y = -1300 gives 1.
			anarTech.anarScale = world.transform.position.y / -1300f;

			// Each flag makes its effect start only once, the frame the world first passes that
			// height.
			if (needToFreeze)
			{
				if (world.transform.position.y < -1100f)
				{
					StartCoroutine(FrozenFloor());
					needToFreeze = false;
				}
			}
			
			if (needToActivateClouds)
			{
				if (world.transform.position.y < -20f)
				{
					needToActivateClouds = false;
					StartCoroutine(WhiteCloud());
				}
			}
			
			windUpMaterial.SetColor("_baseColor", bossDonutSteps[actStep].windUpBaseColor.Evaluate(cur));
			windUpMaterial.SetColor("_waveColor", bossDonutSteps[actStep].windUpWaveColor.Evaluate(cur));

			yield return null;
		}

		audioSourceRocketFly.Stop();

		// Hides the previous step's rioters; the current step's rioters are shown later by
		// FallToGround.
		if (actStep - 1 >= 0)
		{
			foreach (RioterPropsDispenser rioterDispenser in bossDonutSteps[actStep - 1].rioters)
			{
				rioterDispenser.gameObject.SetActive(false);
			}
		}

		if (actStep == 1)
		{
			anarTechStorm.activated = true;
		}

		// From step 2 on, global gravity is zero for every rigidbody until FallToGround restores
		// -9.81, and the nearby props get a light lift with spin.
		if (actStep >= 2)
		{
			Physics.gravity = new Vector3(0f, 0f, 0f);
			PropsBump(0.5f, 2f, true);
		}

		// The handle is kept so FallToGround can stop the circle attack.
		attackHandCircleRoutine = StartCoroutine(AttackHandCircle());

		handsCrushing.Clear();

		// Picks nbHandsCrush distinct idle hands, each the first idle hand not already chosen. If
		// fewer idle hands exist, the list is shorter; for example, 3 wanted with 2 idle gives 2.
		for (int i = 0; i < bossDonutSteps[actStep].nbHandsCrush; i++)
		{
			foreach (BossDonutHand hand in hands)
			{
				if (hand.handState == BossDonutHand.HandState.Idle && !handsCrushing.Contains(hand))
				{
					handsCrushing.Add(hand);
					break;
				}
			}
		}

		// Held hands lose the invulnerable lift animation and their hitboxes become aimable.
		foreach (BossDonutHand hand in hands)
		{
			if (hand.handState == BossDonutHand.HandState.Hold)
			{
				hand.handAnimator.SetBool("boolLiftInvulnerable", false);
				hand.meleeHitBox.ActivateAimable();
			}
		}
	}

	/// <summary>
	/// Ends the sky phase: cancels the circle and per-hand attacks, lowers the world to y = -1,
	/// then lands with an impact that stuns the boss and releases the step's rioters.
	/// </summary>
	public IEnumerator FallToGround()
	{
		phase = DonutPhase.FallToGround;

		Physics.gravity = new Vector3(0f, -9.81f, 0f);

		StartCoroutine(MoneyOut(true));
		
		StopCoroutine(attackHandCircleRoutine);

		foreach (BossDonutHand hand in hands)
		{
			if (hand.handState != BossDonutHand.HandState.Killed)
			{
				// For every hand not killed, any running crush or spawn coroutine is stopped. A
				// cop still held by the hand is damaged, destroyed and its pick animation cleared;
				// a ninja cop is first flagged vulnerable.
				if (hand.attackCrush != null)
				{
					StopCoroutine(hand.attackCrush);
				}

				if (hand.attackSpawn != null)
				{
					StopCoroutine(hand.attackSpawn);
					if (hand.myCop != null)
					{
						if (hand.myCop.GetComponent<CuteCopNinja>())
						{
							hand.myCop.GetComponent<CuteCopNinja>().vulnerable = true;
						}
						hand.myCop.GetComponent<CuteCop>().DamagesReceived(99999, null);
						Destroy(hand.myCop);
						hand.handAnimator.SetBool("boolPick", false);
					}
				}
				StartCoroutine(hand.FallToGroundTakeOff());
			}
		}

		float actTimeGo = 0;
		float timeGo = bossDonutSteps[actStep].skyStrate.timeToGo;

		Vector3 basePosition = world.transform.position;
		
		anarTechStorm.activated = false;

		audioSourceRocketFly.Play();

		var needToUnFreeze = true;

		StartCoroutine(WhiteCloud(false));

		while (actTimeGo < timeGo)
		{
			actTimeGo += Time.deltaTime;
			float cur = actTimeGo / timeGo;
			// Runs over the same timeToGo as the flight, following animWorldFall unclamped.
			world.transform.position = Vector3.LerpUnclamped(basePosition,
				new Vector3(bossDonutSteps[actStep].skyStrate.cityCoordinate.x, -1, bossDonutSteps[actStep].skyStrate.cityCoordinate.z),
				animWorldFall.Evaluate(cur));

			anarTech.anarScale = world.transform.position.y / -1300f;

			windDownMaterial.SetColor("_baseColor", bossDonutSteps[actStep].windDownBaseColor.Evaluate(cur));
			windDownMaterial.SetColor("_waveColor", bossDonutSteps[actStep].windDownWaveColor.Evaluate(cur));

			heatMaterial.SetColor("_baseColor", bossDonutSteps[actStep].heatBaseColor.Evaluate(cur));
			heatMaterial.SetColor("_waveColor", bossDonutSteps[actStep].heatWaveColor.Evaluate(cur));

			// The frozen floor melts once, the frame the world first rises above -1100.
			if (needToUnFreeze)
			{
				if (world.transform.position.y > -1100f)
				{
					StartCoroutine(UnFrozenFloor());
					needToUnFreeze = false;
				}
			}
			
			yield return null;
		}

		audioSourceRocketFly.Stop();

		// Bip Impact !
		Sound.Manager.ExplosionHeavy.Play();
		AnarCam.instance.Shake(2, 6.5f);
		partSmokeCrash.Play();
		// A stronger bump of 6 to 8 upward impulse, without spin, for props near the boss on
		// impact.
		PropsBump(6f, 8f);
		
		// Stunned halts Update's phase logic, so no attack timers run until HeadRecover sets
		// PutHands.
		phase = DonutPhase.Stunned;

		StartCoroutine(HeadFall());

		foreach (RioterPropsDispenser rioterDispenser in bossDonutSteps[actStep].rioters)
		{
            rioterDispenser.gameObject.SetActive(true);
            StartCoroutine(rioterDispenser.Throw());
		}
		
		// A second explosion sound plays 0.2 seconds after the first.
		yield return new WaitForSeconds(.2f);
		// Bip Impact !
		Sound.Manager.ExplosionHeavy.Play();
	}

	/// <summary>
	/// Sends up to nbHandsFight idle hands to slots 1 to 4 on the holder. Slot n gives local z = 2
	/// + 4n, so z is 6, 10, 14 or 18. Each slot is removed once used.
	/// </summary>
	public IEnumerator AttackHandCircle()
	{
		List<int> handsPosition = new List<int>();
		handsPosition.Add(1);
		handsPosition.Add(2);
		handsPosition.Add(3);
		handsPosition.Add(4);

		var firstGiven = false;

		for (int i = 0; i < bossDonutSteps[actStep].nbHandsFight; i++)
		{
			foreach (BossDonutHand hand in hands)
			{
				if (hand.handState == BossDonutHand.HandState.Idle)
				{
					int randIndex = Random.Range(0, handsPosition.Count);
					// The first hand always takes index 3, which is slot 4 at z = 18; later hands
					// draw from the remaining slots at random.
					if (!firstGiven)
					{
						firstGiven = true;
						randIndex = 3;
					}

					int randPos = handsPosition[randIndex];
					handsPosition.RemoveAt(randIndex);
					Vector3 endLocalPosition = new Vector3(0, 2.5f, 2 + (4 * randPos));

					StartCoroutine(hand.GoAttackCircle(endLocalPosition));

					break;
				}
			}
		}

		// After 3 seconds, the hands still idle are spread around the circle.
		yield return new WaitForSeconds(3f);
		ResetHandsToIdle();

		float actTimeAttack = 0;
		float timeAttack = 30;

		// Rotates the holder by circleSlapSpeed degrees per second each frame; FallToGround stops
		// this coroutine through attackHandCircleRoutine.
		while (actTimeAttack < timeAttack)
		{
			handsHolder.transform.Rotate(new Vector3(0, Time.deltaTime * bossDonutSteps[actStep].circleSlapSpeed, 0));
			yield return null;
		}
	}

	/// <summary>
	/// Starts at most one crush at a time: if any hand is in AttackCrush, nothing new starts.
	/// </summary>
	public IEnumerator AttackHandCrush()
	{
		var handIsCrushing = false;

		foreach (BossDonutHand hand in hands)
		{
			if (hand.handState == BossDonutHand.HandState.AttackCrush)
			{
				handIsCrushing = true;
				break;
			}
		}

		// Fisher–Yates shuffle, so a random idle candidate is taken first. For example, with 3
		// hands, i = 2 swaps with index 0 to 2, then i = 1 swaps with index 0 or 1.
		for (int i = handsCrushing.Count - 1; i > 0; i--)
		{
			int r = Random.Range(0, i + 1);
			var tmp = handsCrushing[i];
			handsCrushing[i] = handsCrushing[r];
			handsCrushing[r] = tmp;
		}

		if (!handIsCrushing)
		{
			foreach (BossDonutHand hand in handsCrushing)
			{
				if (hand.handState == BossDonutHand.HandState.Idle)
				{
					// The handle is stored on the hand so FallToGround can stop the crush.
					StartCoroutine(hand.attackCrush = hand.GoAttackCrush());
					break;
				}
			}
		}
		yield return null;
	}

	public IEnumerator AttackSpawnEnemies()
	{

		for (int i = handsCrushing.Count - 1; i > 0; i--)
		{
			int r = Random.Range(0, i + 1);
			var tmp = handsCrushing[i];
			handsCrushing[i] = handsCrushing[r];
			handsCrushing[r] = tmp;
		}

		int actSpawned = 0;

		
		// Starts GoAttackSpawn on idle hands in array order until enemiesNb[0] have started,
		// storing each handle for FallToGround. The remaining idle hands are then spread around
		// the circle.
		foreach (BossDonutHand hand in hands)
		{
			
			if (hand.handState == BossDonutHand.HandState.Idle)
			{
				StartCoroutine(hand.attackSpawn = hand.GoAttackSpawn());
				actSpawned++;
			}

			if (actSpawned >= bossDonutSteps[actStep].enemiesNb[0])
			{
				break;
			}
		}
		
		ResetHandsToIdle();
		
		yield return null;
	}

	/// <summary>
	/// Shows the frozen floors and grows them over 1 second from zero width to 2.16 in x and z,
	/// keeping their height. The ground snow rises to a random value from 0.65 to 0.75.
	/// </summary>
	public IEnumerator FrozenFloor()
	{
		float actTimeAnim = 0;
		float timeAnim = 1;

		foreach (GameObject frozenFloor in frozenFloors)
		{
			frozenFloor.SetActive(true);
		}

		var endScale = new Vector3(2.16f,2.16f,2.16f);
		var snowMatEndVal = UnityEngine.Random.Range(0.65f, 0.75f);
		
		Sound.Manager.IceAppear.Play();
		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.deltaTime;

			groundMaterial.SetFloat("_snow", Mathf.Lerp(0, snowMatEndVal, animFrozenFloor.Evaluate(actTimeAnim / timeAnim)));
			foreach (GameObject frozenFloor in frozenFloors)
			{
				frozenFloor.transform.localScale = Vector3.LerpUnclamped(new Vector3(0, 2.16f,0), endScale, animFrozenFloor.Evaluate(actTimeAnim / timeAnim));
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Reverses FrozenFloor from the current snow value and deactivates the floors once they reach
	/// zero width.
	/// </summary>
	public IEnumerator UnFrozenFloor()
	{
		float actTimeAnim = 0;
		float timeAnim = 1;
		
		var baseScale = new Vector3(2.16f, 2.16f,2.16f);
		var snowMatStartVal =  groundMaterial.GetFloat("_snow");

		Sound.Manager.IceAppear.Play();
		
		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.deltaTime;

			groundMaterial.SetFloat("_snow", Mathf.Lerp(snowMatStartVal, 0, animFrozenFloor.Evaluate(actTimeAnim / timeAnim)));
			foreach (GameObject frozenFloor in frozenFloors)
			{
				frozenFloor.transform.localScale = Vector3.LerpUnclamped(baseScale, new Vector3(0, 2.16f,0), animFrozenFloor.Evaluate(actTimeAnim / timeAnim));
			}
			yield return null;
		}

		foreach (GameObject frozenFloor in frozenFloors)
		{
			frozenFloor.SetActive(false);
		}
	}

	/// <summary>
	/// Over 2 seconds, the head moves linearly in x and z while y follows animHeadFall unclamped;
	/// afterwards its hitbox becomes aimable.
	/// </summary>
	public IEnumerator HeadFall()
	{
		float actTimeAnim = 0;
		float timeAnim = 2f;

		Vector3 baseHeadPosition = bossHead.transform.localPosition;
		Vector3 endHeadPosition = new Vector3(0f, -4.65f, 12.66f);

		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.deltaTime;
			bossHead.transform.localPosition = Vector3.Lerp(baseHeadPosition, endHeadPosition, actTimeAnim / timeAnim);
			bossHead.transform.localPosition = new Vector3(bossHead.transform.localPosition.x, Mathf.LerpUnclamped(baseHeadPosition.y, endHeadPosition.y, animHeadFall.Evaluate(actTimeAnim / timeAnim)), bossHead.transform.localPosition.z);

			yield return null;
		}

		bossHead.GetComponentInChildren<MeleeHitBoxBossHead>().ActivateAimable();
	}

	/// <summary>
	/// Below step 3, this brings the money back, advances actStep and blends the ground lights. It
	/// sends every hand back to the idle circle, lifts the head to (0, 1.22, 0), and after 2 more
	/// seconds revives the head hitbox.
	/// </summary>
	public IEnumerator HeadRecover()
	{
		if(actStep < 3)
		{
			yield return new WaitForSeconds(1.5f);

            StartCoroutine(MoneyOut(false));
			actStep++;
			// Started after actStep++ so GroundLight's actStep - 1 is the step just finished and
			// never negative.
			StartCoroutine(GroundLight());

			ResetHandsToIdle(true);

			float actTimeAnim = 0;
			float timeAnim = 1.5f;

			Vector3 baseHeadPosition = bossHead.transform.localPosition;
			Vector3 endHeadPosition = new Vector3(0f, 1.22f, 0f);

			while (actTimeAnim < timeAnim)
			{
				actTimeAnim += Time.deltaTime;
				bossHead.transform.localPosition = Vector3.Lerp(baseHeadPosition, endHeadPosition, actTimeAnim / timeAnim);
				bossHead.transform.localPosition = new Vector3(bossHead.transform.localPosition.x, Mathf.LerpUnclamped(baseHeadPosition.y, endHeadPosition.y, animHeadRecover.Evaluate(actTimeAnim / timeAnim)), bossHead.transform.localPosition.z);

				yield return null;
			}

			yield return new WaitForSeconds(2f);

			bossHead.GetComponentInChildren<MeleeHitBoxBossHead>().Revive();
			// No new Wait is set, so Update acts on PutHands as soon as the last wait has run out.
			phase = DonutPhase.PutHands;
		}
		else
		{
			Debug.Log("Bravo ! Tu as gagné Anarcute !");
		}
	}

	/// <summary>
	/// True shrinks the money from 0.6 to zero; false grows it from zero to 0.6, over 1 second on
	/// animMoneyOut.
	/// </summary>
	public IEnumerator MoneyOut(bool moneyOut)
	{
		float actTimeAnim = 0;
		float timeAnim = 1;
		Vector3 baseScale = Vector3.zero;
		Vector3 endScale = Vector3.one * 0.6f;
		
		if(moneyOut)
		{
			baseScale = Vector3.one * 0.6f;
			endScale = Vector3.zero;
		}

		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.deltaTime;
			foreach (GameObject actMoneyArround in moneyArround)
			{
                actMoneyArround.transform.localScale = Vector3.Lerp(baseScale, endScale, animMoneyOut.Evaluate(actTimeAnim / timeAnim));
            }

			yield return null;
		}
	}
	
	/// <summary>
	/// Blends both ground-light materials from the previous step's colors to the current step's
	/// over 1 second; it needs actStep of at least 1.
	/// </summary>
	public IEnumerator GroundLight()
	{
		float actTimeAnim = 0;
		float timeAnim = 1;

		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.deltaTime;
			float cur = actTimeAnim / timeAnim;
			
			groundLight1Material.SetColor("_color2", Color.Lerp(bossDonutSteps[actStep - 1].GrountLight1Color2, bossDonutSteps[actStep].GrountLight1Color2, cur));
			groundLight1Material.SetColor("_color3", Color.Lerp(bossDonutSteps[actStep - 1].GrountLight1Color3, bossDonutSteps[actStep].GrountLight1Color3, cur));
			
			groundLight2Material.SetColor("_color2", Color.Lerp(bossDonutSteps[actStep - 1].GrountLight2Color2, bossDonutSteps[actStep].GrountLight2Color2, cur));
			groundLight2Material.SetColor("_color3", Color.Lerp(bossDonutSteps[actStep - 1].GrountLight2Color3, bossDonutSteps[actStep].GrountLight2Color3, cur));

			yield return null;
		}
	}
	
	/// <summary>
	/// Fades the cloud sprite's alpha in over 1 second, or out when activate is false.
	/// </summary>
	public IEnumerator WhiteCloud(bool activate = true)
	{
		float actTimeAnim = 0;
		float timeAnim = 1;

		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.deltaTime;

			if(activate)
				spriteWhiteCloud.color = Color.Lerp(new Color(1,1,1,0), Color.white, actTimeAnim / timeAnim);
			else
                spriteWhiteCloud.color = Color.Lerp(Color.white, new Color(1, 1, 1, 0), actTimeAnim / timeAnim);

			yield return null;
		}
	}

	/// <summary>
	/// Drives WhiteCamFade from 1 to 0 over Duration seconds. Mathf.Min caps the progress at 1, so
	/// the last frame writes exactly 0.
	/// </summary>
	IEnumerator FadeCam(float Duration)
	{
		var fade = 0f;

		while(fade < 1)
		{
			fade = Mathf.Min(1, fade + Time.deltaTime / Duration);
			AnarCam.instance.WhiteCamFade = 1 - fade;
			yield return null;
		}
	}

	/// <summary>
	/// Plays the opening cutscene. The first cutSceneHandPoints.Length hands have their scripts
	/// turned off while the cutscene moves them, and at least three points are needed because hand
	/// 2 is singled out.
	/// </summary>
	IEnumerator IntroCutScene()
	{
		List<Vector3> baseHandPositions = new List<Vector3>();
		List<Quaternion> baseHandRotations = new List<Quaternion>();

		for (int i = 0; i < cutSceneHandPoints.Length; i++)
		{
			hands[i].enabled = false;
			baseHandPositions.Add(hands[i].transform.position);
			baseHandRotations.Add(hands[i].transform.rotation);
		}
		endPosLastHand = baseHandPositions[2];

		yield return new WaitForSeconds(6f);

		monkeyAnimator.SetBool("jumping", true);
		Sound.Manager.MonkeyScream.Play();

		float actTimeAnim = 0;
		float timeAnim = 2f;

		Vector3 basePosition = monkey.transform.position;
		Vector3 endPosition = monkeyEndPosition.transform.position;

		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.deltaTime;
			// XZ follows animMonkeyJumpXZ, and Y follows animMonkeyJumpY unclamped, so the jump
			// can arc above the end height.
			monkey.transform.position = Vector3.Lerp(basePosition, endPosition, animMonkeyJumpXZ.Evaluate(actTimeAnim / timeAnim));
			monkey.transform.position = new Vector3(monkey.transform.position.x, Mathf.LerpUnclamped(basePosition.y, endPosition.y, animMonkeyJumpY.Evaluate(actTimeAnim / timeAnim)), monkey.transform.position.z);
			
			// The door yaws from 0 to 130 degrees in step with the jump.
			doorCore.transform.localRotation = Quaternion.Lerp(Quaternion.identity, Quaternion.Euler(0f, 130f, 0f), animDoorCore.Evaluate(actTimeAnim / timeAnim));

			yield return null;
		}

		AnarCam.instance.Shake(0.1f, 0.8f);
		Sound.Manager.Metal_Poc.Play();
		monkeyAnimator.SetBool("jumping", false);

		yield return new WaitForSeconds(1);

		actTimeAnim = 0;
		timeAnim = 2f;
		// Moves each hand from its recorded pose to its cutscene point, paired by index.
		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.deltaTime;
			var idHand = 0;
			foreach (GameObject handPoint in cutSceneHandPoints)
			{
				hands[idHand].transform.position = Vector3.Lerp(baseHandPositions[idHand], handPoint.transform.position, animCutSceneHands.Evaluate(actTimeAnim / timeAnim));
				hands[idHand].transform.rotation = Quaternion.Lerp(baseHandRotations[idHand], handPoint.transform.rotation, animCutSceneHands.Evaluate(actTimeAnim / timeAnim));
				idHand++;
			}

			yield return null;
		}

		for (int i = 0; i < cutSceneHandPoints.Length; i++)
		{
			// Only hand 2's vibration is stored, so SkipIntro can stop it before snapping that
			// hand back.
			if (i == 2)
				StartCoroutine(vibrateLastHand = hands[i].Vibrate(1, 0.025f, 0.25f));
			else
				StartCoroutine(hands[i].Vibrate(1, 0.025f, 0.25f));
		}

		yield return new WaitForSeconds(0.8f);

		AnarCam.instance.Shake(0.5f, 0.8f);
		Sound.Manager.BagCoins.Play();

		yield return new WaitForSeconds(0.1f);
		Sound.Manager.BagCoins.Play();

		yield return new WaitForSeconds(0.05f);
		Sound.Manager.BagCoins.Play();

		partsMoney.Play();

		yield return new WaitForSeconds(0.2f);

		foreach (GameObject part in partShield)
		{
			part.SetActive(true);
		}

		yield return new WaitForSeconds(1);

		actTimeAnim = 0;
		timeAnim = 2f;

		// Re-reads hand 2's current position as the start, then returns it to endPosLastHand over
		// 2 seconds.
		baseHandPositions[2] = hands[2].transform.position;
		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.deltaTime;

			hands[2].transform.position = Vector3.Lerp(baseHandPositions[2], endPosLastHand, animCutSceneHands.Evaluate(actTimeAnim / timeAnim));

			yield return null;
		}

		// Re-enables the hand scripts; SkipIntro does the same when the cutscene is cut short.
		for (int i = 0; i < cutSceneHandPoints.Length; i++)
		{
			hands[i].enabled = true;
		}

		StartCoroutine(MoneyOut(false));
	}
	
	/// <summary>
	/// Puts the scene in its end-of-intro state: monkey at its end point, door at identity
	/// rotation, shield shown and hand 2 at its start. It re-enables the hands and grows the money,
	/// and setting actTimeWait to timeWait ends Update's current wait at once.
	/// </summary>
	void SkipIntro()
	{
		introSkipped = true;
		StopCoroutine(introRoutine);

		monkey.transform.position = monkeyEndPosition.transform.position;
		doorCore.transform.localRotation = Quaternion.identity;

		foreach (GameObject part in partShield)
		{
			part.SetActive(true);
		}

		if (vibrateLastHand != null)
		{
			StopCoroutine(vibrateLastHand);
		}
		hands[2].transform.position = endPosLastHand;
		
		for (int i = 0; i < cutSceneHandPoints.Length; i++)
		{
			hands[i].enabled = true;
		}

		StartCoroutine(MoneyOut(false));
		
		actTimeWait = timeWait;
		Debug.Log("SkipIntro");
	}

	public void EndCutScene()
	{
		// Started on instance, so the routine runs on the registered boss object.
		StartCoroutine(instance.EndCutSceneRoutine());
	}

	/// <summary>
	/// Plays the victory sequence: camera to the end point with no skip, glass opacity from 2 to 0
	/// over 2 seconds, and an explosion with slow motion. The scene then fades to white, swaps the
	/// end objects and restores the base light colors, and fades back over 7 seconds before the win
	/// animation.
	/// </summary>
	IEnumerator EndCutSceneRoutine()
	{
		endLaunched = true;
		Transform[] cutPoints = new Transform[1] { camPointEnd.transform };
		AnarCam.instance.PlayMiniCutscene(cutPoints, CutSceneTrigger.CutsceneSkippableMode.NoSkip, false, false);
		audioAmbient.Stop();

		Sound.Manager.GlassBreak.Play();
		
		Music.Manager.StopAllMusic();

		yield return new WaitForSeconds(1f);

		monkeyAnimator.SetTrigger("joyjumpTrigger");
		Sound.Manager.MonkeyScream.Play();
		deathEnergy.Play();

		Material matGlass = meshGlass.material;

		float actTimeAnim = 0;
		float timeAnim = 2;

		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.deltaTime;

			matGlass.SetFloat("_opacity", Mathf.Lerp(2, 0, actTimeAnim / timeAnim));

			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		ManagerGame.instance.SlowMotion(10);
		Sound.Manager.ExplosionHeavy.Play();
		AnarCam.instance.Shake(0.75f, 0.8f);
		deathExplosion.Play();
		Sound.Manager.EndingBreak.Play();

		StartCoroutine(FadeToWhite());

		yield return new WaitForSeconds(1f);

		foreach (GameObject actObj in deActivateOnEnd)
		{
			actObj.SetActive(false);
		}
		foreach (GameObject actObj in activateOnEnd)
		{
			actObj.SetActive(true);
		}

		groundLight1Material.SetColor("_color2", baseGrountLight1Color2);
		groundLight1Material.SetColor("_color3", baseGrountLight1Color3);
		groundLight2Material.SetColor("_color2", baseGrountLight2Color2);
		groundLight2Material.SetColor("_color3", baseGrountLight2Color3);

		yield return new WaitForSeconds(4f);

		Music.Manager.PlayVictoryRightNow();

		actTimeAnim = 0;
		timeAnim = 7;
		while (actTimeAnim < timeAnim)
		{
			// Uses unscaledDeltaTime so the 7-second fade keeps real-time speed whatever the time
			// scale is.
			actTimeAnim += Time.unscaledDeltaTime;
			AnarCam.instance.WhiteCamFade = 1 - (actTimeAnim/timeAnim);
			yield return null;
		}

		yield return new WaitForSeconds(5f);

		AnarCam.instance.PlayWinAnimation();
	}

	/// <summary>
	/// Raises WhiteCamFade from 0 to 1 over 3 unscaled seconds.
	/// </summary>
	IEnumerator FadeToWhite()
	{
		float actTimeAnim = 0;
		float timeAnim = 3;

		while (actTimeAnim < timeAnim)
		{
			actTimeAnim += Time.unscaledDeltaTime;
			AnarCam.instance.WhiteCamFade = actTimeAnim / timeAnim;
			yield return null;
		}
	}

	/// <summary>
	/// Each lost hand costs one life, and FallToGround starts when currentLife reaches zero or
	/// below.
	/// </summary>
	public void LostHand()
	{
		currentLife--;
		if (currentLife <= 0)
		{
			StartCoroutine(FallToGround());
		}
	}

	/// <summary>
	/// Spreads idle hands, or all hands with resetAll, evenly on a radius-7 circle at height 10.
	/// With 4 hands, the angles are 0, 90, 180 and 270, giving positions (7,10,0), (0,10,7),
	/// (-7,10,0) and (0,10,-7).
	/// </summary>
	public void ResetHandsToIdle(bool resetAll = false)
	{
		var handIdle = 0;

		foreach (BossDonutHand hand in hands)
		{
			if (hand.handState == BossDonutHand.HandState.Idle || resetAll)
			{
				handIdle++;
			}
		}

		if (handIdle > 0)
		{
			// The division is done on ints before the result becomes a float; for example, 7 hands
			// give 51 degrees.
			float angleSpace = 360 / handIdle;

			int endPos = 0;

			foreach (BossDonutHand hand in hands)
			{
				if (hand.handState == BossDonutHand.HandState.Idle || resetAll)
				{
					// Rotates right around z to get a point on the XY circle, then uses its x and
					// y as x and z.
					var square = ((Quaternion.Euler(0, 0, endPos * angleSpace) * Vector3.right) * 7);
					Vector3 position = new Vector3(square.x, 10, square.y);

					var normal = Vector3.up;
					var inDirection = -position;
					// Reflecting -position over up gives (-x, 10, -z). The hand's forward points
					// straight up, and its up axis leans toward the circle's axis.
					var mirrorIn = Vector3.Reflect(inDirection, normal);
					var rotation = Quaternion.LookRotation(normal, mirrorIn);

					StartCoroutine(hand.BackToIdle(position, rotation));

					endPos++;
				}
			}
		}
	}
	
	/// <summary>
	/// Gives each non-carried prop with a rigidbody within 30 units of the boss an upward impulse
	/// between min and max. Optionally, it adds a random spin of magnitude 2.5.
	/// </summary>
	public void PropsBump(float bumpForceMin = 6, float bumpForceMax = 8, bool withTorque = false)
	{
		foreach (Props actProp in allProps)
		{
			if (Vector3.Distance(actProp.transform.position, this.transform.position) < 30 && actProp.propRigidbody && !actProp.carried)
            {
				actProp.propRigidbody.AddForce(Vector3.up * UnityEngine.Random.Range(bumpForceMin, bumpForceMax), ForceMode.Impulse);
				if(withTorque)
					actProp.propRigidbody.AddTorque(UnityEngine.Random.onUnitSphere * 2.5f, ForceMode.Impulse);
			}
		}
	}
}
