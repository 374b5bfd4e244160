// Main menu, perk shop, city map, settings, score of a finished level, heads.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its scene in code with the root inactive, activates it, then drives whole
/// frames through EngineHost with pad, stick, key or mouse input. It then checks screens, texts and
/// save keys, and that no exception was recorded during the frames.
/// </summary>
public class MenuTests : GameTest
{
	// --- the scene: the menu level as its objects and prefabs hold it ---------------------------------

	static readonly Font font = EngineHost.CreateAsset<Font>("Arial");

	/// <summary>
	/// Creates the object with the listed components. SetParent with false keeps the new object's
	/// default local position, rotation and scale relative to the parent.
	/// </summary>
	static Transform Obj(string name, Transform parent, params Type[] types)
	{
		var go = new GameObject(name, types);
		if (parent != null) go.transform.SetParent(parent, false);
		return go.transform;
	}

	/// <summary>
	/// Returns a T that was already among the types, or adds one. For TextMesh, a MeshRenderer is
	/// always added first and the shared font is assigned.
	/// </summary>
	static T Obj<T>(string name, Transform parent, params Type[] types) where T : Component
	{
		Transform t = Obj(name, parent, types);
		if (typeof(T) != typeof(TextMesh)) return t.GetComponent<T>() ?? t.gameObject.AddComponent<T>();
		t.gameObject.AddComponent<MeshRenderer>();
		TextMesh text = t.gameObject.AddComponent<TextMesh>();
		text.font = font;
		return text as T;
	}

	// A fresh save in memory and none on disk; the level asked loaded; the sound manager, the fade prefab and the HUD camera.
	static Transform Level(string level, bool freshSave = true)
	{
		// A fresh save deletes every file under Home, the folder GameTest points HOME at, and
		// resets the menu's static state. With false, the save from earlier in the same test is
		// kept, which the reload checks need.
		if (freshSave)
		{
			foreach (string f in Directory.GetFiles(Home, "*", SearchOption.AllDirectories)) File.Delete(f);
			MainMenu.EventMode = false; PromoScreen.SeenByPlayer = false; PromoScreen.MustQuit = false;
			MainMenu.MenuComeBackScreen = MainMenu.MenuScreen.IntroTitle; MainMenu.levelstoplay.Clear(); MainMenu.TownPlayed = MainMenu.DistrictSelect = 0;
			SaveLoad.CurrentSave = new Save();
			SaveLoad.ResetEverything();
		}
		// One frame runs after the load request so the load is applied before the objects below
		// are created.
		Application.LoadLevel(level);
		EngineHost.Step();
		Boot.AddFadeTransitionPrefab();
		Obj("HudCamera", null, typeof(Camera));
		Transform root = Obj("Scene", null);
		// The root stays inactive while references are wired, so no component's Awake, Start or
		// Update runs on a half-built scene. Each test activates it itself.
		root.gameObject.SetActive(false);
		Sound sound = Obj<Sound>("Sound", root);
		sound.mixer = EngineHost.CreateAsset<AudioMixer>("Mixer");
		GameObject snd = EngineHost.CreatePrefab("Snd");
		snd.AddComponent<AudioSource>(); snd.AddComponent<Script_SoundEffect>();
		sound.SoundPrefab = snd.transform;
		AudioClip clip = EngineHost.CreateAsset<AudioClip>("Clip");
		// Every public Sound field that holds a clustered or simple effect gets the same clip.
		// Null fields fail the type tests and are left alone.
		foreach (FieldInfo f in typeof(Sound).GetFields())
		{
			if (f.GetValue(sound) is SoundEffect_Cluster c) c.mysound = new[] { clip };
			if (f.GetValue(sound) is SoundEffect_Simple s) s.mysound = clip;
		}
		return root;
	}

	static Transform Points(Transform parent, int n, params Type[] types)
	{
		// Child i is placed i units to the left. For n = 3 the x positions are 0, -1 and -2. The
		// parent is returned so calls can be chained.
		for (int i = 0; i < n; i++) Obj("P" + i, parent, types).localPosition = new Vector3(-i, 0, 0);
		return parent;
	}

	// One town of the city map: districts in a row, each leading to the next.
	static LevelSelector Map(Transform preview, string name, int town, int districts)
	{
		// The container is looked up under LinkContainers, so Menu must create that object before
		// any Map call.
		Obj(name + "Cont", preview.Find("LinkContainers"));
		LevelSelector map = Obj<LevelSelector>(name, preview);
		Points(map.transform, districts, typeof(SpriteRenderer));
		map.TownID = town; map.KeyPrefs = name + "_";
		map.Selector = Obj("Selector", preview, typeof(MeshRenderer)).gameObject;
		map.RingSelector = Obj("Ring", preview, typeof(MeshRenderer)).gameObject;
		map.LevelName = Obj<TextMesh>("LevelName", preview);
		Obj("Cadre", Obj("Frame", map.LevelName.transform), typeof(MeshRenderer));
		map.bestrank = Obj<TextMesh>("BestRank", preview);
		map.bestrankframe = Obj<SpriteRenderer>("BestRankFrame", preview);
		map.sparklesref = Obj("Sparkles", preview, typeof(ParticleSystem));
		// Both rank colour fields share one array of 7. The 7 rank names are indexed by the saved
		// rank, so rank 1 reads "A".
		map.Color1_Rank = map.Color2_Rank = new Color[7];
		map.RankNames = new[] { "S", "A", "B", "C", "D", "E", "SSS" };
		map.links = new List<LevelMapLink>();
		// District i is named name+(i+1) and loads "Level"+name+"0"+(i+1), so Tokyo's index 1
		// loads "LevelTokyo02". Each district links to the next point, the last to none. District
		// i holds heads 7+i and 20+i, so Tokyo's first district holds heads 7 and 20.
		for (int i = 0; i < districts; i++)
			map.links.Add(new LevelMapLink { Name = name + (i + 1), SceneName = "Level" + name + "0" + (i + 1), Point = map.transform.GetChild(i).gameObject,
				LinkedPoints = i + 1 < districts ? new[] { map.transform.GetChild(i + 1).gameObject } : new GameObject[0],
				ThumbNail = EngineHost.CreateAsset<Sprite>(name + i), AnimalsInside = new List<int> { 7 + i, 20 + i } });
		return map;
	}

