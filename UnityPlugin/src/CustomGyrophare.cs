/*
 * Starts the light off: the first child's renderer is hidden, and the emission colour is saved and
 * then set to black. Activate turns it on by showing that child, restoring the saved emission and
 * playing the second child's particles.
 */
using UnityEngine;

public class CustomGyrophare : MonoBehaviour {

    Color BaseEmission;

	// Use this for initialization
	void Start () {
        transform.GetChild(0).GetComponent<Renderer>().enabled = false;
        BaseEmission = GetComponent<Renderer>().material.GetColor("_EmissionColor");
        GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.black);
	}
	
	// Update is called once per frame
	void Update () {
	}
    public void Activate()
    {
        transform.GetChild(0).GetComponent<Renderer>().enabled = true;
        GetComponent<Renderer>().material.SetColor("_EmissionColor", BaseEmission);
        transform.GetChild(1).GetComponent<ParticleSystem>().Play();
    }

}
