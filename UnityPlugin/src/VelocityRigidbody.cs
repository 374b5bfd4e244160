using UnityEngine;

public class VelocityRigidbody : MonoBehaviour
{
    void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Logs every frame and needs a Rigidbody on this object.
		Debug.Log("Rigidbody velocity" + GetComponent<Rigidbody>().velocity.magnitude);
	}
}
