/*
 * Runs a four-legged boss enemy as a per-frame state machine. Update branches on Mode and a shared
 * ModeStep/ModeProgress pair that each phase drives from 0 to 1 before moving on. Start builds
 * each leg as a chain of instantiated segments. MoveUpdate steps the body anchor and the foot
 * targets, and UpdateLegs bends the segments between shoulder and foot every frame. Hits arrive
 * through EyeDamage, DamageLeg and OnTriggerEnter: emptying the central eye leads to Spawn, which
 * launches minion spiders, and breaking a leg raises DifficultyStep and ends in a Rage spin.
 * Enough broken legs call Kill, after which only DeathUpdate runs.
 */
using UnityEngine;

public class SpiderBoss : MonoBehaviour 
{
	/// <summary>
	/// Update and its helpers branch on this value. Waiting lasts until LaunchBoss is called. Intro
	/// plays the scripted emergence, Attack fires lasers, Spawn walks and then launches spiders,
	/// and Rage spins the body around the arena.
	/// </summary>
	public enum BossMode
	{
		Waiting,
		Intro,
		Attack,
		Spawn,
		LosingLeg,
		Rage,
		Escape,
	}
	public BossMode Mode = BossMode.Intro;

	public enum LaserPatterns
	{
		BasicFollow,
		Spiral	
	}

	/// <summary>
	/// The per-difficulty arrays below are indexed by DifficultyStep. LaserNumberUse is how many of
	/// the three laser slots fire in attack step 1; a value above 3 would overrun LaserAlarm,
	/// DangerZones and LaserTarget.
	/// </summary>
	[Header("Tweaking Variables")]

	public int[] LaserNumberUse;
	public float[] MoveSpeed;
	/// <summary>
	/// Walking speed of the body anchor while Mode is Spawn; MoveSpeed is used for attack step 1.
	/// </summary>
	public float[] MoveSpeedWhenAboutToSpawnSpider;
	/// <summary>
	/// Number of hits the central eye takes before the boss switches to Spawn; read again when
	/// Spawn ends.
	/// </summary>
	public int[] EyeHitpoints;
	/// <summary>
	/// Length of rage step 1 in seconds, because ModeProgress grows by deltaTime divided by this
	/// value.
	/// </summary>
	public float[] RageTime;
	public float[] RageMaxSpeed;
	public float[] RotateSpeed;
	/// <summary>
	/// SpawnSpider has only three slots, so a count above 3 launches no extra spiders.
	/// </summary>
	[Range(1,3)]public int[] NumberOfSpider;
	public int LasersDamage;
	/// <summary>
	/// One anchor per leg, in leg order. Start derives the first foot positions from them, and
	/// UpdateLegs uses each one as the root of its leg.
	/// </summary>
	public Transform[] ShoulderAnchor;
	public AnimationCurve GetUpCurve;
	/// <summary>
	/// Damage dealt by OnTriggerEnter, whose collider is enabled only during rage step 1.
	/// </summary>
	public int ToupieRageDamage = 10;
	public int SpiderHealth = 100;

	/// <summary>
	/// Each leg has ten segments: index 0 sits at the shoulder and index numberOfPartsInOneLeg-1 is
	/// the foot. Several loops use a literal 4, so legsNumber has to stay 4. legcutminus shifts the
	/// segment thresholds in Start, in the snake loop and in DamageLeg's break count.
	/// </summary>
	int legsNumber = 4;
	int numberOfPartsInOneLeg = 10;
	int legcutminus = 1;

	/// <summary>
	/// DeathMode is the stage of DeathUpdate, from 0 to 6, and DeathProgress runs from 0 to 1
	/// within each stage.
	/// </summary>
	int DeathMode;
	float DeathProgress;

	/// <summary>
	/// Hover height and bob amplitude that MoveUpdate adds to startPos. Rage step 2 lowers the
	/// height and removes the bob at high difficulty.
	/// </summary>
	private float HeightBodyAddStand = 2;
	private float HeightSinMultiplier = 1;
	private float BodyRadius = 3;
	public Transform Body;
	public Device MyDoorDevice;

	/// <summary>
	/// ShowCasterMove ramps from 0 to 1 over one second once Attack begins and is then used as the
	/// lerp weight. The two phases wrap at 1 so that the sine swings repeat.
	/// </summary>
	public Transform ShowCaster;
	float ShowCasterMove;
	float ShowCastSin1;
	float ShowCastSin2;

	/// <summary>
	/// Countdown set to 1.5 seconds whenever a side laser fires. While it is above zero,
	/// Goggles_Update keeps the first glass from closing.
	/// </summary>
	float AlarmBeforeFirstGogglePack;

	/// <summary>
	/// Start hides the trails and flares under this container and stores their authored time and
	/// brightness in the Original arrays. Rage step 1 scales them back in with curves.
	/// </summary>
	public Transform RotateEffectsContainer;
	private LensFlare[] RotoFlares;
	private TrailRenderer[] RotoTrails;
	private float[] OriginalRotoTrailsTime;
	private float[] OriginalRotoFlaresForce;

	/// <summary>
	/// OnTriggerEnter sets the timer to one second and counts hits. While the timer runs, Update
	/// clears the count each frame, so at most four rioters are hit between two Updates.
	/// </summary>
	float TimeBeforeTriggerCanHitAgain = 0;
	int ComboHitRioterClamp = 0;

	public Material MatSpider;
	public Material MatEyeHealthy;
	public Material MatEyeHurt;
	public Material MatCutLeg;

	/// <summary>
	/// Emits only during rage step 1.
	/// </summary>
	[HideInInspector]
	public ParticleSystem PartRotate;

	public Transform legPrefab;

	/// <summary>
	/// LaserSpider is the prefab that SpawnSpider instantiates. Goggles_Update rotates the two
	/// glasses, and while SecondGlassPos is non-zero the central eye loses its AutoAimable tag.
	/// </summary>
	public Transform LaserSpider;
	public Transform FirstGlass;
	public Transform SecondGlass;

	/// <summary>
	/// Update writes these flags and Goggles_Update reads them to move the glass positions.
	/// </summary>
	private bool FirstGlassEnabled = false;
	private bool SecondGlassEnabled = false;
	private LaserPatterns LaserPattern;
	public Transform DangerZonePrefab;

	/// <summary>
	/// GlassPosCurve turns a 0..1 glass or fold value into an eased amount. It is used for both
	/// glasses and for the rage leg fold.
	/// </summary>
	[HideInInspector] public AnimationCurve FootMoveCurve;
	[HideInInspector] public AnimationCurve ClimbUpLegCurve;
	[HideInInspector] public AnimationCurve GlassPosCurve;
	public AnimationCurve DangerZoneCurve;
	public AnimationCurve TrailLengthRageCurve;
	public AnimationCurve FlareForceRageCurve;
	[HideInInspector] public AnimationCurve RageSpeedCurve;
	public Transform[] EyeBalls;
	/// <summary>
	/// RageMovement uses x and y as the upper x and z bounds and width and height as the lower
	/// bounds, not as a size.
	/// </summary>
	public Rect SmallColRect;

	/// <summary>
	/// Set in Start, so the last boss to start is the one referenced.
	/// </summary>
	public static SpiderBoss Instance;
	public bool playIntro;
	/// <summary>
	/// Counts broken legs; DamageLeg raises it. Besides indexing the tuning arrays, it speeds the
	/// ShowCaster swing, shortens foot reach and removes the step lift at 2 and above.
	/// </summary>
	int DifficultyStep = 0;

	/// <summary>
	/// Shared by Intro, Attack, Spawn and Rage. Each mode switch sets them again, and EyeDamage
	/// subtracts 0.1 from ModeProgress, which can push it below zero.
	/// </summary>
	int ModeStep = 0;
	float ModeProgress = 0;
	/// <summary>
	/// Phase in radians, wrapped at 2π. rollSin is recomputed from heightSin each frame.
	/// </summary>
	float heightSin = 0;

	float rollSin = 0;

	/// <summary>
	/// Direction of travel in the XZ plane during Rage. UpdateLegs sets a random unit direction
	/// when the rage starts.
	/// </summary>
	float Hspeed;
	float Vspeed;

	/// <summary>
	/// Slots 0 and 1 fire beams through ShootTarget, and slot 2 fires FireExplosion. Slot 2 also
	/// needs a LaserDevice component.
	/// </summary>
	public LaserProp[] Lasers;

	/// <summary>
	/// One entry per laser slot. LaserAlarm is 0 when the slot is idle, counts from 0.01 up to 3
	/// while charging and fires at 3, and is negative during the cooldown back to 0.
	/// </summary>
	private Transform[] DangerZones;
	private float[] LaserAlarm;
	private Vector3[] LaserTarget;

	/// <summary>
	/// One bar per leg, parented two segments above the current tip. DamageLeg identifies the hit
	/// leg by comparing the hit object with these bars.
	/// </summary>
	[HideInInspector]
	public Transform[] TempoLaserBars;

	/// <summary>
	/// Set by DamageLeg when a leg breaks. It freezes body motion, forces the glasses shut and
	/// blocks further damage until UpdateLegs clears it when the leg finishes collapsing.
	/// </summary>
	private bool LosingLeg = false;
	private AudioSource DrillSource;
	/// <summary>
	/// legParts is indexed as [leg, segment]. footPositions is the current foot, footTargets its
	/// destination and lastFootPos where the current step began; a foot counts as planted when its
	/// position equals its target.
	/// </summary>
	private Transform[,] legParts;
	private Vector3[] footPositions;
	private Vector3[] footTargets;
	private Vector3[] lastFootPos;
	private Vector3[] InitFootPos;
	private Vector3[] shoulderPos;
	/// <summary>
	/// Once a leg has lost all but its base segments, these drive the remaining segments as a
	/// crawling snake.
	/// </summary>
	private float[] legSnakeSin;
	private float[] legDestroyPartAlarm;
	private Vector3[] legSnakeHeadPos;
	private bool[] legSnake;
	private Vector3[] legSnakeDirection;
	private float[] legSnakeRotation;
	/// <summary>
	/// legDamage counts lost tip segments. legDamageLerp eases toward min(3, legDamage),
	/// legVulnerability is a 0..1 shake that decays, and legDestroyPartAlarm trails legDamage to
	/// time segment destruction.
	/// </summary>
	private bool[] legBroken;
	private float[] legVulnerability;
	private float[] legDamageLerp;
	private int[] legDamage;

