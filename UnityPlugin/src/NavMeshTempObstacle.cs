using UnityEngine;

/// <summary>
/// Removes its object about 2 seconds after it appears, giving a short-lived navmesh obstacle.
/// </summary>
public class NavMeshTempObstacle : MonoBehaviour
{
	private float actTimeDestroy;
	private float timeDestroy = 2f;
	
	// Use this for initialization
	void Start ()
	{
		Debug.Log ("navObstacle");
	}
	
	// Update is called once per frame
	void Update ()
	{
		actTimeDestroy += Time.deltaTime;
		if (actTimeDestroy > timeDestroy) {
			Destroy (gameObject);
		}
	}
}
