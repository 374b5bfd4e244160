/*
 * Drives a rotating tower that sweeps a cone-shaped detection area, locks onto a character or mine
 * inside it, turns its weapon toward the target and fires through an attached TeslaCoil, while
 * drawing a jittering electric arc and two crossed guide lines every frame. Update advances all
 * timers and visuals, CheckForFire picks a target, FireAt shoots and rearms, and BreakAndloseTesla
 * collapses the tower. Once the Device stops being lit, the tower becomes Captured: it plays a
 * screen animation, then switches its coil's damage type and starts targeting type-1 characters
 * instead of type-0. If TeslaPrefab is set, a fresh coil is rebuilt from the saved local transform
 * once the hatch is fully closed.
 */
using UnityEngine;

public class ElectricAntenna : MonoBehaviour
{

	/// <summary>
	/// Sets the sphere collider radius, the OverlapSphere search range and the Area scale, which is
	/// Radius * 4 on x and z.
	/// </summary>
	[Range(1, 30)] public float Radius = 1;
	/// <summary>
	/// Full cone width in degrees. Half of it is the angle limit in CheckForFire, and the shader
	/// gets that half in radians (90 gives 45 degrees, about 0.785).
	/// </summary>
	[Range(0, 360)] public float ConeSize = 1;
	[Range(-2, 10)] public float RotateSpeed = 1;

	[HideInInspector] public Renderer Screen1;
	[HideInInspector] public AnimationCurve animTopScreen, SinCurveScale, capCurve;
	[HideInInspector] public Transform arcRoot, WeaponHolder, currentTarget, Area;
	[HideInInspector] public Color AnarColBack, AnarColOn;
	[HideInInspector] public ParticleSystem CaptureComplete;
	[HideInInspector] public TeslaCoil myTesla;
	[HideInInspector] public LineRenderer Line1, Line2;
	[HideInInspector] public Material boltmat, bloommat;
	Material MatArea1, MatArea2;
	[HideInInspector] public float captureareaprogress, collapseProgress;
	internal bool OutOfHatch = true;
	/// <summary>
	/// Runs from 0 to 1 and scales the area and the guide lines. CheckForFire only searches when it
	/// is exactly 1.
	/// </summary>
	internal float OutOfHatchScale = 1;
	internal bool CanBeCaptured = true;

	public Transform TeslaPrefab;
	Transform TeslaParent;
	/// <summary>
	/// Local rotation, position and scale of the first coil, saved so a rebuilt coil lands in the
	/// same spot under the same parent.
	/// </summary>
	Quaternion TeslaRot;
	Vector3 TeslaPos, TeslaScale;

	public int ArcDamage = 200;

	private Vector2 originalOffset;
	/// <summary>
	/// Restores ConeSize on rebuild, since a capture widens it to 360.
	/// </summary>
	float originalAngle;

	/// <summary>
	/// Lock progress from 0 to 1, reaching 1 after TimeForFirstShot seconds. It also blends turn
	/// speed, cone narrowing and weapon aim.
	/// </summary>
	public float TimeFocus;
	public float TimeForFirstShot = 1;
	public float TimeBetweenShot = 1;
	/// <summary>
	/// Reset to 0 whenever there is a target, so the sweep angle eases back over about one second
	/// after the target is lost.
	/// </summary>
	float LerpToTrueAngle = 1;
	float TrueLineAngle;

	Material ScreenMat;
	Device myDevice;

	/// <summary>
	/// actTimeCapturedAnim grows at 1.3x real time, so the capture animation lasts about 1.85
	/// seconds.
	/// </summary>
	float timeCapturedAnim = 2.4f;
	float actTimeCapturedAnim;
	/// <summary>
	/// Set to 1 after each shot and counts down by deltaTime / TimeBetweenShot. OnTriggerEnter only
	/// scans while it is 0.
	/// </summary>
	float FireReload;
	/// <summary>
	/// One-second grace period before the tower can be captured.
	/// </summary>
	float delayBeforeCapCheck = 1;
	/// <summary>
	/// Set to 0.35 by CheckForFire, so an idle tower rescans about every 0.35 seconds.
	/// </summary>
	float AlarmCheckForFire = 1;

	float lineAngle, heightArc, vecShake;
	/// <summary>
	/// Smoothed aim point that trails the target.
	/// </summary>
	Vector3 posTarget;

	internal TechHatch myHatch;
	public bool Captured;
	public bool collapsed;

