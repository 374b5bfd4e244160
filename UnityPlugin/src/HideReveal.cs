/*
 * Reveals every listed hidden cop when an awake rioter enters, then removes itself so the reveal
 * happens once.
 */
using UnityEngine;

public class HideReveal : MonoBehaviour
{
	public HideInProp[] hiddenInProps;

	private void Start()
	{
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<CuteRioter>() && !other.GetComponent<SleepMode>().isSleeping)
		{
			HideInProp[] array = hiddenInProps;

			for (int i = 0; i < array.Length; i++)
			{
				HideInProp hideInProp = array[i];
				hideInProp.Reveal();
			}

			Destroy(this);
		}
	}
}
