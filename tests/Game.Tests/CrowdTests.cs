// Keyboard or gamepad prompts, a level (pause, win, loss, restart, stats), camera and HUD, steering the crowd, growing the crowd.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// A level scene with only what the crowd's paths read: the managers (sound, particles, music, perks, player, game),
// the camera with its HUD and intro point, the settings prefab that binds the keys, the pause menu and a crowd.
// Open builds it under an inactive root (tweak inspector values there), Play wakes it and runs the intro. Reusable.
public static class Level
{
	/// <summary>
	/// Root is the inactive level root that Open builds. RioterPrefab and CopPrefab are the
	/// templates that Rioter, Cop and the cage helpers clone, so Open must run before any of them.
	/// </summary>
	public static GameObject Root, RioterPrefab, CopPrefab;
	/// <summary>
	/// These key codes are bound in SettingsPrefab, and the keyboard tests press them through
	/// EngineHost.SetKey. Changing one here changes both the binding and the press. The prompt test
	/// expects the dash key's text to read "LeftShift", the name of DashKey.
	/// </summary>
	public static readonly KeyCode AttackKey = KeyCode.Space, DashKey = KeyCode.LeftShift, StompKey = KeyCode.E, InfoKey = KeyCode.Tab, PauseKey = KeyCode.Escape;

	// The object at path under parent (made with its parents if missing; scene objects get a RectTransform) and its T.
	public static T At<T>(Transform parent, string path, bool asset = false) where T : Component
	{
		// The walk starts at parent. Each segment of path is looked up under the node reached so
		// far, so At<Text>(gauge, "Count/Number") finds or makes Count under gauge, then Number
		// under Count, and returns Number's Text.
		Transform t = parent;
		foreach (string name in path.Split('/'))
		{
			// t is null only while the walk is still at a null parent. A root-level segment is
			// therefore never found, so every call with a null parent makes a new object, even
			// when one with that name already exists.
			Transform child = t == null ? null : t.FindChild(name);
			if (child == null)
			{
				// asset chooses between a prefab template from EngineHost.CreatePrefab and a plain
				// scene object.
				GameObject go = asset ? EngineHost.CreatePrefab(name) : new GameObject(name);
				// The RectTransform is added before the object is parented, so UI components such
				// as Image and Text can sit at any depth of a scene path.
				if (!asset) go.AddComponent<RectTransform>();
				// SetParent with worldPositionStays false leaves the new node at local zero under
				// its parent. With t null, the node stays at the scene root.
				go.transform.SetParent(t, false);
				child = go.transform;
			}
			t = child;
		}
		// An existing T is reused, so asking twice for the same path and type adds nothing the
		// second time. For example, Hud's five pause labels all get the single "Label" Text.
		return t.GetComponent<T>() ?? (T)(object)t.gameObject.AddComponent(typeof(T));
	}

	/// <summary>
	/// Because the parent is null, each call makes a new root-level prefab named name that carries
	/// a T.
	/// </summary>
	static GameObject Prefab<T>(string name) where T : Component { return At<T>(null, name, true).gameObject; }

	/// <summary>
	/// crowd is the number of starting rioters and level is the scene loaded first. Every test
	/// starts here, and the defaults give three rioters in LevelTokyo02.
	/// </summary>
	public static void Open(int crowd = 3, string level = "LevelTokyo02")
	{
		Application.LoadLevel(level);
		// One engine step lets the scene load take effect before the level objects are built.
		EngineHost.Step();
		// pickables is a static list, so it is emptied here rather than left holding entries from
		// an earlier test.
		CuteRioter.pickables.Clear();
		Root = new GameObject("Level");
		// The root is deactivated before anything is built under it. Every object made under r
		// stays asleep until Play, which is why tests can set inspector values between Open and
		// Play.
		Root.SetActive(false);
		Transform r = Root.transform;
		// The mixer, clip and group created here are shared by every sound effect, the music
		// track, the fade prefab, the settings screen and the pause GUI.
		AudioMixer mixer = EngineHost.CreateAsset<AudioMixer>("Mixer");
		AudioClip clip = EngineHost.CreateAsset<AudioClip>("Clip");
		AudioMixerGroup group = EngineHost.CreateAsset<AudioMixerGroup>("Sfx");
		GameObject particle = Prefab<ParticleSystem>("Particle");
		// All seven particle resource paths resolve to the same particle prefab, under the prefix
		// "Prefabs/Particles/PE - ".
		foreach (string p in new[] { "DashRioter", "DoubleDashRioter", "PickupProp", "ChargeComplete", "RiotChargeLoad", "animaWaken", "animalSleep" })
			EngineHost.AddResource("Prefabs/Particles/PE - " + p, particle);
		EngineHost.AddResource("Prefabs/Divers/FadeTransition", FadePrefab(mixer));
		EngineHost.AddResource("Prefabs/Signs&Feedbacks/WarningSign", Prefab<MeshRenderer>("WarningSign"));

		Sound sound = At<Sound>(r, "Sound");
		sound.mixer = mixer;
		sound.SoundPrefab = Prefab<AudioSource>("SoundFx").transform;
		sound.SoundPrefab.gameObject.AddComponent<Script_SoundEffect>();
		// Reflection visits Sound's public instance fields. Any field holding one of the three
		// effect kinds gets the shared clip and group. A field of another type, or a null one, is
		// left as it is. The melody gets a one-note order at pitch 1.
		foreach (FieldInfo f in typeof(Sound).GetFields())
		{
			object v = f.GetValue(sound);
			if (v is SoundEffect_Simple s) { s.mysound = clip; s.Output = group; }
			if (v is SoundEffect_Cluster c) { c.mysound = new[] { clip }; c.Output = group; }
			if (v is SoundEffect_Melody m) { m.MySounds = new[] { clip }; m.SoundOrder = new[] { 0 }; m.PitchOrder = new[] { 1f }; m.Output = group; }
		}
		Particle particles = At<Particle>(r, "Particles");
		// MagicParticle fields of Particle are handled the same way, each pointing at the shared
		// particle prefab.
		foreach (FieldInfo f in typeof(Particle).GetFields())
			if (f.GetValue(particles) is MagicParticle m) m.part = particle;
		// Music holds a single track, tagged Tokyo, for both LevelTokyo01 and LevelTokyo02.
		At<Music>(r, "Music").Tracks.Add(new TrackData { Place = TrackData.TrackPlace.Tokyo, Track = clip });

		BoulonTech perks = At<BoulonTech>(r, "Perks");
		Transform gauge = perks.transform;
		// Each Perma call gives its slot an Icon image and a Name text, then returns the slot
		// object.
		perks.Perma1 = Perma(gauge, "Perma1"); perks.Perma2 = Perma(gauge, "Perma2"); perks.Perma3 = Perma(gauge, "Perma3");
		perks.FrameRef = Perma(gauge, "Frame");
		perks.GaugeRef = At<Image>(gauge, "Gauge").gameObject;
		perks.CountRef = At<Image>(gauge, "Count").gameObject;
		// The HUD test finds this text with GameObject.Find("Number") and expects it to show the
		// crowd count.
		At<Text>(gauge, "Count/Number");
		perks.PopCountRef = At<Text>(gauge, "Pop").gameObject;
		perks.NotifierRef = At<Outline>(gauge, "Notifier").gameObject;
		At<Image>(gauge, "Notifier");
		// "C/D" makes C under Notifier and then D under C, and each node on these paths gets an
		// Image.
		foreach (string n in new[] { "A", "B", "C/D", "E" }) At<Image>(gauge, "Notifier/" + n);
		perks.AliveGaugeRef = At<Image>(gauge, "Alive").gameObject;
		perks.DeadGaugeRef = At<Image>(gauge, "Dead").gameObject;
		perks.BlinkGauge = At<Image>(gauge, "Blink").gameObject;
		perks.GaugeShine = At<Image>(gauge, "Shine").gameObject;
		perks.PowerRioterMin = At<Text>(gauge, "PowerMin");

		PlayerController player = At<PlayerController>(r, "Player");
		player.mainmixer = mixer;
		ManagerGame game = At<ManagerGame>(r, "GameMaster");
		game.prefabSettings = SettingsPrefab(mixer);
		// Both light fields point at one prefab, so the Light added on the next line sits on that
		// shared object.
		game.pointLightExplosion = game.pointLightExplosionHuge = Prefab<LightFlash>("LightExplosion");
		game.pointLightExplosion.AddComponent<Light>();
		// All three decal fields share one array instance.
		game.decalsImpact = game.decalsDeepImpact = game.decalsDeepImpactDust = new[] { Prefab<MeshRenderer>("Decal") };
		// The curve eases from 0.2 at time 0 to 1 at time 1.
		game.deathSlowTime = AnimationCurve.EaseInOut(0, 0.2f, 1, 1);
		RioterPrefab = MakeRioterPrefab();
		CopPrefab = MakeCopPrefab();
		// Rioters are laid on a grid three wide: index i goes to x = i % 3 and z = i / 3. The
		// default three stand at x 0, 1 and 2 on z 0, so the crowd's mean starts near (1,0,0), and
		// a fourth rioter would open a row at (0,0,1). Tests place cops, props and cages relative
		// to that point.
		for (int i = 0; i < crowd; i++) Rioter(new Vector3(i % 3, 0, i / 3));

		MakeCamera(r);
		Hud(r, mixer);
		// The intro lasts half a second. Its End child sits 10 up and 10 back from the intro
		// point.
		At<CameraIntroPoint>(r, "CamPoints/Intro").Duration = 0.5f;
		At<Transform>(r, "CamPoints/Intro/End").localPosition = new Vector3(0, 10, -10);
	}

