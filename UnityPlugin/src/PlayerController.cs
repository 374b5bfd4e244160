using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

/// <summary>
/// The player's crowd controller: reads the input each frame, keeps the lists of live rioters and
/// cops with the crowd's centre, steers the rioters toward goToPoint and runs the crowd's actions
/// (attack, throw, dash, stomp, frenzy, weapons, building mash).
/// </summary>
public class PlayerController : MonoBehaviour {

	//Instance
	public static PlayerController instance;

	//Crowd
	public static List<CuteCharacters> riotersActive = new List<CuteCharacters>();
	public static List<CuteCharacters> copsActive = new List<CuteCharacters>();
	// Counted on each read, so a rioter that joins or dies is counted by the callers of that same frame.
	public static int nbActiveRioters { get { return riotersActive.Count; } }
	public static Vector3 meanPointRioters;
	public static float maxDistanceFromMeanPoint;
	public static GameObject goToPoint;
	float goToDistance = 6;
	bool crowdGathered;
	bool crowdWasEverActive;
	bool crowdMoving;
	Vector3 lastDirection = Vector3.forward;
	[HideInInspector]
	public bool CrowdWasEverMoreThanOne;

	//Control
	[HideInInspector]
	public bool canControl = true;
	[HideInInspector]
	public bool CannotLoseNow;
	[HideInInspector]
	public bool CageTrapped;
	[HideInInspector]
	public bool MouseCamMode;
	[HideInInspector]
	public float camRotationSpeedFactor = 1;
	[HideInInspector]
	public float camZoomSpeedFactor = 1;

	//Input
	[HideInInspector]
	public Vector3 moveAxis;
	[HideInInspector]
	public float AxisX_Left, AxisY_Left, PrevY_Left;
	[HideInInspector]
	public bool Key_Attack, Key_Dash, Key_Fire, Key_Building, Key_Infos;
	[HideInInspector]
	public bool Prev_Attack, Prev_Dash, Prev_Fire;
	bool prevBuilding;
	bool attackHeld;
	bool prevAttackHeld;
	float deadZone = 0.2f;

	//Rioters speed
	[Header("Rioters speed")]
	public float baseRioterSpeed = 6;
	public float baseRioterAcceleration = 20;
	public float dashRioterSpeed = 20;
	public float dashRioterAcceleration = 80;
	public float boostSpeedFactor = 1.3f;
	public float boostAccelerationFactor = 1.3f;
	public float speedCrowdSizeFactor = 0.5f;
	public AnimationCurve speedCurveCrowdSize = AnimationCurve.EaseInOut(0, 0, 1, 1);

	//Level
	[Header("Level")]
	public bool bossLevel;
	public bool canDashinthislevel = true;
	public LayerMask CharaLayer = new LayerMask { value = ~0 };
	public float explosionCapaFactor = 2;
	public AnimationCurve gaugePopCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
	public AudioMixer mainmixer;
	public Transform[] PancartesPrefabs;
	[HideInInspector]
	public List<Transform> Pancartes = new List<Transform>();
	[HideInInspector]
	public List<Transform> RioterFlares = new List<Transform>();
	[HideInInspector]
	public bool shieldActivated;

	//Dash
	public static bool isDashing;
	public static float thunderCharge;
	[Header("Dash")]
	public int dashDamages = 20;
	public float thresholdThunderCharge = 0.5f;
	float actTimeDash;
	float timeDash = 0.5f;
	float actTimeDashCooldown;
	float timeDashCooldown = 1;
	float dashDistance = 12;
	Vector3 dashDirection;
	bool thunderDash;

	//Stomp
	public static float stompCharge;
	bool chargingStomp;
	float timeStompCharge = 1;
	float timeStompStun = 2;
	int stompDamages = 40;

	//Frenzy
	[Header("Frenzy")]
	public float frenzyMax = 100;
	[HideInInspector]
	public float actFrenzy;
	public bool frenzyAvailable { get { return actFrenzy >= frenzyMax; } }

