/*
 * Makes a landmark that can collapse and that completes an objective after it falls. Start
 * collects the child parts without a BuildingTrigger, records their local positions for shaking,
 * and adds a minimap copy on layer 15 to each part with a MeshFilter and to the root. Collapse
 * either calls RealCollapse at once or, with dramaticDestruction, starts a 2-second countdown in
 * Update with small explosions and a final heavy one. RealCollapse runs only once: it releases
 * rigid bodies, pushes building levels, alerts nearby cops and slows time. It also arms a timer
 * after which Update completes the Objectif.
 */
using UnityEngine;

public class LandMark : MonoBehaviour
{
	public bool CanBeKnockedOver=true;
	internal bool collapsed=false;
	/// <summary>
	/// Shake amplitude, set from outside; it decays by 1 per second while the parts jitter around
	/// their original positions.
	/// </summary>
	internal float shake=0f;
	Transform[] parts;
	Vector3[] originalpos;
	public Material matMinimap;
	public string LandMarkName=string.Empty;
	public bool rendererOnRoot=true;
	public bool dramaticDestruction=false;
	public Transform DestructionCameraPoint;
	public Transform DestructionCameraPointTwo;
	/// <summary>
	/// -1 while idle; otherwise the seconds left, in real time, before the objective completes.
	/// </summary>
	float alarmCompleteObjective=-1f;
	Vector3 dircollapse=Vector3.zero;
	/// <summary>
	/// -1 while idle; otherwise it runs from 1 to 0 at half speed, so about 2 seconds.
	/// </summary>
	float timerRealCollapse=-1f;
	public bool WaitForCutsceneToComplete;
	public ParticleSystem[] additionalParticles;

