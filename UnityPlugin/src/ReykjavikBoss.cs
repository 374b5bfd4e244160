/*
 * Drives a multi-stage boss fight in which a crowd of cop objects merges into one large robot that
 * attacks the rioter crowd, is broken apart by mine hits, and reassembles at a higher level until
 * a final flying stage. Start caches scene objects and pairs switches, hatches and antennas by
 * index, and Update runs the timed intro or, in edit mode, lays out the arena. The Battle
 * coroutine then loops melee, stomp, mine and station-repair attacks, and the shared Busy flag
 * keeps those attacks from overlapping. MineDamage counts hits against Level and, once enough
 * land, starts DissolveBot, which scatters the cops and then hands off to FormBigBot to merge them
 * back, raise Level and add shields, or at the rocket level to switch to RocketBoss. Long actions
 * are coroutines that poll BreakRoutineDestroy each frame so a destruction can cut them short, and
 * the torso's facing is overridden in LateUpdate through TorsoForward and UpdateTorsoForward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ReykjavikBoss : MonoBehaviour
{
	/// <summary>
	/// Update calls IntroSequence only while the phase is Intro. StartleBoss moves NotStarted to
	/// Intro, and StartBattle or SkipIntro set Idle for the rest of the fight.
	/// </summary>
	public enum MegaCopPhase
	{
		NotStarted,
		Intro,
		Idle
	}

	public float WalkSpeed = 7f;

	public float RunSpeed = 14f;

	/// <summary>
	/// Indexed by Level - 1 in DissolveBot, where the fusion waits until the share of surviving
	/// scattered cops falls to or below this value. It needs an entry for every Level that can
	/// reach DissolveBot, which is up to 3 with LevelTriggerRocketCop at 3.
	/// </summary>
	[HeaderAttribute("Tweaking Values")]
	public float[] RatioLimitPerLevel;

	/// <summary>
	/// Radius of the arena circle drawn in edit mode. It also sets the camera constraint radius
	/// (plus 4) and scales the cops' flee targets, at 0.3 to 0.7 of it, while the bot is dissolved.
	/// </summary>
	[HeaderAttribute("Arena Tweaking")]
	public float ArenaSize;

	/// <summary>
	/// ComputerSpacing, HatchSpacing and TowerRadius are edit-mode layout distances: each editor
	/// frame they place the three computers, the hatches and the antenna radii around the boss.
	/// AngleAddHatch turns each hatch away from its computer's 120° slot.
	/// </summary>
	public float ComputerSpacing;

	public float HatchSpacing;

	public float TowerRadius;

	public float AngleAddHatch;

	/// <summary>
	/// GoSomewhereOnThemap draws x from area.x to area.width and z from area.y to area.height.
	/// Width and height therefore act as upper coordinates, not sizes.
	/// </summary>
	public Rect area;

	internal ReykjavikBoss.MegaCopPhase Phase;

	/// <summary>
	/// StompJump clears this during the airborne part of the jump, and MineDamage ignores hits
	/// while it is false.
	/// </summary>
	public bool CanTakeDamage = true;

	[HeaderAttribute("Tracking Variables")]
	public bool BeingDestroyed;

	/// <summary>
	/// When set, Start immediately plays the entrance cutscene trigger.
	/// </summary>
	public bool FastTest;

	public Transform HeadDrop;

	/// <summary>
	/// Local head position when collapsed. The head moves between this and the shoulder height
	/// captured in Start: along CurveHeadDrop while dissolving, and linearly with the growth in
	/// FormBigBot.
	/// </summary>
	public Vector3 HeadGroundHeight;

	private Vector3 HeadShoulderHeight;

	public AnimationCurve CurveHeadDrop;

	public Animator AnimatorLegs;

	public Animator AnimatorTorso;

	public Transform Torso;

	public Transform Legs;

	public AnimationCurve CorrectLookCurve;

	/// <summary>
	/// Target facing that LateUpdate writes onto Torso.forward while UpdateTorsoForward is true.
	/// This lets the code turn the torso independently of the legs' animation.
	/// </summary>
	private Vector3 TorsoForward = -Vector3.right;

	private bool UpdateTorsoForward = true;

	/// <summary>
	/// LateUpdate resets this to the boss position each time the walking boss has moved more than 3
	/// units from it.
	/// </summary>
	private Vector3 PrevFootPos;

	public Renderer[] myRenderers;

	/// <summary>
	/// One material instance shared by slot 0 of the first body renderer and by every other body
	/// renderer. SetShineValue therefore changes the emission of the whole body at once.
	/// </summary>
	private Material BodyMat;

	public ParticleSystem PartShockWave;

	public MeshRenderer[] LeftHands;

	public MeshRenderer[] RightHands;

	public AnimationCurve Caporal_SiffleYCurve;

	public AnimationCurve Caporal_SiffleShakeCurve;

	public ParticleSystem PartWhipSnap;

	/// <summary>
	/// Full size of the visible model. The growth, the squash and StartBattle all multiply by this
	/// value instead of 1.
	/// </summary>
	private float MaxGraphScale = ((float)0.7);

	/// <summary>
	/// RocketBoss picks between the two swarms by the parity of rocketUse.
	/// </summary>
	public SwarmRocketLauncher RocketSwarm;
	public SwarmRocketLauncher SecondRocketSwarm;

	public MeleeHitBox CaporalMelee; 

	/// <summary>
	/// Seconds since the current intro step began. IntroNext resets it to zero as introStep
	/// advances.
	/// </summary>
	private float introTimer;

	private int introStep;

	private Vector3 startPos;

	/// <summary>
	/// Buttons, Hatchs, Stations and Antennas are parallel arrays filled in Start. A single index
	/// names one switch, its parent radio antenna, the hatch linked to it, and that hatch's
	/// antenna.
	/// </summary>
	private CopSwitch[] Buttons;

	private TechHatch[] Hatchs;

	private RadioAntenna[] Stations;

	private ElectricAntenna[] Antennas;

	/// <summary>
	/// Shared between FormBigBot and every MergeCop. Each MergeCop keeps its cop parked at the
	/// merge point until FormBigBot sees all surviving cops ready and sets this flag.
	/// </summary>
	private bool fusionOver;

	/// <summary>
	/// True while an attack coroutine runs. Battle waits on it between picks, so each attack has to
	/// clear it when it completes normally.
	/// </summary>
	internal bool Busy;

	private NavMeshAgent mynavmesh;

	private Vector3 arenaCenter;

	/// <summary>
	/// Hits taken since the last fusion. Reaching Level destroys the bot, and FormBigBot resets
	/// this to 0.
	/// </summary>
	private int DamageLevel;

	private bool CopsHidden;

	private Material MatDanger;

	/// <summary>
	/// Sixty ritual positions in three rows of 20. Start matches them to cops once, using
	/// PointAssigned and CopAssigned, and CopPoint maps a cop's index to its chosen point.
	/// </summary>
	private Vector3[] PointsRitual = new Vector3[60];

	private bool[] PointAssigned = new bool[60];

	private bool[] CopAssigned = new bool[60];

	private int[] CopPoint = new int[60];

	/// <summary>
	/// The two arm lasers. Start fills both arrays from the instantiated prefabs, and they share
	/// indices with Lasers.
	/// </summary>
	private LaserProp[] LaserProp = new LaserProp[2];

	private LaserDevice[] LaserDev = new LaserDevice[2];

	/// <summary>
	/// Mines still in play; each Mine receives this list as listtodeletefrom, and DeployMines caps
	/// new launches by its count. MinesILaunched keeps every launched mine so that ClearAllMines
	/// can destroy them.
	/// </summary>
	private List<Mine> activeMines = new List<Mine>();

	/// <summary>
	/// Fight stage from 1 to 3. It sets the attacks per Battle round, the hits needed to destroy
	/// the bot, the shields, and which RatioLimitPerLevel entry applies.
	/// </summary>
	private int Level = 1;

	/// <summary>
	/// DissolveBot sets this when enough scattered cops were beaten, and FormBigBot raises Level
	/// only when it is set.
	/// </summary>
	private bool WasHurtEnoughToReachNextLevel;

	[HideInInspector]
	public CuteCop Caporal;

	[HideInInspector]
	public ParticleSystem ParticleFusion;

	[HideInInspector]
	public ParticleSystem ParticleFusionSpark;

	public ParticleSystem Part_LaunchMines;

	[HideInInspector]
	public Transform Graph;

	[HideInInspector]
	public ParticleSystem StunStars;

	public AnimationCurve CurveLerpForFusion;

	public AnimationCurve CurveGrowth;

	public AnimationCurve HammerCurve;

	public AnimationCurve JumpScaleCurve;

	public AnimationCurve JumpHeightCurve;

	public AnimationCurve CopScaleCurve;

	[HideInInspector]
	public MineWeakPoint myWeakPoint;

	[HideInInspector]
	public Transform MinePrefab;

	[HideInInspector]
	public Transform[] Lasers;

	[HideInInspector]
	public Transform laserPrefab;

	[HideInInspector]
	public Transform DangerZone;

	[HideInInspector]
	public Transform[] Computers;

	[HideInInspector]
	public Transform[] Hatches;

	public Transform RocketCaporal;

	public ParticleSystem[] ShieldBreaks;

	public Transform[] Shields;

	/// <summary>
	/// Shield scale and tint are captured in Start before the tint is blacked out. DeployShield
	/// animates each shield back up to these values.
	/// </summary>
	private Vector3[] OriginalShieldScales;

	private Color[] OriginalShieldColors;

	private Renderer[] ShieldsRender;

	public AnimationCurve ShieldScaleCurve;

	public AnimationCurve ShieldAlphaCurve;

	private List<Mine> MinesILaunched = new List<Mine>();

	/// <summary>
	/// Every active CuteCop found in Start. Start's matching loops index it from 0 to 59, and
	/// FormBigBot indexes it through a 60-slot shuffle, so the scene needs exactly 60 of them.
	/// </summary>
	private CuteCop[] Cops;

	private Vector3 rocketCaporalVelocity = Vector3.zero;

	/// <summary>
	/// Level at which a destruction leads to the rocket stage instead of another fusion.
	/// </summary>
	private int LevelTriggerRocketCop = 3;

	/// <summary>
	/// Set by DissolveBot at the rocket level. While it is set, Battle stops picking attacks, and
	/// FormBigBot grows RocketCaporal instead of the bot and then starts RocketBoss.
	/// </summary>
	private bool UnravelRocketCaporal;

	/// <summary>
	/// Counts RocketBoss cycles, laser cycles included; its parity chooses which swarm fires.
	/// </summary>
	private int rocketUse;

	public Transform[] PropsCaporal;

	public Renderer CaporalRender;

	private List<ParticleSystem> ShineParticles = new List<ParticleSystem>();

	public MoonLanding[] Moonlandings;

	/// <summary>
	/// Lets Update disable every MoonLanding once, on the first played frame. TriggerMoonLand then
	/// re-enables them one by one.
	/// </summary>
	private bool Moonlandingdisabled;

	public Transform CaporalLaserWeapon;

	public Transform DangerLine;

	private Material matDangerLine;

	private Renderer DangerLineRender;

	private bool ShineParticlesPlayed;

	/// <summary>
	/// All setup here runs only in play mode. It caches components, makes per-instance materials,
	/// hides the bot below ground at zero scale, swaps in the laser props, pairs the switch, hatch
	/// and antenna arrays, and matches cops to ritual points. The boss starts with its agent and
	/// collider off until StartBattle.
	/// </summary>
	private void Start()
	{
		if (Application.isPlaying)
		{
			// Collects the child particle systems named ShineFusionPart, which PlayShine starts
			// and toggles.
			ParticleSystem[] childParticles = GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSystem in childParticles)
			{
				if (particleSystem.name == "ShineFusionPart")
				{
					ShineParticles.Add(particleSystem);
				}
			}
			DangerLineRender = DangerLine.GetComponent<Renderer>();
			// A copy of the danger-line material is assigned so that the color changes in
			// LaserCarrousel affect only this line.
			matDangerLine = UnityEngine.Object.Instantiate(DangerLineRender.material);
			DangerLineRender.material = matDangerLine;
			DangerLineRender.enabled = false;
			OriginalShieldColors = new Color[Shields.Length];
			OriginalShieldScales = new Vector3[Shields.Length];
			ShieldsRender = new Renderer[Shields.Length];
			// Each shield's real tint and scale are stored for DeployShield, and then the shield
			// is tinted black.
			for (int j = 0; j < Shields.Length; j++)
			{
				OriginalShieldScales[j] = Shields[j].localScale;
				ShieldsRender[j] = Shields[j].GetComponent<Renderer>();
				OriginalShieldColors[j] = ShieldsRender[j].material.GetColor("_tint");
				ShieldsRender[j].material.SetColor("_tint", Color.black);
			}
			// Renderers 1 and up get the shared body material outright. Renderer 0 gets it only in
			// its first slot and keeps its other materials.
			BodyMat = UnityEngine.Object.Instantiate(myRenderers[1].material);
			for (int i = 1; i < myRenderers.Length; i++)
			{
				myRenderers[i].material = BodyMat;
			}
			Material[] materials = myRenderers[0].materials;
			materials[0] = BodyMat;
			myRenderers[0].materials = materials;
			PrevFootPos = base.transform.position;
			HeadShoulderHeight = HeadDrop.localPosition;
			// arenaCenter is taken before the boss moves 10 units forward. Mines and the laser
			// attack use the original spot, while startPos and the ritual points use the moved
			// one.
			arenaCenter = base.transform.position;
			// The model is hidden 10 units down and, further below, scaled to zero. It stays
			// hidden until the fusion or StartBattle restores it.
			Graph.localPosition = -Vector3.up * 10f;
			base.transform.position += Vector3.forward * 10f;
			base.transform.forward = -Vector3.forward;
			base.GetComponent<NavMeshAgent>().enabled = false;
			base.GetComponent<Collider>().enabled = false;
			// DangerZone gets its own material copy and is detached from the boss, so the attacks
			// place it in world space.
			MatDanger = UnityEngine.Object.Instantiate(DangerZone.GetComponent<Renderer>().material);
			DangerZone.GetComponent<Renderer>().material = MatDanger;
			DangerZone.localScale = Vector3.zero;
			DangerZone.parent = null;
			startPos = base.transform.position;
			// Each placeholder in Lasers is replaced by a prefab instance with the same parent and
			// local transform, and the placeholder is destroyed. Physics is switched off so the
			// laser rides on the arm, and each LaserDevice is flagged as a boss laser.
			for (int laserIndex = 0; laserIndex < 2; laserIndex++)
			{
				Transform laserInstance = UnityEngine.Object.Instantiate(laserPrefab);
				laserInstance.parent = Lasers[laserIndex].parent;
				laserInstance.localPosition = Lasers[laserIndex].localPosition;
				laserInstance.GetComponent<LaserProp>().Attached = true;
				laserInstance.localRotation = Lasers[laserIndex].localRotation;
				laserInstance.localScale = Lasers[laserIndex].localScale;
				UnityEngine.Object.Destroy(Lasers[laserIndex].gameObject);
				Lasers[laserIndex] = laserInstance;
				Lasers[laserIndex].GetComponent<Collider>().enabled = false;
				Lasers[laserIndex].GetComponent<Rigidbody>().isKinematic = true;
				Lasers[laserIndex].GetComponent<Rigidbody>().useGravity = false;
				LaserProp[laserIndex] = Lasers[laserIndex].GetComponent<LaserProp>();
				LaserProp[laserIndex].HideGraph();
				LaserDev[laserIndex] = LaserProp[laserIndex].GetComponent<LaserDevice>();
				LaserDev[laserIndex].BossLaser = true;
			}
			mynavmesh = GetComponent<NavMeshAgent>();
			// For each switch, the hatch whose antenna's Device equals the switch's first linked
			// device gets that switch's index. The inner loop reads hatchesFound up to
			// Buttons.Length, so the scene must hold at least as many hatches as switches.
			Buttons = UnityEngine.Object.FindObjectsOfType<CopSwitch>();
			TechHatch[] hatchesFound = UnityEngine.Object.FindObjectsOfType<TechHatch>();
			Hatchs = new TechHatch[Buttons.Length];
			Stations = new RadioAntenna[Buttons.Length];
			Antennas = new ElectricAntenna[Buttons.Length];
			for (int buttonIndex = 0; buttonIndex < Buttons.Length; buttonIndex++)
			{
				Stations[buttonIndex] = Buttons[buttonIndex].transform.parent.GetComponent<RadioAntenna>();
				for (int k = 0; k < Buttons.Length; k++)
				{
					if (hatchesFound[k].myAntenna.GetComponent<Device>() == Buttons[buttonIndex].Devices[0].LinkedDevice)
					{
						Hatchs[buttonIndex] = hatchesFound[k];
						// Hatches start fully closed.
						Hatchs[buttonIndex].OpenProgress = 0f;
						Antennas[buttonIndex] = Hatchs[buttonIndex].myAntenna;
					}
				}
			}
			Graph.localScale = Vector3.zero;
			ParticleFusion.enableEmission = false;
			ParticleFusion.Clear();
			// Caporal is switched off during the search because FindObjectsOfType skips inactive
			// objects, which keeps it out of Cops.
			Caporal.gameObject.SetActive(false);
			Cops = UnityEngine.Object.FindObjectsOfType<CuteCop>();
			Caporal.gameObject.SetActive(true);
			// Each cop's PoliceDetector mesh and collider are switched off.
			for (int l = 0; l < Cops.Length; l++)
			{
				PoliceDetector detector = Cops[l].GetComponentInChildren<PoliceDetector>();
				detector.GetComponent<MeshRenderer>().enabled = false;
				detector.GetComponent<MeshCollider>().enabled = false;
			}
			// Index % 20 spreads the points over an arc from +100° to -100° behind startPos, and
			// index / 20 picks the row at radius 5, 7 or 9. For index 25: arcRatio = 5/19 ≈ 0.26,
			// which gives an angle of about 47° in row 1 at radius 7.
			for (int pointIndex = 0; pointIndex < 60; pointIndex++)
			{
				float arcRatio = (float)(pointIndex % 20) / 19f;
				float row = Mathf.Floor((float)pointIndex / 20f);
				PointsRitual[pointIndex] = startPos + Quaternion.Euler(Vector3.up * Mathf.Lerp(100f, -100f, arcRatio)) * (-Vector3.forward) * (5f + row * 2f);
				CopAssigned[pointIndex] = false;
				PointAssigned[pointIndex] = false;
			}
			// Greedy matching makes one pair per step. It finds the free point farthest from any
			// free cop and gives that point the free cop closest to it, so the most remote points
			// claim their nearest cop first.
			for (int step = 0; step < 60; step++)
			{
				int farthestPoint = -1;
				float farthestDistance = -1f;
				for (int point = 0; point < 60; point++)
				{
					if (!PointAssigned[point])
					{
						for (int cop = 0; cop < 60; cop++)
						{
							if (!CopAssigned[cop])
							{
								// A value of -1 marks that no distance has been recorded yet,
								// since real distances are not negative.
								if (farthestDistance == -1f || Vector3.Distance(Cops[cop].transform.position, PointsRitual[point]) > farthestDistance)
								{
									farthestDistance = Vector3.Distance(Cops[cop].transform.position, PointsRitual[point]);
									farthestPoint = point;
								}
							}
						}
					}
				}
				float closestDistance = -1f;
				int closestCop = -1;
				for (int candidate = 0; candidate < 60; candidate++)
				{
					if (!CopAssigned[candidate])
					{
						if (closestDistance == -1f || Vector3.Distance(Cops[candidate].transform.position, PointsRitual[farthestPoint]) < closestDistance)
						{
							closestDistance = Vector3.Distance(Cops[candidate].transform.position, PointsRitual[farthestPoint]);
							closestCop = candidate;
						}
					}
				}
				CopAssigned[closestCop] = true;
				PointAssigned[farthestPoint] = true;
				CopPoint[closestCop] = farthestPoint;
			}
			Caporal.gameObject.SetActive(true);
			if (this.FastTest)
			{
				UnityEngine.GameObject.Find("CutSceneTrigger_EntranceMouth").GetComponent<CutSceneTrigger>().Play();
			}
		}
	}
    
	/// <summary>
	/// In play mode this does the one-time first-frame setup and drives the intro. In edit mode it
	/// previews the arena layout.
	/// </summary>
	private void Update()
	{
		if (Application.isPlaying)
		{
			// Runs once: every MoonLanding starts disabled so that TriggerMoonLand can enable them
			// one at a time.
			if (!Moonlandingdisabled)
			{
				Moonlandingdisabled = true;
				for (int i = 0; i < Moonlandings.Length; i++)
				{
					Moonlandings[i].enabled = false;
				}
			}

            // Spins the mine-launch effect about its own vertical axis at 1000° per second.
            Part_LaunchMines.transform.RotateAround(Part_LaunchMines.transform.position, Vector3.up, Time.deltaTime * 1000);

            // The K key inflicts one mine hit, unless the game has frozen keyboard input.
            if (Input.GetKeyDown(KeyCode.K) && !ManagerGame.keyboardFrozen)
			{
				MineDamage();
			}
			// On the first frame the rocket is untagged and hidden and all cops are hidden.
			// HideAllCops also hides Caporal, so Caporal is turned back on right after.
			if (!CopsHidden)
			{
				RocketCaporal.tag = "Untagged";
				RocketCaporal.gameObject.SetActive(false);
				HideAllCops();
				CopsHidden = true;

				Caporal.gameObject.SetActive(true);
			}
			// During the intro the player's idle handling stays active with a 20-second timer. In
			// any other phase it is switched off.
			if (Phase == MegaCopPhase.Intro)
			{
				PlayerController.instance.actTimeIdle = (float)20;
				PlayerController.instance.idleActive = true;
				IntroSequence();
			}
			else
			{
				PlayerController.instance.idleActive = false;
			}
		}
		else
		{
			// In edit mode this draws the arena circle as 36 ten-degree segments of radius
			// ArenaSize, then places the three computers at 120° steps.
			for (int i = 0; i < 36; i++)
			{
				Debug.DrawLine(base.transform.position + Quaternion.Euler(Vector3.up  * (float)i * (float)10) * Vector3.forward * ArenaSize, base.transform.position + Quaternion.Euler(Vector3.up  * (float)(i + 1) * (float)10) * Vector3.forward * ArenaSize, Color.white);
			}
			for (int j = 0; j < 3; j++)
			{
				Computers[j].position = base.transform.position + Quaternion.Euler(Vector3.up * (float)j * (float)120) * Vector3.forward * ComputerSpacing;
				// Each computer faces upward, with its up axis turned 90° from its slot direction.
				Computers[j].rotation = Quaternion.LookRotation(Vector3.up , Quaternion.Euler(Vector3.up  * (float)(j * 120 - 90)) * Vector3.forward);
				// Hatch j sits HatchSpacing out, at angle j*120 + AngleAddHatch, and faces outward
				// along that angle.
				Hatches[j].position = base.transform.position + Quaternion.Euler(Vector3.up  * (float)(j * 120) + Vector3.up  * AngleAddHatch) * Vector3.forward * HatchSpacing;
				Hatches[j].GetComponent<TechHatch>().myAntenna.Radius = TowerRadius;
				Hatches[j].forward = Quaternion.Euler(Vector3.up  * (float)(j * 120) + Vector3.up  * AngleAddHatch) * Vector3.forward;
			}
		}
	}

	/// <summary>
	/// LateUpdate runs after the animators, so the TorsoForward override replaces the animated
	/// torso facing for this frame.
	/// </summary>
	private void LateUpdate()
	{
		if (Application.isPlaying)
		{
			if (UpdateTorsoForward)
			{
				Torso.forward = TorsoForward;
			}
			if (Vector3.Distance(PrevFootPos, base.transform.position) > (float)3 && AnimatorLegs.GetBool("Walking"))
			{
				PrevFootPos = base.transform.position;
			}
		}
	}

	/// <summary>
	/// An endless attack loop. Each round runs Level melee picks, then a mine volley, then station
	/// repairs, waiting on Busy between them so that only one attack runs at a time. The loop
	/// pauses while the bot is being destroyed or the rocket stage is unravelling.
	/// </summary>
	private IEnumerator Battle()
	{
		Busy = false;
		bool loop = true;
		int lastone = -1;
		while (loop)
		{
			while (Busy || BeingDestroyed || UnravelRocketCaporal)
			{
				yield return null;
			}
			// Level 1, 2 or 3 gives 1, 2 or 3 melee picks per round.
			int NumberOfAttacks = 1;
			if (Level == 2)
			{
				NumberOfAttacks = 2;
			}
			if (Level == 3)
			{
				NumberOfAttacks = 3;
			}
			int i = 0;
			while (i < NumberOfAttacks)
			{
				if (!Busy && !BeingDestroyed && !UnravelRocketCaporal)
				{
					// Random.Range(0, 4) yields 0 to 3, so the stomp (1) comes up one time in four
					// and the slam (0) otherwise. After a stomp, lastone forces the next pick to
					// be a slam, so two stomps do not run back to back.
					int attackpick = ((UnityEngine.Random.Range(0, 4) != 0) ? 0 : 1);
					if (lastone == -1)
					{
						lastone = attackpick;
					}
					else
					{
						if (lastone == 1)
						{
							attackpick = 0;
						}
						lastone = attackpick;
					}
					if (attackpick == 0)
					{
						StartCoroutine(GoNearAndSlam());
					}
					else
					{
						StartCoroutine(StompJump());
					}
				}
				while (Busy)
				{
					yield return null;
				}
				i++;
			}
			if (!Busy && !BeingDestroyed && !UnravelRocketCaporal)
			{
				// Throws up to 5 mines, capped so that no more than 7 are active.
				StartCoroutine(DeployMines(5, 7));
			}
			while (Busy)
			{
				yield return null;
			}
			if (!Busy && !BeingDestroyed && !UnravelRocketCaporal)
			{
				// Mathf.Min over a single value returns Level, so the minimum number of stations
				// to reactivate equals the level.
				StartCoroutine(GoActivateAStation(Mathf.Min(new int[]
				{
					Level
				})));
			}
			while (Busy)
			{
				yield return null;
			}
			// Yields once per round so that a round which starts nothing still gives up the frame.
			yield return null;
		}
	}

	/// <summary>
	/// Melee attack: a half-second pause, half a second turning the torso to the crowd, and a run
	/// toward the crowd. It ends with a one-second wind-up under a growing danger zone and then an
	/// area hit.
	/// </summary>
	private IEnumerator GoNearAndSlam()
	{
		Busy = true;
		yield return new WaitForSeconds(0.5f);
		AnimatorBool("Walking", false);
		mynavmesh.SetDestination(base.transform.position);
		float WaitLookCrowd = 0f;
		while (WaitLookCrowd < (float)1)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			LookAtCrowd(70f);
			// The rate of 2 per second makes this turn phase last half a second.
			WaitLookCrowd = Mathf.Min(1f, WaitLookCrowd + Time.deltaTime * (float)2);
			yield return null;
		}
		mynavmesh.speed = RunSpeed;

        Sound.Manager.RoboDrill.Play();

        AnimatorBool("Walking", true);
		float TimeWalkingToCrowd = 0f;
		// && binds before ||, so the run continues while it is under 4 seconds and more than 3
		// units from the crowd. It also continues while the torso is still turning back to the
		// legs; LookAtLegs clears UpdateTorsoForward once they line up.
		while (TimeWalkingToCrowd < (float)4 && Vector3.Distance(base.transform.position, PlayerController.meanPointRioters) > (float)3 || UpdateTorsoForward)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			LookAtLegs(40f);
			TimeWalkingToCrowd += Time.deltaTime;
			mynavmesh.SetDestination(PlayerController.meanPointRioters);
			yield return null;
		}


        Sound.Manager.RoboUnDrill.Play();

        AnimatorBool("Walking", false);
		AnimatorTrigger("Punch");
		mynavmesh.speed = WalkSpeed;
		mynavmesh.SetDestination(base.transform.position);
		MatDanger.SetColor("_Col", ManagerGame.instance.colorDangerZone);
		Sound.Manager.Whip.Play(base.transform.position);
		float ChargeSlamAttack = 0f;
		while (ChargeSlamAttack < (float)1)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			float prevcharge = ChargeSlamAttack;
			// A one-second charge. The crossing from the previous value to 0.8 switches the zone
			// to the last-chance color and plays the whip snap once, and the model jitters only
			// before that point.
			ChargeSlamAttack = Mathf.Min(1f, ChargeSlamAttack + Time.deltaTime * 1f);
			if (ChargeSlamAttack >= 0.8f && prevcharge < 0.8f)
			{
				MatDanger.SetColor("_Col",ManagerGame.instance.colorDangerZoneLastChance);
				Sound.Manager.WhipSnap.Play(base.transform.position);
			}
			if (ChargeSlamAttack < 0.8f)
			{
                Graph.localPosition = UnityEngine.Random.insideUnitSphere * 0.1f;
			}
			else
			{
				Graph.localPosition = Vector3.zero;
			}
			// The jitter keeps the model on its local ground plane.
			Graph.localPosition = new Vector3(Graph.localPosition.x, 0f, Graph.localPosition.z);
			DangerZone.position = base.transform.position + base.transform.forward * 3f + Vector3.up * ManagerGame.instance.DangerHeightNormal;
			// The zone sits 3 units ahead of the boss. Its size is HammerCurve, held at its value
			// for 0.8, times 6.
			DangerZone.localScale = Vector3.one * HammerCurve.Evaluate(Mathf.Min(0.8f, ChargeSlamAttack)) * 6f;
			// At full charge the hit lands at ground level with radius 4 and damage 40. Skipping
			// the yield here lets the loop end on this same frame.
			if (ChargeSlamAttack == (float)1)
			{
				PartWhipSnap.transform.position = DangerZone.position;
				PartWhipSnap.Play();
				SphereRiotDamage(new Vector3(DangerZone.position.x, 0f, DangerZone.position.z), 4f, 40);
				Sound.Manager.RoboDrill.Play();
				DangerZone.localScale = Vector3.zero;


                AnarCam.instance.Shake(1f, 0.8f);
				Graph.localPosition = Vector3.zero;
			}
			else
			{
				yield return null;
			}
		}
		yield return new WaitForSeconds(0.1f);
		Busy = false;
	}

	/// <summary>
	/// Walks to a random reachable point in area. A new candidate is drawn only while the boss is
	/// more than 7 units from the last one, and it counts once NavMesh.SamplePosition finds navmesh
	/// within 1 unit of it.
	/// </summary>
	private IEnumerator GoSomewhereOnThemap()
	{
		Busy = true;
		Vector3 pointGoTo = Vector3.zero;
		bool found = false;
		while (!found)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			if (Vector3.Distance(base.transform.position, pointGoTo) > (float)7)
			{
				pointGoTo = new Vector3(UnityEngine.Random.Range(area.x, area.width), 0f, UnityEngine.Random.Range(area.y, area.height));
				NavMeshHit hit;
				if (NavMesh.SamplePosition(pointGoTo, out hit, 1f, -1))
				{
					found = true;
					NavMeshPath path = new NavMeshPath();
					if (mynavmesh.CalculatePath(hit.position, path))
					{
						found = true;
					}
				}
			}
		}
		// The agent is sent to the raw candidate, not to the sampled hit position.
		mynavmesh.SetDestination(pointGoTo);
		while (Vector3.Distance(base.transform.position, pointGoTo) > (float)1)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			yield return null;
		}
		yield return null;
		Busy = false;
	}

	/// <summary>
	/// Jump attack, with the agent switched off. The bot rises over one second, then hovers for a
	/// second while drifting toward the crowd's ground point under a growing danger zone. It then
	/// drops over a second and hits where it lands.
	/// </summary>
	private IEnumerator StompJump()
	{
		Busy = true;
		yield return new WaitForSeconds(0.5f);
		// The agent radius is set to zero here, and the descent restores it in proportion to
		// progress.
		float navmeshradius = mynavmesh.radius;
		mynavmesh.radius = (float)0;
		mynavmesh.enabled = false;
		float progress = 0f;
		myWeakPoint.Disable();
		yield return null;
		while (progress < (float)1)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			LookAtCrowd(20f);
			progress = Mathf.Min(1f, progress + Time.deltaTime * 1f);
			// From 10% of the rise onward, the bot cannot take mine damage until it has landed.
			if (progress > 0.1f && CanTakeDamage)
			{
				CanTakeDamage = false;
				AnimatorTrigger("FlyStart");
				Sound.Manager.Megacop_JumpBoost.Play();
			}
			// Squash and stretch: a curve value of 1 gives a scale of (0.9, 1.1, 0.9) times
			// MaxGraphScale.
			float sc = JumpScaleCurve.Evaluate(progress) * 0.1f;
			Graph.localScale = new Vector3(1f - sc, 1f + sc, 1f - sc) * MaxGraphScale;
			float height = JumpHeightCurve.Evaluate(progress);
			// Rises to 40 times the height curve. The drop below uses 140, so the same curve value
			// sits higher on the way down.
			Graph.localPosition = Vector3.up * height * (float)40;
			if (!BeingDestroyed || progress != (float)0)
			{
				yield return null;
			}
		}
		float danger = 0f;
		MatDanger.SetColor("_Col", ManagerGame.instance.colorDangerZone);
		while (danger < (float)1)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			float prevdanger = danger;
			danger = Mathf.Min(1f, danger + Time.deltaTime / 1f);
			if (prevdanger < 0.8f && danger >= 0.8f)
			{
				MatDanger.SetColor("_Col", ManagerGame.instance.colorDangerZoneLastChance);
			}
			if (danger < 0.8f)
			{
				// The lerp factor danger / 0.8 is applied each frame to the current position, so
				// the bot closes on the crowd quickly and reaches it by 0.8. After that it stays
				// put while the zone shows the last-chance color.
				base.transform.position = Vector3.Lerp(base.transform.position, new Vector3(PlayerController.meanPointRioters.x, 0f, PlayerController.meanPointRioters.z), Mathf.Clamp01(danger / 0.8f));
			}
			DangerZone.position = base.transform.position + Vector3.up * ManagerGame.instance.DangerHeightNormal;
			// The zone grows from 3 to 6 over the hover.
			DangerZone.localScale = Vector3.one * Mathf.Lerp(3f, 6f, danger);
			yield return null;
		}
		AnimatorTrigger("FlyEnd");
		yield return new WaitForSeconds(0.4f);
		while (progress > (float)0)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			float prevprogress = progress;
			progress = Mathf.Max(0f, progress - Time.deltaTime * 1f);
			// The impact happens when progress crosses 0.5 on the way down. It deals radius-4,
			// 50-damage hits at the ground point, and the agent is re-enabled and stopped in
			// place.
			if (prevprogress >= 0.5f && progress < 0.5f)
			{
				SphereRiotDamage(new Vector3(base.transform.position.x, 0f, base.transform.position.z), 4f, 50);
				Sound.Manager.MetalHit.Play(base.transform.position);
				Sound.Manager.MetalHit.Play(base.transform.position);
				Sound.Manager.HeavyObject.Play(base.transform.position);
				mynavmesh.enabled = true;
				DangerZone.localScale = Vector3.zero;
				mynavmesh.SetDestination(base.transform.position);
                AnarCam.instance.Shake(1f, 0.8f);
				PartShockWave.Play();
			}
			float sc = JumpScaleCurve.Evaluate(progress) * 0.1f;
			Graph.localScale = new Vector3(1f - sc, 1f + sc, 1f - sc) * MaxGraphScale;
			float height = JumpHeightCurve.Evaluate(progress);
			Graph.localPosition = Vector3.up * height * (float)140;
			// At progress 0 the radius is back to the value saved at the start.
			mynavmesh.radius = (1f - progress) * navmeshradius;
			LookAtCrowd(20f);
			yield return null;
		}
		CanTakeDamage = true;
		myWeakPoint.Enable();
		float WaitLookAtCrowd = 0f;
		while (WaitLookAtCrowd < (float)1)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			WaitLookAtCrowd = Mathf.Min(1f, WaitLookAtCrowd + Time.deltaTime * (float)3);
			LookAtCrowd(30f);
			yield return null;
		}
		Busy = false;
		yield return null;
	}

	/// <summary>
	/// Chooses inactive stations at random, walks to each, turns to face it, and types until
	/// RepairStation makes it active again.
	/// </summary>
	private IEnumerator GoActivateAStation(int minimumactivate)
	{
		Busy = true;
		List<int> pointrepair = new List<int>();
		int totalAvailable = 0;
		int i = 0;
		while (i < Stations.Length)
		{
			if (IsStationInactive(i))
			{
				totalAvailable++;
			}
			i++;
		}
		// Stations to repair = min(inactive, max(0, minimumactivate + inactive - 3)). With 3
		// inactive at Level 1 this is 1, with 2 inactive at Level 3 it is 2, and with 1 inactive
		// at Level 1 it is 0.
		totalAvailable = Mathf.Min(totalAvailable, Mathf.Max(0, minimumactivate + (totalAvailable - 3)));
		if (pointrepair.Count < totalAvailable)
		{
			// Random draws without repeats. The target does not exceed the count of inactive
			// stations, so enough distinct picks exist.
			do
			{
				int pick = UnityEngine.Random.Range(0, Stations.Length);
				if (IsStationInactive(pick) && !pointrepair.Contains(pick))
				{
					pointrepair.Add(pick);
				}
			}
			while (pointrepair.Count < totalAvailable);
		}
		while (pointrepair.Count > 0)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			int pick = pointrepair[0];
			// The stand point is 5 units along the station's right axis.
			Vector3 pointGoTo = Stations[pick].transform.position + Stations[pick].transform.right * (float)5;
			mynavmesh.Resume();
			mynavmesh.SetDestination(pointGoTo);
			AnimatorBool("Walking", true);
			while (Vector3.Distance(base.transform.position, pointGoTo) > (float)1)
			{
				if (BreakRoutineDestroy())
				{
					yield break;
				}
				LookAtCrowd(10f);
				yield return null;
			}
			AnimatorBool("Walking", false);
			// The agent is stopped and disabled and its rotation turned off, so that only this
			// loop rotates the body until the station lies within 5 degrees of forward.
			mynavmesh.Stop();
			mynavmesh.enabled = false;
			mynavmesh.updateRotation = false;
			Sound.Manager.RoboDrill.Play(base.transform.position);
			while (Vector3.Angle(Stations[pick].transform.position - base.transform.position, base.transform.forward) > (float)5)
			{
				if (BreakRoutineDestroy())
				{
					yield break;
				}
				LookAtCrowd(10f);
				base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(Stations[pick].transform.position - base.transform.position), Time.deltaTime * (float)4);
				yield return null;
			}
			mynavmesh.enabled = true;
			mynavmesh.updateRotation = true;
			// The torso is eased back onto the legs before typing. The loop waits until
			// CorrectLookAtLegs clears UpdateTorsoForward.
			StartCoroutine(CorrectLookAtLegs());
			while (UpdateTorsoForward)
			{
				if (BreakRoutineDestroy())
				{
					yield break;
				}
				yield return null;
			}
			AnimatorBool("Typing", true);
			Stations[pick].Repair();
			yield return new WaitForSeconds(0.2f);
			float typing = 0f;
			// If the hatch has started opening, its antenna's child RadioAntenna is reset and
			// collapsed, followed by about 50 keystrokes 0.05 s apart. Otherwise there are about
			// 30 keystrokes.
			if (Hatchs[pick].OpenProgress != (float)0)
			{
				Sound.Manager.ComputerTurnOn.Play(base.transform.position);
				Stations[pick].Repair();
				Antennas[pick].transform.GetChild(0).GetComponent<RadioAntenna>().collapsed = false;
				Antennas[pick].transform.GetChild(0).GetComponent<RadioAntenna>().Collapse(Vector3.forward);
				while (typing < (float)5)
				{
					if (BreakRoutineDestroy())
					{
						yield break;
					}
					typing += 0.1f;
					Sound.Manager.KeyboardType.Play(base.transform.position);
					SwitchHandMesh();
					yield return new WaitForSeconds(0.05f);
				}
			}
			else
			{
				while (typing < (float)3)
				{
					if (BreakRoutineDestroy())
					{
						yield break;
					}
					typing += 0.1f;
					Sound.Manager.KeyboardType.Play(base.transform.position);
					SwitchHandMesh();
					yield return new WaitForSeconds(0.05f);
				}
			}
			RepairStation(pick);
			AnimatorBool("Typing", false);
			Sound.Manager.RoboUnDrill.Play(base.transform.position);
			pointrepair.RemoveAt(0);
		}
		mynavmesh.Resume();
		Busy = false;
	}

	/// <summary>
	/// Launches one mine. It picks a landing spot on the ring through Hatchs[0] around arenaCenter,
	/// at the mine's share of a full turn plus up to ±20°, then throws the mine there in an arc and
	/// arms it on landing.
	/// </summary>
	private IEnumerator LaunchMineUnit(int index, int total)
	{
		Vector3 tarPos = Vector3.zero;
		Vector3 starPos = base.transform.position + Vector3.up * (float)2;
		bool foundCorrectPosition = false;
		int tries = 0;
		// Up to 100 attempts reject spots within 3 units of the crowd, within 2 of the boss, or
		// within 1 of any hatch or station. After 100 failures the last candidate is used anyway.
		while (!foundCorrectPosition && tries < 100)
		{
			foundCorrectPosition = true;
			tries++;
			// For example, with 4 mines, index 1 aims near 90° and index 3 near 270°.
			tarPos = arenaCenter + Quaternion.Euler(Vector3.up * ((float)index * (360f / (float)total) + UnityEngine.Random.Range(-20f, 20f))) * Vector3.right * (Hatchs[0].transform.position - arenaCenter).magnitude;
			tarPos = new Vector3(tarPos.x, 0.05f, tarPos.z);
			if (Vector3.Distance(tarPos, PlayerController.meanPointRioters) < (float)3)
			{
				foundCorrectPosition = false;
			}
			else if (Vector3.Distance(tarPos, base.transform.position) < (float)2)
			{
				foundCorrectPosition = false;
			}
			if (foundCorrectPosition)
			{
				for (int i = 0; i < Hatchs.Length; i++)
				{
					if (Vector3.Distance(tarPos, Hatchs[i].transform.position) < (float)1)
					{
						foundCorrectPosition = false;
						break;
					}
				}
				if (foundCorrectPosition)
				{
					for (int j = 0; j < Stations.Length; j++)
					{
						if (Vector3.Distance(tarPos, Stations[j].transform.position) < (float)1)
						{
							foundCorrectPosition = false;
							break;
						}
					}
				}
			}
		}
		float progress = 0f;
		Transform newMine = UnityEngine.Object.Instantiate(MinePrefab, base.transform.position + Vector3.up * (float)2, MinePrefab.transform.rotation) as Transform;
		Mine mine = newMine.GetComponent<Mine>();
		MinesILaunched.Add(mine);
		activeMines.Add(mine);
		mine.listtodeletefrom = activeMines;
		mine.Start();
		// The mine is held disengaged during the flight and engaged when it lands.
		mine.Disengage(true);
		while (progress < (float)1)
		{
			// The flight lasts about 0.77 s at rate 1.3. The arc peaks at 3 plus 0.6 for each unit
			// the throw is shorter than 10: a 5-unit throw peaks at 6, and a throw of 10 or more
			// peaks at 3.
			progress = Mathf.Min(1f, progress + Time.deltaTime * 1.3f);
			newMine.position = Vector3.Lerp(starPos, tarPos, progress) + Mathf.Sin(progress * 3.14159274f) * Vector3.up  * (3f + (10f - Vector3.ClampMagnitude(starPos - tarPos, 10f).magnitude) * 0.6f);
			yield return null;
		}
		mine.Engage(true, false, -1f, false);
	}

	/// <summary>
	/// Laser barrage. The bot walks to the arena center and faces the crowd. It then fires the two
	/// arm lasers alternately over eight cycles, with a danger line ahead of the first shot.
	/// </summary>
	private IEnumerator LaserCarrousel(int Level)
	{
		Busy = true;
		Vector3 pointgoto = arenaCenter;
		mynavmesh.enabled = true;
		mynavmesh.SetDestination(pointgoto);
		AnimatorBool("Walking", true);
		while (Vector3.Distance(base.transform.position, pointgoto) > 0.5f)
		{
			yield return null;
		}
		AnimatorBool("Walking", false);
		mynavmesh.Stop();
		mynavmesh.updateRotation = false;
		StartCoroutine(CorrectLookAtLegs());
		while (UpdateTorsoForward)
		{
			yield return null;
		}
		while (Vector3.Angle(base.transform.forward, PlayerController.meanPointRioters - base.transform.position) > 20f)
		{
			base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(PlayerController.meanPointRioters - base.transform.position), Time.deltaTime * 2f);
			yield return null;
		}
		AnimatorBool("UsingLaser", true);
		AnimatorTrigger("StartLaser");
		float NumberOfShots = 8f;
		float laserFire = 0f;
		float prevLaserFire = 0f;
		Vector3[] AimPoints = new Vector3[2];
		AimPoints[0] = PlayerController.meanPointRioters;
		AimPoints[1] = PlayerController.meanPointRioters;
		Sound.Manager.Megacop_Anger.Play();
		yield return new WaitForSeconds(0.5f);
		DangerLineRender.enabled = true;
		DangerLine.position = -Vector3.up * 10f;
		matDangerLine.SetColor("_Col", ManagerGame.instance.colorDangerZone);
		while (laserFire < NumberOfShots)
		{
			prevLaserFire = laserFire;
			// laserFire runs from 0 to 8. It takes 1.6 s to reach 0.8, then speeds up from 0.5 to
			// 1.2 per second as it nears 8.
			if (laserFire < 0.8f)
			{
				laserFire = Mathf.Min(0.8f, laserFire + Time.deltaTime / 2f);
			}
			else
			{
				laserFire = Mathf.Min(NumberOfShots, laserFire + Time.deltaTime * Mathf.Lerp(0.5f, 1.2f, laserFire / NumberOfShots));
			}
			bool CanRotate = true;
			for (int i = 0; i < 2; i++)
			{
				// Each laser has its own cycle phase, offset by half a cycle. At laserFire 2.6,
				// laser 0 is at 0.6 and laser 1 at 0.1.
				float Phase = (laserFire + (float)i / 2f) % 1f;
				float PrevPhase = (prevLaserFire + (float)i / 2f) % 1f;
				if (Phase < 0.8f)
				{
					// When its phase passes 0.3, a laser locks its aim on the ground point 40
					// times the vector from the laser to the crowd.
					if (Phase >= 0.3 && PrevPhase < 0.3f)
					{
						Vector3 Direction = (PlayerController.meanPointRioters - LaserProp[i].transform.position) * 40f;
						Vector3 Target = LaserProp[i].transform.position + Direction;
						Target = new Vector3(Target.x, 0f, Target.z);
						AimPoints[i] = Target;
					}
					if (Phase > 0.4)
					{
						// Above phase 0.4, power ramps as (phase - 0.3) / 0.5, reaching 1 at 0.8.
						// At laserFire 2.6, laser 0 has power 0.6.
						LaserDev[i].powerevaloverride = (Phase - 0.3f) / 0.5f;
					}
					else
					{
						LaserDev[i].powerevaloverride = 0f;
					}
					// The body may not turn near the start of a cycle, nor while any laser fires.
					if (Phase < 0.1)
					{
						CanRotate = false;
					}
				}
				else
				{
					// The first frame at full power is spotted by the override not yet being 1.
					// That frame plays the shake and the sounds, with pitch rising from 1 to 2
					// across the barrage.
					if (LaserDev[i].powerevaloverride != (float)1)
					{
						AnarCam.instance.Shake(0.6f, 0.8f);
						float pitch = 1f + laserFire / NumberOfShots;
						Sound.Manager.BassKick.Play(pitch, 1f);
						Sound.Manager.BuildingHit.Play(pitch, 1f);
						Sound.Manager.FireWorkExplode.Play(pitch, 1f);
						Sound.Manager.LaserWarp.Play(pitch, 1f);
					}
					LaserDev[i].powerevaloverride = 1f;
					CanRotate = false;
				}
				if (i == 1)
				{
					// The danger line is shown for laser 1's first aim only, while laserFire is
					// under 0.4. It lies 10 units along the aim and, after 0.3, switches to the
					// last-chance color and the higher height. Later it is parked below ground.
					if (laserFire < 0.4f)
					{
						Vector3 LaserPos = LaserProp[1].transform.position;
						LaserPos = new Vector3(LaserPos.x, 0f, LaserPos.z);
						Vector3 Forw = AimPoints[1] - LaserPos;
						Forw = new Vector3(Forw.x, 0f, Forw.z).normalized;
						DangerLine.position = LaserPos + Forw * 10f + Vector3.up * ((laserFire > 0.3f) ? ManagerGame.instance.DangerHeightImportant : ManagerGame.instance.DangerHeightNormal);
						DangerLine.rotation = Quaternion.LookRotation(-Vector3.up , Forw);
						matDangerLine.SetColor("_Col", (!(laserFire > 0.3f)) ? ManagerGame.instance.colorDangerZone : ManagerGame.instance.colorDangerZoneLastChance);
					}
					else
					{
						DangerLine.position = -Vector3.up * (float)40;
					}
				}
				// Set every frame, together with the current aim point, for both lasers.
				LaserProp[i].shootTimer = 0.5f;
				LaserProp[i].pointaim = AimPoints[i];
			}
			if (CanRotate)
			{
				base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(PlayerController.meanPointRioters - base.transform.position), Time.deltaTime * (float)10);
			}
			yield return null;
		}
		// Ends by restoring the weak point, switching laser fire off, and giving rotation back to
		// the agent.
		myWeakPoint.Enable();
		AnimatorBool("UsingLaser", false);
		for (int j = 0; j < 2; j++)
		{
			LaserProp[j].Fire = false;
		}
		mynavmesh.updateRotation = true;
		mynavmesh.Resume();
		yield return new WaitForSeconds(1f);
		Busy = false;
		yield return null;
	}

	/// <summary>
	/// Throws a fan of mines. The count is number, capped by the free room under maxmines: with 3
	/// active, 5 requested and a cap of 7, 4 are thrown. A count of zero or less throws none.
	/// </summary>
	private IEnumerator DeployMines(int number, int maxmines)
	{
		Busy = true;
		int nb = number;
		nb = Mathf.Min(maxmines - activeMines.Count, nb);
		if (nb > 0)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			AnimatorTrigger("LaunchMines");
			Part_LaunchMines.Play();

            Sound.Manager.Swoosh.Play(base.transform.position);
            Sound.Manager.RoboDrill.Play(base.transform.position);
            yield return new WaitForSeconds(0.2f);

        }
        // Throws start 0.1 s apart with the index counting down. The leftover in TotalWait pads
        // the sequence to about one second after the wind-up: 4 mines take 0.4 s, then wait 0.6 s.
        float TotalWait = 1f;
		int total = nb;
		while (nb > 0)
		{
			if (BreakRoutineDestroy())
			{
				yield break;
			}
			nb--;
			StartCoroutine(LaunchMineUnit(nb, total));
			TotalWait -= 0.1f;
			yield return new WaitForSeconds(0.1f);
			if (nb == 0)
			{
				yield return new WaitForSeconds(TotalWait);
			}
		}

        Sound.Manager.RoboUnDrill.Play(base.transform.position);

        Busy = false;
	}

	/// <summary>
	/// Turns the torso override toward the crowd at up to 400 degrees per second, aimed a quarter
	/// turn off the flat direction to the crowd.
	/// </summary>
	private void LookAtCrowd(float SpeedCorrection)
	{
		// Seeds the override from the current animated facing, so the turn starts from where the
		// torso already is.
		if (!UpdateTorsoForward)
		{
			TorsoForward = Torso.forward;
		}
		UpdateTorsoForward = true;
		Vector3 Aim = PlayerController.meanPointRioters - base.transform.position;
		Aim = new Vector3(Aim.x, 0f, Aim.z);
		// Euler 90° about up turns the flat aim clockwise as seen from above; for example, forward
		// becomes right.
		Aim = Quaternion.Euler(Vector3.up * 90f) * Aim;
		float difference = Mathf.Clamp(AngleDifference(Torso.forward, Aim), -Time.deltaTime * 400f, Time.deltaTime * 400f);
		TorsoForward = Quaternion.Euler(Vector3.up  * difference) * TorsoForward;
	}

	/// <summary>
	/// Turns the torso back toward the legs at up to 10 × SpeedCorrection degrees per second. Once
	/// the remaining step is under 0.5°, it snaps into line, releases the override and returns
	/// true.
	/// </summary>
	private bool LookAtLegs(float SpeedCorrection)
	{
		float difference = Mathf.Clamp(AngleDifference(Torso.forward, Legs.forward), -Time.deltaTime * 10f * SpeedCorrection, Time.deltaTime * 10f * SpeedCorrection);
		if (Mathf.Abs(difference) < 0.5f)
		{
			TorsoForward = Legs.forward;
			Torso.forward = TorsoForward;
			UpdateTorsoForward = false;
			return true;
		}
		UpdateTorsoForward = true;
		TorsoForward = Quaternion.Euler(Vector3.up  * difference) * TorsoForward;
		return false;
	}

	/// <summary>
	/// Destroys every mine this boss launched that still exists, first making any rioter carrying
	/// one throw it. It then empties both lists.
	/// </summary>
	public void ClearAllMines()
	{
		for (int i = 0; i < MinesILaunched.Count; i++)
		{
			if (MinesILaunched[i] != null)
			{
				if (MinesILaunched[i].myProp.carried)
				{
					MinesILaunched[i].myProp.carrier.GetComponent<CuteRioter>().ThrowProps(Vector3.up , 1f);
				}
				UnityEngine.Object.Destroy(MinesILaunched[i].gameObject);
			}
		}
		MinesILaunched.Clear();
		activeMines.Clear();
	}

	/// <summary>
	/// Signed yaw from vec2 to vec1 in degrees, in [-180, 180), using each vector's x-z heading
	/// from Atan2(z, x). Unity's positive yaw lowers this heading, so rotating vec1 by Euler(0,
	/// result, 0) brings it onto vec2. Example: headings 10 and 350 give ((-340 % 360) + 540) % 360
	/// - 180 = 20.
	/// </summary>
	public float AngleDifference(Vector3 vec1, Vector3 vec2)
	{
		float angle1 = (Mathf.Atan2(vec1.z, vec1.x) / 3.14159274f * (float)180 + (float)360) % (float)360;
		float angle2 = (Mathf.Atan2(vec2.z, vec2.x) / 3.14159274f * (float)180 + (float)360) % (float)360;
		return ((angle1 - angle2) % (float)360 + (float)540) % (float)360 - (float)180;
	}

	/// <summary>
	/// Every cop other than Caporal is reset to 10 life and deactivated, and then Caporal is
	/// deactivated too.
	/// </summary>
	public void HideAllCops()
	{
		for (int i = 0; i < Cops.Length; i++)
		{
			if (Cops[i] != Caporal)
			{
				Cops[i].life = 10;
				Cops[i].gameObject.SetActive(false);
			}
		}
		Caporal.gameObject.SetActive(false);
	}

	/// <summary>
	/// Plays six footstep sounds 0.2 s apart. Each non-Caporal cop is then activated and sent at
	/// speed 12 to the ritual point matched to it in Start.
	/// </summary>
	public void RevealAllCops(Vector3 SpawnPosition)
	{
		for (int j = 0; j < 6; j++)
		{
            Sound.Manager.WalkSteps.LatencyPlay(j * 0.2f);
		}
		int pointIndex = 0;
		for (int i = 0; i < Cops.Length; i++)
		{
			if (Cops[i] != Caporal)
			{
				Cops[i].gameObject.SetActive(true);
				Cops[i].navMeshAgent.speed = (float)12;
				Cops[i].GoTo(PointsRitual[CopPoint[pointIndex]]);
				pointIndex++;
			}
		}
	}

	/// <summary>
	/// Sets the emission on the shared body material, so every body renderer changes together.
	/// </summary>
	public void SetShineValue(float shine)
	{
		BodyMat.SetFloat("_Emission", shine);
	}

	/// <summary>
	/// Counts Blink down from 1 over a second and picks emission 1 or 10 by the parity of
	/// Mathf.Floor(Blink).
	/// </summary>
	private IEnumerator DamageBlink()
	{
		float Blink = 1f;
		while (Blink > 0f)
		{
			Blink = Mathf.Max(0f, Blink - Time.deltaTime);
			if (Mathf.Floor(Blink) % 2f == 0f)
			{
				SetShineValue(1f);
			}
			else
			{
				SetShineValue(10f);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Destruction sequence. It shakes the bot for a second, fires all living cops out of it, and
	/// drops the head. It then keeps the cops fleeing until enough of them are beaten, and finally
	/// starts FormBigBot.
	/// </summary>
	private IEnumerator DissolveBot()
	{
		myWeakPoint.Disable();
		// Collapses the stations in parallel, 0.2 s apart.
		StartCoroutine(DeactivateEveryStation());
		float shake = 0f;
		while (shake < (float)1)
		{
			shake = Mathf.Min(1f, shake + Time.deltaTime);
			Graph.localPosition = UnityEngine.Random.insideUnitSphere * 0.2f;
			yield return null;
		}
		float timeDestroy = 0f;
		// Cops launch 0.01 s apart. An explosion spawns each time the summed frame time crosses a
		// tenth of a second.
		for (int i = 0; i < Cops.Length; i++)
		{
			if (Cops[i] != null && Cops[i].alive && Cops[i] != Caporal)
			{
				if (i % 2 == 0)
				{
					Sound.Manager.PickupProp.Play(UnityEngine.Random.Range(0.7f, 1.3f), 0.6f);
				}
				StartCoroutine(PopCop(Cops[i]));
				Graph.localPosition = UnityEngine.Random.insideUnitSphere * 0.2f;
				float prevtimedestroy = timeDestroy;
				timeDestroy += Time.deltaTime;
				if (Mathf.Floor(prevtimedestroy * 10f) != Mathf.Floor(timeDestroy * 10f))
				{
					ManagerGame.instance.Explosion(base.transform.position + UnityEngine.Random.Range(2f, 8f) * Vector3.up  + Quaternion.Euler(Vector3.up  * UnityEngine.Random.Range(0f, 360f)) * Vector3.right * 2.5f, 0f, true, 1, Particle.manager.ExplosionSimple, null, false);
				}
				yield return new WaitForSeconds(0.01f);
			}
		}
		Graph.localPosition = Vector3.zero;
		Graph.localScale = Vector3.zero;
		float MaxTimeBeforeMerge = 15f;
		WasHurtEnoughToReachNextLevel = false;
		float Drop = 0f;
		while (Drop < (float)1)
		{
			Drop = Mathf.Min(1f, Drop + Time.deltaTime);
			HeadDrop.localPosition = HeadGroundHeight + CurveHeadDrop.Evaluate(Drop) * (HeadShoulderHeight - HeadGroundHeight);
			yield return null;
		}
		float TimeNewPos = 0f;
		while (MaxTimeBeforeMerge > 0f)
		{
			float Prev = TimeNewPos;
			TimeNewPos += Time.deltaTime;
			bool NewFleePosition = false;
			// True on frames where the running time crosses a whole second, so the flee targets
			// change once a second.
			if (Mathf.Floor(TimeNewPos) != Mathf.Floor(Prev))
			{
				NewFleePosition = true;
			}
			int totalCopAlive = 0;
			for (int j = 0; j < Cops.Length; j++)
			{
				if (Cops[j] != null && Cops[j].alive && Cops[j] != Caporal)
				{
					totalCopAlive++;
					if (NewFleePosition)
					{
						// Flee targets are random points between 0.3 and 0.7 of ArenaSize from the
						// arena center.
						Cops[j].GoTo(arenaCenter + Quaternion.Euler(Vector3.up  * UnityEngine.Random.Range(0f, 360f)) * Vector3.right * UnityEngine.Random.Range(0.3f, 0.7f) * ArenaSize);
					}
				}
			}
			// The share of scattered cops still alive, out of Cops.Length - 1. With 60 cops and a
			// limit of 0.5, 29 survivors give 29/59 ≈ 0.49, which ends the wait.
			float Ratio = (float)totalCopAlive / (float)(Cops.Length - 1);
			// The wait ends only when this condition holds.
			if (Ratio <= RatioLimitPerLevel[Level - 1])
			{
				WasHurtEnoughToReachNextLevel = true;
				MaxTimeBeforeMerge = (float)0;
			}
			yield return null;
		}
		// At the rocket level the music stops, and FormBigBot is told to grow the rocket instead.
		if (Level == LevelTriggerRocketCop)
		{
			Music.Manager.StopAllMusic();
			UnravelRocketCaporal = true;
		}
		StartCoroutine(FormBigBot());
	}

	/// <summary>
	/// Throws one cop in an arc up to 7 units high, over 1.5 s, to a random spot 7 to 13 units from
	/// startPos, keeping it invulnerable meanwhile. On landing it gives the cop its physics back
	/// and makes it flee toward another random spot.
	/// </summary>
	private IEnumerator PopCop(CuteCop cop)
	{
		cop.gameObject.SetActive(true);
		float progress = 0f;
		Vector3 targetpos = startPos + Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)) * (Vector3.forward * UnityEngine.Random.Range(7f, 13f));
		Vector3 mypos = base.transform.position + Vector3.up * (float)2;
		cop.FreezeInvulnerability = true;
		cop.transform.localScale = Vector3.one;
		while (progress < (float)1)
		{
			if (progress == (float)0)
			{
				cop.NavMeshFree(true);
			}
			progress = Mathf.Min(1f, progress + Time.deltaTime / 1.5f);
			cop.transform.position = Vector3.Lerp(mypos, targetpos, progress) + Vector3.up  * Mathf.Sin(progress * 3.14159274f) * (float)7;
			if (progress == (float)1)
			{
				cop.GetComponent<Collider>().enabled = true;
				cop.GetComponent<Rigidbody>().freezeRotation = false;
				cop.NavMeshFree(false);
				cop.GoTo(startPos + Quaternion.Euler(Vector3.up  * UnityEngine.Random.Range(0f, 360f)) * (Vector3.forward * UnityEngine.Random.Range(7f, 13f)));
				cop.cowardFactor = (float)100;
				cop.Flee();
				cop.FreezeInvulnerability = false;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Starts the shine particles the first time they are shown; after that it only toggles their
	/// emission.
	/// </summary>
	public void PlayShine(bool show)
	{
		if (show && !ShineParticlesPlayed)
		{
			ShineParticlesPlayed = true;
			foreach (ParticleSystem shineParticle in ShineParticles)
			{
				shineParticle.Play();
			}
		}
		foreach (ParticleSystem shineParticle2 in ShineParticles)
		{
			shineParticle2.enableEmission = show;
		}
	}

	/// <summary>
	/// Fusion sequence. It clears the mines and pulls the surviving cops into the bot in random
	/// order, then lifts and shrinks Caporal while growing the bot or the rocket. Once every
	/// merging cop has arrived, it either levels up with shields and a laser attack or hands over
	/// to RocketBoss.
	/// </summary>
	private IEnumerator FormBigBot()
	{
		Busy = true;
		ClearAllMines();
		
		Sound.Manager.MechaCall.Play(base.transform.position);
        ParticleFusionSpark.Play();
		fusionOver = false;
		float GraphScale = 0f;
		ParticleFusion.enableEmission = true;
		PlayShine(show: true);
		int[] order = new int[60];
		for (int j = 0; j < 60; j++)
		{
			order[j] = j;
		}
		// Swaps each slot with a random one to shuffle the merge order. The array has 60 slots to
		// match the cop count.
		for (int swapIndex = 0; swapIndex < 60; swapIndex++)
		{
			int pick = swapIndex;
			int pick2 = UnityEngine.Random.Range(0, 60);
			int value1 = order[pick];
			order[pick] = order[pick2];
			order[pick2] = value1;
		}
		for (int i = 0; i < Cops.Length; i++)
		{
			if (Cops[order[i]] != null && Cops[order[i]].alive && Cops[order[i]] != Caporal)
			{
				// Caporal's hitshine rises with the merge index.
				Caporal.hitshine = (float)i / (float)Cops.Length;
				StartCoroutine(MergeCop(Cops[order[i]]));
				AnarCam.instance.Shake((float)i / (float)Cops.Length * 0.25f, 0.8f);
				yield return new WaitForSeconds(0.01f);
			}
		}
		Graph.localPosition = Vector3.zero;
		float shine = 0f;
		while (shine < (float)1)
		{
			shine = Mathf.Min(1f, shine + Time.deltaTime);
			// Each frame moves Caporal a shine-sized fraction of the way to local height 1.
			Caporal.transform.localPosition += (new Vector3(Caporal.transform.localPosition.x, 1f, Caporal.transform.localPosition.z) - Caporal.transform.localPosition) * shine;
			Caporal.hitshine = (float)1;
			yield return null;
		}
		AnimatorTrigger("WakeUp");
		
		Sound.Manager.MechaFusion.Play(base.transform.position);
		Graph.localScale = Vector3.zero;
		Graph.localPosition = Vector3.up  * (float)2;
		// Emission flashes to 10 and fades back to 1 along the cube of the growth.
		myRenderers[0].sharedMaterial.SetColor("_EmissionColor", Color.white * 10f);
		myRenderers[0].sharedMaterial.renderQueue = 9000;
		if (UnravelRocketCaporal)
		{
			Music.Manager.PlayTrack(TrackData.TrackPlace.Boss_Final1);
			RocketCaporal.gameObject.SetActive(true);
			RocketCaporal.localScale = Vector3.zero;
			RocketCaporal.position = Graph.position;
		}
		while (GraphScale < (float)1)
		{
			Torso.forward = Legs.forward;
			TorsoForward = Torso.forward;
			Caporal.hitshine = (float)1;
			GraphScale = Mathf.Min(1f, GraphScale + Time.deltaTime / 2f);
			// In the rocket stage the bot stays at zero scale, and RocketCaporal grows to scale 4
			// instead.
			if (!UnravelRocketCaporal)
			{
				Graph.localScale = GraphScale * Vector3.one * MaxGraphScale;
			}
			else
			{
				RocketCaporal.localScale = GraphScale * Vector3.one * (float)4;
			}
			Caporal.transform.localScale = Vector3.one * (1f - GraphScale);
			HeadDrop.localPosition = HeadGroundHeight + GraphScale * (HeadShoulderHeight - HeadGroundHeight);
			AnarCam.instance.Shake(0.25f, 0.8f);
			myRenderers[0].sharedMaterial.SetColor("_EmissionColor", Color.white * Mathf.Lerp(10f, 1f, GraphScale * GraphScale * GraphScale));
			yield return null;
		}
		yield return new WaitForSeconds(0.3f);
		float height = 1f;
		while (height > 0f)
		{
			// Drops from 2.1 to 0.1 above ground in a fifth of a second. The landing effects fire
			// on the frame the height reaches 0.
			height = Mathf.Max(0f, height - Time.deltaTime * (float)5);
			Graph.localPosition = Vector3.up  * (2f * height + 0.1f);
			if (height == (float)0)
			{
				if (!UnravelRocketCaporal)
				{
                    Sound.Manager.BuildingHit.Play(base.transform.position);
                    Sound.Manager.RoboDrill.Play(base.transform.position);
                    Sound.Manager.MetalHit.Play(base.transform.position);
				}
				AnarCam.instance.Shake(0.5f, 0.8f);
				Graph.FindChild("Part_Reception").GetComponent<ParticleSystem>().Play();
			}
			yield return null;
		}
		Caporal.gameObject.SetActive(false);
		// Waits until every living cop has readyforfusion set by MergeCop. Setting fusionOver also
		// releases the MergeCop loops.
		while (!fusionOver)
		{
			fusionOver = true;
			for (int j = 0; j < Cops.Length; j++)
			{
				if (Cops[j] != null && Cops[j].alive && Cops[j] != Caporal && !Cops[j].readyforfusion)
				{
					fusionOver = false;
					break;
				}
			}
			yield return null;
		}
		for (int j = 0; j < Cops.Length; j++)
		{
			if (Cops[j] != null && Cops[j].alive && Cops[j] != Caporal)
			{
				Cops[j].gameObject.SetActive(false);
			}
		}
		PlayShine(show: false);
		ParticleFusion.enableEmission = false;
		PlayShine(show: false);
		yield return new WaitForSeconds(0.5f);
		float alphashine = 1f;
		while (alphashine > 0f)
		{
			alphashine = Mathf.Max(0f, alphashine - Time.deltaTime);
			yield return null;
		}
		// The bot is whole again, so the hit count starts over.
		DamageLevel = 0;
		BeingDestroyed = false;
		if (!UnravelRocketCaporal)
		{
			// At Level 2, shield 0 is deployed; at Level 3, shields 0 and 1 are deployed half a
			// second apart. Each level-up then opens with LaserCarrousel, which clears Busy when
			// it is done.
			if (WasHurtEnoughToReachNextLevel)
			{
				Level++;
				if (Level == 2)
				{
					Sound.Manager.Megacop_Anger.Play();
					yield return new WaitForSeconds(0.4f);
					StartCoroutine(DeployShield(0f, 0));
					yield return new WaitForSeconds(1f);
				}
				else if (Level == 3)
				{
					Sound.Manager.Megacop_Anger.Play();
					yield return new WaitForSeconds(0.4f);
					StartCoroutine(DeployShield(0f, 0));
					StartCoroutine(DeployShield(0.5f, 1));
					yield return new WaitForSeconds(2f);
				}
				StartCoroutine(LaserCarrousel(1));
			}
		}
		else
		{
			// Rocket stage: clears Busy and starts RocketBoss. Battle already idles while
			// UnravelRocketCaporal is set.
			Busy = false;
			StopCoroutine("Battle");
			StartCoroutine(RocketBoss());
		}
		WasHurtEnoughToReachNextLevel = false;
	}

	/// <summary>
	/// Final stage. It flies RocketCaporal to its hover point and cycles attacks until
	/// CaporalMelee's HitLife reaches 0, then plays the explosion and victory sequence.
	/// </summary>
	private IEnumerator RocketBoss()
	{
		StartCoroutine(AnartechAlarm());
		myWeakPoint.Disable();
		Vector3 capogo = new Vector3(34f, 4f, 30f);
		// Five random debris props scatter 1.5 units around the rocket.
		for (int i = 0; i < 5; i++)
		{
			Transform debris = UnityEngine.Object.Instantiate(PropsCaporal[UnityEngine.Random.Range(0, PropsCaporal.Length)]);
			debris.position = RocketCaporal.transform.position + Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)) * Vector3.right * 1.5f;
		}
		while (Vector3.Distance(RocketCaporal.position, capogo) > 0.1f)
		{
			RocketCaporal.position = Vector3.SmoothDamp(RocketCaporal.position, capogo, ref rocketCaporalVelocity, 0.2f);
			yield return null;
		}
		RocketCaporal.gameObject.tag = "AutoAimable";
		bool BossDead = false;
		float TimeSwitch = 0f;
		capogo = new Vector3(34f, 4f, 30f) + Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)) * Vector3.right * 14f;
		int BaseLife = CaporalMelee.HitLifeBase;
		int LifeRef = BaseLife;
		int PrevLife = BaseLife;
		bool UseLaser = false;
		int laserUseCount = 0;
		Vector3 AimPoint = Vector3.zero;
		// Each cycle waits 4 seconds. Every third cycle skips the swarm and adds a five-second
		// laser sweep after the wait; the other cycles fire the swarm chosen by rocketUse parity.
		do
		{
			laserUseCount++;
			if (laserUseCount % 3 == 0)
			{
				UseLaser = true;
			}
			else
			{
				UseLaser = false;
				if (rocketUse % 2 == 0)
				{
					RocketSwarm.ShootDevice(PlayerController.meanPointRioters);
				}
				else
				{
					SecondRocketSwarm.ShootDevice(PlayerController.meanPointRioters);
				}
			}
			rocketUse++;
			float Wait = 0f;
			while (Wait < (float)4)
			{
				Wait += Time.deltaTime;
				TimeSwitch += Time.deltaTime;
				// Every 2.7 s a new hover target is picked on a ring of radius 14 around the arena
				// point.
				if (TimeSwitch > 2.7f)
				{
					TimeSwitch = 0f;
					capogo = new Vector3(34f, 3.5f, 30f) + Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)) * Vector3.right * 14f;
				}
				if (CaporalMelee.HitLife > 0)
				{
					RocketCaporalMove(capogo);
				}
				// _Life receives the remaining life fraction, and each change in life flashes the
				// hit shader.
				CaporalRender.material.SetFloat("_Life", (float)CaporalMelee.HitLife / (float)BaseLife);
				if (PrevLife != CaporalMelee.HitLife)
				{
					PrevLife = CaporalMelee.HitLife;
					StartCoroutine(RocketCaporalShine());
				}
				// HitLife / (BaseLife / 4) uses integer division, so this fires when life crosses
				// a quarter boundary. With BaseLife 100, going from 80 to 74 changes the band from
				// 3 to 2, which drops a moon landing on the crowd followed by an explosion and
				// debris.
				if (Mathf.Floor(CaporalMelee.HitLife / (BaseLife / 4)) != Mathf.Floor(LifeRef / (BaseLife / 4)))
				{
					TriggerMoonLand();
					LifeRef = CaporalMelee.HitLife;
					Sound.Manager.Megacop_Anger.Play();
					ManagerGame.instance.Explosion(RocketCaporal.transform.position);
					yield return new WaitForSeconds(0.4f);
					for (int j = 0; j < 5; j++)
					{
						Transform debris = UnityEngine.Object.Instantiate(PropsCaporal[UnityEngine.Random.Range(0, PropsCaporal.Length)]);
						debris.position = RocketCaporal.transform.position + Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)) * Vector3.right * 1.5f;
					}
				}
				if (CaporalMelee.HitLife > 0)
				{
					yield return null;
				}
			}
			if (UseLaser)
			{
				float LaserUse = 0f;
				// The sweep starts under the rocket. After a one-second power ramp, it drifts
				// toward the crowd's ground point at rate 2.2 per second.
				AimPoint = new Vector3(RocketCaporal.transform.position.x, 0f, RocketCaporal.transform.position.z);
				while (LaserUse < (float)5 && CaporalMelee.HitLife > 0)
				{
					// Laser 0 is detached from the bot and placed each frame one unit in front of
					// CaporalLaserWeapon.
					LaserProp[0].transform.parent = null;
					LaserProp[0].transform.localScale = Vector3.one;
					CaporalLaserWeapon.forward = AimPoint - CaporalLaserWeapon.position;
					LaserProp[0].transform.position = CaporalLaserWeapon.position + CaporalLaserWeapon.forward;
					LaserUse = Mathf.Min(5f, LaserUse + Time.deltaTime);
					LaserDev[0].powerevaloverride = Mathf.Clamp01(LaserUse);
					LaserProp[0].shootTimer = 0.5f;
					LaserProp[0].pointaim = AimPoint;
					if (LaserUse > (float)1)
					{
						AnarCam.instance.Shake(0.5f, 0.8f);
					}
					if (LaserUse >= (float)1)
					{
						AimPoint = Vector3.Lerp(AimPoint, new Vector3(PlayerController.meanPointRioters.x, 0f, PlayerController.meanPointRioters.z), Time.deltaTime * 2.2f);
					}
					RocketCaporalMove(capogo);
					TimeSwitch += Time.deltaTime;
					if (TimeSwitch > 2.7f)
					{
						TimeSwitch = 0f;
						capogo = new Vector3(34f, 3.5f, 30f) + Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)) * Vector3.right * 14f;
					}
					CaporalRender.material.SetFloat("_Life", (float)CaporalMelee.HitLife / (float)BaseLife);
					if (PrevLife != CaporalMelee.HitLife)
					{
						PrevLife = CaporalMelee.HitLife;
						StartCoroutine(RocketCaporalShine());
					}
					if (Mathf.Floor(CaporalMelee.HitLife / (BaseLife / 4)) != Mathf.Floor(LifeRef / (BaseLife / 4)))
					{
						TriggerMoonLand();
						LifeRef = CaporalMelee.HitLife;
						Sound.Manager.Megacop_Anger.Play();
						ManagerGame.instance.Explosion(RocketCaporal.transform.position);
						yield return new WaitForSeconds(0.4f);
						for (int i = 0; i < 5; i++)
						{
							Transform debris = UnityEngine.Object.Instantiate(PropsCaporal[UnityEngine.Random.Range(0, PropsCaporal.Length)]);
							debris.position = RocketCaporal.transform.position + Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0f, 360f)) * Vector3.right * 1.5f;
						}
					}
					yield return null;
				}
			}
			if (CaporalMelee.HitLife <= 0)
			{
				BossDead = true;
			}
		}
		while (!BossDead);
		// Defeat: the laser is turned off, the melee is disabled, and the rocket is no longer
		// auto-aimable. Four explosions follow 0.3 s apart, a large one after a second, then
		// victory music and the win animation 6 s later.
		LaserDev[0].powerevaloverride = 0f;
		CaporalMelee.enabled = false;
		RocketCaporal.tag = "Untagged";
		int Explosion = 0;

		Music.Manager.StopAllMusic();
		Sound.Manager.Megacop_GameOver.Play();
		while (Explosion < 4)
		{
			ManagerGame.instance.Explosion(RocketCaporal.transform.position, 0f, true);
			Explosion++;
			yield return new WaitForSeconds(0.3f);
		}
		yield return new WaitForSeconds(1f);
		ManagerGame.instance.Explosion(RocketCaporal.transform.position, 60f, true);
		RocketCaporal.gameObject.SetActive(false);
		Music.Manager.PlayVictoryRightNow();
		yield return new WaitForSeconds(6f);
		AnarCam.instance.PlayWinAnimation();
	}

	/// <summary>
	/// Enables the first disabled MoonLanding, placed above the crowd at its own height. It does
	/// nothing if all of them are enabled.
	/// </summary>
	public void TriggerMoonLand()
	{
		for (int i = 0; i < Moonlandings.Length; i++)
		{
			if (!Moonlandings[i].enabled)
			{
				Moonlandings[i].transform.position = new Vector3(PlayerController.meanPointRioters.x, Moonlandings[i].transform.position.y, PlayerController.meanPointRioters.z);
				Moonlandings[i].enabled = true;
				break;
			}
		}
	}

	/// <summary>
	/// Hit flash: _Hit falls from 1 to 0 in a third of a second.
	/// </summary>
	private IEnumerator RocketCaporalShine()
	{
		float shine = (float)1;
		Sound.Manager.RioterHit.Play(base.transform.position, UnityEngine.Random.Range(0.3f, 0.5f));
		do
		{
			shine = Mathf.Max(0f, shine - Time.deltaTime * 3f);
			CaporalRender.material.SetFloat("_Hit", shine);
			yield return null;
		}
		while (shine > 0f);
	}

	/// <summary>
	/// Moves the rocket toward Target with SmoothDamp (0.4 s smoothing time) and yaws it to face
	/// the crowd on the flat plane. It shares rocketCaporalVelocity with the initial flight in
	/// RocketBoss.
	/// </summary>
	public void RocketCaporalMove(Vector3 Target)
	{
		RocketCaporal.position = Vector3.SmoothDamp(RocketCaporal.position, Target, ref rocketCaporalVelocity, 0.4f);
		Vector3 Go = PlayerController.meanPointRioters - RocketCaporal.position;
		Go = new Vector3(Go.x, 0f, Go.z).normalized;
		RocketCaporal.rotation = Quaternion.Slerp(RocketCaporal.rotation, Quaternion.LookRotation(Go), Time.deltaTime * (float)10);
	}

	/// <summary>
	/// After one second, turns every cop toward the boss over five seconds.
	/// </summary>
	private IEnumerator LookAtMe()
	{
		yield return new WaitForSeconds(1f);
		float lookatme = 0f;
		while (lookatme < (float)1)
		{
			lookatme = Mathf.Min(1f, lookatme + Time.deltaTime / 5f);
			for (int i = 0; i < Cops.Length; i++)
			{
				if (Cops[i] != null)
				{
					Cops[i].transform.forward = Vector3.Lerp(Cops[i].transform.forward, base.transform.position - Cops[i].transform.position, Time.deltaTime * (float)2);
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Pulls one cop along CurveLerpForFusion to 2 units above the boss over 2 s, scaling it by
	/// CopScaleCurve and raising hitshine to 10. It sets readyforfusion on arrival and keeps the
	/// cop in place until FormBigBot sets fusionOver.
	/// </summary>
	private IEnumerator MergeCop(CuteCop cop)
	{
		float progress = 0f;
		Vector3 startpos = cop.transform.position;
		Vector3 targetpos = base.transform.position + Vector3.up  * (float)2;
		while (progress < (float)1 || !fusionOver)
		{
			// On the first frame the cop leaves the navmesh, loses its collider, has its rotation
			// frozen, and becomes invulnerable.
			if (progress == (float)0)
			{
				cop.NavMeshFree(true);
				cop.GetComponent<Rigidbody>().freezeRotation = true;
				cop.readyforfusion = false;
				cop.GetComponent<Collider>().enabled = false;
				cop.FreezeInvulnerability = true;
			}
			progress = Mathf.Min(1f, progress + Time.deltaTime / 2f);
			cop.transform.position = startpos + (targetpos - startpos) * CurveLerpForFusion.Evaluate(progress);
			cop.hitshine = progress * (float)10;
			cop.transform.localScale = Vector3.one * CopScaleCurve.Evaluate(progress);
			if (progress == (float)1)
			{
				cop.readyforfusion = true;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Calls Repair on each station and collapses any antenna still standing, 0.2 s apart.
	/// </summary>
	private IEnumerator DeactivateEveryStation()
	{
		for (int i = 0; i < Antennas.Length; i++)
		{
			Stations[i].Repair();
			if (!Antennas[i].collapsed)
			{
				Antennas[i].transform.GetChild(0).GetComponent<RadioAntenna>().Collapse(Vector3.forward);
				yield return new WaitForSeconds(0.2f);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Eases the torso override back onto the legs over about 0.67 s, shaped by CorrectLookCurve,
	/// using the angle measured at the start. It then releases the override, and callers wait on
	/// UpdateTorsoForward turning false.
	/// </summary>
	private IEnumerator CorrectLookAtLegs()
	{
		UpdateTorsoForward = true;
		float correct = 0f;
		float Diff = AngleDifference(Torso.forward, Legs.forward);
		Vector3 OldTorsoForward = Torso.forward;
		while (correct < (float)1)
		{
			correct = Mathf.Min(1f, correct + Time.deltaTime * 1.5f);
			TorsoForward = Quaternion.Euler(Vector3.up  * Diff * CorrectLookCurve.Evaluate(correct)) * OldTorsoForward;
			yield return null;
		}
		UpdateTorsoForward = false;
	}

	/// <summary>
	/// Stops the music and moves the phase from NotStarted to Intro. Once the intro has begun,
	/// later calls only stop the music.
	/// </summary>
	public void StartleBoss()
	{
		Music.Manager.StopAllMusic();
		if (Phase == MegaCopPhase.NotStarted)
		{
			Phase = MegaCopPhase.Intro;
		}
	}

	/// <summary>
	/// Called each frame during the intro. introStep selects the stage and introTimer counts from
	/// the stage's start, while checks against TimerBefore fire an event only on the frame the
	/// timer crosses its mark.
	/// </summary>
	public void IntroSequence()
	{
		float TimerBefore = introTimer;
		introTimer += Time.deltaTime;
		switch (introStep)
		{
		case 0:
			// Step 0, at 0.9 s: drops the skybox, confines the camera to the arena plus 4 units,
			// and starts Caporal's investigation.
			if (introTimer >= 0.9f)
			{
				RenderSettings.skybox = null;
				AnarCam.instance.ArenaContraintCenter = GameObject.Find("m_bossReykArena").transform.position;
				AnarCam.instance.ArenaConstraintRadius = ArenaSize + (float)4;
				myWeakPoint.Disable();
				IntroNext();

				Caporal.Investigate(Caporal.transform.position - Vector3.forward*2f,true,true);
				Caporal.investigating = false;
				Caporal.GetComponent<AudioSource>().Play();
			}
			break;
		case 1:
			if (introTimer > 1.75f && TimerBefore < 1.75f)
			{
				StartCoroutine(CaporalShakeSiffle());
			}
			if (introTimer > (float)2 && TimerBefore <= (float)2)
			{
				Sound.Manager.Sifflet.Play(1.3f, 0.8f);
			}
			// Step 1, at 3 s: Caporal heads for the boss, and the cops march to their ritual
			// points and turn to face it.
			if (introTimer > (float)3)
			{
				Caporal.GoTo(base.transform.position);
				RevealAllCops(Caporal.transform.position);
				StartCoroutine(LookAtMe());
				IntroNext();
			}
			break;
		case 2:
			// Step 2: Caporal turns to face -forward, and at 3.5 s the fusion begins.
			Caporal.transform.rotation = Quaternion.Slerp(Caporal.transform.rotation, Quaternion.LookRotation(-Vector3.forward , Vector3.up ), Time.deltaTime * (float)2);
			if (introTimer > 3.5f)
			{
				StartCoroutine(FormBigBot());
				IntroNext();
			}
			break;
		case 3:
			// Step 3, 5 s after the fusion starts: Caporal is parked 100 units below, and the
			// battle begins, which also ends the intro phase.
			if (introTimer >= (float)5)
			{
				Caporal.gameObject.SetActive(false);
				Caporal.transform.position = -Vector3.up  * (float)100;
				Phase = MegaCopPhase.Idle;
				Busy = false;
				StartBattle();
			}
			break;
		}
		// A cutscene skip jumps straight to the battle.
		if (Phase != MegaCopPhase.Idle && AnarCam.instance.SkipCutscene)
		{
			SkipIntro();
		}
	}

	/// <summary>
	/// A one-second whistle animation on Caporal's Graph child. It lifts the child by up to 0.25
	/// along a curve and rocks it ±5° ten times, starting the whistle particles at 0.2 s.
	/// </summary>
	private IEnumerator CaporalShakeSiffle()
	{
		float progress = 0f;
		while (progress < (float)1)
		{
			float prevprogress = progress;
			progress = Mathf.Min(1f, progress + Time.deltaTime);
			if (prevprogress < 0.2f && progress >= 0.2f)
			{
				Caporal.transform.FindChild("Part_Sifflet").GetComponent<ParticleSystem>().Play();
			}
			Transform capograph = Caporal.transform.FindChild("Graph");
			capograph.localPosition = Vector3.up  * 0.25f * Caporal_SiffleYCurve.Evaluate(progress);
			capograph.localRotation = Quaternion.Euler(Vector3.forward  * Mathf.Sin(progress * 3.14159274f * 20f) * (float)5 * Caporal_SiffleShakeCurve.Evaluate(progress));
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Runs for the rest of the fight, pulsing AnarTech's alarm between 0 and 1. The pulse speeds
	/// up from 1 to 5 times as the rocket's life runs out.
	/// </summary>
	private IEnumerator AnartechAlarm()
	{
		float shine = 0f;
		AnarTech tech = GameObject.Find("AnarTech").GetComponent<AnarTech>();
		while (true)
		{
			shine += Time.deltaTime * Mathf.Lerp(1f, 5f, 1f - (float)CaporalMelee.HitLife / (float)CaporalMelee.HitLifeBase);
			tech.AlarmOverride = 0.5f + Mathf.Sin(shine * 2f) / 2f;
			yield return null;
		}
	}

	/// <summary>
	/// Does the same arena setup as intro step 0, then starts the battle.
	/// </summary>
	public void SkipIntro()
	{
		RenderSettings.skybox = null;
		AnarCam.instance.ArenaContraintCenter = GameObject.Find("m_bossReykArena").transform.position;
		AnarCam.instance.ArenaConstraintRadius = ArenaSize + (float)4;
		myWeakPoint.Disable();
		Caporal.gameObject.SetActive(false);
		Caporal.transform.position = -Vector3.up  * (float)100;
		Phase = MegaCopPhase.Idle;
		StartBattle();
		StopCoroutine("FusionBot");
	}

	public void IntroNext()
	{
		introStep++;
		introTimer = 0f;
	}

	/// <summary>
	/// Enables movement, collision and the weak point, removes the cutscene trigger, and hides the
	/// cops. It shows the bot at full size on the ground, resets Level to 1, plays the boss track,
	/// and starts Battle.
	/// </summary>
	public void StartBattle()
	{
		GetComponent<NavMeshAgent>().enabled = true;
		GetComponent<Collider>().enabled = true;
		myWeakPoint.Enable();
		UnityEngine.Object.Destroy(GameObject.Find("CutSceneTrigger"));
		HideAllCops();
		Phase = MegaCopPhase.Idle;
		Graph.localScale = Vector3.one * MaxGraphScale;
		Graph.localPosition = Vector3.zero;
		Level = 1;
		Music.Manager.PlayTrack(TrackData.TrackPlace.Boss_Reykjavik);
		StartCoroutine(Battle());
	}

	/// <summary>
	/// Shows a different one of four hand meshes on each hand per keystroke. The last enabled index
	/// is taken as the current one (0 if none), and a new index is drawn until it differs.
	/// </summary>
	public void SwitchHandMesh()
	{
		int lefthandindex = 0;
		int righthandindex = 0;
		for (int i = 0; i < 4; i++)
		{
			if (LeftHands[i].enabled)
			{
				lefthandindex = i;
			}
			if (RightHands[i].enabled)
			{
				righthandindex = i;
			}
		}
		int NewLeft;
		do
		{
			NewLeft = UnityEngine.Random.Range(0, 4);
		}
		while (NewLeft == lefthandindex);
		int NewRight;
		do
		{
			NewRight = UnityEngine.Random.Range(0, 4);
		}
		while (NewRight == righthandindex);
		for (int j = 0; j < 4; j++)
		{
			LeftHands[j].enabled = j == NewLeft;
			RightHands[j].enabled = j == NewRight;
		}
	}

	/// <summary>
	/// A station counts as active only when its antenna is neither captured nor collapsed and its
	/// hatch is open. RepairStation sets exactly that state.
	/// </summary>
	public bool IsStationInactive(int id)
	{
		bool inactive = true;
		if (!Antennas[id].Captured && !Antennas[id].collapsed && Hatchs[id].Opened)
		{
			inactive = false;
		}
		return inactive;
	}

	public void RepairStation(int id)
	{
		Stations[id].Activate(Buttons[id]);
		Antennas[id].Captured = false;
		Antennas[id].collapsed = false;
		Hatchs[id].Opened = true;
	}

	/// <summary>
	/// Registers one hit, ignored while the bot is destroyed or airborne. When hits reach Level,
	/// the bot is flagged busy and destroyed and DissolveBot starts. Otherwise a shield breaks: at
	/// Level 2 the first hit breaks shield 0; at Level 3 the first hit breaks shield 1 and the
	/// second breaks shield 0.
	/// </summary>
	public void MineDamage()
	{
		if (!BeingDestroyed && CanTakeDamage)
		{
			Sound.Manager.MechaDamage.Play(base.transform.position);
			DamageLevel++;
			if (DamageLevel >= Level)
			{
				Busy = true;
				BeingDestroyed = true;
				for (int i = 0; i < 10; i++)
				{
					StopCoroutine("LaserCarrousel");
					StopCoroutine("DeployMines");
					StopCoroutine("StompJump");
					StopCoroutine("GoActivateAStation");
					StopCoroutine("LaserCarrousel");
					StopCoroutine("GoSomewhereOnTheMap");
					StopCoroutine("GoNearAndSlam");
				}
				StartCoroutine(DissolveBot());
			}
			else
			{
				if (Level == 2 && DamageLevel == 1)
				{
					ShieldBreaks[0].Play();
					ShieldsRender[0].material.SetColor("_tint", Color.black);
					Sound.Manager.Megacop_Shieldbreak.Play(base.transform.position);
				}
				if (Level == 3)
				{
					if (DamageLevel == 2)
					{
						ShieldBreaks[0].Play();
						ShieldsRender[0].material.SetColor("_tint", Color.black);
						Sound.Manager.Megacop_Shieldbreak.Play(base.transform.position);
					}
					if (DamageLevel == 1)
					{
						ShieldBreaks[1].Play();
						ShieldsRender[1].material.SetColor("_tint", Color.black);
						Sound.Manager.Megacop_Shieldbreak.Play(base.transform.position);
					}
				}
			}
			StartCoroutine(Shine());
		}
	}

	/// <summary>
	/// Applies Damage, with the boss as the source, once per collider within Radius that carries a
	/// CuteRioter.
	/// </summary>
	public void SphereRiotDamage(Vector3 Position, float Radius, int Damage)
	{
		Collider[] hits = Physics.OverlapSphere(Position, Radius);
		for (int i = 0; i < hits.Length; i++)
		{
			CuteRioter rioter = hits[i].GetComponent<CuteRioter>();
			if (rioter != null)
			{
				rioter.DamagesReceived(Damage, base.gameObject);
			}
		}
	}

	private IEnumerator Shine()
	{
		float shine = 1f;
		yield return null;
		while (shine > 0f)
		{
			shine = Mathf.Max(0f, shine - Time.deltaTime * (float)2);
			yield return null;
		}
	}

	/// <summary>
	/// AnimatorTrigger and AnimatorBool send the same value to the legs and torso animators, so the
	/// two halves stay in step.
	/// </summary>
	public void AnimatorTrigger(string trigger)
	{
		AnimatorLegs.SetTrigger(trigger);
		AnimatorTorso.SetTrigger(trigger);
	}

	public void AnimatorBool(string boolean, bool value)
	{
		AnimatorLegs.SetBool(boolean, value);
		AnimatorTorso.SetBool(boolean, value);
	}

	/// <summary>
	/// Attack coroutines poll this each frame. When the bot is being destroyed, it resets the
	/// animation flags, the model offset and the danger zone, halts the agent in place where it
	/// can, and disables the weak point. It then returns true so the caller exits with yield break.
	/// </summary>
	public bool BreakRoutineDestroy()
	{
		if (BeingDestroyed)
		{
			AnimatorBool("UsingLaser", false);
			AnimatorBool("Walking", false);
			AnimatorBool("Typing", false);
			AnimatorTrigger("ForceIdle");
			Graph.localPosition = Vector3.zero;
			DangerZone.localScale = Vector3.zero;
			if (mynavmesh.isActiveAndEnabled)
			{
				mynavmesh.SetDestination(base.transform.position);
			}
			if (mynavmesh.isOnNavMesh)
			{
				mynavmesh.Resume();
			}
			myWeakPoint.Disable();
			return true;
		}
		return false;
	}

	/// <summary>
	/// After latency seconds, grows shield shieldindex over one second along ShieldScaleCurve,
	/// while its alpha follows ShieldAlphaCurve from the stored tint. The equip sound plays at
	/// pitch 1 for shield 0 and 1.4 for shield 1.
	/// </summary>
	private IEnumerator DeployShield(float latency, int shieldindex)
	{
		yield return new WaitForSeconds(latency);
		float Deploy = 0f;
		Sound.Manager.Megacop_ShieldEquip.Play(1f + (float)shieldindex * 0.4f, 1f);
		while (Deploy < (float)1)
		{
			Deploy = Mathf.Min(1f, Deploy + Time.deltaTime);
			Shields[shieldindex].localScale = ShieldScaleCurve.Evaluate(Deploy) * OriginalShieldScales[shieldindex];
			Color col = OriginalShieldColors[shieldindex];
			ShieldsRender[shieldindex].material.SetColor("_tint", new Color(col.r, col.g, col.b, col.a * ShieldAlphaCurve.Evaluate(Deploy)));
			yield return null;
		}
	}
}