	//Building mash gauge
	public static GameObject mashGauge;
	public static GameObject damageArea;
	public static BuildingTrigger showTriggerBuilding;
	public static GameObject lastTriggerBuilding;
	public static BuildingTrigger lastTriggerBuildingComp;
	[HideInInspector]
	public bool gaugeActive;
	[HideInInspector]
	public float mashLevel;
	[HideInInspector]
	public float LastBuildingCrashPress;
	[HideInInspector]
	public GameObject lastBuildingAttacked;
	[HideInInspector]
	public Building CarryBuilding;
	public bool CarryTriggerCancel { get { return CarryBuilding != null; } }
	List<BuildingTrigger> triggersContainer = new List<BuildingTrigger>();
	float mashPerPress = 0.1f;
	float mashDecay = 0.5f;
	float timeMashHold = 0.6f;
	float actTimePreventCrash;
	float timePreventCrash = 0.5f;

	//Carried props and cop devices
	[HideInInspector]
	public int bombsCarried;
	[HideInInspector]
	public int nbPropsExplosiveCarried;
	List<PickupWeapon> copDevices = new List<PickupWeapon>();
	public int CopDeviceNumber { get { return copDevices.Count; } }
	public int ammoleft { get { int ammo = 0; foreach (PickupWeapon w in copDevices) ammo += w.Ammo; return ammo; } }
	[HideInInspector]
	public bool LoadingCopDevice;
	[HideInInspector]
	public Transform AimDevice;
	[HideInInspector]
	public Vector3 AimDevicePosition;
	float aimDeviceRange = 10;
	[HideInInspector]
	public List<GroundTarget> groundTargets = new List<GroundTarget>();

	//Auto aim
	[HideInInspector]
	public GameObject aimPoint;
	GameObject aimTarget;
	bool aimExplosive;
	float autoAimRange = 20;
	List<GameObject> notAutoAimable = new List<GameObject>();
	static readonly Vector3 noTarget = new Vector3(-999, -999, -999);

	//Idle
	[HideInInspector]
	public bool idleActive;
	public int timeIdle = 10;
	[HideInInspector]
	public float actTimeIdle;

	//Cops
	public static int alertedCops;
	public static bool CanFlyToCamera;

	//Achievements
	[HideInInspector]
	public int AchievementDataToSend_AwakeRioters;
	[HideInInspector]
	public int AchievementDataToSend_CopsBeaten;

	void Awake () {

		//Store instance; a new level starts clean
		instance = this;
		riotersActive.Clear();
		copsActive.Clear();
		// The level's cops are known before any Start: flags bind theirs in their Start.
		foreach (CuteCop cop in FindObjectsOfType<CuteCop>())
			if (cop.alive)
				copsActive.Add(cop);
		meanPointRioters = transform.position;
		maxDistanceFromMeanPoint = 0;
		isDashing = false;
		thunderCharge = 0;
		stompCharge = 0;
		alertedCops = 0;
		CanFlyToCamera = true;
		showTriggerBuilding = null;
		lastTriggerBuilding = null;
		lastTriggerBuildingComp = null;

		//Markers: the crowd's goal, the gauge and damage area placed by the building triggers, the aims
		goToPoint = CreateMarker("GoToPoint");
		mashGauge = CreateMarker("MashGauge");
		damageArea = CreateMarker("DamageArea");
		aimPoint = CreateMarker("AimPoint");
		aimPoint.transform.position = noTarget;
		AimDevice = CreateMarker("AimDevice").transform;
	}

	GameObject CreateMarker(string markerName) {
		GameObject marker = new GameObject(markerName);
		marker.transform.parent = transform;
		return marker;
	}

