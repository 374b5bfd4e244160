/*
 * Editor tool for staging building collapses, driven by inspector booleans that act as one-shot
 * buttons and reset themselves. In edit mode, FindBuildings gathers buildings within RadiusCheck
 * along with their rigidbody transforms and poses. The PutOn flags then move those transforms
 * between the original and recorded collapse poses. In play mode, Collapse knocks the gathered
 * buildings away from this object, and Record captures the resulting poses. The rigidbodies and
 * pose lists are index-aligned.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BuildingCrasher : MonoBehaviour {

    public bool FindBuildings;
    public bool Collapse;
    public float RadiusCheck = 10;
    public bool Record;
    public bool PutOnCollapsePlace;
    public bool PutOnOriginalPlace;
    public bool AlreadyCollapsed;
    public bool Fix;

    public List<Building> crash = new List<Building>();
    public List<Transform> rigidbodies = new List<Transform>();
    public List<Vector3> originalPositions = new List<Vector3>();
    public List<Quaternion> originalRotations = new List<Quaternion>();
    public List<Vector3> collapsePositions = new List<Vector3>();
    public List<Quaternion> collapseRotations = new List<Quaternion>();

	// Use this for initialization
	void Start () {
	    // When the collapse poses were placed in the editor, the gathered buildings are marked
	    // collapsed as play starts.
	    if (Application.isPlaying && AlreadyCollapsed)
        {
            for (int i = 0; i < crash.Count; i++)
            {
                crash[i].collapsed = true;
            }
        }
	}

    // Update is called once per frame
    void Update () {
	    if (!Application.isPlaying)
        {
            if (Fix)
            {
                // Un-collapses every Building in the scene, not only the gathered ones.
                Fix = false;
                Building[] allBuilds = FindObjectsOfType<Building>();
                foreach (Building build in allBuilds)
                {
                    build.collapsed = false;
                }
            }
            if (PutOnCollapsePlace)
            {
                AlreadyCollapsed = true;
                PutOnCollapsePlace = false;
                for (int i = 0; i < rigidbodies.Count; i++)
                {
                    // Needs collapsePositions and collapseRotations to hold at least
                    // rigidbodies.Count entries, so Record must have run after the current
                    // FindBuildings.
                    rigidbodies[i].position = collapsePositions[i];
                    rigidbodies[i].rotation = collapseRotations[i];
                }
            }
            if (PutOnOriginalPlace)
            {
                AlreadyCollapsed = false;
                PutOnOriginalPlace = false;
                for (int i = 0; i < rigidbodies.Count; i++)
                {
                    rigidbodies[i].position = originalPositions[i];
                    rigidbodies[i].rotation = originalRotations[i];
                }
            }
            // Draws the check radius as a flat 36-segment circle, 10 degrees per segment.
            for (int i = 0; i < 36; i++)
            {
    
                Debug.DrawLine(this.transform.position + Quaternion.Euler(new Vector3(0, 1, 0)*i * 10)*Vector3.right * RadiusCheck, this.transform.position + Quaternion.Euler(new Vector3(0, 1, 0) * (i + 1) * 10) * Vector3.right * RadiusCheck,Color.yellow);
            }
            if (FindBuildings)
            {
                FindBuildings = false;
                crash.Clear();
                Building[] allBuilds = FindObjectsOfType<Building>();
                // All pose lists are cleared together so indices stay aligned with rigidbodies.
                rigidbodies.Clear();
                originalPositions.Clear();
                originalRotations.Clear();
                foreach (Building build in allBuilds)
                {
                    // The distance is full 3D and strictly less than the radius.
                    if (Vector3.Distance(build.transform.position, transform.position) < RadiusCheck)
                    {

                        crash.Add(build);
                        // GetComponentsInChildren also returns a rigidbody on the building's own
                        // object.
                        Rigidbody[] bodes = build.GetComponentsInChildren<Rigidbody>();
                        for (int i = 0; i < bodes.Length; i++)
                        {
                            rigidbodies.Add(bodes[i].transform);
                            originalPositions.Add(bodes[i].position);
                            originalRotations.Add(bodes[i].rotation);
                        }
                    }
                }
            }

            for (int i = 0; i < crash.Count; i++)
            {
                Debug.DrawLine(this.transform.position, crash[i].transform.position, Color.yellow);
            }
        }
        else
        {
            if (Collapse)
            {
                Collapse = false;
                Debug.Log(crash.Count);
                for (int i = 0; i < crash.Count; i++)
                {
                    // Pushes the building away from this object and tilts it toward -z. For
                    // example, a building 10 units along +x gives (1,0,0)-(0,0,1) = (1,0,-1).
                    crash[i].collapseDirection = (crash[i].transform.position - this.transform.position).normalized - Vector3.forward;
                    // The subtraction leaves a non-unit vector, so it is normalized again;
                    // (1,0,-1) becomes about (0.71,0,-0.71).
                    crash[i].collapseDirection = crash[i].collapseDirection.normalized * 1;
                    crash[i].Collapse(false, false);
                }
            }
            if (Record)
            {
                Record = false;
                // Overwrites the collapse poses with current positions, one per gathered rigidbody
                // in the same order.
                collapsePositions.Clear();
                collapseRotations.Clear();
                for (int i = 0; i < rigidbodies.Count; i++)
                {
                    collapsePositions.Add(rigidbodies[i].position);
                    collapseRotations.Add(rigidbodies[i].rotation);
                }
            }
        }
	
	}
}
