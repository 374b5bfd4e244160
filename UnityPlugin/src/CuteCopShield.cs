using UnityEngine;

/// <summary>
/// Cop holding a psychic shield (PropsShield): the shield catches thrown props, calls this cop's
/// allies on the thrower and alerts the cop. The shield leaves the cop's hierarchy at its Start,
/// so the cop takes it down when it dies.
/// </summary>
public class CuteCopShield : CuteCop {

	private PropsShield propsShield;

	public override void Awake ()
	{
		base.Awake ();
		propsShield = GetComponentInChildren<PropsShield> ();
	}

	public override void Die ()
	{
		if (alive && propsShield) {
			propsShield.HideShield ();
		}
		base.Die ();
	}
}