	// Update is called once per frame
	void Update () {

		// The starting crowd is gathered on the first frame, once every Start has run: sleepers,
		// caged and sticked rioters are marked asleep there and join later by themselves.
		if (!crowdGathered) {
			crowdGathered = true;
			foreach (CuteCharacters c in FindObjectsOfType<CuteCharacters>()) {
				if (!c.alive)
					continue;
				if (c is CuteRioter) {
					SleepMode sleep = c.GetComponent<SleepMode>();
					if (c.tag == "Character" && (sleep == null || !sleep.isSleeping) && !riotersActive.Contains(c))
						riotersActive.Add(c);
				}
				else if (c is CuteCop && !copsActive.Contains(c))
					copsActive.Add(c);
			}
			UpdateCrowdInfos();
			goToPoint.transform.position = meanPointRioters;
		}

		// Input is read every frame, also without control: tutorials, cutscenes and the score
		// screen read the keys and the stick while the crowd is frozen.
		bool keyboard = ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard;
		ReadInput(keyboard);
		UpdateCrowdInfos();
		UpdateDash();

		// No control while paused or while the level's intro cinematic plays.
		bool control = canControl && nbActiveRioters > 0 && (ManagerGame.instance == null || !ManagerGame.instance.gamePaused) && (AnarCam.instance == null || AnarCam.instance.CutscenePos == 1);
		DriveCamera(control);
		if (control) {
			UpdateIdle();
			SteerCrowd();
			UpdateAimDevice(keyboard);
			UpdateAutoAim();
			UpdateActions();
			UpdateMash();
		}
		else {
			crowdMoving = false;
			chargingStomp = false;
			stompCharge = 0;
			LoadingCopDevice = false;
		}

		//Lost when the last rioter is gone
		if (nbActiveRioters == 0 && crowdWasEverActive && !CannotLoseNow && ManagerGame.instance != null && AnarCam.instance != null && !AnarCam.instance.WinAnimationPlayed) {
			canControl = false;
			ManagerGame.instance.LooseGame();
		}
	}

	void ReadInput (bool keyboard) {
		Prev_Attack = Key_Attack;
		Prev_Dash = Key_Dash;
		Prev_Fire = Key_Fire;
		prevBuilding = Key_Building;
		prevAttackHeld = attackHeld;
		PrevY_Left = AxisY_Left;

		// Left stick, or the keyboard's Horizontal/Vertical axes; positive Y is up the screen.
		AxisX_Left = Mathf.Clamp(Input.GetAxis("Horizontal Left Joystick") + Input.GetAxis("Horizontal"), -1, 1);
		AxisY_Left = Mathf.Clamp(Input.GetAxis("Vertical Left Joystick") + Input.GetAxis("Vertical"), -1, 1);
		moveAxis = Vector3.ClampMagnitude(new Vector3(AxisX_Left, 0, AxisY_Left), 1);
		if (moveAxis.magnitude < deadZone)
			moveAxis = Vector3.zero;

		// Pad buttons, and on keyboard the keys bound in the settings (ControllerInterface.gameInputs).
		// Keyboard building mash uses the attack key; the left click also attacks.
		ControllerInterface ci = ControllerInterface.Instance;
		Key_Attack = Input.GetButton("Attack") || (keyboard && ci.GI_Key("Input_Attack"));
		Key_Dash = Input.GetButton("Dash") || (keyboard && ci.GI_Key("Input_Dash"));
		Key_Fire = Input.GetButton("Cancel") || (keyboard && ci.GI_Key("Input_Stomp"));
		Key_Building = Input.GetButton("Attack Building") || (keyboard && ci.GI_Key("Input_Attack"));
		Key_Infos = Input.GetButton("LB") || (keyboard && ci.GI_Key("Input_Info"));
		attackHeld = Key_Attack || (keyboard && Input.GetMouseButton(0));
	}

	void UpdateCrowdInfos () {
		if (nbActiveRioters == 0)
			return;
		// With no rioter left the last centre is kept, so the camera stays where the crowd died.
		Vector3 sum = Vector3.zero;
		foreach (CuteCharacters r in riotersActive)
			sum += r.transform.position;
		meanPointRioters = sum / nbActiveRioters;
		maxDistanceFromMeanPoint = 0;
		foreach (CuteCharacters r in riotersActive)
			maxDistanceFromMeanPoint = Mathf.Max(maxDistanceFromMeanPoint, Vector3.Distance(r.transform.position, meanPointRioters));
		crowdWasEverActive = true;
		if (nbActiveRioters > 1)
			CrowdWasEverMoreThanOne = true;
	}

	// The stick turned into a flat world direction along the camera's right and forward axes.
	Vector3 CameraRelative (Vector3 axis) {
		if (AnarCam.instance == null)
			return axis;
		Transform cam = AnarCam.instance.transform;
		return new Vector3(cam.forward.x, 0, cam.forward.z).normalized * axis.z + new Vector3(cam.right.x, 0, cam.right.z).normalized * axis.x;
	}

