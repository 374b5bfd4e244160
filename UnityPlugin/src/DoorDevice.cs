using UnityEngine;

/// <summary>
/// Powered door, closed while the Device on its object is lit and it still has Health. Damage
/// takes one point; at zero the door is broken and stays open whatever its power. Opening or
/// closing takes half a second, on unscaled time while PlayUnscaledTime is set (so it keeps moving
/// while a cutscene freezes time); the door sinks as it opens, stops blocking once fully open, and
/// tells a DoorOpenCheck on its object when it is.
/// </summary>
public class DoorDevice : MonoBehaviour {

	public int Health = 2;
	[HideInInspector]
	public bool PlayUnscaledTime;

	Device myDevice;
	DoorOpenCheck openCheck;
	Collider blocker;
	Vector3 closedScale;
	float open;

	public bool TurnedOn {
		get { return myDevice.Lit && Health > 0; }
	}

	void Awake () {
		myDevice = GetComponent<Device>();
		openCheck = GetComponent<DoorOpenCheck>();
		blocker = GetComponent<Collider>();
		closedScale = transform.localScale;
	}

	void Update () {
		float step = (PlayUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * 2f;
		open = Mathf.Clamp01(open + (TurnedOn ? -step : step));
		transform.localScale = new Vector3(closedScale.x, closedScale.y * (1f - open), closedScale.z);
		blocker.enabled = open < 1f;
		if (openCheck != null) {
			openCheck.Open = open == 1f;
		}
	}

	/// <summary>
	/// Also hits a door that is open or unpowered, so callers can loop on Health until it breaks.
	/// </summary>
	public void Damage () {
		if (Health > 0) {
			Health--;
		}
	}
}
