/*
 * Flies a reusable grenade along an arc from a launch point to a target over a set time, with a
 * danger marker at the target, then explodes there. Launch arms it and Update moves it. After
 * landing, the trail fades for half a second before Available turns true again so the grenade can
 * be relaunched.
 */
using UnityEngine;

public class Grenade : MonoBehaviour
{
	internal bool Active;

	internal bool Available = true;

	private float Life;

	private float TotalLife = 1f;

	public Transform DangerZone;

	private float dangervisible;

	public AnimationCurve GravityCurve;

	public AnimationCurve HeightCurve;

	public AnimationCurve DangerShow;

	private Vector3 startpos;

	private Vector3 gotopos;

	private Renderer dangerrenderer;

	private float startdangerscale;

	private float upcurveadd = 6f;

	private float timetrail;

	private TrailRenderer myTrail;

	private int waitfortrailfix;

    bool CrowdGrenade;

	private void Awake()
	{
		startpos = base.transform.position;
		gotopos = base.transform.position + Vector3.right * 7f - Vector3.up * 7f;
		// The marker is unparented so it stays at the target while the grenade moves.
		DangerZone.parent = null;
		dangerrenderer = DangerZone.GetComponent<Renderer>();
		startdangerscale = DangerZone.localScale.x;
		dangerrenderer.enabled = false;
		myTrail = GetComponent<TrailRenderer>();
	}

	private void Start()
	{
		myTrail.time = 0f;
		base.transform.Rotate(Vector3.right * Random.Range(0f, 360f) + Vector3.up * Random.Range(0f, 360f));
	}

	private void Update()
	{
		if (Active)
		{
			// The trail time stays 0 for two frames after Launch teleports the grenade, then
			// returns to 0.25.
			if (waitfortrailfix > 0)
			{
				waitfortrailfix--;

				if (waitfortrailfix == 0 && myTrail.time == 0f)
				{
					myTrail.time = 0.25f;
				}
			}

			// The marker grows along DangerShow over the first 1/6 s.
			dangervisible = Mathf.Min(1f, dangervisible + Time.deltaTime * 6f);
			DangerZone.localScale = startdangerscale * Vector3.one * DangerShow.Evaluate(dangervisible);
			Life = Mathf.Max(0f, Life - Time.deltaTime);

			// Position is the ground path by progress, plus a height blend by GravityCurve of the
			// remaining fraction, plus upcurveadd times HeightCurve. For example, Life 0.3 of 1.2
			// gives progress 0.75.
			base.transform.position = Vector3.Lerp(new Vector3(startpos.x, 0f, startpos.z), new Vector3(gotopos.x, 0f, gotopos.z), 1f - Life / TotalLife) + Vector3.Lerp(new Vector3(0f, startpos.y, 0f), new Vector3(0f, gotopos.y, 0f), GravityCurve.Evaluate(Life / TotalLife)) + Vector3.up * upcurveadd * HeightCurve.Evaluate(1f - Life / TotalLife);

			if (Life == 0f)
			{
				Life = TotalLife;
				dangerrenderer.enabled = false;
				Active = false;
	            // Crowd grenades pass larger values and the first active rioter, or null if no
	            // rioter is active.
	            ManagerGame.instance.Explosion(gotopos, CrowdGrenade ? 50 : 20, false, CrowdGrenade ? 1 : 0, Particle.manager.ExplosionSimple, CrowdGrenade ? (PlayerController.riotersActive.Count > 0 ? PlayerController.riotersActive[0].gameObject : null) : null, true, 0f, false);
				GetComponent<Renderer>().enabled = false;
				Sound.Manager.BuildingGravel.Play(base.transform.position);
			}
		}
		else if (timetrail > 0f)
		{
			// The trail shrinks from 0.25 s to 0 over 0.5 s; only then does Available become true.
			timetrail = Mathf.Max(0f, timetrail - Time.deltaTime * 2f);
			GetComponent<TrailRenderer>().time = 0.25f * timetrail;

			if (timetrail == 0f)
			{
				myTrail.time = 0f;
				Available = true;
			}
		}
	}

	public void Launch(Vector3 startposition, Vector3 gotoposition, float launchduration, Transform launcher, float Upwardfactor, bool Crowd)
	{
        CrowdGrenade = Crowd;
		startpos = startposition;
		gotopos = gotoposition;
		Life = launchduration;
		TotalLife = launchduration;
		upcurveadd = Upwardfactor;
		TotalLife = launchduration;
		base.transform.position = startposition;
		Active = true;
		Available = false;
		dangervisible = 0f;
		dangerrenderer.enabled = true;
		DangerZone.localScale = Vector3.zero;
		DangerZone.position = gotopos;
		DangerZone.forward = -Vector3.up;
		myTrail.time = 0f;
		waitfortrailfix = 2;
		timetrail = 1f;
		GetComponent<Renderer>().enabled = true;
	}

	/// <summary>
	/// Object.Destroy takes effect at the end of the frame, so the next line still reads this
	/// grenade's position.
	/// </summary>
	public void Explode()
	{
		Object.Destroy(base.gameObject);
		ManagerGame.instance.Explosion(base.transform.position, 10, false, 0, Particle.manager.ExplosionSimple, base.gameObject, true, 0f, false);
	}
}
