/*
 * Passes a pillar hit on to the GrandeRoue above it in the hierarchy, with an explosion effect at
 * explosionPosition. The Space key triggers the same hit.
 */
using UnityEngine;

public class GrandeRouePillar : MonoBehaviour
{
	[HideInInspector]
	public GrandeRoue grandeRoue;

	private GameObject destroyedModel;

	public GameObject destroyModelTop;

	public GameObject explosionPosition;

	private void Start()
	{
		grandeRoue = GetComponentInParent<GrandeRoue>();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space) && !ManagerGame.keyboardFrozen)
		{
			Damage();
		}
	}

	public void Damage()
	{
		Particle.manager.ExplosionHeavy.PlayOneShot (explosionPosition.transform.position);
		grandeRoue.Damage();
		
	}
}