	/// <summary>
	/// startPos is the ground anchor that the hover offsets are added to, and posTarget is where
	/// the anchor walks.
	/// </summary>
	private Vector3 startPos;
	private Vector3 posTarget;
	private Vector3 startPosition;
	private Material InstanceMat;
	private Collider myDamageTrigger;

	/// <summary>
	/// Index 0 and 1 are the side eyes, index 2 the central eye. Only the central eye loses health
	/// in this class.
	/// </summary>
	private int[] EyeHealth = new int[3];
	private float[] EyeOpen = new float[3];
	private float[] EyeHurt = new float[3];
	private bool dying = false;
	private bool EyeInitialized = false;

	/// <summary>
	/// Three launch slots. A non-null entry is a spider still flying toward the spot where it
	/// lands.
	/// </summary>
	private Vector3[] spawnSpiderStart = new Vector3[3];
	private Vector3[] spawnSpiderEnd = new Vector3[3];
	private float[] spawnSpiderProgress = new float[3];
	private Transform[] spawnSpiders = new Transform[3];

	private float FirstGlassPos = 0;
	private float SecondGlassPos = 0;
	public GameObject Carcasse;

	/// <summary>
	/// Skips the three-second pause of attack step 0 the first time after the intro.
	/// </summary>
	private bool QuickWalkStartAfterIntro = true;

	/// <summary>
	/// When true, only two difficulty steps are needed to kill the boss, and the rage lowering
	/// starts from step 1.
	/// </summary>
	bool DebugDeath = false;

	/// <summary>
	/// Reads every serialized reference once, so the arrays of TempoLaserBars, ShoulderAnchor and
	/// EyeBalls need at least as many entries as the loops here use.
	/// </summary>
	void Start ()
	{
		// The trails and flares are zeroed so they stay invisible until the rage spin scales them
		// back.
		RotoTrails = RotateEffectsContainer.GetComponentsInChildren<TrailRenderer>();
		RotoFlares = RotateEffectsContainer.GetComponentsInChildren<LensFlare>();

		OriginalRotoFlaresForce = new float[RotoFlares.Length];
		OriginalRotoTrailsTime = new float[RotoTrails.Length];

		for(int i =0; i < OriginalRotoTrailsTime.Length; i++)
		{
			OriginalRotoTrailsTime[i] = RotoTrails[i].time;
			RotoTrails[i].time = 0;
		}

		for(int i =0; i < OriginalRotoFlaresForce.Length; i++)
		{
			OriginalRotoFlaresForce[i] = RotoFlares[i].brightness;
			RotoFlares[i].brightness = 0;
		}

		// The door device starts unlit.
		MyDoorDevice.Lit = false;

		// The trigger collider stays off until rage step 1, so OnTriggerEnter cannot damage
		// rioters earlier.
		myDamageTrigger = GetComponent<Collider>();
		myDamageTrigger.enabled = false;
		PartRotate.enableEmission = false;

		DrillSource = GetComponent<AudioSource>();

		// Every laser gets the same damage value.
		for(int i = 0; i < Lasers.Length; i++)
		{
			Lasers[i].DamageByFoes = LasersDamage;
		}

		for(int i = 0; i < 3; i++)
		{
			this.spawnSpiderStart[i] = Vector3.zero;
			this.spawnSpiderEnd[i] = Vector3.zero;
			this.spawnSpiderProgress[i] = 0.0f;
			this.spawnSpiders[i] = null;
		}

		for(int i = 0; i < 3; i++)
		{
			EyeHealth[i] = 1;
			EyeOpen[i] = 1;
			EyeHurt[i] = 0;

			// Only the side eyes have a particle system as child 2; the central eye's child 2 is
			// the renderer that EyeUpdate flashes.
			if(i < 2)
				EyeBalls[i].GetChild(2).GetComponent<ParticleSystem>().enableEmission = false;
		}

		Instance = this;
		
		InstanceMat = Instantiate(MatSpider);

		foreach(Renderer element in GetComponentsInChildren<Renderer>())
			if(element.material == MatSpider)
				element.material = InstanceMat;

		DangerZones = new Transform[3];
		LaserAlarm = new float[3];
		LaserTarget = new Vector3[3];

		// The three danger zones start at zero scale and in the normal danger colour. Attack step
		// 1 grows them.
		for(int i = 0; i < 3; i++)
		{
			DangerZones[i] = (Transform) Instantiate(DangerZonePrefab);
			DangerZones[i].localScale = Vector3.zero;
			LaserAlarm[i] = 0;
			LaserTarget[i] = Vector3.zero;
			DangerZones[i].GetComponent<Renderer>().material.SetColor("_Col", ManagerGame.instance.colorDangerZone);
		}
		
		// With the intro, the boss waits below ground for LaunchBoss; without it, Attack starts at
		// once.
		if(playIntro)
		{
			transform.position = new Vector3(42.74f, -4.45f, -63.01f);
			transform.position = new Vector3(transform.position.x, -5, transform.position.z);
			Mode = BossMode.Waiting;
		}
		else
			Mode = BossMode.Attack;
		
		startPos = transform.position;

		// All per-leg arrays have legsNumber entries.
		legParts = new Transform[legsNumber,numberOfPartsInOneLeg];
		footPositions = new Vector3[legsNumber];
		footTargets = new Vector3[legsNumber];
		lastFootPos = new Vector3[legsNumber];
		InitFootPos = new Vector3[legsNumber];
		shoulderPos = new Vector3[legsNumber];
		legVulnerability = new float[legsNumber];
		legDamage = new int[legsNumber];
		legBroken = new bool[legsNumber];
		legDamageLerp = new float[legsNumber];
		legSnakeSin = new float[legsNumber];
		legSnake = new bool[legsNumber];
		legSnakeDirection = new Vector3[legsNumber];
		legSnakeHeadPos = new Vector3[legsNumber];
		legSnakeRotation = new float[legsNumber];
		legDestroyPartAlarm = new float[legsNumber];

		for(int j = 0; j < legsNumber; j++)
		{
			legDestroyPartAlarm[j] = 0;
			legDamageLerp[j] = 0;
			legDamage[j] = 0;
			legVulnerability[j] = 0;
			legBroken[j] = false;
			// Each initial foot sits at y = -9 and is pushed out in x from 42.74 by its anchor's
			// own offset. For example, an anchor at x 45.74 gives a foot at x 48.74.
			footPositions[j] = ShoulderAnchor[j].position;
			footPositions[j] = new Vector3(footPositions[j].x+(footPositions[j].x-42.74f)*1, -9, footPositions[j].z);
			shoulderPos[j] = footPositions[j];
			InitFootPos[j] = footPositions[j];
			footTargets[j] = footPositions[j];
			lastFootPos[j] = footPositions[j];
			legSnake[j] = false;
			legSnakeSin[j] = 0;
			legSnakeDirection[j] = Vector3.right;
			legSnakeRotation[j] = 0;
			legSnakeHeadPos[j] = Vector3.zero;

			for(int i = 0; i < numberOfPartsInOneLeg; i++)
			{
				// Each segment gets its collider enabled. Segment 8 carries the leg's laser bar,
				// and segment 9, the foot, shows its claws.
				legParts[j,i] = Instantiate(legPrefab);
				legParts[j,i].GetComponent<Collider>().enabled = true;

				if(i == numberOfPartsInOneLeg-2)
				{
					TempoLaserBars[j].parent = legParts[j,i];
					TempoLaserBars[j].localRotation = Quaternion.Euler(-Vector3.right*90);
					TempoLaserBars[j].localPosition = Vector3.forward;
				}

				if(i == numberOfPartsInOneLeg-1)
					legParts[j,i].transform.FindChild("FootClaws").gameObject.SetActive(true);

				// With ten segments and legcutminus 1, child 1 is drawn only on segment 0, child 2
				// only on segments 8 and 9 (above 7), and child 0 on segments 1 to 7.
				legParts[j,i].GetChild(1).GetComponent<Renderer>().enabled = i == 0;
				legParts[j,i].GetChild(2).GetComponent<Renderer>().enabled = i > numberOfPartsInOneLeg - 4 + legcutminus;
				legParts[j,i].GetChild(0).GetComponent<Renderer>().enabled = i != 0 && !(i > numberOfPartsInOneLeg - 4 + legcutminus);
			}
		}

		startPos = transform.position;
		posTarget = new Vector3(30,0,-30);

		// Sets the second glass to the closed pose, because SecondGlassPos is 0.
		SecondGlass.localRotation = Quaternion.Euler(0, -90, -135*GlassPosCurve.Evaluate(1-SecondGlassPos));
	}

