/*
 * Drives one boss arm. In the editor it draws the arm curve, mirrors a twin arm across x = 29.5
 * and previews the danger rectangle. In play it places NumberOfArmParts segment instances and a
 * cable line along a curve through Root, Elbow1, Elbow2 and Hand every frame, and coroutines move
 * those four control transforms. Spawn raises the arm from the water, RandomHandAttack starts a
 * slap, wind slap or laser sweep, and GoBackInWater sinks the arm once FingerDamage reports zero
 * fingers. The Active, InWater and Doing* flags are the shared state: each attack loop polls
 * BreakRoutineDestroy, which aborts it and hides its danger markers.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 618

/// <summary>
/// ExecuteInEditMode makes Awake and Update run in the editor as well, so both test
/// Application.isPlaying to keep the play-only setup out of edit mode.
/// </summary>
[ExecuteInEditMode]
public class MonkeyArm : MonoBehaviour
{
    /// <summary>
    /// Set by MakeSpawn and cleared at the start of GoBackInWater; while it is false,
    /// BreakRoutineDestroy stops every running attack.
    /// </summary>
    public bool Active;

    /// <summary>
    /// The three Doing* flags are set when an attack coroutine starts and cleared when it ends or
    /// is aborted by BreakRoutineDestroy; RandomHandAttack starts nothing while any of them or
    /// BringingBackMonkey is set.
    /// </summary>
    internal bool DoingWindSlap;
    internal bool DoingLaserBarrier;
    internal bool DoingSimpleSlap;
    internal bool BringingBackMonkey;
    internal bool HasHand = true;
    /// <summary>
    /// Starts true so the first MakeSpawn can run; Spawn clears it only after the arm has fully
    /// emerged, and GoBackInWater sets it again 0.5 s after sinking.
    /// </summary>
    internal bool InWater = true;

    /// <summary>
    /// Read once in Awake to size Parts, MatsArms and the cable line; Update divides by
    /// NumberOfArmParts - 1, so it needs at least 2.
    /// </summary>
    public int NumberOfArmParts = 20;

    [HideInInspector]
    public Transform Root;
    [HideInInspector]
    public Transform Elbow1;
    [HideInInspector]
    public Transform Elbow2;
    [HideInInspector]
    public Transform Hand;
    [HideInInspector]
    public Transform HandModel;
    public bool FlipHand;
    [HideInInspector]
    public Transform ArmPartPrefab;

    /// <summary>
    /// Phase in radians, wrapped at 2π, that bobs the elbows up and down by up to 1 unit in
    /// VecBezier.
    /// </summary>
    float Wave;
    Transform[] Parts;

    /// <summary>
    /// x coordinate of the mirror plane: a point at x = 20 is mirrored to x = 29.5 + 9.5 = 39.
    /// </summary>
    float Symmetryaxis = 29.5f;
    public bool ApplyEditorSymmetry;
    public MonkeyArm Twin;
    public Material CableMat;
    private LineRenderer myLine;
    private LaserDevice myLaser;
    public Transform LaserProp;
    private LaserProp laserComp;
    [HideInInspector]
    public Transform LaserBarrier;
    /// <summary>
    /// Offsets from HandModel to the laser source along the hand's forward, side and up axes; the
    /// side offset flips sign with FlipHand.
    /// </summary>
    float LaserSourceForward = -1f;
    float LaserSourceSide = -1f;
    float LaserSourceUp = -2f;
    public bool DrawLaserBarrier = true;

    public Renderer HandRender;
    Material HandMat;
    /// <summary>
    /// Set to 1 on each hit and drained at 5 per second, so the flash lasts 0.2 s; while above 0 it
    /// drives the hand's _Hit value and the faster damage gradient.
    /// </summary>
    float DamageShine;
    public Color DamageCol;
    public Transform[] FingerBones;
    Vector3 OriginalHandPos;
    Vector3 OriginalElbow1;
    Vector3 OriginalElbow2;
    Vector3 OriginalHandForward;
    /// <summary>
    /// Visible finger count, 0 to 4; LateUpdate shows that many finger bones, and 0 means the hand
    /// is destroyed.
    /// </summary>
    int FingerNumber = 4;

    [HideInInspector]
    public float Slap_ForwardGo;
    [HideInInspector]
    public float SlapUpGo;
    [HideInInspector]
    public float SlapRotLoad;
    [HideInInspector]
    public float SlapGroundForward;
    [HideInInspector]
    public float SlapGroundUp;
    [HideInInspector]
    public Transform DiskDanger;
    Material MatDanger;
    [HideInInspector]
    public MeleeHitBox myHitbox;
    [HideInInspector]
    public AnimationCurve SlapCurve;
    [HideInInspector]
    public AnimationCurve OutOfWaterCurveHand;
    [HideInInspector]
    public AnimationCurve OutOfWaterCurveElbow;
    [HideInInspector]
    public AnimationCurve HardSmoothCurve;
    /// <summary>
    /// Set to 1 on damage and drained at 0.5 per second, so the arm shakes for 2 s.
    /// </summary>
    float DamageShakeWave;
    /// <summary>
    /// Phase in [0, 1) advanced 4 per second; it moves the shake wave along the arm.
    /// </summary>
    float WaveArm;

    [HideInInspector]
    public Transform PrefabHandDrop;
    [HideInInspector]
    public Transform PropRootRef;

    /// <summary>
    /// Surface position captured in Awake; every underwater height is measured from it (6 units
    /// down when hidden, up to 25 down when sinking).
    /// </summary>
    Vector3 OriginalPos;

    [HideInInspector]
    public Vector2 SquarePos;
    [HideInInspector]
    public Vector2 SquareDir;
    [HideInInspector]
    public Vector2 SquareSize;
    [HideInInspector]
    public Transform RectDanger;
    Renderer RectRender;

    Transform propToDrop;

    [HideInInspector]
    public AnimationCurve WindSlapCurve;
    [HideInInspector]
    public AnimationCurve WindSlapRotCurve;

    [HideInInspector]
    public ParticleSystem CraterParts;
    [HideInInspector]
    public ParticleSystem StompParts;
    [HideInInspector]
    public Transform CraterRef;
    /// <summary>
    /// Pool of 20 ground craters created in Awake and reused by the wind slap, picked by how far
    /// the sweep has got.
    /// </summary>
    Transform[] Craters;

    [Range(0, 3)]
    public int LaserSide; //side  0=RIGHT        1=RIGHT FLIP       2=LEFT     3=LEFT FLIP

    public bool DrawSquareDebug;
    public Animator myAnim;
    public Transform MonkeyBombPrefab;

    public AnimationCurve InWaterGoCurve;
    public AnimationCurve DamageFoldCurve;

    public Vector3 RotPickupMonkey;
    public Vector3 PosPickupMonkey;

    public Transform RenderDangerLaser;
    public Collider myDmgTrigger;
    public Renderer[] DamagedFingers;

    Material[] MatsArms;
    public Gradient ArmGradientBasic;
    public Gradient ArmGradientDamage;
    /// <summary>
    /// Grows without bound; it is only read modulo 1.
    /// </summary>
    float GradientPos;

    /// <summary>
    /// Arm colours are rewritten at most once per AlarmInterval, with AlarmRefreshArm counting down
    /// between writes.
    /// </summary>
    const float AlarmInterval = 0.1f;
    float AlarmRefreshArm;

    void Awake()
    {
        if (Application.isPlaying)
        {
            // The damage trigger stays off until a slap reaches its striking phase.
            myDmgTrigger.enabled = false;
            //Crater creations, later reused
            Craters = new Transform[20];
            for (int i = 0; i < Craters.Length; i++)
            {
                Craters[i] = Instantiate(CraterRef) as Transform;
                Craters[i].gameObject.SetActive(true);
                // Zero scale keeps each crater invisible until the wind slap places it.
                Craters[i].localScale = Vector3.zero;
            }

            RectRender = RectDanger.GetComponent<Renderer>();
            RectRender.enabled = false;
            // RectDanger is detached so later moves of the arm do not carry it along.
            RectDanger.parent = null;

            // In play the control transforms' own renderers are hidden; the arm is shown by Parts
            // and the cable line.
            Elbow1.GetComponent<Renderer>().enabled = false;
            Elbow2.GetComponent<Renderer>().enabled = false;
            Hand.GetComponent<Renderer>().enabled = false;

            DiskDanger.localScale = Vector3.zero;

            // Captured before PutUnderWater moves the arm 6 units down, so it still holds the
            // surface position.
            OriginalPos = transform.position;

            // Accessing .material already returns an instance; the extra copy is assigned so that
            // setting _Col on the disk changes only this arm's disk.
            MatDanger = GameObject.Instantiate(DiskDanger.GetComponent<Renderer>().material) as Material;
            DiskDanger.GetComponent<Renderer>().material = MatDanger;

            // Emerged poses are recorded before PutUnderWater moves the control points, so Spawn
            // can lerp back to them.
            OriginalHandPos = Hand.position;
            OriginalElbow1 = Elbow1.position;
            OriginalElbow2 = Elbow2.position;
            OriginalHandForward = Hand.forward;

            HandMat = GameObject.Instantiate(HandRender.material) as Material;
            HandRender.material = HandMat;

            // The cable line gets one vertex per arm part; the vertices stay at the origin until
            // the first play Update.
            GameObject obj = new GameObject("ArmCable");
            myLine = obj.AddComponent<LineRenderer>();
            myLine.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            myLine.material = CableMat;
            myLine.SetVertexCount(NumberOfArmParts);
            for (int j = 0; j < NumberOfArmParts; j++) myLine.SetPosition(j, Vector3.zero);

            Parts = new Transform[NumberOfArmParts];
            MatsArms = new Material[NumberOfArmParts];
            // Each part gets its own copy of material slot 1, so UpdateArmColors can tint parts
            // one by one; the prefab's first child must have at least two materials.
            for (int i = 0; i < NumberOfArmParts; i++)
            {
                Parts[i] = Instantiate(ArmPartPrefab) as Transform;
                Renderer rend = Parts[i].GetChild(0).GetComponent<Renderer>();
                Material[] mat = rend.materials;
                mat[1] = Instantiate(mat[1]) as Material;

                MatsArms[i] = mat[1];
                rend.materials = mat;
            }

            // The laser prop is pinned to the arm: marked Attached, collider off, kinematic and
            // without gravity; LaserUse moves it to the hand every frame of an attack.
            Transform spawnedProp = Instantiate(LaserProp) as Transform;
            LaserProp propComp = spawnedProp.GetComponent<LaserProp>();
            propComp.Attached = true;
            propComp.GetComponent<Collider>().enabled = false;
            propComp.GetComponent<Rigidbody>().useGravity = false;
            propComp.GetComponent<Rigidbody>().isKinematic = true;
            myLaser = spawnedProp.GetComponent<LaserDevice>();

            myLaser.Lethal = false;
            laserComp = myLaser.GetComponent<LaserProp>();

            myLaser.transform.position = HandModel.position;
            // Hides one renderer nested three children deep; this depends on the laser prefab
            // keeping that hierarchy.
            myLaser.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Renderer>().enabled = false;
            myLaser.powerevaloverride = 1f;

            // Must come after OriginalPos is set, because PutUnderWater places everything relative
            // to it.
            PutUnderWater();
        }
    }

    /// <summary>
    /// Mirrors x around Symmetryaxis as x' = 2·axis − x and keeps y and z; with ApplyForward the
    /// forward vector's x is negated, which only the hand uses.
    /// </summary>
    public void Symmetry(Transform original, Transform twin, bool ApplyForward)
    {
        twin.position = new Vector3(Symmetryaxis + (Symmetryaxis - original.position.x), original.position.y, original.position.z);
        if (ApplyForward)
            twin.forward = new Vector3(original.forward.x * -1f, original.forward.y, original.forward.z);
    }
    void Update()
    {
        // Editor preview: red and yellow lines run 25 units along the barrier's forward, the
        // yellow one 4 units to its right; LaserUse later sweeps the hand across that same 4-unit
        // gap.
        if (!Application.isPlaying)
        {
            Vector3 S = LaserBarrier.position;
            Vector3 F = LaserBarrier.forward;
            Vector3 L = LaserBarrier.right * 4;
            if (DrawLaserBarrier)
            {
                Debug.DrawLine(S, S + F * 25f, Color.red);
                Debug.DrawLine(S + L, S + F * 25f + L, Color.yellow);
            }

            DrawBezier();

            // The Twin != this check keeps an arm from mirroring onto itself.
            if (ApplyEditorSymmetry && Twin != this)
            {
                Symmetry(Root, Twin.Root, false);
                Symmetry(Elbow1, Twin.Elbow1, false);
                Symmetry(Elbow2, Twin.Elbow2, false);
                Symmetry(Hand, Twin.Hand, true);
            }

            // Rectangle preview: Final is Dir turned 90° about up, and scaleSide and scaleForward
            // are half-extents. For SquareDir (0, 1) and SquareSize (2, 3), Final is (1, 0, 0), so
            // the box spans x ± 2 and z ± 3 around Pos.
            Vector3 Pos = new Vector3(SquarePos.x, 1f, SquarePos.y);
            Vector3 Dir = new Vector3(SquareDir.x, 0f, SquareDir.y).normalized;
            Debug.DrawLine(Pos, Pos + Dir, Color.yellow);
            Vector3 Final = Quaternion.Euler(Vector3.up * 90f) * Dir;
            Vector3 scaleSide = SquareSize.x * Final;
            Vector3 scaleForward = SquareSize.y * Dir;
            if (DrawSquareDebug)
            {
                Debug.DrawLine(Pos - scaleSide + scaleForward * 1f, Pos + scaleSide + scaleForward * 1f, Color.yellow);
                Debug.DrawLine(Pos - scaleSide - scaleForward * 1f, Pos + scaleSide - scaleForward * 1f, Color.yellow);
                Debug.DrawLine(Pos - scaleSide - scaleForward * 1f, Pos - scaleSide + scaleForward * 1f, Color.yellow);
                Debug.DrawLine(Pos + scaleSide - scaleForward * 1f, Pos + scaleSide + scaleForward * 1f, Color.yellow);
            }

            // The marker lies flat facing down with its up axis along Dir; for the sizes above its
            // scale becomes (2·6, 3·2, 1) = (12, 6, 1).
            RectDanger.position = new Vector3(Pos.x, 0.1f, Pos.z);
            RectDanger.rotation = Quaternion.LookRotation(-Vector3.up, Dir);
            RectDanger.localScale = new Vector3(scaleSide.magnitude * 6f, scaleForward.magnitude * 2f, 1f);
        }
        else
        {
            UpdateArmColors();
            WaveArm = (WaveArm + Time.deltaTime * 4f) % 1f;
            // From 1 the flash reaches 0 after 0.2 s; Max keeps it from going negative.
            if (DamageShine > 0f)
            {
                DamageShine = Mathf.Max(0f, DamageShine - Time.deltaTime * 5f);
                HandMat.SetFloat("_Hit", DamageShine * 1f);
            }

            Wave = (Wave + Time.deltaTime * 1f) % (Mathf.PI * 2f);
            // Part i sits at i / (N − 1) along the curve. With 20 parts that is 0, 1/19, … 1, so
            // part 0 is at Root and part 19 is 2 units ahead of Hand.
            for (int i = 0; i < NumberOfArmParts; i++)
            {
                Parts[i].position = VecBezier((float)i / (NumberOfArmParts - 1));
                myLine.SetPosition(i, Parts[i].position);
            }

            // Orientation needs every position set first: each part faces the next one, and the
            // last copies its neighbour because it has no next part.
            for (int i = 0; i < NumberOfArmParts; i++)
            {
                if (i < NumberOfArmParts - 1)
                {
                    Parts[i].forward = Parts[i + 1].position - Parts[i].position;
                }
                else
                {
                    Parts[i].forward = Parts[i-1].forward;
                }
            }

            // The shake runs after the cable line was written, so only the segment meshes shake.
            // Its weight clamp(N − i, 0, 3) / 3 is 1 up to i = 17 with 20 parts, then 2/3 and 1/3,
            // tapering the tip, and the sine travels along the arm as WaveArm advances.
            if (DamageShakeWave > 0f)
            {
                for (int i = 0; i < NumberOfArmParts; i++)
                {
                    Parts[i].position += Parts[i].right * 0.5f * (float)Mathf.Clamp(NumberOfArmParts - i, 0, 3) / 3f * Mathf.Sin((((float)i) * 0.1f + WaveArm) * (3.141592653589f * 2f)) * DamageShakeWave;
                }
                DamageShakeWave = Mathf.Max(0f, DamageShakeWave - Time.deltaTime / 2f);
            }

            // The visible hand sits 6.5 units ahead of the Hand control point; FlipHand reverses
            // both its look direction and its z scale, and x scale is always −1.
            HandModel.position = Hand.position + Hand.forward * 6.5f;
            HandModel.rotation = Quaternion.LookRotation((FlipHand ? -1 : 1) * Hand.forward, Hand.up);
            HandModel.localScale = new Vector3(-1, 1, FlipHand ? -1 : 1);
        }
    }

    void UpdateArmColors()
    {
        //ColorFlash
        GradientPos += Time.deltaTime * 2f;
        // While damaged the gradient runs at 4 per second instead of 2.
        if (DamageShine > 0f)
            GradientPos += Time.deltaTime * 2f;

        // When the timer hits 0 the colours are written and the timer is reset, so writes happen
        // roughly every 0.1 s plus one frame.
        if (AlarmRefreshArm == 0f)
        {
            AlarmRefreshArm = AlarmInterval;
            Gradient grad = ArmGradientBasic;
            if (DamageShine > 0f) grad = ArmGradientDamage;
            for (int i = 0; i < MatsArms.Length; i++)
            {
                if (DamageShine > 0f)
                {
                    MatsArms[i].SetColor("_TintColor", grad.Evaluate(GradientPos % 1f));
                }
                else
                {
                    // Undamaged parts are staggered by 0.1 along the gradient so colour runs along
                    // the arm; at GradientPos 0.95, part 3 samples (0.95 + 0.3) % 1 = 0.25.
                    // Damaged parts all share one colour.
                    MatsArms[i].SetColor("_TintColor", grad.Evaluate((GradientPos + ((float)i * 0.1f)) % 1f));
                }
            }
        }
        else
            AlarmRefreshArm = Mathf.Max(0, AlarmRefreshArm - Time.deltaTime);
    }

    void LateUpdate()
    {
        if (Application.isPlaying)
        {
            // LateUpdate runs after the frame's animation is evaluated. With FingerNumber 2,
            // fingers 0 and 1 are shown at full scale, and fingers 2 and 3 are scaled to zero with
            // their damaged renderers enabled.
            for (int i = 0; i < 4; i++)
            {
                if (i < FingerNumber)
                {
                    FingerBones[i].localScale = Vector3.one;
                    DamagedFingers[i].enabled = false;
                }
                else
                {
                    FingerBones[i].localScale = Vector3.zero;
                    DamagedFingers[i].enabled = true;
                }
            }
        }
        
    }

    /// <summary>
    /// Editor counterpart of the play-mode placement: it draws the curve in 0.05 steps and places
    /// HandModel 5 units ahead of Hand instead of 6.5.
    /// </summary>
    public void DrawBezier()
    {
        if (Root != null && Elbow1 != null && Elbow2 != null && Hand != null)
        {
            for (float i = 0f; i < 1f; i += 0.05f)
            {
                Debug.DrawLine(VecBezier(i), VecBezier(i + 0.05f), Color.white);
            }
            
            HandModel.position = Hand.position + Hand.forward * 5f;
            HandModel.right = -Hand.forward;
            HandModel.localScale = new Vector3(-1f, 1, FlipHand ? -1 : 1);
        }
    }

    /// <summary>
    /// Each of the first four lerps moves a point between two neighbouring control points by f, and
    /// the later levels repeat de Casteljau steps. At f = 0 it returns Root; at f = 1 it returns
    /// Hand + 2·Hand.forward. Elbow1 bobs by sin(Wave) and Elbow2 by the opposite sign, so the
    /// elbows move in opposition.
    /// </summary>
    Vector3 VecBezier(float f)
    {
        Vector3 WaveWater = Vector3.up * Mathf.Sin(Wave);
        Vector3 WaveWater2 = Vector3.up * Mathf.Sin(Wave + Mathf.PI);
        Vector3 P0 = Vector3.Lerp(Root.position, Elbow1.position + WaveWater, f);
        Vector3 P1 = Vector3.Lerp(Elbow1.position + WaveWater, Elbow2.position + WaveWater2, f);
        Vector3 P2 = Vector3.Lerp(Elbow2.position + WaveWater2, Hand.position, f);
        Vector3 P3 = Vector3.Lerp(Hand.position, Hand.position + Hand.forward * 2f, f);
        Vector3 P30 = Vector3.Lerp(P0, P1, f);
        Vector3 P31 = Vector3.Lerp(P1, P2, f);
        Vector3 P32 = Vector3.Lerp(P2, P3, f);
        Vector3 P40 = Vector3.Lerp(P30, P31, f);
        Vector3 P41 = Vector3.Lerp(P31, P32, f);
        return Vector3.Lerp(P40, P41, f);
    }

    /// <summary>
    /// Collapses the base and every control point to one spot 6 units below the surface, which
    /// hides the arm under the water.
    /// </summary>
    public void PutUnderWater()
    {
        transform.position = OriginalPos - Vector3.up * 6f;
        Elbow1.position = OriginalPos - Vector3.up * 6f;
        Elbow2.position = OriginalPos - Vector3.up * 6f;
        Hand.position = OriginalPos - Vector3.up * 6f;
    }

    /// <summary>
    /// Only an arm that is submerged and inactive can spawn; it is restored to 4 fingers and 8
    /// hitbox life before Spawn starts.
    /// </summary>
    public void MakeSpawn(bool Pickup = false)
    {
        if (InWater && !Active)
        {
            Active = true;
            HasHand = true;
            FingerNumber = 4;

            myHitbox.HitLife = 8;
            myHitbox.FixLife();

            HandRender.enabled = true;
            Hand.forward = OriginalHandForward;

            StartCoroutine(Spawn(Pickup));
        }
    }
    IEnumerator Spawn(bool Pickup = false)
    {
        // A pickup spawn starts the hand in the pickup pose; a normal spawn makes the hand
        // auto-aimable at once.
        if (Pickup)
        {
            Hand.rotation = Quaternion.Euler(RotPickupMonkey);
            myAnim.SetBool("boolPick", true);
        }
        else
        {
            ActivateHandAim(true);
        }

        // The drop prop is created once and parked 10 units below the origin; FingerDamage
        // replaces it with the bomb and clears the reference, so the next spawn creates a new one.
        if (propToDrop == null)
        {
            propToDrop = Instantiate(PrefabHandDrop, -Vector3.up * 10f, Quaternion.identity) as Transform;
        }

        // With OutOfWater at 0, everything is snapped to the underwater start before the 0.2 s
        // pause.
        transform.position = OriginalPos - Vector3.up * 6f;
        float OutOfWater = 0f;

        transform.position = Vector3.LerpUnclamped(OriginalPos - Vector3.up * 6f, OriginalPos, OutOfWater);
        Elbow1.position = LerpHigh(OriginalPos - Vector3.up * 6f, OriginalElbow1, OutOfWater, OutOfWaterCurveElbow);
        Elbow2.position = LerpHigh(OriginalPos - Vector3.up * 6f, OriginalElbow2, OutOfWater, OutOfWaterCurveElbow);
        Hand.position = LerpHigh(OriginalPos - Vector3.up * 6f, OriginalHandPos, OutOfWater, OutOfWaterCurveHand);

        yield return new WaitForSeconds(0.2f);

        Sound.Manager.WaterEmerge.Play();
        for (int i = 0; i < NumberOfArmParts; i++)
        {
            Parts[i].GetComponentInChildren<ParticleSystem>().Play();
        }
        // The object named "Monkey" is looked up once, but its position is read every frame, so a
        // pickup hand follows it while rising.
        Transform monkey = GameObject.Find("Monkey").transform;
        while (OutOfWater < 1f)
        {
            transform.position = Vector3.LerpUnclamped(OriginalPos - Vector3.up * 6f, OriginalPos, OutOfWater);
            Elbow1.position = LerpHigh(OriginalPos - Vector3.up * 6f, OriginalElbow1, OutOfWater, OutOfWaterCurveElbow);
            Elbow2.position = LerpHigh(OriginalPos - Vector3.up * 6f, OriginalElbow2, OutOfWater, OutOfWaterCurveElbow);
            Hand.position = LerpHigh(OriginalPos - Vector3.up * 6f, Pickup ? monkey.position - PosPickupMonkey : OriginalHandPos, OutOfWater, OutOfWaterCurveHand);

            // Rising takes 3 s normally and 1 s for a pickup.
            OutOfWater = Mathf.Min(1f, OutOfWater + Time.deltaTime / (Pickup ? 1f : 3f));
            yield return null;
        }

        // InWater is cleared only after the arm is fully up, so MakeSpawn cannot start again while
        // it is rising.
        InWater = false;
    }

    /// <summary>
    /// Horizontal motion follows HardSmoothCurve with a clamped lerp, and height follows Curve
    /// unclamped. If Curve gives 1.2, y overshoots End by 20 % of the rise.
    /// </summary>
    public Vector3 LerpHigh(Vector3 Start, Vector3 End, float Lerp, AnimationCurve Curve)
    {
        return Vector3.Lerp(new Vector3(Start.x, 0f, Start.z), new Vector3(End.x, 0f, End.z), HardSmoothCurve.Evaluate(Lerp)) + Vector3.LerpUnclamped(new Vector3(0f, Start.y, 0f), new Vector3(0f, End.y, 0f), Curve.Evaluate(Lerp));
    }

    /// <summary>
    /// Returns false while this arm is busy. Otherwise it gathers every attack whose total across
    /// the caller's arms is under its cap (0 slap, 1 wind slap, 2 laser), starts one at random and
    /// returns true. It never updates the totals itself; the caller must.
    /// </summary>
    public bool RandomHandAttack(int TotalDoingLaser, int TotalDoingBigSlap, int TotalDoingSlap, int MaxBigSlapAllow, int MaxLaserAllow, int MaxSlapAllow)
    {
        List<int> Available = new List<int>();
        
        if (DoingLaserBarrier || DoingSimpleSlap || DoingWindSlap || BringingBackMonkey)
            return false;

        if (TotalDoingSlap < MaxSlapAllow)
            Available.Add(0);
        if (TotalDoingBigSlap < MaxBigSlapAllow)
            Available.Add(1);
        if (TotalDoingLaser < MaxLaserAllow)
            Available.Add(2);

        if (Available.Count > 0)
        {
            int Attack = Available[UnityEngine.Random.Range(0, Available.Count)];

            switch (Attack)
            {
                case 0:
                    {
                        StartCoroutine(AttackSlap());
                    }
                    break;
                case 1:
                    {
                        StartCoroutine(AttackWindSlap());
                    }
                    break;
                case 2:
                    {
                        StartCoroutine(LaserUse());
                    }
                    break;
            }
            return true;
        }
        return false;

    }

    IEnumerator AttackSlap()
    {
        DoingSimpleSlap = true;
        ActivateHandAim(true);

        float HoverAboveCrowd = 0f;
        MatDanger.SetColor("_Col", ManagerGame.instance.colorDangerZone);
        // Approach phase, up to 1.3 s. The hand eases toward the rioters' mean point, pulled back
        // by Slap_ForwardGo along the original forward and raised by SlapUpGo, and tilts by
        // SlapRotLoad about the horizontal axis across that forward. The 7-unit danger disk
        // follows the crowd.
        while (HoverAboveCrowd < 1f && FingerNumber > 0)
        {
            if (BreakRoutineDestroy()) yield break;

            HoverAboveCrowd = Mathf.Min(1f, HoverAboveCrowd + Time.deltaTime / 1.3f);

            Hand.position = Vector3.Lerp(Hand.position, PlayerController.meanPointRioters - OriginalHandForward * Slap_ForwardGo + Vector3.up * SlapUpGo, Time.deltaTime * 3f);
            Hand.forward = Vector3.Lerp(Hand.forward, Quaternion.AngleAxis(SlapRotLoad, Quaternion.Euler(Vector3.up * 90f) * OriginalHandForward) * OriginalHandForward, Time.deltaTime * 4f);
            DiskDanger.position = Vector3.Lerp(DiskDanger.position, new Vector3(PlayerController.meanPointRioters.x, ManagerGame.instance.DangerHeightNormal, PlayerController.meanPointRioters.z), Time.deltaTime * 10f);
            DiskDanger.localScale = Vector3.one * 7f;
            yield return null;
        }

        MatDanger.SetColor("_Col", ManagerGame.instance.colorDangerZoneLastChance);
        Vector3 HandLastPos = Vector3.zero;
        Vector3 HandLastForward = Vector3.zero;
        Vector3 LastCrowdPos = Vector3.zero;

        // The integer overload excludes the maximum, so this is 1 or 2 slaps.
        int NumberOfSlap = UnityEngine.Random.Range(1, 3);
        myAnim.SetBool("boolPick", true);

        for (int slaps = 0; slaps < NumberOfSlap; slaps++)
        {
            HandLastPos = Vector3.zero;
            HandLastForward = Vector3.zero;
            LastCrowdPos = Vector3.zero;

            float SlapSpeed = 1f;
            if (slaps == 1) SlapSpeed = 1.1f;
            if (slaps == 2) SlapSpeed = 1.2f;
            SlapSpeed = 0.8f;

            // Slap advances by SlapSpeed per second; at 0.8 one slap takes 1.25 s, and the first
            // 35 % (about 0.44 s) is the wind-up.
            float Slap = 0f;

            while (Slap < 1f)
            {
                if (BreakRoutineDestroy()) yield break;

                Slap = Mathf.Min(1f, Slap + Time.deltaTime * SlapSpeed);
                if (Slap < 0.35f)
                {
                    DiskDanger.localScale = Vector3.zero;
                    Hand.position = Vector3.Lerp(Hand.position, PlayerController.meanPointRioters - OriginalHandForward * Slap_ForwardGo + Vector3.up * SlapUpGo, Time.deltaTime * 10f);
                    Hand.forward = Vector3.Lerp(Hand.forward, Quaternion.AngleAxis(SlapRotLoad, Quaternion.Euler(Vector3.up * 90f) * OriginalHandForward) * OriginalHandForward, Time.deltaTime * 10f);
                    DiskDanger.position = Vector3.Lerp(DiskDanger.position, new Vector3(PlayerController.meanPointRioters.x, ManagerGame.instance.DangerHeightImportant, PlayerController.meanPointRioters.z), Time.deltaTime * 10f);
                    DiskDanger.localScale = Vector3.one * 7f;
                }
                else
                {
                    // A zero HandLastPos means the strike pose is not yet recorded. On the first
                    // frame past 0.35 the start pose and crowd target are frozen and the damage
                    // trigger turns on.
                    if (HandLastPos == Vector3.zero)
                    {
                        HandLastPos = Hand.position;
                        HandLastForward = Hand.forward;
                        LastCrowdPos = PlayerController.meanPointRioters;
                        myDmgTrigger.enabled = true;

                        //hit the ground express damage
                    }

                    // Maps the strike window 0.35..1 onto 0..1 of the curve; Slap 0.675 gives 0.5.
                    float eval = SlapCurve.Evaluate((Slap - 0.35f) / 0.65f);

                    // The unclamped lerps let curve values above 1 push the hand past the ground
                    // target.
                    Hand.position = Vector3.LerpUnclamped(HandLastPos, LastCrowdPos - OriginalHandForward * SlapGroundForward + Vector3.up * SlapGroundUp, eval);
                    Hand.forward = Vector3.LerpUnclamped(HandLastForward, OriginalHandForward, eval);
                }
                yield return null;
            }
            // The trigger is switched off after every slap, so damage applies only during the
            // strike phase.
            myDmgTrigger.enabled = false;
            DiskDanger.localScale = Vector3.one * 0f;

            StompParts.transform.position = DiskDanger.position;
            StompParts.Play();

            DiskDanger.localScale = Vector3.zero;
            // Impact effects and a 0.5 s pause happen only while fingers remain; with none, the
            // hitbox is untagged and the next BreakRoutineDestroy ends the routine.
            if (FingerNumber > 0)
            {
                //HIT
                Sound.Manager.GravelImpact.Play(transform.position);
                Sound.Manager.WhipSnap.Play(transform.position);
                Sound.Manager.BassKick.Play();
                Sound.Manager.RoboDrill.Play();
                AnarCam.instance.Shake(0.5f, 0.8f);
                yield return new WaitForSeconds(0.5f);
            }
            else
                myHitbox.tag = "Untagged";
        }

        // A 2.5 s cooldown before the arm counts as free again.
        float wait = 0f;
        while (wait < 1f)
        {
            if (BreakRoutineDestroy()) yield break;

            wait = Mathf.Min(1f, wait + Time.deltaTime / 2.5f);
            yield return null;
        }
        DoingSimpleSlap = false;
    }

    IEnumerator AttackWindSlap()
    {
        DoingWindSlap = true;

        Vector3 HandPos = Hand.position;
        Quaternion OriginalRot = Hand.rotation;

        float PlaceOnPosStart = 0f;
        // The sweep is centred on the square at height 1.4, shifted 5 units sideways (side chosen
        // by FlipHand). Mv is 70 % of SquareSize.y along SquareDir, and the hand travels from sq −
        // Mv to sq + Mv. ForwardGo and ForwardGoEnd turn Mv by 120° and 70° about up, with −Mv as
        // their up axis.
        Vector3 sq = new Vector3(SquarePos.x, 0f, SquarePos.y) + Vector3.up * 1.4f;
        Vector3 Mv = new Vector3(SquareDir.x, 0f, SquareDir.y).normalized * SquareSize.y * (0.7f);
        sq += Quaternion.Euler(90f * Vector3.up * (FlipHand ? -1f : 1f)) * Mv.normalized * -5f;
        Quaternion ForwardGo = Quaternion.LookRotation(Quaternion.Euler(120f * Vector3.up * (FlipHand ? -1f : 1f)) * Mv, -Mv);
        Quaternion ForwardGoEnd = Quaternion.LookRotation(Quaternion.Euler(70f * Vector3.up * (FlipHand ? -1f : 1f)) * Mv, -Mv);

        RectRender.enabled = true;

        RectDanger.position = new Vector3(RectDanger.position.x, ManagerGame.instance.DangerHeightNormal, RectDanger.position.z);
        RectRender.material.SetColor("_Col", ManagerGame.instance.colorDangerZone);

        // A 1 s ease-in-out move to the start of the sweep, shown with the normal danger colour.
        while (PlaceOnPosStart < 1f)
        {
            if (BreakRoutineDestroy()) yield break;

            PlaceOnPosStart = Mathf.Min(1f, PlaceOnPosStart + Time.deltaTime);
            Hand.position = Vector3.Lerp(HandPos, sq - Mv, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f).Evaluate(PlaceOnPosStart));
            Hand.rotation = Quaternion.Slerp(OriginalRot, ForwardGo, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f).Evaluate(PlaceOnPosStart));
            yield return null;
        }

        RectDanger.position = new Vector3(RectDanger.position.x, ManagerGame.instance.DangerHeightImportant, RectDanger.position.z);
        RectRender.material.SetColor("_Col", ManagerGame.instance.colorDangerZoneLastChance);

        // A 0.25 s hold with the last-chance colour before the strike.
        float Shake = 0f;
        while (Shake < 1f)
        {
            if (BreakRoutineDestroy()) yield break;

            Shake = Mathf.Min(1f, Shake + Time.deltaTime * 4f);
            yield return null;
        }

        float Slap = 0f;

        Hand.GetChild(0).GetComponent<ParticleSystem>().Play();
        RectRender.enabled = false;

        Sound.Manager.Whip.Play();
        Sound.Manager.Whoosh.Play();

        myDmgTrigger.enabled = true;

        // The sweep lasts 0.4 s. The Slap < 1 check keeps the crater index floor(20 · Slap) within
        // 0..19. Each crater is dropped 7 units ahead of the hand, flattened to y = 0.05, and
        // later sunk by ShrinkCrater.
        while (Slap < 1f)
        {
            if (BreakRoutineDestroy()) yield break;

            Slap = Mathf.Min(1f, Slap + Time.deltaTime * 2.5f);
            Hand.position = Vector3.LerpUnclamped(sq - Mv, sq + Mv, WindSlapCurve.Evaluate(Slap));

            if (Slap < 1f)
            {
                Transform crat = Craters[(int)Mathf.Floor(Craters.Length * Slap)];
                crat.localScale = Vector3.one * UnityEngine.Random.Range(1.5f, 2f);
                crat.position = Hand.position + Hand.forward * 7f;
                crat.position = new Vector3(crat.transform.position.x, 0.05f, crat.transform.position.z);
                crat.rotation = Quaternion.LookRotation(Vector3.up, Hand.up);

                StartCoroutine(ShrinkCrater(crat));
            }

            Hand.rotation = Quaternion.SlerpUnclamped(ForwardGo, ForwardGoEnd, WindSlapRotCurve.Evaluate(Slap));
            yield return null;
        }

        myDmgTrigger.enabled = false;
        float wait = 0f;
        while (wait < 1f)
        {
            if (BreakRoutineDestroy()) yield break;

            wait = Mathf.Min(1f, wait + Time.deltaTime / 2.5f);
            yield return null;
        }
        DoingWindSlap = false;
    }

    /// <summary>
    /// Three timed phases: 1 s moving to 4 units left of the barrier origin while turning 45° from
    /// its flat forward, 1 s warm-up ramping power from 0 to 1, then 3 s firing while sliding the
    /// hand back to the origin. The laser aims 100 units along the flat forward.
    /// </summary>
    IEnumerator LaserUse()
    {
        DoingLaserBarrier = true;

        Vector3 OrigHandPos = Hand.position;
        Vector3 lineS = LaserBarrier.position;
        Vector3 lineF = LaserBarrier.forward;
        Vector3 lineL = LaserBarrier.right * 4;
        Vector3 laserForward = new Vector3(lineF.x, 0f, lineF.z).normalized;

        float GoToLaserPos = 0f;
        Quaternion origHandRot = Hand.rotation;
        Quaternion RotTarget = Quaternion.LookRotation(Quaternion.Euler(Vector3.up * 45f * (FlipHand ? -1f : 1f)) * laserForward, Vector3.up);
        RenderDangerLaser.GetComponent<Renderer>().enabled = true;
        RenderDangerLaser.GetComponent<Renderer>().material.SetColor("_Col", ManagerGame.instance.colorDangerZone);
        RenderDangerLaser.position = new Vector3(RenderDangerLaser.position.x, ManagerGame.instance.DangerHeightNormal, RenderDangerLaser.position.z);
        while (GoToLaserPos < 1f)
        {
            if (BreakRoutineDestroy()) yield break;

            GoToLaserPos = Mathf.Min(1f, GoToLaserPos + Time.deltaTime);
            Hand.position = Vector3.Lerp(OrigHandPos, lineS - lineL, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f).Evaluate(GoToLaserPos));
            Hand.rotation = Quaternion.Slerp(origHandRot, RotTarget, GoToLaserPos);
            yield return null;
        }

        myAnim.SetBool("boolPick", true);
        float WarmupLaser = 0f;
        RenderDangerLaser.GetComponent<Renderer>().material.SetColor("_Col", ManagerGame.instance.colorDangerZoneLastChance);
        RenderDangerLaser.position = new Vector3(RenderDangerLaser.position.x, ManagerGame.instance.DangerHeightImportant, RenderDangerLaser.position.z);
        while (WarmupLaser < 1f)
        {
            if (BreakRoutineDestroy()) yield break;

            WarmupLaser = Mathf.Min(1f, WarmupLaser + Time.deltaTime);
            myLaser.powerevaloverride = WarmupLaser;
            // shootTimer is rewritten every frame so the prop keeps firing. The laser is moved
            // after Hand so it follows this frame's pose.
            laserComp.shootTimer = 0.5f;
            myLaser.transform.position = HandModel.transform.position + Hand.forward * LaserSourceForward + Hand.up * LaserSourceUp + Hand.right * LaserSourceSide * (FlipHand ? -1f : 1f);
            laserComp.pointaim = laserComp.transform.position + laserForward * 100f;
            yield return null;
        }
        RenderDangerLaser.GetComponent<Renderer>().enabled = false;

        float FireLaser = 0f;
        while (FireLaser < 1f)
        {
            if (BreakRoutineDestroy()) yield break;

            FireLaser = Mathf.Min(1f, FireLaser + Time.deltaTime / 3f);
            Hand.position = Vector3.Lerp(lineS - lineL, lineS, FireLaser);
            myLaser.powerevaloverride = 1f;
            laserComp.shootTimer = 0.5f;
            myLaser.transform.position = HandModel.transform.position + Hand.forward * LaserSourceForward + Hand.up * LaserSourceUp + Hand.right * LaserSourceSide * (FlipHand ? -1f : 1f);
            laserComp.pointaim = laserComp.transform.position + laserForward * 100f;
            yield return null;
        }

        myAnim.SetBool("boolPick", false);

        // Power and timer are zeroed so the laser stops once the sweep ends normally.
        myLaser.powerevaloverride = 0f;
        laserComp.shootTimer = 0f;
        DoingLaserBarrier = false;
    }

    /// <summary>
    /// After 0.3 s the crater sinks 1 unit over 1 s, for example from y 0.05 to −0.95; origscale
    /// holds the starting y, and the scale is left as set.
    /// </summary>
    IEnumerator ShrinkCrater(Transform t)
    {
        yield return new WaitForSeconds(0.3f);

        float shrink = 1f;
        float origscale = t.position.y;
        while (shrink > 0f)
        {
            shrink = Mathf.Max(0f, shrink - Time.deltaTime);
            t.position = new Vector3(t.position.x, origscale - ((1f - shrink) * 1f), t.position.z);
            yield return null;
        }
    }

    public void FingerDamage(int FingerLeft)
    {
        // Effects play only when the count changes. The explosion is at FingerBones[FingerLeft],
        // the first finger past the new count: going from 4 to 3 explodes at finger 3, which
        // LateUpdate then hides.
        if (FingerNumber != FingerLeft)
        {
            if (FingerLeft < 5)
            {
                ManagerGame.instance.Explosion(FingerBones[FingerLeft].position, 0f, true, 1, null, null, true, 0f, false);
                Sound.Manager.Electricity.Play();
                // Losing the last finger disables and untags the hitbox and hides the hand. A bomb
                // is spawned 2 units above PropRootRef and registered in the boss's bomb list,
                // then the arm sinks.
                if (FingerLeft == 0)
                {
                    myHitbox.GetComponent<Collider>().enabled = false;
                    myHitbox.enabled = false;
                    myHitbox.tag = "Untagged";
                    HandRender.enabled = false;

                    //Create lootable Prop

                    propToDrop = Instantiate(MonkeyBombPrefab);
                    propToDrop.name = "BombSpecialItem";
                    propToDrop.forward = PropRootRef.forward;
                    propToDrop.position = PropRootRef.position + Vector3.up * 2f;
                    propToDrop.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    propToDrop.GetComponent<Collider>().enabled = false;
                    Boss_AnarlandTennis.Instance.Bombs.Add(propToDrop.GetComponent<MonkeyBomb>());

                    StartCoroutine(DropProp(propToDrop));
                    // Clearing the reference makes the next Spawn create a fresh drop prop instead
                    // of reusing the bomb.
                    propToDrop = null;
                    Sound.Manager.BossDamage.Play();
                    Sound.Manager.MonkeyScream.Play();
                    DamageGoToWater();
                }
                else
                {
                    Sound.Manager.MonkeyDamage.Play();
                }
            }
        }
        FingerNumber = FingerLeft;

        // Flash and shake restart on every call, even when the finger count did not change.
        DamageShine = 1f;
        DamageShakeWave = 1f;
    }

    public void DamageGoToWater()
    {
        StartCoroutine(GoBackInWater());
    }

    IEnumerator GoBackInWater()
    {
        // Clearing Active first makes every running attack abort at its next BreakRoutineDestroy
        // check.
        Active = false;

        Vector3 elb1pos = Elbow1.position;
        Vector3 elb2pos = Elbow2.position;
        Vector3 hpos = Hand.position;
        Quaternion HandRot = Hand.rotation;
        // The elbow offsets become unit horizontal directions, and the hand keeps 10 % of its
        // horizontal offset, so the arm folds into a column above its base.
        Vector3 elb1Offset = elb1pos - transform.position;
        Vector3 elb2Offset = elb2pos - transform.position;
        Vector3 handOffset = hpos - transform.position;
        elb1Offset = new Vector3(elb1Offset.x, 0f, elb1Offset.z).normalized;
        elb2Offset = new Vector3(elb2Offset.x, 0f, elb2Offset.z).normalized;
        handOffset = new Vector3(handOffset.x, 0f, handOffset.z) * 0.1f;

        float GoToColumn = 0f;
        while (GoToColumn < 1f)
        {
            // Over 2.5 s the base sinks up to 25 units along InWaterGoCurve. The elbows rise 3 and
            // 7 units above it and the hand 15; Elbow2 uses raw progress, while Elbow1 and the
            // hand use DamageFoldCurve.
            GoToColumn = Mathf.Min(1f, GoToColumn + Time.deltaTime / 2.5f);

            float lerp = DamageFoldCurve.Evaluate(GoToColumn);

            transform.position = OriginalPos - Vector3.up * 25f * InWaterGoCurve.Evaluate(GoToColumn);
            Elbow1.position = Vector3.LerpUnclamped(elb1pos, transform.position + Vector3.up * 3f + elb1Offset, lerp);
            Elbow2.position = Vector3.LerpUnclamped(elb2pos, transform.position + Vector3.up * 7f + elb2Offset, GoToColumn);
            Hand.position = Vector3.LerpUnclamped(hpos, transform.position + Vector3.up * 15f + handOffset, lerp);
            // The hand turns to point straight up, with its up axis facing horizontally away from
            // (29.5, 0, 25).
            Hand.rotation = Quaternion.Slerp(HandRot, Quaternion.LookRotation(Vector3.up, (Root.position - new Vector3(29.5f, 0f, 25f)).normalized), lerp);

            yield return null;
        }
        DamageShakeWave = 1f;
        // After a shake and 0.5 s the arm is marked as in the water, so MakeSpawn can raise it
        // again.
        yield return new WaitForSeconds(0.5f);

        InWater = true;
    }

    IEnumerator DropProp(Transform prop)
    {
        // The collider stays off during a 0.5 s arc that is 2 units high (sin(π · bump)), then
        // turns back on.
        prop.GetComponent<Collider>().enabled = false;
        Vector3 StartPos = prop.position;
        float bump = 0f;
        while (bump < 1f)
        {
            bump = Mathf.Min(1f, bump + Time.deltaTime * 2f);
            if (prop != null)
                prop.position = StartPos + Vector3.up * 2f * Mathf.Sin(Mathf.PI * bump);
            yield return null;
        }
        prop.GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// Returns true once there are no fingers or the arm is inactive. It also clears the three
    /// attack flags and hides the laser marker, damage trigger, disk and rectangle, so callers only
    /// need to yield break.
    /// </summary>
    public bool BreakRoutineDestroy()
    {
        bool y = (FingerNumber <= 0 || !Active);
        if (y)
        {
            DoingLaserBarrier = false;
            DoingSimpleSlap = false;
            DoingWindSlap = false;

            RenderDangerLaser.GetComponent<Renderer>().enabled = false;
            myDmgTrigger.enabled = false;
            DiskDanger.localScale = Vector3.zero;

            RectRender.enabled = false;
        }
        return (y);
    }
    public void PickupMonkey(Transform topick, Vector3 BringToPos)
    {
        // The flag stops a second pickup while one is running; it is cleared when the carry ends.
        if (!BringingBackMonkey)
        {
            BringingBackMonkey = true;

            StartCoroutine(MonkeyBringBack(topick, BringToPos));
        }
    }
    /// <summary>
    /// Over about 0.77 s (1 / 1.3) the target is eased to TargetPos and turned upright. The hand is
    /// glued to it by the pickup offset, and once the carry ends a slap attack follows.
    /// </summary>
    IEnumerator MonkeyBringBack(Transform topick, Vector3 TargetPos)
    {
        Quaternion MonkeyOriginalRot = topick.rotation;
        topick.tag = "Untagged";
        Vector3 topickstartpos = topick.position;
        float GoPickup = 0f;
        while (GoPickup < 1f)
        {
            GoPickup = Mathf.Min(1f, GoPickup + Time.deltaTime * 1.3f);
            topick.position = Vector3.Lerp(topickstartpos, TargetPos, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f).Evaluate(GoPickup));

            Hand.rotation = Quaternion.Euler(RotPickupMonkey);
            Hand.position = topick.position - PosPickupMonkey;

            topick.rotation = Quaternion.Slerp(MonkeyOriginalRot, Quaternion.identity, GoPickup);

            yield return null;
        }

        myAnim.SetBool("boolPick", false);
        BringingBackMonkey = false;
        ActivateHandAim(true);
        StartCoroutine(AttackSlap());
    }
    /// <summary>
    /// Only show = true has an effect: it enables the hitbox component and its collider and tags it
    /// AutoAimable.
    /// </summary>
    public void ActivateHandAim(bool show)
    {
        if (show)
        {
            myHitbox.enabled = true;
            myHitbox.tag = "AutoAimable";
            myHitbox.GetComponent<Collider>().enabled = true;
        }
    }
}
