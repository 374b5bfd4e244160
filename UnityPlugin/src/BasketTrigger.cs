/*
 * Entering either trigger marks it ready for one second. A point is scored only when the lower
 * trigger is entered while its paired upper trigger is still ready, so the ball must pass top then
 * bottom within that second.
 */
using UnityEngine;

public class BasketTrigger : MonoBehaviour
{

	int score = 0;
	public ParticleSystem parts;
	public bool rdy = false;
	public BasketTrigger otherTrigger;
	float actTimeResetRdy = 0;
	float timeResetRdy = 1f;
	public bool imTop = true;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (rdy) {
			actTimeResetRdy += Time.deltaTime;
			if (actTimeResetRdy > timeResetRdy) {
				rdy = false;
			}
		}
	}

	void OnTriggerEnter (Collider other)
	{
		rdy = true;
		actTimeResetRdy = 0;
		if (!imTop && otherTrigger.rdy) {
			Point ();
		}
	}

	void Point ()
	{
		AnarCam.instance.Shake (1f, 0.8f);
		parts.Play ();
		score++;
		AchievementsSystem.SendStat (AchievementsSystem.Achievement.BASKET, 1, false);
	}
}
