/*
 * Runs a cop that carries a tesla coil or laser and, once Attack moves it out of the idle mode -1,
 * repeats a two-mode cycle. Mode 0 circles the rioters' mean point for spiderTankTimeFollow
 * seconds. Mode 1 then grows a ground danger marker, steers it toward the crowd, fires the weapon
 * at it and returns to mode 0. Awake swaps the placed laser for a prefab instance before Start
 * resolves which weapon object is carried and moves the marker under GameMaster. Die removes the
 * marker and drops the weapon.
 */
using UnityEngine;

public class CuteCopSpiderTank : CuteCop{
	[Header("Spider")]
	public int spiderTankMode = -1;
	public float spiderTankCrowdRadius = 5f;
	public float spiderTankTimeFollow = 20f;
	private float spiderTankActTimeFollow = 0f;
	private float spiderTankTimeSwitchPosition = 2f;
	public float spiderTankTimeSwitchPositionMin = 2f;
	public float spiderTankTimeSwitchPositionMax = 4f;
	private float spiderTankActTimeSwitchPosition = 0f;
	public float spiderTankTimeToFire = 2f;
	public float spiderTankTimeToFireAim = 1.6f;
	public float spiderTankActTimeToFire = 0f;
	
	/// <summary>
	/// -Vector3.up (y = -1) means "no aim point yet"; real aim points are set to y 0.05, so they
	/// never equal it.
	/// </summary>
	private Vector3 myTargetPos = -Vector3.up;
	
	public GameObject spiderTankObject;
	public TeslaCoil spiderTankTesla;
	public LaserProp spiderTankLaser;
	
	public Transform LaserPropPrefab;
	public Transform DangerArea;
	public Material dangerAreaMat;
	
	private float alarmlookatcrowd;
	
	private float showdangerarea;
	
	private bool jumpBeforeAttackDone;
	
	private float actSafeTimer;
	private float timeSafeTimer = 1.5f;
	
	public override void Awake ()
	{
		base.Awake();
		if (spiderTankLaser != null) {
			// The new laser takes the placed laser's parent and local transform, so it sits
			// exactly where the destroyed one was.
			Transform newLaser = (Transform)Instantiate (LaserPropPrefab);
			newLaser.parent = spiderTankLaser.transform.parent;
			newLaser.localPosition = spiderTankLaser.transform.localPosition;
			newLaser.localRotation = spiderTankLaser.transform.localRotation;
			newLaser.localScale = spiderTankLaser.transform.localScale;
			Destroy (spiderTankLaser.gameObject);
			spiderTankLaser = newLaser.GetComponent<LaserProp> ();
			spiderTankLaser.Attached = true;
			newLaser.GetComponent<LaserDevice> ().UsedByCrowd = false;
		}
	}
	
	// Use this for initialization
	public override void Start ()
	{
		base.Start ();
		// Defaults to the first child of the weapon bone; when a laser exists, it is the instance
		// Awake created and takes precedence.
		spiderTankObject = transform.FindChild ("Graph/bone_weapon").GetChild (0).gameObject;
		if (spiderTankLaser != null) {
			spiderTankObject = spiderTankLaser.gameObject;
		}
		
		spiderTankTesla = spiderTankObject.GetComponent<TeslaCoil> ();
		if (spiderTankTesla) {
			spiderTankTesla.damagesToType = 0;
			spiderTankObject.GetComponent<Props>().carried = true;
		}
		
		
		DangerArea.localScale = Vector3.zero;
		// Under GameMaster the marker no longer follows the tank's movement and turning; Update
		// sets its world position directly.
		DangerArea.transform.parent = GameObject.Find("GameMaster").transform;
		dangerAreaMat = DangerArea.GetComponent<MeshRenderer>().material;
	}
	
