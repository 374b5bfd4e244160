/*
 * A carried weapon that fires a salvo of pooled missiles along curved paths to a target. Start
 * instantiates MaxNumberOfMissiles missiles, one under each Roots entry, with their effects off.
 * When ReadyToFire is set, ShootDevice starts StartSalve, which launches one FireMissile coroutine
 * per missile every 0.1 s. StartSalve keeps ReadyToFire cleared until activeMissiles returns to
 * zero. Each FireMissile flies its missile, calls ManagerGame.instance.Explosion, parks the
 * missile hidden on its root, and regrows it after a second if Ammo remains.
 */
using System.Collections;
using UnityEngine;

public class SwarmRocketLauncher : PickupWeapon
{
	public Transform MissilePrefab;

	public int MaxNumberOfMissiles = 10;

	public int damagesToType = 1;

	private Transform[] Missiles;

	public bool Attached;

	private int activeMissiles;

	public AnimationCurve ProgressCurve;

	public AnimationCurve RepopCurve;

	private LensFlare[] flares;

	private Transform[] graphs;

	private ParticleSystem[] parts;

	private ParticleSystem[] sprays;

	private TrailRenderer[] trails;

	public Color ColorByRiot;

	public Color ColorByRiotTrail;

	private bool ColorConverted;

	public Transform[] Roots;

	private void Start()
	{
		Missiles = new Transform[MaxNumberOfMissiles];
		flares = new LensFlare[MaxNumberOfMissiles];
		graphs = new Transform[MaxNumberOfMissiles];
		parts = new ParticleSystem[MaxNumberOfMissiles];
		trails = new TrailRenderer[MaxNumberOfMissiles];
		sprays = new ParticleSystem[MaxNumberOfMissiles];
		// Roots must hold at least MaxNumberOfMissiles transforms, since missile i is parented to
		// Roots[i].
		for (int i = 0; i < Missiles.Length; i++)
		{
			Missiles[i] = Object.Instantiate(MissilePrefab);
			Missiles[i].parent = Roots[i];
			Missiles[i].localPosition = -Vector3.forward * 0.25f;
			Missiles[i].localRotation = Quaternion.identity;
			Missiles[i].localScale = Vector3.one * 0.75f;
			flares[i] = Missiles[i].GetComponent<LensFlare>();
			parts[i] = Missiles[i].FindChild("Fume").GetComponent<ParticleSystem>();
			graphs[i] = Missiles[i].FindChild("Graph");
			trails[i] = Missiles[i].GetComponent<TrailRenderer>();
			sprays[i] = Missiles[i].FindChild("Fume").FindChild("Spray").GetComponent<ParticleSystem>();
			sprays[i].enableEmission = false;
			trails[i].enabled = false;
			flares[i].enabled = false;
			parts[i].Stop();
			Missiles[i].gameObject.SetActive(true);
		}
	}

	private void Update()
	{
		if (myProp.carried && PlayerController.instance.CopDeviceNumber > 0 && !Attached)
		{
			// While the player holds a cop device, an unattached launcher turns to face the
			// negated FlatVector of its offset to AimDevice, keeping world up.
			base.transform.rotation = Quaternion.LookRotation(-FlatVector(PlayerController.instance.AimDevice.position - base.transform.position), Vector3.up);
		}
	}

	private IEnumerator StartSalve(Vector3 postarget)
	{
		ReadyToFire = false;
		int num = 0;
		while (num < MaxNumberOfMissiles)
		{
			// Each missile aims at a point up to 2 units off the target on x and z.
			StartCoroutine(FireMissile(base.transform.position, postarget + new Vector3(Random.Range(-2f, 2f), 0f, Random.Range(-2f, 2f)), Missiles[num], flares[num], num));
			yield return new WaitForSeconds(0.1f);
			num++;
		}
		// activeMissiles counts missiles not yet regrown; the launcher becomes ready again only
		// when it reaches zero.
		while (activeMissiles != 0)
		{
			yield return null;
		}
		ReadyToFire = true;
	}

