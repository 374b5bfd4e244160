/*
 * Counts Update calls since the component started and draws the count in a labelled box near the
 * screen's bottom-right corner, narrowed by a 5% safe zone.
 */
using UnityEngine;

public class FrameCounter : MonoBehaviour {

	public static int	fontSize = 24;

	private int			frameCount = 0;
	private int			safeZone = 0;

	// Use this for initialization
	void Start ()
	{
		// Computed once; on a 1920-wide screen this gives 96, so the box is 104 pixels wide.
		safeZone = (int)(Screen.width *0.05f);
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Increment the frame counter
		++frameCount;
	}

	void OnGUI()
	{
		// Display
		GUIStyle	style = GUI.skin.GetStyle("Label");
		style.fontSize = fontSize;
		style.alignment = TextAnchor.LowerLeft;
		style.wordWrap = false;

		GUIStyle	styleBox = GUI.skin.GetStyle("Box");
		styleBox.alignment = TextAnchor.UpperRight;

		float	height = style.lineHeight + 16;
		// The left edge stays 200 pixels from the right screen edge, while the safe zone trims the
		// width.
		Rect	rec = new Rect(Screen.width -200, Screen.height -100, 200 - safeZone, height);
		GUI.Box(rec, "frame", styleBox);
		GUI.Label(rec, frameCount.ToString());
	}
}