	// Update is called once per frame
	public override void Update ()
	{
		base.Update ();
		if (alive && !isStun) {
			switch (spiderTankMode) {
			case 0:
				alarmlookatcrowd = Mathf.Max (0, alarmlookatcrowd - Time.deltaTime);
				// After Attack sets this to 0.5, the tank waits half a second before turning to
				// face the crowd.
				if (alarmlookatcrowd == 0) {
					transform.LookAt (new Vector3 (PlayerController.meanPointRioters.x, transform.position.y, PlayerController.meanPointRioters.z));
				}
				spiderTankActTimeFollow += Time.deltaTime;
				if (spiderTankActTimeFollow > spiderTankTimeFollow) {
					spiderTankActTimeFollow = 0;
					spiderTankMode += 1;
					actSafeTimer = 0;
					spiderTankActTimeToFire = 0f;
				}
				spiderTankActTimeSwitchPosition += Time.deltaTime;
				// A new spot is also picked as soon as the crowd drifts so the current destination
				// lies more than spiderTankCrowdRadius from its mean point.
				if (spiderTankActTimeSwitchPosition > spiderTankTimeSwitchPosition || Vector3.Distance (navMeshAgent.destination, PlayerController.meanPointRioters) > spiderTankCrowdRadius) {
					spiderTankActTimeSwitchPosition = 0;
					spiderTankTimeSwitchPosition = Random.Range (spiderTankTimeSwitchPositionMin, spiderTankTimeSwitchPositionMax);
					NavMeshHit hit;
					Vector2 randomCircle = Random.insideUnitCircle;
					Vector3 randomPos = PlayerController.meanPointRioters + new Vector3 (randomCircle.x * spiderTankCrowdRadius, 0, randomCircle.y * spiderTankCrowdRadius);
					// Searches up to 20 units on all areas; if no point is found, the old
					// destination is kept.
					if (NavMesh.SamplePosition (randomPos, out hit, 20f, -1)) {
						navMeshAgent.SetDestination (hit.position);
					}
				}
				
				break;
			case 1:
				actSafeTimer += Time.deltaTime;
				// Charging waits until the agent arrives or timeSafeTimer (1.5 s) passes,
				// whichever comes first.
				if (navMeshAgent.remainingDistance <= 0.1f || actSafeTimer > timeSafeTimer) {
					showdangerarea = Mathf.Min (1f, showdangerarea + Time.deltaTime * 5f);
					// Clamped so the equality check that fires can be met exactly. With 2 s and an
					// aim time of 1.6 s, the marker follows the crowd for 1.6 s and then holds
					// still for the last 0.4 s.
					spiderTankActTimeToFire = Mathf.Min (spiderTankTimeToFire, spiderTankActTimeToFire + Time.deltaTime);
					if (myTargetPos == -Vector3.up) {
						// The first aim point is 0.5 units from the tank toward the crowd; later
						// frames slide it toward the crowd at up to 8 units per second.
						myTargetPos = transform.position + ((PlayerController.meanPointRioters - transform.position).normalized * 0.5f);
						myTargetPos = new Vector3 (myTargetPos.x, 0.05f, myTargetPos.z);
					} else {
						Vector3 newPointRioters = PlayerController.meanPointRioters;
						newPointRioters = new Vector3 (newPointRioters.x, 0.05f, newPointRioters.z);
						if (spiderTankActTimeToFire < spiderTankTimeToFireAim) {
							myTargetPos += Vector3.ClampMagnitude (newPointRioters - myTargetPos, Time.deltaTime * 8f);
						}
						
					}
					if (spiderTankTesla) {
						
						DangerArea.localScale = Vector3.one * 3f * showdangerarea;
					}
					if (spiderTankLaser) {
						DangerArea.localScale = Vector3.one * 6f * showdangerarea;
						Vector3 targetAdj = (DangerArea.position - transform.position);
						targetAdj = new Vector3 (targetAdj.x, 0, targetAdj.z);
						DangerArea.rotation = Quaternion.LookRotation (-Vector3.up, targetAdj);
					}
					DangerArea.position = new Vector3 (myTargetPos.x, ManagerGame.instance.DangerHeightNormal, myTargetPos.z);
					
					// With a 2 s charge, the marker rises to the important height and turns the
					// last-chance colour after 1.4 s.
					if (spiderTankActTimeToFire / spiderTankTimeToFire > 0.7f) {
						DangerArea.position = new Vector3 (myTargetPos.x, ManagerGame.instance.DangerHeightImportant, myTargetPos.z);
						dangerAreaMat.SetColor ("_Col", ManagerGame.instance.colorDangerZoneLastChance);
					} else {
						dangerAreaMat.SetColor ("_Col", ManagerGame.instance.colorDangerZone);
					}
					
					// The jump plays once per cycle, half a second before the shot; firing clears
					// the flag.
					if (!jumpBeforeAttackDone && spiderTankActTimeToFire > spiderTankTimeToFire - 0.5f) {
						jumpBeforeAttackDone = true;
						animator.SetTrigger ("joyjumpTrigger");
					}
				
					if (spiderTankActTimeToFire == spiderTankTimeToFire) {
						jumpBeforeAttackDone = false;
						if (spiderTankTesla) {
							spiderTankTesla.ShootTarget (myTargetPos);
							spiderTankTesla.Ammo = spiderTankTesla.AmmoMax;
						}
						if (spiderTankLaser) {
							spiderTankLaser.ShootTarget (myTargetPos);
							spiderTankLaser.Ammo = spiderTankLaser.AmmoMax;
						}
					
						spiderTankMode = 0;
						DangerArea.localScale = Vector3.zero;
						myTargetPos = -Vector3.up;
					}
				
					// The tank keeps facing the aim point on every charging frame.
					transform.LookAt (new Vector3 (myTargetPos.x, transform.position.y, myTargetPos.z));
				}
				
				break;
					
			}
			Debug.DrawLine (transform.position, navMeshAgent.destination, Color.cyan);
		}
	}
	
	public override void Die ()
	{
		// The marker is no longer a child of the tank, so it must be destroyed separately.
		Destroy (DangerArea.gameObject);
		if (spiderTankObject) {
		
			if (spiderTankTesla) {
				spiderTankTesla.Detach (10f, true);
			} 
			if (spiderTankLaser) {
				spiderTankLaser.Detach (10f, true);
			}
		}
		base.Die ();
	}

	/// <summary>
	/// Left empty; the tank moves only through the mode-0 destination picking in Update.
	/// </summary>
	public override void FollowTarget (Vector3 position)
	{
	}
	
	public override void Attack (GameObject _attackTarget)
	{
		// Only the first Attack starts the cycle and sets the look delay; later calls leave the
		// mode unchanged.
		if (spiderTankMode == -1) {
			spiderTankMode = 0;
			alarmlookatcrowd = 0.5f;
		}
		base.Attack (_attackTarget);
	}
}
