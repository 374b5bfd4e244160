/*
 * Turns an intact barrier into loose debris when a laser hits it. Start disables its Props and
 * hides both destroyed bases, and Break, called from LaserDevice.LaserEffect, shakes the camera,
 * plays effects, frees the rigidbody and swaps in the destroyed bases.
 */
using UnityEngine;

public class LaserBar : MonoBehaviour {

	Rigidbody rigidBar;
	NavMeshObstacle barObstacle;
	public ParticleSystem barPart;
	Props barProp;
	CapsuleCollider capsCollider;
	public GameObject cutBase;
	public GameObject cutBaseDestroyed;
	public GameObject cutBaseDestroyedTwo;

	// Use this for initialization
	void Start () {
		rigidBar = GetComponent<Rigidbody>();
		barObstacle = GetComponent<NavMeshObstacle>();
		barProp = GetComponent<Props>();
		capsCollider = GetComponent<CapsuleCollider>();
		barProp.enabled = false;
		cutBaseDestroyed.SetActive(false);
		cutBaseDestroyedTwo.SetActive(false);
	}

	public void Break(){
		AnarCam.instance.Shake (0.5f, 0.8f);
		barPart.Play ();
		Sound.Manager.HeavyGlassBreak.Play (Random.Range (1.5f, 3f), 0.75f);
		capsCollider.height = 2f;
		rigidBar.isKinematic = false;
		barObstacle.enabled = false;
		barProp.enabled = true;
		barProp.thrown = true;
		cutBase.SetActive (false);
		cutBaseDestroyed.SetActive (true);
		cutBaseDestroyedTwo.SetActive (true);
		// Only this component is removed, so a later beam hit finds no LaserBar and goes to the
		// Props branch.
		Destroy (this);
	}
}
