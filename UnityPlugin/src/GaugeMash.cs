/*
 * Shows the button renderers only while the active controller type is GamePad. Renderers are
 * updated only on frames where that type changes.
 */
using UnityEngine;

public class GaugeMash : MonoBehaviour {
	public Renderer[] ButtonRenderers;
	public ControllerInterface.ControllerType ControlType;
	
	void Update () {
		if (ControlType != ControllerInterface.Instance.controllerType)
		{
			ControlType = ControllerInterface.Instance.controllerType; 
			foreach (Renderer R in ButtonRenderers)
			{
				R.enabled = ControlType == ControllerInterface.ControllerType.GamePad; 
			}
		}
	}
}