	public bool CaptureRioters = true;

    private BuildingTrigger[] triggers;

	/// <summary>
	/// Vertex count of the arc; 12 vertices at 30 degrees each go round the full circle.
	/// </summary>
	int size = 12;
	Vector3[] randomsarc1, randomsarc2;
	LineRenderer bolt, bloom;

	void Start ()
	{
		originalAngle = ConeSize;
		transform.GetChild (0).GetComponent<RadioAntenna> ().myElecAntenna = this;
		posTarget = transform.position;
		myTesla.DamageByFoes = ArcDamage;
		GetComponent<SphereCollider> ().radius = Radius;
		Area.localScale = new Vector3 (Radius * 4, 1f, Radius * 4) * OutOfHatchScale;
		// Per-instance material copies keep shader and offset changes from leaking to other
		// antennas that share the material.
		ScreenMat = Instantiate (Screen1.material);
		Screen1.material = ScreenMat;
		myDevice = GetComponent<Device> ();
		myTesla.damagesToType = 0;
		myDevice.Lit = true;
		MatArea1 = Instantiate (Area.GetChild (0).GetComponent<Renderer> ().material);
		Area.GetChild (0).GetComponent<Renderer> ().material = MatArea1;
		MatArea2 = Instantiate (Area.GetChild (0).GetChild (0).GetComponent<Renderer> ().material);
		Area.GetChild (0).GetChild (0).GetComponent<Renderer> ().material = MatArea2;
		MatArea2.SetFloat ("_Angle", ConeSize / 2f / 180f * Mathf.PI);

		// Two child line renderers get identical positions each frame: a thin bolt and a wider
		// bloom.
		GameObject go;
		go = new GameObject ();
		go.transform.position = transform.position;
		go.transform.parent = transform;
		bolt = go.AddComponent<LineRenderer> ();
		bolt.SetVertexCount (size);

		go = new GameObject ();
		go.transform.position = transform.position;
		go.transform.parent = transform;
		bloom = go.AddComponent<LineRenderer> ();
		bloom.SetVertexCount (size);

		bolt.material = boltmat;
		bloom.material = bloommat;

		bolt.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		bloom.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		bolt.receiveShadows = false;
		bloom.receiveShadows = false;

		randomsarc1 = new Vector3[size];
		randomsarc2 = new Vector3[size];
		RandomizeArc ();

		bolt.SetWidth (0.25f, 0.25f);
		bloom.SetWidth (0.7f, 0.7f);

        // Marks child triggers as belonging to this antenna. The flag is cleared again when
        // capture completes.
        triggers = GetComponentsInChildren<BuildingTrigger>();
        for (int i = 0; i< triggers.Length; i++)
        {
            triggers[i].BelongsToElectricAntenna = true;
        }

		// The transform is saved only when a rebuild prefab exists, since only then can the coil
		// be recreated.
		if (TeslaPrefab != null) {
			TeslaParent = myTesla.transform.parent;
			TeslaRot = myTesla.transform.localRotation;
			TeslaScale = myTesla.transform.localScale;
			TeslaPos = myTesla.transform.localPosition;
		}

		// Restored when the coil is rebuilt, because the capture animation shifts this offset.
		originalOffset = ScreenMat.GetTextureOffset ("_MainTex");
	}

	/// <summary>
	/// Fills two sets of random offsets inside the unit sphere. Update blends from the first set to
	/// the second, then draws new ones.
	/// </summary>
	public void RandomizeArc ()
	{
		for (int i = 0; i < size; i++) {
			randomsarc1 [i] = Random.insideUnitSphere;
			randomsarc2 [i] = Random.insideUnitSphere;
		}
	}