	void Update()
	{
		// The hit count is cleared every frame while the one-second timer runs.
		if(TimeBeforeTriggerCanHitAgain > 0)
		{
			TimeBeforeTriggerCanHitAgain -= Time.deltaTime;
			ComboHitRioterClamp = 0;
		}

		// ShowCasterMove only ever rises, so the swing keeps running after Attack ends.
		if(Mode == BossMode.Attack)
			ShowCasterMove = Mathf.Min(1, ShowCasterMove + Time.deltaTime);

		if(ShowCasterMove > 0)
		{
			// Swing speed grows with difficulty: 0.5 at step 0, 1.2 at step 1, 1.9 at step 2.
			float _speedMul = 0.5f+DifficultyStep*0.7f;

			ShowCastSin1 = (ShowCastSin1+Time.deltaTime*_speedMul)%1;
			ShowCastSin2 = (ShowCastSin2 + Time.deltaTime*1.3f*_speedMul) % 1;
			ShowCaster.localRotation = Quaternion.Lerp(ShowCaster.localRotation, Quaternion.Euler(new Vector3(Mathf.Sin(Mathf.PI * ShowCastSin1 * 2) * 25, Mathf.Sin(Mathf.PI * ShowCastSin2 * 2) * 25, 180)), ShowCasterMove);
		}

		if(Mode == BossMode.Waiting)
			EyeBalls[2].tag = "Untagged";

		// Zone 2 is always hidden. Zones 0 and 1 are visible only in attack step 1 while alive.
		DangerZones[2].localScale = Vector3.zero;
		if(Mode != BossMode.Attack || ModeStep != 1 || dying)
		{
			DangerZones[0].localScale = Vector3.zero;
			DangerZones[1].localScale = Vector3.zero;
		}

		// Once dying, only the death sequence runs; legs, glasses and modes freeze.
		if(dying)
		{
			DeathUpdate();
			return;
		}

		// Intro step 6 sets the central eye's health to 0 and EyeUpdate then closes it. Once it is
		// fully closed in Attack, the eye is armed a single time with the hitpoints for the
		// current step.
		if(!EyeInitialized && Mode == BossMode.Attack && EyeHealth[2] == 0 && EyeOpen[2] == 0)
		{
			EyeBalls[2].tag = "AutoAimable";
			EyeBalls[2].GetChild(2).GetComponent<Renderer>().enabled = true;
			EyeHealth[2] = EyeHitpoints[DifficultyStep];
			EyeInitialized = true;
		}

		// These are cleared before Goggles_Update reads them, so the attack branch setting them
		// later in the same frame has no effect while LosingLeg holds.
		if(LosingLeg)
		{
			FirstGlassEnabled = false;
			SecondGlassEnabled = false;
		}

		// Order matters: glasses and legs use the previous frame's flags and positions, and the
		// mode logic below sets them for the next frame.
		Goggles_Update();

		UpdateLegs();
		BossIntro();

		// Attack alternates between step 0, a pause that closes the glasses, and step 1, laser
		// firing. A step value left over from another mode is reset to 0.
		if(Mode == BossMode.Attack)
		{
			EyeUpdate();

			MoveUpdate();

			if(ModeStep != 0 && ModeStep != 1)
			{
				ModeStep = 0;
				ModeProgress = 0;
			}

			if(ModeStep == 0)
			{
				SecondGlassEnabled = false;

				// The first glass is told to close only after the second glass is fully shut.
				if(SecondGlassPos == 0)
					FirstGlassEnabled = false;
				
				// The pause lasts three seconds, except straight after the intro.
				if(!QuickWalkStartAfterIntro)
					ModeProgress = Mathf.Min(1, ModeProgress + Time.deltaTime/3);
				else
					ModeProgress = 1;

				if(ModeProgress == 1)
				{
					QuickWalkStartAfterIntro = false;
					ModeProgress = 0;
					ModeStep = 1;
				}
			}

			if(ModeStep == 1)
			{
				Vector3 _closestAlliedRioterPos = PlayerController.meanPointRioters;

				FirstGlassEnabled = true;

				// The second glass opens only once the first is fully open and the difficulty uses
				// all three lasers.
				if(FirstGlassPos == 1 && LaserNumberUse[DifficultyStep] > 2)
					SecondGlassEnabled = true;

				// Step 1 lasts at least five seconds. After that it waits until no laser is still
				// charging; lasers in cooldown count as ready.
				ModeProgress = Mathf.Min (1, ModeProgress + Time.deltaTime/5);

				if(ModeProgress == 1)
				{
					bool _isReady = true;
					
					for(int i = 0; i < LaserNumberUse[DifficultyStep]; i++)
					{
						if(LaserAlarm[i] > 0)
						{
							_isReady = false;
						}
					}

					if(_isReady)
					{
						ModeProgress = 0;
						ModeStep = 0;
					}
				}
				else
				{
					// During those five seconds, each idle laser (alarm exactly 0) starts charging
					// at 0.01. Its target starts under the laser at danger height. A laser still
					// in cooldown is skipped until it returns to 0.
					for(int i = 0; i < LaserNumberUse[DifficultyStep]; i++)
					{
						if(LaserAlarm[i] == 0)
						{
							LaserAlarm[i] = 0.01f;
							LaserTarget[i] = new Vector3(Lasers[i].transform.position.x, ManagerGame.instance.DangerHeightNormal ,Lasers[i].transform.position.z);
							DangerZones[i].position = LaserTarget[i];
							DangerZones[i].localScale = Vector3.zero;
						}
					}
				}

				// The alarm climbs one unit per second. Zones 0 and 1 scale to 5 ×
				// DangerZoneCurve(alarm × 3), so they reach full size in the first third of a
				// second.
				for(int i = 0; i < LaserNumberUse[DifficultyStep]; i++)
				{
					if(LaserAlarm[i] > 0)
					{
						float _before = LaserAlarm[i];
						LaserAlarm[i] = Mathf.Min(3, LaserAlarm[i] + Time.deltaTime);

						if(i < 2)
							DangerZones[i].localScale = Vector3.one * 5 * DangerZoneCurve.Evaluate(Mathf.Clamp01(LaserAlarm[i]*3));

						// Slots 0 and 1 aim 1.5 units to either side of the rioters' mean point,
						// perpendicular to the line from the boss. Slot 2 aims 1.5 units beyond
						// it.
						Vector3 _direction = (PlayerController.meanPointRioters - transform.position);
						_direction = new Vector3(_direction.x, 0, _direction.z).normalized;

						if(i == 1)
							_direction = Quaternion.Euler(Vector3.up*90) * _direction;

						if(i == 0)
							_direction = Quaternion.Euler(-Vector3.up*90) * _direction;

						// Until 2.2 seconds the target chases the rioters. The chase rate rises
						// from deltaTime to 5 × deltaTime as the alarm goes from 0 to 3. After 2.2
						// the target freezes, and the zone switches to the last-chance colour on
						// the frame it crosses that mark.
						if(LaserAlarm[i] < 2.2f)
						{
							LaserTarget[i] = Vector3.Lerp(LaserTarget[i], new Vector3(_closestAlliedRioterPos.x, LaserTarget[i].y, _closestAlliedRioterPos.z) + _direction*1.5f, Mathf.Lerp(Time.deltaTime, Time.deltaTime*5, Mathf.Clamp01(LaserAlarm[i]/3)));

							// The laser device gets its charge fraction, from 0 to 1 over 2.2
							// seconds.
							if(i == 2)
								Lasers[i].GetComponent<LaserDevice>().laserpos = LaserAlarm[2]/2.2f;
						}
						else
						{
							if(i == 2)
								Lasers[i].GetComponent<LaserDevice>().laserpos = 1;

							if(_before < 2.2f)
								DangerZones[i].GetComponent<Renderer>().material.SetColor("_Col", ManagerGame.instance.colorDangerZoneLastChance);
						}

						DangerZones[i].position = LaserTarget[i];

						// At exactly 3 the laser fires. A side shot also holds the first glass
						// open for 1.5 seconds. The alarm then goes to -1, which the step below
						// counts back to 0, giving a one-second cooldown.
						if(LaserAlarm[i] == 3)
						{
							if(i != 2)
							{
								Lasers[i].ShootTarget(LaserTarget[i]);

								AlarmBeforeFirstGogglePack = 1.5f;
							}
							else
							{
								Lasers[2].FireExplosion(LaserTarget[i]);
							}
							
							Lasers[i].Ammo = 10;
							LaserAlarm[i] = -1;
							DangerZones[i].localScale = Vector3.zero;
							DangerZones[i].GetComponent<Renderer>().material.SetColor("_Col", ManagerGame.instance.colorDangerZone);
						}
					}

					Vector3 _laserPos= Lasers[i].transform.position;
					_laserPos = new Vector3(_laserPos.x, LaserTarget[i].y, _laserPos.z);
					// Lays the zone flat, facing down, with its up axis pointing away from the
					// laser.
					DangerZones[i].rotation = Quaternion.LookRotation(-Vector3.up, -(_laserPos-LaserTarget[i]));

					if(LaserAlarm[i] < 0)
						LaserAlarm[i] = Mathf.Min(0, LaserAlarm[i] +Time.deltaTime);

					// This runs for every slot, so the value left on Lasers[2] comes from the last
					// slot processed. It can be 1 only when slot 2 is in use and the second glass
					// is enabled.
					if(i == 2 && LaserAlarm[2] > 0 && LaserAlarm[2] < 3 && SecondGlassEnabled)
					{
						Lasers[2].shootTimer = 1;
						Lasers[2].pointaim = Lasers[2].transform.position + Lasers[2].transform.up*100 + Lasers[2].transform.forward*20;
					}
					else
					{
						Lasers[2].shootTimer = 0;
						Lasers[2].pointaim = Lasers[2].transform.position + Lasers[2].transform.up*100 + Lasers[2].transform.forward*20;
					}
				}
			}
		}

		// Runs in every mode so that spiders already launched keep flying.
		SpiderSpawn();

		// Rage movement is applied after UpdateLegs, so the leg pose lags one frame behind the
		// body.
		if(Mode == BossMode.Rage)
			RageMovement();
	}

