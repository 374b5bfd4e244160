/*
 * Detaches from its parent at start and catches props that enter its trigger while they are being
 * carried. In sticky mode, caught props are tied to the shield's rigidbody by spring joints until
 * Bump pushes them outward; otherwise their velocity is reversed. Update runs timers for a delayed
 * bump once the sticky limit is reached, an automatic bump while props are attached, and a delayed
 * clearing of the list after release. It also plays the scale and color feedback curves.
 * ShowShield and HideShield switch the renderers and run coroutines that fade the material's
 * "_appear" value, and hiding with destroy also removes the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PropsShield : MonoBehaviour {

	CuteCopShield myCuteCop;
	Rigidbody myRigidbody;
	SpringJoint mySpringjoint;

	public ParticleSystem partReject;
	public GameObject sphereShieldPlus;
	public float baseScale;
	public AnimationCurve animBumpEject;
	public float actTimeBumpEject;
	public float timeBumpEject = 1;
	public Gradient gradColorFeedback;
	public float actTimeColorFeedback;
	public float timeColorFeedback = 0.5f;

	public MeshRenderer meshSphere;
	private Material matSphere;

	public bool stickyMode;
	public List<Props> stickedProps;

	bool needEjectSticked;
	float actTimeEjectSticked;


	bool needCleanSticked;
	float actTimeClearSticked;

	public float baseRotationSpeed = 5f;

	public int maxSticked = 10;
	public float forceUnstick = 10f;

	float timeEjectSticked = 2;
	float timeClearSticked = 1.5f;

	float actTimeAutoBump;
	float timeAutoBump = 3f;

	void Start () {
		myCuteCop = GetComponentInParent<CuteCopShield> ();
		myRigidbody = GetComponent<Rigidbody> ();
		mySpringjoint = GetComponent<SpringJoint> ();
		// Reading Renderer.material gives this renderer its own material instance, so the color
		// feedback does not tint other objects that share the material.
		matSphere = meshSphere.material;
		// Unparenting lets the rigidbody move under physics instead of following the parent's
		// transform.
		transform.parent = null;



		// Renderers start off to match shieldHidden starting true, so the first caught prop or
		// collapsed building reveals the shield.
		foreach(MeshRenderer mesh in meshesShield)
		{
			mesh.enabled = false;
		}
	}

	void Update () {

		// Set by Bump or ClearObjects: 1.5 s later the attached props are released again without
		// force and the list is emptied.
		if (needCleanSticked) {
			actTimeClearSticked += Time.deltaTime;
			if (actTimeClearSticked > timeClearSticked) {
				actTimeClearSticked = 0;
				needCleanSticked = false;
				ClearObjects ();
				stickedProps.Clear ();
			}
		}

		if (needEjectSticked) {
			
			actTimeEjectSticked += Time.deltaTime;
			if (actTimeEjectSticked > timeEjectSticked) {
				actTimeEjectSticked = 0;
				needEjectSticked = false;
				Bump ();
			}
		}
			
		// Bump resets actTimeBumpEject to 0, so the curve replays; with timeBumpEject 1 and 0.5 s
		// elapsed, the scale is Evaluate(0.5) times baseScale, and it stays at the last value once
		// finished.
		if (actTimeBumpEject < timeBumpEject) {
			actTimeBumpEject += Time.deltaTime;
			float curScale = animBumpEject.Evaluate (actTimeBumpEject / timeBumpEject) * baseScale;
			transform.localScale = new Vector3 (curScale, curScale, curScale);
		} 

		if (actTimeColorFeedback < timeColorFeedback) {
			actTimeColorFeedback += Time.deltaTime;
			matSphere.color = gradColorFeedback.Evaluate (actTimeColorFeedback / timeColorFeedback);
		}



		// Every catch resets actTimeAutoBump, so props are flung 3 s after the most recent catch,
		// not after the first.
		if (stickedProps.Count > 0) {
			actTimeAutoBump += Time.deltaTime;

			if (actTimeAutoBump > timeAutoBump) {
				actTimeAutoBump = 0;
				Bump ();
			}
		}


	}

	void OnTriggerEnter (Collider other) {

		if (other.GetComponent<Props> ()) {
			Props thisProp = other.GetComponent<Props> ();
			// Marking stuckOnShield first means later trigger entries by the same prop are ignored
			// until a release clears the flag.
			if (thisProp.enabled && thisProp.carrier != null && !thisProp.Shield && !thisProp.stuckOnShield) {
				thisProp.stuckOnShield = true;

				if (shieldHidden) {
					ShowShield ();
				}

				// Points from the prop toward the shield; the particles use its negation so they
				// face outward.
				Vector3 dirImpact = (transform.position - thisProp.transform.position).normalized;


				// An impulse of 0.8 along the prop's travel direction, applied at the prop's
				// position, so the shield can also spin.
				myRigidbody.AddForceAtPosition (thisProp.propRigidbody.velocity.normalized * 0.8f, thisProp.transform.position, ForceMode.Impulse);



				myCuteCop.CallAllies (thisProp.carrier);

				thisProp.carrier.GetComponent<CuteRioter> ().ThrowProps (Vector3.up, 0);


				if (!thisProp.explosive) {
					thisProp.ThrownEffect ();
				}

				actTimeColorFeedback = 0;
				actTimeAutoBump = 0;

				if (stickyMode) {
					if (!stickedProps.Contains (thisProp)) {
						stickedProps.Add (thisProp);
						Rigidbody otherRigid = other.GetComponent<Rigidbody> ();
						SpringJoint springPropObj = other.gameObject.AddComponent<SpringJoint> ();
						springPropObj.connectedBody = myRigidbody;
						// The anchor is the prop's center of mass and the connected anchor is the
						// catch point in shield space, so the prop is held where it struck.
						springPropObj.anchor = otherRigid.centerOfMass;
						springPropObj.connectedAnchor = transform.InverseTransformPoint (other.transform.position);
						springPropObj.spring = 100f;
						otherRigid.useGravity = false;
						// Turning off gravity and keeping a tenth of the velocity lets the spring
						// settle the prop instead of whipping it around.
						otherRigid.velocity /= 10;



						// With maxSticked 10, the tenth prop schedules a bump 2 s later.
						if (stickedProps.Count >= maxSticked) {
							needEjectSticked = true; 
						}
					}
				}
				else 
				{
					other.GetComponent<Rigidbody> ().velocity = other.GetComponent<Rigidbody> ().velocity * -1;
				}

				// Places the burst 0.5 units past the prop on the side away from the shield.
				partReject.transform.position = other.transform.position + dirImpact * -0.5f;	
				partReject.transform.forward = dirImpact * -1;
				partReject.Play ();
			}
		} 
		else 
		{			
			BuildingLevel thisBuilding = other.GetComponent<BuildingLevel> ();
			if (thisBuilding != null) {
				if (thisBuilding.collapsed) {
					other.GetComponent<BuildingLevel> ().DestroyLevel (false);
					if (shieldHidden) {
						ShowShield ();
					}
				}
			}
		}
			
	}

	public void HideShield (bool shieldDestroy = true) {

		shieldHidden = true;
		StartCoroutine (AnimShieldHide(shieldDestroy));

	}

	void ShowShield () {

		shieldHidden = false;
		foreach(MeshRenderer mesh in meshesShield)
		{
			mesh.enabled = true;
		}
		StartCoroutine (AnimShieldShow() );
	
	}

	public IEnumerator AnimShieldShow () {


		myCuteCop.animator.SetBool ("psyLoad", true);

		partWave.Play ();

		float actTimeAnim = 0;
		float timeAnim = 0.5f;

		while (actTimeAnim < timeAnim) {
			actTimeAnim += Time.deltaTime;
			shieldMaterial.material.SetFloat ("_appear", animMatSpeed.Evaluate (actTimeAnim / timeAnim));
			yield return null;
		}

		myCuteCop.animator.SetBool ("psyLoad", false);

		// Flings out anything that was caught while the fade-in ran; Detect follows one second
		// later.
		Bump ();

		yield return new WaitForSeconds (1);

		myCuteCop.Detect ();
	}

	public IEnumerator AnimShieldHide (bool shieldDestroy = true) {

		// When destroying, props and the shield's own spring joint are released before the fade,
		// so the shield drifts free while it vanishes.
		if (shieldDestroy) {
			ClearObjects ();
			Destroy (mySpringjoint);
			transform.parent = null;
		}

		float actTimeAnim = 0;
		float timeAnim = 0.5f;

		while (actTimeAnim < timeAnim) {
			actTimeAnim += Time.deltaTime;
			shieldMaterial.material.SetFloat ("_appear", animMatSpeed.Evaluate (1 - actTimeAnim / timeAnim));
			yield return null;
		}
		ClearObjects ();

		if (shieldDestroy) {
			Destroy (gameObject);
		}

	}


	public void ClearObjects () {

		// Destroyed props read as false and are skipped; the list itself is only emptied later by
		// Update.
		for (int i = 0; i < stickedProps.Count; i++) {

			Props thisProp = stickedProps [i];

			if (thisProp) {

				thisProp.transform.parent = null;
				thisProp.stuckOnShield = false;
				thisProp.thrown = true;

				if (thisProp.propRigidbody) {
					
					thisProp.propRigidbody.isKinematic = false;
					thisProp.propRigidbody.useGravity = true;

				}

				Destroy (thisProp.GetComponent <SpringJoint> ());

				needCleanSticked = true;
			}

		}

	}

	public void Bump (){

		myCuteCop.animator.SetTrigger ("psyReleaseTrigger");

		actTimeBumpEject = 0;

		for (int i = 0; i < stickedProps.Count; i++) {

			Props thisProp = stickedProps [i];

			if (thisProp) {

				thisProp.transform.parent = null;
				thisProp.stuckOnShield = false;
				thisProp.thrown = true;

				if (thisProp.propRigidbody) {

					thisProp.propRigidbody.isKinematic = false;

					// Each prop gets an impulse of forceUnstick (10 by default) along the line
					// from the shield's center through the prop.
					thisProp.propRigidbody.AddForce ((thisProp.transform.position - transform.position).normalized * forceUnstick, ForceMode.Impulse);

					thisProp.propRigidbody.useGravity = true;

				}



				Destroy (thisProp.GetComponent <SpringJoint> ());

				needCleanSticked = true;
			}

		}

		// Stops the shield's motion and, if its joint still exists, snaps it to the connected
		// body's position.
		myRigidbody.velocity = Vector3.zero;
		myRigidbody.angularVelocity = Vector3.zero;
		if (mySpringjoint) {
			transform.position = mySpringjoint.connectedBody.transform.position;
		}
	}

	public MeshRenderer[] meshesShield;

	public MeshRenderer shieldMaterial;
	public AnimationCurve animMatSpeed;

	public ParticleSystem partWave;



	bool shieldHidden = true;
}
