using UnityEngine;

/// <summary>
/// The editor helper draws and flattens this route while editing.
/// </summary>
[RequireComponent(typeof(PatrolModeEditor))]
public class PatrolMode : MonoBehaviour {

	public float timeIdlePatrol = 3.0f;

	[HideInInspector] public Vector3[] patrolPositions;
	[HideInInspector] public Quaternion[] patrolRotations;
	[HideInInspector] public int patrolPositionIndex;
	[HideInInspector] public float actTimeIdlePatrol;
	public float actTimeRotation;
	private bool coneEnabled = true;

	private CuteCop cuteCop;
	private Collider coneCollider;

	public float oldYRotation;
	public GameObject[] patrolGameObjectsPositions;

	// Use this for initialization
	void Start () {
	
		cuteCop = GetComponent<CuteCop>();

		// Raising the priority value makes patrolling cops yield to other agents when avoiding.
		GetComponent<NavMeshAgent>().avoidancePriority++;

		// Store all positions into arrays
		patrolPositions = new Vector3[patrolGameObjectsPositions.Length + 1];
		// Slot 0 is the spawn pose, so the route always ends back where the cop started.
		patrolPositions[0] = transform.position;
		patrolRotations = new Quaternion[patrolGameObjectsPositions.Length + 1];
		patrolRotations[0] = transform.rotation;
		int i = 1;

		// Null entries are skipped, and the arrays are trimmed to the filled slots afterwards.
		foreach(GameObject obj in patrolGameObjectsPositions)
		{
			if(obj != null)
			{
				patrolPositions[i] = obj.transform.position;
				patrolRotations[i] = obj.transform.rotation;
				i++;
			}
		}
		System.Array.Resize(ref patrolPositions, i);
		System.Array.Resize(ref patrolRotations, i);

		coneCollider = transform.FindChild("Cone").GetComponent<MeshCollider>();

		oldYRotation = transform.eulerAngles.y;

	}
	
	// Update is called once per frame
	void Update () {

		// Check flags
		if(!cuteCop.attackTarget && !cuteCop.investigating && cuteCop.alive)
		{
			// Check abs rotation
			if(Mathf.Abs(oldYRotation - transform.eulerAngles.y) > 0.5f)
			{
				// The vision cone is switched off while the cop turns by more than 0.5 degrees a
				// frame, so sweeping during a turn spots nothing.
				if(coneEnabled)
				{
					coneCollider.enabled = false;
					coneEnabled = false;
				}
			}
			else
			{
				if(!coneEnabled)
				{
					coneEnabled = true;
					coneCollider.enabled = true;
				}
			}

			oldYRotation = transform.eulerAngles.y;


			// NavMesh not free ?
			if(! cuteCop.navMeshFree)
			{
				// Close to target ?
				if(cuteCop.navMeshAgent.remainingDistance < 1.0f)
				{
					// Lookat to next
					if(actTimeRotation < 1)
					{
						actTimeRotation += Time.deltaTime * 5f;
						// The lerp factor climbs to 1 in about 0.2 s, snapping the cop onto the
						// stored rotation of its current point.
						transform.rotation = Quaternion.Lerp(transform.rotation, patrolRotations[patrolPositionIndex], actTimeRotation);
					}

					// Timer to search next target
					actTimeIdlePatrol += Time.deltaTime;
					if(actTimeIdlePatrol > timeIdlePatrol)
					{
						// Actual target ok we define the next one
						actTimeIdlePatrol = 0;

						patrolPositionIndex ++;
						if(patrolPositionIndex >= patrolPositions.Length)
						{
							// Wraps so the route loops forever.
							patrolPositionIndex = 0;
						}

						cuteCop.navMeshAgent.SetDestination(patrolPositions[patrolPositionIndex]);

						// Look at the next one
						actTimeRotation = 0f;
					
					}
				}
			}
		}
	}
}
