/*
 * A damageable target with a life pool that shakes in place when hit and sets alive to false when
 * its life reaches zero; subclasses override Damage, Killed and Revive. ManagerGame's Explosion
 * reaches it through ExplosiveDamage while it is tagged AutoAimable. Boss hit boxes lose one point
 * per hit and get a short immunity afterwards.
 */
using UnityEngine;
using System.Collections;

public class MeleeHitBox : MonoBehaviour {

	[HideInInspector]
	public AutoAimSpec autoAimSpec;

	//Sendable
	public bool damageByProps;

	public int HitLife = 100;
	[HideInInspector]
	public int HitLifeBase = 100;

	public float distanceAttackOffset;
	public bool alive = true;

	//Deformation
	public bool deactivatedAtStart;
	bool deactivated;

	//Damages management
	public bool ejectProps;
	public bool damagesByProps;

	//Shake
	[Header("Shake")]
	public bool shakeOnDamages;
	public bool inverseShake;
	bool shake;
	Vector3 positionBeforeShake;
	IEnumerator shakeRoutine;
	public float timeShake = 0.25f;
	public float timeDoShake = 0.025f;
	public float ShakeFactor = 0.25f;
	public Vector3 shakeAxis = new Vector3(1, 0, 1);

	//Collider
	Collider colliderBox;

	public virtual void Awake () {
		autoAimSpec = this.GetComponent<AutoAimSpec>();
		colliderBox = this.GetComponent<Collider>();

		// HitLifeBase keeps the inspector life, so Revive can refill it and LifeLeft can be a 0-1
		// ratio.
		HitLifeBase = HitLife;
	}

	public virtual void Start () {

	}
	
	public virtual void Update () {
		// Untagging happens on the first Update and only once, which takes the object out of
		// explosion targeting.
		if (deactivatedAtStart && !deactivated) {
			deactivated = true;
			DeactivateAimable();
		}

		// Boss immunity counts down here; CanBeHit returns when the cooldown reaches zero.
		if (Cooldown > 0) {
			Cooldown = Mathf.Max(0, Cooldown - Time.deltaTime);
			if (Cooldown == 0) {
				CanBeHit = true;
			}
		}
	}

	public void OnCollisionEnter(Collision collision) {

	}

	public IEnumerator Shake () {
		shake = true;
		Vector3 basePosition = transform.position;
		positionBeforeShake = transform.position;
		float actTimeShake = 0;
		float actTimeDoShake = 0;
		while (actTimeShake < timeShake) {
			actTimeShake += Time.deltaTime;
			actTimeDoShake += Time.deltaTime;
			if (actTimeDoShake > timeDoShake) {
				actTimeDoShake = 0;
				// Amplitude ramps up with elapsed time, or shrinks when inverseShake is set: with
				// timeShake 0.25 and ShakeFactor 0.25, a jump at 0.125 s moves up to 0.125 on each
				// axis, weighted by shakeAxis.
				float timeFactShake = actTimeShake / timeShake;
				if (inverseShake)
					timeFactShake = 1 - timeFactShake;
				float finalShakeFactor = Mathf.Lerp(0, ShakeFactor, timeFactShake);
				transform.position = basePosition + new Vector3(Random.Range(-finalShakeFactor, finalShakeFactor) * shakeAxis.x, Random.Range(-finalShakeFactor, finalShakeFactor) * shakeAxis.y, Random.Range(-finalShakeFactor, finalShakeFactor) * shakeAxis.z);
			}
			yield return null;
		}
		transform.position = basePosition;
		shake = false;
	}

	public virtual void PropDamage (int dam, Props props = null) {
		if (ejectProps && props) {
			// Pushes the prop away from the collider, aimed at a fixed height of 1.5, with an
			// impulse of 15.
			Vector3 exitNormal = (new Vector3(props.propRigidbody.position.x, 1.5f, props.propRigidbody.position.z) - colliderBox.transform.position).normalized;
			props.propRigidbody.AddForce(exitNormal * 15, ForceMode.Impulse);
		}

		if (damagesByProps)
			Damage(dam);
	}

	bool CanBeHit = true;
	public float BossVulnerabilityCooldown = 0.25f;
	float Cooldown;

	public bool BossHitBox;
	public MonkeyArm MyArm;

	public virtual void Damage (int dam) {
		if (CanBeHit) {
			// Boss hit boxes lose 1 per accepted hit whatever dam is, then refuse hits for
			// BossVulnerabilityCooldown seconds; life never drops below 0.
			HitLife = Mathf.Max(0, HitLife - (BossHitBox ? 1 : dam));

			if (MyArm != null)
				MyArm.FingerDamage((int)Mathf.Ceil(HitLife / 2f));

			if (BossHitBox) {
				CanBeHit = false;
				Cooldown = BossVulnerabilityCooldown;
			}

			if (autoAimSpec)
				autoAimSpec.LifeLeft = (float)HitLife / (float)HitLifeBase;
			
			if (HitLife <= 0) {
				// A running shake is stopped and the position reset before Killed, so the object
				// does not stay displaced.
				if (shake && !BossHitBox) {
					StopCoroutine(shakeRoutine);
					shake = false;
					transform.position = positionBeforeShake;
				}
				Killed();
			}
			else if (!shake && !BossHitBox) {
				StartCoroutine(shakeRoutine = Shake());
			}
		}
	}

	public virtual void ExplosiveDamage (int dam) {
		Damage(dam);
	}

	public virtual void Killed () {
		alive = false;
	}

	public virtual void Revive () {
		alive = true;
		HitLife = HitLifeBase;
		autoAimSpec.LifeLeft = 1;
	}

	public void DeactivateAimable () {
		this.transform.tag = "Untagged";
	}

	public void ActivateAimable () {
		this.transform.tag = "AutoAimable";
	}

	public void FixLife () {
		if (autoAimSpec)
			autoAimSpec.LifeLeft = (float)HitLife / (float)HitLifeBase;
	}
}
