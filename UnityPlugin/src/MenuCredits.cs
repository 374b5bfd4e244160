using UnityEngine;

/// <summary>
/// The main menu's credits roll: PlayCredits scrolls it up from its starting place, StopCredits
/// stops it and puts it back.
/// </summary>
public class MenuCredits : MonoBehaviour {

	bool playing;
	Vector3 startPosition;

	void Awake () {
		startPosition = transform.localPosition;
	}

	void Update () {
		if (playing) {
			transform.localPosition += Vector3.up * Time.deltaTime * 0.5f;
		}
	}

	public void PlayCredits () {
		transform.localPosition = startPosition;
		playing = true;
	}

	public void StopCredits () {
		playing = false;
		transform.localPosition = startPosition;
	}
}
