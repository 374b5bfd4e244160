using UnityEngine;

/// <summary>
/// Shock wave shot by a shark boss leg or pillar: it slides along the sand at speed and hurts the
/// rioters it runs into, until it leaves the island.
/// </summary>
public class BossSharkChocwave : MonoBehaviour
{
	public float speed;
	public int damages = 25;

	void Update()
	{
		// The wave is laid flat by its 90 degree x tilt, so its heading is its up axis.
		transform.position += transform.up * Time.deltaTime * speed;

		Vector3 fromCenter = transform.position - SharkBoss.instance.centerOfIsland.position;
		if (new Vector3(fromCenter.x, 0f, fromCenter.z).magnitude > SharkBoss.instance.islandRadius)
		{
			Destroy(gameObject);
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		CuteRioter rioter = other.GetComponent<CuteRioter>();
		// Rioters lifted on a buoy have their nav agent freed and pass over the wave.
		if (rioter && rioter.alive && rioter.navMeshAgent.enabled)
		{
			rioter.DamagesReceived(damages, gameObject);
		}
	}
}
