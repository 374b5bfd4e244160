/*
 * Runs a trap prop that fires its arrow along a trigger box in front of it. Until it fires, each
 * frame sizes the trigger and the aim line from TriggerLength. A character entering the box, or a
 * prop moving faster than 3, calls Fire, which flashes the line before launching, while
 * ShootDevice launches at once. Both set TrapFired first, so the trap reacts only once, and
 * FireArrow detaches the arrow and hands it to physics.
 */
using UnityEngine;
using System.Collections;

public class ArrowTrap : PickupWeapon {

    #region Variables
    BoxCollider         TrapTrigger;
    LineRenderer        myLine;
    public ArrowSpear   myArrow;
    internal bool       TrapFired;

    public ParticleSystem Part_ArrowShoot;

    public float TriggerLength = 1.0f;
    public float ArrowSpeed = 20.0f;

    public Transform   ArrowPlace;
    bool ArrowFired;
    #endregion

    #region Behaviour

    void Start ()
    {
        TrapTrigger = gameObject.AddComponent<BoxCollider>();
        TrapTrigger.isTrigger = true;
        // Only a starting size; until the trap fires, Update resizes it from TriggerLength every
        // frame.
        TrapTrigger.size = new Vector3(1, 1, 10);

        myLine = GetComponent<LineRenderer>();
        myLine.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    }
	
	void Update ()
    {

	    if (myProp.carried)
        {
            TrapTrigger.enabled = false;

            if (PlayerController.instance.CopDeviceNumber > 0)
            {
                transform.rotation = Quaternion.LookRotation(FlatVector(PlayerController.instance.AimDevice.position - transform.position), Vector3.up);
            }       
        }

        if (!TrapFired)
        {
            // The box covers local z from 0.5 to 0.5 + TriggerLength and the line ends at that
            // same far edge; with TriggerLength 1 the box spans 0.5 to 1.5.
            TrapTrigger.size = new Vector3(1, 1, TriggerLength);
            TrapTrigger.center = new Vector3(0, 0.5f, 0.5f + TriggerLength / 2);
            myLine.SetPosition(1, new Vector3(0, 0.5f, 0.5f + TriggerLength));
        }

        if (!ArrowFired)
        {
            // Keeps the arrow seated on the trap until it is launched.
            ArrowPlace.transform.localPosition = Vector3.up * 0.5f;
            ArrowPlace.transform.localRotation = Quaternion.identity;

            // Hides the aim line and the trigger while the armed trap is carried.
            if (myLine.enabled && myProp.carried)
            {
                myLine.enabled = false;
                TrapTrigger.enabled = false;
            }
        }
    }

    public void OnTriggerEnter(Collider col)
    {
        if (!myProp.carried && !TrapFired)
        {
            if (col.tag == "Character")
            {
                Fire();
            }
            else if (col.GetComponent<Props>())
            {
                Rigidbody bod = col.GetComponent<Rigidbody>();
                if (bod)
                {
                    // Only props already moving faster than 3 set it off; a prop without a
                    // Rigidbody never does.
                    if (bod.velocity.magnitude > 3)
                    {
                         Fire();
                    }
                }
            }
        }
    }

    public void Fire()
    {
        TrapFired = true;
        StartCoroutine(FireArrow(false));
    }

    #endregion

    #region Weapons Override
    public override void ShootDevice(Vector3 shootpos)
    {
        base.ShootDevice(shootpos);

        TrapFired = true;

        StartCoroutine(FireArrow(true));
    }
    
    private IEnumerator FireArrow(bool autofire)
    {
        if (!autofire)
        {
            Sound.Manager.BipShort.Play(transform.position);
            float shine = 0;
            while (shine < 1)
            {
                // The flash lasts 0.25 s; the line shows while floor(shine*6) is odd, so it is on
                // for shine in [1/6,2/6), [3/6,4/6) and [5/6,1), then off at 1.
                shine = Mathf.Min(1, shine + Time.deltaTime * 4f);
                myLine.enabled = Mathf.Floor(shine * 6) % 2 == 1;
                yield return null;
            }
        }

        // A manual shot always launches; a triggered shot launches only if the trap is not carried
        // when the flash ends.
        if (autofire || (!autofire && !myProp.carried) )
        {
            ArrowFired = true;

            Part_ArrowShoot.Play();

            AnarCam.instance.Shake(0.5f, 0.8f);
            Sound.Manager.Shotgun.Play(transform.position);
            Sound.Manager.SpearShoot.Play(transform.position);
            Sound.Manager.BassKick.Play(transform.position);

            // -- start arrow physics
            myArrow.transform.parent.GetComponent<BoxCollider>().enabled = true;
            myArrow.transform.parent.GetComponent<TrailRenderer>().enabled = true;
            myArrow.GetComponent<SphereCollider>().enabled = true;
            // Unparenting lets the arrow's body move on its own instead of following the trap.
            myArrow.transform.parent.parent = null;
            
            Rigidbody bod = myArrow.transform.parent.GetComponent<Rigidbody>();
            bod.velocity = transform.forward * ArrowSpeed;
            bod.isKinematic = false;
            bod.useGravity = true;

            Ammo = 0;
        }
    }


    #endregion
}
