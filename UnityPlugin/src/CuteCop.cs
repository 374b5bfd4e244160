/*
 * Drives a police NPC on top of CuteCharacters. Update runs each frame for the attack pause, flee
 * timeout, the love state, re-targeting when alerted, the damage-zone warning sign and the vision
 * cone, while the IdleState, AttackState and DeadState overrides handle investigating, idle
 * wandering, formation following, melee and cleanup after ejection. Start must run before the
 * rest, because it caches the Rigidbody, detector cone, warning sign and base stopping distance
 * that later methods use. Shared static state on PlayerController (copsActive, riotersActive,
 * alerted cop count, rioters' mean point) links cops to each other and to the player. Die launches
 * the body with physics and may start SplatOnCamera, which ends by destroying the cop.
 */
using UnityEngine;
using System.Collections;

public class CuteCop : CuteCharacters
{
    /// <summary>
    /// The type picks per-type behaviour in this class: only Classic cops can fall in love,
    /// Grenadeer looks up a CuteCopGrenadeer, Wrecker skips the fight trigger and fleeBlend, and
    /// Classic and Steroid cops get masks in Anarland levels.
    /// </summary>
    public enum CopType
    {
        Classic,
        Smoker,
        Grunt,
        Grenadeer,
        SpiderTank,
        Wrecker,
        Shield,
        Ninja,
        Steroid
    }
    public CopType typeCops = CopType.Classic;

    /// <summary>
    /// coneVision is the PoliceDetector's GameObject; cone_enabled mirrors whether ConeActive last
    /// showed it, and starts true so the first ConeActive(false) really hides it.
    /// </summary>
    private GameObject coneVision;
    private bool cone_enabled = true;

    [HideInInspector]
    public PoliceDetector policeDetector;
    public Rigidbody rigidCop;
    private float baseStoppingDistance;

    public int scoreOnKill = 100;

    //Destroy after ejected
    private float timeDestroyAfterEject = 5;
    /// <summary>
    /// Counts seconds spent above height 20 while dead; DeadState destroys the cop once this passes
    /// timeDestroyAfterEject.
    /// </summary>
    private float actTimeDestroyAfterEject;

    //Investigate
    [HideInInspector]
    public bool investigating;
    /// <summary>
    /// False right after an investigation ends: for up to timeRotationReset seconds the cop turns
    /// back toward rotationBeforeInvestigating.
    /// </summary>
    private bool investigationRotationReset = true;
    private Vector3 positionBeforeInvestigating;
    private Vector3 positionInvestigating;
    private Quaternion rotationBeforeInvestigating;
    private float timeRotationReset = 3;
    private float actTimeRotationReset;
    private float timeRandomPosInvest = 2;
    private float actTimeRandomPosInvest;
    /// <summary>
    /// Investigation timing: wait timePreInvestigating, then once arrived (or after
    /// safeTimerInvestigate seconds of not arriving) pick a random point within 2 units every 1 to
    /// 3 s, and return after timeInvestigating seconds there.
    /// </summary>
    private float timePreInvestigating = 1;
    private float actTimePreInvestigating;
    private float timeInvestigating = 4;
    private float actTimeInvestigating;
    private float safeTimerInvestigate = 5;
    private float actSafeTimerInvestigate;

    //Alerted
    [HideInInspector]
    public bool alerted;
    public bool canFlee;

    //Shield
    public GameObject shield;
    private Props shieldProp;
    private Rigidbody shieldRigidbody;

    //Flee
    [HideInInspector] public bool flee;
    [HideInInspector] public float timeFleeing = 4;
    private float actTimeFleeing;
    /// <summary>
    /// cowardFactor lowers the rioter count needed to flee and lengthens the flee run; Update only
    /// times out a flee while it is below 100.
    /// </summary>
    [HideInInspector] public float cowardFactor = 0.5f;
    [HideInInspector] public float cowardFactorBase = 0.5f;
    public bool fleeOnSight;
    [HideInInspector]
    public Vector3 fleePosition;

    //InLove
    public bool inLove;
    public bool brokenLove;
    public GameObject partInLoveContinuous;

    private CopSwitch copSwitch;
    public LayerMask buttonRay;

    //Idle Move
    public bool idleMove = true;
    /// <summary>
    /// Start adds 0.5 to 2 s to this, which staggers the wander timers of different cops.
    /// </summary>
    public float timeIdleMove = 2;
    private float actTimeIdleMove;
    public Vector3 idleMoveBasePosition;
    public float distanceIdleMove = 5;
    /// <summary>
    /// If the agent is still moving when a wander is due, a new point is forced after this many
    /// extra seconds.
    /// </summary>
    private float timeIdleMoveSaver = 4;
    private float actTimeIdleMoveSaver;
    
    //Attack
    public float actTimeWaitAttack = 1;
    private float timeWaitAttack = 0.7f;