	void Update ()
	{
		// Advances the idle sweep at 70 * RotateSpeed degrees per second; at 1, a full turn takes
		// about 5.1 seconds, and a negative value turns the other way.
		TrueLineAngle = (TrueLineAngle + Time.deltaTime * 70 * RotateSpeed) % 360f;
		// Arc height loops from 0 to 1 about every 0.71 seconds.
		heightArc = (heightArc + Time.deltaTime * 1.4f) % 1f;
		// vecShake reaches 1 in about 0.27 seconds, then resets to 0 and the offsets are redrawn,
		// so this branch runs every frame.
		if (vecShake < 1) {
			vecShake += Time.deltaTime * 3.7f;
			if (vecShake >= 1) {
				vecShake = 0;
				RandomizeArc ();
			}
		}
		for (int i = 0; i < size; i++) {
			// Vertex i sits at i * 30 degrees on a ring of radius 0.7 * sin(heightArc * PI), which
			// swells then shrinks to nothing as it rises one unit. The index i % 11 makes the last
			// vertex reuse the first vertex's jitter.
			Vector3 pos = arcRoot.position + Quaternion.Euler (Vector3.up * i * 30f) * Vector3.right * 0.7f * Mathf.Sin (heightArc * Mathf.PI) + Vector3.up * heightArc + Vector3.Lerp (randomsarc1 [i % (size - 1)], randomsarc2 [i % (size - 1)], vecShake) * 0.3f;
			bolt.SetPosition (i, pos);
			bloom.SetPosition (i, pos);
		}
		// Rebuilds the lost coil only when the hatch is fully closed, then resets capture,
		// collapse and cone state. OutOfHatch stays false with scale 0, so the area stays hidden
		// until it is set again.
		if (myTesla == null && TeslaPrefab != null && myHatch != null && myHatch.OpenProgress == 0) {
			transform.GetChild (0).GetComponent<RadioAntenna> ().collapsed = false;
			CaptureRioters = true;
			Transform tes = (Transform)Instantiate (TeslaPrefab);
			myTesla = tes.GetComponent<TeslaCoil> ();
			myTesla.transform.SetParent (TeslaParent, false);
			myTesla.transform.localRotation = TeslaRot;
			myTesla.transform.localScale = TeslaScale;
			myTesla.transform.localPosition = TeslaPos;
			myTesla.DamageByFoes = ArcDamage;
			myTesla.damagesToType = 0;
			myTesla.Attached = true;


			collapsed = false;
			Captured = false;
			CanBeCaptured = true;
			Line1.enabled = true;
			Line2.enabled = true;

			captureareaprogress = 0;
			collapseProgress = 0;
			ScreenMat.SetTextureOffset ("_MainTex", originalOffset);

			OutOfHatchScale = 0;
			OutOfHatch = false;
			captureareaprogress = 0;
			actTimeCapturedAnim = 0;
			MatArea1.SetFloat ("_Capture", capCurve.Evaluate (captureareaprogress) * 0.5f);
			MatArea2.SetFloat ("_Captured", capCurve.Evaluate (captureareaprogress) * 0.5f);
			ConeSize = originalAngle;
			MatArea2.SetFloat ("_Angle", ConeSize / 2f / 180f * Mathf.PI);
			collapseProgress = 0;
		}
		if (!collapsed) {
			if (OutOfHatch) {
				if (OutOfHatchScale < 1) {
					// Deploying grows the area at 1 per second; retracting shrinks it three times
					// faster.
					OutOfHatchScale = Mathf.Min (1, OutOfHatchScale + Time.deltaTime);
					Area.localScale = new Vector3 (Radius * 4, 1f, Radius * 4) * OutOfHatchScale;
				}
			} else if (OutOfHatchScale > 0) {
				OutOfHatchScale = Mathf.Max (0, OutOfHatchScale - Time.deltaTime * 3);
				Area.localScale = new Vector3 (Radius * 4, 1f, Radius * 4) * OutOfHatchScale;
			}
			if (currentTarget != null) {
				LerpToTrueAngle = 0;
				Vector3 Direction = currentTarget.position - transform.position;
				// Bearing of the target and of the current sweep direction, in degrees in the xz
				// plane.
				float angl = Mathf.Atan2 (Direction.z, Direction.x) / Mathf.PI * 180;
				Vector3 Dir = Quaternion.Euler (lineAngle * Vector3.up) * transform.right;
				float myanlg = Mathf.Atan2 (Dir.z, Dir.x) / Mathf.PI * 180;
				float rotspeed = Mathf.Lerp (150, 400, TimeFocus);

				// Turns lineAngle by the wrapped difference between the two bearings, at most
				// rotspeed * deltaTime degrees, where rotspeed runs from 150 to 400 as focus
				// builds. Adding 360 keeps the value positive before the modulo.
				lineAngle = (lineAngle + 360 + Mathf.Clamp (AngleDifference (myanlg, angl), -Time.deltaTime * rotspeed, Time.deltaTime * rotspeed)) % 360f;

				// A target that moves beyond Radius is dropped, and the next branch then decays
				// focus.
				if (Vector3.Distance (currentTarget.transform.position, transform.position) > Radius) {
					currentTarget = null;
				} else {
					// Each frame, the aim point closes a third of the remaining gap.
					posTarget += (currentTarget.position - posTarget) / 3;
					if (TimeFocus < 1) {
						TimeFocus = Mathf.Min (1, TimeFocus + Time.deltaTime / TimeForFirstShot);
						// The shader cone narrows from the half-cone in radians to 0.3 as focus
						// completes. The first shot fires when TimeFocus reaches 1, for example
						// after 1 second when TimeForFirstShot is 1.
						MatArea2.SetFloat ("_Angle", Mathf.Lerp (ConeSize / 2f / 180f * Mathf.PI, 0.3f, TimeFocus));

						if (TimeFocus == 1) {
							FireAt (currentTarget.position);
						}
					} else {
						// Later shots wait for FireReload to run out. FireAt clears and rescans
						// the target, so this only runs if a target was found again.
						if (FireReload > 0) {
							FireReload = Mathf.Max (0, FireReload - Time.deltaTime / TimeBetweenShot);
							if (FireReload == 0) {
								FireAt (currentTarget.position);
							}
						}
					}
				}
			} else {
				if (TimeFocus > 0) {
					// Without a target, focus drains five times faster, in 0.2 seconds.
					TimeFocus = Mathf.Max (0, TimeFocus - Time.deltaTime * 5);
					MatArea2.SetFloat ("_Angle", Mathf.Lerp (ConeSize / 2f / 180f * Mathf.PI, 0.3f, TimeFocus));
				}
				if (LerpToTrueAngle < 1) {
					LerpToTrueAngle = Mathf.Min (1, LerpToTrueAngle + Time.deltaTime);
				}
				lineAngle = Mathf.Lerp (lineAngle, TrueLineAngle, LerpToTrueAngle);

				// Counts down only while there is no target, then rescans.
				if (AlarmCheckForFire > 0) {
					AlarmCheckForFire = Mathf.Max (0, AlarmCheckForFire - Time.deltaTime);
					if (AlarmCheckForFire == 0) {
						CheckForFire ();
					}
				}
			}
		} else {			
			// A collapsed tower recovers once its hatch is fully closed.
			if (myHatch != null && collapsed && myHatch.OpenProgress == 0) {
				collapsed = false;
				transform.GetChild (0).GetComponent<RadioAntenna> ().collapsed = false;
				Captured = false;
				Line1.enabled = true;
				Line2.enabled = true;
				collapsed = false;	
			}
			if (collapseProgress < 1) {
				collapseProgress = Mathf.Min (1, collapseProgress + Time.deltaTime);
				// Over one second, the area keeps its capCurve(1) size for the first half, then
				// follows capCurve from 1 down to 0.
				float actualdist = capCurve.Evaluate (1f - (Mathf.Clamp01 (collapseProgress - 0.5f) * 2));
				Area.localScale = new Vector3 (Radius * 4 * actualdist, 1f, Radius * 4 * actualdist) * OutOfHatchScale;
				// In the first half, the lines blink in steps of 1/12 second, off while floor((1 -
				// p) * 12) is even. After that they stay off.
				if (Mathf.Floor ((1 - collapseProgress) * 12) % 2 == 0 || collapseProgress > 0.5f) {
					Line1.enabled = false;
					Line2.enabled = false;
				} else {
					Line1.enabled = true;
					Line2.enabled = true;
				}
				if (collapseProgress == 1) {
					if (myHatch != null) {
						myHatch.Opened = false;
					}
				}
			}
		}
		// Unfocused, the weapon points straight up; as TimeFocus nears 1 it turns toward
		// posTarget.
		WeaponHolder.forward = Vector3.Lerp (WeaponHolder.position + Vector3.up * 3, posTarget, TimeFocus) - WeaponHolder.position;

		Vector3 abCore2;
		// relCore2 is the sweep direction scaled by Radius, and abCore2 is the same vector turned
		// 90 degrees. Together they form the crosshair axes.
		Vector3 relCore2 = Quaternion.Euler (lineAngle * Vector3.up) * transform.right * Radius;
		Area.forward = relCore2;
		abCore2 = Quaternion.Euler (Vector3.up * 90) * relCore2;
		// The target offset, scaled by focus, is split into its parts along each axis. Each line
		// is shifted sideways to pass through the target, and its half-length shrinks by
		// SinCurveScale of how far the target sits along that line.
		Vector3 ABall2 = Vector3.Lerp (Vector3.zero, posTarget - transform.position, TimeFocus);
		Vector3 vec1 = Vector3.Project (ABall2, abCore2);
		Vector3 vec2 = Vector3.Project (ABall2, relCore2);
		float scale1 = SinCurveScale.Evaluate (vec1.magnitude / abCore2.magnitude) * OutOfHatchScale;
		float scale2 = SinCurveScale.Evaluate (vec2.magnitude / relCore2.magnitude) * OutOfHatchScale;

		Line1.SetPosition (0, transform.position + relCore2 * scale2 + vec1);
		Line1.SetPosition (1, transform.position - relCore2 * scale2 + vec1);
		Line2.SetPosition (0, transform.position + abCore2 * scale1 + vec2);
		Line2.SetPosition (1, transform.position - abCore2 * scale1 + vec2);
		if (Captured) {
			if (actTimeCapturedAnim < timeCapturedAnim) {
				actTimeCapturedAnim += Time.deltaTime * 1.3f;
				// The texture offset moves from 5.5 * (1 - curve(0)) to 5.5 * (1 - curve(1)) as
				// the animation plays.
				float textDeplacement = 5.5f * (1 - animTopScreen.Evaluate (actTimeCapturedAnim / timeCapturedAnim));
				ScreenMat.SetTextureOffset ("_MainTex", new Vector2 (0, textDeplacement));

				// On completion, the tower opens the door, switches the coil to damage type 1,
				// stops targeting rioters and unflags the triggers.
				if (actTimeCapturedAnim >= timeCapturedAnim) {
					GetComponent<DoorOpenCheck> ().Open = true;
					if (myTesla != null) {
						myTesla.damagesToType = 1;
					}
					CaptureComplete.Play ();
                    Sound.Manager.AntennaDing.Play(transform.position);
					CaptureRioters = false;
					AlertNearbyCops ();

                    BuildingTrigger[] triggers = GetComponentsInChildren<BuildingTrigger>();
                    for (int i = 0; i < triggers.Length; i++)
                    {
                        triggers[i].BelongsToElectricAntenna = false;
                    }
				}
			} else {
				// After the animation, the capture tint fills over 0.5 seconds, then the cone
				// widens at 200 degrees per second up to 360.
				if (captureareaprogress < 1) {
					captureareaprogress = Mathf.Min (1, captureareaprogress + Time.deltaTime * 2);
					MatArea1.SetFloat ("_Capture", capCurve.Evaluate (captureareaprogress) * 0.5f);
					MatArea2.SetFloat ("_Captured", capCurve.Evaluate (captureareaprogress) * 0.5f);
				} else {
					if (ConeSize < 360) {
						ConeSize = Mathf.Min (360, ConeSize + Time.deltaTime * 200);
						MatArea2.SetFloat ("_Angle", Mathf.Lerp (ConeSize / 2f / 180f * Mathf.PI, 0.3f, TimeFocus));
					}
				}		
			}
		} else {
			if (delayBeforeCapCheck > 0) {
				delayBeforeCapCheck = Mathf.Max (0, delayBeforeCapCheck - Time.deltaTime);
			} else {
				// Capture needs the Device to be unlit. With a hatch, it also needs the hatch to
				// be at least partly open.
				if (!myDevice.Lit && CanBeCaptured) {
					if (myHatch != null) {
						if (myHatch.OpenProgress > 0) {
							Captured = true;
                            Sound.Manager.AntennaConvert.Play();
						}
					} else {
						Captured = true;
                        Sound.Manager.AntennaConvert.Play();
					}
				}
			}

		}
	}

