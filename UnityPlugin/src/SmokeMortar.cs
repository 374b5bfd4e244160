/*
 * Fires three smoke grenades when a waking CuteRioter enters its trigger, then needs 20 seconds to
 * recharge; it starts charged. Unless overrideDetector is set, Start adds a 1×1×10 trigger box
 * ahead of the mortar.
 */
using UnityEngine;
using System.Collections;

public class SmokeMortar : MonoBehaviour {
	public GameObject smokeGrenadePrefab;

	private float actTimeCharged;
	private float timeCharged = 20;
	private float distancePositionShoot;

	public AnimationCurve animGrenadeHeight;
	public AnimationCurve animGrenadeSpeed;
	public float maxHeight = 5;
	public float powerModifier = 1f;

	public LayerMask maskDetect;

	public Transform anchorGrenade;
	public ParticleSystem partLaunch;
	private Animator animator;
	private BoxCollider TrapTrigger;
	public bool overrideDetector;

	void Start()
	{
		actTimeCharged = timeCharged;

		animator = GetComponentInChildren<Animator>();

		if (!overrideDetector && !TrapTrigger) {
			TrapTrigger = gameObject.AddComponent<BoxCollider> ();
			TrapTrigger.isTrigger = true;
			TrapTrigger.size = new Vector3 (1, 1, 10f);
			TrapTrigger.center = new Vector3 (1f, 1f, 5f);
			// The shot distance is the length of the box centre, √27, about 5.2 units.
			distancePositionShoot = Vector3.Distance(transform.position, transform.position + TrapTrigger.center);
		}
	}

	IEnumerator Shoot(int number) {
		animator.SetBool ("Bool_Open",true);

		for (int i = 0; i < number; i++) {
			// Resetting the charge for each grenade makes the recharge count from the last shot.
			actTimeCharged = 0;

			animator.SetTrigger("Trigger_Shoot");

			yield return new WaitForSeconds(0.25f);

			GameObject newGrenade = (GameObject)Instantiate(smokeGrenadePrefab, anchorGrenade.position, anchorGrenade.rotation);
			// The launch direction is aimed at 45 degrees between up and forward.
			Vector3 force = (transform.up + transform.forward).normalized;
			Rigidbody rigidGrenade = newGrenade.GetComponent<Rigidbody>();
			rigidGrenade.isKinematic = false;

			// Later grenades get less impulse: with powerModifier 1, the three shots get about
			// 114, 76 and 38.
			float forcePower = powerModifier * distancePositionShoot * 7.3333335f * (number - i);
			rigidGrenade.AddForce(force * forcePower, ForceMode.Impulse);
			rigidGrenade.AddTorque(new Vector3(1,0,0), ForceMode.Impulse);

			partLaunch.Play();
			Sound.Manager.Elastic_Tchoing.Play();
		}

		animator.SetBool ("Bool_Open",false);
	}

	public void Update() {
		actTimeCharged += Time.deltaTime;
	}

	public void OnTriggerEnter(Collider other) {
		if (actTimeCharged > timeCharged) {
			CuteRioter rioter = other.GetComponent<CuteRioter>();
			if (rioter) {
				if (rioter.GetComponent<SleepMode>().isSleeping == false) {
					actTimeCharged = 0;
					StartCoroutine(Shoot(3));
				}
			}
		}
	}
}
