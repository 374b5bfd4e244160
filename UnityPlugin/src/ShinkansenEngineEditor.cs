/*
 * In edit mode only, draws two parallel debug lines along the object's local left axis, from
 * ExitFront ahead to ExitEnd behind, the second raised by OtherRail along local up.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ShinkansenEngineEditor : MonoBehaviour {

    [Header("Set End as last Wagon")]
    public Transform[] Wagons;
    public float ExitFront;
    public float ExitEnd;
    public float OtherRail;
    
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        if (Application.isPlaying) return;


        Vector3 Dir = -transform.right;

        Debug.DrawLine(transform.position + Dir * ExitFront, transform.position - Dir * ExitEnd);
        Debug.DrawLine(transform.position + Dir * ExitFront + transform.up * OtherRail, transform.position - Dir * ExitEnd + transform.up * OtherRail);
  
	}
}