	void OnTriggerEnter (Collider col)
	{
		
		// Any collider entering the sphere triggers a scan, but only while the tower is not
		// reloading.
		if (FireReload == 0) {
			CheckForFire ();
		}
	}

	public void FireAt (Vector3 pos)
	{
		// Shoots unless the tower still targets rioters after the win animation has played.
		// Reload, target clearing and the rescan happen either way.
		if (!CaptureRioters || !AnarCam.instance.WinAnimationPlayed) {
			myTesla.ShootDevice (pos);
			myTesla.Ammo = 10;
		}
			
		FireReload = 1;
		currentTarget = null;
		CheckForFire ();
	}

	/// <summary>
	/// Only the first call has an effect. It detaches the coil and pushes it at 2 units per second
	/// horizontally toward the rioters' mean point, and the null coil then lets Update rebuild it.
	/// </summary>
	public void BreakAndloseTesla ()
	{
		if (!collapsed) {
			GetComponent<DoorOpenCheck> ().Open = true;
			collapsed = true;
			if (myTesla != null) {
				myTesla.Detach (2, true);
				Vector3 v = PlayerController.meanPointRioters - myTesla.transform.position;
				v = new Vector3 (v.x, 0, v.z);
				myTesla.GetComponent<Rigidbody> ().velocity += v.normalized * 2;
				myTesla = null;
			}
		}
	}

