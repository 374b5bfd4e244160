using UnityEngine;

/// <summary>
/// Cop carrying a mortar: grenadeerMode is -1 until it sees the crowd or is hit, then 0, and it
/// lobs a grenade at the crowd every grenadeerTimeToFire seconds. The mortar drops on its death.
/// </summary>
public class CuteCopGrenadeer : CuteCop {
	[Header("Grenadeer")]
	public int grenadeerMode = -1;
	public float grenadeerTimeToFire = 3f;
	private float grenadeerActTimeToFire;

	private MortarWeapon grenadeerMortar;

	public override void Start ()
	{
		base.Start ();
		grenadeerMortar = GetComponentInChildren<MortarWeapon> ();
		if (grenadeerMortar) {
			grenadeerMortar.Attached = true;
		}
	}

	public override void Update ()
	{
		base.Update ();
		if (alive && !isStun && grenadeerMode == 0 && grenadeerMortar && PlayerController.riotersActive.Count > 0) {
			grenadeerActTimeToFire += Time.deltaTime;
			if (grenadeerActTimeToFire > grenadeerTimeToFire) {
				grenadeerActTimeToFire = 0;
				Vector3 target = PlayerController.meanPointRioters;
				transform.LookAt (new Vector3 (target.x, transform.position.y, target.z));
				grenadeerMortar.ShootTarget (target);
				grenadeerMortar.Ammo = grenadeerMortar.AmmoMax;
			}
		}
	}

	public override void Die ()
	{
		// The mortar is let go so the crowd can pick it up.
		if (alive && grenadeerMortar) {
			grenadeerMortar.Detach (10f, true);
		}
		base.Die ();
	}
}
