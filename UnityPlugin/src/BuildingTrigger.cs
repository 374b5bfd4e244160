/*
 * Drives one attack marker that lets rioters take down the object on its parent: a building, door,
 * antenna, rioter box, statue or landmark. Start caches the parent component that matches
 * TypeOfTrigger, and for buildings it drops the marker when another building blocks it. Each
 * Update first checks whether the target is already down, and if so destroys the marker. Otherwise
 * it advances the attack while the player's mash gauge fills, and fires the target's takedown once
 * the gauge is full. It then works out visibility from the rioters' mean point and gives way to a
 * nearer shown marker. The winning marker places the gauge and damage area through static
 * PlayerController fields, which every instance shares.
 */
using UnityEngine;

/// <summary>
/// Attached to triggers, fired when a rioter attacks the trigger
/// </summary>
public class BuildingTrigger : MonoBehaviour
{

	/// <summary>
	/// Start fills only the field that matches TypeOfTrigger, taking it from the parent's
	/// components, and the others stay null. Update therefore touches only the reference for its
	/// own type.
	/// </summary>
	internal Building building;
	internal CrashDoor door;
	internal RadioAntenna antenna;
	internal RioterBox box;
	internal AssaultStatue statue;
	internal LandMark landmark;
	/// <summary>
	/// Set to this transform's forward when the gauge fills. It is assigned to the building and
	/// passed to doors, antennas and landmarks, while the statue breaks along the opposite
	/// direction instead.
	/// </summary>
	internal Vector3 collapseDirection;
	public TriggerType TypeOfTrigger;

	/// <summary>
	/// The start scale and local position are restored every shown frame before the appear offset
	/// is applied, so the offset never builds up.
	/// </summary>
	Vector3 startScale;
	Vector3 startLocalPos;
	/// <summary>
	/// This is the start position flattened to y = 0. Distances to the rioters' mean point are
	/// measured from it, so the marker's height does not count.
	/// </summary>
	Vector3 startWorldPos;
	Renderer myRenderer;
	/// <summary>
	/// The minimum PlayerController.riotersActive count needed to advance an attack. Start forces
	/// it to 1 whatever the inspector holds. Update resets it to 0 every frame for antennas, boxes,
	/// statues and landmarks, so only buildings and doors need an active rioter.
	/// </summary>
	public int nbRiotersToDestroy = 1;

	/// <summary>
	/// Progress of the appear animation, from 0 to 1. It grows by 4.5 per second while the marker
	/// is shown, so it completes in about 0.22 s, and it drops back to 0 whenever the marker is
	/// hidden.
	/// </summary>
	float ScaleAppear = 0;
	/// <summary>
	/// Minimum seconds between hit effects during an attack. Start sets actTimeAttackEffect to this
	/// value, so the very first attack frame with a nonzero mash level plays a hit at once.
	/// </summary>
	float timeAttackEffect = 0.7f;
	float actTimeAttackEffect;
	float actTimeDestroy;
	/// <summary>
	/// Overwritten every Update: 2.5 for markers that belong to an electric antenna and 4.0 for all
	/// others.
	/// </summary>
	float distanceLaunchAttack = 4.0f;
	public bool DestroyWhenUseless = true;

	/// <summary>
	/// True while an attack on this marker is engaged. Update only ever clears it, and it does so
	/// when the gauge is inactive or the player's last attacked object is not this marker's parent.
	/// </summary>
	internal bool checkRioters;

	internal bool BelongsToElectricAntenna;

	/// <summary>
	/// Holds the controller type whose texture is currently on the material, so the texture is
	/// swapped only when the input device changes.
	/// </summary>
	ControllerInterface.ControllerType typeOfControl;