	private IEnumerator FireMissile(Vector3 startPos, Vector3 targetPos, Transform missile, LensFlare flare, int index)
	{
		Vector3 originalScale = missile.localScale;
		Vector3 originalPos = missile.localPosition;
		Transform originalParent = missile.parent;
		activeMissiles++;
		Sound.Manager.LittleRocket.Play(Random.Range(0.7f, 1.4f), 0.4f);
		Sound.Manager.FireWorkExplode.Play();
		missile.transform.parent = null;
		missile.GetComponent<TrailRenderer>().time = 0f;
		yield return null;
		float progress = 0f;
		// The curve's control point sits 10 units ahead of and 5 units above the launch point,
		// turned by up to 20 degrees about the vertical.
		Vector3 midPoint = startPos + Quaternion.Euler(Vector3.up * Random.Range(-20f, 20f)) * (missile.forward * 10f + Vector3.up * 5f);
		Vector3 lastpos = missile.position;
		trails[index].enabled = true;
		flares[index].enabled = true;
		sprays[index].enableEmission = true;
		while (progress < 1f)
		{
			if (progress == 0f)
			{
				missile.GetComponent<TrailRenderer>().time = 0.3f;
			}
			float prevprogress = progress;
			// Flight lasts 1.2 s of frame time, and the nested lerps trace a quadratic Bezier
			// curve: at progress 0.5 the missile sits at a quarter start, half midPoint and a
			// quarter target.
			progress = Mathf.Min(1f, progress + Time.deltaTime / 1.2f);
			flare.brightness = Random.Range(0.4f, 0.9f);
			Vector3 midstart = Vector3.Lerp(startPos, midPoint, progress);
			Vector3 midend = Vector3.Lerp(midPoint, targetPos, progress);
			Vector3 currpos = Vector3.Lerp(midstart, midend, progress);
			missile.position = currpos;
			if (currpos != lastpos)
			{
				missile.forward = currpos - lastpos;
			}
			lastpos = missile.position;
			// Only on the first flight frame is child 1 reactivated and its particle system
			// restarted, and the launch spray stops emitting.
			if (prevprogress == 0f)
			{
				Transform child = missile.GetChild(1);
				child.gameObject.SetActive(false);
				child.gameObject.SetActive(true);
				child.GetComponent<ParticleSystem>().Play();
				sprays[index].enableEmission = false;
			}
			yield return null;
		}
		GameObject responsible = null;
		if (PlayerController.riotersActive.Count > 0)
		{
			responsible = PlayerController.riotersActive[0].gameObject;
		}
		// responsible is the first entry of PlayerController.riotersActive, or null; attached
		// launchers pass 10, false and 0, others pass 25, true and 1.
		ManagerGame.instance.Explosion(targetPos, Attached ? 10f : 25f, !Attached, Attached ? 0 : 1, Particle.manager.ExplosionSimple, responsible, true, 0f, false);
		missile.parent = originalParent;
		// Zero scale hides the missile on its root until it regrows.
		missile.localScale = Vector3.zero;
		missile.localPosition = originalPos;
		missile.localRotation = Quaternion.identity;
		trails[index].enabled = false;
		flares[index].enabled = false;
		parts[index].Stop();
		yield return new WaitForSeconds(1f);
		float growth = 0f;
		// With no ammo left, the carrier's props are killed and the coroutine ends without
		// decrementing activeMissiles, so StartSalve keeps ReadyToFire false.
		if (Ammo <= 0)
		{
			if (myProp.carrier != null)
			{
				GetComponent<Props>().carrier.GetComponent<CuteRioter>().KillProps();
			}
			yield break;
		}
		Sound.Manager.EquipWeapon.Play(base.transform.position);
		while (growth < 1f)
		{
			// Regrowth runs for about a third of a second, with scale following RepopCurve.
			growth = Mathf.Min(1f, growth + Time.deltaTime * 3f);
			missile.localScale = originalScale * RepopCurve.Evaluate(growth);
			yield return null;
		}
		activeMissiles--;
		yield return null;
	}

	public override void ShootDevice(Vector3 shootpos)
	{
		if (ReadyToFire)
		{
			// Colour conversion happens once, on the first shot of an unattached launcher.
			if (!Attached && !ColorConverted)
			{
				ConvertColor();
			}
			StartCoroutine(StartSalve(shootpos));
		}
	}

	public void ConvertColor()
	{
		ColorConverted = true;
		for (int i = 0; i < MaxNumberOfMissiles; i++)
		{
			Missiles[i].GetComponent<TrailRenderer>().material.SetColor("_TintColor", ColorByRiotTrail);
			// Flares take the trail colour blended 40% toward white.
			Missiles[i].GetComponent<LensFlare>().color = Color.Lerp(ColorByRiotTrail, Color.white, 0.4f);
			Missiles[i].GetChild(1).GetChild(0).GetComponent<ParticleSystem>().startColor = ColorByRiot;
		}
	}
}
