/*
 * On the first contact by a collider tagged "Character", fades the music out and the camera to
 * white over about one second. After a further half second it starts the scene transition to the
 * named level.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;



public class MansionToGardenDoor : MonoBehaviour
	{
		private bool DoorActivated;
		public AudioSource Music;
		private float OriginalVol;
		
		
		private void Start() {
			// The starting volume is stored so the fade can scale it. For example, at White 0.25
			// the music plays at 75% of this value.
			this.OriginalVol = this.Music.volume;
		}
		
		
		private void Update() {
		}
		
		
		public void OnTriggerEnter(Collider col) {
			if (col.tag == "Character" && !this.DoorActivated) {
				// The collider is disabled and DoorActivated is set, so the coroutine starts only
				// once.
				this.GetComponent<BoxCollider>().enabled = false;
				this.DoorActivated = true;
				StartCoroutine(this.TransitionToGarden());
			}
		}
		
		
		private IEnumerator TransitionToGarden() {
			float White = 0f;
			while (White < 1f) {
				White = Mathf.Min(1f, White + (Time.deltaTime));
				this.Music.volume = this.OriginalVol * (1f - White);
				AnarCam.instance.WhiteCamFade = White;
				yield return null;
			}
			yield return new WaitForSeconds(0.5f);
			FadeTransitionScript.ToUse.PlayTransition("LevelAnarlandBoss_Phase1", true);
		}
	}