	void Start ()
	{
		// no trigger building during credits
		if (Application.loadedLevelName == "LevelCredits")
			Destroy (gameObject);

		startWorldPos = new Vector3 (transform.position.x, 0, transform.position.z);
		myRenderer = GetComponent<Renderer> ();
		myRenderer.receiveShadows = false;
		myRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		startScale = transform.localScale;
		startLocalPos = transform.localPosition;
		nbRiotersToDestroy = 1;

		// ini the trigger
		switch (TypeOfTrigger) {
		// Each type looks up its target on the parent transform, so the marker must be a child of
		// the object it attacks.
		case TriggerType.Building:
			building = transform.parent.GetComponent<Building> ();
			break;
		case TriggerType.Door:
			door = transform.parent.GetComponent<CrashDoor> ();
			break;
		case TriggerType.Antenna:
			antenna = transform.parent.GetComponent<RadioAntenna> ();
			break;
		case TriggerType.RioterBox:
			box = transform.parent.GetComponent<RioterBox> ();
			break;
		case TriggerType.AssaultStatue:
			statue = transform.parent.GetComponent<AssaultStatue> ();
			break;
		case TriggerType.LandMark:
			landmark = transform.parent.GetComponent<LandMark> ();
			break;
		}
		actTimeAttackEffect = timeAttackEffect;

		RaycastHit a = new RaycastHit ();
		// remove the trigger if ther i another building
		if (TypeOfTrigger == TriggerType.Building) {
			bool useBuilding = true;
			// Casts from 1 unit in front of the marker to 2 units behind it. If the first hit
			// carries any of the three building tags, the face is covered by another building, so
			// the marker is destroyed instead of registered.
			if (Physics.Linecast (transform.position + transform.forward * 1.0f, transform.position - transform.forward * 2.0f, out a)) {
				// a building is block it, remove it
				if (a.transform.tag == "BackgroundBuilding") {
					Destroy (gameObject);
					useBuilding = false;
				} else if (a.transform.tag == "BuildingLevel") {
					Destroy (gameObject);
					useBuilding = false;
				} else if (a.transform.tag == "Building") {
					Destroy (gameObject);
					useBuilding = false;
				}
			}
			// Only building markers that pass the blocking check register with PlayerController.
			// Markers of the other types are not added here.
			if (useBuilding)
				PlayerController.instance.AddTriggerToContainer (this);
		}
	}

