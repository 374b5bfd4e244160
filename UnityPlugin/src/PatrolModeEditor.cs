/*
 * In the editor, outside play mode, pins each patrol waypoint of the sibling PatrolMode to ground
 * height. It draws the patrol as a closed loop of debug lines: from the owner to the first
 * waypoint, through each next one, and back to the owner. It also draws an arrow at each waypoint
 * showing its facing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PatrolModeEditor : MonoBehaviour {
	
	private static Color rayColor = Color.yellow;
	private static Color rayColorRotation = new Color(1f,0.5f,0f);

	private PatrolMode patrolMode;
	
	// Use this for initialization
	void Start () {
	
	}

	public void Update () {
		// Play mode is skipped, so waypoint snapping and drawing only happen while editing.
		if(! Application.isPlaying)
		{
			patrolMode = GetComponent<PatrolMode>();

			if (patrolMode != null && patrolMode.patrolGameObjectsPositions != null && patrolMode.patrolGameObjectsPositions.Length >= 1) {

				// For all goal field of the array
				for (int i = 0; i < patrolMode.patrolGameObjectsPositions.Length; i++) 
				{
					// Sets y to 0 on every call, so a waypoint dragged upward drops back to the
					// ground on the next editor update.
					if(patrolMode.patrolGameObjectsPositions[i] != null)
					{
						// No in air
						patrolMode.patrolGameObjectsPositions[i].transform.position = new Vector3(
							patrolMode.patrolGameObjectsPositions[i].transform.position.x,
							0,
							patrolMode.patrolGameObjectsPositions[i].transform.position.z
						);
					}

					// Draw a line to the next
					if(i>0)
					{
						// A null slot breaks the chain: no line is drawn into or out of it, which
						// leaves a visible gap.
						if(patrolMode.patrolGameObjectsPositions[i-1] != null && patrolMode.patrolGameObjectsPositions[i] != null)
							Debug.DrawLine (patrolMode.patrolGameObjectsPositions[i-1].transform.position, patrolMode.patrolGameObjectsPositions[i].transform.position, rayColor);
					}
					else
					{
						if(patrolMode.patrolGameObjectsPositions[0] != null)
							Debug.DrawLine (patrolMode.transform.position, patrolMode.patrolGameObjectsPositions[0].transform.position, rayColor);
					}

					// Draw arrows
					GameObject goalPosition = patrolMode.patrolGameObjectsPositions[i];
					if(goalPosition != null)
					{
						// Each arrow is a triangle 0.5 units above the waypoint. Its two sides run
						// from corners 0.5 left and right and 0.3 behind to a tip 0.8 ahead, and
						// the third line closes its back edge.
						Debug.DrawLine(goalPosition.transform.right * 0.5f + goalPosition.transform.position + new Vector3(0,0.5f,0) + goalPosition.transform.forward * -0.3f , goalPosition.transform.position  +goalPosition.transform.forward * 0.8f + new Vector3(0,0.5f,0), rayColorRotation);
						Debug.DrawLine(goalPosition.transform.right * -0.5f + goalPosition.transform.position + new Vector3(0,0.5f,0) + goalPosition.transform.forward * -0.3f, goalPosition.transform.position + goalPosition.transform.forward * 0.8f + new Vector3(0,0.5f,0), rayColorRotation);
						Debug.DrawLine(goalPosition.transform.right * -0.5f + goalPosition.transform.position + new Vector3(0,0.5f,0) + goalPosition.transform.forward * -0.3f, goalPosition.transform.right * 0.5f + goalPosition.transform.position + new Vector3(0,0.5f,0) + goalPosition.transform.forward * -0.3f, new Color(1,0.7f,0));
					}

				}

				// Draw a line to the next
				if(patrolMode.patrolGameObjectsPositions[patrolMode.patrolGameObjectsPositions.Length-1] != null)
						Debug.DrawLine (patrolMode.patrolGameObjectsPositions[patrolMode.patrolGameObjectsPositions.Length-1].transform.position, patrolMode.transform.position, rayColor);
			}
		}
	}
}