	/// <summary>
	/// Moves both glasses at two units per second, so a full open or close takes half a second.
	/// </summary>
	public void Goggles_Update()
	{
		AlarmBeforeFirstGogglePack = Mathf.Max(0, AlarmBeforeFirstGogglePack - Time.deltaTime);

		// The first glass closes only when both side lasers report a zero shootTimer and the
		// post-shot hold has run out.
		if(FirstGlassEnabled)
			FirstGlassPos = Mathf.Min (1, FirstGlassPos +Time.deltaTime*2);
		else if(Lasers[0].shootTimer == 0 && Lasers[1].shootTimer == 0 && AlarmBeforeFirstGogglePack == 0)
			FirstGlassPos = Mathf.Max (0, FirstGlassPos - Time.deltaTime*2);
		
		FirstGlass.localRotation = Quaternion.Euler(0, 90, 130*GlassPosCurve.Evaluate(1-FirstGlassPos));

		if(SecondGlassEnabled)
			SecondGlassPos = Mathf.Min (1, SecondGlassPos +Time.deltaTime*2);
		else
			SecondGlassPos = Mathf.Max (0, SecondGlassPos - Time.deltaTime*2);

		SecondGlass.localRotation = Quaternion.Euler(0, -90, -135*GlassPosCurve.Evaluate(1-SecondGlassPos));

		// In Waiting and Intro the tag is left untouched. Otherwise the central eye is aimable
		// only while it has health and the second glass is fully closed.
		if(Mode != BossMode.Waiting && Mode != BossMode.Intro)
		{
			if(SecondGlassPos == 0)
			{
				if(EyeHealth[2] > 0)
					EyeBalls[2].tag = "AutoAimable";
				else
					EyeBalls[2].tag = "Untagged";
			}
			else
				EyeBalls[2].tag = "Untagged";
		}
	}

	/// <summary>
	/// Animates launched spiders and runs the Spawn mode.
	/// </summary>
	public void SpiderSpawn()
	{
		// Each launched spider moves from start to end in one second on an arc up to 5 units high
		// (sin of π × progress). On landing, its AI and NavMeshAgent are enabled and the slot is
		// freed.
		for(int i = 0; i < 3; i++)
		{
			if(spawnSpiders[i] != null)
			{
				this.spawnSpiderProgress[i] = Mathf.Min(1.0f, this.spawnSpiderProgress[i] + (Time.deltaTime / 1.0f));
				this.spawnSpiders[i].position = Vector3.Lerp(this.spawnSpiderStart[i], this.spawnSpiderEnd[i], this.spawnSpiderProgress[i]) + Vector3.up * Mathf.Sin(Mathf.PI * this.spawnSpiderProgress[i]) * 5.0f;

				if(this.spawnSpiderProgress[i] == 1.0f)
				{
					this.spawnSpiderProgress[i] = 0.0f;
					this.spawnSpiders[i].GetComponent<CuteCopSpiderTank>().enabled = true;
					this.spawnSpiders[i].GetComponent<NavMeshAgent>().enabled = true;
					this.spawnSpiders[i] = null;
				}
			}
		}

		// EyeDamage has already set posTarget. The body walks there through MoveUpdate, and one
		// second after the anchor reaches it exactly, the eye is refilled, the spiders are
		// launched and Attack resumes.
		if(this.Mode == BossMode.Spawn)
		{
			this.EyeUpdate();

			this.MoveUpdate();

			if(this.startPos == this.posTarget)
			{
				this.ModeProgress = Mathf.Min(1.0f, this.ModeProgress + (Time.deltaTime / 1.0f));			

				if(this.ModeProgress == 1.0f)
				{
					this.EyeHealth[2] = this.EyeHitpoints[this.DifficultyStep];

					for(int i = 0; i < this.NumberOfSpider[this.DifficultyStep]; i++)
						this.SpawnSpider();

					this.Mode = BossMode.Attack;
				}
			}
		}
	}

	/// <summary>
	/// Plays the scripted intro steps, which LaunchBoss starts at step -1.
	/// </summary>
	public void BossIntro()
	{
		if(Mode == BossMode.Intro)
		{
			if(ModeStep == 0 || ModeStep == 2)
			{
				int _id = 0;

				if(ModeStep == 2)
					_id = 3;

				if(ModeProgress == 0)
				{
					Sound.Manager.WaterEmerge.Play();
				}

				ModeProgress = Mathf.Min (1, ModeProgress + Time.deltaTime*1.3f);
				footPositions[_id] = Vector3.Lerp(InitFootPos[_id], new Vector3(InitFootPos[_id].x, 0f, shoulderPos[_id].z + 7f), ClimbUpLegCurve.Evaluate(ModeProgress)) + (Mathf.Sin(ModeProgress*Mathf.PI))*Vector3.up*12;

				if(ModeProgress == 1)
				{
					AnarCam.instance.Shake(0.3f, 0.8f);
				}
			}

			// Step -1 is a quarter-second delay. Steps 1 and 3 play impact sounds over a fifth of
			// a second.
			if(ModeStep == -1)
			{
				ModeProgress = Mathf.Min (1, ModeProgress + Time.deltaTime*4);
			}

			if(ModeStep == 1 || ModeStep == 3)
			{
				if(ModeProgress == 0)
				{
					Sound.Manager.BuildingHit.Play(1, 0.3f);
					Sound.Manager.PropDestroy.Play();
				}

				ModeProgress = Mathf.Min (1, ModeProgress + Time.deltaTime*5);
			}

			if(ModeStep == 4)
			{
				if(ModeProgress == 0)
				{
					Sound.Manager.WaterEmerge.Play();
					GameObject.Find("GetOutOfWaterParticles").GetComponent<ParticleSystem>().Play();
					GameObject.Find("WaterDrops").GetComponent<ParticleSystem>().Play();
				}

				ModeProgress = Mathf.Min(1, ModeProgress + Time.deltaTime/1);
				// GetUpCurve scales a rise of -startPos.y, so a curve value of 1 puts the body at
				// y = 0. The jitter fades in and out with sin(π × progress).
				transform.position = startPos + GetUpCurve.Evaluate(ModeProgress)*(Vector3.up*-startPos.y) + Vector3.up*UnityEngine.Random.Range(-0.1f,0.1f)/2*(Mathf.Sin(Mathf.PI*ModeProgress));
			}

			if(ModeStep == 5)
			{
				if(ModeProgress == 0)
				{
					Sound.Manager.LoadSniper.Play();
				}

				float _before = ModeProgress;
				ModeProgress = Mathf.Min (1, ModeProgress + Time.deltaTime*0.8f);

				// A sound plays on the frames progress crosses 0.9 and 1.0, and another at 0.2.
				if(ModeProgress >= 1 && _before < 1 || ModeProgress >= 0.9f && _before < 0.9f)
					Sound.Manager.MineActivate.Play();

				// The lids open while progress goes from 0.4 to about 0.686, where (p - 0.4) × 3.5
				// reaches 1.
				float _open = Mathf.Clamp01((ModeProgress - 0.4f)*3.5f);

				if(ModeProgress >= 0.2f && _before < 0.2f)
					Sound.Manager.SasOpen.Play();

				EyeBalls[2].GetChild(0).localRotation = Quaternion.Euler(Vector3.right*_open*30);
				EyeBalls[2].GetChild(1).localRotation = Quaternion.Euler(Vector3.right*_open*30 + Vector3.up*180);
			}

			// Setting the central eye's health to 0 here makes EyeUpdate close it. Update then
			// arms it in Attack.
			if(ModeStep == 6)
			{
				if(ModeProgress == 0)
					EyeHealth[2] = 0;
				ModeProgress = Mathf.Min (1, ModeProgress + Time.deltaTime);
			}

			// The body hops 10 units forward and up to y = 3 while feet 1 and 2 step. Copying
			// footPositions into footTargets plants all four feet, so walking starts from rest.
			if(ModeStep == 7)
			{
				ModeProgress = Mathf.Min(1, ModeProgress + Time.deltaTime);
				transform.position = Vector3.Lerp(new Vector3(startPos.x, 0, startPos.z), new Vector3(startPos.x, 3, startPos.z + 10), ModeProgress) + Vector3.up*Mathf.Sin(ModeProgress*Mathf.PI)*2;

				footPositions[1] = Vector3.Lerp(InitFootPos[1], new Vector3(InitFootPos[1].x, 0f, shoulderPos[1].z - 0.5f), ClimbUpLegCurve.Evaluate(ModeProgress)) + (Mathf.Sin(ModeProgress*Mathf.PI))*Vector3.up*7;
				footPositions[2] = Vector3.Lerp(InitFootPos[2], new Vector3(InitFootPos[2].x, 0f, shoulderPos[2].z - 0.5f), ClimbUpLegCurve.Evaluate(ModeProgress)) + (Mathf.Sin(ModeProgress *Mathf.PI))*Vector3.up*7;
				if(ModeProgress == 1)
				{	
					Music.Manager.PlayTrack(TrackData.TrackPlace.Boss_Paris);
					Mode = BossMode.Attack;
					startPos = transform.position;
					startPos = new Vector3(startPos.x, 0, startPos.z);
					for(int i =0; i < 4; i++)
						footTargets[i] = footPositions[i];
				}
			}

			// Step 7 switches to Attack and is still advanced here to step 8, which the Attack
			// branch resets to 0.
			if(ModeProgress == 1)
			{
				ModeStep++;
				ModeProgress = 0;
			}
		}
	}

