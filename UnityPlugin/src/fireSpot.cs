/*
 * Flame patch that stays idle until Activate, then lights after the given delay. It damages any
 * CuteCop entering its trigger until its life runs out.
 */
using UnityEngine;

public class FireSpot : MonoBehaviour
{
	float life = 10;
	Collider col;
	float latency;
	public ParticleSystem myParticles;
	public int damages = 25;

	internal float age;
	internal bool stompflame;
	void Start ()
	{
		col = GetComponent<Collider> ();
		col.enabled = false;
		myParticles.Stop ();
		myParticles.Clear ();
	}

	void Update ()
	{
		// A negative latency means ignition is pending. When it reaches 0, the flame lights with
		// life 1.
		if (latency < 0) {
			latency = Mathf.Min (0, latency + Time.deltaTime);
			if (latency == 0) {
				myParticles.Play ();
				col.enabled = true;
				life = 1f;
			}
		}
		// Life 1 lasts 1.5 seconds, or 5 seconds when stompflame is set.
		if (life > 0) {
			if (stompflame) {
				life -= Time.deltaTime / 5f;
			} else {
				life -= Time.deltaTime / 1.5f;
			}
			if (life <= 0) {
				Kill ();
			}
		}
		age += Time.deltaTime;
	}

	public void OnTriggerEnter (Collider other)
	{
		if (other.tag == "Character") {
			CuteCop ac = other.GetComponent<CuteCop> ();
			if (ac) {
				ac.DamagesReceived (damages, gameObject);
				// Each hit removes 3 to 5 life, more than the 1 set at ignition, so the first hit
				// after lighting puts the flame out.
				life -= Random.Range (3f, 5f);
				if (life <= 0) {
					Kill ();
				}
			}
		}
	}

	public void Activate (float delay)
	{
		// The extra 0.01 keeps latency negative even with zero delay, so ignition still happens in
		// Update.
		latency = -0.01f - delay;
		myParticles.Stop ();
		age = 0;
	}

	public void Kill ()
	{
		myParticles.Stop ();
		col.enabled = false;
	}
}