	// Wakes the level and runs its intro cinematic to its end.
	public static void Play()
	{
		Root.SetActive(true);
		// The loop steps at most 300 frames and stops early once the intro is done and CutscenePos
		// has reached 1. If the intro is not done, the failure message lists up to three engine
		// exceptions.
		for (int i = 0; i < 300 && !(AnarCam.instance.IntroDone && AnarCam.instance.CutscenePos == 1); i++) EngineHost.Step();
		Assert.True(AnarCam.instance.IntroDone, string.Join("\n", EngineHost.Exceptions.Take(3)));
	}

	// A rioter of the level (asleep as under "RiotersSleeping"), an instance of the rioter prefab.
	public static CuteRioter Rioter(Vector3 at, bool asleep = false)
	{
		// isSleeping is set on the prefab before cloning so that the clone starts in the asked
		// state. It is reset straight after, so later clones default to awake.
		RioterPrefab.GetComponent<SleepMode>().isSleeping = asleep;
		GameObject rioter = (GameObject)UnityEngine.Object.Instantiate(RioterPrefab, at, Quaternion.identity);
		RioterPrefab.GetComponent<SleepMode>().isSleeping = false;
		// While Root is still inactive, the clone is parented under it and wakes with the level on
		// Play. After Play, the clone stays at the scene root and is live at once.
		// worldPositionStays true keeps it at the point asked.
		if (!Root.activeSelf) rioter.transform.SetParent(Root.transform, true);
		return rioter.GetComponent<CuteRioter>();
	}

	// A camera shot of the level for its short cutscenes: the point and the end it travels to.
	public static Transform Shot(string name, float duration = 0.5f)
	{
		// Because the parent is Root, asking twice for the same name reuses the same shot and only
		// updates its duration.
		CameraIntroPoint shot = At<CameraIntroPoint>(Root.transform, name);
		shot.Duration = duration;
		At<Transform>(shot.transform, "End");
		return shot.transform;
	}

	// A classic cop of the level, facing the way asked, its vision cone 1 to 5 units ahead.
	public static CuteCop Cop(Vector3 at, float facing = 0)
	{
		// facing is a yaw in degrees: 0 looks along +z, 90 along +x and 180 along -z. Parenting
		// follows the same rule as Rioter.
		GameObject cop = (GameObject)UnityEngine.Object.Instantiate(CopPrefab, at, Quaternion.Euler(0, facing, 0));
		if (!Root.activeSelf) cop.transform.SetParent(Root.transform, true);
		return cop.GetComponent<CuteCop>();
	}

	static GameObject MakeCopPrefab()
	{
		GameObject go = Prefab<CapsuleCollider>("Cop");
		go.tag = "Character";
		go.AddComponent<Rigidbody>();
		CuteCop cop = go.AddComponent<CuteCop>();
		cop.navMeshAgent = go.AddComponent<NavMeshAgent>();
		cop.characterActive = true;
		// These nodes are prefab parts made with asset true, so they carry no RectTransform.
		At<SkinnedMeshRenderer>(go.transform, "Graph/Body", true);
		At<Animator>(go.transform, "Graph", true);
		At<Transform>(go.transform, "Particles", true);
		cop.headAnchor = At<Transform>(go.transform, "Graph/HeadAnchor", true).gameObject;
		cop.type = 1;
		cop.idleMove = false;
		// The box is 4 by 2 by 4 and centred 3 units ahead. It covers 1 to 5 units forward and 2
		// units to each side. A cop at (0,0,10) facing 180 therefore watches world z 5 to 9 for x
		// between -2 and 2.
		BoxCollider cone = At<BoxCollider>(go.transform, "Cone", true);
		cone.isTrigger = true;
		cone.size = new Vector3(4, 2, 4);
		cone.transform.localPosition = new Vector3(0, 0, 3);
		cone.gameObject.AddComponent<MeshRenderer>();
		cone.gameObject.AddComponent<PoliceDetector>();
		return go;
	}

	static GameObject Perma(Transform parent, string name)
	{
		At<Image>(parent, name + "/Icon");
		At<Text>(parent, name + "/Name");
		// The slot was created by the At calls above, so FindChild always finds it here.
		return parent.FindChild(name).gameObject;
	}

	static GameObject MakeRioterPrefab()
	{
		GameObject go = Prefab<CapsuleCollider>("Rioter");
		go.tag = "Character";
		go.layer = 13;
		go.AddComponent<Rigidbody>();
		NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
		go.AddComponent<SleepMode>();
		CuteRioter rioter = go.AddComponent<CuteRioter>();
		rioter.navMeshAgent = agent;
		rioter.characterActive = true;
		At<SkinnedMeshRenderer>(go.transform, "Graph/Body", true);
		At<Animator>(go.transform, "Graph", true);
		At<Transform>(go.transform, "Particles", true);
		rioter.headAnchor = At<Transform>(go.transform, "Graph/HeadAnchor", true).gameObject;
		// The Moumoute part and the head container sit under Graph, next to Body and HeadAnchor.
		rioter.MoumoutePart = At<MeshRenderer>(go.transform, "Graph/Moumoute", true);
		rioter.headContainer = At<Transform>(go.transform, "Graph/Heads", true);
		// Eighteen head slots are made, each with a MeshRenderer and a MeshFilter.
		// SkinAdapter.MeshTex below is also sized 18.
		for (int i = 0; i < 18; i++)
		{
			At<MeshRenderer>(rioter.headContainer, "Head" + i, true);
			At<MeshFilter>(rioter.headContainer, "Head" + i, true);
		}
		rioter.SkinAdapter = go.AddComponent<SkinTexAdapt>();
		rioter.SkinAdapter.MeshTex = new int[18];
		// The rioter has a single texture and a single skin colour, white.
		rioter.SkinAdapter.RioterTex = new Texture[] { EngineHost.CreateAsset<Texture2D>("RioterTex") };
		rioter.skincolors = new[] { Color.white };
		return go;
	}

