    /*
     * Drives a wall-mounted shooter through four modes: waiting on a wall, attacking rioters it
     * has seen, falling, and fighting on the ground until destroyed. In edit mode Update only
     * snaps the object onto a nearby building wall. In play mode Awake swaps in a live gatling,
     * Start clips to the wall, finds the wall's rectangle and starts JumpRoutine, and Update
     * dispatches to the current mode's method. PropDamage is where damage comes in: on the wall it
     * cracks the glass and starts a fall, and on the ground it drains hit points until Die.
     */
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;

    [ExecuteInEditMode]	
	public class WallClimber : MonoBehaviour {
   		private MaterialPropertyBlock GlassPropBlock;
   		[HideInInspector]
		public Renderer GlassRender;   		   	

   		[HideInInspector]
		public LayerMask BuildingLayer;
   		
       	public float SightDistance = 30f;   	
       	public float AreaSuspiciousSize = 10f;   
        public float TimeStunAfterFall = 2f;   	

		internal bool alive = true;   		

		[HideInInspector]
		public ClimberMode myMode;

        [HideInInspector]
    	public Transform GatlingPrefab;
   		[HideInInspector]
		public Transform myPrevGatling;		

   		[HideInInspector]
		public Transform GroundTargetPrefab;

   		[HideInInspector]
		public Transform Wheels;
   		[HideInInspector]
		public Transform WheelsGraph;

		/// <summary>
		/// Opposite corners of the current wall rectangle; wall positions are picked by
		/// interpolating between them.
		/// </summary>
		Vector3 bottomleft = Vector3.zero;
		Vector3 upright = Vector3.zero;

		Vector3 WallPos = Vector3.zero;

		Vector3 PosBeforeJump;
		Vector3 PosTargetJump;
		Quaternion RotBeforeJump;
		Quaternion RotAfterJump;

		/// <summary>
		/// Landing spot and the pose captured when a fall starts; Fall interpolates from that pose
		/// to this spot.
		/// </summary>
		Vector3 FallPoint = Vector3.zero;
		Quaternion FallRot = Quaternion.identity;
		Vector3 PosBeforeFall = Vector3.zero;
		Quaternion RotationBeforeFall = Quaternion.identity;


		GroundTarget myGroundTarget;
        internal Gatling myGatling;

        /// <summary>
        /// True during a jump. It blocks Attack and Fall and holds back the fall in PropDamage.
        /// </summary>
        bool Jumping;

        float ShootAlarm;
        /// <summary>
        /// Cooldown that must reach 0 before JumpRoutine may jump.
        /// </summary>
        float TimeBeforeJumpAllowed;

        /// <summary>
        /// Glass hits the climber can take on the wall. At 0 it falls.
        /// </summary>
        int WallHoldPoints = 3;

        /// <summary>
        /// While above 0, Update skips the mode logic and only counts this down.
        /// </summary>
        float SurpriseDelay = 0f;

        Building myBuildingClip;

        /// <summary>
        /// Runs from 0 to 1. The first half is the drop and the second half grows the obstacle.
        /// </summary>
        float FallProgress;

        NavMeshObstacle myObstacle;

		[HideInInspector]
		public AnimationCurve FallHeightCurve;
		[HideInInspector]
		public AnimationCurve FallProgCurve;		

		[HideInInspector]
		public ParticleSystem StunParts;
		[HideInInspector]
		public ParticleSystem ImpactOnWall;

		[HideInInspector]
		public Renderer[] PartsRender;

		/// <summary>
		/// Flash timer, set to 1 on damage and drained in Update.
		/// </summary>
		float HitShine;

		float StunTime;

	    public enum ClimberMode{
	    	WaitOnWall,SeenRioters,Falling,OnGround
	    }

		Vector3 refMoveVel = Vector3.zero;

		float AlarmPickWallPos;

		[HideInInspector]
		public Transform BallPivot;

		[HideInInspector]
		public ParticleSystem[] RockEmitter;
		[HideInInspector]
		public GameObject[] Debris;

		[HideInInspector]
		public MeleeHitBox MyHitBox;

		/// <summary>
		/// PosPickLookAt is the current gaze goal, PosLookAt is smoothed toward it, and
		/// DefaultLookAt is the resting point on the ground.
		/// </summary>
		Vector3 DefaultLookAt;
		Vector3 PosLookAt;
		Vector3 PosPickLookAt;

		Vector3 LastSeenCrowd;

		float NewLookAtAlarm;

		[HideInInspector]
		public Transform VisionCone;

		Vector3 PosLookAtVel = Vector3.zero;

		void Awake () {
			if (Application.isPlaying) {
	    		myObstacle = GetComponent<NavMeshObstacle>();
	    		// The obstacle starts disabled with zero radius; Fall enables it and grows it
	    		// after landing.
	    		myObstacle.radius = 0f;
				myObstacle.enabled = false;

				// The placeholder gatling is replaced by a prefab instance with the same pose,
				// parent and scale. Its collider and gravity are turned off and it is kinematic,
				// so it rides along with the climber.
				Transform cloned = Instantiate(GatlingPrefab);
				cloned.position = myPrevGatling.position;
				cloned.rotation = myPrevGatling.rotation;
				cloned.parent = myPrevGatling.parent;
				cloned.localScale = myPrevGatling.localScale;
				Destroy(myPrevGatling.gameObject);
				myGatling = cloned.GetComponent<Gatling>();
                myGatling.Attached = true;
				cloned.GetComponent<BoxCollider>().enabled = false;
				cloned.GetComponent<Rigidbody>().useGravity = false;
				cloned.GetComponent<Rigidbody>().isKinematic = true;

				if(GroundTarget.UseThisFeature){
					Transform GG = Instantiate(GroundTargetPrefab);
					myGroundTarget = GG.GetComponent<GroundTarget>();
					myGroundTarget.myClimber = this;
					myGroundTarget.myElement = transform;
				}

				GlassPropBlock = new MaterialPropertyBlock();
				// Reading and then writing the block applies it to the glass, and PropDamage later
				// adds crack values to it.
				GlassRender.GetPropertyBlock(GlassPropBlock);
				GlassRender.SetPropertyBlock(GlassPropBlock);
			}
	    }

		void Start () {  
			if (Application.isPlaying) {				        
				AutoWallClip();
				WallPos = transform.position;

				// The first BuildingLevel within 1 unit identifies the building, taken from that
				// collider's parent.
				foreach(Collider col in Physics.OverlapSphere(transform.position, 1f)){
					if(col.GetComponent<BuildingLevel>()){
						myBuildingClip = col.transform.parent.GetComponent<Building>();
						break;
					}
				}

                // If no building was found, bottomleft and upright keep their zero defaults.
                if (myBuildingClip != null) {
                    BuildingSurfaceFinder.Instance.GetWallArea(myBuildingClip, transform.position, transform.up, out bottomleft, out upright);
                }

				RotBeforeJump = transform.rotation;
				PosBeforeJump = transform.position;				

				// JumpRoutine keeps running as long as the mode stays WaitOnWall or SeenRioters.
				StartCoroutine(JumpRoutine());
			}
		}

		void Update () {							
			// In the editor the component only keeps the object snapped to a wall.
			if (!Application.isPlaying) {
				AutoWallClip();	
		    	return;		
			}

       		if (HitShine > 0) {
				float ChecksBef = HitShine;	
				HitShine = Mathf.Max(0, HitShine - Time.deltaTime * 1.5f);
				// Blinks by toggling _Hit each time floor(HitShine*7) changes parity. Example: 1.0
				// to 0.98 gives 7 to 6, which turns it off, and below 6/7 it gives 5, which turns
				// it on. It ends at 0, which is off.
				if(Mathf.Floor(HitShine * 7) % 2 != Mathf.Floor(ChecksBef * 7) % 2) {
					bool lit = Mathf.Floor(HitShine * 7) % 2 == 0? false : true;
				    for (int i = 0; i<PartsRender.Length; i++) {
						PartsRender[i].material.SetFloat("_Hit", lit? 1f : 0f);
					}
				}
       		}

       		// A surprise pause freezes all mode behaviour, including falling, until it runs out.
       		if (SurpriseDelay == 0) {
		    	switch(myMode){
		    		case ClimberMode.WaitOnWall : {
		    			WallWaiting();
		    		break;}
		    		case ClimberMode.SeenRioters : {
		    			Attack();
		    		break;}
		    		case ClimberMode.OnGround : {
		    			GroundAttack();
		    		break;}
		    		case ClimberMode.Falling : {
		    			Fall();
		    		break;}
		    	}
			}
			else SurpriseDelay = Mathf.Max(0f, SurpriseDelay - Time.deltaTime);
		
		    if (myMode == ClimberMode.SeenRioters || myMode == ClimberMode.WaitOnWall) {
				// myBuildingClip is only set when Start or a jump found a building; this check
				// is skipped while it is unset.
				if (myBuildingClip != null && myBuildingClip.collapsed) {
		    		HitShine = 1;
		    		myMode = ClimberMode.Falling;
					NavMeshHit hit;
				    // The landing point is the nav mesh position nearest a ground spot 3 units out
				    // along the wall normal, searched within 40 units.
				    NavMesh.SamplePosition(new Vector3(transform.position.x, 0, transform.position.z) + transform.up * 3, out hit, 40, NavMesh.AllAreas);		
					FallPoint = hit.position;

					PosBeforeFall = transform.position;
					RotationBeforeFall = transform.rotation;
		    	}
			}
		}

		public void WallWaiting() {
			// Every 2.5 to 4 s a new spot is picked, retrying up to 40 times for one at least 5
			// units away. After 40 tries the last pick is kept.
			if (AlarmPickWallPos == 0) {
				Vector3 OldWallPos = transform.position;

				AlarmPickWallPos = Random.Range(2.5f, 4f);				
				int AttemptsCount = 0;
				do {
					Vector3 Step1 = Vector3.Lerp(bottomleft, upright, Random.Range(0f, 1f));
					Vector3 Step2 = Vector3.Lerp(bottomleft, upright, Random.Range(0.2f, 0.9f));
					// x and z come from one random point on the diagonal. Height comes from
					// another point between 20% and 90% of it, which keeps the climber off the
					// very bottom and top of the wall.
					WallPos = new Vector3(Step1.x , Step2.y, Step1.z);
					AttemptsCount++;
				} while (Vector3.Distance(WallPos, OldWallPos) < 5 && AttemptsCount<40);				
			}
			else AlarmPickWallPos = Mathf.Max(0, AlarmPickWallPos - Time.deltaTime);

			if (Vector3.Distance(transform.position, WallPos) > 0) {
		    	Vector3 MoveToDir = (WallPos - transform.position).normalized;

				// It drives only when the wheels line up with the path, forwards or backwards,
				// within about 2.6 degrees. Otherwise the velocity is reset and the wheels turn.
				if (Mathf.Abs(Vector3.Dot(Wheels.forward, MoveToDir)) >= 0.999f) {
					Vector3 LocalPosBeforeMove = transform.position;
					transform.position = Vector3.SmoothDamp(transform.position, WallPos, ref refMoveVel, 0.5f);
	    			Wheels.position = transform.position;
					float DistanceTravel = Vector3.Distance(transform.position, LocalPosBeforeMove);
					// The wheel graphic spins 100 degrees per unit travelled, and the sign follows
					// the driving direction.
					int WayGo = (int)Mathf.Sign(Vector3.Dot(Wheels.forward, (transform.position - LocalPosBeforeMove).normalized));
					WheelsGraph.RotateAround(WheelsGraph.position, WheelsGraph.up, DistanceTravel * 100 * WayGo);
				}
				else {
					refMoveVel = Vector3.zero;
					// Turning toward whichever of the direction or its reverse is under 90 degrees
					// away lets the wheels back up instead of turning all the way round.
					if (Vector3.Angle(Wheels.forward, MoveToDir) < 90f) {
						if (MoveToDir!=Vector3.zero) {
							Wheels.forward = Vector3.Lerp(Wheels.forward, MoveToDir, Time.deltaTime*4);
						}
					}
					else {
						if (MoveToDir!=Vector3.zero) {
							Wheels.forward = Vector3.Lerp(Wheels.forward, -MoveToDir, Time.deltaTime*4);
						}
					}
					Wheels.rotation = Quaternion.LookRotation(Wheels.forward, transform.up);
				}
			}			
			VisionCone.forward = PosLookAt - VisionCone.position;
			var LastRot = BallPivot.localRotation;
			BallPivot.forward = PosLookAt - BallPivot.position;
			var eulerrot = BallPivot.localRotation.eulerAngles;
			// Pitch and yaw are limited to ±45 degrees, then Lerp smooths the move from last
			// frame's rotation.
			BallPivot.localRotation = Quaternion.Euler(ClampAngle(eulerrot.x), ClampAngle(eulerrot.y), 0);
			var NewRot = BallPivot.localRotation;
			BallPivot.localRotation = Quaternion.Lerp(LastRot, NewRot, Time.deltaTime*10);
			
			myGatling.preciseShooting = PosLookAt;


			if(NewLookAtAlarm == 0){
				// Idle gaze wanders up to 4 units along the wall's forward and 2 along its normal
				// around DefaultLookAt, changing every 1 to 1.5 s.
				PosPickLookAt = DefaultLookAt + Random.Range(-4f,4f) * transform.forward + Random.Range(-2f, 2f)*transform.up;
				NewLookAtAlarm = Random.Range(1f, 1.5f);
			}
			else NewLookAtAlarm = Mathf.Max(0f, NewLookAtAlarm - Time.deltaTime);

			// Rioters within AreaSuspiciousSize of the resting gaze point, with no building
			// between, pull the gaze to them. Detection happens only once the smoothed gaze comes
			// within 1.5 units of them.
			if (Vector3.Distance(DefaultLookAt, PlayerController.meanPointRioters) < AreaSuspiciousSize && !Physics.Linecast(PlayerController.meanPointRioters + Vector3.up, transform.position + transform.up, BuildingLayer) ){	
				PosPickLookAt = PlayerController.meanPointRioters;
				if (Vector3.Distance(PosPickLookAt, PosLookAt) < 1.5f) {
					myMode = ClimberMode.SeenRioters;
					SurpriseDelay = 0.5f;
					Particle.manager.Detected.PlayOneShot(transform.position + transform.up * 2f);

					TimeBeforeJumpAllowed = 1.5f;
					VisionCone.gameObject.SetActive(false);
				}
			}

			PosLookAt = Vector3.SmoothDamp(PosLookAt, PosPickLookAt, ref PosLookAtVel, 0.25f);
		}

		/// <summary>
		/// eulerAngles come in as 0 to 360. Values above 90 are shifted down by 360 before
		/// clamping. Examples: 350 becomes -10, 300 becomes -60 and then -45, and 60 becomes 45.
		/// </summary>
		float ClampAngle(float angle){
			if (angle > 90) {
				angle = -360 + angle;
			}

			//to clamp rotation
			return Mathf.Clamp (angle, -45, 45);
		} 

		public void Attack() {
			if (!Jumping && StunTime == 0) {
				// Climbs while below max(10 - horizontal distance, 0). For example, rioters 4
				// units away make it climb while under height 6, one unit at a time, capped at the
				// top of the wall.
				if (WallPos.y < upright.y) {
					Vector3 MeanPointDir = PlayerController.meanPointRioters - transform.position;
					MeanPointDir = new Vector3(MeanPointDir.x, 0, MeanPointDir.z);
					if (transform.position.y < Mathf.Max(10 - MeanPointDir.magnitude, 0)) {
						WallPos = Vector3.Lerp(bottomleft, upright, Random.Range(0f, 1f));
						WallPos = new Vector3(WallPos.x , Mathf.Min(upright.y, transform.position.y + 1), WallPos.z);
					}
				}
				if (Vector3.Distance(transform.position, WallPos) > 0) {
						// Moves at up to 8 units per second.
						transform.position += Vector3.ClampMagnitude(WallPos - transform.position, Time.deltaTime*8);		
				}
				TimeBeforeJumpAllowed = Mathf.Max(0, TimeBeforeJumpAllowed - Time.deltaTime);
				// Fires on the first frame of the attack and then every 3 s if in range and
				// unblocked. Each cycle resets the jump cooldown to 2 s.
				if (ShootAlarm == 0) {
					ShootAlarm = 3;
					if (Vector3.Distance(transform.position, PlayerController.meanPointRioters) < SightDistance && !Physics.Linecast(transform.position, PlayerController.meanPointRioters + Vector3.up, BuildingLayer) ) {
						myGatling.ShootDevice(PlayerController.meanPointRioters);	
					}
					TimeBeforeJumpAllowed = 2f;
				}
				else ShootAlarm = Mathf.Max(0, ShootAlarm - Time.deltaTime);
				myGatling.preciseShooting = Vector3.Lerp(myGatling.preciseShooting, PlayerController.meanPointRioters, Time.deltaTime*10);
			}
		}

		public void GroundAttack() {	
			if (MyHitBox.HitLife <= 0) {
				Die();
			}

			// During stun the shot countdown pauses, and any cycle that comes due only resets
			// without firing.
			StunTime = Mathf.Max(0, StunTime - Time.deltaTime);
			if (ShootAlarm == 0) {
				ShootAlarm = 3;
				if (StunTime == 0 && Vector3.Distance(transform.position, PlayerController.meanPointRioters) < SightDistance && !Physics.Linecast(transform.position, PlayerController.meanPointRioters + Vector3.up, BuildingLayer) ) {
					myGatling.ShootDevice(PlayerController.meanPointRioters);	
				}
				TimeBeforeJumpAllowed = 2f;
			}
			else if (StunTime == 0) ShootAlarm = Mathf.Max(0, ShootAlarm - Time.deltaTime);
			myGatling.preciseShooting = PlayerController.meanPointRioters;

		}

		public void AutoWallClip() {			// SETUP
			// Eight horizontal 1-unit rays at 45-degree steps. The first BuildingLevel hit places
			// the climber on the hit point, with up along the wall normal.
			for (int i = 0; i<8; i++) {
				Ray Checker = new Ray(transform.position ,(Quaternion.Euler(Vector3.up * i * 45))*Vector3.right);			
				RaycastHit hit;
				if (Physics.Raycast(Checker, out hit, 1f)) {
					if(hit.collider.GetComponent<BuildingLevel>()){
						transform.position = hit.point;
						transform.rotation = Quaternion.LookRotation(Quaternion.Euler(Vector3.up*90) * hit.normal, hit.normal);		
						break;
					}
				}
				else if (i == 7 && !Physics.CheckSphere(transform.position, 1f)) {
					transform.up = Vector3.up;
				}
			}

			if (transform.up != Vector3.up) {
				// The resting gaze is on the ground, out from the wall by half the height. For
				// example, at height 8 on a vertical wall it is 4 units out.
				Vector3 LookOffset = transform.up * transform.position.y / 2;
				DefaultLookAt = new Vector3(transform.position.x + LookOffset.x, 0, transform.position.z + LookOffset.z);
				PosLookAt = DefaultLookAt;
				PosPickLookAt = DefaultLookAt;
			}
		}

		IEnumerator JumpRoutine() {	
			// Checks every 0.2 to 0.3 s whether to jump. The coroutine ends once the climber
			// leaves the wall modes.
			while (myMode == ClimberMode.SeenRioters || myMode == ClimberMode.WaitOnWall) {
				float Wait = Random.Range(0.2f, 0.3f);
				while (Wait > 0)	{
					Wait = Mathf.Max(0, Wait - Time.deltaTime);
					yield return null;
				}

				if (Vector3.Distance(new Vector3(transform.position.x, 0f, transform.position.z), PlayerController.meanPointRioters) < 10f && myMode == ClimberMode.SeenRioters && TimeBeforeJumpAllowed == 0) {
					List<Vector3> DirCheck = new List<Vector3>();
					// Steps of 1/8 from 0 to 1 give 9 directions, fanned from -70 to 70 degrees
					// about world up and tilted up to 10 degrees. Inserting at random indices
					// shuffles them.
					for (float i = 0; i<=1; i+=1f/8f) {
						DirCheck.Insert(Random.Range(0,DirCheck.Count+1) ,Quaternion.Euler(Mathf.Lerp(-70f, 70f, i)*Vector3.up) * (Quaternion.AngleAxis(Random.Range(-10f,10f), transform.forward)*transform.up));
					}

					for (int i = 0; i< DirCheck.Count; i++) {
						RaycastHit Clip;
						// A target must be a non-top BuildingLevel within 20 units, seen by the
						// rioters just off its surface, with open space in front of it.
						if (Physics.Raycast(new Ray(transform.position, DirCheck[i]), out Clip, 20, BuildingLayer) && Clip.collider.GetComponent<BuildingLevel>() && !Clip.collider.name.Contains("_Top") && !Physics.Linecast(PlayerController.meanPointRioters + Vector3.up, Clip.point + Clip.normal, BuildingLayer) && (Physics.CheckSphere(Clip.point + Clip.normal*4, 3.9f, BuildingLayer)==false)) {
							Building relBuilding = Clip.collider.GetComponent<BuildingLevel>().building;
							if (BuildingSurfaceFinder.Instance.GetWallArea(relBuilding, Clip.point, Clip.normal, out bottomleft, out upright)) {
								myBuildingClip = relBuilding;
								// Lands 30% of the way along the new wall's diagonal.
								PosTargetJump = Vector3.Lerp(bottomleft, upright, 0.3f);
								WallPos = PosTargetJump;
								RotAfterJump = Quaternion.LookRotation(Quaternion.Euler(Vector3.up*90) * Clip.normal, Clip.normal);	

								PosBeforeJump = transform.position;
								RotBeforeJump = transform.rotation;

								float Jump = 0;
								Jumping = true;	
								foreach(ParticleSystem part in RockEmitter){
									part.enableEmission = false;
								}
								while (Jump < 1) {
									// Travel speed is about 30 units per second, so a 15-unit jump
									// takes 0.5 s. Distances under 1 are treated as 1.
									Jump = Mathf.Min(1, Jump + Time.deltaTime*30 / Mathf.Max(1, Vector3.Distance(PosBeforeJump, PosTargetJump)));
									// Adds a 1-unit sine arc that peaks at mid-jump.
									transform.position = Vector3.Lerp(PosBeforeJump, PosTargetJump, Jump) + Mathf.Sin(Mathf.PI*(Jump))*Vector3.up*1f;
									transform.rotation = Quaternion.Slerp(RotBeforeJump, RotAfterJump, Jump);	

									yield return null;			
								}
								foreach(ParticleSystem part in RockEmitter){
									part.enableEmission = true;
								}
								AnarCam.instance.Shake(0.5f, 0.8f);
								ImpactOnWall.Play();
								Jumping = false;
								// Leaves the direction loop only; the outer loop keeps checking
								// after a frame.
								break;
							}
						}											
					}			
				}		
				yield return null;
			}
		} 	


		void Fall() {
			if (!Jumping) {
				if (FallProgress < 1f/2) {
					// At 0.6 per second the drop takes about 0.83 s. Curve input is rescaled to 0
					// to 1.
					FallProgress = Mathf.Min(1f/2, FallProgress + Time.deltaTime * 0.6f);
					float ProgConv = FallProgress * 2f;
					// Separate curves shape horizontal and vertical progress toward the landing
					// point.
					Vector3 Step1 = PosBeforeFall + (FallPoint - PosBeforeFall) * FallProgCurve.Evaluate(ProgConv);
					Vector3 Step2 = PosBeforeFall + (FallPoint - PosBeforeFall) * FallHeightCurve.Evaluate(ProgConv);
					transform.position = new Vector3(Step1.x, Step2.y, Step1.z);
					transform.rotation = Quaternion.Slerp(RotationBeforeFall,FallRot, ProgConv );
					if (FallProgress == 1f/2) {
						myObstacle.enabled = true;
					}
				}
				else if (FallProgress < 1) {
					FallProgress = Mathf.Min(1f, FallProgress + Time.deltaTime );
					// The second half lasts 0.5 s and grows the obstacle radius from 0 to 0.6.
					myObstacle.radius = 0.6f * Mathf.Clamp01((FallProgress-1f/2)*2);
					if (FallProgress == 1) {
	    				MyHitBox.enabled = true;
						myMode = ClimberMode.OnGround;
						StunTime = TimeStunAfterFall;
						StunParts.Play();
					}
				}
			}
		}

		public void PropDamage() {
			HitShine = 1;
			Sound.Manager.GlassBreak.Play();
			Sound.Manager.WindowHit.Play();
			// On the wall, a hit wakes a waiting climber and removes a hold point.
			if (myMode != ClimberMode.Falling && myMode != ClimberMode.OnGround) {
				if (myMode == ClimberMode.WaitOnWall) {
					myMode = ClimberMode.SeenRioters;
					SurpriseDelay = 0.5f;
					Particle.manager.Detected.PlayOneShot(transform.position + transform.up * 2f);
					
					TimeBeforeJumpAllowed = 1.5f;
					VisionCone.gameObject.SetActive(false);
				}
				WallHoldPoints--;
				if (WallHoldPoints == 2) {
					// Each of the three hits shows the next glass crack stage.
					GlassPropBlock.SetFloat("_step1", 1f);
					GlassRender.SetPropertyBlock(GlassPropBlock);
				}
				if (WallHoldPoints == 1) {
					GlassPropBlock.SetFloat("_step2", 1f);
					GlassRender.SetPropertyBlock(GlassPropBlock);
				}
				if (WallHoldPoints == 0) {
					GlassPropBlock.SetFloat("_step3", 1f);
					GlassRender.SetPropertyBlock(GlassPropBlock);
				}

				// A hit during a jump does not start the fall. Because the check is <= 0, the next
				// hit after the jump does.
				if (WallHoldPoints <= 0 && !Jumping) {
					myMode = ClimberMode.Falling;
					NavMeshHit hit;
				    NavMesh.SamplePosition(new Vector3(transform.position.x, 0, transform.position.z) + transform.up * 3, out hit, 40, NavMesh.AllAreas);		
					FallPoint = hit.position;

					PosBeforeFall = transform.position;
					RotationBeforeFall = transform.rotation;
				}			
			}
			else {
				// Stun starts only if not already stunned, so repeated hits do not extend it.
				if (StunTime == 0) {
					StunTime = TimeStunAfterFall;
					StunParts.Play();
				}
				MyHitBox.HitLife -= 60;
				// Keeps the auto-aim life fraction in step with the hit box.
				MyHitBox.autoAimSpec.LifeLeft = (float)MyHitBox.HitLife / (float)MyHitBox.HitLifeBase;
				if (MyHitBox.HitLife <= 0) {
       				Die();
				}
			}	
		}

		public void Die() {
			// The alive flag makes Die run only once, even if called from both PropDamage and
			// GroundAttack.
			if (!alive) return;
			alive = false;
			myGatling.Detach(3, false);
			for (int i = 0; i<Debris.Length; i++) {
				Debris[i].gameObject.SetActive(true);
				Debris[i].transform.parent = null;
				Debris[i].GetComponent<Rigidbody>().velocity = new Vector3(Random.Range(-5f, 5f), Random.Range(3f, 5f), Random.Range(-5f, 5f));
			}
			// Destroy takes effect at the end of the frame, so the lines below can still read
			// transform.position.
			Destroy(gameObject);
			Sound.Manager.HeavyGlassBreak.Play();
			ManagerGame.instance.Explosion(transform.position, 10f);
			AnarCam.instance.Shake(0.5f, 0.8f);
		}
   	}