	void Update ()
	{
		// check if the trigger is still usefull
		bool remaining = false;
		// remaining ends up true when the target is already down (collapsed, opened or broken),
		// not when it still stands. A landmark trigger with no LandMark keeps it false and carries
		// on running.
		switch (TypeOfTrigger) {
		case TriggerType.Building:
			if (building.collapsed)
				remaining = true;
			break;
		case TriggerType.Door:
			if (door.collapsed)
				remaining = true;
			break;
		case TriggerType.Antenna:
			if (antenna.collapsed)
				remaining = true;
			nbRiotersToDestroy = 0;
			break;
		case TriggerType.RioterBox:
			if (box.Opened)
				remaining = true;
			nbRiotersToDestroy = 0;
			break;
		case TriggerType.AssaultStatue:
			if (statue.Broken)
				remaining = true;
			nbRiotersToDestroy = 0;
			break;
		case TriggerType.LandMark:
			if (landmark != null) {
				if (landmark.collapsed)
					remaining = true;
			}
			nbRiotersToDestroy = 0;
			break;
		}

		// if trigger is useless => destroy it
		if (!remaining) {
			// Swaps the marker texture between the gamepad and PC variants only on a controller
			// change, so the material is not reassigned every frame.
			if (ControllerInterface.Instance.controllerType != typeOfControl) {
				typeOfControl = ControllerInterface.Instance.controllerType;
				if (typeOfControl == ControllerInterface.ControllerType.GamePad)
					myRenderer.material.SetTexture ("_MainTex", ManagerGame.instance.BuildingTrigger_Xbox);
				else
					myRenderer.material.SetTexture ("_MainTex", ManagerGame.instance.BuildingTrigger_PC);
			}
			// if the trigger is currently engaged and that no rioters are still attacking the trigger, reset the trigger
			if (checkRioters) {
				if (!PlayerController.instance.gaugeActive || PlayerController.instance.lastBuildingAttacked != transform.parent.gameObject)
					checkRioters = false;
			}
			// The attack advances only while it is engaged and enough rioters are active. Hit
			// effects need a nonzero mash level and are spaced by timeAttackEffect. For example,
			// at 60 fps the timer passes 0.7 s after about 43 frames, so a hit plays roughly every
			// 0.7 s.
			if (checkRioters && PlayerController.riotersActive.Count >= nbRiotersToDestroy) {
				actTimeAttackEffect += Time.deltaTime;
				if (actTimeAttackEffect > timeAttackEffect && PlayerController.instance.mashLevel > 0.0f) {
					// Only building, door and landmark targets get per-hit feedback; antenna, box
					// and statue attacks stay silent until they complete. Doors and landmarks also
					// get a 0.2 shake set on the target itself.
					actTimeAttackEffect = 0.0f;
					// shake the camera
					if (TypeOfTrigger == TriggerType.Building) {
						AnarCam.instance.Shake (0.3f, 0.8f);
						Sound.Manager.BuildingHit.Play ();
					}
					if (TypeOfTrigger == TriggerType.Door) {
						door.Shake = 0.2f;
						AnarCam.instance.Shake (0.3f, 0.8f);
						Sound.Manager.BuildingHit.Play ();
					}
					if (TypeOfTrigger == TriggerType.LandMark) {
						landmark.shake = 0.2f;
						Sound.Manager.BuildingHit.Play ();
					}
				}
				actTimeDestroy += Time.deltaTime;

				// begin to destroy the building or the prop
				if (PlayerController.instance.mashLevel >= 1.0f) {
					// A full gauge (mashLevel >= 1) finishes the attack. Each type triggers its
					// own target's takedown with its own sound, and all six types call
					// PreventNewCrash.
					collapseDirection = transform.forward;
					if (TypeOfTrigger == TriggerType.Building) {
						building.collapseDirection = collapseDirection;
						Sound.Manager.ExplosionLight.Play ();
						building.Collapse (false, false);
						PlayerController.instance.PreventNewCrash ();
					}
					if (TypeOfTrigger == TriggerType.Door) {
						door.Collapse (collapseDirection);
						Sound.Manager.BuildingOnGround.Play ();
						PlayerController.instance.PreventNewCrash ();
					}
					if (TypeOfTrigger == TriggerType.Antenna) {
						antenna.Collapse (collapseDirection);
						Sound.Manager.Electricity.Play ();
						Sound.Manager.PropDestroy.Play ();
						PlayerController.instance.PreventNewCrash ();
					}	
					
					if (TypeOfTrigger == TriggerType.RioterBox) {
						transform.parent.GetComponent<RioterBox> ().Open ();
						Sound.Manager.PropDestroy.Play ();
						PlayerController.instance.PreventNewCrash ();
					}	
					
					if (TypeOfTrigger == TriggerType.AssaultStatue) {
						// The statue breaks along -forward, the opposite of the collapseDirection
						// handed to the other targets.
						statue.Break (-transform.forward);
						Sound.Manager.PropDestroy.Play ();
						PlayerController.instance.PreventNewCrash ();
					}	
					
					if (TypeOfTrigger == TriggerType.LandMark) {
						landmark.Collapse (collapseDirection);
						Sound.Manager.ExplosionLight.Play ();
						PlayerController.instance.PreventNewCrash ();
					}	
					// Turning the gauge off makes the next Update clear checkRioters, unless the
					// show step below turns the gauge back on during this frame.
					PlayerController.instance.gaugeActive = false;
				}
			}
		} else
		if (DestroyWhenUseless)
			Destroy (gameObject);

		// Check if the trigger must be shown according to the player position
		// a trigger is shown only when the player is engaged with a rioter
		// and he is near this building.
		// only one building must be shown at a time
		distanceLaunchAttack = BelongsToElectricAntenna ? 2.5f : 4.0f;
		// show decides this frame's visibility. A cancel carried by the player hides the marker.
		// The marker the player last pressed on stays shown while LastBuildingCrashPress is
		// nonzero. Otherwise the rioters' mean point must lie within distanceLaunchAttack of
		// startWorldPos.
		bool show = false;
		if (!PlayerController.instance.CarryTriggerCancel) {
			// if the player has launch an attack on another building,
			// no room for this trigger
			if (PlayerController.lastTriggerBuilding == gameObject && PlayerController.instance.LastBuildingCrashPress != 0.0f)
				show = true;
			else {
				// distance with the rioter check
				float dist = Vector3.Distance (startWorldPos, PlayerController.meanPointRioters);
				if (dist < 20.0f) {
					// Door and antenna markers show only when the rioters are on the -forward
					// side, within 90 degrees of it. Rioters straight along -forward give 0
					// degrees and show; rioters straight along +forward give 180 degrees and do
					// not.
					Vector3 toRioters = PlayerController.meanPointRioters - startWorldPos;
					if (dist < distanceLaunchAttack) {
						switch (TypeOfTrigger) {
						// for the door, we take into account the direction of the player relative
						// to the dorr
						case TriggerType.Door:
							if (Vector3.Angle (toRioters, -transform.forward) < 90.0f)
								show = true;
							break;
						case TriggerType.Antenna:
							if (Vector3.Angle (toRioters, -transform.forward) < 90.0f)
								show = true;
							break;
						default:
							show = true;
							break;
						}
					}
				}
			}
		}

		// This reads the renderer state before it is updated below, so CanBeTakenDown is refreshed
		// to 0.2 while the door marker was visible on the previous frame.
		if (TypeOfTrigger == TriggerType.Door && myRenderer.enabled)
			door.CanBeTakenDown = 0.2f;

		// A landmark trigger with no LandMark on its parent has nothing to take down.
		if (TypeOfTrigger == TriggerType.LandMark && landmark == null)
			show = false;

		// is there an other trigger closer ?
		if (show && PlayerController.showTriggerBuilding != this && PlayerController.showTriggerBuilding != null) {
			// Only one marker may be shown at a time, and the one nearer the rioters wins. Here
			// distance is measured from the current 3D position. If this marker is nearer, it
			// empties the shared slot. The other marker then loses this same comparison on its
			// next Update and hides itself.
			if (Vector3.Distance (transform.position, PlayerController.meanPointRioters) < Vector3.Distance (PlayerController.showTriggerBuilding.transform.position, PlayerController.meanPointRioters)) {
				PlayerController.showTriggerBuilding = null;
			} else {
				show = false;
			}
		}

		
		// locate the trigger on the building
		if (show && (BoulonTech.Instance.skill_TakeDownBuilding.Unlocked || TypeOfTrigger == TriggerType.Antenna)) {
			// Showing also needs the take-down skill to be unlocked, except for antenna markers.
			// posY raises the gauge from 0.5 to 4.5 as AngleCameraY goes from 0 to 1, so 0.5 gives
			// 2.5. Doors use a 1 to 9 range instead.
			float posY = Mathf.Lerp (0.5f, 4.5f, AnarCam.instance.AngleCameraY);
			if (TypeOfTrigger == TriggerType.Building) {
				if (!building.collapsed) {
					// Claims lastTriggerBuilding before showing, but only while the gauge is
					// empty.
					BeginMashTriggerSet ();
					myRenderer.enabled = true;
					PlayerController.mashGauge.transform.position = new Vector3 (transform.position.x, posY, transform.position.z) - transform.forward * 0.25f;
					PlayerController.mashGauge.transform.forward = transform.forward;
					// turning the gauge according to the horizontal camera direction
					Vector3 cameraToTrigger = AnarCam.instance.transform.position - transform.position;
					cameraToTrigger = new Vector3 (cameraToTrigger.x, 0, cameraToTrigger.z);
					float angleGauge = 0;
					float angleCamera = 0;
					// angleGauge is the heading of -forward, and angleCamera is the heading of the
					// flattened vector from the marker to the camera. The next line wraps their
					// difference into [-180, 180). For example, 170 - (-170) = 340, then (340 %
					// 360 + 540) % 360 - 180 = -20.
					angleGauge = (Mathf.Atan2 (-transform.forward.z, -transform.forward.x) * Mathf.Rad2Deg);
					angleCamera = (Mathf.Atan2 (cameraToTrigger.z, cameraToTrigger.x) * Mathf.Rad2Deg);
					float deltaAngleGaugeCamera = (((angleGauge - angleCamera) % 360) + 540) % 360 - 180;
					// The gauge is pulled back along its forward by |delta| / 100, which is 0.9
					// units at a 90 degree offset. It is then rotated by delta about the vertical
					// axis through its own position.
					PlayerController.mashGauge.transform.position -= PlayerController.mashGauge.transform.forward * Mathf.Abs (deltaAngleGaugeCamera / 100.0f);
					PlayerController.mashGauge.transform.RotateAround (PlayerController.mashGauge.transform.position, Vector3.up, deltaAngleGaugeCamera);
					// The damage area is laid just above the ground, 9 units in front of a
					// building (3 for a door). It is stood up from transform.up and then flipped
					// 180 degrees about its own up axis.
					PlayerController.damageArea.transform.position = new Vector3 (transform.position.x, 0.05f, transform.position.z) + transform.forward * 9;
					PlayerController.damageArea.transform.rotation = Quaternion.LookRotation (transform.up, transform.forward);
					PlayerController.damageArea.transform.RotateAround (PlayerController.damageArea.transform.position, PlayerController.damageArea.transform.up, 180);

					PlayerController.instance.gaugeActive = true;
				}
			}
			if (TypeOfTrigger == TriggerType.Antenna) {
				if (!antenna.collapsed) {
					BeginMashTriggerSet ();
					myRenderer.enabled = true;
					// Apart from buildings, every type pulls the gauge back by only 0.1 instead of
					// 0.25.
					PlayerController.mashGauge.transform.position = new Vector3 (transform.position.x, posY, transform.position.z) - transform.forward * 0.1f;
					PlayerController.mashGauge.transform.forward = transform.forward;
					// turning the gauge according to the horizontal camera direction
					Vector3 cameraToTrigger = AnarCam.instance.transform.position - transform.position;
					cameraToTrigger = new Vector3 (cameraToTrigger.x, 0, cameraToTrigger.z);
					float angleGauge = 0;
					float angleCamera = 0;
					angleGauge = (Mathf.Atan2 (-transform.forward.z, -transform.forward.x) * Mathf.Rad2Deg);
					angleCamera = (Mathf.Atan2 (cameraToTrigger.z, cameraToTrigger.x) * Mathf.Rad2Deg);
					float deltaAngleGaugeCamera = (((angleGauge - angleCamera) % 360) + 540) % 360 - 180;
					PlayerController.mashGauge.transform.position -= PlayerController.mashGauge.transform.forward * Mathf.Abs (deltaAngleGaugeCamera / 100.0f);
					PlayerController.mashGauge.transform.RotateAround (PlayerController.mashGauge.transform.position, Vector3.up, deltaAngleGaugeCamera);
					// Types with no damage area of their own park the shared damage area 100 units
					// below the world origin.
					PlayerController.damageArea.transform.position = -Vector3.up * 100;
					PlayerController.instance.gaugeActive = true;
				}
			}
			if (TypeOfTrigger == TriggerType.Door) {
				if (!door.collapsed) {
					BeginMashTriggerSet ();
					myRenderer.enabled = true;
					PlayerController.mashGauge.transform.position = new Vector3 (transform.position.x, Mathf.Lerp (1, 9, AnarCam.instance.AngleCameraY), transform.position.z) - transform.forward * 0.1f;
					PlayerController.mashGauge.transform.forward = transform.forward;
					// turning the gauge according to the horizontal camera direction
					Vector3 cameraToTrigger = AnarCam.instance.transform.position - transform.position;
					cameraToTrigger = new Vector3 (cameraToTrigger.x, 0, cameraToTrigger.z);
					float angleGauge = 0;
					float angleCamera = 0;
					angleGauge = (Mathf.Atan2 (-transform.forward.z, -transform.forward.x) * Mathf.Rad2Deg);
					angleCamera = (Mathf.Atan2 (cameraToTrigger.z, cameraToTrigger.x) * Mathf.Rad2Deg);
					float deltaAngleGaugeCamera = (((angleGauge - angleCamera) % 360) + 540) % 360 - 180;
					PlayerController.mashGauge.transform.position -= PlayerController.mashGauge.transform.forward * Mathf.Abs (deltaAngleGaugeCamera / 100.0f);
					PlayerController.mashGauge.transform.RotateAround (PlayerController.mashGauge.transform.position, Vector3.up, deltaAngleGaugeCamera);
					PlayerController.damageArea.transform.position = new Vector3 (transform.position.x, 0.05f, transform.position.z) + transform.forward * 3;
					PlayerController.damageArea.transform.rotation = Quaternion.LookRotation (transform.up, transform.forward);
					PlayerController.damageArea.transform.RotateAround (PlayerController.damageArea.transform.position, PlayerController.damageArea.transform.up, 180);

					PlayerController.instance.gaugeActive = true;
				}
			}
			if (TypeOfTrigger == TriggerType.RioterBox) {
				if (!box.Opened) {
					BeginMashTriggerSet ();
					myRenderer.enabled = true;
					PlayerController.mashGauge.transform.position = new Vector3 (transform.position.x, posY, transform.position.z) - transform.forward * 0.1f;
					PlayerController.mashGauge.transform.forward = transform.forward;
					// turning the gauge according to the horizontal camera direction
					Vector3 cameraToTrigger = AnarCam.instance.transform.position - transform.position;
					cameraToTrigger = new Vector3 (cameraToTrigger.x, 0, cameraToTrigger.z);
					float angleGauge = 0;
					float angleCamera = 0;
					angleGauge = (Mathf.Atan2 (-transform.forward.z, -transform.forward.x) * Mathf.Rad2Deg);
					angleCamera = (Mathf.Atan2 (cameraToTrigger.z, cameraToTrigger.x) * Mathf.Rad2Deg);
					float deltaAngleGaugeCamera = (((angleGauge - angleCamera) % 360) + 540) % 360 - 180;
					PlayerController.mashGauge.transform.position -= PlayerController.mashGauge.transform.forward * Mathf.Abs (deltaAngleGaugeCamera / 100.0f);
					PlayerController.mashGauge.transform.RotateAround (PlayerController.mashGauge.transform.position, Vector3.up, deltaAngleGaugeCamera);
					PlayerController.damageArea.transform.position = -Vector3.up * 100;
					PlayerController.instance.gaugeActive = true;
				}
			}
			if (TypeOfTrigger == TriggerType.AssaultStatue) {
				if (!statue.Broken) {
					BeginMashTriggerSet ();
					myRenderer.enabled = true;
					PlayerController.mashGauge.transform.position = new Vector3 (transform.position.x, posY, transform.position.z) - transform.forward * 0.1f;
					PlayerController.mashGauge.transform.forward = transform.forward;
					// turning the gauge according to the horizontal camera direction
					Vector3 cameraToTrigger = AnarCam.instance.transform.position - transform.position;
					cameraToTrigger = new Vector3 (cameraToTrigger.x, 0, cameraToTrigger.z);
					float angleGauge = 0;
					float angleCamera = 0;
					angleGauge = (Mathf.Atan2 (-transform.forward.z, -transform.forward.x) * Mathf.Rad2Deg);
					angleCamera = (Mathf.Atan2 (cameraToTrigger.z, cameraToTrigger.x) * Mathf.Rad2Deg);
					float deltaAngleGaugeCamera = (((angleGauge - angleCamera) % 360) + 540) % 360 - 180;
					PlayerController.mashGauge.transform.position -= PlayerController.mashGauge.transform.forward * Mathf.Abs (deltaAngleGaugeCamera / 100.0f);
					PlayerController.mashGauge.transform.RotateAround (PlayerController.mashGauge.transform.position, Vector3.up, deltaAngleGaugeCamera);
					PlayerController.damageArea.transform.position = -Vector3.up * 100;
					PlayerController.instance.gaugeActive = true;
				}
			}
			if (TypeOfTrigger == TriggerType.LandMark) {
				if (!landmark.collapsed) {
					BeginMashTriggerSet ();
					myRenderer.enabled = true;
					PlayerController.mashGauge.transform.position = new Vector3 (transform.position.x, posY, transform.position.z) - transform.forward * 0.1f;
					PlayerController.mashGauge.transform.forward = transform.forward;
					// turning the gauge according to the horizontal camera direction
					Vector3 cameraToTrigger = AnarCam.instance.transform.position - transform.position;
					cameraToTrigger = new Vector3 (cameraToTrigger.x, 0, cameraToTrigger.z);
					float angleGauge = 0;
					float angleCamera = 0;
					angleGauge = (Mathf.Atan2 (-transform.forward.z, -transform.forward.x) * Mathf.Rad2Deg);
					angleCamera = (Mathf.Atan2 (cameraToTrigger.z, cameraToTrigger.x) * Mathf.Rad2Deg);
					float deltaAngleGaugeCamera = (((angleGauge - angleCamera) % 360) + 540) % 360 - 180;
					PlayerController.mashGauge.transform.position -= PlayerController.mashGauge.transform.forward * Mathf.Abs (deltaAngleGaugeCamera / 100.0f);
					PlayerController.mashGauge.transform.RotateAround (PlayerController.mashGauge.transform.position, Vector3.up, deltaAngleGaugeCamera);
					PlayerController.damageArea.transform.position = -Vector3.up * 100;
					PlayerController.instance.gaugeActive = true;
				}
			}

			// small apparition animation
			ScaleAppear = Mathf.Min (1, ScaleAppear + Time.deltaTime * 4.5f);
			// The marker is lowered along its up axis by (1 - sin(ScaleAppear·π/2)) · 0.15 ·
			// startScale.x. That is the full 0.15 · scale at 0, about 0.044 · scale at 0.5, and
			// nothing at 1.
			transform.localScale = startScale;
			transform.localPosition = startLocalPos;
			transform.position += -(1 - Mathf.Sin (ScaleAppear * Mathf.PI / 2.0f)) * transform.up * startScale.x * 0.15f;
			// Claims the single shown-marker slot that other markers compare against.
			PlayerController.showTriggerBuilding = this;
		} else {
			// Hiding runs once, while the renderer is still on: the gauge turns off, the scale
			// drops to zero, and the shared slot is released only if this marker holds it.
			if (myRenderer.enabled) {
				PlayerController.instance.gaugeActive = false;
				myRenderer.enabled = false;
				transform.localScale = Vector3.zero;
				if (PlayerController.showTriggerBuilding == this)
					PlayerController.showTriggerBuilding = null;
			}
			ScaleAppear = 0;
		}
	}

	/// <summary>
	/// Sets a BuildingTrigger on this GameObject as the player's last trigger, but only while the
	/// mash level is zero. A gauge that is already filling therefore keeps its target even when
	/// another marker takes over the display.
	/// </summary>
	public void BeginMashTriggerSet ()
	{
		if (PlayerController.instance.mashLevel == 0 && PlayerController.lastTriggerBuilding != gameObject) {
			PlayerController.lastTriggerBuilding = gameObject;
			PlayerController.lastTriggerBuildingComp = gameObject.GetComponent<BuildingTrigger> ();
		}
	}

}
