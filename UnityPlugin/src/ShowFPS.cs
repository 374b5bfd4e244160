/*
 * Shows frames per second near the top right, as the inverse of the smoothed frame time truncated
 * to an integer.
 */
using UnityEngine;

public class ShowFPS : MonoBehaviour {

	void OnGUI () {
        GUI.TextArea(new Rect(7 * Screen.width / 9, 1 * Screen.height / 9, 200f, 20f), "FPS : " + ((int)(1/Time.smoothDeltaTime)).ToString());
	}
}
