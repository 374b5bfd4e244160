using UnityEngine;

/// <summary>
/// Tells whether the door on this object is open: set by the door scripts (CrashDoor,
/// ElectricAntenna, DoorDevice), read by the escort paths that wait for it.
/// </summary>
public class DoorOpenCheck : MonoBehaviour {

	public bool Open;
}