    //Formation
    private bool hasFormationChief;
    public GameObject formationChief;
    public GameObject formationPosition;

    //Spawn
    internal Barrack myspawnbarrack;
    internal Flag myFlag;

    //Warning sign
    private GameObject warningsign;
    /// <summary>
    /// Set by entering and leaving a "DamageArea" trigger; warningpop grows from 0 to 1 at 2 per
    /// second and is fed through gaugePopCurve as the sign's scale.
    /// </summary>
    private bool inDamageZone;
    private float warningpop;

    //Guard
    public GameObject[] guardsFormation;
    public bool guardPosition;
    public Transform positionToGuard;

    private bool baseKinematic;
    [HideInInspector]
    public bool ejected;
    private CuteCopGrenadeer myGrenadeerComp;
    /// <summary>
    /// Once set by GotoRallypoint, MustFlee returns true every time.
    /// </summary>
    private bool AlertedByLava;
    internal bool readyforfusion;

    //AnarMask
    public bool anarlandCopNoMask;
    [HideInInspector]
    public bool anarlandCop;
    public GameObject[] anarlandMasks;

    /// <summary>
    /// Kept by Die so SplatOnCamera can stop the smoke emission later.
    /// </summary>
    private ParticleSystem PartSmokeDeath;
    [HideInInspector]
    public bool StandingOnButton;

    public override void Start()
    {
        // Set before base.Start runs.
        type = 1;

        base.Start();

        if(typeCops == CopType.Grenadeer)
            myGrenadeerComp = gameObject.GetComponent<CuteCopGrenadeer>();

        if (AnarCam.instance != null)
            AnarCam.instance.Total_Cops++;

        rigidCop = gameObject.GetComponent<Rigidbody>();
        // Remembered so ActivateCuteCharacter can restore the Rigidbody's original kinematic flag.
        baseKinematic = rigidCop.isKinematic;
        
        timeIdleMove += Random.Range(0.5f, 2f);

        // Idle wandering is centred on the spawn point.
        idleMoveBasePosition = transform.position;

        originalPosition = transform.position;

        // A zero coward factor is replaced by a random value in [0, 1] before it is saved as the
        // base.
        if (cowardFactor == 0)
            cowardFactor = Random.Range(0f, 1f);

        cowardFactorBase = cowardFactor;

        // Seconds between melee hits; AttackState compares actTimeAttack against it.
        timeAttack = 1.5f;

        #region Detector
        // The detector is optional; without one coneVision and policeDetector stay unset.
        if (GetComponentInChildren<PoliceDetector>())
        {
            policeDetector = GetComponentInChildren<PoliceDetector>();
            coneVision = policeDetector.gameObject;
        }
        #endregion

        //Warning sign
        warningsign = Instantiate(Resources.Load("Prefabs/Signs&Feedbacks/WarningSign", typeof(GameObject))) as GameObject;
        warningsign.GetComponent<Renderer>().enabled = false;
        warningsign.transform.parent = this.transform;

        // A guarding cop guards its own transform, so Update keeps setting goToPoint to its
        // current position while it has no target.
        if (guardPosition)
        {
            positionToGuard = transform;
        }

        if (shield)
        {
            shieldProp = shield.GetComponent<Props>();
            shieldProp.enabled = false;
            shieldProp.carrier = gameObject;
            shieldRigidbody = shield.GetComponent<Rigidbody>();
        }

        // Creates a child "Formation" object at the cop's position and marks this cop as a
        // formation member for IdleState.
        if (guardsFormation.Length > 0)
        {
            Transform formationPoint = new GameObject { name = "Formation", transform = { position = transform.position, parent = transform } }.transform;
            hasFormationChief = true;
        }

        //DarkMode
        if (Application.loadedLevelName == "LevelAnarland04Dark")
        {
            BodyObject.GetComponent<Renderer>().material.SetFloat("_InTheDark", 1);
            if(shieldProp)
                shieldProp.GetComponentInChildren<Renderer>().material.SetFloat("_InTheDark", 1);
        }

        // Any level whose name contains "Anarland" marks the cop as anarlandCop.
        if (Application.loadedLevelName.Contains("Anarland"))
            anarlandCop = true;

        //AnarMask
        if (anarlandCop)
        {
            // Classic and Steroid cops without the no-mask flag get a random mask from
            // anarlandMasks, snapped to headAnchor; the Steroid mask is offset and scaled to half.
            if (typeCops == CopType.Classic || typeCops == CopType.Steroid)
            {
                if (!anarlandCopNoMask)
                {
                    GameObject mask = Instantiate(anarlandMasks[Random.Range(0, anarlandMasks.Length)], transform.position, transform.rotation) as GameObject;
                    mask.transform.parent = headAnchor.transform;
                    mask.transform.localPosition = Vector3.zero;
                    mask.transform.localRotation = Quaternion.identity;
                    if (typeCops == CopType.Steroid)
                    {
                        mask.transform.localPosition = new Vector3(0.066f, 0.058f, 0f);
                        mask.transform.localScale = Vector3.one * 0.5f;
                    }
                }
            }
        }

        #region NavMeshAgent
        // Saved so the stopping distance can be restored when the love state ends.
        baseStoppingDistance = navMeshAgent.stoppingDistance;
        #endregion

        // Casts down 5 units from 2 units above the cop, so a switch up to 3 units below its pivot
        // is found; the first CopSwitch hit puts the cop on that button.
        RaycastHit[] rch = Physics.RaycastAll(transform.position + new Vector3(0,2,0), -Vector3.up, 5);
        foreach (RaycastHit hit in rch)
        {
            if (hit.transform.GetComponent<CopSwitch>())
            {
                OnButton(hit.transform.gameObject.GetComponent<CopSwitch>());
                break;
            }
        }
    }

