/*
 * Drives a carriable wrecking-ball prop: a handle that swings a separate ball around itself on a
 * chain drawn with a LineRenderer. Update advances BallAngle and BallDistance from RotateSpeed,
 * which is steered by carry mode. A crowd spins the ball by circling the left stick, which
 * FixedUpdate detects. A cop sets copRotate, and a free prop slows to rest. Launch flings the ball
 * toward a point for a short time, while Bounce and Damage react to hits reported by the child
 * WreckingBall, which breaks when LifePoints run out.
 */
using UnityEngine;
using System.Collections;
public class WreckBallProp : MonoBehaviour
{
    public enum WreckBallCarryMode
    {
        NotCarried,
        CarriedByCop,
        CarriedByCrowd
    }
    public WreckBallCarryMode CarryMode;
    /// <summary>
    /// Fraction of a full turn about Y, measured from world +X: 0.25 is 90 degrees round.
    /// </summary>
    [Range(0f, 1f)]
    public float BallAngle;
    /// <summary>
    /// Fraction of MaxBallDistance. A launch can push it past 1.
    /// </summary>
    [Range(0f, 1f)]
    public float BallDistance;
    /// <summary>
    /// Signed spin. Its size also sets how far out the ball swings.
    /// </summary>
    [Range(0f, 1f)]
    public float RotateSpeed;
	[Range(-1f, 1f)]
	public float StickRotation;
    public Transform myBall;

    public Transform myHandle;

    private WreckingBall myWreckingBall;
    public float MaxBallDistance = 7f;
    public float SpeedToAngleRatio = 0.7f;
    public AnimationCurve CurveDistance;
    public AnimationCurve CurveChain;
    [HideInInspector]
    public Props myProp;
    private Material WreckBallMaterial;
    private LineRenderer Chain;
    public Rigidbody myBody;

    private float prevStickAngle;
    /// <summary>
    /// Target spin while a cop carries the prop. Update steers RotateSpeed toward its negative.
    /// </summary>
    internal float copRotate = 0;
    public int FixedFramesRotationSmoothing = 10;

    private bool Launching = false;
    private float LaunchProgress;
    public AnimationCurve LaunchCurve;
    private Vector3 LaunchTarget = Vector3.zero;
    public Transform HandleOverride;
    public Transform WreckballOverride;
    /// <summary>
    /// 1 with the ball fully in, falling to 0 as BallDistance reaches 0.2.
    /// </summary>
    internal float PosBallOverride = 0;
    public int ChainVerts = 2;
    private float FastComeBackAfterLaunch;
    public int DamageToRiotersWhenUsedByCops = 60;
    public int LifePoints = 4;
    public int copsEjectedBreakBoulder = 10;


    /// <summary>
    /// One flag per 45-degree stick sector visited in the current circling gesture.
    /// </summary>
    private bool[] AngleCheck = new bool[8] { false, false, false, false, false, false, false, false };
    /// <summary>
    /// While true, a crowd-carried ball is driven to a spin of size 0.7 in RotateSide's direction.
    /// </summary>
    internal bool CircleComplete = true;
    private float RotateSide = 1;