	public void CheckForFire ()
	{
		// Rearms the idle scan timer even when no search happens.
		AlarmCheckForFire = 0.35f;
		Vector3 Dir = Quaternion.Euler (lineAngle * Vector3.up) * transform.right;
		float angle = ConeSize / 2f;
		if (!collapsed) {
			if (currentTarget == null) {
				// Searches only when not collapsed, with no current target, and with the area
				// fully deployed.
				if (OutOfHatch && OutOfHatchScale == 1) {
					Collider[] cols = Physics.OverlapSphere (transform.position, Radius);
					foreach (Collider col in cols) {
						if (col.tag == "Character") {
							CuteCharacters ch = col.GetComponent<CuteCharacters> ();
							int type = col.GetComponent<CuteCharacters> ().type;
							if (ch.alive) {
								if ((type == 0 && CaptureRioters) || (type == 1 && !CaptureRioters)) {
									// The candidate is flattened to the tower's height, so only
									// its horizontal bearing is tested against the half-cone.
									if (Vector3.Angle (Dir, new Vector3 (col.transform.position.x, transform.position.y, col.transform.position.z) - transform.position) < angle) {
										bool dontAddAsTarget = false;
										// A sleeping type-0 character is skipped.
										if (type == 0 && ch.GetComponent<SleepMode> () && ch.GetComponent<SleepMode> ().isSleeping == true) {
											dontAddAsTarget = true;
										}
										if (!dontAddAsTarget) {
											currentTarget = col.transform;
											if (TimeFocus == 0) {
                                                Sound.Manager.MineActivate.Play(transform.position);
											}
											// The first qualifying character wins, and the sound
											// plays only if the tower was not already focused.
											break;
										}
									}
								}
							}
						} else {
							// Mines count only after capture. A matching mine does not stop the
							// loop, so a later mine or character replaces it.
							if (!CaptureRioters && col.tag == "Mine" && Vector3.Distance (col.transform.position, transform.position) <= Radius) {
								if (Vector3.Angle (Dir, new Vector3 (col.transform.position.x, transform.position.y, col.transform.position.z) - transform.position) < angle && !col.GetComponent<Mine> ().Hacked && !col.GetComponent<Mine> ().FixedOnProp) {
									currentTarget = col.transform;
								}
							}
						}
					}
				}
			}
		}
	}