    public override void Update()
    {
        base.Update();

        // Behaviour only runs for live, unstunned cops; the cone block at the end runs regardless.
        if (alive && !isStun)
        {
            //Attack Wait
            if (actTimeWaitAttack < timeWaitAttack)
            {
                actTimeWaitAttack += Time.deltaTime;
                if (actTimeWaitAttack >= timeWaitAttack)
                {
                    if (navMeshAgent.isOnNavMesh)
                        navMeshAgent.Resume();
                }
                else
                {
                    if (navMeshAgent.isOnNavMesh)
                        navMeshAgent.Stop();
                }
            }

            //UnFlee
            if (flee && cowardFactor < 100)
            {
                actTimeFleeing += Time.deltaTime;
                if (actTimeFleeing > timeFleeing || !MustFlee())
                    UnFlee();
            }

            ///Special Types attackTarget null
            if (attackTarget)
            {
                //Love
                if(typeCops == CopType.Classic)
                {
                    if (BoulonTech.Instance.skill_SuperCute.Unlocked && cowardFactor > 0 && !brokenLove)
                    {
                        if (!inLove)
                        {
                            GameObject love = Particle.manager.LoveStart.GetOneShot(transform.position + Vector3.up * 1.5f, true);
                            love.transform.parent = transform;
                            partInLoveContinuous = Particle.manager.LoveContinuous.GetOneShot(transform.position + Vector3.up * 1.5f, true);
                            partInLoveContinuous.transform.parent = transform;

                            animator.SetFloat("armedBlend", 2);
                            navMeshAgent.speed = 4;
                            navMeshAgent.stoppingDistance = Random.Range(8f, 12f);
                            navMeshAgent.stoppingDistance = 3f;

                            AchievementsSystem.SendStat(AchievementsSystem.Achievement.LOVE_COPS, 1, true);
                        }
                        inLove = true;
                    }
                    else
                    {
                        if (inLove)
                        {
                            GameObject love = Particle.manager.LoveEnd.GetOneShot(transform.position + Vector3.up * 1.5f, true);
                            love.transform.parent = transform;
                            animator.SetFloat("armedBlend", 0);
                            navMeshAgent.speed = baseSpeed;
                            navMeshAgent.stoppingDistance = baseStoppingDistance;
                            Destroy(partInLoveContinuous);
                        }
                        inLove = false;
                    }
                }

                // Flee clears attackTarget, but the alerted branch below finds a new target, so
                // while MustFlee holds the cop calls Flee again each frame and its flee timer
                // keeps resetting.
                if (!inLove && MustFlee())
                    Flee();
            }

            if (alerted && !attackTarget)
                attackTarget = FindClosestEnemy();

            // While in a damage area the sign sits 2 units above the cop, points away from the
            // camera and grows to full size over half a second.
            if (inDamageZone)
            {
                warningsign.GetComponent<Renderer>().enabled = true;
                warningsign.transform.position = transform.position + Vector3.up * 2;
                warningsign.transform.forward = warningsign.transform.position - AnarCam.instance.transform.position;
                warningpop = Mathf.Min(1, warningpop + Time.deltaTime * 2);
                warningsign.transform.localScale = Vector3.one * PlayerController.instance.gaugePopCurve.Evaluate(warningpop);
            }

            if (!attackTarget && positionToGuard)
                goToPoint = positionToGuard.position;
            
            // A cop standing on a switch keeps its cone off every frame.
            if (copSwitch)
                ConeActive(false);
        }

        //Cone active
        if (attackTarget)
        {
            if (cone_enabled)
                ConeActive(false);
        }
        else if (alerted)
        {
            ConeActive(true);
        }
    }

    /// <summary>
    /// Moves only when available, alive and not free of the NavMesh; the destination is the
    /// goToPoint field as left by base.GoTo.
    /// </summary>
    public override void GoTo(Vector3 _goToPoint)
    {
        if (IsAvailable() && alive && !navMeshFree)
        {
            base.GoTo(_goToPoint);
            if(navMeshAgent.isOnNavMesh)
                navMeshAgent.SetDestination(goToPoint);
        }
    }