	/// <summary>
	/// The stages are plain ifs rather than else-ifs, so a stage that finishes hands over to the
	/// next one within the same frame.
	/// </summary>
	public void DeathUpdate()
	{
		// Stage 0 lasts two seconds: the body tips 90 degrees and shakes, its sound rises, and the
		// second glass opens halfway.
		if(DeathMode == 0)
		{
			EyeBalls[2].tag = "Untagged";

			if(DeathProgress == 0)
			{
				Sound.Manager.OverHeat.Play();
				Body.GetComponent<AudioSource>().Play();
			}

			Body.localRotation = Quaternion.Euler(Vector3.right*90*DeathProgress);
			Body.localPosition = Vector3.forward*1 + UnityEngine.Random.insideUnitSphere*0.1f*Mathf.Sin(DeathProgress*Mathf.PI);
			DeathProgress = Mathf.Min(1, DeathProgress + Time.deltaTime/2);
			Body.GetComponent<AudioSource>().volume = DeathProgress;

			SecondGlassPos = Mathf.Min (0.5f, SecondGlassPos +Time.deltaTime*2);
			SecondGlass.localRotation = Quaternion.Euler(0, -90, -135*GlassPosCurve.Evaluate(1-SecondGlassPos));

			if(DeathProgress == 1)
			{
				Body.GetComponent<AudioSource>().Stop();
				DeathProgress = 0;
				DeathMode = 1;
				Music.Manager.StopAllMusic();
			}
		}

		// Stage 1 opens the central eye lids over a quarter second.
		if(DeathMode == 1)
		{
			DeathProgress = Mathf.Min (1, DeathProgress + Time.deltaTime*4);

			EyeBalls[2].GetChild(0).localRotation = Quaternion.Euler(Vector3.right*30*DeathProgress);
			EyeBalls[2].GetChild(1).localRotation = Quaternion.Euler(Vector3.right*30*DeathProgress + Vector3.up*180);

			if(DeathProgress == 1)
			{
				DeathProgress = 0;
				DeathMode = 2;
				Sound.Manager.Rioter_ReviveCharge.Play();
			}
		}

		// Over one second, floor(progress × 6) changes at 1/6, 2/6 … 1, so exactly six small
		// explosions go off.
		if(DeathMode == 2)
		{
			float _before = DeathProgress;
			DeathProgress = Mathf.Min (1, DeathProgress + Time.deltaTime*1);

			if(Mathf.Floor(DeathProgress*6) != Mathf.Floor(_before*6))
			{
				Particle.manager.ExplosionSimple.PlayOneShot(Body.position + UnityEngine.Random.insideUnitSphere*3);
				AnarCam.instance.Shake(0.3f, 0.8f);
				Sound.Manager.ExplosionLight.Play();
			}

			if(DeathProgress == 1)
			{
				DeathProgress = 0;
				DeathMode = 3;
			}
		}

		// Stage 3 waits about 0.83 seconds, then sets off a heavy explosion.
		if(DeathMode == 3)
		{
			DeathProgress = Mathf.Min (1, DeathProgress + Time.deltaTime*1.2f);

			if(DeathProgress == 1)
			{
				Particle.manager.ExplosionHeavy.PlayOneShot(Body.position);
				AnarCam.instance.Shake(0.3f, 0.8f);
				Sound.Manager.ExplosionHeavy.Play();
				DeathMode = 4;
				DeathProgress = 0;
			}

		}

		// Halfway through this 0.2-second stage, the body is hidden and the carcass is shown on
		// the ground.
		if(DeathMode == 4)
		{
			float _before = DeathProgress;

			DeathProgress = Mathf.Min (1, DeathProgress + Time.deltaTime*5);

			if(_before < 0.5f && DeathProgress >= 0.5f)
			{
				transform.position = new Vector3(transform.position.x, 0, transform.position.z);
				Body.gameObject.SetActive(false);
				Carcasse.SetActive(true);
			}

			if(DeathProgress == 1)
			{
				DeathMode = 5;
				DeathProgress = 0;
				ManagerGame.instance.SlowMotion(2);
				Music.Manager.PlayVictory();
			}
		}

		// After five seconds of slow motion and victory music, WinGame is called once. Stage 6
		// does nothing.
		if(DeathMode == 5)
		{
			DeathProgress = Mathf.Min (1, DeathProgress + Time.deltaTime/5);

			if(DeathProgress == 1)
			{
				DeathMode = 6;
				DeathProgress = 0;
				PlayerController.instance.WinGame();
			}
		}
	}

	/// <summary>
	/// Places the body, turns it, walks startPos and picks foot steps.
	/// </summary>
	public void MoveUpdate()
	{
		if(dying)
			return;

		bool _about_to_shot_ally = false;

		if(Mode == BossMode.Attack && LaserNumberUse[DifficultyStep] == 3)
			if(LaserAlarm[2] > 2.2f)
				_about_to_shot_ally = true;

		_about_to_shot_ally = false;

		if(!_about_to_shot_ally && !LosingLeg)
		{
			heightSin = (heightSin + Time.deltaTime) % (Mathf.PI*2);
			rollSin = (heightSin + Time.deltaTime*1.5f) % (Mathf.PI*2);
		}

		// Body = startPos, plus the hover height, plus a sine bob, plus a horizontal offset of
		// length HeightSinMultiplier at an angle of rollSin/π × 360 degrees.
		transform.position = startPos + Vector3.up*(HeightBodyAddStand + Mathf.Sin(heightSin)*HeightSinMultiplier) + Quaternion.Euler(Vector3.up*rollSin/Mathf.PI*360) * Vector3.right*HeightSinMultiplier;

		// While a leg is collapsing, the phases stop and the body only jitters.
		if(LosingLeg)
		transform.position += UnityEngine.Random.insideUnitSphere*0.2f;

		if(!LosingLeg && !_about_to_shot_ally)
		{
			// The anchor moves in XZ toward posTarget by at most speed × deltaTime per frame, so
			// it lands exactly on the target once within one step.
			if(ModeStep == 1 && Mode == BossMode.Attack)
				startPos += Vector3.ClampMagnitude(posTarget - new Vector3(startPos.x,0,startPos.z), Time.deltaTime*MoveSpeed[DifficultyStep]);

			if(Mode == BossMode.Spawn)
				startPos += Vector3.ClampMagnitude(posTarget - new Vector3(startPos.x,0,startPos.z), Time.deltaTime*MoveSpeedWhenAboutToSpawnSpider[DifficultyStep]);
		}

		// The body turns toward the rioters' mean point, offset by 45 degrees of yaw.
		Vector3 _facing = PlayerController.meanPointRioters - transform.position;
		_facing = new Vector3(_facing.x, 0, _facing.z);
		_facing = Quaternion.Euler(-Vector3.up*45)*_facing;

		Quaternion _rotationTarget = Quaternion.LookRotation(_facing, Vector3.up);

		if(!LosingLeg && !_about_to_shot_ally)
			transform.rotation = Quaternion.Lerp(transform.rotation, _rotationTarget, Time.deltaTime*RotateSpeed[DifficultyStep]);

		// On arrival, the next target is 12 units from (30,0,-30) on the side away from the
		// rioters, plus up to 5 units of random offset, flattened to y = 0.
		if(startPos == posTarget && Mode == BossMode.Attack)
		{
			posTarget = new Vector3(30,0,-30) + (new Vector3(30,0,-30) - PlayerController.meanPointRioters).normalized*12 + UnityEngine.Random.insideUnitSphere*5;
			posTarget = new Vector3(posTarget.x, 0, posTarget.z);
		}

		// Starts at 4 and drops for each moving foot, so it ends as the number of planted feet.
		int _nonFixedFoot = legsNumber;

		for(int i = 0; i < legsNumber; i++)
		{
			if(footPositions[i] != footTargets[i])
			{
				_nonFixedFoot--;
				// Each frame a foot moves _speed times its full step length per second, so every
				// step takes 1/_speed seconds (0.25, or about 0.14 in Spawn) whatever its length.
				float _speed = 4;

				if(Mode == BossMode.Spawn)
					_speed = 7;

				if(!LosingLeg)
				{
					bool _begin = true;

					if(footTargets[i] != footPositions[i])
						_begin = false;

					footPositions[i] += Vector3.ClampMagnitude(footTargets[i] - footPositions[i], Time.deltaTime*_speed*Vector3.Distance(footTargets[i], lastFootPos[i]));

					// The click plays on the frame the foot reaches its target, with the pitch
					// rising per leg.
					if(!_begin && footTargets[i] == footPositions[i])
					{
						Sound.Manager.Metal_Poc.Play(0.5f+i/10f, Mathf.Clamp01(50f - Vector3.Distance(footPositions[i], AnarCam.instance.transform.position)/50f)*0.09f);
					}
				}
			}
		}

		// A new step starts only when at least three feet are planted. The chosen foot is the
		// planted one farthest (over 2.5 units) from its rest spot, which lies BodyRadius + 5 = 8
		// units out at 0, 90, 180 or 270 degrees.
		if(_nonFixedFoot > 2)
		{
			float _farther = 0;
			int _chosenFoot = -1;

			for(int i = 0; i < legsNumber; i++)
			{
				if(footPositions[i] == footTargets[i])
				{
					float _dist = Vector3.Distance(footPositions[i], startPos + (Quaternion.Euler(Vector3.up*((float)i/legsNumber)*360)*(transform.right*(BodyRadius + 5))));

					if(_dist > 2.5f && _dist > _farther)
					{
						_farther = _dist;
						_chosenFoot = i;
					}
				}
			}

			if(_chosenFoot != -1)
			{
				lastFootPos[_chosenFoot] = footPositions[_chosenFoot];
				// The new target is the rest spot moved up to 2 units toward posTarget. Its radius
				// shrinks by DifficultyStep/4, for example to 7.5 at step 2.
				footTargets[_chosenFoot] = startPos + Vector3.ClampMagnitude(posTarget - startPos, 2) + (Quaternion.Euler(Vector3.up*((float)_chosenFoot/legsNumber)*360)*(transform.right*(BodyRadius + 5 - DifficultyStep/4f )));
			}
		}
	}

	/// <summary>
	/// Works only from Waiting, so repeated calls are ignored. It needs a scene object named
	/// Point_IntroBoss.
	/// </summary>
	public void LaunchBoss()
	{
		if(Mode == BossMode.Waiting)
		{
			Music.Manager.StopAllMusic();
			Mode = BossMode.Intro;
			ModeStep = -1;
			
			AnarCam.instance.PlayMiniCutscene(GameObject.Find("Point_IntroBoss").transform, false);
		}
	}

