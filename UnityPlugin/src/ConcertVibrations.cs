/*
 * Shakes an object in repeated bursts. After timeDelay seconds at rest, it jumps to a random point
 * within vibrationFactor of its start every timeMicroVibrations seconds. After timeVibrations more
 * seconds it snaps back and the cycle starts again.
 */
using UnityEngine;

public class ConcertVibrations : MonoBehaviour {

	private float actTimeDelay;

	public float vibrationFactor = 0.2f;
	public float timeDelay = 0.5f;


	private float actTimeVibrations;
	public float timeVibrations = 0.2f;

	private float actTimeMicroVibrations;
	public float timeMicroVibrations = 0.01f;
	private Vector3 basePosition;
	// Use this for initialization
	void Start () {
		// The world position is captured once, and every jitter and reset is measured from it.
		basePosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		actTimeDelay += Time.deltaTime;
		if(actTimeDelay>timeDelay){
			actTimeMicroVibrations += Time.deltaTime;
			if(actTimeMicroVibrations>timeMicroVibrations){
				transform.position = basePosition + Random.insideUnitSphere * vibrationFactor ;
				actTimeMicroVibrations = 0;
			}
			actTimeVibrations += Time.deltaTime;
			if(actTimeVibrations > timeVibrations){
				actTimeMicroVibrations = 0;
				actTimeVibrations = 0;
				actTimeDelay = 0;
				transform.position = basePosition;
			}
		}

	}
}
