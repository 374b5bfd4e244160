/*
 * Fires bursts of pooled slow bullets from a carried or mounted gun and tints the barrel as it
 * overheats. ShootDevice loads a burst of BulletsPacketSize shots and stores the target. Update
 * then turns the barrel graphic toward that target and fires one bullet every ShootingCadency
 * seconds, cycling through three muzzle points. When the burst ends, Update clears the Firing
 * flag. Between bursts it aims at the stored point or at the player's aim device.
 */
using UnityEngine;

public class Gatling : PickupWeapon
{
	public bool Attached;

	private int BulletsToShoot;

	private Vector3 relativeShooting = Vector3.zero;

	/// <summary>
	/// -Vector3.up marks "no precise target"; Update compares against it to choose between the
	/// absolute target and the offset stored at ShootDevice.
	/// </summary>
	internal Vector3 preciseShooting = -Vector3.up;

	public float ShootingCadency;

	private float ShootingTimer;

	internal Copter myCopter;

	private Transform Graph;

	public Transform FlareCanon;

	public Transform BulletPrefab;

	public AnimationCurve FlareScaleCurve;

	private SlowBullet[] Bullets;

	public Animator myAnim;

	/// <summary>
	/// Start creates this many bullets and ShootDevice loads this many shots, so each shot of a
	/// burst has its own bullet.
	/// </summary>
	internal int BulletsPacketSize = 10;

	[HideInInspector]
	public Transform[] ShootRoots;

	/// <summary>
	/// Wrapped with % 3, so ShootRoots needs at least three entries.
	/// </summary>
	private int RootRead;

	public Renderer OverheatRender;

	private Material MatOverHeat;

	private float MatOriginalEmission = 0.6f;

	private Color MatOriginalColor = Color.white;

	private float Overheat;

	private float prevOverheat;

	public Gradient ColorOverHeat;

	private bool Firing;

	public ParticleSystem BulletShells;

	private void Start()
	{
		Graph = base.transform.GetChild(0);
		// Assigns a copy of the material, so the emission writes in Update change only this gun.
		MatOverHeat = Object.Instantiate<Material>(OverheatRender.material);
		OverheatRender.material = MatOverHeat;
		MatOriginalColor = MatOverHeat.GetColor("_EmissionColor");
		Bullets = new SlowBullet[BulletsPacketSize];

		for (int i = 0; i < BulletsPacketSize; i++)
		{
			Transform transform2 = Object.Instantiate<Transform>(BulletPrefab);
			Bullets[i] = transform2.GetComponent<SlowBullet>();
			transform2.position = -Vector3.up * 10f;
		}
	}

	private void Update()
	{
		if (BulletsToShoot > 0)
		{
			Vector3 target = preciseShooting;

			// Without a precise target, the gun aims at three times the stored offset from its
			// current position, so the aim moves with the gun.
			if (preciseShooting == -Vector3.up)
			{
				target = base.transform.position + relativeShooting * 3f;
			}

			Graph.forward = target - Graph.position;

			if (ShootingTimer > 0f)
			{
				ShootingTimer = Mathf.Max(0f, ShootingTimer - Time.deltaTime);
			}
			else
			{
				// With a burst of 10, the shell sound plays only on the last six shots of a
				// carried gun.
				if (myProp.carried && BulletsToShoot < 7)
				{
					Sound.Manager.BulletShell.Play(base.transform.position);
				}

				// Bullets are used from the top down: the first shot uses Bullets[9] and the last
				// uses Bullets[0].
				Bullets[BulletsToShoot - 1].carrier = myProp.carrier;
				// Each shot gets a random yaw of up to 6 degrees either side.
				Bullets[BulletsToShoot - 1].Fire(Quaternion.Euler(Vector3.up * Random.Range(-6f, 6f)) * Graph.forward, ShootRoots[RootRead].position, !Attached);
				Sound.Manager.SniperShot.Play(Random.Range(0.7f, 1.4f), 0.5f);
				BulletsToShoot--;
				ShootingTimer = ShootingCadency;
				FlareCanon.localPosition = ShootRoots[RootRead].localPosition;
				RootRead = (RootRead + 1) % 3;
				FlareCanon.GetChild(0).GetComponent<ParticleSystem>().Play();

				if (BulletsToShoot <= 0)
				{
					if (myCopter != null)
					{
						myCopter.GunOverheatPrepare = 1f;
					}

					Firing = false;
					myAnim.SetBool("Firing", false);
				}
			}
		}
		else
		{
			if (preciseShooting != -Vector3.up)
			{
				Vector3 vector = preciseShooting;
				Graph.forward = vector - Graph.position;
			}

			if (PlayerController.instance.CopDeviceNumber > 0 && myProp.carried && Overheat == 0f)
			{
				Graph.forward = PlayerController.instance.AimDevice.position - Graph.position;
			}

			if (Ammo <= 0 && myProp != null && myProp.carrier != null)
			{
				myProp.carrier.GetComponent<CuteRioter>().KillProps();
			}
		}

		prevOverheat = Overheat;

		// Overheat heats at 2 per second while firing and cools at 1 per second within 0..1. Full
		// heat takes 0.5 s and cooling takes 1 s.
		if (!Firing)
		{
			Overheat = Mathf.Max(0f, Overheat - Time.deltaTime);
		}
		else
		{
			Overheat = Mathf.Min(1f, Overheat + Time.deltaTime * 2f);
		}

		// The gradient's alpha drives emission from 0.6 up to 10. The tint blend uses alpha * 5,
		// so it reaches full colour at alpha 0.2.
		if (prevOverheat != Overheat)
		{
			Color color = ColorOverHeat.Evaluate(Overheat);
			MatOverHeat.SetFloat("_Emission", Mathf.Lerp(MatOriginalEmission, 10f, color.a));
			MatOverHeat.SetColor("_EmissionColor", Color.Lerp(MatOriginalColor, new Color(color.r, color.g, color.b), color.a * 5f));
		}
	}

	public override void ShootDevice(Vector3 shootpos)
	{
		// The height is forced to 0.5, so a stored target never equals the -Vector3.up marker.
		shootpos = new Vector3(shootpos.x, 0.5f, shootpos.z);

		if (Ammo > 0)
		{
			if (myProp.carried)
			{
				BulletShells.Play();
			}

			if (Attached)
			{
				preciseShooting = shootpos;
			}
			else
			{
				preciseShooting = -Vector3.up;
				relativeShooting = shootpos - base.transform.position;
			}

			BulletsToShoot = BulletsPacketSize;
			Sound.Manager.GunCock.Play(base.transform.position);
			myAnim.SetBool("Firing", true);
			Firing = true;
			// A zero timer makes the first shot fire on the next Update.
			ShootingTimer = 0f;
		}
	}

	/// <summary>
	/// Only an attached gun is affected: it gets physics, a 7-unit upward impulse and no parent,
	/// its prop is marked not carried, and Ammo is refilled.
	/// </summary>
	public void Detach(float force = 3f, bool upForce = false)
	{
		if (Attached)
		{
			base.GetComponent<Collider>().enabled = true;
			Rigidbody rigidbody = base.GetComponent<Rigidbody>();
			rigidbody.useGravity = true;
			rigidbody.isKinematic = false;
			FixInterpolation(rigidbody);
			rigidbody.AddForce(Vector3.up * 7f, ForceMode.Impulse);
			base.transform.parent = null;
			SetRightScale();
			base.GetComponent<Props>().carried = false;
			Ammo = AmmoMax;
			Attached = false;
		}
	}
}
