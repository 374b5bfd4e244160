/*
 * Runs a cop that carries a wrecking ball, swings it near the rioters, then aims and throws it,
 * and on death leaves the ball behind as a prop players can carry. Start spawns the ball, copies
 * the danger materials so colour changes affect only this cop, and hides the reference ball.
 * Update advances WreckerBallState from 0 (walk in, then spin) to 1 (stop and aim along a danger
 * line) to 2 (wait after the throw) and back to 0. Each state is tested with a separate if, so a
 * state entered in a frame also runs its code in that same frame.
 */
using UnityEngine;

public class CuteCopWrecker : CuteCop{
	
	/// <summary>
	/// 0 approach and spin, 1 aim, 2 wait after launch.
	/// </summary>
	private int WreckerBallState = 0;
	private float WalkCoolDown = 2f;
	
	[Header("Wrecker")]
	public int damagesRotateBall;
	public Transform WreckingBall;
	public Transform DangerLine;
	public Transform DangerRing;
	/// <summary>
	/// Kept because Start shrinks the line to zero; the aim state grows it back up to this size.
	/// </summary>
	private float DangerLineOriginalScale;
	private Material Mat_DangerLine;
	private Material Mat_DangerRing;
	private Transform myBall;
	private WreckBallProp BallProp;
	
	public float SpeedWalkWhenCarryingBall = 0.3f;
	public float SpeedWalkWhenUsingBall = 0.1f;
	public float TimeForLineBall = 2f;
	public float TimeToAimLine = 1.5f;
	public float TimeToAimLineBeforeFreeze = 1.2f;
	public float TimeWaitAfterBallLaunch = 1.5f;
	
	private float ActTimeForLineBall;
	private float ActTimeToAimLine;
	private float ActTimeWaitAfterBallLaunch;
	private float DangerLineAppear;
	
	public AnimationCurve ScaleElementCurve;
	
	public Transform BallRef;
	public Transform HandleRef;
	
	/// <summary>
	/// 0 while walking in at carry speed, 1 while spinning the ball; SubWreckAlarm counts the
	/// seconds spent walking.
	/// </summary>
	private int SubWreckMode = 0;
	private float SubWreckAlarm = 0;
	
	private float alignwithballratio;
	
	private bool startled;
	
	public AssaultStatue AssaultToStartOnDeath;
	
	public TutoAppear linkedTuto;
	
	public override void Start ()
	{
		base.Start ();
		canplaydeadanim = false;
		myBall = Instantiate (WreckingBall) as Transform;
		BallProp = myBall.GetComponent <WreckBallProp> ();
		BallProp.GetComponent<Props> ().canBeCarried = false;
		BallProp.CarryMode = WreckBallProp.WreckBallCarryMode.CarriedByCop;
		DangerLineOriginalScale = DangerLine.localScale.x;
		DangerLine.localScale = Vector3.zero;
		DangerRing.localScale = Vector3.zero;
		// Copies of the materials, so SetColor changes only this cop's line and ring.
		Mat_DangerLine = Instantiate (DangerLine.GetComponent<Renderer> ().material) as Material;
		DangerLine.GetComponent<Renderer> ().material = Mat_DangerLine;
		
		Mat_DangerRing = Instantiate (DangerRing.GetComponent<Renderer> ().material) as Material;
		DangerRing.GetComponent<Renderer> ().material = Mat_DangerRing;
		
		BallRef.GetComponent<Renderer> ().enabled = false;
		BallProp.WreckballOverride = BallRef.GetChild (0);
		BallProp.HandleOverride = HandleRef;
		BallProp.GetComponent<Collider> ().enabled = false;
	}
	
