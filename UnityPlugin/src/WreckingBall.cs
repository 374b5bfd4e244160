/*
 * Applies the effects of a moving wrecking ball on whatever it hits, and handles its destruction.
 * OnCollisionEnter first requires the ball to be moving, judged by rigidbody speed or by the
 * MoveSpeed that WreckBallProp writes each frame. It then picks one reaction by the kind of object
 * struck, often calling back into the owning prop's Bounce. ChocParticles and Break are the two
 * outcomes of WreckBallProp.Damage, and SetChainBox sizes the chain collider.
 */
using UnityEngine;
public class WreckingBall : MonoBehaviour
{
    private Rigidbody rigidBall;
    /// <summary>
    /// Written each frame by WreckBallProp. When UseRigidBody is false, the ball counts as moving
    /// above 0.2.
    /// </summary>
    internal float MoveSpeed;
    internal bool UseRigidBody = true;
    /// <summary>
    /// Passed to struck buildings as their collapse direction. Zero leaves their own direction
    /// unchanged.
    /// </summary>
    internal Vector3 collapseVector = Vector3.zero;
    internal WreckBallProp myPropWreckBall;

    internal bool CanHurtRioters;
    internal int DamageToRioters = 60;

    public bool hasEffect = true;
    private ParticleSystem PartBreak;
    private ParticleSystem PartChoc;
    public Mesh replaceMesh;
    public Transform[] PropsUnleash;
    public Transform[] PartsDestroy;

    public TrailRenderer myTrail;
    void Start()
    {
        rigidBall = GetComponent<Rigidbody>();
        if (myTrail)
            myTrail.enabled = true;
        // Expects the break effect as child 0 and the hit effect as child 1.
        if (transform.childCount > 0)
        {
            PartBreak = transform.GetChild(0).GetComponent<ParticleSystem>();
            PartChoc = transform.GetChild(1).GetComponent<ParticleSystem>();
        }
    }
    public BoxCollider ChainBox;

