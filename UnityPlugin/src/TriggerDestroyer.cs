/*
 * Destroys the assigned object when a CuteRioter enters this trigger.
 */
using UnityEngine;

public class TriggerDestroyer : MonoBehaviour
{
	public GameObject objectToDestroy;

	public void OnTriggerEnter(Collider other)
	{
		if ((bool)other.GetComponent<CuteRioter>())
		{
			Object.Destroy(objectToDestroy);
		}
	}
}
