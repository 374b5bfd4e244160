/*
 * Ice trigger that adds a Frozen component to characters entering it, and can freeze every live
 * rioter at once.
 */
using UnityEngine;

public class FrozenFloor : MonoBehaviour
{
	public GameObject prefabIceCube;

	public float timeBeforeIceCube = 15f;

	public void OnTriggerEnter(Collider other)
	{
		if (other.transform.tag == "Character" && other.GetComponent<Rigidbody>() && !other.GetComponent<Frozen>())
		{
			// AddComponent runs Frozen.Awake at once, so the delay set here replaces the one Awake
			// shifted.
			Frozen frozen = other.gameObject.AddComponent<Frozen>();
			frozen.prefabIceCube = this.prefabIceCube;
			frozen.timeBeforeIceCube = this.timeBeforeIceCube;
		}
	}

	public void InstaFreeze()
	{
		foreach (CuteCharacters cuteCharacters in PlayerController.riotersActive)
		{
			if (cuteCharacters.characterActive && cuteCharacters.alive)
			{
				Frozen frozen = cuteCharacters.gameObject.GetComponent<Frozen>();
				if (!frozen) frozen = cuteCharacters.gameObject.AddComponent<Frozen>();
				frozen.prefabIceCube = this.prefabIceCube;
				frozen.timeBeforeIceCube = this.timeBeforeIceCube;
				// These rioters stay frozen when they leave the ice.
				frozen.canUnFreeze = false;
			}
		}
	}
}
