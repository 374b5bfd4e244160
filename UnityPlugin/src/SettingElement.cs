/*
 * Holds one entry of a settings menu: its stored value, the UI widgets that show it, and how a
 * change reaches the game. LoadSettings reads the stored value for keyId into barValue,
 * switchTextValue, switchEnabledValue or keyCode, and writes a default when the key is absent. It
 * then calls SaveSettings and RefreshSetting. SaveSettings writes the value back and pushes it to
 * audio, camera, player, screen, quality or input systems. RefreshSetting runs SaveSettings again
 * and then redraws the widget that matches type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SettingElement
{
	public enum SettingShowType
	{
		ShowOnAll = 0,
		OnlyPC = 1,
		OnlyConsole = 2,
		Hidden = 3
	}

	[Header("Core")]
	public string keyText = "Key";

	/// <summary>
	/// keyId is both the storage key and the string LoadSettings and SaveSettings compare to pick a
	/// branch; an id not listed there falls through to the Input branch, which only acts when type
	/// is Input.
	/// </summary>
	public string keyId = "Key";

	/// <summary>
	/// Chooses the store used by SoftSave and SoftGet: SaveLoad when true, PlayerPrefs when false.
	/// </summary>
	public bool savedOnCloud = true;

	public Sprite icon;

	[SerializeField]
	public int SubMenuLink = -1;

	public int SubMenuContainer = 0;

	[HideInInspector]
	public Transform elementTransform;

	[HideInInspector]
	public Vector3 basePosition;

	[HideInInspector]
	public Image imageBack;

	[HideInInspector]
	public Text titleText;

	[Header("Options")]
	public bool hideInPause = false;

	public SettingShowType showType = SettingShowType.ShowOnAll;

	/// <summary>
	/// Decides which widget RefreshSetting draws: batons for Bar, switchText for SwitchText and
	/// Input, imageCheck for SwitchEnabled.
	/// </summary>
	public SettingScreen.SettingType type;

	[HideInInspector]
	public Image imageCheck;

	[HideInInspector]
	public Image imageFill;

	[HideInInspector]
	public Text switchText;

	/// <summary>
	/// Labels indexed by switchTextValue; RefreshSetting indexes this array directly, so
	/// switchTextValue must stay within 0..switches.Length-1.
	/// </summary>
	public string[] switches;

	[HideInInspector]
	public bool highlighted;

	[HideInInspector]
	public List<Image> batons = new List<Image>();

	[Header("Values")]
	public int barValue = 9;

	public int switchTextValue = 0;

	public bool switchEnabledValue = true;

	public float actFill = 0f;

	public float Fill = 3f;

	public KeyCode keyCode = KeyCode.A;

	[HideInInspector]
	public SettingScreen settingScreen;

	public void LoadSettings()
	{
		if (keyId == "Settings_MusicVol")
		{
			barValue = SoftGet("Settings_MusicVol", 9);
			// The key is read a second time with 1337 as the fallback; getting 1337 back is taken
			// as the key not existing yet, and the default is then written straight to SaveLoad.
			if (SoftGet("Settings_MusicVol", 1337) == 1337)
			{
				SaveLoad.SetInt("Settings_MusicVol", 9);
			}
		}
		else if (keyId == "Settings_GameVol")
		{
			barValue = SoftGet("Settings_GameVol", 9);
			if (SoftGet("Settings_GameVol", 1337) == 1337)
			{
				SaveLoad.SetInt("Settings_GameVol", 9);
			}
		}
		else if (keyId == "Settings_ScreenShake")
		{
			barValue = SoftGet("Settings_ScreenShake", 9);
			if (SoftGet("Settings_ScreenShake", 1337) == 1337)
			{
				SaveLoad.SetInt("Settings_ScreenShake", 9);
			}
		}
		else if (keyId == "Settings_Interface")
		{
			switchTextValue = SoftGet("Settings_Interface", 0);
			if (SoftGet("Settings_Interface", 1337) == 1337)
			{
				SaveLoad.SetInt("Settings_Interface", 0);
			}
		}
		else if (keyId == "Settings_Vibration")
		{
			barValue = SoftGet("Settings_Vibration", 1);
			// A stored 1 turns vibration on; any other value turns it off.
			if (barValue == 1)
			{
				switchEnabledValue = true;
			}
			else
			{
				switchEnabledValue = false;
			}
			if (SoftGet("Settings_Vibration", 1337) == 1337)
			{
				SaveLoad.SetInt("Settings_Vibration", 1);
			}
		}
		else if (keyId == "Settings_InvertCam")
		{
			switchTextValue = SoftGet("Settings_InvertCam", 0);
			// The mapping is inverted here: a stored 0 sets switchEnabledValue to true.
			if (switchTextValue == 0)
			{
				switchEnabledValue = true;
			}
			else
			{
				switchEnabledValue = false;
			}
			if (SoftGet("Settings_InvertCam", 1337) == 1337)
			{
				SaveLoad.SetInt("Settings_InvertCam", 0);
			}
		}
		else if (keyId == "Settings_CamRotation_Speed")
		{
			barValue = SoftGet("Settings_CamRotation_Speed", 4);
			if (SoftGet("Settings_ScreenShake", 1337) == 1337)
			{
				SaveLoad.SetInt("Settings_CamRotation_Speed", 5);
			}
		}
		else if (keyId == "Settings_CamZoom_Speed")
		{
			barValue = SoftGet("Settings_CamZoom_Speed", 5);
			if (SoftGet("Settings_CamZoom_Speed", 1337) == 1337)
			{
				SaveLoad.SetInt("Settings_CamZoom_Speed", 5);
			}
		}
		else if (keyId == "Settings_Cam_Mode")
		{
			switchTextValue = SoftGet("Settings_Cam_Mode", 0);
			if (SoftGet("Settings_Cam_Mode", 1337) == 1337)
			{
				SaveLoad.SetInt("Settings_Cam_Mode", 0);
			}
		}
		else if (keyId == "Resolution")
		{
			// Counts the entries of settingScreen.screenResolutions, from index 1 on, whose width
			// and height both fit within the last entry of Screen.resolutions; the list is only
			// used for its Count.
			Resolution[] array = Screen.resolutions;
			Resolution resolution = array[array.Length - 1];
			List<Vector2> list = new List<Vector2>();
			for (int i = 1; i < settingScreen.screenResolutions.Length; i++)
			{
				if (settingScreen.screenResolutions[i].x <= (float)resolution.width && settingScreen.screenResolutions[i].y <= (float)resolution.height)
				{
					list.Add(new Vector2(settingScreen.screenResolutions[i].x, settingScreen.screenResolutions[i].y));
				}
			}
			int num = list.Count;
			// That count is both the default and the upper clamp: with entries 1 to 3 fitting, num
			// is 3, a stored 7 becomes 3 and a stored -1 becomes 0.
			switchTextValue = Mathf.Clamp(SoftGet("Resolution", num), 0, num);
			if (SoftGet("Resolution", 1337) == 1337)
			{
				SaveLoad.SetInt("Resolution", num);
			}
		}
		else if (keyId == "FullScreen")
		{
			switchTextValue = SoftGet("FullScreen", 1);
			if (switchTextValue == 1)
			{
				switchEnabledValue = true;
			}
			else
			{
				switchEnabledValue = false;
			}
			if (SoftGet("FullScreen", 1337) == 1337)
			{
				SaveLoad.SetInt("FullScreen", 1);
			}
		}
		else if (keyId == "ShadowQuality")
		{
			switchTextValue = SoftGet("ShadowQuality", 2);
			if (SoftGet("ShadowQuality", 1337) == 1337)
			{
				SaveLoad.SetInt("ShadowQuality", 2);
			}
		}
		else if (keyId == "SSAO")
		{
			switchTextValue = SoftGet("SSAO", 1);
			if (switchTextValue == 1)
			{
				switchEnabledValue = true;
			}
			else
			{
				switchEnabledValue = false;
			}
			if (SoftGet("SSAO", 1337) == 1337)
			{
				SaveLoad.SetInt("SSAO", 1);
			}
		}
		else if (keyId == "AntiAliasing")
		{
			switchTextValue = SoftGet("AntiAliasing", 1);
			if (switchTextValue == 1)
			{
				switchEnabledValue = true;
			}
			else
			{
				switchEnabledValue = false;
			}
			if (SoftGet("AntiAliasing", 1337) == 1337)
			{
				SaveLoad.SetInt("AntiAliasing", 1);
			}
		}
		else if (keyId == "Bloom")
		{
			switchTextValue = SoftGet("Bloom", 1);
			if (switchTextValue == 1)
			{
				switchEnabledValue = true;
			}
			else
			{
				switchEnabledValue = false;
			}
			if (SoftGet("Bloom", 1337) == 1337)
			{
				SaveLoad.SetInt("Bloom", 1);
			}
		}
		else if (keyId == "Vsync")
		{
			switchTextValue = SoftGet("Vsync", 0);
			// Unlike the other toggles, Vsync defaults to 0, so it starts off.
			if (switchTextValue == 1)
			{
				switchEnabledValue = true;
			}
			else
			{
				switchEnabledValue = false;
			}
			if (SoftGet("Vsync", 1337) == 1337)
			{
				SaveLoad.SetInt("Vsync", 0);
			}
		}
		else if (type == SettingScreen.SettingType.Input)
		{
			// Bindings are stored as the KeyCode's integer; a stored 0 (KeyCode.None, also the
			// fallback when absent) keeps the inspector's keyCode, and the result is registered in
			// gameInputs under keyId.
			KeyCode value = (KeyCode)SoftGet(keyId, 0);
			if (value != KeyCode.None)
			{
				keyCode = value;
			}
			ControllerInterface.Instance.gameInputs[keyId] = keyCode;
		}
		// SaveSettings runs here and again inside RefreshSetting, so loading also writes the value
		// back and applies it to the game.
		SaveSettings();
		RefreshSetting();
	}

	/// <summary>
	/// Persists the current value under keyId and applies it at once; AnarCam.instance and
	/// PlayerController.instance are only touched when they exist, while the camera effect branches
	/// expect settingScreen.currentCamera to carry the component.
	/// </summary>
	public void SaveSettings()
	{
		if (keyId == "Settings_MusicVol")
		{
			SoftSave("Settings_MusicVol", barValue);
			Sound.Manager.UpdateSoundVolume();
		}
		else if (keyId == "Settings_GameVol")
		{
			SoftSave("Settings_GameVol", barValue);
			Sound.Manager.UpdateSoundVolume();
		}
		else if (keyId == "Settings_ScreenShake")
		{
			SoftSave("Settings_ScreenShake", barValue);
			if ((bool)AnarCam.instance)
			{
				AnarCam.instance.settingsShakeFactor = barValue;
			}
		}
		else if (keyId == "Settings_Interface")
		{
			SoftSave("Settings_Interface", switchTextValue);
			if ((bool)AnarCam.instance)
			{
				AnarCam.instance.InterfacePresenceSettings = switchTextValue;
			}
		}
		else if (keyId == "Settings_Vibration")
		{
			// Vibration is saved from switchEnabledValue, not from barValue.
			int num = 1;
			if (!switchEnabledValue)
			{
				num = 0;
			}
			SoftSave("Settings_Vibration", num);
		}
		else if (keyId == "Settings_InvertCam")
		{
			int num2 = 1;
			// Index 0 saves 0 and sets invertXAxis to 1; any other index saves 1 and sets it to
			// -1.
			if (switchTextValue == 0)
			{
				num2 = 0;
				if ((bool)AnarCam.instance)
				{
					AnarCam.instance.invertXAxis = 1f;
				}
			}
			else if ((bool)AnarCam.instance)
			{
				AnarCam.instance.invertXAxis = -1f;
			}
			SoftSave("Settings_InvertCam", num2);
		}
		else if (keyId == "Settings_CamRotation_Speed")
		{
			SoftSave("Settings_CamRotation_Speed", barValue);
			if ((bool)PlayerController.instance)
			{
				// Maps a bar step to a factor of (step + 1) / 10: step 9 gives 1.0, step 4 gives
				// 0.5, step 0 gives 0.1.
				PlayerController.instance.camRotationSpeedFactor = (float)(barValue + 1) / 10f;
			}
		}
		else if (keyId == "Settings_CamZoom_Speed")
		{
			SoftSave("Settings_CamZoom_Speed", barValue);
			if ((bool)PlayerController.instance)
			{
				PlayerController.instance.camZoomSpeedFactor = (float)(barValue + 1) / 10f;
			}
		}
		else if (keyId == "Settings_Cam_Mode")
		{
			SoftSave("Settings_Cam_Mode", switchTextValue);
			if ((bool)PlayerController.instance)
			{
				if (switchTextValue == 0)
				{
					PlayerController.instance.MouseCamMode = false;
				}
				else
				{
					PlayerController.instance.MouseCamMode = true;
				}
			}
		}
		else if (keyId == "Resolution")
		{
			SoftSave(keyId, switchTextValue);
			// switchTextValue indexes screenResolutions directly, and the current fullscreen flag
			// is kept.
			Screen.SetResolution((int)settingScreen.screenResolutions[switchTextValue].x, (int)settingScreen.screenResolutions[switchTextValue].y, Screen.fullScreen);
		}
		else if (keyId == "FullScreen")
		{
			int num3 = 0;
			if (switchEnabledValue)
			{
				num3 = 1;
			}
			SoftSave(keyId, num3);
			if (num3 == 0)
			{
				Screen.fullScreen = false;
			}
			else
			{
				Screen.fullScreen = true;
			}
		}
		else if (keyId == "ShadowQuality")
		{
			int num4 = switchTextValue;
			SoftSave(keyId, num4);
			// SetQualityLevel can replace vSyncCount with the level's own value, so it is saved
			// first and restored; switch index 0 maps to quality level 2, index 1 to level 3, and
			// so on.
			int vSyncCount = QualitySettings.vSyncCount;
			QualitySettings.SetQualityLevel(num4 + 2);
			QualitySettings.vSyncCount = vSyncCount;
		}
		else if (keyId == "SSAO")
		{
			int num5 = 0;
			if (switchEnabledValue)
			{
				num5 = 1;
			}
			SoftSave(keyId, num5);
			if (num5 == 0)
			{
				// inGameMode picks which SSAO component on the current camera is toggled: SESSAO
				// in game, SSAOEffect otherwise.
				if (settingScreen.inGameMode)
				{
					settingScreen.currentCamera.GetComponent<SESSAO>().enabled = false;
				}
				else
				{
					settingScreen.currentCamera.GetComponent<SSAOEffect>().enabled = false;
				}
			}
			else if (settingScreen.inGameMode)
			{
				settingScreen.currentCamera.GetComponent<SESSAO>().enabled = true;
			}
			else
			{
				settingScreen.currentCamera.GetComponent<SSAOEffect>().enabled = true;
			}
		}
		else if (keyId == "AntiAliasing")
		{
			int num6 = 0;
			if (switchEnabledValue)
			{
				num6 = 1;
			}
			SoftSave(keyId, num6);
			if (num6 == 0)
			{
				settingScreen.currentCamera.GetComponent<AntialiasingAsPostEffect>().enabled = false;
			}
			else
			{
				settingScreen.currentCamera.GetComponent<AntialiasingAsPostEffect>().enabled = true;
			}
		}
		else if (keyId == "Bloom")
		{
			int num7 = 0;
			if (switchEnabledValue)
			{
				num7 = 1;
			}
			SoftSave(keyId, num7);
			if (num7 == 0)
			{
				settingScreen.currentCamera.GetComponent<Bloom>().enabled = false;
			}
			else
			{
				settingScreen.currentCamera.GetComponent<Bloom>().enabled = true;
			}
		}
		else if (keyId == "Vsync")
		{
			int num8 = 0;
			if (switchEnabledValue)
			{
				num8 = 1;
			}
			SoftSave(keyId, num8);
			if (num8 == 0)
			{
				QualitySettings.vSyncCount = 0;
			}
			else
			{
				QualitySettings.vSyncCount = 1;
			}
		}
		else if (keyId == "Gamma")
		{
			// Gamma is stored as the integer of keyCode.
			SoftSave(keyId, (int)keyCode);
		}
		else if (type == SettingScreen.SettingType.Input)
		{
			SoftSave(keyId, (int)keyCode);
			ControllerInterface.Instance.gameInputs[keyId] = keyCode;
		}
	}

	/// <summary>
	/// Applies the value through SaveSettings, then updates the widget for type.
	/// </summary>
	public void RefreshSetting()
	{
		SaveSettings();
		switch (type)
		{
		case SettingScreen.SettingType.Bar:
		{
			int num2 = 0;
			foreach (Image batone in batons)
			{
				// Batons at positions 0..barValue are drawn opaque and the rest at 30% alpha, so
				// barValue 4 lights the first five.
				if (num2 <= barValue)
				{
					batone.color = new Color(batone.color.r, batone.color.g, batone.color.b, 1f);
				}
				else
				{
					batone.color = new Color(batone.color.r, batone.color.g, batone.color.b, 0.3f);
				}
				num2++;
			}
			break;
		}
		case SettingScreen.SettingType.SwitchText:
			switchText.text = switches[switchTextValue];
			// Resolution labels stay as written; other labels go through Glossary.GetWithFont.
			if (keyId != "Resolution")
			{
				Glossary.GetWithFont(switches[switchTextValue], switchText, Glossary.GlossaryEntry.Any);
			}
			// Arrows show which way the value can still move: only " >" at index 0, only "< " at
			// the last index, both in between; a single-entry list shows " >".
			if (switchTextValue == 0)
			{
				switchText.text += " >";
			}
			else if (switchTextValue >= switches.Length - 1)
			{
				switchText.text = "< " + switchText.text;
			}
			else
			{
				switchText.text = "< " + switchText.text + " >";
			}
			break;
		case SettingScreen.SettingType.SwitchEnabled:
			if (switchEnabledValue)
			{
				imageCheck.sprite = settingScreen.optionsChecked;
			}
			else
			{
				imageCheck.sprite = settingScreen.optionsUnchecked;
			}
			break;
		case SettingScreen.SettingType.Input:
			switchText.text = keyCode.ToString();
			break;
		}
	}

	/// <summary>
	/// Writes to SaveLoad when savedOnCloud is set, otherwise to PlayerPrefs; SoftGet reads from
	/// the same store with the same test.
	/// </summary>
	public void SoftSave(string saveName, int saveValue)
	{
		if (savedOnCloud)
		{
			SaveLoad.SetInt(saveName, saveValue);
		}
		else
		{
			PlayerPrefs.SetInt(saveName, saveValue);
		}
	}

	public int SoftGet(string saveName, int defaultValue)
	{
		if (savedOnCloud)
		{
			return SaveLoad.GetInt(saveName, defaultValue);
		}
		return PlayerPrefs.GetInt(saveName, defaultValue);
	}
}
