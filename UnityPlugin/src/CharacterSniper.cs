/*
 * Sniper cop that stays aimed at a detached laser point and draws the beam between them. It can
 * stand on a ladder and dies when that ladder tilts. Dead turns it into a physics body, and
 * landing on terrain afterwards plays the death pose.
 */
using UnityEngine;

public class CharacterSniper : MonoBehaviour {

	public GameObject laserPoint;
	[HideInInspector]public LaserPoint laserPointComponent;
	public LineRenderer lineRenderer;
	Material laserOnMaterial;
	public Material laserOffMaterial;
	[HideInInspector]public Animator animator;
	public GameObject laserOrigin;
	private Transform myAidLadder;

	public bool alive = true;

	private Rigidbody myBody;

	void Awake(){
		lineRenderer.useWorldSpace=true;
		lineRenderer.shadowCastingMode=UnityEngine.Rendering.ShadowCastingMode.Off;
		// A collider named "top" within 0.5 units marks the ladder this sniper stands on. Its own
		// collider stays off until Dead turns it back on.
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, 0.5f);
		
		for (int j = 0; j < hitColliders.Length; j++)
		{
			if (hitColliders[j].name == "top")
			{
				myAidLadder = hitColliders[j].transform;
				GetComponent<Collider> ().enabled = false;
				break;
			}
		}
	}

	void Start () {

		myBody = GetComponent<Rigidbody> ();

		animator = transform.FindChild("Graph").GetComponent<Animator>();
		animator.SetFloat ("armedBlend", 1);
		animator.SetBool ("aiming", true);
		laserPoint=transform.FindChild("Cop_Sniper_Laser").gameObject;
		// Unparents the laser point so it moves independently of the sniper.
		laserPoint.transform.parent=null;
		laserPointComponent=laserPoint.GetComponent<LaserPoint>();
		laserPointComponent.sniper=gameObject;
		laserPoint.GetComponent<LaserPoint>().sniper=gameObject;
		laserOnMaterial=lineRenderer.material;

		// Casts 5 units down from 2 units above the feet. The sniper joins the hit building
		// level's parent, so it moves with that building.
		var hits=Physics.RaycastAll(transform.position+new Vector3(0,2,0),-Vector3.up,5);
		foreach(var hit in hits)
		{
			if(hit.transform.GetComponent<BuildingLevel>())
			{
				transform.parent=hit.transform.parent;
				break;
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (alive) {
			lineRenderer.SetPosition (0, laserOrigin.transform.position);
			lineRenderer.SetPosition (1, laserPoint.transform.position);
			Vector3 adjustedPoint = new Vector3 (laserPoint.transform.position.x, transform.position.y, laserPoint.transform.position.z);
			transform.LookAt (adjustedPoint);
			// After LookAt, a -90° turn about Y makes the local right axis, not forward, point at
			// the laser point.
			transform.Rotate (0, -90, 0);
			if (laserPointComponent.attackTarget) {
				// The beam shows the "on" material only while the laser point has an attack
				// target.
				lineRenderer.material = laserOnMaterial;
			} else {
				lineRenderer.material = laserOffMaterial;
			}
			if (!lineRenderer.enabled) {
				lineRenderer.enabled = true;
			}
			if (myAidLadder != null) {
				// Any non-zero local rotation of the ladder, such as when it is knocked over,
				// kills the sniper.
				if (myAidLadder.localRotation.eulerAngles != Vector3.zero) {
					Dead ();
				}
			}
		}
	}

	private void OnCollisionEnter(Collision OtherCollider){
		// Once dead, touching terrain freezes the body, makes its collider a trigger and stands it
		// upright for the death animation.
		if(!alive && OtherCollider.transform.tag=="Terrain"){
			animator.SetBool("aiming",false);
			animator.SetBool("dead",true);
			myBody.isKinematic=true;
			GetComponent<Collider>().isTrigger=true;
			transform.rotation=Quaternion.identity;
		}
	}

	public void Dead(){
		GetComponent<Collider>().enabled=true;
		alive = false;
		Destroy (laserPoint);
		myBody.isKinematic = false;
		// Pushes the body along its facing (right) direction and upward.
		myBody.AddForce (transform.right/2+transform.up,ForceMode.Impulse);
		lineRenderer.enabled = false;
		if (PlayerController.instance.CarryBuilding) {
			// While a building is carried, the body gets extra velocity: 12 units up and up to ±16
			// on x and z.
			myBody.velocity += (Vector3.up * 3f + new Vector3(Random.Range(-4f,4f),0,Random.Range(-4f,4f))) * 4;
		}
	}
	public void Kill(){
		Destroy (gameObject);
	}
}
