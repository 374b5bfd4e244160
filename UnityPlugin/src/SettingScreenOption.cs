/*
 * Forwards mouse input on a menu option's collider to the SettingScreen. Classic options highlight
 * on hover and press on click. Bar options set the bar to their own barValue on click, on drag, or
 * on hover with the left button held.
 */
using UnityEngine;

public class SettingScreenOption : MonoBehaviour
{
	public enum SettingType
	{
		Classic,
		Bar
	}

	public SettingScreen settingScreen;

	public int optionId;

	public int barValue;

	private Vector3 mousePos;

	public SettingType settingType;

	private void OnMouseOver()
	{
		// Hover only counts when the pointer has moved since the last handled call and the
		// controller type is Keyboard.
		if (!(mousePos != Input.mousePosition) || ControllerInterface.Instance.controllerType != ControllerInterface.ControllerType.Keyboard)
		{
			return;
		}
		if (settingType == SettingType.Classic)
		{
			settingScreen.SwitchOption(optionId, false);
		}
		if (settingType == SettingType.Bar && Input.GetMouseButton(0))
		{
			DoAction();
		}
		mousePos = Input.mousePosition;
	}

	private void OnMouseDown()
	{
		DoAction();
	}

	private void OnMouseDrag()
	{
		DoAction();
	}

	public void DoAction()
	{
		if (settingType == SettingType.Classic)
		{
			settingScreen.simulatePress = true;
		}
		else if (settingType == SettingType.Bar)
		{
			settingScreen.SetBar(barValue);
		}
	}
}