	// Prefabs/Divers/FadeTransition: the black overlay with the loading sprite first, the logo and the stripes.
	static GameObject FadePrefab(AudioMixer mixer)
	{
		// Loading is made before Logo and Stripes, so it is the overlay's first child, as the
		// comment above notes.
		FadeTransitionScript fade = At<FadeTransitionScript>(null, "FadeTransition", true);
		fade.gameObject.AddComponent<MeshRenderer>();
		At<SpriteRenderer>(fade.transform, "Loading", true);
		fade.logorender = At<MeshRenderer>(fade.transform, "Logo", true);
		fade.StripeQuad = At<MeshRenderer>(fade.transform, "Stripes", true).transform;
		fade.Mixer = mixer;
		return fade.gameObject;
	}

	// The settings screen prefab of a level, with one panel that binds the game's keys.
	static GameObject SettingsPrefab(AudioMixer mixer)
	{
		SettingScreen settings = At<SettingScreen>(null, "Settings", true);
		// The Canvas is made first. Its RectTransform is added on the next call's object, and
		// optionsMainParent is then found by name.
		At<Canvas>(settings.transform, "Canvas", true).gameObject.AddComponent<RectTransform>();
		At<Transform>(settings.transform, "Canvas/BasicScreen", true);
		settings.optionsMainParent = settings.transform.FindChild("Canvas").gameObject;
		// The panel and option templates are separate root prefabs, not children of the settings
		// screen, and the screen only holds references to them.
		settings.prefabPanel = At<ScrollRect>(null, "Panel", true).gameObject;
		At<RectTransform>(settings.prefabPanel.transform, "Content", true);
		GameObject option = At<SettingScreenOption>(null, "Option", true).gameObject;
		option.AddComponent<RectTransform>();
		// The option template carries five image children, a Title text and a SwitchText that has
		// both the switch component and a Text.
		foreach (string n in new[] { "Icon", "Back", "Switch", "GaugeBack", "GaugeFill" }) At<Image>(option.transform, n, true);
		At<Text>(option.transform, "Title", true);
		At<SettingScreenOptionSwitch>(option.transform, "SwitchText", true).gameObject.AddComponent<Text>();
		settings.prefabOptions = option;
		settings.MixerForLowPass = mixer;
		// Each pair is an input id and its key. The id doubles as the text shown for the key.
		var keys = new[] { ("Input_Attack", AttackKey), ("Input_Dash", DashKey), ("Input_Stomp", StompKey), ("Input_Info", InfoKey), ("Input_Pause", PauseKey) };
		// One panel holds an Input element for each pair, with its default key code and saving to
		// the cloud turned off.
		settings.settingPanels = new[] { new SettingPanel { settingElements = keys.Select(k => new SettingElement { keyId = k.Item1, keyText = k.Item1, type = SettingScreen.SettingType.Input, keyCode = k.Item2, savedOnCloud = false }).ToArray() } };
		return settings.gameObject;
	}

	static void MakeCamera(Transform r)
	{
		Transform cam = At<Camera>(r, "AnarCam").transform;
		// The MainCamera tag is what Unity's Camera.main looks up.
		cam.tag = "MainCamera";
		// The image effects are added before AnarCam, so its colour-correction and grayscale
		// fields can be wired with GetComponent on the next lines.
		foreach (Type t in new[] { typeof(LineRenderer), typeof(Bloom), typeof(AntialiasingAsPostEffect), typeof(ColorCorrectionCurves), typeof(GrayscaleEffect) })
			cam.gameObject.AddComponent(t);
		AnarCam anar = cam.gameObject.AddComponent<AnarCam>();
		anar.EffectColorCorrection = cam.GetComponent<ColorCorrectionCurves>();
		anar.EffectGrayScale = cam.GetComponent<GrayscaleEffect>();
		At<Camera>(cam, "HudCamera");
		At<Camera>(cam, "MinimapCamera/View");
		Transform hud = cam.FindChild("HudCamera");
		At<Image>(hud, "CanvasMainUI/GameOverCircle");
		At<Canvas>(hud, "CanvasMainUI");
		// Paths such as "HeadUnlock/HeadPivot/Head" create their intermediate nodes, and only the
		// last node gets the MeshRenderer.
		foreach (string n in new[] { "DamageQuad", "BlackFade", "HeadUnlock/GodRays", "HeadUnlock/HeadPivot/Head", "ShockWave", "WindowSplat", "MinimapFocus" }) At<MeshRenderer>(hud, n);
		foreach (string n in new[] { "Star", "name", "newanimal" }) At<Transform>(hud, "HeadUnlock/" + n);
		foreach (string n in new[] { "HUD_LockTarget", "HUD_LockTarget/Shadow", "HUD_LockTarget/Sub", "HUD_LockTarget/Sub/Shadow", "HUD_TriggerExplosive", "HUD_TriggerExplosive/Shadow" })
			At<SpriteRenderer>(hud, "HUD_LockContainer/" + n);
		At<Text>(hud, "HUD_LockContainer/InputSprite/Key/Text");
		At<SpriteRenderer>(hud, "HUD_LockContainer/InputSprite/Sprite");
		// ShockWave, WindowSplat and MinimapFocus already exist from the loop above, so FindChild
		// cannot miss them.
		anar.ShockWaveOriginal = hud.FindChild("ShockWave");
		anar.WindowSplat = hud.FindChild("WindowSplat").GetComponent<Renderer>();
		anar.MinimapFocus = hud.FindChild("MinimapFocus").GetComponent<Renderer>();
		anar.MinimapInstruction = At<Transform>(hud, "MinimapInstruction");
		anar.MinimapCrowd = At<SpriteRenderer>(hud, "MinimapCrowd").transform;
		anar.MinimapBackBlack = At<SpriteRenderer>(hud, "MinimapBack");
		// TaskReference is the Task node, the parent of Frame, and its Desc and Square/Icon
		// children are added under it.
		anar.TaskReference = At<Image>(hud, "Tasks/Task/Frame").transform.parent;
		At<Text>(anar.TaskReference, "Desc");
		At<Image>(anar.TaskReference, "Square/Icon");
		anar.CinematicMode = At<Transform>(hud, "Cinematic/Mode");
		At<Text>(hud, "Cinematic/SkipBar/VoidText/Text");
		At<Text>(hud, "Cinematic/SkipBar/FillText/Text");
		At<Image>(hud, "Cinematic/SkipBar/VoidText");
		At<Image>(hud, "Cinematic/SkipBar/FillText");
		anar.Title = At<TextMesh>(hud, "Title/Title").transform;
		At<TextMesh>(anar.Title, "Volume");
		At<MeshRenderer>(anar.Title, "Volume");
		anar.SubTitle = At<TextMesh>(hud, "Title/SubTitle").transform;
		At<MeshRenderer>(anar.SubTitle, "Back");
		At<TextMesh>(anar.SubTitle, "Back");
		anar.SubTitle.gameObject.AddComponent<MeshRenderer>();
		anar.Cadre = At<SpriteRenderer>(hud, "Title/Cadre").transform;
		// One Help text is shared by all four text fields.
		anar.Skip_TextFull = anar.Skip_TextVoid = anar.TutoMinimapText = anar.TutoMinimapTextPC = At<Text>(hud, "Help");
		anar.MatMiniBuildings = EngineHost.CreateAsset<Material>("MiniBuildings");
		anar.MinimapIcon_Rioter = Prefab<MeshRenderer>("MinimapRioter").transform;
		anar.MinimapIcon_Objectif = Prefab<SpriteRenderer>("MinimapObjectif").transform;
		// "0/0" nests a sprite under the "0" child of the objective icon.
		foreach (string n in new[] { "0", "1", "2", "3", "0/0" }) At<SpriteRenderer>(anar.MinimapIcon_Objectif, n, true);
		anar.ObjectifIconRef = Prefab<SpriteRenderer>("ObjectifIcon").transform;
		foreach (string n in new[] { "0", "1", "2" }) At<SpriteRenderer>(anar.ObjectifIconRef, n, true);
		// The lock-target and yangle-vector curves share one curve rising from 0 to 1. The yangle
		// curve runs from 0.5 to 1.5.
		anar.LockTargetCurve = anar.YangleVectorCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		anar.YangleCurve = AnimationCurve.EaseInOut(0, 0.5f, 1, 1.5f);
		// The crowd camera sits 10 up and 8 back from the crowd. The low variant keeps the 8 back
		// but only 3 up.
		anar.CameraCrowdVector = new Vector3(0, 10, -8);
		anar.LowCameraCrowdVector = new Vector3(0, 3, -8);
		// 1 << 9 is 512, a mask holding layer 9 only. The dissolve test puts its tree on layer 9
		// so that it falls inside this mask.
		anar.buildingLayer = new LayerMask { value = 1 << 9 };
		anar.taskcolors = new[] { new TaskColor { type = Task.TaskType.Friend, col = Color.green } };
		At<Transform>(r, "CartLife");
	}

