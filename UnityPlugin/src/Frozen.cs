/*
 * Freezes a character standing on ice. While on ice it tracks how long the character has been
 * frozen and, past timeBeforeIceCube, wraps it in an ice-cube prop and takes it out of play.
 * Leaving the ice for over 0.25 s thaws it, unless canUnFreeze is off. A cube melts only while
 * carried, not thrown and off the ice, and melting past timeBeforeBreakIceCube releases the
 * character. Thawing sets endFreezing, which fades a rioter's frozen look over 0.5 s and then
 * removes this component; the character's death also removes it.
 */
using UnityEngine;

public class Frozen : MonoBehaviour
{
	public GameObject prefabIceCube;

	private Rigidbody frozenRigid;

	private CuteCharacters frozenCuteCharacter;

	private CuteRioter frozenCuteRioter;

	private bool endFreezing;

	private float actTimeEndFreezing;

	/// <summary>
	/// Constraints, kinematic flag and agent speeds are saved before the freeze so UnFreeze can
	/// restore them.
	/// </summary>
	private RigidbodyConstraints rigidConstraints;

	private float navSpeed;

	private float navAcceleration;

	private float actTimeCheckIce;

	private float actTimeStopNotFrozen;

	private bool onIce;

	private bool iceCubed;

	private GameObject iceCube;

	private GameObject iceCubeGraph;

	private ParticleSystem partIceCubeMelt;

	private Props iceCubeProp;

	private float timeEndFreezing = 0.5f;

	private bool rigidKinematic = true;

	private float actTimeBeforeIceCube;

	private float timeCheckIce = 0.1f;

	private float timeStopNotFrozen = 0.25f;

	[HideInInspector]
	public bool canUnFreeze = true;

	public float timeBeforeIceCube = 15f;

	public float timeBeforeBreakIceCube = 1.5f;

	/// <summary>
	/// Melting progress in seconds; counts up while the cube melts and down to 0 otherwise.
	/// </summary>
	public float actTimeBeforeBreakIceCube;

	public bool instaFreeze;

	private GameObject cuteRiotersParticles;

	private void Awake()
	{
		// Insta-freeze cubes after half a second; otherwise the delay is shifted at random by up
		// to 2 s, so a group cubes at different times.
		if (this.instaFreeze)
		{
			this.timeBeforeIceCube = 0.5f;
		}
		else
		{
			this.timeBeforeIceCube += Random.Range(-2f, 2f);
		}
		this.frozenRigid = base.GetComponent<Rigidbody>();
		// Rioters break out of a carried cube in 1.5 s, other characters in 5 s.
		if (base.GetComponent<CuteRioter>())
		{
			this.frozenCuteRioter = base.GetComponent<CuteRioter>();
			this.timeBeforeBreakIceCube = 1.5f;
		}
		else
		{
			this.timeBeforeBreakIceCube = 5f;
		}
		this.frozenCuteCharacter = base.GetComponent<CuteCharacters>();
		if (!this.instaFreeze)
		{
			this.Freeze();
		}
		else
		{
			// Insta-freeze skips Freeze here, so only the values UnFreeze restores are saved.
			this.rigidConstraints = this.frozenRigid.constraints;
			this.rigidKinematic = this.frozenRigid.isKinematic;
			this.navSpeed = this.frozenCuteCharacter.navMeshAgent.speed;
			this.navAcceleration = this.frozenCuteCharacter.navMeshAgent.acceleration;
		}
	}

	private void Freeze()
	{
		if (this.frozenCuteCharacter.alive)
		{
			// A character already in a cube is not frozen again.
			if (this.iceCubed)
			{
				return;
			}
			this.onIce = true;
			this.rigidConstraints = this.frozenRigid.constraints;
			this.rigidKinematic = this.frozenRigid.isKinematic;
			this.frozenCuteCharacter.frozen = true;
			this.frozenRigid.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
			this.navSpeed = this.frozenCuteCharacter.navMeshAgent.speed;
			this.navAcceleration = this.frozenCuteCharacter.navMeshAgent.acceleration;
			// Sets agent top speed to 35 with acceleration 4; both are restored on thaw.
			this.frozenCuteCharacter.navMeshAgent.speed = 35f;
			this.frozenCuteCharacter.navMeshAgent.acceleration = 4f;
			if (this.frozenCuteCharacter.type == (int)CuteCharacters.Type.cop)
			{
				this.frozenCuteCharacter.animator.SetFloat("speedBlend", 0f);
			}
			this.frozenCuteCharacter.animator.SetBool("moving", false);
		}
	}

