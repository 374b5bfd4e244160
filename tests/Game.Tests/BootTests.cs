// Boot, the save file, text in the player's language, scene transitions.
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests : GameTest
{
	/// <summary>
	/// Searches Home and every folder under it for a file with the save name and returns the first
	/// match; with no match, indexing the empty array throws, so it is only read after a save
	/// exists.
	/// </summary>
	static string SavePath { get { return Directory.GetFiles(Home, SaveLoad.savename, SearchOption.AllDirectories)[0]; } }

	[Fact]
	public void BootLoadsGlossaryCreatesSaveAndFadesToTheSplash()
	{
		// Empties Home so the boot finds no save file and has to create one.
		foreach (string f in Directory.GetFiles(Home, "*", SearchOption.AllDirectories)) File.Delete(f);
		// The language is read from this variable during boot; the finally clears it even if boot
		// throws, so other tests start without it.
		System.Environment.SetEnvironmentVariable("STEAM_LANGUAGE", "german");
		try { Boot.OpenFirstScene(); }
		finally { System.Environment.SetEnvironmentVariable("STEAM_LANGUAGE", null); }
		Assert.True(RunUntil(() => Application.loadedLevelName == "ControllerSplash"));
		Assert.Equal(Glossary.LanguageGlossary.German, Glossary.Language);
		// Glossary.Language is static, so it is put back to English as soon as the German result
		// has been checked.
		Glossary.Language = Glossary.LanguageGlossary.English;
		Assert.True(Glossary.Initialized);
		Assert.True(File.Exists(SavePath));
		// The default of -5 tells a missing key apart from a stored one; the new save must already
		// hold 1 for this key.
		Assert.Equal(1, SaveLoad.GetInt("Tokyo_Unlocked", -5));
		Assert.NotNull(FadeTransitionScript.ToUse);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SavedValuesComeBackInANewRunAndResetRestoresDefaults()
	{
		// The save name depends on EventMode (see EventModeKeepsItsOwnSaveFile), so the flag is
		// cleared first to use the normal file.
		MainMenu.EventMode = false;
		SaveLoad.CreateSaveIfNoneYet();
		SaveLoad.SetInt("Progress_Coins", 1234);
		SaveLoad.Save();
		// Drops the values held in memory, so the read below has to come from the file written by
		// Save.
		SaveLoad.CleanCurrentKeys();
		Assert.Equal(1234, SaveLoad.GetInt("Progress_Coins", 0));

		// After the reset, coins read 0 rather than the default -1, Paris reads -1 locked, Head_17
		// reads 1 and Head_18 reads -1.
		SaveLoad.ResetEverything();
		Assert.Equal(0, SaveLoad.GetInt("Progress_Coins", -1));
		Assert.Equal(-1, SaveLoad.GetInt("Paris_Unlocked", 0));
		Assert.Equal(1, SaveLoad.GetInt("Head_17", 0));
		Assert.Equal(-1, SaveLoad.GetInt("Head_18", 0));
	}

	[Fact]
	public void EventModeKeepsItsOwnSaveFile()
	{
		// FixSaveName rebuilds savename from EventMode; the normal name is recorded first for
		// comparison.
		SaveLoad.FixSaveName();
		string full = SaveLoad.savename;
		MainMenu.EventMode = true;
		try
		{
			SaveLoad.FixSaveName();
			Assert.NotEqual(full, SaveLoad.savename);
		}
		finally { MainMenu.EventMode = false; SaveLoad.FixSaveName(); }
		Assert.Equal(full, SaveLoad.savename);
	}

	[Fact]
	public void GlossaryGivesTheChosenLanguageAndFontOrNotFound()
	{
		// Two font assets are registered under resource paths; the Japanese assertions expect
		// GetWithFont to switch the Text to the second one.
		Font regular = EngineHost.CreateAsset<Font>("Regular"), japanese = EngineHost.CreateAsset<Font>("Japanese");
		EngineHost.AddResource("Fonts/NewFonts/Regular_FredokaOne", regular);
		EngineHost.AddResource("Fonts/NewFonts/Regular_NotoJP", japanese);
		Glossary.Initialize();
		// The Text starts on the regular font, so the French case can check that the font is left
		// unchanged.
		Text text = Add<Text>();
		text.font = regular;
		try
		{
			Glossary.Language = Glossary.LanguageGlossary.French;
			Glossary.GetWithFont("Menu_Buy", text);
			string french = text.text;
			Assert.Same(regular, text.font);

			Glossary.Language = Glossary.LanguageGlossary.Japanese;
			Glossary.GetWithFont("Menu_Buy", text);
			Assert.NotEqual(french, text.text);
			Assert.NotEqual("textnotfound", text.text);
			Assert.Same(japanese, text.font);
		}
		finally { Glossary.Language = Glossary.LanguageGlossary.English; }
		// With English restored, an unknown key and a known key looked up in the Animal entry both
		// return the "textnotfound" marker.
		Assert.Equal("textnotfound", Glossary.GetTradOnly("No_Such_Key"));
		Assert.Equal("textnotfound", Glossary.GetTradOnly("Menu_Buy", Glossary.GlossaryEntry.Animal));
	}

	[Fact]
	public void TransitionFadesSavesAndLoadsTheLevelIgnoringASecondRequest()
	{
		Boot.OpenFirstScene();
		// Removes the boot's initialization object; the two steps let the destroy take effect
		// before the fade script is taken.
		Object.Destroy(GameObject.Find("GameInitialization"));
		EngineHost.Step(2);
		FadeTransitionScript fade = FadeTransitionScript.ToUse;
		// The value is set but not saved here; reading 77 back after CleanCurrentKeys shows that
		// the transition saved it.
		SaveLoad.SetInt("Progress_Coins", 77);
		fade.PlayTransition("MenuFinal");
		// A second request made while the first fade runs is ignored: the level that loads is
		// MenuFinal.
		fade.PlayTransition("Tokyo1");
		Assert.True(RunUntil(() => Application.loadedLevelName != ""));
		Assert.Equal("MenuFinal", Application.loadedLevelName);
		SaveLoad.CleanCurrentKeys();
		Assert.Equal(77, SaveLoad.GetInt("Progress_Coins", 0));
		// Once the level is loaded the fade object goes away, and the listener volume is back at
		// 1.
		Assert.True(RunUntil(() => FadeTransitionScript.Instance == null));
		Assert.Equal(1f, AudioListener.volume);
	}
}
