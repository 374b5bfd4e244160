/*
 * Keeps a group of cops hidden until one watched cop flees or dies, then brings them in as a
 * chasing crowd.
 */
using UnityEngine;

public class FleeTrigger : MonoBehaviour
{
	private bool triggerActivated;

	public CuteCop copTrigger;

	public CuteCop[] copsToActivate;

	private bool deactivated;

	private void Update()
	{
		// Hiding happens on the first Update, and only once.
		if (!this.deactivated)
		{
			this.deactivated = true;
			foreach (CuteCop cuteCop in this.copsToActivate)
			{
				cuteCop.gameObject.SetActive(false);
			}
		}
		if (!this.triggerActivated && (this.copTrigger.flee || !this.copTrigger.alive))
		{
			foreach (CuteCop cuteCop2 in this.copsToActivate)
			{
				cuteCop2.gameObject.SetActive(true);
				cuteCop2.crowdChase = true;
			}
			this.triggerActivated = true;
		}
	}
}
