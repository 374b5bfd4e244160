/*
 * Flies a projectile from its spawn point to a ground target near the rioters. On arrival it
 * either explodes, becomes a physics prop that self-destructs later, or drops a cop. Start picks
 * the target and places a ground sign there, and nothing moves until Launch sets launched. Update
 * advances a flight timer each frame; once it reaches timeToGetToTarget, the arrival branch runs
 * every frame until Props reports an explosion or the cop branch sets destroyed. Break and
 * OnCollisionEnter hand the object to its Rigidbody and Props by turning off kinematics and
 * enabling Props.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
    /// <summary>
    /// Update does nothing until this is true; Launch sets it.
    /// </summary>
    public bool launched = false;
    public bool broken = false;
    /// <summary>
    /// Set only by the cop branch once the cop is spawned, which stops all further Update work
    /// while the object waits to be removed.
    /// </summary>
    public bool destroyed = false;

    public enum MissileType { Explosive, Cops };
    public MissileType missileType = MissileType.Explosive;


    public Vector3 targetPosition;
    public float precisionRandomness = 0;
    /// <summary>
    /// Distance along the rioters' heading by which Start shifts the target ahead of their mean
    /// point.
    /// </summary>
    public float precisionPrediction = 10;
    public AnimationCurve verticalMovment;
    public AnimationCurve canondirection;
    public Vector3 firedirection;

    public float rotationSpeed = 500;
    public float verticalMovmentHeight = 10;
    public float timeToGetToTarget = 3;
    public float timeSelfDestruct = 10;

    /// <summary>
    /// Flight clock counted up to timeToGetToTarget; its ratio to that time drives every curve used
    /// in flight.
    /// </summary>
    float actTimeToGetToTarget = 0;
    /// <summary>
    /// Counts only while the broken missile is not carried and its Props component is enabled.
    /// </summary>
    float actTimeSelfDestruct = 0;

    public GameObject missileSignPrefab = null;
    public GameObject missileExplosionPrefab = null;
    public AnimationCurve missileSignScaleCurve;
    GameObject missileSign;
    public GameObject prefabCop;
    // Use this for initialization
    void Start()
    {
        initialposition = transform.position;
        // Leads the rioters: a mean point at (0,0,0), goToPoint at (30,0,40) and
        // precisionPrediction 10 give direction (0.6,0,0.8) and a target at (6,0,8).
        targetPosition = PlayerController.meanPointRioters + (PlayerController.goToPoint.transform.position - PlayerController.meanPointRioters).normalized * precisionPrediction;//prediction
        // Adds a horizontal scatter of up to plus or minus precisionRandomness on x and z; height
        // is left unchanged.
        targetPosition += new Vector3(Random.Range(-precisionRandomness, precisionRandomness), 0, Random.Range(-precisionRandomness, precisionRandomness));//objectifRandom
        missileSign = Instantiate(missileSignPrefab, targetPosition, missileSignPrefab.transform.rotation) as GameObject;
        // Lays the sign flat, facing straight down onto the target spot.
        missileSign.transform.forward = -Vector3.up;

        compRigidbody = GetComponent<Rigidbody>();
        compProps = GetComponent<Props>();
        myAudioSource = GetComponent<AudioSource>();
        myCollider = GetComponent<Collider>();
        myParticles = GetComponent<ParticleSystem>();

        // Starts kinematic with Props disabled so only the scripted flight moves it; Break or a
        // building hit hands it to physics.
        compRigidbody.isKinematic = true;
        compProps.enabled = false;
    }
    Rigidbody compRigidbody;
    Props compProps;
    AudioSource myAudioSource;
    Collider myCollider;

    public GameObject prefabParticlePopCop;
    ParticleSystem myParticles;


    // Update is called once per frame
    void Update()
    {
        if (launched && !destroyed)
        {
            if (actTimeToGetToTarget < timeToGetToTarget)
            {

                if (!CopterProjectile)
                {
                    // Each frame lerps from the current position, not the start, toward the target
                    // by t = elapsed/total, then bends that point toward the horizontal fire
                    // direction by the canondirection curve.
                    actTimeToGetToTarget += Time.deltaTime;
                    // Height is absolute, not added: with verticalMovmentHeight 10 and a curve
                    // value of 0.8 at t = 0.5, the missile sits at y = 8.
                    float vert = verticalMovment.Evaluate(actTimeToGetToTarget / timeToGetToTarget) * verticalMovmentHeight;
                    Vector3 nextpos = Vector3.Lerp(Vector3.Lerp(transform.position, targetPosition, actTimeToGetToTarget / timeToGetToTarget), transform.position + new Vector3(firedirection.x, 0, firedirection.z), canondirection.Evaluate(actTimeToGetToTarget / timeToGetToTarget));
                    Vector3 finalpos = new Vector3(nextpos.x, vert, nextpos.z);

                    // Aims the nose ten units ahead along the step being taken, blended toward the
                    // fire direction by the same curve so the heading follows the path.
                    transform.LookAt(Vector3.Lerp(transform.position + (finalpos - transform.position).normalized * 10, transform.position + firedirection, canondirection.Evaluate(actTimeToGetToTarget / timeToGetToTarget)));
                    transform.position = finalpos;
                    // The sign grows with the flight; a curve value of 1 gives a 5 by 5 sign.
                    float sizeSign = 5 * missileSignScaleCurve.Evaluate(actTimeToGetToTarget / timeToGetToTarget);
                    missileSign.transform.localScale = new Vector3(sizeSign, sizeSign, 1);

                }
                else
                {
                    // Copter projectiles clamp the clock so t ends exactly at 1. They follow a
                    // straight line from the spawn point with a sine arc that peaks 2 units up at
                    // t = 0.5.
                    actTimeToGetToTarget = Mathf.Min(timeToGetToTarget, actTimeToGetToTarget + Time.deltaTime);
                    transform.position = Vector3.Lerp(initialposition, targetPosition, actTimeToGetToTarget / timeToGetToTarget) + Mathf.Sin(Mathf.PI * actTimeToGetToTarget / timeToGetToTarget) * Vector3.up * 2;
                    // The ground sign stays hidden for copter shots.
                    missileSign.transform.localScale = Vector3.zero;

                }

            }
            else
            {
                // Arrival: the sign is destroyed on the first arrival frame, so this block runs
                // once even though the arrival branch repeats every frame.
                if (missileSign)
                {
                    myParticles.Stop();
                    Destroy(missileSign);

                }
                if (broken && missileType == MissileType.Explosive)
                {
                    // While the missile is carried, the self-destruct timer pauses.
                    if (!compProps.carried)
                    {
                        // The first uncarried frame runs Break, which enables Props, so the timer
                        // starts counting on the next frame.
                        if (compProps.enabled)
                        {
                            // Selfdestruct
                            actTimeSelfDestruct += Time.deltaTime;
                            // The exploded check keeps the explosion prefab from spawning again on
                            // later frames.
                            if (actTimeSelfDestruct > timeSelfDestruct && missileExplosionPrefab && !compProps.exploded)
                            {
                                Instantiate(missileExplosionPrefab, transform.position, missileExplosionPrefab.transform.rotation);
                                compProps.Explose(0);
                                compProps.canBeCarried = false;

                            }
                        }
                        else
                        {
                            Break();
                        }

                    }

                }
                else if ((missileType == MissileType.Explosive))
                {
                    // An intact explosive detonates on arrival; the exploded flag keeps this to
                    // one explosion even though the branch repeats every frame.
                    if (missileExplosionPrefab && !compProps.exploded)
                    {
                        Instantiate(missileExplosionPrefab, transform.position, missileExplosionPrefab.transform.rotation);
                        compProps.Explose(0);

                    }
                }
                else
                //cops misssile
                {


                    // Cop missiles landing under anything the upward ray hits, such as a roof,
                    // vanish without spawning a cop.
                    Vector3 pointraycast = Vector3.up;
                    if (Physics.Raycast(transform.position, pointraycast))
                    {
                        Destroy(gameObject);
                        return; // there is a roof above me.
                    }

                    // Set before spawning so later frames skip all of Update during the
                    // three-second wait before removal.
                    destroyed = true;
                    // The cop is placed on the ground plane at y = 0 under the missile, added to
                    // the shared active-cop list, and set to chase the crowd and not flee.
                    GameObject missile = Instantiate(prefabCop, new Vector3(transform.position.x, 0, transform.position.z), transform.rotation) as GameObject;
                    CuteCop copcopter = missile.GetComponent<CuteCop>();
                    PlayerController.copsActive.Add(copcopter);
                    copcopter.characterActive = true;
                    copcopter.canFlee = false;
                    copcopter.crowdChase = true;
                    GameObject particles = Instantiate(prefabParticlePopCop, transform.position, transform.rotation) as GameObject;
                    // The pop effect sits just above ground at y = 0.05, pointing up.
                    particles.transform.position = new Vector3(transform.position.x, 0.05f, transform.position.z);
                    particles.transform.forward = Vector3.up;
                    // Hides the Graph child and disables the collider, so the object stays inert
                    // until the delayed Destroy three seconds later.
                    transform.FindChild("Graph").gameObject.SetActive(false);
                    myCollider.enabled = false;
                    if (myAudioSource)
                    {
                        myAudioSource.Play();
                    }


                    Destroy(gameObject, 3.0f);
                }

            }

        }

    }

    void OnCollisionEnter(Collision collisionInfos)
    {
        // Hitting an object tagged BuildingLevel or named BossParis, in flight or not, releases
        // the missile to physics and calls Explose(1) on its Props.
        if (collisionInfos.transform.tag == "BuildingLevel" || collisionInfos.transform.name == "BossParis")
        {
            compRigidbody.isKinematic = false;
            compProps.enabled = true;
            compProps.Explose(1);
        }
    }
    Vector3 initialposition;
    internal bool CopterProjectile;
    public void Launch()
    {

        launched = true;
        // Retargets to the rioters' current mean point without the lead and scatter that Start
        // computed; the ground sign stays where Start placed it.
        targetPosition = PlayerController.meanPointRioters;
    }



    /// <summary>
    /// Hands the missile to physics: plays Metal_Poc with a random value between 0.8 and 1.2, turns
    /// off kinematics, enables Props, and plays the first ParticleSystem found on this object or
    /// its children.
    /// </summary>
    public void Break()
    {
        Sound.Manager.Metal_Poc.Play(Random.Range(0.8f, 1.2f));
        compRigidbody.isKinematic = false;
        compProps.enabled = true;
        GetComponentInChildren<ParticleSystem>().Play();

    }
}
