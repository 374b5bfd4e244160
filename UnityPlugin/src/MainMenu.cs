using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour {
	
	/// <summary>
	/// When set, Awake swaps three camera anchors, PlaySpray does nothing, the background always
	/// shows city 1, the E key makes the crowd jump and LateUpdate hides, moves and shows the
	/// listed objects every frame.
	/// </summary>
	public bool Privelor_HidePromoAndShowTexts;
	public Transform[] StuffToHideForPrivelor;
	/// <summary>
	/// LateUpdate lowers these by 2000 units on every frame while the flag is set, so the offset
	/// keeps adding up.
	/// </summary>
	public GameObject[] StuffToMoveForPrivelor;
	public GameObject[] StuffToShowForPrivelor;

	/// <summary>
	/// Wrapping phase in [0,1) that advances one full cycle per second; it samples PreviewGradient
	/// to tint PreviewSprite in event mode.
	/// </summary>
	private float PreviewGradPos = 0f;
	public Transform DistrictParent;

	public Transform PrivelorCam_City;
	public Transform PrivelorCam_Anarland;
	public Transform PrivelorCam_District;
	public SpriteRenderer PreviewSprite;
	public Gradient PreviewGradient; 

	/// <summary>
	/// Assigned in Start, so it is only valid once Start has run.
	/// </summary>
	public static MainMenu Instance;
	/// <summary>
	/// Static, so it survives scene reloads; MenuCheats flips it and reloads the menu scene.
	/// </summary>
	public static bool EventMode = false;
	/// <summary>
	/// Recomputed in Awake: true only when the scene opens on IntroTitle.
	/// </summary>
	private static bool PlayIntro = true;
	[HideInInspector]public MenuOptions TitleMenu;
	/// <summary>
	/// Destination of the camera move in progress; it becomes currentScreen on the frame
	/// TransitionPos reaches 1.
	/// </summary>
	internal MenuScreen targetScreen = MenuScreen.PressStart;
	/// <summary>
	/// 0 means idle, so screen input is handled; any positive value means a transition is running.
	/// MoveScreen pushes it just above 0 so the next Update takes the transition branch.
	/// </summary>
	internal float TransitionPos = 0f;
	[HideInInspector]public Transform[] Posters;
	/// <summary>
	/// Anchors read by GetCamPoint: 0 Title, 1 Options, 2 Credits, 4 DistrictSelect, 5 GaugeCusto,
	/// 6 RioterCusto, 7 PressStart, 8 IntroTitle, 9 TownSelect. Index 3 is used only for its
	/// forward direction while looking around the town posters, so at least ten entries are needed.
	/// </summary>
	public Transform[] CamPoints;
	[HideInInspector]public Spray_SelfAppear[] sprays;
	public MenuScreen currentScreen;
	/// <summary>
	/// Camera pose at the start (last*) and end (tar*) of the current transition, filled by
	/// MoveScreen.
	/// </summary>
	private Quaternion lastRot;
	private Quaternion tarRot;
	private Vector3 lastPos;
	private Vector3 tarPos;

	/// <summary>
	/// Slot 0 is the title row (0..3, or -1 when the mouse hovers no button); slot 1 is the poster
	/// on town select (0 rioter customisation, 1..5 cities, 6 gauge editor, -1 none).
	/// </summary>
	private int[] menuchoices = new int[3];
	[HideInInspector] public Transform HoverQuad;
	[HideInInspector] public TextMesh DistrictName;
	[HideInInspector] public Script_HeadCollector RiotCusto;
	[HideInInspector] public Anargauge_Editor gaugeEditor;
	public static int Settings_Interface = 0;
	public static int Settings_MusicVol = 10;
	public static int Settings_GameVol = 10;
	public static int Settings_ScreenShake = 5;
	/// <summary>
	/// Level selection passed to the level scene; ReadLevelToGo fills these from the front of
	/// levelstoplay.
	/// </summary>
	public static string LevelPlayingKey = "Event_0";
	public static string CompletionString = ""; 
	public static string LevelName = "Tokyo";
	public static int TownPlayed = 0;
	public static int DistrictSelect = 0;
	
	public static int Settings_Language = 0;

	public static bool GoneThroughTheMenu = false;
	public static string CutsceneKeyCheck = "";

	[HideInInspector] public Transform RioterContainer;
	[HideInInspector] public Camera myCam;
	[HideInInspector] public MenuCredits myCredits;
	[HideInInspector] public AnimationCurve BounceMenuCurve;
	/// <summary>
	/// -1 when nothing is pending, else 0..4 for the city (Tokyo..Anarland order) whose completion
	/// Awake just acknowledged; when several are pending the later check wins.
	/// </summary>
	int CityWasJustCompleted = -1;
	[HideInInspector] public AnimationCurve WarningErasePop;
	[HideInInspector] public AnimationCurve PosterSelectBounceCurve;
	[HideInInspector] public SpriteRenderer TokyoPoster;
	[HideInInspector] public Sprite PreviewModePoster;
	
	private bool CamLookedEverywhere = false;
	private int lookeverywhere = -1;
	
	public bool Debug_UseDPad = false;
	public bool Debug_StartOnGauge = false;
	public bool Debug_StartOnSettings = false;
	/// <summary>
	/// Seconds a direction or button must be held before it auto-repeats.
	/// </summary>
	private float holdlimit = 0.5f;
	private bool musicStarted = false;
	/// <summary>
	/// Countdown in seconds until the menu themes start; -1 or 0 means no countdown is running.
	/// </summary>
	private float alarmplaytheme = -1;
	/// <summary>
	/// Crossfade weight: 1 plays only music1, 0 only music2.
	/// </summary>
	private float volmainmusic = 1;
	private int originalrenderqueue;
	private Color originalskycolor = Color.white;
	/// <summary>
	/// Rioters standing in the menu crowd that turn toward the posters or the table; filled in
	/// Start.
	/// </summary>
	private List<Transform> CrowdRioters = new List<Transform>();
	/// <summary>
	/// Runs from 0 to 1 in one second on town select and drives the staggered sticker pop on
	/// unlocked posters.
	/// </summary>
	private float citystickerprogress;

	/// <summary>
	/// Screen the next menu load opens on; Start rewrites GaugeCusto to DistrictSelect so the
	/// return after that lands on district select.
	/// </summary>
	public static MenuScreen MenuComeBackScreen = MenuScreen.IntroTitle;

	/// <summary>
	/// Menu button under the mouse cursor; null when none is hovered or the controller is not
	/// Keyboard.
	/// </summary>
	internal MenuMouseButton PrevMouseButton;

	/// <summary>
	/// Controller type the prompt sprites were last swapped for; compared each frame to catch a
	/// change.
	/// </summary>
	public ControllerInterface.ControllerType myCI;
	public Sprite Spr_Valid_Color_Mice;
	public Sprite Spr_Valid_White_Mice;
	public Sprite Spr_Cancel_Color_Mice;
	public Sprite Spr_Cancel_White_Mice;
	public Sprite Spr_Valid_Color_Pad;
	public Sprite Spr_Valid_White_Pad;
	public Sprite Spr_Cancel_Color_Pad;
	public Sprite Spr_Cancel_White_Pad;
	public SpriteRenderer[] CISpr;
	public Image[] CIImg;
	public PromoScreen ScreenshotPromo;
	public LevelSelector SelectorEvent;
	/// <summary>
	/// Set in Start when event mode should show the promo screen; acted on after AlarmDemoEnd runs
	/// out.
	/// </summary>
	private bool MustShowDemoEndCuzAllLevelsAreCompleted = false;
	/// <summary>
	/// One second delay before the demo-end promo can appear.
	/// </summary>
	private float AlarmDemoEnd = 1;


	/// <summary>
	/// Must run before Start: it loads the save, converts pending completions into unlocks and
	/// chooses currentScreen and the intro mode that Start relies on.
	/// </summary>
	void Awake()
	{
		// Swapped before anything reads CamPoints, so every later GetCamPoint call uses the
		// alternate anchors.
		if(Privelor_HidePromoAndShowTexts) 
		{
			CamPoints[3] = PrivelorCam_City;
			CamPoints[4] = PrivelorCam_District;
			CamPoints[9] = PrivelorCam_Anarland;
		}
		// Loaded first because every GetInt below reads from it.
		SaveLoad.Load();
		// Event mode forces English and saves that choice.
		if(EventMode)
		{
			Settings_Language = 0;
			SaveLoad.SetInt("Settings_Language",Settings_Language);
			Glossary.Language = Glossary.LanguageGlossary.English;
		}

		if(!Glossary.Initialized)
			Glossary.Initialize();

		// Strips navigation from every rioter in the scene so they stay put as menu props.
		CuteRioter[] allr = (CuteRioter[])FindObjectsOfType(typeof(CuteRioter));
		for(int u = 0; u < allr.Length; u++)
		{
			Destroy(allr[u].GetComponent<NavMeshAgent>());
			allr[u].GetComponent<CuteRioter>().HeadDemonstrationRioter = true;
		}

		PressStartText.enabled = false;

		LevelIntroShown = SaveLoad.GetInt("Progress_IntroLevel",0) == 1;

		
		
		// A completion value of 2 means finished but not yet acknowledged; it is rewritten to 1
		// after unlocking the next city and sending the stat, so the unlock plays once. Example:
		// Tokyo_Completion 2 gives Paris_Unlocked 1, Tokyo_Completion 1 and CityWasJustCompleted
		// 0. maps[0..4] follow the same city order.
		if((SaveLoad.GetInt("Tokyo_Completion", 0) == 2 || maps[0].TownShouldUnlock("Tokyo_Completion"))) 
		{
			CityWasJustCompleted = 0;
			SaveLoad.SetInt("Paris_Unlocked",1);
			SaveLoad.SetInt("Tokyo_Completion",1);
			AchievementsSystem.SendStat(AchievementsSystem.Achievement.TOKYO_DONE,1,false);
		}
		if((SaveLoad.GetInt("Paris_Completion", 0) == 2 || maps[1].TownShouldUnlock("Paris_Completion"))) 
		{
			CityWasJustCompleted = 1;
			SaveLoad.SetInt("Miami_Unlocked",1);
			SaveLoad.SetInt("Paris_Completion",1);
			AchievementsSystem.SendStat(AchievementsSystem.Achievement.PARIS_DONE,1,false);
		}
		if((SaveLoad.GetInt("Miami_Completion", 0) == 2 || maps[2].TownShouldUnlock("Miami_Completion")))
		{
			CityWasJustCompleted = 2;
			SaveLoad.SetInt("Reykjavik_Unlocked",1);
			SaveLoad.SetInt("Miami_Completion",1);

			AchievementsSystem.SendStat(AchievementsSystem.Achievement.MIAMI_DONE,1,false);
		}
		if((SaveLoad.GetInt("Reykjavik_Completion", 0) == 2 || maps[3].TownShouldUnlock("Reykjavik_Completion")))
		{
			CityWasJustCompleted = 3;
			SaveLoad.SetInt("Anarland_Unlocked",1);
			SaveLoad.SetInt("Reykjavik_Completion",1);
			AchievementsSystem.SendStat(AchievementsSystem.Achievement.REYKJAVIK_DONE,1,false);
		}
		// Anarland is last in the chain, so it unlocks no further city.
		if((SaveLoad.GetInt("Anarland_Completion", 0) == 2 || maps[4].TownShouldUnlock("Anarland_Completion")))
		{
			CityWasJustCompleted = 4;
			SaveLoad.SetInt("Anarland_Completion",1);
			AchievementsSystem.SendStat(AchievementsSystem.Achievement.ANARLAND_DONE,1,false);
		}
		
		// Background shows the city after the last completed one: with Tokyo and Paris completed,
		// bckcity ends at 2 (Miami). Once Anarland is done, Random.Range(0,5) picks any of indices
		// 0..4, since the integer upper bound is excluded.
		if(MenuComeBackScreen == MenuScreen.IntroTitle)
		{
			int bckcity = 0;
			if(SaveLoad.GetInt("Tokyo_Completion",0) != 0) bckcity = 1;
			if(SaveLoad.GetInt("Paris_Completion",0) != 0) bckcity = 2;
			if(SaveLoad.GetInt("Miami_Completion",0) != 0) bckcity = 3;
			if(SaveLoad.GetInt("Reykjavik_Completion",0) != 0) bckcity = 4;
			if(SaveLoad.GetInt("Anarland_Completion",0) != 0) bckcity = UnityEngine.Random.Range(0,5);
			if(Privelor_HidePromoAndShowTexts)
				bckcity = 1;

			DisplayCorrectBackgroundCity(bckcity);
		}

		if(Debug_StartOnSettings)
		{
			SettingsScr.Active = true;
			MenuComeBackScreen = MenuScreen.Options;
		}

		if(Debug_StartOnGauge)
			MenuComeBackScreen = MenuScreen.GaugeCusto;
		
		
		// currentScreen and PlayIntro both follow MenuComeBackScreen after the debug overrides
		// above.
		currentScreen = MenuComeBackScreen;
		PlayIntro = MenuComeBackScreen == MenuScreen.IntroTitle;


		// Back from a level: reopen the district board of the town just played without its deploy
		// animation. Event mode always uses maps[5]. menuchoices[1] is the 1-based poster index,
		// so TownPlayed 2 gives poster 3 and the label Miami.
		if(MenuComeBackScreen == MenuScreen.DistrictSelect)
		{
			if(EventMode)
				TownPlayed = 5;
			
			maps[TownPlayed].instantdeploy = true;
			maps[TownPlayed].Active = true;
			if(CityWasJustCompleted != -1)
			{
				// A pending completion replays its unlock on this board; UnlockingCity blocks menu
				// input until UnlockTown clears it.
				maps[TownPlayed].MustPlayUnlock = true;
				UnlockingCity = true;
				PlaySpray(MenuScreen.TownSelect);
			}
			menuchoices[1] = TownPlayed + 1;
			maps[TownPlayed].levelselected = DistrictSelect;
			
			// Poster 6 (event mode) has no case, so the label keeps whatever text it already had.
			switch(menuchoices[1])
			{
				case 1:
				DistrictName.text = "Tokyo";
				break;
				
				case 2:
				DistrictName.text = "Paris";
				break;
				
				case 3:
				DistrictName.text = "Miami";
				break;
				
				case 4:
				DistrictName.text = "Reykjavik";
				break;
				
				case 5:
				DistrictName.text = "Anarland";
				break;
				
				
			}
			// The child TextMesh is kept equal to the main label.
			DistrictName.transform.GetChild(0).GetComponent<TextMesh>().text = DistrictName.text;
			
		}

		if(MenuComeBackScreen == MenuScreen.GaugeCusto)
		{
			gaugeEditor.Active = true;
			gaugeEditor.GoBackToTownScreen = true;
		}

		// Intro setup: black ambient light, solid clear colour, light off, crowd lowered 20 units,
		// camera and title raised 10 units. PlayIntroAnim undoes each of these on the frame
		// introappear reaches 1.
		if(PlayIntro)
		{
			TitleRender.transform.GetChild(0).GetComponent<Renderer>().enabled = true;

			originalskycolor = RenderSettings.ambientLight;
			RenderSettings.ambientLight = Color.black;
			GetComponent<Camera>().clearFlags = CameraClearFlags.Color;
			DirectionalLight.enabled = false;
			RioterContainer.position = -Vector3.up * 20;

			// Works on an instance copy so the shader values set during the intro do not change
			// the shared material asset.
			TitleRender.material = Instantiate(TitleRender.material) as Material;

			TitleRender.material.SetFloat("_Spray",0f);
			TitleRender.material.SetFloat("_Peel",0.5f);
			// introappear climbs from -0.5 at 1/1.5 per second, so the intro takes about 2.25
			// seconds unless it is skipped.
			introappear = -0.5f;

			originalrenderqueue = TitleRender.material.renderQueue;
			// Queue 30000 draws the title after the rest of the scene during the intro; the saved
			// value is restored when the intro ends.
			TitleRender.material.renderQueue = 30000;
			
			transform.position += Vector3.up * 10;
			TitleRender.transform.position += Vector3.up * 10;

			// The particle system keeps playing with emission off; PlayIntroAnim switches emission
			// on only while the can sweeps across.
			Spray.Play();
			Spray.enableEmission = false;
			Spray.transform.GetChild(0).GetComponent<ParticleSystem>().enableEmission = false;

			RenderSettings.fog = false;
		}
		else
		{
			// No intro: title text shown at once, introappear starts at 1 and the themes start
			// after 0.5 seconds.
			TitleRender.material.SetFloat("_TextAppear",1f);
			TitleRender.transform.GetChild(0).localScale = Vector3.zero;
			introappear = 1f;

			alarmplaytheme = 0.5f;
		}
	}

	private float holdleft = 0f;
	private float holdright = 0f;
	private float holdup = 0f;
	private float holddown = 0f;
	private float holdA = 0f;
	private float introappear;
	private float TimerAppearPressStart = 0f;



	/// <summary>
	/// Sizes the three bounce arrays to the title texts and records each text's rest position,
	/// which the title bounce offsets are added to; it has to run before the first Title frame of
	/// Update.
	/// </summary>
	void InitFirstMenuBounce()
	{
		TitleScreenMenuBounce = new float[TitleMenu.texts.Length];
		TitleScreenMenuOriginalPos = new Vector3[TitleMenu.texts.Length];
		TitleScreenMenuObjects = new Transform[TitleMenu.texts.Length];

		for(int u = 0; u < TitleScreenMenuBounce.Length; u++)
		{
			TitleScreenMenuBounce[u] = 0;
			TitleScreenMenuOriginalPos[u] = TitleMenu.texts[u].transform.position;
			TitleScreenMenuObjects[u] = TitleMenu.texts[u].transform;
		}
	}
	public static GraphicSettings CurrentGraphicSettings;

	/// <summary>
	/// Runs after Awake, so currentScreen, introappear and the unlock flags are already set here.
	/// </summary>
	void Start()
	{
		MainMenu.Instance = this;
		// The demo-end promo is shown once: event mode, promo not yet seen, every event level done
		// and the saved flag not already 1.
		if(EventMode && !PromoScreen.SeenByPlayer && SelectorEvent.AreAllLevelDone() && SaveLoad.GetInt("Demo_SeeYouInJune",-1) != 1)
		{
			MustShowDemoEndCuzAllLevelsAreCompleted = true;
		}

		QualitySettings.shadowDistance = 10f;
		
		//Graphics
		MainMenu.CurrentGraphicSettings = new GraphicSettings();

		// The stain stays invisible until the press-start prompt appears.
		StainPressStart.transform.localScale = Vector3.zero;
			
		SettingsScr.UpdateTextNames();
		
		InitFirstMenuBounce();
		FadeTransitionScript.Init();

		Sound.Manager.UpdateSoundVolume();
		
		if(!EventMode)
		{
			Destroy(GameObject.Find("EventSign"));
		}
		else
		{
			// Event mode offers only two title entries, and Update clamps the title choice to 0..1
			// to match.
			TokyoPoster.sprite = PreviewModePoster;
			TitleMenu.texts[0].text = "Riot!";
			TitleMenu.texts[1].text = "Quit";
			TitleMenu.texts[2].text = "";
			TitleMenu.texts[3].text = "";
		}

		// rioterjumpdelay is a parallel array, one countdown per Animator.
		rioteranims = RioterContainer.GetComponentsInChildren<Animator>();

		rioterjumpdelay = new float[rioteranims.Length];

		for(int u = 0; u < rioteranims.Length;u++)
		{
			rioterjumpdelay[u] = 0f;
		}

		if(PlayIntro)
		{
			Sound.Manager.ShakeCan.Play(transform.position);
		}

		MainMenu.GoneThroughTheMenu = true;
		
		lookatdistrictdestination = Posters[0].position;

		#region SaveLoadPart
		// Reading with the sentinel 1337 finds a missing key: if it comes back 1337 the default is
		// written, so the value exists in the save afterwards.
		Settings_MusicVol = SaveLoad.GetInt("Settings_MusicVol",10);
		if(SaveLoad.GetInt("Settings_MusicVol",1337) == 1337) SaveLoad.SetInt("Settings_MusicVol",10);
		
		Settings_GameVol = SaveLoad.GetInt("Settings_GameVol",10);
		if(SaveLoad.GetInt("Settings_GameVol",1337) == 1337) SaveLoad.SetInt("Settings_GameVol",10);
		
		Settings_Interface = SaveLoad.GetInt("Settings_Interface",0);
		if(SaveLoad.GetInt("Settings_Interface",1337) == 1337) SaveLoad.SetInt("Settings_Interface",0);
		
		Settings_ScreenShake = SaveLoad.GetInt("Settings_ScreenShake",5);
		if(SaveLoad.GetInt("Settings_ScreenShake",1337) == 1337) SaveLoad.SetInt("Settings_ScreenShake",5);

		Settings_Language = SaveLoad.GetInt("Settings_Language",0);
		if(SaveLoad.GetInt("Settings_Language",1337) == 1337) SaveLoad.SetInt("Settings_Language",0);
		#endregion

		currentScreen = MenuComeBackScreen;
		if(MenuComeBackScreen == MenuScreen.GaugeCusto) MenuComeBackScreen = MenuScreen.DistrictSelect;
		
		// The camera starts at the anchor of the current screen; this overwrites the 10-unit raise
		// from Awake, so the intro raise is applied again below.
		transform.position = GetCamPoint(currentScreen).position;
		transform.rotation = GetCamPoint(currentScreen).rotation;

		
		if(introappear != 1) transform.position += Vector3.up * 10;

		menuchoices[0] = 0;
		menuchoices[1] = 1;
		menuchoices[2] = 0;

		// Crowd members are rioters without a demo head or sign whose z lies in [4.5, 12); they
		// get the inMenuCrowd flag.
		for(int u = 0; u < RioterContainer.childCount;u++)
		{
			if(RioterContainer.GetChild(u).GetComponent<CuteRioter>().DemoHead == false)
			{
				Vector3 tp = RioterContainer.GetChild(u).position;
				if(tp.z >= 4.5f && tp.z < 12f)
				{
					if(RioterContainer.GetChild(u).GetComponent<CuteRioter>().SignHolder == false)
					{
						CrowdRioters.Add(RioterContainer.GetChild(u));
						CrowdRioters[CrowdRioters.Count-1].GetComponent<CuteRioter>().inMenuCrowd = true;
					}
				}
			}
		}

		// Unlock keys hold 1 for unlocked and -1 for locked; missing keys are created as -1.
		SaveLoad.SetInt("Tokyo_Unlocked", 1);
		if(SaveLoad.GetInt("Paris_Unlocked",1337) == 1337) SaveLoad.SetInt("Paris_Unlocked",-1);
		if(SaveLoad.GetInt("Miami_Unlocked",1337) == 1337) SaveLoad.SetInt("Miami_Unlocked",-1);
		if(SaveLoad.GetInt("Reykjavik_Unlocked",1337) == 1337) SaveLoad.SetInt("Reykjavik_Unlocked",-1);
		if(SaveLoad.GetInt("Anarland_Unlocked",1337) == 1337) SaveLoad.SetInt("Anarland_Unlocked",-1);
		
		// A locked poster is dimmed to 30% black. Town select only opens a poster whose colour is
		// exactly white, so a dimmed poster cannot be entered.
		if(SaveLoad.GetInt("Paris_Unlocked",-1) == -1 || MainMenu.EventMode)
		{
			Posters[2].GetComponent<SpriteRenderer>().color = new Color(0f,0f,0f,0.3f);
		}
		
		if(SaveLoad.GetInt("Miami_Unlocked",-1) == -1 || MainMenu.EventMode)
		{
			Posters[3].GetComponent<SpriteRenderer>().color = new Color(0f,0f,0f,0.3f);
		}
		
		if(SaveLoad.GetInt("Reykjavik_Unlocked",-1) == -1 || MainMenu.EventMode)
		{
			Posters[4].GetComponent<SpriteRenderer>().color = new Color(0f,0f,0f,0.3f);
		}
		
		// The Anarland poster is made fully transparent instead of dimmed, which also stops GoUp
		// from reaching it.
		if(SaveLoad.GetInt("Anarland_Unlocked",-1) == -1 || MainMenu.EventMode || GetComponent<MainMenu_Editor>().HideAnarlandToPreventLeakOmgCallKotaku)
		{
			Posters[5].GetComponent<SpriteRenderer>().color = new Color(0f,0f,0f,0f);
		}
		
		GaugeDebloquee = SaveLoad.GetInt("Progress_GaugeEditor",-1) == 1;
		
		
		// Without the gauge editor unlocked, both its indicator and poster 6 are hidden.
		if(!GaugeDebloquee)
		{
			GameObject.Find("Indic_PosterDispenser").transform.localScale = Vector3.zero;
		}
		
		
		if(SaveLoad.GetInt("Progress_GaugeEditor",-1) != 1)
		{
			Posters[6].GetComponent<SpriteRenderer>().color = new Color(0f,0f,0f,0f);
		}
		
		// Sticker children start at zero scale and pop in later on town select.
		for(int u = 1; u < 6; u++)
		{
			Posters[u].GetChild(1).transform.localScale = Vector3.zero;
		}
		
		
		// As written, every one of posters 1..5 has its sticker child renamed "Unlocked", so the
		// sticker pop is gated only by the poster colour.
		for(int u = 1; u < 6; u++)
		{
			string addup = "Tokyo_";
			if(u == 2) addup = "Paris_";
			if(u == 3) addup = "Miami_";
			if(u == 4) addup = "Reykjavik_";
			if(u == 5) addup = "Anarland_";
			
			bool isacitytoremove = true;
			
			if(SaveLoad.GetInt(addup + "_Completion",-1) == 1) 
			{
				isacitytoremove = true;
			}
			
			if(isacitytoremove) Posters[u].GetChild(1).name = "Unlocked";
		}

		GetGraphicSettings();
	}

	/// <summary>
	/// Renders a single frame from a cam anchor with myCam.Render and puts the camera back, so the
	/// shown frame is unaffected; the flag stops it after its first call, when lookeverywhere rises
	/// from -1 to 0 and CamPoints[0] is rendered.
	/// </summary>
	void CamLookEverywhereForPreload()
	{
		if(!CamLookedEverywhere)
		{
			Quaternion oldrot = transform.rotation;
			Vector3 oldpos = transform.position;

			
			if(lookeverywhere <= CamPoints.Length)
			{
				lookeverywhere += 1;

				if(lookeverywhere < CamPoints.Length)
				{
					transform.position = CamPoints[lookeverywhere].position;
					transform.rotation = CamPoints[lookeverywhere].rotation;
					myCam.Render();
				}
			}

			transform.rotation = oldrot;
			transform.position = oldpos;

			CamLookedEverywhere = true;
		}
	}
	float eventmodeAutoReset = 0f;
	/// <summary>
	/// Counts idle seconds in event mode outside the press-start screen; any direction, validate or
	/// cancel input sets the count back to 0.
	/// </summary>
	void AutoResetEventModeTimer()
	{
		if(Validate() || Cancel() || GoLeft() || GoRight() || GoUp() || GoDown())
		{
			eventmodeAutoReset = 0;
		}
		else
		{
			if(currentScreen != MenuScreen.PressStart && EventMode)
			{
				eventmodeAutoReset += Time.deltaTime;
			}
		}
	}
	float holdunlockbutton = 0f;
	float holdeventreset = 0;
	//FOR DEBUG
	void MenuCheats()
	{
		
		// Holding both buttons fills the timer at half a unit per second, so it fires after 2
		// seconds and keeps firing while they stay held.
		if(Input.GetButton("Attack Building") && Input.GetButton("LB")) 
		{
			holdunlockbutton = Mathf.Min(1f,holdunlockbutton + Time.deltaTime / 2f);
			if(holdunlockbutton == 1f) UnlockEverything();
		}
		else
			holdunlockbutton = 0f;
		
		if(Input.GetButton("Dash") && Input.GetButton("LB")) 
		{
			holdeventreset = Mathf.Min(1f,holdeventreset + Time.deltaTime / 2f);
			if(holdeventreset == 1f) ClearProgression();
		}
		else
			holdeventreset = 0f;
		

		// Held for over 3 seconds, this flips event mode and reloads the menu; it only fires while
		// no fade transition instance exists.
		if(Input.GetButton("LB") && Input.GetButton("Cancel") && !ManagerGame.keyboardFrozen)
		{
			holdShoulderButtons += Time.deltaTime;
			if(holdShoulderButtons > 3 && FadeTransitionScript.Instance == null)
			{
				EventMode = !EventMode;
				FadeTransitionScript.ToUse.PlayTransition("MenuFinal",false);
				
			}
		}
		else holdShoulderButtons = 0f;
	}
	float holdShoulderButtons = 0f;

	float[] rioterjumpdelay;
	Animator[] rioteranims;
	
	
	/// <summary>
	/// Each rioter's delay counts down, and its jump trigger fires on the frame the delay reaches
	/// exactly 0; zero delays are skipped after that, so each one fires once.
	/// </summary>
	void RioterJumpAnim()
	{
		for(int u = 0; u < rioteranims.Length; u++)
		{
			if(rioterjumpdelay[u] > 0)
			{
				rioterjumpdelay[u] = Mathf.Max(0,rioterjumpdelay[u] - Time.deltaTime);
				if(rioterjumpdelay[u] == 0)
					rioteranims[u].SetTrigger("joyjumpTrigger");
			}
		}
	}
	
	/// <summary>
	/// Drives the intro from introappear: _Spray rises from 0 to 1 as introappear goes -0.5 to 0.5,
	/// and the can position uses clamp01((introappear+0.35)/0.5). At introappear 0, _Spray is 0.5
	/// and SprayPos is 0.7.
	/// </summary>
	void PlayIntroAnim()
	{
		float previoustime = introappear;
		introappear = Mathf.Min(1f,introappear+Time.deltaTime / 1.5f);

		// Validate or a left click skips straight to the end of the intro.
		if(Validate() || Input.GetMouseButtonDown(0))
		{
			introappear = 1f;
		}

		// The sound plays on the one frame introappear crosses 0.5.
		if(introappear >= 0.5f && previoustime < 0.5f)
		{
			Sound.Manager.LoadSniper.Play();
		}

		TitleRender.material.SetFloat("_Spray", Mathf.Lerp(0f,1f,Mathf.Clamp01((introappear + 0.5f) / 1f)));

		float SprayPos = Mathf.Clamp01((introappear + 0.35f) / 0.5f);

		Spray.transform.localPosition = Vector3.Lerp(new Vector3(-2.7f,30f,0.2f),new Vector3(-6.8f, 29f, 0.2f),SprayPos) + Vector3.up*10f + Vector3.up * Mathf.Sin(SprayPos * 20f) * 0.4f;


		// Emission stays on only while the can is between its start and end; at the end both
		// particle systems stop.
		if((SprayPos) > 0 && (SprayPos) < 1)
		{
			Spray.enableEmission = true;
				Spray.transform.GetChild(0).GetComponent<ParticleSystem>().enableEmission = true;
		}
		else
		{
			Spray.enableEmission = false;
			if(Spray.isPlaying && SprayPos >= 1)
			{
				Spray.Stop();
				Spray.transform.GetChild(0).GetComponent<ParticleSystem>().Stop();
			}
		}
		
		// The title audio plays while introappear is in [-0.2, 0.5).
		if(introappear >= -0.2f && introappear < 0.5f)
		{
			TitleRender.GetComponent<AudioSource>().volume = 1;
		}
		else
		{
			TitleRender.GetComponent<AudioSource>().volume = 0;
		}

		// The peel eases from 0.5 to -0.6 while introappear goes from 0.4 to 0.9.
		TitleRender.material.SetFloat("_Peel",Mathf.Lerp(0.5f,-0.6f,AnimationCurve.EaseInOut(0f,0f,1f,1f).Evaluate(Mathf.Clamp01((introappear - 0.4f) / 0.5f))));

		

		// Runs once, since Update only calls this method while introappear is below 1; it restores
		// the light, clear flags, render queue, crowd and the 10-unit offsets set in Awake.
		if(introappear == 1f)
		{
			RenderSettings.ambientLight = originalskycolor;
			GetComponent<Camera>().clearFlags = CameraClearFlags.Skybox;
			DirectionalLight.enabled = true;

			Sound.Manager.TakePhoto.Play();

			TitleRender.material.SetFloat("_TextAppear",1f);

			GetComponent<AudioSource>().Play();

			transform.GetChild(0).GetComponent<ParticleSystem>().Play();
			RioterContainer.position = Vector3.zero;

			alarmplaytheme = 0.5f;

			TitleRender.material.renderQueue = originalrenderqueue;	
			
			TitleRender.transform.GetChild(0).localScale = Vector3.zero;

			transform.position -= Vector3.up * 10;
			TitleRender.transform.position -= Vector3.up * 10;
			
			// From here the camera moves from the IntroTitle anchor to the PressStart anchor.
			MoveScreen(MenuScreen.PressStart);

			RenderSettings.fog = true;

			// A skip press after the intro level has been played sets TransitionPos to 1, so the
			// next transition frame finishes the move at once.
			if(Validate() || Input.GetMouseButtonDown(0))
			{
				if(LevelIntroShown) TransitionPos = 1f;
			}
		}
	}

	public static string leveltarget = "";

	public static List<MenuLevelData> levelstoplay = new List<MenuLevelData>();


	private AudioSource music1;
	private AudioSource music2;
	
	/// <summary>
	/// Crossfades the two themes: music1 on the main screens, music2 on gauge, options, credits and
	/// rioter customisation, at a full fade of 2 seconds. Halfway, both play at 0.5.
	/// </summary>
	void MusicUpdateManage()
	{
		if(musicStarted)
		{

			bool musictransition = true;
			if(currentScreen == MenuScreen.GaugeCusto || currentScreen == MenuScreen.Options || currentScreen == MenuScreen.Credits || currentScreen == MenuScreen.RioterCusto)
			{
				musictransition = false;
			}
			if(musictransition)
			{
				volmainmusic = Mathf.Min(1, volmainmusic + Time.deltaTime / 2f);
			}
			else
			{
				volmainmusic = Mathf.Max(0, volmainmusic - Time.deltaTime / 2f);
			}
			
			music1.volume = volmainmusic;
			music2.volume = 1f-volmainmusic;
		}

		// When the countdown reaches 0 both tracks start on the same frame, and the crossfade
		// above starts running.
		if(alarmplaytheme != -1 && alarmplaytheme > 0)
		{
			alarmplaytheme = Mathf.Max(0,alarmplaytheme-Time.deltaTime);
			if(alarmplaytheme == 0)
			{
				music1 = transform.GetChild(0).GetComponent<AudioSource>();
				music2 = transform.GetChild(1).GetComponent<AudioSource>();


				transform.GetChild(0).GetComponent<AudioSource>().Play();
				transform.GetChild(1).GetComponent<AudioSource>().Play();
				musicStarted = true;

				FadeTransitionScript.ToUse.mutewhenfade = true;

				if(Music.Victory != null) Music.Victory.name = "ThemeSlotToDestroy";
			}
		}
	}

	/// <summary>
	/// Only acts when the controller type changes: every prompt sprite is swapped between its mouse
	/// and pad version by reference comparison, and sprites outside those eight are left alone.
	/// </summary>
	public void GamepadOrComputerInterface()
	{
		if(myCI != ControllerInterface.Instance.controllerType)
		{
			myCI = ControllerInterface.Instance.controllerType;

			if(myCI == ControllerInterface.ControllerType.GamePad)
			{
				for(int u = 0; u < CISpr.Length; u++)
				{
					if(CISpr[u].sprite == Spr_Valid_Color_Mice) CISpr[u].sprite = Spr_Valid_Color_Pad;
					if(CISpr[u].sprite == Spr_Valid_White_Mice) CISpr[u].sprite = Spr_Valid_White_Pad;
					if(CISpr[u].sprite == Spr_Cancel_Color_Mice) CISpr[u].sprite = Spr_Cancel_Color_Pad;
					if(CISpr[u].sprite == Spr_Cancel_White_Mice) CISpr[u].sprite = Spr_Cancel_White_Pad;
				}
				
				for(int u = 0; u < CIImg.Length; u++)
				{
					if(CIImg[u].sprite == Spr_Valid_Color_Mice) CIImg[u].sprite = Spr_Valid_Color_Pad;
					if(CIImg[u].sprite == Spr_Valid_White_Mice) CIImg[u].sprite = Spr_Valid_White_Pad;
					if(CIImg[u].sprite == Spr_Cancel_Color_Mice) CIImg[u].sprite = Spr_Cancel_Color_Pad;
					if(CIImg[u].sprite == Spr_Cancel_White_Mice) CIImg[u].sprite = Spr_Cancel_White_Pad;
				}
			}
			else
			{
				for(int u = 0; u < CISpr.Length; u++)
				{
					if(CISpr[u].sprite == Spr_Valid_Color_Pad) CISpr[u].sprite = Spr_Valid_Color_Mice;
					if(CISpr[u].sprite == Spr_Valid_White_Pad) CISpr[u].sprite = Spr_Valid_White_Mice;
					if(CISpr[u].sprite == Spr_Cancel_Color_Pad) CISpr[u].sprite = Spr_Cancel_Color_Mice;
					if(CISpr[u].sprite == Spr_Cancel_White_Pad) CISpr[u].sprite = Spr_Cancel_White_Mice;
				}
				
				for(int u = 0; u < CIImg.Length; u++)
				{
					if(CIImg[u].sprite == Spr_Valid_Color_Pad) CIImg[u].sprite = Spr_Valid_Color_Mice;
					if(CIImg[u].sprite == Spr_Valid_White_Pad) CIImg[u].sprite = Spr_Valid_White_Mice;
					if(CIImg[u].sprite == Spr_Cancel_Color_Pad) CIImg[u].sprite = Spr_Cancel_Color_Mice;
					if(CIImg[u].sprite == Spr_Cancel_White_Pad) CIImg[u].sprite = Spr_Cancel_White_Mice;
				}
			}
		}
	}
	
	/// <summary>
	/// Order matters: the input helpers and mouse hover run first, then the intro or the screen
	/// state machine, then the hover quad and poster bounce shown for the resulting state.
	/// </summary>
	void Update()
	{
	
		if(Privelor_HidePromoAndShowTexts)
		{
			if(Input.GetKeyDown(KeyCode.E)) 
			{
				JumpAllRioters();
			}
		}

		GamepadOrComputerInterface();
		MouseControl();

		// After one second, if the demo-end promo is due, the flag is saved before showing it and
		// this component disables itself, which stops further Update calls.
		if(AlarmDemoEnd > 0)
		{
			AlarmDemoEnd = Mathf.Max(0f,AlarmDemoEnd - Time.deltaTime);
			if(AlarmDemoEnd == 0 && !PromoScreen.SeenByPlayer && MustShowDemoEndCuzAllLevelsAreCompleted)
			{
				enabled = false;
				SaveLoad.SetInt("Demo_SeeYouInJune",1);
				SaveLoad.Save();
				ScreenshotPromo.Show();
			}
		}

		if(MainMenu.EventMode)
		{
			TitleMenu.texts[0].text = "Riot!";
			TitleMenu.texts[1].text = "Quit";
			TitleMenu.texts[2].text = "";
			TitleMenu.texts[3].text = "";
			
			PreviewGradPos = (PreviewGradPos + Time.deltaTime * 1) % 1;
			PreviewSprite.color = PreviewGradient.Evaluate(PreviewGradPos);
		}

		CamLookEverywhereForPreload();
		AutoResetEventModeTimer();

		MenuCheats();
		RioterJumpAnim();
		MusicUpdateManage();

		// Ambient occlusion is kept off while idle on the press-start and intro screens.
		if(currentScreen == MenuScreen.PressStart || currentScreen == MenuScreen.IntroTitle)
		{
			if(TransitionPos == 0)
				GetComponent<SSAOEffect>().m_OcclusionIntensity = 0;
		}

		if(introappear < 1)
		{
			PlayIntroAnim();
		}
		else
		{
			//IntroFinished!

			float oldTimerAppear = TimerAppearPressStart; 

			// The timer grows 0.75 per second, so the prompt, stain and sound appear once, 2
			// seconds after the intro ends.
			TimerAppearPressStart += Time.deltaTime * 0.75f;

			if(TimerAppearPressStart >= 1.5f && oldTimerAppear < 1.5f)
			{
				PressStartText.enabled = true;

				Sound.Manager.MineEngage.Play();
				StainPressStart.transform.localScale = Vector3.one * 0.5f;
				StainPressStart.transform.GetComponentInChildren<ParticleSystem>().Play();
			}

			// On town select the crowd turns toward -X by a tenth of the remaining gap each frame,
			// and each rioter has a 1 in 30 chance per frame to look at the selected poster; the
			// -1 check keeps the index valid.
			if(currentScreen == MenuScreen.TownSelect && menuchoices[1] != -1)
			{
				for(int u = 0; u < CrowdRioters.Count; u++)
				{
					CrowdRioters[u].forward = CrowdRioters[u].forward + (-Vector3.right-CrowdRioters[u].forward)/10f;
					
					if(UnityEngine.Random.Range(0,30) == 0)
					{
						CrowdRioters[u].GetComponent<CuteRioter>().menuLookAtPoint = Posters[menuchoices[1]].position;
					}
				}
			}

			// On district select the crowd turns toward the Table object and now and then looks
			// just above lookatdistrictdestination.
			if(currentScreen == MenuScreen.DistrictSelect)
			{
				Vector3 destpos = GameObject.Find("Table").transform.position;
				
				for(int u = 0; u < CrowdRioters.Count; u++)
				{					
					CrowdRioters[u].rotation = Quaternion.Lerp(CrowdRioters[u].rotation,Quaternion.LookRotation(destpos - CrowdRioters[u].position),Time.deltaTime*10f);
						
					if(UnityEngine.Random.Range(0,30) == 0)
					{
						CrowdRioters[u].GetComponent<CuteRioter>().menuLookAtPoint = lookatdistrictdestination + Vector3.up * 0.05f;
					}
				}
			}

			// Screen input is handled only while no transition is running.
			if(TransitionPos == 0)
			{
				if(currentScreen == MenuScreen.PressStart)
				{
					if(Validate() || Input.GetButtonDown("Pause") || Input.GetMouseButtonDown(0))
					{
						// The first press starts the intro level until it has been played; after
						// that it moves to the title menu.
						if(LevelIntroShown == false)
						{
							if(FadeTransitionScript.Instance == null)
								FadeTransitionScript.ToUse.PlayTransition("LevelTokyoIntroLevel",false);
						}
						else
						{
							Sound.Manager.Menu_Switch3.Play(UnityEngine.Random.Range(0.7f,1.3f),0.5f);
							MoveScreen(MenuScreen.Title);
						}
					}
				}
				else if(currentScreen == MenuScreen.Title)
				{
					// Title rows run 0..3 (0..1 in event mode). In keyboard mode with no hovered
					// button the choice becomes -1, which hides the hover quad; a pad turns -1
					// back into 0.
					int oldchoice = menuchoices[0];

					if(GoDown())
					{
						menuchoices[0] = Mathf.Min(3,menuchoices[0] + 1);
					}
					if(GoUp())
					{
						menuchoices[0] = Mathf.Max(0,menuchoices[0] - 1);
					}

					if(EventMode)
					{
						menuchoices[0] = Mathf.Clamp(menuchoices[0],0,1);
					}

					if(ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
					{
						if(PrevMouseButton == null) menuchoices[0] = -1;
					}
					else
					{
						if(menuchoices[0] == -1) menuchoices[0] = 0;
					}

					if(menuchoices[0] != oldchoice && menuchoices[0] != -1)
					{
						// The bounce sign points against the move: going from row 0 to row 1 gives
						// Sign(-1) = -1. The value then decays to 0 at 3 per second, and the text
						// is offset by curve(|b|) * sign * 0.1 units.
						TitleScreenMenuBounce[menuchoices[0]] = Mathf.Sign(oldchoice - menuchoices[0]);

						Sound.Manager.Menu_Switch3.Play(UnityEngine.Random.Range(0.7f,1.3f),0.5f);
					}

					for(int u = 0; u < TitleScreenMenuBounce.Length;u++)
					{
						if(TitleScreenMenuBounce[u] != 0)
						{
							TitleScreenMenuBounce[u] -= Mathf.Clamp(TitleScreenMenuBounce[u],-Time.deltaTime * 3f, Time.deltaTime * 3f);

							TitleScreenMenuObjects[u].position = TitleScreenMenuOriginalPos[u] + Vector3.up * BounceMenuCurve.Evaluate(Mathf.Abs(TitleScreenMenuBounce[u]))*Mathf.Sign(TitleScreenMenuBounce[u])*0.1f;
						}
					}

					// A click counts only on a title-row button; Validate also covers keys, pad
					// and held Attack.
					if(Validate() || (Input.GetMouseButtonDown(0) && PrevMouseButton != null && PrevMouseButton.FirstOption))
					{
						if(menuchoices[0] == 0)
						{
							bool eventendpoint = false; 

							

							if(!EventMode || eventendpoint == false)
							{
								// With no pending completion the camera goes to town select;
								// otherwise it goes straight to the district board of the just
								// completed city, with the unlock playing.
								if(CityWasJustCompleted == -1) 
								MoveScreen(MenuScreen.TownSelect);
								else
								{
									switch(CityWasJustCompleted)
									{
										case 0:
										DistrictName.text = "Tokyo";
										break;
										
										case 1:
										DistrictName.text = "Paris";
										break;
										
										case 2:
										DistrictName.text = "Miami";
										break;
										
										case 3:
										DistrictName.text = "Reykjavik";
										break;
										
										case 4:
										DistrictName.text = "Anarland";
										break;
									}

									for(int u = 0; u < 5; u++)
									{
										if(u == CityWasJustCompleted)
										{
											maps[u].Active = true;
											maps[u].MustPlayUnlock = true;
											UnlockingCity = true;
										}
										else
											maps[u].Active = false;
									}

									PlaySpray(MenuScreen.TownSelect);
									MoveScreen(MenuScreen.DistrictSelect);
								}
							}
							else
							{
								for(int u = 0; u < 6; u++)
								{
									if(u == 5) maps[u].Active = true;
									else
										maps[u].Active = false;
								}

								JumpAllRioters();
								MoveScreen(MenuScreen.DistrictSelect);
							}
							DistrictName.transform.GetChild(0).GetComponent<TextMesh>().text = DistrictName.text;
						}
						
						// Row 1 opens settings, or in event mode quits, through the promo screen
						// if the player has not seen it yet.
						if(menuchoices[0] == 1)
						{
							if(!EventMode)
							{
								MoveScreen(MenuScreen.Options);
								SettingsScr.Active = true;
							}
							else
							{
								if(!PromoScreen.SeenByPlayer)
								{
									ScreenshotPromo.Show();
									PromoScreen.MustQuit = true;
									enabled = false;
								}
								else
								{
									Application.Quit();
								}
							}
						}
						if(menuchoices[0] == 2)
						{
							MoveScreen(MenuScreen.Credits);
							myCredits.PlayCredits();
						}
						if(menuchoices[0] == 3)
						{
							Application.Quit();
						}
					}
					else if(Cancel() || Input.GetMouseButtonDown(1))
					{
						MoveScreen(MenuScreen.PressStart);
					}
				}
				else if(currentScreen == MenuScreen.TownSelect)
				{
					// Navigation waits until posterselectbounce passes 0.1, so input is ignored
					// for 0.1 seconds after each selection change.
					int oldchoice = menuchoices[1];
					if(posterselectbounce > 0.1f)
					{
						int oldposterchoice = menuchoices[1];
						
						// Layout: left and right walk posters 0..4, left from 0 wraps to 6 when
						// the gauge is unlocked, up from 2 or more reaches 5 if its poster is
						// white, down from 5 returns to 3 and right from 6 returns to 0.
						if(menuchoices[1] != 5)
						{
							if(menuchoices[1] != 6)
							{
								// The camera forward eases toward CamPoints[3].forward at a rate
								// of clamp01(deltaTime*4) per frame.
								transform.forward = transform.forward + (CamPoints[3].forward-transform.forward) * Mathf.Clamp01(Time.deltaTime * 4);

							if(GoLeft())
							{
								if(menuchoices[1] != 0)
								{
									menuchoices[1] = Mathf.Max(0,menuchoices[1]-1);
								}
								else
								{
									if(GaugeDebloquee)
									{
										menuchoices[1] = 6;
									}
								}
							}
							
							if(GoRight())
							{
								menuchoices[1] = Mathf.Min(4,menuchoices[1]+1);
							}
							
							if(GoUp())
							{
								if(menuchoices[1] >= 2)
								if(Posters[5].GetComponent<SpriteRenderer>().color == Color.white)
									menuchoices[1] = 5;
							}
						}
						else
						{
							if(GoRight())
							{
								menuchoices[1] = 0;
							}
						}
					}
						else
						{
							// On poster 5 the camera turns only part way toward it: the target is
							// 10% poster direction, 90% the default view.
							transform.forward = transform.forward + (Vector3.Lerp(Posters[5].transform.position - transform.position,CamPoints[3].forward,0.9f)-transform.forward) * Mathf.Clamp01(Time.deltaTime * 4);

							if(GoDown())
							{
								menuchoices[1] = 3;
							}
						}
						
						if(ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
						{
							if(PrevMouseButton == null) menuchoices[1] = -1;
						}
						else
						{
							if(menuchoices[1] == -1) menuchoices[1] = 1;
						}

						if(menuchoices[1] != oldposterchoice)
						{
							if(menuchoices[1] == -1)
							{
								Sound.Manager.Menu_Switch3.Play(UnityEngine.Random.Range(0.7f,1.3f),0.5f);
							}
						}
					}

					// The town-select anchor copies the live camera direction so a later
					// transition starts from where the camera actually looks.
					CamPoints[9].forward = transform.forward;

					if(menuchoices[1] != oldchoice)
					{
						posterselectbounce = 0;
					}
					
					// Stickers pop in staggered by poster: evaltime = clamp01((progress - (u-1)/8)
					// / 0.5), so poster 1 starts at once and poster 5 starts at progress 0.5. The
					// clap plays while the sticker is still at zero scale, at pitch 1 + u/8.
					if(citystickerprogress < 1)
					{
						citystickerprogress = Mathf.Min(1,citystickerprogress + Time.deltaTime);

						for(int u = 1; u < Posters.Length; u++)
						{
							if(u != 6)
							if(Posters[u].GetComponent<SpriteRenderer>().color == Color.white)
							if(Posters[u].GetChild(1).name == "Unlocked")
							{
								float evaltime = Mathf.Clamp01((citystickerprogress + (u-1) / 4f * -0.5f) / 0.5f);

								if(evaltime > 0)
								{
									if(Posters[u].GetChild(1).localScale == Vector3.zero)
									{
										Sound.Manager.Clap.Play(1f+u/8f,0.2f);
									}
									Posters[u].GetChild(1).localScale = WarningErasePop.Evaluate(evaltime) * Vector3.one;
								}
							}
						}
					}

					if(Cancel() || Input.GetMouseButtonDown(1))
					{
						MoveScreen(MenuScreen.Title);
					}
					else if(Validate() || (Input.GetMouseButtonDown(0) && PrevMouseButton != null && PrevMouseButton.PosterChosen == menuchoices[1] && PrevMouseButton.CanSelectPoster()))
					{
						if(menuchoices[1] == 0)
						{
							JumpAllRioters();

							MoveScreen(MenuScreen.RioterCusto);
							RiotCusto.UpdateRioterName(false);
							RiotCusto.Active = true;
						}
						else if(menuchoices[1] == 6)
						{
							Instance.MoveScreen(MainMenu.MenuScreen.GaugeCusto);
							Instance.gaugeEditor.GoBackToTownScreen = true;
						}
						else
						{
							// Max(0, ...) keeps a -1 choice from indexing out of range; only a
							// white, unlocked poster opens.
							if(Posters[Mathf.Max(0,menuchoices[1])].GetComponent<SpriteRenderer>().color == Color.white)
							{
								if(menuchoices[1] > 0)
								{
									bool reenableevent = false;

									// In event mode the Tokyo poster opens maps[5]: the choice is
									// set to 6 so the loop below activates index 5, then restored
									// to 1 after MoveScreen.
									if(EventMode)
									if(menuchoices[1] == 1)
									{
										menuchoices[1] = 6;
										reenableevent = true;
									}


									switch(menuchoices[1])
									{
										case 1:
										DistrictName.text = "Tokyo";
										break;
										
										case 2:
										DistrictName.text = "Paris";
										break;
										
										case 3:
										DistrictName.text = "Miami";
										break;
										
										case 4:
										DistrictName.text = "Reykjavik";
										break;
										
										case 5:
										DistrictName.text = "Anarland";
										break;
									}
									
									
									DistrictName.transform.GetChild(0).GetComponent<TextMesh>().text = DistrictName.text;
									
									// Exactly one map board stays active, the one at poster index
									// minus 1.
									for(int u = 0; u < 6; u++)
									{
										if(u == menuchoices[1]-1)
										{
											maps[u].Active = true;
											maps[u].ResetLevelName();
										}
										else
											maps[u].Active = false;
									}
									
									
									
									MoveScreen(MenuScreen.DistrictSelect);

									if(reenableevent) menuchoices[1] = 1;
								}
							}
						}
					}
				}
				else if(currentScreen == MenuScreen.RioterCusto)
				{
					// Leaving rioter customisation saves the save data and refreshes the crowd
					// heads.
					if(Cancel() || Input.GetMouseButtonDown(1))
					{
						
						MoveScreen(MainMenu.MenuScreen.TownSelect);
						SaveLoad.Save();

						ChangeCrowdHeads();
						RiotCusto.Active = false;
						RiotCusto.DemoRioter.FixHeadIfHidden();
						RiotCusto.HideInfoBulle();
					}
				}
				else if(currentScreen == MenuScreen.Options)
				{
					Settings();
				}
				else if(currentScreen == MenuScreen.Credits)
				{
					if(Cancel() || Input.GetMouseButtonDown(1))
					{
						MoveScreen(MenuScreen.Title);
						myCredits.StopCredits();
					}
				}
				else if(currentScreen == MenuScreen.DistrictSelect)
				{
					if(Cancel() || Input.GetMouseButtonDown(1))
					{

						// The first Cancel closes the preview sign; a second one returns to town
						// select with that city as background.
						if(PreviewDistricts.instance.ShowSign)
						{
							PreviewDistricts.instance.ShowSign = false;
						}
						else
						{
							DisplayCorrectBackgroundCity(menuchoices[1]-1); 
							for(int u = 0; u < maps.Length; u++)
								maps[u].Active = false;
							MoveScreen(MenuScreen.TownSelect);
						}
					}

				}
				else if(currentScreen == MenuScreen.GaugeCusto)
				{
					if(Cancel() || Input.GetMouseButtonDown(1))
					{
						// Leaving is blocked while the gauge money animation runs (moneyanim other
						// than -1).
						if(gaugeEditor.moneyanim == -1)
						{
							if(!gaugeEditor.GoBackToTownScreen)
								gaugeEditor.mapgoback.Active = true;

							gaugeEditor.Active = false;

							if(gaugeEditor.GoBackToTownScreen) 
								MoveScreen(MenuScreen.TownSelect);
							else
								MoveScreen(MenuScreen.DistrictSelect);
						}
					}
				}
			}
			else
			{
				if(jumpalarm == 0 || !(targetScreen == MenuScreen.PressStart && targetScreen == MenuScreen.Title))
				{
					// Transition speed: into PressStart takes 2 seconds with occlusion fading as
					// (1-t)^2, PressStart to Title takes 1 second with occlusion rising as t^2,
					// and all others take 0.5 seconds.
					if(targetScreen == MenuScreen.PressStart)
					{
						TransitionPos = Mathf.Min(1,TransitionPos + Time.deltaTime / 2);

						if(currentScreen != MenuScreen.IntroTitle)
						{
							GetComponent<SSAOEffect>().m_OcclusionIntensity = (1-TransitionPos)*(1-TransitionPos)*1f;
						}
					}
					else
						if(targetScreen == MenuScreen.Title && currentScreen == MenuScreen.PressStart)
					{
						TransitionPos = Mathf.Min(1,TransitionPos + Time.deltaTime);
						GetComponent<SSAOEffect>().m_OcclusionIntensity = TransitionPos*TransitionPos*1f;
					}
					else
					{
						TransitionPos = Mathf.Min(1,TransitionPos + Time.deltaTime * 2);
					}

					if(targetScreen == MenuScreen.TownSelect)
					{
						// Arriving at town select ends a city unlock, which lets menu input
						// through again.
						if(TransitionPos == 1 && UnlockingCity)
						{
							UnlockTown();
						}
					}
				}
				else
				{
					jumpalarm = Mathf.Max(0,jumpalarm - Time.deltaTime); 
				}
				Vector3 extraup = Vector3.zero;

				// Moves to the gauge and district screens arc up and right: the offset is
				// 0.5*(1,1)*sin(pi*eased t), zero at both ends and largest halfway.
				if(targetScreen == MenuScreen.GaugeCusto)
				{
					extraup = (Vector3.up + Vector3.right) * 0.5f * Mathf.Sin(Mathf.PI * AnimationCurve.EaseInOut(0f,0f,1f,1f).Evaluate(TransitionPos));
				}
				if(targetScreen == MenuScreen.DistrictSelect)
				{
					extraup = (Vector3.up + Vector3.right) * 0.5f * Mathf.Sin(Mathf.PI * AnimationCurve.EaseInOut(0f,0f,1f,1f).Evaluate(TransitionPos));
				}
				
				transform.position = Vector3.Lerp (lastPos,tarPos,AnimationCurve.EaseInOut(0f,0f,1f,1f).Evaluate(TransitionPos)) + extraup;
				transform.rotation = Quaternion.Lerp (lastRot,tarRot,AnimationCurve.EaseInOut(0f,0f,1f,1f).Evaluate(TransitionPos));

				// On arrival: the crowd jumps after the intro, the gauge editor turns on, the
				// screen's spray plays, and TransitionPos returns to 0 before currentScreen is
				// committed.
				if(TransitionPos == 1)
				{
				
					if(targetScreen == MenuScreen.PressStart)
					if(currentScreen == MenuScreen.IntroTitle)
					{
						JumpAllRioters();
					}
					
					if(targetScreen == MenuScreen.GaugeCusto)
					{
						gaugeEditor.Active = true;
					}
					
					PlaySpray(targetScreen);
					
					TransitionPos = 0;
					currentScreen = targetScreen;
				}
			}

			// The hover quad is parked 10000 units up when it is not needed; otherwise it sits
			// 0.01 in front of the chosen text, 1.05 times its width.
			if(currentScreen != MenuScreen.Title || menuchoices[0] == -1)
			{
				HoverQuad.position = Vector3.up * 10000f;
			}
			else
			{
				Transform TMO = TitleMenu.texts[menuchoices[0]].transform;

				HoverQuad.position = TMO.position + TMO.forward * 0.01f;
				HoverQuad.localScale = new Vector3(TitleMenu.texts[menuchoices[0]].GetComponent<Renderer>().bounds.extents.x * 2.1f,0.45f,1);
			}

			// The selected poster's highlight child follows the bounce curve; every other
			// highlight is hidden, and -1 matches no poster.
			posterselectbounce = Mathf.Min(1f,posterselectbounce + Time.deltaTime);

			for(int u = 0; u < Posters.Length; u++)
			{
				if(u == menuchoices[1] && currentScreen == MenuScreen.TownSelect)
				{
					Posters[u].GetChild(0).localScale = Vector3.one * PosterSelectBounceCurve.Evaluate(posterselectbounce);
				}
				else
					Posters[u].GetChild(0).localScale = Vector3.zero;
			}
		}



	}
	/// <summary>
	/// Options exits only when the settings screen reports it can.
	/// </summary>
	void Settings()
	{
		if(Cancel() || Input.GetMouseButtonDown(1))
		{
			if(SettingsScr.CanExit)
			{
				SettingsScr.Active = false;
				MoveScreen(MenuScreen.Title);
			}
		}
	}

	/// <summary>
	/// Both reset paths reload the menu opening on IntroTitle, so the intro plays again with the
	/// new save state.
	/// </summary>
	public void ClearProgression()
	{
		SaveLoad.ResetEverything();

		MenuComeBackScreen = MenuScreen.IntroTitle;

		FadeTransitionScript.ToUse.PlayTransition("MenuFinal",false);
	}
	public void UnlockEverything()
	{
		SaveLoad.UnlockEverything();
		
		MenuComeBackScreen = MenuScreen.IntroTitle;
		
		FadeTransitionScript.ToUse.PlayTransition("MenuFinal",false);
	}

	/// <summary>
	/// Opens the gauge screen and turns the editor on at once, before the camera arrives.
	/// </summary>
	void ValidateDistrictChoice(string nextlevel)
	{
		MoveScreen(MenuScreen.GaugeCusto);
		gaugeEditor.Active = true;
	}
	internal float horaxis = 0;
	internal float veraxis = 0;

	/// <summary>
	/// Runs after Update, so the Go* helpers compare the current axis with the value stored on the
	/// previous frame to spot a fresh push.
	/// </summary>
	void LateUpdate()
	{
		horaxis = Input.GetAxis("Horizontal Left Joystick") - (Debug_UseDPad ? Input.GetAxis("Rotation D-Pad") : 0f);
		veraxis = Input.GetAxis("Vertical Left Joystick") - (Debug_UseDPad ? Input.GetAxis("Zoom D-Pad") : 0f);
		
		// keyboardFrozen only gates the arrow key here; the stick still counts.
		if(horaxis > 0.3f ||Input.GetKey(KeyCode.RightArrow) && !ManagerGame.keyboardFrozen) 
		{
			// Auto-repeat: at holdlimit the timer drops to 0.4 and keeps growing, so a held
			// direction fires after 0.5 seconds, then about every 0.1 seconds.
			if(holdright >= holdlimit) holdright = holdlimit - 0.1f;
			holdright += Time.deltaTime;
		}
		else
		{
			holdright = 0;
		}
		if(horaxis < -0.3f || Input.GetKey(KeyCode.LeftArrow)&& !ManagerGame.keyboardFrozen)
		{
			if(holdleft >= holdlimit) holdleft = holdlimit - 0.1f;
			holdleft += Time.deltaTime;
		}
		else
		{
			holdleft = 0;
		}
		if(Input.GetButton("Attack"))
		{
			if(holdA >= holdlimit) holdA = holdlimit - 0.1f;
			holdA += Time.deltaTime;
		}
		else
		{
			holdA = 0;
		}
		
		if(veraxis > 0.3f || Input.GetKey(KeyCode.UpArrow)&& !ManagerGame.keyboardFrozen)
		{
			if(holdup >= holdlimit) holdup = holdlimit - 0.1f;
			holdup += Time.deltaTime;
		}
		else
		{
			holdup = 0;
		}
		if(veraxis < -0.3f  || Input.GetKey(KeyCode.DownArrow)&& !ManagerGame.keyboardFrozen)
		{
			if(holddown >= holdlimit) holddown = holdlimit - 0.1f;
			holddown += Time.deltaTime;
		}
		else
		{
			holddown = 0;
		}


		// Runs every frame while the flag is set, after the Update logic.
		if(Privelor_HidePromoAndShowTexts)
		{
			foreach(Transform s in StuffToHideForPrivelor)
			{
				s.localScale = Vector3.zero;
			}

			foreach(GameObject g in StuffToMoveForPrivelor)
			{
				g.transform.position -= Vector3.up * 2000 ;
			}

			foreach(GameObject g in StuffToShowForPrivelor)
			{
				g.SetActive(true);
			}

			Renderer[] DistrictRend = DistrictParent.GetComponentsInChildren<Renderer>();

			foreach(Renderer r in DistrictRend)
			{
				r.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Starts a transition from the anchor of currentScreen to that of nextScreen; the small bump
	/// to TransitionPos is enough to move Update out of the idle branch.
	/// </summary>
	public void MoveScreen(MenuScreen nextScreen)
	{
		TransitionPos += Time.deltaTime;
		lastPos = GetCamPoint(currentScreen).position;
		lastRot = GetCamPoint(currentScreen).rotation;
		tarPos = GetCamPoint(nextScreen).position;
		tarRot = GetCamPoint(nextScreen).rotation;
		targetScreen = nextScreen;
	}

	/// <summary>
	/// Screens with no anchor return this object's own transform.
	/// </summary>
	public Transform GetCamPoint(MenuScreen scr)
	{

		if(scr == MenuScreen.Title) return CamPoints[0];
		if(scr == MenuScreen.Credits) return CamPoints[2];
		if(scr == MenuScreen.Options) return CamPoints[1];
		
		if(scr == MenuScreen.GaugeCusto) return CamPoints[5];
		if(scr == MenuScreen.DistrictSelect) return CamPoints[4];
		if(scr == MenuScreen.TownSelect) return CamPoints[9];
		if(scr == MenuScreen.RioterCusto) return CamPoints[6];
		
		if(scr == MenuScreen.PressStart) return CamPoints[7];
		if(scr == MenuScreen.IntroTitle) return CamPoints[8];
		
		return transform;
	}
	
	/// <summary>
	/// Only town select (spray 0) and rioter customisation (spray 1) have a spray.
	/// </summary>
	public void PlaySpray(MenuScreen scr)
	{
		if(Privelor_HidePromoAndShowTexts)
		{
			return;
		}

		int idx = -1;
		if(scr == MenuScreen.TownSelect) idx = 0;
		if(scr == MenuScreen.RioterCusto) idx = 1;
		
		if(idx != -1)
		{
			sprays[idx].Active = true;
		}
	}
	
	/// <summary>
	/// Blocked during a fade or a city unlock. True on an arrow key press, on a stick push that
	/// crosses 0.3 this frame while last frame's value did not, or on a hold repeat.
	/// </summary>
	public bool GoRight()
	{
		if(FadeTransitionScript.Instance != null || UnlockingCity) return false;
		
		if(Input.GetKeyDown(KeyCode.RightArrow)&& !ManagerGame.keyboardFrozen || 
		   ((Input.GetAxis("Horizontal Left Joystick") > 0.3f ||Input.GetAxis("Rotation D-Pad") < -0.5f && Debug_UseDPad) && horaxis <= 0.3f ||  holdright >= holdlimit))
		{
			return true;
		}
		return false;
	}
	public bool GoLeft()
	{
		if(FadeTransitionScript.Instance != null || UnlockingCity) return false;
		
		if(Input.GetKeyDown(KeyCode.LeftArrow)&& !ManagerGame.keyboardFrozen || 
		   ((Input.GetAxis("Horizontal Left Joystick") < -0.3f || Input.GetAxis("Rotation D-Pad") > 0.5f && Debug_UseDPad) && horaxis >= -0.3f ||  holdleft >= holdlimit))
		{
			return true;
		}
		return false;
	}

	public bool GoUp()
	{
		if(FadeTransitionScript.Instance != null || UnlockingCity) return false;
		
		if(Input.GetKeyDown(KeyCode.UpArrow)&& !ManagerGame.keyboardFrozen || 
		   ((Input.GetAxis("Vertical Left Joystick") > 0.3f || Input.GetAxis("Zoom D-Pad") < -0.5f && Debug_UseDPad) && veraxis < 0.3f ||  holdup >= holdlimit))
		{
			return true;
		}
		return false;
	}
	public bool GoDown()
	{
		if(FadeTransitionScript.Instance != null || UnlockingCity) return false;
		
		if(Input.GetKeyDown(KeyCode.DownArrow)&& !ManagerGame.keyboardFrozen || 
		   ((Input.GetAxis("Vertical Left Joystick") < -0.3f || Input.GetAxis("Zoom D-Pad") > 0.5f && Debug_UseDPad) && veraxis > -0.3f ||  holddown >= holdlimit))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Held Attack counts through holdA, so holding it repeats validation; a click counts only on a
	/// GaugeCan button in keyboard mode.
	/// </summary>
	public bool Validate()
	{
		if(FadeTransitionScript.Instance != null) return false;
		
		if(Input.GetKeyDown(KeyCode.Space)&& !ManagerGame.keyboardFrozen 
		   || Input.GetButtonDown("Attack") 
		   || holdA >= holdlimit 
		   || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && PrevMouseButton != null && Input.GetMouseButtonDown(0) && PrevMouseButton.GaugeCan))
		{
			if(!UnlockingCity)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// In keyboard mode a click on a button flagged MenuCancel also counts as Cancel.
	/// </summary>
	public bool Cancel()
	{
		if(FadeTransitionScript.Instance != null) return false;
		
		if(Input.GetKeyDown(KeyCode.B) && !ManagerGame.keyboardFrozen
		   || Input.GetButtonDown("Cancel") 
		   || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && PrevMouseButton != null && Input.GetMouseButtonDown(0) && PrevMouseButton.MenuCancel))
		{
			if(!UnlockingCity)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Every object tagged "Character" other than "DemoRioter" that has a CuteRioter gets
	/// ChangeDemoHead called on it.
	/// </summary>
	public void ChangeCrowdHeads()
	{
		GameObject[] crowd = GameObject.FindGameObjectsWithTag("Character");
		for(int u = 0; u < crowd.Length;u++)
		{
			if(crowd[u].name != "DemoRioter" && crowd[u].GetComponent<CuteRioter>())
				crowd[u].GetComponent<CuteRioter>().ChangeDemoHead(-1, false, false);
		}
	}

	/// <summary>
	/// Pops the first queued level into the static selection fields and marks its unlock key; an
	/// empty queue leaves everything unchanged.
	/// </summary>
	public static void ReadLevelToGo()
	{
		if(levelstoplay.Count > 0)
		{
			DistrictSelect = levelstoplay[0].DistrictSelect;
			TownPlayed = levelstoplay[0].TownPlayed;
			LevelPlayingKey = levelstoplay[0].LevelPlayingKey;
			CompletionString = levelstoplay[0].townUnlock;
			leveltarget = levelstoplay[0].leveltarget;
			LevelName = levelstoplay[0].levelName;

			string unlockkey = levelstoplay[0].levelUnlock;
			if(unlockkey != "") SaveLoad.SetInt(unlockkey,1);

			levelstoplay.RemoveAt(0);
		}
	}
	
	internal Vector3 lookatdistrictdestination;
	float posterselectbounce = 0;
	
	public enum MenuScreen
	{
		Title,
		PressStart,
		TownSelect,
		RioterCusto,
		Options,
		Credits,
		DistrictSelect,
		GaugeCusto,
		IntroTitle,
	}
	
	/// <summary>
	/// Index 0..4 are the city boards in Tokyo..Anarland order; index 5 is the event board.
	/// </summary>
	public LevelSelector[] maps;
	public SettingScreen SettingsScr;
	
	//Track if player has played the mini intro level
	bool LevelIntroShown = false; 
	bool GaugeDebloquee = false;
	
	[HideInInspector] public ParticleSystem Spray;
	[HideInInspector] public Text PressStartText;
	[HideInInspector] public Transform StainPressStart;
	
	//For background objects that can be destroyed
	[HideInInspector]public GameObject[] BackgroundBuildings;
	[HideInInspector]public GameObject[] LandMarksPerCity;
	[HideInInspector]public GameObject[] DestroyedLandMarksPerCity;
	
	//For graphical effect
	[HideInInspector]public Light DirectionalLight;
	
	[HideInInspector]public Renderer TitleRender;
	
	/// <summary>
	/// While true, every direction, Validate and Cancel helper returns false; UnlockTown clears it
	/// when town select is reached.
	/// </summary>
	bool UnlockingCity = false;
	
	public void UnlockTown()
	{
		UnlockingCity = false;
		CityWasJustCompleted = -1;
	}

	float jumpalarm = 0;

	
	/// <summary>
	/// Each rioter jumps after its own random delay of 0.01 to 0.2 seconds; jumpalarm is set to
	/// 0.6, or 0.1 with the alternate flag.
	/// </summary>
	public void JumpAllRioters()
	{
		jumpalarm = 0.6f;
		Sound.Manager.RioterWahou.Play();
		for(int u = 0; u < rioteranims.Length; u++)
		{
			rioterjumpdelay[u] = UnityEngine.Random.Range(0.01f,0.2f);
		}

		if(Privelor_HidePromoAndShowTexts) jumpalarm = 0.1f;

	}
	public static GraphicSettings DefaultGraphicSettings = new GraphicSettings();
	
	/// <summary>
	/// A stored -1 means the setting was never saved, so the default is used; static so other
	/// scenes can load the settings without a menu.
	/// </summary>
	public static void GetGraphicSettings()
	{
		if(MainMenu.CurrentGraphicSettings == null) MainMenu.CurrentGraphicSettings = new GraphicSettings();

		if(SaveLoad.GetInt("GraphicSettings_Shadows",-1) != -1)
			MainMenu.CurrentGraphicSettings.shadows = (GraphicSettings.GraphSettings_Shadows)SaveLoad.GetInt("GraphicSettings_Shadows",0);
		else
			MainMenu.CurrentGraphicSettings.shadows = MainMenu.DefaultGraphicSettings.shadows;
		
		if(SaveLoad.GetInt("GraphicSettings_PostAA",-1) != -1)
			MainMenu.CurrentGraphicSettings.postaa = (GraphicSettings.GraphSettings_PostAA)SaveLoad.GetInt("GraphicSettings_PostAA",0);
		else
			MainMenu.CurrentGraphicSettings.postaa = MainMenu.DefaultGraphicSettings.postaa;
		
		if(SaveLoad.GetInt("GraphicSettings_PostSSAO",-1) != -1)
			MainMenu.CurrentGraphicSettings.postssao = (GraphicSettings.GraphSettings_PostSSAO)SaveLoad.GetInt("GraphicSettings_PostSSAO",0);
		else
			MainMenu.CurrentGraphicSettings.postssao = MainMenu.DefaultGraphicSettings.postssao;
		
		if(SaveLoad.GetInt("GraphicSettings_Bloom",-1) != -1)
			MainMenu.CurrentGraphicSettings.bloom = (GraphicSettings.GraphSettings_Bloom)SaveLoad.GetInt("GraphicSettings_Bloom",0);
		else
			MainMenu.CurrentGraphicSettings.bloom = MainMenu.DefaultGraphicSettings.bloom;
		
		if(SaveLoad.GetInt("GraphicSettings_Vsync",-1) != -1)
			MainMenu.CurrentGraphicSettings.vsync = (GraphicSettings.GraphSettings_Vsync)SaveLoad.GetInt("GraphicSettings_Vsync",0);
		else
			MainMenu.CurrentGraphicSettings.vsync = MainMenu.DefaultGraphicSettings.vsync;
	}

	
	
	/// <summary>
	/// Optionally saves the current settings, then toggles Bloom and post anti-aliasing on the
	/// given object. Shadows go to "Directional Light" when both lights exist, since that lookup
	/// runs second.
	/// </summary>
	public static void UpdateCameraGraphics(GameObject graph, bool writeSettings = false)
	{
		if(writeSettings)
		{
			SaveLoad.SetInt("GraphicSettings_Shadows", (int)MainMenu.CurrentGraphicSettings.shadows);
			SaveLoad.SetInt("GraphicSettings_PostAA", (int)MainMenu.CurrentGraphicSettings.postaa);
			SaveLoad.SetInt("GraphicSettings_PostSSAO", (int)MainMenu.CurrentGraphicSettings.postssao);
			SaveLoad.SetInt("GraphicSettings_Bloom", (int)MainMenu.CurrentGraphicSettings.bloom);
			SaveLoad.SetInt("GraphicSettings_Vsync", (int)MainMenu.CurrentGraphicSettings.vsync);
		}

		if(MainMenu.CurrentGraphicSettings == null) MainMenu.GetGraphicSettings();

		graph.GetComponent<Bloom>().enabled = MainMenu.CurrentGraphicSettings.bloom == GraphicSettings.GraphSettings_Bloom.Enabled;
		
		graph.GetComponent<AntialiasingAsPostEffect>().enabled = MainMenu.CurrentGraphicSettings.postaa == GraphicSettings.GraphSettings_PostAA.Enabled;
		
		Light toupdateshadows = null;

		if(GameObject.Find("LightDirection")) toupdateshadows = GameObject.Find("LightDirection").GetComponent<Light>();
		if(GameObject.Find("Directional Light")) toupdateshadows = GameObject.Find("Directional Light").GetComponent<Light>();
		
		if(toupdateshadows != null)
		{
			if(MainMenu.CurrentGraphicSettings.shadows == GraphicSettings.GraphSettings_Shadows.Disabled)
				toupdateshadows.shadows = LightShadows.None;
			else
				toupdateshadows.shadows = LightShadows.Soft;
		}
	}
	
	/// <summary>
	/// The advanced settings row moves within 0..5.
	/// </summary>
	public void UpdateAdvancedGraphicSettings()
	{
		if(GoDown())
		{
			advsettingselect = Mathf.Min(5,advsettingselect + 1);
		}
		if(GoUp())
		{
			advsettingselect = Mathf.Max(0,advsettingselect - 1);
		}
	}
	
	
	int advsettingselect = 0;
	private Transform[] TitleScreenMenuObjects;
	private Vector3[] TitleScreenMenuOriginalPos;
	float[] TitleScreenMenuBounce;
	
	Transform[] advsettinglines;
	
	/// <summary>
	/// Only the chosen city's background is shown, with its destroyed landmark when its map reports
	/// one. An index outside the array, such as -1, leaves every background hidden.
	/// </summary>
	public void DisplayCorrectBackgroundCity(int city)
	{
		for(int u = 0; u < BackgroundBuildings.Length; u++)
		{
			if(u == city)
			{
				BackgroundBuildings[u].SetActive(true);
				if(maps[u].LandMarkDestroyed() && !Privelor_HidePromoAndShowTexts)
				{
					if(LandMarksPerCity[u] != null) LandMarksPerCity[u].SetActive(false);
					if(DestroyedLandMarksPerCity[u] != null) DestroyedLandMarksPerCity[u].SetActive(true);
					
				}
				else
				{
					if(LandMarksPerCity[u] != null) LandMarksPerCity[u].SetActive(true);
					if(DestroyedLandMarksPerCity[u] != null) DestroyedLandMarksPerCity[u].SetActive(false);
				}
			}
			else
			{
				BackgroundBuildings[u].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Only in keyboard mode, a 100-unit ray from the cursor picks a menu button. The hover changes
	/// only while no transition runs, and it writes the button's option or poster into menuchoices;
	/// leaving all buttons clears PrevMouseButton.
	/// </summary>
	public void MouseControl()
	{
		Ray r = myCam.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;

		if(ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && Physics.Raycast(r,out hit,100f))
		{
			if(hit.collider.GetComponent<MenuMouseButton>())
			{
				MenuMouseButton HitMenuButt = hit.collider.GetComponent<MenuMouseButton>();
				
				{
					if(PrevMouseButton != HitMenuButt && TransitionPos == 0)
					{
						if(PrevMouseButton != null) PrevMouseButton.UnHoverMouse();

						PrevMouseButton = HitMenuButt;
						
						HitMenuButt.HoverMouse();
						if(HitMenuButt.FirstOption)
						{
							int olddchoice = menuchoices[0];
							menuchoices[0] = HitMenuButt.OptionChosen;
							if(menuchoices[0] != olddchoice)
								TitleScreenMenuBounce[menuchoices[0]] = Mathf.Sign(olddchoice - menuchoices[0]);
						}
						if(HitMenuButt.PosterOption)
						{
							if(HitMenuButt.CanSelectPoster())
							{
								int olddchoice = menuchoices[1];
								menuchoices[1] = HitMenuButt.PosterChosen;
								if(menuchoices[1] != olddchoice)
									posterselectbounce = 0;
							}
						}
						if(HitMenuButt.HeadSticker)
						{
							HitMenuButt.SelectHeadSticker();
							RiotCusto.SetStickerSelect(HitMenuButt.mySticker);
						}
					}
				}
			}
			else
			{
				if(PrevMouseButton != null) PrevMouseButton.UnHoverMouse();
				PrevMouseButton = null;
			}
		}
		else
		{
			if(PrevMouseButton != null) PrevMouseButton.UnHoverMouse();
			PrevMouseButton = null;
		}
	}
	
}