    private Vector3 originalHandlePos;
    private Vector3 originalHandleRot;
    private Vector3 lastPos;
    void Start()
    {
        BallDistance = 0.01f;
        // A private copy, so the texture scale set each frame changes only this chain.
        WreckBallMaterial = Instantiate<Material>(GetComponent<LineRenderer>().material);
        GetComponent<LineRenderer>().material = WreckBallMaterial;
        Chain = GetComponent<LineRenderer>();
        Chain.useWorldSpace = true;
        Chain.SetVertexCount(ChainVerts);
        for (int i = 0; i < ChainVerts; i++)
            Chain.SetPosition(i, Vector3.zero);

        myWreckingBall = transform.GetComponentInChildren<WreckingBall>();
        myWreckingBall.UseRigidBody = false;
        myWreckingBall.myPropWreckBall = this;
        myWreckingBall.DamageToRioters = DamageToRiotersWhenUsedByCops;
        // Detached so that the world position set in Update is not carried along by this object's
        // movement.
        myBall.parent = null;
        myProp = GetComponent<Props>();


        this.originalHandlePos = myHandle.localPosition;
        this.originalHandleRot = myHandle.localRotation.eulerAngles; 
    }
    /// <summary>
    /// Set on the first carried frame and never cleared, so from then on the chain is redrawn every
    /// frame.
    /// </summary>
    private bool WasCarried;
    void Update()
    {
        myWreckingBall.CanHurtRioters = CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCop;
        if (CarryMode == WreckBallProp.WreckBallCarryMode.NotCarried)
        {
            // A crowd carry starts once a carrier holds the prop and it has not been thrown.
            if (myProp.carrier != null && !myProp.thrown)
            {
                CarryMode = WreckBallProp.WreckBallCarryMode.CarriedByCrowd;
            }
        }
        else
        {
            WasCarried = true;
        }
        if (CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCrowd)
        {
            myBody.velocity = Vector3.zero;
            if (myProp.carrier == null || myProp.thrown)
            {
                CarryMode = WreckBallProp.WreckBallCarryMode.NotCarried;
                // Shrinks the chain collider to zero length when the crowd lets go.
                myWreckingBall.SetChainBox(0);
            }
        }

        float prevBall = BallDistance;

        float speedToY = CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCop ? 1.7f : 1f;
        // Adding 1 before the modulo keeps the angle in 0..1 when the step is negative: 0.05 with
        // a step of -0.1 gives 0.95.
        BallAngle = (BallAngle + 1f + RotateSpeed * Time.deltaTime * SpeedToAngleRatio * speedToY) % 1f;


        if (Launching)
        {
            Vector3 forward = LaunchTarget - transform.position;
            forward.y = 0;
            forward = forward.normalized;
            // Heading of the launch target as a turn fraction that matches the ball placement
            // below. For a target along +Z, atan2(-1, 0) = -pi/2 becomes 0.25 after adding pi and
            // dividing by 2pi, then 0.75. A 270-degree turn about Y maps +X to +Z.
            float angle = ((Mathf.Atan2(-forward.z, forward.x) + Mathf.PI) / (2 * Mathf.PI) + 0.5f) % 1;
            BallAngle = angle;
        }
		float newBallDistance = Mathf.Abs(RotateSpeed);
		// Spins slower than 0.3 keep the ball pulled in.
		if (Mathf.Abs(RotateSpeed) < 0.3f)
			newBallDistance = 0;
        if (Launching)
        {
            // At 2.5 per second a launch lasts 0.4 seconds, after which the spin is zeroed.
            LaunchProgress = Mathf.Min(1f, LaunchProgress + Time.deltaTime * 2.5f);
            FastComeBackAfterLaunch = 1f;
            if (LaunchProgress == 1)
            {
                LaunchProgress = 0f;
                Launching = false;
                RotateSpeed = 0f;
            }
        }
        else
        {
            // Decays from 1 to 0 over the two seconds after a launch.
            FastComeBackAfterLaunch = Mathf.Max(0, FastComeBackAfterLaunch - Time.deltaTime / 2);
        }
        // Eases toward the target reach: outward by at most 1 per second, inward by 2.5 per
        // second, rising to 7.5 right after a launch.
        BallDistance += Mathf.Clamp(newBallDistance - BallDistance, -Time.deltaTime * (1 + FastComeBackAfterLaunch * 2) * 2.5f, Time.deltaTime * 1f);
        // During a launch the curve sets a floor, so curve values above about 0.67 push the ball
        // past MaxBallDistance.
        BallDistance = Mathf.Max(BallDistance, LaunchCurve.Evaluate(LaunchProgress) * 1.5f);
        PosBallOverride = 1f - Mathf.Clamp01(BallDistance * 5);
        myBall.position = transform.position + Vector3.up * 0.1f + Quaternion.Euler(Vector3.up * 360 * BallAngle) * Vector3.right * BallDistance * MaxBallDistance;
       
        // Tilt goes from 90 degrees near the handle toward 0 as CurveDistance grows, and the yaw
        // follows the heading.
        myBall.rotation = Quaternion.Euler(new Vector3(Mathf.Clamp01(1f - CurveDistance.Evaluate(BallDistance) * 1.2f) * 90f, BallAngle * 360 - 90, -90));
        if (WreckballOverride != null && PosBallOverride != 0)
        {
            myBall.position = Vector3.Lerp(myBall.position, WreckballOverride.position, PosBallOverride);
            myBall.rotation = Quaternion.Lerp(myBall.rotation, WreckballOverride.rotation, PosBallOverride);
        }
        myWreckingBall.MoveSpeed = newBallDistance;
        // Tangent to the swing circle, on the side the ball is moving. WreckingBall hands it to
        // buildings as their fall direction.
        myWreckingBall.collapseVector = Quaternion.Euler(Vector3.up * (360 * BallAngle + Mathf.Sign(RotateSpeed) * 90)) * Vector3.right;


        float targetRotateSpeed = CircleComplete ? 0.7f * RotateSide : 0f;

        if (CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCop)
            targetRotateSpeed = copRotate;
        // A free ball slows toward zero by at most 3 per second. A carried ball moves toward the
        // negated target at up to 5 per second.
        if(CarryMode == WreckBallProp.WreckBallCarryMode.NotCarried)
        RotateSpeed += Mathf.Min(Time.deltaTime * 3f, Mathf.Max(-Time.deltaTime * 3, -RotateSpeed));
        else
        RotateSpeed += Mathf.Min(Time.deltaTime * 5f, Mathf.Max(-Time.deltaTime * 5, -targetRotateSpeed - RotateSpeed));
        // During a launch the spin size follows LaunchProgress and keeps its sign, with zero
        // treated as positive.
        if (Launching)
        {
            if (RotateSpeed == 0)
                RotateSpeed = LaunchProgress;
            else
                RotateSpeed = Mathf.Sign(RotateSpeed) * LaunchProgress;
        }
        if (CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCop)
            RotateSpeed = Mathf.Min(0.5f, Mathf.Max(-0.5f, RotateSpeed));





        if (prevBall != BallDistance || BallDistance > 0 || CarryMode != WreckBallProp.WreckBallCarryMode.NotCarried || WasCarried)
        {
            Vector3 handleEnd = myHandle.position + myHandle.forward * 0.3f;
            if (HandleOverride)
            {
                myHandle.position = HandleOverride.position;
                myHandle.rotation = HandleOverride.rotation;

                handleEnd = HandleOverride.position + HandleOverride.forward * 0.3f;
            }
            Vector3 ballEnd = myBall.position;
            for (int i = 0; i < ChainVerts; i++)
            {
                // Points are spaced evenly from handle to ball. ChainVerts must be at least 2 for
                // both ends to be reached.
                float lerp = (float)i / (ChainVerts - 1);
                Chain.SetPosition(i, Vector3.Lerp(handleEnd, ballEnd, lerp));
            }
            // The texture repeats once per world unit of chain, so the links keep their size.
            WreckBallMaterial.SetTextureScale("_MainTex", new Vector2((ballEnd - handleEnd).magnitude / 1f, 1f));
            if (CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCrowd)
                myWreckingBall.SetChainBox((ballEnd - handleEnd).magnitude);
        }


    }
    public void Bounce(bool instabreak = false)
    {
        if (Mathf.Abs(RotateSpeed) > 0.3f)
            AnarCam.instance.Shake(0.3f, 0.8f);
        // Only a spin above 0.3 shakes the camera. The spin is reversed and halved, then the hit
        // counts against LifePoints.
        RotateSpeed = -RotateSpeed * 0.5f;
        Damage(instabreak);
    }
    public void FixedUpdate()
    {
        float stickAngle = 0;

        if (CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCrowd)
        {
            float stickX = PlayerController.instance.AxisX_Left;
            float stickY = PlayerController.instance.AxisY_Left;
            if (stickX == 0 && stickY == 0)
            {
                stickAngle = 0;
                for (int i = 0; i < AngleCheck.Length; i++)
                    AngleCheck[i] = false;
                CircleComplete = false;
            }
            else
            {
                // Stick direction in degrees, shifted by 180 into 0..360. Pushing right gives 180,
                // which is sector 4 below.
                stickAngle = (180 + Mathf.Atan2(stickY, stickX) * 180f / Mathf.PI) % 360;
                int countCheck = 0;
                for (int i = 0; i < AngleCheck.Length; i++)
                    if (AngleCheck[i])
                        countCheck++;
                // Nearest of eight 45-degree sectors. The modulo folds 360 back to sector 0.
                int currentAngleCheck = ((((int)Mathf.Round(stickAngle / 45f)) % 8));
                if (countCheck == 0)
                {
                    AngleCheck[currentAngleCheck] = true;
                }
                else
                {
                    bool rightCheck = AngleCheck[(currentAngleCheck + 1) % 8];
                    bool leftCheck = AngleCheck[(currentAngleCheck + 7) % 8];
                    // The second sector visited sets the spin direction: arriving from the higher
                    // neighbour sets -1, from the lower neighbour +1.
                    if (countCheck == 1)
                    {
                        if (rightCheck)
                            RotateSide = -1;
                        if (leftCheck)
                            RotateSide = 1;
                    }
                    CircleComplete = true;
                    int trueCount = 0;
                    //Check if all angle hit
                    for (int i = 0; i < AngleCheck.Length; i++)
                        if (!AngleCheck[i])
                            CircleComplete = false;
                        else
                            trueCount++;
                    // Six of the eight sectors are enough to count as a full circle.
                    if (trueCount >= AngleCheck.Length - 2)
                        CircleComplete = true;
                    // A new sector next to a visited one is marked, which covers a skipped step. A
                    // jump anywhere else restarts the gesture.
                    if (!AngleCheck[currentAngleCheck])
                    {
                        if (rightCheck || leftCheck)//account for skipped angles
                            AngleCheck[currentAngleCheck] = true;
                        else
                            for (int i = 0; i < AngleCheck.Length; i++)//if both sides not checked, reset progress
                                AngleCheck[i] = false;
                    }
                    else if (CircleComplete == false)
                    {
                        // Returning to a visited sector whose neighbours are both marked, before
                        // the circle is complete, also restarts.
                        if (rightCheck && leftCheck)//reset progress that's a bit too circle-like
                        {
                            for (int i = 0; i < AngleCheck.Length; i++)
                                AngleCheck[i] = false;
                        }
                    }
                }
                    
                
            }
            


            if (Input.GetButton("Cancel"))
            {
                CircleComplete = false;
            }
        }
        if (CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCop)
        {
            // A cop's stick angle advances 5 degrees per fixed step.
            stickAngle = (prevStickAngle + (float)5f) % 360;
        }
        prevStickAngle = stickAngle;
    }

