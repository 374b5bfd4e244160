using UnityEngine;

/// <summary>
/// Swings its object back and forth around its starting rotation, up to 30 degrees either way
/// about its up axis, at speed radians of the swing per second.
/// </summary>
public class Oscillation : MonoBehaviour {

	public float speed = 1;

	Quaternion startRotation;
	float phase;

	void Start () {
		startRotation = transform.localRotation;
	}

	void Update () {
		// The phase accumulates, so a change of speed does not make the swing jump.
		phase += Time.deltaTime * speed;
		transform.localRotation = startRotation * Quaternion.Euler(0, 30f * Mathf.Sin(phase), 0);
	}
}