	/// <summary>
	/// Rage steps: 0 rises and spins up, 1 spins across the arena, 2 settles, 3 eases back and
	/// returns to Attack.
	/// </summary>
	public void RageMovement()
	{
		// Rioters can only be damaged by contact during the spin.
		if(Mode == BossMode.Rage && ModeStep == 1)
		{
			myDamageTrigger.enabled = true;
		}
		else
		{
			myDamageTrigger.enabled = false;
		}
		
		// For one second the body eases a tenth of the way per frame toward y = 1.45, and the eye
		// stays aimable. Then the drill sound and spin particles start.
		if(ModeStep == 0)
		{
			ModeProgress = Mathf.Min(1, ModeProgress + Time.deltaTime);
			transform.position += (new Vector3(transform.position.x, 1.45f, transform.position.z) - transform.position) /10;
			EyeBalls[2].tag = "AutoAimable";

			if(ModeProgress == 1)
			{
				ModeStep = 1;
				ModeProgress = 0f;
				DrillSource.Stop();
				DrillSource.Play();
				DrillSource.volume = 1f;
				PartRotate.enableEmission = true;
			}
		}

		if(ModeStep == 1)
		{
			// Spin rate is 800 degrees per second scaled by RageSpeedCurve. The step lasts
			// RageTime seconds.
			transform.Rotate(Vector3.up, Time.deltaTime * 800*RageSpeedCurve.Evaluate(ModeProgress));
			ModeProgress = Mathf.Min (1, ModeProgress + Time.deltaTime/RageTime[DifficultyStep]);


			float _TrailLengthRaw = TrailLengthRageCurve.Evaluate(ModeProgress);

			for(int i =0; i <RotoTrails.Length; i++)
			{
				RotoTrails[i].time = OriginalRotoTrailsTime[i]*_TrailLengthRaw;
			}

			float _FlarebrightnessRaw = FlareForceRageCurve.Evaluate(ModeProgress);

			for(int i =0; i <RotoFlares.Length; i++)
			{
				RotoFlares[i].brightness = OriginalRotoFlaresForce[i]*_FlarebrightnessRaw;
			}

			DrillSource.volume = Mathf.Clamp01(( 1 - ModeProgress)*2f);

			// The next position is found from the direction, the per-difficulty maximum speed and
			// the curve before any bounds are checked.
			Vector3 _movement = transform.position + RageMaxSpeed[DifficultyStep] * new Vector3(Hspeed, 0, Vspeed)*Time.deltaTime*RageSpeedCurve.Evaluate(ModeProgress);

			bool _hasChangedDirection = false;

			// Leaving a bound flips that component of the direction, and any flip then turns the
			// direction by a random ±45 degrees.
			if(_movement.x > SmallColRect.x || _movement.x < SmallColRect.width)
			{
				Hspeed = -Hspeed;
				_hasChangedDirection = true;
			}

			if(_movement.z > SmallColRect.y || _movement.z < SmallColRect.height)
			{
				Vspeed = -Vspeed;
				_hasChangedDirection = true;
			}
			
			if(_hasChangedDirection)
			{
				Vector3 _randomized = Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(-45f, 45f))*new Vector3(Hspeed, 0, Vspeed);
				Hspeed = _randomized.x;
				Vspeed = _randomized.z;
			}

			// Clamps the position into the bounds, so the body never leaves them even on the frame
			// it bounces.
			transform.position = new Vector3(Mathf.Max(SmallColRect.width, Mathf.Min(SmallColRect.x, _movement.x)), 1.45f,Mathf.Max(SmallColRect.height,Mathf.Min(SmallColRect.y, _movement.z)));

			// When the spin ends, all feet are reset 4 units beyond their shoulders, away from the
			// body, flattened and planted, so walking restarts cleanly.
			if(ModeProgress == 1)
			{
				PartRotate.enableEmission = false;
				DrillSource.Stop();
				ModeProgress = 0;
				ModeStep = 2;

				startPos = new Vector3(transform.position.x, 0, transform.position.z);

				for(int i =0; i < 4; i++)
				{
					footPositions[i] = shoulderPos[i] + (shoulderPos[i] - transform.position).normalized*4;

					footPositions[i] = new Vector3(footPositions[i].x, 0, footPositions[i].z);
					footTargets[i] = footPositions[i];
					lastFootPos[i] = footPositions[i];
					InitFootPos[i] = footPositions[i];
				}
			}
		}

		// At difficulty 2 and above, the body now stands lower with no bob for the rest of the
		// fight.
		if(ModeStep == 2)
		{
			ModeProgress = Mathf.Min (1, ModeProgress + Time.deltaTime*1.3f);

			if(DifficultyStep >= 2 || (DebugDeath && DifficultyStep > 0))
			{
				HeightBodyAddStand = 1.5f;
				HeightSinMultiplier = 0f;
			}

			if(ModeProgress == 1)
			{
				ModeStep = 3;
				ModeProgress = 0;
			}
		}