    public float AngleDiff(float ang1, float ang2)
    {
        // Signed difference in -180..180: 10 and 350 give 20, while 350 and 10 give -20.
        return (((ang1 - ang2) % 360) + 540) % 360 - 180;
    }
    public void Brake(float brake)
    {
        float speedToReduceNormal = brake;
        // Moves RotateSpeed toward zero by at most brake per second, without crossing zero.
        RotateSpeed -= Mathf.Min(Time.deltaTime * speedToReduceNormal, Mathf.Max(-Time.deltaTime * speedToReduceNormal, RotateSpeed));
    }
    public void Launch(Vector3 posReach)
    {
        Launching = true;
        LaunchProgress = 0f;
        LaunchTarget = posReach;
        // Flattened to ground height. Update turns the ball toward this point while the launch
        // runs.
        LaunchTarget = new Vector3(LaunchTarget.x, 0, LaunchTarget.z);
    }
    public void Damage(bool instabreak = false)
    {
        if (CarryMode != WreckBallProp.WreckBallCarryMode.CarriedByCop)
        {
            // A cop-carried ball takes no damage. instabreak skips straight to breaking.
            LifePoints--;
            if (instabreak)
            {
                LifePoints = 0;
            }
            if (LifePoints > 0)
            {
                myWreckingBall.ChocParticles();
            }
            else
            {
                myWreckingBall.Break();
            }
        }
    }
    public void CopRelease(Vector3 PosRelease)
    {
        // Restores the handle pose saved in Start before the drop hop.
        myHandle.localPosition = this.originalHandlePos;
        myHandle.localRotation = Quaternion.Euler(this.originalHandleRot);
        StartCoroutine(Drop(PosRelease));
    }
    IEnumerator Drop(Vector3 Pos)
    {
        Rigidbody bod = GetComponent<Rigidbody>();
        float drop = 0;
        while (drop < 1)
        {
            drop = Mathf.Min(1, drop + Time.deltaTime * 2f);
            // A half-second hop that peaks one unit up at its midpoint, with velocity held at
            // zero. The collider is enabled at the end.
            transform.position = Pos + Vector3.up * Mathf.Sin(Mathf.PI * drop);
            bod.velocity = Vector3.zero;
            yield return null;
        }
        GetComponent<Collider>().enabled = true;
    }
}
