/*
 * Spins the rotator about its own forward axis at RotateSpeed degrees per second. Each capsule
 * sways up to 10 degrees around a pitch of -90, phase-shifted by its index.
 */
using UnityEngine;

public class BigWheelRotate : MonoBehaviour {
	public Transform Wheel;
	public Transform WheelRotator;
	public Transform[] WheelCapsules;
	public float RotateSpeed = 10;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		WheelRotator.RotateAround (WheelRotator.position, WheelRotator.forward, Time.deltaTime * RotateSpeed);

		// Converts the rotator's local z angle from degrees to radians for Sin.
		float offsetAngle = WheelRotator.localRotation.eulerAngles.z / 360 * 2 * Mathf.PI;
		for (int i = 0; i < WheelCapsules.Length; i++) {
			WheelCapsules[i].rotation = Quaternion.Euler(new Vector3(-90+Mathf.Sin(offsetAngle + (float)i)*10, 90, 0));
		}
	}
    

}