    public void OnCollisionEnter(Collision collision)
    {
        // A slow ball does nothing, whichever speed source applies.
        if ((UseRigidBody && rigidBall.velocity.magnitude > 0.1f) || (!UseRigidBody && MoveSpeed > 0.2f))
        {
            if (hasEffect == false)
                return;
            // Rioter damage is a separate check, so it applies alongside the branch chain below.
            if (CanHurtRioters && collision.gameObject.GetComponent<CuteRioter>())
            {
                collision.gameObject.GetComponent<CuteRioter>().DamagesReceived(35, null);
            }
            if (collision.gameObject.GetComponent<CuteCop>())
            {
                GameObject attacker = null;
                // The first active rioter is credited as the attacker, or no one when the list is
                // empty.
                if (PlayerController.riotersActive.Count > 0)
                    attacker = PlayerController.riotersActive[0].gameObject;
                collision.gameObject.GetComponent<CuteCop>().DamagesReceived(250, attacker);
                // Each cop knocked out uses up one of copsEjectedBreakBoulder. At zero the prop
                // breaks outright.
                if (myPropWreckBall != null && collision.gameObject.GetComponent<CuteCop>().life <= 0)
                {
                    myPropWreckBall.copsEjectedBreakBoulder--;
                    if (myPropWreckBall.copsEjectedBreakBoulder <= 0)
                    {
                        myPropWreckBall.Damage(true);
                    }
                }
            }
            else if (collision.gameObject.GetComponent<BuildingLevel>())
            {
                bool forceBreak = false;
                // A crowd-carried ball can collapse even a building marked final.
                if (myPropWreckBall != null && myPropWreckBall.CarryMode == WreckBallProp.WreckBallCarryMode.CarriedByCrowd)
                    forceBreak = true;
                if (collision.gameObject.GetComponent<BuildingLevel>().building != null)
                {
                    if (collision.gameObject.GetComponent<BuildingLevel>().building.buildingFinal == false || forceBreak)
                    {
                        if (collapseVector != Vector3.zero)
                        {
                            collision.gameObject.GetComponent<BuildingLevel>().building.collapseDirection = collapseVector;
                        }
                        collision.gameObject.GetComponent<BuildingLevel>().building.Collapse(false, false);
                        Sound.Manager.BuildingHit.Play();
                    }
                }
                if (myPropWreckBall != null)
                    myPropWreckBall.Bounce();

            }
            else if (collision.gameObject.GetComponent<Building>())
            {
                // When struck directly, a final building never collapses, but the ball still
                // bounces.
                if (collision.gameObject.GetComponent<Building>().buildingFinal == false)
                {
                    if (collapseVector != Vector3.zero)
                    {
                        collision.gameObject.GetComponent<Building>().collapseDirection = collapseVector;
                    }
                    collision.gameObject.GetComponent<Building>().Collapse(false, false);
                    Sound.Manager.BuildingHit.Play();
                } 
                if (myPropWreckBall != null)
                    myPropWreckBall.Bounce();
            }
            else if (collision.gameObject.GetComponent<BossSharkPillar>())
            {
                BossSharkPillar bsp = collision.gameObject.GetComponent<BossSharkPillar>();
                if (!bsp.destroyed)
                {
                    // Breaking a destroyable pillar also breaks the ball, because Bounce(true)
                    // passes instabreak on to Damage.
                    if (bsp.canBeDestroyed)
                    {
                        if (myPropWreckBall != null)
                            myPropWreckBall.Bounce(true);
                        bsp.DestroyPillar(transform.position);
                    }
                    else if (myPropWreckBall != null)
                    {
                        myPropWreckBall.Bounce();
                    }
                }
                else if (myPropWreckBall != null)
                    myPropWreckBall.Bounce();
            }
            else if (collision.gameObject.GetComponent<CrashDoor>())
            {
                // Pushes the door away from the ball with strength 4.
                collision.gameObject.GetComponent<CrashDoor>().Collapse((collision.gameObject.transform.position - transform.position).normalized * 4);
            }
            else if (collision.gameObject.GetComponent<RioterBox>())
            {
                if (collision.gameObject.GetComponent<RioterBox>().canBeDestroyedByProps)
                    collision.gameObject.GetComponent<RioterBox>().Open();
            }
            else if (collision.gameObject.GetComponent<Copter>())
            {
                collision.gameObject.GetComponent<Copter>().Damage(30);
                if (myPropWreckBall != null)
                    myPropWreckBall.Bounce();
               
            }
            else if (collision.transform.tag == "BuildingGroundCast")
            {
                AnarCam.instance.Shake(1f, 0.8f);
                if (myPropWreckBall != null)
                    myPropWreckBall.Bounce();
            }
        }
    }
    public void ChocParticles()
    {
        if (PartChoc != null)
            PartChoc.Play();
    }
    public void Break()
    {
        // Debris parts are switched on, detached so they stay when the ball is destroyed, and
        // marked cleanable.
        if (PartsDestroy != null && PartsDestroy.Length > 0)
        {
            for (int i = 0; i < PartsDestroy.Length; i++)
            {
                PartsDestroy[i].gameObject.SetActive(true);
                PartsDestroy[i].transform.parent = null;
                PartsDestroy[i].GetComponent<DestructibleStructPart>().CanBeCleaned = true;
            }
            Sound.Manager.GravelImpact.Play();
        }
        if (PartBreak != null)
        {
            PartBreak.Play();
            PartBreak.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
        }
        // The collider is disabled and the mesh swapped at once, so no further collisions register
        // during the 0.1-second delay.
        GetComponent<Collider>().enabled = false;
        GetComponent<MeshFilter>().mesh = replaceMesh;
        // If a rioter still carries the prop, its ThrowProps is called upward with 5, and the prop
        // object is removed as well.
        if (myPropWreckBall.myProp.carrier != null)
        {
            myPropWreckBall.myProp.carrier.GetComponent<CuteRioter>().ThrowProps(Vector3.up, 5);
            if (myPropWreckBall)
                Destroy(myPropWreckBall.gameObject, 0.1f);
        }
        Destroy(gameObject, 0.1f);
    }
    public void SetChainBox(float length)
    {
        ChainBox.size = new Vector3(0.4f, 0.4f, length);
        // The box runs along local Z from 0.5 to 0.5 plus length. A length of 4 centres it at 2.5,
        // covering 0.5 to 4.5.
        ChainBox.center = Vector3.forward * (0.5f + (length / 2f));
    }
}