	// The pause menu and frenzy gauge that GUIManager finds by name.
	static void Hud(Transform r, AudioMixer mixer)
	{
		GUIManager gui = At<GUIManager>(r, "GUI");
		Transform g = gui.transform;
		// All five labels receive the same Text, because each call walks the same "Label" path
		// under g.
		foreach (LocaUIText t in new[] { gui.Reprendre, gui.Recommencer, gui.Menu, gui.Options, gui.Controles }) t.text = At<Text>(g, "Label");
		gui.FrenzyGaugeRings = new[] { At<Image>(g, "Ring") };
		gui.FrenzyOutline = At<Image>(g, "Outline");
		gui.MixerForLowPass = mixer;
		gui.controlsGamepad = At<Transform>(g, "ControlsGamepad").gameObject;
		gui.controlsKeyboard = At<Transform>(g, "ControlsKeyboard").gameObject;
		gui.pauseDark = At<Image>(g, "PauseDark").gameObject;
		At<Image>(g, "FrenzyGauge/FrenzyGaugeActive");
		At<Image>(g, "FrenzyGauge");
		foreach (string n in new[] { "FrenzyBtnX", "FrenzyBtnB", "PauseController" }) At<Transform>(g, n);
		At<Image>(g, "BlackScreen");
		// The pause canvas starts disabled. The pause tests then expect the GUI's pause canvas to
		// turn on with pause and off with continue.
		At<Canvas>(g, "CanvasPause").enabled = false;
		foreach (string n in new[] { "PauseContinue", "PauseRestart", "PauseExit", "PauseControls", "PauseOptions" })
		{
			At<Text>(g, "CanvasPause/" + n);
			At<Outline>(g, "CanvasPause/" + n);
		}
		// AnarTech sits beside the GUI under the level root and takes no settings.
		At<AnarTech>(r, "AnarTech");
	}
}

