using UnityEngine;
using System.Collections;

/// <summary>
/// Rioter waiting in the city below the donut boss: it catches the prop the boss drops on it at
/// the start, and throws it to the crowd when the arena lands next to it.
/// </summary>
public class RioterPropsDispenser : MonoBehaviour {

	[HideInInspector]
	public CuteRioter cuteRioter;

	public float throwForce = 10f;

	void Awake () {
		cuteRioter = GetComponent<CuteRioter>();
		// The dispenser is not in the crowd, so it must be let to catch its prop anyway.
		cuteRioter.canCarryAnyway = true;
	}

	public IEnumerator Throw () {
		// Each dispenser throws after its own short delay, so the props do not fly all at once.
		yield return new WaitForSeconds(Random.Range(0.5f, 1.5f));

		cuteRioter.ThrowProps(PlayerController.meanPointRioters, throwForce);
	}
}