	static MainMenu Menu()
	{
		Transform root = Level("MenuFinal");
		GameObject flag = EngineHost.CreatePrefab("MiniFlag");
		// The mini flag prefab gets 5 child points, each with an Animation.
		Points(flag.transform, 5, typeof(Animation));
		PreviewDistricts preview = Obj<PreviewDistricts>("Map", root);
		preview.MiniFlagPrefab = flag.transform;
		preview.Preview = Obj("Preview", root, typeof(SpriteRenderer));
		preview.RankAndHeads = Obj<TextMesh>("RankAndHeads", root);
		preview.Sign = Obj("Sign", root);
		preview.SignText = Obj<TextMesh>("SignText", root);
		Obj("LinkContainers", preview.transform);
		Obj("Cylinder", preview.transform, typeof(MeshRenderer));
		Obj("Cube", preview.transform, typeof(MeshRenderer));

		// The menu camera carries the effect and editor components the menu looks for, and is
		// tagged MainCamera so Camera.main finds it.
		Transform cam = Obj("MainMenuCam", root, typeof(Camera), typeof(AudioSource), typeof(SSAOEffect), typeof(Bloom), typeof(AntialiasingAsPostEffect), typeof(MainMenu_Editor));
		cam.gameObject.tag = "MainCamera";
		Obj("Music", cam, typeof(AudioSource), typeof(ParticleSystem));
		Obj("Music2", cam, typeof(AudioSource));
		MainMenu menu = cam.gameObject.AddComponent<MainMenu>();
		menu.myCam = cam.GetComponent<Camera>();
		// The map index equals TownID 0 to 5. Index 5 is the event map, also set as SelectorEvent.
		// Anarland has 8 districts and the others 2.
		menu.maps = new[] { Map(preview.transform, "Tokyo", 0, 2), Map(preview.transform, "Paris", 1, 2), Map(preview.transform, "Miami", 2, 2),
			Map(preview.transform, "Reykjavik", 3, 2), Map(preview.transform, "Anarland", 4, 8), Map(preview.transform, "Event", 5, 2) };
		menu.SelectorEvent = menu.maps[5];
		menu.CamPoints = new Transform[10];
		// Camera points are placed along z every 10 units, from 0 to 90.
		for (int i = 0; i < 10; i++) (menu.CamPoints[i] = Obj("CamPoint" + i, root)).position = new Vector3(0, 0, 10 * i);
		menu.Posters = new Transform[7];
		// Each poster has two child points. Posters[1] also supplies TokyoPoster below.
		for (int i = 0; i < 7; i++) menu.Posters[i] = Points(Obj("Poster" + i, root, typeof(SpriteRenderer)), 2);
		menu.sprays = new Spray_SelfAppear[2];
		for (int i = 0; i < 2; i++)
		{
			menu.sprays[i] = Obj<Spray_SelfAppear>("Spray" + i, root, typeof(MeshRenderer), typeof(AudioSource));
			Obj("Particles", Obj("Particles", menu.sprays[i].transform, typeof(ParticleSystem)), typeof(ParticleSystem));
		}
		menu.HoverQuad = Obj("HoverQuad", root);
		menu.DistrictName = Obj<TextMesh>("DistrictName", root);
		Obj<TextMesh>("Shadow", menu.DistrictName.transform);
		menu.RioterContainer = Obj("Rioters", root);
		menu.myCredits = Obj<MenuCredits>("Credits", root);
		menu.TokyoPoster = menu.Posters[1].GetComponent<SpriteRenderer>();
		menu.TitleMenu = Obj<MenuOptions>("TitleMenu", root);
		menu.TitleMenu.texts = new TextMesh[4];
		for (int i = 0; i < 4; i++) menu.TitleMenu.texts[i] = Obj<TextMesh>("Text" + i, menu.TitleMenu.transform);
		menu.Spray = Obj<ParticleSystem>("Spray", root);
		Obj("Drops", menu.Spray.transform, typeof(ParticleSystem));
		menu.PressStartText = Obj<Text>("PressStart", root);
		menu.StainPressStart = Obj("Stain", root, typeof(ParticleSystem));
		menu.BackgroundBuildings = new GameObject[5];
		for (int i = 0; i < 5; i++) menu.BackgroundBuildings[i] = Obj("City" + i, root).gameObject;
		menu.LandMarksPerCity = new GameObject[5];
		menu.DestroyedLandMarksPerCity = new GameObject[5];
		menu.DirectionalLight = Obj<Light>("Directional Light", root);
		menu.TitleRender = Obj<MeshRenderer>("Title", root, typeof(AudioSource));
		Obj("Glow", menu.TitleRender.transform, typeof(MeshRenderer));
		menu.ScreenshotPromo = Obj<PromoScreen>("Promo", root);
		menu.ScreenshotPromo.background = Obj<Image>("Back", root);
		menu.ScreenshotPromo.screens = new[] { Obj("Screen", root).gameObject };
		menu.PreviewSprite = Obj<SpriteRenderer>("PreviewSprite", root);
		menu.SettingsScr = Settings(root);
		// A player controller exists in the menu scene but cannot be steered.
		Obj<PlayerController>("PlayerController", root).canControl = false;
		Obj("Indic_PosterDispenser", root);
		Obj("Table", root);
		return menu;
	}

	// The settings screen with its panel and option prefabs: music volume, camera speed, quality, resolution, the keys.
	static SettingScreen Settings(Transform root)
	{
		// Builds the screen that both the menu and the level scenes use.
		SettingScreen s = Obj<SettingScreen>("Settings", root);
		Obj<TextMesh>("ScreenName", s.transform);
		s.optionsMainParent = Obj("Options", s.transform).gameObject;
		s.MixerForLowPass = EngineHost.CreateAsset<AudioMixer>("LowPass");
		s.prefabPanel = EngineHost.CreatePrefab("Panel");
		// The panel prefab needs Content and Scroller children, and the option prefab needs its
		// named Image and Text children when options are built from it.
		Obj("Content", s.prefabPanel.transform, typeof(RectTransform));
		Obj("Scroller", s.prefabPanel.transform, typeof(ScrollRect));
		s.prefabOptions = EngineHost.CreatePrefab("Option");
		s.prefabOptions.AddComponent<RectTransform>(); s.prefabOptions.AddComponent<SettingScreenOption>();
		foreach (string n in new[] { "Icon", "Back", "Switch", "GaugeBack", "GaugeFill" }) Obj(n, s.prefabOptions.transform, typeof(Image));
		Obj("Title", s.prefabOptions.transform, typeof(Text));
		Obj("SwitchText", s.prefabOptions.transform, typeof(Text), typeof(SettingScreenOptionSwitch));
		s.optionsBaton = EngineHost.CreatePrefab("Baton");
		s.optionsBaton.AddComponent<Image>(); s.optionsBaton.AddComponent<SettingScreenOption>();
		// Resolution entry 1 is 1280×720, the width the settings test expects after one step left.
		s.screenResolutions = new[] { new Vector2(0, 0), new Vector2(1280, 720), new Vector2(1920, 1080), new Vector2(3840, 2160) };
		// Vertical stick steps walk these elements in order: music volume, camera speed, shadow
		// quality, resolution, then the keys. Input_Attack is therefore reached after four steps
		// down.
		s.settingPanels = new[] { new SettingPanel { settingElements = new[] {
			new SettingElement { keyId = "Settings_MusicVol", type = SettingScreen.SettingType.Bar },
			new SettingElement { keyId = "Settings_CamRotation_Speed", type = SettingScreen.SettingType.Bar },
			new SettingElement { keyId = "ShadowQuality", type = SettingScreen.SettingType.SwitchText, switches = new[] { "Low", "Medium", "High" } },
			new SettingElement { keyId = "Resolution", type = SettingScreen.SettingType.SwitchText },
			new SettingElement { keyId = "Input_Attack", type = SettingScreen.SettingType.Input, keyCode = KeyCode.Space },
			new SettingElement { keyId = "Input_Dash", type = SettingScreen.SettingType.Input, keyCode = KeyCode.LeftShift },
			new SettingElement { keyId = "Input_Stomp", type = SettingScreen.SettingType.Input, keyCode = KeyCode.E },
			new SettingElement { keyId = "Input_Info", type = SettingScreen.SettingType.Input, keyCode = KeyCode.Tab },
			new SettingElement { keyId = "Input_Pause", type = SettingScreen.SettingType.Input, keyCode = KeyCode.Escape } } } };
		return s;
	}