	void Start ()
	{
		// The first pass counts the parts so the array can be sized, and the second pass fills it.
		int nbparts=0;
		for (int i=0;i<transform.childCount;i++){
			if (!transform.GetChild(i).GetComponent<BuildingTrigger>()){
				nbparts++;
			}
		}
		parts=new Transform[nbparts];
		nbparts=0;
		for (int i=0;i<transform.childCount;i++){
			if (!transform.GetChild(i).GetComponent<BuildingTrigger>()){
				parts[nbparts]=transform.GetChild(i);
				nbparts++;
			}
		}
		originalpos=new Vector3[parts.Length];
		for (int i=0;i<parts.Length;i++){
			originalpos[i]=parts[i].localPosition;
		}

		GameObject go;
		for (int i=0;i<parts.Length;i++){
			// Each copy shares the part's mesh but uses the minimap material without shadows, so
			// it shows only to cameras that render layer 15.
			if (parts[i].GetComponent<MeshFilter>()){
				go=new GameObject();
				go.transform.parent=parts[i];
				go.transform.localPosition=Vector3.zero;
				go.transform.localRotation=Quaternion.Euler(Vector3.zero);
				go.AddComponent<MeshFilter>();
				go.AddComponent<MeshRenderer>();
				go.GetComponent<MeshFilter>().mesh=parts[i].GetComponent<MeshFilter>().mesh;
				go.GetComponent<MeshRenderer>().material=matMinimap;
				go.GetComponent<MeshRenderer>().receiveShadows=false;
				go.GetComponent<MeshRenderer>().shadowCastingMode=UnityEngine.Rendering.ShadowCastingMode.Off;
				go.layer=15;
			}
		}
		if (GetComponent<MeshFilter>()){
			go=new GameObject();
			go.transform.parent=transform;
			go.transform.localPosition=Vector3.zero;
			go.transform.localRotation=Quaternion.Euler(Vector3.zero);
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			go.GetComponent<MeshFilter>().mesh=GetComponent<MeshFilter>().mesh;
			go.GetComponent<MeshRenderer>().material=matMinimap;
			go.GetComponent<MeshRenderer>().receiveShadows=false;
			go.GetComponent<MeshRenderer>().shadowCastingMode=UnityEngine.Rendering.ShadowCastingMode.Off;
			go.layer=15;
		}
	}
	void Update(){
		if (timerRealCollapse>0f){
			float oldf=timerRealCollapse;
			timerRealCollapse=Mathf.Max(0f, timerRealCollapse-Time.deltaTime/2f);
			// The timer drops 0.5 per second, so floor(t × 20) changes 10 times a second. Above
			// 0.4 this gives about 12 small explosions, each at a random point within a random
			// part's x/z bounds.
			if (Mathf.Floor(oldf*20f)!=Mathf.Floor(timerRealCollapse*20f) && timerRealCollapse>0.4f && rendererOnRoot){
				Sound.Manager.ExplosionLight.Play(Random.Range(0.8f, 1.4f), 0.1f);
				Transform trpart=parts[Random.Range(0, parts.Length)];
				Vector3 localVar=trpart.GetComponent<Renderer>().bounds.size.x*(-0.5f+Random.Range(0f, 1f))*Vector3.right+trpart.GetComponent<Renderer>().bounds.size.z*(-0.5f+Random.Range(0f, 1f))*Vector3.forward;
				Particle.manager.ExplosionSimple.PlayOneShot(trpart.position+localVar);
			}
			// The heavy explosion fires when the timer crosses 0.05, about 0.1 s before
			// RealCollapse.
			if (oldf>0.05f && timerRealCollapse<=0.05f){
				Particle.manager.ExplosionHeavy.PlayOneShot(transform.position+Vector3.up*10f);
				Sound.Manager.ExplosionHeavy.Play();
				for (int i=0;i<additionalParticles.Length;i++){
					additionalParticles[i].Play();
				}
			}
			if (timerRealCollapse==0f){
				RealCollapse(dircollapse);
			}
		}
		if (alarmCompleteObjective!=-1f){
			// Dividing by timeScale counts real seconds despite the slow motion RealCollapse
			// starts. At scale 0.2 a frame's deltaTime is divided back up by 5, and the 0.01 floor
			// avoids dividing by zero.
			alarmCompleteObjective=Mathf.Max(0f, alarmCompleteObjective-Time.deltaTime/Mathf.Max(0.01f, Time.timeScale));
			// With WaitForCutsceneToComplete set, the timer rests at 0 and Completed is not called
			// here.
			if (alarmCompleteObjective==0f && !WaitForCutsceneToComplete){
				alarmCompleteObjective=-1f;
				GetComponent<Objectif>().Completed();
			}
		}
		if (shake>0f){
			shake=Mathf.Max(0f, shake-Time.deltaTime);
			for (int i=0;i<parts.Length;i++){
				parts[i].localPosition=originalpos[i]+Random.insideUnitSphere*shake;
			}
		}
	}
	public void Collapse(Vector3 dir){
		if (DestructionCameraPoint!=null){
			if (DestructionCameraPointTwo){
				AnarCam.instance.PlayMiniCutscene(DestructionCameraPoint, DestructionCameraPointTwo);
			}else{
				AnarCam.instance.PlayMiniCutscene(DestructionCameraPoint, false);
			}
		}
		if (!dramaticDestruction){
			RealCollapse(dir);
		}else{
			// Only the first call starts the countdown, because the timer never returns to -1
			// after it.
			if (timerRealCollapse==-1f){
				dircollapse=dir;
				timerRealCollapse=1f;
			}
		}
	}
	public void RealCollapse(Vector3 dir){
		dir.Normalize();
		// Guards against a second collapse, since both Collapse and the dramatic timer lead here.
		if (!collapsed){
			alarmCompleteObjective=2f;
			collapsed=true;
			PlayerController.JoyJumpCrowd();
			Sound.Manager.BuildingFall.Play(transform.position);

			Rigidbody[] rbs=GetComponentsInChildren<Rigidbody>();
			foreach (Rigidbody rb in rbs){
				if (rb.tag!="Character"){
					rb.isKinematic=false;
				}
			}
			AnarCam.instance.Shake(0.6f, 0.8f);

			RaycastHit[] infos;
			Ray ray=new Ray(transform.position, Vector3.up);
			// Sweeps a 15-unit sphere 2 units upward; cops hit by it, with type 1, are sent to
			// investigate where they stand.
			infos=Physics.SphereCastAll(ray,15f, 2f);
			foreach (RaycastHit info in infos){
				if (info.transform.tag=="Character"){
					CuteCharacters chara=info.transform.GetComponent<CuteCharacters>();
					if (chara.type==1){
						chara.GetComponent<CuteCop>().Investigate(chara.transform.position, true, true);
					}
				}

			}



			foreach (Transform child in transform){

				if (child.GetComponent<Rigidbody>()){
					iTween.Stop(child.gameObject);
					if (child.GetComponent<Rigidbody>().isKinematic){
						child.GetComponent<Rigidbody>().isKinematic=false;
					}
					if (child.GetComponent<BuildingLevel>()){
						child.GetComponent<BuildingLevel>().canDealDamages=true;
						child.GetComponent<BuildingLevel>().BreakCables();
						child.GetComponent<BuildingLevel>().collapsed=true;
						// Each building level gets an impulse of 4 along the collapse direction
						// plus 14 upward.
						child.GetComponent<Rigidbody>().AddForce(dir*4f+Vector3.up*14, ForceMode.Impulse);
						if (child.GetComponent<BuildingLevel>().lightSaved){
							Destroy(child.GetComponent<BuildingLevel>().lightSaved.gameObject);
						}
						// A 1 in 20 chance per level of an extra explosion 3 units away at a
						// random angle.
						if (Random.Range(0, 20)==0){
							Particle.manager.ExplosionSimple.PlayOneShot(child.position+Quaternion.Euler(Vector3.up*Random.Range(0f, 360f))*Vector3.right*3f);
							Sound.Manager.ExplosionLight.Play();
						}
						foreach (Transform cg in child){
							if (cg.GetComponent<StickedMode>()){
								cg.GetComponent<StickedMode>().UnStick();
							}
						}
					}else{
						if (child.GetComponent<CharacterSniper>()){
							child.GetComponent<CharacterSniper>().Dead();
						}
					}
				}
			}
			ManagerGame.instance.SlowMotion(5f);
			ParticleSystem[] pss=GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem ps in pss){
				// Particle systems under children named Particles or Berserk are left alone.
				if (ps.transform.parent.name!="Particles" && ps.transform.parent.name!="Berserk"){
					ps.Play();
				}
			}
		}
	}
}
