/*
 * Keeps a rioter asleep until an awake active rioter comes within distanceCheckAwoke of it near
 * the group's mean point. It then wakes the rioter into the active list with effects and sound.
 * Sleep is set at start for rioters under a parent named "RiotersSleeping". It can also come later
 * through SleepingSmoke, which sends the rioter wandering at half speed and blocks waking for
 * timeSleepWalk seconds.
 */
using UnityEngine;
using System.Collections;

public class SleepMode : MonoBehaviour {

	public bool isSleeping = false;

	public float timeCheckAwoke = 2.0f;
	public float distanceCheckAwoke = 2.0f;
	private float actTimeCheckAwoke = 0;

	/// <summary>
	/// False only in the Tokyo intro level, where waking plays a different sound.
	/// </summary>
	bool loudawake = true;
	private CuteCharacters cuteCharacter;

	private ArrayList nonSleepers;

	private GameObject partSleep;

	public bool canBeAwakened = true;
	private float actTimeSleepWalk = 3; // different from the others, since it start off activated
	private float timeSleepWalk = 3;
	private float minRandomDistanceSleepWalk = 2.0f;
	private float maxRandomDistanceSleepWalk = 15.0f;

	internal bool EnCaged;
	private bool Active = true;

	// Use this for initialization
	void Awake () {
		if (Application.loadedLevelName == "LevelTokyoIntroLevel") loudawake = false;

		if (transform.parent && transform.parent.name == "RiotersSleeping") {
						isSleeping = true;
				} 
	if(isSleeping)
		{
			MakeSleep(true);
		}

		// In the menu scene, the character lookup is skipped and Update's wake check stays off.
		if (Application.loadedLevelName != "MenuFinal")	cuteCharacter = GetComponent<CuteCharacters>();
		else Active = false;
	}

	// Update is called once per frame
	void Update () {

		if (isSleeping && canBeAwakened && Active)
		{
			actTimeCheckAwoke += Time.fixedDeltaTime;

			// With the default 2 s, proximity is checked about every two seconds rather than every
			// frame; caged rioters skip the check.
			if(actTimeCheckAwoke > timeCheckAwoke && !EnCaged)
			{
				actTimeCheckAwoke = 0;
				bool fail = false;
				if (AnarCam.instance != null && AnarCam.instance.transform != null)
				{
					if(AnarCam.instance.GameOverDone)
						fail = true;
				}
				// Game over, or a group mean point 10 or more units away, skips the per-rioter
				// scan.
				if (Vector3.Distance(transform.position, PlayerController.meanPointRioters) < 10.0f && fail == false)
				{
					foreach(CuteRioter rioter in PlayerController.riotersActive)
					{
						// The first awake rioter within range wakes this one and ends the scan.
						if(! rioter.sleepMode.isSleeping && Vector3.Distance(rioter.transform.position, transform.position) < distanceCheckAwoke)
						{
							AwakeCharacter();
							GUIManager.instance.refreshInfos();
							break;
						}
					}
				}

			}

		}

		if(! canBeAwakened)
		{
			if(actTimeSleepWalk < timeSleepWalk)
			{
				actTimeSleepWalk += Time.deltaTime;
				// The timer counts only while below timeSleepWalk. After SleepingSmoke resets it,
				// waking is re-enabled about 3 seconds later and the timer then stops.
				if(actTimeSleepWalk > timeSleepWalk)
					canBeAwakened = true;
			}
		}
	}

	public void AwakeCharacter()
	{
		// Guarded by isSleeping, so a second call does nothing and the sleeping counter drops only
		// once.
		if(isSleeping)
		{
			GUIManager.instance.nbManifSleeping--;

			isSleeping = false;

			Destroy(partSleep);

			PlayerController.riotersActive.Add(cuteCharacter);
			cuteCharacter.characterActive = true;

			cuteCharacter.navMeshAgent.speed = cuteCharacter.baseSpeed;

			// Jump effect
			cuteCharacter.animator.SetTrigger("joyjumpTrigger");
			cuteCharacter.animator.SetBool("sleeping", false);
			
			// Particle effect
			GameObject part = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/PE - animaWaken", typeof(GameObject)));
			part.transform.parent = transform.FindChild("Particles");
			part.transform.localPosition = new Vector3(0, -0.2f, 0);
			part.GetComponent<ParticleSystem>().Play();

			if(loudawake == true)
			{
				Sound.Manager.RioterWahou.Play();
			}
			else
			{
				Sound.Manager.riotHoy.Play();
			}

			if(GetComponent<Objectif>())
				GetComponent<Objectif>().Completed();

			// Achievements counter
			PlayerController.instance.AchievementDataToSend_AwakeRioters++;

		}
	}

	public void MakeSleep(bool withParticles = true)
	{
		isSleeping = true;

		if(withParticles)
		{
			// Particle effect
			partSleep = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/PE - animalSleep", typeof(GameObject)));
			partSleep.transform.parent = transform.FindChild("Particles");
			partSleep.transform.localPosition = new Vector3(0, -0.2f, 0);
			partSleep.transform.Rotate(new Vector3(0,0,1), 180);
			if(Application.loadedLevelName != "LevelTokyoIntroLevel")
			{
				partSleep.GetComponent<ParticleSystem>().Play();
			}
			else
			{
				partSleep.GetComponent<ParticleSystem>().Stop();
			}
		}

		CuteRioter cuteCharacter = GetComponent<CuteRioter>();
		cuteCharacter.characterActive = false;
		// Props are thrown upward and canBeAwakened is reset. A caller that wants waking blocked
		// must clear it afterward, as SleepingSmoke does.
		cuteCharacter.ThrowProps(Vector3.up,3);
		canBeAwakened = true;
	}

	public void SleepingSmoke(bool RandomPos = true)
	{
		cuteCharacter.animator.SetBool("sleeping", true);
		PlayerController.riotersActive.Remove(cuteCharacter);
		actTimeSleepWalk = 0;
		MakeSleep(true);
		canBeAwakened = false;
		GetComponent<CuteRioter>().ChangeMatFloat("_EyeClose", 1);
		GetComponent<CuteRioter>().AlarmEye = -0.01f;
		if (RandomPos)
		{
			cuteCharacter.navMeshAgent.speed = cuteCharacter.baseSpeed / 2f;
			NavMeshHit hit;
			// The offset mixes a unit-circle point with separate 2–15 scales per axis; (0.5, -0.5)
			// with scales 4 and 10 moves by (2, 0, -5).
			Vector2 randomPosition = Random.insideUnitCircle;
			Vector3 targetPosition = transform.position + new Vector3(
				randomPosition.x * Random.Range(minRandomDistanceSleepWalk,maxRandomDistanceSleepWalk),
				0,
				randomPosition.y * Random.Range(minRandomDistanceSleepWalk,maxRandomDistanceSleepWalk));
		// If no NavMesh point lies within 20 units, no destination is set and only the speed
		// change applies.
		if (NavMesh.SamplePosition(targetPosition, out hit, 20.0f, NavMesh.AllAreas))
		{
					cuteCharacter.navMeshAgent.SetDestination(hit.position);
		}
		}
	}

	public void UpdateNonSleepers()
	{

	}
}
