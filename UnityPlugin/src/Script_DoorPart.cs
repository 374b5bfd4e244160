/*
 * Breaks this door piece when a character on layer 10 hits it. It spawns particles, shakes the
 * camera, shrinks the piece over 0.5 s, plays the Floor object's sound and destroys the piece 0.6
 * s later, once the shrink is done.
 */
using UnityEngine;

public class Script_DoorPart : MonoBehaviour {
	void OnCollisionEnter(Collision OtherCollider){
		if (OtherCollider.gameObject.GetComponent<CuteCharacters>()) {
			if (OtherCollider.gameObject.layer == 10) {
				Instantiate(Resources.Load ("Prefabs/Particles/PE - LevelDestruct", typeof(GameObject)), transform.position, transform.rotation);
				
				AnarCam.instance.Shake(0.4f, 0.8f);
				iTween.ScaleTo (gameObject, new Vector3(0.1f, 0.1f, 0.1f) , 0.5f);
				GameObject.Find ("Floor").GetComponent<AudioSource>().Play ();
				Destroy (gameObject, 0.6f);
			}
		}
	}
}
