/*
 * Base behaviour for the rioter and cop characters. Awake and Start gather components and set the
 * starting state. Each frame, Update drives the "moving" animation, hands control to the
 * overridable Attack, Idle and Dead state hooks, and counts down the stun, laser, hit-shine and
 * aim timers. Hits arrive through DamagesReceived or LaserDamage, which can retaliate, rally
 * nearby allies through CallAllies and call Die once life reaches zero. Subclasses fill in the
 * empty state hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CuteCharacters : MonoBehaviour
{
	/// <summary>
	/// The code compares the int field type against literals: 1 is treated as a cop and gets the
	/// cop-only branches.
	/// </summary>
	public enum Type { Rioter = 0, cop = 1 }
	public int type;
	internal GameObject BodyObject;
	internal GameObject myhead;

	[HideInInspector]
	public GameObject graph;

	public GameObject headAnchor;

	[HideInInspector]
	public Animator animator;

	public bool alive = true;
	public int life = 100;
	public int lifeMax = 100;
	public float baseSpeed = 5f;
	public float timeAttack = 2f;
	public float TimeAttackSwitchTarget = 4f;
	public bool canAttack = true;
	public int damages = 10;
	public int damagesSupFromBehind = 45;
	public float distanceHelpOther = 10f;
	public float distanceFindEnemies = 10f;
	internal float distanceAttack = 1f;
	/// <summary>
	/// Static, so one multiplier is shared by every character; it scales incoming damage and
	/// divides the star growth.
	/// </summary>
	private static float damagesFactor = 1f;

	[HideInInspector]
	public Vector3 goToPoint;

	public GameObject attackTarget;

	public bool characterActive;

	public bool bypassStates;

	public bool bypassAttackState;

	private bool animMove;

	public bool throwResistant;

	internal float actTimeAttack;

	internal float actTimeAttackSwitchTarget;

	public bool passive;

	public bool crowdChase;

	internal List<CuteCharacters> ennemiesList;

	internal List<CuteCharacters> alliesList;

	public bool randomRotationAtStart;

	[HideInInspector]
	public Vector3 originalPosition;

	public bool smoked;

	public bool isStun;

	private float actTimeStun;

	private float timeStun = 1f;

	public bool moreDamageByExplosion;

	internal Vector3 laserRepulseVector = Vector3.zero;

	internal float timeLaserVulnerable;

	internal float hitshine;

	private GameObject skeleton;

	public ParticleSystem partStars;

	private float partStarsBaseSize;

	public ParticleSystem partSurprised;

	public NavMeshAgent navMeshAgent;

	[HideInInspector]
	public bool navMeshFree;

	internal bool canplaydeadanim = true;

	internal Vector3 poscomingfrom = Vector3.zero;

	internal AudioMultiSound audioMultiSound;

	[HideInInspector]
	public Transform myMinimapIcon;

	[HideInInspector]
	public bool frozen;

	private bool gotNavMeshAgent;

	public virtual void Awake()
	{
		if (Application.isPlaying)
		{
			SkinnedMeshRenderer[] componentsInChildren = base.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
			// Takes the first SkinnedMeshRenderer found and fails if there is none. Cloning its
			// material gives each character its own copy, so the _Hit value written in Update
			// lights up only this body.
			BodyObject = componentsInChildren[0].gameObject;
			BodyObject.GetComponent<Renderer>().material = UnityEngine.Object.Instantiate(BodyObject.GetComponent<Renderer>().material) as Material;
			audioMultiSound = GetComponent<AudioMultiSound>();
			animator = GetComponentInChildren<Animator>();
		}
	}

	private AutoAimSpec lifeSpecs;

	internal bool FreezeInvulnerability;

	public virtual void Start()
	{
		lifeSpecs = GetComponent<AutoAimSpec>();
		// gotNavMeshAgent gates the movement animation. A disabled agent still counts if a
		// SleepMode reports sleeping outside the "MenuFinal" level.
		if (navMeshAgent != null)
		{
			if (navMeshAgent.enabled)
			{
				gotNavMeshAgent = true;
			}
			else if ((bool)GetComponent<SleepMode>() && GetComponent<SleepMode>().isSleeping && Application.loadedLevelName != "MenuFinal")
			{
				gotNavMeshAgent = true;
			}
		}
		// Life is reset here, so the inspector value of life is overwritten by lifeMax.
		life = lifeMax;
		if (navMeshAgent != null)
		{
			baseSpeed = navMeshAgent.speed;
		}
		graph = base.transform.FindChild("Graph").gameObject;
		if (randomRotationAtStart)
		{
			Quaternion quaternion = UnityEngine.Random.rotation;
			// Only the y component of the random quaternion is used; the current x, z and w are
			// kept.
			base.transform.rotation = new Quaternion(base.transform.rotation.x, quaternion.y, base.transform.rotation.z, base.transform.rotation.w);
		}
	}

	public virtual void Update()
	{
		if (!alive)
		{
			DeadState();
		}
		else if (!isStun)
		{
			if (gotNavMeshAgent)
			{
				// 3 units per second is the walk threshold. animMove remembers the last value
				// sent, so SetBool is called only when it changes.
				if (navMeshAgent.velocity.magnitude > 3f)
				{
					if (!animMove)
					{
						animator.SetBool("moving", true);
						animMove = true;
					}
				}
				else if (animMove)
				{
					animator.SetBool("moving", false);
					animMove = false;
				}
			}
			// Grows without bound while alive and not stunned; nothing in this class resets it.
			actTimeAttack += Time.deltaTime;
			if (!bypassStates)
			{
				if ((bool)attackTarget && !bypassAttackState)
				{
					AttackState();
				}
				else
				{
					IdleState();
				}
			}
			if (type == 1)
			{
				// Moves the tracked point 1/50 of the remaining distance each frame. For example,
				// with the point at 0 and the position at 10, the point becomes 0.2 after one
				// frame.
				poscomingfrom += (base.transform.position - poscomingfrom) / 50f;
			}
		}
		// These countdowns run even while dead or stunned.
		if (lifeSpecs != null && lifeSpecs.timeBeforeCanAim > 0f)
		{
			lifeSpecs.timeBeforeCanAim = Mathf.Max(0f, lifeSpecs.timeBeforeCanAim - Time.deltaTime);
		}
		if (hitshine > 0f && type == 1)
		{
			// Fades by 4.5 per second, so a full shine of 1 is gone in about 0.22 s. Only cops get
			// this effect.
			hitshine = Mathf.Max(0f, hitshine - Time.deltaTime * 4.5f);
			BodyObject.GetComponent<Renderer>().sharedMaterial.SetFloat("_Hit", hitshine);
		}
		if (isStun)
		{
			// The agent is stopped again every frame until actTimeStun passes timeStun, and UnStun
			// then resumes it.
			if (navMeshAgent.enabled)
			{
				navMeshAgent.Stop();
			}
			actTimeStun += Time.deltaTime;
			if (actTimeStun > timeStun)
			{
				UnStun();
			}
		}
		if (timeLaserVulnerable > 0f)
		{
			timeLaserVulnerable = Mathf.Max(0f, timeLaserVulnerable - Time.deltaTime);
		}
	}

	public virtual void GoTo(Vector3 _goToPoint)
	{
		goToPoint = _goToPoint;
	}

	public virtual void Attack(GameObject _attackTarget)
	{
		attackTarget = _attackTarget;
	}

	public virtual void AttackState()
	{
	}

	public virtual void IdleState()
	{
	}

	public virtual void DeadState()
	{
	}

	public virtual void DamagesReceived(int nbDamages, GameObject from)
	{
		bool flag = false;
		AnarCam.instance.InFightTimer = 3f;
		// Retaliation and ally calls happen only when the source carries a CuteCharacters
		// component. A null source, as from DamagePostStun, skips both.
		if ((bool)from && (bool)from.GetComponent<CuteCharacters>())
		{
			flag = true;
			if (!passive)
			{
				Attack(from);
			}
		}
		// The cast truncates the scaled damage. For example, 10 damage with a factor of 1.5
		// becomes 15.
		nbDamages = (int)((float)nbDamages * damagesFactor);
		life -= nbDamages;
		Sound.Manager.MeleeFight.Play();
		hitshine = 1f;
		// Clamping to lifeMax keeps the star growth between 0 and 14. For example, 50 damage on
		// 100 lifeMax adds 7 to startSize, which is then capped at 8.
		float num = nbDamages;
		if (num > (float)lifeMax)
		{
			num = lifeMax;
		}
		float num2 = num / (float)lifeMax * 14f;
		GameObject one = Particle.manager.BattleStars.GetOne(false);
		one.transform.position = base.transform.position + new Vector3(0f, 1.3f, 0f);
		one.transform.parent = base.transform;
		partStars = one.GetComponent<ParticleSystem>();
		partStars.startSize += num2 / damagesFactor;
		if (partStars.startSize > 8f)
		{
			partStars.startSize = 8f;
		}
		partStars.Play();
		// Allies are rallied before Die is checked, so a killing blow still calls for help.
		if (!passive && flag)
		{
			CallAllies(from);
		}
		// Die returns early once alive is false, so further hits below zero do nothing there.
		if (life <= 0)
		{
			Die();
		}
		AnarCam.instance.Shake(0.3f, 0.8f);
		if (lifeSpecs != null)
		{
			// This fraction goes negative when life drops below zero.
			lifeSpecs.LifeLeft = (float)life / (float)lifeMax;
		}
	}

	public void LaserDamage(int nbDamages, GameObject from, Vector3 gotorepulse, bool barrier = false)
	{
		// The exact zero test works because Update clamps the timer to 0 with Max. The 0.2 s
		// window means rapid laser contacts deal damage once.
		if (timeLaserVulnerable == 0f)
		{
			Sound.Manager.LaserContact.Play(UnityEngine.Random.Range(1f, 3f), 0.4f);
			DamagesReceived(nbDamages, from);
			timeLaserVulnerable = 0.2f;
			// Only barrier contacts push the agent; any other contact clears the stored repulse
			// vector.
			if (barrier)
			{
				navMeshAgent.velocity = gotorepulse;
				laserRepulseVector = gotorepulse;
			}
			else
			{
				laserRepulseVector = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// The character counts as unavailable when inactive or freeze-invulnerable, and also when
	/// smoked unless withoutSpecialEffects is set.
	/// </summary>
	public bool IsAvailable(bool withoutSpecialEffects = false)
	{
		if (!characterActive)
		{
			return false;
		}
		if (FreezeInvulnerability)
		{
			return false;
		}
		if (!withoutSpecialEffects && smoked)
		{
			return false;
		}
		return true;
	}

	public virtual void DefineSpeed()
	{
	}

	public virtual void Die()
	{
		if (alive)
		{
			if ((bool)GetComponent<Frozen>())
			{
				GetComponent<Frozen>().UnFreeze();
			}
			if (myMinimapIcon != null)
			{
				UnityEngine.Object.Destroy(myMinimapIcon.gameObject);
				myMinimapIcon = null;
				AnarCam.instance.LoseRioter();
				GUIManager.instance.refreshInfos();
			}
			alive = false;
			characterActive = false;
			if (type == 1)
			{
				GetComponent<Collider>().enabled = false;
			}
			navMeshAgent.enabled = false;
			GetComponent<Rigidbody>().isKinematic = true;
			AnarCam.instance.Shake(0.5f, 0.8f);
			if (canplaydeadanim)
			{
				animator.SetBool("dead", true);
			}
		}
	}

	public virtual void CallAllies(GameObject target)
	{
		// The recursion spreads through chains of allies. It stops because each ally is skipped
		// once its attackTarget is set, which the base Attack does before recursing.
		if (!IsAvailable(false) || !(target != null))
		{
			return;
		}
		foreach (CuteCharacters allies in alliesList)
		{
			GameObject gameObject = allies.gameObject;
			if (!(Vector3.Distance(gameObject.transform.position, base.transform.position) < distanceHelpOther) || !allies.IsAvailable() || !(gameObject != base.gameObject) || !(allies.attackTarget == null))
			{
				continue;
			}
			CuteCop component = allies.GetComponent<CuteCop>();
			if (component != null && component.policeDetector != null)
			{
				// Cops also have their wait timer cleared and their detector effect played.
				component.actTimeWaitAttack = 0f;
				component.policeDetector.DetectEffect();
			}
			allies.Attack(target);
			allies.CallAllies(target);
		}
	}

	public virtual GameObject FindClosestEnemy()
	{
		GameObject gameObject = null;
		bool flag = false;
		// Alerted cops ignore distanceFindEnemies and pick the nearest enemy in the whole list.
		// The method returns null when no enemy qualifies.
		if (type == 1 && GetComponent<CuteCop>().alerted)
		{
			flag = true;
		}
		foreach (CuteCharacters ennemies in ennemiesList)
		{
			if (Vector3.Distance(ennemies.transform.position, base.transform.position) < distanceFindEnemies || flag)
			{
				if ((bool)gameObject)
				{
					if (Vector3.Distance(ennemies.transform.position, base.transform.position) < Vector3.Distance(gameObject.transform.position, base.transform.position))
					{
						gameObject = ennemies.gameObject;
					}
				}
				else
				{
					gameObject = ennemies.gameObject;
				}
			}
		}
		return gameObject;
	}

	public void PartScore(int score)
	{
		GameObject gameObject;
		// A score of 0 shows Critical, 100 shows Score100, and any other value shows Score150.
		if (score == 0)
		{
			gameObject = Particle.manager.Critical.GetOne(true);
		}
		else if (score == 100)
		{
			gameObject = Particle.manager.Score100.GetOne(true);
		}
		else
		{
			gameObject = Particle.manager.Score150.GetOne(true);
		}
		gameObject.transform.position = base.transform.position + new Vector3(0f, 1f, 0f);
	}

	public void ElectrifiedEffect(int damages)
	{
	}

	public virtual void StunEffect(float _timeStun, bool damagePostStun = false)
	{
		// A stun already in progress is not extended or restarted.
		if (!isStun)
		{
			isStun = true;
			timeStun = _timeStun;
			actTimeStun = 0f;
			animator.SetBool("stun", true);
			GameObject oneShot = Particle.manager.StunStars.GetOneShot(base.transform.position + new Vector3(0f, 1f + GetComponent<Collider>().bounds.max.y, 0f), true);
			// Parented so the stars follow the character.
			oneShot.transform.parent = base.transform;
			if (damagePostStun)
			{
				StartCoroutine(DamagePostStun());
			}
		}
	}

	/// <summary>
	/// Deals 25 damage with no source once just over 1 second has passed, then ends. damagesFactor
	/// still applies to it.
	/// </summary>
	private IEnumerator DamagePostStun()
	{
		bool damageDone = false;
		float actTimeDamage = 0f;
		float timeDamage = 1f;
		while (!damageDone)
		{
			actTimeDamage += Time.deltaTime;
			if (actTimeDamage > timeDamage)
			{
				DamagesReceived(25, null);
				damageDone = true;
			}
			yield return null;
		}
	}

	public virtual void UnStun()
	{
		animator.SetBool("stun", false);
		isStun = false;
		if (navMeshAgent.enabled)
		{
			navMeshAgent.Resume();
		}
	}

	public void BigHead()
	{
		myhead.transform.localScale *= 2f;
		// Makes the head scale uniform from its x component, capped at 4. For example, 1 becomes
		// 2, then 4, then stays 4.
		myhead.transform.localScale = Mathf.Min(4f, myhead.transform.localScale.x) * Vector3.one;
	}

	public void BigBody()
	{
		graph.transform.localScale *= 2f;
		// The head is halved while the body doubles.
		myhead.transform.localScale /= 2f;
	}

	/// <summary>
	/// Passing true disables the agent and sets navMeshFree; passing false reverses both.
	/// </summary>
	public void NavMeshFree(bool free = true)
	{
		if (free)
		{
			navMeshFree = true;
			navMeshAgent.enabled = false;
		}
		else
		{
			navMeshFree = false;
			navMeshAgent.enabled = true;
		}
	}

	/// <summary>
	/// Disabling the component also stops Update and all the state hooks until
	/// ActivateCuteCharacter is called.
	/// </summary>
	public virtual void DeActivateCuteCharacter()
	{
		GetComponent<Collider>().enabled = false;
		NavMeshFree();
		base.enabled = false;
	}

	public virtual void ActivateCuteCharacter()
	{
		GetComponent<Collider>().enabled = true;
		NavMeshFree(false);
		base.enabled = true;
	}
}