	void DriveCamera (bool control) {
		if (AnarCam.instance == null)
			return;
		// The camera follows the crowd's centre; the last one is kept once the crowd is gone.
		if (nbActiveRioters > 0)
			AnarCam.instance.SetCrowdCenter(meanPointRioters);
		// Called every frame, with zero values without control so the camera eases back to rest.
		float rotate = 0;
		float zoom = 0;
		if (control) {
			rotate = Input.GetAxis("Horizontal Right Joystick") + (MouseCamMode ? Input.GetAxis("Mouse X") : 0);
			zoom = -Input.GetAxis("Vertical Right Joystick");
		}
		AnarCam.instance.SetCrowdMove(control ? AxisX_Left : 0, control ? AxisY_Left : 0);
		AnarCam.instance.Rotate(rotate * camRotationSpeedFactor);
		AnarCam.instance.Zoom(zoom * camZoomSpeedFactor, zoom != 0);
	}

	void UpdateIdle () {
		if (moveAxis != Vector3.zero || attackHeld || Key_Dash || Key_Fire || Key_Building)
			actTimeIdle = 0;
		else
			actTimeIdle += Time.deltaTime;
		idleActive = actTimeIdle >= timeIdle;
	}

	public void ForceIdle () {
		actTimeIdle = timeIdle;
		idleActive = true;
	}

	void SteerCrowd () {
		Vector3 direction = CameraRelative(moveAxis);
		if (direction != Vector3.zero) {
			lastDirection = direction.normalized;
			// The crowd goes to the goal set last frame, so a GoToPointBlock that pulled it back in
			// LateUpdate is obeyed. A dash keeps its own goal.
			if (!isDashing)
				SendCrowd(goToPoint.transform.position);
			crowdMoving = true;
		}
		else if (crowdMoving && !isDashing) {
			// Releasing the stick stops the crowd where it stands.
			crowdMoving = false;
			foreach (CuteCharacters r in riotersActive)
				r.GoTo(r.transform.position);
		}
		goToPoint.transform.position = meanPointRioters + direction * goToDistance;
	}

	// Each rioter keeps its place in the crowd around the goal; stragglers are pulled in to a radius
	// that grows with the crowd. A rioter with an attack order pending is left to hit first.
	void SendCrowd (Vector3 goal) {
		float spread = 1 + Mathf.Sqrt(nbActiveRioters);
		foreach (CuteCharacters r in riotersActive) {
			CuteRioter rioter = r as CuteRioter;
			if (rioter == null || !rioter.attackCommand || rioter.attackTarget == null)
				r.GoTo(goal + Vector3.ClampMagnitude(r.transform.position - meanPointRioters, spread));
		}
	}

	void UpdateActions () {

		//Dash: a full frenzy gauge is spent on it (a thunder dash with the skill), else a plain dash
		if (Key_Dash && !Prev_Dash) {
			if (frenzyAvailable) {
				Dash(BoulonTech.Instance.skill_ThunderDash.Unlocked);
				ChangeFrenzy(-frenzyMax);
			}
			else if (canDashinthislevel && actTimeDashCooldown == 0) {
				Dash(false);
			}
		}

		//Stomp: a full frenzy gauge is spent on it, else holding the key charges it with the skill
		if (Key_Fire && !Prev_Fire) {
			if (frenzyAvailable) {
				Stomp(BoulonTech.Instance.skill_MegaStomp.Unlocked);
				ChangeFrenzy(-frenzyMax);
			}
			else if (BoulonTech.Instance.skill_CanStomp.Unlocked) {
				chargingStomp = true;
				Sound.Manager.StompCharge.Play();
			}
		}
		if (chargingStomp) {
			if (Key_Fire) {
				if (stompCharge < 1) {
					stompCharge = Mathf.Min(1, stompCharge + Time.deltaTime / timeStompCharge);
					if (stompCharge == 1) {
						Sound.Manager.StompReady.Play();
						foreach (CuteCharacters r in riotersActive)
							if (r is CuteRioter) ((CuteRioter)r).PlayFullChargeEffect();
					}
				}
			}
			else {
				// Released: only a full charge stomps.
				chargingStomp = false;
				if (stompCharge == 1)
					Stomp(false);
				stompCharge = 0;
			}
		}

		//Attack: carried cop devices load while held and fire on release; else a carried prop is
		//thrown at the aimed target; else every rioter hits its closest enemy once
		if (attackHeld && !prevAttackHeld) {
			if (CopDeviceNumber > 0)
				LoadingCopDevice = true;
			else if (aimTarget == null || !ThrowAtTarget())
				MeleeCommand();
		}
		if (LoadingCopDevice && !attackHeld) {
			LoadingCopDevice = false;
			foreach (PickupWeapon w in new List<PickupWeapon>(copDevices)) {
				w.ShootTarget(AimDevice.position);
				// An empty device stops counting; its carrier keeps it until it is dropped.
				if (w.Ammo <= 0)
					RemoveCopDevice(w);
			}
		}
	}

