/*
 * Opens a hatch and pops out a bomb prop when its Device turns lit, or once automatically. bombpop
 * tracks the cycle: 1 is idle, and SpitBomb sets -1 and opens the hatch. Update waits for that
 * animation to finish, spawns the bomb and sets 0, then arcs the bomb from the hatch to bombSpot
 * as bombpop climbs back to 1. An uncarried bomb left away from bombSpot is blown up before a new
 * one is made. Lights show the state, and the first spawn alerts copters and may play a short
 * cutscene.
 */
using UnityEngine;
using System.Collections;

public class BombDispenser : MonoBehaviour
{

	public Transform Bombprefab;
	public Transform[] SpecialBomb;
	Transform CurrentBomb;
	Props CurrentBombProps;
	public Transform Graph;

	Vector3 posBombStart;
	Vector3 posBombEnd;
	public Animation trappeanim;
	[Header ("Leave -1 for unlimited timer")]
	public int BombTimer = -1;
	float bombpop = 1;
	public bool canSpawnBomb = true;
	float alarmAutoDispense = 2;
	public bool WasCarriedOnce;

	bool prevDeviceState;
	Device myDevice;

	public bool BombDistributionEnabled = true;

	// Use this for initialization
	void Start ()
	{
		myDevice = GetComponent<Device> ();
		// The resting spot is 4 units in front; a bomb parented to bombSpot counts as waiting
		// there.
		posBombEnd = transform.position + transform.forward * 4;
		posBombStart = transform.position + Vector3.up * 0.1f;
		GameObject g = new GameObject ("bombSpot");
		g.transform.position = posBombEnd;
		bombSpot = g.transform;
		bombSpot.transform.parent = transform;

	}

	public bool unlimitedSpawn;
	public Renderer[] Lights;

	// Update is called once per frame
	void Update ()
	{
		// Light index: 0 for a bomb resting at bombSpot, 1 while carried or thrown, 2 when it lies
		// elsewhere, or when no bomb exists and distribution is enabled.
		int colorState = 0;
		if (CurrentBomb != null) {
			Props c = CurrentBomb.GetComponent<Props> ();
			if (c.carried || c.thrown) {
				colorState = 1;
			} else {
				bool active = true;
				if (CurrentBomb.parent != null && CurrentBomb.parent == bombSpot) {
					active = false;
				}
				if (active) {
					colorState = 2;
				} else {
					colorState = 0;
				}
			}
		} else if (BombDistributionEnabled) {
			colorState = 2;
		}

		for (int i = 0; i < Lights.Length; i++) {
			Lights [i].enabled = i == colorState;
		}

		// Fires only on the frame the device goes from unlit to lit.
		if (prevDeviceState == false && myDevice.Lit) {
			SpitBomb ();
		}
		prevDeviceState = myDevice.Lit;

		// Counts down only while the camera's CutscenePos is 1. The range and special-bomb check
		// happens only on the frame the timer reaches 0, so if rioters are 20 units or farther
		// away then, no auto dispense follows.
		if (alarmAutoDispense > 0 && AnarCam.instance.CutscenePos == 1) {
			alarmAutoDispense = Mathf.Max (0, alarmAutoDispense - Time.deltaTime);
			if (alarmAutoDispense == 0 && Vector3.Distance (transform.position, PlayerController.meanPointRioters) < 20
				&& (SpecialBomb == null || SpecialBomb.Length == 0)) {
				SpitBomb ();	
			}
		}

		if (CurrentBomb != null) {
			if (CurrentBomb.GetComponent<Props> ().carrier != null) {
				WasCarriedOnce = true;
				// Picking the bomb up cuts its arc short.
				bombpop = 1;
			}
		}
		if (bombpop < 1 && bombpop != -1) {
			// The arc takes 1/1.5, about 0.67 seconds, and peaks 3 units up at bombpop 0.5.
			bombpop = Mathf.Min (1, bombpop + Time.deltaTime * 1.5f);
			if (CurrentBomb != null) {
				CurrentBomb.position = Vector3.Lerp (posBombStart, posBombEnd, bombpop) + Vector3.up * 3 * Mathf.Sin (Mathf.PI * bombpop);
				if (bombpop == 1 || CurrentBombProps.carried) {
					bombpop = 1;
					CurrentBombProps.canBeCarried = true;
					CurrentBomb.GetComponent<Collider> ().enabled = true;
					CurrentBomb.transform.tag = "Props";
					CurrentBomb.transform.parent = bombSpot;
					AnarCam.instance.Shake (0.3f, 0.8f);

					Sound.Manager.MeleeFight.Play ();
					Sound.Manager.PropImpact.Play ();
				}
			}
			// The body wobbles four times during the arc, up to 5 degrees, fading as bombpop nears
			// 1.
			Graph.localRotation = Quaternion.Euler (Vector3.right * Mathf.Sin (Mathf.PI * 2 * bombpop * 4) * (1 - bombpop) * 5);
		} 
		// -1 means the open animation was started; the bomb is only made once it has finished.
		if (bombpop == -1 && !trappeanim.isPlaying) {
			trappeanim.Play ("doorClose");
			bombpop = 0;
			if (SpecialBomb.Length > 0) {
				CurrentBomb = (Transform)Instantiate (SpecialBomb [Random.Range (0, SpecialBomb.Length)]);
			} else {
				CurrentBomb = (Transform)Instantiate (Bombprefab);
			}
			CurrentBomb.name = "BombSpecialItem";
			CurrentBomb.transform.parent = bombSpot;
			CurrentBomb.position = posBombStart;
			StartCoroutine (AwakeCopters ());

			AnarCam.instance.Shake (0.3f, 0.8f);
			Sound.Manager.Dispenser.Play (1.4f, 0.4f);
			Sound.Manager.CoinDrop.Play ();
			// Zeroing the timer stops a later auto dispense.
			alarmAutoDispense = 0;
			CurrentBomb.GetComponent<Collider> ().enabled = true;
			CurrentBombProps = CurrentBomb.GetComponent<Props> ();
			CurrentBombProps.canBeCarried = true;
			CurrentBombProps.noEffectBeforeCarried = true;
		}
	}

