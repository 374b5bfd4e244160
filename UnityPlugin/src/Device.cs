using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Powered device (door, laser, antenna, dispenser, slider, crane...) that the scripts beside it
/// read through Lit. Each CopSwitch linked to it registers in switches at its Start; a device with
/// switches is lit while at least one of them is on (a cop or a weight holding any switch keeps it
/// powered), and a device with none keeps whatever Lit its owner scripts set.
/// </summary>
public class Device : MonoBehaviour {

	public bool Lit;
	public Vector3 CableStartPoint;
	[HideInInspector]
	public List<CopSwitch> switches = new List<CopSwitch>();

	void Update () {
		if (switches.Count > 0) {
			bool on = false;
			foreach (CopSwitch s in switches) {
				if (s != null && s.TurnedOn) {
					on = true;
				}
			}
			Lit = on;
		}
	}
}
