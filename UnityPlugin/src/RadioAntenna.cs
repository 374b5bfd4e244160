/*
 * Runs a breakable antenna. Collapse knocks the generator body loose under physics, stops the
 * radio particles, adds looping electricity effects, plays a sound and completes the attached
 * objective. For a sand castle it swaps child renderers and tips the top over instead. Update
 * keeps the cable lines between their endpoints and scrolls the screen once Captured is set.
 * Repair undoes a collapse and puts the antenna back in the switched-off state that Start builds
 * when TurnedOff, and Activate switches it on. Start must run first, since it makes the screen
 * material copy and collects the switch and triggers.
 */
using UnityEngine;
using System.Collections;

public class RadioAntenna : MonoBehaviour {

	[HideInInspector] public LineRenderer[] electricCables; //sert seulement a ajuster la position des cables si /!\ la radio se deplace
	[HideInInspector] public Transform electricBase;
	[HideInInspector] public Transform electricTarget;


	[HideInInspector] public Renderer Screen;
	[HideInInspector] public bool collapsed; //Set from GenManager
	[HideInInspector] public ParticleSystem[] RadioParticles;
	[HideInInspector] public Transform generator;
	Transform partelec;
	Objectif objectif;
	[HideInInspector] public bool ImATeslaTowerTrap; //Set from GenManager
	public bool TurnedOff;
	CopSwitch myswitch;
	/// <summary>
	/// Length in seconds of the screen scroll played after capture.
	/// </summary>
	float timeCapturedAnim = 2.4f;
	Material ScreenMat;
	[HideInInspector] public bool Captured;
	/// <summary>
	/// Seconds of that scroll played so far; Repair resets it to 0 so the scroll can play again.
	/// </summary>
	float actTimeCapturedAnim;
	[HideInInspector] public AnimationCurve animTopScreen; //set by GenManager
	BuildingTrigger[] triggers;

	internal ElectricAntenna myElecAntenna;

	//RepairParameters
	Vector2 OffsetOriginalTex;
	/// <summary>
	/// Full obstacle size, kept so Repair can grow the width back from zero.
	/// </summary>
	Vector3 OriginalObstacleSize;
	NavMeshObstacle MyObstacle;

	public bool MonkeySandCastle;


	void Start () {
		MyObstacle = GetComponent<NavMeshObstacle>();
		if(MyObstacle!=null)
			OriginalObstacleSize = MyObstacle.size;

		if(Screen!=null){
			// Works on its own copy of the material, so tint and offset changes here stay on this
			// screen.
			ScreenMat = (Material)Instantiate(Screen.material);
			Screen.material = ScreenMat;
		}
		objectif = GetComponent<Objectif>();
		myswitch = GetComponentInChildren<CopSwitch>();
		triggers = GetComponentsInChildren<BuildingTrigger>();


		if(TurnedOff){
			// Saves the starting texture offset so Repair can restore it after the capture scroll
			// moves it.
			OffsetOriginalTex = ScreenMat.GetTextureOffset("_MainTex");
			ScreenMat.SetColor("_TintColor",Color.black);
			myswitch.TurnedOn = false;
			for(int I = 0; I < triggers.Length;I++){
				triggers[I].enabled =false;
				triggers[I].GetComponent<Renderer>().enabled = false;
			}
			// When the switch's first linked device is an ElectricAntenna, it cannot be captured
			// while this antenna is off.
			if( myswitch.Devices[0].LinkedDevice.GetComponent<ElectricAntenna>() ){
				myswitch.Devices[0].LinkedDevice.GetComponent<ElectricAntenna>().CanBeCaptured =false;
			}
		}
	}

