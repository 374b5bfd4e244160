/*
 * Keeps a NavMeshAgent within a distance band around the rioters' mean position. It sends the
 * agent to the middle of the band on the side it is already on. When linked to a copter, it snaps
 * itself to the nearest navmesh edge each frame. It then passes its next movement direction to the
 * copter.
 */
using UnityEngine;

public class CrowdAvoiderTest : MonoBehaviour
{
	public Vector3 PointGoTo = Vector3.zero;
	public bool Moving;
	public UnityEngine.NavMeshAgent Agent;
	
	public float MinDis; public float MaxDis;
	internal Copter MyCopter;
	float PathUpdater;
	Vector3 LastPos = Vector3.zero;
	bool ShouldPassVelocity;
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Counts down to zero and stays there.
		PathUpdater = Mathf.Max (0, PathUpdater - Time.deltaTime);
		if (PathUpdater == 0) {
		
		}
		float Dis = Vector3.Distance (PlayerController.meanPointRioters, PointGoTo);
		
		// The check uses the stored goal PointGoTo, not the agent's position. With MinDis 4 and
		// MaxDis 8, a goal outside 4–8 units is replaced by one 6 units from the crowd.
		if (Dis < MinDis || Dis > MaxDis) {
		
			Vector3 DirFlat = transform.position - PlayerController.meanPointRioters;
			DirFlat = new Vector3 (DirFlat.x, 0, DirFlat.z).normalized;
			PointGoTo = PlayerController.meanPointRioters + DirFlat * ((MinDis + MaxDis) / 2);
			
			UnityEngine.NavMeshHit hit;
			// Snaps the new goal to the navmesh within MaxDis. If nothing is found, the agent
			// keeps its old destination.
			if (UnityEngine.NavMesh.SamplePosition (PointGoTo, out hit, MaxDis, -1)) {
				Agent.SetDestination (hit.position);
			}
		}
		
		if (MyCopter != null) {
			Vector3 DirFrom = transform.position - MyCopter.transform.position;
			DirFrom = new Vector3 (DirFrom.x, 0f, DirFrom.z);
		
			// Runs on the frame after a snap: if the object has moved since then, the normalized
			// movement becomes the copter's unlock velocity.
			if (ShouldPassVelocity && transform.position != LastPos) { 
				ShouldPassVelocity = false;
				MyCopter.AddUnlockVelocity = (transform.position - LastPos).normalized;
			}
		
			UnityEngine.NavMeshHit hit;
			if (UnityEngine.NavMesh.FindClosestEdge (transform.position, out hit, -1)) {
			
				transform.position = hit.position;
				ShouldPassVelocity = true;
				LastPos = transform.position;
			}
		}
	}
	
	
	void DrawCircle (Vector3 Position, Color col, float Radius)
	{
		// Draws a debug circle from 20 chords of 18° each.
		for (int i = 0; i < 20; i++) {
			Debug.DrawLine (Position + (Quaternion.Euler (Vector3.up * i * 360 / 20) * Vector3.right) * Radius, Position + (Quaternion.Euler (Vector3.up * (i + 1) * 360 / 20) * Vector3.right) * Radius, col);
		}
	}

}
