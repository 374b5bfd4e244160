using UnityEngine;

public class Crane : MonoBehaviour {

    SpringJoint hookJoint;

	/// <summary>
	/// Takes the first SpringJoint among the children; DetachHook fails if none exists.
	/// </summary>
	void Start () 
    {
        hookJoint = GetComponentInChildren<SpringJoint>();
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public void DetachHook()
    {
        // Clearing the connected body lets the hung load fall free.
        hookJoint.connectedBody = null;
    }
}
