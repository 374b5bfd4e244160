/*
 * Scrolls this object vertically from heightstart to heightend, then returns to the menu.
 */
using UnityEngine;

public class FakeCredits : MonoBehaviour {

	private float progress = 0f;
	public float heightstart;
	public float heightend;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = Vector3.up * Mathf.Lerp (heightstart, heightend, progress);
		if (FadeTransitionScript.Instance == null && progress < 1f) {
			// Advances only while FadeTransitionScript.Instance is null and covers the range in
			// three seconds; reaching 1 starts the MenuFinal transition exactly once.
			progress = Mathf.Min(1f, progress + Time.deltaTime / 3f);
			if (progress == 1f) {
				MainMenu.MenuComeBackScreen = MainMenu.MenuScreen.IntroTitle;
				FadeTransitionScript.ToUse.PlayTransition("MenuFinal", false);
			}
		}
	}
}
