/*
 * Pickup weapon that fires pooled grenades. Start creates three Grenade instances parked 20 units
 * below the origin, and each ShootDevice call launches the first one reporting Available, with
 * effects, sounds and camera shake. While it is carried and cop devices are present, it turns to
 * face away from the aim device. Detach releases it from its holder as a physics object.
 */
using UnityEngine;

public class MortarWeapon : PickupWeapon {
	
	public Transform GrenadePrefab;
	Grenade[] grenades;
	public bool Attached;
	public ParticleSystem Part_Shoot;
	public int damagesToType = 1;
	// Use this for initialization
	void Start () {

		grenades = new Grenade[3];
		for (int i=0;i<3;i++){
			Transform g=(Transform)Instantiate(GrenadePrefab);
			// Parked out of sight until launched, and parented under ManagerGame's parent rather
			// than under the weapon.
			g.position= -Vector3.up*20;
			g.parent = ManagerGame.instance.transform.parent;
			grenades[i]= g.GetComponent<Grenade>();
		}
		
	}

    public void Detach(float force = 3, bool upForce = false)
    {
        if (Attached)
        {
            GetComponent<Collider>().enabled = true;
            GetComponent<Rigidbody>().useGravity = true;
            GetComponent<Rigidbody>().isKinematic = false;
            if (upForce)
            {
                GetComponent<Rigidbody>().AddForce(Vector3.up * force, ForceMode.Impulse);
                transform.parent = null;
            }
            else
            {
                // Sends the weapon away from its holder: the velocity points from the parent
                // toward the weapon at speed force. This branch reads the parent before it is
                // cleared.
                GetComponent<Rigidbody>().velocity = -(transform.parent.position - transform.position).normalized * force;
            }
            transform.parent = null;
            SetRightScale();
            
            // Every detach resets damagesToType to 1.
            damagesToType = 1;
            GetComponent<Props>().carried = false;
            Attached = false;
        }

    }

	// Update is called once per frame
	void Update () {
		
		if (myProp.carried&&PlayerController.instance.CopDeviceNumber>0){
			transform.rotation = Quaternion.LookRotation(-FlatVector(PlayerController.instance.AimDevice.position - transform.position), Vector3.up);
		}
	}
	
	
	public override void ShootDevice(Vector3 shootpos){
		for (int i=0;i<3;i++){
			// The break fires at most one grenade per call; if all three are busy, the shot does
			// nothing.
			if (grenades[i].Available){
				grenades[i].Launch(transform.position,shootpos,0.6f,transform,5,myProp.carried);
				if (Part_Shoot)
				Part_Shoot.Play();
				Sound.Manager.BuildingGravel.Play(transform.position);
				Sound.Manager.Shotgun.Play(transform.position);
				Sound.Manager.RocketFire.Play(Random.Range(0.9f, 2), 0.4f);
				AnarCam.instance.Shake(0.4f);
				break;
			}
		}
	}
}
