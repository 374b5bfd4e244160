/*
 * Drives the main game camera and a HUD drawn by a separate HUD camera: level intro flights, short
 * scripted cutscenes with a hold-to-skip bar, orbit and zoom around the crowd, shake, the minimap,
 * aim-lock markers, objective notifications, task panels, and the head-unlock and game-over
 * effects. Awake and Start wire scene objects, build a pool of shock waves, create the minimap
 * icons and measure the map bounds. Each Update runs the HUD and aim logic, then calls
 * UpdateCamera. UpdateCamera places the camera from AngleCameraX, AngleCameraY and the smoothed
 * crowd centre, and the intro, shake, arena and cutscene code then override or offset that pose.
 * Objectives enter through AddTask, which grows several index-aligned lists and merges tasks by
 * type; InitTasks lays out the panels once the HUD shows, and HideObjectif counts objectives down.
 * Other scripts reach the component through the static instance field, which Awake sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Most scene references below are public but hidden from the Inspector, so they are still
/// serialized and must be assigned on the prefab; Awake and Start dereference many of them
/// directly.
/// </summary>
public class AnarCam : MonoBehaviour {
    [Header("Customise colors and icons of objectives")]
	public TaskColor[] taskcolors;

    [Header("Slide this to preview the intro cutscene [repair]")]
	[Range(0,1)]
	public float CutscenePos;
	/// <summary>
	/// Orbit angle as a fraction of a full turn: UpdateCamera multiplies it by 360 to get the yaw,
	/// so 0.25 is 90 degrees. Rotation input wraps it back into 0..1.
	/// </summary>
	[Range(0,1)] public float AngleCameraX;
	/// <summary>
	/// Zoom level in 0..1, changed through Zoom. It scales the camera offset through YangleCurve,
	/// values below 0.35 count as close combat for InFightTimer, and 0.6 is the value restored
	/// after intros and cutscenes.
	/// </summary>
	[Range(0,1)] public float AngleCameraY;
	[Header("Meshes for background buildings [normal/cut]")]
	
	public List<Mesh> BuildingsUncut;
	public List<Mesh> BuildingsCut;
	/// <summary>
	/// Static, so its value carries over into the next scene load; Awake consumes it (resets it to
	/// false) and turns it into PlayFirstLevelIntro for the loaded level.
	/// </summary>
	public static bool ComeFromFirstLevel;
	[HideInInspector]
	public Image WhiteFadeImage;
	[HideInInspector]
	public Sprite spriteLockTarget;
	[HideInInspector]
	public Sprite spriteLockTargetExplosive;
	[HideInInspector]
	public Color colorLockNormal;
	[HideInInspector]
	public Color colorLockShadowNormal;
	[HideInInspector]
	public Color colorLockExplosive;
	[HideInInspector]
	public Color colorLockShadowExplosive;
	[HideInInspector]
	public Renderer MinimapFocus;

	[HideInInspector]
	public Shader DissolveShader;
	[HideInInspector]
	public Texture HalfTone;
	[HideInInspector]
	public Material MatMiniBuildings;
	[HideInInspector]
	public Vector3 CameraCrowdVector;
	[HideInInspector]
	public Vector3 LowCameraCrowdVector;
	[HideInInspector]
	public Camera MiniMapCamera;
	[HideInInspector]
	public AnimationCurve UnlockDramaticCurve;
	[HideInInspector]
	public AnimationCurve ObjectifSignCurve;
	[HideInInspector]
	public AnimationCurve LockTargetCurve;
	[HideInInspector]
	public AnimationCurve bigcircle;
	[HideInInspector]
	public AnimationCurve HideHUDCurve;
	[HideInInspector]
	public AnimationCurve CutsceneCurve;
	[HideInInspector]
	public AnimationCurve YangleCurve;
	[HideInInspector]
	public AnimationCurve YangleVectorCurve;
	[HideInInspector]
	public AnimationCurve CutsceneZoomPos;
	[HideInInspector]
	public AnimationCurve EntranceCurve;
	[HideInInspector]
	public AnimationCurve VolumeCurve;
	[HideInInspector]
	public AnimationCurve ShineCurve;
	[HideInInspector]
	public AnimationCurve SlideShineCurve;
	[HideInInspector]
	public AnimationCurve BounceTaskCurve;
	[HideInInspector]
	public AnimationCurve ObjectifPopCurve;
	[HideInInspector]
	public AnimationCurve IconReduceCurve;
	[HideInInspector]
	public AnimationCurve MinimapReduceCurve;
	[HideInInspector]
	public AnimationCurve SplatDeathYCurve;
	[HideInInspector]
	public AnimationCurve SplatDeathZCurve;
	[HideInInspector]
	public Gradient UnlockRayGradient;
	[HideInInspector]
	public Gradient ObjectifShineGradient;
	[HideInInspector]
	public Transform MinimapIcon_Rioter;
	[HideInInspector]
	public Transform MinimapIcon_Objectif;
	[HideInInspector]
	public Transform MinimapIcon_Building;
	[HideInInspector]
	public Transform MinimapGround;
	[HideInInspector]
	public Transform MinimapIcon_RoadDroite;
	[HideInInspector]
	public Transform MinimapIcon_RoadVirage;
	[HideInInspector]
	public Transform MinimapIcon_RoadIntersection;
	[HideInInspector]
	public Transform MinimapIcon_RoadCarrefour;
	[HideInInspector]
	public Transform HeadUnlock;
	[HideInInspector]
	public Transform CinematicMode;
	[HideInInspector]
	public Transform ObjectifIconRef;
	[HideInInspector]
	public Transform TaskReference;
	[HideInInspector]
	public Transform MinimapCrowd;
	[HideInInspector]
	public Transform Title;
	[HideInInspector]
	public Transform SubTitle;
	[HideInInspector]
	public Transform Cadre;
	[HideInInspector]
	public Transform ShockWaveOriginal;
	public Sprite SpriteMinimapCircle;

	[HideInInspector]
	public Script_ScoreDisplayer scoreDisplayer;
	[HideInInspector]
	public LayerMask buildingLayer;
	[HideInInspector]
	public SpriteRenderer MinimapBackBlack;
	[HideInInspector]
	public SpriteRenderer MinimapRedOutline;
	[HideInInspector]
	public Image[] InterfacePanelFrames;
	[HideInInspector]
	public Text InterfacePanelDesc;
	[HideInInspector]
	public Text[] InterfacePanelTexts;
	[HideInInspector]
	public RectTransform InterfacePanelButton;
	[HideInInspector]
	public GameObject Panel_InterfacePresenceSetting;

	internal bool MonkeyInCrowd = false;
	internal bool MonkeyShouldBeInCrowd = false;

	internal bool CanUpdateDevices = true;
	/// <summary>
	/// -1 means no short cutscene. 0 flies to the first point, 1 plays the point, 2 returns to
	/// gameplay and 3 crosses to the next point; ShortCutscenesManage advances it.
	/// </summary>
	internal int specialShortCutsceneMode = -1;
	/// <summary>
	/// Objects hidden on earlier HideBuildingsInSight passes, kept so they can be restored once
	/// they leave the line of sight.
	/// </summary>
	internal List<Transform> prevhiddenthings = new List<Transform>();
	internal List<Transform> prevhiddentrees= new List<Transform>();
	internal List<Transform> prevhiddenbg= new List<Transform>();
	internal Bloom bloom;

	/// <summary>
	/// Stays at 1 when idle. Setting it to 0 replays the minimap ring focus animation, which
	/// UpdateTaskDisplay brings back to 1 over about 0.67 s of unscaled time.
	/// </summary>
	internal float FocusMinimap = 1;
	internal float CameraRotateSpeed = 0.4f;
	internal float CameraZoomSpeed = 1.2f;
	/// <summary>
	/// 1 during normal play. A value below 1 marks game over, which blocks crowd re-centring and
	/// orbit input and restricts zoom, and GameOver turns it into desaturation.
	/// </summary>
	internal float gameoversaturation = 1;

	/// <summary>
	/// Alpha of the inner lock ring. When it is exactly 1 the outer lock spins at 150 degrees per
	/// second and the inner ring counter-rotates; below 1 the outer lock spins at 20.
	/// </summary>
	internal float AimLockLife = 0.5f;
	/// <summary>
	/// When it is not -1, UpdateCamera overwrites AngleCameraX with this value modulo 1 every
	/// frame, which freezes the orbit angle.
	/// </summary>
	internal float ForcedCameraYAngle = -1;
	/// <summary>
	/// A positive radius keeps the camera's horizontal position within this distance of
	/// ArenaContraintCenter; -1 or 0 turns the clamp off.
	/// </summary>
	internal float ArenaConstraintRadius = -1;
	internal bool ComeFromFirstLevelDebugger = false;
	internal Vector3 ArenaContraintCenter = Vector3.zero;

	internal bool WinAnimationPlayed = false;
	internal bool cangotonextlvl = false;
	/// <summary>
	/// Objective groups, one per task type except LandMark, which always gets its own; InitTasks
	/// sorts them by Order and gives each one a HUD panel.
	/// </summary>
	internal List<Task> tasks = new List<Task>();
	internal Camera mycam;
	internal Camera hudcam;

	internal bool ShowHUD;
	internal bool GameOverDone = false;
	internal bool InterfacePanelEnabled = false;
	internal bool SkipCutscene = false;
	private CutSceneTrigger.CutsceneSkippableMode skipmodecurrentscene = CutSceneTrigger.CutsceneSkippableMode.SkippableHold;

	private bool Tasks_Reminder = false;
	internal bool IntroDone = false;
	private bool Tasks_Ready = false;
	private bool UnlockingHead = false;

	internal int Total_Rioter;
	internal int Total_Cops;
	internal int ForScore_CopsDown = 0;
	internal int ForScore_RiotersAlive = 0;
	/// <summary>
	/// 0 by default. The value 2 shows the HUD only while the info key is held, replaces the lock
	/// sprite with the arc line and hides objective notifications. Start reads the saved setting
	/// only when the saved Tokyo_2 value is exactly 1.
	/// </summary>
	internal int InterfacePresenceSettings = 0;

	/// <summary>
	/// Held at 2 while AngleCameraY is below 0.35 and counts down by 1 per second otherwise, so it
	/// stays above zero for two seconds after leaving close zoom.
	/// </summary>
	internal float InFightTimer = 0;
	internal float AngleIntro = 0;
	internal float scoreCamRecenter = 0;
	internal float EasyShake = 0;
	internal float ForScore_TimePlayed = 0;
	/// <summary>
	/// 0 shows the small corner minimap and 1 the full centred map; it moves at 4 per second while
	/// the info key is held or released.
	/// </summary>
	internal float minimapfullview = 0;

	internal float specialShortCutsceneProgress = 0;
	internal float eventmodeAutoReset = 0;
	internal float WhiteCamFade = 0;
	internal Vector3 CameraCrowdCenter;
	private Transform SkipBar;
	private Image Skip_BackBar;
	private Image Skip_FillBar;
	internal Transform LastDeadRioter = null;
	internal Transform PointLookAtWhenAutoAim = null;
	internal Transform[] CinematicPoints;
	public Text Skip_TextFull;
	public Text Skip_TextVoid;
	internal int RiotersSavedFromLava = 0;
	/// <summary>
	/// FillSkip is the hold-to-skip fill in 0..1 and FillVelocity its signed rate per second;
	/// SkipBarShow drives the bar's pop-in scale.
	/// </summary>
	private float FillVelocity = 0;
	private float FillSkip = 0;
	private float SkipBarShow = 0;
	public AnimationCurve HideSkipCurve;
	private bool HideAllTasks = false;
	public float ShadowDisMin;
	public float ShadowDisMax = 10;
	internal string LevelTitle;
	internal string LevelDescription;
	internal bool DelayObjectiveEnabled = true;
	internal bool PropTrailTest = false;
	private int animalequipped = 0;
	private bool CaterPillarEquipped = false;
	private RectTransform PanelRect;

	private Color IntPan_FrameOn;
	private Color IntPan_FrameOff;
	private Color IntPan_FrameOutOn;
	private Color IntPan_FrameOutOff;
	private Color IntPan_TextOn;
	private Color IntPan_TextOff;
	[HideInInspector]
	public Transform MinimapInstruction;
	public Text TutoMinimapText;
	public Text TutoMinimapTextPC;
	internal bool HasSeenMinimap = false;
	private bool CheckMinimapUsage = false;
	private float blinkMinimapTuto = 0;
	public Image TutoMinimapFrame;

	private bool NoShadowUpdateDuringIntro = false;
	private float ManualZoomTimer = 0;
	internal float IntenseShake;
	public bool UseCustomCameraAngle;
	[ConditionalHide("UseCustomCameraAngle", true)]
	public Vector3 CustomCamAngle;
	public bool UseCustomOffset;
	[ConditionalHide("UseCustomOffset", true)]
	public Vector3 CustomCamOffset;
	bool CreditsLevel;
	public Text[] HelperTexts;
	public string[] HelperKeys;

	TimeScoreRef refTime;
	public AnimationCurve HeadUnlockRotateCurve;
	private float UnlockHeadStarSpeed;
	private bool FreezeTimeDuringCutscene = false;

	public ParticleSystem ParticleFeedbackMeleeComputer;

	public Sprite SprCircleTargetBlank;

	private int LevelTitleAnimState;
	private float AngleCameraXAdd;
	private float AngleCameraYAdd;
	private float CameraShake;
	private float LockTargetPop;
	private float minimaphudposshow;
	private float fullcirclesize;
	private float checkobjective;
	private float focusminimapdelay;
	private float state;
	private float EntrancePos;
	private float shakeprogress;
	private GameObject InstantiatedScoreDisplay;
	private Rect Minimap_BaseRect;
	private Material minimapRoadMat;
	private Material minimapRioter;
	private Material BlackFadeMat;
	private SpriteRenderer cadresprite;
	private Transform gameover_circle;
	private Transform headunlockpivot;
	private Transform LockTarget;
	private Transform LockSubTarget;
	private Transform MinimapCam;
	private Transform HudCam;
	private Transform WinBlackFade;
	private Transform LockTargetContainer;
	private Vector3 mapcenter;
	private Color colcadre;
	private Color colsubtitle;
	private AnimationCurve EasyCurve;
	/// <summary>
	/// HudPosShow runs from -0.2 (HUD fully shown) to this maximum (fully hidden); UpdateMiniMap
	/// normalises it over that span of 1.4.
	/// </summary>
	private const float HudPosShowMax = 1.2f;
	private float HudPosShow = 1.2f;
	private float prevfullview = -100;
	/// <summary>
	/// Delay between the HUD first showing and the first task panel appearing, counted down at 3
	/// per unscaled second, so about 0.43 s.
	/// </summary>
	private float delayTaskAppear = 1.3f;
	private float IntroDelay = 1;
	private bool MinimapEnabledInThisLevel = true;
	private bool MustGetTaskFont = true;
	/// <summary>
	/// objectifs, objectifs_icons, objectifrefs, ObjectifNotif, ObjectifObjRef and ObjectifScale
	/// grow together in AddTask, so one index names the same objective in each list. Entries are
	/// set to null rather than removed, which keeps that alignment.
	/// </summary>
	private List<GameObject> objectifs = new List<GameObject>();
	private List<GameObject> objectifrefs = new List<GameObject>();
	private List<GameObject> ObjectifObjRef = new List<GameObject>();
	private List<Transform> ObjectifNotif = new List<Transform>();
	private List<Transform> objectifs_icons = new List<Transform>();
	private List<Transform> specialCutscenePoints = new List<Transform>();
	private List<float> ObjectifScale = new List<float>();

    public static AnarCam instance = null;
	#region MAP ELEMENTS
	/// <summary>
	/// World-space bounds of the minimap content. They start inverted so the first Max or Min call
	/// replaces them; if nothing is found they stay at ±999, which puts the map centre at the
	/// origin and makes the full-view size very large.
	/// </summary>
	private float map_minx = 999;
	private float map_miny = 999;
	private float map_maxx = -999;
	private float map_maxy = -999;
	#endregion


	/// <summary>
	/// Runs before the Start methods of objects loaded with the scene. It reads settings, builds
	/// the shock-wave pool and per-instance materials, sets level flags, prepares the first-level
	/// intro, then builds the minimap through InitMapElements. It also sets instance for other
	/// scripts.
	/// </summary>
	void Awake()
	{
		// A saved value of 0 keeps the natural direction (1); any other value inverts horizontal
		// orbit input (-1), which Rotate multiplies in.
		invertXAxis = SaveLoad.GetInt("Settings_InvertCam", 0) == 0 ? 1 : -1;
		MinimapInstruction.localScale = Vector3.zero;
		transform.GetChild(0).localScale = Vector3.one;
		transform.GetChild (1).gameObject.SetActive (true);
		// A separate copy of the splat material, so the _step1 changes made by WindowSplatRoutine
		// stay on this renderer.
		WindowSplatMat = Instantiate(WindowSplat.material) as Material;
		WindowSplat.material = WindowSplatMat;
		WindowSplatMat.SetFloat("_step1", 0);
		HudCam = transform.FindChild("HudCamera");
		gameover_circle = HudCam.FindChild("CanvasMainUI").FindChild("GameOverCircle");

		instance = this;

		transform.GetChild (0).localScale = Vector3.one;

		// The monkey joins the crowd on Anarland levels once it has been saved, except on the
		// second boss phase.
		if (Application.loadedLevelName.Contains("Anarland") && SaveLoad.GetInt("MonkeySaved", -1) == 1 && Application.loadedLevelName != "LevelAnarlandBoss_Phase2") MonkeyShouldBeInCrowd = true;

        // Per-level switches: the credits level hides the HUD, the dark Anarland level keeps the
        // shadow distance fixed during its intro, and the listed boss levels turn the minimap off.
        switch(Application.loadedLevelName)
        {
            case "LevelCredits":
                CreditsLevel = true;
                break;
            case "LevelAnarland04Dark":
                NoShadowUpdateDuringIntro = true;
                break;
            case "LevelMiamiBoss":
                MinimapEnabledInThisLevel = false;
                break;
            case "LevelAnarlandBoss_Phase2":
                MinimapEnabledInThisLevel = false;
                break;
            case "LevelAnarlandBoss_Phase1":
                MinimapEnabledInThisLevel = false;
                break;
            case "LevelAnarlandBoss_Mansion":
                MinimapEnabledInThisLevel = false;
                break;
        }

		// Shock-wave pool of maxnbshockwave slots. Slot 0 reuses the scene object; the others are
		// clones under the same parent at the same sibling index. Each slot gets its own material
		// through Renderer.material.
		shock_transform = new Transform[maxnbshockwave];
		shock_available = new bool[maxnbshockwave];
		shock_render = new Renderer[maxnbshockwave];
		shock_mat = new Material[maxnbshockwave];

		for (int j = 0; j < maxnbshockwave; j++)
		{
			if (j == 0)
				shock_transform[j] = ShockWaveOriginal;
			else {
				shock_transform[j] = Instantiate(ShockWaveOriginal) as Transform;
				shock_transform[j].SetParent(ShockWaveOriginal.parent, false);
				shock_transform[j].SetSiblingIndex(ShockWaveOriginal.GetSiblingIndex());
			}
			shock_available[j] = true;
			shock_render[j] = shock_transform[j].GetComponent<Renderer>();
			shock_mat[j] = shock_render[j].material;
		}

		// Fills CinematicPoints, which ReadIntroCutscene indexes from the first camera update on.
		Specific_Awake ();

		if (!Glossary.Initialized) Glossary.Initialize ();
		if (ComeFromFirstLevelDebugger) ComeFromFirstLevel = true;
		// Hides the template task panel's frame, text and first pip. InitTasks clones this
		// template, and UpdateTaskDisplay turns the parts back on as each task appears. The frame
		// color read here becomes the resting dark color of every panel.
		TaskReference.GetChild (0).GetComponent<Image> ().enabled = false;
		TaskBlackColor = TaskReference.GetChild (0).GetComponent<Image>().color;
		TaskReference.GetChild (1).GetComponent<Text> ().enabled = false;
		TaskReference.GetChild (2).localScale = Vector3.zero;

		// First-level intro: the flag is consumed so later loads play normally, and the scripted
		// objects are looked up by name. The ground piece is lowered 3 units and the first rioter
		// pushed back 4 units; FirstLevelIntro animates both from there.
		if (ComeFromFirstLevel) {
			ComeFromFirstLevel = false;
			PlayFirstLevelIntro = true;
			PointHelicoIntro = GameObject.Find ("CamIntroHelico").transform;
			PointTractZoom = GameObject.Find ("CamIntroTract").transform;
			PointTractStreet = GameObject.Find ("CamIntroStreet").transform;
			CageRioterHelico = GameObject.Find ("CageCutscene").transform;
			Tract = CageRioterHelico.FindChild ("Tract");
			TractGround = GameObject.Find ("TractGround").transform;
			GroundTractPos = TractGround.position;
			GroundTractRot = TractGround.rotation.eulerAngles;
			TractGround.position -= Vector3.up * 3;
			GameObject.Find ("FirstRioterEver").transform.position -= Vector3.forward * 4;
			foreach (GameObject o in GameObjectsHideCutsceneHelicoTokyo1)
				o.SetActive (false);

			// Four line renderers join each helicopter point to its gyro point, and
			// FirstLevelIntro refreshes both ends every frame. They take the first gyro's material
			// before that gyro is switched to the second gyro's material.
			helicoLines = new LineRenderer[4];
			for (int n = 0; n < 4; n++) {
				helicoIntroFirst [n] = GameObject.Find ("Helico_Intro_" + (n + 1)).transform;
				gyroIntroFirst [n] = GameObject.Find ("Gyro_Intro_" + (n + 1)).transform;
			}
			for (int l = 0; l < helicoLines.Length; l++) {
				GameObject v = new GameObject ();
				helicoLines [l] = v.AddComponent<LineRenderer> ();
				helicoLines [l].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				helicoLines [l].material = gyroIntroFirst [0].GetComponent<Renderer> ().material;
				helicoLines [l].SetWidth (0.1f, 0.1f);
			}
			gyroIntroFirst [0].GetComponent<Renderer> ().material = gyroIntroFirst [1].GetComponent<Renderer> ().material;
		}
		else
			Destroy (GameObject.Find ("CageCutscene"));
		bloom = GetComponent<Bloom> ();
		InitMapElements ();
		// HelperTexts and HelperKeys are paired by index; each text gets the localized string and
		// font for its key, so HelperKeys needs at least as many entries as HelperTexts.
		for (int i = 0; i < HelperTexts.Length; i++)
			Glossary.GetWithFont (HelperKeys [i], HelperTexts [i]);
	} 
	/// <summary>
	/// Runs after Awake. It detaches the minimap camera and crowd marker, looks up the skip bar,
	/// lock markers, damage quad, black fade and head-unlock parts, and gives each animated HUD
	/// renderer its own material copy. It finishes by detaching the HUD camera and setting the lock
	/// marker to neutral.
	/// </summary>
	void Start () 
	{
		GameObject camPoints = GameObject.Find("CamPoints");
		if (camPoints)
		{
			refTime = camPoints.GetComponent<TimeScoreRef>();
		}
		if (Application.loadedLevelName == "LevelCredits")
		{
			CanChangeZoom = false;
		}
		// Counts saved heads over every enum value except the last, leaving out the monkey. A head
		// with no saved value counts as owned (default 1). Exactly one head sends the one-head
		// stat and records whether the caterpillar head is saved as 1.
		int nbanimal = System.Enum.GetNames(typeof(AnimalList)).Length;
		//Skip_Cutscene
		Glossary.GetWithFont("UI_Skip", Skip_TextFull);
		Glossary.GetWithFont("UI_Skip", Skip_TextVoid);
		Glossary.GetWithFont("UI_MinimapHelp_XBOX", TutoMinimapText);
		for (int j = 0; j < nbanimal - 1; j++)
            if (SaveLoad.GetInt ("Head_" + j, 1) == 1 && j != (int)AnimalList.Monkey)
				animalequipped ++;
		if (animalequipped == 1)
		{
			AchievementsSystem.SendStat (AchievementsSystem.Achievement.ONE_HEAD);
			if (SaveLoad.GetInt ("Head_" + (int)AnimalList.CaterPillar, -1) == 1)
				CaterPillarEquipped = true;
		}
		// Parented to the game manager rather than to this camera; UpdateMiniMap sets the world
		// position and rotation of both objects itself every frame.
		MinimapCam.parent = ManagerGame.instance.transform;
		MiniMapCamera = MinimapCam.GetChild (0).GetComponent<Camera> ();
		MiniMapCamera.enabled = false;
		Minimap_BaseRect = MiniMapCamera.rect;
		MinimapCrowd.parent = ManagerGame.instance.transform;
		// Shared 0-to-1 ease used by the minimap ring and task panel motions.
		EasyCurve = AnimationCurve.EaseInOut (0, 0, 1, 1);
		MinimapCrowd.transform.localScale = Vector3.one * 10;
		SkipBar = CinematicMode.parent.FindChild ("SkipBar");
		Skip_BackBar = SkipBar.FindChild ("VoidText").GetComponent<Image> ();
		Skip_FillBar = SkipBar.FindChild ("FillText").GetComponent<Image> ();
		Skip_TextFull = Skip_FillBar.transform.GetChild (0).GetComponent<Text> ();
		Skip_TextVoid = Skip_BackBar.transform.GetChild (0).GetComponent<Text> ();
		Specific_Start ();
		// The aim line has 10 points, all at the origin until Update draws the arc in interface
		// mode 2.
		lineAim = GetComponent<LineRenderer> ();
		lineAim.SetVertexCount (10);
		for (int i = 0; i < 10; i++)
			lineAim.SetPosition (i, Vector3.zero);
		lineAim.useWorldSpace = true;

		// The interface setting is applied only when the saved Tokyo_2 value equals 1; any other
		// value leaves InterfacePresenceSettings at 0.
		if (SaveLoad.GetInt("Tokyo_2", 1337) == 1)
			InterfacePresenceSettings = SaveLoad.GetInt ("Settings_Interface", 0);

		MainMenu.UpdateCameraGraphics (gameObject, false);
		Sound.Manager.UpdateSoundVolume ();
        if (Application.loadedLevelName == "LevelTokyoIntroLevel") Intro_Skippable = false;

		// Creates the fade-transition prefab from Resources when FadeTransitionScript.ToUse is
		// still null.
		if (FadeTransitionScript.ToUse == null)
			Instantiate(Resources.Load("Prefabs/Divers/FadeTransition", typeof(GameObject)));

		// Hides every Image and Text directly under CartLife, plus the Images one level below its
		// TimerLoad child. GameObject.Find must locate CartLife in the scene.
		GameObject cartLife = GameObject.Find("CartLife");
		for (int s = 0; s < cartLife.transform.childCount; s++)
		{
			if (cartLife.transform.GetChild(s).GetComponent<Image>()) cartLife.transform.GetChild(s).GetComponent<Image>().enabled = false;
			if (cartLife.transform.GetChild(s).GetComponent<Text>()) cartLife.transform.GetChild(s).GetComponent<Text>().enabled = false;
			if (cartLife.transform.GetChild(s).name == "TimerLoad")
			{
				for (int s2 = 0; s2 < cartLife.transform.GetChild(s).childCount; s2++)
				{
					if (cartLife.transform.GetChild(s).GetChild(s2).GetComponent<Image>()) cartLife.transform.GetChild(s).GetChild(s2).GetComponent<Image>().enabled = false;
				}
			}
		}

		// Copy of the ring material, so UpdateTaskDisplay can animate _Size and _Weight on this
		// renderer alone.
		Mat_RingFocus = Instantiate(MinimapFocus.material)as Material;
		MinimapFocus.material = Mat_RingFocus;


		// Default zoom and intro position for every level; the intro code moves CutscenePos to 1
		// when the intro ends.
		AngleCameraY = 0.6f; 
		CutscenePos = 0;
		
		// Starts the smoothed crowd target at the current centre so SmoothDamp does not pull the
		// camera toward the origin on the first frames.
		CrowdCenterTarget = CameraCrowdCenter;

		// Damage quad, game-over circle, head icon, god rays and black fade each get a material
		// copy, because later code sets their colors and floats every frame.
		Transform Dmg = HudCam.FindChild("DamageQuad");
		DamageQuadMat = Instantiate(Dmg.GetComponent<Renderer>().material);
		Dmg.GetComponent<Renderer>().material = DamageQuadMat;
		GameOverCircleMat = Instantiate(gameover_circle.GetComponent<Image>().material) as Material;
		gameover_circle.GetComponent<Image>().material = GameOverCircleMat;
		WinBlackFade = HudCam.FindChild("BlackFade");
		LockTargetContainer =  HudCam.FindChild("HUD_LockContainer");
		LockTarget = LockTargetContainer.FindChild("HUD_LockTarget"); 
		LockSubTarget = LockTarget.GetChild(1);
		spriteRendererLockLT = LockTargetContainer.FindChild("HUD_TriggerExplosive").GetComponent<SpriteRenderer>();
		spriteRendererLockLT.transform.GetChild(0).GetComponent<SpriteRenderer>().color = colorLockExplosive;
		InputSpriteExplosives = LockTargetContainer.FindChild("InputSprite").gameObject;
		InputSpriteExplosives.transform.GetChild(1).GetComponent<SpriteRenderer>().color = colorLockExplosive;
		InputSpriteExplosives.transform.GetChild(0).GetChild(0).GetComponent<Text>().color = colorLockExplosive;
		InputSpriteExplosives.SetActive(false);
		spriteRendererLockTarget = LockTarget.GetComponent<SpriteRenderer>();
		spriteRendererLockTarget.enabled = true;
		spriteRendererLockTargetShadow = LockTarget.GetChild(0).GetComponent<SpriteRenderer>();
		spriteRendererLockTargetShadow.enabled = true;
		spriteRendererLockSubTarget = LockSubTarget.GetComponent<SpriteRenderer>();
		spriteRendererLockSubTarget.enabled = true;
		spriteRendererLockSubTargetShadow = LockSubTarget.GetChild(0).GetComponent<SpriteRenderer>();
		spriteRendererLockSubTargetShadow.enabled = true;
        HeadUnlock = HudCam.FindChild("HeadUnlock");
		unlockstar = HeadUnlock.FindChild("Star");
		unlockrays = HeadUnlock.FindChild("GodRays");
		unlockname = HeadUnlock.FindChild("name");
		unlocknewanimal = HeadUnlock.FindChild("newanimal");
		headunlockpivot = HeadUnlock.FindChild("HeadPivot");
		unlockicon = HeadUnlock.FindChild("HeadPivot").FindChild("Head");
		unlockheadmat = Instantiate(unlockicon.GetComponent<Renderer>().material)as Material;
		unlockicon.GetComponent<Renderer>().material = unlockheadmat;
		unlockrays.GetComponent<Renderer>().material = Instantiate(unlockrays.GetComponent<Renderer>().material)as Material;
		// The HUD camera is detached and placed at the origin with no rotation. HUD elements are
		// then placed in its own world space through ScreenToWorldPoint, wherever the main camera
		// moves.
		HudCam.parent = null;
		HudCam.position = Vector3.zero;
		HudCam.rotation = Quaternion.Euler(Vector3.zero);
		BlackFadeMat = Instantiate(WinBlackFade.GetComponent<Renderer>().material)as Material;
		WinBlackFade.GetComponent<Renderer>().material = BlackFadeMat;


		hudcam = HudCam.GetComponent<Camera> ();
        // The lock marker stays in its neutral white state until SetLockColor picks a target
        // color.
        SetLockToWhiteNeutral();
	}
	/// <summary>
	/// Builds the minimap once. It adds an icon under every CuteRioter, ground quads and circles
	/// listed on TimeScoreRef, and icons for objects tagged Building, BackgroundBuilding and Road,
	/// growing the map bounds from those pieces. The bounds give mapcenter and fullcirclesize,
	/// which UpdateMiniMap uses for the full view. Finally it parks this camera 60 units above the
	/// centre looking down and renders one frame.
	/// </summary>
	private void InitMapElements()
    {
        mycam = GetComponent<Camera>();
        MinimapCam = transform.FindChild("MinimapCamera");

		CuteRioter[] allrioters = FindObjectsOfType<CuteRioter>();
		for (int r = 0; r < allrioters.Length; r++)  
		{  
			Transform iconrio = Instantiate(MinimapIcon_Rioter) as Transform;
			iconrio.parent = allrioters[r].transform;
			iconrio.localPosition = Vector3.zero;
			iconrio.name = "Minimap_Icon";
			// All rioter icons share one material copy made from the first icon, so a single
			// change to minimapRioter recolors every icon.
			if (minimapRioter == null)
			{
				minimapRioter = Instantiate(iconrio.GetComponent<Renderer>().material) as Material;
				iconrio.GetComponent<Renderer>().material = minimapRioter;
			} else {
				iconrio.GetComponent<Renderer>().material = minimapRioter;
			}

			allrioters[r].GetComponent<CuteCharacters>().myMinimapIcon = iconrio;
		}  
		TimeScoreRef reftimescore = FindObjectOfType<TimeScoreRef>();
		if (reftimescore != null)
        {
            if (reftimescore.MinimapGrounds != null)
            {
                for (int i = 0; i < reftimescore.MinimapGrounds.Length; i++)
                {
                    Transform newground = Instantiate(MinimapGround) as Transform;
                    newground.rotation = Quaternion.LookRotation(-Vector3.up, Vector3.forward);
                    newground.position = new Vector3(reftimescore.MinimapGrounds[i].x, -0.2f, reftimescore.MinimapGrounds[i].y);
                    // Each ground entry gives world x and z in its x and y, and the quad size in z
                    // and w, divided by 13 and scaled by 9.76/10.43; z = 26 gives an x scale of 2
                    // × 0.936 ≈ 1.87. These quads do not widen the map bounds.
                    newground.localScale = new Vector3((reftimescore.MinimapGrounds[i].z / 13.0f) * 9.76f / 10.43f, (reftimescore.MinimapGrounds[i].w / 13.0f) * 9.76f / 10.43f, 1.0f);
                }
            }

            if (reftimescore.MinimapCircles != null)
            {
                for (int i = 0; i < reftimescore.MinimapCircles.Length; i++)
                {
                    Transform newground = Instantiate(MinimapGround) as Transform;
                    newground.GetComponent<SpriteRenderer>().sprite = SpriteMinimapCircle;
                    newground.rotation = Quaternion.LookRotation(-Vector3.up, Vector3.forward);
                    newground.position = new Vector3(reftimescore.MinimapCircles[i].x, -0.2f, reftimescore.MinimapCircles[i].y);
                    // For circles, z is the radius: the sprite is scaled to 1.05 × size, and the
                    // bounds grow by size on every side.
                    float size = reftimescore.MinimapCircles[i].z;
                    newground.localScale = Vector3.one * size * 1.05f;
                    map_maxx = Mathf.Max(map_maxx, newground.position.x + size);
                    map_minx = Mathf.Min(map_minx, newground.position.x - size);
                    map_maxy = Mathf.Max(map_maxy, newground.position.z + size);
                    map_miny = Mathf.Min(map_miny, newground.position.z - size);
                }
            }
        }

		// A single copy of the building icon material, shared by every building icon created
		// below.
		MatMiniBuildings = Instantiate(MatMiniBuildings) as Material;
        // The second Anarland boss phase gets no building or road icons, so its bounds come only
        // from the TimeScoreRef circles.
        if (Application.loadedLevelName != "LevelAnarlandBoss_Phase2")
        {
            GameObject[] bats = GameObject.FindGameObjectsWithTag("Building");

            foreach (GameObject b in bats)
            {
                Transform newground = Instantiate(MinimapIcon_Building) as Transform;
                newground.position = new Vector3(b.transform.position.x, -0.1f, b.transform.position.z);
                newground.rotation = b.transform.rotation;
                newground.parent = PlayerController.instance.transform;
                newground.GetComponent<Renderer>().material = MatMiniBuildings;
                newground.transform.localScale = new Vector3(1.1f, 1.1f, 1.2f);
                // Each building adds a margin of 3 units on every side of its position to the
                // bounds.
                map_maxx = Mathf.Max(map_maxx, newground.position.x + 3);
                map_minx = Mathf.Min(map_minx, newground.position.x - 3);
                map_maxy = Mathf.Max(map_maxy, newground.position.z + 3);
                map_miny = Mathf.Min(map_miny, newground.position.z - 3);
            }

            // Background buildings get larger icons, with the icon's child sprite switched off.
            bats = GameObject.FindGameObjectsWithTag("BackgroundBuilding");

            foreach (GameObject b in bats)
            {
                Transform newground = Instantiate(MinimapIcon_Building) as Transform;
                newground.position = new Vector3(b.transform.position.x, -0.1f, b.transform.position.z);
                newground.rotation = b.transform.rotation;
                newground.parent = PlayerController.instance.transform;
                newground.transform.localScale = new Vector3(1.5f, 1.5f, 1.7f);
                newground.GetComponent<Renderer>().material = MatMiniBuildings;
                newground.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;

                map_maxx = Mathf.Max(map_maxx, newground.position.x + 3);
                map_minx = Mathf.Min(map_minx, newground.position.x - 3);
                map_maxy = Mathf.Max(map_maxy, newground.position.z + 3);
                map_miny = Mathf.Min(map_miny, newground.position.z - 3);
            }

            bats = GameObject.FindGameObjectsWithTag("Road");

            foreach (GameObject b in bats)
            {
                Transform newground;
                // The road icon is chosen by substring of the object's name, tested in this order;
                // a name matching none of the three gets the curve icon.
                if (b.name.Contains("Carrefour"))
                    newground = Instantiate(MinimapIcon_RoadCarrefour) as Transform;
                else
                    if (b.name.Contains("Intersection"))
                    newground = Instantiate(MinimapIcon_RoadIntersection) as Transform;
                else
                        if (b.name.Contains("Droite"))
                    newground = Instantiate(MinimapIcon_RoadDroite) as Transform;
                else
                    newground = Instantiate(MinimapIcon_RoadVirage) as Transform;
                // All road icons share one material copy made from the first road icon created.
                if (minimapRoadMat == null)
                {
                    minimapRoadMat = Instantiate(newground.GetComponent<Renderer>().material) as Material;
                    newground.GetComponent<Renderer>().material = minimapRoadMat;
                }
                else {
                    newground.GetComponent<Renderer>().material = minimapRoadMat;
                }
                newground.position = new Vector3(b.transform.position.x, -0.1f, b.transform.position.z);
                // Lays the icon flat facing up, with its top edge along the road's local up axis.
                newground.rotation = Quaternion.LookRotation(Vector3.up, b.transform.up);
                newground.parent = PlayerController.instance.transform;
            }
        }

        // Example: x from -40 to 20 and z from -30 to 50 give a centre of (-10, 0, 10).
        mapcenter = new Vector3((map_maxx + map_minx) / 2, 0, (map_maxy + map_miny) / 2);

        // Diagonal of the bounds divided by 1.9. A 60 by 80 area has a diagonal of 100, so
        // fullcirclesize is about 52.6; UpdateMiniMap uses it as the full-view orthographic size
        // and icon scale base.
        fullcirclesize = Mathf.Sqrt(
            Mathf.Pow((map_maxx - map_minx), 2) + Mathf.Pow((map_maxy - map_miny), 2)
            ) / 1.9f;



        // Temporary top-down pose over the map centre; the Render call draws the scene once from
        // there during Awake.
        transform.position = new Vector3((map_minx + map_maxx) / 2, 60, (map_miny + map_maxy) / 2);
        transform.forward = -Vector3.up;
        mycam.Render();
    }
	void CamLookEverywhereForPreload()
	{
	}

	private bool Intro_Skippable = true;
	/// <summary>
	/// Number of shock waves that can play at once; a ShockWave request while every slot is busy
	/// does nothing.
	/// </summary>
	private const int maxnbshockwave = 10;
	private Transform[] shock_transform;
	private Renderer[] shock_render;
	private bool[] shock_available;
	private LineRenderer lineAim;
	private Material[] shock_mat;
	[HideInInspector]
	public float cutSceneTransSpeed = 2;
	/// <summary>
	/// Per-frame HUD and aim logic, ending with UpdateCamera. It covers the minimap tutorial blink,
	/// white fade, title entrance, task panels, score viewport, damage tint, play time, HUD slide,
	/// lock marker or aim arc, the smoothed auto-aim point and the crowd offset.
	/// </summary>
	void Update () 
	{
        // Runs once, on the first frame; the [TAB] placeholder in the localized text is replaced
        // by the key currently bound to Input_Info.
        if (!TutoMinimapPCInitialized)
        {
            TutoMinimapPCInitialized = true;
            Glossary.GetWithFont("UI_MinimapHelp_PC", TutoMinimapTextPC);
            TutoMinimapTextPC.text = TutoMinimapTextPC.text.Replace("[TAB]", "[" + ControllerInterface.Instance.GI_GetKeyCode("Input_Info") + "]");
        }
		if (CheckMinimapUsage)
		{
			blinkMinimapTuto += Time.deltaTime * 1.5f;

			// The counter rises by 1.5 per second and its whole part alternates odd and even,
			// giving white on odd and black on even; the frame's alpha is kept.
			Color colBlink = (Mathf.Floor(blinkMinimapTuto) % 2 == 1 ? Color.white : Color.black);
			TutoMinimapFrame.color = new Color(colBlink.r, colBlink.g, colBlink.b, TutoMinimapFrame.color.a);
            if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.GamePad)
            {
                TutoMinimapText.enabled = true;
                TutoMinimapTextPC.enabled = false;
            }
            else
            {
                TutoMinimapText.enabled = false;
                TutoMinimapTextPC.enabled = true;
            }

            // The instruction is shrunk away once the full map has been opened, but the blink and
            // text switching keep running while CheckMinimapUsage stays true.
            if (HasSeenMinimap)
				MinimapInstruction.localScale = Vector3.zero;
		}
		// Only a non-zero fade enables the white image; setting WhiteCamFade back to 0 leaves the
		// image at its last alpha.
		if (WhiteCamFade != 0)
		{
			WhiteFadeImage.enabled = true;
			WhiteFadeImage.color = new Color(WhiteFadeImage.color.r, WhiteFadeImage.color.g, WhiteFadeImage.color.b, WhiteCamFade);
		}
     
		Specific_Update();
		// Tasks are laid out once, on the first frame the HUD shows; Tasks_Ready blocks later
		// calls.
		if (ShowHUD && !Tasks_Ready) InitTasks();
        
		UpdateTaskDisplay();
		// Narrows the main viewport from full width to 0.65 as scoreCamRecenter goes from 0 to 1;
		// at exactly 0 the viewport is left alone.
		if (scoreCamRecenter != 0)
		{
			mycam.rect = new Rect(0,0,  Mathf.Lerp(1,0.65f,scoreCamRecenter), 1);
		}
		// The red damage tint fades at 2 alpha per second; LoseRioter sets it to 0.5, so it clears
		// in 0.25 s.
		if (damagehudalpha > 0)
		{
			damagehudalpha = Mathf.Max(0, damagehudalpha - Time.deltaTime * 2);
			Color tintcol = DamageQuadMat.GetColor("_TintColor");
			DamageQuadMat.SetColor ("_TintColor", new Color (tintcol.r, tintcol.g, tintcol.b, damagehudalpha));
		}
		if (!ManagerGame.instance.gamePaused)
			ForScore_TimePlayed += Time.deltaTime;

		if (AngleCameraY < 0.35f)
			InFightTimer = 2;
		else
			InFightTimer = Mathf.Max(0, InFightTimer - Time.deltaTime / 1);
		
		// Operator precedence groups this as (intro finished and a fade transition active) or a
		// short cutscene, the win animation or the credits level; any of these hides the HUD.
		if (CutscenePos == 1 && FadeTransitionScript.Instance != null || (specialShortCutsceneMode != -1 || WinAnimationPlayed || CreditsLevel))
			ShowHUD = false;
		float tempohudpos = HudPosShow;
		// The HUD slides in at 5 units per second while shown, taking 0.28 s from 1.2 to -0.2, and
		// the minimap camera turns on during the slide when the level allows a minimap. It slides
		// out at the same rate, and the camera turns off only once the HUD is fully hidden.
		if (ShowHUD && (PlayerController.instance.Key_Infos || InterfacePresenceSettings != 2))
		{
			if (HudPosShow > -0.2f)
			{
				HudPosShow = Mathf.Max(-0.2f, HudPosShow - Time.deltaTime * 5);
				if (MinimapEnabledInThisLevel) MiniMapCamera.enabled = true;
			}
		} else if (HudPosShow < HudPosShowMax) {
			HudPosShow = Mathf.Min(HudPosShowMax, HudPosShow + Time.deltaTime * 5.0f);
			if (HudPosShow == HudPosShowMax)
			{
				MiniMapCamera.enabled = false;
			}
		}
		// Resets the minimap camera's local position on any frame the HUD moved.
		if (HudPosShow != tempohudpos) 
			MiniMapCamera.transform.localPosition = Vector3.zero;
		
		// An aim point at (-999, -999, -999) means no target. With no target or no live aim, the
		// lock marker is hidden for gamepad or mouse-camera play. Otherwise it follows the mouse:
		// the screen maps linearly onto a 7 by 4 unit area at depth 40 in HUD space, so the screen
		// centre lands at (0, 0, 40).
		if (PlayerController.instance.aimPoint.transform.position == new Vector3(-999, -999, -999) || WinAnimationPlayed || PlayerController.nbActiveRioters <= 0 || instance.CutscenePos != 1 || gameoversaturation != 1 || PlayerController.instance.Key_Infos)
		{
            if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.GamePad || PlayerController.instance.MouseCamMode)
				LockTargetContainer.localScale = Vector3.zero;
			else {
                LockTargetContainer.localScale = Vector3.one;
                Vector3 mousepos = Input.mousePosition;
				float scaleX = Mathf.Lerp(-(7.0f/2), (7.0f/2), Mathf.Clamp01(mousepos.x / Screen.width));
				float scaleY = Mathf.Lerp(-(4.0f / 2), (4.0f / 2), Mathf.Clamp01(mousepos.y / Screen.height));
				LockTargetContainer.position = new Vector3(scaleX, scaleY, 40);
			}
			LockTargetPop = 0;
			PointLookAtWhenAutoAim = null;
			lineAim.SetWidth(0, 0);
		} else if (InterfacePresenceSettings == 2) {

			// Interface mode 2: instead of the lock sprite, a 10-point arc runs from the crowd
			// point to the aim point, and its width grows to 0.25 over 0.4 s.
			LockTargetContainer.localScale = Vector3.zero;
			PointLookAtWhenAutoAim = PlayerController.instance.aimPoint.transform;

			Vector3 orig = PlayerController.meanPointRioters;
			Vector3 dest = AutoAimPoint;
			if (LockTargetPop < 1)
			{
				
				LockTargetPop = Mathf.Min(1, LockTargetPop + Time.deltaTime * 2.5f);
				float dat = LockTargetPop * 0.25f;
				lineAim.SetWidth(dat, dat);
			}
			for (int i = 0; i < 10; i++)
			{
				// Points sit at fractions i/9 and are raised by 2 × sin(π·i/9), so the arc is flat
				// at both ends and about 1.97 units high at the fifth and sixth points.
				lineAim.SetPosition(i, Vector3.Lerp(orig, dest, i / 9.0f) + Mathf.Sin(i / 9.0f * Mathf.PI) * 2 * Vector3.up);
			}
		} else {

			// Normal lock: the marker pops in over 0.4 s along LockTargetCurve while the inner
			// ring uses 2 minus the curve. Each frame it is projected from the aim point, raised a
			// third of a unit, through screen space into HUD space.
			Color spriteCol = spriteRendererLockSubTarget.color;
			spriteRendererLockSubTarget.color = new Color(spriteCol.r, spriteCol.g, spriteCol.b, AimLockLife);
			lineAim.SetWidth(0, 0);
			PointLookAtWhenAutoAim = PlayerController.instance.aimPoint.transform;
			if (LockTargetPop < 1)
			{
				LockTargetPop = Mathf.Min(1, LockTargetPop + Time.deltaTime * 2.5f);
				LockTargetContainer.localScale = Vector3.one * LockTargetCurve.Evaluate(LockTargetPop);
				LockSubTarget.localScale = Vector3.one * (2 - LockTargetCurve.Evaluate(LockTargetPop));
			}

			Vector3 screenpos = mycam.WorldToScreenPoint(AutoAimPoint + Vector3.up / 3.0f);
			Vector3 hudpos = hudcam.ScreenToWorldPoint(screenpos);

			LockTargetContainer.position = new Vector3(hudpos.x, hudpos.y, 40);
			// Shadows sit 0.01 right of and below their sprite and are placed again after the
			// parent moves.
			LockTarget.GetChild(0).position = LockTarget.position + new Vector3(1, -1, 0) * 0.01f;
			LockSubTarget.GetChild(0).position = LockSubTarget.position + new Vector3(1, -1, 0) * 0.01f;
			// Mathf.Floor of AimLockLife is 0 below 1 and 1 at 1, which selects 20 or 150 degrees
			// per second.
			LockTarget.Rotate(Vector3.forward * Time.deltaTime * Mathf.Lerp(20, 150, Mathf.Floor(AimLockLife)));
			if (AimLockLife == 1)
				LockSubTarget.Rotate(Vector3.forward * Time.deltaTime * -300);
		}


		// On the first frame a target exists, the point snaps to it; afterwards it covers half the
		// remaining distance each frame. AutoAimLerp returns to 0 when the target is lost, so the
		// next target snaps again.
		if (PlayerController.instance.aimPoint.transform.position != new Vector3(-999, -999, -999))
		{
			if (AutoAimLerp == 0)
				AutoAimPoint = PlayerController.instance.aimPoint.transform.position;
			else
				AutoAimPoint += (PlayerController.instance.aimPoint.transform.position - AutoAimPoint) / 2;
			AutoAimLerp = 1;
		} else {
			AutoAimLerp = 0;
		}

		// Counts the grace period after a manual zoom down to 0; Zoom and the automatic zoom-out
		// below wait until it reaches 0.
		ManualZoomTimer = System.Math.Max(0, ManualZoomTimer - Time.deltaTime);

		// Crowd offset target: the stick direction with no cop device, AimDevicePosition × 1.2
		// while a device is held, or × 2.5 while it loads. During loading the view also zooms out
		// when AngleCameraY is below 0.75 and no manual zoom is recent.
		if (PlayerController.instance.CopDeviceNumber == 0)
		{
			CrowdMoveVector = Vector3.SmoothDamp(CrowdMoveVector, CrowdMoveTarget, ref CrowdMoveVelocity, 0.5f);
		} else if (!PlayerController.instance.LoadingCopDevice) {

			CrowdMoveVector = Vector3.SmoothDamp(CrowdMoveVector, PlayerController.instance.AimDevicePosition * 1.2f, ref CrowdMoveVelocity, 0.5f);
		} else {

			CrowdMoveVector = Vector3.SmoothDamp(CrowdMoveVector, PlayerController.instance.AimDevicePosition * 2.5f, ref CrowdMoveVelocity, 0.5f);
			if (AngleCameraY < 0.75f && ManualZoomTimer == 0) 
				Zoom(2, false);
		}

		UpdateCamera ();
    }

    private bool TutoMinimapPCInitialized = false;

	/// <summary>
	/// LateUpdate runs after every Update, so this neutral-marker reset comes after any lock color
	/// set during the frame.
	/// </summary>
	public void LateUpdate()
	{
		FixLockWhenMouseAndNoTarget ();
	}

	/// <summary>
	/// The melee particle plays for keyboard play only.
	/// </summary>
	public void PlayMeleeFeedbackComputer()
	{
		if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
			ParticleFeedbackMeleeComputer.Play();

	}

    public GameObject[] GameObjectsHideCutsceneHelicoTokyo1;

	/// <summary>
	/// Computes the gameplay pose from the orbit angle, zoom and smoothed crowd centre, then
	/// applies in order the intro, building hiding, minimap, shake, arena clamp, short cutscenes,
	/// auto-aim nudge and first-level intro. Later steps overwrite or offset the pose set by
	/// earlier ones, which is how the cutscenes blend from the gameplay pose.
	/// </summary>
	public void UpdateCamera() 
	{
		// Smooths toward the target set by SetCrowdCenter with a 0.2 s time constant.
		CameraCrowdCenter = Vector3.SmoothDamp(CameraCrowdCenter, CrowdCenterTarget, ref CrowdCenterVelocity, 0.2f);
		if (AngleCameraXAdd != 0)
		{
			// Adding 1 before the modulo keeps the angle positive for small negative steps: 0.05
			// with a step of -0.1 becomes 0.95.
			AngleCameraX = (AngleCameraX + 1 + AngleCameraXAdd * CameraRotateSpeed * Time.deltaTime) % 1;
		}
		if (ForcedCameraYAngle != -1)
		{
			AngleCameraX = ForcedCameraYAngle % 1;
		}
		if (AngleCameraYAdd != 0)
		{
			AngleCameraY = Mathf.Clamp01(AngleCameraY + AngleCameraYAdd * CameraZoomSpeed * Time.deltaTime);
		}
		if (gameoversaturation != 1 && AngleCameraY > 0.3)
			Zoom(-0.7f, false);
		// Game-over saturation clamped to 0..1, which is 1 in normal play; it scales the
		// crowd-move lead and the forward shift, so both shrink to nothing as the screen
		// desaturates.
		float TempoAngleCameraY = Mathf.Clamp01(gameoversaturation);
		
		// Camera offset: the custom angle, or a blend between the low and high crowd vectors
		// chosen by zoom, scaled by YangleCurve at the current zoom. The next line turns it around
		// the vertical axis by AngleCameraX × 360 degrees.
		Vector3 fuckvec = YangleCurve.Evaluate(AngleCameraY) * (UseCustomCameraAngle ? CustomCamAngle : Vector3.Lerp(LowCameraCrowdVector, CameraCrowdVector, YangleVectorCurve.Evaluate(AngleCameraY))); 
		fuckvec = Quaternion.Euler(Vector3.up * AngleCameraX * 360) * fuckvec;

		bool StillMoving = true;
		// Before IntroDone this block is skipped and ReadIntroCutscene places the camera instead.
		if (IntroDone)
		{
			StillMoving = false;
			transform.forward = -fuckvec;
			// Position = crowd centre + optional custom offset + crowd-move lead + the offset
			// vector scaled by YangleCurve of the intro-adjusted zoom; the camera looks back along
			// the offset.
			transform.position = CameraCrowdCenter + (UseCustomOffset ? CustomCamOffset : Vector3.zero) + CrowdMoveVector * CrowdMoveAmplitude * YangleCurve.Evaluate(AngleCameraY) * TempoAngleCameraY + (YangleCurve.Evaluate(CutsceneZoomPos.Evaluate(CutscenePos) * AngleCameraY)) * fuckvec;
			// Then moves 1.5 units (times the zoom curve and game-over factor) along the view
			// direction flattened onto the ground.
			transform.position += (new Vector3(transform.forward.x, 0, transform.forward.z)).normalized * 1.5f * YangleCurve.Evaluate(AngleCameraY) * TempoAngleCameraY;
		}

		// Once the intro is done and no cutscene, win, fade or game over holds the camera, every
		// frame forces CutscenePos to 1 and turns the HUD on.
		if (!StillMoving && specialShortCutsceneMode == -1 && !WinAnimationPlayed && FadeTransitionScript.Instance == null && gameoversaturation == 1)
		{
			CutscenePos = 1;
			ShowHUD = true;
			AngleIntro = 1;
		}
        ReadIntroCutscene();

		HideBuildingsInSight ();
		UpdateMiniMap ();
		// Perlin-based shake along the camera's up and right axes, each term centred on zero by
		// subtracting 0.5; it decays by 1 per second and is skipped when the time scale is 0.1 or
		// lower.
		if (Time.timeScale > 0.1f)
		{
			CameraShake = Mathf.Max (0, CameraShake - Time.deltaTime);
			shakeprogress += 10 * Time.deltaTime;
			transform.position += 
				(-0.5f + Mathf.PerlinNoise (shakeprogress, 0f))* transform.up * CameraShake  * ShakeFactor
				+ (-0.5f + Mathf.PerlinNoise (shakeprogress, 0.5f))* transform.right * CameraShake   * ShakeFactor;
		}
        // IntenseShake speeds up the noise walk but uses a fixed amplitude of 1.
        if (IntenseShake > 0)
        {
            shakeprogress += 50 * Time.deltaTime * IntenseShake;
            transform.position +=
                  (-0.5f + Mathf.PerlinNoise(shakeprogress, 0f)) * transform.up * 1
                + (-0.5f + Mathf.PerlinNoise(shakeprogress, 0.5f)) * transform.right * 1;
        }
		// Arena clamp: the point where the view ray meets the ground plane is pulled 20% toward
		// the arena centre, the camera's horizontal offset from the centre is limited to the
		// radius, and the camera is aimed at the pulled point. A camera 15 units east of the
		// centre with radius 10 moves to 10 units east at the same height. If the ray misses the
		// plane, nothing changes.
		if (ArenaConstraintRadius > 0)
		{
			Plane referencePlane = new Plane(Vector3.up, Vector3.zero);
			float enter = 0f;
			if (referencePlane.Raycast(new Ray(transform.position, transform.forward), out enter)) 
			{
				Vector3 worldPos = transform.position + transform.forward * enter;
				worldPos = Vector3.Lerp(worldPos, ArenaContraintCenter, 0.2f);
				Vector3 OriginToPoint = new Vector3(transform.position.x - ArenaContraintCenter.x, 0, transform.position.z - ArenaContraintCenter.z);
				OriginToPoint = Vector3.ClampMagnitude(OriginToPoint, ArenaConstraintRadius);

				transform.position = new Vector3(OriginToPoint.x + ArenaContraintCenter.x, transform.position.y, OriginToPoint.z + ArenaContraintCenter.z);
				transform.forward = worldPos - transform.position;
			}
		}
		 
		// Runs after the gameplay pose is set, so cutscene modes 0 and 2 can blend between it and
		// the cutscene points.
		ShortCutscenesManage ();
		// Auto-aim nudge: while the target is within 40 degrees of the view, a correction vector
		// moves toward the direction difference by at most 0.1 per second; otherwise it decays at
		// the same rate. A 3.5th of it is added to the view direction.
		if (PointLookAtWhenAutoAim != null)
		{
			if (Vector3.Angle(transform.forward,(PointLookAtWhenAutoAim.position - transform.position)) < 40)
			{
				AutoAimVectorAngleAdd += Vector3.ClampMagnitude((PointLookAtWhenAutoAim.position - transform.position).normalized - transform.forward - AutoAimVectorAngleAdd, Time.deltaTime * 0.1f);
			} else {
				AutoAimVectorAngleAdd -= Vector3.ClampMagnitude(AutoAimVectorAngleAdd, Time.deltaTime * 0.1f);
			}
		} else if (AutoAimVectorAngleAdd != Vector3.zero){
			AutoAimVectorAngleAdd -= Vector3.ClampMagnitude(AutoAimVectorAngleAdd, Time.deltaTime * 0.1f);
		}
		if (AutoAimVectorAngleAdd != Vector3.zero)
		{
			transform.forward += AutoAimVectorAngleAdd / 3.5f;
		}
		// Runs last among the camera steps, so the first-level intro's scripted pose replaces
		// everything computed above.
		FirstLevelIntro ();

		UpdateObjectifPos ();
	}


	/// <summary>
	/// Shadow distance goes from ShadowDisMin for a level view to ShadowDisMax looking straight
	/// down, following |forward.y|; on the flagged dark level it is left alone until the intro
	/// ends.
	/// </summary>
	private void UpdateShadowQuality()
    {
		if (!NoShadowUpdateDuringIntro || IntroDone)
			QualitySettings.shadowDistance = Mathf.Lerp(ShadowDisMin, ShadowDisMax, Mathf.Abs(transform.forward.y));
	}

	[HideInInspector]
	public bool PlayFirstLevelIntro = false;
	/// <summary>
	/// Shot index, 0 to 2, for FirstLevelIntro, and 3 once it is over; FirstLevelIntroProgress is
	/// the 0..1 position within the current shot.
	/// </summary>
	private int FirstLevelIntroMode = 0;
	private float FirstLevelIntroProgress = 0;
	private Transform PointHelicoIntro;
	private Transform CageRioterHelico;
	private Transform Tract;
	private Vector3 TractOrig;
	private Transform PointTractStreet;
	private Transform TractGround;
	private Transform PointTractZoom;
	private LineRenderer[] helicoLines;
	private Transform[] helicoIntroFirst = new Transform[4];
	private Transform[] gyroIntroFirst = new Transform[4];
	private Vector3 GroundTractPos;
	private Vector3 GroundTractRot;
    /// <summary>
    /// Index of the intro camera point being flown and the 0..1 progress along it.
    /// </summary>
    private float CutscenePointProgress = 0;
    private int CutscenePointRead = 0;
    /// <summary>
    /// Plays the level intro from CinematicPoints: each point moves the camera from its own
    /// transform to its first child over its Duration, eased when Smooth is set, then the next
    /// point follows. The intro ends after the last point, or on an attack press while the intro is
    /// skippable and no fade transition is active. Ending applies the level's start angle and hands
    /// the camera to gameplay. Nothing happens while the first-level intro plays.
    /// </summary>
    private void ReadIntroCutscene()
    {
        if (!IntroDone)
            if (!PlayFirstLevelIntro)
            {
                if(CutscenePointProgress < 1)
                {
                    // Progress advances by deltaTime over Duration, so a Duration of 4 takes 4
                    // seconds; Mathf.Min lands it exactly on 1, which the equality test below
                    // relies on.
                    CutscenePointProgress = Mathf.Min(1, CutscenePointProgress + Time.deltaTime / CinematicPoints[CutscenePointRead].GetComponent<CameraIntroPoint>().Duration);

                    Transform p1 = CinematicPoints[CutscenePointRead];
                    Transform p2 = p1.GetChild(0);
                    float progress = CutscenePointProgress;

                    if (CinematicPoints[CutscenePointRead].GetComponent<CameraIntroPoint>().Smooth)
                        progress = AnimationCurve.EaseInOut(0, 0, 1, 1).Evaluate(progress);
                    transform.position = Vector3.Lerp(p1.position, p2.position, progress);
                    transform.forward = Vector3.Lerp(p1.forward, p2.forward, progress);
                    if(CutscenePointProgress == 1)
                    {
                        CutscenePointRead++;
                        CutscenePointProgress = 0;
                        if (CutscenePointRead >= CinematicPoints.Length)
                            CutscenePos = 1;
                    }
                }
                // Keeps the intro running while it is unfinished and any of these holds: no attack
                // press this frame (the Attack button, or the Input_Attack key on keyboard), a
                // fade transition is active, or the level disallows skipping.
                if (CutscenePos < 1 && ((!Input.GetButtonDown("Attack") && (!ControllerInterface.Instance.GI_KeyDown("Input_Attack") || ControllerInterface.Instance.controllerType != ControllerInterface.ControllerType.Keyboard)) || FadeTransitionScript.Instance != null || !Intro_Skippable))
                        return;
                // The starting orbit angle comes from TimeScoreRef on the CamPoints object when
                // present; otherwise AngleCameraX keeps its value.
                GameObject GameobjCamPoints = GameObject.Find("CamPoints");
                if (GameobjCamPoints)
                {
                    TimeScoreRef refReference = GameobjCamPoints.GetComponent<TimeScoreRef>();
                    if (refReference != null)
                    {
                        AngleCameraX = refReference.CameraXAngleSetup;
                        UpdateShadowQuality();
                    }
                }
                IntroDone = true;
                Specific_ClearIntro();
                AngleIntro = 1;
                CutscenePos = 1;
                ShowHUD = true;
            }
    }

	/// <summary>
	/// Three timed shots for the first level. A 9 s helicopter fly-in, halfway through which Tract
	/// is released and flies toward the camera. A 3.7 s street shot, during which the ground piece
	/// settles and the first rioter starts walking. A 2.5 s zoom, after which the hidden objects
	/// return and gameplay takes over.
	/// </summary>
	private void FirstLevelIntro()
	{
		if (PlayFirstLevelIntro)
		{
			switch (FirstLevelIntroMode)
			{
				case 0:
					for (int i = 0; i < 4; i++)
					{
						// Spins two nested children of each of the first four cage children at
						// 1500 degrees per second.
						CageRioterHelico.GetChild(i).GetChild(0).GetChild(1).GetChild(0).Rotate(Vector3.forward * Time.deltaTime * 1500);
						CageRioterHelico.GetChild(i).GetChild(0).GetChild(2).Rotate(Vector3.right * Time.deltaTime * 1500);
					}

					float theprog = FirstLevelIntroProgress;
					FirstLevelIntroProgress = Mathf.Min(1, FirstLevelIntroProgress + Time.deltaTime / 9);
					float catchrioter = 0.5f;
					// Fires on the single frame progress crosses 0.5: Tract is unparented and its
					// offset from the cage recorded, so the later lerp starts where it was
					// attached.
					if (theprog < catchrioter && FirstLevelIntroProgress >= catchrioter)
					{
						Tract.parent = null;
						TractOrig = Tract.position - CageRioterHelico.position;
					}
					transform.position = Vector3.Lerp (PointHelicoIntro.position, PointHelicoIntro.GetChild (0).position, FirstLevelIntroProgress);
					transform.forward = Vector3.Lerp (PointHelicoIntro.forward, PointHelicoIntro.GetChild (0).forward, FirstLevelIntroProgress);
					// newprog remaps progress 0.5..1 to 0..1. Tract moves from its attached spot
					// to a point half a unit ahead of, 3 right of and 1 below the camera, with a
					// sideways wobble sin(π·p)·sin(10·p) that vanishes at both ends.
					if (FirstLevelIntroProgress >= catchrioter)
					{
						float newprog = (FirstLevelIntroProgress - catchrioter) / (1 - catchrioter);
						Tract.position = Vector3.Lerp (CageRioterHelico.position + TractOrig, transform.position + transform.forward * 0.5f + 3 * transform.right - transform.up * 1, newprog) + Mathf.Sin (newprog * Mathf.PI) * Mathf.Sin (newprog * 10) * Vector3.right * 1;
						Tract.Rotate (Vector3.up * Time.deltaTime * 200 + Tract.up * Time.deltaTime * 300 * Mathf.Sin (newprog * Mathf.PI));
					}
					// The cage travels along z from -115 to -37 over the shot, and its sound
					// follows sin(π·progress), loudest at the middle.
					CageRioterHelico.position = new Vector3 (CageRioterHelico.position.x, CageRioterHelico.position.y, Mathf.Lerp (-115, -37, FirstLevelIntroProgress));

					CageRioterHelico.GetComponent<AudioSource> ().volume = Mathf.Sin (Mathf.PI * FirstLevelIntroProgress);

					CageRioterHelico.GetChild (4).localRotation = Quaternion.Euler (Vector3.forward * (10 + 3 * Mathf.Sin (FirstLevelIntroProgress * 20)));
					CageRioterHelico.GetChild (5).localRotation = Quaternion.Euler (Vector3.forward * (10 + 3 * Mathf.Sin (FirstLevelIntroProgress * 20)));
					// Switches at 0.98 rather than 1, so the last 2% of the fly-in is never shown.
					if (FirstLevelIntroProgress >= 0.98f)
					{
						FirstLevelIntroMode = 1;
						FirstLevelIntroProgress = 0;
					}
				break;
				case 1:
					float feed = FirstLevelIntroProgress;
					FirstLevelIntroProgress = Mathf.Min(1, FirstLevelIntroProgress + Time.deltaTime / (3.7f));
					transform.position = Vector3.Lerp (PointTractStreet.position, PointTractStreet.GetChild (0).position, FirstLevelIntroProgress);
					transform.forward = Vector3.Lerp (PointTractStreet.forward, PointTractStreet.GetChild (0).forward, FirstLevelIntroProgress);
					float ClakClak1 = 0;
					float ClakClak2 = 0.5f;
					// Clamp01 applies before the division by 0.5, so groundprog reaches 1 at
					// progress 0.5 and is then eased. The ground piece settles from a raised,
					// tilted offset into its saved pose over the first half of the shot; at
					// progress 0.25 the eased value is 0.5 and half the offset remains.
					float groundprog = Mathf.Clamp01(FirstLevelIntroProgress - ClakClak1) / (ClakClak2 - ClakClak1);
					groundprog = AnimationCurve.EaseInOut(0, 0, 1, 1).Evaluate(groundprog);
					TractGround.position = GroundTractPos;
					TractGround.rotation = Quaternion.Euler(GroundTractRot);
					TractGround.position += (Vector3.forward * 4 + Vector3.right + Vector3.up * 3) * (1 - groundprog);
					TractGround.Rotate((Vector3.forward * 50 + Vector3.right * 20) * (1 - groundprog));

					// The rioter's destination is set once, on the frame progress crosses 0.3,
					// while its speed is written every frame.
					if (feed < 0.3f && FirstLevelIntroProgress >= 0.3f)
					{
						GameObject.Find ("FirstRioterEver").GetComponent<NavMeshAgent> ().SetDestination (new Vector3 (22.3f, 0, -97));
					}
					GameObject.Find ("FirstRioterEver").GetComponent<NavMeshAgent> ().speed = 3;
					// On the last frame of the street shot the rioter steps back 2 units and stops
					// by targeting its own position; the next shot moves it forward again and
					// resumes the walk.
					if (FirstLevelIntroProgress == 1)
					{
						FirstLevelIntroMode = 2;
						FirstLevelIntroProgress = 0;
						GameObject.Find ("FirstRioterEver").transform.position -= Vector3.forward * 2;
						GameObject.Find ("FirstRioterEver").GetComponent<NavMeshAgent>().SetDestination(GameObject.Find ("FirstRioterEver").transform.position);
					}
				break;
				case 2:
					FirstLevelIntroProgress = Mathf.Min(1, FirstLevelIntroProgress + Time.deltaTime / (2.5f));
					transform.position = Vector3.Lerp (PointTractZoom.position, PointTractZoom.GetChild (0).position, FirstLevelIntroProgress);
					transform.forward = Vector3.Lerp (PointTractZoom.forward, PointTractZoom.GetChild (0).forward, FirstLevelIntroProgress);
					// End of the intro: the objects hidden in Awake return and the HUD is handed
					// back. Since CutscenePos is already 1, ReadIntroCutscene sets IntroDone on a
					// following frame once PlayFirstLevelIntro is cleared.
					if (FirstLevelIntroProgress == 1)
					{
						foreach (GameObject o in GameObjectsHideCutsceneHelicoTokyo1)
							o.SetActive (true);
						
						FirstLevelIntroMode = 3;
						FirstLevelIntroProgress = 0;
						GameObject.Find ("FirstRioterEver").transform.position += Vector3.forward * 2;
						GameObject.Find ("FirstRioterEver").GetComponent<NavMeshAgent>().SetDestination(new Vector3 (22.3f, 0, -97));
						
						Specific_ClearIntro ();
						AngleIntro = 1;
						CutscenePos = 1;
						ShowHUD = true;
						PlayFirstLevelIntro = false;
					}
				break;
			}
			//LINES
			for (int l = 0; l < helicoLines.Length; l++)
			{
				// Updated every frame of the intro so the lines follow both moving ends.
				helicoLines [l].SetPosition (0, helicoIntroFirst [l].position);
				helicoLines [l].SetPosition (1, gyroIntroFirst [l].position);
			}
		}
	}
	/// <summary>
	/// Resting dark color of a task frame, read from the template in Awake; panels fade between it,
	/// white and its fully transparent version.
	/// </summary>
	private Color TaskBlackColor;

    /// <summary>
    /// Runs the short cutscenes started by PlayMiniCutscene and the hold-to-skip bar. Attack counts
    /// from the Attack button or, on keyboard, the player's attack key, where a press is detected
    /// against the previous frame's state. Timing uses unscaled time while the cutscene freezes
    /// time at a scale of 0.001. Modes 0 and 2 blend from or toward the gameplay pose UpdateCamera
    /// set earlier this frame.
    /// </summary>
    public void ShortCutscenesManage()
    {
		bool isKey = false;
		bool isKeyDown = false;
		if (Input.GetButton("Attack"))
		{
			isKey = true;
		}
		if (Input.GetButtonDown("Attack"))
		{
			isKeyDown = true;
		}
		if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && PlayerController.instance.Key_Attack)
		{
			isKey = true;
			if (PlayerController.instance.Prev_Attack == false)
			{
				isKeyDown = true;
			}
		}
        float dt = Time.deltaTime;
        if(FreezeTimeDuringCutscene)
            dt = Time.unscaledDeltaTime;
        // Holding attack during a hold-to-skip cutscene shows the bar and fills it. The first
        // frame starts at 0.1 with rate 1; the rate then rises by 10 per second up to 1 per
        // second. A full bar sets SkipCutscene and enters mode 2 with progress 0, which ends the
        // cutscene that same frame at the gameplay pose.
        if (specialShortCutsceneMode != -1 && skipmodecurrentscene == CutSceneTrigger.CutsceneSkippableMode.SkippableHold && !SkipCutscene && (isKey))
        {
			SkipBarShow = 1.0f; 
            if(FillSkip == 0)
            {
                FillSkip = 0.1f;
                FillVelocity = 1;
            } else
                FillVelocity = Mathf.Min(1, FillVelocity + dt * 10);
            if (FillSkip == 1)
            {
                SkipCutscene = true;
				specialShortCutsceneMode = 2;
				specialShortCutsceneProgress = 0;
            }
        } else {
            // On release the rate falls by 10 per second down to -2, draining the fill; once it is
            // empty the bar shrinks away over one second.
            if(FillSkip <= 0)
                FillVelocity = 0;
            else
                FillVelocity = Mathf.Max(-2, FillVelocity - dt * 10);
			if (FillSkip <= 0)
				SkipBarShow = Mathf.Max(0, SkipBarShow - dt);
        }
		// Outside a cutscene the bar is hidden at once.
		if (specialShortCutsceneMode == -1)
			SkipBarShow = 0;
		SkipBar.localScale = Vector3.one * HideSkipCurve.Evaluate(SkipBarShow) * 0.725f;
		// The fill is integrated after the rate update and clamped to 0..1; the two images show
		// the fill and its complement.
		FillSkip = Mathf.Min(1, Mathf.Max(0, FillSkip + dt * FillVelocity));
        
        Skip_FillBar.fillAmount = FillSkip;
        Skip_BackBar.fillAmount = 1.0f - FillSkip;

        if (specialShortCutsceneMode == -1)
            return;

        var TransformRotation = 0.0f;
		Transform t;
		AnimationCurve easeyease = AnimationCurve.EaseInOut(0, 0, 1, 1);
        switch (specialShortCutsceneMode)
        {
            // Mode 0: an eased move from the gameplay pose to the first point, while the black
            // bars' height scale eases from 1.45 to 1.1. At the end the orbit angle is set from
            // the new heading and the zoom returns to 0.6.
            case 0:
                specialShortCutsceneProgress = Mathf.Min(1, specialShortCutsceneProgress + dt * cutSceneTransSpeed);

                if (cutSceneTransSpeed > 0.5f)
					TransformRotation = easeyease.Evaluate(specialShortCutsceneProgress);
                else
					TransformRotation = easeyease.Evaluate(specialShortCutsceneProgress);
                transform.position = Vector3.Lerp(transform.position, specialCutscenePoints[0].position, TransformRotation);
                transform.rotation = Quaternion.Lerp(transform.rotation, specialCutscenePoints[0].rotation, TransformRotation);
				CinematicMode.localScale = new Vector3(1, Mathf.Lerp(1.45f, 1.1f, TransformRotation), 1);
				if (specialShortCutsceneProgress == 1f)
				{
					specialShortCutsceneMode = 1;
					specialShortCutsceneProgress = 0;
					CanUpdateDevices = true;
					Vector3 fuckvec = transform.forward;
					fuckvec = new Vector3(fuckvec.x, 0, fuckvec.z).normalized;
					// Heading as a fraction of a turn, atan2(x, z) / 2π of the flattened forward:
					// facing +x gives 0.25, which matches UpdateCamera's AngleCameraX × 360 yaw.
					// Results lie in -0.5..0.5.
					float AngleCameraXEnd = Mathf.Atan2(fuckvec.x, fuckvec.z) / (2.0f * Mathf.PI);
					AngleCameraX = AngleCameraXEnd;
					AngleCameraY = 0.6f;
					UpdateShadowQuality();
				}
				break;
			// Mode 1: a linear move from the point to its first child over the point's Duration.
			case 1: 
				t = specialCutscenePoints[0].GetChild(0);
				specialShortCutsceneProgress = Mathf.Min(1, specialShortCutsceneProgress + dt / specialCutscenePoints[0].GetComponent<CameraIntroPoint>().Duration);
				// In a press-to-skip cutscene (outside LevelTokyoIntroLevel), a press moves the
				// end child to the current interpolated pose and sets progress to 1, so the
				// cutscene ends where it is without a jump. The child keeps that moved pose
				// afterwards.
				if (isKeyDown && skipmodecurrentscene == CutSceneTrigger.CutsceneSkippableMode.Skippable && Application.loadedLevelName != "LevelTokyoIntroLevel")
				{
					t.position = Vector3.Lerp(specialCutscenePoints[0].position, t.position, specialShortCutsceneProgress);
					t.rotation = Quaternion.Lerp(specialCutscenePoints[0].rotation, t.rotation, specialShortCutsceneProgress);
					specialShortCutsceneProgress = 1;
				}

                transform.position = Vector3.Lerp(specialCutscenePoints[0].position, t.position, specialShortCutsceneProgress);
				// Cutscene shake uses random offsets at half the CameraShake strength instead of
				// the Perlin shake.
				transform.position += UnityEngine.Random.insideUnitSphere * CameraShake * 0.5f;
                transform.rotation = Quaternion.Lerp(specialCutscenePoints[0].rotation, t.rotation, specialShortCutsceneProgress);
				if (specialShortCutsceneProgress == 1f)
				{
					// A single point ends in mode 2 with progress 1 and is marked played; with
					// more points, mode 3 crosses to the next one.
					if (specialCutscenePoints.Count == 1)
					{
						specialShortCutsceneMode = 2;
						specialShortCutsceneProgress = 1;
						specialCutscenePoints[0].GetComponent<CameraIntroPoint>().hasBeenPlayed = true;
					} else
					{
						specialShortCutsceneMode = 3;
						specialShortCutsceneProgress = 0;
					}
				}
				break;
			// Mode 2: progress falls at 2 per second, so over 0.5 s the eased weight drops from 1
			// to 0 and the camera slides from the cutscene's end pose back to the gameplay pose.
			// At 0 the HUD, player control and normal time return and the skip mode resets.
			case 2:
				t = specialCutscenePoints[0].GetChild(0);

				specialShortCutsceneProgress = Mathf.Max(0, specialShortCutsceneProgress - dt * 2);
				TransformRotation = AnimationCurve.EaseInOut(0, 0, 1, 1).Evaluate(specialShortCutsceneProgress);

                transform.position = Vector3.Lerp(transform.position, t.position, TransformRotation);
                transform.rotation = Quaternion.Lerp(transform.rotation, t.rotation, TransformRotation);
				CinematicMode.localScale = new Vector3(1, Mathf.Lerp(1.45f, 1.1f, TransformRotation), 1);
				if (specialShortCutsceneProgress == 0f)
				{
					specialShortCutsceneMode = -1;
					ShowHUD = true;
					specialShortCutsceneProgress = 0;
					CinematicMode.gameObject.SetActive(false);
					skipmodecurrentscene = CutSceneTrigger.CutsceneSkippableMode.SkippableHold;
					if (FreezeTimeDuringCutscene)
                    {
						FreezeTimeDuringCutscene = false;
						Time.timeScale = 1;
                    }
					PlayerController.instance.canControl = true;
				}

				break;

			// Mode 3: an eased move from the first point's end child to the second point over
			// 1/1.75 ≈ 0.57 s. Then the first point is marked played and removed, so the second
			// becomes index 0 and mode 1 plays it.
			case 3:
				t = specialCutscenePoints[0].GetChild(0);
				Transform t2 = specialCutscenePoints[1].transform;
				TransformRotation = AnimationCurve.EaseInOut(0, 0, 1, 1).Evaluate(specialShortCutsceneProgress);

                transform.position = Vector3.Lerp(t.position, t2.position, TransformRotation);
                transform.rotation = Quaternion.Lerp(t.rotation, t2.rotation, TransformRotation);

				specialShortCutsceneProgress = Mathf.Min(1, specialShortCutsceneProgress + dt * 1.75f);
				if (specialShortCutsceneProgress == 1)
				{
					specialCutscenePoints[0].GetComponent<CameraIntroPoint>().hasBeenPlayed = true;
					specialCutscenePoints.RemoveAt(0);
					specialShortCutsceneProgress = 0;
					specialShortCutsceneMode = 1;
					Vector3 fuckvec = transform.forward;
					fuckvec = new Vector3(fuckvec.x, 0, fuckvec.z).normalized;
					float AngleCameraXEnd = Mathf.Atan2(fuckvec.x, fuckvec.z) / (2.0f * Mathf.PI);
					AngleCameraX = AngleCameraXEnd;
					AngleCameraY = 0.6f;
					UpdateShadowQuality();
				}
				break;
		}
	}


	/// <summary>
	/// Positions the minimap camera and its markers each frame. The info key blends from the corner
	/// view (minimapfullview 0) to a full-map view (1). Camera angle, size, viewport and shader
	/// distance are recomputed only when that blend or the HUD slide changed. The camera follows
	/// the crowd centre in the corner view and the map centre in the full view, turning with the
	/// main camera's heading.
	/// </summary>
	public void UpdateMiniMap()
	{
        if (MinimapCam != null)
        {
            if (PlayerController.instance.Key_Infos)
            {
                minimapfullview = Mathf.Min(1, minimapfullview + Time.deltaTime * 4);
				HasSeenMinimap = true;

			} else {

                minimapfullview = Mathf.Max(0, minimapfullview - Time.deltaTime * 4);
            }
            bool fuck = minimapfullview != prevfullview || minimaphudposshow != HudPosShow;
            prevfullview = minimapfullview;
            float easyprog = minimapfullview;


            if (fuck)
            {
                MinimapBackBlack.color = new Color(0, 0, 0, Mathf.Lerp(0.7f, 0.8f, minimapfullview));

                // Tilt goes from -25 to -40 degrees about x, with a half turn about y, as the full
                // view opens.
                MiniMapCamera.transform.localRotation = Quaternion.Euler(
                    (-15 * easyprog - 25) * Vector3.right +
                    180 * Vector3.up
                    );

                // Maps HudPosShow from -0.2..1.2 onto 0..1; a HudPosShow of 0.5 gives 0.5.
                float difpos = (HudPosShow + 0.2f) / (HudPosShowMax + 0.2f);


                // Orthographic size goes from 80 to fullcirclesize with the full view, and up to
                // 1.3 times that as the HUD slides out along MinimapReduceCurve.
                MiniMapCamera.orthographicSize = Mathf.Lerp(80, fullcirclesize, minimapfullview) * Mathf.Lerp(1, 1.3f, MinimapReduceCurve.Evaluate(difpos));
                // The viewport moves from the base corner rect to a centred rect starting at
                // (0.25, 0.25), 0.5 wide and 0.75 tall.
                MiniMapCamera.rect = new Rect(
                    Mathf.Lerp(Minimap_BaseRect.x, 0.25f, easyprog),
                    Mathf.Lerp(Minimap_BaseRect.y, 0.25f, easyprog),
                    Mathf.Lerp(Minimap_BaseRect.width, 0.5f, easyprog),
                    Mathf.Lerp(Minimap_BaseRect.height, 0.75f, easyprog));

                // Scales the minimap root from 65 to 0.9 × fullcirclesize, and the global
                // _MinimapDistance from 68 to 76 × fullcirclesize / 78.4.
                MinimapCam.transform.localScale = 
					Vector3.one * Mathf.Lerp(65, fullcirclesize * 0.9f, easyprog);
				// 65 here is where texture end, color black, to prevent artefact
                Shader.SetGlobalFloat("_MinimapDistance",
					Mathf.Lerp(68, 76 * (fullcirclesize / 78.4f), easyprog));
            }

			Vector3 newFor = transform.forward;
            MinimapCam.position = Vector3.Lerp(
                new Vector3(CameraCrowdCenter.x, -0.6f, CameraCrowdCenter.z),
                mapcenter - Vector3.up * 0.6f, minimapfullview);
			// Faces world up with the main camera's flattened heading as its up vector, so the map
			// turns with the view.
			MinimapCam.rotation = Quaternion.LookRotation (Vector3.up, new Vector3 (newFor.x, 0, newFor.z).normalized);
            float ClosestIcon = -1;
            Transform ClosestI = null;
            // Objective icons are clamped to a circle of 70 units around the minimap camera in the
            // corner view and 100 in the full view, so distant objectives sit at the edge in their
            // direction.
            float circlemininmap = Mathf.Lerp(70, 100, minimapfullview);

			Vector3 toporigin = MiniMapCamera.transform.forward;

			Vector3 campos = MinimapCam.position;
			campos = new Vector3 (campos.x, 4.9f, campos.z);

            Vector3 meanPoint = PlayerController.meanPointRioters;
			// The crowd marker sits at the crowd point, moved 20 units back along the minimap
			// camera's view axis; it turns toward the move target only while the stick is pushed
			// past 0.2 and the game is not paused.
			MinimapCrowd.position = PlayerController.meanPointRioters - toporigin * 20;

			MinimapCrowd.transform.localScale = Vector3.one * 10;

			if (PlayerController.instance.moveAxis.magnitude > 0.2f && !ManagerGame.instance.gamePaused)
				MinimapCrowd.rotation = Quaternion.LookRotation(Vector3.up, -( PlayerController.goToPoint.transform.position - meanPoint ));

			if (GameOverDone) MinimapCrowd.GetComponent<SpriteRenderer>().enabled = false;

            for (int s = 0; s < objectifs.Count; s++)
            {
                if (objectifs_icons[s] != null)
                {
					Vector3 orderPos = (objectifs[s].transform.position - campos);
					// Only the horizontal offset is clamped; the icon is placed at the height of
					// campos, 4.9.
					Vector3 scdend = Vector3.ClampMagnitude(new Vector3(orderPos.x, 0, orderPos.z), circlemininmap) + campos;
					objectifs_icons[s].transform.position = scdend;
					float dist = Vector3.Distance (scdend, meanPoint);
					// Tracks the icon closest to the crowd point; -1 means none has been measured
					// yet.
					if (ClosestIcon == -1 || dist < ClosestIcon)
					{
						ClosestIcon = dist;
						ClosestI = objectifs_icons [s].transform;
					}
					objectifs_icons[s].forward = toporigin;
					// In the full view icons rise by 3 × their scale, and they are always moved 10
					// units toward the camera.
					objectifs_icons [s].transform.position += (Vector3.up * 3 * minimapfullview) * objectifs_icons [s].localScale.x - toporigin * 10;

                    if(fuck)
                    {
						objectifs_icons[s].GetChild(0).localPosition = new Vector3(0, -1.45f, minimapfullview);
						objectifs_icons[s].GetChild(0).localScale = Vector3.one * 2.7f * minimapfullview;
                    }
                }
            }
            // The objective icon closest to the crowd is drawn at 7.5, the others at 5.5.
            if (ClosestI != null)
            {
                for (int s = 0; s < objectifs.Count; s++)
                {
                    if (objectifs_icons[s] != null)
                    {
                        objectifs_icons[s].localScale = Vector3.one * (objectifs_icons[s] == ClosestI ? 7.5f : 5.5f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a short cutscene through the given points; the call is ignored while one is already
    /// playing. Each point moves from itself to its first child over its CameraIntroPoint Duration,
    /// and mode 3 bridges consecutive points. CanControl false takes control from the player and
    /// FreezeTime sets the time scale to 0.001; mode 2 restores both when it ends.
    /// </summary>
    public void PlayMiniCutscene(Transform[] campoints, CutSceneTrigger.CutsceneSkippableMode SkipMode = CutSceneTrigger.CutsceneSkippableMode.Skippable, bool CanControl = true, bool FreezeTime = false)
    {
        if (specialShortCutsceneMode == -1)
        {
            SkipCutscene = false;
			specialCutscenePoints.Clear ();
			for (int i = 0; i < campoints.Length; i++)
				specialCutscenePoints.Add (campoints [i]);
			if (!CanControl)
				PlayerController.instance.canControl = false;
			skipmodecurrentscene = SkipMode;

			CanUpdateDevices = false;
			specialShortCutsceneMode = 0;
            CinematicMode.gameObject.SetActive(true);
			if (FreezeTime)
            {
				FreezeTimeDuringCutscene = true;
				Time.timeScale = 0.001f;
            }
		}
	}
    /// <summary>
    /// Single point with press-to-skip; FreezeTime also takes control away from the player.
    /// </summary>
    public void PlayMiniCutscene(Transform point, bool FreezeTime = false)
    {
		if (!FreezeTime)
		PlayMiniCutscene(new Transform[] { point });
		else PlayMiniCutscene(new Transform[] { point }, CutSceneTrigger.CutsceneSkippableMode.Skippable, false, true);
    }
    /// <summary>
    /// Two points, played back to back with a crossing move between them.
    /// </summary>
    public void PlayMiniCutscene(Transform point, Transform point2)
    {
		PlayMiniCutscene(new Transform[] { point, point2 });
    }
	/// <summary>
	/// Ignored once gameoversaturation has left 1.
	/// </summary>
	public void SetCrowdCenter(Vector3 newcenter)
	{
		if (gameoversaturation == 1)
			CrowdCenterTarget = newcenter;
	}
	private int regularBuildingHide = 0;
	/// <summary>
	/// Hides what stands between the camera and the crowd: a sphere of radius 2 is cast 15 units
	/// from the camera toward the crowd point on buildingLayer. Standing roofs that are not
	/// landmarks and not the last one attacked are hidden, tree objects are hidden, and background
	/// buildings switch to their cut mesh. Objects that left the cast are restored: every listed
	/// tree at once, but at most one hidden building and one background building per pass.
	/// </summary>
	public void HideBuildingsInSight()
	{
        if (CutscenePos < 1 || !Application.isPlaying)
            return;
        // Runs the cast on one frame and then skips four, so it runs every fifth frame.
        if (regularBuildingHide == 0)
        {
            regularBuildingHide = 4;
			Vector3 origin = new Vector3 (transform.position.x, 0, transform.position.z);
            origin = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            RaycastHit[] hits = Physics.SphereCastAll(origin, 2, (PlayerController.meanPointRioters - origin).normalized, 15, buildingLayer.value);
            List<Transform> newroof = new List<Transform>();
			List<Transform> newbg = new List<Transform>();
			List<Transform> newtrees = new List<Transform>();
            foreach (RaycastHit hit in hits)
            {
                BuildingLevel bl = hit.collider.GetComponent<BuildingLevel>();
                // The roof stays visible if the building has collapsed, is a landmark, or its
                // parent is the building the player last attacked.
                if (bl != null && !bl.collapsed && PlayerController.instance.lastBuildingAttacked != hit.collider.transform.parent.gameObject && !bl.LandMark)
                {
					bl.building.Hide();
					newroof.Add(bl.building.transform);
                }
				ViewCastInfo tree = hit.collider.GetComponent<ViewCastInfo>();
				if (tree != null)
				{
					tree.Hide();
					newtrees.Add(tree.transform);
				}
				if (hit.collider.transform.tag == "BackgroundBuilding")
				{
					Transform bg = hit.collider.transform;
					newbg.Add(bg);
					if (!prevhiddenbg.Contains(bg))
					{
						MeshFilter mf = hit.collider.GetComponent<MeshFilter>();
						Mesh actualmesh = mf.sharedMesh;
						prevhiddenbg.Add(bg);
						// The cut mesh is found by index, using the uncut mesh's position in
						// BuildingsUncut to pick from BuildingsCut; a mesh not in the list is
						// recorded but left unchanged.
						if (BuildingsUncut.Contains(actualmesh))
						{
							mf.sharedMesh = BuildingsCut[BuildingsUncut.IndexOf(actualmesh)];
						}
					}
				}
            }
			// Only the first stale entry is revealed and removed before the loop stops; the rest
			// wait for later passes.
			for (int i = 0; i < prevhiddenthings.Count; i++)
            {
                if (!newroof.Contains(prevhiddenthings[i]))
                {
					prevhiddenthings[i].GetComponent<Building>().Reveal();
                    prevhiddenthings.RemoveAt(i);
                    break;
                }
            }
			// ToArray gives a snapshot to loop over; trees are revealed but not removed from the
			// list here.
			foreach (Transform tree in prevhiddentrees.ToArray())
				if (!newtrees.Contains(tree))
					tree.GetComponent<ViewCastInfo>().Reveal();
			// Restores the uncut mesh by the same index pairing, one background building per pass.
			for (int s = 0; s < prevhiddenbg.Count; s++)
            {
				if (!newbg.Contains(prevhiddenbg[s]))
				{
					MeshFilter mf = prevhiddenbg[s].GetComponent<MeshFilter>();
					if (BuildingsCut.Contains(mf.sharedMesh))
					{
						mf.sharedMesh = BuildingsUncut[BuildingsCut.IndexOf(mf.sharedMesh)];
					}
					prevhiddenbg.RemoveAt(s);
					break;
				}
			}
        } else
            regularBuildingHide = Mathf.Max(0, regularBuildingHide - 1);
	}
	/// <summary>
	/// Draws 20 lines of length |cast|, spaced evenly around a ring of radius rayon about origin,
	/// to show a sphere cast in the editor. The ring is built from up × direction, so a vertical
	/// cast gives a zero vector and every line starts at origin.
	/// </summary>
	public void DebugSphereCast(Vector3 origin, float rayon, Vector3 cast)
	{
		for (int k = 0; k < 20; k++)
		{
			Vector3 newvec = Vector3.Cross(Vector3.up, cast.normalized).normalized * rayon;
			newvec = Quaternion.AngleAxis(k * (360.0f / 20), cast) * newvec;
			Debug.DrawLine(origin + newvec, origin + newvec + cast);
		}
	}




	/// <summary>
	/// Smoothed crowd centre target, crowd-move offset and target, auto-aim point, and the
	/// SmoothDamp velocities that carry state between frames.
	/// </summary>
	private Vector3 CrowdCenterTarget = Vector3.zero;
	private Vector3 CrowdMoveVector = Vector3.zero;
	private Vector3 CrowdMoveTarget = Vector3.zero;
	private Vector3 AutoAimPoint = Vector3.zero;
	private float AutoAimLerp = 0;
	private Vector3 AutoAimVectorAngleAdd = Vector3.zero;
	private Vector3 CrowdCenterVelocity = Vector3.zero;
	private Vector3 CrowdMoveVelocity = Vector3.zero;


	/// <summary>
	/// Turns orbit input into a smoothed rate: the target is input × 1.5 × invertXAxis, reached
	/// with a 0.1 s SmoothDamp, and UpdateCamera applies it with CameraRotateSpeed. A custom camera
	/// angle ignores input, and game over forces the target to 0 so the orbit slows to a stop.
	/// </summary>
	public void Rotate(float RotateValue)
	{
		if (UseCustomCameraAngle) return;
		if (gameoversaturation != 1)
			RotateValue = 0;
		AngleCameraXAdd = Mathf.SmoothDamp(AngleCameraXAdd, RotateValue * 1.5f * invertXAxis, ref RotateSpeedVelocity, 0.1f);
	}
	private bool CanChangeZoom = true;
	/// <summary>
	/// Seconds after a manual zoom during which the automatic zoom-out while walking waits.
	/// </summary>
	public float TimerBeforeAutoDezoomOnWalk = 2;
	[HideInInspector]
	public float invertXAxis = 1;
	private float RotateSpeedVelocity = 0;
	private float ZoomSpeedVelocity = 0;
	/// <summary>
	/// Smooths the zoom rate that UpdateCamera applies to AngleCameraY. While walking with
	/// AngleCameraY below 0.6 and no manual grace time left, the rate eases toward +0.5 whatever
	/// the input. Otherwise input applies only after the intro and, during game over, only from the
	/// user. While walking, a negative input is limited to (0.6 − AngleCameraY) × 2: at 0.7 with
	/// input -1 that gives max(-1, -0.2) = -0.2.
	/// </summary>
	public void Zoom(float ZoomValue, bool DoneByUser)
	{
		if (!CanChangeZoom)
			return;
		if (DoneByUser)
			ManualZoomTimer = TimerBeforeAutoDezoomOnWalk;
		if (AngleCameraY < 0.6f && PlayerController.instance.moveAxis.magnitude != 0 && ManualZoomTimer == 0)
			AngleCameraYAdd = Mathf.SmoothDamp(AngleCameraYAdd, 0.5f, ref ZoomSpeedVelocity, 0.1f);
		else
		{
			if (CutscenePos == 1 && (gameoversaturation == 1 || DoneByUser))
            {
				float newZoomValue = ZoomValue;
				if (PlayerController.instance.moveAxis.magnitude != 0 && ZoomValue < 0 && ManualZoomTimer == 0)
					newZoomValue = Mathf.Max(ZoomValue, (0.6f - AngleCameraY) * 2);
				AngleCameraYAdd = Mathf.SmoothDamp(AngleCameraYAdd, newZoomValue, ref ZoomSpeedVelocity, 0.1f);
			}
		}
		UpdateShadowQuality ();
	}
	/// <summary>
	/// Converts stick input to a flat world direction relative to the camera, normalized so any
	/// non-zero input has length 1: input (1, 1) while facing +z gives about (0.71, 0, 0.71). Zero
	/// input or a paused game gives zero.
	/// </summary>
	public void SetCrowdMove(float xjoystick, float yjoystick)
	{
		Vector3 newCrowdMoveTarget = (new Vector3(transform.right.x, 0, transform.right.z).normalized * xjoystick + new Vector3(transform.forward.x, 0, transform.forward.z).normalized * yjoystick).normalized;

		if (xjoystick == 0 && yjoystick == 0 || ManagerGame.instance.gamePaused)
			newCrowdMoveTarget = Vector3.zero;
		CrowdMoveTarget = newCrowdMoveTarget;
	}


	private float ShakeFactor = 0.8f;
	private float CrowdMoveAmplitude = 2;
	[HideInInspector]
	public int settingsShakeFactor = 5;
	/// <summary>
	/// Strength is scaled by the shake setting over 9, about 0.56 for the default 5. CameraShake
	/// takes the larger of the new and current value, and ShakeFactor the smaller: Shake(1) with
	/// the default setting leaves CameraShake at least 0.56 and ShakeFactor at most 0.44.
	/// </summary>
	public void Shake (float shakeshake, float _shakeFactor = 0.8f)
	{
		float mySF = (settingsShakeFactor / 9.0f);
		CameraShake = Mathf.Max(shakeshake * mySF, CameraShake);
		ShakeFactor = Mathf.Min(_shakeFactor * mySF, ShakeFactor);
	}
	/// <summary>
	/// Runs once per level: frees the cursor, idles the player, hides the HUD and frenzy gauge,
	/// records the surviving rioters for the score and starts WinAnimDelay.
	/// </summary>
	public void PlayWinAnimation()
	{
		if (!WinAnimationPlayed)
		{
			PlayerController.instance.MouseCamMode = false;
            Cursor.lockState = CursorLockMode.None;
			if (ComeFromFirstLevel)
				FadeTransitionScript.ToUse.mutewhenfade = false;
			// With the caterpillar as the only equipped head, save key Head_30 is set to 0 when
			// the level is won.
			if (CaterPillarEquipped)
				SaveLoad.SetInt("Head_" + 30, 0);
			PlayerController.instance.ForceIdle();
			StartCoroutine(WinAnimDelay());
			ShowHUD = false;
			WinAnimationPlayed = true;
			ForScore_RiotersAlive = PlayerController.nbActiveRioters;
			GUIManager.instance.frenzyGauge.transform.parent.gameObject.SetActive(false);
		}
	}
	private float alarmRealGameWon = 0;
	/// <summary>
	/// Darkens the screen to 25% black at 0.5 alpha per second while a one-second timer runs, then
	/// shows the score screen and idles the player.
	/// </summary>
	IEnumerator WinAnimDelay()
	{
		alarmRealGameWon = 1;
		while (alarmRealGameWon > 0)
		{
			Color col = BlackFadeMat.GetColor("_TintColor");
			if (col.a < 0.25f)
			{
				BlackFadeMat.SetColor("_TintColor", new Color(0, 0, 0, Mathf.Min(0.25f, col.a + Time.deltaTime / 2)));
			}
			alarmRealGameWon = Mathf.Max(0, alarmRealGameWon - Time.deltaTime);
            if (alarmRealGameWon == 0)
            {
                PlayRealScoreDisplay();
                PlayerController.instance.timeIdle = 1;
            }
			yield return null;
		}
	}
	public void SplatWindow(float x, float y)
	{
		StartCoroutine(WindowSplatRoutine(x, y));
	}

	private Material WindowSplatMat;
	/// <summary>
	/// Places the splat within ±0.4 by ±0.3 of its parent for inputs 0..1, then fades it over one
	/// second. _step1 is capped at 0.5, so it holds for the first half second and falls to 0 during
	/// the second.
	/// </summary>
	IEnumerator WindowSplatRoutine(float x, float y)
	{
		float fade = 1;
		WindowSplat.enabled = true;
		WindowSplat.transform.parent.localPosition = new Vector3(Mathf.Lerp(-0.4f, 0.4f, x), Mathf.Lerp(-0.3f, 0.3f, y), WindowSplat.transform.parent.localPosition.z);
		while (fade > 0)
		{
			fade = Mathf.Max(0, fade - Time.deltaTime);
			WindowSplatMat.SetFloat("_step1", Mathf.Clamp(fade, 0, 0.5f));
			yield return null;
		}
		WindowSplat.enabled = false;
	}
	/// <summary>
	/// Passes play time, survivors, cops down and totals to the score display; without a
	/// TimeScoreRef the reference time is 60.
	/// </summary>
	public void PlayRealScoreDisplay()
	{
		float timeReference = (refTime != null) ? refTime.TimeReference : 60;
		scoreDisplayer.Play(ForScore_TimePlayed, ForScore_RiotersAlive, ForScore_CopsDown, timeReference, Total_Rioter, Total_Cops, refTime);
		PlayerController.instance.canControl = false;
		PlayerController.instance.ForceIdle();
    }
	/// <summary>
	/// Shows an on-screen notification for each objective the first time it is seen. ObjectifScale
	/// -1 means not seen yet, 0..1 is the pop-in and 1 is done. The test passes when the intro is
	/// over, no cutscene plays, the point 2 units above the objective is inside the screen margins
	/// and in front of the camera, and no building blocks a line from it to the camera. It runs
	/// only on frames where checkobjective is 0, about every half second.
	/// </summary>
	public void UpdateObjectifPos()
	{
		if (checkobjective > 0)
			checkobjective = Mathf.Max(0, checkobjective - Time.deltaTime);
		for (int i = 0; i < objectifs_icons.Count; i++)
		{
			if (objectifs_icons[i] != null)
			{
				if (ObjectifScale[i] != 1)
				{
					Vector3 screenpos = mycam.WorldToViewportPoint(ObjectifObjRef[i].transform.position + Vector3.up * 2);
					if (CutscenePos == 1 && ObjectifScale[i] == -1 && screenpos.x > 0.02f && screenpos.x < 0.98f && screenpos.y <= 0.95f && screenpos.z >= 0 && checkobjective == 0 && specialShortCutsceneMode == -1 &&
						!Physics.Linecast(objectifrefs[i].transform.position + Vector3.up * 2, instance.transform.position, buildingLayer.value))
					{
						ObjectifScale[i] = 0;
					}
					// The pop-in takes 4 seconds along ObjectifPopCurve, scaled by 0.15, or stays
					// hidden in interface mode 2.
					if (ObjectifScale[i] != -1 && ObjectifScale[i] < 1)
					{
						ObjectifScale[i] = Mathf.Min(1, ObjectifScale[i] + Time.deltaTime / 4);
						ObjectifNotif[i].localScale = InterfacePresenceSettings == 2 ? Vector3.zero : Vector3.one * ObjectifPopCurve.Evaluate(ObjectifScale[i]) * 0.15f;
					} 
					// The notification is held inside the screen edges and then converted from
					// viewport to HUD space. Once the scale reaches 1 this block no longer runs,
					// so the notification stays at its last position.
					screenpos = new Vector3 (Mathf.Clamp (screenpos.x, 0.05f, 0.98f), Mathf.Clamp (screenpos.y, 0, 0.95f), screenpos.z);
					Vector3 hudpos = hudcam.ViewportToWorldPoint (screenpos);
					ObjectifNotif [i].position = hudpos;
				}
			}
			else if (ObjectifNotif[i] != null)
			{
				// A hidden objective's notification is destroyed and its slot set to null, keeping
				// the list indexes aligned.
				Destroy(ObjectifNotif[i].gameObject);
				ObjectifNotif[i] = null;
			}
		}
		// Restarts the half-second countdown after a check frame.
		if (checkobjective == 0)
			checkobjective = 0.5f;
	}
	/// <summary>
	/// Called when an objective is completed. It hides and releases the objective's minimap icon,
	/// decrements the remaining count of each task listing it and makes that task shine. If the
	/// count reaches zero, tasks are scanned in order: the first one that is either a finished main
	/// objective or still open decides. A finished main objective, or no open task at all, hides
	/// every panel; otherwise the task is highlighted. Task texts are refreshed at the end.
	/// </summary>
	public void HideObjectif(GameObject reference)
	{
		for (int i = 0; i < objectifrefs.Count; i++)
		{
			if (objectifrefs[i] == reference)
			{
				objectifs_icons[i].GetComponent<Renderer>().enabled = false;
				objectifs_icons[i].GetChild(3).GetComponent<Renderer>().enabled = false;
				objectifs_icons[i].GetChild(0).GetComponent<Renderer>().enabled = false;
				objectifs_icons[i].GetChild(0).GetChild(0).GetComponent<Renderer>().enabled = false;
				objectifs_icons[i].GetChild(1).GetComponent<Renderer>().enabled = false;
				objectifs_icons[i].GetChild(2).GetComponent<Renderer>().enabled = false;
				objectifs_icons[i] = null;
            }
            
		}
        bool lastobj = false;
        int whichtask = 0;
        for (int j = 0; j < tasks.Count; j++)
        {
            if (tasks[j].objs.Contains(reference))
            {
                whichtask = j;
                // Pips are shown for the count before this decrement: with 3 originally and 2
                // remaining, pips 0 and 1 show and pip 2 hides.
                for (int i = 0; i < tasks[j].OriginalParameter; i++)
                {
                    if (i >= tasks[j].Parameter)
                    {
                        tasks[j].TaskObj.GetChild(2 + i).localScale = Vector3.zero;
                    }
                    else
                    {
                        tasks[j].TaskObj.GetChild(2 + i).localScale = Vector3.one;
                    }
                }
                tasks[j].Shine = 1;
                tasks[j].Fade = 4;
                tasks[j].Parameter--;
                if (tasks[j].Parameter <= 0)
                    lastobj = true;
            }
        }
        if(lastobj)
        {
            Tasks_Reminder = true;
            bool lastTask = true;
            for (int i = 0; i < tasks.Count; i++)
            {
                if(tasks[i].Parameter == 0 && tasks[i].MainObjective)
                {
                    lastTask = true;
                    break;
                }
                else if (tasks[i].Parameter > 0)
                {
                    lastTask = false;
                    break;
                }
            }
            if (lastTask)
            {
                for (int i = 0; i < tasks.Count; i++)
                {
                    tasks[i].TaskObj.localScale = Vector3.zero;
					HideAllTasks = true;
                    for (int j = 0; j < tasks[i].OriginalParameter; j++)
                    {
                        tasks[i].TaskObj.GetChild(2 + j).localScale = Vector3.zero;
                    }
                } 
            } else {
                tasks[whichtask].HighLight = 1;
            }
        } else if (tasks.Exists(t => t.objs.Contains(reference))) {
            // Not the last objective of its task, so the task is highlighted; whichtask is the
            // last task that listed the reference.
            tasks[whichtask].HighLight = 1;
        }
        UpdateTasksDesc();
	}
    /// <summary>
    /// True when completing reference would finish the level: its task has one objective left and
    /// is a main objective, or, for other tasks, the remaining counts of all tasks add up to 1.
    /// </summary>
    public bool IsObjectifTheLastOne(GameObject reference)
    {
        bool lastobj = false;
        for (int j = 0; j < tasks.Count; j++)
        {
            if (tasks[j].objs.Contains(reference) && tasks[j].Parameter == 1)
            {
                if (tasks[j].MainObjective)
                    lastobj = true;
                else
                {
                    int total = 0;
                    for (int i = 0; i < tasks.Count; i++)
                        total += tasks[i].Parameter;
                    if (total == 1)
                        lastobj = true;
                }
            }
        }
        return lastobj;
    }
	int unlockheadmode = 0;
	private float unlockheadpos = 0;
	private GameObject cageforunlock;
	/// <summary>
	/// Starts the head-unlock popup for the given cage. It resets every part to zero scale, fills
	/// the localized name and new-animal texts and their shadow children, shows the given mesh and
	/// material, and starts UpdateHeadUnlock. A call while an unlock is running only changes the
	/// cage the popup follows.
	/// </summary>
	public void StartHeadUnlock(GameObject cage, int idunlock, Mesh mesh, Material mat)
	{
		cageforunlock = cage;
        if (!UnlockingHead)
        {
			UnlockingHead = true;
            UnlockHeadStarSpeed = 1.0f;
			HeadUnlock.gameObject.SetActive(true);
			unlockheadmode = 0;
			unlockheadpos = 0;
			HeadUnlock.transform.localScale = Vector3.zero;
			unlockrays.GetComponent<Renderer> ().enabled = false;
			unlocknewanimal.localScale = Vector3.zero;
			unlockname.localScale = Vector3.zero;
			unlockicon.transform.localScale = Vector3.zero;
			//will get the phrase in the inspector Locale as "Animal_" + idunlock
			Glossary.GetWithFont("Animal_" + idunlock, unlockname.GetComponent<TextMesh>());
            Glossary.GetWithFont("Animal_" + idunlock, unlockname.transform.GetChild(0).GetComponent<TextMesh>());
            Glossary.GetWithFont("UI_NewAnimal", unlocknewanimal.GetComponent<TextMesh>());
            Glossary.GetWithFont("UI_NewAnimal", unlocknewanimal.transform.GetChild(0).GetComponent<TextMesh>());

			unlockicon.GetComponent<MeshFilter>().mesh = mesh;
			unlockicon.GetComponent<MeshRenderer>().material = mat;
			// The material passed in is marked with _Unknown = 1 and kept as unlockheadmat for the
			// reveal; it is the caller's material itself.
			mat.SetFloat("_Unknown", 1);
			unlockheadmat = mat;
			StartCoroutine(UpdateHeadUnlock());

		}
	}

	private Transform unlockstar;
	private Transform unlockrays;
	private Transform unlockname;
    private Transform unlocknewanimal;
	private Transform unlockicon;

	/// <summary>
	/// Steps the popup through modes 0, 2, 3, 4, 5 and back to 0: a 1/3 s spinning grow with three
	/// turns, a 1 s settle as the star slows, a 1/3 s reveal with flash, rays and name, a 1 s hold,
	/// and a 0.2 s squash-out, about 2.9 s in all. Each frame it also follows the cage, 5 units
	/// above it, in HUD space. The loop ends when mode 5 clears UnlockingHead.
	/// </summary>
	IEnumerator UpdateHeadUnlock()
	{
		float headsizemultiply = 0.8f;
		while (UnlockingHead)
		{
			unlockstar.Rotate(Vector3.forward, Time.deltaTime * (10 + HeadUnlockRotateCurve.Evaluate(UnlockHeadStarSpeed) * 200));
			unlockrays.Rotate(Vector3.forward, -Time.deltaTime * 100);
			float sc = 0;
			switch (unlockheadmode)
			{
				case 0:
					if (unlockheadpos == 0)
						Sound.Manager.Roulette.Play();
					unlockheadpos = Mathf.Min(1, unlockheadpos + Time.deltaTime * 3);
					HeadUnlock.transform.localScale = Vector3.one * CutsceneCurve.Evaluate(unlockheadpos) * headsizemultiply;
					unlockicon.transform.localScale = Vector3.one * 0.65f * CutsceneCurve.Evaluate(unlockheadpos);
					headunlockpivot.localRotation = Quaternion.Euler(Vector3.forward * unlockheadpos * 360 * 3);
					sc = HideHUDCurve.Evaluate(1 - unlockheadpos);
					unlocknewanimal.localScale = new Vector3(1 + sc, 1 - sc, 1);
					if (unlockheadpos == 1)
					{
						unlockheadpos = 0;
						unlockheadmode = 2;
					}
					break;
				// Mode 2 ends with the unlock sound, a hit flash, the rays and sparkles, and
				// _Unknown cleared on the head material.
				case 2:
					
					unlockheadpos = Mathf.Min(1, unlockheadpos + Time.deltaTime * 1);
					UnlockHeadStarSpeed = 1 - unlockheadpos;
					HeadUnlock.transform.localScale = Vector3.one * (1 - unlockheadpos / 1 * 0.15f) * headsizemultiply;
					headunlockpivot.localRotation = Quaternion.Euler(Vector3.forward * HeadUnlockRotateCurve.Evaluate(1 - unlockheadpos) * 360);
					if (unlockheadpos == 1)
					{
						Sound.Manager.Animal_Unlock.Play();
						unlockheadpos = 0;
						unlockheadmode = 3;
						unlockheadmat.SetFloat("_Hit", 1);
						unlockheadmat.SetFloat("_Unknown", 0);
						unlockrays.GetComponent<Renderer>().enabled = true;

						HeadUnlock.transform.localScale = Vector3.one * headsizemultiply;
						HeadUnlock.FindChild("sparkles").GetComponent<ParticleSystem>().Play();
					}
					break;
				// Mode 3 pulses the icon up to 0.4 above its 0.65 scale, fades the hit flash and
				// tints the rays along UnlockRayGradient.
				case 3:
					unlockheadpos = Mathf.Min(1, unlockheadpos + Time.deltaTime * 3);
					unlockicon.transform.localScale = Vector3.one * (0.65f + Mathf.Sin(unlockheadpos * Mathf.PI) * 0.4f);
					unlockheadmat.SetFloat("_Hit", 1 - unlockheadpos);
					sc = HideHUDCurve.Evaluate(1 - unlockheadpos);
					unlockname.localScale = new Vector3(1 + sc, 1 - sc, 1);
					unlockrays.GetComponent<Renderer>().material.SetColor("_TintColor", UnlockRayGradient.Evaluate(unlockheadpos));
					if (unlockheadpos == 1)
					{
						unlockheadpos = 0;
						unlockheadmode = 4;
					}
					break;
				case 4:
					unlockheadpos = Mathf.Min(1, unlockheadpos + Time.deltaTime * 1);
					if (unlockheadpos == 1)
					{
						unlockheadpos = 0;
						unlockheadmode = 5;
					}
					break;
				case 5:
					unlockheadpos = Mathf.Min(1, unlockheadpos + Time.deltaTime * 5);
					sc = HideHUDCurve.Evaluate(unlockheadpos);
					HeadUnlock.localScale = new Vector3(1 - sc, 1 + sc, 1) * headsizemultiply;
					if (unlockheadpos == 1)
					{
						unlockheadpos = 0;
						unlockheadmode = 0;
						HeadUnlock.gameObject.SetActive(false);
						UnlockingHead = false;
					}
					break;
			}
			// Uses the main camera's screen projection and the HUD camera's unprojection, keeping
			// the popup's own depth.
			Vector3 screenpos = mycam.WorldToScreenPoint(cageforunlock.transform.position + Vector3.up * 5);
			Vector3 hudpos = hudcam.ScreenToWorldPoint(screenpos);
			HeadUnlock.position = new Vector3(hudpos.x, hudpos.y, HeadUnlock.position.z);
			yield return null;
		}
	}
	/// <summary>
	/// Picks the head's cell in a 5-column texture grid with cells of 0.2: modx = head mod 23, the
	/// column is modx mod 5 and the row, counted from the top, is modx / 5. Head 7 gives offset
	/// (0.4, 0.6).
	/// </summary>
	public void SetRightUnlockHead(int head)
	{
		int modx = head % 23;
		unlockheadmat.SetTextureOffset("_MainTex", new Vector2((modx % 5) * 0.2f, 0.8f - Mathf.Floor(modx / 5f) * 0.2f));
	}
	/// <summary>
	/// Called repeatedly with a rising progress. The first call, while the circle image is still
	/// off, plays the death theme, slows time and turns on the circle and color correction. Later
	/// calls apply gameoversaturation as saturation while it is positive, then switch once to
	/// grayscale with a ramp offset of saturation / 8, and size the circle from bigcircle at
	/// progress.
	/// </summary>
	public void GameOver(float progress)
	{
		if (LastDeadRioter != null)
		{
			SetCrowdCenter(LastDeadRioter.position);
		}
		SetCrowdMove(0, 0);
		if (!gameover_circle.GetComponent<Image>().enabled)
		{
            Sound.Manager.DeathTheme.Play();
            ManagerGame.instance.SlowMotion(3);
			gameover_circle.GetComponent<Image>().enabled = true;
			EffectColorCorrection.enabled = true;
		} else {
			if (gameoversaturation > 0)
			{
				EffectColorCorrection.saturation = gameoversaturation;
			} else {
				if (EffectColorCorrection.enabled)
				{
					EffectColorCorrection.enabled = false;
					EffectGrayScale.enabled = true;
				}
				EffectGrayScale.rampOffset = gameoversaturation / 8;
				
			}
			GameOverCircleMat.SetFloat ("_Size", bigcircle.Evaluate(progress));
		}
	}
	/// <summary>
	/// Flashes the damage tint at 0.5 alpha, which Update fades out, and counts the death.
	/// </summary>
	public void LoseRioter()
	{
		damagehudalpha = 0.5f;
		Color newcol = DamageQuadMat.GetColor ("_TintColor");
		DamageQuadMat.SetColor ("_TintColor", new Color (newcol.r, newcol.g, newcol.b, damagehudalpha));
        BoulonTech.Instance.DeadRioters++;
	}
	private float damagehudalpha = 0;

	private Material unlockheadmat;
	private Material DamageQuadMat;
	private Material GameOverCircleMat;

	private Material Mat_RingFocus;
    [HideInInspector]
    public GrayscaleEffect EffectGrayScale;
    [HideInInspector]
    public ColorCorrectionCurves EffectColorCorrection;

    /// <summary>
    /// Last marker style applied: 1 explosive, 0 normal, 10 neutral, -1 none yet; SetLockColor
    /// reapplies sprites only when the style changes.
    /// </summary>
    internal int lastlockcolor = -1;
	SpriteRenderer spriteRendererLockTarget;
	SpriteRenderer spriteRendererLockTargetShadow;
	SpriteRenderer spriteRendererLockSubTarget;
	SpriteRenderer spriteRendererLockSubTargetShadow;
	SpriteRenderer spriteRendererLockLT;
	public GameObject InputSpriteExplosives;
    private TextMesh explosivePropNumber;
	/// <summary>
	/// Switches the lock sprites and colors between normal and explosive targets, with the inner
	/// ring's alpha from AimLockLife. For explosives the trigger hint shows as the gamepad sprite
	/// for gamepad play and as the input sprite otherwise.
	/// </summary>
	public void SetLockColor(bool Explosive)
	{
		if(Explosive)
		{
			if (lastlockcolor != 1)
			{
				lastlockcolor = 1;
				spriteRendererLockTarget.sprite = spriteLockTargetExplosive;
				spriteRendererLockTargetShadow.sprite = spriteLockTargetExplosive;
				spriteRendererLockTarget.color = colorLockExplosive;
				spriteRendererLockSubTarget.color = new Color(colorLockExplosive.r, colorLockExplosive.g, colorLockExplosive.b, AimLockLife);
				spriteRendererLockTargetShadow.color = colorLockShadowExplosive;
				spriteRendererLockSubTargetShadow.color = colorLockShadowExplosive;
				
                if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.GamePad)
                {
                    spriteRendererLockLT.transform.localScale = Vector3.one;
					InputSpriteExplosives.SetActive (false);
				}
                else
                {
                    spriteRendererLockLT.transform.localScale = Vector3.zero;
					InputSpriteExplosives.SetActive (true);
				}
			}
				
			
		} else
		{
			if (lastlockcolor != 0)
			{
				lastlockcolor = 0;
				spriteRendererLockTarget.sprite = spriteLockTarget;
				spriteRendererLockTargetShadow.sprite = spriteLockTarget;
				spriteRendererLockTarget.color = colorLockNormal;
				spriteRendererLockSubTarget.color = new Color(colorLockNormal.r, colorLockNormal.g, colorLockNormal.b, AimLockLife);
				spriteRendererLockTargetShadow.color = colorLockShadowNormal;
				spriteRendererLockSubTargetShadow.color = colorLockShadowNormal;
				spriteRendererLockLT.transform.localScale = Vector3.zero;
				InputSpriteExplosives.SetActive (false);
			}
		}
	}
	/// <summary>
	/// Each LateUpdate turns the inner ring back on; with keyboard control, interface mode other
	/// than 2, no mouse camera and no target, it then resets the marker to neutral.
	/// </summary>
	public void FixLockWhenMouseAndNoTarget()
    {

		spriteRendererLockSubTarget.enabled = true;
		spriteRendererLockSubTargetShadow.enabled = true;
		if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && InterfacePresenceSettings != 2 && !PlayerController.instance.MouseCamMode && PlayerController.instance.aimPoint.transform.position == new Vector3(-999, -999, -999))
        {
            SetLockToWhiteNeutral();
        }
        
    }
    /// <summary>
    /// Neutral marker: blank circle in white with a black shadow, inner ring and aim line off,
    /// container at its fully popped scale, shadows offset again and explosive hints hidden.
    /// </summary>
    public void SetLockToWhiteNeutral()
    {
		lastlockcolor = 10;
		spriteRendererLockTarget.sprite = SprCircleTargetBlank;
		spriteRendererLockTargetShadow.sprite = SprCircleTargetBlank;
		spriteRendererLockTarget.color = Color.white;
		spriteRendererLockTargetShadow.color = Color.black;
		spriteRendererLockSubTarget.enabled = false;
		spriteRendererLockSubTargetShadow.enabled = false;
		lineAim.SetWidth(0, 0);
		LockTargetContainer.localScale = Vector3.one * LockTargetCurve.Evaluate(1);
		LockSubTarget.localScale = Vector3.one * (2 - LockTargetCurve.Evaluate(1));
		LockTarget.GetChild(0).position = LockTarget.position + new Vector3(1, -1, 0) * 0.01f;
		LockSubTarget.GetChild(0).position = LockSubTarget.position + new Vector3(1, -1, 0) * 0.01f;
		spriteRendererLockLT.transform.localScale = Vector3.zero;
		InputSpriteExplosives.SetActive (false);
	}
	/// <summary>
	/// Registers one objective: adds its minimap icon and screen notification, tinted with its
	/// type's color and icon (white and entry 0's icon when no type matches), and adds it to a
	/// task. An objective of a type already present joins that task, raising its count and keeping
	/// the highest Order; LandMark objectives always create a new task. InitTasks copies counts
	/// into OriginalParameter once, so later additions get no new panel or pips.
	/// </summary>
	public void AddTask(Task.TaskType typeoftask, int parameter, string name, GameObject gameobj, bool overridecompletion, int order)
	{
		bool isalreadyadd = false;
		for (int i = 0; i < tasks.Count; i++)
			if (tasks[i].currentTask == typeoftask)
			{
				isalreadyadd = true;
				break;
			}
        if (typeoftask == Task.TaskType.LandMark)
            isalreadyadd = false;
		Color col = Color.white;
		Sprite spr = taskcolors[0].Icon;
		for (int i = 0; i < taskcolors.Length; i++)
			if (taskcolors[i].type == typeoftask)
			{
				col = taskcolors[i].col;
				spr = taskcolors[i].Icon;
				break;
			}

		objectifs.Add(gameobj);
		objectifs_icons.Add(Instantiate(MinimapIcon_Objectif) as Transform);
		int last = objectifs_icons.Count - 1;
		objectifs_icons[last].GetComponent<SpriteRenderer>().color = col;
		objectifs_icons[last].GetChild (3).GetComponent<SpriteRenderer>().color = col;
		objectifs_icons[last].GetChild(0).GetComponent<SpriteRenderer>().color = col;
		// Render queue 9000 draws the objective icon after the rest of the minimap.
		objectifs_icons[last].GetComponent<Renderer>().material.renderQueue = 9000;
		objectifs_icons[last].GetChild(3).GetComponent<SpriteRenderer>().sprite = spr;
		// The icon starts 26 units up, above the objective; UpdateMiniMap repositions it on every
		// camera update.
		objectifs_icons[last].position = new Vector3(objectifs[last].transform.position.x, 26, objectifs[last].transform.position.z);
		objectifs_icons[last].name = "Minimap_Objectif";
		objectifs_icons[last].parent = PlayerController.instance.transform.parent;
		objectifs_icons[last].SetSiblingIndex(0);

		objectifrefs.Add(gameobj);
		ObjectifNotif.Add(Instantiate(ObjectifIconRef) as Transform);
		last = ObjectifNotif.Count - 1;
		
		ObjectifNotif[last].GetComponent<SpriteRenderer>().enabled = true;
		ObjectifNotif[last].GetComponent<SpriteRenderer>().color = col;
		ObjectifNotif[last].GetChild(0).GetComponent<SpriteRenderer>().color = col;
		ObjectifNotif[last].GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
		ObjectifNotif[last].GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
		ObjectifNotif[last].GetChild(2).GetComponent<SpriteRenderer>().enabled = true;
		ObjectifNotif[last].GetChild(0).GetComponent<SpriteRenderer>().sprite = spr;
		ObjectifObjRef.Add(gameobj);
		// -1 marks the notification as not seen yet, which UpdateObjectifPos waits for before
		// starting the pop-in.
		ObjectifScale.Add(-1);
		ObjectifNotif [last].localScale = Vector3.zero;
		if (!isalreadyadd)
		{
			tasks.Add(new Task(typeoftask, parameter, name, gameobj, col, spr));
			tasks[tasks.Count - 1].Order = order;
			if (overridecompletion) tasks[tasks.Count - 1].MainObjective = true;
		} else {
			for (int i = 0; i < tasks.Count; i++)
			{
				if (tasks[i].currentTask == typeoftask)
                {
					tasks[i].Order = Mathf.Max(tasks[i].Order, order);
					if (overridecompletion) tasks[i].MainObjective = true;
					tasks[i].Parameter ++;
					tasks[i].objs.Add(gameobj);
					break;
				}
			}
		}
	}
	/// <summary>
	/// Builds the task panels once, when the HUD first shows. Tasks are sorted by Order, the
	/// template panel serves the first task and is cloned for the others, and each panel gets one
	/// pip per objective plus a small corner position and a big centred one. The counts at this
	/// moment become OriginalParameter.
	/// </summary>
	public void InitTasks()
	{
		Tasks_Ready = true;
		if (tasks.Count > 0)
		{
			bool rangedaccortocetordre = false;
			// Sort: swap the first adjacent pair out of order and restart, until a pass reaches
			// the last pair without a swap. Orders [3, 1, 2] become [1, 3, 2], then [1, 2, 3],
			// then the pass completes; equal orders keep their relative order.
			if (tasks.Count > 1)
				do
				{
					for (int i = 0; i < tasks.Count - 1; i++)
					{
						if (tasks[i].Order > tasks[i + 1].Order)
						{
							Task ex1 = tasks[i];
							Task ex2 = tasks[i + 1];
							tasks[i] = ex2;
							tasks[i + 1] = ex1;
							break;
						} else if (i == tasks.Count - 2) {
							rangedaccortocetordre = true;
						}
						
					}
				} while(!rangedaccortocetordre);
			tasks[0].TaskObj = TaskReference;
			for (int i = 0 ; i < tasks.Count; i ++)
			{
				if (i >= 1)
				{
					tasks[i].TaskObj = Instantiate (TaskReference) as Transform;
					tasks[i].TaskObj.SetParent (TaskReference.parent, false);
					tasks [i].TaskObj.SetSiblingIndex(TaskReference.GetSiblingIndex());
				}
				tasks[i].Desc = tasks[i].TaskObj.GetChild(1).GetComponent<Text>();
				tasks[i].Rect = tasks[i].Desc.GetComponent<RectTransform>();
				tasks[i].TextRect = tasks[i].Desc.GetComponent<RectTransform>();
				tasks[i].Frame = tasks[i].TaskObj.GetChild(0).GetComponent<Image>();
				tasks[i].FrameRect = tasks[i].Frame.GetComponent<RectTransform>();
				tasks[i].Visible = false;
			}
			for (int i = 0; i < tasks.Count; i ++)
			{
				tasks[i].OriginalParameter = tasks[i].Parameter;
				tasks[i].NumberOfTaskForDesc = tasks[i].Parameter;
				tasks[i].DelayAppear = 0.3f;
                if(Application.loadedLevelName == "LevelTokyoIntroLevel")
                    DelayObjectiveEnabled = false;
				tasks[i].TaskObj.GetChild (2).GetChild (0).GetComponent<Image> ().color = tasks[i].col;
				tasks[i].TaskObj.GetChild (2).GetChild (0).GetComponent<Image> ().sprite = tasks[i].TaskSprite;
				// Extra pips are clones of the first, stacked 54 units apart from y = 170: the
				// second at 116 and the third at 62.
				if (tasks[i].OriginalParameter > 1)
				{
					for (int j = 1; j < tasks[i].OriginalParameter; j++)
					{
						Transform SquareIcon = Instantiate(tasks[i].TaskObj.GetChild(2))as Transform;
						SquareIcon.SetParent(tasks[i].TaskObj, false);
						SquareIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(tasks[i].TaskObj.GetChild(2).GetComponent<RectTransform>().anchoredPosition.x, 170 - (27.0f * 2) * j);
					}
				}
				// The text moves down 56 per extra objective from -60, and its width shrinks by
				// the same amount from 320; with 3 objectives y is -172 and the width 208, and the
				// frame widens by 112.
				tasks[i].Rect.anchoredPosition = new Vector2(tasks[i].Rect.anchoredPosition.x, -60 - (Mathf.Ceil(tasks[i].NumberOfTaskForDesc - 1)) * (28.0f * 2));
				tasks[i].FrameRect.sizeDelta = new Vector2(tasks[i].TextRect.sizeDelta.x / 0.8f + (Mathf.Ceil(tasks[i].NumberOfTaskForDesc - 1)) * (28.0f * 2) + 70, tasks[i].FrameRect.sizeDelta.y);
				tasks[i].Rect.sizeDelta = new Vector2(320 - (-60 - tasks[i].Rect.anchoredPosition.y), tasks[i].Rect.sizeDelta.y);
				Vector2 coord = tasks[i].TaskObj.GetComponent<RectTransform>().anchoredPosition;
				// Panels are spread 25 apart around y = 145 in the corner and 27 apart around y =
				// -135 in the centre: for three tasks, 170, 145, 120 and -108, -135, -162. Each
				// panel starts 30 above its big position.
				tasks[i].TaskObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(coord.x, 145 -25 * (-(tasks.Count - 1) / 2.0f + i));
				tasks[i].smallPosition = tasks[i].TaskObj.GetComponent<RectTransform>().anchoredPosition;
				tasks[i].bigPosition = new Vector2(0, -135 - 27 * (-(tasks.Count - 1) / 2.0f + i));
				tasks [i].TaskObj.GetComponent<RectTransform> ().anchoredPosition = tasks [i].bigPosition + Vector2.up * 30;
			}

			UpdateTasksDesc();

		}
	}
	/// <summary>
	/// Rebuilds each task's text from the localized entry for its type, choosing the singular or
	/// plural form by the original count and the done form when nothing remains; LandMark uses the
	/// task's own name as the key. [c] and [/c] become a color tag in the task's color at full
	/// alpha. Types without a case here, and Statue or ProtectPoint tasks with more than one
	/// objective, get an empty text.
	/// </summary>
	public void UpdateTasksDesc()
	{
		for (int t = 0; t < tasks.Count; t++)
		{
			string desc = string.Empty;
			if(tasks[t].currentTask == Task.TaskType.Friend)
			{
                if (tasks[t].Parameter == 0)
                {
                    desc = Glossary.GetTradOnly("UI_ObjTokyo0_1", Glossary.GlossaryEntry.Any, false);
                } else {
					desc = Glossary.GetTradOnly("UI_ObjTokyo0", Glossary.GlossaryEntry.Any, false);
				}
			}
            if (tasks[t].currentTask == Task.TaskType.Antenna)
            {
                if (tasks[t].OriginalParameter == 1)
                {
                    if (tasks[t].Parameter == 0)
                    {
                        desc = Glossary.GetTradOnly("UI_AntennaBroken", Glossary.GlossaryEntry.Any, false);
                    }
                    else {
                        desc = Glossary.GetTradOnly("UI_Antenna", Glossary.GlossaryEntry.Any, false);
                    }
                }
                else {
                    if (tasks[t].Parameter == 0)
                    {
                        desc = Glossary.GetTradOnly("UI_AntennasBroken", Glossary.GlossaryEntry.Any, false);
                    }
                    else {
                        desc = Glossary.GetTradOnly("UI_Antennas", Glossary.GlossaryEntry.Any, false);
                    }
                }
            }
            if (tasks[t].currentTask == Task.TaskType.FreeFlag)
			{
				if (tasks[t].OriginalParameter == 1)
				{
					if (tasks[t].Parameter == 0)
					{
                        desc = Glossary.GetTradOnly("UI_ObjFlagTaken", Glossary.GlossaryEntry.Any, false);
                    }
					else {
                        desc = Glossary.GetTradOnly("UI_ObjFlag", Glossary.GlossaryEntry.Any, false);
                    }
				} else {
					if (tasks[t].Parameter == 0)
					{							
                        desc = Glossary.GetTradOnly("UI_ObjFlagsTaken", Glossary.GlossaryEntry.Any, false);
                    }
					else {
                        desc = Glossary.GetTradOnly("UI_ObjFlags", Glossary.GlossaryEntry.Any, false);
                    }
				}
			}
			if (tasks[t].currentTask == Task.TaskType.Statue && tasks[t].OriginalParameter == 1)
			{
				if (tasks[t].Parameter == 0)
				{
                    desc = Glossary.GetTradOnly("UI_ObjStatueBroken", Glossary.GlossaryEntry.Any, false);
                }
				else {
                    desc = Glossary.GetTradOnly("UI_ObjStatue", Glossary.GlossaryEntry.Any, false);
                }
			}
            if (tasks[t].currentTask == Task.TaskType.LandMark)
            {
                if (tasks[t].Parameter == 0)
                {
                    desc = Glossary.GetTradOnly(tasks[t].Name, Glossary.GlossaryEntry.Any, false);
                }
                else {
                    desc = Glossary.GetTradOnly(tasks[t].Name, Glossary.GlossaryEntry.Any, false);
                }
            }
            if (tasks[t].currentTask == Task.TaskType.CopBuilding)
			{
				if (tasks[t].OriginalParameter == 1)
				{
					if (tasks[t].Parameter == 0)
					{
                        desc = Glossary.GetTradOnly("UI_ObjCopBaseDestroyed", Glossary.GlossaryEntry.Any, false);
                    }
					else {
                        desc = Glossary.GetTradOnly("UI_ObjCopBase", Glossary.GlossaryEntry.Any, false);
                    }
				} else {
					if (tasks[t].Parameter == 0)
					{							
                        desc = Glossary.GetTradOnly("UI_ObjCopBasesDestroyed", Glossary.GlossaryEntry.Any, false);
                    }
					else {
                        desc = Glossary.GetTradOnly("UI_ObjCopBases", Glossary.GlossaryEntry.Any, false);
                    }
				}
			}
			if (tasks[t].currentTask == Task.TaskType.ProtectPoint && tasks[t].OriginalParameter == 1)
			{
				if (tasks[t].Parameter == 0)
				{
                    desc = Glossary.GetTradOnly("UI_CartProtected", Glossary.GlossaryEntry.Any, false);
                }
				else {
                    desc = Glossary.GetTradOnly("UI_ProtectCart", Glossary.GlossaryEntry.Any, false);
                }
			}
			if (tasks[t].currentTask == Task.TaskType.RocketSabotage)
            {
				if (tasks[t].Parameter == 0)
				{
                    desc = Glossary.GetTradOnly("UI_SpaceshipSabotaged", Glossary.GlossaryEntry.Any, false);
                }
				else {
                    desc = Glossary.GetTradOnly("UI_SpaceshipBomb", Glossary.GlossaryEntry.Any, false);
                }
			}
			Color newcol = new Color(tasks[t].col.r, tasks[t].col.g, tasks[t].col.b, 1);
			desc = desc.Replace("[c]", "<color=" + RGBToHex(newcol) + ">");
			desc = desc.Replace("[/c]", "</color>");
			// The font is applied on the first call only.
			if (MustGetTaskFont)
				Glossary.GetWithFont("Menu_Riot", tasks[t].Desc);
			tasks[t].Desc.text = desc;
		}
        MustGetTaskFont = false;
    }
    /// <summary>
    /// Animates the minimap ring and the task panels on unscaled time. After a short wait once the
    /// HUD shows, tasks appear one at a time, 0.3 s apart. Each then shines, fades out over a few
    /// seconds, counts down removed pips with a blink, and moves between its corner and centre
    /// positions by highlight and minimap view. When no task is highlighted any more, the minimap
    /// ring focus replays.
    /// </summary>
    public void UpdateTaskDisplay()
	{
			float MinimapCircleShow = CutsceneCurve.Evaluate(minimapfullview);
			if (FocusMinimap != 1)
			{
				FocusMinimap = Mathf.Min(1, FocusMinimap + Time.unscaledDeltaTime * 1.5f);
				// 1 − (1 − f)² eases out, giving 0.75 at f = 0.5, and EasyCurve eases again; the
				// ring's size opens from 0.07 to 0.44 while its weight falls from 0.1 to 0.
				float yolo = 1 - (1 - FocusMinimap) * (1 - FocusMinimap);
				Mat_RingFocus.SetFloat("_Size", Mathf.Lerp(0.07f, 0.44f, EasyCurve.Evaluate(yolo)));
				Mat_RingFocus.SetFloat("_Weight", Mathf.Lerp(0.1f, 0, EasyCurve.Evaluate(yolo)));
			}
			if (delayTaskAppear > 0 && ShowHUD)
			{
				delayTaskAppear = Mathf.Max(0, delayTaskAppear - Time.unscaledDeltaTime * 3);
				return;
			}


			for (int t = 0; t < tasks.Count; t++)
			{
				// A waiting task counts down only while DelayObjectiveEnabled, and is held just
				// above 0 while focusminimapdelay is non-zero. The loop stops at the first waiting
				// task, so later tasks wait their turn.
				if (tasks[t].DelayAppear > 0)
				{
					if (DelayObjectiveEnabled)
						tasks[t].DelayAppear = Mathf.Max(0, tasks[t].DelayAppear - Time.unscaledDeltaTime * 1);
					if (focusminimapdelay != 0 && tasks[t].DelayAppear == 0)
						tasks[t].DelayAppear += 0.05f;
					// Appearing: the frame and text turn on, the pips for the count show and Fade
					// starts at 4.
					if (tasks[t].DelayAppear == 0)
					{
						tasks[t].Shine = 1;
						Sound.Manager.GUIGainRioter.Play();
						tasks[t].Frame.GetComponent<Image>().enabled = true;
						tasks[t].Desc.enabled = true;
						for (int j = 0; j < Mathf.Ceil(tasks[t].NumberOfTaskForDesc); j ++)
							tasks[t].TaskObj.GetChild (2 + j).localScale = Vector3.one;
						tasks[t].Fade = 4;
						tasks[t].Frame.color = Color.white;
					}
					break;
				} else {
					// The shine fades over 0.5 s from white to the dark frame color, while a
					// highlighted task bounces along BounceTaskCurve; the frame width is refitted
					// to the text offset.
					if (tasks[t].Shine > 0)
					{
						tasks[t].Desc.enabled = true;
						tasks[t].Shine = Mathf.Max(0, tasks[t].Shine - Time.unscaledDeltaTime * 2);
						tasks[t].Frame.color = Color.Lerp(TaskBlackColor, Color.white, tasks[t].Shine);
						tasks[t].Desc.color = Color.white;
						for (int p = 1; p < Mathf.Ceil(tasks[t].NumberOfTaskForDesc); p++)
							tasks[t].TaskObj.GetChild(1 + p).localScale = Vector3.one;

						if (tasks[t].HighLight == 1)
							tasks[t].TaskObj.localScale = 0.4f * Vector3.one * BounceTaskCurve.Evaluate(1 - tasks[t].Shine);
						if (tasks[t].Shine == 0)
						{
							tasks[t].Fade = 4;
						}
						float reducesize = -tasks[t].Rect.anchoredPosition.y - 60;

						tasks[t].FrameRect.sizeDelta = new Vector2(tasks[t].TextRect.sizeDelta.x / 0.8f + reducesize + 90, tasks[t].FrameRect.sizeDelta.y);
					} else {
						// With the full map open, Fade is held at 2 or more, so panels stay up.
						if (minimapfullview == 1)
							tasks[t].Fade = Mathf.Max(tasks[t].Fade, minimapfullview * 2);
						if (tasks[t].Fade > 0)
						{
							// A highlighted task's displayed count slides down to the remaining
							// count at 2 per second. Pips above it hide, remaining ones show, and
							// the pip being removed blinks as floor(count × 6) changes parity,
							// about every 1/12 s.
							if (tasks[t].HighLight == 1 && tasks[t].NumberOfTaskForDesc > tasks[t].Parameter)
							{
								tasks[t].NumberOfTaskForDesc = Mathf.Max(tasks[t].Parameter, tasks[t].NumberOfTaskForDesc - (Time.unscaledDeltaTime * 2));
								for (int p = 0; p < tasks[t].OriginalParameter; p++)
								{
									if (p >= tasks[t].NumberOfTaskForDesc)
									{
										tasks[t].TaskObj.GetChild(2 + p).localScale = Vector3.zero;
									}  else if (p < tasks[t].Parameter)
									{
										tasks[t].TaskObj.GetChild(2 + p).localScale = Vector3.one;
									} else  if (Mathf.Floor(tasks[t].NumberOfTaskForDesc * 6) % 2 == 0)
                                    {
										tasks[t].TaskObj.GetChild(2 + p).localScale = Vector3.zero;
									} else
									{
										tasks[t].TaskObj.GetChild(2 + p).localScale = Vector3.one;
									}
								}
							} 
							// The text slides up at 200 per second toward the position for the
							// shown count, never above -30, and its width follows.
							float killminus = Mathf.Min(-30, - 60 - (Mathf.Ceil(tasks[t].NumberOfTaskForDesc - 1)) * (28.0f * 2));
							if (tasks[t].Rect.anchoredPosition.y < killminus)
							{
								tasks[t].Rect.anchoredPosition = new Vector2(tasks[t].Rect.anchoredPosition.x, Mathf.Min(killminus, tasks[t].Rect.anchoredPosition.y + Time.unscaledDeltaTime * 200));
								tasks[t].Rect.sizeDelta = new Vector2(320 - (-60 - tasks[t].Rect.anchoredPosition.y), tasks[t].Rect.sizeDelta.y);
							}
							// Once every task's Fade is at or below 3.5, highlights fade over 1/3
							// s. When none is left and the HUD shows, the minimap ring replays,
							// and on LevelTokyoIntroLevel the minimap tutorial appears.
							float timetodisappear = 3.5f;
							if (tasks[t].Fade <= timetodisappear && tasks[t].NumberOfTaskForDesc == tasks[t].Parameter && tasks[t].HighLight > 0)
							{
								bool allund = true;
								for (int i = 0; i < tasks.Count; i++)
								{
									if (tasks[i].Fade > timetodisappear)
									{
										allund = false;
										break;
									}
								}
								if (allund)
									tasks[t].HighLight = Mathf.Max(0, tasks[t].HighLight - Time.unscaledDeltaTime * 3);

								bool exact = true;
								for (int i = 0; i < tasks.Count; i++)
								{
									if (tasks[i].HighLight > 0)
									{
										exact = false;
										break;
									}
								}
								if (exact && ShowHUD)
								{
									FocusMinimap = 0;
									if (Application.loadedLevelName == "LevelTokyoIntroLevel")
                                    {
										MinimapInstruction.localScale = Vector3.one * 0.3f;
										CheckMinimapUsage = true;
									}

								}

								// When a completion has set Tasks_Reminder, the end of the
								// highlight makes every task shine once more with its remaining
								// pips.
								if (Tasks_Reminder && tasks[t].HighLight == 0)
								{
									Tasks_Reminder = false;
									for (int i = 0; i < tasks.Count; i++)
									{
										tasks[i].Shine = 1;
										tasks[i].Fade = 4;
										for (int j = 0; j < tasks[i].OriginalParameter; j++)
										{
											if (j >= tasks[i].Parameter)
											{
												tasks[i].TaskObj.GetChild(2 + j).localScale = Vector3.zero;
											}
											else
											{
												tasks[i].TaskObj.GetChild(2 + j).localScale = Vector3.one;
											}
										}
									}
								}
							}
							// Fade drops by 0.5 per second and snaps to 0 once below 1, so a panel
							// started at 4 stays up for 6 s; with the HUD hidden it is capped at 2
							// and drops faster.
							tasks[t].Fade = Mathf.Max(0, tasks[t].Fade - Time.unscaledDeltaTime / 2);
                            if (tasks[t].Fade < 1 && tasks[t].Fade != 0)
                                tasks[t].Fade = 0;
							if (!ShowHUD)
								tasks[t].Fade = Mathf.Max(0, Mathf.Min(2, tasks[t].Fade - Time.unscaledDeltaTime));
							// Clamp01(Fade × 4) stays 1 for any Fade of 0.25 or more, so panels
							// are mostly fully shown or hidden, unless the full map holds them;
							// the text toggles only when visibility changes.
							float Fade = Mathf.Max (Mathf.Clamp01 (tasks [t].Fade * 4), minimapfullview);
							tasks[t].Frame.color = Color.Lerp(NoAlpha(TaskBlackColor), TaskBlackColor, Fade);

							if (Fade == 0 && tasks[t].Visible)
							{
								tasks[t].Visible = false;
								tasks[t].Desc.enabled = false;
							}
                            if (Fade != 0 && !tasks[t].Visible)
                            {
                                tasks[t].Visible = true;
                                tasks[t].Desc.enabled = true;
                            }
							// Scale 0.3 normally, up to 0.4 with highlight or the full map, and 0
							// while a fade transition is active.
							tasks[t].TaskObj.localScale = FadeTransitionScript.Instance != null ? Vector3.zero : Vector3.Lerp(0.3f * Vector3.one, 0.4f * Vector3.one, Mathf.Max(EasyCurve.Evaluate(tasks[t].HighLight), MinimapCircleShow));
							
							// Pip size follows IconReduceCurve over the last sixth of Fade and
							// drops to 0 when Fade reaches 0.
							if (tasks[t].NumberOfTaskForDesc == tasks[t].Parameter)
							{
								for (int j = 0; j < Mathf.Floor(tasks[t].NumberOfTaskForDesc); j++)
									tasks[t].TaskObj.GetChild(2 + j).localScale = Vector3.one * Mathf.Clamp01(Mathf.Ceil(tasks[t].Fade)) * IconReduceCurve.Evaluate(Mathf.Clamp01(tasks[t].Fade * 6));
							}
						}
					}
                    // Position: the corner spot blended toward 50 above the centre spot by
                    // highlight, then toward the centre spot by the minimap circle.
                    if (Tasks_Ready)
                    {
						tasks[t].Fade = Mathf.Max(tasks[t].Fade, minimapfullview);
                        tasks[t].TaskObj.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(Vector2.Lerp(
							tasks[t].smallPosition,
							tasks[t].bigPosition + Vector2.up * 50,
							EasyCurve.Evaluate(tasks[t].HighLight))
							, tasks[t].bigPosition, MinimapCircleShow);
					}
						
					// Once the final objective is done, every panel stays at zero scale.
					if (HideAllTasks)
						tasks[t].TaskObj.localScale = Vector3.zero;
				}
			}

	}
	public Color NoAlpha(Color col)
	{
		return new Color (col.r, col.g, col.b, 0);
	}
	/// <summary>
	/// A single hex digit for 0..15; any value outside that range throws.
	/// </summary>
	private string GetHex(int dec)
	{
		string charHex = "0123456789ABCDEF";
		string hex = "" + charHex[dec];
		return hex;
	}
	/// <summary>
	/// Builds #RRGGBBAA from channels in 0..1, truncating each × 255: (1, 0.5, 0, 1) gives
	/// #FF7F00FF. Channels outside 0..1 give digits out of range.
	/// </summary>
	private string RGBToHex(Color color) 
	{
		int r = (int)(color.r * 255);
		int g = (int)(color.g * 255);
		int b = (int)(color.b * 255);
		int a = (int)(color.a * 255);

		string strR = GetHex((int)(Mathf.Floor((float)(r/16))));
		string strRDec = GetHex((int)(Mathf.Round((float)(r%16))));

		string strG = GetHex((int)(Mathf.Floor((float)(g/16))));
		string strGDec = GetHex((int)(Mathf.Round((float)(g%16))));

		string strB = GetHex((int)(Mathf.Floor((float)(b/16))));
		string strBDec = GetHex((int)(Mathf.Round((float)(b%16))));

		string strA = GetHex((int)(Mathf.Floor((float)(a/16))));
		string strADec = GetHex((int)(Mathf.Round((float)(a%16))));
		string returncode = "#" + strR + strRDec + strG + strGDec + strB + strBDec + strA + strADec;
		return returncode;
	}
	/// <summary>
	/// Starts a pooled shock wave in the first free slot; the Time parameter hides UnityEngine.Time
	/// inside this method and becomes the duration.
	/// </summary>
	public void ShockWave (Vector3 worldPosition, float Size = 1, float Time = 0.5f, float Force = 1)
	{
		for (int i = 0; i < maxnbshockwave; i++)
		{
			if (shock_available[i])
			{
				StartCoroutine(PlayShockWave (i, worldPosition, Time, Size, Force));
				break;
			}
		}
	}
	/// <summary>
	/// Switches the main camera to orthographic with size 8.2 and a near plane of -50, so objects
	/// behind the camera position are still drawn.
	/// </summary>
	public void SwitchToRetroMode()
	{
        mycam.orthographic = true;
        mycam.orthographicSize = 8.2f;
        mycam.nearClipPlane = -50;
	}
	/// <summary>
	/// Holds its slot for duration seconds. The distortion quad follows the world point's
	/// projection into HUD space, grows from 0.3 to 1 times size × 4, and its bump strength falls
	/// from force × 128 to 0, 64 at the midpoint for force 1. It is hidden during cutscenes, game
	/// over and the win; afterwards the slot is freed.
	/// </summary>
	public IEnumerator PlayShockWave (int id, Vector3 worldpos, float duration, float size, float force)
	{
		shock_available[id] = false;
		shock_render[id].enabled = true;
		float progress = 0;
		while (progress < 1)
		{
			progress = Mathf.Min(1, progress + (Time.deltaTime / duration));
			Vector3 screenpos = mycam.WorldToScreenPoint (worldpos);
			Vector3 hudpos = hudcam.ScreenToWorldPoint (screenpos);
			shock_transform[id].position = new Vector3 (hudpos.x, hudpos.y, 0);
			shock_transform[id].localScale = Vector3.one * Mathf.Lerp(0.3f, 1, progress) * size * 4;
			if (specialShortCutsceneMode != -1 || GameOverDone || WinAnimationPlayed)
			{
				shock_render [id].enabled = false;
			} else {
				shock_render [id].enabled = true;
			}
			shock_mat[id].SetFloat("_BumpAmt", (int)((1 - progress) * force * 128));
			yield return null;
		}
		shock_available[id] = true;
		shock_render[id].enabled = false;
		yield return null;
	}
	/// <summary>
	/// Collects the children of CamPoints that carry a CameraIntroPoint flagged IntroCutscene, in
	/// child order, as the intro path; without CamPoints the array holds one null entry.
	/// </summary>
	public void Specific_Awake()
	{
        List<Transform> list = new List<Transform>();
		if(GameObject.Find("CamPoints"))
		{
            Transform tr = GameObject.Find("CamPoints").transform;
            for (int i = 0; i < tr.childCount; i++)
            {
                if (tr.GetChild(i).GetComponent<CameraIntroPoint>() && tr.GetChild(i).GetComponent<CameraIntroPoint>().IntroCutscene)
                    list.Add(tr.GetChild(i));
            }
            CinematicPoints = list.ToArray();
        } else
        {
            CinematicPoints = new Transform[1];
            CinematicPoints[0] = null;
        }
	}
	/// <summary>
	/// Sets the intro title to a city name derived from the first three letters of the level key,
	/// and keeps the level name as subtitle unless it equals the city name ignoring case. Without a
	/// subtitle the title moves down to y = -1.3. The subtitle and title shadow get their own
	/// material copies for the shine.
	/// </summary>
	public void Specific_Start()
    {
        Title.parent.localScale = Vector3.one;
		((TextMesh)Title.GetComponent<TextMesh>()).text = MainMenu.LevelName;
		((TextMesh)Title.GetChild(0).GetComponent<TextMesh>()).text = MainMenu.LevelName;
        string supername = "valenciennes";
        switch(MainMenu.LevelPlayingKey.Substring(0, 3))
        {
            case "Tok":
                supername = "tokyo";
            break;
            case "Par":
                supername = "paris";
                break;
            case "Mia":
                supername = "miami";
                break;
            case "Rey":
                supername = "reykjavik";
                break;
            case "Ana":
                supername = "anarland";
                break;
            // Event levels read the key's last character as a number: 0 to 4 give tokyo, 5 to 7
            // paris, 8 miami and 9 reykjavik, and Event_0 is forced to -1, which gives tokyo. Only
            // one character is read, so Event_12 counts as 2.
            case "Eve":
                supername = "tokyo";
                int eventid = int.Parse(MainMenu.LevelPlayingKey.Substring(MainMenu.LevelPlayingKey.Length - 1));
                if (MainMenu.LevelPlayingKey == "Event_0")
                    eventid = -1;
                if (eventid <= 4)
                    supername = "tokyo";
                else if (eventid <= 7)
                    supername = "paris";
                else if (eventid == 8)
                    supername = "miami";
                else
                    supername = "reykjavik";
                if (eventid <= -1)
                    supername = "tokyo";
                break;
        }
        if (MainMenu.EventMode)
            supername = "preview riot";
        ((TextMesh)Title.GetComponent<TextMesh>()).text = supername.ToUpper();
        ((TextMesh)Title.GetChild(0).GetComponent<TextMesh>()).text = supername.ToUpper();
        subtitletext = MainMenu.LevelName;
        if (subtitletext.ToUpper() == supername.ToUpper())
            subtitletext = string.Empty;
        ((TextMesh)SubTitle.GetComponent<TextMesh>()).text = string.Empty;
		((TextMesh)SubTitle.GetChild(0).GetComponent<TextMesh>()).text = string.Empty;
        cadresprite = Cadre.GetComponent<SpriteRenderer>();
        colcadre = cadresprite.color;
		cadresprite.color = new Color(colcadre.r, colcadre.g, colcadre.b, 0);
        colsubtitle = ((TextMesh)SubTitle.GetComponent<TextMesh>()).color;

		((TextMesh)SubTitle.GetComponent<TextMesh>()).GetComponent<Renderer>().material = Instantiate(((TextMesh)SubTitle.GetComponent<TextMesh>()).GetComponent<Renderer>().material) as Material;
		((TextMesh)SubTitle.GetComponent<TextMesh>()).GetComponent<Renderer>().material.SetColor("_ShineColor", Color.white);
		((TextMesh)SubTitle.GetComponent<TextMesh>()).GetComponent<Renderer>().material.SetFloat ("_ShineSlide", -1);

		Title.GetChild (0).GetComponent<Renderer>().material = Instantiate(Title.GetChild (0).GetComponent<Renderer>().material) as Material;
		Title.GetChild (0).GetComponent<Renderer>().material.SetFloat ("_ShineSlide", -1);
        if (subtitletext == string.Empty)
        {
            Title.localPosition = new Vector3(Title.localPosition.x, -1.3f, Title.localPosition.z);
        }
    }
    private string subtitletext = string.Empty;
    /// <summary>
    /// Plays the level-title entrance until EntrancePos reaches 1. After a 1 s delay AngleIntro
    /// rises over 5 s; the frame alpha follows sin(π·AngleIntro), title and subtitle slide in from
    /// opposite sides by EntranceCurve × 8, the subtitle types in, and the shine and color pulses
    /// follow their curves.
    /// </summary>
    public void Specific_Update()
	{
		if (EntrancePos != 1)
		{
			if (IntroDelay > 0)
				IntroDelay = Mathf.Max(0, IntroDelay - Time.deltaTime);
			else
				AngleIntro = Mathf.Min(1, AngleIntro + Time.deltaTime / 5);
			((SpriteRenderer)cadresprite).color = new Color(colcadre.r, colcadre.g, colcadre.b, Mathf.Min(1, Mathf.Sin(AngleIntro * Mathf.PI)) * colcadre.a);
			float variable = Mathf.Cos(AngleIntro * Mathf.PI) * Mathf.Pow(Mathf.Abs(Mathf.Cos(AngleIntro * Mathf.PI)), 6);
			variable = EntranceCurve.Evaluate(AngleIntro);
			// The subtitle types in between AngleIntro 0.2 and 0.4: at 0.3, a 10-character
			// subtitle shows its first 5 characters.
			float introProgress = Mathf.Clamp01((AngleIntro - 0.2f) * 5);
			((TextMesh)SubTitle.GetComponent<TextMesh>()).text = subtitletext.Substring(0, (int)(subtitletext.Length * introProgress));
			((TextMesh)SubTitle.GetChild(0).GetComponent<TextMesh>()).text = subtitletext.Substring(0, (int)(subtitletext.Length * introProgress));
			Title.localPosition = Vector3.right * 8 * variable + new Vector3(0, Title.localPosition.y, Title.localPosition.z);
			Title.GetChild (0).localPosition = new Vector3 (0.03f * VolumeCurve.Evaluate(AngleIntro), Title.GetChild (0).localPosition.y, Title.GetChild (0).localPosition.z);
			Title.GetChild (0).GetComponent<Renderer> ().material.SetFloat ("_ShineSlide", SlideShineCurve.Evaluate(AngleIntro));
			SubTitle.localPosition = Vector3.right * -8 * variable + new Vector3(0, SubTitle.localPosition.y, SubTitle.localPosition.z);
			SubTitle.GetComponent<Renderer> ().material.SetFloat ("_ShineSlide", -SlideShineCurve.Evaluate(AngleIntro));
			((TextMesh)SubTitle.GetComponent<TextMesh>()).color = Color.Lerp(colsubtitle, Color.white, ShineCurve.Evaluate(AngleIntro));
			if (LevelTitleAnimState == 1)
			{
				state = Mathf.Min(1, state + Time.deltaTime * 2);
                ((SpriteRenderer)cadresprite).color = new Color(colcadre.r, colcadre.g, colcadre.b, colcadre.a * state);
			}
			// EntrancePos advances only once LevelTitleAnimState is at least 1; until then this
			// whole block keeps running every frame.
			if (LevelTitleAnimState >= 1)
				EntrancePos = Mathf.Min(1, EntrancePos + Time.deltaTime * 2);
		}
	}
    public void Specific_ClearIntro() { }

	public Transform DeadCopContainer;
	#region INTRO VARIABLE
	public Renderer WindowSplat;
	#endregion


}
