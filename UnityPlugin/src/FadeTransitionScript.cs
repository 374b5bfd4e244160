/*
 * Persistent scene-change overlay. PlayTransition saves, picks colors and a random loading mask,
 * and sets mode 0; Update then raises alpha to 1, fading audio and sliding the logo in. At full
 * alpha a coroutine loads the target level asynchronously, saves again and sets mode 1, so Update
 * fades back out. Instance blocks new transitions until the fade-out ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FadeTransitionScript : MonoBehaviour
{
		public enum FadeMode { ToFull = 0 }
		internal int mode = -1;
		float alpha;
		public string leveltarget="";
		internal bool mutewhenfade = true;
		public static FadeTransitionScript Instance = null;

		public Texture LoadingCop;
		public Texture LoadingRioter;
		public AnimationCurve LogoScaleCurve;

		Material loadingmat;
		Color debugcol;

		bool loadstarted;

		public Renderer logorender;
		Transform logoshift;

		public Transform StripeQuad;
		Material MatStripes;
		float originalZStripeRot;
	
	
		public UnityEngine.Audio.AudioMixer Mixer;


		public Renderer BlackRender;

		void Awake ()
		{
				ToUse = this;
				DontDestroyOnLoad (this.gameObject);
				BlackRender = GetComponent<Renderer> ();
				BlackRender.material.renderQueue = 90000;

				// Cloning the sprite's material gives this object its own copy, so the _Alpha and
				// color changes below do not touch the shared asset.
				transform.GetChild (0).GetComponent<SpriteRenderer> ().material = Object.Instantiate (transform.GetChild (0).GetComponent<SpriteRenderer> ().material) as Material;

				loadingmat = transform.GetChild (0).GetComponent<SpriteRenderer> ().material;

				loadingmat.SetFloat ("_Alpha", 0f);

				logoshift = logorender.transform;

				MatStripes = Object.Instantiate (StripeQuad.GetComponent<Renderer> ().material) as Material;
				MatStripes.renderQueue = 90000;
				StripeQuad.GetComponent<Renderer> ().material = MatStripes;
		
				originalZStripeRot = StripeQuad.localRotation.eulerAngles.z;
		}

		public static FadeTransitionScript ToUse;

		public static void Init ()
		{
				if (ToUse == null)
						Instantiate (Resources.Load ("Prefabs/Divers/FadeTransition", typeof(GameObject)));
		}

		public void PlayTransition (string gotolevel, bool WhiteTransition = false)
		{

				// A non-null Instance means a transition is running, so repeated calls are ignored
				// until the fade-out clears it.
				if (Instance == null) {

						SaveLoad.Save ();
					
						MatStripes.SetColor ("_Color_Transition", WhiteTransition ? Color.white : Color.black);

						loadingmat.SetColor ("_Color_Ring", WhiteTransition ? Color.red : Color.white);
						loadingmat.SetColor ("_Color_OffRing", WhiteTransition ? Color.white : Color.black);
						
						BlackRender.enabled = !WhiteTransition;

						CuteRioter.pickables = new List<int> ();

						if (GameObject.Find ("MusicToDestroy"))
								mutewhenfade = true;

						leveltarget = gotolevel;

						Instance = this;

						// Integer Random.Range excludes its maximum, so the LoadingCop mask is
						// used one time in three.
						if (Random.Range (0, 3) == 0)
								transform.GetChild (0).GetComponent<SpriteRenderer> ().material.SetTexture ("_Mask", LoadingCop);
						else
								transform.GetChild (0).GetComponent<SpriteRenderer> ().material.SetTexture ("_Mask", LoadingRioter);

						if (loadingmat != null) {

								loadingmat.SetFloat ("_Alpha", 0f);
						}
			
						mode = 0;
						alpha = 0;
						loadstarted = false;
		
						// The logo starts at x -1.5. The fade-in brings it to 0 and the fade-out
						// moves it on to 1.5.
						logoshift.localPosition = new Vector3 (-1.5f, logoshift.localPosition.y, logoshift.localPosition.z);
		
						StripeQuad.localRotation = Quaternion.Euler (Vector3.forward * originalZStripeRot);
				}
				
		}

		IEnumerator DisplayLoadingScreen (string level)
		{
				

				CuteRioter.pickables.Clear ();

				AsyncOperation async = Application.LoadLevelAsync (level);

				while (!async.isDone) {

						GameObject.Find ("HudCamera").GetComponent<Camera> ().Render ();

						yield return null;
				}
		
				Mixer.SetFloat ("LowPassFilter", 22000f);


				Resources.UnloadUnusedAssets ();	
				transform.position = -Vector3.forward * 9.5f;

				// Mode 1 is set only after the load completes, so the fade-out runs in the new
				// scene.
				mode = 1;
				
				SaveLoad.Save ();


		}

		void Update ()
		{
		
				if (mode == 1) {
			
						// Alpha drops by at most 0.025 per frame. At 60 fps, deltaTime*2.5 is
						// about 0.042, so the cap stretches the fade-out over 40 frames.
						alpha = Mathf.Max (0f, alpha - Mathf.Min (0.025f, Time.deltaTime * 2.5f));
						MatStripes.SetFloat ("_Transition", Mathf.Lerp (1, -1.1f, alpha));
			
						// Cubing alpha keeps the black overlay faint until late in the fade: alpha
						// 0.5 gives a tint of 0.125.
						GetComponent<Renderer> ().material.SetColor ("_TintColor", new Color (0, 0, 0, alpha * alpha * alpha));

						loadingmat.SetFloat ("_Alpha", alpha);
						logoshift.localPosition = new Vector3 (1.5f * (1f - alpha), logoshift.localPosition.y, logoshift.localPosition.z);

						if (mutewhenfade)
								AudioListener.volume = 1 - alpha;
				
						if (alpha <= 0f) {
								Instance = null;
						}

			 
				}
		
				if (mode == 0) {

						// At 2.5 per second the fade-in reaches full alpha in about 0.4 seconds.
						// Mathf.Min holds it at exactly 1, which lets the equality checks below
						// succeed.
						alpha = Mathf.Min (1f, alpha + Time.deltaTime * 2.5f);
			

						MatStripes.SetFloat ("_Transition", Mathf.Lerp (1, -1.1f, alpha));
			
			

						if (mutewhenfade) {
								AudioListener.volume = 1 - alpha;

								if (alpha == 1)
								if (GameObject.Find ("MusicToDestroy"))
										Destroy (GameObject.Find ("MusicToDestroy"));

								// Unlike MusicToDestroy, ThemeSlotToDestroy is removed on any
								// fade-in frame while mutewhenfade is set, not only at full alpha.
								if (GameObject.Find ("ThemeSlotToDestroy"))
										DestroyImmediate (GameObject.Find ("ThemeSlotToDestroy"));
						}

						GetComponent<Renderer> ().material.SetColor ("_TintColor", new Color (0, 0, 0, alpha * alpha * alpha));

						loadingmat.SetFloat ("_Alpha", alpha * alpha * alpha);

			
						logoshift.localPosition = new Vector3 (-1.5f * (1f - alpha), logoshift.localPosition.y, logoshift.localPosition.z);


						// loadstarted makes the load start once, even though alpha stays at 1 on
						// later frames.
						if (alpha == 1 && !loadstarted) {
								StripeQuad.localRotation = Quaternion.Euler (Vector3.forward * (originalZStripeRot + 180));
								loadstarted = true;
								StartCoroutine (DisplayLoadingScreen (leveltarget));
						}
				}
		}
}
