/*
 * Controls a boss pillar or aquarium that falls into place, spins, fires shockwaves and can be
 * destroyed. PillarFall starts a timed lerp from the current position to a target; a normal pillar
 * rejects hits until that lerp ends, and afterwards Update spins it while it is not destroyed.
 * DestroyPillar either throws a normal pillar away from the impact point or, for an aquarium,
 * calls BreakAquarium, which moves the glass through three damage stages and notifies SharkBoss
 * 1.5 seconds later.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[Serializable]
public class WaveRotations
{
    public float speed;
    public List<float> rotations;

}

public class BossSharkPillar : MonoBehaviour
{
	public bool canBeDestroyed = true;
	public bool destroyed = true;
	public bool pillarActive;
	public bool isAquarium;

	[HideInInspector]
	public float actTimeBeforeShoot;
	public WaveRotations waveRotations;

	public float rotationSpeed = 3f;

	public float timeBeforeShoot = 1f;
	public int nbShoot = 1;

	public GameObject prefabShockwave;

	public ParticleSystem partDestroy;

	Vector3 pillarFallStart;
	public Vector3 pillarFallEnd;
	private float timeFall = 0.5f;
	private float actTimeFall;
	private float timeDelayFall = 0.5f;
	private float actTimeDelayFall;

	bool mustBeDestroyed;
	float timeMustBeDestroyed = 1.5f;
	float actTimeMustBeDestroyed;
	bool reallyBroken = true;

	[HideInInspector]
	public int glassState;
	public GameObject vitre;
	public GameObject vitreBroken;
	Material matGlass;

	public ParticleSystem partBubblesAquarium;

	public Quaternion baseRotation;

	float actTimeEject;
	float timeEject = 3f;
	public AnimationCurve animEject;
	float distanceEject = 100f;
	Vector3 baseEject;
	Vector3 endEject;

	public GameObject sandCratere;
	public ParticleSystem[] particlesDestroyedAtEnd;

	public Gradient gradDamageGlasse;

	void Start()
	{
		partDestroy.transform.parent = null;
		pillarFallStart = transform.position;
		pillarFallEnd = transform.position;

		if (isAquarium)
        {
			matGlass = vitre.GetComponent<MeshRenderer>().material;
		}
	}

	void Update()
	{
		if(mustBeDestroyed)
        {
			actTimeMustBeDestroyed += Time.deltaTime;

			if (actTimeMustBeDestroyed > timeMustBeDestroyed)
			{
				actTimeMustBeDestroyed = 0f;
				SharkBoss.instance.AquariumBroken(reallyBroken);
				mustBeDestroyed = false;
			}
		}

		// The fall has two phases: a wait of timeDelayFall seconds, then a position lerp over
		// timeFall. For example, with 0.5 and 0.5, the pillar is halfway down 0.75 s after
		// PillarFall. Spinning runs only after both timers finish.
		if (actTimeDelayFall < timeDelayFall || actTimeFall < timeFall)
        {
			actTimeDelayFall += Time.deltaTime;

			if(actTimeDelayFall > timeDelayFall)
            {
				actTimeFall += Time.deltaTime;

				transform.position = Vector3.Lerp(pillarFallStart, pillarFallEnd, actTimeFall / timeFall);

				if(actTimeFall >= timeFall)
                {
					canBeDestroyed = true;
				}

			}

        }
		else if(!destroyed)
        {
			if(rotationSpeed != 0f)
			transform.Rotate(new Vector3(0, rotationSpeed * Time.deltaTime, 0));
		}

		// Ejection runs while destroyed and the eject timer is under timeEject, and animEject
		// shapes progress along the line from baseEject to endEject.
		if(destroyed && actTimeEject < timeEject)
        {
			actTimeEject += Time.deltaTime;

			transform.position = Vector3.Lerp(baseEject, endEject, animEject.Evaluate(actTimeEject / timeEject));
			if(isAquarium)
            {
				transform.rotation = Quaternion.Lerp(baseRotation, Quaternion.Euler(new Vector3(-13.6f, -114.4f, 28.9f)), animEject.Evaluate(actTimeEject / timeEject));
            }

        }
	}

	public void Shoot()
	{
		for (int i = 0; i < nbShoot; i++)
		{
			// Each shot's yaw is the pillar's yaw plus 90 plus its offset; a pillar at 30 with an
			// offset of 45 gives 165. rotations needs at least nbShoot entries.
			GameObject newShockwave = Instantiate(prefabShockwave, transform.position, Quaternion.Euler(new Vector3(90, transform.eulerAngles.y + 90 + waveRotations.rotations[i], 0))) as GameObject;
			BossSharkChocwave bsw = newShockwave.GetComponent<BossSharkChocwave>();

			bsw.speed = waveRotations.speed;
		}
	}

	public void RestorePillar()
	{
		destroyed = false;
		canBeDestroyed = false;
	}

	/// <summary>
	/// A normal pillar accepts a hit only when it is active, not destroyed, fully fallen and
	/// flagged destroyable. It then moves distanceEject units along the direction from the impact
	/// to the pillar.
	/// </summary>
	public void DestroyPillar(Vector3 positionImpact)
	{
		if (!isAquarium)
		{
			if (pillarActive && !destroyed && actTimeDelayFall >= timeDelayFall && actTimeFall >= timeFall && canBeDestroyed)
			{
				destroyed = true;
				pillarActive = false;

				partDestroy.transform.position = transform.position;
				partDestroy.Play();

				SharkBoss.instance.PillarDestroyed();

				AnarCam.instance.Shake(1f, 0.8f);

				Sound.Manager.Metal_Poc.Play();


				actTimeEject = 0f;
				baseEject = transform.position;
				Vector3 eject = (transform.position - positionImpact).normalized;
				endEject = transform.position + eject * distanceEject;

				mustBeDestroyed = false;

			}
		}
        else
        {
			if(canBeDestroyed)
            {
				BreakAquarium(true);
			}
			
		}
	}

	/// <summary>
	/// Each real break raises glassState. States 1 and 2 change the glass material stage. State 3
	/// swaps in the broken mesh, moves the aquarium to a spot on the sand and triggers slow motion.
	/// With false, only the shared tail below runs.
	/// </summary>
	public void BreakAquarium(bool _reallyBroken = true)
	{
		reallyBroken = _reallyBroken;

		if(reallyBroken)
        {
			StartCoroutine(GlassDamageTint());

			GetComponent<AudioSource>().Play();

			foreach (GameObject go in SharkBoss.instance.steps[SharkBoss.instance.actStep].objectsActivatedOnDamage)
			{
				go.SetActive(true);
			}

			glassState += 1;

			if (glassState == 1)
			{
				matGlass.SetFloat("_step1", 0.5f);
			}
			else if (glassState == 2)
			{
				matGlass.SetFloat("_step1", 0f);
				matGlass.SetFloat("_step2", 0.5f);
			}
			else if (glassState == 3)
			{



				foreach (ParticleSystem ps in particlesDestroyedAtEnd)
				{
					ps.Stop();
				}



				matGlass.SetFloat("_step1", 0f);
				matGlass.SetFloat("_step2", 0f);
				matGlass.SetFloat("_step3", 0.5f);
				vitre.SetActive(false);
				vitreBroken.SetActive(true);
				partBubblesAquarium.Stop();
				Destroy(partBubblesAquarium.gameObject);

				SharkBoss.instance.MoveTo(new Vector3(SharkBoss.instance.centerOfIsland.transform.position.x, 0f, SharkBoss.instance.centerOfIsland.transform.position.z));

				SharkBoss.instance.partSwim.Stop();

				Particle.manager.ExplosionHeavy.PlayOneShot(transform.position);
				Sound.Manager.ExplosionHeavy.Play();

				Vector3 parttPos = transform.position + SharkBoss.instance.transform.forward * -7;
				parttPos = new Vector3(parttPos.x, -2.18f, parttPos.z);


				actTimeEject = 0f;
				timeEject = 1f;
				baseEject = transform.position;
				Vector3 randDir = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
				endEject = new Vector3(transform.position.x, 0f, transform.position.z) + randDir * 3f;
				endEject = new Vector3(endEject.x, -2.18f, endEject.z);

				sandCratere.SetActive(true);
				sandCratere.transform.position = new Vector3(endEject.x, -0.4f, endEject.z);

				actTimeDelayFall = timeDelayFall;
				actTimeFall = timeFall;

				destroyed = true;

				baseRotation = transform.rotation;

				Particle.manager.ExplosionHeavy.PlayOneShot(parttPos);
				Sound.Manager.ExplosionHeavy.Play();

				ManagerGame.instance.SlowMotion(5);

			}

			Sound.Manager.HeavyGlassBreak.Play();

		}


		// Every call, real or not, makes Update call SharkBoss.AquariumBroken 1.5 seconds later.
		// It also clears canBeDestroyed, so further hits are ignored until a completed fall sets
		// it again.
		mustBeDestroyed = true;
		actTimeMustBeDestroyed = 0f;

		AnarCam.instance.Shake(1f, 0.8f);


		canBeDestroyed = false;


		SharkBoss.instance.basePillar.baseActive = false;

		

		SharkBoss.instance.animationCouvercle.Play("animCouvercleOpenB");

		SharkBoss.instance.TurnInAquarium();
    }
    

	/// <summary>
	/// If a previous fall is still running, the gap between its target height and the current
	/// height is added to the new target. For example, an old end y of 0 with a current y of 4
	/// gives -4, so the pillar keeps its remaining drop.
	/// </summary>
	public void PillarFall(float _timeDelayFall, float _timeFall, Vector3 _pillarFallEnd)
    {
		canBeDestroyed = false;

		timeDelayFall = _timeDelayFall;
		timeFall = _timeFall;

		var changeHeight = 0f;
		if (actTimeFall < timeFall)
		{
			changeHeight = pillarFallEnd.y - transform.position.y;
		}

		pillarFallEnd = _pillarFallEnd + new Vector3(0f, changeHeight, 0f);

		pillarFallStart = transform.position;

		actTimeDelayFall = 0f;
		actTimeFall = 0f;
	}

	/// <summary>
	/// Marks both fall timers complete and stops spinning; the pillar stays where it is instead of
	/// snapping to pillarFallEnd.
	/// </summary>
	public void StopFalling()
    {
		actTimeFall = timeFall;
		actTimeDelayFall = timeDelayFall;
		rotationSpeed = 0;
	}

	/// <summary>
	/// Sweeps the glass tint through gradDamageGlasse over half a second, one step per frame.
	/// </summary>
	IEnumerator GlassDamageTint()
    {
		float actTimeAnim = 0f;
		float timeAnim = 0.5f;

		while(actTimeAnim < timeAnim)
        {
			actTimeAnim += Time.deltaTime;

			matGlass.SetColor("_tint", gradDamageGlasse.Evaluate(actTimeAnim / timeAnim));


			yield return null;
        }
        
    }

}
