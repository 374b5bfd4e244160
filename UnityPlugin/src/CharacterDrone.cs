/*
 * Flying guard that patrols around a point until it is alerted and then chases the rioters' mean
 * position. FixedUpdate chooses a target point each physics step, either a random spot near
 * positionToGuard or the crowd centre, eases positionToGo toward it and pushes the rigidbody there
 * with a capped force. Damages, CallAllies and collisions with damaging building levels switch the
 * drone into chase mode or kill it. Die turns it into a falling, carryable prop. Start must run
 * first, since it caches the rigidbody, audio source, light and materials that every later method
 * uses.
 */
using UnityEngine;

public class CharacterDrone : MonoBehaviour {

	Rigidbody characterRigidbody;
	GameObject lastTouchedProp;
	AudioSource audioSource;
	Vector3 positionToGo;
	public Vector3 positionToGuard;
	Vector3 positionToGuardNext;
	public bool followCrowd;
	public float positionGuardRange=2;
	Light coneLight;
	public Gradient detectionGradient;
	public Gradient detectionGradientBeacon;
	public Color beaconColor;
	public Color destroyedBeaconColor;
	/// <summary>
	/// Position along the detection gradients, from 0 to 1, looping once per second while chasing.
	/// </summary>
	float actTimeDetectionGradient = 0;
	Material coneDetectorMat;
	Material droneMat;
	float actTimeAlarm; float timeAlarm = 2.0f;
	public float maxSpeed = 3.0f;
	/// <summary>
	/// Starts equal to timeChangePosition, so the first FixedUpdate already passes the check and
	/// picks a patrol point instead of heading to the origin.
	/// </summary>
	float actTimeChangePosition = 2.0f;
	public float timeChangePosition = 2.0f;
	[HideInInspector]public bool alive = true;
	public int lifeMax = 3;
	public int life = 3;
	GameObject partElectricity;
	public Transform GroundTargetPrefab;
	GroundTarget targetground;
	public float distanceCallAllies = 3;
	
	void Start () {
		if (GroundTarget.UseThisFeature) {
			// The prefab field is overwritten with the spawned instance, so it must not be reused
			// as a prefab afterwards.
			GroundTargetPrefab = Instantiate (GroundTargetPrefab);
			targetground = GroundTargetPrefab.GetComponent < GroundTarget > ();
			targetground.myElement = transform;
			targetground.myDrone = this;
		}

		characterRigidbody=GetComponent<Rigidbody>();
		audioSource=GetComponent<AudioSource>();
		positionToGuard=transform.position;
		life=lifeMax;
		coneLight=GetComponentInChildren<Light>();
		partElectricity=Particle.manager.Electricity.GetOne(transform.position,false);
		partElectricity.transform.parent=transform;
		coneDetectorMat=transform.FindChild("ConeDetector").GetComponent<MeshRenderer>().material;
		droneMat=transform.FindChild("Graph").GetComponent<MeshRenderer>().material;
		
		droneMat.SetColor("_EmissionColor",beaconColor);
	}
	