	public void UnFreeze()
	{
		if (!this.canUnFreeze)
		{
			return;
		}
		if (this.frozenCuteCharacter.alive)
		{
			this.frozenCuteCharacter.frozen = false;
			this.frozenRigid.interpolation = RigidbodyInterpolation.None;
			this.frozenCuteCharacter.navMeshAgent.speed = this.navSpeed;
			this.frozenCuteCharacter.navMeshAgent.acceleration = this.navAcceleration;
			this.frozenRigid.constraints = this.rigidConstraints;
			this.frozenRigid.isKinematic = this.rigidKinematic;
			// Inside a cube, the physics values are restored but no fade starts; UnIceCube starts
			// it.
			if (this.iceCubed)
			{
				return;
			}
			this.endFreezing = true;
		}
	}

	private void IceCube()
	{
		if (this.frozenCuteCharacter.alive)
		{
			this.iceCubed = true;
			// UnFreeze runs first, so the character's own constraints and speeds are back before
			// it is parented to the cube.
			this.UnFreeze();
			this.iceCube = (Object.Instantiate(this.prefabIceCube, base.transform.position + new Vector3(0f, 0.5f, 0f), base.transform.rotation) as GameObject);
			this.iceCubeProp = this.iceCube.GetComponent<Props>();
			this.iceCubeGraph = this.iceCube.transform.FindChild("Graph").gameObject;
			this.partIceCubeMelt = this.iceCube.GetComponentInChildren<ParticleSystem>();
			base.transform.parent = this.iceCube.transform;
			this.frozenCuteCharacter.animator.enabled = false;
			// Fills the frozen timer, so a later fade starts from a full frozen look.
			this.actTimeBeforeIceCube = this.timeBeforeIceCube;
			if (this.frozenCuteRioter)
			{
				this.frozenCuteRioter.ThrowProps(Vector3.zero, 3f);
				this.cuteRiotersParticles = base.transform.FindChild("Particles").gameObject;
				this.cuteRiotersParticles.SetActive(false);
				this.frozenCuteRioter.DeActivateCuteCharacter();
				PlayerController.riotersActive.Remove(this.frozenCuteRioter);
				// Cubing the last active rioter reports the ICE_DEAD stat.
				if (PlayerController.riotersActive.Count <= 0)
				{
					AchievementsSystem.SendStat(AchievementsSystem.Achievement.ICE_DEAD, 1, false);
				}
				this.iceCubeProp.propRigidbody.AddForce(Vector3.up * 1.5f, ForceMode.Impulse);
				if (!base.GetComponent<SleepMode>().isSleeping)
				{
					base.GetComponent<SleepMode>().MakeSleep(true);
				}
			}
			else
			{
				// Cops leave their barrack's list and the active list, so they stop counting as
				// live cops.
				CuteCop cuteCop = this.frozenCuteCharacter.GetComponent<CuteCop>();
				if (cuteCop.myspawnbarrack != null)
				{
					cuteCop.myspawnbarrack.coplist.Remove(cuteCop);
				}
				PlayerController.copsActive.Remove(this.frozenCuteCharacter);
				base.GetComponent<CuteCop>().DeActivateCuteCharacter();
			}
		}
	}

	private void UnIceCube()
	{
		if (this.frozenCuteCharacter.alive)
		{
			this.iceCubed = false;
			// Reached only while the cube is carried, so the carrier is the rioter holding it.
			this.iceCubeProp.carrier.GetComponent<CuteRioter>().ThrowProps(new Vector3(0f, 1f, 0f), 0f);
			this.endFreezing = true;
			this.actTimeBeforeIceCube = this.timeBeforeIceCube;
			this.frozenCuteCharacter.animator.enabled = true;
			if (this.frozenCuteRioter)
			{
				this.frozenCuteRioter.ActivateCuteCharacter();
				this.cuteRiotersParticles.SetActive(true);
				this.frozenCuteRioter.Freeze(0f);
			}
			else
			{
				PlayerController.copsActive.Add(this.frozenCuteCharacter);
				base.GetComponent<CuteCop>().ActivateCuteCharacter();
			}
			base.transform.parent = null;
			Object.Destroy(this.iceCube);
		}
	}

