/*
 * Moves a reusable projectile and settles what it hits. Start hides it and detaches the impact
 * particles. Fire shows, aims and re-arms it, and Update moves it each frame along MoveDir.
 * OnTriggerEnter damages or stops it according to the components on the hit collider. ImpactHide
 * plays the impact and halts it until the next Fire.
 */
using UnityEngine;

public class SlowBullet : MonoBehaviour {
    public float MoveSpeed;
    public float MoveSpeedFromRioter;

    internal bool ShotByCrowd;
    internal bool CanImpact;
    internal Vector3 MoveDir = Vector3.zero;

    public Renderer myRender;
    public GameObject carrier;
    /// <summary>
    /// Captured in Start so that Fire can restore the inspector speed after ImpactHide zeroes
    /// MoveSpeed or a crowd shot switches to MoveSpeedFromRioter.
    /// </summary>
    private float OriginalMoveSpeed;

    public ParticleSystem PartImpact;
    public AudioSource ImpactSound;

	// Use this for initialization
	void Start () 
    {
        // Unparented so the particles stay where ImpactHide placed them while the bullet moves on
        // or is fired again.
        PartImpact.transform.parent = null;
        OriginalMoveSpeed = MoveSpeed;

        myRender.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
    {
        // MoveDir stays zero until the first Fire, so an unfired bullet does not move.
        transform.position += MoveDir * MoveSpeed * Time.deltaTime;
	}

    public void Fire(Vector3 Direction, Vector3 position, bool ByCrowd)
    {
        myRender.enabled = true;
        CanImpact = true;

        ShotByCrowd = ByCrowd;
        this.transform.position = position;
        this.transform.forward = Direction.normalized;

        MoveDir = Direction.normalized;
        MoveSpeed = OriginalMoveSpeed; 

    }

    public void OnTriggerEnter (Collider col)
    {
        if (CanImpact)
        {
            // Layer 0 marks a crowd shot, which can hurt a CuteCop; layer 1 marks any other shot,
            // which can hurt a CuteRioter.
            int layer = 0;

            if (!ShotByCrowd)
            {
                layer = 1;
            }
            else
            {
                // Any trigger entered by an armed crowd shot switches it to MoveSpeedFromRioter
                // until the next Fire.
                MoveSpeed = MoveSpeedFromRioter;
            }


            // Collide avec un CUBE DE FRENESIE

            CuteRioter MyCubeFren = col.GetComponent<CuteRioter>();

            // A rioter hit by a crowd shot, or a cop hit by any other shot, falls through to the
            // later checks. Damage hits leave CanImpact set and the bullet visible.
            if (MyCubeFren && layer == 1)
            {
                MyCubeFren.DamagesReceived(15, this.gameObject);
            }
            else
            {
                CuteCop cop = col.GetComponent<CuteCop>();

                if (cop && layer == 0)
                {
                    // Cop damage is credited to carrier, whereas rioter damage is credited to the
                    // bullet itself.
                    cop.DamagesReceived(60, carrier);
                }
                else
                {
                   
                    // Layer 16, a Copter, a RioterBox, a StompableObject or a LaserBar stops the
                    // bullet. A Copter takes 10 damage, and a box takes damage at the bullet's
                    // position only when canBeDestroyedByProps is set.
                    if (col.gameObject.layer == 16)
                    {
                        ImpactHide();
                    }
                    else
                    {

                        Copter MyCopter = col.GetComponent<Copter>();

                        if (MyCopter)
                        {
                            MyCopter.Damage(10);

                            ImpactHide();
                        }
                        else
                        {
                            RioterBox box = col.GetComponent<RioterBox>();

                            if (box)
                            {
                                ImpactHide();

                                if (box.canBeDestroyedByProps)
                                {
                                    box.Damage(transform.position);
                                }
                            }
                            else
                            {
                                StompableObject stompo = col.GetComponent<StompableObject>();

                                if (stompo)
                                {
                                    ImpactHide();
                                }
                                else
                                {
                                    LaserBar laser = col.GetComponent<LaserBar>();

                                    if (laser)
                                    {
                                        ImpactHide();
                                    }
                                }
                            }                        
                        }
                    }
                }
            }

        
        }
    
    }


    public void ImpactHide()
    {
        ImpactSound.Play();

        PartImpact.transform.position = transform.position;

        PartImpact.Play();

        CanImpact = false;
        myRender.enabled = false;
        MoveSpeed = 0f;

    }
}