	public override void Update ()
	{
		base.Update ();
		if (alive) {
			// While alive, even when stunned, the ball is held one unit above the cop.
			myBall.position = transform.position + Vector3.up;
		}
		if (alive && !isStun) {
			myBall.position = transform.position + Vector3.up;
		
			if (attackTarget != null) {
				startled = true;
				// If the target character is inactive, every timer below pauses.
				if (attackTarget.GetComponent<CuteCharacters> ().characterActive) {
					
					if (WreckerBallState == 0) {
						
						if (SubWreckMode == 0) {
							animator.SetBool ("moving", true);
							SubWreckAlarm += Time.deltaTime;
					
							navMeshAgent.speed = SpeedWalkWhenCarryingBall;
					
							WalkCoolDown = Mathf.Max (0, WalkCoolDown - Time.deltaTime);
							if (WalkCoolDown == 0) {
						
								// WalkCoolDown starts at 2 and SubWreckAlarm at 0, and both
								// advance by the same deltaTime, so the alarm passes 2 about when
								// the cooldown reaches 0. Spinning therefore starts after roughly
								// 2 s even if the crowd is farther than 10 units.
								if (Vector3.Distance (transform.position, PlayerController.meanPointRioters) < 10 || SubWreckAlarm > 2) {
									WalkCoolDown = 2f;
									SubWreckMode = 1;
									animator.SetBool ("getballbackBool", false);
									
									animator.SetTrigger ("rotateTrigger");
								}
							}
						} else {
							
					
							navMeshAgent.speed = SpeedWalkWhenUsingBall;
					
							BallProp.copRotate = 1;
					
							ActTimeForLineBall += Time.deltaTime;
			
							Vector3 ballPos = BallProp.myBall.position;
							ballPos = new Vector3 (ballPos.x, transform.position.y, ballPos.z);
							Vector3 targetPos = ballPos - transform.position;
					
							if (BallProp.BallDistance > 0.05f) {
						
								// The blend factor ramps from 0 to 1 over 2 s, so the turn toward
								// the ball tightens until the cop faces it fully; no turning is
								// done while the ball is within 0.05.
								if (alignwithballratio < 1f) {
							
									alignwithballratio = Mathf.Min (1, alignwithballratio + Time.deltaTime / 2);
								}
								transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation (targetPos), alignwithballratio);
							}
							// After TimeForLineBall seconds of spinning it switches to aiming;
							// SubWreckMode is reset so the next cycle starts by walking.
							if (ActTimeForLineBall >= TimeForLineBall) {
						
								alignwithballratio = 0f;
								animator.SetBool ("getballbackBool", true);
								animator.SetBool ("moving", false);
								ActTimeForLineBall = 0;
								WreckerBallState = 1;
								Mat_DangerLine.SetColor ("_Col", ManagerGame.instance.colorDangerZone);
						
								SubWreckMode = 0;
								SubWreckAlarm = 0;
						
							}
					
					
						} 
						
					}
					if (WreckerBallState == 1) {
				
						// Zeroing both the velocity and the speed stops the cop on the spot while
						// it aims.
						navMeshAgent.velocity = Vector3.zero;
						navMeshAgent.speed = 0f;
						
						animator.SetBool ("moving", false);
						BallProp.copRotate = 0;
						BallProp.Brake (2f);
						DangerLineAppear = Mathf.Min (1, DangerLineAppear + Time.deltaTime * 3f);
				
						// DangerLineAppear reaches 1 after a third of a second, and the curve sets
						// the scale along the way.
						DangerLine.localScale = Vector3.one * DangerLineOriginalScale * ScaleElementCurve.Evaluate (DangerLineAppear);
				
						// The previous value lets each one-shot event below fire only on the frame
						// its threshold is crossed.
						float actlastATTL = ActTimeToAimLine;
				
						ActTimeToAimLine += Time.deltaTime;
				
						// With the defaults, the cop tracks the crowd until 1.2 s and then holds
						// still. The line turns the last-chance colour at 1.2 s, the throw
						// animation starts at 1.0 s, and the ball leaves at 1.5 s.
						if (ActTimeToAimLine < TimeToAimLineBeforeFreeze) {
							Vector3 targetAdj = (PlayerController.meanPointRioters - transform.position);
							targetAdj = new Vector3 (targetAdj.x, 0, targetAdj.z).normalized;
							transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation (targetAdj), Time.deltaTime * 5f);
						}
						
						if (ActTimeToAimLine > TimeToAimLineBeforeFreeze && actlastATTL <= TimeToAimLineBeforeFreeze) {
							Mat_DangerLine.SetColor ("_Col", ManagerGame.instance.colorDangerZoneLastChance);
						}
				
						if (actlastATTL < TimeToAimLine - 0.5f && ActTimeToAimLine >= TimeToAimLine - 0.5f) {
							animator.SetBool ("getballbackBool", false);
							animator.SetTrigger ("throwTrigger");
						}
				
						if (ActTimeToAimLine >= TimeToAimLine) {
					
							// The throw aims at a point 8 units ahead along the cop's facing.
							BallProp.Launch (transform.position + (transform.forward * 8f));
					
							DangerLine.localScale = Vector3.zero;
							DangerLineAppear = 0f;
					
							ActTimeToAimLine = 0;
							WreckerBallState = 2;
						}
					}
					if (WreckerBallState == 2) {
				
				
						BallProp.copRotate = 0;
						ActTimeWaitAfterBallLaunch += Time.deltaTime;
				
						// After TimeWaitAfterBallLaunch seconds the cycle restarts at state 0 and
						// the ball is pulled back.
						if (ActTimeWaitAfterBallLaunch >= TimeWaitAfterBallLaunch) {
							animator.SetBool ("getballbackBool", true);
							ActTimeWaitAfterBallLaunch = 0f;
					
							WreckerBallState = 0;
						}
				
					}
				}
			} else {
				// Once it has had a target, losing it makes the cop chase the crowd.
				if (startled) {
					crowdChase = true;
				}
			}
		} else if (typeCops == CuteCop.CopType.Wrecker && !alive && BallProp.CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCop) {
	
			// The death branch runs once, because setting CarryMode to NotCarried below makes its
			// condition false on later frames.
			DangerLine.GetComponent<Renderer> ().enabled = false;
	
			if(AssaultToStartOnDeath != null) StartCoroutine(AssaultToStartOnDeath.DelayBreak());
			
			
			BallProp.CarryMode = WreckBallProp.WreckBallCarryMode.NotCarried;
			BallProp.CopRelease (transform.position);
			BallProp.GetComponent<Props> ().canBeCarried = true;
			// The upward velocity and the height of 1 pop the released ball above the ground.
			BallProp.GetComponent<Rigidbody> ().velocity = Vector3.up * 3;
			BallProp.transform.position = new Vector3 (BallProp.transform.position.x,1f, BallProp.transform.position.z);
			BallProp.HandleOverride = null;
			BallProp.WreckballOverride = null;
			
			if(linkedTuto)
				linkedTuto.propsMustBeHeld = BallProp.GetComponent<Props>();
		}
		
	}
	
}