	//appelé par Generateur
	public void Collapse(Vector3 direction){
		// Makes further calls do nothing until Repair or Activate clears collapsed.
		if (!collapsed) {
			if (MonkeySandCastle) {
				collapsed = true;
				AchievementsSystem.SendStat(AchievementsSystem.Achievement.BREAK_SANDCASTLE);
				StartCoroutine (CollapseSandCastle());
			} else {
				if (myElecAntenna != null) {
					myElecAntenna.BreakAndloseTesla ();
				}
				if (myswitch != null) {
					myswitch.TurnedOn = false;
				}
				collapsed = true;
				foreach (ParticleSystem part in RadioParticles) {
					if (part == null)
						continue;
					part.Stop ();
				}
				generator.GetComponent<Rigidbody> ().isKinematic = false;
				generator.GetComponent<Rigidbody> ().useGravity = true;
				// The force is lifted and scaled: for direction (1,0,0) it becomes (40,80,0).
				generator.GetComponent<Rigidbody> ().AddForce ((direction + Vector3.up * 2f) * 40f);
				// Spins about the x axis in proportion to the sideways part of direction, e.g. 100
				// for direction (1,0,0).
				generator.GetComponent<Rigidbody> ().AddTorque (Vector3.right * 100f * Vector3.Dot (direction, Vector3.right));
				if (!ImATeslaTowerTrap) {
					// Two pooled effects: one just above the base pointing down, one at a local
					// point on the antenna. Toggling active restarts each one, and parenting makes
					// them follow this object.
					partelec = Particle.manager.Electricity.GetOne (false).transform;
					partelec.position = transform.position + Vector3.up * 0.3f + Vector3.forward * 0.1f;
					partelec.gameObject.SetActive (false);
					partelec.gameObject.SetActive (true);
					partelec.GetComponent<ParticleSystem> ().loop = true;
					partelec.GetComponent<ParticleSystem> ().Play ();
					partelec.forward = Vector3.down;
					partelec.parent = transform;
					partelec = Particle.manager.Electricity.GetOne (false).transform;
					partelec.position = transform.TransformPoint (new Vector3 (0.6f, 2.15f, 4.3f));
					partelec.gameObject.SetActive (false);
					partelec.gameObject.SetActive (true);
					partelec.GetComponent<ParticleSystem> ().loop = true;
					partelec.GetComponent<ParticleSystem> ().Play ();
					partelec.parent = transform;
				}
				Sound.Manager.AntennaShutDown.Play ();
				if (objectif) {
					StartCoroutine (CompleteObjectifRoutine ());
				}

				// Only antennas with both cable endpoints become Captured; their obstacle is
				// disabled and flattened to zero width.
				if (electricBase != null && electricTarget != null) {
					if (MyObstacle != null) {
						MyObstacle.enabled = false;
						MyObstacle.size = new Vector3 (0f, MyObstacle.size.y, MyObstacle.size.z);
					}
					Captured = true;
				}
			}
		}
	}

	IEnumerator CompleteObjectifRoutine() {
		// When PlayCamPointIfLast returns true, waits one second before completing the objective.
		if (objectif.PlayCamPointIfLast())
			yield return new WaitForSeconds(1f);
		objectif.Completed();
	}


	public void Update () {
		if (electricBase != null && electricTarget != null) {
			for (int I=0; I < electricCables.Length;I++) {
				// Each cable is shifted 0.2 units further along right than the one before, so
				// cable 2 sits 0.4 units off.
				electricCables[I].SetPosition(0, electricBase.position + electricBase.right * I * 0.2f);
				electricCables[I].SetPosition(1, electricTarget.position + electricTarget.right * I * 0.2f);
			}
		}
		if (Captured) {
			if (actTimeCapturedAnim < timeCapturedAnim) {
				actTimeCapturedAnim += Time.deltaTime;
				// The offset goes from 5.5*(1-curve(0)) at the start to 5.5*(1-curve(1)) at the
				// end; a curve value of 1 gives offset 0.
				float movetop = 5.5f *(1-animTopScreen.Evaluate(actTimeCapturedAnim / timeCapturedAnim));
				ScreenMat.SetTextureOffset("_MainTex",new Vector2(0,movetop));
			}
		}



	}
	public void Activate(CopSwitch bouton){
		// Grey tint marks the screen as on; the triggers are enabled again, and the linked
		// ElectricAntenna can be captured and is lit.
		ScreenMat.SetColor("_TintColor",new Color(0.5f,0.5f,0.5f,1));
		TurnedOff = false;
		collapsed = false;
		bouton.TurnedOn = true;
		collapsed = false;
		for(int I = 0; I < triggers.Length;I++){
			triggers[I].enabled = true;
		}
		if( myswitch.Devices[0].LinkedDevice.GetComponent<ElectricAntenna>() ){
			myswitch.Devices[0].LinkedDevice.GetComponent<ElectricAntenna>().CanBeCaptured =true;
			myswitch.Devices[0].LinkedDevice.GetComponent<ElectricAntenna>().EnableTriggers();
			myswitch.Devices[0].LinkedDevice.GetComponent<Device>().Lit = true;
		}
	}

