// Story slide shows, credits, tutorial.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests for the story scenes, each driven frame by frame through EngineHost: cutscene slides, fake
/// and real credits, the freezing tutorial, cutscene triggers and the intro level. Each test ends
/// by asserting that no exception was logged while stepping.
/// </summary>
public class StoryTests : GameTest
{
	// A cutscene scene: its camera with the TV sound and skip bar, and the container of slides (each with a drawing).
	static Transform Slides(params float[] autoSkip)
	{
		Stage.Fade();
		Stage.Sound();
		Transform container = new GameObject("CutesceneContainer").transform;
		foreach (float time in autoSkip)
		{
			CutsceneSlideParameters slide = Add<CutsceneSlideParameters>("Slide");
			slide.AutoSkipTimer = time;
			slide.transform.SetParent(container);
			new GameObject("Drawing").transform.SetParent(slide.transform);
		}
		CuteSceneEngine engine = Stage.Held<CuteSceneEngine>("CutsceneCamera");
		// Two TV clips are given, and the camera's AudioSource starts on the first one.
		engine.TVMusics = new[] { EngineHost.CreateAsset<AudioClip>("TVIntro"), EngineHost.CreateAsset<AudioClip>("TVLoop") };
		engine.gameObject.AddComponent<AudioSource>().clip = engine.TVMusics[0];
		engine.SpecialSound = Add<AudioSource>("SpecialSound");
		engine.SwipeTransition = Add<SpriteRenderer>("Swipe").transform;
		engine.ShutDownParticles = Add<ParticleSystem>("ShutDown");
		engine.Fill = Add<Image>("Fill");
		engine.Void = Add<Image>("Void");
		engine.TextFill = Add<Text>("FillText");
		engine.TextVoid = Add<Text>("VoidText");
		engine.SkipBar = new GameObject("SkipBar").transform;
		engine.gameObject.SetActive(true);
		return container;
	}

	/// <summary>
	/// Returns the index of the first active slide under the container, or -1 when none is active,
	/// which the tests read as the end of the show. With slides 0 and 2 inactive and slide 1
	/// active, it returns 1.
	/// </summary>
	static int Shown(Transform container)
	{
		for (int i = 0; i < container.childCount; i++)
			if (container.GetChild(i).gameObject.activeSelf) return i;
		return -1;
	}

	[Fact]
	public void SlidesAdvanceATapDoesNotSkipHoldingSkipsAndTheNextLevelLoads()
	{
		// leveltarget is static, so the finally block resets it to keep this level request from
		// leaking into later tests.
		MainMenu.leveltarget = "LevelTokyo01";
		try
		{
			// The first slide auto-skips after 1 second while the other two wait 100, so after
			// slide 0 only a tap or a hold can move the show on within the test's frame budgets.
			Transform container = Slides(1, 100, 100);
			// After 40 frames the first slide must still be showing; RunUntil then allows up to 90
			// more frames for its timer to move the show to slide 1.
			EngineHost.Step(40);
			Assert.Equal(0, Shown(container));
			Assert.True(RunUntil(() => Shown(container) == 1, 90));

			// One frame of Space followed by 120 released frames: the show stays on slide 1 and
			// the skip fill is back at zero, so a short tap doesn't count as a skip.
			EngineHost.SetKey(KeyCode.Space, true);
			EngineHost.Step();
			EngineHost.SetKey(KeyCode.Space, false);
			EngineHost.Step(120);
			Assert.Equal(1, Shown(container));
			Assert.Equal(0f, GameObject.Find("Fill").GetComponent<Image>().fillAmount);

			// Holding Space until no slide is active skips the rest. The shutdown particles must
			// be playing by then, and the requested level loads afterwards.
			EngineHost.SetKey(KeyCode.Space, true);
			Assert.True(RunUntil(() => Shown(container) == -1, 90));
			Assert.True(GameObject.Find("ShutDown").GetComponent<ParticleSystem>().isPlaying);
			EngineHost.SetKey(KeyCode.Space, false);
			Assert.True(RunUntil(() => Application.loadedLevelName != ""));
			Assert.Equal("LevelTokyo01", Application.loadedLevelName);
			Assert.Empty(EngineHost.Exceptions);
		}
		finally { MainMenu.leveltarget = ""; }
	}

