/*
 * Pushes the shared go-to point out of this collider's bounds, cached at Start, by snapping it to
 * the rioters' mean point.
 */
using UnityEngine;

public class GoToPointBlock : MonoBehaviour
{
	private Bounds bounds;

	private void Start()
	{
		bounds = GetComponent<Collider>().bounds;
	}

	private void LateUpdate()
	{
		Vector3 position = PlayerController.goToPoint.transform.position;

		if (bounds.Contains(position))
		{
			PlayerController.goToPoint.transform.position = PlayerController.meanPointRioters;
		}
	}
}