	public void Repair(){
		StartCoroutine (RepairRoutine ());
	}

	IEnumerator RepairRoutine(){
		float getbackhere = 0;
		if (MyObstacle != null)
			MyObstacle.enabled = true;
		while (getbackhere < 1) {
			// Progress rises by three times deltaTime, so at 60 fps it climbs about 0.05 a frame
			// and reaches 1 after about 20 frames.
			getbackhere = Mathf.Min(1,getbackhere + Time.deltaTime * 3f);
			if (MyObstacle != null)
				MyObstacle.size =new Vector3(OriginalObstacleSize.x * getbackhere,MyObstacle.size.y,MyObstacle.size.z);
			// Lerping from the current pose with a rising factor eases in and lands exactly on
			// zero when the factor reaches 1.
			generator.localPosition = Vector3.Lerp(generator.localPosition,Vector3.zero ,getbackhere);
			generator.localRotation = Quaternion.Slerp (generator.localRotation, Quaternion.identity, getbackhere);
			// Runs once, on the last step, to put the body back under script control and restore
			// the off state.
			if (getbackhere == 1) {
				Rigidbody bod = generator.GetComponent<Rigidbody>();
				bod.isKinematic = true;
				bod.useGravity = false;
				if (myswitch != null) {
					myswitch.TurnedOn = true;
				}
				collapsed = false;
				TurnedOff = true;
				Captured = false;
				actTimeCapturedAnim = 0;
				if(TurnedOff){
					// Restores the offset saved in Start and undoes the capture scroll.
					ScreenMat.SetTextureOffset("_MainTex",OffsetOriginalTex);
					ScreenMat.SetColor("_TintColor",Color.black);
					myswitch.TurnedOn = false;
					for(int I = 0; I < triggers.Length;I++){
						triggers[I].enabled =false;
						triggers[I].GetComponent<Renderer>().enabled = false;
					}
					if( myswitch.Devices[0].LinkedDevice.GetComponent<ElectricAntenna>() ){
						myswitch.Devices[0].LinkedDevice.GetComponent<ElectricAntenna>().CanBeCaptured =false;
					}
				}
			}
			yield return null;
		}
		collapsed = false;
		yield return null;
	}


	IEnumerator CollapseSandCastle(){
		// The swap starts one frame after Collapse.
		yield return null;
		// Child 0 is hidden, children 1 and 2 are shown, child 3's particles play, and child 4
		// only gives the pose that child 1 moves to.
		transform.FindChild ("SandCastle").GetChild (0).GetComponent<Renderer> ().enabled = false;  
		transform.FindChild ("SandCastle").GetChild (1).GetComponent<Renderer> ().enabled = true;
		transform.FindChild ("SandCastle").GetChild (2).GetComponent<Renderer> ().enabled = true;
		transform.FindChild ("SandCastle").GetChild (3).GetComponent<ParticleSystem> ().Play ();
		Transform top = transform.FindChild ("SandCastle").GetChild (1);
		Transform target = transform.FindChild ("SandCastle").GetChild (4);
		Quaternion origrot = top.rotation;
		float crumble=0;
		while(crumble <1){
			// The crumble lasts one second, since progress rises by deltaTime and stops at 1.
			crumble = Mathf.Min(1,crumble + Time.deltaTime *1f);
			top.rotation = Quaternion.Slerp(origrot,target.rotation,crumble);
			// Position lerps from its current value, so it eases toward the target and lands on it
			// when crumble reaches 1.
			top.position = Vector3.Lerp(top.position,target.position,crumble);
			yield return null;
		}
	}
}
