using UnityEngine;

/// <summary>
/// Keeps a tutorial element at zero scale until the player meets its conditions, then grows it
/// along a curve. Once it is fully grown, an optional input hint is put back in place.
/// </summary>
public class TutoAppear : MonoBehaviour
{
	private bool appear;

	public int nbRioters = 10;

	public int nbAmmo;

	public AnimationCurve appearCurve;

	public float timeAppear = 1.5f;

	private float actTimeAppear;

	private Vector3 finalSize;

	private bool cuteScenePlayed;

	public Transform cuteScenePoint;

	public float timeDelayCutescene = 1.5f;

	private float actTimeDelayCutescene;

	public Props propsMustBeHeld;

	public CuteCop copMustBeKilled;

	public Transform InputShow;

	private Vector3 OriginalInputShowPos;

	private void Start()
	{
		finalSize = base.transform.localScale;
		base.transform.localScale = Vector3.zero;
		if (InputShow != null)
		{
			OriginalInputShowPos = InputShow.position;
			// Parks the input hint 10 units below its place until the grow-in ends.
			InputShow.position -= Vector3.up * 10f;
		}
	}

	private void Update()
	{
		if (appear)
		{
			if (actTimeAppear < timeAppear)
			{
				actTimeAppear += Time.deltaTime;
				float num = appearCurve.Evaluate(actTimeAppear / timeAppear);
				base.transform.localScale = new Vector3(num * finalSize.x, num * finalSize.y, num * finalSize.z);
				if (actTimeAppear >= timeAppear && InputShow != null)
				{
					InputShow.position = OriginalInputShowPos;
				}
			}
			// The cutscene delay is counted from the moment the element starts to appear,
			// alongside the growth, and plays only once.
			if ((bool)cuteScenePoint && !cuteScenePlayed)
			{
				actTimeDelayCutescene += Time.deltaTime;
				if (actTimeDelayCutescene > timeDelayCutescene)
				{
					AnarCam.instance.PlayMiniCutscene(cuteScenePoint, false);
					cuteScenePlayed = true;
				}
			}
		}
		else
		{
			// Both counts must reach their thresholds before any other condition is checked.
			if (PlayerController.nbActiveRioters < nbRioters || PlayerController.instance.ammoleft < nbAmmo)
			{
				return;
			}
			// With neither requirement set, the thresholds are enough; when both are set, a
			// carried prop or a dead cop alone is enough.
			if (!(bool)propsMustBeHeld && !(bool)copMustBeKilled)
			{
				appear = true;
			}
			else if ((bool)propsMustBeHeld && propsMustBeHeld.carried)
			{
				appear = true;
			}
			else if ((bool)copMustBeKilled && !copMustBeKilled.alive)
			{
				appear = true;
			}
		}
	}
}
