/*
 * A rioter's flare goes dark during a fight or once trapped, and otherwise flickers, switching
 * state after a random delay. When its carrier dies, it stops emitting and destroys itself after
 * its last particles fade, leaving PlayerController's flare list.
 */
using UnityEngine;

public class RioterFlare : MonoBehaviour {

	private float latency;

	private ParticleSystem myparts;
	private LensFlare myflare;
	private CuteRioter carrier;
	internal bool WasTrapped;

	private bool CanBeSeen = true;
	private bool active = true;

	// Use this for initialization
	void Start () {
		myparts = GetComponent<ParticleSystem>();
		myflare = GetComponent<LensFlare>();
		carrier = transform.parent.GetComponent<CuteRioter>();
	}
	
	// Update is called once per frame
	void Update () {

		bool Think = CanBeSeen;
		if (AnarCam.instance.InFightTimer != 0 || WasTrapped) CanBeSeen = false;
		else CanBeSeen = true;
		
		if (Think != CanBeSeen) 
		{
			if (CanBeSeen) 
			{
				latency = Random.Range(0, 0.5f);
				Sound.Manager.FlareLightUp.Play();
			}
			
			else latency = Random.Range(0, 0.15f);
		}
		
		latency = Mathf.Max(0, latency - Time.deltaTime);
		if (active)
		{ 
			if (carrier.alive == false) active = false;
			// Brightness is redrawn every frame, which gives the flicker; the else belongs to if
			// (CanBeSeen).
			if (latency == 0) 	if (CanBeSeen) { myparts.enableEmission = true; myflare.brightness = Random.Range(0.5f, 1f); }
			else { myflare.brightness = 0; myparts.enableEmission = false; } 
		}
		else {
			myflare.brightness = 0;
			myparts.enableEmission = false;
			// Waiting for particleCount 0 lets the particles already emitted finish.
			if (myparts.particleCount == 0) 
			{
				Destroy(gameObject);
				PlayerController.instance.RioterFlares.Remove(transform);
			}
		}

	}
}
