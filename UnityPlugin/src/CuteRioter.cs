/*
 * Runs one rioter in the crowd. Start picks, textures and tints its head, then builds its particle
 * effects. Update handles idle wandering, sitting, blinking, head tracking, charge effects and
 * speed every frame, while the attack methods chase and hit characters, buildings, boxes, copters
 * and melee hit boxes. Carry and ThrowProps move a prop between the physics world and the head
 * anchor and keep the PlayerController prop counters in step. All shader changes go through
 * BodyBlock and HeadBlock, which Start creates, so ChangeMatFloat and ChangeMatColor must not run
 * before Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Overrides the CuteCharacters hooks for per-frame update, moving, attacking, damage, death and
/// speed, and adds prop carrying, shield and head display on top of them.
/// </summary>
public class CuteRioter:CuteCharacters{
	/// <summary>
	/// -1 lets Start draw a random unlocked head; any other value is used directly as a child index
	/// of headContainer. Monkey forces it to 54.
	/// </summary>
	internal int HeadToUse = -1;

	public Transform headContainer;
	public GameObject sign;
	
	/// <summary>
	/// Fetched in Start from this GameObject. While isSleeping is true, Update skips the idle block
	/// and DamagesReceived ignores every hit.
	/// </summary>
	[HideInInspector] public SleepMode sleepMode;

	/// <summary>
	/// Tracks whether ChargeParticle emission is on, so enableEmission is only written when that
	/// state changes. It starts true, so the first active frame outside the charge window switches
	/// emission off.
	/// </summary>
	internal bool ChargeEmit = true;
	public GameObject carryObject;
	/// <summary>
	/// Copied from the carried prop's ImBomb in Carry and cleared in ThrowProps.
	/// </summary>
	internal bool CarryBomb;
	[HideInInspector] public bool canCarryAnyway = false;
	
	/// <summary>
	/// Range within which the rioter stops pathing toward a building, door or box and starts
	/// striking it.
	/// </summary>
	private float distanceAttackBuilding = 4f;
	public float distanceAttackThrow = 10f;
	/// <summary>
	/// Set from outside, then cleared at the end of each AttackState or AttackBuilding pass, so a
	/// command only takes effect on the pass that follows it.
	/// </summary>
	[HideInInspector] public bool attackCommand = false;
	[HideInInspector] public float attackCommandCharge = 0f;

	/// <summary>
	/// -1 while nothing is carried; otherwise the propsType of the held prop.
	/// </summary>
	public int carryObjectType = -1;

	private Transform particlesContainer;
	private ParticleSystem ParticleChargeComplete;
	private ParticleSystem PickupProp;
	private ParticleSystem ChargeParticle;
	private ParticleSystem sand;
	private ParticleSystem personaldash;
	private ParticleSystem personaldoubledash;


	public bool canHoldSign = true;
	public float repelForceBase = 5f;
	public SkinTexAdapt SkinAdapter;
	public bool DemoHead = false;
	public bool HeadDemonstrationRioter = false;
	public AnimationCurve HeadBounceCurve;
	/// <summary>
	/// Runs from 1 down to 0 at 2 per second, so a bounce lasts 0.5 s. Its value is passed through
	/// HeadBounceCurve to scale the head.
	/// </summary>
	private float HeadBounce = 0f;
    public Color[] skincolors;
    private Color SkinColor;
    
	/// <summary>
	/// Blink timer whose sign carries the state. A positive value counts down with the eyes open;
	/// at 0 it becomes -0.2 and the eyes close. It then counts back up, and at 0 the eyes reopen
	/// and it is reset to 2–5 s.
	/// </summary>
	internal float AlarmEye = -0.01f;
	internal bool inMenuCrowd;
    internal Vector3 menuLookAtPoint = Vector3.zero;

	private Vector3 randomHeadRotation = Vector3.zero;
	private float alarmRandomLookAround = 0f;

	/// <summary>
	/// -1 means not yet chosen. The first menu look picks a speed between 4 and 10 and keeps it.
	/// </summary>
	private float menuLookSpeed = -1f;
	private float randomheadhue = 0.03f;
	/// <summary>
	/// Bonus melee damage is damages * attackCommandCharge * 5, truncated to an int. For example,
	/// damages 10 at charge 0.6 adds 30, for 40 in total.
	/// </summary>
	private float chargeDamageFactor = 5f;
	/// <summary>
	/// Speed lost per unit of stompCharge while charging. A full charge of 1 takes 2 off the speed.
	/// </summary>
	private float chargeDecelerationFactor = 2f;

	/// <summary>
	/// Holds the last stompCharge sent to the shader. The -1 start value makes the first active
	/// frame always send it.
	/// </summary>
	private float displaychargepower = -1f;

	/// <summary>
	/// Raised by Burn and lowered by 1.2 per second in Update. While it is below 1 the head
	/// wobbles.
	/// </summary>
	private float burned;

	/// <summary>
	/// Seconds left during which DefineSpeed keeps moving both dash effects to the rioter;
	/// PersonalDash sets it to 0.5.
	/// </summary>
	private float personaldashfollow;

	/// <summary>
	/// Set by ChangeDemoHead. While true, the joystick no longer tilts the demo head, which eases
	/// back to neutral.
	/// </summary>
	private bool ImHidden;

	internal bool dispenserRioter;

	/// <summary>
	/// True only in LevelTokyoIntroLevel, where the rioter ignores sleepMode.
	/// </summary>
	private bool cantsleepcuzfirstlevel;

	public bool SignHolder;

	// SI LE MEC AIME S'ASSEOIR (quand il a une idle)
	private float AlarmSit = 0f;
	/// <summary>
	/// Seconds of idling without a move order that a rioter who likes to sit waits before sitting;
	/// Start draws it from 1–3.
	/// </summary>
	private float SitThreshold = 1f;
	private bool Sitting = false;
	private bool LikestoSit = false;
	/// <summary>
	/// Fed to the animator as sitActiveBlend. It rises by 3 per second while sitting and falls by 4
	/// per second otherwise, clamped to 0..1.
	/// </summary>
	private float SitBlend;

	/// <summary>
	/// Counts up toward timeIdleMove. When it passes that value, the rioter wanders to a random
	/// point within idleMoveRange of basePositionIdle on both x and z.
	/// </summary>
	private float actTimeIdleMove;
	private float timeIdleMove = 3f;
	private float timeIdleMoveMinLikeToSit = 8f;
	private float timeIdleMoveMin = 4f;
	private float timeIdleMoveMax = 12f;
	private float idleMoveRange = 4f;
	/// <summary>
	/// Countdown to the next idle head or stretch animation. Start draws the first wait from 1–10 s
	/// and later waits come from 10–25 s.
	/// </summary>
	private float SpecialIdleAlarm = 3f;
	/// <summary>
	/// True while idle mode is off, and then each frame re-anchors basePositionIdle on the current
	/// position.
	/// </summary>
	private bool needToSetPositionIdle = true;

	[HideInInspector] public GameObject myShield;

	public AnimationCurve animShowShield;
	public AnimationCurve animHideShield;

	public bool bigHead;
	public AnimationCurve animBigHead;

	/// <summary>
	/// Vector3.zero counts as "not set yet" when the first wander happens.
	/// </summary>
	private Vector3 basePositionIdle = Vector3.zero;

	private Renderer BodyRender;
	private Renderer HeadRender;

	/// <summary>
	/// BodyBlock is shared by the body, every KimonoParts renderer and MoumoutePart. The head keeps
	/// its own block, so each material change has to be written to both.
	/// </summary>
	private MaterialPropertyBlock BodyBlock;
	private MaterialPropertyBlock HeadBlock;

	private Texture headTexture;

	public ParticleSystem DeadParticle;

	[HideInInspector] public bool makeSound = true;

	internal bool Monkey;

	private bool feedbackLife = true;

	public Renderer[] KimonoParts;
	public Renderer MoumoutePart;
	
	private Mesh MyHeadMesh;

	/// <summary>
	/// Hands out the current head mesh, texture and skin colour and the head renderer's material.
	/// In Unity, reading Renderer.material gives a per-renderer material instance. HeadRender is
	/// only set once Start has run.
	/// </summary>
	public void GiveHeadAndMat(out Mesh headmesh, out Material headmat, out Texture tex, out Color skinColor){
		headmat = HeadRender.material;
		tex = headTexture;
		headmesh = MyHeadMesh;
		skinColor = SkinColor;
	}

    /// <summary>
    /// Static cache of unlocked head indices shared by every rioter. The first Start that finds it
    /// empty fills it from the save data, and nothing in this class clears it.
    /// </summary>
    public static List<int> pickables = new List<int>();

	public override void Start(){
		base.Start();

		// A random idle speed from 0.25 to 1 per rioter keeps the crowd's idle loops out of step.
		animator.SetFloat("idleMultiplier",Random.Range(0.25f,1f));

		// Half of the rioters like to sit, except the named first rioter, demonstration rioters,
		// and rioters in the two listed levels.
		if (Random.Range(0,2) == 0 && !HeadDemonstrationRioter && name !="Rioter_FirstEver" && Application.loadedLevelName != "LevelAnarlandBoss_Phase1" && Application.loadedLevelName != "LevelTokyo01"){
			LikestoSit = true;
		}

		SitThreshold = Random.Range(1f,3f);

		SpecialIdleAlarm = (Random.Range(1f,10f));

		// Only objects tagged Character are added to the rioter total.
		if (AnarCam.instance != null && this.tag == "Character"){
			AnarCam.instance.Total_Rioter++;
		}

		particlesContainer = this.transform.FindChild("Particles");

		// The six particle fields are only created outside MenuFinal, so in that scene they stay
		// null. Charge toggling, Carry, PersonalDash and PlayFullChargeEffect all use them.
		if (Application.loadedLevelName != "MenuFinal"){
			GameObject personaldashgo = GameObject.Instantiate(Resources.Load("Prefabs/Particles/PE - DashRioter", typeof(GameObject)))as GameObject;
			// Each effect is first parented to the rioter so that localPosition places it relative
			// to the body, and is then moved to another parent.
			personaldashgo.transform.parent = this.transform;
			personaldashgo.transform.localPosition = Vector3.up * 0.9f + Vector3.forward * 0.5f;
			// Reparented to ManagerGame, so the dash effect stays in place in the world instead of
			// following the rioter. DefineSpeed drags it along only while personaldashfollow is
			// positive.
			personaldashgo.transform.parent = ManagerGame.instance.transform;
			personaldash = personaldashgo.GetComponent<ParticleSystem>();

			GameObject personaldoubledashgo = GameObject.Instantiate(Resources.Load("Prefabs/Particles/PE - DoubleDashRioter", typeof(GameObject)))as GameObject;
			personaldoubledashgo.transform.parent = this.transform;
			personaldoubledashgo.transform.localPosition = Vector3.up * 0.9f + Vector3.forward * 0.5f;
			personaldoubledashgo.transform.parent = ManagerGame.instance.transform;
			personaldoubledash = personaldoubledashgo.GetComponent<ParticleSystem>();

			GameObject pickupProps = GameObject.Instantiate(Resources.Load("Prefabs/Particles/PE - PickupProp", typeof(GameObject)))as GameObject;
			pickupProps.transform.parent = this.transform;
			pickupProps.transform.localPosition = Vector3.up * 0.9f;
			// These effects go under the Particles child, so they keep following the rioter.
			pickupProps.transform.parent = particlesContainer;
			PickupProp = pickupProps.GetComponent<ParticleSystem>();

			GameObject chargeComplete = GameObject.Instantiate(Resources.Load("Prefabs/Particles/PE - ChargeComplete", typeof(GameObject)))as GameObject;
			chargeComplete.transform.parent = this.transform;
			chargeComplete.transform.localPosition = Vector3.up * 0.9f;
			chargeComplete.transform.parent = particlesContainer;
			ParticleChargeComplete = chargeComplete.GetComponent<ParticleSystem>();

            GameObject chargeParticle = GameObject.Instantiate(Resources.Load("Prefabs/Particles/PE - RiotChargeLoad", typeof(GameObject))) as GameObject;
            chargeParticle.transform.parent = this.transform;
            chargeParticle.transform.localPosition = Vector3.up * 0.9f;
            chargeParticle.transform.parent = particlesContainer;
            // Emission starts off. Update switches it on while the stomp charge is between 0.2 and
            // 1.
            chargeParticle.GetComponent<ParticleSystem>().enableEmission = false;
            ChargeParticle = chargeParticle.GetComponent<ParticleSystem>();
        }

		RioterBox mybox = null; 

		// A parent RioterBox is kept only if its UnlockBox is set; that box later receives a copy
		// of this head's material and mesh.
		if(transform.parent != null){
			mybox = transform.parent.GetComponent<RioterBox>();
			if (mybox != null && !mybox.UnlockBox){
				mybox = null;
			}
		}

		int selecthead = 0;
        if(AnarCam.instance != null) { 
	        // The first rioter to get here while MonkeyInCrowd is false claims it and becomes
	        // Monkey. Later rioters see the flag set and keep a normal head.
	        if (AnarCam.instance.MonkeyShouldBeInCrowd || Application.loadedLevelName == "LevelAnarlandBoss_Phase1"){
	        	if(!AnarCam.instance.MonkeyInCrowd){
	        		Monkey = true;
		        	AnarCam.instance.MonkeyInCrowd = true;
	        	}
	        }
	    }

	    if (Monkey){
	    	HeadToUse = 54;
	    }

		if (HeadToUse == -1) {
     
            // An unset save key returns -1, so only heads saved as 1 are added, and head 54 is
            // always left out. If none qualify, heads 5, 6 and 17 are used.
            if(pickables.Count <= 0) {
                for(int i = 0; i < headContainer.childCount;i++) {
                    if(SaveLoad.GetInt("Head_" + i.ToString(),-1) == 1 && i != 54) {
                        pickables.Add(i);
                    }
                }
                if(pickables.Count == 0) {
                    pickables.Add(5);
                    pickables.Add(6);
                    pickables.Add(17);
                }
            }
           
            // Random.Range with ints excludes the upper bound, so every index in the list can be
            // drawn.
            selecthead = pickables[Random.Range(0,pickables.Count)];
        }
        else {
			selecthead = HeadToUse;
		}

		// A head with a child variant uses that variant in one case out of four.
		bool crazy = false;
		if (headContainer.GetChild (selecthead).childCount != 0 && Random.Range (0, 4) == 0) {
			crazy = true;
		}
		
		// Heads that were not chosen are destroyed, unless this is a demonstration rioter that
		// hides them so ChangeDemoHead can switch later. Unity delays Destroy until the end of the
		// frame, so GetChild indices stay valid during the loop.
		for(int i = 0; i < headContainer.childCount;i++){
			if (i == selecthead){
				if (!crazy){
					headContainer.GetChild (i).GetComponent<Renderer> ().enabled = true;
				} else {
					headContainer.GetChild (i).GetComponent<Renderer> ().enabled = false;
					headContainer.GetChild (i).GetChild (0).GetComponent<Renderer> ().enabled = true;
				}
			} else {
				if(!HeadDemonstrationRioter){
					Destroy (headContainer.GetChild (i).gameObject);					
				} else {
					headContainer.GetChild (i).GetComponent<Renderer> ().enabled = false;
				}
			}
		}
		
		if (!crazy){
			myhead = headContainer.GetChild (selecthead).gameObject;
		} else {
			myhead = headContainer.GetChild (selecthead).GetChild (0).gameObject;
		}
		
		BodyRender = BodyObject.GetComponent<Renderer> ();
		BodyBlock = new MaterialPropertyBlock ();
		// The body block is read from the renderer and then pushed to the kimono and MoumoutePart
		// renderers, so they start with the body's values.
		BodyRender.GetPropertyBlock (BodyBlock);

		foreach (Renderer r in KimonoParts){
			r.SetPropertyBlock(BodyBlock);
		}

		MoumoutePart.SetPropertyBlock(BodyBlock);
		

		HeadRender = myhead.GetComponent<Renderer> ();
		MyHeadMesh = HeadRender.GetComponent<MeshFilter> ().mesh;
		HeadBlock = new MaterialPropertyBlock ();
		HeadRender.GetPropertyBlock (HeadBlock);
		// MeshTex maps the head index to an index into RioterTex, so different heads can share a
		// texture.
		headTexture = SkinAdapter.RioterTex[SkinAdapter.MeshTex[selecthead]];
		HeadBlock.SetTexture ("_MainTex", headTexture);
		HeadRender.SetPropertyBlock (HeadBlock);

		if (mybox != null) {
			mybox.headmat = Object.Instantiate(HeadRender.material);
			mybox.headmat.SetTexture("_MainTex",SkinAdapter.RioterTex[SkinAdapter.MeshTex[selecthead]]);
			mybox.headmesh = myhead.GetComponent<MeshFilter>().mesh;
		}

		// Pushed to the shader through both property blocks; GiveHeadAndMat returns it later.
		SkinColor = skincolors[Random.Range(0, skincolors.Length)];
		ChangeMatColor("_SkinColor", SkinColor);

		ChangeMatFloat("_HueShift", Random.Range(-randomheadhue, randomheadhue));

        int clothesId = SaveLoad.GetInt("RioterClothes",0);
		// Shirt index = clothesId * 3 plus a random variant 0–2, with no variant for clothesId 0.
		// For example, clothesId 2 gives 6, 7 or 8, and clothesId 0 always gives 0.
		ChangeMatFloat ("_Shirt", clothesId * 3 + ((clothesId == 0)?0:Random.Range(0,3)));
		// Kimono parts are visible only for clothes 1 and MoumoutePart only for clothes 4.
		foreach (Renderer r in KimonoParts){
			r.enabled = clothesId == 1;			
		}
		MoumoutePart.enabled = clothesId == 4;
		
		if (type == 0){
			int rand = Random.Range(0,5);
			// For type 0 rioters that are allowed to hold a sign, one in five does; the others
			// hide the sign renderer.
			if (rand == 0 && canHoldSign){
				animator.SetBool("hasSign",true);
			} else {
				if(sign){
					sign.GetComponent<Renderer>().enabled = false;
				}
				animator.SetBool("hasSign",false);
			}
		}

		if (Application.loadedLevelName == "LevelTokyoIntroLevel") {
			cantsleepcuzfirstlevel = true;
		}

		AlarmEye = Random.Range(1f,3f);
		sleepMode = GetComponent<SleepMode>();
		
		// A sleeping rioter starts with closed eyes. AlarmEye is set just below zero, so the blink
		// loop reopens the eyes 0.01 s after it wakes.
		if (sleepMode.isSleeping && !cantsleepcuzfirstlevel){
			ChangeMatFloat("_EyeClose",1f);
			AlarmEye = -0.01f;
			animator.SetBool("sleeping",true);
		}

		goToPoint = transform.position;
		
		// Half of the rioters get a sitting pose blend of 1.
		if(Random.Range(0,2) == 0){
			animator.SetFloat ("sitBlend",1f);
		}

		timeIdleMove = Random.Range(timeIdleMoveMin,timeIdleMoveMax);

		// The first rioter to start under an AnarCam whose PropTrailTest is false sets it and
		// spawns one of each prop trail prefab under itself; later rioters skip this.
		if(AnarCam.instance != null && !AnarCam.instance.PropTrailTest){
			AnarCam.instance.PropTrailTest = true;
			for(int i = 0; i < 2; i++){
				string prefab = (i == 0)?"Prefabs/Divers/PropTrailExplosive":"Prefabs/Divers/PropTrail";
				GameObject proptrail = Instantiate((Resources.Load(prefab)) as GameObject); 
				proptrail.transform.parent = this.transform;
				proptrail.transform.localPosition = Vector3.zero;
			}
		}

	}


	public override void Update(){
		// Everything in this block needs the rioter alive and not stunned. Shield rotation and
		// base.Update below run in any case.
		if (alive && !isStun){
			
			if (this.hitshine>0){
				// Decays at 4.5 per second, so a full flash of 1 fades in about 0.22 s.
				hitshine = Mathf.Max (0, hitshine - Time.deltaTime * 4.5f);
				ChangeMatFloat ("_Hit", hitshine);
				if (DemoHead){
					// The demo head writes to its material directly rather than through HeadBlock.
					myhead.GetComponent<Renderer>().material.SetFloat("_Hit",hitshine);
				}

			}
			
			if (burned > 0){
				burned = Mathf.Max (0, burned - Time.deltaTime * 1.2f);
				if (burned < 1){
					// The wobble swings ±40 * burned degrees around z, so the amplitude shrinks as
					// the burn fades: at burned 0.5 it swings up to 20°.
					headContainer.localRotation= Quaternion.Euler(new Vector3(0,270,270 + Mathf.Sin(burned * 35) * 40 * burned));
				}
				ChangeMatFloat("_Burned",Mathf.Clamp01(burned));
			}

			if (HeadBounce != 0){
				HeadBounce = Mathf.Max(HeadBounce - Time.deltaTime * 2f,0);
				float test = HeadBounceCurve.Evaluate(HeadBounce) * 1f;
				// Scales the head's parent so x and y grow by the curve value while z shrinks by
				// the same amount.
				myhead.transform.parent.localScale = new Vector3(1f + test,1f + test,1f - test);
			}

			if (!sleepMode.isSleeping || cantsleepcuzfirstlevel){

				// Wandering only happens while the player is idle outside boss levels. Every
				// timeIdleMove seconds the rioter moves to a point within ±4 of basePositionIdle,
				// and in one case out of three it also jumps for joy.
				if (PlayerController.instance.idleActive && !PlayerController.instance.bossLevel){
					actTimeIdleMove += Time.deltaTime;
					if (actTimeIdleMove > timeIdleMove){
						if (basePositionIdle == Vector3.zero){
							basePositionIdle = transform.position;
						}
						
						actTimeIdleMove = 0;
						
						// Sitters wait longer between wanders, with a minimum of 8 s instead of 4.
						if(LikestoSit){
							timeIdleMove = Random.Range(timeIdleMoveMinLikeToSit,timeIdleMoveMax);
						} else {
							timeIdleMove = Random.Range(timeIdleMoveMin,timeIdleMoveMax);
						}
						GoTo (basePositionIdle + new Vector3(Random.Range(-idleMoveRange,idleMoveRange),0,Random.Range(-idleMoveRange,idleMoveRange)));
						
						if (Random.Range(0,3) == 0){
							animator.SetTrigger ("joyjumpTrigger");
						}
					}
					// Setting this false before the check below keeps basePositionIdle fixed while
					// idle mode lasts.
					needToSetPositionIdle = false;
				} else {
					actTimeIdleMove = 0;
					needToSetPositionIdle = true;
				}
				
				if (needToSetPositionIdle){
					basePositionIdle = transform.position;
					// Random.Range(1,3) gives 1 or 2, so the first wander comes 1–2 s after idle
					// mode starts. For example, timeIdleMove 7 gives a timer of 5 or 6.
					actTimeIdleMove = timeIdleMove - Random.Range(1,3) ;
				}
				
				if (SpecialIdleAlarm > 0){
					SpecialIdleAlarm = Mathf.Max (0,SpecialIdleAlarm - Time.deltaTime );
					if(SpecialIdleAlarm == 0){
						SpecialIdleAlarm = Random.Range(10f,25f);



						// The idle animation is skipped while the rioter holds a prop or sits, but
						// the alarm is re-armed anyway. A stretch also restarts the wander timer.
						if (animator.GetFloat ("holdBlend") == 0 && !Sitting){
							if(Random.Range(0,2) == 0){
								animator.SetTrigger ("idleHeadTrigger");
							} else {
								animator.SetTrigger ("idleStretchTrigger");
								actTimeIdleMove = 0f;
							}
						}
					}				
				}
				
				// AlarmSit accumulates while the rioter is not sitting. Once it passes
				// SitThreshold the rioter sits, and GoTo clears both values.
				if(LikestoSit){
					if(!Sitting){
						AlarmSit += Time.deltaTime;
						if (AlarmSit > SitThreshold){
							Sitting = true;
							actTimeIdleMove = 0f;
						}
					
						if (SitBlend > 0){
							SitBlend = Mathf.Max(0, SitBlend - Time.deltaTime * 4f);
							animator.SetFloat("sitActiveBlend",SitBlend);
						}
					
					} else if (SitBlend < 1){
					
						SitBlend = Mathf.Min(1, SitBlend + Time.deltaTime * 3);
						animator.SetFloat("sitActiveBlend",SitBlend);
					
					}
				
				}
				
				if(SignHolder){
					animator.SetBool ("holdmenusign",true);
				}
				
				if (DemoHead){
					float mulearth = 0f;
					if(!ImHidden){
						mulearth = 1f;
					}
					// The right stick tilts the head up to ±20° on x and ±60° on z, eased at 3 per
					// second. While hidden, the multiplier is 0 and the head settles back to
					// neutral.
					headContainer.localRotation = Quaternion.Lerp(headContainer.localRotation, Quaternion.Euler(new Vector3(0 + Input.GetAxis("Vertical Right Joystick") * 20 * mulearth, 270, 270 - Input.GetAxis("Horizontal Right Joystick") * 60 * mulearth)),Time.deltaTime * 3f);
				} else if (inMenuCrowd || dispenserRioter){
					
					// The head only turns when the look point lies within 90° of the parent's up
					// axis.
					if(Vector3.Angle(headContainer.parent.up,menuLookAtPoint - headContainer.parent.position) < 90f){
					
						Vector3 lookdir = menuLookAtPoint - headContainer.position;
						// t is a horizontal side vector and b is perpendicular to both it and the
						// look direction. LookRotation(b, t) therefore gives a head frame aimed at
						// the point, which is then turned by the random yaw offset.
						Vector3 t = Vector3.Cross(lookdir, Vector3.up);
						Vector3 b = -Vector3.Cross(lookdir, t);
						
						if(menuLookSpeed == -1f){
							menuLookSpeed = Random.Range(4f, 10f);
						}
						
						// Turning stops once the head is within 4° of the target, so the lerp does
						// not creep forever.
						if(Quaternion.Angle(headContainer.rotation, Quaternion.Euler(Vector3.up * randomHeadRotation.y) * Quaternion.LookRotation(b, t)) > 4f){
							headContainer.rotation = Quaternion.Lerp(headContainer.rotation, Quaternion.Euler(Vector3.up * randomHeadRotation.y) * Quaternion.LookRotation(b, t), Time.deltaTime * menuLookSpeed);
						}
					}
					
					// Glance cycle. A zero randomHeadRotation means the rioter is looking at the
					// point. When the timer runs out, it has a one-in-three chance to add a 20–60
					// magnitude offset (only its y is used as yaw) for 2–3 s; otherwise it checks
					// again after 1–4 s. After a glance it looks back for 4–10 s.
					alarmRandomLookAround = Mathf.Max(0f, alarmRandomLookAround - Time.deltaTime);
					if (alarmRandomLookAround == 0f) {
						if(randomHeadRotation == Vector3.zero){
							if(Random.Range(0,3) == 0){
								randomHeadRotation = Random.insideUnitSphere * Random.Range(20f, 60f);
								alarmRandomLookAround = Random.Range(2f, 3f);
							} else {
								alarmRandomLookAround = Random.Range(1f, 4f);
							}
						} else {
							randomHeadRotation = Vector3.zero;
							alarmRandomLookAround = Random.Range(4f, 10f);
						}
					}
				}
				
				if (AlarmEye > 0){
					AlarmEye -= Time.deltaTime;
					if (AlarmEye <= 0){
						AlarmEye = -0.2f;
						ChangeMatFloat("_EyeClose",1f);
					}
				} else if (AlarmEye < 0){
					AlarmEye += Time.deltaTime;
					if (AlarmEye >= 0){
						AlarmEye = Random.Range(2f,5f);
						ChangeMatFloat("_EyeClose",0f);		
					}
				}
				
			}
			
			if (characterActive){
				
				// The charge value is only sent to the shader when it changes.
				if (PlayerController.stompCharge != displaychargepower){
					ChangeMatFloat("_Charge",PlayerController.stompCharge);
					displaychargepower = PlayerController.stompCharge;
				}
				
				// The charge particles emit only while the stomp charge is strictly between 0.2
				// and 1.
				if (PlayerController.stompCharge > 0.2f && PlayerController.stompCharge < 1f){
					if (!ChargeEmit){
						ChargeEmit = true;
						ChargeParticle.GetComponent<ParticleSystem>().enableEmission = true;
					}
				} else {
					if (ChargeEmit){
						ChargeEmit = false;
						ChargeParticle.GetComponent<ParticleSystem>().enableEmission = false;
					}
				}
				
				DefineSpeed();


				// Keeps the head size in line with the skill. BigHead sets bigHead before its
				// first yield, and Unity runs a coroutine up to its first yield inside
				// StartCoroutine, so the next frame does not start it again.
				if(!bigHead){
					if(BoulonTech.Instance.skill_SuperCute.Unlocked){
						StartCoroutine (BigHead());
					}
				} else {
					if(!BoulonTech.Instance.skill_SuperCute.Unlocked){
						StartCoroutine (BigHead(false));
	
					}
				}
			} else {
				// Inactive rioters only reset the flag. The particle emission itself is left as it
				// is.
				if (ChargeEmit){
					ChargeEmit = false;
				}
			}
		}

		if (PlayerController.instance.shieldActivated){
			RotateShield();
		}
		base.Update();
	}
	
	public override void GoTo(Vector3 _goToPoint){
		// Orders are ignored unless the rioter is available and alive. A move order clears
		// attackTarget, so moving cancels an attack.
		if (IsAvailable (false) && alive) {
			
			attackTarget = null;
			base.GoTo (_goToPoint);
			
			// Every move order clears AlarmSit and Sitting, so a sitter sits again only after
			// SitThreshold without orders; the threshold test can never pass with AlarmSit at 0.
			if (!navMeshFree) {
				// SetDestination is only called on an agent that is on the NavMesh; Unity reports
				// an error for agents off it.
				if (navMeshAgent != null && navMeshAgent.isOnNavMesh) {
					navMeshAgent.SetDestination (goToPoint); 
				}
				
				if (LikestoSit){
					AlarmSit = 0f;
					Sitting = false;
					if (AlarmSit > SitThreshold){
						Sitting = true;
						actTimeIdleMove = 0f;
					}
				}
			}
		}
	}

	
	/// <summary>
	/// Keeps the larger of the current and the new burn and adds 0–0.1 of jitter, so rioters burned
	/// by the same value wobble slightly out of step.
	/// </summary>
	public void Burn(float val){
		burned = Mathf.Max(burned, val + Random.Range(0,0.1f));
	}
	
	public override void Attack(GameObject _attackTarget){
		base.Attack(_attackTarget);	
	}
	/// <summary>
	/// First moves toward non-character targets: buildings and doors further away than
	/// distanceAttackBuilding, unopened boxes, living copters below a height of 0.3, and melee hit
	/// boxes. Character targets are then fought here, and every other target goes to
	/// AttackBuilding. attackTarget is read right after base.AttackState, so it has to be set at
	/// that point.
	/// </summary>
	public override void AttackState(){
		base.AttackState ();
		
		CuteCharacters attackTargetCuteCharacters = null;
		
		if (attackTarget.GetComponent<CuteCharacters>()) { // Ça vaut pour tous les cops, ainsi que le cadeau du brinks, le bateau, le cadien (pour lequel il faut d'abord le activateCuteCharacter pour que le script CoucheElec s'active)
			attackTargetCuteCharacters = attackTarget.GetComponent<CuteCharacters>();	
		} else if (attackTarget.GetComponent<BuildingTrigger>()) { // Les immeubles et les portes (les immeubles penver les portes whateverseu)
			BuildingTrigger bat = attackTarget.GetComponent<BuildingTrigger>();
			if (bat.TypeOfTrigger == TriggerType.Building && ! bat.building.collapsed) {
				if(Vector3.Distance(transform.position,attackTarget.transform.position) > distanceAttackBuilding){ 
					navMeshAgent.SetDestination(attackTarget.transform.position);
				}
			}
			if (bat.TypeOfTrigger == TriggerType.Door && ! bat.door.collapsed && Vector3.Distance(transform.position,attackTarget.transform.position) > distanceAttackBuilding){ 
				if(Vector3.Distance(transform.position,attackTarget.transform.position) > distanceAttackBuilding){ 
					navMeshAgent.SetDestination(attackTarget.transform.position);
				}
			}
		} else if (attackTarget.GetComponent<RioterBox>()){
			RioterBox mybox = attackTarget.GetComponent<RioterBox>();
			if (!mybox.Opened && Vector3.Distance(transform.position,attackTarget.transform.position) > distanceAttackBuilding){ 
				navMeshAgent.SetDestination(attackTarget.transform.position);
			}
		} else { // Les hélico, voilà
			Copter cter = attackTarget.GetComponent<Copter>();
			if (cter != null) {
				if(cter.Alive){
					if(attackTarget.transform.position.y < 0.3f){
						navMeshAgent.SetDestination(attackTarget.transform.position);
					}
				}
			} else {
				MeleeHitBox mhb = attackTarget.GetComponent<MeleeHitBox>();
				if (mhb!= null) {
					navMeshAgent.SetDestination(mhb.transform.position);
				}
			}		
		}
		
		if (attackTargetCuteCharacters ) {
			
			if (!attackTargetCuteCharacters.alive) {
				attackTarget = null;
				
			} else {
				// A carried prop is thrown at an enemy closer than distanceAttackThrow, unless its
				// propsType is 1 or 2. The throw force is the distance + 1, so a target 6 away
				// gets a velocity change of 7.
				if(carryObject) {
					float distance = Vector3.Distance (transform.position, attackTarget.transform.position);	//Distance de l'ennemi
					
					if (distance < distanceAttackThrow) {	//Si l'ennemi est assez proche
						
						Props props = carryObject.GetComponent<Props>();
						if(props.propsType != 1 && props.propsType != 2){
							ThrowProps (attackTarget.transform.position, distance+1);				//Lancer le props dans sa direction
						}
					}
				}

				if (canAttack) {
				
					//- THE ATTACK -//
				
					float localdistanceAttack = distanceAttack + (attackTargetCuteCharacters.navMeshAgent.radius / 2 * attackTargetCuteCharacters.transform.localScale.x + navMeshAgent.radius / 2 * transform.localScale.x);
					if (Vector3.Distance (transform.position, attackTarget.transform.position) <= localdistanceAttack) {
						// A hit needs both the cooldown to have passed and a pending attack
						// command. The rioter stops, faces the target and deals base damage plus
						// the charge bonus.
						if(actTimeAttack > timeAttack && attackCommand){
							transform.LookAt(attackTarget.transform.position);
							actTimeAttack = 0;
							int totaldamages = damages;
							ChangeMatFloat("_Charge",PlayerController.stompCharge);
							navMeshAgent.velocity = Vector3.zero;
							totaldamages += (int)(damages * attackCommandCharge * chargeDamageFactor);

							attackTargetCuteCharacters.DamagesReceived(totaldamages, gameObject);
							Sound.Manager.MeleeFight.Play();

							if (!attackTargetCuteCharacters.alive) {
								attackTarget = null;
								attackTarget = FindClosestEnemy ();		//Nouvelle cible
							}
							if (attackCommand) {
								attackTarget = null;
							}
							
							animator.SetTrigger ("fightTrigger");
						}
					} else {
						
						
						
						//- SI PAS DE COOLDOWN, GOSAUTERLECOP ET CHOPPE CE PUTAIN D'ENCULÉ -//
						if(attackCommand && actTimeAttack > timeAttack){
							animator.SetTrigger ("fightTrigger");
							if (!navMeshFree)
							{
								navMeshAgent.SetDestination(attackTarget.transform.position);
								navMeshAgent.velocity = (attackTarget.transform.position - transform.position).normalized * 10f;
							} 
							actTimeAttack = 0;
						}
						
						// While the target is within distanceFindEnemies but out of reach, time
						// builds up; after TimeAttackSwitchTarget the rioter re-targets the
						// closest cop.
						if (Vector3.Distance (transform.position, attackTarget.transform.position) < distanceFindEnemies) {
							actTimeAttackSwitchTarget += Time.deltaTime;
							if (actTimeAttackSwitchTarget > TimeAttackSwitchTarget) {
								actTimeAttackSwitchTarget = 0;
								attackTarget = FindClosestEnemy ();
							}
						}
					}
				}
				
				// The command is used up on every pass against a living character, whether it hit
				// or not.
				attackCommand = false;
			}
		} else {
			AttackBuilding();
		}
	}
	
	public override void DeadState(){
		base.DeadState ();
		// Stops the charge particles on death; a non-kinematic body also gets a downward push.
		if (ChargeEmit){
			ChargeEmit = false;
			ChargeParticle.GetComponent<ParticleSystem>().enableEmission = false;
		}

		if(!GetComponent<Rigidbody>().isKinematic){
			GetComponent<Rigidbody>().AddForce(new Vector3(0,-10f,0));
		}
	}
	
	/// <summary>
	/// Handles targets that are not CuteCharacters. Buildings, doors and antennas are dropped once
	/// collapsed. Boxes, copters and MeleeHitBoxes use a reach of distanceAttack + 2 minus half the
	/// scaled agent radius: for example, 1 + (2 - 0.15) = 2.85.
	/// </summary>
	public void AttackBuilding(){
		if (attackTarget.GetComponent<BuildingTrigger>()) {
			
			//- AU CAS OU C'EST UN BATIMENT VOYONS !!! -//
			bool attackBuildingIsCollapsed = false;
			if (attackTarget.GetComponent<BuildingTrigger>().TypeOfTrigger == TriggerType.Building) {
				if(attackTarget.GetComponent<BuildingTrigger>().building.collapsed){
					attackBuildingIsCollapsed = true;
				}
			}
			if (attackTarget.GetComponent<BuildingTrigger>().TypeOfTrigger == TriggerType.Door) {
				if(attackTarget.GetComponent<BuildingTrigger>().door.collapsed){
					attackBuildingIsCollapsed = true;
				}
			}
			
			if (attackTarget.GetComponent<BuildingTrigger>().TypeOfTrigger == TriggerType.Antenna) {
				if(attackTarget.GetComponent<BuildingTrigger>().antenna.collapsed){
					attackBuildingIsCollapsed = true;
				}
			}
			
			if (attackBuildingIsCollapsed){
				attackTarget = null;
			} else if (Vector3.Distance(transform.position,attackTarget.transform.position) < distanceAttackBuilding){

				// Buildings use their own timer here. A hit only plays the fight animation and
				// sets checkRioters on the trigger; no damage is dealt in this method.
				actTimeAttack += Time.deltaTime;
				if (actTimeAttack > timeAttack) {
					actTimeAttack = 0;
					animator.SetTrigger ("fightTrigger");
					
					attackTarget.GetComponent<BuildingTrigger>().checkRioters = true;
					
				}	
				
			}
		} else if (attackTarget.GetComponent<RioterBox>()){
		
			
			if (canAttack) {
			
			//- THE ATTACK -//
			
				float localdistanceAttack = distanceAttack + (2f - navMeshAgent.radius / 2 * transform.localScale.x);
				if (Vector3.Distance (transform.position, attackTarget.transform.position) <= localdistanceAttack) {
					if(actTimeAttack > timeAttack && attackCommand){
							transform.LookAt(attackTarget.transform.position);
							actTimeAttack = 0;
							int totaldamages = damages;
							ChangeMatFloat("_Charge",PlayerController.stompCharge);
							navMeshAgent.velocity = Vector3.zero;
							totaldamages += (int)(damages * attackCommandCharge * chargeDamageFactor);

							// A box takes its hit through Damage with the rioter's position.
							attackTarget.GetComponent<RioterBox>().Damage(transform.position);
							Sound.Manager.MeleeFight.Play();


						
							if (attackCommand) {
								attackTarget = null;
							}
							
							animator.SetTrigger ("fightTrigger");
					}
				} else {
					
					
					
					//- SI PAS DE COOLDOWN, GOSAUTERLECOP ET CHOPPE CE PUTAIN D'ENCULÉ -//
					if(attackCommand && actTimeAttack > timeAttack){
						animator.SetTrigger ("fightTrigger");
						navMeshAgent.SetDestination(attackTarget.transform.position);
							navMeshAgent.velocity = (attackTarget.transform.position - transform.position).normalized * 10f;
		 
							actTimeAttack = 0;
					}
					

					
					if (Vector3.Distance (transform.position, attackTarget.transform.position) < distanceFindEnemies) {
						actTimeAttackSwitchTarget += Time.deltaTime;
						if (actTimeAttackSwitchTarget > TimeAttackSwitchTarget) {
							actTimeAttackSwitchTarget = 0;
							attackTarget = FindClosestEnemy ();
						}
					}
				}
			}
			attackCommand = false;
		} else { 
		
			Copter cter = attackTarget.GetComponent<Copter>();
			if (cter != null) {
				if (canAttack) {
			
					//- THE ATTACK -//
			
					float localdistanceAttack = distanceAttack + (2f - navMeshAgent.radius / 2 * transform.localScale.x);
					if (Vector3.Distance (transform.position, attackTarget.transform.position) <= localdistanceAttack) {
						if(actTimeAttack > timeAttack && attackCommand){
							transform.LookAt(attackTarget.transform.position);
							actTimeAttack = 0;
							int totaldamages = damages;
							ChangeMatFloat("_Charge",PlayerController.stompCharge);
							navMeshAgent.velocity = Vector3.zero;
							totaldamages += (int)(damages * attackCommandCharge * chargeDamageFactor);

							// Copters and hit boxes take a fixed 5 per hit.
							cter.Damage(5);
							Sound.Manager.MeleeFight.Play();

							if (attackCommand) {
								attackTarget = null;
							}
						
							animator.SetTrigger ("fightTrigger");
						}
					} else {
					
					
					
						//- SI PAS DE COOLDOWN, GOSAUTERLECOP ET CHOPPE CE PUTAIN D'ENCULÉ -//
						if(attackCommand && actTimeAttack > timeAttack){
							animator.SetTrigger ("fightTrigger");
							navMeshAgent.SetDestination(attackTarget.transform.position);
							navMeshAgent.velocity = (attackTarget.transform.position - transform.position).normalized * 10f;
 
							actTimeAttack = 0;
						}
					
						if (Vector3.Distance (transform.position, attackTarget.transform.position) < distanceFindEnemies) {
							actTimeAttackSwitchTarget += Time.deltaTime;
							if (actTimeAttackSwitchTarget > TimeAttackSwitchTarget) {
								actTimeAttackSwitchTarget = 0;
								attackTarget = FindClosestEnemy ();
							}
						}
					}
				}
			
				attackCommand = false;
			} else {
				MeleeHitBox mhb = attackTarget.GetComponent<MeleeHitBox>();
				if (mhb != null) {
					if (canAttack) {
			
						//- THE ATTACK -//
			
						float localdistanceAttack = distanceAttack + (2f - navMeshAgent.radius / 2 * transform.localScale.x);
						// Hit boxes extend the reach by their own distanceAttackOffset.
						if (Vector3.Distance (transform.position, attackTarget.transform.position) <= localdistanceAttack + mhb.distanceAttackOffset) {
							if(actTimeAttack > timeAttack && attackCommand){
								transform.LookAt(attackTarget.transform.position);
								actTimeAttack = 0;
								int totaldamages = damages;
								ChangeMatFloat("_Charge",PlayerController.stompCharge);
								navMeshAgent.velocity = Vector3.zero;
								totaldamages += (int)(damages * attackCommandCharge * chargeDamageFactor);

								mhb.Damage(5);
								Sound.Manager.MeleeFight.Play();


								if (attackCommand) {
									attackTarget = null;
								}
							
								animator.SetTrigger ("fightTrigger");
							}
						} else {
						
						
						
							//- SI PAS DE COOLDOWN, GOSAUTERLECOP ET CHOPPE CE PUTAIN D'ENCULÉ -//
							if(attackCommand && actTimeAttack > timeAttack){
								animator.SetTrigger ("fightTrigger");
								navMeshAgent.SetDestination(attackTarget.transform.position);
								navMeshAgent.velocity = (attackTarget.transform.position - transform.position).normalized * 10f;
	 
								actTimeAttack = 0;
							}
						
							if (Vector3.Distance (transform.position, attackTarget.transform.position) < distanceFindEnemies) {
								actTimeAttackSwitchTarget += Time.deltaTime;
								if (actTimeAttackSwitchTarget > TimeAttackSwitchTarget) {
									actTimeAttackSwitchTarget = 0;
									attackTarget = FindClosestEnemy ();
								}
							}
						}
					}
				
					attackCommand = false;
				}
			}
		}
	}

	public override void DamagesReceived (int nbDamages, GameObject from){ 
		// Hits are ignored when the rioter is dead or asleep, when the damage is 800 or more, or
		// once the win animation has played.
		if (alive && nbDamages < 800 && !sleepMode.isSleeping && !AnarCam.instance.WinAnimationPlayed){

			// While the player's shield is up, every hit is absorbed with only sound and particle
			// feedback.
			if (PlayerController.instance.shieldActivated){
				Sound.Manager.ShieldDeflect.Play();
				Particle.manager.ShieldDeflect.PlayOneShot(transform.position + Vector3.up * 1.5f);
				return;
			}

			if( from && Random.Range(0,3) == 0){
				Sound.Manager.RioterHit.Play();
			}

			if (BoulonTech.Instance.skill_FastRioter.Unlocked){
				// With this skill unlocked, damage taken is raised by 35% and truncated: 20
				// becomes 27.
				nbDamages = (int)(nbDamages * 1.35f);
			}
			base.DamagesReceived (nbDamages,from);
			if(feedbackLife)
			{
				// The life ratio is passed to the shader, for example 30 of 40 gives 0.75.
				ChangeMatFloat("_Life",(float)life / (float)lifeMax);	
			}
			// On death the charge and hit values are reset and _Life is set back to 1; this head
			// is recorded as the last dead rioter.
			if (life <= 0){
				AnarCam.instance.LastDeadRioter = myhead.transform;
				ChangeMatFloat("_Charge",0);
				ChangeMatFloat("_Hit",0);
				ChangeMatFloat("_Life",1);
				Sound.Manager.RioterDeath.Play();
			}
		}
	}
	
	public override void Die(){
		// Death is blocked while CannotLoseNow is set.
		if (alive && !PlayerController.instance.CannotLoseNow) {
			base.Die();
			// A carried prop is dropped at the world point (0,1,0) with force 0; ThrowProps may
			// still add the height difference.
			ThrowProps (new Vector3(0,1,0),0);
			this.gameObject.layer = 11;
			myhead.layer = 11;
			BodyObject.layer = 11;		//Pour pas que les hélicos continuent de le repérer, le cacher dans leurs yeux
			// Leaves riotersActive; Revive adds the rioter back.
			PlayerController.riotersActive.Remove((CuteCharacters)this);
			ChangeMatFloat("_EyeClose",1);
			ChangeMatFloat("_Charge",0);
			ChangeMatFloat("_Hit",0);
		}
	}

	/// <summary>
	/// Plays the death particle half a second after it is started.
	/// </summary>
	IEnumerator PlayDeadPart(){
		yield return new WaitForSeconds(0.5F);
		DeadParticle.Play();
	}
	
	public override void CallAllies(GameObject target){
		// Rioters call other active rioters as allies and search for enemies among active cops;
		// each list is set just before the base call that uses it.
		alliesList = PlayerController.riotersActive;
		base.CallAllies(target);
	}
	
	public override GameObject FindClosestEnemy(){
		ennemiesList = PlayerController.copsActive;
		return base.FindClosestEnemy();
	}
	
	public void Carry(GameObject props){
		Props ourPropsComponent = props.GetComponent<Props>();
		// A prop is only picked up when it can be carried, is not already carried, the rioter
		// holds nothing, and no dash is in progress.
		if (ourPropsComponent.canBeCarried && !carryObject && !ourPropsComponent.carried && !PlayerController.isDashing){
		
			ourPropsComponent.FixBodyInterpolation();

			if(ourPropsComponent.Weapon){
				Sound.Manager.EquipWeapon.Play(transform.position);
			}
			CarryBomb = ourPropsComponent.ImBomb;
			ourPropsComponent.carried = true;
			ourPropsComponent.carrier = gameObject;
			carryObject = props;
			ourPropsComponent.canBeCarried = false;

			if (characterActive){
				ourPropsComponent.noEffectBeforeCarried = false;
			}

			// 0.3 is the radius that ThrowProps restores, so props of that size leave the agent
			// unchanged.
			if (ourPropsComponent.objectNavMeshSize != 0.3f) {
				navMeshAgent.radius = ourPropsComponent.objectNavMeshSize;
			}

			PickupWeapon Wep = props.GetComponent<PickupWeapon>();

			// Weapons that still have ammo are registered with the player while carried;
			// ThrowProps unregisters them.
			if (Wep && Wep.Ammo > 0) {
				PlayerController.instance.AddCopDevice(Wep);
			}


			Rigidbody propsrigidbody = props.GetComponentInChildren<Rigidbody>();
			
			// While carried, the prop's physics is frozen and its colliders become triggers so it
			// does not push the crowd. A Mine only switches its BoxCollider.
			propsrigidbody.isKinematic = true;
			propsrigidbody.useGravity = false;
			propsrigidbody.interpolation =  RigidbodyInterpolation.None;
			
			if (carryObject.GetComponent<Mine>()){
				carryObject.GetComponentInChildren<BoxCollider>().isTrigger = true;			
			} else {
				Collider[] col = props.GetComponentsInChildren<Collider>();
				foreach (Collider c in col){
					c.isTrigger = true;
				}
			}

			PickupProp.GetComponent<ParticleSystem>().Play();
			
			// The anchor is turned to a fixed frame while the prop is parented and given its
			// originalRotation, then turned back. The prop therefore keeps the same rotation
			// relative to the anchor, whatever pose the anchor had at pickup.
			Quaternion olheadAnchorRotation = headAnchor.transform.rotation;
			headAnchor.transform.rotation = Quaternion.LookRotation(-transform.right,transform.forward);
			
			props.transform.SetParent(headAnchor.transform);
			
			carryObject.transform.rotation = ourPropsComponent.originalRotation;
			
			headAnchor.transform.rotation = olheadAnchorRotation;
			
			// Held half a unit along the anchor's x, plus the prop's own offset.
			props.transform.localPosition = new Vector3(0.5f, 0f, 0) + ourPropsComponent.carriedPositionModifier;
			
			animator.SetFloat("holdBlend",1);
			
			carryObjectType = ourPropsComponent.propsType;
			
			// Counted as explosive when propsType is 1 or the prop has a mine; ThrowProps
			// decrements on explosive or a mine.
			if (ourPropsComponent.propsType == 1 || ourPropsComponent.myMine != null){
				PlayerController.instance.nbPropsExplosiveCarried++;
			}
			
			if (ourPropsComponent.ImBomb){
				PlayerController.instance.bombsCarried++;
			}
            if (makeSound)
            {
                Sound.Manager.PickupProp.Play();
            }
        }
	}
	
	public void ThrowProps(Vector3 throwAt, float throwForce){
		if (carryObject){
			CarryBomb = false;
			// The aim height is capped at 30.
			throwAt = new Vector3(throwAt.x, Mathf.Min(30,throwAt.y), throwAt.z);
			if (carryObject.GetComponent<PickupWeapon>() && carryObject.GetComponent<PickupWeapon>().Ammo > 0) {
				PlayerController.instance.RemoveCopDevice(carryObject.GetComponent<PickupWeapon>());
			}

			navMeshAgent.radius = 0.3f;
			Rigidbody propsrigidbody = carryObject.GetComponentInChildren<Rigidbody>();
			if(!propsrigidbody){
				propsrigidbody = carryObject.GetComponent<Rigidbody>();
			}
			propsrigidbody.isKinematic = false;
			propsrigidbody.useGravity = true;
			propsrigidbody.interpolation =  RigidbodyInterpolation.Interpolate;
			
			carryObject.layer = 12;

			// A prop named BombSpecialItem lowers the bomb count; every other prop gets a trail,
			// explosive or plain according to the prop.
			if (carryObject.name == "BombSpecialItem") {
				PlayerController.instance.bombsCarried--;
			} else {
				string prefab = (carryObject.GetComponent<Props>().explosive)?"Prefabs/Divers/PropTrailExplosive":"Prefabs/Divers/PropTrail";
				GameObject proptrail = Instantiate((Resources.Load(prefab)) as GameObject); 
				proptrail.transform.parent = propsrigidbody.transform;
				proptrail.transform.localPosition = Vector3.zero;
			}
			
			// Colliders go back to solid and the prop is unparented, so it is a normal physics
			// body again.
			if (carryObject.GetComponent<Mine>()){
				carryObject.GetComponentInChildren<BoxCollider>().isTrigger = false;			
			} else {
				Collider[] col = carryObject.GetComponentsInChildren<Collider>();
				foreach (Collider c in col){
					c.isTrigger = false;
				}
			}
			carryObject.transform.parent = null;
			
			
			animator.SetTrigger("throwTrigger");
			
			animator.SetFloat("holdBlend",0);
			carryObject.GetComponent<Props>().thrown = true;
			
			
			Props carryObjectProps = carryObject.GetComponent<Props>();
			
			if (carryObjectProps.explosive || carryObjectProps.myMine != null){
				PlayerController.instance.nbPropsExplosiveCarried--;
			}
			
			carryObjectType = -1;
			
			Vector3 propsPosition = carryObject.transform.position + propsrigidbody.centerOfMass;
			
			// Height differences under 1.5 are ignored. For example, from y 1.2 toward a target at
			// y 5, dify is 3.8, so a force of 7 becomes 10.8.
			float dify = Mathf.Abs(throwAt.y - propsPosition.y);
			if (dify < 1.5f){
				dify = 0;
			}
			
			float compensateForce = throwForce + dify;
			
			// Targets at or below a height of 2 are aimed 2 units higher, which lifts the arc;
			// higher targets are aimed at directly.
			float upOffset = 2f;
			if (throwAt.y > 2) {
				upOffset = 0;
			}
			
			// The force is applied as an instant velocity change along the normalized aim
			// direction, so the prop's mass does not matter.
			propsrigidbody.AddForce((throwAt + new Vector3(0,upOffset,0) - propsPosition).normalized * compensateForce,ForceMode.VelocityChange);
			carryObject = null; 
            if (makeSound)
            {
                Sound.Manager.ThrowProp.Play();
            }
        }
	}
	
	public void KillProps(){
		// Unless weapons can be reloaded, a held prop is thrown upward and destroyed with smoke.
		// The reference is saved first because ThrowProps clears carryObject.
		if (carryObject && !BoulonTech.Instance.Skill_ReloadWeapons.Unlocked){
			GameObject deletedprops = carryObject;
			ThrowProps(Vector3.up,10);
			Particle.manager.KillPropSmoke.PlayOneShot(deletedprops.transform.position);
			Destroy(deletedprops);
		}
	}
	
	public void PlayFullChargeEffect(){
		ParticleChargeComplete.GetComponent<ParticleSystem>().Play();
		// A full-strength hit flash, which Update then fades.
		hitshine = 1;
		ChangeMatFloat("_Hit",hitshine);
	}
	
	/// <summary>
	/// Re-dresses a demonstration head. It works with any index only while all heads are still
	/// children, which Start keeps only for HeadDemonstrationRioter.
	/// </summary>
	public void ChangeDemoHead(int newhead, bool hidden, bool leader, bool forcebounce = false, int clothes = -1, bool clotheshidden = false){
		ImHidden = hidden;

		int head = newhead;

		if (newhead == -1){
			// This local list hides the static cache. Here a missing save key counts as unlocked
			// (default 1) and head 54 is not left out; 17 is used when nothing qualifies.
			List<int> pickables = new List<int>();
			for(int i = 0; i < headContainer.childCount;i++){
				if(SaveLoad.GetInt("Head_" + i.ToString(),1) == 1){
					pickables.Add(i);
				}
			}
			if (pickables.Count == 0){
				head = 17;
			} else {
				head = pickables[Random.Range(0,pickables.Count)];
			}
		}

		// A leader first resets the scale of every head and variant, so earlier bounces or
		// big-head sizes do not carry over.
		if (leader){
			for(int i = 0; i < headContainer.childCount;i++){
				headContainer.GetChild(i).localScale = Vector3.one;
				if (headContainer.GetChild(i).childCount > 0){
					headContainer.GetChild(i).GetChild(0).localScale = Vector3.one;
				}
			}
		}



		bool crazy = false;
		// The same one-in-four variant rule as in Start. Every renderer is set explicitly here,
		// because earlier calls may have left others visible.
		if (headContainer.GetChild (head).childCount != 0 && Random.Range (0, 4) == 0) {
			crazy = true;
		}
		
		for(int i = 0; i < headContainer.childCount;i++){
			if (i == head){
				if (!crazy){
					headContainer.GetChild (i).GetComponent<Renderer> ().enabled = true;
					if (headContainer.GetChild(i).childCount != 0){
						headContainer.GetChild (i).GetChild (0).GetComponent<Renderer> ().enabled = false;
					}
				} else {
					headContainer.GetChild (i).GetComponent<Renderer> ().enabled = false;
					if (headContainer.GetChild(i).childCount != 0){
						headContainer.GetChild (i).GetChild (0).GetComponent<Renderer> ().enabled = true;
					}
				}
			} else {
				if(!HeadDemonstrationRioter){
					Destroy (headContainer.GetChild (i).gameObject);					
				} else {
					headContainer.GetChild (i).GetComponent<Renderer> ().enabled = false;
					if (headContainer.GetChild(i).childCount != 0){
						headContainer.GetChild (i).GetChild (0).GetComponent<Renderer> ().enabled = false;
					}
				}
			}
		}
		
		if (!crazy){
			myhead = headContainer.GetChild (head).gameObject;
		} else {
			myhead = headContainer.GetChild (head).GetChild (0).gameObject;
		}

		HeadRender = myhead.GetComponent<Renderer> ();

		HeadBlock.SetTexture ("_MainTex", SkinAdapter.RioterTex[SkinAdapter.MeshTex[head]]);

		HeadRender.SetPropertyBlock (HeadBlock);
		
		ChangeMatColor("_SkinColor", SkinColor);
		
		ChangeMatFloat("_HueShift", Random.Range(-randomheadhue, randomheadhue));
		int clothesDefaultId = SaveLoad.GetInt("RioterClothes",0);
        if(clothes!=-1){
		  // An explicit clothes value overrides the saved one. A leader always gets variant 0: for
		  // example, clothes 2 gives 6, while a crowd rioter gets 6–8.
		  ChangeMatFloat ("_Shirt", clothes * 3 + ((leader || clothes==0)?0:Random.Range(0,3)));
        }else{
           ChangeMatFloat ("_Shirt", clothesDefaultId * 3 + ((leader || clothes==0)?0:Random.Range(0,3)));
        }

        int clothesId = 0;
        if (clothes != -1)
        {
            clothesId = clothes;
        }
        else
        {
            clothesId = SaveLoad.GetInt("RioterClothes", 0);
        }
        foreach (Renderer r in KimonoParts){
			r.enabled = clothesId == 1;			
		}
		MoumoutePart.enabled = clothesId == 4;

		// The change effect plays for a visible, explicit head or when forced. It looks up a scene
		// object named Particle_ChangeHead, which must exist. The bounce frame is applied at once;
		// Update runs the rest over 0.5 s.
		if ((!hidden && newhead != -1) || forcebounce){
			GameObject.Find("Particle_ChangeHead").GetComponent<ParticleSystem>().Play();
			
			hitshine = 1f;
			HeadBounce = 1f;
			
			headContainer.localScale = Vector3.one;
			float test = HeadBounceCurve.Evaluate(HeadBounce);
			myhead.transform.parent.localScale = new Vector3(1f + test,1f + test,1f - test);
		}
		
		// Only leaders write _Unknown, on the head from hidden and on the body, kimono and
		// MoumoutePart from clotheshidden.
		if (leader){
			if (hidden){
				HeadBlock.SetFloat("_Unknown",1);
				HeadRender.SetPropertyBlock (HeadBlock);			
			} else {
				HeadBlock.SetFloat("_Unknown",0);
				HeadRender.SetPropertyBlock (HeadBlock);					
			}

			if (clotheshidden){
				BodyBlock.SetFloat("_Unknown",1);
				BodyRender.SetPropertyBlock (BodyBlock);		
				foreach (Renderer r in KimonoParts){
					r.SetPropertyBlock (BodyBlock);
				}
				MoumoutePart.SetPropertyBlock (BodyBlock);
				
			} else {
				BodyBlock.SetFloat("_Unknown",0);
				BodyRender.SetPropertyBlock (BodyBlock);			
				foreach (Renderer r in KimonoParts){
					r.SetPropertyBlock (BodyBlock);
				}
				MoumoutePart.SetPropertyBlock (BodyBlock);

			}
		}
		
	}

	public void FixHeadIfHidden(){
		// If either block has _Unknown at 1, a random unlocked head is shown as a visible leader
		// with a forced bounce, and the body flag is cleared as well.
		if (HeadBlock.GetFloat("_Unknown") == 1 || BodyBlock.GetFloat("_Unknown") == 1){
			ChangeDemoHead(-1,false,true,true);
		}
	}

	public void PersonalDash(Vector3 gotodir, bool SecondDashEffect = false){
		
		// The first or second dash effect is placed at chest height, 0.5 ahead, facing opposite
		// the dash direction. personaldashfollow then lets DefineSpeed keep it on the rioter for
		// 0.5 s.
		if(!SecondDashEffect){
			personaldash.transform.forward = -gotodir ;
			personaldash.transform.position = this.transform.position + Vector3.up * 0.9f + transform.forward * 0.5f;
			personaldash.Play();
			personaldashfollow = 0.5f;
		} else {
			personaldoubledash.transform.forward = -gotodir ;
			personaldoubledash.transform.position = this.transform.position + Vector3.up * 0.9f + transform.forward * 0.5f;
			personaldoubledash.Play();
			personaldashfollow = 0.5f;
		}
	}
	
	public override void DefineSpeed(){
		float calculatedSpeed = PlayerController.instance.baseRioterSpeed;
		float calculatedAccel = PlayerController.instance.baseRioterAcceleration;

		
		// Order matters: frozen values are replaced by a dash, and a dash skips the charge
		// slowdown.
		if (frozen){
			calculatedSpeed = 50;
			calculatedAccel = 5;
		}
		
		if (PlayerController.isDashing){
			if(BoulonTech.Instance.skill_DoubleDash.Unlocked){
				calculatedSpeed = PlayerController.instance.dashRioterSpeed * 1.2f;
				calculatedAccel = PlayerController.instance.dashRioterAcceleration *2f;
			} else {
				calculatedSpeed = PlayerController.instance.dashRioterSpeed;
				calculatedAccel = PlayerController.instance.dashRioterAcceleration;
			}
		} else if (PlayerController.stompCharge > 0.2f || PlayerController.thunderCharge > PlayerController.instance.thresholdThunderCharge || PlayerController.instance.CarryBuilding != null){
			// The slowdown uses stompCharge even when it is thunder charge or a carried building
			// that triggers it. For example, a charge of 0.5 takes 1 off a speed of 6.
			calculatedSpeed -= (PlayerController.stompCharge) * chargeDecelerationFactor;
		}
		
		// Laser vulnerability during a dash stops the agent and replaces its velocity with the
		// repulse vector.
		if (timeLaserVulnerable != 0 && PlayerController.isDashing){
			calculatedSpeed = 0;
			calculatedAccel = 0;
			navMeshAgent.velocity = laserRepulseVector;
		}
		
		// The crowd bonus comes from the curve at nbActiveRioters / 70. For example, at 35 rioters
		// with curve(0.5) = 0.4 and a factor of 0.5, the speed is multiplied by 1.2.
		float playerBonus = PlayerController.instance.speedCurveCrowdSize.Evaluate(PlayerController.nbActiveRioters / 70f) * PlayerController.instance.speedCrowdSizeFactor;
		calculatedSpeed += playerBonus * calculatedSpeed;
		
		if(BoulonTech.Instance.skill_FastRioter.Unlocked){
			calculatedSpeed *= PlayerController.instance.boostSpeedFactor;
			calculatedAccel *= PlayerController.instance.boostAccelerationFactor;
			animator.SetFloat("speedBlend", 0.8f);
		} else {
			animator.SetFloat("speedBlend", 0f);

		}

		if (PlayerController.instance.LoadingCopDevice && ControllerInterface.Instance.controllerType != ControllerInterface.ControllerType.Keyboard)
		{
			// Loading a device on a gamepad halves the speed computed above.
			calculatedSpeed = calculatedSpeed / 2f;
		}


		
		navMeshAgent.speed = calculatedSpeed;
		navMeshAgent.acceleration = calculatedAccel;

		// Keeps both dash effects on the rioter while the follow time lasts.
		if (personaldashfollow > 0){
			personaldashfollow = Mathf.Max (0, personaldashfollow - Time.deltaTime);
			Vector3 follow = this.transform.position + Vector3.up * 0.9f;
			personaldash.transform.position =  follow;
			personaldoubledash.transform.position =  follow;
		}
		
	}
	
	public void Revive(){
		// Undoes Die: the agent, physics, animation and layer come back, and the rioter rejoins
		// riotersActive.
		alive = true;
		characterActive = true;
		navMeshAgent.enabled = true;
		GetComponent<Rigidbody>().isKinematic = false;
		animator.SetBool("dead", false);
		this.gameObject.layer = 13;
		PlayerController.riotersActive.Add((CuteCharacters)this);
	}
	
	public override void DeActivateCuteCharacter(){
		base.DeActivateCuteCharacter();
		// SleepMode is switched off and on together with the character; on activation it is
		// enabled before the base call.
		GetComponent<SleepMode>().enabled = false;
	}
	 
	public override void ActivateCuteCharacter(){
		GetComponent<SleepMode>().enabled = true;
		base.ActivateCuteCharacter();
	}
	
	public void ChangeMatFloat(string property, float value){
		
		// Writes the value to both blocks and pushes them to the body, the head, every kimono part
		// and MoumoutePart. The blocks are null until Start creates them.
		BodyBlock.SetFloat (property, value);
		HeadBlock.SetFloat (property, value);
		BodyRender.SetPropertyBlock (BodyBlock);
		HeadRender.SetPropertyBlock (HeadBlock);

		foreach (Renderer r in KimonoParts){
			r.SetPropertyBlock(BodyBlock);
		}
		MoumoutePart.SetPropertyBlock(BodyBlock);
	}
	
	public void ChangeMatColor(string property, Color value){
		// Only the body and head renderers are updated here. Kimono and MoumoutePart pick up the
		// colour at the next ChangeMatFloat, which Start calls right after.
		BodyBlock.SetColor(property, value);
		HeadBlock.SetColor (property, value);
		BodyRender.SetPropertyBlock (BodyBlock);
		HeadRender.SetPropertyBlock (HeadBlock);
	}
	
	
	public void Freeze (float value){
		// Passes the freeze amount through the shared material path.
		ChangeMatFloat("_Freeze",value);
	}

	IEnumerator BigHead(bool _bigHead = true) { 

		// The flag is set before the first yield, so Update sees the new state at once.
		bigHead =  _bigHead;

		float actTimeAnim = 0;
		float timeAnim = 0.25f;
	
		Vector3 modifiedHeadSize = headContainer.transform.localScale;

		if (bigHead){
			// Growing picks a uniform size of 1.5–2. Shrinking lerps from the current scale back
			// to 1.
			float randSize = Random.Range(1.5f,2f);
			modifiedHeadSize = new Vector3(randSize,randSize,randSize);
		}

		// A random 0.1–1 s delay makes the rioters change size one after another rather than all
		// at once.
		yield return new WaitForSeconds(Random.Range(0.1f,1f));

		while (actTimeAnim < timeAnim) {
			actTimeAnim += Time.deltaTime;

			if (bigHead){
				// The curve runs over 0.25 s. LerpUnclamped lets curve values above 1 overshoot
				// the target size.
				headContainer.transform.localScale = Vector3.LerpUnclamped (Vector3.one, modifiedHeadSize, animBigHead.Evaluate(actTimeAnim / timeAnim));
			} else {
				headContainer.transform.localScale = Vector3.LerpUnclamped (modifiedHeadSize, Vector3.one, animBigHead.Evaluate(actTimeAnim / timeAnim));
			}
			yield return null;
		}
	}

	public IEnumerator ShowShield(float distanceFactor = 0){
		// Rioters with a higher distanceFactor raise their shield sooner: 1 gives no delay and 0
		// gives 0.55 s.
		yield return new WaitForSeconds(Mathf.Lerp(0,0.55f,1-(distanceFactor)));
		myShield.SetActive (true);
		myShield.transform.localScale = Vector3.one * 0.5f;
		RotateShield ();

		Sound.Manager.ShieldRise.Play();

		float actTimeAnim = 0;
		float timeAnim = 0.2f;
		while (actTimeAnim < timeAnim) {
			actTimeAnim += Time.deltaTime;
			// Grows from 0.1 to full scale over 0.2 s along animShowShield, re-aiming every frame.
			myShield.transform.localScale = Vector3.LerpUnclamped (Vector3.one * 0.1f, Vector3.one, animShowShield.Evaluate(actTimeAnim / timeAnim));
			RotateShield ();
			yield return null;
		}
	}

	public IEnumerator HideShield(){
		float actTimeAnim = 0;
		float timeAnim = 0.1f;
		while (actTimeAnim < timeAnim) {
			actTimeAnim += Time.deltaTime;
			// Shrinks over 0.1 s, then deactivates the shield.
			myShield.transform.localScale = Vector3.LerpUnclamped (Vector3.one, Vector3.one * 0.1f, animHideShield.Evaluate(actTimeAnim / timeAnim));
			yield return null;
		}
		myShield.SetActive (false);
	}

	public void RotateShield(){
		// The distance from the crowd's mean point, as a fraction of maxDistanceFromMeanPoint,
		// becomes a 0–0.7 blend; Lerp clamps the fraction. For example, half the maximum distance
		// gives 0.35 of the way from flat to facing outward.
		float rotatef = Vector3.Distance (PlayerController.meanPointRioters, transform.position) / PlayerController.maxDistanceFromMeanPoint;
		Vector3 lookat = (transform.position - PlayerController.meanPointRioters).normalized;
		Quaternion myq = Quaternion.LookRotation (lookat, Vector3.up); 
		rotatef = Mathf.Lerp (0, 0.7f, rotatef);
		myShield.transform.rotation = Quaternion.Lerp (Quaternion.Euler (new Vector3 (-90, 0, 0)), myq, rotatef);
	}

	IEnumerator TimeBeforeAnimalCheckAgain() {
		// The SaveLoad flag stays set until the end of the current frame.
		SaveLoad.HeadStockToAvoidMultipleGetInt = true;
		yield return new WaitForEndOfFrame();
		SaveLoad.HeadStockToAvoidMultipleGetInt = false;
	}
}
