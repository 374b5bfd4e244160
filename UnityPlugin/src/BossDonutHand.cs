using UnityEngine;
using System.Collections;

/// <summary>
/// One hand of the donut boss. The boss starts its coroutines and picks hands by handState: each
/// coroutine sets the state at once, before its first yield, so a hand is never picked twice.
/// Idle hands wait on the ring of handsIdleHolder; Hold hands carry the arena and are the only ones
/// that can be hit, and a killed hand costs the boss one life.
/// </summary>
public class BossDonutHand : MonoBehaviour {

	public enum HandState
	{
		Idle,
		Hold,
		AttackCircle,
		AttackCrush,
		AttackSpawn,
		Killed
	}
	public HandState handState = HandState.Idle;

	[HideInInspector]
	public Animator handAnimator;
	[HideInInspector]
	public MeleeHitBox meleeHitBox;

	// The cop held during a spawn attack, until it is put down.
	[HideInInspector]
	public GameObject myCop;

	public IEnumerator attackCrush;
	public IEnumerator attackSpawn;

	public GameObject[] copsToSpawn;

	public int damages = 20;
	public float distanceSlap = 2f;
	public float distanceCrush = 4f;

	// Each move takes a new number; an older move still running stops where it is.
	int actMove;

	void Awake () {
		meleeHitBox = GetComponent<MeleeHitBox>();
		handAnimator = GetComponentInChildren<Animator>();
	}

	void Update () {
		if (handState == HandState.AttackCircle) {
			Slap(distanceSlap);
		}

		if (myCop) {
			myCop.transform.position = transform.position;
		}
	}

	/// <summary>
	/// Hurts the rioters within distance of the hand on the ground plane; a rioter still shining
	/// from a hit is spared, so a sweep hits each one once.
	/// </summary>
	void Slap (float distance) {
		for (int i = PlayerController.riotersActive.Count - 1; i >= 0; i--) {
			CuteCharacters rioter = PlayerController.riotersActive[i];
			Vector3 dir = rioter.transform.position - transform.position;
			if (new Vector3(dir.x, 0, dir.z).magnitude < distance && rioter.hitshine == 0) {
				rioter.DamagesReceived(damages, gameObject);
			}
		}
	}

	IEnumerator MoveTo (Transform parent, Vector3 endLocalPosition, Quaternion endLocalRotation, float timeMove) {
		int move = ++actMove;
		transform.parent = parent;
		Vector3 basePosition = transform.localPosition;
		Quaternion baseRotation = transform.localRotation;

		float actTimeMove = 0;
		while (actTimeMove < timeMove && move == actMove) {
			actTimeMove = Mathf.Min(timeMove, actTimeMove + Time.deltaTime);
			transform.localPosition = Vector3.Lerp(basePosition, endLocalPosition, actTimeMove / timeMove);
			transform.localRotation = Quaternion.Lerp(baseRotation, endLocalRotation, actTimeMove / timeMove);
			yield return null;
		}
	}

	public IEnumerator GoHold (Transform target) {
		handState = HandState.Hold;
		// Invulnerable while lifting; once in the sky the boss opens the holding hands to hits.
		handAnimator.SetBool("boolLiftInvulnerable", true);
		yield return StartCoroutine(MoveTo(target, Vector3.zero, Quaternion.identity, 2f));
	}

	public IEnumerator GoAttackCircle (Vector3 endLocalPosition) {
		handState = HandState.AttackCircle;
		// The hand is carried round by the spinning handsHolder and slaps in Update.
		yield return StartCoroutine(MoveTo(BossDonut.instance.handsHolder.transform, endLocalPosition, Quaternion.identity, 1f));
	}

	public IEnumerator GoAttackCrush () {
		handState = HandState.AttackCrush;

		yield return StartCoroutine(MoveTo(null, PlayerController.meanPointRioters + Vector3.up * 8f, transform.rotation, 1.5f));
		yield return new WaitForSeconds(0.5f);
		if (handState != HandState.AttackCrush)
			yield break;

		// The crush falls where the crowd is now, so it can still run away.
		Vector3 crushPosition = PlayerController.meanPointRioters;
		yield return StartCoroutine(MoveTo(null, crushPosition + Vector3.up, transform.rotation, 0.2f));
		if (handState != HandState.AttackCrush)
			yield break;

		Slap(distanceCrush);
		AnarCam.instance.Shake(0.5f, 0.8f);
		Sound.Manager.GravelImpact.Play(crushPosition);

		yield return new WaitForSeconds(1f);

		handState = HandState.Idle;
		BossDonut.instance.ResetHandsToIdle();
	}

	public IEnumerator GoAttackSpawn () {
		handState = HandState.AttackSpawn;

		handAnimator.SetBool("boolPick", true);
		myCop = Instantiate(copsToSpawn[Random.Range(0, copsToSpawn.Length)], transform.position, Quaternion.identity) as GameObject;
		CuteCop cop = myCop.GetComponent<CuteCop>();
		cop.NavMeshFree(true);
		cop.FreezeInvulnerability = true;

		// The cop is put down between minSpawnRadius and maxSpawnRadius from the crowd.
		BossDonut boss = BossDonut.instance;
		Vector3 dropPosition = PlayerController.meanPointRioters + Quaternion.Euler(0, Random.Range(0f, 360f), 0) * Vector3.forward * Random.Range(boss.minSpawnRadius, boss.maxSpawnRadius);
		yield return StartCoroutine(MoveTo(null, dropPosition + Vector3.up * 1.5f, transform.rotation, 1.5f));
		if (handState != HandState.AttackSpawn)
			yield break;

		myCop = null;
		handAnimator.SetBool("boolPick", false);
		cop.transform.position = dropPosition;
		cop.NavMeshFree(false);
		cop.FreezeInvulnerability = false;
		cop.crowdChase = true;
		cop.characterActive = true;
		PlayerController.copsActive.Add(cop);
		Particle.manager.PopCop.PlayOneShot(dropPosition);

		yield return new WaitForSeconds(0.5f);

		handState = HandState.Idle;
		boss.ResetHandsToIdle();
	}

	public IEnumerator BackToIdle (Vector3 position, Quaternion rotation) {
		// A killed hand comes back whole.
		if (handState == HandState.Killed) {
			meleeHitBox.Revive();
		}
		handState = HandState.Idle;
		yield return StartCoroutine(MoveTo(BossDonut.instance.handsIdleHolder.transform, position, rotation, 1f));
	}

	public IEnumerator FallToGroundTakeOff () {
		// The arena lands alone: the hands rise away from it and wait there as idle hands.
		handState = HandState.Idle;
		yield return StartCoroutine(MoveTo(null, transform.position + Vector3.up * 15f, transform.rotation, 1.5f));
	}

	public IEnumerator Vibrate (int timeVibrate, float timeDoVibrate, float vibrateFactor) {
		Vector3 basePosition = transform.position;
		float actTimeVibrate = 0;
		float actTimeDoVibrate = 0;
		// Every timeDoVibrate seconds the hand jumps within vibrateFactor of its place; it is put
		// back at the end.
		while (actTimeVibrate < timeVibrate) {
			actTimeVibrate += Time.deltaTime;
			actTimeDoVibrate += Time.deltaTime;
			if (actTimeDoVibrate > timeDoVibrate) {
				actTimeDoVibrate = 0;
				transform.position = basePosition + Random.insideUnitSphere * vibrateFactor;
			}
			yield return null;
		}
		transform.position = basePosition;
	}

	public void Killed () {
		handState = HandState.Killed;
		meleeHitBox.DeactivateAimable();
		BossDonut.instance.LostHand();
	}
}