		// The ease toward the hover pose is scaled by HeightSinMultiplier, so once that is 0 the
		// body does not move in this step.
		if(ModeStep == 3)
		{
			ModeProgress = Mathf.Min (1, ModeProgress + Time.deltaTime*3);

			transform.position += (startPos + Vector3.up*(HeightBodyAddStand + Mathf.Sin(heightSin)*HeightSinMultiplier) + Quaternion.Euler(Vector3.up*rollSin/Mathf.PI*360) * Vector3.right - transform.position)/10*HeightSinMultiplier;

			if(ModeProgress == 1)
			{
				Mode = BossMode.Attack;
				ModeStep = 0;
				ModeProgress = 0;
			}
		}
	}

	/// <summary>
	/// Runs every frame before the mode logic. It handles segment loss, the collapse of broken
	/// legs, the procedural pose of intact legs and the snake motion of cut legs.
	/// </summary>
	public void UpdateLegs()
	{
		// Fold amount for Rage: rises with progress in step 0, stays at 1 during the spin, falls
		// back in step 2 and is 0 in step 3.
		float _GlassPosLegsOverride = 0;

		if(Mode == BossMode.Rage)
		{ 
			EyeOpen[2] = Mathf.Max(0, EyeOpen[2] - Time.deltaTime*6);
			EyeBalls[2].tag = "Untagged";
			EyeUpdate();
			
			if(ModeStep == 0)
				_GlassPosLegsOverride = ModeProgress;

			if(ModeStep == 1)
				_GlassPosLegsOverride = 1;

			if(ModeStep == 2)
				_GlassPosLegsOverride = 1-ModeProgress;

			if(ModeStep == 3)
				_GlassPosLegsOverride = 0;
		}
		
		float _GlassPosLegsOverridecurved = GlassPosCurve.Evaluate(_GlassPosLegsOverride);

		for(int i = 0; i < legsNumber; i++)
		{
			// The alarm climbs one unit per second but stops at each whole number, so a segment is
			// removed about one second after each new point of damage. Floor 1 destroys segment 9
			// and floor 2 segment 8; later levels destroy nothing.
			if(legDestroyPartAlarm[i] < legDamage[i])
			{
				int _before = (int) Mathf.Floor(legDestroyPartAlarm[i]);
				legDestroyPartAlarm[i] = Mathf.Min(  Mathf.Min(legDamage[i], Mathf.Ceil(legDestroyPartAlarm[i] + Time.deltaTime)),  legDestroyPartAlarm[i] + Time.deltaTime);

				int _after = (int) Mathf.Floor(legDestroyPartAlarm[i]);

				if(_after != _before && _after < 3)
				{
					ManagerGame.instance.Explosion(legParts[i, numberOfPartsInOneLeg - (int) legDestroyPartAlarm[i]].position, 1, false, 1, Particle.manager.ExplosionSimple);
					Destroy(legParts[i, numberOfPartsInOneLeg - (int) legDestroyPartAlarm[i]].gameObject);
				}
			}
			
			if(legSnake[i] == false)
			{
				// legDamageLerp eases toward min(3, legDamage), so the remaining segments stretch
				// smoothly instead of snapping.
				legDamageLerp[i] = Mathf.Min(Mathf.Min(3, legDamage[i]), legDamageLerp[i] + Time.deltaTime);

				// Broken legs lose vulnerability faster, at 3 per second against 2.
				if(!legBroken[i])
					legVulnerability[i] = Mathf.Max(0, legVulnerability[i] - Time.deltaTime*2);
				else
					legVulnerability[i] = Mathf.Max(0, legVulnerability[i] - Time.deltaTime*3);


				// A broken leg loses one more segment each time its shake runs out, about every
				// third of a second, until legDamage reaches 9.
				if(legVulnerability[i] == 0 && legBroken[i] == true && legDamage[i] < numberOfPartsInOneLeg - 1)
				{
					legVulnerability[i] = 1;

					if(legDamage[i] == 3)
					{
						Sound.Manager.AntennaShutDown.Play(1.4f, 0.4f);
						Particle.manager.ExplosionSimple.PlayOneShot(legParts[i, numberOfPartsInOneLeg - 1 - legDamage[i]].position + UnityEngine.Random.insideUnitSphere*2);
					}

					Sound.Manager.BuildingHit.Play(1.5f, 0.5f);
					Sound.Manager.Electricity.Play(1.3f - legDamage[i]/15f, 0.5f);
					Sound.Manager.FireWorkExplode.Play();
					
					AnarCam.instance.Shake(0.3f, 0.8f);

					Particle.manager.Electricity_Small.PlayOneShot(legParts[i, numberOfPartsInOneLeg - 1 - legDamage[i]].position);

					TempoLaserBars[i].parent = legParts[i, numberOfPartsInOneLeg - 1 - legDamage[i] - 1];
					TempoLaserBars[i].localRotation = Quaternion.Euler(-Vector3.right*90);
					TempoLaserBars[i].localPosition = Vector3.forward;

					legDamage[i]++;

					if(legDamage[i] == numberOfPartsInOneLeg -1)
					{
						// The leg becomes a snake, colliders are enabled on segments 0 to 7, and
						// the boss leaves the LosingLeg freeze straight into Rage with a random
						// direction.
						legSnake[i] = true;

						for(int j = 0; j < numberOfPartsInOneLeg - 3 + legcutminus; j++)
							legParts[i, j].GetComponent<Collider>().enabled = true;

						Sound.Manager.PickupProp.Play();

						// The snake head starts at segment 6.
						legSnakeHeadPos[i] = legParts[i, numberOfPartsInOneLeg-4].position;
						LosingLeg = false;
						Mode = BossMode.Rage;
						ModeProgress = 0;
						ModeStep = 0;
						Vector3 _rand = Quaternion.Euler(Vector3.up*UnityEngine.Random.Range(0f, 360f))*Vector3.right;
						Hspeed = _rand.x;
						Vspeed = _rand.z;
					}
				}

				Vector3 _pos1 = transform.position + Quaternion.Euler(Vector3.up*((float)i/legsNumber)*360)*(transform.right*BodyRadius);
				_pos1 = ShoulderAnchor[i].position;

				// The shoulder follows its anchor transform every frame.
				shoulderPos[i] = _pos1;

				Vector3 _pos2;

				// Step progress is the distance from the step start divided by the step length,
				// eased by FootMoveCurve. Below difficulty 2 it adds a lift of 2 × sin(π × eased),
				// for example 2 units at the midpoint.
				if(Vector3.Distance(footTargets[i], lastFootPos[i]) != 0)
				{
					float _footfootTimeProgress = Vector3.Distance(footPositions[i], lastFootPos[i])/ Vector3.Distance(lastFootPos[i], footTargets[i]);
					float _footCurved = FootMoveCurve.Evaluate(_footfootTimeProgress);

					_pos2 = Vector3.Lerp(lastFootPos[i], footTargets[i], _footCurved) + (DifficultyStep >= 2 ? Vector3.zero : Vector3.up*2*Mathf.Sin(Mathf.PI * _footCurved));
				}
				else
					_pos2 = footPositions[i];

				// The visual foot is half a unit above the logical foot.
				_pos2 = _pos2 + Vector3.up*0.5f;

				if(Mode == BossMode.Rage)
				{
					// During the spin, any foot more than 4 units from its shoulder is dragged
					// toward it at 20 units per second.
					if(ModeStep == 1)
					{
						if(Vector3.Distance(footPositions[i], _pos1) > 4)
						{
							footPositions[i] += (_pos1 - footPositions[i]).normalized*Time.deltaTime*20;
						}
					}
				}

				// Elbow bulge weight: 1 with the foot at the shoulder, 0 at 16 units or more.
				float _armToFeet = Mathf.Clamp01((16f - Vector3.Distance(_pos2, shoulderPos[i]))/16f);

				Vector3 _pos2Copy = _pos2;
				Vector3 _pos1Copy = _pos1;
				Vector3 _posCenterCopy = transform.position;

				// On the ground plane, a foot inside the circle through the shoulder (plus 0.3)
				// around the body is pushed out to that circle's radius.
				_pos2Copy = new Vector3(_pos2Copy.x, 0, _pos2Copy.z);
				_pos1Copy = new Vector3(_pos1Copy.x, 0, _pos1Copy.z);
				_posCenterCopy = new Vector3(_posCenterCopy.x, 0, _posCenterCopy.z);

				float _limit = Vector3.Distance(_posCenterCopy, _pos1Copy) + 0.3f;

				if(Vector3.Distance(_posCenterCopy, _pos2Copy) < _limit)
				{
					_pos2Copy = _posCenterCopy + Vector3.ClampMagnitude((_pos2Copy - _posCenterCopy).normalized*10 , _limit);
				}

				// _reference becomes the world up made perpendicular to the direction from body to
				// foot, and it is the direction the leg bends.
				Vector3 _aiming = new Vector3(_pos2Copy.x, _pos2.y, _pos2Copy.z) - transform.position;
				Vector3 _reference = Vector3.up;
				Vector3.OrthoNormalize(ref _aiming, ref _reference);

				Vector3 _middle = (_pos2 + _pos1)/2;
				// The midpoint cancels, so this is _reference × 3, used only as the up hint for
				// segment rotation.
				Vector3 _middleCtrl = _middle + _reference*3 - _middle;

				// Up to three lost tip segments are left out of positioning and rotation.
				float _legsOverride  = Mathf.Min(3, legDamage[i]);
				
				// Broken legs are not repositioned here, so their segments stay where they last
				// were.
				if(!legBroken[i])
				{
					for(int j = 0; j < numberOfPartsInOneLeg - _legsOverride; j++)
					{
						float b = 1;

						if(legBroken[i])
							b = 0;

						// _curvePos = j/(9 - legDamageLerp). Undamaged, segment 9 lands on the
						// foot; with legDamageLerp 2, segment 7 reaches it instead.
						float _curvePos = j/(numberOfPartsInOneLeg - 1 - legDamageLerp[i]);
						Vector3 _lastPos = Vector3.zero;

						if(j == numberOfPartsInOneLeg - 1)
							_lastPos = legParts[i, j].position;

						// Segment position = the line from shoulder to foot, plus a bulge of 4 ×
						// armToFeet × sin(π t) that shrinks by damage/6, plus an upward kick and
						// random shake scaled by vulnerability.
						legParts[i,j].position = Vector3.Lerp(_pos1, _pos2 + Vector3.up/2, _curvePos) + _reference*Mathf.Sin(Mathf.PI*_curvePos)*4*_armToFeet*(1 - legDamageLerp[i]/6) + b*(_curvePos*Vector3.up*Mathf.Sin(legVulnerability[i]*Mathf.PI)*3 + UnityEngine.Random.insideUnitSphere*0.3f*_curvePos*legVulnerability[i]);

						if(j == numberOfPartsInOneLeg - 1)
						{
							// When the foot of leg 0 or 3 rises through y = -0.85, the scene
							// particles named WaterLegOut1 or WaterLegOut2 play at that spot.
							if(legParts[i, j].position.y > -0.85f && _lastPos.y <= -0.85f)
							{
								if(i == 0)
								{
									ParticleSystem _particle = GameObject.Find("WaterLegOut1").GetComponent<ParticleSystem>();
									_particle.transform.position = legParts[i, j].position;
									_particle.transform.position = new Vector3(_particle.transform.position.x, -0.85f, _particle.transform.position.z);
									_particle.Play();
								}

								if(i == 3)
								{
									ParticleSystem _particle = GameObject.Find("WaterLegOut2").GetComponent<ParticleSystem>();
									_particle.transform.position = legParts[i, j].position;
									_particle.transform.position = new Vector3(_particle.transform.position.x, -0.85f, _particle.transform.position.z);
									_particle.Play();
								}
							}
						}

						// During the rage fold, each segment is pulled toward a spot just beyond
						// the previous one (0.1 outward and 0.3 up), so the leg curls up near the
						// shoulder.
						if(_GlassPosLegsOverride != 0)
							if(j > 0)
							legParts[i,j].position = Vector3.Lerp(legParts[i,j].position, legParts[i, j-1].position + (legParts[i, j-1].position - transform.position).normalized*0.1f + Vector3.up*0.3f, _GlassPosLegsOverridecurved);
					}
				}
				
				// Each segment points at the next one, so the last positioned segment keeps its
				// own rotation.
				for(int j = 0; j < numberOfPartsInOneLeg-1 - _legsOverride; j++)
				{
					legParts[i,j].rotation = Quaternion.LookRotation(legParts[i,j+1].position - legParts[i,j].position, _middleCtrl);
				}

				// Only an undamaged leg turns its foot to face down and away from the body.
				if(_legsOverride == 0f)
				{
					Transform _part = legParts[i, numberOfPartsInOneLeg - 1];

					Vector3 _direction = _part.position - Body.position;
					_direction = new Vector3(_direction.x, 0, _direction.z).normalized;

					_part.rotation = Quaternion.LookRotation(-Vector3.up, _direction);
				}
			}
			else
			{
				// The snake runs from segment 7 down to 0. The head update sits inside the loop,
				// so it runs once per segment each frame.
				float _moved = 0;
				legSnakeSin[i] =(legSnakeSin[i] + Time.deltaTime*10) % (Mathf.PI*2);

				for(int j = numberOfPartsInOneLeg-2-legcutminus; j >= 0; j--)
				{
					// The head sinks toward y = 0.2 and drifts along the snake's direction.
					legSnakeHeadPos[i] = new Vector3(legSnakeHeadPos[i].x, Mathf.Max(0.2f, legSnakeHeadPos[i].y -Time.deltaTime*10),legSnakeHeadPos[i].z) + legSnakeDirection[i]*Time.deltaTime*0.4f;

					if(j == numberOfPartsInOneLeg-2-legcutminus)
					{
						legParts[i,j].position += (legSnakeHeadPos[i] - legParts[i,j].transform.position)/10;
						legParts[i,j].forward += (legSnakeDirection[i] - legParts[i,j].forward)/10;
					}
					else
					{
						// Each segment eases a tenth of the way toward the one above it, offset
						// back along the direction and sideways by a wave whose amplitude grows
						// over the first four segments.
						legParts[i,j].position += (legParts[i,j+1].position - (legSnakeDirection[i]*(1 - Mathf.Abs(Mathf.Sin(_moved*30 + legSnakeSin[i]))*0.3f) + Quaternion.Euler(Vector3.up*90)*legSnakeDirection[i]*Mathf.Sin(_moved*30 + legSnakeSin[i])*Mathf.Clamp01(_moved/4)*0.6f) - legParts[i,j].position)/10;
						legParts[i,j].forward +=  (legParts[i,j+1].position - legParts[i,j].position - legParts[i,j].forward)/10;
					}

					_moved++;

					Vector3 _devicePoint = legParts[i, (numberOfPartsInOneLeg-4-legcutminus)].position;

					// With a 1-in-500 chance per segment per frame, the idle turn is reset to -1,
					// 0 or 1.
					if(UnityEngine.Random.Range(0, 500) == 0)
					{
						legSnakeRotation[i] = -1 + UnityEngine.Random.Range(0, 3);
					}

					// When the device point (segment 5) is over 12 units from (30,0,-30) and
					// heading more than 10 degrees away from it, the snake turns 200 degrees per
					// second. Otherwise it turns slowly by its idle value.
					if(Vector3.Distance(new Vector3(30f, 0, -30), _devicePoint) > 12)
					{
						if(Vector3.Angle(legSnakeDirection[i], new Vector3(30f, 0, -30) - (new Vector3(_devicePoint.x, 0, _devicePoint.z))) > 10)
						{
							legSnakeDirection[i] = Quaternion.Euler(Vector3.up * 200 * Time.deltaTime) * legSnakeDirection[i];
							legSnakeRotation[i] = 0;
						}
					}
					else
					{
						legSnakeDirection[i] = Quaternion.Euler(Vector3.up * legSnakeRotation[i] * 10 * Time.deltaTime) * legSnakeDirection[i];
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs only once, because it sets dying. Update then only plays DeathUpdate.
	/// </summary>
	public void Kill()
	{
		if(!dying)
		{
			// Every spider tank in the scene explodes, loses its danger area and is removed from
			// copsActive.
			CuteCopSpiderTank[] _spiders = FindObjectsOfType<CuteCopSpiderTank>() as CuteCopSpiderTank[];

			for(int i = 0; i < _spiders.Length; i++)
			{
				if(_spiders[i] != null)
				{
					if(_spiders[i].DangerArea != null)
					{
						_spiders[i].DangerArea.localScale = Vector3.zero;
					}

					ManagerGame.instance.Explosion(_spiders[i].transform.position, 5);
					PlayerController.copsActive.Remove(_spiders[i]);
					Destroy(_spiders[i].gameObject);
				}
			}

			// Every DamageTrigger component in the scene is destroyed.
			DamageTrigger[] _DamageTriggers = FindObjectsOfType<DamageTrigger>() as DamageTrigger[];

			for(int i = 0; i < _DamageTriggers.Length; i++)
			{
					Destroy(_DamageTriggers[i]);
			}

			// The scene object Point_BossDeath is moved 20 units behind the boss along its own
			// forward axis before the camera cutscene plays.
			dying = true;
			Transform _spot = GameObject.Find("Point_BossDeath").transform;
			_spot.position = transform.position - _spot.forward*20;
			AnarCam.instance.PlayMiniCutscene(_spot, false);
		}
	}

	/// <summary>
	/// Ignored while a leg is collapsing or during Rage.
	/// </summary>
	public void EyeDamage(GameObject eyeball)
	{
		if(!LosingLeg && Mode != BossMode.Rage)
		{
			Sound.Manager.Metal_Poc.Play();
			// Any eye hit, even one with no health effect, delays the current phase by a tenth of
			// its progress.
			ModeProgress -= 0.1f;
			bool _eyeEmptied = false;

			if(eyeball == EyeBalls[2].gameObject && EyeHealth[2] > 0)
			{
				Sound.Manager.BossDamage.Play(UnityEngine.Random.Range(1.3f, 1.8f), 0.5f);
				EyeHurt[2] = 1f;
				EyeHealth[2]--;
				_eyeEmptied = EyeHealth[2] <= 0;
			}
			
			// An emptied central eye starts Spawn. The new target is 15 units from (30,0,-30) on
			// the side away from the boss, and side lasers 0 and 1 drop into cooldown; slot 2 is
			// not reset.
			if(_eyeEmptied)
			{
				ModeStep = 0;
				Mode = BossMode.Spawn;
				ModeProgress = 0f;
				posTarget = new Vector3(30,0,-30) + (new Vector3(30,0,-30) - transform.position).normalized*15 + UnityEngine.Random.insideUnitSphere*5;
				posTarget = new Vector3(posTarget.x, 0, posTarget.z);

				for(int i = 0; i < 2; i++)
				{
					LaserAlarm[i] = -1;
				}
			}
		}
	}

	/// <summary>
	/// Also called by Spawn and Rage, so the lids keep animating outside Attack.
	/// </summary>
	public void EyeUpdate()
	{
		Vector3 _bodyCenter = (EyeBalls[0].position + EyeBalls[1].position)/2;

		Vector3 _facing = _bodyCenter - transform.position;
		_facing = new Vector3(_facing.x, 0, _facing.z).normalized;

		Vector3 _point2 = ((PlayerController.meanPointRioters - EyeBalls[0].position).normalized + (PlayerController.meanPointRioters - EyeBalls[1].position).normalized)/2;

		// The side eyes track the rioters only while they are within 50 degrees of the direction
		// from the body to the eyes.
		if(Vector3.Angle(_facing, PlayerController.meanPointRioters - _bodyCenter) < 50)
			for(int i = 0; i < 2; i++)
				EyeBalls[i].forward = -_point2;

		for(int i = 2; i < 3; i++)
		{
			if(EyeHurt[i] > 0)
			{
				EyeHurt[i] = Mathf.Max(0, EyeHurt[i] - Time.deltaTime);

				// Hurt flash: the renderer is on when floor(hurt × 8) is even. For example, hurt
				// 0.9 gives 7, so it is off, and it toggles every eighth of a second.
				if(Mathf.Floor(EyeHurt[i]*8) % 2 == 0)
				{
					EyeBalls[i].GetChild(2).GetComponent<Renderer>().enabled = true;
				}
				else
				{
					EyeBalls[i].GetChild(2).GetComponent<Renderer>().enabled = false;
				}
			}
		}
		
		// Lids close at 2 per second at zero health and open at 0.5 per second, up to 40 degrees.
		for(int i = 0; i < 3; i++)
		{
			if(EyeHealth[i] <= 0)
				EyeOpen[i] = Mathf.Max(0, EyeOpen[i] - Time.deltaTime*2);
			else
				EyeOpen[i] = Mathf.Min(1, EyeOpen[i] +Time.deltaTime*0.5f);
					
			EyeBalls[i].GetChild(0).localRotation = Quaternion.Euler(Vector3.right*40*EyeOpen[i]);
			EyeBalls[i].GetChild(1).localRotation = Quaternion.Euler(Vector3.right*40*EyeOpen[i] + Vector3.up*180);
		}
	}

	/// <summary>
	/// Fills the first free slot only; with all three in flight the call does nothing.
	/// </summary>
	public void SpawnSpider()
	{
		for(int i = 0; i < 3; i++)
		{
			// The spider's AI and navmesh stay off during the flight that SpiderSpawn animates,
			// but it is registered in copsActive at once.
			if(null == this.spawnSpiders[i])
			{
				Sound.Manager.Rioter_ReviveCharge.Play();
				Transform _NewSpider = (Transform) Instantiate(LaserSpider);
				_NewSpider.GetComponent<CuteCopSpiderTank>().spiderTankMode = 0;
				_NewSpider.GetComponent<CuteCopSpiderTank>().enabled = false;
				_NewSpider.GetComponent<NavMeshAgent>().enabled = false;
				this.spawnSpiders[i] = _NewSpider;

				// It starts 2 units above the boss and lands within ±10 units of (30,0,-30).
				_NewSpider.position = new Vector3(transform.position.x, transform.position.y + 2, transform.position.z);
				this.spawnSpiderStart[i] = _NewSpider.position;
				this.spawnSpiderEnd[i] = new Vector3(30,-0,-30) + Vector3.right*UnityEngine.Random.Range(-10f,10f) + Vector3.forward*UnityEngine.Random.Range(-10f,10f);
				this.spawnSpiderProgress[i] = 0f;
				PlayerController.copsActive.Add(_NewSpider.GetComponent<CuteCharacters>());
				break;
			}
		}
	}

	/// <summary>
	/// The hit object is matched against the laser bars. The leg must be intact and no longer
	/// shaking.
	/// </summary>
	public void DamageLeg(GameObject triggerleg)
	{
		if(!LosingLeg && Mode != BossMode.Rage && dying == false)
		{
			for(int i = 0; i < 4; i++)
			{
				// The tip segment becomes a physics body flung at 40 units per second away from
				// the rioters, and the bar moves up one segment. For example, the first hit frees
				// segment 9 with the bar on 8, and the second frees 8 with the bar on 7.
				if(TempoLaserBars[i].gameObject == triggerleg && legVulnerability[i] == 0 && !legBroken[i])
				{
					legVulnerability[i] = 1;
					Transform _part = legParts[i,numberOfPartsInOneLeg-1 - legDamage[i]];
					_part.GetChild(4).GetComponent<ParticleSystem>().Play();
					Sound.Manager.GlassBreak.Play();
					Sound.Manager.IceBreak.Play();
					Sound.Manager.SpearShoot.Play();
					_part.GetComponent<Rigidbody>().isKinematic = false;
					_part.GetComponent<BoxCollider>().enabled = true;
					_part.GetComponent<Rigidbody>().velocity = 40*((legParts[i, numberOfPartsInOneLeg-1-legDamage[i]].position) - PlayerController.meanPointRioters).normalized;

					TempoLaserBars[i].parent = legParts[i, numberOfPartsInOneLeg - 1 - legDamage[i] - 1];
					TempoLaserBars[i].localRotation = Quaternion.Euler(-Vector3.right*90);
					TempoLaserBars[i].localPosition = Vector3.forward;

					legDamage[i]++;

					// With legcutminus 1, the second hit breaks the leg. It raises DifficultyStep
					// and triggers Kill at 4, or at 2 with DebugDeath.
					if(legDamage[i] >= 3 - legcutminus)
					{
						DifficultyStep++;

						if(DifficultyStep >= (DebugDeath? 2 :4))
						{
							Kill();
						}

						legBroken[i] = true;
						LosingLeg = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only colliders tagged Character with a CuteRioter whose hitshine is 0 take damage, at most
	/// four between Updates.
	/// </summary>
	public void OnTriggerEnter(Collider col)
	{
		if(ComboHitRioterClamp < 4 && col.tag == "Character")
		{
			CuteRioter _cute = col.GetComponent<CuteRioter>();

			if(_cute != null && _cute.hitshine == 0)
			{
				ComboHitRioterClamp++;
				TimeBeforeTriggerCanHitAgain = 1;
				_cute.DamagesReceived(ToupieRageDamage, gameObject);
			}
		}
	}
}
