// J32 (story slide shows), J33 (credits), J34 (tutorial).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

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

	static int Shown(Transform container)
	{
		for (int i = 0; i < container.childCount; i++)
			if (container.GetChild(i).gameObject.activeSelf) return i;
		return -1;
	}

	[Fact]
	public void SlidesAdvanceATapDoesNotSkipHoldingSkipsAndTheNextLevelLoads()
	{
		MainMenu.leveltarget = "LevelTokyo01";
		try
		{
			Transform container = Slides(1, 100, 100);
			EngineHost.Step(40);
			Assert.Equal(0, Shown(container));
			Assert.True(RunUntil(() => Shown(container) == 1, 90));

			EngineHost.SetKey(KeyCode.Space, true);
			EngineHost.Step();
			EngineHost.SetKey(KeyCode.Space, false);
			EngineHost.Step(120);
			Assert.Equal(1, Shown(container));
			Assert.Equal(0f, GameObject.Find("Fill").GetComponent<Image>().fillAmount);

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
		MainMenu.MenuScreen back = MainMenu.MenuComeBackScreen;
		try
		{
			Stage.Fade();
			FakeCredits roll = Stage.Held<FakeCredits>("Credits");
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
		SaveLoad.SetInt("tuto_riot_bar", 0);
		TutoFreeze tuto = Tutorial("Press [highlight]A[/highlight] to attack", "Attack again");
		EngineHost.Step();
		Assert.True(tuto.activated);
		Assert.True(Time.timeScale < 0.001f);
		Assert.True(AnarCam.instance.GetComponent<Blur>().enabled);
		Assert.Equal(1, SaveLoad.GetInt("tuto_riot_bar", 0));
		Assert.Equal("Press <color=#D11C1B>A</color> to attack", tuto.tutoStepsObjects[0].GetComponent<Text>().text);

		Press("Attack");
		Assert.Equal(0, tuto.tutoStep);
		EngineHost.Step(60);
		Press("Attack");
		Assert.Equal(1, tuto.tutoStep);
		Assert.False(tuto.tutoStepsObjects[0].activeSelf);
		Assert.True(tuto.tutoStepsObjects[1].activeSelf);
		Press("Attack");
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
}
