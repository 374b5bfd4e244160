/*
 * Runs a four-round boss fight in play mode, and in edit mode only lays out the grids in a circle
 * and draws the walk area. Awake and Start record the rest positions of the arena parts, grids,
 * panels, throne and head, then sink or move them out of sight. FightIntro (or FastSkipIntro when
 * the cutscene is skipped) raises them and starts FightRoutine and PreparePanels. Update drives
 * the per-frame animation and PhaseUpdate, a state machine over TennisBossPhase: a bomb swallowed
 * in Intro raises DifficultyLevel, ejects the Monkey into Vulnerable until its HitLife runs out,
 * and Repair has arm 0 carry it back to Intro. The fourth bomb starts DestroyBoss, which ends the
 * game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
/// <summary>
/// Update runs in the editor too, so every lifecycle method checks Application.isPlaying; outside
/// play only GridPlacer and HelperDebug run.
/// </summary>
[ExecuteInEditMode]
public class Boss_AnarlandTennis : MonoBehaviour {
/// <summary>
/// Written by FightRoutine with the number of active arms, so the count can be watched in the
/// inspector.
/// </summary>
public int Debug_ShowActiveArms;
	[Header("Tweak Values")]
	public int[] NumberOfGridsPerLevel;
	/// <summary>
	/// Indexed directly by DifficultyLevel in SetupGrids and FightRoutine, so it needs an entry for
	/// levels 0 to 3, and no entry may exceed Arms.Length.
	/// </summary>
	public int[] NumberOfArmsPerLevel;
	public int[] ConsecutiveNormalSlaps;
	/// <summary>
	/// This array and the two below are indexed by Mathf.Min(3, DifficultyLevel), so each needs at
	/// least four entries. FightRoutine passes them to RandomHandAttack as caps.
	/// </summary>
	public int[] MaxSimultaneousNormalSlap;
	public int[] MaxSimultaneousWindSlap;
	public int[] MaxSimultaneousLaser;
	/// <summary>
	/// Multiplied by 80 in GridScrollUpdate to give degrees per second; for example, 0.5 spins the
	/// grid ring at 40 degrees per second.
	/// </summary>
	public float[] GridRotateSpeed;
	

	[HideInInspector]
	public Transform BombPrefab;
	[HideInInspector]
	public Transform MouthLocation;
	[HideInInspector]
	public Transform HeadScaler;
	[HideInInspector]
	public Transform Monkey;
	[HideInInspector]
	public Transform MonkeyFallTarget;
	[HideInInspector]
	public Transform Graph;
	[HideInInspector]
	public Transform ThroneTargetPos;
	[HideInInspector]
	public Transform Chair;
	public MeleeHitBox MonkeyHitBox;
	[HideInInspector]
	public TennisBossPhase Phase;
	/// <summary>
	/// A world Z value. In this class it is only drawn, as a red line by HelperDebug.
	/// </summary>
	[HideInInspector]
	public float LimitBombPush;
	private float AlarmPhase;
	/// <summary>
	/// Packs the Monkey's walk rectangle: x is the half width along X, y is how far the centre sits
	/// toward -Z from this transform, and z is the half depth along Z. For example, (4, 6, 3) gives
	/// an 8 by 6 area centred 6 units toward -Z and 1 unit up.
	/// </summary>
	public Vector3 AreaTarget;
	[HideInInspector]
	public AnimationCurve Curve_Spit;
	[HideInInspector]
	public AnimationCurve Curve_Digest;
	/// <summary>
	/// Counts the bombs swallowed. It starts at 0 and goes up once per OnTriggerEnter or
	/// DebugDamage; at 4 the boss is destroyed. It also speeds up the mouth and the wheel.
	/// </summary>
	private int DifficultyLevel;
	[HideInInspector]
	public Transform[] Grids;
	private bool[] GridEnable;
	public enum TennisBossPhase {
		Intro,
		Explode,
		Vulnerable,
		Repair,
		FinalDestruction,
		NotActive,
	}
	Vector3[] OriginalGridPos;
	Vector3 OriginalMonkeyPos;
	/// <summary>
	/// Last HitLife seen in Vulnerable; a change means the Monkey was hit this frame.
	/// </summary>
	int PrevMonkeyLife;
	[HideInInspector]
	public Transform TransitionPrefab;
	[HideInInspector]
	public List<Transform> HandTransforms = new List<Transform>();

	[HideInInspector]
	internal List<MonkeyBomb> Bombs = new List<MonkeyBomb>();
	[HideInInspector]
	public AnimationCurve RotCurveGrid;
	Vector3 OriginalThronePosition;
	Vector3 OriginalMaskPosition;
	[HideInInspector]
	public Transform[] CustomCamPoints;
	[HideInInspector]
	public float[] CamPointsDuration;
	[HideInInspector]
	public AnimationCurve[] CamCurves;
	[HideInInspector]
	public Transform CamPointToMove;
	[HideInInspector]
	public AnimationCurve SitCurve;
	[HideInInspector]
	public AnimationCurve SitScaleCurve;
	[HideInInspector]
	public AnimationCurve RotateChairCurve;
	[HideInInspector]
	public AnimationCurve TiltChairCurve;
	[HideInInspector]
	public AnimationCurve PanelYCurve;
	[HideInInspector]
	public AnimationCurve PanelRotCurve;
	[HideInInspector]
	public AnimationCurve HandWaterY;
	[HideInInspector]
	public AnimationCurve HandWaterX;
	/// <summary>
	/// Throne build progress from 0 to 1, advanced during Intro. FastSkipIntro sets it to 1.
	/// </summary>
	float ConstructionThrone;
	[HideInInspector]
	public Transform LeafContainer;
	Transform[] Leaves;
	Vector3[] OriginalLeavPos;
	float LeafShake;
	[HideInInspector]
	public Transform Wheel;
	/// <summary>
	/// SmoothDamp velocity for the wheel, carried between frames.
	/// </summary>
	Vector3 WheelVelRef = Vector3.zero;
	[HideInInspector]
	public Transform WheelRotator;
	[HideInInspector]
	public Transform[] WheelCapsules;
	/// <summary>
	/// Chooses the wheel's SmoothDamp target; set true once the intro hands over to the fight.
	/// </summary>
	bool WheelOut;
	[HideInInspector]
	public Transform[] Panels;
	Vector3[] originalPanelPos;
	public Animation SofaUnlock;
	[HideInInspector]
	public Transform ChairPivot;
	[HideInInspector]
	public Transform PositionSpawn;
	[HideInInspector]
	public Transform DallesContainer;
	[HideInInspector]
	public Material MatShadowLeave;
	[HideInInspector]
	public ParticleSystem SunShafts;
	[HideInInspector]
	public Transform GridContainer;
	[HideInInspector]//not in inspector anymore
	public int NumberOfGrids = 8;
	[HideInInspector]//not in inspector anymore
	public float GridRadius = 10f;
	[HideInInspector]
	public bool RecreateGrids;
	[HideInInspector]
	public Animator MonkeyAnim;
	[HideInInspector]
	public MonkeyArm[] Arms;
	public static Boss_AnarlandTennis Instance;
	/// <summary>
	/// When set, Start runs FightIntro at once, which skips the cutscene and only activates the
	/// Monkey before the camera build-up.
	/// </summary>
	public bool FastBossTest;
	/// <summary>
	/// Runs before Start, so ArenaAppear can later lift each part from one unit below back to its
	/// recorded position.
	/// </summary>
	void Awake() {
		if(Application.isPlaying) {
			OriginalArenaPartPos = new Vector3[ArenaParts.Length];
			for(int i = 0; i < OriginalArenaPartPos.Length; i++) {
				OriginalArenaPartPos[i] = ArenaParts[i].position;
				ArenaParts[i].position -= Vector3.up;
			}
		}
	}
	/// <summary>
	/// Guards the one-time untagging done on the first played Update.
	/// </summary>
	bool HideTagOnStart;
	/// <summary>
	/// Makes SetupGrids run only once per stay in Intro; FightRoutine clears it whenever Phase
	/// leaves Intro.
	/// </summary>
	bool GridsRaisedForThisStage;
	bool GridCanRotate;
	/// <summary>
	/// Snapshots every rest position before moving the pieces out of place: head 6 units down,
	/// throne at ThroneTargetPos, panels 9 down, wheel below, grids 10 down. The intro and fight
	/// routines ease them back using these snapshots.
	/// </summary>
	void Start() {
		if(Application.isPlaying) {
			Instance = this;
			originallookerrot = HeadLooker.rotation;
			OriginalMonkeyPos = Monkey.position;
			OriginalThronePosition = Graph.position;
			OriginalMaskPosition = HeadScaler.position;
			HeadScaler.position -= Vector3.up * 6f;
			Graph.position = ThroneTargetPos.position;
			Monkey.gameObject.SetActive(false);
			for(int i = 0; i < DallesContainer.childCount; i++) {
				Transform ChildDalle = DallesContainer.GetChild(i);
				// -0.7 is the lowered tile height that the cutscene raises toward -0.05 near the
				// walking rioter.
				ChildDalle.localPosition = new Vector3(ChildDalle.localPosition.x, -0.7f, ChildDalle.localPosition.z);
			}
			MatShadowLeave.renderQueue = 9000;
			originalPanelPos = new Vector3[Panels.Length];
			for(int i = 0; i < Panels.Length; i++) {
				originalPanelPos[i] = Panels[i].localPosition;
				Panels[i].localPosition -= Vector3.up * 9;
			}
			Wheel.localPosition = new Vector3(0, -8, -4);
			Leaves = new Transform[LeafContainer.childCount];
			OriginalLeavPos = new Vector3[LeafContainer.childCount];
			for(int i = 0; i < Leaves.Length; i++) {
				Leaves[i] = LeafContainer.GetChild(i);
				OriginalLeavPos[i] = Leaves[i].localPosition; //also...used reflexivly for Lfeal Shake.
			}
			// Creates a transition object only if none exists yet.
			if(FadeTransitionScript.Instance == null) {
				Instantiate(TransitionPrefab);
			}

			OriginalGridPos = new Vector3[Grids.Length];
			GridEnable = new bool[Grids.Length];
			for(int i = 0; i < OriginalGridPos.Length; i++) {
				OriginalGridPos[i] = Grids[i].localPosition;
				// The rest value is stored in local space but the offset is applied in world
				// space. GridScrollUpdate then eases disabled grids toward 5 units below rest.
				Grids[i].position -= Vector3.up * 10;
				GridEnable[i] = false;
			}
			BombPrefab.gameObject.SetActive(false);
			// Without FastBossTest the Monkey is switched on here and off again in the first
			// Update, and it is only shown once the intro reveals it.
			if(FastBossTest) {
				StartCoroutine(FightIntro());
			} else {
				Monkey.gameObject.SetActive(true);
			}
		}
	}
	Vector3 MonkeyWalkToPos = Vector3.zero;
	public float MonkeyWalkSpeed = 3;
	public AnimationCurve HardToSmooth;
	public Transform MouthClack;
	public Transform Nose;
	float mouthPos;
	float NoseShake;
	float NoseTilt;
	bool TwistingEyes;
	public Transform LEye;
	public Transform REye;
	public Transform Rotator;
	public Transform HeadLooker;
	Quaternion originallookerrot;
	public Transform ArenaCenter;
	Vector3 MonkeyVelGo = Vector3.zero;
	bool MonkeyJumping;
	public Transform MoneyPrefab;
	public Animator BossAnimator;
	public ParticleSystem SweatParts;
	float AlarmMonkeyWalkTargetPick;
	float WalkBounce;
	public Transform MonkeySquish;
	public Transform[] ArenaParts;
	Vector3[] OriginalArenaPartPos;
	void Update() {
		if(!Application.isPlaying) {
			HelperDebug();
			GridPlacer();
		} else {
			// Pressing K starts DestroyBoss directly unless ManagerGame.keyboardFrozen is set.
			if(Input.GetKeyDown(KeyCode.K) && !ManagerGame.keyboardFrozen) {
				StartCoroutine(DestroyBoss());
			}

			// While TwistEyes runs, it owns the eye rotations and this tracking is skipped.
			if(!TwistingEyes) {
				LEye.rotation = Quaternion.Slerp(LEye.rotation, Quaternion.LookRotation(PlayerController.meanPointRioters - LEye.position, Vector3.up), Time.deltaTime * 10);
				REye.rotation = Quaternion.Slerp(REye.rotation, Quaternion.LookRotation(PlayerController.meanPointRioters - REye.position, Vector3.up), Time.deltaTime * 10);
			}
			// NoseShake is set to 1 by BlowGrid and decays by 1 per second. While it is above zero
			// the tilt phase runs up to 4 times faster, and the wobble amplitude equals NoseShake
			// degrees.
			NoseShake = Mathf.Max(0, NoseShake - Time.deltaTime);
			NoseTilt += Time.deltaTime * (1 + NoseShake * 3);

			// mouthPos loops from 0 to 1 at 1.4 + DifficultyLevel cycles per second; at level 2
			// that is 3.4 cycles per second. The sine maps it to a height between 0.95 and 1.5.
			mouthPos = (mouthPos + Time.deltaTime * (1.4f + DifficultyLevel)) % 1;
			MouthClack.localPosition = new Vector3(-2.6f, Mathf.Lerp(0.95f, 1.5f, 0.5f + Mathf.Sin(mouthPos * Mathf.PI * 2) / 2));
			Nose.localRotation = Quaternion.Euler(new Vector3(0, 270, 90 + Mathf.Sin(NoseTilt * Mathf.PI * 2) * NoseShake));
			// On the first played frame both the boss and the Monkey are untagged, so auto-aim
			// ignores them until the intro retags them AutoAimable.
			if(!HideTagOnStart) {
				Monkey.tag = "Untagged";
				tag = "Untagged";
				HideTagOnStart = true;
				if(!FastBossTest) {
					Monkey.gameObject.SetActive(false);
				}
			}
			LeafAnim();
			GridScrollUpdate();
			PhaseUpdate();
			WheelManage();
		}
	}
	/// <summary>
	/// Rebuilds the grids when asked or when the child count differs from NumberOfGrids, then
	/// places them every frame. It needs at least one child under GridContainer, which serves as
	/// the template. With 8 grids and radius 10, grid i sits 45·i degrees around Y, 10 units out,
	/// facing outward.
	/// </summary>
	public void GridPlacer() {
		if(RecreateGrids || GridContainer.childCount != NumberOfGrids) {
			RecreateGrids = false;
			// Stops before index 0, so the first child survives as the template.
			for(int i = GridContainer.childCount - 1; i > 0; i--) {
				DestroyImmediate(GridContainer.GetChild(i).gameObject);
			}
			Grids = new Transform[NumberOfGrids];
			Grids[0] = GridContainer.GetChild(0);
			for(int i = 0; i < NumberOfGrids - 1; i++) {
				// Each clone copies the grid added just before it, and Grids is refilled in child
				// order.
				Transform clone = Instantiate(GridContainer.GetChild(i));
				clone.SetParent(GridContainer, false);
				clone.SetAsLastSibling();
				clone.name = "Grid";
				Grids[i + 1] = clone;
			}
		}
		for(int i = 0; i < NumberOfGrids; i++) {
			Transform grid = GridContainer.GetChild(i);
			grid.localPosition = Quaternion.Euler(Vector3.up * i * (360f / NumberOfGrids)) * Vector3.forward * GridRadius;
			grid.localRotation = Quaternion.Euler(Vector3.up * i * (360f / NumberOfGrids));
		}
	}
	/// <summary>
	/// Eases the wheel to y 7.75 when out or -7 when in, with a one-second smoothing time. The turn
	/// speed doubles per level (10, 20, 40, 80 degrees per second); any other level, including 4,
	/// uses 10.
	/// </summary>
	public void WheelManage() {
		if(WheelOut) {
			Wheel.localPosition = Vector3.SmoothDamp(Wheel.localPosition, new Vector3(0, 7.75f, -4), ref WheelVelRef, 1f);
		} else {
			Wheel.localPosition = Vector3.SmoothDamp(Wheel.localPosition, new Vector3(0, -7f, -4), ref WheelVelRef, 1f);
		}

		//turn wheel
		float turnSpeed = 10;
		if(DifficultyLevel == 1) {
			turnSpeed = 20;
		}
		if(DifficultyLevel == 2) {
			turnSpeed = 40;
		}
		if(DifficultyLevel == 3) {
			turnSpeed = 80;
		}
		WheelRotator.RotateAround(WheelRotator.position, WheelRotator.forward, Time.deltaTime * turnSpeed);
		// Converts the wheel's Z angle in degrees to radians. Adding i offsets each capsule's ±10
		// degree sway so the capsules rock out of step.
		float percentat = (WheelRotator.localRotation.eulerAngles.z / 360) * (Mathf.PI * 2);
		for(int i = 0; i < WheelCapsules.Length; i++) {
			WheelCapsules[i].rotation = Quaternion.Euler(new Vector3(-90 + Mathf.Sin(percentat + i) * 10, 90, 0));
		}
	}
	/// <summary>
	/// LeafShake advances by 0.5 per second. Sampling Perlin noise with each leaf's original x or z
	/// as the other coordinate gives each leaf its own drift of roughly 0 to 1 unit on X and Z, and
	/// a yaw of 0 to 5 degrees on top of a fixed 90 degree X tilt.
	/// </summary>
	public void LeafAnim() {
		LeafShake += Time.deltaTime / 2f;
		for(int i = 0; i < Leaves.Length; i++) {
			Leaves[i].localPosition = OriginalLeavPos[i] + Mathf.PerlinNoise(LeafShake, OriginalLeavPos[i].x) * Vector3.right + Mathf.PerlinNoise(OriginalLeavPos[i].z, LeafShake) * Vector3.forward;
			Leaves[i].localRotation = Quaternion.Euler(Vector3.up * Mathf.PerlinNoise(OriginalLeavPos[i].x, LeafShake) * 5) * Quaternion.Euler(90 * Vector3.right);
		}
	}
	/// <summary>
	/// The container spins only after SetupGrids finishes. Each grid closes a fraction of its gap
	/// every frame: 10·deltaTime toward rest when enabled, and 5·deltaTime toward 5 units below
	/// when disabled. At 60 fps that is about 1/6 and 1/12 of the gap per frame.
	/// </summary>
	public void GridScrollUpdate() {
		if(GridCanRotate) {
			GridContainer.RotateAround(GridContainer.position, GridContainer.up, Time.deltaTime * 80 * GridRotateSpeed[Mathf.Min(3, DifficultyLevel)]);
		}
		for(int i = 0; i < Grids.Length; i++) {
			if(GridEnable[i]) {
				Grids[i].localPosition += (OriginalGridPos[i] - Grids[i].localPosition) * Time.deltaTime * 10;
			} else
				Grids[i].localPosition += ((OriginalGridPos[i] - Vector3.up * 5) - Grids[i].localPosition) * Time.deltaTime * 5;
		}
	}
	//INTRO HAS NO TIMER....USED EXPLICITLLY
	//ON VULNERABLE, WE ASSERT THE DISTANCE, WE DENY IT OTHERWISE.
	public void PhaseUpdate() {
		// AlarmPhase adds up elapsed seconds on every call, whatever the phase.
		AlarmPhase += Time.deltaTime;
		switch(Phase) {
			case TennisBossPhase.Intro:
				//performance by throne
				Vector3 StatueRot = PlayerController.meanPointRioters - HeadLooker.position;
				StatueRot = new Vector3(StatueRot.x, 0, StatueRot.z);
				HeadLooker.rotation = Quaternion.Lerp(originallookerrot, Quaternion.LookRotation(StatueRot, Vector3.up), 0.3f);
				Monkey.tag = "Untagged";
				// The throne rises over 6 seconds from ThroneTargetPos back to its original spot.
				// The head climbs from 5 below the throne's original position to its mask
				// position, plus the horizontal part of the throne offset scaled by the remaining
				// progress, so it moves with the throne sideways. At 0.5, half that offset
				// remains.
				if(ConstructionThrone < 1) {
					ConstructionThrone = Mathf.Min(1, ConstructionThrone + Time.deltaTime / 6);
					Graph.position = Vector3.Lerp(ThroneTargetPos.position, OriginalThronePosition, ConstructionThrone);
					Vector3 RemainderVec = (ThroneTargetPos.position - OriginalThronePosition);
					RemainderVec = new Vector3(RemainderVec.x, 0, RemainderVec.z);
					HeadScaler.position = Vector3.Lerp(OriginalThronePosition - Vector3.up * 5, OriginalMaskPosition, ConstructionThrone) + RemainderVec * (1 - ConstructionThrone);
				}
				break;
			case TennisBossPhase.Vulnerable:
				// A change in HitLife counts as a hit. Zeroing AlarmMonkeyWalkTargetPick forces a
				// new walk target. Starting from 5, the even values 4 and 2 also trigger a jump
				// unless one is already running.
				if(PrevMonkeyLife != MonkeyHitBox.HitLife) {
					AlarmMonkeyWalkTargetPick = 0;
					AnarCam.instance.Shake(1.0f, 0.8f);
					PrevMonkeyLife = MonkeyHitBox.HitLife;
					if(MonkeyHitBox.HitLife % 2 == 0 && !MonkeyJumping) {
						Sound.Manager.BagCoins.Play();
						StartCoroutine(JumpMonkey());
					}
				}
				// The value is only ever reset to 0 or set to a random 0.5 to 1, so a new target
				// is picked after a hit, or when the Monkey comes within 1 unit of the current
				// one.
				AlarmMonkeyWalkTargetPick = Mathf.Max(0, AlarmMonkeyWalkTargetPick);
				MonkeyAnim.speed = 1.5f;
				float prevWalkBounce = WalkBounce;
				// WalkBounce loops four times per second. The step sound plays when it wraps past
				// 1 back below 0.5, once per loop.
				WalkBounce = (WalkBounce + Time.deltaTime * 4) % 1;
				if(prevWalkBounce > 0.5f && WalkBounce < 0.5f && !MonkeyJumping) {
					Sound.Manager.MonkeyWalk.Play();
				}
				// Squashes and stretches by ±0.2, with X and Z shrinking while Y grows.
				float squish = Mathf.Sin(WalkBounce * Mathf.PI * 2) * 0.2f;
				MonkeySquish.localScale = new Vector3(1 - squish, 1 + squish, 1 - squish);
				if(!MonkeyJumping) {
					if(AlarmMonkeyWalkTargetPick == 0 || Vector3.Distance(Monkey.position, MonkeyWalkToPos) < 1f) {
						AlarmMonkeyWalkTargetPick = Random.Range(0.5f, 1f);
						// Builds the same rectangle that HelperDebug draws, keeping the Monkey's
						// current height so the walk stays level.
						Vector3 BaseArea = transform.position - AreaTarget.y * Vector3.forward + Vector3.up * 1;
						float HorizontalExt = AreaTarget.x;
						float VerticalExt = AreaTarget.z;
						MonkeyWalkToPos = BaseArea + Vector3.right * Random.Range(-HorizontalExt, HorizontalExt) + Vector3.forward * Random.Range(-VerticalExt, VerticalExt);
						MonkeyWalkToPos = new Vector3(MonkeyWalkToPos.x, Monkey.position.y, MonkeyWalkToPos.z);
					}
					Vector3 GoToVec = (MonkeyWalkToPos - Monkey.position);
					GoToVec = new Vector3(GoToVec.x, 0, GoToVec.z).normalized;

					// The Monkey turns toward -GoToVec. Its velocity eases toward the unit
					// direction, and each step is capped at MonkeyWalkSpeed × deltaTime.
					Monkey.rotation = Quaternion.Slerp(Monkey.rotation, Quaternion.LookRotation(-GoToVec, Vector3.up), Time.deltaTime * 3);
					MonkeyVelGo = Vector3.Lerp(MonkeyVelGo, GoToVec, Time.deltaTime * 5);
					Monkey.position += Vector3.ClampMagnitude(MonkeyVelGo, Time.deltaTime * MonkeyWalkSpeed);
				}
				// Leaving Vulnerable resets the animation speed, the bounce and the squash scale.
				if(MonkeyHitBox.HitLife <= 0) {
					Phase = TennisBossPhase.Repair;
					SweatParts.Stop();
					MonkeyAnim.SetBool("moving", false);
					WalkBounce = 0;
					MonkeyAnim.speed = 1f;
					MonkeySquish.localScale = Vector3.one;
				}
				break;
			case TennisBossPhase.Repair:
				// Spawns arm 0 first, then has it carry the Monkey back once it is out of the
				// water. Unity's Vector3 == compares within a small tolerance, so Intro resumes
				// only when the Monkey is essentially back at its start position.
				if(!Arms[0].Active) {
					Arms[0].MakeSpawn(true);
				} else if(!Arms[0].InWater) {
					Arms[0].PickupMonkey(Monkey, OriginalMonkeyPos);
				}
				if(Monkey.position == OriginalMonkeyPos) {
					tag = "AutoAimable";
					Phase = TennisBossPhase.Intro;
				}
				break;
		}
	}
	/// <summary>
	/// The parameter hides the field of the same name. Rotation is paused while grids are enabled
	/// one by one, with a 0.2 second wait and door sounds between them; with the value 1 and 8
	/// grids, grids 0, 2, 4 and 6 rise over 0.8 seconds. Afterwards rotation resumes and the
	/// level's arms spawn.
	/// </summary>
	IEnumerator SetupGrids(int DifficultyLevel) {
		GridCanRotate = false;
		int numberofgridset = NumberOfGridsPerLevel[Mathf.Min(NumberOfGridsPerLevel.Length - 1, DifficultyLevel)];
		for(int i = 0; i < NumberOfGrids; i++) {
			if(numberofgridset == 0) {
				GridEnable[i] = false;
			} else {
				if(numberofgridset == 2) {
					GridEnable[i] = true;
				} else {
					GridEnable[i] = i % 2 == 0;
				}
				if(GridEnable[i]) {
					Sound.Manager.DoorClose.Play();
					Sound.Manager.DoorOpen.Play();
					yield return new WaitForSeconds(0.2f);
				}
			}
		}
		GridCanRotate = true;
		for(int i = 0; i < NumberOfArmsPerLevel[DifficultyLevel]; i++) {
			Arms[i].MakeSpawn();
		}
		yield return null;
	}
	/// <summary>
	/// Draws the bomb-push line across ±20 units of X, and the Monkey walk rectangle from
	/// AreaTarget, for the scene view in edit mode.
	/// </summary>
	public void HelperDebug() {
		Debug.DrawLine(new Vector3(transform.position.x + 20, transform.position.y + 1, LimitBombPush), new Vector3(transform.position.x - 20, transform.position.y + 1, LimitBombPush), new Color(1, 0, 0, 1));
		Vector3 BaseArea = transform.position - AreaTarget.y * Vector3.forward + Vector3.up * 1;
		float HorizontalExt = AreaTarget.x;
		float VerticalExt = AreaTarget.z;
		Debug.DrawLine(BaseArea + new Vector3(HorizontalExt, 0, VerticalExt), BaseArea + new Vector3(-HorizontalExt, 0, VerticalExt), Color.red);
		Debug.DrawLine(BaseArea + new Vector3(HorizontalExt, 0, -VerticalExt), BaseArea + new Vector3(-HorizontalExt, 0, -VerticalExt), Color.red);
		Debug.DrawLine(BaseArea + new Vector3(-HorizontalExt, 0, VerticalExt), BaseArea + new Vector3(-HorizontalExt, 0, -VerticalExt), Color.red);
		Debug.DrawLine(BaseArea + new Vector3(HorizontalExt, 0, VerticalExt), BaseArea + new Vector3(HorizontalExt, 0, -VerticalExt), Color.red);
	}
	/// <summary>
	/// Plays the curve over Duration seconds, with the value scaled by 0.4; a value of 0.5 gives a
	/// scale of (1.2, 0.8, 0.8). The final scale is whatever the curve gives at 1.
	/// </summary>
	IEnumerator HeadDeform(AnimationCurve Curve, float Duration) {
		float anim = 0;
		while(anim < 1) {
			anim = Mathf.Min(1, anim + Time.deltaTime / Duration);
			float sc = Curve.Evaluate(anim) * 0.4f;
			HeadScaler.localScale = new Vector3(1 + sc, 1 - sc, 1 - sc);
			yield return null;
		}
	}
	/// <summary>
	/// Reacts to bombs only in Intro. Switching to Explode straight away makes any later bomb in
	/// the same fight round pass through. The bomb is flagged Gulped and dropped from Bombs before
	/// it is destroyed.
	/// </summary>
	public void OnTriggerEnter(Collider col) {
		if(col.GetComponent<MonkeyBomb>() && Phase == TennisBossPhase.Intro) {
			col.GetComponent<MonkeyBomb>().Gulped = true;
			Bombs.Remove(col.GetComponent<MonkeyBomb>());
			Destroy(col.gameObject);
			Phase = TennisBossPhase.Explode;
			StartCoroutine(HeadDeform(Curve_Digest, 0.7f));
			tag = "Untagged";
			Sound.Manager.Gulp.Play();
			DifficultyLevel++;
			if(DifficultyLevel >= 4) {
				StartCoroutine(RotateDamage());
				StartCoroutine(DestroyBoss());
			} else {
				StartCoroutine(RotateDamage());
				StartCoroutine(EjectMonkey());
			}
		}
	}
	/// <summary>
	/// Runs the same damage sequence as a swallowed bomb, without needing a bomb.
	/// </summary>
	public void DebugDamage() {
		Phase = TennisBossPhase.Explode;
		StartCoroutine(HeadDeform(Curve_Digest, 0.7f));
		tag = "Untagged";
		Sound.Manager.Gulp.Play();
		DifficultyLevel++;
		if(DifficultyLevel >= 4) {
			StartCoroutine(RotateDamage());
			StartCoroutine(DestroyBoss());
		} else {
			StartCoroutine(RotateDamage());
			StartCoroutine(EjectMonkey());
		}
	}
	/// <summary>
	/// After 0.9 seconds the grids blow 0.05 seconds apart. The Monkey then arcs for one second
	/// from its throne spot to MonkeyFallTarget, peaking 5 units up and growing to double scale. It
	/// re-enters the fight with 5 HitLife, and its walk target is set to its own position, so
	/// PhaseUpdate picks a new one on the first frame.
	/// </summary>
	IEnumerator EjectMonkey() {
		yield return new WaitForSeconds(0.9f);
		for(int i = 0; i < Grids.Length; i++) {
			StartCoroutine(BlowGrid(i));
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(0.3f);
		Sound.Manager.MonkeyDamage.Play();
		Sound.Manager.Whoosh.Play();
		float Fall = 0;
		while(Fall < 1) {
			Fall = Mathf.Min(1, Fall + Time.deltaTime);
			Monkey.position = Vector3.Lerp(OriginalMonkeyPos, MonkeyFallTarget.position, Fall) + Mathf.Sin(Fall * Mathf.PI) * Vector3.up * 5;
			Monkey.localScale = Vector3.one * Mathf.Lerp(1f, 2f, Fall);
			yield return null;
		}
		Sound.Manager.MonkeyWalk.Play();
		SweatParts.Play();
		MonkeyAnim.SetBool("moving", true);
		MonkeyHitBox.HitLife = 5;
		PrevMonkeyLife = MonkeyHitBox.HitLife;
		MonkeyHitBox.FixLife();
		Phase = TennisBossPhase.Vulnerable;
		MonkeyWalkToPos = Monkey.position;
		Monkey.tag = "AutoAimable";
	}
	/// <summary>
	/// Finishes in one frame. It needs a ParticleSystem on the first child of the grid's first
	/// child. Disabling the grid lets GridScrollUpdate sink it.
	/// </summary>
	IEnumerator BlowGrid(int grid) {
		NoseShake = 1;
		GridEnable[grid] = false;
		Grids[grid].GetChild(0).GetChild(0).GetComponent<ParticleSystem>().Play();
		//ProduceParticles
		Sound.Manager.ExplosionLight.Play();
		Particle.manager.ExplosionSimple.PlayOneShot(Grids[grid].position + Vector3.up);
		yield return null;
	}
	/// <summary>
	/// Over 6 seconds each part rises from 1 unit below its recorded position, with a random X/Z
	/// jitter of up to ±0.2 that grows with progress, while the camera shakes every frame.
	/// </summary>
	IEnumerator ArenaAppear() {
		float Progress = 0;
		while(Progress < 1) {
			AnarCam.instance.Shake(1.0f, 0.8f);
			Progress = Mathf.Min(1, Progress + Time.deltaTime / 6);
			for(int i = 0; i < ArenaParts.Length; i++) {
				ArenaParts[i].position = Vector3.Lerp(OriginalArenaPartPos[i] - Vector3.up, OriginalArenaPartPos[i], Progress) + Vector3.forward * Random.Range(-0.2f, 0.2f) * Progress + Vector3.right * Random.Range(-0.2f, 0.2f) * Progress;
			}
			yield return null;
		}
	}
	/// <summary>
	/// Blows every grid, then sets off a large explosion at the head, stops the music, and starts a
	/// 6 second white fade and the arena rise together. Ten explosions follow at ground level, 0.4
	/// seconds apart, at random points in the AreaTarget rectangle, then a final one at the boss
	/// position before the victory music and WinGame.
	/// </summary>
	IEnumerator DestroyBoss() {
		float shake = 0;
		for(int i = 0; i < Grids.Length; i++) {
			StartCoroutine(BlowGrid(i));
			yield return new WaitForSeconds(0.05f);
		}
		while(shake < 0) {
			shake = Mathf.Min(1, shake + Time.deltaTime / 3f);
			AnarCam.instance.Shake(shake * 2f, 0.8f);
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		ManagerGame.instance.Explosion(HeadScaler.position, 0f, true, 1, Particle.manager.ExplosionHeavyMega, null, true, 0f, false);
		Music.Manager.StopAllMusic();
		StartCoroutine(FadeCam(6));
		//appear arena
		StartCoroutine(ArenaAppear());
		for(int i = 0; i < 10; i++) {
			ManagerGame.instance.Explosion(new Vector3(transform.position.x + Random.Range(-AreaTarget.x, AreaTarget.x), 0, transform.position.z - AreaTarget.y + Random.Range(-AreaTarget.z, AreaTarget.z)), 0f, true, 1, null, null, true, 0f, false);
			yield return new WaitForSeconds(0.4f);
		}
		ManagerGame.instance.Explosion(new Vector3(transform.position.x, 0, transform.position.z), 100f, true, 1, Particle.manager.ExplosionHeavyMega, null, true, 0f, false);
		//Play victory music
		Music.Manager.PlayVictory();
		PlayerController.instance.WinGame();
	}
	/// <summary>
	/// Raises AnarCam.WhiteCamFade from 0 to 1 over Duration seconds. The fade image is reset to
	/// white each frame while its existing alpha is kept.
	/// </summary>
	IEnumerator FadeCam(float Duration) {
		float fade = 0;
		while(fade < 1) {
			fade = Mathf.Min(1, fade + Time.deltaTime / Duration);
			AnarCam.instance.WhiteFadeImage.color = new Color(1f, 1f, 1f, AnarCam.instance.WhiteFadeImage.color.a);
			AnarCam.instance.WhiteCamFade = fade;
			yield return null;
		}
	}
	/// <summary>
	/// Blows the first grid in Grids that matches the given transform, and does nothing if none
	/// matches.
	/// </summary>
	public void BlowupGrid(Transform grid) {
		for(int i = 0; i < Grids.Length; i++) {
			if(Grids[i] == grid) {
				StartCoroutine(BlowGrid(i));
				break;
			}
		}
	}
	public void PlayIntro() {
		StartCoroutine(FightIntro());
	}
	IEnumerator FightIntro() {
		// In the full intro, control is frozen and the screen fades to black at 0.7 per second,
		// about 1.4 seconds in all.
		if(!FastBossTest) {
			PlayerController.instance.canControl = false;
			float FadeWait = 0f;
			Image Fade = GameObject.Find("WhiteScreen").GetComponent<Image>();
			Fade.color = new Color(0f, 0f, 0, 0);
			Fade.enabled = true;
			while(FadeWait < 1) {
				FadeWait = Mathf.Min(1, FadeWait + Time.deltaTime * 0.7f);
				Fade.color = new Color(0f, 0f, 0, FadeWait);
				yield return null;
			}
			Transform monkey = null;
			Vector3 startPos = Vector3.zero;

			// Rioters are placed at PositionSpawn children by list index with navigation off. The
			// Monkey rioter is moved to child 18, and the rioter at index 18, if there is one, is
			// moved to the Monkey's old child. PositionSpawn therefore needs a child for every
			// rioter and a child at index 18.
			int monkeyspottarget = 18;
			for(int i = 0; i < PlayerController.riotersActive.Count; i++) {
				PlayerController.riotersActive[i].transform.position = PositionSpawn.GetChild(i).position;
				PlayerController.riotersActive[i].GetComponent<NavMeshAgent>().enabled = false;
				if(PlayerController.riotersActive[i].GetComponent<CuteRioter>().Monkey) {
					monkey = PlayerController.riotersActive[i].transform;
					if(i != monkeyspottarget) {
						PlayerController.riotersActive[i].transform.position = PositionSpawn.GetChild(monkeyspottarget).position;
						if(monkeyspottarget < PlayerController.riotersActive.Count)
							PlayerController.riotersActive[monkeyspottarget].transform.position = PositionSpawn.GetChild(i).position;
					}
				}
			}
			// Assumes one active rioter is the Monkey.
			startPos = monkey.position;
			int introread = 0;
			float progress = 0;
			// Each step moves CamPointToMove from a CustomCamPoints entry to that entry's first
			// child over CamPointsDuration, shaped by CamCurves. The three arrays run in parallel.
			while(introread < CustomCamPoints.Length) {
				// Skipping sends the reveal stat and hands over to FastSkipIntro. Setting
				// introread to the end ends this loop.
				if(AnarCam.instance.SkipCutscene) {
					introread = CustomCamPoints.Length; // abrupt end
					AchievementsSystem.SendStat(AchievementsSystem.Achievement.REVEAL_MONKEY, 1);
					FastSkipIntro();
					yield return null;
				} else {
					float prevprogress = progress;
					// The black fade clears at one unit per second while the first steps play.
					if(FadeWait > 0) {
						FadeWait = Mathf.Max(0, FadeWait - Time.deltaTime);
						Fade.color = new Color(0f, 0f, 0, FadeWait);
					}
					progress = Mathf.Min(1, progress + Time.deltaTime / CamPointsDuration[introread]);
					CamPointToMove.position = Vector3.Lerp(CustomCamPoints[introread].position, CustomCamPoints[introread].GetChild(0).position, CamCurves[introread].Evaluate(progress));
					CamPointToMove.rotation = Quaternion.Slerp(CustomCamPoints[introread].rotation, CustomCamPoints[introread].GetChild(0).rotation, CamCurves[introread].Evaluate(progress));
					// When a step completes, progress goes back to 0 and introread advances before
					// the step blocks below run, so on that frame they see the start of the next
					// step.
					if(progress >= 1) {
						progress = 0;
						introread++;
					}
					// In step 1 the Monkey rioter waits until 30 percent, then walks to 1.5 units
					// toward -Z of the boss over the remaining 70 percent; at 0.65 it is halfway
					// there.
					if(introread == 1) {
						SunShafts.enableEmission = false;
						if(progress > 0.3f) {
							monkey.GetComponent<CuteRioter>().animator.SetBool("moving", true);
							monkey.position = Vector3.Lerp(startPos, transform.position - Vector3.forward * 1.5f, (progress - 0.3f) / 0.7f);
							monkey.rotation = Quaternion.Slerp(monkey.rotation, Quaternion.LookRotation(transform.position - monkey.position), Time.deltaTime * 5);
						}
						// Other rioters turn to face the Monkey. Those within 2.5 units step along
						// the direction from a point 3 units past the Monkey, toward the boss, to
						// themselves, at up to 0.7 units per second.
						if(progress > 0.1f) {
							for(int i = 0; i < PlayerController.riotersActive.Count; i++) {
								if(PlayerController.riotersActive[i].transform != monkey) {
									if(monkey.position - PlayerController.riotersActive[i].transform.position != Vector3.zero)
										PlayerController.riotersActive[i].transform.rotation = Quaternion.Slerp(PlayerController.riotersActive[i].transform.rotation, Quaternion.LookRotation(monkey.position - PlayerController.riotersActive[i].transform.position), Time.deltaTime * 5);
									if(Vector3.Distance(PlayerController.riotersActive[i].transform.position, monkey.position) < 2.5f) {
										PlayerController.riotersActive[i].GetComponent<CuteRioter>().animator.SetBool("moving", true);
										PlayerController.riotersActive[i].transform.position += Vector3.ClampMagnitude(PlayerController.riotersActive[i].transform.position - (monkey.position + (transform.position - monkey.position).normalized * 3), Time.deltaTime * 0.7f);
									} else {
										PlayerController.riotersActive[i].GetComponent<CuteRioter>().animator.SetBool("moving", false);
									}
								}
							}
						}
						// Tiles within 2 units of the Monkey rise fully, and the effect fades out
						// by 5 units; at a distance of 3.5, lerp is 0.5 and y is -0.375. A tile
						// plays its sound and particles on the frame it first reaches -0.05.
						for(int i = 0; i < DallesContainer.childCount; i++) {
							Transform dalle = DallesContainer.GetChild(i);
							float dist = Vector3.Distance(monkey.position, new Vector3(dalle.position.x, 0, dalle.position.z));
							float lerp = 1f - Mathf.Clamp01(Mathf.Max(0, dist - 2f) / 3f);
							float prevdaly = dalle.localPosition.y;
							dalle.localPosition = new Vector3(dalle.localPosition.x, Mathf.Lerp(-0.7f, -0.05f, lerp), dalle.localPosition.z);
							if(dalle.localPosition.y == -0.05f && prevdaly != -0.05f) {
								Sound.Manager.WaterEmerge.Play(Random.Range(1.4f, 2f), 0.1f);
								dalle.GetChild(0).GetComponent<ParticleSystem>().Play();
							}
						}
						if(progress == 1) {
							monkey.position = -Vector3.up * 20;
							for(int i = 0; i < DallesContainer.childCount; i++) {
								DallesContainer.GetChild(i).localPosition = new Vector3(DallesContainer.GetChild(i).localPosition.x, -0.7f, DallesContainer.GetChild(i).localPosition.z);
							}
						}
					}
					// In step 2, three poof sounds play when 25 percent is crossed. The Monkey
					// hops along SitCurve from a spot behind, above and beside the boss Monkey
					// down onto it, turning from +Z to -Z and squashing by SitScaleCurve. It is
					// parented to ChairPivot on the step's first frame, where progress is 0.
					if(introread == 2) {
						if(prevprogress < 0.25f && progress >= 0.25f) {
							Sound.Manager.PoofChara.Play();
							Sound.Manager.PoofChara.Play();
							Sound.Manager.PoofChara.Play();
						}
						monkey.GetComponent<CuteRioter>().animator.SetBool("moving", false);
						float sit = SitCurve.Evaluate(progress);
						monkey.position = Vector3.Lerp(Monkey.position - Vector3.forward * 1f + Vector3.up * 1.4f - Vector3.right, Monkey.position, sit) + Mathf.Sin(sit * Mathf.PI) * Vector3.up;
						monkey.rotation = Quaternion.Lerp(Quaternion.LookRotation(Vector3.forward), Quaternion.LookRotation(-Vector3.forward), sit);
						float sitscale = SitScaleCurve.Evaluate(progress);
						monkey.localScale = new Vector3(1f + sitscale, 1f - sitscale, 1f + sitscale);
						if(progress == 0) {
							monkey.parent = ChairPivot;
						}
						if(progress == 1) {
							for(int i = 0; i < DallesContainer.childCount; i++) {
								Transform dalle = DallesContainer.GetChild(i);
								dalle.localPosition = new Vector3(dalle.localPosition.x, -0.7f, dalle.localPosition.z);
							}
						}
					}
					// In step 4 the chair spins 360 degrees times RotateChairCurve and tilts 10
					// degrees times TiltChairCurve. When the curve crosses 0.5, the Monkey rioter
					// is removed and hidden and the boss Monkey appears. When it reaches 1, the
					// 0.4 second wait pauses the camera step.
					if(introread == 4) {
						ChairPivot.localRotation = Quaternion.Euler(Vector3.up * 360 * RotateChairCurve.Evaluate(progress) + Vector3.forward * 10 * TiltChairCurve.Evaluate(progress));
						if(RotateChairCurve.Evaluate(prevprogress) < 0.5f && RotateChairCurve.Evaluate(progress) >= 0.5f) {
							ManagerGame.instance.SlowMotion(3);
							PlayerController.riotersActive.Remove(monkey.GetComponent<CuteRioter>());
							monkey.gameObject.SetActive(false);
							AchievementsSystem.SendStat(AchievementsSystem.Achievement.REVEAL_MONKEY, 1);
							Monkey.gameObject.SetActive(true);
							Sound.Manager.MonkeyScream.Play();
							AnarCam.instance.Shake(0.4f, 0.8f);
							ManagerGame.instance.SlowMotion(0.6f);
						}
						if(RotateChairCurve.Evaluate(prevprogress) < 1 && RotateChairCurve.Evaluate(progress) >= 1) {
							AnarCam.instance.Shake(0.2f, 0.8f);
							Sound.Manager.DramaticReveal.Play();
							yield return new WaitForSeconds(0.4f);
							Sound.Manager.RoboUnDrill.Play();
							Sound.Manager.RoboDrill.LatencyPlay(0.4f);
							SofaUnlock.Play();
						}
					}
					// Runs on every frame of step 5, giving the rioters navigation back, setting
					// Intro and starting the boss track.
					if(introread == 5) {
						foreach(CuteRioter riot in PlayerController.riotersActive) {
							riot.GetComponent<NavMeshAgent>().enabled = true;
						}
						Phase = TennisBossPhase.Intro;
						GetComponent<AudioSource>().Stop();
						//START PLAYING HERE MUSIC
						Music.Manager.PlayTrack(TrackData.TrackPlace.Boss_Final1);
					}
					yield return null;
				}
			}
		} else {
			Monkey.gameObject.SetActive(true);
			Phase = TennisBossPhase.Intro;
		}
		// Over 4 seconds the camera circles Chair once. The radius grows from 5 to 15 by build
		// 1/3, the height drops from 2 to 1, and the blend toward the orbit reaches full strength
		// at build 0.2.
		if(!AnarCam.instance.SkipCutscene) {
			float build = 0;
			while(build < 1) {
				build = Mathf.Min(1, build + Time.deltaTime / 4f);
				Vector3 posGo = Chair.position - Vector3.forward * 5 + Vector3.up * Mathf.Lerp(2, 1, build) + Quaternion.Euler(Vector3.up * 360 * (build)) * (-Vector3.forward) * Mathf.Lerp(5, 15, Mathf.Clamp01(build * 3));
				float lerp = Mathf.Clamp01(build * 5f);
				CamPointToMove.position = Vector3.Lerp(CamPointToMove.position, posGo, lerp);
				CamPointToMove.rotation = Quaternion.Slerp(CamPointToMove.rotation, Quaternion.LookRotation(Quaternion.Euler(Vector3.up * 360 * (AnimationCurve.EaseInOut(0, 0, 1, 1).Evaluate(build))) * Vector3.forward), lerp);
				yield return null;
			}
			// Starts the wheel, the fight loop and the panels, then tags both the Monkey and the
			// boss AutoAimable after 3 seconds.
			WheelOut = true;
			StartCoroutine(FightRoutine());
			StartCoroutine(PreparePanels());
			yield return new WaitForSeconds(3);
			AnarCam.instance.specialShortCutsceneProgress = 1;
			Monkey.tag = "AutoAimable";
			tag = "AutoAimable";
			yield return null;
		}
	}
	/// <summary>
	/// Uses a fixed array of four lowered positions while looping over Panels.Length, so exactly
	/// four panels are expected. They rise over about 0.67 seconds with LerpUnclamped, so the curve
	/// may overshoot.
	/// </summary>
	IEnumerator PreparePanels() {
		Vector3[] downPanelPos = new Vector3[4];
		for(int i = 0; i < downPanelPos.Length; i++) {
			downPanelPos[i] = Panels[i].localPosition;
		}
		Sound.Manager.DoorOpen.Play();
		float getup = 0;
		while(getup < 1) {
			getup = Mathf.Min(1, getup + Time.deltaTime * 1.5f);
			for(int i = 0; i < Panels.Length; i++) {
				Panels[i].localPosition = Vector3.LerpUnclamped(downPanelPos[i], originalPanelPos[i], PanelYCurve.Evaluate(getup));
			}
			yield return null;
		}
		// Second stage, one second long: door sounds play at the start and at 0.3. Panels 0 and 1
		// swing up to 70 degrees over the first 0.7, and panels 2 and 3 swing up to 50 degrees
		// over the last 0.7; odd-indexed panels swing the other way.
		getup = 0;
		while(getup < 1) {
			float prevGetup = getup;
			getup = Mathf.Min(1, getup + Time.deltaTime * 1f);
			if((prevGetup == 0) || ((prevGetup < 0.3f) && (getup >= 0.3f))) {
				Sound.Manager.DoorClose.Play();
			}
			float eval1 = Mathf.Clamp01(getup / 0.7f);
			for(int i = 0; i < 2; i++) {
				Panels[i].localRotation = Quaternion.Euler(new Vector3(270f + PanelRotCurve.Evaluate(eval1) * (i % 2 == 1 ? -1 : 1) * 70, 90, 0));
			}
			float eval2 = Mathf.Clamp01((getup - 0.3f) / 0.7f);
			for(int i = 2; i < 4; i++) {
				Panels[i].localRotation = Quaternion.Euler(new Vector3(270f + PanelRotCurve.Evaluate(eval2) * (i % 2 == 1 ? -1 : 1) * 50, 90, 0));
			}
			yield return null;
		}
		yield return null;
	}
	//Fast Skip Intro
	public void FastSkipIntro() {
		StopCoroutine(FightIntro());
		PlayerController.instance.canControl = true;
		Image Fade = GameObject.Find("WhiteScreen").GetComponent<Image>();
		Fade.color = new Color(0f, 0f, 0, 0);
		Fade.enabled = false;
		Transform monkey = null;
		for(int i = 0; i < DallesContainer.childCount; i++) {
			Transform dalle = DallesContainer.GetChild(i);
			dalle.localPosition = new Vector3(dalle.localPosition.x, -0.7f, dalle.localPosition.z);
		}
		for(int i = 0; i < PlayerController.riotersActive.Count; i++) {
			PlayerController.riotersActive[i].transform.position = transform.position - Vector3.forward * 15;
			PlayerController.riotersActive[i].GetComponent<NavMeshAgent>().enabled = true;
			PlayerController.riotersActive[i].GetComponent<NavMeshAgent>().updatePosition = true;
			if(PlayerController.riotersActive[i].GetComponent<CuteRioter>().Monkey) {
				monkey = PlayerController.riotersActive[i].transform;
				monkey.parent = ChairPivot;
				monkey.localPosition = -Vector3.up * 20;
				monkey.gameObject.SetActive(false);
			}
		}
		// Assumes a Monkey rioter was found in the loop above.
		PlayerController.riotersActive.Remove(monkey.GetComponent<CuteCharacters>());
		SofaUnlock.Play();
		Music.Manager.PlayAlert();
		Phase = TennisBossPhase.Intro;
		ConstructionThrone = 1;
		Graph.position = Vector3.Lerp(ThroneTargetPos.position, OriginalThronePosition, ConstructionThrone);
		Vector3 RemainderVec = (ThroneTargetPos.position - OriginalThronePosition);
		HeadScaler.position = Vector3.Lerp(OriginalThronePosition - Vector3.up * 5, OriginalMaskPosition, ConstructionThrone) + RemainderVec * (1 - ConstructionThrone);
		// The WheelOut check keeps FightRoutine and PreparePanels from starting twice.
		if(!WheelOut) {
			WheelOut = true;
			StartCoroutine(FightRoutine());
			StartCoroutine(PreparePanels());
		}
		AnarCam.instance.specialShortCutsceneProgress = 1;
		Monkey.tag = "AutoAimable";
		tag = "AutoAimable";
		Monkey.gameObject.SetActive(true);
	}
	/// <summary>
	/// Runs once per frame until DifficultyLevel reaches 4. It raises the grids once on each entry
	/// into Intro, and respawns the level's arms when no bombs exist and none of them is active.
	/// </summary>
	IEnumerator FightRoutine() {
		bool Alive = true;
		while(Alive) {
			if(DifficultyLevel >= 4) {
				yield break;
			}
			if(Phase == TennisBossPhase.Intro && !GridsRaisedForThisStage) {
				GridsRaisedForThisStage = true;
				StartCoroutine(SetupGrids(DifficultyLevel));
			}
			if(Phase != TennisBossPhase.Intro) {
				GridsRaisedForThisStage = false;
			}
			if(Bombs.Count == 0 && DifficultyLevel < 4 && Phase == TennisBossPhase.Intro) {
				int NumberOfArmsActive = 0;
				for(int i = 0; i < NumberOfArmsPerLevel[DifficultyLevel]; i++) {
					if(Arms[i].Active)
						NumberOfArmsActive++;
				}
				//if no arms are active, heal everything to 100%
				if(NumberOfArmsActive == 0) {
					for(int i = 0; i < NumberOfArmsPerLevel[DifficultyLevel]; i++) {
						Arms[i].MakeSpawn();
					}
				}
				Debug_ShowActiveArms = NumberOfArmsActive;
			}
			// Counts attacks across all arms once per pass. These counts are not updated within a
			// pass, but the pass stops at the first arm that starts an attack and then waits 0.5
			// seconds.
			int TotalDoingLaser = 0;
			int TotalDoingSlap = 0;
			int TotalDoingBigSlap = 0;
			for(int i = 0; i < Arms.Length; i++) {
				if(Arms[i].DoingLaserBarrier)
					TotalDoingLaser++;
				if(Arms[i].DoingSimpleSlap)
					TotalDoingSlap++;
				if(Arms[i].DoingWindSlap)
					TotalDoingBigSlap++;
			}
			//ARMS TAKE ACTION
			for(int i = 0; i < Arms.Length; i++) {
				int minlvl = Mathf.Min(3, DifficultyLevel);
				if(Arms[i].Active && !Arms[i].InWater) {
					if(Arms[i].RandomHandAttack(TotalDoingLaser, TotalDoingBigSlap, TotalDoingSlap, MaxSimultaneousWindSlap[minlvl], MaxSimultaneousLaser[minlvl], MaxSimultaneousNormalSlap[minlvl])) {
						yield return new WaitForSeconds(0.5f);
						break;
					}
				}
			}
			yield return null;
		}
	}
	/// <summary>
	/// Twists the eyes, and after 0.9 seconds sends every active arm into the water. All bombs are
	/// destroyed, and one still held but not thrown is first thrown by its carrier. Rotator then
	/// spins 720 degrees over 2 seconds along HardToSmooth.
	/// </summary>
	IEnumerator RotateDamage() {
		StartCoroutine(TwistEyes());
		yield return new WaitForSeconds(0.9f);
		for(int i = 0; i < Arms.Length; i++) {
			if(Arms[i].Active) {
				Arms[i].DamageGoToWater();
			}
		}
		while(Bombs.Count > 0) {
			if(Bombs[0].GetComponent<Props>().carried && !Bombs[0].GetComponent<Props>().thrown) {
				Bombs[0].GetComponent<Props>().carrier.GetComponent<CuteRioter>().ThrowProps(Vector3.one, 10);
			}
			Destroy(Bombs[0].gameObject);
			Bombs.RemoveAt(0);
		}
		float rot = 0;
		while(rot < 1) {
			rot = Mathf.Min(1, rot + Time.deltaTime / 2f);
			Rotator.localRotation = Quaternion.Euler(Vector3.up * HardToSmooth.Evaluate(rot) * 720);
			yield return null;
		}
	}
	/// <summary>
	/// Takes the eyes from Update's tracking for one second. The blend stays at 0 until flip
	/// reaches 0.5 and reaches full strength at 0.55, while the X angle follows flip × HardToSmooth
	/// × 360.
	/// </summary>
	IEnumerator TwistEyes() {
		TwistingEyes = true;
		float flip = 0;
		while(flip < 1) {
			flip = Mathf.Min(1, flip + Time.deltaTime);
			float lerp = Mathf.Clamp01((flip - 0.5f) * 20);
			LEye.localRotation = Quaternion.Slerp(LEye.localRotation, Quaternion.Euler(new Vector3(flip * HardToSmooth.Evaluate(flip) * 360, -90, 0)), lerp);
			REye.localRotation = Quaternion.Slerp(REye.localRotation, Quaternion.Euler(new Vector3(flip * HardToSmooth.Evaluate(flip) * 360, -90, 0)), lerp);
			yield return null;
		}
		TwistingEyes = false;
	}
	/// <summary>
	/// The jump direction runs from the arena centre to the Monkey, flattened and turned by a
	/// random ±40 degrees. The target lies 10 units past the centre on the opposite side: a Monkey
	/// at centre + (5,0,0) with no turn lands at centre + (-10,0,0). The Monkey stays untagged
	/// during the 0.8 second hop, which peaks 3 units up while child 0 flips once around X.
	/// </summary>
	IEnumerator JumpMonkey() {
		Sound.Manager.Whoosh.Play();
		Sound.Manager.MonkeyDamage.Play();
		Monkey.tag = "Untagged";
		MonkeyJumping = true;
		Vector3 MonkeyPos = Monkey.position;
		Vector3 VecToCenter = MonkeyPos - ArenaCenter.position;
		VecToCenter = Quaternion.Euler(Vector3.up * Random.Range(-40f, 40f)) * new Vector3(VecToCenter.x, 0, VecToCenter.z).normalized;
		Vector3 VecTarget = new Vector3(ArenaCenter.position.x, MonkeyPos.y, ArenaCenter.position.z) - VecToCenter * 10f;
		float jump = 0;
		while(jump < 1) {
			jump = Mathf.Min(1, jump + Time.deltaTime / 0.8f);
			Monkey.position = Vector3.Lerp(MonkeyPos, VecTarget, jump) + Vector3.up * 3f * Mathf.Sin(Mathf.PI * jump);
			Monkey.GetChild(0).localRotation = Quaternion.Euler(Vector3.right * 360f * jump);
			yield return null;
		}
		Monkey.tag = "AutoAimable";
		MonkeyJumping = false;
	}
}
