/*
 * Moves a decorative camera head. Every 1 to 3 seconds it turns toward a random yaw within 40
 * degrees of its rest rotation. When the rioters' mean point is within 10 units and 35 degrees of
 * its starting forward, it tracks that point instead.
 */
using UnityEngine;

public class CamDeco : MonoBehaviour {
	private Quaternion OriginalRot;
	private Quaternion TargetRot;
	private Transform lookPoint;
	private Vector3 lookForw;
	private bool SeeCrowd;
	private float AlarmSwitch = 1f;

	void Start(){
		// The head is the first child of the first child, and its world forward at start stays the
		// fixed axis of the 35 degree cone.
		lookPoint = transform.GetChild(0).GetChild(0);
		lookForw = lookPoint.forward;
		OriginalRot = lookPoint.localRotation;
		TargetRot = OriginalRot;
	}

	void Update () {
		if(AlarmSwitch > 0){
			AlarmSwitch = Mathf.Max(0, AlarmSwitch - Time.deltaTime);
		}else{
			AlarmSwitch = Random.Range(1f, 3f);
			TargetRot = Quaternion.Euler(Vector3.up * Random.Range(-40f, 40f)) * OriginalRot;
		}
		if(!SeeCrowd){
			if(Vector3.Distance(PlayerController.meanPointRioters, lookPoint.position) < 10 && Vector3.Angle(lookForw, PlayerController.meanPointRioters - lookPoint.position) < 35){
				SeeCrowd = true;
			}
		}else if(Vector3.Distance(PlayerController.meanPointRioters, lookPoint.position) > 10){
			SeeCrowd = false;
		}
		if(SeeCrowd){
			lookPoint.rotation = Quaternion.Lerp(lookPoint.rotation, Quaternion.LookRotation(PlayerController.meanPointRioters - lookPoint.position, Vector3.up), Time.deltaTime * 4);
		}else{
			lookPoint.localRotation = Quaternion.Lerp(lookPoint.localRotation, TargetRot, Time.deltaTime * 4);
		}
	}
}