	void FixedUpdate () {
		if(alive)
		{
			if(followCrowd)
			{
				if(actTimeAlarm<timeAlarm)
				{
					// The alarm sound plays only for the first timeAlarm seconds after
					// actTimeAlarm is reset, which CallAllies does.
					actTimeAlarm+=Time.deltaTime;
					if(!audioSource.isPlaying)
					{
						audioSource.Play();
					}
				}

				else if(audioSource.isPlaying)
				{
				}
				// Chases the crowd centre at the drone's own height, so only horizontal distance
				// drives it.
				positionToGo=Vector3.Lerp(positionToGo,new Vector3(PlayerController.meanPointRioters.x,transform.position.y,PlayerController.meanPointRioters.z),Time.deltaTime);
				actTimeDetectionGradient+=Time.deltaTime;if(actTimeDetectionGradient>1){actTimeDetectionGradient=0;}
				coneLight.color=detectionGradient.Evaluate(actTimeDetectionGradient);
				coneDetectorMat.color=detectionGradient.Evaluate(actTimeDetectionGradient);
				droneMat.SetColor("_EmissionColor",detectionGradientBeacon.Evaluate(actTimeDetectionGradient));
			}

			else
			{
				if(audioSource.isPlaying)
				{
					audioSource.Stop();
				}

				actTimeChangePosition+=Time.deltaTime;
				
				if(actTimeChangePosition>timeChangePosition)
				{
					actTimeChangePosition=0;
					// Picks a new point on a square of half-width positionGuardRange around the
					// guard spot, for example within ±2 on x and z with the default range.
					positionToGuardNext=positionToGuard+new Vector3(Random.Range(-1.0f*positionGuardRange,positionGuardRange),0,Random.Range(-1.0f*positionGuardRange,positionGuardRange));
				}

				positionToGo=Vector3.Lerp(positionToGo,positionToGuardNext,Time.deltaTime);
			}

			// The pushing force equals the distance, capped at maxSpeed: at 5 units away with
			// maxSpeed 3 it is 3, and at 1 unit it is 1, so the drone slows as it arrives.
			var distanceVector=Vector3.Distance(transform.position,positionToGo);
			var directionToGo=(positionToGo-transform.position).normalized;
			float forceToAdd=distanceVector;
			if(forceToAdd>maxSpeed)
			{
				forceToAdd=maxSpeed;
			}
			// No force is applied while time is slowed to 0.1 or less.
			if(Time.timeScale>0.1f)
			{
				characterRigidbody.AddForce(directionToGo*forceToAdd,ForceMode.Force);
			}
			var toRot=Quaternion.LookRotation(directionToGo);
			transform.rotation=Quaternion.Lerp(transform.rotation,toRot,Time.deltaTime);
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if(!alive)
		{
			
			// Layer 12 and the prop that last damaged it do not trigger the destroy effect.
			if(collision.gameObject.layer !=12 && collision.gameObject!=lastTouchedProp)
			{
				DestroyEffect();
			}

			// Wreckage touched by a character of type 1 explodes through Props.
			if(collision.transform.GetComponent<CuteCharacters>() && collision.transform.GetComponent<CuteCharacters>().type==1)
			{
				GetComponent<Props>().Explose(1);
			}
		}

		else if(collision.transform.tag=="BuildingLevel")
		{
			// While alive, a building level that can deal damage kills the drone outright.
			if(collision.gameObject.GetComponent<BuildingLevel>().canDealDamages)
			{
				Die();
			}
		}
	}

	/// <summary>
	/// Only hits on a living drone count. For example, with lifeMax 3 a single 3-point hit calls
	/// both Die and DestroyEffect, while three 1-point hits call only Die. Any hit also switches
	/// the drone to chase mode.
	/// </summary>
	public void Damages(int nbDamages,GameObject touchedProp)
	{
		lastTouchedProp=touchedProp;
		
		if(life>0)
		{
			partElectricity.GetComponent<ParticleSystem>().Play();

			AnarCam.instance.Shake(.6f,.8f);
			life-=nbDamages;
			if(life<=0)
			{
				life=0;
				if(nbDamages>=lifeMax)
				{
					Die();
					DestroyEffect();
				}
				else
				{
					Die();
				}
			}
			followCrowd=true;
		}
	}

	/// <summary>
	/// Releases the rigidbody so gravity and the dropped drag make it fall, removes it from
	/// auto-aim, makes it carryable and deletes its audio source. FixedUpdate stops using the audio
	/// source once alive is false.
	/// </summary>
	public void Die()
	{
		alive=false;
		characterRigidbody.constraints = RigidbodyConstraints.None;
		characterRigidbody.useGravity=true;
		characterRigidbody.drag=0.0f;
		droneMat.SetColor("_EmissionColor",destroyedBeaconColor);
		coneLight.enabled=false;
		transform.tag="Untagged";
		PlayerController.instance.RemoveAutoAimable(gameObject);
		GetComponent<Props>().canBeCarried=true;
		Destroy(audioSource);

		if (GroundTarget.UseThisFeature) {
			targetground.Delete ();
		}
	}

	public void DestroyEffect()
	{
	}

	/// <summary>
	/// Alerts nearby active cops and makes the drone chase the crowd. A cop counts as nearby by its
	/// distance to the drone's position projected to y = 0. Each recruited cop calls its own
	/// allies, so the alert spreads. With a null target no cop is recruited, but followCrowd is
	/// still set.
	/// </summary>
	public void CallAllies(GameObject target)
	{
		if (alive) { 
			// Restarts the alarm sound only when the drone was not already chasing.
			if (!followCrowd) {
				actTimeAlarm = 0;
			}
			var copsactive = PlayerController.copsActive;
			foreach (var c in copsactive) {
				var charac = c.gameObject;
				if (Vector3.Distance (charac.transform.position, new Vector3 (transform.position.x, 0, transform.position.z)) < distanceCallAllies 
					&& c.IsAvailable(false) && c.attackTarget==null && target!=null) {
					c.Attack (target);
					c.CallAllies(target);
				}
			}
			followCrowd = true;
		}
	}
}
