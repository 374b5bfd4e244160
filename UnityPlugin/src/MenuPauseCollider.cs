/*
 * Moves up to the grandparent, raised 20 units. While the keyboard is the active controller,
 * hovering the collider selects its pause option.
 */
using UnityEngine;

public class MenuPauseCollider : MonoBehaviour {
	public int Option; 

	void Awake ()
	{
		transform.parent = transform.parent.parent; 
		transform.localPosition += Vector3.up * 20f;
	}

	void OnMouseOver ()
	{
		if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
		{
			ManagerGame.instance.ChangePauseOption (Option); 
		}
	}
}
