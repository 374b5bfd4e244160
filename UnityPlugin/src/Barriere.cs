/*
 * Knocks a barrier over when a prop, character or destructible part collides with it. The contact
 * point is tested against the forward or up axis to pick a side, which can be flipped. The
 * collider and rigidbody are then removed and a coroutine tips the barrier 90 degrees about x.
 */
using UnityEngine;
using System.Collections;

public class Barriere : MonoBehaviour {
	private Vector3 startRot;
	private bool broken;
	[Header("if false, will look at up axis")]
	public bool LookAtForwardAxis = true;
	[Header("switch axis direction")]
	public bool Reversed = true;
	int sideFall = 1;
	// Use this for initialization
	void Start () {
		startRot = transform.rotation.eulerAngles;
		// The fall always starts from an x angle of -90 whatever the placed pitch; only y and z
		// are kept.
		startRot = new Vector3 (-90, startRot.y, startRot.z);
	}
	
	public void OnCollisionEnter (Collision col) {
		if (broken == false)
		{
			if (col.collider.GetComponent<Props>() || col.collider.GetComponent<CuteCharacters>() || col.collider.GetComponent<DestructibleStructPart>())
			{
				broken = true;
				Vector3 dirBreak = col.collider.GetComponent<Rigidbody>().centerOfMass;
					float dotprod = 
						Vector3.Dot(transform.forward,col.contacts[0].point-transform.position);
				if (LookAtForwardAxis)
				{
					// forward axis trigonometrical vs origin
					dotprod = 
						Vector3.Dot(transform.forward,col.contacts[0].point-transform.position);
					// A contact behind or on the plane through the pivot gives -1, and one in
					// front gives +1.
					if (dotprod <= 0)
					{
						sideFall = -1;
					}
					else
					{
						sideFall = 1;
					}
				}
				else
				{
					// up axis trigonometrical vs origin
					dotprod = 
						Vector3.Dot(transform.up,col.contacts[0].point-transform.position);
					if (dotprod <= 0)
					{
						sideFall = -1;
					}
					else
					{
						sideFall = 1;
					}
				}
				Debug.DrawLine(transform.position,transform.position + (dirBreak-transform.position).normalized*4 , Color.red,10);
				if (Reversed)
					sideFall = -sideFall;
				// With the collider disabled and the rigidbody destroyed, physics no longer moves
				// it and no further collisions arrive.
				GetComponent<Collider>().enabled = false;
				Destroy(GetComponent<Rigidbody>());
				transform.Rotate(Vector3.up*Random.Range(-5f,5f));
				StartCoroutine (Fall());
			}
		}
	}
	
	IEnumerator Fall()
	{
		// Snaps the barrier to y 0 before it tips.
		transform.position = new Vector3 (transform.position.x, 0, transform.position.z);
		float progress = 0;
		while (progress < 1) 
		{
			// Progress grows by 4 per second, so the fall takes about a quarter second, and Min
			// keeps the final angle at exactly startRot.x ± 90.
			progress = Mathf.Min(1,progress + Time.deltaTime * 4);
			transform.rotation = Quaternion.Euler(new Vector3 (startRot.x + progress*90*sideFall, startRot.y, startRot.z));
			yield return null;
		}
	}
}
