/*
 * Pushes its Rigidbody up by forceFloat every physics step; the lift it gives depends on the
 * body's mass.
 */
using UnityEngine;

public class ForceFloat : MonoBehaviour
{
	private Rigidbody objectRigidbody;

	public float forceFloat = 5f;

	private void Start()
	{
		this.objectRigidbody = base.GetComponent<Rigidbody>();
	}

	private void FixedUpdate()
	{
		this.objectRigidbody.AddForce(new Vector3(0f, 1f, 0f) * this.forceFloat, ForceMode.Force);
	}
}