	public void AlertNearbyCops ()
	{
		if (!collapsed) {
			Collider[] cols = Physics.OverlapSphere (transform.position, Radius);
			foreach (Collider col in cols) {
				if (col.tag == "Character") {
					CuteCharacters ch = col.GetComponent<CuteCharacters> ();
					int type = col.GetComponent<CuteCharacters> ().type;
					if (ch.alive) {
                        if (type == 1)
                        {
                        }
					}
				}
			}
		}
	}

	/// <summary>
	/// Wraps the difference into -180 to 180; for 10 and 350, (-340 + 540) % 360 - 180 gives 20.
	/// </summary>
	public float AngleDifference (float ang1, float ang2)
	{
		return (((ang1 - ang2) % 360 + 540) % 360) - 180;
	}

    public void DisableTriggers()
    {
        // Fetches the triggers lazily in case this is called before Start.
        if (triggers == null)
        {
            triggers = GetComponentsInChildren<BuildingTrigger>();
        }
        for (int i = 0; i< triggers.Length; i++)
        {
            // Hides each trigger's mesh as well as disabling the component.
            triggers[i].enabled = false;
            triggers[i].GetComponent<MeshRenderer>().enabled = false;
        }
    }

    public void EnableTriggers()
    {
        if (triggers == null)
        {
            // Same lazy fetch as DisableTriggers, undoing its changes.
            triggers = GetComponentsInChildren<BuildingTrigger>();
        }
        for (int i = 0; i < triggers.Length; i++)
        {
            triggers[i].enabled = true;
            triggers[i].GetComponent<MeshRenderer>().enabled = true;
        }
    }
}
