/*
 * Open stores a target and swings Pivot to 30 degrees over one second. Once fully open, every
 * NavMeshAgent found under the cage at Start is sent to the target, just once, since progress then
 * stops at 1.
 */
using UnityEngine;

public class BigCageOfFreedom : MonoBehaviour
{

	bool opened;
	float openprogress = 0;
	NavMeshAgent[] myRioters;
	Vector3 FreedomPoint;
	public Transform Pivot;

	// Use this for initialization
	void Start ()
	{
		myRioters = transform.GetComponentsInChildren<NavMeshAgent> ();
	}

	// Update is called once per frame
	void Update ()
	{
		if (opened && openprogress < 1) {
			openprogress = Mathf.Min (1, openprogress + Time.deltaTime);
			Pivot.localRotation = Quaternion.Euler (Vector3.up * 30 * openprogress);
			if (openprogress == 1) {
				for (int i = 0; i < myRioters.Length; i++) {
					myRioters [i].SetDestination (FreedomPoint);
				}	
			}
		}
	}

	public void Open (Vector3 destination)
	{
		FreedomPoint = destination;
		opened = true;
	}
}
