/*
 * Drives a leg stomp that turns into a shockwave. Shoot stores the speed and angle and starts a
 * charge in which the leg material's _power climbs from 0 to 1 over one second. After that, the
 * stomp animation trigger fires once, and 0.6 seconds later ActShoot spawns a shockwave with the
 * stored values, shakes the camera and plays a sound. ActShoot clears shouldShoot, so each Shoot
 * call yields one shockwave.
 */
using UnityEngine;


public class BossSharkLeg : MonoBehaviour
{
	Animator animatorLeg;
	Material matLeg;

	public GameObject prefabShockwave;

	private bool shouldShoot;
	private bool animDone;
	private float actTimeShoot;
	private float timeShoot = 0.6f;
	private float actTimeDelay;
	private float timeDelay = 1f;

	float speed;
	float angle;

    void Start()
    {
		animatorLeg = GetComponent<Animator>();
		matLeg = transform.GetChild(0).GetChild(0).GetComponentInChildren<MeshRenderer>().material;
    }


    void Update()
    {
		if(shouldShoot)
        {
			actTimeDelay += Time.deltaTime;

			matLeg.SetFloat("_power", (actTimeDelay / timeDelay));
			
			if (actTimeDelay > timeDelay)
            {
				if (!animDone)
                {
					animDone = true;
					animatorLeg.SetTrigger("stomp");
				}
				

				actTimeShoot += Time.deltaTime;
				if(actTimeShoot > timeShoot)
                {
					ActShoot();
                }
            }
        }
    }

	public void Shoot(float _speed, float _angle)
    {
		actTimeShoot = 0f;

		shouldShoot = true;
		// Resetting animDone lets the stomp trigger fire again for this new charge.
		animDone = false;
		speed = _speed;
		angle = _angle;
		actTimeDelay = 0f;

	}

	public void ActShoot()
    {
		shouldShoot = false;

		matLeg.SetFloat("_power", 0);

		GameObject newShockwave = Instantiate(prefabShockwave, transform.position, Quaternion.Euler(90, angle, 0f)) as GameObject;
		BossSharkChocwave bsw = newShockwave.GetComponent<BossSharkChocwave>();
		bsw.speed = speed;
		AnarCam.instance.Shake(0.75f, 0.8f);

		Sound.Manager.ShockwaveSand.Play();
	}

}
