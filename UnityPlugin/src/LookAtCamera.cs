using UnityEngine;

/// <summary>
/// Turns to face the camera on the horizontal plane only, for the first timeLookAt seconds, then
/// stays still.
/// </summary>
public class LookAtCamera : MonoBehaviour
{
	public Transform target;
	
	public float actTimeLookAt;
	public float timeLookAt = 5;

	// Use this for initialization
	void Start ()
	{
		target = Camera.main.transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (actTimeLookAt < timeLookAt) {
			actTimeLookAt += Time.deltaTime;
			// Keeping our own y avoids tilting up or down toward the camera.
			transform.LookAt (new Vector3 (target.position.x, transform.position.y, target.position.z));
		}
	}
}