    /// <summary>
    /// Any attack first takes the cop off its switch, even when love then blocks the attack itself.
    /// </summary>
    public override void Attack(GameObject _attackTarget)
    {
        if (copSwitch)
            ExitButton();

        if (inLove)
            return;

        base.Attack(_attackTarget);
    }

    /// <summary>
    /// Each frame the cop follows its target. Characters and ProtectPoints are handled separately;
    /// a target with neither component gets only the base handling.
    /// </summary>
    public override void AttackState()
    {
        base.AttackState();
        
        CuteCharacters attackTargetCharacter = null;
        ProtectPoint attackTargetProtectPoint = null;

        if (attackTarget.GetComponent<CuteCharacters>())
        {
            FollowTarget(attackTarget.transform.position);
            attackTargetCharacter = attackTarget.GetComponent<CuteCharacters>();
        }
        else if (attackTarget.GetComponent<ProtectPoint>())
        {
            FollowTarget(attackTarget.transform.position);
            attackTargetProtectPoint = attackTarget.GetComponent<ProtectPoint>();
        }

        //Attack Characters
        if (attackTargetCharacter && !inLove)
        {
            if (!attackTargetCharacter.alive)
            {
                attackTarget = null;
            }
            else if (canAttack)
            {
                // Reach grows by half of each agent's radius times its x scale: distanceAttack 1
                // with both radii 0.5 at scale 1 gives 1 + 0.25 + 0.25 = 1.5.
                float _distanceAttack = distanceAttack + (attackTargetCharacter.navMeshAgent.radius / 2 * attackTargetCharacter.transform.localScale.x + (navMeshAgent.radius / 2 * transform.localScale.x)); ;
                Vector3 dirAttack = (attackTarget.transform.position - transform.position).normalized;

                Debug.DrawLine(transform.position, transform.position + dirAttack * _distanceAttack, Color.blue);

                if (Vector3.Distance(transform.position, attackTarget.transform.position) <= _distanceAttack)
                {
                    if (actTimeAttack > timeAttack)
                    {
                        transform.LookAt(attackTarget.transform.position);

                        actTimeAttack = 0;
                        // The damage is passed as a copy of damages taken at the moment of the
                        // hit.
                        int nbDamagesSave = damages;
                        attackTargetCharacter.DamagesReceived(nbDamagesSave, gameObject);

                        Sound.Manager.MeleeFight.Play();

                        // A target killed by this hit is replaced at once with the closest rioter.
                        if (!attackTargetCharacter.alive)
                        {
                            attackTarget = null;
                            attackTarget = FindClosestEnemy();
                        }

                        // Wreckers deal damage without the fight animation trigger.
                        if(typeCops != CopType.Wrecker)
                            animator.SetTrigger("fightTrigger");
                    }
                }
                else if (Vector3.Distance(transform.position, attackTarget.transform.position) < distanceFindEnemies)
                {
                    // A live target that is out of reach but within distanceFindEnemies is swapped
                    // for the closest enemy after TimeAttackSwitchTarget seconds of chasing.
                    actTimeAttackSwitchTarget += Time.deltaTime;
                    if (actTimeAttackSwitchTarget > TimeAttackSwitchTarget)
                    {
                        actTimeAttackSwitchTarget = 0;

                        attackTarget = FindClosestEnemy();
                    }
                }
            }
        }

        //Attack Protect Point
        if (attackTargetProtectPoint != null)
        {
            if (attackTargetProtectPoint.life <= 0)
            {
                attackTarget = null;
                attackTarget = FindClosestEnemy();
            }
            else if (canAttack)
            {
                // For a ProtectPoint the cop's own half radius is subtracted: distanceAttack 1,
                // radiusCanAttack 4 at scale 1 and radius 0.5 give 1 + 2 - 0.25 = 2.75.
                float _distanceAttack = distanceAttack + (attackTargetProtectPoint.radiusCanAttack / 2 * attackTargetProtectPoint.transform.localScale.x + (-navMeshAgent.radius / 2 * transform.localScale.x)); ;

                if (Vector3.Distance(transform.position, attackTarget.transform.position) <= _distanceAttack)
                {
                    if (actTimeAttack > timeAttack)
                    {
                        transform.LookAt(attackTarget.transform.position);

                        actTimeAttack = 0;
                        int nbDamagesSave = damages;
                        attackTargetProtectPoint.Damage(nbDamagesSave);

                        Sound.Manager.MeleeFight.Play();
                        
                        animator.SetTrigger("fightTrigger");

                        if (attackTargetProtectPoint.life <= 0)
                        {
                            attackTarget = null;
                            attackTarget = FindClosestEnemy();
                        }
                    }
                }
            }
        }
    }

