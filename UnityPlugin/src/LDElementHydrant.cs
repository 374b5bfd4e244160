using UnityEngine;

/// <summary>
/// Hydrant that triggers once, on the first character to walk into it.
/// </summary>
public class LDElementHydrant : MonoBehaviour
{
	public bool activated;
	
	public GameObject waterPuddle;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnTriggerEnter (Collider collider)
	{
		if (!activated) {
			if (collider.transform.tag == "Character") {
				Activate ();
			}
		}
	}
	
	public void Activate ()
	{
		activated = true;
		
		// Bounce scale
		iTween.ScaleFrom (gameObject, iTween.Hash ("scale", new Vector3 (1.5f, 1.5f, 1.5f), "time", 1.5f, "ease", iTween.EaseType.easeOutBounce));
		
		// Play effet
		foreach (ParticleSystem particle in transform.GetComponentsInChildren<ParticleSystem>()) {
			particle.Play ();
		}
		
		// Play Sound
		GetComponent<AudioSource> ().Play ();
	}
}
