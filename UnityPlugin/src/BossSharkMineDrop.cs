using UnityEngine;

/// <summary>
/// Added by the shark boss to a disarmed mine it drops: carries the mine from where it was let go
/// to endPosition along the two curves (animDropMine across the ground, animDropMineY in height),
/// then arms it on the ground and removes itself.
/// </summary>
public class BossSharkMineDrop : MonoBehaviour
{
	public Vector3 endPosition;
	public AnimationCurve animDropMine;
	public AnimationCurve animDropMineY;

	Vector3 startPosition;
	float actTimeDrop;
	float timeDrop = 1f;

	void Start()
	{
		startPosition = transform.position;
	}

	void Update()
	{
		// Clamped so the landing test below becomes exactly true.
		actTimeDrop = Mathf.Min(timeDrop, actTimeDrop + Time.deltaTime);
		float cur = actTimeDrop / timeDrop;

		transform.position = Vector3.LerpUnclamped(new Vector3(startPosition.x, 0f, startPosition.z), new Vector3(endPosition.x, 0f, endPosition.z), animDropMine.Evaluate(cur));
		transform.position = new Vector3(transform.position.x, Mathf.LerpUnclamped(startPosition.y, endPosition.y, animDropMineY.Evaluate(cur)), transform.position.z);

		if (actTimeDrop == timeDrop)
		{
			GetComponent<Mine>().Engage(true, false);
			Destroy(this);
		}
	}
}