	[Fact]
	public void TheLastSlideEndsTheShowWithoutALevelWhenNoneIsAsked()
	{
		// With an empty leveltarget and two half-second slides, the show ends after slide 1, and
		// 120 further frames still leave no level loaded.
		MainMenu.leveltarget = "";
		Transform container = Slides(0.5f, 0.5f);
		Assert.True(RunUntil(() => Shown(container) == 1, 90));
		Assert.True(RunUntil(() => Shown(container) == -1, 60));
		EngineHost.Step(120);
		Assert.Equal("", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void FakeCreditsScrollThenReturnToTheMenuTitle()
	{
		// MenuComeBackScreen is static and is restored in finally, because the credits set it to
		// IntroTitle.
		MainMenu.MenuScreen back = MainMenu.MenuComeBackScreen;
		try
		{
			Stage.Fade();
			FakeCredits roll = Stage.Held<FakeCredits>("Credits");
			// The roll runs from y -10 to y 20. After 90 frames it must sit between 4 and 6,
			// partway along, and it loads MenuFinal later.
			roll.heightstart = -10;
			roll.heightend = 20;
			roll.gameObject.SetActive(true);
			EngineHost.Step(90);
			Assert.InRange(roll.transform.position.y, 4f, 6f);
			Assert.True(RunUntil(() => Application.loadedLevelName != ""));
			Assert.Equal("MenuFinal", Application.loadedLevelName);
			Assert.Equal(MainMenu.MenuScreen.IntroTitle, MainMenu.MenuComeBackScreen);
			Assert.Empty(EngineHost.Exceptions);
		}
		finally { MainMenu.MenuComeBackScreen = back; }
	}

	/// <summary>
	/// Builds a tutorial with one Text object per step string, in order, under a Panel child of a
	/// Canvas, and then activates it. activateNbRioters is zeroed, and the test below expects
	/// activation after a single frame.
	/// </summary>
	static TutoFreeze Tutorial(params string[] steps)
	{
		TutoFreeze tuto = Stage.Held<TutoFreeze>("Tuto");
		tuto.gameObject.AddComponent<Canvas>();
		Transform panel = new GameObject("Panel").transform;
		panel.SetParent(tuto.transform);
		tuto.tutoStepsObjects = steps.Select(s =>
		{
			Text text = new GameObject("Step").AddComponent<Text>();
			text.text = s;
			text.transform.SetParent(panel);
			return text.gameObject;
		}).ToArray();
		tuto.activateNbRioters = 0;
		tuto.gameObject.SetActive(true);
		return tuto;
	}

	/// <summary>
	/// Holds the button for one frame and releases it for one, so each press costs two frames and
	/// is seen as a separate down and up.
	/// </summary>
	static void Press(string button)
	{
		EngineHost.SetButton(button, true);
		EngineHost.Step();
		EngineHost.SetButton(button, false);
		EngineHost.Step();
	}

	[Fact]
	public void TutorialFreezesWaitsForTheTaughtPressStepByStepThenLetsGo()
	{
		Stage.DormantLevel();
		Add<PlayerController>("PlayerController");
		// The seen flag is cleared first. The tutorial sets it to 1 when it appears, and a second
		// tutorial started while it is 1 stays inactive.
		SaveLoad.SetInt("tuto_riot_bar", 0);
		TutoFreeze tuto = Tutorial("Press [highlight]A[/highlight] to attack", "Attack again");
		EngineHost.Step();
		Assert.True(tuto.activated);
		Assert.True(Time.timeScale < 0.001f);
		Assert.True(AnarCam.instance.GetComponent<Blur>().enabled);
		Assert.Equal(1, SaveLoad.GetInt("tuto_riot_bar", 0));
		// Highlight tags in the step text are rewritten as a rich-text color tag around the same
		// letter.
		Assert.Equal("Press <color=#D11C1B>A</color> to attack", tuto.tutoStepsObjects[0].GetComponent<Text>().text);

		// A press straight after the freeze leaves the step at 0. After 60 more frames the same
		// press moves to step 1, hiding step 0 and showing step 1.
		Press("Attack");
		Assert.Equal(0, tuto.tutoStep);
		EngineHost.Step(60);
		Press("Attack");
		Assert.Equal(1, tuto.tutoStep);
		Assert.False(tuto.tutoStepsObjects[0].activeSelf);
		Assert.True(tuto.tutoStepsObjects[1].activeSelf);
		Press("Attack");
		// Unity's overloaded equality makes a destroyed component compare equal to null. This
		// checks that the last press destroyed the tutorial, restored the time scale, turned off
		// the blur and gave control back.
		Assert.True(tuto == null);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AnarCam.instance.GetComponent<Blur>().enabled);
		Assert.True(PlayerController.instance.canControl);

		// Already seen: it doesn't come back.
		TutoFreeze again = Tutorial("Once more");
		EngineHost.Step(2);
		Assert.False(again.activated);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The trigger plays its shots (given as the CutscenePoints list) and shows and wakes its hidden rioter.
	[Fact]
	public void AnAwakeRioterEnteringACutsceneTriggerPlaysItsShotsAndWakesItsHiddenRioterButASleeperDoesNot()
	{
		Level.Open();
		CutSceneTrigger trigger = Level.At<CutSceneTrigger>(Level.Root.transform, "CutsceneTrigger");
		// The zone is 10 by 2 by 1 and centred at (1, 0, 5).
		trigger.transform.position = new Vector3(1, 0, 5);
		BoxCollider zone = trigger.gameObject.AddComponent<BoxCollider>();
		zone.isTrigger = true;
		zone.size = new Vector3(10, 2, 1);
		trigger.CutscenePoints = new[] { Level.Shot("Shot") };
		CuteRioter hidden = Level.Rioter(new Vector3(20, 0, 20), true), sleeper = Level.Rioter(new Vector3(20, 0, 0), true);
		trigger.objectsToActivate = new[] { hidden.gameObject };
		trigger.awakeRioterObjects = true;
		trigger.waitToActivate = 0.5f;
		trigger.setSave = "Seen_Shot";
		trigger.HelicosAlert = new Copter[0];
		Level.Play();
		Assert.False(hidden.gameObject.activeSelf);
		// The sleeper is moved right into the zone, and 5 frames later the save flag is still 0,
		// so a sleeping rioter alone doesn't fire the trigger.
		sleeper.transform.position = trigger.transform.position;
		EngineHost.Step(5);
		Assert.Equal(0, SaveLoad.GetInt("Seen_Shot", 0));

		// Walking forward brings awake rioters into the zone. The save flag turns 1, the camera
		// enters a short cutscene mode and the zone is disabled. Within 60 frames the trigger is
		// destroyed, and the hidden rioter is active and counted among the active rioters.
		EngineHost.SetAxis("Vertical", 1);
		Assert.True(RunUntil(() => SaveLoad.GetInt("Seen_Shot", 0) == 1, 120));
		EngineHost.Step();
		Assert.NotEqual(-1, AnarCam.instance.specialShortCutsceneMode);
		Assert.False(zone.enabled);
		Assert.True(RunUntil(() => trigger == null, 60));
		Assert.True(hidden.gameObject.activeSelf);
		Assert.Contains(hidden, PlayerController.riotersActive);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ACutsceneTriggerLeadingTheCrowdIntoTheMouthLivesOnUntilTheWinAnimationPlays()
	{
		Level.Open();
		CutSceneTrigger trigger = Level.At<CutSceneTrigger>(Level.Root.transform, "CutsceneTrigger");
		trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		trigger.CutscenePoints = new[] { Level.Shot("Shot") };
		trigger.BaseMouthEntranceTarget = Level.Shot("Mouth");
		trigger.lightMouth = true;
		trigger.objectsToActivate = new GameObject[0];
		trigger.waitToActivate = 0.5f;
		trigger.HelicosAlert = new Copter[0];
		Level.Play();
		// Play is called directly rather than through the collider. Control is taken at once, and
		// the trigger must still exist when the camera's win animation has played.
		trigger.Play();
		Assert.False(PlayerController.instance.canControl);
		Assert.True(RunUntil(() => AnarCam.instance.WinAnimationPlayed, 150));
		Assert.True(trigger != null);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The credits level, its leave points (child 0: where their rioters walk off; child 1: the last rioter's stop).
	[Fact]
	public void TheCreditsLevelSendsEachRioterOffAtItsLeavePointAndTheLastOneEndsOnTheMenu()
	{
		Level.Open(6, "LevelCredits");
		Transform r = Level.Root.transform;
		CreditsManager credits = Level.At<CreditsManager>(r, "Credits");
		credits.anarTech = r.GetComponentsInChildren<AnarTech>(true)[0];
		credits.anarTech.anarScaleBypass = true;
		credits.endPosition = Level.At<Transform>(r, "End").gameObject;
		credits.endPosition.transform.position = new Vector3(1, 0, 20);
		credits.CanvasToEnable = Level.At<Canvas>(r, "Roll").gameObject;
		credits.CanvasToEnable.SetActive(false);
		credits.CamOffsetCurve = credits.CamCurveCastle = AnimationCurve.EaseInOut(0, 0, 1, 1);
		credits.ChateauDeSable = Level.At<Transform>(r, "Castle");
		// The leave points sit at z 4, 8, 12 and 16. Each has an Away child at x -10 on the same z
		// and a Stop at (-14, 0, 20), and only the fourth is flagged as the last point.
		for (int i = 0; i < 4; i++)
		{
			CreditsLeavePoint point = Level.At<CreditsLeavePoint>(credits.transform, "Leave" + i);
			point.transform.position = new Vector3(1, 0, 4 + 4 * i);
			BoxCollider zone = point.gameObject.AddComponent<BoxCollider>();
			zone.isTrigger = true;
			zone.size = new Vector3(20, 2, 1);
			Level.At<Transform>(point.transform, "Away").position = new Vector3(-10, 0, 4 + 4 * i);
			Level.At<Transform>(point.transform, "Stop").position = new Vector3(-14, 0, 20);
			point.lastPoint = i == 3;
			point.cutSceneEnd = new[] { Level.Shot("EndShot") };
		}
		Level.Play();
		AnarCam.instance.WhiteFadeImage = Level.At<Image>(r, "WhiteFade");
		EngineHost.SetAxis("Vertical", 1);
		// One forward frame enables the credits canvas, and the points' goodbye lists hold 2, 2, 1
		// and 1 rioters.
		EngineHost.Step();
		Assert.True(credits.CanvasToEnable.activeSelf);
		Assert.Equal(new[] { 2, 2, 1, 1 }, credits.leavePoints.Select(p => p.cuteRiotersByeBye.Count));
		// first belongs to the point at z 4 and third to the point at z 8. When first stops being
		// active, third must still be active, so the rioters leave point by point.
		CuteRioter first = credits.leavePoints[0].cuteRiotersByeBye[0], third = credits.leavePoints[1].cuteRiotersByeBye[0];
		Assert.True(RunUntil(() => !first.characterActive, 120));
		Assert.True(third.characterActive);
		Assert.True(RunUntil(() => !PlayerController.instance.canControl, 300));
		EngineHost.Step(60);
		// Each rioter ends at its own point's Away position, (-10, 0, 4) and (-10, 0, 8), with the
		// distance zero to two decimal places.
		Assert.Equal(0, Vector3.Distance(new Vector3(-10, 0, 4), first.transform.position), 2);
		Assert.Equal(0, Vector3.Distance(new Vector3(-10, 0, 8), third.transform.position), 2);
		Assert.True(RunUntil(() => Application.loadedLevelName == "MenuFinal", 1200));
		Assert.Empty(EngineHost.Exceptions);
	}

	// The tutorial level of the first play, as LevelTokyoIntroLevel holds it: its manager (trap trigger, music
	// as children 0 and 1), the cage (its sound, its landing sound first, the prison, five falling parts, the walls),
	// four copters (rotors under child 0, smoke) and the fade with the presents line beside it.
	static IntroLevelManager IntroLevel(Vector3 trap)
	{
		// The cage sits 4 units forward of the trap point. The four copters hang 12 above the cage
		// at x offsets of i * 3 - 4 from it, that is -4, -1, 2 and 5.
		Transform r = Level.Root.transform;
		IntroLevelManager intro = Level.At<IntroLevelManager>(r, "IntroLevelManager");
		intro.transform.position = trap;
		BoxCollider zone = intro.gameObject.AddComponent<BoxCollider>();
		zone.isTrigger = true;
		zone.size = new Vector3(10, 2, 2);
		intro.gameObject.AddComponent<AudioSource>();
		Level.At<AudioSource>(intro.transform, "Fiesta");
		Level.At<AudioSource>(intro.transform, "Alert");
		intro.ParticlesTractRiot = Level.At<ParticleSystem>(r, "Tracts");
		intro.CrowdLight = Level.At<Light>(r, "CrowdLight");
		Transform cage = Level.At<AudioSource>(r, "Cage").transform;
		cage.position = trap + Vector3.forward * 4;
		Level.At<AudioSource>(cage, "Landing");
		Level.At<Transform>(cage, "Prison");
		// Each cage part is a MeshRenderer object with a Dust particle child, and the array keeps
		// the dust's parent, which is the part itself.
		intro.CageParts = Enumerable.Range(0, 5).Select(i => Level.At<ParticleSystem>(Level.At<MeshRenderer>(cage, "Part" + i).transform, "Dust").transform.parent).ToArray();
		intro.CageWalls = Enumerable.Range(0, 3).Select(i => Level.At<NavMeshObstacle>(cage, "Wall" + i).transform).ToArray();
		intro.CageScenePoint = Level.Shot("CageShot");
		intro.HelicoPoint = Level.Shot("HelicoShot", 30);
		intro.Copter = Enumerable.Range(0, 4).Select(i =>
		{
			Transform copter = Level.At<AudioSource>(r, "Copter" + i).transform;
			copter.position = cage.position + new Vector3(i * 3 - 4, 12, 0);
			foreach (string part in new[] { "Body/Hull", "Body/Top/Rotor", "Body/Top/Woosh", "Body/Back" }) Level.At<Transform>(copter, part);
			Level.At<ParticleSystem>(copter, "smoke");
			return copter;
		}).ToArray();
		intro.CableAttachs = Enumerable.Range(0, 4).Select(i => Level.At<Transform>(r, "Attach" + i)).ToArray();
		intro.BlackFade = Level.At<Image>(r, "Outro/Black");
		intro.TelranoPresents = Level.At<Text>(r, "Outro/Presents");
		intro.AlphaCurveTeamPresent = AnimationCurve.EaseInOut(0, 0, 1, 1);
		Level.At<Transform>(r, "RioterContainer");
		return intro;
	}

	[Fact]
	public void TheIntroLevelOpensItsDoorAndSignToTheFourthRioterThenItsCageTrapsTheCrowdAndTheCoptersLiftItToTheFirstLevel()
	{
		Level.Open(3, "LevelTokyoIntroLevel");
		Transform r = Level.Root.transform;
		IntroLevelManager intro = IntroLevel(new Vector3(1, 0, 16));
		// The cop starts at (-4, 0, 20) under the name CopDeploy1, and after the cage trap it must
		// be active at (-6, 0, 20).
		CuteCop cop = Level.Cop(new Vector3(-4, 0, 20));
		cop.name = "CopDeploy1";
		Level.Rioter(new Vector3(2, 0, 1.5f), true);
		IntroLevelDoor door = Level.At<IntroLevelDoor>(r, "Door");
		door.Parts = new[] { Level.At<Transform>(door.transform, "Left"), Level.At<Transform>(door.transform, "Right") };
		door.camPoint = Level.Shot("DoorShot");
		TutoAppear sign = Level.At<TutoAppear>(r, "Sign");
		sign.nbRioters = 4;
		sign.appearCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		sign.InputShow = Level.At<Transform>(r, "SignInput");
		// The dummy is a RioterBox flagged as a training dummy, with a physics body at z 4.
		RioterBox dummy = Level.At<RioterBox>(r, "Dummy");
		dummy.ImActuallyATrainingDummy = true;
		dummy.transform.position = new Vector3(1, 0, 4);
		dummy.gameObject.AddComponent<TrainingDummy>();
		dummy.gameObject.AddComponent<Rigidbody>();
		dummy.gameObject.AddComponent<BoxCollider>();
		// ComeFromFirstLevel is static, so the finally block resets it whatever the outcome.
		try
		{
			Level.Play();
			// At the start the door is closed and the sign has zero scale. Once four rioters are
			// active and 120 frames have passed, the left door part has moved to z -1.08 and the
			// sign is at full scale.
			Assert.Equal(Vector3.zero, door.Parts[0].localPosition);
			Assert.Equal(Vector3.zero, sign.transform.localScale);
			Assert.True(RunUntil(() => PlayerController.nbActiveRioters == 4, 200));
			EngineHost.Step(120);
			Assert.Equal(-1.08f, door.Parts[0].localPosition.z, 3);
			Assert.Equal(Vector3.one, sign.transform.localScale);
			Assert.Equal(0, sign.InputShow.position.y);
			Assert.True(PlayerController.instance.canControl);

			// A dash into the dummy: every rioter strikes it, the frenzy counts the first blow only.
			EngineHost.SetAxis("Vertical", 1);
			EngineHost.Step(5);
			Press("Dash");
			EngineHost.Step(30);
			// Frenzy reads 50 after the dash, and the dummy is pushed forward along z.
			Assert.Equal(50, PlayerController.instance.actFrenzy);
			Assert.True(dummy.GetComponent<Rigidbody>().velocity.z > 0);

			// Once the cage traps the crowd, control is lost. LevelTokyo01 then loads within 1500
			// frames, with the progress flag saved, the manager destroyed and an object named
			// MusicDontFade still present.
			Assert.True(RunUntil(() => PlayerController.instance.CageTrapped, 300));
			Assert.False(PlayerController.instance.canControl);
			EngineHost.Step(300);
			Assert.True(cop.gameObject.activeSelf);
			Assert.Equal(new Vector3(-6, 0, 20), cop.transform.position);
			Assert.True(RunUntil(() => Application.loadedLevelName == "LevelTokyo01", 1500));
			Assert.True(AnarCam.ComeFromFirstLevel);
			Assert.Equal(1, SaveLoad.GetInt("Progress_IntroLevel", 0));
			Assert.True(intro == null);
			Assert.NotNull(GameObject.Find("MusicDontFade"));
			Assert.Empty(EngineHost.Exceptions);
		}
		finally { AnarCam.ComeFromFirstLevel = false; }
	}
}
