/*
 * Runs one enemy helicopter in play mode. It starts dormant, either sitting on a building, on the
 * ground, or hidden as a tiny copter waiting to spawn, until Detect is triggered by rioter count,
 * proximity, building shake, collision or damage. Once active it flies toward the detached
 * GotoSphere and turns toward the detached LookatSphere, and Update repositions both each frame
 * while chasing. A 0..1 sight value builds while the target is in view and drives a gatling, twin
 * lasers or mortar salvos, with OverHeating and GunOverheatPrepare gating each weapon's cycle. At
 * zero Life the copter falls spinning until a collision or a 2.5 s fuse calls Kill, which releases
 * its weapons and destroys it. Outside play mode, Update draws the backup copter's gizmo lines
 * instead.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class Copter : MonoBehaviour
{
    /// <summary>
    /// Upper bound on the rigidbody's speed while flying; the steering step clamps the whole
    /// velocity vector to this length after each acceleration.
    /// </summary>
    public float HelicoMaxSpeed = 4;

    public float GatlingDamage = 7;
    /// <summary>
    /// Phases in 0..1 that LateUpdate uses to sweep the two laser aim points around the point under
    /// the copter: one sets the rotation, one sets how far apart the beams are.
    /// </summary>
    private float anglaserRotate, anglaserSplit;

    [HeaderAttribute("Tweaking values")]
    public float SpeedToAimAtPoint = 1;
    /// <summary>
    /// Seconds OverHeating takes to fall from 1 back to 0 before weapons may fire again.
    /// </summary>
    public float OverHeatDelay = 3;
    /// <summary>
    /// Current health. Start copies it into MaxLife, so the inspector value is the maximum, and the
    /// life ratios sent to the shader and auto-aim divide by it.
    /// </summary>
    public int Life = 100;

    [HeaderAttribute("Level design values")]
    public int AutomaticAwakeValue = 40;

    [HideInInspector]
    public Material GatlingShootMaterial;
    [HideInInspector]
    public Transform VisionCone, DangerZone, GotoSphere, LookatSphere, Graph;
    [HideInInspector]
    public Transform myGatling, GatlingPrefab, LaserPropPrefab;
    public Transform[] Helices;

    /// <summary>
    /// SightObstaclesLayer masks the line-of-sight linecasts, CharacterLayer masks the overlap that
    /// wakes nearby cops in Detect.
    /// </summary>
    public LayerMask RioterLayer;
    public LayerMask SightObstaclesLayer;
    public LayerMask CharacterLayer;

    [HideInInspector]
    internal bool Running = false;
    [HideInInspector]
    private int MaxLife;

    /// <summary>
    /// When non-zero it replaces the steering vector toward GotoSphere entirely, and it shrinks by
    /// 2 units per second until it is zero again.
    /// </summary>
    internal Vector3 AddUnlockVelocity = Vector3.zero;
    /// <summary>
    /// Push away from a wall that was hit: horizontal, length 10, added to steering at 30% weight
    /// and shrinking by 2 units per second.
    /// </summary>
    private Vector3 BuildingAvoidance = Vector3.zero;
    [HideInInspector]
    public float rotatespeed;

    [HideInInspector]
    private bool grounded;
    [HideInInspector]
    private bool incrementingSight;
    [HideInInspector]
    private BuildingLevel myBuildingLevel;
    [HideInInspector]
    private Building myBuilding;

    [HideInInspector]
    public Barrack mySpawnBarrack;
    [HideInInspector]
    public Flag myFlag;
    [HideInInspector]
    private Rigidbody myRigidbody;
    [HideInInspector]
    internal bool Alive = true;
    /// <summary>
    /// Dormancy state. Start picks OnBuilding, OnGround or SpawnSoon from what lies under the
    /// copter, and Detect switches it to Active, which happens once only.
    /// </summary>
    private HelicoLDSituation ldsituation;
    public enum HelicoLDSituation
    {
        OnBuilding,
        OnGround,
        SpawnSoon,
        Active
    }
    /// <summary>
    /// Smoothed tilt inputs in -1..1, moved by HelicoTilt at most one unit per second toward the
    /// clamped horizontal velocity.
    /// </summary>
    private float xtilt, ztilt;

    private float CheckPlaceAlarm = 0;

    /// <summary>
    /// Seconds left before the next gatling or mortar shot; it also raises the pitch of the sight
    /// beep.
    /// </summary>
    private float canFire = 0;

    [RangeAttribute(3, 20)]
    public float RadiusSpawn = 15;

    /// <summary>
    /// Sight or charge level in 0..1. It moves the danger zone from the floor point to the target,
    /// sets the laser power, and must reach exactly 1 before a weapon fires.
    /// </summary>
    private float seecrowd = 0;

    /// <summary>
    /// Fuse armed at 2.5 s when Life hits zero; OnCollisionExploder calls Kill when it runs out.
    /// </summary>
    private float canExplodeFromCollision;

    [HideInInspector]
    private bool seeCrowdFeedback = true;
    /// <summary>
    /// Set to 1 on each hit and decayed by HitEffect at 3 per second, producing blinks.
    /// </summary>
    private float hitshine = 0;

    [HideInInspector]
    private Material helicomat, myDangerZoneMat;

    [HideInInspector]
    private AudioSource mySound_Copter, mySound_Alarm;
    /// <summary>
    /// Detect sets Chase; the chase and weapon logic in Update runs only for that value.
    /// </summary>
    private HelicoBehaviour behaviour = HelicoBehaviour.Resting;
    public enum HelicoBehaviour
    {
        RandomMove,
        Research,
        Chase,
        Escape,
        Resting
    }

    [HideInInspector]
    public HelicoType type = HelicoType.Gatling;
    public enum HelicoType
    {
        Bombardier,
        Gatling,
        Laser,
        Backup
    }

    [HideInInspector]
    public Transform MissileCopPrefab;

    [HideInInspector]
    internal float OverHeating, GunOverheatPrepare;

    [HideInInspector]
    private Gatling gatlingcomp;

    private LaserDevice laserdev1, laserdev2;

    /// <summary>
    /// Seconds after chasing begins before any weapon may charge or fire; it only counts down
    /// during Chase.
    /// </summary>
    private float BeginFireCoolDown = 3;

    /// <summary>
    /// Gates only the backup copter's proximity wake checks.
    /// </summary>
    public bool canDetect = true;

    /// <summary>
    /// When set, Detect aims the copter at the object named ProtectPoint, and the gatling and
    /// mortar sight checks ignore obstacles.
    /// </summary>
    public bool AttackCart;
    private Transform ProtectPointTarget;
    /// <summary>
    /// Cooldown during which a damage of exactly 5 is ignored; other damage values bypass it.
    /// </summary>
    private float CanGetPunchedTimer;

    private AutoAimSpec myAutoAimSpecs;
    public Transform GroundTargetPrefab;
    private GroundTarget myGroundTarget;

    public LayerMask BuildingLayer;

    /// <summary>
    /// BackupPosGo is where the backup was placed and where it hovers for the drop, BackupGroundPos
    /// is that point at height 0, and BackupLookPos lies 4 units ahead of it on the ground.
    /// </summary>
    private Vector3 BackupPosGo, BackupGroundPos, BackupLookPos;

    /// <summary>
    /// Signed spin rate in radians per second while the dead copter falls; its sign is picked at
    /// random once.
    /// </summary>
    private float FallRotateSpeed;
    private bool HasDroppedBackup = false;
    /// <summary>
    /// Four egg slots that Awake fills from the first child of each of Roots[0..3].
    /// </summary>
    private CopEgg[] Eggs = new CopEgg[4];

    /// <summary>
    /// Roots[0] must hold the template egg as its first child, and at least four roots are needed,
    /// because Awake clones that egg into Roots[1..3].
    /// </summary>
    public Transform[] Roots;
    /// <summary>
    /// Seconds to keep hovering over the drop point after eggs start falling; after that the copter
    /// heads for (-10, 30, -10).
    /// </summary>
    private float WaitAfterDrop;
    /// <summary>
    /// True while DropBackup runs, and Damage ignores every hit during that time.
    /// </summary>
    private bool CannotBeHarmed;
    /// <summary>
    /// DropBackup drops Eggs[0..nbEggs-1], and Eggs has four slots, so this must stay at 4 or less.
    /// </summary>
    public int nbEggs = 4;

    private ProtectPoint protectpointlook;
    public Transform CopInEgg;
    public Transform MortarPrefab;
    public ParticleSystem DeathParts;

    private bool canPlaySounds = true;
    [HideInInspector]
    public Device TrapDoorDetect;

    /// <summary>
    /// Number of mortar shots in a salvo before the reload phase starts.
    /// </summary>
    public int ComboMortarLaunch = 3;
    /// <summary>
    /// Mortar salvo counter: 0 up to ComboMortarLaunch-1 counts shots fired, and -1 means
    /// reloading, which climbs back toward 0.
    /// </summary>
    private float MortarSpecificOverheat;
    public ParticleSystem OverheatParticles;
    public SpriteRenderer[] Wooshes;
    public MortarWeapon myMortar;
    public float MortarReloadTimer = 3.0f;
    /// <summary>
    /// Set in Start for spawn-soon copters, so the first Update shrinks them to 0.01 scale.
    /// </summary>
    private bool mustRescale = false;
    /// <summary>
    /// Killed makes Kill run its body once only. Detagged makes the untagging of a 0.01-scale
    /// dormant copter happen once only.
    /// </summary>
    private bool Killed = false, Detagged;
    [HideInInspector]
    public LaserProp myLaser1, myLaser2;

    /// <summary>
    /// Only backup copters (by object name) in play mode are prepared here: the template egg is
    /// cloned into the other roots, the drop point is recorded, and the copter is moved up and
    /// shrunk so it can fly in.
    /// </summary>
    private void Awake()
    {
        if (Application.isPlaying)
        {
            if (name.Contains("Backup"))
            {
                // The prefab is set on the template before cloning, so all three clones carry the
                // same CopPrefab.
                Roots[0].GetChild(0).GetComponent<CopEgg>().CopPrefab = this.CopInEgg;
                for (int i = 1; i < 4; i++)
                {
                    Transform newegg = Instantiate(Roots[0].GetChild(0));
                    newegg.SetParent(Roots[i], false);
                }
                // The placed position becomes the hover target. The ground and look points are
                // derived from it before the copter itself is moved.
                BackupPosGo = transform.position;
                BackupGroundPos = new Vector3(transform.position.x, 0, transform.position.z);
                BackupLookPos = BackupGroundPos + transform.forward * 4;
                // Start 10 units up and 3 back along the copter's own axes, so it descends onto
                // BackupPosGo.
                transform.position = BackupPosGo + transform.up * 10 - transform.forward * 3;
                for (int i = 0; i < Eggs.Length; i++)
                {
                    Eggs[i] = Roots[i].GetChild(0).GetComponent<CopEgg>();
                    // Random.Range on floats includes both ends, so each egg gets an arbitrary
                    // orientation on every axis.
                    Eggs[i].transform.localRotation = Quaternion.Euler(new Vector3(Random.Range(-360f, 360f), Random.Range(-360f, 360f), Random.Range(-360f, 360f)));
                    if (mySpawnBarrack)
                    {
                        Eggs[i].mySpawnBarrack = mySpawnBarrack;
                    }
                }
                // Tiny scale hides the copter; Update grows it back to 1 once it is Active.
                transform.localScale = Vector3.one * 0.01f;
            }
        }
    }

    /// <summary>
    /// Wires up sounds, materials, weapons and detached helper objects, then chooses the dormancy
    /// state from what the copter overlaps. The weapon swap and the SpawnSoon parking depend on
    /// that state being set first.
    /// </summary>
    void Start()
    {
        if (Application.isPlaying)
        {
            protectpointlook = FindObjectOfType<ProtectPoint>();

            if (GroundTarget.UseThisFeature)
            {
                // The field is overwritten with the spawned instance, so from here on
                // GroundTargetPrefab refers to this copter's own target.
                GroundTargetPrefab = (Transform)Instantiate(GroundTargetPrefab);
                myGroundTarget = GroundTargetPrefab.GetComponent<GroundTarget>();
                myGroundTarget.myElement = transform;
                myGroundTarget.myCopter = this;
            }

            myAutoAimSpecs = GetComponent<AutoAimSpec>();

            if (TrapDoorDetect != null)
            {
                TrapDoorDetect.Lit = false;
            }

            mySound_Copter = GetComponent<AudioSource>();
            // The alarm source lives on Graph, the visual child, while the rotor sound is on the
            // root.
            mySound_Alarm = Graph.GetComponent<AudioSource>();

            MaxLife = Life;

            GotoSphere.parent = null;
            LookatSphere.parent = null;

            if (DangerZone != null)
            {
                DangerZone.transform.parent = null;
                // Reading .material gives this renderer its own material instance, so color
                // changes affect only this copter's danger zone.
                myDangerZoneMat = DangerZone.GetComponent<Renderer>().material;
            }
            // Graph must have at least one renderer. The material of the first one is cloned once,
            // and every renderer sharing that same material is pointed at the clone.
            var helicorendepr = (Graph.GetComponentsInChildren<Renderer>());
            var firstmat = helicorendepr[0].sharedMaterial;
            helicomat = Instantiate(firstmat);
            for (int k = 0; k < helicorendepr.Length; k++)
            {
                if (helicorendepr[k].sharedMaterial == firstmat)
                {
                    helicorendepr[k].sharedMaterial = helicomat;
                }
            }

            myRigidbody = GetComponent<Rigidbody>();

            // Anything within 1 unit that is tagged Terrain or carries a BuildingLevel counts as
            // ground. The first match wins, so if a building level is found first, the copter is
            // treated as sitting on that building.
            Collider[] collprebuildings = Physics.OverlapSphere(transform.position, 1);
            grounded = false;
            for (int i = 0; i < collprebuildings.Length; i++)
            {
                if (collprebuildings[i].tag == "Terrain" || collprebuildings[i].GetComponent<BuildingLevel>())
                {
                    grounded = true; if (collprebuildings[i].GetComponent<BuildingLevel>())
                    {
                        myBuildingLevel = collprebuildings[i].GetComponent<BuildingLevel>();
                    }
                    break;
                }
            }
            if (VisionCone != null)
            {
                VisionCone.GetComponent<Renderer>().enabled = false;
            }
            if (grounded)
            {
                if (myBuildingLevel != null)
                {
                    ldsituation = HelicoLDSituation.OnBuilding;
                    // The Building is taken from the level's parent; Update then watches its Shake
                    // value to wake the copter.
                    myBuilding = myBuildingLevel.transform.parent.GetComponent<Building>();

                }
                else
                {
                    ldsituation = HelicoLDSituation.OnGround;
                    // Only ground-parked copters show and enable their vision cone.
                    VisionCone.GetComponent<Renderer>().enabled = true;
                    VisionCone.GetComponent<Collider>().enabled = true;
                }
            }
            else
            {
                ldsituation = HelicoLDSituation.SpawnSoon;
            }

            // The scene gatling is replaced by a prefab instance with the same transform and
            // parent. Its collider, gravity and physics are turned off so it rides rigidly with
            // the copter until Kill detaches it.
            if (myGatling != null)
            {
                Transform mygat = Instantiate(GatlingPrefab);
                mygat.position = myGatling.position;
                mygat.rotation = myGatling.rotation;
                mygat.parent = myGatling.parent;
                mygat.localScale = myGatling.localScale;
                Destroy(myGatling.gameObject);
                myGatling = mygat;
                myGatling.GetComponent<Gatling>().Attached = true;
                myGatling.GetComponent<BoxCollider>().enabled = false;
                myGatling.GetComponent<Rigidbody>().useGravity = false;

                myGatling.GetComponent<Rigidbody>().isKinematic = true;
                gatlingcomp = myGatling.GetComponent<Gatling>();
                gatlingcomp.myCopter = this;
            }

            // Both lasers are swapped as a pair, so myLaser2 must be set whenever myLaser1 is.
            if (myLaser1 != null)
            {
                Transform mylaz = Instantiate(LaserPropPrefab);
                mylaz.parent = myLaser1.transform.parent;
                mylaz.localPosition = myLaser1.transform.localPosition;
                mylaz.rotation = myLaser1.transform.rotation;
                mylaz.localScale = myLaser1.transform.localScale;
                mylaz.GetComponent<LaserProp>().Attached = true;

                mylaz.GetComponent<BoxCollider>().enabled = false;
                Destroy(myLaser1.gameObject);
                myLaser1 = mylaz.GetComponent<LaserProp>();

                mylaz = Instantiate(LaserPropPrefab);
                mylaz.parent = myLaser2.transform.parent;
                mylaz.localPosition = myLaser2.transform.localPosition;
                mylaz.rotation = myLaser2.transform.rotation;
                mylaz.localScale = myLaser2.transform.localScale;
                mylaz.GetComponent<LaserProp>().Attached = true;

                mylaz.GetComponent<BoxCollider>().enabled = false;
                Destroy(myLaser2.gameObject);
                myLaser2 = mylaz.GetComponent<LaserProp>();

                laserdev1 = myLaser1.GetComponent<LaserDevice>();
                laserdev2 = myLaser2.GetComponent<LaserDevice>();
            }

            if (myMortar != null)
            {
                myMortar.Attached = true;
            }

            if (ldsituation == HelicoLDSituation.SpawnSoon)
            {
                // Parked at height 18 without gravity. The shrink itself waits for the first
                // Update through mustRescale.
                mustRescale = true;
                myRigidbody.useGravity = false;
                transform.position = new Vector3(transform.position.x, 18, transform.position.z);
            }

            // Only a copter at exactly 0.05 scale hides its ground target now; Update shows it
            // again on the first frame the copter grows from that scale.
            if (transform.localScale.x == 0.05f && GroundTarget.UseThisFeature)
            {
                myGroundTarget.gameObject.SetActive(false);
            }

            // Small or pending copters lose their tag so they aren't auto-aimed before Detect
            // re-tags them.
            if (transform.localScale.x < 1 || mustRescale)
            {
                tag = "Untagged";
            }
        }
    }

    /// <summary>
    /// Order per frame: timers and visuals first, then the wake checks, then flight and combat
    /// while alive or falling while dead, then the danger-zone update and the win check.
    /// </summary>
    void Update()
    {
        if (Application.isPlaying)
        {
            if (mustRescale)
            {
                transform.localScale = Vector3.one * 0.01f;
                mustRescale = false;
            }
            // The aim point defaults to the rioters' mean position; an AttackCart copter aims at
            // the protect point instead.
            Vector3 CrowdMean = PlayerController.meanPointRioters;

            if (ProtectPointTarget != null)
            {
                CrowdMean = ProtectPointTarget.position;
            }
            MeleeVulnerability();
            HitEffect();
            HeliceUpdate();
            OnCollisionExploder();
            CopterSound();
            HelicoTilt();
            if (ldsituation == HelicoLDSituation.SpawnSoon)
            {
                // Backups wake when their ground point is within RadiusSpawn of the crowd mean or,
                // failing that, of the protect point, and only while canDetect is true.
                if (type == HelicoType.Backup)
                {
                    if (Vector3.Distance(BackupGroundPos, PlayerController.meanPointRioters) < RadiusSpawn && canDetect)
                    {
                        Detect();
                        // Jumping straight to 50 lets the flight block run at once, instead of
                        // waiting for HeliceUpdate to spin up from a low speed.
                        rotatespeed = 50;
                    }
                    else
                    {
                        if (protectpointlook != null)
                        {
                            if (canDetect)
                            {
                                if (Vector3.Distance(BackupGroundPos, protectpointlook.transform.position) < RadiusSpawn)
                                {
                                    Detect();
                                    rotatespeed = 50;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Other types wake from rioter count alone; for example, with
                    // AutomaticAwakeValue 40, the 40th active rioter wakes every such copter.
                    if (PlayerController.nbActiveRioters >= AutomaticAwakeValue)
                    {
                        Detect();
                        rotatespeed = 50;
                    }
                }
            }

            if (ldsituation == HelicoLDSituation.OnBuilding)
            {
                // Any shake of the building it sits on wakes the copter, as if it had detected
                // something.
                if (myBuilding.Shake > 0)
                {
                    Detect();
                }
            }

            if (Alive)
            {
                if (ldsituation == HelicoLDSituation.Active)
                {
                    // Growth at 3 scale units per second, capped at 1; from 0.01 it takes about a
                    // third of a second. Every growing frame re-tags the copter and registers it
                    // for auto-aim.
                    if (transform.localScale.x < 1)
                    {
                        if (transform.localScale.x == 0.05f && GroundTarget.UseThisFeature)
                        {
                            myGroundTarget.gameObject.SetActive(true);
                        }
                        float scl = Mathf.Min(1, transform.localScale.x + Time.deltaTime * 3);
                        transform.localScale = Vector3.one * scl;
                        tag = "AutoAimable";
                        PlayerController.instance.AddAutoAimbale(gameObject);
                    }
                }
                else
                {
                    // Dormant copters at exactly 0.01 scale are untagged once, so they stay out of
                    // auto-aim.
                    if (transform.localScale.x == 0.01f && !Detagged)
                    {
                        Detagged = true;
                        tag = "Untagged";
                    }
                }
                if (type == HelicoType.Backup)
                {
                    // Before dropping: hold BackupPosGo and face BackupLookPos. Within 1 unit the
                    // copter brakes by 10 units per second, and once it is slower than 0.5 the
                    // drop begins.
                    if (!HasDroppedBackup)
                    {
                        GotoSphere.position = BackupPosGo;
                        LookatSphere.position = BackupLookPos;
                        if (Vector3.Distance(transform.position, BackupPosGo) < 1)
                        {
                            if (myRigidbody.velocity.magnitude > 0)
                            {
                                myRigidbody.velocity -= Vector3.ClampMagnitude(myRigidbody.velocity, Time.deltaTime * 10);
                            }
                        }
                        if (myRigidbody.velocity.magnitude < 0.5f && Vector3.Distance(transform.position, BackupPosGo) < 1)
                        {
                            WaitAfterDrop = 7;
                            // StartCoroutine runs DropBackup up to its first yield right away,
                            // which sets HasDroppedBackup, so this branch cannot start a second
                            // drop on the next frame.
                            StartCoroutine(DropBackup());
                        }
                    }
                    else
                    {
                        // After dropping: hover for 7 s while facing the crowd, then fly toward
                        // the fixed exit point.
                        if (WaitAfterDrop > 0)
                        {
                            WaitAfterDrop = Mathf.Max(0, WaitAfterDrop - Time.deltaTime);
                            GotoSphere.position = BackupPosGo;
                            LookatSphere.position = PlayerController.meanPointRioters;
                        }
                        else
                        {
                            GotoSphere.position = new Vector3(-10, 30, -10);
                        }
                    }
                }

                if (ldsituation == HelicoLDSituation.OnBuilding)
                {
                    tag = "Untagged";
                }

                if (ldsituation != HelicoLDSituation.SpawnSoon)
                {
                    // Steering only happens once the rotors are fast enough; below 50 the copter
                    // just keeps its physics state.
                    if (rotatespeed >= 50)
                    {
                        Debug.DrawLine(transform.position, GotoSphere.position, Color.red);

                        myRigidbody.useGravity = false;
                        Vector3 myDown = -Vector3.up;

                        if (CheckPlaceAlarm == 0)
                        {
                            CheckPlaceAlarm = 0.4f;
                        }
                        else
                        {
                            CheckPlaceAlarm = Mathf.Max(0, CheckPlaceAlarm - Time.deltaTime);
                        }
                        Vector3 pos = GotoSphere.position;
                        Vector3 pos2 = pos - transform.position;
                        // Steering vector: the offset to GotoSphere with its vertical part divided
                        // by 1.2, then doubled. For a target 3 ahead and 1.2 above, (0, 1, 3)
                        // becomes (0, 2, 6), unless AddUnlockVelocity overrides it.
                        pos2 = AddUnlockVelocity != Vector3.zero ? AddUnlockVelocity : new Vector3(pos2.x, pos2.y / 1.2f, pos2.z) * 2.0f;

                        pos2 += BuildingAvoidance * 0.3f;
                        AddUnlockVelocity -= Vector3.ClampMagnitude(AddUnlockVelocity, Time.deltaTime * 2);
                        BuildingAvoidance -= Vector3.ClampMagnitude(BuildingAvoidance, Time.deltaTime * 2);
                        // Acceleration is capped at 20 units per second; at 60 fps the (0, 4, 12)
                        // push adds at most about 0.33 per frame before the HelicoMaxSpeed cap.
                        myRigidbody.velocity += Vector3.ClampMagnitude(pos2 * 2f, Time.deltaTime * 20);
                        myRigidbody.velocity = Vector3.ClampMagnitude(myRigidbody.velocity, HelicoMaxSpeed);
                        if (myRigidbody.velocity.y > 10)
                        {
                            myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, 10, myRigidbody.velocity.z);
                        }
                        // Above height 15 the copter is pulled halfway back to 15 each frame, so
                        // 17 becomes 16, then 15.5.
                        if (myRigidbody.position.y > 15)
                        {
                            myRigidbody.MovePosition(new Vector3(myRigidbody.position.x, (15 + myRigidbody.position.y) / 2f, myRigidbody.position.z));
                        }
                        myDown = LookatSphere.position;

                        RotateLookAt(myDown);
                    }
                }

                // Chase: the aim point drifts toward the crowd, a hover spot is picked near the
                // crowd (on a roof if one is there), and the weapon for this type charges and
                // fires.
                if (behaviour == HelicoBehaviour.Chase)
                {
                    BeginFireCoolDown = Mathf.Max(0, BeginFireCoolDown - Time.deltaTime);
                    LookatSphere.position += Vector3.ClampMagnitude(CrowdMean - LookatSphere.position, Time.deltaTime * SpeedToAimAtPoint);
                    // A flat step 1.5 units from the copter toward the rioters' mean point.
                    Vector3 backjump = new Vector3((PlayerController.meanPointRioters - transform.position).x, 0, (PlayerController.meanPointRioters - transform.position).z).normalized * 1.5f;
                    Vector3 firstGoPos = transform.position + backjump;
                    firstGoPos = new Vector3(firstGoPos.x, 0, firstGoPos.z);
                    RaycastHit buildingharvest;
                    Vector3 surfacePos = Vector3.zero;

                    // A radius-3 sphere swept down 15 units from height 20 finds roofs under the
                    // step. The hover point goes 1 unit above a roof hit and steps toward the
                    // crowd once more; without a hit it sits at height 3.
                    if (Physics.SphereCast(new Ray(firstGoPos + Vector3.up * 20, -Vector3.up), 3, out buildingharvest, 15, BuildingLayer.value))
                    {
                        surfacePos = buildingharvest.point + Vector3.up + backjump;
                        Debug.DrawLine(buildingharvest.point, buildingharvest.point + Vector3.up * 2, Color.yellow);
                    }
                    else
                    {
                        surfacePos = new Vector3(firstGoPos.x, 3, firstGoPos.z);
                        Debug.DrawLine(surfacePos, surfacePos + Vector3.up * 2, Color.yellow);
                    }

                    // Needing to go more than 1 unit up, the copter first climbs in place. Needing
                    // to go more than 1 unit down while more than 1 unit away horizontally, it
                    // crosses at height 5 and descends once it is over the spot.
                    if (surfacePos.y > transform.position.y + 1)
                    {
                        GotoSphere.position = new Vector3(transform.position.x, surfacePos.y, transform.position.z);
                    }
                    else
                    {
                        if (surfacePos.y < transform.position.y - 1)
                        {
                            if (Vector3.Distance(new Vector3(surfacePos.x, transform.position.y, surfacePos.z), transform.position) > 1)
                            {
                                GotoSphere.position = new Vector3(surfacePos.x, 5, surfacePos.z);
                            }
                            else
                            {
                                GotoSphere.position = surfacePos;
                            }
                        }
                        else
                        {
                            GotoSphere.position = surfacePos;
                        }
                    }
                    // Whatever was chosen, the hover point never goes below height 4.
                    GotoSphere.position = new Vector3(GotoSphere.position.x, Mathf.Max(4, GotoSphere.position.y), GotoSphere.position.z);

                    if (OverHeating == 0 && BeginFireCoolDown == 0)
                    {
                        if (type == HelicoType.Gatling)
                        {
                            bool locksee = false;
                            // Gatling sight needs the target within 80° of forward, the copter
                            // between heights 0.3 and 9, and a clear line (or AttackCart).
                            if (Vector3.Angle(transform.forward, LookatSphere.position - transform.position) < 80)
                            {
                                if (transform.position.y < 9)
                                {
                                    if (transform.position.y > 0.3f)
                                    {
                                        int ignorelayer = SightObstaclesLayer.value;
                                        if (!Physics.Linecast(transform.position, LookatSphere.position, ignorelayer) || AttackCart)
                                        {
                                            locksee = true;
                                        }
                                    }
                                }
                            }
                            // Sight falls at 1 per second and rises at 1.5 per second, so reaching
                            // 1 from 0 takes about 0.67 s. A beep plays when it rises through 0.2.
                            if (!locksee)
                            {
                                if (seecrowd > 0)
                                {
                                    incrementingSight = false;
                                }
                                seecrowd = Mathf.Max(0, seecrowd - Time.deltaTime);
                            }
                            else
                            {
                                float oldseecrowd = seecrowd;
                                seecrowd = Mathf.Min(1, seecrowd + Time.deltaTime * 1.5f);
                                incrementingSight = true;
                                if (oldseecrowd < 0.2f && seecrowd >= 0.2f)
                                {
                                    Sound.Manager.BipAlarm.Play(1 + canFire / 4, 0.3f);
                                }
                            }
                            // A shot needs full sight, no cooldown and GunOverheatPrepare at 0.
                            // Setting it to 0.5 blocks the next shot until it is reset, and
                            // canFire adds a 3 s wait.
                            if (locksee && seecrowd == 1 && canFire == 0 && GunOverheatPrepare == 0)
                            {
                                gatlingcomp.ShootDevice(DangerZone.position);
                                GunOverheatPrepare = 0.5f;
                                Sound.Manager.SniperShot.Play(Random.Range(0.9f, 1.3f), 0.2f);
                                canFire = 3;
                            }
                            // While GunOverheatPrepare holds exactly 0.5 after a shot, the
                            // gatling's precise target keeps following the danger zone.
                            if (GunOverheatPrepare == 0.5f)
                            {
                                gatlingcomp.preciseShooting = DangerZone.position;
                            }
                        }
                        if (type == HelicoType.Laser)
                        {
                            // Refreshing both shoot timers to 0.5 every frame keeps the lasers
                            // firing during Chase.
                            myLaser1.shootTimer = 0.5f;
                            myLaser2.shootTimer = 0.5f;
                            bool locksee = false;
                            if (GunOverheatPrepare == 0 && OverHeating == 0)
                            {
                                // Lasers point down, so their sight cone is 20° around -up, with
                                // the copter between heights 1 and 10.
                                if (Vector3.Angle(-transform.up, LookatSphere.position - transform.position) < 20)
                                {
                                    if (transform.position.y < 10)
                                    {
                                        if (transform.position.y > 1)
                                        {
                                            int ignorelayer = SightObstaclesLayer.value;
                                            if (!Physics.Linecast(transform.position, LookatSphere.position, ignorelayer))
                                            {
                                                locksee = true;
                                            }
                                        }
                                    }
                                }
								
                                // Charging starts only with sight, but once seecrowd is above zero
                                // it keeps rising at 2 per second even if sight is lost. It only
                                // charges while GunOverheatPrepare is still 0.
                                if (locksee || seecrowd != 0)
                                {
                                    seecrowd = Mathf.Min(1, seecrowd + Time.deltaTime * 2);
                                }
                            }
                            laserdev2.powerevaloverride = seecrowd;
                            laserdev1.powerevaloverride = seecrowd;
                            // At full charge, GunOverheatPrepare climbs by 1/5 per second, so the
                            // beams fire at full power for 5 s before overheating.
                            if (seecrowd == 1)
                            {
                                GunOverheatPrepare = Mathf.Min(GunOverheatPrepare + Time.deltaTime / 5, 1);
                                laserdev1.powerevaloverride = 1;
                                laserdev2.powerevaloverride = 1;
                            }
                        }
                        // Bombardier uses the same sight rules and beep as the gatling.
                        if (type == HelicoType.Bombardier)
                        {
                            bool locksee = false;
                            if (Vector3.Angle(transform.forward, LookatSphere.position - transform.position) < 80)
                            {
                                if (transform.position.y < 9)
                                {
                                    if (transform.position.y > 0.3f)
                                    {
                                        int ignorelayer = SightObstaclesLayer.value;
                                        if (!Physics.Linecast(transform.position, LookatSphere.position, ignorelayer) || AttackCart)
                                        {
                                            locksee = true;
                                        }
                                    }
                                }
                            }
                            if (!locksee)
                            {
                                if (seecrowd > 0)
                                {
                                    incrementingSight = false;
                                }
                                seecrowd = Mathf.Max(0, seecrowd - Time.deltaTime);
                            }
                            else
                            {
                                float oldseecrowd = seecrowd;
                                seecrowd = Mathf.Min(1, seecrowd + Time.deltaTime * 1.5f);
                                incrementingSight = true;
                                if (oldseecrowd < 0.2f && seecrowd >= 0.2f)
                                {
                                    Sound.Manager.BipAlarm.Play(1 + canFire / 4, 0.3f);
                                }
                            }
                            if (locksee && seecrowd == 1 && canFire == 0)
                            {
                                // With ComboMortarLaunch 3, shots happen at counter 0, 1 and 2,
                                // and the third sets the counter to -1. Each shot sets
                                // GunOverheatPrepare to 1, so every shot also triggers an overheat
                                // right away.
                                if (MortarSpecificOverheat >= 0)
                                {
                                    myMortar.ShootDevice(DangerZone.position);
                                    GunOverheatPrepare = 1;
                                    Sound.Manager.SniperShot.Play(Random.Range(0.9f, 1.3f), 0.2f);
                                    canFire = 1;
                                    MortarSpecificOverheat++;
                                    if (MortarSpecificOverheat >= ComboMortarLaunch)
                                    {
                                        MortarSpecificOverheat = -1;
                                    }
                                }
                                else
                                {
                                    // Reloading climbs by deltaTime/MortarReloadTimer and stops at
                                    // 0, so with 3.0 the counter returns to 0 after 3 s of frames
                                    // that reach this branch.
                                    MortarSpecificOverheat = Mathf.Min(0, MortarSpecificOverheat + Time.deltaTime / MortarReloadTimer);
                                }

                            }
                        }
                        // Overheat trigger shared by all types: GunOverheatPrepare resets,
                        // OverHeating becomes 1, and lasers also switch off and lose their charge.
                        if (GunOverheatPrepare >= 1)
                        {
                            GunOverheatPrepare = 0;
                            OverHeating = 1;

                            if (type == HelicoType.Laser)
                            {
                                myLaser1.shootTimer = 0;
                                myLaser2.shootTimer = 0;
                                laserdev2.powerevaloverride = 0;
                                laserdev1.powerevaloverride = 0;
                                seecrowd = 0;
                            }
                        }
                    }
                    else
                    {
                        // This branch runs while overheated or while BeginFireCoolDown is still
                        // counting. The particles and sizzle play only on the first frame, when
                        // OverHeating is still exactly 1.
                        if (OverHeating == 1)
                        {
                            OverheatParticles.Play();
                            Sound.Manager.OverheatSizzle.Play();
                        }
                        seecrowd = Mathf.Max(0, seecrowd - Time.deltaTime);
                        // With OverHeatDelay 3, OverHeating falls from 1 to 0 in 3 s, and then
                        // GunOverheatPrepare is cleared for the next cycle.
                        OverHeating = Mathf.Max(0, OverHeating - Time.deltaTime / OverHeatDelay);
                        if (OverHeating == 0)
                        {
                            GunOverheatPrepare = 0;
                        }
                    }
                    if (canFire > 0)
                    {
                        canFire = Mathf.Max(0, canFire - Time.deltaTime);
                    }

                }
            }
            else
            {
                // Dead copter: gravity takes over and it spins faster and faster about up. The
                // spin rate grows 3 rad/s per second in the direction of its random sign, up to
                // ±20 rad/s, converted to degrees for Rotate.
                myRigidbody.useGravity = true;
                if (FallRotateSpeed == 0)
                {
                    FallRotateSpeed = Random.Range(-1f, 1f);
                }

                FallRotateSpeed = Mathf.Clamp(FallRotateSpeed + Mathf.Sign(FallRotateSpeed) * Time.deltaTime * 3, -20, 20);
                transform.Rotate(Vector3.up * ((FallRotateSpeed / Mathf.PI) * 180) * Time.deltaTime);
            }
            // Runs alive or dead, so the danger zone keeps following the copter until Kill
            // destroys it.
            CrowdVision();
            if (AnarCam.instance.WinAnimationPlayed && Running)
            {
                Kill(false);
            }
        }
        else
        {
            BackupEditor();
        }
    }

    /// <summary>
    /// Positions and colors the danger-zone marker. It is hidden unless Active; otherwise it blends
    /// from the floor point ahead of the copter toward the aim point as seecrowd rises.
    /// </summary>
    public void CrowdVision()
    {
        if (ldsituation != HelicoLDSituation.Active)
        {
            if (DangerZone != null)
            {
                DangerZone.localScale = Vector3.zero;
            }
        }
        else
        {
            if (DangerZone != null)
            {
                DangerZone.localScale = Vector3.one * 3;
            }
            // A ray from 0.5 ahead of the copter, pointing down and forward along the copter's own
            // axes, is intersected with the horizontal plane at DangerHeightNormal. If it misses,
            // the point directly below is used.
            Ray floorray = new Ray(transform.position + transform.forward * 0.5f, -transform.up + transform.forward);
            Plane floorplane = new Plane(Vector3.up, Vector3.up * ManagerGame.instance.DangerHeightNormal);
            Vector3 floorpoint = new Vector3(transform.position.x, ManagerGame.instance.DangerHeightNormal, transform.position.z);

            float distance;
            if (floorplane.Raycast(floorray, out distance))
            {
                floorpoint = floorray.origin + floorray.direction * distance;
            }

            // The warning color shows only while sight is above 0.2 and rising. Falling sight or
            // weak sight returns the normal color.
            if (seecrowd > 0.2f && incrementingSight)
            {
                if (!seeCrowdFeedback)
                {
                    seeCrowdFeedback = true;
                    if (DangerZone != null)
                    {
                        myDangerZoneMat.SetColor("_Col", ManagerGame.instance.colorDangerZoneLastChance);
                    }
                }
            }
            else
            {
                if (seeCrowdFeedback)
                {
                    seeCrowdFeedback = false;
                    if (DangerZone != null)
                    {
                        myDangerZoneMat.SetColor("_Col", ManagerGame.instance.colorDangerZone);
                    }
                }
            }
            if (DangerZone != null)
            {
                // seecrowd 0 puts the marker at the floor point, and 1 puts it on the aim point at
                // height 0.3; at 0.5 it sits halfway.
                DangerZone.position = Vector3.Lerp(floorpoint, new Vector3(LookatSphere.position.x, 0.3f, LookatSphere.position.z), seecrowd);
            }

            // Laser copters keep the marker under themselves with its renderer off, which
            // overrides the blended position.
            if (type == HelicoType.Laser)
            {
                DangerZone.position = new Vector3(transform.position.x, 0.3f, transform.position.z);
                DangerZone.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Drops one egg every 0.25 s, each pushed away from the copter's center, and keeps the copter
    /// invulnerable until the last wait ends; four eggs take 1 s.
    /// </summary>
    private IEnumerator DropBackup()
    {
        CannotBeHarmed = true;
        HasDroppedBackup = true;
        for (int i = 0; i < nbEggs; i++)
        {
            Eggs[i].Drop((Eggs[i].transform.position - this.transform.position).normalized);
            yield return new WaitForSeconds(0.25f);
        }
        CannotBeHarmed = false;
    }

    /// <summary>
    /// Edit-mode gizmos for backup copters: a line to the ground, a radius-3 ring and the
    /// RadiusSpawn ring, plus a curve along the copter's forward and up axes.
    /// </summary>
    public void BackupEditor()
    {
        if (gameObject.name.Contains("Backup"))
        {
            Vector3 gopos = new Vector3(transform.position.x, 0, transform.position.z);
            Debug.DrawLine(transform.position, gopos, Color.red);
            for (int i = 0; i < 20; i++)
            {
                // Twenty segments of 18° each close a full circle at height 0.1 around the ground
                // point.
                Debug.DrawLine(gopos + Vector3.up * 0.1f + Quaternion.Euler((float)i * 18 * Vector3.up) * Vector3.right * 3.0f,
                               gopos + Vector3.up * 0.1f + Quaternion.Euler((float)(i + 1) * 18 * Vector3.up) * Vector3.right * 3.0f,
                        Color.red);
            }
            Color viscolor = Color.yellow;
            viscolor = new Color(viscolor.r, viscolor.g, viscolor.b, 0.4f);
            for (int i = 0; i < 20; i++)
            {
                Debug.DrawLine(gopos + Vector3.up * 0.1f + Quaternion.Euler((float)i * 18 * Vector3.up) * Vector3.right * RadiusSpawn,
                               gopos + Vector3.up * 0.1f + Quaternion.Euler((float)(i + 1) * 18 * Vector3.up) * Vector3.right * RadiusSpawn,
                        viscolor);
            }

            // The curve spans -60° to 60°. At ±60°, cos is 0.5, so the ends rise 8 × 0.5 = 4 units
            // behind (factor 1) and 12 units ahead (factor 3), and sit about 8.66 units back or
            // forward.
            for (int i = -10; i < 10; i++)
            {
                float ai = Mathf.Lerp(-Mathf.PI / 3.0f, Mathf.PI / 3.0f, (float)(i + 10) / 20.0f);
                float af = Mathf.Lerp(-Mathf.PI / 3.0f, Mathf.PI / 3f, (float)(i + 1 + 10) / 20.0f);
                float factdist = 8;
                float factradius = 1;
                if (i >= 0)
                {
                    factradius = 3;
                }

                Debug.DrawLine(transform.position + factdist * (-((Mathf.Cos(ai) - 1) * transform.up) * factradius + Mathf.Sin(ai) * transform.forward * 1.25f), transform.position + factdist * (-((Mathf.Cos(af) - 1) * transform.up) * factradius + Mathf.Sin(af) * transform.forward * 1.25f), Color.red);
            }
        }
    }

    /// <summary>
    /// Tilts the visual body from horizontal velocity. Speed along the flat forward and right axes
    /// is clamped to ±1, and tilt moves toward it at most one unit per second.
    /// </summary>
    public void HelicoTilt()
    {
        Vector3 velonjus = new Vector3(myRigidbody.velocity.x, 0, myRigidbody.velocity.z);
        float dz = Vector3.Dot(new Vector3(transform.forward.x, 0, transform.forward.z), velonjus);
        float dx = Vector3.Dot(new Vector3(transform.right.x, 0, transform.right.z), velonjus);

        dz = Mathf.Clamp(dz, -1, 1);
        dx = Mathf.Clamp(dx, -1, 1);

        xtilt += Mathf.Clamp(dx - xtilt, -Time.deltaTime, Time.deltaTime);
        ztilt += Mathf.Clamp(dz - ztilt, -Time.deltaTime, Time.deltaTime);
        // Each tilt unit gives 10° of pitch and -20° of roll. At a forward speed of 4, ztilt
        // reaches 1 after a second, which is a 10° nose tilt.
        Graph.localRotation = Quaternion.Lerp(Graph.localRotation, Quaternion.Euler(Vector3.right * 10 * ztilt - Vector3.forward * 20 * xtilt), Time.deltaTime * 10);
    }

    public void CopterSound()
    {
        if (Alive)
        {
            if (rotatespeed >= 30)
            {
                // Volume is (rotatespeed-30)/70 times a distance factor that reaches 0 at 40 units
                // from the camera, times 0.7. At full rotor speed and 20 units away that gives 1 ×
                // 0.5 × 0.7 = 0.35.
                float v1 = (rotatespeed - 30) / 70;
                float v2 = 1 - Mathf.Clamp01(Vector3.Distance(transform.position, AnarCam.instance.transform.position) / 40f);
                if (!mySound_Copter.isPlaying)
                {
                    mySound_Copter.Play();
                }
                mySound_Copter.volume = v1 * v2 * 0.7f;
            }
            else
            {
                if (mySound_Copter.isPlaying)
                {
                    mySound_Copter.Stop();
                }
            }
        }
        else
        {
            if (mySound_Copter.isPlaying)
            {
                mySound_Copter.Stop();
            }
        }
    }

    /// <summary>
    /// Counts down the fuse armed on death and calls Kill once it crosses zero; while the value is
    /// zero or below it does nothing.
    /// </summary>
    public void OnCollisionExploder()
    {
        if (canExplodeFromCollision > 0)
        {
            canExplodeFromCollision -= Time.deltaTime;
            if (canExplodeFromCollision <= 0)
            {
                Kill();
            }
        }
    }

    public void MeleeVulnerability()
    {
        if (CanGetPunchedTimer > 0)
        {
            CanGetPunchedTimer = Mathf.Max(0, CanGetPunchedTimer - Time.deltaTime);
        }
    }

    /// <summary>
    /// Spin-up rate grows with the speed itself (3 + 7 × speed per second), while spin-down decays
    /// in proportion to the speed. At 100 the wooshes have alpha 0.3 and the rotors turn 3000° per
    /// second.
    /// </summary>
    public void HeliceUpdate()
    {
        if (Running)
        {
            rotatespeed = Mathf.Min(100, rotatespeed + Time.deltaTime * (3 + rotatespeed * 7));
        }
        else
        {
            rotatespeed = Mathf.Max(0, rotatespeed - Time.deltaTime * (rotatespeed * 1.3f));
        }

        if (Wooshes != null)
            foreach (var wooosh in Wooshes)
            {
                wooosh.color = new Color(1, 1, 1, rotatespeed * 0.003f);
                wooosh.transform.Rotate(Vector3.forward * rotatespeed * Time.deltaTime * 3, Space.Self);
            }

        foreach (Transform helix in Helices)
        {
            helix.Rotate(Vector3.forward * rotatespeed * Time.deltaTime * 30, Space.Self);
        }
    }

    /// <summary>
    /// hitshine falls from 1 to 0 in a third of a second. _Hit is on while floor(hitshine × 4) is
    /// odd, that is between 0.75 and 1 and between 0.25 and 0.5, giving two flashes that end off.
    /// </summary>
    public void HitEffect()
    {
        if (hitshine > 0)
        {

            hitshine = Mathf.Max(0, hitshine - Time.deltaTime * 3f);
            if (Mathf.Floor(hitshine * 4) % 2 != 0)
            {
                helicomat.SetFloat("_Hit", 1);
            }
            else
            {
                helicomat.SetFloat("_Hit", 0);
            }
        }
    }

    /// <summary>
    /// Sets the laser aim points. This method has no play-mode check. A pointaim equal to
    /// -Vector3.up is treated as unset and replaced with a fixed forward-down aim 100 units out.
    /// </summary>
    public void LateUpdate()
    {
        if (type == HelicoType.Laser)
        {
            if (myLaser1.pointaim == -Vector3.up)
            {
                myLaser1.pointaim = myLaser1.transform.position + (transform.forward - transform.up) * 100;
                myLaser2.pointaim = myLaser2.transform.position + (transform.forward - transform.up) * 100;
            }
            else
            {
                if (GunOverheatPrepare != 0)
                {
                    // While charging or firing, the rotation phase loops once per second and the
                    // split phase once every two seconds.
                    anglaserRotate = (anglaserRotate + Time.deltaTime) % 1;
                    anglaserSplit = (anglaserSplit + Time.deltaTime / 2) % 1;

                }
                else
                {
                    // When not charging, each non-zero phase runs on at 1 per second up to 1 and
                    // then snaps to 0, so the beams settle back to their rest pattern.
                    if (anglaserSplit != 0)
                    {
                        anglaserSplit = Mathf.Min(1, anglaserSplit + Time.deltaTime);
                        if (anglaserSplit == 1)
                        {
                            anglaserSplit = 0;
                        }
                    }

                    if (anglaserRotate != 0)
                    {
                        anglaserRotate = Mathf.Min(1, anglaserRotate + Time.deltaTime);
                        if (anglaserRotate == 1)
                        {
                            anglaserRotate = 0;
                        }
                    }
                }

                Vector3 f1 = new Vector3(transform.right.x, 0, transform.right.z).normalized;
                // A flat offset along the copter's right axis, turned 360° × anglaserRotate about
                // up, with length 2 × (0.4 + sin(2π × anglaserSplit)). That ranges from -1.2 to
                // 2.8, and at split 0 it is 0.8.
                Vector3 vdif = Quaternion.Euler(Vector3.up * 360 * anglaserRotate) * f1 * 2 * (0.4f + Mathf.Sin(anglaserSplit * Mathf.PI * 2));

                Vector3 tovect = new Vector3(transform.position.x, 0, transform.position.z);

                // The beams aim at opposite offsets around the ground point under the copter;
                // scaling by 100 extends each aim line far past that point.
                myLaser1.pointaim = myLaser1.transform.position + ((tovect + vdif) - myLaser1.transform.position) * 100;
                myLaser2.pointaim = myLaser2.transform.position + ((tovect - vdif) - myLaser2.transform.position) * 100;
            }
        }
    }
    /// <summary>
    /// Turns the rigidbody's yaw toward a point and keeps only its y angle, so pitch and roll are
    /// dropped.
    /// </summary>
    public void RotateLookAt(Vector3 lookatpos)
    {
        Vector3 tforward = transform.forward;
        tforward = new Vector3(tforward.x, 0, tforward.z).normalized;
        Vector3 topos = lookatpos - transform.position;
        topos = new Vector3(topos.x, 0, topos.z).normalized;
        // If the point is directly above or below, the direction is undefined; +x is used instead.
        if (topos == Vector3.zero)
        {
            topos = Vector3.right;
        }
        float target = 0;
        float source = 0;

        target = Mathf.Atan2(tforward.z, tforward.x);
        source = Mathf.Atan2(topos.z, topos.x);

        // Wraps current heading minus desired heading into [-π, π). For example, with 3 and -3 the
        // raw 6 rad becomes about -0.28, so the copter turns the short way.
        float dif = (((target - source) % (Mathf.PI * 2)) + Mathf.PI * 3) % (Mathf.PI * 2) - Mathf.PI;

        // Positive degrees about up lower the atan2(z, x) heading, so a positive difference turns
        // toward the target. The rate is the radian difference, clamped to ±6, times 80 degrees
        // per second.
        Quaternion angxz = Quaternion.Euler(new Vector3(0, myRigidbody.rotation.eulerAngles.y, 0));

        // option physique moins naturelle, mais plus consistante.
        myRigidbody.MoveRotation(Quaternion.Euler(Vector3.up * Mathf.Clamp(dif, -6, 6) * Time.deltaTime * 80) * angxz);

        // Clearing angular velocity keeps collisions from adding spin on top of the scripted turn.
        myRigidbody.angularVelocity = Vector3.zero;
    }

    /// <summary>
    /// Wakes the copter once: nearby cops are alerted, the copter becomes auto-aimable, the trap
    /// door lights up, and it switches to Active, Running and Chase. Later calls do nothing.
    /// </summary>
    public void Detect(GameObject target = null)
    {
        if (ldsituation != HelicoLDSituation.Active)
        {
            // Every CuteCop on CharacterLayer within 20 units is woken too.
            Collider[] fromActiveRioter = Physics.OverlapSphere(transform.position, 20, CharacterLayer.value);
            for (int c = 0; c < fromActiveRioter.Length; c++)
            {
                CuteCop coparod = fromActiveRioter[c].GetComponent<CuteCop>();
                if (coparod)
                {
                    fromActiveRioter[c].GetComponent<CuteCop>().Detect();
                }
            }

            tag = "AutoAimable";
            PlayerController.instance.AddAutoAimbale(gameObject);
            if (AttackCart)
            {
                // The protect point is looked up by object name here, not by the ProtectPoint
                // component found in Start.
                ProtectPointTarget = GameObject.Find("ProtectPoint").transform;
            }
            Sound.Manager.CopterPilot.Play(transform.position);
            if (type != HelicoType.Backup)
            {
                OverheatParticles.Play();
            }

            if (TrapDoorDetect != null)
            {
                TrapDoorDetect.Lit = true;
            }
            if (VisionCone != null)
            {
                VisionCone.GetComponent<Renderer>().enabled = false;
            }

            ldsituation = HelicoLDSituation.Active;
            Running = true;
            behaviour = HelicoBehaviour.Chase;
            // Detection spreads through the flag only when a target object is passed in.
            if (myFlag && target != null)
            {
                myFlag.ShareDetection(target);
            }
        }
    }

    /// <summary>
    /// Ignores all damage when dead or during a backup drop. A damage of exactly 5 is also ignored
    /// while CanGetPunchedTimer is still running.
    /// </summary>
    public void Damage(int damage)
    {
        if (Alive && !CannotBeHarmed)
        {
            if (damage != 5 || CanGetPunchedTimer == 0)
            {
                Detect();
                Sound.Manager.BuildingHit.Play();
                if (damage == 5)
                {
                    // The cooldown after a damage-5 hit shrinks with crowd size: 0.3 s with no
                    // active rioters, 0.05 s at 30 or more, 0.175 s at 15. The hit also nudges the
                    // copter in a random direction.
                    CanGetPunchedTimer = Mathf.Lerp(0.3f, 0.05f, Mathf.Clamp01(((float)(PlayerController.nbActiveRioters)) / 30.0f));
                    myRigidbody.velocity += Random.insideUnitSphere * 2.0f;

                }
                Sound.Manager.MeleeFight.Play();
                // Life never goes below 0, and both the shader and auto-aim receive Life/MaxLife.
                Life = Mathf.Max(0, Life - damage);
                hitshine = 1;
                helicomat.SetFloat("_Life", (float)Life / (float)MaxLife);
                if (Random.Range(0, 4) == 0)
                {
                    Sound.Manager.CopterPilot.Play(transform.position);
                }
                myAutoAimSpecs.LifeLeft = Mathf.Clamp01((float)(Life) / (float)(MaxLife));
                // Death does not destroy the copter yet: it untags it, stops the rotor sound,
                // starts the alarm, clears Alive so Update lets it fall, and arms the 2.5 s fuse.
                if (Life == 0)
                {
                    if (DeathParts != null)
                    {
                        DeathParts.Play();
                        Sound.Manager.Electricity.Play(transform.position);
                        Sound.Manager.FireWorkLaunch.Play(transform.position);
                    }
                    tag = "Untagged";
                    if (canPlaySounds)
                    {
                        Sound.Manager.CopterPilot.Play(transform.position);
                    }
                    mySound_Copter.Stop();
                    mySound_Alarm.Play();
                    helicomat.SetFloat("_Life", 0);
                    Alive = false;
                    if (canPlaySounds)
                    {
                        Sound.Manager.AntennaShutDown.Play(1.4f, 0.6f);
                    }
                    canExplodeFromCollision = 2.5f;
                }
            }
        }
    }


    /// <summary>
    /// A dead copter touching layer 16 explodes at once. Otherwise collapsed building levels deal
    /// 10 damage, standing levels push the copter away, and rioters wake it.
    /// </summary>
    public void OnCollisionEnter(Collision col)
    {
        if (!Alive && col.gameObject.layer == 16)
        {
            Kill();
        }
        else
        {
            if (col.gameObject.GetComponent<BuildingLevel>())
            {
                if (col.gameObject.GetComponent<BuildingLevel>().collapsed)
                {
                    Damage(10);
                }
                else
                {
                    // Only the horizontal part of the first contact normal is kept, rescaled to
                    // 10. A normal of (0.6, 0.8, 0) becomes (10, 0, 0).
                    BuildingAvoidance = col.contacts[0].normal * 5.0f;
                    BuildingAvoidance = new Vector3(BuildingAvoidance.x, 0, BuildingAvoidance.z).normalized * 10;
                }
            }
            else
            {
                if (col.gameObject.GetComponent<CuteRioter>())
                {
                    Detect();
                }
            }
        }
    }

    /// <summary>
    /// Runs its body once only. It leaves loose weapon props behind, detaches the gatling, stops
    /// the alarm, then destroys the copter and its unparented danger zone with an explosion and
    /// camera shake.
    /// </summary>
    public void Kill(bool withSound = true)
    {
        // Cleared even on repeat calls, before the Killed guard.
        canPlaySounds = false;
        if (!Killed)
        {
            Killed = true;
        }
        else
        {
            return;
        }
        // The stat is sent only when a backup is destroyed before it dropped its eggs.
        if (type == HelicoType.Backup && !HasDroppedBackup)
        {
            AchievementsSystem.SendStat(AchievementsSystem.Achievement.BACKUP_DESTROY, 1);
        }
        if (mySpawnBarrack != null)
        {
            mySpawnBarrack.copterList.Remove(this);
        }
        if (myGroundTarget)
        {
            myGroundTarget.Delete();
        }
        if (myLaser1 != null && myLaser2 != null)
        {
            // Two free laser props are spawned at the attached lasers' positions, and the attached
            // ones are hidden.
            Transform myproplaser = Instantiate(LaserPropPrefab);
            myproplaser.position = myLaser1.transform.position;
            myproplaser = Instantiate(LaserPropPrefab);
            myproplaser.position = myLaser2.transform.position;

            myLaser1.gameObject.SetActive(false);
            myLaser2.gameObject.SetActive(false);
        }
        if (myGatling != null)
        {
            myGatling.transform.parent = null;
            gatlingcomp.Detach(3, false);
        }
        if (myMortar != null)
        {
            // The mounted mortar's first child renderer is hidden, and a loose MortarPrefab
            // appears in its place.
            myMortar.transform.GetChild(0).GetComponent<Renderer>().enabled = false;
            Instantiate(MortarPrefab, myMortar.transform.position, myMortar.transform.rotation);
        }
        if (TrapDoorDetect != null)
        {
            TrapDoorDetect.Lit = false;
        }
        mySound_Alarm.Stop();
        // Unity destroys objects at the end of the frame, so transform.position is still readable
        // for the explosion on the next line.
        Destroy(gameObject);
        ManagerGame.instance.Explosion(transform.position, 50, true, 1, Particle.manager.ExplosionHeavyFast);
        if (DangerZone)
        {
            Destroy(DangerZone.gameObject);
        }
        AnarCam.instance.Shake(0.4f, 0.8f);
    }
}
