/*
 * Break hides the Graph child, turns off the collider and navmesh obstacle so the object no longer
 * blocks movement or navigation, and drops it from the player's auto-aim. It relies on the
 * references cached in Start.
 */
using UnityEngine;

public class BreakableObstacle : MonoBehaviour
{

	public bool broken = false;

	private Collider obstacleCollider;
	private NavMeshObstacle obstacleNavmesh;
	private GameObject graph;

	// Use this for initialization
	void Start ()
	{
		obstacleCollider = GetComponent<Collider> ();
		obstacleNavmesh = GetComponent<NavMeshObstacle> ();

		graph = transform.Find ("Graph").gameObject;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Break ()
	{
		broken = true;
		obstacleCollider.enabled = false;
		obstacleNavmesh.enabled = false;
		graph.SetActive (false);
		PlayerController.instance.RemoveAutoAimable (gameObject);
	}
}
