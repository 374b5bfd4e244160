// Achievements and stats, Steam start-up and version label, Xbox storage sample.
using System;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlatformTests : GameTest
{
	// The scene's Steam manager (an internal class of the game's assembly), started as the first scene starts it.
	static void StartSteam(string language)
	{
		// The language reaches the manager only through this environment variable, so it is set
		// before AddComponent. The finally block clears it even if adding throws, so a later call
		// with null does not inherit it.
		Environment.SetEnvironmentVariable("STEAM_LANGUAGE", language);
		try { new GameObject("SteamManager").AddComponent(Type.GetType("SteamManager, Game")); }
		finally { Environment.SetEnvironmentVariable("STEAM_LANGUAGE", null); }
	}

	/// <summary>
	/// The success flag that GetStat returns is discarded, so a failed read cannot be told apart
	/// from a stored value.
	/// </summary>
	static int Stat(string name)
	{
		int value;
		SteamUserStats.GetStat(name, out value);
		return value;
	}

	/// <summary>
	/// Builds a trigger hoop at height y with a trigger BoxCollider and a ParticleSystem assigned
	/// to parts. The basket test places one at 2 and one at 0.
	/// </summary>
	static BasketTrigger Hoop(string name, float y)
	{
		BasketTrigger trigger = Add<BasketTrigger>(name);
		trigger.transform.position = Vector3.up * y;
		trigger.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		trigger.parts = trigger.gameObject.AddComponent<ParticleSystem>();
		return trigger;
	}

	[Fact]
	public void ABallThroughTheHoopFromAboveSendsTheBasketStat()
	{
		// A null language starts Steam without setting a language. ResetStats then zeroes stats
		// that earlier tests may have left.
		StartSteam(null);
		AchievementsSystem.ResetStats();
		Stage.DormantCam();
		BasketTrigger top = Hoop("Top", 2), bottom = Hoop("Bottom", 0);
		// Only the bottom hoop is marked as not the top and pointed at the top hoop. The top hoop
		// keeps the field defaults.
		bottom.imTop = false;
		bottom.otherTrigger = top;
		GameObject ball = new GameObject("Ball");
		ball.AddComponent<SphereCollider>();
		// A kinematic body ignores physics, so only the position assignments below move the ball.
		ball.AddComponent<Rigidbody>().isKinematic = true;
		ball.transform.position = Vector3.up * 10;
		// At y=10 the default unit box and half-unit sphere are well clear of both hoops, so these
		// frames pass with no trigger contact.
		EngineHost.Step(90);

		// From below, or long after the top: no basket.
		ball.transform.position = Vector3.zero;
		EngineHost.Step(3);
		Assert.Equal(0, Stat("STATS_BASKET"));

		// Moving the ball above, through the top hoop, then through the bottom hoop, with three
		// frames each, lets each trigger entry register. This order yields exactly one basket.
		ball.transform.position = Vector3.up * 10;
		EngineHost.Step(3);
		ball.transform.position = Vector3.up * 2;
		EngineHost.Step(3);
		ball.transform.position = Vector3.zero;
		EngineHost.Step(3);
		Assert.Equal(1, Stat("STATS_BASKET"));
		// The frames must also have logged no exceptions.
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void IncrementalStatsAddUpAndResetClearsThem()
	{
		StartSteam(null);
		AchievementsSystem.ResetStats();
		// With the third argument true, values add up (3 + 4 = 7). Without it, LASER keeps the
		// last value sent (2), not 5 + 2.
		AchievementsSystem.SendStat(AchievementsSystem.Achievement.ELIMINATE_COPS, 3, true);
		AchievementsSystem.SendStat(AchievementsSystem.Achievement.ELIMINATE_COPS, 4, true);
		AchievementsSystem.SendStat(AchievementsSystem.Achievement.LASER, 5);
		AchievementsSystem.SendStat(AchievementsSystem.Achievement.LASER, 2);
		Assert.Equal(7, Stat("STATS_ELIMINATE_COPS"));
		Assert.Equal(2, Stat("STATS_LASER"));
		AchievementsSystem.ResetStats();
		Assert.Equal(0, Stat("STATS_ELIMINATE_COPS"));
	}

	[Fact]
	public void SteamStartsInItsLanguageAndTheVersionLabelShowsThePlayer()
	{
		try
		{
			StartSteam("french");
			Assert.Equal(Glossary.LanguageGlossary.French, Glossary.Language);

			GameObject label = new GameObject("TextVersion"), mark = new GameObject("Watermark");
			label.AddComponent<Text>();
			mark.AddComponent<Text>();
			// The fields are set before activation, so the activation code sees version 42 and the
			// watermark flag.
			VersionGame version = Stage.Held<VersionGame>("Version");
			version.version = 42;
			version.steamWatermark = true;
			version.gameObject.SetActive(true);
			// The label reads the persona name plus " r42". The watermark string joins the persona
			// name and the 64-bit Steam ID.
			Assert.Equal(SteamFriends.GetPersonaName() + " r42", label.GetComponent<Text>().text);
			Assert.Equal(label.GetComponent<Text>().text, mark.GetComponent<Text>().text);
			Assert.Equal(SteamFriends.GetPersonaName() + SteamUser.GetSteamID().m_SteamID, version.waterMark);

			// The menu scene loaded again brings a second copy, which goes.
			VersionGame copy = Stage.Held<VersionGame>("Version");
			copy.version = 43;
			copy.gameObject.SetActive(true);
			EngineHost.Step();
			// Unity's overloaded == reports a destroyed object as null, which Assert.Null would
			// not detect.
			Assert.True(copy == null);
			Assert.Same(version, VersionGame.instance);
			Assert.Equal(SteamFriends.GetPersonaName() + " r42", label.GetComponent<Text>().text);
		}
		finally { Glossary.Language = Glossary.LanguageGlossary.English; }
	}

	[Fact]
	public void ASecondManagerLeavesSteamRunningAndUnknownOrEventLanguagesChangeNothing()
	{
		try
		{
			// "brazilian" maps to Portuguese.
			StartSteam("brazilian");
			Assert.Equal(Glossary.LanguageGlossary.Portuguese, Glossary.Language);
			StartSteam("klingon");
			EngineHost.Step();
			// After one frame only one manager remains, and the stat write below shows Steam still
			// answers.
			Assert.Single(GameObject.FindObjectsOfType(Type.GetType("SteamManager, Game")));
			AchievementsSystem.SendStat(AchievementsSystem.Achievement.BASKET, 9);
			Assert.Equal(9, Stat("STATS_BASKET"));

			// Reset clears the scene but not the static Language. An unknown language leaves
			// Portuguese in place, and in event mode German is ignored too.
			EngineHost.Reset();
			StartSteam("klingon");
			Assert.Equal(Glossary.LanguageGlossary.Portuguese, Glossary.Language);
			EngineHost.Reset();
			MainMenu.EventMode = true;
			StartSteam("german");
			Assert.Equal(Glossary.LanguageGlossary.Portuguese, Glossary.Language);
		}
		finally { MainMenu.EventMode = false; Glossary.Language = Glossary.LanguageGlossary.English; }
	}

	[Fact]
	public void StorageSampleRunsTheUserExampleOnlyWithSomeoneSignedIn()
	{
		// The log is static, so it is cleared before each run. Here sign-in at creation is off, so
		// no user exists.
		OnScreenLog.Text.Clear();
		Users.UsersManager.SignInOnCreate = false;
		try
		{
			Add<StorageMainMenu>();
			EngineHost.Step(3);
			Assert.Contains("requires someone be signed in", OnScreenLog.Text.ToString());
			Assert.DoesNotContain("storage of", OnScreenLog.Text.ToString());
		}
		finally { Users.UsersManager.SignInOnCreate = true; }

		EngineHost.Reset();
		OnScreenLog.Text.Clear();
		Add<StorageMainMenu>();
		EngineHost.Step(3);
		string log = OnScreenLog.Text.ToString();
		Assert.Contains("Starting up", log);
		Assert.Contains("Connected storage of user " + Users.UsersManager.Users[0].Id + ": loaded", log);
		// Splitting on "saving" gives one more part than there are occurrences, for example "a
		// saving b" splits into 2 parts, so exactly one save is expected.
		Assert.Equal(1, log.Split("saving").Length - 1);

		Add<DisplayWindow>("DisplayWindow");
		// DisplayText is static. The window is added under the name the assertion looks up.
		StorageMainMenu.DisplayText("done");
		Assert.Equal("done", GameObject.Find("DisplayWindow").GetComponent<DisplayWindow>().text);
		DateTime when = new DateTime(2016, 3, 1, 12, 0, 0, DateTimeKind.Utc).AddTicks(0x80000000L);
		// A time with a nonzero tick offset must survive conversion to FILETIME and back
		// unchanged.
		Assert.Equal(when, new UnityPlugin.FILETIME(when).ToDateTime());
		Assert.Empty(EngineHost.Exceptions);
	}
}
