/*
 * A click steps the setting screen's text switch back through SwitchTextPrevious.
 */
using UnityEngine;

public class SettingScreenOptionSwitch : MonoBehaviour
{
	public SettingScreen settingScreen;

	private void OnMouseDown()
	{
		DoAction();
	}

	public void DoAction()
	{
		settingScreen.SwitchTextPrevious();
	}
}