    public override void IdleState()
    {
        //ReConeringCops

        if (!cone_enabled && !flee && !StandingOnButton)
            ConeActive(true);

        // In a crowd chase the cop is sent toward the rioters' mean point on each idle frame.
        if (crowdChase)
        {
            GoTo(PlayerController.meanPointRioters);
        }

        //Investigating
        if (!hasFormationChief)
        {
            if (investigating)
            {
                actTimePreInvestigating += Time.deltaTime;
                if (actTimePreInvestigating > timePreInvestigating)
                {

                    // Arrival means a complete path with remaining distance within the stopping
                    // distance. Once the safe timer has run past 5 s it is never reset in this
                    // branch, so the random-point phase carries on even if the cop never arrives.
                    if ((navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete && navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance) || actSafeTimerInvestigate > safeTimerInvestigate)
                    {
                        actTimeRandomPosInvest += Time.deltaTime;
                        if (actTimeRandomPosInvest > timeRandomPosInvest)
                        {
                            timeRandomPosInvest = Random.Range(1f, 3f);
                            actTimeRandomPosInvest = 0;
                            Vector2 randomPoint = (Random.insideUnitCircle * 2);
                            GoTo(new Vector3(positionInvestigating.x + randomPoint.x, positionInvestigating.y, positionInvestigating.z + randomPoint.y));

                            GameObject dotdot = Particle.manager.DotDotDot.GetOne();
                            dotdot.transform.parent = transform.FindChild("Particles");
                            dotdot.transform.localPosition = new Vector3(0, 0.2f, 0);
                        }

                        actTimeInvestigating += Time.deltaTime;
                        // When the time at the spot runs out, all investigation timers reset and
                        // the cop walks back to where it started; the return rotation phase
                        // begins.
                        if (actTimeInvestigating > timeInvestigating)
                        {
                            actTimeInvestigating = 0;
                            actTimePreInvestigating = 0;
                            actSafeTimerInvestigate = 0;
                            GoTo(positionBeforeInvestigating);
                            investigating = false;
                            investigationRotationReset = false;
                        }

                    }
                    else
                        actSafeTimerInvestigate += Time.deltaTime;

                }
            }
            else
            if (!investigationRotationReset)
            {
                actTimeRotationReset += Time.deltaTime;
                if (actTimeRotationReset > timeRotationReset)
                {
                    actTimeRotationReset = 0;
                    investigationRotationReset = true;
                }
                
                // The cop turns back toward its old rotation only once the path is complete and
                // the remaining distance is exactly zero.
                if ((navMeshAgent.pathStatus == NavMeshPathStatus.PathComplete && navMeshAgent.remainingDistance == 0))
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, rotationBeforeInvestigating, Time.deltaTime * 5);
                }
            }
            