	void MeleeCommand () {
		foreach (CuteCharacters r in riotersActive) {
			CuteRioter rioter = r as CuteRioter;
			if (rioter == null || !rioter.IsAvailable())
				continue;
			if (rioter.attackTarget == null)
				rioter.Attack(rioter.FindClosestEnemy());
			// A building trigger is hit through the mash gauge, not by orders.
			if (rioter.attackTarget != null && !rioter.attackTarget.GetComponent<BuildingTrigger>()) {
				rioter.attackCommand = true;
				rioter.attackCommandCharge = stompCharge;
			}
		}
	}

	// The carrier closest to the target throws; explosive targets take explosive props only.
	bool ThrowAtTarget () {
		CuteRioter thrower = null;
		float closest = 0;
		foreach (CuteCharacters r in riotersActive) {
			CuteRioter rioter = r as CuteRioter;
			if (rioter == null || !CanThrow(rioter, aimExplosive))
				continue;
			float distance = Vector3.Distance(rioter.transform.position, aimTarget.transform.position);
			if (thrower == null || distance < closest) {
				thrower = rioter;
				closest = distance;
			}
		}
		if (thrower == null)
			return false;
		thrower.ThrowProps(aimTarget.transform.position, closest + 1);
		return true;
	}

	bool CanThrow (CuteRioter rioter, bool explosiveOnly) {
		if (!rioter.carryObject)
			return false;
		// A loaded cop device fires instead of being thrown.
		PickupWeapon weapon = rioter.carryObject.GetComponent<PickupWeapon>();
		if (weapon != null && weapon.Ammo > 0)
			return false;
		Props props = rioter.carryObject.GetComponent<Props>();
		return !explosiveOnly || rioter.CarryBomb || props.explosive || props.myMine != null;
	}

	// The aim device sits ahead of the crowd: along the last move direction, or under the mouse
	// cursor on keyboard. AimDevicePosition is that offset scaled to 1 at full range.
	void UpdateAimDevice (bool keyboard) {
		Vector3 aim = lastDirection * aimDeviceRange;
		if (keyboard && !MouseCamMode && AnarCam.instance != null) {
			Ray ray = AnarCam.instance.mycam.ScreenPointToRay(Input.mousePosition);
			float distance;
			if (new Plane(Vector3.up, Vector3.zero).Raycast(ray, out distance)) {
				aim = ray.origin + ray.direction * distance - meanPointRioters;
				aim = Vector3.ClampMagnitude(new Vector3(aim.x, 0, aim.z), aimDeviceRange);
			}
		}
		AimDevicePosition = aim / aimDeviceRange;
		AimDevice.position = meanPointRioters + aim;
		// While loading, a flying unit marked by a ground target near the aim is aimed at its height.
		if (LoadingCopDevice) {
			foreach (GroundTarget g in groundTargets) {
				Vector3 mark = g.transform.position;
				if (g.Active && Vector2.Distance(new Vector2(mark.x, mark.z), new Vector2(AimDevice.position.x, AimDevice.position.z)) < 3) {
					AimDevice.position = new Vector3(mark.x, g.GetTargetY(), mark.z);
					break;
				}
			}
		}
	}