	// A pad button pressed for one frame, then the frames after it.
	static void Press(string button, int frames = 1)
	{
		// The button is held for exactly one frame, then released for the given number of frames,
		// so the whole press takes frames+1 steps.
		EngineHost.SetButton(button, true);
		EngineHost.Step();
		EngineHost.SetButton(button, false);
		EngineHost.Step(frames);
	}

	// The left stick pushed for one frame (Horizontal/Vertical Left Joystick), then the frames after it.
	static void Stick(string axis, float value, int frames = 1)
	{
		// The axis name gets the " Left Joystick" suffix. The value is set back to 0 after one
		// frame, so each call moves a selection by one step.
		EngineHost.SetAxis(axis + " Left Joystick", value);
		EngineHost.Step();
		EngineHost.SetAxis(axis + " Left Joystick", 0);
		EngineHost.Step(frames);
	}

	// --- the main menu ----------------------------------------------------------------------------------

	// Runs the menu scene from its start, the intro skipped, to the given screen.
	static MainMenu OpenMenu(MainMenu menu, MainMenu.MenuScreen screen)
	{
		// Activating the root starts the scene. The first Attack skips the intro, and the wait
		// allows up to 300 frames. Reaching Title needs one more Attack from the PressStart
		// screen.
		menu.transform.root.gameObject.SetActive(true);
		Press("Attack");
		Assert.True(RunUntil(() => menu.currentScreen == MainMenu.MenuScreen.PressStart || menu.currentScreen == screen, 300));
		if (screen == MainMenu.MenuScreen.Title) Press("Attack");
		Assert.True(RunUntil(() => menu.currentScreen == screen, 300));
		return menu;
	}

