/*
 * Drives a placeable tesla device that crackles between its two antennas while idle and, when
 * triggered, fires a burst of lightning arcs at nearby characters. Start builds every line
 * renderer and impact particle once, and snaps the device onto a "BuildingLevel" collider if one
 * is within 0.5 units. Update animates the idle mini-bolt and, while Firing, redraws each arc for
 * a short timed window before hiding them. ElectricExplosion spreads arcs round-robin over targets
 * in a 10-unit sphere and deals damage, but only once Update has counted Life up to 5 seconds.
 * ThunderMaker instances fire 4 arcs, have no idle bolt and are not destroyed after firing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class TeslaGrenade : MonoBehaviour
{
	public Material bloommat;

	public Material boltmat;

	public bool Attached;

	private GameObject sparks;

	private LineRenderer minibolt;

	private LineRenderer minibloom;

	private LineRenderer[] bolt;

	private LineRenderer[] bloom;

	private Vector3[] randomsarc1;

	private Vector3[] randomsarc2;

	private Vector3[] hitPoints;

	private Transform[] hitBodies;

	private Vector3 antenna1;

	private Vector3 antenna2;

	public int damagePerArc = 1;

	public int ArcNumber = 10;

	public int maxHitPerBody = 2;

	public List<Transform> bodynear = new List<Transform>();

	private float timeDuration;

	private float duration = 0.3f;

	private float speedfactor = 1f;

	private float miniboltlerp;

	public float size = 10f;

	public bool Lit = true;

	private bool Firing;

	private bool CanExplode = true;

	public ParticleSystem partImpact;

	private ParticleSystem[] partimpacts;

	internal bool ThunderMaker;

	private Props myProp;

	/// <summary>
	/// Seconds alive, capped at 5 by Update; ElectricExplosion does nothing until it reaches the
	/// cap.
	/// </summary>
	private float Life;

	private void Start()
	{
		if (ThunderMaker)
		{
			ArcNumber = 4;
		}
		myProp = GetComponent<Props>();
		// Unparented so the first impact effect stays in world space wherever it is placed; the
		// other ArcNumber - 1 entries are copies of it.
		partImpact.transform.parent = null;
		partimpacts = new ParticleSystem[ArcNumber];
		for (int i = 0; i < ArcNumber; i++)
		{
			if (i == 0)
			{
				partimpacts[i] = partImpact;
			}
			else
			{
				partimpacts[i] = Object.Instantiate(partImpact.transform).GetComponent<ParticleSystem>();
			}
		}
		hitPoints = new Vector3[ArcNumber];
		hitBodies = new Transform[ArcNumber];
		antenna1 = GetComponent<TeslaCoilEditor>().Antenna1;
		antenna2 = GetComponent<TeslaCoilEditor>().Antenna2;
		// Idle sparks hang one unit above the pivot at half scale.
		sparks = Particle.manager.Electricity_Small.GetOne(base.transform.position, false);
		sparks.transform.parent = base.transform;
		sparks.transform.localPosition = Vector3.up;
		sparks.transform.localScale = Vector3.one / 2f;
		bolt = new LineRenderer[ArcNumber];
		bloom = new LineRenderer[ArcNumber];
		GameObject gameObject = default(GameObject);
		for (int j = 0; j < ArcNumber; j++)
		{
			gameObject = new GameObject();
			gameObject.transform.position = base.transform.position;
			gameObject.transform.parent = base.transform;
			bolt[j] = gameObject.AddComponent<LineRenderer>();
			bolt[j].SetPosition(0, Vector3.zero);
			bolt[j].SetPosition(1, Vector3.zero);
			bolt[j].shadowCastingMode = ShadowCastingMode.Off;
			gameObject = new GameObject();
			gameObject.transform.position = base.transform.position;
			gameObject.transform.parent = base.transform;
			bloom[j] = gameObject.AddComponent<LineRenderer>();
			bloom[j].shadowCastingMode = ShadowCastingMode.Off;
			bloom[j].SetPosition(0, Vector3.zero);
			bloom[j].SetPosition(1, Vector3.zero);
			((Renderer)((Component)bolt[j]).GetComponent<LineRenderer>()).material = boltmat;
			((Renderer)((Component)bloom[j]).GetComponent<LineRenderer>()).material = bloommat;
			((Renderer)bolt[j]).receiveShadows = false;
			((Renderer)bloom[j]).receiveShadows = false;
		}
		if (!ThunderMaker)
		{
			gameObject = new GameObject();
			gameObject.transform.position = base.transform.position;
			gameObject.transform.parent = base.transform;
			minibolt = gameObject.AddComponent<LineRenderer>();
			gameObject = new GameObject();
			gameObject.transform.position = base.transform.position;
			gameObject.transform.parent = base.transform;
			minibloom = gameObject.AddComponent<LineRenderer>();
			minibolt.material = boltmat;
			minibloom.material = bloommat;
			minibolt.shadowCastingMode = ShadowCastingMode.Off;
			minibloom.shadowCastingMode = ShadowCastingMode.Off;
			minibolt.receiveShadows = false;
			minibloom.receiveShadows = false;
		}
		// One random offset per arc vertex; the idle bolt only reads indices 1 and 2, so size must
		// be at least 3.
		randomsarc1 = new Vector3[(int)size];
		randomsarc2 = new Vector3[(int)size];
		RandomizeArc();
		Collider[] array = Physics.OverlapSphere(base.transform.position, 0.5f);
		foreach (Collider collider in array)
		{
			if (collider.tag == "BuildingLevel")
			{
				Attached = true;
				base.transform.parent = collider.transform;
				break;
			}
		}
		// An attached device hangs on the building, so physics is switched off until Detach
		// restores it.
		if (Attached)
		{
			GetComponent<Collider>().enabled = false;
			GetComponent<Rigidbody>().useGravity = false;
		}
	}

	private void Update()
	{
		Life = Mathf.Min(5f, Life + Time.deltaTime);
		if (!ThunderMaker)
		{
			if (CanExplode)
			{
				// Roughly one frame in 200 starts the sparks effect, if it is not already playing.
				if (UnityEngine.Random.Range(0, 200) == 0 && !sparks.GetComponent<ParticleSystem>().isPlaying)
				{
					sparks.GetComponent<ParticleSystem>().Play();
				}
				Vector3 vector = base.transform.TransformPoint(antenna1);
				Vector3 vector2 = base.transform.TransformPoint(antenna2);
				minibolt.SetVertexCount(4);
				minibloom.SetVertexCount(4);
				minibolt.SetWidth(0.25f, 0.25f);
				minibloom.SetWidth(0.7f, 0.7f);
				for (int i = 0; i < 4; i++)
				{
					// Four vertices at 0, 1/3, 2/3 and 1 of the way between the antennas; only the
					// two inner ones get jitter, so the ends stay on the antennas.
					Vector3 vector3 = Vector3.Lerp(vector, vector2, (float)i / 3f);
					if (i > 0 && i < 3)
					{
						vector3 += Vector3.Lerp(randomsarc1[i] * 1.3f, randomsarc2[i], miniboltlerp) * 0.1f;
					}
					minibolt.SetPosition(i, vector3);
					minibloom.SetPosition(i, vector3);
				}
				// Advancing 4 per second, the jitter blends to its second random set in 0.25 s,
				// then fresh offsets are drawn.
				miniboltlerp = Mathf.Min(1f, miniboltlerp + Time.deltaTime * 4f);
				if (miniboltlerp == 1f)
				{
					miniboltlerp = 0f;
					RandomizeArc();
				}
			}
			else
			{
				((Renderer)minibolt).enabled = false;
				((Renderer)minibloom).enabled = false;
			}
		}
		if (!Firing || !(timeDuration < duration))
		{
			return;
		}
		for (int j = 0; j < ArcNumber; j++)
		{
			// timeDuration is exactly 0 only on the first firing frame, which is when the arcs are
			// shown and sized.
			if (timeDuration == 0f)
			{
				((Component)bolt[j]).GetComponent<Renderer>().enabled = true;
				((Component)bloom[j]).GetComponent<Renderer>().enabled = true;
				bolt[j].SetVertexCount((int)size);
				bloom[j].SetVertexCount((int)size);
				bolt[j].SetWidth(0.5f, 0.5f);
				bloom[j].SetWidth(1.4f, 1.4f);
			}
			Vector3 vector4 = hitPoints[j];
			// A body still in hitBodies is followed each frame, 0.4 units above its pivot; cleared
			// entries use the point stored at fire time.
			if (hitBodies[j] != null)
			{
				vector4 = hitBodies[j].position + Vector3.up * 0.4f;
			}
			Vector3 vector5 = base.transform.TransformPoint((antenna1 + antenna2) / 2f);
			// Gives each arc its own sideways bulge: turned about Y by j/ArcNumber*360 plus
			// (j%3)*13 degrees, length 1 + j%4. With 10 arcs, j=5 gives 206 degrees and length 2.
			Vector3 vector6 = Quaternion.Euler(((float)j / (float)ArcNumber * 360f + (float)(j % 3 * 13)) * Vector3.up) * Vector3.right * (1f + (float)(j % 4 * 1));
			for (int k = 0; k < (int)size; k++)
			{
				// The sin term is 0 at both ends and 1 at the middle, so the bulge, the noise and
				// a 1.2 lift bend the arc without moving its endpoints. Noise starts at
				// randomsarc2 and drifts toward randomsarc1*1.3 as the window runs out.
				Vector3 vector7 = Vector3.Lerp(vector5, vector4, (float)k / (size - 1f)) + Mathf.Sin((float)k / (size - 1f) * Mathf.PI) * (vector6 * 1.2f + Vector3.Lerp(randomsarc1[k] * 1.3f, randomsarc2[k], 1f - timeDuration / duration) * 1f + Vector3.up * 1.2f);
				bolt[j].SetPosition(k, vector7);
				bloom[j].SetPosition(k, vector7);
			}
		}
		// With speedfactor between 0.8 and 1.2, the 0.3 s window lasts about 0.25 to 0.375 s; the
		// clamp makes the equality test below reachable.
		timeDuration = Mathf.Min(duration, timeDuration + Time.deltaTime * speedfactor);
		if (timeDuration == duration)
		{
			Firing = false;
			for (int l = 0; l < ArcNumber; l++)
			{
				((Component)bolt[l]).GetComponent<Renderer>().enabled = false;
				((Component)bloom[l]).GetComponent<Renderer>().enabled = false;
			}
		}
	}

	public void RandomizeArc()
	{
		if (randomsarc1 != null && randomsarc2 != null)
		{
			for (int i = 0; i < randomsarc1.Length; i++)
			{
				randomsarc1[i] = UnityEngine.Random.insideUnitSphere;
				randomsarc2[i] = UnityEngine.Random.insideUnitSphere;
			}
		}
	}

	/// <summary>
	/// Restores physics on an attached device and throws it either upward or straight away from the
	/// object it hung on.
	/// </summary>
	public void Detach(float force = 3f, bool upForce = false)
	{
		if (Attached)
		{
			GetComponent<Collider>().enabled = true;
			GetComponent<Rigidbody>().useGravity = true;
			GetComponent<Rigidbody>().isKinematic = false;
			if (upForce)
			{
				GetComponent<Rigidbody>().AddForce(Vector3.up * force, ForceMode.Impulse);
				base.transform.parent = null;
			}
			else
			{
				// Reads the parent's position, so it must run before the parent is cleared below.
				GetComponent<Rigidbody>().velocity = -(base.transform.parent.position - base.transform.position).normalized * force;
			}
			base.transform.parent = null;
			GetComponent<Props>().carried = false;
			Attached = false;
		}
	}

	/// <summary>
	/// Fires once per CanExplode; the sounds, shake and smoke after the block still play on later
	/// calls once Life has reached 5.
	/// </summary>
	public void ElectricExplosion(Vector3 shootpos, bool DashThunder = false)
	{
		if (Life < 5f)
		{
			return;
		}
		if (CanExplode)
		{
			CanExplode = false;
			Firing = true;
			Sound.Manager.Electricity.Play();
			Sound.Manager.SmashCopMute.Play();
			AnarCam.instance.Shake(0.6f, 0.8f);
			speedfactor = UnityEngine.Random.Range(0.8f, 1.2f);
			timeDuration = 0f;
			RandomizeArc();
			Collider[] array = Physics.OverlapSphere(shootpos, 10f);
			// Only CuteCharacters of type 1 become targets, each with a budget of maxHitPerBody
			// arcs; mines in range are disengaged instead.
			bodynear.Clear();
			List<int> list = new List<int>();
			Collider[] array2 = array;
			foreach (Collider val in array2)
			{
				if ((bool)((Component)val).GetComponent<CuteCharacters>())
				{
					if (((Component)val).GetComponent<CuteCharacters>().type == 1)
					{
						bodynear.Add(((Component)val).transform);
						list.Add(maxHitPerBody);
					}
				}
				else if ((bool)((Component)val).GetComponent<Mine>())
				{
					((Component)val).GetComponent<Mine>().Disengage(false);
				}
			}
			// num indexes bodynear and list together. With two bodies, a budget of 2 and 10 arcs,
			// the order is A, B, A, B; both budgets are then spent and arcs 4 to 9 strike the
			// ground.
			int num = 0;
			for (int j = 0; j < ArcNumber; j++)
			{
				if (bodynear.Count > 0)
				{
					hitBodies[j] = bodynear[num];
					hitPoints[j] = hitBodies[j].position;
					// Each arc deals at least 1, as the cast would take a damagePerArc of 1 at -10%, or a
					// dash thunder's quarter, down to 0.
					((Component)hitBodies[j]).GetComponent<CuteCharacters>().DamagesReceived(Mathf.Max(1, (int)((float)damagePerArc * UnityEngine.Random.Range(0.9f, 1.1f) * (float)((!DashThunder) ? 1 : 0.25f))), (myProp != null) ? GetComponent<Props>().carrier : ((Component)PlayerController.riotersActive[0]).gameObject);
					list[num]--;
					if (((Component)hitBodies[j]).GetComponent<CuteCharacters>().life <= 0 || list[num] <= 0)
					{
						bodynear.Remove(hitBodies[j]);
						list.RemoveAt(num);
						hitBodies[j] = null;
						if (bodynear.Count > 0)
						{
							// Removing the entry shifts the next body into num, so num stays put
							// and only wraps if it now runs past the end.
							num %= bodynear.Count;
						}
					}
					else
					{
						num++;
						num %= bodynear.Count;
					}
				}
				else
				{
					hitBodies[j] = null;
					hitPoints[j] = shootpos + UnityEngine.Random.insideUnitSphere * 10f;
					// Untargeted arcs land at a random point within 10 units of shootpos,
					// flattened to just above the ground.
					hitPoints[j] = new Vector3(hitPoints[j].x, 0.05f, hitPoints[j].z);
				}
				((Component)partimpacts[j]).transform.position = hitPoints[j];
				partimpacts[j].Play();
			}
		}
		Sound.Manager.ElectricShockwave.Play(base.transform.position);
		AnarCam.instance.Shake(1f, 0.8f);
		Sound.Manager.BuildingGravel.Play(base.transform.position);
		Sound.Manager.BuildingHit.Play(base.transform.position);
		Particle.manager.KillPropSmoke.PlayOneShot(base.transform.position);
		if (!ThunderMaker)
		{
			// The half-second delay outlasts the longest arc window.
			Object.Destroy(base.gameObject, 0.5f);
		}
	}

	/// <summary>
	/// Re-arms the device so that a dash triggers a quarter-damage burst centred on itself; it is
	/// still gated by Life.
	/// </summary>
	public void PlayDashThunder()
	{
		CanExplode = true;
		ElectricExplosion(base.transform.position, true);
	}
}
