using UnityEngine;

public class DroneDetector : MonoBehaviour {

	private CharacterDrone characterDrone; //Reference to script in parent object

	// Use this for initialization
	void Start () {
		// Set in Start, so Update and OnTriggerEnter need the parent drone present by then.
		characterDrone = GetComponentInParent<CharacterDrone>(); //Get reference to script in parent object
	}

	// Update is called once per frame
	void Update () {
		// Runs every frame, so the detector is gone in the first frame after alive turns false.
		if (characterDrone.alive == false){ //Destroy self when drone dies
			Destroy (gameObject);
		}
	}

	void OnTriggerEnter(Collider other){ //OnTrigger called when two colliders enter each others space, ONLY line that uses Physics at all in this script
		// Short-circuit order matters: the tag check runs first, so GetComponent is only called on
		// tagged characters, and type 0 restricts calls to the first kind.
		if (other.transform.tag == "Character" && other.GetComponent<CuteCharacters>().characterActive && (other.GetComponent<CuteCharacters>().type == 0)){ //Only going to trigger on active heros
			characterDrone.CallAllies (other.gameObject);
		}
	}
}
