/*
 * Moves a sniper's aiming marker. It settles on the ground at start and wanders randomly around
 * that spot until its trigger meets an eligible character within range. It then follows that
 * target, and every timeShot seconds it triggers the sniper's shot animation and deals
 * damagesShot. It drops the target when it dies or leaves range.
 */
using UnityEngine;

public class LaserPoint : MonoBehaviour {
	public	GameObject	sniper;
	public	Vector3		originalPosition;
	public	Vector3		positionToGo;
	public	GameObject	attackTarget;

	public	float		timeChangePosition = 2.0f;
	private float		actTimeChangePosition;
	public	float		timeAim = 2.0f;
	public	float		actTimeAim;
	public	float		range = 5.0f;

	public	int			damagesShot = 100;
	public	float		timeShot = 3.0f;
	private float		actTimeShot;

	// Use this for initialization
	void Start () {
		// Probes 5 units down from half a unit below the marker and takes the first returned hit;
		// RaycastAll results are not sorted by distance.
		RaycastHit[]	hits = Physics.RaycastAll(this.transform.position + new Vector3(0, -0.5f, 0), -Vector3.up, 5.0f);
		
		for (int x = 0; x < hits.Length; x++)
		{
			this.transform.position = hits[x].point + new Vector3(0, 0.5f, 0);
			break ;
		}
		originalPosition = this.transform.position;
		positionToGo = originalPosition;
	}
	
	// Update is called once per frame
	void Update () {
		// The trigger only works within 20 units of the rioters' mean point, so distant markers
		// never pick targets.
		if (Vector3.Distance(PlayerController.meanPointRioters, this.transform.position) < 20.0f)
			this.GetComponent<Collider>().enabled = true;
		else
			this.GetComponent<Collider>().enabled = false;
		if (!attackTarget)
		{
			actTimeChangePosition += Time.deltaTime;
			if (actTimeChangePosition > timeChangePosition)
			{
				actTimeChangePosition = 0;
				ChangePosition() ;
			}
		}
		else
		{
			positionToGo = attackTarget.transform.position;
			// Range is measured from the start spot, not from the marker.
			if (Vector3.Distance(originalPosition, attackTarget.transform.position) > range)
			{
				UnTarget() ;
				actTimeShot = 0.0f;
			}
			// The shot timer runs only while a target is held and restarts on each shot.
			actTimeShot += Time.deltaTime;
			if (actTimeShot > timeShot)
			{
				sniper.GetComponent<CharacterSniper>().animator.SetTrigger("shootTrigger");
				actTimeShot = 0.0f;
				attackTarget.GetComponent<CuteCharacters>().DamagesReceived(damagesShot,null);
				Sound.Manager.SniperShot.Play();
				if (attackTarget.GetComponent<CuteCharacters>().alive == false)
					UnTarget() ;
			}
		}
		actTimeAim += Time.deltaTime;
		if (actTimeAim > timeAim)
			actTimeAim = 0;
		// The lerp factor grows from 0 to 1 over timeAim and then restarts; at half of timeAim the
		// marker moves halfway toward positionToGo each frame.
		this.transform.position = Vector3.Lerp(this.transform.position, positionToGo, actTimeAim / timeAim);
	}

	void	ChangePosition()
	{
		// A random point within range on x and z of the start spot; the lerp restarts from 0.
		positionToGo = originalPosition + new Vector3(Random.Range(-range, range), 0, Random.Range(-range, range));
		actTimeAim = 0;
	}

	void	OnTriggerEnter(Collider other)
	{
		// Only active type 0 characters within range of the start spot are accepted, and only when
		// no target is held.
		if (!attackTarget && other.transform.tag == "Character" && other.GetComponent<CuteCharacters>().characterActive == true && other.GetComponent<CuteCharacters>().type == 0 && Vector3.Distance(originalPosition, other.transform.position) <= range)
		{
			SetTarget(other.GetComponent<Collider>().gameObject);
		}
	}

	void	SetTarget(GameObject newTarget)
	{
		attackTarget = newTarget;
	}

	void	UnTarget()
	{
		attackTarget = null;
	}
}
