using UnityEngine;

/// <summary>
/// Pillar under a tower LandMark. A bomb's Damage breaks it (it disappears); once none of the
/// tower's pillars stands, the tower collapses toward this last one.
/// </summary>
public class EiffelTowerPillar : MonoBehaviour {

	bool broken;

	public void Damage () {
		if (!broken) {
			broken = true;
			foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
				r.enabled = false;
			}
			LandMark tower = GetComponentInParent<LandMark>();
			foreach (EiffelTowerPillar p in tower.GetComponentsInChildren<EiffelTowerPillar>()) {
				if (!p.broken) {
					return;
				}
			}
			Vector3 dir = transform.position - tower.transform.position;
			tower.Collapse(new Vector3(dir.x, 0, dir.z));
		}
	}
}
