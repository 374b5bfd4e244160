/*
 * Moves a smoke cloud around a loop of move points and puts some rioters to sleep on contact.
 * Start caches the points' world positions plus its own start position, so the loop closes back at
 * the start. In edit mode the path is only drawn.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SleepingSmoke : MonoBehaviour {
	[Range(0, 100)]
	public float chanceToMakeSleep = 70;
	public float movingSpeed = 10;
	public Transform[] movePoints;
	public float[] pointMovingSpeed;

	private float actMovingSpeed;

	List<Vector3> movePointsPosition = new List<Vector3>();
	private int actMovingPoint;
	
	private Rigidbody smokeRigid;
	private Vector3 direction;

	void Start() {
		smokeRigid = GetComponent<Rigidbody>();
		foreach (Transform point in movePoints) {
			movePointsPosition.Add(point.position);
		}
		movePointsPosition.Add(transform.position);
	}

	void Update() {
		if (Application.isPlaying) {
			direction = (movePointsPosition[actMovingPoint] - transform.position).normalized;

			actMovingSpeed = movingSpeed;
			// With movingSpeed at 0, each leg uses the pointMovingSpeed entry for its target, and
			// the last index is the leg back to the start.
			if (actMovingSpeed == 0) {
				actMovingSpeed = pointMovingSpeed[actMovingPoint];
			}

			smokeRigid.MovePosition(transform.position + direction * Time.deltaTime * actMovingSpeed);

			if (Vector3.Distance(transform.position, movePointsPosition[actMovingPoint]) < 0.25f)
			{
				actMovingPoint++;
				if (actMovingPoint >= movePointsPosition.Count)
				{
					actMovingPoint = 0;
				}

			}
		}
		else if (movePoints.Length > 0) {
			int i = 0;

			Debug.DrawLine (transform.position, movePoints[i].transform.position, Color.white);

			for (int j = 0; j < movePoints.Length; j++) {
				int p = i + 1;
				if (p < movePoints.Length) {
					Debug.DrawLine(movePoints[i].transform.position, movePoints[p].transform.position, Color.white);
					i++;
				}
			}

			Debug.DrawLine (movePoints [movePoints.Length - 1].transform.position, transform.position, Color.white);
		}
	}

	void OnTriggerEnter(Collider other) {
		if (other.transform.tag == "Character") {
			CuteCharacters rioter = other.GetComponent<CuteCharacters>();
			// Sleep happens only when the roll beats chanceToMakeSleep: at 70, only rolls 71 to 99
			// qualify, which is 29 in 100.
			if (rioter.characterActive && rioter.type == 0 && Random.Range(0, 100) > chanceToMakeSleep) {
				rioter.GetComponent<SleepMode>().SleepingSmoke(true);
			}
		}
	}
}