	public bool WasHadtoAlert;

	IEnumerator AwakeCopters ()
	{
		yield return new WaitForSeconds (0.5f);
		if (!HelicoAwake) {
			HelicoAwake = true;
			if (ShortCutscene != null) {
				if (ShortcutsceneSecond != null) {
					AnarCam.instance.PlayMiniCutscene (ShortCutscene, ShortcutsceneSecond);
				} else {
					AnarCam.instance.PlayMiniCutscene (ShortCutscene, false);
				}
			}
			yield return new WaitForSeconds (0.5f);
			if (helicoAlert.Length > 0) {
				for (int i = 0; i < helicoAlert.Length; i++) {
					helicoAlert [i].Detect ();
				}
			}
		}
	}

	public Copter[] helicoAlert;
	bool HelicoAwake;
	public Transform ShortCutscene;
	public Transform ShortcutsceneSecond;

	public void SpitBomb ()
	{
		// Calls made during an opening or an arc are ignored.
		if (bombpop == 1) {
			canSpawnBomb = false;
			if (CurrentBomb != null) {
				Props c = CurrentBomb.GetComponent<Props> ();
				if (c.carried || c.thrown) {
					canSpawnBomb = false;
				} else {
					bool active = true;
					if (CurrentBomb.parent != null && CurrentBomb.parent == bombSpot) {
						active = false;
					}
					if (active) {
						ManagerGame.instance.Explosion (CurrentBomb.transform.position, 5, false, 1, Particle.manager.ExplosionSimple, null, true, 0f,false);
						Destroy (CurrentBomb.gameObject);
						CurrentBomb = null;
						canSpawnBomb = true;
					}
				}
			} else {
				canSpawnBomb = true;
			}
			// unlimitedSpawn skips both checks, so a new bomb can appear while the previous one is
			// still carried.
			if ((canSpawnBomb && BombDistributionEnabled) || unlimitedSpawn) {
				WasCarriedOnce = false;
				bombpop = -1;
				trappeanim.Play ("doorOpen");
			}
		}
	}

	Transform bombSpot;
}
