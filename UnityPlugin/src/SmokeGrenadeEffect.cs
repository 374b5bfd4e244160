/*
 * While the parent grenade smokes, sends each CuteCharacters in this trigger to a random point
 * within randomRange on X and Z, and marks it smoked.
 */
using UnityEngine;

public class SmokeGrenadeEffect : MonoBehaviour
{
	public float randomRange = 5f;

	void OnTriggerStay (Collider collider) {
		if (((SmokeGrenade)transform.parent.GetComponent<SmokeGrenade>()).smokeActivated) {
			if (collider.GetComponent<CuteCharacters>()) {
				Vector3 posDest = transform.position + new Vector3 (Random.Range(-randomRange, randomRange), 0, Random.Range(-randomRange, randomRange));
				collider.GetComponent<CuteCharacters>().GoTo(posDest);
				collider.GetComponent<CuteCharacters>().smoked = true;
			}
		}
	}
}
