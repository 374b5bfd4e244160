/*
 * Starts the escort when an active, living rioter enters this trigger. The rioter's life is set to
 * 999999, it is removed from the active rioters, disabled and parented here. Over two seconds
 * Update pulls it onto the saddle, then lets the cart move.
 */
using UnityEngine;

public class ProtectPointSaddle : MonoBehaviour {
	private ProtectPoint protectPoint;
	
	private CuteRioter cuteRioter;
	
	private float actTimeMoveToSaddle;
	private float timeMoveToSaddle = 2f;
	
	// Use this for initialization
	void Start () {
		protectPoint = GetComponentInParent<ProtectPoint>();
	}
	
	// Update is called once per frame
	void Update () {
		// Lerping from the current pose with a growing factor closes in quickly; at 2 s the factor
		// reaches 1 and snaps exactly onto the saddle.
		if(actTimeMoveToSaddle < timeMoveToSaddle && protectPoint.hasStarted){
			actTimeMoveToSaddle += Time.deltaTime;
			cuteRioter.transform.position = Vector3.Lerp(cuteRioter.transform.position, transform.position, actTimeMoveToSaddle / timeMoveToSaddle);
			cuteRioter.transform.rotation = Quaternion.Lerp(cuteRioter.transform.rotation, transform.rotation, actTimeMoveToSaddle / timeMoveToSaddle);
			
			if(actTimeMoveToSaddle >= timeMoveToSaddle){
				protectPoint.canMove = true;
			}
		}
	}
	
	// collider.OnTriggerEnter
	public void OnTriggerEnter(Collider other){
		// Runs only before the start; an inactive or dead rioter is discarded, so a later one can
		// still trigger it.
		if(!protectPoint.hasStarted && other.GetComponent<CuteRioter>()){
			cuteRioter = other.GetComponent<CuteRioter>();
			
			if(cuteRioter.characterActive && cuteRioter.alive){
				protectPoint.hasStarted = true;
				
				cuteRioter.life = 999999;
				cuteRioter.lifeMax = 999999;
				cuteRioter.ThrowProps(new Vector3(0, 1, 0), 0);
				
				PlayerController.riotersActive.Remove(cuteRioter);
				
				cuteRioter.animator.SetTrigger("pedalTrigger");
				cuteRioter.navMeshAgent.enabled = false;
				cuteRioter.enabled = false;
				Sound.Manager.RioterWihi.Play();
			cuteRioter.transform.parent = this.transform;
			}
			else{
				cuteRioter = null;
			}
		}
	}
}