	[Fact]
	public void TitleMenuReachesOptionsCreditsAndQuit()
	{
		MainMenu menu = Menu();
		// Setting the intro flag keeps Start from loading the tutorial level, which a fresh save
		// does in the next test.
		SaveLoad.SetInt("Progress_IntroLevel", 1);
		OpenMenu(menu, MainMenu.MenuScreen.Title);
		// One step down from the first title entry selects Options. Cancel must bring the screen
		// back to Title and deactivate the settings.
		Stick("Vertical", -1);
		Press("Attack");
		Assert.True(RunUntil(() => menu.currentScreen == MainMenu.MenuScreen.Options));
		Assert.True(menu.SettingsScr.Active);
		Press("Cancel");
		Assert.True(RunUntil(() => menu.currentScreen == MainMenu.MenuScreen.Title));
		Assert.False(menu.SettingsScr.Active);

		// The next entry is Credits. After 60 frames the credits have moved up, and Cancel with 40
		// frames puts them back at the origin.
		Stick("Vertical", -1);
		Press("Attack", 60);
		Assert.Equal(MainMenu.MenuScreen.Credits, menu.currentScreen);
		Assert.True(menu.myCredits.transform.localPosition.y > 0);
		Press("Cancel", 40);
		Assert.Equal(Vector3.zero, menu.myCredits.transform.localPosition);

		// The last entry asks the engine to quit without loading another level.
		Stick("Vertical", -1);
		Press("Attack");
		Assert.True(EngineHost.QuitRequested);
		Assert.Equal("MenuFinal", Application.loadedLevelName);
		// EngineHost collects exceptions thrown during frames, and none is allowed.
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void FirstStartOnAFreshSaveLoadsTheTutorialLevel()
	{
		OpenMenu(Menu(), MainMenu.MenuScreen.PressStart);
		Press("Attack");
		Assert.True(RunUntil(() => Application.loadedLevelName != "MenuFinal"));
		Assert.Equal("LevelTokyoIntroLevel", Application.loadedLevelName);
	}

	[Fact]
	public void EventModeQuitShowsThePromoScreenFirst()
	{
		try
		{
			MainMenu menu = Menu();
			// The flag is set after Menu() because Level resets it to false. The finally block
			// resets it even when an assert fails, since the static would otherwise carry into
			// later tests.
			MainMenu.EventMode = true;
			SaveLoad.SetInt("Progress_IntroLevel", 1);
			OpenMenu(menu, MainMenu.MenuScreen.Title);
			Assert.Equal("Quit", menu.TitleMenu.texts[1].text);
			Stick("Vertical", -1);
			Stick("Vertical", -1);
			// Two steps down and Attack do not quit yet: the menu disables itself and
			// HasSeenDemoCompletion is saved as 1. Only the next Attack requests the quit.
			Press("Attack", 90);
			Assert.False(menu.enabled);
			Assert.False(EngineHost.QuitRequested);
			Assert.Equal(1, SaveLoad.GetInt("HasSeenDemoCompletion", -1));
			Press("Attack");
			Assert.True(EngineHost.QuitRequested);
			Assert.Empty(EngineHost.Exceptions);
		}
		finally { MainMenu.EventMode = false; SaveLoad.FixSaveName(); }
	}

	[Fact]
	public void LeavingTheEventMapForTheTownsClosesIt()
	{
		try
		{
			MainMenu menu = Menu();
			MainMenu.EventMode = true;
			SaveLoad.SetInt("Progress_IntroLevel", 1);
			OpenMenu(menu, MainMenu.MenuScreen.Title);
			// In event mode, two Attacks of 120 frames each from Title open the event map, and
			// Cancel must leave it inactive on TownSelect.
			Press("Attack", 120);
			Press("Attack", 120);
			Assert.True(menu.maps[5].Active);
			Press("Cancel", 120);
			Assert.Equal(MainMenu.MenuScreen.TownSelect, menu.currentScreen);
			Assert.False(menu.maps[5].Active);
			Assert.Empty(EngineHost.Exceptions);
		}
		finally { MainMenu.EventMode = false; SaveLoad.FixSaveName(); }
	}

	[Fact]
	public void PosterMenuLoadsTheLevelOfThePosterChosenWithTheStick()
	{
		// The older poster menu scene uses a MenuController with two posters. A step left followed
		// by Attack loads the Tokyo test level.
		Transform root = Level("Menu");
		MenuController menu = Obj<MenuController>("Main Camera", root);
		menu.TVTex = EngineHost.CreateAsset<MovieTexture>("Trailer");
		menu.TV = Obj("TV", root, typeof(MeshRenderer), typeof(AudioSource));
		menu.ShutDown = Obj("ShutDown", root);
		menu.tokyoPoster = Obj("Tokyo", root, typeof(MeshRenderer), typeof(Animation)).gameObject;
		menu.parisPoster = Obj("Paris", root, typeof(MeshRenderer), typeof(Animation)).gameObject;
		root.gameObject.SetActive(true);
		Stick("Horizontal", -1);
		Press("Attack");
		Assert.True(RunUntil(() => Application.loadedLevelName != "Menu"));
		Assert.Equal("NiveauTokyoTest", Application.loadedLevelName);
	}

	/// <summary>
	/// The mouse rests over the button for one frame, then Mouse0 is held for one frame and
	/// released for one, three frames in all.
	/// </summary>
	static void Click(Camera cam, Transform button)
	{
		EngineHost.SetMousePosition(cam.WorldToScreenPoint(button.position));
		EngineHost.Step();
		EngineHost.SetKey(KeyCode.Mouse0, true);
		EngineHost.Step();
		EngineHost.SetKey(KeyCode.Mouse0, false);
		EngineHost.Step();
	}

	[Fact]
	public void MenuButtonsAnswerTheMouse()
	{
		Transform root = Level("Menu");
		Camera cam = Obj<Camera>("Main Camera", root);
		cam.tag = "MainCamera";
		btnLoadScene play = Obj<btnLoadScene>("Play", root, typeof(BoxCollider), typeof(btnAnimHover));
		// The two buttons sit 10 units in front of the camera at x -2 and 2, so their screen
		// points differ and their colliders can be hit.
		play.transform.position = new Vector3(-2, 0, 10);
		play.sceneToLoad = "LevelTokyo01";
		Animation text = Obj<Animation>("PlayText", root);
		play.GetComponent<btnAnimHover>().btnGameobject = text.gameObject;
		btnCredits credits = Obj<btnCredits>("Credits", root, typeof(BoxCollider));
		credits.transform.position = new Vector3(2, 0, 10);
		credits.posToGo = Obj("CreditsView", root).gameObject;
		credits.posToGo.transform.position = new Vector3(0, 1, -5);
		root.gameObject.SetActive(true);

		// Hovering Play starts the PlayText animation. After the click on Credits, the hover
		// animation runs backwards at speed -1.
		EngineHost.SetMousePosition(cam.WorldToScreenPoint(play.transform.position));
		EngineHost.Step();
		Assert.True(text.isPlaying);
		Click(cam, credits.transform);
		Assert.Equal(-1, text["newAnimScaleUp"].speed);
		// 150 frames let the camera travel to the credits view position before Play is clicked.
		EngineHost.Step(150);
		Assert.Equal(new Vector3(0, 1, -5), cam.transform.position);
		Click(cam, play.transform);
		Assert.Equal("LevelTokyo01", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- the city map -----------------------------------------------------------------------------------

	// The menu back from a level, on the map of Tokyo, with the first district done (rank A, one of its two heads found).
	static MainMenu TokyoMap(int secondDistrict)
	{
		MainMenu menu = Menu();
		// Coming back on DistrictSelect opens the menu on the map. Tokyo_0 is done with rank 1.
		// Tokyo_1 takes the parameter: 0 leaves it open, -1 locks it. Head_7 is saved as 0.
		MainMenu.MenuComeBackScreen = MainMenu.MenuScreen.DistrictSelect;
		SaveLoad.SetInt("Tokyo_0", 1);
		SaveLoad.SetInt("Tokyo_0_Rank", 1);
		SaveLoad.SetInt("Tokyo_1", secondDistrict);
		SaveLoad.SetInt("Head_7", 0);
		menu.transform.root.gameObject.SetActive(true);
		EngineHost.Step(130);
		return menu;
	}

	[Fact]
	public void MapShowsRankAndHeadsOfEachDistrictAndStartsTheChosenOne()
	{
		TokyoMap(0);
		TextMesh shown = PreviewDistricts.instance.RankAndHeads;
		// Rank 1 reads "A". Of the district's heads 7 and 20, only Head_7 has a saved value, so 1
		// of 2 counts. The next district has no rank and shows "0/2".
		Assert.Equal("A  1/2", shown.text);
		Stick("Horizontal", 1);
		Assert.Equal("0/2", shown.text);
		// The first Attack shows the sign and the second starts the district: index 1 loads
		// LevelTokyo02 with the play key KeyPrefs+index, "Tokyo_1".
		Press("Attack", 30);
		Assert.True(PreviewDistricts.instance.ShowSign);
		Press("Attack");
		Assert.True(RunUntil(() => Application.loadedLevelName != "MenuFinal"));
		Assert.Equal("LevelTokyo02", Application.loadedLevelName);
		Assert.Equal("Tokyo_1", MainMenu.LevelPlayingKey);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ADistrictLeadingToAnotherTownStillOpensItsSign()
	{
		MainMenu menu = Menu();
		// Tokyo's second district is relinked to Paris's first point, so choosing it crosses to
		// another town.
		menu.maps[0].links[1].LinkedPoints = new[] { menu.maps[1].links[0].Point };
		MainMenu.MenuComeBackScreen = MainMenu.MenuScreen.DistrictSelect;
		SaveLoad.SetInt("Tokyo_0", 1);
		SaveLoad.SetInt("Tokyo_1", 0);
		menu.transform.root.gameObject.SetActive(true);
		EngineHost.Step(130);
		// The input runs on a background thread. The 10-second Join fails the test instead of
		// hanging it, and a thread left stuck cannot keep the process alive.
		Thread choose = new Thread(() => { Stick("Horizontal", 1); Press("Attack", 30); }) { IsBackground = true };
		choose.Start();
		Assert.True(choose.Join(10000));
		Assert.True(PreviewDistricts.instance.ShowSign);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LockedDistrictShowsNothingAndIsNotStarted()
	{
		// With Tokyo_1 at -1, the second district is locked. It shows no rank text and the name
		// "?????", and Attack neither opens the sign nor loads a level.
		MainMenu menu = TokyoMap(-1);
		Stick("Horizontal", 1);
		Assert.Equal("", PreviewDistricts.instance.RankAndHeads.text);
		EngineHost.Step(10);
		Assert.Equal("?????", menu.maps[0].LevelName.text);
		Press("Attack", 30);
		Assert.False(PreviewDistricts.instance.ShowSign);
		Assert.Equal("MenuFinal", Application.loadedLevelName);
	}

	// --- settings ---------------------------------------------------------------------------------------

	// A level with the crowd's controller and its settings screen, which the level's camera holds (the camera itself stays off).
	static SettingScreen LevelSettings(bool freshSave)
	{
		// A fresh save loads LevelTokyo01 and a kept save loads LevelTokyo02, so the reload check
		// goes through a different level.
		Transform root = Level("LevelTokyo0" + (freshSave ? 1 : 2), freshSave);
		Obj<PlayerController>("PlayerController", root);
		Transform off = Obj("Off", root);
		off.gameObject.SetActive(false);
		// The level camera sits under an inactive parent, so its own updates never run, but the
		// static instance is set for the settings to use.
		AnarCam.instance = Obj<AnarCam>("Main Camera", off);
		SettingScreen settings = Settings(root);
		root.gameObject.SetActive(true);
		EngineHost.Step();
		return settings;
	}

	[Fact]
	public void SettingsChangeVolumeCameraQualityResolutionAndKeyAndKeepThem()
	{
		SettingScreen settings = LevelSettings(true);
		Assert.False(settings.gameObject.activeSelf);
		// Before any change, the attack key comes from the element's keyCode.
		Assert.Equal(KeyCode.Space, ControllerInterface.Instance.gameInputs["Input_Attack"]);
		settings.gameObject.SetActive(true);
		settings.Active = true;
		EngineHost.Step(15);
		// Each stick move waits 15 frames. One step left on the volume bar gives Lerp(-52, 0, 0.9)
		// = -5.2 dB on the music mixer.
		Stick("Horizontal", -1, 15);
		Assert.Equal(Mathf.Lerp(-52f, 0f, 0.9f), EngineHost.MixerValue(Sound.Manager.mixer, "Volume_Music"));
		Stick("Vertical", -1, 15);
		Stick("Horizontal", -1, 15);
		// One step left on camera speed gives 0.4, on shadow quality gives level 3, and on
		// resolution gives entry 1, 1280 wide.
		Assert.Equal(0.4f, PlayerController.instance.camRotationSpeedFactor);
		Stick("Vertical", -1, 15);
		Stick("Horizontal", -1, 15);
		Assert.Equal(3, EngineHost.QualityLevel);
		Stick("Vertical", -1, 15);
		Stick("Horizontal", -1, 15);
		Assert.Equal(1280, Screen.width);
		Stick("Vertical", -1, 15);
		// Attack on Input_Attack waits for a key, and F held for one frame becomes the new
		// binding.
		Press("Attack");
		EngineHost.SetKey(KeyCode.F, true);
		EngineHost.Step();
		EngineHost.SetKey(KeyCode.F, false);
		Assert.Equal(KeyCode.F, ControllerInterface.Instance.gameInputs["Input_Attack"]);
		Assert.Empty(EngineHost.Exceptions);

		// The save is written and the in-memory keys cleared. Resolution and quality are set away
		// from the chosen values, so the reload must restore every value from the save.
		SaveLoad.Save();
		SaveLoad.CleanCurrentKeys();
		Screen.SetResolution(1920, 1080, true);
		QualitySettings.SetQualityLevel(5);
		LevelSettings(false);
		Assert.Equal(0.4f, PlayerController.instance.camRotationSpeedFactor);
		Assert.Equal(Mathf.Lerp(-52f, 0f, 0.9f), EngineHost.MixerValue(Sound.Manager.mixer, "Volume_Music"));
		Assert.Equal(3, EngineHost.QualityLevel);
		Assert.Equal(1280, Screen.width);
		Assert.Equal(KeyCode.F, ControllerInterface.Instance.gameInputs["Input_Attack"]);
	}

	[Fact]
	public void AttackOnTheVolumeBarMutesItThenFillsIt()
	{
		SettingScreen settings = LevelSettings(true);
		settings.gameObject.SetActive(true);
		settings.Active = true;
		EngineHost.Step(15);
		// Attack on the volume bar first mutes it at -80 dB. The second Attack fills it to 0 dB
		// and saves 9.
		Press("Attack");
		Assert.Equal(-80f, EngineHost.MixerValue(Sound.Manager.mixer, "Volume_Music"));
		Press("Attack");
		Assert.Equal(0f, EngineHost.MixerValue(Sound.Manager.mixer, "Volume_Music"));
		Assert.Equal(9, SaveLoad.GetInt("Settings_MusicVol", -1));
	}

	[Fact]
	public void SelectingADropdownClosesItsListOnlyWhilePaused()
	{
		Transform dropdown = Obj("Dropdown", null);
		Transform list = Obj("Dropdown List", dropdown);
		// The component type is fetched by name from the game's assembly. Its first trigger is the
		// select callback invoked below.
		dropdown.gameObject.AddComponent(typeof(SettingScreen).Assembly.GetType("DropdownPausedFixer"));
		UnityEngine.EventSystems.EventTrigger.TriggerEvent select = dropdown.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers[0].callback;
		select.Invoke(new UnityEngine.EventSystems.BaseEventData());
		EngineHost.Step();
		Assert.NotNull(dropdown.Find("Dropdown List"));
		// With time running, the list survives a select. With timeScale 0, the same select removes
		// the "Dropdown List" child.
		Time.timeScale = 0;
		select.Invoke(new UnityEngine.EventSystems.BaseEventData());
		EngineHost.Step();
		Assert.Null(dropdown.Find("Dropdown List"));
	}

	// --- the perk shop ----------------------------------------------------------------------------------

	// A rioter as its prefab holds it: the graph with its animator and body, and the 55 heads.
	static CuteRioter Rioter(string name, Transform parent)
	{
		// Head index i is child i of Heads, where Points placed it, and the head tests read that
		// child's renderer. The skin adapter gets 55 texture slots and one texture.
		Transform r = Obj(name, parent, typeof(SleepMode));
		Transform graph = Obj("Graph", r, typeof(Animator));
		Obj("Body", graph, typeof(SkinnedMeshRenderer));
		Transform heads = Points(Obj("Heads", graph), 55, typeof(MeshRenderer), typeof(MeshFilter));
		CuteRioter rioter = r.gameObject.AddComponent<CuteRioter>();
		rioter.headContainer = heads;
		rioter.SkinAdapter = Obj<SkinTexAdapt>("Skin", Points(Obj("Model", r), 1));
		rioter.SkinAdapter.HeadContainer = heads;
		rioter.SkinAdapter.MeshTex = new int[55];
		rioter.SkinAdapter.RioterTex = new[] { EngineHost.CreateAsset<Texture>("Skin") };
		rioter.skincolors = new[] { Color.white };
		rioter.MoumoutePart = Obj<MeshRenderer>("Moumoute", graph);
		return rioter;
	}

	static Anargauge_Editor PerkShop(MainMenu menu)
	{
		Transform root = menu.transform.parent;
		Rioter("DispenserRioter", root);
		Anargauge_Editor shop = Obj<Anargauge_Editor>("Dispenser", root);
		shop.gameObject.AddComponent<BoulonTech>();
		shop.Price_Low = 1; shop.Price_Mid = 2; shop.Price_High = 3;
		// Every public Transform field gets its own object under its own parent, so code that
		// walks to a parent finds a distinct object.
		foreach (FieldInfo f in typeof(Anargauge_Editor).GetFields())
			if (f.FieldType == typeof(Transform)) f.SetValue(shop, Obj(f.Name, Obj(f.Name + "Parent", root)));
		foreach (Transform free in new[] { shop.Free1, shop.Free2, shop.Free3 }) Obj("Icon", free, typeof(SpriteRenderer));
		// Obj returns the Lid. Its parent, the preview field itself, also gets a MeshRenderer.
		Obj("Lid", shop.CanPreview, typeof(MeshRenderer)).parent.gameObject.AddComponent<MeshRenderer>();
		Obj("Lid", shop.OptionRef, typeof(MeshRenderer)).parent.gameObject.AddComponent<MeshRenderer>();
		Obj("Equipped", shop.OptionRef, typeof(SpriteRenderer));
		shop.RootsCan = new Transform[12];
		for (int i = 0; i < 12; i++) shop.RootsCan[i] = Obj("Root" + i, root);
		shop.TexIcon = new int[12];
		shop.Disp_Lines = new[] { Obj("D0", root), Obj("D1", root), Obj("D2", root) };
		shop.Wall_Lines = new[] { Obj("W0", root), Obj("W1", root), Obj("W2", root) };
		shop.Perk_Name = Obj<Text>("PerkName", Obj("Texts", root));
		shop.Perk_Desc = Obj<Text>("PerkDesc", shop.Perk_Name.transform.parent);
		shop.Price = Obj<Text>("Price", root);
		shop.Buy = Obj<Text>("Buy", root);
		shop.GaugeCount = Obj<Text>("GaugeCount", root);
		shop.ButtonAction = Obj<Image>("ButtonAction", root);
		shop.GaugeFiller = Obj<SpriteRenderer>("GaugeFiller", root);
		shop.dispenserAnim = Obj<Animator>("DispenserAnim", root);
		shop.MoneySpark = Obj<ParticleSystem>("MoneySpark", root);
		shop.CoinCountText = Obj<TextMesh>("CoinCountText", root);
		menu.gaugeEditor = shop;
		// Coming back on GaugeCusto opens the menu on the shop.
		MainMenu.MenuComeBackScreen = MainMenu.MenuScreen.GaugeCusto;
		return shop;
	}

	[Fact]
	public void BuyingAPerkSpendsCoinsAndEquipsItTooFewCoinsRefuses()
	{
		Anargauge_Editor shop = PerkShop(Menu());
		// With 2 coins, the perk selected first costs 1. Buying it sets Skill_3 to 1 and leaves 1
		// coin.
		SaveLoad.SetInt("Progress_Coins", 2);
		shop.transform.root.gameObject.SetActive(true);
		EngineHost.Step(5);
		Press("Attack");
		Assert.True(RunUntil(() => SaveLoad.GetInt("Skill_3", -1) == 1, 300));
		Assert.Equal(1, SaveLoad.GetInt("Progress_Coins", 0));
		Assert.True(RunUntil(() => shop.Buy.enabled, 300));

		// One step up selects a perk costing 2. The Buy text hides because 1 coin is short, and
		// Attack changes no key: Skill_7 stays absent and reads its default -1.
		Stick("Vertical", 1);
		Assert.Equal("2", shop.Price.text);
		Assert.False(shop.Buy.enabled);
		Press("Attack", 60);
		Assert.Equal(1, SaveLoad.GetInt("Progress_Coins", 0));
		Assert.Equal(-1, SaveLoad.GetInt("Skill_7", -1));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AnOwnedPerkIsEquippedAloneInItsTierAndTheSelectedPerkShowsItsButton()
	{
		Anargauge_Editor shop = PerkShop(Menu());
		// Perks 3, 4 and 7 are owned (0). Equipping 4 sets it to 1 and sets 3 back to 0, one perk
		// per tier.
		SaveLoad.SetInt("Skill_3", 1);
		SaveLoad.SetInt("Skill_4", 0);
		SaveLoad.SetInt("Skill_7", 0);
		shop.UpdatePerkDesc = true;
		DescInputPlacer placer = shop.DescInputPlacement = Obj<DescInputPlacer>("DescInput", shop.transform);
		foreach (FieldInfo f in typeof(DescInputPlacer).GetFields())
			if (f.FieldType == typeof(Transform)) f.SetValue(placer, Obj(f.Name, placer.transform));
		placer.Placements = new[] { new DispenserDescInputPlace { Pos_Building = new Vector2(0.5f, 0.25f), Scale_Building = 1 } };
		shop.GetComponent<BoulonTech>().skill_BuildingHolder.Key = "BuildingPickup";
		shop.transform.root.gameObject.SetActive(true);
		EngineHost.Step(5);
		Stick("Horizontal", 1);
		Press("Attack", 5);
		Assert.Equal(1, SaveLoad.GetInt("Skill_4", -1));
		Assert.Equal(0, SaveLoad.GetInt("Skill_3", -1));

		// Two steps up reach a perk costing 3. Its description 9 is shrunk to 0.01 and
		// colour-tagged.
		Stick("Vertical", 1);
		Stick("Vertical", 1);
		Assert.Equal("3", shop.Price.text);
		Assert.Equal(0.01f, shop.PerkDescs[9].transform.localScale.x);
		Assert.StartsWith("<color=", shop.PerkDescs[9].text);
		// The 2D building placement (0.5, 0.25) lands on local x and z.
		Assert.Equal(new Vector3(0.5f, 0, 0.25f), placer.Input_Building.localPosition);
		Assert.Equal(new Vector3(0, 0, -5), placer.Input_Dash.localPosition);
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- heads ------------------------------------------------------------------------------------------

	static Script_HeadCollector HeadCollector(MainMenu menu)
	{
		Transform root = menu.transform.parent;
		Obj("Particle_ChangeHead", root, typeof(ParticleSystem));
		// The crowd's rioter is tagged Character and placed 5 units ahead of the camera.
		Rioter("Rioter", menu.RioterContainer).tag = "Character";
		menu.RioterContainer.GetChild(0).position = new Vector3(0, 0, 5);
		CuteRioter demo = Rioter("DemoRioter", root);
		Script_HeadCollector heads = menu.RiotCusto = Obj<Script_HeadCollector>("HeadCollector", root);
		heads.DemoRioter = demo;
		heads.TexAdapter = heads.DemoRioter.SkinAdapter;
		heads.HeadContainer = Points(Obj("Heads", root), 55, typeof(MeshRenderer));
		GameObject sticker = EngineHost.CreatePrefab("Sticker");
		sticker.AddComponent<MeshRenderer>();
		Obj("Head", sticker.transform);
		Transform star = Obj("Star", sticker.transform, typeof(SpriteRenderer));
		Obj("Sparks", star, typeof(ParticleSystem));
		Obj("Glow", star, typeof(SpriteRenderer));
		heads.StickerPrefab = sticker.transform;
		heads.StickerFrame = Points(EngineHost.CreatePrefab("Frame").transform, 2, typeof(SpriteRenderer));
		heads.BodyRef = Obj("Body", root, typeof(MeshRenderer));
		heads.dataTown = Obj<HeadDataTown>("HeadData", root);
		// All 55 heads are named Animal_i, and only head 8 is marked as found in Tokyo.
		for (int i = 0; i < 55; i++) heads.dataTown.HeadValues.Add(new HeadData("Animal_" + i) { InTokyo = i == 8 });
		heads.LevelSelectors = menu.maps;
		heads.EventSelector = menu.maps[5];
		heads.Infobulle = Obj<Image>("Infobulle", root);
		heads.NameFrame = Obj<Image>("NameFrame", root);
		heads.NewClothesPanelImg = Obj<Image>("NewClothes", root);
		heads.NewClothesPanel = heads.NewClothesPanelImg.transform;
		heads.InfobulleSize = Obj<Text>("InfoSize", root);
		heads.InfobulleDisplay = Obj<Text>("InfoDisplay", root);
		heads.NameAnimal = Obj<Text>("Name", root);
		heads.NameAnimalFrame = Obj<Text>("NameShadow", root);
		heads.myLight = Obj<Light>("Light", root);
		return heads;
	}

	/// <summary>
	/// A rioter wears a head when that head child's renderer is enabled.
	/// </summary>
	static bool Wears(CuteRioter rioter, int head) { return rioter.headContainer.GetChild(head).GetComponent<Renderer>().enabled; }

	[Fact]
	public void AnUnlockedHeadIsWornByTheCrowdAndSavedALockedOneIsRefused()
	{
		MainMenu menu = Menu();
		Script_HeadCollector heads = HeadCollector(menu);
		SaveLoad.SetInt("Progress_IntroLevel", 1);
		// Heads 5, 6 and 7 are unlocked (0), and head 8 has no saved value.
		SaveLoad.SetInt("Head_5", 0);
		SaveLoad.SetInt("Head_6", 0);
		SaveLoad.SetInt("Head_7", 0);
		OpenMenu(menu, MainMenu.MenuScreen.Title);
		// From Title, Attack and then a step left with Attack open the rioter customisation, where
		// the demo rioter starts with head 17.
		Press("Attack", 40);
		Stick("Horizontal", -1);
		Press("Attack");
		Assert.True(RunUntil(() => menu.currentScreen == MainMenu.MenuScreen.RioterCusto));
		Assert.True(Wears(heads.DemoRioter, 17));

		Stick("Horizontal", -1);
		// Attack on the next head, 8, is refused, and its key reads -1.
		Press("Attack");
		Assert.Equal(-1, SaveLoad.GetInt("Head_8", 0));
		// One more step left reaches head 7, which the demo rioter wears. Attack, a step right,
		// Attack again, then Cancel leave with head 7 chosen.
		Stick("Horizontal", -1);
		Assert.True(Wears(heads.DemoRioter, 7));
		Press("Attack");
		Stick("Horizontal", 1);
		Press("Attack");
		Press("Cancel");
		Assert.True(RunUntil(() => menu.currentScreen == MainMenu.MenuScreen.TownSelect));
		// After clearing the in-memory keys, the values come from the save: head 7 is worn (1), 17
		// is back to 0, 8 stays -1, and the crowd's rioter wears 7.
		SaveLoad.CleanCurrentKeys();
		Assert.Equal(1, SaveLoad.GetInt("Head_7", 0));
		Assert.Equal(0, SaveLoad.GetInt("Head_17", 0));
		Assert.Equal(-1, SaveLoad.GetInt("Head_8", 0));
		Assert.True(Wears(menu.RioterContainer.GetChild(0).GetComponent<CuteRioter>(), 7));
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- the score of a finished level ------------------------------------------------------------------

	// The level's score screen on the HUD camera, with the heads carousel; the level's camera holds the blur (it stays off).
	static Script_ScoreDisplayer ScoreScreen(string playKey, bool freshSave = true, int coins = 0)
	{
		Transform root = Level("LevelTokyo02", freshSave);
		// Coins are only seeded on a fresh save, so a replay keeps the coins it had.
		if (freshSave) SaveLoad.SetInt("Progress_Coins", coins);
		MainMenu.LevelPlayingKey = playKey;
		MainMenu.CompletionString = "";
		Transform off = Obj("Off", root);
		off.gameObject.SetActive(false);
		AnarCam.instance = Obj<AnarCam>("Main Camera", off, typeof(Blur));
		FadeTransitionScript.Init();
		Obj<Music>("Music", root).Tracks.Add(new TrackData { Track = EngineHost.CreateAsset<AudioClip>("Theme") });
		Obj<PlayerController>("PlayerController", root);
		Transform hud = GameObject.Find("HudCamera").transform;
		hud.SetParent(root);
		Script_ScoreDisplayer score = Obj<Script_ScoreDisplayer>("Score", hud);
		score.HudCamera = hud.gameObject;
		// Every public Transform field gets an object under its own parent, with 7 child points,
		// each with a sprite renderer and particles.
		foreach (FieldInfo f in typeof(Script_ScoreDisplayer).GetFields())
			if (f.FieldType == typeof(Transform))
				f.SetValue(score, Points(Obj(f.Name, Obj(f.Name + "Parent", hud), typeof(MeshRenderer), typeof(ParticleSystem)), 7, typeof(SpriteRenderer), typeof(ParticleSystem)));
		Points(score.Coin.GetChild(0), 4, typeof(MeshRenderer)).gameObject.AddComponent<MeshRenderer>();
		score.ScoreLines = new Transform[3];
		score.choices = new Transform[2];
		for (int i = 0; i < 5; i++)
		{
			Transform line = Obj("Line" + i, hud);
			Obj("Text", line, typeof(Text));
			Points(line, 5, typeof(SpriteRenderer), typeof(ParticleSystem));
			TextMesh grade = Obj<TextMesh>("Grade", line);
			grade.gameObject.AddComponent<ParticleSystem>();
			Obj<TextMesh>("Shadow", grade.transform);
			Obj("Back", grade.transform, typeof(SpriteRenderer));
			if (i < 3) score.ScoreLines[i] = line; else score.choices[i - 3] = line;
		}
		score.ParallaxFast = new[] { Obj("Parallax0", hud), Obj("Parallax1", hud) };
		score.TextToTranslate = new TextMesh[5];
		for (int i = 0; i < 5; i++) score.TextToTranslate[i] = Obj<TextMesh>("Label" + i, hud);
		foreach (FieldInfo f in typeof(Script_ScoreDisplayer).GetFields())
			if (f.FieldType == typeof(Text)) f.SetValue(score, Obj<Text>(f.Name, hud, typeof(Shadow)));
		score.CuteAnimation = Obj<Animation>("Croco", hud);
		score.coinrioter = Obj<Animator>("CoinRioter", Obj("Walker", hud));
		score.HeadRenderer = Obj<MeshRenderer>("Head", hud, typeof(MeshFilter));
		score.BodyRenderer = Obj<MeshRenderer>("Body", hud);
		score.ButtonBreakExplosion = score.PartFrameAppear = Obj<ParticleSystem>("Parts", hud);
		score.AutoSkipFill = score.CursorEndGame = Obj<Image>("AutoSkip", hud);
		score.Button_1 = score.Button_2 = score.Button_3 = Obj<SpriteRenderer>("Button", hud);
		score.RankNames = new[] { "UI_S", "UI_A", "UI_B", "UI_C", "UI_D", "UI_E", "UI_S#S" };
		// The two colour fields share one array of 6, while there are 7 rank names.
		score.Color1_Rank = score.Color2_Rank = new Color[6];

		ScoreHeadplaceTest carousel = score.headRange = Obj<ScoreHeadplaceTest>("Carousel", hud);
		// The carousel gets two points, and its rioter model sits under the inactive object.
		Points(carousel.transform, 2, typeof(MeshRenderer), typeof(MeshFilter));
		Transform model = Obj("Model", off);
		carousel.RioterRef = Rioter("RioterModel", model).transform;
		carousel.partunlock = Obj<ParticleSystem>("Unlock", hud);
		carousel.Text1 = (carousel.UI_Text1 = Obj<Text>("Text1", hud)).transform;
		carousel.Text2 = (carousel.UI_Text2 = Obj<Text>("Text2", hud)).transform;
		root.gameObject.SetActive(true);
		EngineHost.Step();
		return score;
	}

	static void PressUntil(Func<bool> condition, int max = 30)
	{
		// Each try is one Attack plus 30 frames, up to max tries. The assert then checks the
		// condition once more.
		for (int i = 0; i < max && !condition(); i++) Press("Attack", 30);
		Assert.True(condition());
	}

	[Fact]
	public void FinishedLevelGetsARankAndACoinSavedWithItsBestScore()
	{
		Script_ScoreDisplayer score = ScoreScreen("Tokyo_1", true, 3);
		// A time of 200 s shows as "3:20.00" and is saved as 20000 (hundredths). The 30 and 5 show
		// as they are.
		score.Play(200f, 30, 5, 60f, 50, 10);
		PressUntil(() => !score.choices[1].GetChild(2).GetComponent<Renderer>().enabled);
		Assert.Equal("3:20.00", score.ScoreLines[0].GetChild(0).GetComponent<Text>().text);
		Assert.Equal("30", score.ScoreLines[1].GetChild(0).GetComponent<Text>().text);
		Assert.Equal("5", score.ScoreLines[2].GetChild(0).GetComponent<Text>().text);
		// Leaving saves rank 3, marks Tokyo_1 done and adds a coin (3 → 4). The menu will come
		// back on the map.
		PressUntil(() => Application.loadedLevelName == "MenuFinal");
		SaveLoad.CleanCurrentKeys();
		Assert.Equal(3, SaveLoad.GetInt("Tokyo_1_Rank", -1));
		Assert.Equal(20000, SaveLoad.GetInt("Tokyo_1_Time", -1));
		Assert.Equal(1, SaveLoad.GetInt("Tokyo_1", -1));
		Assert.Equal(4, SaveLoad.GetInt("Progress_Coins", -1));
		Assert.Equal(MainMenu.MenuScreen.DistrictSelect, MainMenu.MenuComeBackScreen);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ACutsceneEndingOnTheScoreScreenStartsItOnce()
	{
		Script_ScoreDisplayer score = ScoreScreen("Tokyo_1");
		Obj("Drawing", Obj("Slide", Obj("CutesceneContainer", null), typeof(CutsceneSlideParameters)));
		CuteSceneEngine engine = Stage.Held<CuteSceneEngine>("CutsceneCamera");
		// The cutscene engine gets its two TV tracks, with the first set on its own audio source.
		engine.TVMusics = new[] { EngineHost.CreateAsset<AudioClip>("TVIntro"), EngineHost.CreateAsset<AudioClip>("TVLoop") };
		engine.gameObject.AddComponent<AudioSource>().clip = engine.TVMusics[0];
		engine.SpecialSound = Obj<AudioSource>("SpecialSound", null);
		engine.SwipeTransition = Obj("Swipe", null, typeof(SpriteRenderer));
		engine.ShutDownParticles = Obj<ParticleSystem>("ShutDown", null);
		engine.Fill = Obj<Image>("Fill", null);
		engine.Void = Obj<Image>("Void", null);
		engine.TextFill = Obj<Text>("FillText", null);
		engine.TextVoid = Obj<Text>("VoidText", null);
		engine.SkipBar = Obj("SkipBar", null);
		engine.gameObject.SetActive(true);
		Assert.True(RunUntil(() => engine.ShutDownParticles.isPlaying));
		// Once the cutscene has ended and the score screen is active, a value written afterwards
		// must survive two frames, so Play does not run a second time.
		Assert.True(RunUntil(() => score.Active));
		score.CompletionTime = 123;
		EngineHost.Step(2);
		Assert.Equal(123, score.CompletionTime);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TwoPerfectScoresGiveTheTopRankAWorseReplayKeepsItWithoutACoinAndRestartReloads()
	{
		// Scores of 50 and 10 out of 50 and 10 give rank 0 and the first coin on a fresh save (0 →
		// 1).
		ScoreScreen("Tokyo_2").Play(500f, 50, 10, 60f, 50, 10);
		Assert.Equal(0, SaveLoad.GetInt("Tokyo_2_Rank", -1));
		Assert.Equal(1, SaveLoad.GetInt("Progress_Coins", -1));

		// The replay keeps the save. A worse result keeps rank 0 and the 500 s time (50000), gives
		// no coin and hides the reward.
		Script_ScoreDisplayer replay = ScoreScreen("Tokyo_2", false);
		replay.Play(100f, 10, 1, 60f, 50, 10);
		Assert.Equal(0, SaveLoad.GetInt("Tokyo_2_Rank", -1));
		Assert.Equal(50000, SaveLoad.GetInt("Tokyo_2_Time", -1));
		Assert.Equal(1, SaveLoad.GetInt("Progress_Coins", -1));
		Assert.False(replay.UI_Reward.enabled);
		PressUntil(() => !replay.choices[1].GetChild(2).GetComponent<Renderer>().enabled);
		// One step down selects restart. Attack uses the fade instance with LevelTokyo02 as its
		// target.
		Stick("Vertical", -1, 60);
		Press("Attack");
		Assert.Equal(FadeTransitionScript.ToUse, FadeTransitionScript.Instance);
		Assert.Equal("LevelTokyo02", FadeTransitionScript.ToUse.leveltarget);
	}

	// A head freed during the level is unlocked when the score screen shows it.
	[Fact]
	public void HeadFreedInTheLevelIsUnlockedOnTheScoreScreen()
	{
		Script_ScoreDisplayer score = ScoreScreen("Tokyo_1");
		// What the level's opened cage adds (RioterBox.Open), the list being internal to the game.
		((List<int>)typeof(ScoreHeadplaceTest).GetField("headunlocks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(score.headRange)).Add(7);
		score.Play(200f, 30, 5, 60f, 50, 10);
		// The head is shown and saved as 1. A later press raises Notif_NewHead, and the carousel
		// text shows the head's translated name.
		PressUntil(() => score.headRange.heads[7].GetComponent<Renderer>().enabled);
		Assert.Equal(1, SaveLoad.GetInt("Head_7", -1));
		PressUntil(() => SaveLoad.GetInt("Notif_NewHead", 0) == 1);
		Assert.Equal(Glossary.GetTradOnly("Animal_7", Glossary.GlossaryEntry.Any), score.headRange.UI_Text1.text);
		PressUntil(() => !score.choices[1].GetChild(2).GetComponent<Renderer>().enabled);
		Assert.Empty(EngineHost.Exceptions);
	}
}