public class CrowdTests : GameTest
{
	/// <summary>
	/// Mean reads the static crowd centre that PlayerController keeps.
	/// </summary>
	static Vector3 Mean { get { return PlayerController.meanPointRioters; } }
	/// <summary>
	/// Flat drops the height and normalizes. A vector pointing straight up or down gives
	/// Vector3.zero, as Unity's normalized does for tiny vectors.
	/// </summary>
	static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z).normalized; }

	/// <summary>
	/// The button is held for frames steps and then released. The extra step lets the game see the
	/// release, so a Press takes frames + 1 steps in all.
	/// </summary>
	static void Press(string button, int frames = 1)
	{
		EngineHost.SetButton(button, true);
		EngineHost.Step(frames);
		EngineHost.SetButton(button, false);
		EngineHost.Step();
	}

	// Steering the crowd
	[Fact]
	public void MoveInputWalksTheCrowdAheadOfTheCameraDashSpeedsItAndReleasingStopsIt()
	{
		Level.Open();
		Level.Play();
		// The crowd centre and the camera's flattened forward are sampled after the intro, before
		// any input.
		Vector3 start = Mean, ahead = Flat(AnarCam.instance.transform.forward);
		EngineHost.SetAxis("Vertical", 1);
		EngineHost.Step(60);
		// Sixty frames of full forward input must move the crowd centre more than 4 units along
		// the camera's forward.
		Assert.True(Vector3.Dot(Mean - start, ahead) > 4);
		NavMeshAgent agent = PlayerController.riotersActive[0].navMeshAgent;
		// The walk speed is sampled while walking. The dash check compares ratios to 3 decimals,
		// so it holds whatever value baseRioterSpeed has.
		float walk = agent.speed;
		Press("Dash");
		Assert.True(PlayerController.isDashing);
		Assert.Equal(PlayerController.instance.dashRioterSpeed / PlayerController.instance.baseRioterSpeed, agent.speed / walk, 3);
		EngineHost.SetAxis("Vertical", 0);
		// With no input for 40 frames, the dash must have ended and the agent must be back at the
		// walk speed.
		EngineHost.Step(40);
		Assert.False(PlayerController.isDashing);
		Assert.Equal(walk, agent.speed);
		Vector3 stopped = Mean;
		EngineHost.Step(30);
		// A further 30 idle frames must leave the crowd centre within 0.001 of where it stopped.
		Assert.Equal(0, Vector3.Distance(stopped, Mean), 3);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void StompChargesWithItsPerkSlowsTheCrowdAndStunsTheCopsAround()
	{
		Level.Open();
		// The cop starts about 3 units ahead of the default crowd centre.
		CuteCop cop = Level.Cop(new Vector3(1, 0, 3));
		// GetComponentsInChildren(true) also searches the still inactive root, so the perk is
		// unlocked before Play.
		Level.Root.GetComponentsInChildren<BoulonTech>(true)[0].skill_CanStomp.ForceUnlockTest = true;
		Level.Play();
		NavMeshAgent agent = PlayerController.riotersActive[0].navMeshAgent;
		float walk = agent.speed;
		// Stomp charges while "Cancel" is held. After 30 frames the charge must sit between 0.4
		// and 0.6, and after 70 frames it must be capped at 1.
		EngineHost.SetButton("Cancel", true);
		EngineHost.Step(30);
		Assert.InRange(PlayerController.stompCharge, 0.4f, 0.6f);
		Assert.True(agent.speed < walk);
		EngineHost.Step(40);
		Assert.Equal(1, PlayerController.stompCharge);
		EngineHost.SetButton("Cancel", false);
		EngineHost.Step();
		// On the step after the release, the charge must be back at 0 and the nearby cop stunned
		// and damaged.
		Assert.Equal(0, PlayerController.stompCharge);
		Assert.True(cop.isStun);
		Assert.True(cop.life < cop.lifeMax);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AttackHitsTheClosestCopAndFillsTheBoundedFrenzyThatADashSpendsWhileStompNeedsItsPerk()
	{
		Level.Open();
		// The cop is placed 1.2 units forward, right beside the crowd, so that the attack reaches
		// it.
		CuteCop cop = Level.Cop(new Vector3(1, 0, 1.2f));
		Level.Play();
		PlayerController player = PlayerController.instance;
		// Without the stomp perk, holding "Cancel" for 20 frames must leave the charge at 0.
		Press("Cancel", 20);
		Assert.Equal(0, PlayerController.stompCharge);
		EngineHost.Step(90);
		Press("Attack");
		Assert.True(cop.life < cop.lifeMax);
		// The frenzy gained must equal the life the cop lost.
		Assert.Equal(cop.lifeMax - cop.life, player.actFrenzy);
		// Adding 1000 must clamp at frenzyMax. The dash then spends all of it, and subtracting 5
		// from 0 must clamp at 0.
		player.ChangeFrenzy(1000);
		Assert.Equal(player.frenzyMax, player.actFrenzy);
		Press("Dash");
		Assert.True(PlayerController.isDashing);
		Assert.Equal(0, player.actFrenzy);
		player.ChangeFrenzy(-5);
		Assert.Equal(0, player.actFrenzy);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void APickedUpPropAimsAtTheClosestTargetItMayHitAndAttackThrowsItThere()
	{
		Level.Open();
		// The crate is made under the inactive root, tagged and marked carriable, and placed half
		// a unit ahead so that a rioter picks it up.
		Props prop = Level.At<Props>(Level.Root.transform, "Crate");
		prop.tag = "Props";
		prop.canBeCarried = true;
		prop.gameObject.AddComponent<BoxCollider>();
		prop.gameObject.AddComponent<Rigidbody>();
		prop.transform.position = new Vector3(1, 0, 0.5f);
		// The boss stands at z 4 and the character target at z 8.
		AutoAimSpec boss = Level.At<AutoAimSpec>(Level.Root.transform, "Boss"), cop = Level.At<AutoAimSpec>(Level.Root.transform, "Target");
		boss.myKind = AutoAimSpec.KindsOfAutoAimable.BossParis;
		cop.myKind = AutoAimSpec.KindsOfAutoAimable.Character;
		boss.tag = cop.tag = "AutoAimable";
		boss.transform.position = new Vector3(1, 0, 4);
		cop.transform.position = new Vector3(1, 0, 8);
		Level.Play();
		EngineHost.Step();
		// Single requires that exactly one active rioter is carrying the crate.
		CuteRioter carrier = PlayerController.riotersActive.Cast<CuteRioter>().Single(r => r.carryObject == prop.gameObject);
		// The aim point must sit on the z 8 character target, not on the nearer BossParis.
		Assert.Equal(cop.transform.position, PlayerController.instance.aimPoint.transform.position);
		Press("Attack");
		Assert.Null(carrier.carryObject);
		Assert.True(Vector3.Dot(prop.GetComponent<Rigidbody>().velocity, Vector3.forward) > 0);
		// After the throw, the aim point must be parked at (-999,-999,-999).
		Assert.Equal(new Vector3(-999, -999, -999), PlayerController.instance.aimPoint.transform.position);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AGoalInsideABlockKeepsTheCrowdOut()
	{
		Level.Open();
		BoxCollider block = Level.At<BoxCollider>(Level.Root.transform, "Block");
		// The block is centred at z 12 and is 20 units wide, so it covers z 2 to 22 and x -9 to
		// 11.
		block.transform.position = new Vector3(1, 0, 12);
		block.size = new Vector3(20, 4, 20);
		block.gameObject.AddComponent<GoToPointBlock>();
		Level.Play();
		EngineHost.SetAxis("Vertical", 1);
		EngineHost.Step(60);
		// After 60 frames of forward input, the crowd centre must still be short of z 1.
		Assert.True(Mean.z < 1);
		Assert.Empty(EngineHost.Exceptions);
	}

	/// <summary>
	/// Perks returns the first BoulonTech under the root, active or not, so it also works before
	/// Play.
	/// </summary>
	static BoulonTech Perks { get { return Level.Root.GetComponentsInChildren<BoulonTech>(true)[0]; } }

	// A cage of rioters as a level holds it: five walls (the last is the roof) and its mash trigger.
	static RioterBox Cage(Vector3 at, params Vector3[] inside)
	{
		// The cage is found or made under Root by its fixed name, so a second call would reuse and
		// rewire the same object.
		Transform cage = Level.At<BoxCollider>(Level.Root.transform, "Cage").transform;
		cage.position = at;
		RioterBox box = cage.gameObject.AddComponent<RioterBox>();
		box.RioterPrefab = Level.RioterPrefab.transform;
		// The inside positions are local to the cage. One box rioter is created per entry.
		box.rioterlocalpos = inside;
		box.UnlockAnimal = AnimalList.none;
		box.walls = Enumerable.Range(0, 5).Select(i => Level.At<DestructibleStructPart>(cage, "Wall" + i).transform).ToArray();
		// The walls get kinematic bodies, so they hold still until the cage breaks.
		foreach (Transform wall in box.walls) wall.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		box.partbreak = Level.At<ParticleSystem>(cage, "Break");
		// The Trigger child carries a BuildingTrigger of the RioterBox kind, the mash trigger
		// named in the comment above.
		Level.At<MeshRenderer>(cage, "Trigger").gameObject.AddComponent<BuildingTrigger>().TypeOfTrigger = TriggerType.RioterBox;
		return box;
	}

	// Growing the crowd
	[Fact]
	public void ACloseSleeperWakesAndAnOpenedCageFreesItsRiotersIntoTheCrowd()
	{
		Level.Open();
		// near is about 1.8 units from the crowd centre, since its offset from (1,0,0) is
		// (1,0,1.5). far is about 29 units away.
		CuteRioter near = Level.Rioter(new Vector3(2, 0, 1.5f), true), far = Level.Rioter(new Vector3(30, 0, 0), true);
		// The cage stands 1.5 units behind the crowd and holds two rioters, at its centre and one
		// unit to its left.
		RioterBox box = Cage(new Vector3(1, 0, -1.5f), Vector3.zero, Vector3.left);
		Perks.skill_TakeDownBuilding.ForceUnlockTest = true;
		Level.Play();
		// Four sleepers at the start: near, far and the two in the cage.
		Assert.Equal(4, GUIManager.instance.nbSleepingAtStart);
		Assert.True(RunUntil(() => PlayerController.riotersActive.Contains(near), 200));
		EngineHost.Step(150);
		// The three starting rioters plus near make four.
		Assert.Equal(4, PlayerController.nbActiveRioters);
		// Each Press takes two steps, so there are up to 120 presses of "Attack Building" until
		// the cage reports Opened.
		for (int i = 0; i < 120 && !box.Opened; i++) Press("Attack Building");
		Assert.True(box.Opened);
		// Six active rioters means both caged ones have joined. far must still sleep, leaving one
		// manifestant asleep.
		Assert.True(RunUntil(() => PlayerController.nbActiveRioters == 6, 200));
		Assert.True(far.sleepMode.isSleeping);
		Assert.Equal(1, GUIManager.instance.nbManifSleeping);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AStrappedRioterWakesOnlyOnceUnstuckAndFallen()
	{
		Level.Open();
		// The strapped rioter starts 3 units up, just behind the crowd.
		CuteRioter strapped = Level.Rioter(new Vector3(1, 3, -0.5f), true);
		StickedMode belt = strapped.gameObject.AddComponent<StickedMode>();
		Level.Play();
		EngineHost.Step(150);
		Assert.DoesNotContain(strapped, PlayerController.riotersActive);
		belt.UnStick();
		Assert.True(RunUntil(() => PlayerController.riotersActive.Contains(strapped), 200));
		// Once it joins, its height must be 0 to 3 decimals, meaning it has fallen to the ground.
		Assert.Equal(0, strapped.transform.position.y, 3);
		// The comparison uses Unity's == null, which is true once the StickedMode component has
		// been destroyed.
		Assert.True(belt == null);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheCopterEscapeTakesTheWholeCrowdAwayWithoutLosingTheLevel()
	{
		Level.Open();
		Transform escape = Level.At<Animator>(Level.Root.transform, "Escape").transform;
		CageEscape trigger = Level.At<CageEscape>(escape, "Trigger");
		// The trigger is 6 wide and 1 deep at z 3, so a crowd walking along +z crosses it.
		trigger.transform.position = new Vector3(1, 0, 3);
		BoxCollider zone = trigger.gameObject.AddComponent<BoxCollider>();
		zone.isTrigger = true;
		zone.size = new Vector3(6, 2, 1);
		trigger.Cage = Level.At<Transform>(escape, "Cage");
		trigger.Copter = Level.At<Transform>(escape, "Copter");
		trigger.Copter.position = new Vector3(1, 0, 9);
		trigger.RioterCopterRoot = Level.At<Transform>(trigger.Copter, "Seat");
		trigger.CamPointHelico = Level.At<CameraIntroPoint>(escape, "CamHelico").transform;
		Level.At<Transform>(trigger.CamPointHelico, "End");
		// The blades, the woosh and the copter all share the copter transform.
		trigger.Pales = trigger.Woosh = trigger.Copter;
		trigger.WooshSprite = Level.At<SpriteRenderer>(trigger.Copter, "Woosh");
		Level.Play();
		EngineHost.SetAxis("Vertical", 1);
		Assert.True(RunUntil(() => PlayerController.instance.CannotLoseNow, 300));
		EngineHost.SetAxis("Vertical", 0);
		EngineHost.Step(120);
		// All three rioters must have left the crowd and been counted as saved, without a game
		// over.
		Assert.Equal(0, PlayerController.nbActiveRioters);
		Assert.Equal(3, AnarCam.instance.RiotersSavedFromLava);
		Assert.False(AnarCam.instance.GameOverDone);
		Assert.True(escape.GetComponent<Animator>().GetBool("PlayEscape"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Camera and HUD
	[Fact]
	public void TheCameraFollowsTheCrowdTurnsAndZoomsWithTheRightStickAndTheHudCountsTheCrowd()
	{
		Level.Open();
		Level.Play();
		EngineHost.Step(30);
		AnarCam cam = AnarCam.instance;
		Text count = GameObject.Find("Number").GetComponent<Text>();
		// The count must read 3 for the default crowd.
		Assert.Equal("3", count.text);
		Vector3 camStart = cam.transform.position, start = Mean;
		EngineHost.SetAxis("Horizontal", 1);
		EngineHost.Step(60);
		EngineHost.SetAxis("Horizontal", 0);
		EngineHost.Step(90);
		Assert.True(Mean.x - start.x > 4);
		// The camera's move must match the crowd's move to one decimal place.
		Assert.Equal(0, Vector3.Distance(cam.transform.position - camStart, Mean - start), 1);
		Vector3 look = Flat(cam.transform.forward);
		float zoom = cam.AngleCameraY;
		EngineHost.SetAxis("Horizontal Right Joystick", 1);
		// The right stick turns the camera by more than 10 degrees and raises AngleCameraY within
		// 30 frames.
		EngineHost.SetAxis("Vertical Right Joystick", -1);
		EngineHost.Step(30);
		Assert.True(Vector3.Angle(look, Flat(cam.transform.forward)) > 10);
		Assert.True(cam.AngleCameraY > zoom);
		// 150 damage is dealt to one rioter, and the HUD count must then drop to "2" within 60
		// frames.
		PlayerController.riotersActive[0].DamagesReceived(150, null);
		Assert.True(RunUntil(() => count.text == "2", 60));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ATravellingTurnsTheCameraWithTheCrowdsProgressAlongIt()
	{
		Level.Open();
		MansionTravelling track = Level.At<MansionTravelling>(Level.Root.transform, "Travelling");
		// The line runs from z -10 to z 10, so a crowd near z 0 is halfway along it.
		track.StartLine = new Vector3(1, 0, -10);
		track.EndLine = new Vector3(1, 0, 10);
		track.AngleEnd = 0.5f;
		Level.Play();
		EngineHost.Step();
		// Halfway along with AngleEnd 0.5, the expected AngleCameraX is 0.5 × 0.5 = 0.25. The
		// camera's flat forward must also be close to Vector3.right.
		Assert.Equal(0.25f, AnarCam.instance.AngleCameraX, 3);
		Assert.Equal(0, Vector3.Distance(Vector3.right, Flat(AnarCam.instance.transform.forward)), 2);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SceneryBetweenTheCameraAndTheCrowdDissolvesAndComesBackOnceOutOfSight()
	{
		Level.Open();
		Level.Play();
		EngineHost.Step(30);
		Transform cam = AnarCam.instance.transform;
		// The tree is made at the scene root, since its parent is null. It is placed on layer 9,
		// inside the camera's building mask, and halfway between the camera and the crowd.
		ViewCastInfo tree = Level.At<ViewCastInfo>(null, "Tree");
		tree.myRender = tree.gameObject.AddComponent<MeshRenderer>();
		tree.gameObject.AddComponent<BoxCollider>();
		tree.gameObject.layer = 9;
		tree.transform.position = Vector3.Lerp(cam.position, Mean, 0.5f);
		// This material instance is kept so that the test can check the tree gets this same
		// material back once it leaves the camera's line of sight.
		Material bark = tree.myRender.material;
		EngineHost.Step(30);
		Assert.Contains(tree.transform, AnarCam.instance.prevhiddentrees);
		// While hidden, the tree's material must have _Dissolve at 1.
		Assert.Equal(1, tree.myRender.material.GetFloat("_Dissolve"));
		tree.transform.position = new Vector3(50, 0, 50);
		Assert.True(RunUntil(() => tree.myRender.material == bark, 60));
		Assert.Empty(AnarCam.instance.prevhiddentrees);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A level: pause, win, loss, restart, stats
	[Fact]
	public void PauseFreezesTheLevelContinueResumesItAndRestartReloadsIt()
	{
		Level.Open();
		Level.Play();
		GUIManager gui = GUIManager.instance;
		Press("Pause");
		Assert.True(ManagerGame.instance.gamePaused);
		// While paused, timeScale must be near zero and the gamepad controls must be shown, not
		// the keyboard ones.
		Assert.True(Time.timeScale < 0.001f);
		Assert.True(gui.pauseMenuCanvas.enabled);
		Assert.True(gui.controlsGamepad.activeSelf);
		Assert.False(gui.controlsKeyboard.activeSelf);
		// In the pause menu, "Attack" confirms the current option. On the first opening that
		// option resumes the game.
		Press("Attack");
		Assert.False(ManagerGame.instance.gamePaused);
		Assert.Equal(1, Time.timeScale);
		Assert.False(gui.pauseMenuCanvas.enabled);
		Press("Pause");
		// A single step of the left stick held down must move the pause selection to Restart.
		EngineHost.SetAxis("Vertical Left Joystick", -1);
		EngineHost.Step();
		EngineHost.SetAxis("Vertical Left Joystick", 0);
		EngineHost.Step();
		Assert.Equal(ManagerGame.PauseMenuState.Restart, ManagerGame.instance.actPauseMenuState);
		Press("Attack");
		// Restart must put timeScale back to 1, aim the fade at LevelTokyo02 and in time tear down
		// the player.
		Assert.Equal(1, Time.timeScale);
		Assert.Equal("LevelTokyo02", FadeTransitionScript.ToUse.leveltarget);
		Assert.True(RunUntil(() => PlayerController.instance == null));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void OnKeyboardThePauseKeyPausesAndTheMousePicksAnOption()
	{
		Level.Open();
		Level.Play();
		// A mouse move comes before the pause key. The test then expects the keyboard control
		// sheet, not the gamepad one.
		EngineHost.SetAxis("Mouse X", 1);
		EngineHost.Step();
		EngineHost.SetAxis("Mouse X", 0);
		EngineHost.SetKey(Level.PauseKey, true);
		EngineHost.Step();
		EngineHost.SetKey(Level.PauseKey, false);
		Assert.True(ManagerGame.instance.gamePaused);
		EngineHost.Step();
		Assert.True(GUIManager.instance.controlsKeyboard.activeSelf);
		Assert.False(GUIManager.instance.controlsGamepad.activeSelf);
		// The collider is made at the scene root. Option 1 is the choice the test expects to
		// become Restart.
		BoxCollider restart = Level.At<BoxCollider>(null, "PauseColliders/Row/Restart");
		restart.gameObject.AddComponent<MenuPauseCollider>().Option = 1;
		Transform cam = AnarCam.instance.transform;
		// Placed 3 units in front of the camera, the collider lies under the screen centre, where
		// the mouse is put next.
		restart.transform.position = cam.position + cam.forward * 3;
		EngineHost.SetMousePosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
		EngineHost.Step();
		Assert.Equal(ManagerGame.PauseMenuState.Restart, ManagerGame.instance.actPauseMenuState);
		// One step with the left mouse button held must confirm Restart and leave the pause.
		EngineHost.SetKey(KeyCode.Mouse0, true);
		EngineHost.Step();
		Assert.False(ManagerGame.instance.gamePaused);
		Assert.Equal("LevelTokyo02", FadeTransitionScript.ToUse.leveltarget);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void WakingTheObjectiveRiotersWinsOnlyOnceAllAreDone()
	{
		Level.Open();
		// first is close to the crowd. second is 6 units ahead and needs the crowd to walk there.
		CuteRioter first = Level.Rioter(new Vector3(2, 0, 1.5f), true), second = Level.Rioter(new Vector3(1, 0, 6), true);
		first.gameObject.AddComponent<Objectif>();
		second.gameObject.AddComponent<Objectif>();
		Level.Play();
		Assert.True(RunUntil(() => first.GetComponent<Objectif>().completed, 200));
		Assert.False(AnarCam.instance.WinAnimationPlayed);
		EngineHost.SetAxis("Vertical", 1);
		EngineHost.Step(60);
		EngineHost.SetAxis("Vertical", 0);
		Assert.True(RunUntil(() => AnarCam.instance.WinAnimationPlayed, 200));
		Assert.True(second.GetComponent<Objectif>().completed);
		// Five alive: the three starting rioters plus the two objective sleepers.
		Assert.Equal(5, AnarCam.instance.ForScore_RiotersAlive);
		Assert.True(PlayerController.instance.idleActive);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AMainObjectiveWinsOnItsOwn()
	{
		Level.Open();
		// Only the near sleeper carries the override. far is never reached, yet the win must still
		// play.
		Level.Rioter(new Vector3(2, 0, 1.5f), true).gameObject.AddComponent<Objectif>().OverrideMissionCompletion = true;
		Level.Rioter(new Vector3(30, 0, 0), true).gameObject.AddComponent<Objectif>();
		Level.Play();
		Assert.True(RunUntil(() => AnarCam.instance.WinAnimationPlayed, 200));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LosingTheLastRioterEndsTheLevelReportsItOnceAndRestartsIt()
	{
		// The level starts with two rioters, and three extra objects go under the root before
		// Play.
		Level.Open(2);
		Level.At<Text>(Level.Root.transform, "TextVersion");
		Level.At<Text>(Level.Root.transform, "Watermark");
		Level.At<AnarLytics>(Level.Root.transform, "AnarLytics");
		Level.Play();
		// VersionGame is made after Play at the scene root, so it starts live at once.
		new GameObject("Version").AddComponent<VersionGame>();
		TextWriter console = Console.Out;
		var log = new StringWriter();
		// Console output is captured into log. The finally block restores the original writer even
		// if an assertion throws.
		Console.SetOut(log);
		try
		{
			// The list is copied first, so the loop does not depend on riotersActive staying
			// unchanged as the rioters die.
			foreach (CuteCharacters rioter in PlayerController.riotersActive.ToArray()) rioter.DamagesReceived(150, null);
			Assert.True(RunUntil(() => FadeTransitionScript.Instance != null));
		}
		finally { Console.SetOut(console); }
		Assert.True(AnarCam.instance.GameOverDone);
		Assert.False(PlayerController.instance.canControl);
		// The log must hold exactly one "AnarLytics version=" line.
		Assert.Single(Regex.Matches(log.ToString(), "AnarLytics version="));
		Assert.Equal("LevelTokyo02", FadeTransitionScript.ToUse.leveltarget);
		Assert.True(RunUntil(() => PlayerController.instance == null));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Keyboard or gamepad prompts
	[Fact]
	public void AKeySwitchesToKeyboardPromptsAndTheStickBackToGamepadOnes()
	{
		Level.Open();
		Transform prompts = Level.At<PCInputSpritesContainer>(Level.Root.transform, "Prompts").transform;
		InputSprite dash = Level.At<InputSprite>(prompts, "Dash");
		// The dash prompt reads its key from the "Input_Dash" binding that SettingsPrefab set up.
		dash.inputName = "Input_Dash";
		dash.largeSprite = EngineHost.CreateAsset<Sprite>("Large");
		SpriteRenderer dashSprite = Level.At<SpriteRenderer>(dash.transform, "Sprite");
		Level.At<Text>(dash.transform, "Key");
		SpriteRenderer padOnly = Level.At<SpriteRenderer>(Level.Root.transform, "PadOnly");
		padOnly.gameObject.AddComponent<SpriteGamepadOnly>();
		GaugeMash gauge = Level.At<GaugeMash>(Level.Root.transform, "Gauge");
		gauge.ButtonRenderers = new Renderer[] { Level.At<MeshRenderer>(gauge.transform, "Button") };
		Level.Play();
		Transform lockMarker = GameObject.Find("HUD_LockContainer").transform;
		Assert.Equal(ControllerInterface.ControllerType.GamePad, ControllerInterface.Instance.controllerType);
		Assert.False(dash.gameObject.activeSelf);
		// On gamepad, the dash prompt is hidden and the lock marker is shrunk to scale zero.
		Assert.Equal(Vector3.zero, lockMarker.localScale);

		// The mouse goes to the right edge at mid height. Three steps with the dash key held must
		// switch to keyboard prompts and start a dash.
		EngineHost.SetMousePosition(new Vector3(Screen.width, Screen.height / 2f, 0));
		EngineHost.SetKey(Level.DashKey, true);
		EngineHost.Step(3);
		Assert.Equal(ControllerInterface.ControllerType.Keyboard, ControllerInterface.Instance.controllerType);
		Assert.True(PlayerController.isDashing);
		Assert.True(dash.gameObject.activeSelf);
		Assert.Equal("LeftShift", dash.keyText.text);
		Assert.Same(dash.largeSprite, dashSprite.sprite);
		Assert.False(padOnly.enabled);
		Assert.False(gauge.ButtonRenderers[0].enabled);
		Assert.Equal(Vector3.one, lockMarker.localScale);
		// The lock marker must then be shown at full scale, with its x position at 3.5.
		Assert.Equal(3.5f, lockMarker.position.x, 3);

		EngineHost.SetKey(Level.DashKey, false);
		// Half a right-stick push and two steps must switch back to gamepad prompts.
		EngineHost.SetAxis("Horizontal Right Joystick", 0.5f);
		EngineHost.Step(2);
		Assert.Equal(ControllerInterface.ControllerType.GamePad, ControllerInterface.Instance.controllerType);
		Assert.False(dash.gameObject.activeSelf);
		Assert.True(padOnly.enabled);
		Assert.True(gauge.ButtonRenderers[0].enabled);
		Assert.Equal(Vector3.zero, lockMarker.localScale);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A cop's cone tells a rioter from another cop by CuteCharacters.type.
	[Fact]
	public void ACopsConeSpotsAnActiveRioterButNotAnotherCop()
	{
		Level.Open(1);
		// The watcher faces -z, so its cone covers world z 5 to 9. The second cop at z 7 stands in
		// the middle of that cone, yet the watcher must not target it.
		CuteCop watcher = Level.Cop(new Vector3(0, 0, 10), 180);
		Level.Cop(new Vector3(0, 0, 7), 90);
		Level.Play();
		EngineHost.Step(60);
		Assert.Null(watcher.attackTarget);
		EngineHost.SetAxis("Vertical", 1);
		// The single rioter starts at the origin, outside the cone, and walks forward until the
		// watcher targets it.
		GameObject rioter = PlayerController.riotersActive[0].gameObject;
		Assert.True(RunUntil(() => watcher.attackTarget == rioter, 120));
		Assert.Empty(EngineHost.Exceptions);
	}

	// In the first level, taking the flag opens the big cage beside it; its sleepers run to the flag and wake there.
	[Fact]
	public void TakingTheFirstLevelsFlagOpensTheBigCageAndItsRiotersRunOutToJoinTheCrowd()
	{
		Level.Open(3, "LevelTokyo01");
		Transform r = Level.Root.transform;
		// The flag stands 6 units ahead of the crowd and the cop 9 units ahead.
		Flag flag = Level.At<Flag>(r, "Flag");
		flag.transform.position = new Vector3(1, 0, 6);
		flag.LinkMaterial = flag.LinkMaterialBloom = EngineHost.CreateAsset<Material>("Link");
		Level.At<Transform>(flag.transform, "root_flag/m_gameplayElement_flagRioters");
		Level.At<Transform>(flag.transform, "root_flag/m_gameplayElement_flagCops");
		Level.At<ParticleSystem>(flag.transform, "root_flag/PE - flagVictory");
		Level.At<ParticleSystem>(flag.transform, "root_flag/PE - flagSparkles");
		CuteCop cop = Level.Cop(new Vector3(1, 0, 9));
		BigCageOfFreedom cage = Level.At<BigCageOfFreedom>(r, "CageDisplay");
		cage.Pivot = Level.At<Transform>(cage.transform, "Door");
		// The sleeper is parented under the cage display, away from the crowd at (10,0,10).
		CuteRioter caged = Level.Rioter(new Vector3(10, 0, 10), true);
		caged.transform.SetParent(cage.transform, true);
		Level.Play();
		EngineHost.Step(60);
		// The door must still be closed 60 frames after Play.
		Assert.Equal(Quaternion.identity, cage.Pivot.localRotation);
		// Dealing the cop's full life, credited to a rioter, leads to the flag being taken.
		cop.DamagesReceived(cop.lifeMax, PlayerController.riotersActive[0].gameObject);
		Assert.True(RunUntil(() => flag.taken, 120));
		EngineHost.Step(70);
		// About 70 frames after the flag is taken, the door must have swung to 30 degrees of yaw,
		// to within 2 decimals.
		Assert.Equal(30, cage.Pivot.localRotation.eulerAngles.y, 2);
		EngineHost.SetAxis("Vertical", 1);
		Assert.True(RunUntil(() => Mean.z > 4, 120));
		EngineHost.SetAxis("Vertical", 0);
		Assert.True(RunUntil(() => PlayerController.riotersActive.Contains(caged), 400));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The secret cage (a balloon cage) rises once its device is lit; breaking it starts the assault of the
	// barracks, and when no barrack has a wave left the rescue completes its objective. Antennas hold the doors.
	[Fact]
	public void TheSecretCageRisesWhenLitAndBreakingItRunsTheBarracksWavesUntilTheRescueIsDone()
	{
		Level.Open();
		Transform r = Level.Root.transform;
		SecretCageRescue rescue = Level.At<SecretCageRescue>(r, "Rescue");
		rescue.transform.position = new Vector3(1, 0, 2.5f);
		rescue.gameObject.AddComponent<Objectif>();
		rescue.Anim = rescue.gameObject.AddComponent<Animation>();
		rescue.HeightCageMin = -3;
		rescue.myDevice = Level.At<Device>(r, "Switch");
		rescue.devicefromdoors = new[] { Level.At<Device>(r, "DoorDevice") };
		// The door device starts lit, and the antenna checks at the end expect it to stay lit
		// until the last antenna falls.
		rescue.devicefromdoors[0].Lit = true;
		rescue.DevicesFromLasers = new[] { Level.At<Device>(r, "Laser") };
		rescue.CampointCompletion = new[] { Level.Shot("DoneShot") };
		rescue.CamPointTrap = new[] { Level.Shot("TrapShot") };
		CustomGyrophare gyro = Level.At<CustomGyrophare>(r, "Gyro");
		gyro.gameObject.AddComponent<MeshRenderer>();
		Level.At<MeshRenderer>(gyro.transform, "Light");
		Level.At<ParticleSystem>(gyro.transform, "Sparks");
		rescue.GyropharesTurnOn = new[] { gyro };
		// Four antenna objects are made, each one both an Objectif and a RadioAntenna.
		rescue.antennas = Enumerable.Range(0, 4).Select(i => Level.At<Objectif>(r, "Antenna" + i).gameObject.AddComponent<RadioAntenna>()).ToArray();

		Barrack barrack = Level.At<Barrack>(r, "Barrack");
		barrack.transform.position = new Vector3(8, 0, 4);
		barrack.gameObject.AddComponent<AudioSource>();
		barrack.gameObject.AddComponent<NavMeshObstacle>();
		Level.At<MeshRenderer>(barrack.transform, "Building/Mesh/Wall");
		Level.At<Animation>(barrack.transform, "Building/Mesh");
		barrack.Gyrophare = Level.At<MeshRenderer>(barrack.transform, "Gyrophare").transform;
		Level.At<MeshRenderer>(barrack.Gyrophare, "Light");
		barrack.Flare1 = barrack.Flare2 = barrack.gameObject.AddComponent<LensFlare>();
		barrack.GyroParts = barrack.gameObject.AddComponent<ParticleSystem>();
		barrack.BarrackDestroyed = Level.At<MeshRenderer>(barrack.transform, "Ruins/Rubble").transform.parent.gameObject;
		barrack.BarrackDestroyed.SetActive(false);
		// The barrack has a single wave, numbered 0, with one cop from the cop prefab.
		barrack.Waves = new[] { new BarrackWave { waveNumber = 0, waveCops = new[] { new BarrackWaveCops { prefabCop = Level.CopPrefab } } } };
		rescue.barracks = new[] { barrack };

		// The cage: its walls, mash trigger and burst effect (third child), a balloon, one rioter inside.
		Transform cage = Level.At<BoxCollider>(r, "BalloonCage").transform;
		rescue.CageRiot = cage;
		RioterBox box = cage.gameObject.AddComponent<RioterBox>();
		box.RioterPrefab = Level.RioterPrefab.transform;
		box.rioterlocalpos = new[] { Vector3.zero };
		box.UnlockAnimal = AnimalList.none;
		box.walls = Enumerable.Range(0, 5).Select(i => Level.At<DestructibleStructPart>(cage, "Walls/Wall" + i).transform).ToArray();
		foreach (Transform wall in box.walls) wall.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Level.At<MeshRenderer>(cage, "Trigger").gameObject.AddComponent<BuildingTrigger>().TypeOfTrigger = TriggerType.RioterBox;
		box.partbreak = Level.At<ParticleSystem>(cage, "Burst");
		Level.At<BalloonTrap>(cage, "Balloon").PopCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		Perks.skill_TakeDownBuilding.ForceUnlockTest = true;
		Level.Play();
		EngineHost.Step(60);
		// Before the device is lit, the cage must sit at height -40.
		Assert.Equal(-40, cage.position.y, 3);
		rescue.myDevice.Lit = true;
		// Once the switch is lit, the cage must become AutoAimable, stand at (1,0,2.9) and have
		// lit the laser device.
		Assert.True(RunUntil(() => cage.tag == "AutoAimable", 300));
		Assert.Equal(new Vector3(1, 0, 2.9f), cage.position);
		Assert.True(rescue.DevicesFromLasers[0].Lit);

		for (int i = 0; i < 120 && !box.Opened; i++) Press("Attack Building");
		// Breaking the cage must, within 600 frames, bring exactly one active cop, and the barrack
		// must then be in a wave.
		Assert.True(RunUntil(() => PlayerController.copsActive.Count == 1, 600));
		EngineHost.Step();
		Assert.True(barrack.InWave);
		Assert.False(rescue.GetComponent<Objectif>().completed);
		// 500 damage, credited to a rioter, kills that cop. The rescue objective must then
		// complete and the barrack show its ruins.
		PlayerController.copsActive[0].DamagesReceived(500, PlayerController.riotersActive[0].gameObject);
		Assert.True(RunUntil(() => rescue.GetComponent<Objectif>().completed, 300));
		Assert.True(RunUntil(() => barrack.BarrackDestroyed.activeSelf, 120));

		// Three of the four antennas collapse and the door device must stay lit. It must go out
		// only once the first antenna also falls.
		foreach (RadioAntenna antenna in rescue.antennas.Skip(1)) antenna.collapsed = true;
		EngineHost.Step();
		Assert.True(rescue.devicefromdoors[0].Lit);
		rescue.antennas[0].collapsed = true;
		EngineHost.Step();
		Assert.False(rescue.devicefromdoors[0].Lit);
		Assert.Empty(EngineHost.Exceptions);
	}
}
