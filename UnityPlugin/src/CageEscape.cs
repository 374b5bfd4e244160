/*
 * Runs an escape sequence. When the first rioter touches this trigger, all but one of the active
 * rioters walk into a cage, one at a time. The last rioter waits until it reaches the helicopter,
 * then hops into the seat; the copter gives a squash bump, its blades start turning and the parent
 * Animator plays the escape. A cable is laid from the cage top to the copter at start and redrawn
 * every frame while the blades turn. The instance that filled the cage keeps the caged list, and
 * another instance reaches it through Trigger; an instance also starts geysers and the win
 * animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CageEscape : MonoBehaviour {
	/// <summary>
	/// Set on the first rioter contact, so the sequence starts only once.
	/// </summary>
	public bool RiotersSentInside;
	public Transform Cage;

	//Helico
	public Transform Copter;
	public Transform CamPointHelico;
	public Transform RioterCopterRoot;
	public AnimationCurve HelicoBumpCurve;

	/// <summary>
	/// The CageEscape whose trigger ran the entry sequence and so holds riotersInCage;
	/// TellTriggerToCapRioters forwards to it.
	/// </summary>
	public CageEscape Trigger;
	public LavaGeyser[] Geysers;
	public Transform Pales;
	public Transform Woosh;
	public SpriteRenderer WooshSprite;
	/// <summary>
	/// Set once the pilot is seated; Update spins the blades and redraws the cable only while it is
	/// true.
	/// </summary>
	private bool HelicoTurn;

	public LineRenderer MyCable;
	/// <summary>
	/// Rioters walked into the cage, kept so ClipRioters can later freeze them and reparent them to
	/// the cage.
	/// </summary>
	private List<Transform> riotersInCage = new List<Transform>();

	void Start(){
		if(MyCable){
			MyCable.SetVertexCount(20);
			// Lays 20 points from 4.5 units above the cage to 0.3 below the copter. A point lying
			// beyond cage x minus 3.5 and below the top height is lifted onto that height, so the
			// cable first runs along the ceiling.
			Vector3 topCablePos = Cage.position + Cage.up * 4.5f;
			Vector3 cablePosOnCabinCeiling = topCablePos;
			Vector3 endPos = Copter.position - Copter.up * 0.3f;
			float before = 0;
			for (int iPoint = 0; iPoint < 20; iPoint++) {
				float frac = iPoint/(20 - 1.0f);
				Vector3 point = Vector3.Lerp (topCablePos, endPos, frac);
				if (point.x > Cage.position.x - 3.5f && point.y < topCablePos.y) {
					point = new Vector3 (point.x, topCablePos.y, point.z);
					if(iPoint > 0){
						before++;
					}
					cablePosOnCabinCeiling = point;
				} else {
					// The remaining points are spread again from the last ceiling point to the
					// copter. If points 1 to 3 were lifted, before is 3, so point 4 gets (4-3)/16
					// = 1/16 and point 19 gets 16/16, landing exactly on endPos.
					frac = (iPoint - before) / (20 - 1.0f - before);
					point = Vector3.Lerp (cablePosOnCabinCeiling, endPos, frac);
				}
				MyCable.SetPosition (iPoint, point);
			}
		}
	}

	void Update(){
		if(HelicoTurn){
			Pales.Rotate(Vector3.forward, Time.deltaTime * 300);
			Woosh.Rotate(Vector3.forward, Time.deltaTime * 1200);
			// Moves the sprite colour toward opaque white by a share of the remaining gap, at a
			// rate of 2 per second.
			WooshSprite.color += (Color.white - WooshSprite.color) * Time.deltaTime * 2;

			// Recomputed each frame with the same ceiling layout as Start, because the copter
			// keeps moving while the escape plays.
			if(MyCable){
				MyCable.SetVertexCount(20);
				Vector3 topCablePos = Cage.position + Cage.up * 4.5f;
				Vector3 cablePosOnCabinCeiling = topCablePos;
				Vector3 endPos = Copter.position - Copter.up * 0.3f;
				float before = 0;
				for (int iPoint = 0; iPoint < 20; iPoint++) {
					float frac = iPoint/(20 - 1.0f);
					Vector3 point = Vector3.Lerp (topCablePos, endPos, frac);
					if (point.x > Cage.position.x - 3.5f && point.y < topCablePos.y) {
						point = new Vector3 (point.x, topCablePos.y, point.z);
						if(iPoint > 0){
							before++;
						}
						cablePosOnCabinCeiling = point;
					} else {
						frac = (iPoint - before) / (20 - 1.0f - before);
						point = Vector3.Lerp (cablePosOnCabinCeiling, endPos, frac);
					}
					MyCable.SetPosition (iPoint, point);
				}
			}
		}
	}

	public void OnTriggerEnter(Collider other){
		if(!RiotersSentInside && other.GetComponent<CuteRioter>()){
			RiotersSentInside = true;
			// Removing the collider stops any further trigger calls once the sequence has begun.
			Destroy(GetComponent<Collider>());
			StartCoroutine(SendRiotersInCage());
		}
	}

	IEnumerator SendRiotersInCage(){
		bool PlayCopter = false;
		if(PlayerController.riotersActive.Count > 0){
			// Stops with one rioter left, who becomes the pilot. Each removal shortens
			// riotersActive, so index 0 is always the next rioter, with 0.03 seconds between them.
			while(PlayerController.riotersActive.Count > 1){
				CuteRioter Rioter = PlayerController.riotersActive[0].GetComponent<CuteRioter>();
				Rioter.ThrowProps(new Vector3(0, 1), 0);
				PlayerController.riotersActive.Remove(Rioter);
				Rioter.animator.SetTrigger("pedalTrigger");
				Rioter.enabled = false;
				Rioter.transform.parent = transform;
				Rioter.navMeshAgent.SetDestination(Cage.position);
				riotersInCage.Add(Rioter.transform);
				AnarCam.instance.RiotersSavedFromLava++;
				yield return new WaitForSeconds(0.03f);
			}

			while(PlayerController.riotersActive.Count > 0){
				// Polls every frame until the remaining rioter is within 3 units of the copter.
				if(Vector3.Distance(Copter.position, PlayerController.riotersActive[0].transform.position) < 3){
					CuteCharacters Pilot = PlayerController.riotersActive[0];
					Pilot.GetComponent<CuteRioter>().ThrowProps(Pilot.transform.position + Vector3.forward, 1);
					Pilot.GetComponent<CuteRioter>().enabled = false;
					PlayerController.riotersActive.Remove(Pilot);
					Pilot.navMeshAgent.enabled = false;
					Pilot.animator.SetFloat("sitBlend", 1);
					Pilot.animator.SetBool("moving", false);
					float Sitting = 0;
					Vector3 OriginalPos = Pilot.transform.position;
					Quaternion OriginalRot = Pilot.transform.rotation;
					AnarCam.instance.PlayMiniCutscene(CamPointHelico, false);
					PlayerController.instance.CannotLoseNow = true;
					AnarCam.instance.RiotersSavedFromLava++;
					// The hop takes about 0.67 seconds at a rate of 1.5 per second, lerping toward
					// RioterCopterRoot along a sine arc that peaks 2 units up halfway.
					while(Sitting < 1){
						Sitting = Mathf.Min(1, Sitting + Time.deltaTime * 1.5f);
						Pilot.transform.position = Vector3.Lerp(OriginalPos, RioterCopterRoot.position, Sitting) + Mathf.Sin(Sitting * Mathf.PI) * Vector3.up * 2;
						Pilot.transform.rotation = Quaternion.Slerp(OriginalRot, RioterCopterRoot.rotation, Sitting);
						yield return null;
					}
					float bump = 0;
					// A bump lasting a third of a second: the curve value times 0.1 widens x and z
					// and shortens y by the same amount.
					while(bump < 1){
						bump = Mathf.Min(1, bump + Time.deltaTime * 3);
						float eval = HelicoBumpCurve.Evaluate(bump) * 0.1f;
						Copter.localScale = new Vector3(1 + eval, 1 - eval, 1 + eval);
						yield return null;
					}
					Pilot.transform.parent = Copter;
					PlayCopter = true;
					break;
				}
				yield return null;
			}
		}
		// PlayCopter is set only after a pilot has boarded, so with no active rioters nothing
		// plays. The parent must carry an Animator with a PlayEscape bool.
		if(PlayCopter){
			HelicoTurn = true;
			transform.parent.GetComponent<Animator>().SetBool("PlayEscape", true);
		}
		yield return null;
	}

	//Les deux fonctions suivantes sont liées au timing de l'anim & des objets du niveau
	public void ForceGeyser(int id){
		// Ids past the end of Geysers are ignored; a valid id starts warming that geyser and
		// shakes the camera.
		if(id < Geysers.Length){
			Geysers[id].Warming = true;
			AnarCam.instance.Shake(0.5f, 0.8f);
		}
	}

	/// <summary>
	/// riotersInCage is filled on the instance that ran the entry sequence, so the call goes to
	/// that instance.
	/// </summary>
	public void TellTriggerToCapRioters(){
		Trigger.ClipRioters();
	}

	public void ClipRioters(){
		// Each NavMeshAgent is turned off before parenting so the rioters ride with the cage
		// instead of being steered by navigation.
		for (int i = 0; i < riotersInCage.Count; i++) {
			riotersInCage[i].GetComponent<NavMeshAgent>().enabled = false;
			riotersInCage[i].SetParent(Cage);
		}
	}

	public void PlayWinAnim(){
		AnarCam.instance.PlayWinAnimation();
	}
}
