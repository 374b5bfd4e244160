/*
 * Takes a bomb through InsertBomb, which snaps it into place and starts a squash bounce. Partway
 * through the bounce a countdown begins on the bomb's text, beeping at each whole number. At zero
 * the bomb explodes and is hidden, and the slot triggers whichever targets are set: landmark,
 * building, pillars, door, barrack wave, cop switch, and objects to show or hide. InsertBomb must
 * run before the countdown, since it sets myBomb and timercount.
 */
using UnityEngine;

public class BombSlot : MonoBehaviour {

	bool hasBomb;
	
	public Transform BombGhost;
	public Transform GraphParent;
	public ParticleSystem Particles;
	Transform myBomb;
	
	float insertbounce;
	public AnimationCurve InsertCurve;
	
	TextMesh timercount;
	
	public LandMark landmarkDestroy;
	public Building buildingDestroy;
	public EiffelTowerPillar eiffelTowerPillarDestroy;	
	public GrandeRouePillar grandeRouePillar;
	
	public GameObject showOnDestroy;
	public GameObject hideOnDestroy;
	
	public Transform CameraDestructionPoint;
	
	public DoorDevice doordevDestroy;
	
	public Barrack WaveStart;
	
	public CopSwitch switchDeactivate;
	
	float explosionTimer = -1;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// Offered to auto-aim only while the player carries a bomb and the slot is still empty.
		if (PlayerController.instance.bombsCarried > 0 && !hasBomb) {
			transform.tag = "AutoAimable";
		} else {
			transform.tag = "Untagged";
		}
		
		if (insertbounce>0) {
			insertbounce = Mathf.Max(0, insertbounce - Time.deltaTime * 1.3f);
			float sc = InsertCurve.Evaluate(1-insertbounce) * 1.3f;
			GraphParent.localScale = new Vector3(1f + sc, 1f - sc, 1f + sc);
			
			// insertbounce falls at 1.3 per second from 1, so the countdown starts about 0.46
			// seconds after insertion.
			if (insertbounce <= 0.4f && explosionTimer == -1) {
				// Beep time
				myBomb.GetComponent<BombHotPotato>().BeepRed();
				Sound.Manager.BipShort.Play(1, 0.4f);
				// Just under 5, so the first digit shown is 4. Falling at 1.3 per second, it
				// reaches 0 after about 3.8 seconds, showing 4, 3, 2, 1, 0.
				explosionTimer = 4.99f;
				timercount.text = Mathf.Floor(explosionTimer).ToString();
			}
		}
		
		if (explosionTimer!=-1) {
			float oldTimer = explosionTimer;
			explosionTimer = Mathf.Max(0, explosionTimer - Time.deltaTime * 1.3f);
			if (explosionTimer >= 0) timercount.text = Mathf.Floor(explosionTimer).ToString();
			// Beeps whenever the whole part changes; below 1 the beep turns rapid and the camera
			// cutscene plays.
			if (Mathf.Floor(oldTimer) != Mathf.Floor(explosionTimer) && explosionTimer >=0) {
				// Rapid beep
				if (explosionTimer >= 1) {
					Sound.Manager.BipShort.Play(1, 0.4f);
					myBomb.GetComponent<BombHotPotato>().BeepRed();
				} else {
					myBomb.GetComponent<BombHotPotato>().BeepRed();
					Sound.Manager.BipRapid.Play(1, 0.4f);
					if (CameraDestructionPoint != null) {
						AnarCam.instance.PlayMiniCutscene(CameraDestructionPoint, false);
					}
				}
				
				
			}
			if (explosionTimer == 0) {
				// Reset first so the explosion block runs once.
				explosionTimer = -1;
				Sound.Manager.ExplosionLight.Play();
				// Boom
				ManagerGame.instance.Explosion(transform.position, 20, true, 1, Particle.manager.ExplosionHeavy, null, true, 0f,false);
				Renderer[] rends = myBomb.GetComponentsInChildren<Renderer>();
				// hide the bomb
				for (int i = 0; i < rends.Length; i++) {
					rends[i].enabled=false;
				}
				// Destroy the landmark
				if (landmarkDestroy != null) {
					Vector3 dir = landmarkDestroy.transform.position - transform.position;
					// The landmark and building fall horizontally away from the slot.
					dir = new Vector3(dir.x, 0, dir.z);
					landmarkDestroy.Collapse(dir);
				}
				if (buildingDestroy != null) {
					Vector3 dir = buildingDestroy.transform.position - transform.position;
					dir = new Vector3(dir.x, 0, dir.z);
					buildingDestroy.collapseDirection = dir;
					buildingDestroy.Collapse(false, false);
				}
				if (eiffelTowerPillarDestroy != null) {
					eiffelTowerPillarDestroy.Damage();
					// For pillars and doors the slot object itself is removed.
					Destroy(gameObject);
				}
				
				if (grandeRouePillar != null) {
					grandeRouePillar.Damage();
					Destroy(gameObject);
				}
				
				if (doordevDestroy != null) {
					doordevDestroy.Damage();
					doordevDestroy.Damage();
					Destroy(gameObject);
				}
				
				if (WaveStart!= null) {
					// Starts the barrack's wave numbered 0; StartWave returns false if no wave has
					// that number.
					WaveStart.StartWave(0);
				}
			
				if (switchDeactivate != null) {
					switchDeactivate.Switch(false);
				}
				
				if (showOnDestroy) showOnDestroy.SetActive(true);
				if (hideOnDestroy) hideOnDestroy.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Takes the bomb out of physics and pickup, places it at the ghost, and parents it to the
	/// ghost's parent before the ghost is destroyed.
	/// </summary>
	public void InsertBomb(Transform bomb) {
		hasBomb = true;
		bomb.GetComponent<Props>().carried = true;
		bomb.GetComponent<Props>().enabled = false;
		bomb.GetComponent<Collider>().enabled = false;
		Destroy(bomb.GetComponent<Rigidbody>());
		bomb.position = BombGhost.position;
		bomb.rotation = BombGhost.rotation;
		bomb.transform.parent = BombGhost.parent;
		timercount = bomb.GetComponentInChildren<TextMesh>();
		
		AnarCam.instance.Shake(0.5f, 0.8f);
		
		Sound.Manager.Anvil.Play();
		
		insertbounce = 1;
		Destroy(BombGhost.gameObject);
		
		myBomb = bomb;
		Particles.Play();
		myBomb.GetComponent<BombHotPotato>().InSlot = true;
	}
}
