using UnityEngine;

/// <summary>
/// Cop that dodges: a hit taken while not vulnerable makes it vanish in smoke and reappear a few
/// units away, unharmed, and leaves it vulnerable for ninjaTimeVulnerable seconds.
/// </summary>
public class CuteCopNinja : CuteCop {
	[Header("Ninja")]
	public bool vulnerable;
	public float ninjaTimeVulnerable = 1.5f;
	private float ninjaActTimeVulnerable;
	public float ninjaDistanceDodge = 4f;

	public override void Update ()
	{
		base.Update ();
		if (vulnerable) {
			ninjaActTimeVulnerable += Time.deltaTime;
			if (ninjaActTimeVulnerable > ninjaTimeVulnerable) {
				ninjaActTimeVulnerable = 0;
				vulnerable = false;
			}
		}
	}

	public override void DamagesReceived (int nbDamages, GameObject from)
	{
		if (vulnerable || !alive) {
			base.DamagesReceived (nbDamages, from);
			return;
		}

		Particle.manager.SmokeNinjaStart.PlayOneShot (transform.position);
		Vector2 dodge = Random.insideUnitCircle.normalized * ninjaDistanceDodge;
		NavMeshHit hit;
		if (NavMesh.SamplePosition (transform.position + new Vector3 (dodge.x, 0, dodge.y), out hit, ninjaDistanceDodge, NavMesh.AllAreas)) {
			// The agent is turned off for the jump so it does not pull the cop back.
			bool free = navMeshFree;
			NavMeshFree ();
			transform.position = hit.position;
			NavMeshFree (free);
		}
		Particle.manager.SmokeNinjaEnd.PlayOneShot (transform.position);
		vulnerable = true;
	}
}
