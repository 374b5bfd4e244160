using UnityEngine;

public class SpriteGamepadOnly : MonoBehaviour {

    private SpriteRenderer SprHide;
    private ControllerInterface.ControllerType ControlType;
    private bool VisibilityApplied;
    public bool ForPCOnly;

	void Start () {
        SprHide = GetComponent<SpriteRenderer>();	
	}
	
	void Update () {
        // Visibility is applied on the first frame, then changes only when the input type changes, not every frame.
        if (!VisibilityApplied || ControllerInterface.Instance.controllerType != ControlType)
        {
            VisibilityApplied = true;
            ControlType = ControllerInterface.Instance.controllerType;
            // Normally shown only for gamepad; ForPCOnly inverts this to every other input type.
            SprHide.enabled = !ForPCOnly ? ControlType == ControllerInterface.ControllerType.GamePad : ControlType != ControllerInterface.ControllerType.GamePad;
        }
	}
}