	// While the crowd carries something throwable, aimPoint marks the best auto-aimable object in
	// range (the nearest, targets behind the crowd counting up to twice as far); else it is parked
	// at (-999,-999,-999), which means no target.
	void UpdateAutoAim () {
		aimTarget = null;
		aimExplosive = false;
		bool throwable = false;
		foreach (CuteCharacters r in riotersActive)
			if (r is CuteRioter && CanThrow((CuteRioter)r, false))
				throwable = true;
		if (throwable) {
			float best = 0;
			foreach (GameObject o in GameObject.FindGameObjectsWithTag("AutoAimable")) {
				if (notAutoAimable.Contains(o))
					continue;
				Vector3 toTarget = o.transform.position - meanPointRioters;
				toTarget = new Vector3(toTarget.x, 0, toTarget.z);
				float distance = toTarget.magnitude;
				if (distance > autoAimRange)
					continue;
				bool explosive = false;
				AutoAimSpec spec = o.GetComponent<AutoAimSpec>();
				if (spec != null && (spec.timeBeforeCanAim > 0 || distance < spec.autoAimDistanceMin || !spec.CanBeFiredAt(ref explosive, nbPropsExplosiveCarried)))
					continue;
				float score = distance * (1 + Vector3.Angle(lastDirection, toTarget) / 180);
				if (aimTarget == null || score < best) {
					aimTarget = o;
					aimExplosive = explosive;
					best = score;
				}
			}
		}
		aimPoint.transform.position = aimTarget != null ? aimTarget.transform.position : noTarget;
		if (aimTarget != null && AnarCam.instance != null)
			AnarCam.instance.SetLockColor(aimExplosive);
	}

	public void AddAutoAimbale (GameObject aimable) {
		notAutoAimable.Remove(aimable);
	}

	public void RemoveAutoAimable (GameObject aimable) {
		if (!notAutoAimable.Contains(aimable))
			notAutoAimable.Add(aimable);
	}

	public void AddCopDevice (PickupWeapon device) {
		if (!copDevices.Contains(device))
			copDevices.Add(device);
	}

	public void RemoveCopDevice (PickupWeapon device) {
		copDevices.Remove(device);
	}

	//DASH
	public void Dash (bool thunder) {
		isDashing = true;
		thunderDash = thunder;
		actTimeDash = 0;
		actTimeDashCooldown = timeDashCooldown;
		Vector3 direction = CameraRelative(moveAxis);
		dashDirection = direction != Vector3.zero ? direction.normalized : lastDirection;
		foreach (CuteCharacters r in riotersActive)
			if (r is CuteRioter && r.IsAvailable())
				((CuteRioter)r).PersonalDash(dashDirection, BoulonTech.Instance.skill_DoubleDash.Unlocked);
		if (thunder)
			Particle.manager.DashCometBoosted.PlayOneShotRotation(meanPointRioters, dashDirection);
		else
			Particle.manager.DashComet.PlayOneShotRotation(meanPointRioters, dashDirection);
		Sound.Manager.Dash.Play();
		// The rioters' dash speed comes from CuteRioter.DefineSpeed while isDashing is set.
		SendCrowd(meanPointRioters + dashDirection * dashDistance);
	}

	void UpdateDash () {
		actTimeDashCooldown = Mathf.Max(0, actTimeDashCooldown - Time.deltaTime);
		if (!isDashing)
			return;
		actTimeDash += Time.deltaTime;
		// A thunder dash charges as it runs and ends in an electric blast that hits the cops only.
		if (thunderDash)
			thunderCharge = Mathf.Clamp01(actTimeDash / timeDash);
		if (actTimeDash >= timeDash) {
			isDashing = false;
			if (thunderDash && thunderCharge > thresholdThunderCharge && ManagerGame.instance != null) {
				Sound.Manager.Thunder.Play();
				ManagerGame.instance.NextExplosionBlue = true;
				ManagerGame.instance.Explosion(meanPointRioters, 40, true, 1, Particle.manager.Electricity);
			}
			thunderCharge = 0;
		}
	}

	//STOMP
	// Stuns and hurts the cops around the crowd and knocks the stompable objects away; a mega stomp
	// reaches further and hits twice as hard.
	public void Stomp (bool mega) {
		float radius = maxDistanceFromMeanPoint + (mega ? 6 : 4);
		int damages = mega ? stompDamages * 2 : stompDamages;
		GameObject attacker = riotersActive.Count > 0 ? riotersActive[0].gameObject : null;
		foreach (CuteCharacters cop in new List<CuteCharacters>(copsActive)) {
			if (cop.alive && Vector3.Distance(cop.transform.position, meanPointRioters) < radius) {
				cop.StunEffect(timeStompStun);
				cop.DamagesReceived(damages, attacker);
			}
		}
		foreach (StompableObject stompable in FindObjectsOfType<StompableObject>()) {
			Vector3 away = stompable.transform.position - meanPointRioters;
			if (away.magnitude < radius)
				stompable.Stomp((new Vector3(away.x, 0, away.z).normalized + Vector3.up).normalized);
		}
		if (mega)
			Particle.manager.StompBoosted.PlayOneShot(meanPointRioters);
		else
			Particle.manager.Stomp.PlayOneShot(meanPointRioters);
		Sound.Manager.Stomp.Play();
		if (AnarCam.instance != null)
			AnarCam.instance.Shake(mega ? 1 : 0.6f, 0.8f);
		stompCharge = 0;
	}

