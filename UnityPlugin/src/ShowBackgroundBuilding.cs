using UnityEngine;

public class ShowBackgroundBuilding : MonoBehaviour
{
	// Update is called once per frame
	void Update ()
	{
		// Forces the renderer back on every frame, so anything that disables it is undone on the
		// next frame.
		if (!GetComponent<Renderer>().enabled) {
			GetComponent<Renderer>().enabled = true;
		}
	}
}
