/*
 * Tracks which CuteRioter objects are inside this trigger and shows a child named "Graph" to
 * reflect actDangerState. Graph is hidden for noDanger, keeps its starting material for danger and
 * uses matLastChance for lastChance. Start builds the list, caches that starting material, then
 * applies the state once. Later state changes show only when RefreshDangerState is called.
 */
using UnityEngine;
using System.Collections.Generic;


public class DangerZone : MonoBehaviour
{
		public DangerState actDangerState;

		public enum DangerState
		{
				noDanger,
				danger,
				lastChance}
		;


		Material matDanger;
		public Material matLastChance;

		public List<CuteRioter> cuteCharactersInDanger;

		GameObject graph;

		MeshRenderer graphMeshRenderer;

		void Start ()
		{

				cuteCharactersInDanger = new List<CuteRioter> ();

				if (this.transform.FindChild ("Graph")) {
						graph = this.transform.FindChild ("Graph").gameObject;
						graphMeshRenderer = graph.GetComponent<MeshRenderer> ();	
					
						matDanger = graphMeshRenderer.material;
				}


				RefreshDangerState ();
		
		}
	
		// Update is called once per frame
		void Update ()
		{
		
		}

		public void RefreshDangerState ()
		{
				// Without a Graph child, the state has no visual effect.
				if (graph) {
						if (actDangerState == DangerState.noDanger) {
								graph.SetActive (false);
						} else {
								if (actDangerState == DangerState.danger) {
										graph.SetActive (true);
										graphMeshRenderer.material = matDanger;
								} else {
										graph.SetActive (true);
										graphMeshRenderer.material = matLastChance;
								}
						}
			
				}
		}

		void OnTriggerEnter (Collider collider)
		{
				if (collider.GetComponent<CuteRioter> ()) {
						CuteRioter nCuteRioter = collider.GetComponent<CuteRioter> ();
						// The Contains check lists a character once, however often it enters.
						if (!cuteCharactersInDanger.Contains (nCuteRioter)) {
								cuteCharactersInDanger.Add (nCuteRioter);
						}

				}


		}

		void OnTriggerExit (Collider collider)
		{
		
				if (collider.GetComponent<CuteRioter> ()) {
						CuteRioter nCuteRioter = collider.GetComponent<CuteRioter> ();
						// Remove does nothing if the character was never listed.
						cuteCharactersInDanger.Remove (nCuteRioter);
			
				}
		
		
		}
}
