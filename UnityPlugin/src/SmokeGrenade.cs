/*
 * Runs a smoke grenade's lifecycle: the first collision plays an impact sound and arms it. After
 * timeBeforeSmoke seconds, Smoke starts the particles and sound. After timeSmoke more seconds the
 * grenade shrinks, stops its particles and is destroyed two seconds later. While smoking, active
 * rioters entering its trigger may be put to sleep.
 */
using UnityEngine;

public class SmokeGrenade : MonoBehaviour
{
	ParticleSystem partSmoke;
	public bool smokeActivated = false;
	
	public  float timeSmoke = 4f;
	float actTimeSmoke = 0;

	bool canSmoke = false;
	public float timeBeforeSmoke = 1f;
	float actTimeBeforeSmoke = 0;

	bool smokeDone = false;

	[Range(0, 100)]
	public float chanceToMakeSleep = 70f;

	// Use this for initialization
	void Start () {
		partSmoke = GetComponentInChildren<ParticleSystem> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (canSmoke && !smokeActivated) {
			actTimeBeforeSmoke += Time.deltaTime;
			if (actTimeBeforeSmoke > timeBeforeSmoke) {
				Smoke();
			}
		}
		if (smokeActivated && !smokeDone) {
			actTimeSmoke += Time.deltaTime;
			if (actTimeSmoke >= timeSmoke) {
				iTween.ScaleTo (gameObject, Vector3.zero, 0.5f);
				Destroy (gameObject, 2f);
				partSmoke.Stop ();
				// Without this flag the shrink and the destroy would be queued again every frame.
				smokeDone = true;
			}
		}
	}

	public void SmokeReady () {
		canSmoke = true;
	}

	public void Smoke () {
		smokeActivated = true;
		partSmoke.Play ();
		Sound.Manager.SmokeGrenadeActivate.Play ();
	}

	public void OnCollisionEnter(Collision collision)
	{
		if (!smokeActivated) {
			Sound.Manager.SmokeGrenadePoc.Play ();
			SmokeReady ();
		}
	}

	void OnTriggerEnter (Collider other)
	{
		if (smokeActivated && !smokeDone && other.transform.tag == "Character") {
			CuteCharacters characters = other.GetComponent<CuteCharacters> ();
			if (characters.characterActive && characters.type == (int)CuteCharacters.Type.Rioter) {
				// The integer Random.Range returns 0 to 99, so a value of 70 lets 70 of the 100
				// results pass, giving a 70% chance.
				if (Random.Range(0, 100) < chanceToMakeSleep) {
					characters.GetComponent<SleepMode>().SleepingSmoke(true);
				}
			}
		}
	}
};
