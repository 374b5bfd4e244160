/*
 * Keeps a prop's trail on while the parent rigidbody moves. Once the rigidbody slows below 0.1 or
 * is gone, the trail time shrinks from 0.25 s to zero and the object destroys itself.
 */
using UnityEngine;

public class PropTrail : MonoBehaviour {

	public TrailRenderer myTrail;
	private Rigidbody parentBody;
	private bool Moving = true;
	private float starttime = 0.25f;

	// Use this for initialization
	void Start () {
	
		myTrail.enabled = true;
		parentBody = transform.parent.GetComponent<Rigidbody>();

	}
	
	// Update is called once per frame
	void Update () {
		if (Moving)
		{
			if (parentBody == null)
			{
				Moving = false;
			}
			else
			{
				if (parentBody.velocity.magnitude < 0.1f) Moving = false;
			}
		}
		else
		{
			starttime = Mathf.Max(0, starttime - Time.deltaTime);
			myTrail.time = starttime;
			if (starttime <= 0) Destroy(gameObject);
		}
	}
}
