/*
 * Chained timers: while running, a checkpoint adds frame time to its text every frame. A
 * CuteCharacters entering its trigger stops it and starts nextCheckPoint, if one is set.
 */
using UnityEngine;

public class CheckPointSpeed : MonoBehaviour
{
	public TextMesh textMesh;
	
	public bool running;
	
	public CheckPointSpeed nextCheckPoint;
	
	public float time;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (running) {
			time += Time.deltaTime;
			textMesh.text = time.ToString();
		}
	}
	
	public void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<CuteCharacters>()) {
			running = false;
			if (nextCheckPoint) {
				nextCheckPoint.running = true;
			}
		}
	}
}