	//FRENZY
	// The gauge fills with the damage dealt to cops and is bounded by 0 and frenzyMax.
	public void ChangeFrenzy (float value) {
		actFrenzy = Mathf.Clamp(actFrenzy + value, 0, frenzyMax);
	}

	//BUILDING MASH
	// Each press of the building key while a trigger's gauge is shown fills the gauge and sends the
	// crowd to hit the trigger; BuildingTrigger crashes its target once the gauge is full. The gauge
	// empties when the presses stop.
	void UpdateMash () {
		actTimePreventCrash = Mathf.Max(0, actTimePreventCrash - Time.deltaTime);
		if (Key_Building && !prevBuilding && gaugeActive && lastTriggerBuilding != null && actTimePreventCrash == 0) {
			mashLevel = Mathf.Min(1, mashLevel + mashPerPress);
			LastBuildingCrashPress = timeMashHold;
			lastBuildingAttacked = lastTriggerBuilding.transform.parent.gameObject;
			foreach (CuteCharacters r in riotersActive) {
				if (!r.IsAvailable())
					continue;
				r.Attack(lastTriggerBuilding);
				if (r is CuteRioter)
					((CuteRioter)r).attackCommand = false;
			}
		}
		LastBuildingCrashPress = Mathf.Max(0, LastBuildingCrashPress - Time.deltaTime);
		if (LastBuildingCrashPress == 0 || !gaugeActive)
			mashLevel = Mathf.Max(0, mashLevel - Time.deltaTime * mashDecay);
	}

	public void AddTriggerToContainer (BuildingTrigger trigger) {
		triggersContainer.Add(trigger);
	}

	// Called when a trigger's target crashes: the gauge is emptied, and no trigger can start a new
	// crash from the same presses for a short while.
	public void PreventNewCrash () {
		mashLevel = 0;
		LastBuildingCrashPress = 0;
		lastTriggerBuilding = null;
		lastTriggerBuildingComp = null;
		lastBuildingAttacked = null;
		actTimePreventCrash = timePreventCrash;
		foreach (BuildingTrigger trigger in triggersContainer)
			if (trigger != null)
				trigger.checkRioters = false;
	}

	//COPS
	public static void ChangeAlertedCops (int value) {
		alertedCops = Mathf.Max(0, alertedCops + value);
	}

	//CROWD
	public static void JoyJumpCrowd () {
		foreach (CuteCharacters r in riotersActive)
			if (r.alive)
				r.animator.SetTrigger("joyjumpTrigger");
	}

	// Gives the score screen the look of a random rioter of the crowd (any rioter if none is left).
	public void GetARioterSkinAndHead (Script_ScoreDisplayer scoreDisplayer) {
		CuteRioter rioter = null;
		if (riotersActive.Count > 0)
			rioter = riotersActive[Random.Range(0, riotersActive.Count)] as CuteRioter;
		if (rioter == null)
			rioter = FindObjectOfType<CuteRioter>();
		if (rioter == null)
			return;
		Mesh headMesh;
		Material headMat;
		Texture headTex;
		Color skinColor;
		rioter.GiveHeadAndMat(out headMesh, out headMat, out headTex, out skinColor);
		scoreDisplayer.GiveRioterMat(headMat, headMesh, headTex, skinColor);
	}

	//WIN
	public void WinGame () {
		if (!AnarCam.instance.WinAnimationPlayed) {
			AchievementsSystem.SendStat(AchievementsSystem.Achievement.ELIMINATE_COPS, AchievementDataToSend_CopsBeaten, true);
			AchievementsSystem.SendStat(AchievementsSystem.Achievement.WAKEUP_RIOTERS, AchievementDataToSend_AwakeRioters, true);
			AchievementDataToSend_CopsBeaten = 0;
			AchievementDataToSend_AwakeRioters = 0;
		}
		AnarCam.instance.PlayWinAnimation();
	}
}
