using UnityEngine;

public class LightFlicker : MonoBehaviour {

	public float LightMin;
	public float Lightmax;
	private Light mylight;

	// Use this for initialization
	void Start () {
		mylight = GetComponent<Light> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Picks a new random intensity every frame, so the flicker rate follows the frame rate.
		mylight.intensity = Random.Range (LightMin, Lightmax);
	}
}