            //IdleMove
            if (idleMove)
            {
                // Wandering runs alongside investigation and calls SetDestination directly, so it
                // skips the checks in GoTo.
                actTimeIdleMove += Time.deltaTime;
                if (actTimeIdleMove > timeIdleMove)
                {
                    if (navMeshAgent.velocity.magnitude < 0.1f || actTimeIdleMoveSaver > timeIdleMoveSaver)
                    {
                        actTimeIdleMove = 0;
                        actTimeIdleMoveSaver = 0;

                        // Picks a point in a square of half-width distanceIdleMove around the base
                        // position; with 5, x and z each move by -5 to 5.
                        navMeshAgent.SetDestination(new Vector3(Random.Range(-distanceIdleMove, distanceIdleMove) + idleMoveBasePosition.x, idleMoveBasePosition.y, Random.Range(-distanceIdleMove, distanceIdleMove) + idleMoveBasePosition.z));
                    }
                    else
                    {
                        actTimeIdleMoveSaver += Time.deltaTime;
                    }
                }
            }
        }
        else
        {
            // Formation members only head to their assigned formation position.
            if (formationPosition != null)
                navMeshAgent.SetDestination(formationPosition.transform.position);
        }
    }

    public override void DeadState()
    {
        base.DeadState();

        // Only a cop ejected above height 20 is destroyed after 5 s; the timer never resets, and a
        // cop splatting on the camera is left for SplatOnCamera to destroy.
        if (transform.position.y > 20)
        {
            actTimeDestroyAfterEject += Time.deltaTime;
            if (actTimeDestroyAfterEject > timeDestroyAfterEject && !SplatCamera)
            {
                Destroy(gameObject);
            }
        }
    }

    public override void DamagesReceived(int nbDamages, GameObject from)
    {
        // Dead cops ignore damage.
        if (alive)
        {
            if (from)
            {
                //damage particle
                Vector3 dir = (from.transform.position - transform.position) * 3;
                dir = new Vector3(dir.x, 0, dir.z).normalized * 3;

                //blood particles
                Particle.manager.HitFeedback.PlayOneShotRotation(transform.position + Vector3.up * 0.5f, dir);

                //LoveEnd
                if(inLove && !brokenLove)
                {
                    // Hurting one cop in love breaks love for every active cop.
                    brokenLove = true;

                    foreach (CuteCop cop in PlayerController.copsActive)
                    {
                        cop.brokenLove = true;
                    }
                }

                //Exit Switch
                ExitButton();

                //Grenadeer Alerted change
                if (typeCops == CopType.Grenadeer && myGrenadeerComp.grenadeerMode == -1)
                    myGrenadeerComp.grenadeerMode = 0;

                // Damage adds frenzy unless the player is dashing or the source is tagged
                // "BuildingLevel".
                if (!PlayerController.isDashing && from.transform.tag != "BuildingLevel")
                    PlayerController.instance.ChangeFrenzy(nbDamages);

            }
            else
            {
                // Damage with no source makes the cop investigate its own position.
                Investigate(transform.position, true, true);
            }

            // The shader's _Life value is set from the life left before base.DamagesReceived runs,
            // or to 1 when life is already zero.
            if (life > 0)
            {
                if(BodyObject != null)
                    BodyObject.GetComponent<Renderer>().sharedMaterial.SetFloat("_Life", (float)life / (float)lifeMax);
            }
            else
            {
                if(BodyObject != null)
                    BodyObject.GetComponent<Renderer>().sharedMaterial.SetFloat("_Life", 1);
            }

            base.DamagesReceived(nbDamages, from);
        }
    }

    public override void Die()
    {
        // The alive guard makes the cleanup below run at most once per cop.
        if (alive)
        {
            base.Die();

            if (myspawnbarrack != null)
            {
                myspawnbarrack.coplist.Remove(this);
            }

            AnarCam.instance.ForScore_CopsDown++;

            //Cone suppression
            ConeActive(false);

            // Alerted cops take themselves off the global count that Detect raised.
            if (alerted)
            {
                PlayerController.ChangeAlertedCops(-1);
            }

            PartScore(scoreOnKill);

            ExitButton();

            // The body turns into a light, drag-free Rigidbody thrown with an impulse of 20 toward
            // a point 10 units above the camera.
            rigidCop.isKinematic = false;
            rigidCop.mass = 1;
            rigidCop.drag = 0;
            rigidCop.AddForce((AnarCam.instance.transform.position + Vector3.up * 10 - transform.position).normalized * 20, ForceMode.Impulse);

            GameObject partSmokeDeath = Particle.manager.SmokeDeath.GetOne();
            partSmokeDeath.transform.parent = transform.FindChild("Particles");
            partSmokeDeath.transform.localPosition = new Vector3(0, -0.8f, 0);
            partSmokeDeath.GetComponent<ParticleSystem>().Play();
            PartSmokeDeath = partSmokeDeath.GetComponent<ParticleSystem>();

            GameObject partSmokeCircle = Particle.manager.SmokeCircleDeath.GetOne();
            partSmokeCircle.transform.parent = transform.FindChild("Particles");
            partSmokeCircle.transform.localPosition = new Vector3(-0f, -1.1f, 0);
            partSmokeDeath.transform.Rotate(new Vector3(1, 0, 0), 90);
            partSmokeCircle.GetComponent<ParticleSystem>().Play();

            Sound.Manager.SmashCopMute.Play();

            PlayerController.copsActive.Remove(this);

            PlayerController.instance.AchievementDataToSend_CopsBeaten++;

            //Splat On camera
            if (PlayerController.CanFlyToCamera && Random.Range(0,100) == 0)
                StartCoroutine(SplatOnCamera());

        }
    }

    /// <summary>
    /// True while SplatOnCamera controls the body, which stops DeadState from destroying it.
    /// </summary>
    bool SplatCamera;
    IEnumerator SplatOnCamera()
    {
        // Clears the global flag so no other cop starts a splat; nothing here sets it back.
        PlayerController.CanFlyToCamera = false;

        SplatCamera = true;
        // Waits until the thrown body is 10 units above the camera.
        while (transform.position.y < AnarCam.instance.transform.position.y + 10)
        {
            yield return null;
        }

        //particles
        PartSmokeDeath.enableEmission = false;
        yield return new WaitForSeconds(0.1f);

        Transform Container = AnarCam.instance.DeadCopContainer;

        // Resets the container scale, which the loop below squashes on z.
        Container.localScale = Vector3.one;

        transform.parent = Container;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Euler(new Vector3(90, 180, 0));
        
        // Places the body 0.5 to 1 to the left or right, since -1 + Range(0, 2) * 2 is -1 or 1,
        // tilted up to 30 degrees.
        Container.localPosition = new Vector3(Random.Range(0.5f, 1f) * (-1 + Random.Range(0, 2) * 2), -0.25f, 1.5f);
        Container.localRotation = Quaternion.Euler(Vector3.forward * Random.Range(-30f, 30f));
        // Maps x from [-1, 1] to [0, 1] for SplatWindow: x = -0.75 gives 0.125.
        float XLerp = (Container.localPosition.x + 1) / 2;

        Vector3 PosRef = Container.localPosition;

        GetComponent<Rigidbody>().velocity = Vector3.zero;

        float Progress = 0;
        // Progress goes from 0 to 1 in about a second; comparing the previous and current values
        // fires the hit effects once at 0.1 and the wipe sound once at 0.4.
        while (Progress < 1)
        {
            float prevprogress = Progress;

            Progress = Mathf.Min(1, Progress + Time.deltaTime);

            Container.localScale = new Vector3(1, 1, 0.3f + 0.7f * AnarCam.instance.SplatDeathYCurve.Evaluate(Progress));

            if (prevprogress < 0.1f && Progress >= 0.1f)
            {
                Sound.Manager.WindowHit.Play(AnarCam.instance.transform.position);

                AnarCam.instance.Shake(1, 0.8f);
                AnarCam.instance.SplatWindow(XLerp, Random.Range(0.3f, 0.7f));

                Sound.Manager.GlassBreak.Play();
            }

            if (prevprogress < 0.4f && Progress >= 0.4f)
            {
                Sound.Manager.WindowWipe.Play(AnarCam.instance.transform.position);
            }

            Container.localPosition = PosRef + Vector3.up * AnarCam.instance.SplatDeathZCurve.Evaluate(Progress) * 2 + Vector3.forward * AnarCam.instance.SplatDeathYCurve.Evaluate(Progress);
            yield return null;
        }
        Destroy(gameObject);
    }

    public override void CallAllies(GameObject target)
    {
        // Cops call on every active cop as allies.
        alliesList = PlayerController.copsActive;

        base.CallAllies(target);
    }

    public void Investigate(Vector3 position, bool withEffect = false, bool fromObject = true)
    {
        // A cop on a switch ignores investigation requests.
        if (StandingOnButton)
            return;

        positionInvestigating = position;

        GoTo(positionInvestigating);

        // The return pose is saved only when fromObject is true; otherwise the previously saved
        // pose is kept.
        if (fromObject)
        {
            positionBeforeInvestigating = transform.position;
            rotationBeforeInvestigating = transform.rotation;
        }

        investigating = true;

        if (withEffect && policeDetector != null)
            policeDetector.InvestigateEffect();
    }

    public bool MustFlee()
    {
        // The win animation or lava forces flight for every cop asking.
        if (AnarCam.instance.WinAnimationPlayed || AlertedByLava)
            return true;

        float instinct = 20f;
        // Flees when rioters exceed 20 per alerted cop plus 5 * (1 - cowardFactor) and canFlee is
        // set, or whenever fleeOnSight is set. Two alerted cops with factor 0.5 give a threshold
        // of 42.5, so 43 rioters.
        if ((PlayerController.nbActiveRioters > PlayerController.alertedCops * instinct + (5 * (1 - cowardFactor))) && canFlee || fleeOnSight)
            return true;
        if(typeCops != CopType.Wrecker)
            animator.SetFloat("fleeBlend", 0);
        return false;
    }

    public void Flee()
    {
        // Animation, cone, shield drop and fear particle happen only on the first call of a flee;
        // later calls just refresh the run.
        if (!flee)
        {
            flee = true;
            animator.SetFloat("fleeBlend", 1);

            ConeActive(false);

            float dropShieldChance = 15;
            // The shield falls off when a roll from 0 to 99 exceeds 85; it then becomes a free
            // physics prop and is no longer this cop's shield.
            if(shield != null && Random.Range(0, 100) > (100 - dropShieldChance))
            {
                shieldProp.enabled = true;
                shieldProp.carried = false;
                shieldRigidbody.isKinematic = false;
                shieldRigidbody.AddForce(Vector3.up * 3, ForceMode.Impulse);
                shield.transform.parent = null;
                shield.GetComponent<Collider>().isTrigger = false;
                shield = null;
            }

            GameObject fearPart = Particle.manager.Fear.GetOne();
            fearPart.transform.parent = transform.FindChild("Particles");
            fearPart.transform.localPosition = new Vector3(0, 0.2f, 0);
        }

        actTimeFleeing = 0;

        attackTarget = null;
        // bypassAttackState stays set until UnFlee clears it.
        bypassAttackState = true;
        fleePosition = PlayerController.meanPointRioters;

        Vector3 dirExitPosMeanRiot = (transform.position - PlayerController.meanPointRioters).normalized;

        NavMeshHit hit;
        // Runs directly away from the rioters' mean point, 4 to 7 units plus 4 * cowardFactor: a
        // roll of 6 with factor 0.5 gives 8 units. The point is snapped to the NavMesh within 20
        // units, and the cop does not move if no point is found.
        Vector3 lastPlacePos = transform.position + dirExitPosMeanRiot * (Random.Range(4, 8) + 4 * cowardFactor);
        if (NavMesh.SamplePosition(lastPlacePos, out hit, 20, NavMesh.AllAreas))
            GoTo(hit.position);
    }

    public void UnFlee()
    {
        flee = false;
        bypassAttackState = false;
        ConeActive(true);
    }

    public override void UnStun()
    {
        // After a stun with no target, the cop investigates where it stands.
        base.UnStun();

        if (!attackTarget)
            Investigate(transform.position, true, true);
    }

    public override GameObject FindClosestEnemy()
    {
        // Cops look for enemies among the active rioters.
        ennemiesList = PlayerController.riotersActive;

        return base.FindClosestEnemy();
    }

    void OnCollisionEnter(Collision collision)
    {
        //Alerted by touching the rioters
        if (collision.transform.tag == "Character" && collision.transform.GetComponent<CuteRioter>())
        {
            if (PlayerController.isDashing)
            {
                if (PlayerController.instance.dashDamages > 0)
                {
                    DamagesReceived(PlayerController.instance.dashDamages, collision.gameObject);
                }
            }
            else
            {
                if (!alerted && !investigating)
                    Investigate(transform.position, true, true);
            }
        }
    }

    public void OnTriggerEnter(Collider col)
    {
        if (col.tag == "DamageArea")
        {
            inDamageZone = true;
            warningsign.GetComponent<Renderer>().enabled = true;
            // Scale 0 lets Update grow the sign from nothing through warningpop.
            warningsign.transform.localScale = Vector3.zero;
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (col.tag == "DamageArea")
        {
            warningpop = 0;
            inDamageZone = false;
            warningsign.GetComponent<Renderer>().enabled = false;
        }
    }

    /// <summary>
    /// Takes the switch, turns it on, stops the cone and freezes the body while the jump animation
    /// plays.
    /// </summary>
    public void OnButton(CopSwitch _copSwitch)
    {
        StandingOnButton = true;
        ConeActive(false);

        copSwitch = _copSwitch;
        copSwitch.TurnedOn = true;

        animator.SetBool("jumping", true);
        rigidCop.isKinematic = true;
    }

    /// <summary>
    /// Does nothing unless a switch is held; otherwise reverses OnButton, turns the switch off and
    /// leaves the Rigidbody non-kinematic.
    /// </summary>
    public void ExitButton()
    {
        if (copSwitch)
        {
            StandingOnButton = false;
            ConeActive(true);
            animator.SetBool("jumping", false);
            copSwitch.Switch(false);
            copSwitch = null;
            rigidCop.isKinematic = false;
        }
    }
    #region AI
    /// <summary>
    /// Raises the global alerted count once per cop; nothing here resets alerted, and Die lowers
    /// the count.
    /// </summary>
    public virtual void Detect()
    {
        if (!alerted)
        {
            alerted = true;

            PlayerController.ChangeAlertedCops(1);
        }
    }
    /// <summary>
    /// The body is kinematic while the target is above the cop, and physics-driven when the target
    /// is level or below.
    /// </summary>
    public virtual void FollowTarget(Vector3 position)
    {
        if(navMeshAgent.isActiveAndEnabled)
            navMeshAgent.SetDestination(position);

        if (position.y > transform.position.y)
        {
            rigidCop.isKinematic = true;
        }
        else
        {
            rigidCop.isKinematic = false;
        }
    }
    #endregion
    #region Cone
    /// <summary>
    /// Deactivation hides the cone and freezes the body before the base deactivation.
    /// </summary>
    public override void DeActivateCuteCharacter()
    {
        ConeActive(false);
        rigidCop.isKinematic = true;
        base.DeActivateCuteCharacter();
    }

    /// <summary>
    /// Activation restores the cone and the kinematic flag saved in Start.
    /// </summary>
    public override void ActivateCuteCharacter()
    {
        ConeActive(true);
        rigidCop.isKinematic = baseKinematic;
        base.ActivateCuteCharacter();
    }
    #endregion

    /// <summary>
    /// Ignored for cops without an agent or on a switch. Flee sets its own destination first, which
    /// the GoTo to an object named "CopRallyPoint" then replaces when that object exists.
    /// </summary>
    public void GotoRallypoint(bool seelava = true)
    {
        if (navMeshAgent != null && !StandingOnButton)
        {
            if (seelava)
                AlertedByLava = true;

            Flee();

            if(GameObject.Find("CopRallyPoint"))
                GoTo(GameObject.Find("CopRallyPoint").transform.position);
        }
    }

    /// <summary>
    /// The cone is shown only for a live cop whose cone is hidden, and the detector is reactivated
    /// then; a false argument, or a dead cop, hides it.
    /// </summary>
    public void ConeActive(bool active)
    {
        if(active && alive)
        {
            if (!cone_enabled)
            {
                coneVision.SetActive(true);
                cone_enabled = true;
                policeDetector.ActivateDetector();
            }
        }
        else
        {
            if (cone_enabled)
            {
                coneVision.SetActive(false);
                cone_enabled = false;
            }
        }
    }
}