	private void Update()
	{
		if (this.endFreezing)
		{
			this.actTimeEndFreezing += Time.deltaTime;
			if (this.frozenCuteRioter)
			{
				// Fades from the frozen share to 0 over 0.5 s; after 6 of 15 s frozen, it starts
				// at 0.4.
				this.frozenCuteRioter.Freeze(Mathf.Lerp(Mathf.Clamp01(this.actTimeBeforeIceCube / this.timeBeforeIceCube), 0f, this.actTimeEndFreezing / this.timeEndFreezing));
			}
			if (this.actTimeEndFreezing > this.timeEndFreezing)
			{
				Object.Destroy(this);
			}
		}
		else
		{
			this.actTimeCheckIce += Time.deltaTime;
			if (this.actTimeCheckIce > this.timeCheckIce)
			{
				this.actTimeCheckIce = 0f;
				// Every 0.1 s, a 15-unit ray cast down from 2.5 units up tests the ground against
				// the given layer mask.
				Ray ray = new Ray(base.transform.position + Vector3.up * 2.5f, Vector3.up * -1f);
				if (!Physics.Raycast(ray, 15f, 131072))
				{
					this.onIce = false;
				}
				else
				{
					this.onIce = true;
					// The off-ice timer resets only on a hit, so the 0.25 s counts from the last
					// time ice was seen.
					this.actTimeStopNotFrozen = 0f;
				}
			}
			if (!this.onIce && !this.iceCubed)
			{
				this.actTimeStopNotFrozen += Time.deltaTime;
				if (this.actTimeStopNotFrozen > this.timeStopNotFrozen)
				{
					this.UnFreeze();
				}
			}
			else if (!this.iceCubed && this.actTimeBeforeBreakIceCube <= this.timeBeforeBreakIceCube)
			{
				// Builds up the freeze only while on ice and not yet cubed; a rioter's look shows
				// the share done.
				this.actTimeBeforeIceCube += Time.deltaTime;
				if (this.frozenCuteRioter != null)
				{
					this.frozenCuteRioter.Freeze(Mathf.Clamp01(this.actTimeBeforeIceCube / this.timeBeforeIceCube));
				}
				if (this.actTimeBeforeIceCube > this.timeBeforeIceCube)
				{
					this.IceCube();
				}
			}
			if (this.iceCubed)
			{
				// Melting needs the cube carried, not in flight, and over ground with no ice.
				if (this.iceCubeProp.carried && !this.iceCubeProp.thrown && !this.onIce)
				{
					this.actTimeBeforeBreakIceCube += Time.deltaTime;
					if (!this.partIceCubeMelt.isPlaying)
					{
						this.partIceCubeMelt.Play();
					}
					if (this.actTimeBeforeBreakIceCube > this.timeBeforeBreakIceCube)
					{
						this.UnIceCube();
						if (this.frozenCuteRioter != null)
						{
							this.frozenCuteRioter.Freeze(0f);
						}
					}
				}
				else
				{
					this.actTimeBeforeBreakIceCube -= Time.deltaTime;
					if (this.actTimeBeforeBreakIceCube < 0f)
					{
						this.actTimeBeforeBreakIceCube = 0f;
					}
					if (this.partIceCubeMelt.isPlaying)
					{
						this.partIceCubeMelt.Stop();
					}
				}
				// The cube's graphics shrink as it melts: at 0.75 of 1.5 s, the scale is 0.5.
				float num = 1f - this.actTimeBeforeBreakIceCube / this.timeBeforeBreakIceCube;
				Vector3 localScale = Vector3.one * num;
				this.iceCubeGraph.transform.localScale = localScale;
			}
			// A dead character drops this component without thawing.
			if (!this.frozenCuteCharacter.alive)
			{
				Object.Destroy(this);
			}
		}
	}
}
