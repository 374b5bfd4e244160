/*
 * Makes a physics dummy that reacts to hits with particles, camera shake, frenzy gain and a
 * knockback impulse. A short invincibility window, counted up each frame, stops repeated hits.
 */
using UnityEngine;

public class TrainingDummy : MonoBehaviour
{
	private Rigidbody rigidDummy;

	public float actTimeInvincible;

	public float timeInvincible = 0.1f;

	private void Start()
	{
		rigidDummy = GetComponent<Rigidbody>();
	}

	private void Update()
	{
		actTimeInvincible += Time.deltaTime;
	}

	public void Damage(Vector3 position, bool stun = false)
	{
		// With the default 0.1 s, hits arriving closer together than that are ignored.
		if (actTimeInvincible > timeInvincible)
		{
			actTimeInvincible = 0f;
			// Aims from the hit point to two units above the dummy; the particle plays facing back
			// along it.
			Vector3 vector = (base.transform.position + Vector3.up * 2f - position).normalized;
			AnarCam.instance.Shake(0.3f, 0.8f);
			Particle.manager.HitFeedback.PlayOneShotRotation(base.transform.position + Vector3.up * 1f, vector * -1f);
			PlayerController.instance.ChangeFrenzy(50f);
			vector = (base.transform.position - position).normalized;
			HitDummy(vector);
			if (stun)
			{
				Stun();
			}
		}
	}

	public void HitDummy(Vector3 direction)
	{
		// Pushing one unit above the pivot tips the dummy as well as shoving it.
		rigidDummy.AddForceAtPosition(direction * 10f, base.transform.position + Vector3.up, ForceMode.Impulse);
	}

	public void Stun()
	{
		GameObject one = Particle.manager.StunStars.GetOne(true);
		one.transform.parent = base.transform;
		one.transform.localPosition = new Vector3(0f, 0f, 2f);
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Only a dashing CuteRioter with dash damage left hurts the dummy on contact.
		if (collision.transform.tag == "Character" && (bool)collision.transform.GetComponent<CuteRioter>() && PlayerController.isDashing && PlayerController.instance.dashDamages > 0)
		{
			Damage(collision.transform.position);
		}
	}
}
