/*
 * Runs an intro scene in which the rioter crowd gathers, gets trapped in a dropping cage, and is
 * carried off by copters before the next level loads. Until a character enters this trigger,
 * Update moves particles and a crowd light to the rioters' mean point and fades in music as the
 * crowd grows. Play sets CageTrapped, starts the AlarmCageFall countdown and closes the walls.
 * From then on CageUpdate drops the cage parts one step at a time, deploys cops and, at step 6,
 * activates the copters. CopterUpdate then runs the CopterMode phases: fly in, pause, attach
 * cables, lift and fade out, then load the next level.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class IntroLevelManager : MonoBehaviour
{
	/// <summary>
	/// Audio source on the first child; it starts once the crowd exceeds eight rioters and its
	/// volume follows the crowd size.
	/// </summary>
	AudioSource Fiesta;
	bool startedplay=false;
	public ParticleSystem ParticlesTractRiot;
	/// <summary>
	/// Countdown in seconds; when it reaches zero a particle burst is emitted and it restarts at 2.
	/// </summary>
	float alarm_emit=0f;
	/// <summary>
	/// Decays by 3 per second in Update and scales CrowdLight's intensity.
	/// </summary>
	internal float lightforce=0f;
	public Light CrowdLight;

	public Transform[] CageParts;
	public Transform[] CageWalls;
	/// <summary>
	/// Per-part drop height, where 1 means raised 10 units and 0 means landed.
	/// </summary>
	float[] CageHeight;
	Vector3[] CageOriginalPos;
	Vector3[] CageOrigWalls;
	/// <summary>
	/// Delay of 5 seconds before the music logic begins reacting to the crowd size.
	/// </summary>
	float alarmlogic=5f;
	/// <summary>
	/// -1 while idle; otherwise the seconds left until CageStep advances.
	/// </summary>
	float AlarmCageFall=-1f;
	/// <summary>
	/// -1 before the cage drops; otherwise the highest CageParts index allowed to fall.
	/// </summary>
	int CageStep=-1;
	bool CageTrapped=false;
	public Transform CageScenePoint;

	public Transform HelicoPoint;
	public Transform[] Copter;
	Transform[] HeliceTop;
	Transform[] HeliceWoosh;
	Transform[] HeliceBack;
	Vector3[] CopterOrigPos;
	/// <summary>
	/// Copters start at this offset from their placed positions and fly back to those positions.
	/// </summary>
	Vector3 helicostartadd=Vector3.right*30f+Vector3.up*4f;
	/// <summary>
	/// Progress within the current CopterMode phase, from 0 to 1, except in mode 2 where it runs to
	/// 4.
	/// </summary>
	float copterprogress=0f;
	Vector3 orighelicopointforward;
	Transform RioterContainer;
	List<GameObject> copsdeploy=new List<GameObject>();

	public Image BlackFade;
	/// <summary>
	/// -1 while idle; otherwise it goes from 1 to 0 as the fraction of the walls' 10-unit outward
	/// offset.
	/// </summary>
	float closewalls=-1f;
	/// <summary>
	/// -1 before the copters appear, 0 to 3 for the flight phases, and 4 once the level transition
	/// has started.
	/// </summary>
	int CopterMode=-1;
	/// <summary>
	/// Cleared once the rioters are lifted, so no destinations are set on their disabled agents.
	/// </summary>
	bool navmeshExist=true;

	LineRenderer[] lines;
	public Material CableLine;
	public Transform[] CableAttachs;
	bool[] lineUsed=new bool[4];
	public AnimationCurve AlphaCurveTeamPresent;
	public Text TelranoPresents;
	// Use this for initialization
	void Start ()
	{
		Glossary.GetWithFont("UI_TelranoPresents",TelranoPresents, Glossary.GlossaryEntry.Any);
		// Four cable lines, one for each copter; CopterUpdate reads Copter[0] to Copter[3], so at
		// least four copters are needed.
		lines=new LineRenderer[4];
		for (int i=0;i<4;i++){
			GameObject go=new GameObject();
			lines[i]=go.AddComponent<LineRenderer>();
			lines[i].shadowCastingMode=UnityEngine.Rendering.ShadowCastingMode.Off;
			lines[i].useWorldSpace=true;
			lines[i].SetWidth(0.3f, 0.3f);
			lines[i].material=CableLine;
		}
		RioterContainer=GameObject.Find ("RioterContainer").transform;
		orighelicopointforward=HelicoPoint.forward;
		CopterOrigPos=new Vector3[Copter.Length];
		HeliceTop=new Transform[Copter.Length];
		HeliceBack=new Transform[Copter.Length];
		HeliceWoosh=new Transform[Copter.Length];
		for (int i=0;i<Copter.Length;i++){
			CopterOrigPos[i]=Copter[i].position;
			// Copters wait hidden at the start offset until cage step 6 activates them.
			Copter[i].position+=helicostartadd;
			HeliceTop[i]=Copter[i].GetChild(0).GetChild(1).GetChild(0);
			HeliceBack[i]=Copter[i].GetChild(0).GetChild(2);
			HeliceWoosh[i]=Copter[i].GetChild(0).GetChild(1).GetChild(1);

			Copter[i].gameObject.SetActive(false);
		}
		Fiesta=transform.GetChild(0).GetComponent<AudioSource>();

		CageHeight=new float[CageParts.Length];
		CageOriginalPos=new Vector3[CageParts.Length];
		for (int i=0;i<CageParts.Length;i++){
			CageOriginalPos[i]=CageParts[i].localPosition;
			CageHeight[i]=1f;
			// Cage parts stay invisible until CageUpdate starts lowering them.
			CageParts[i].GetComponent<Renderer>().enabled=false;
		}


		GameObject[] characr= GameObject.FindGameObjectsWithTag("Character");
		for (int i=0;i<characr.Length;i++){
			// Cops are hidden here and shown when the first cage step begins.
			if (characr[i].name.Length>="CopDeploy".Length && characr[i].name.Contains("CopDeploy")){
				copsdeploy.Add(characr[i]);
			}
		}
		for (int i=0;i<copsdeploy.Count;i++){
			copsdeploy[i].SetActive(false);
		}

		CageOrigWalls=new Vector3[CageWalls.Length];
		for (int i=0;i<CageWalls.Length;i++){
			// Wall 1 is left where it was placed. The other walls are pushed 10 units along their
			// right axis with their obstacles off, and closewalls later slides them back.
			if (i!=1){
				CageOrigWalls[i]=CageWalls[i].localPosition;
				CageWalls[i].position+=CageWalls[i].right*10f;
				CageWalls[i].GetComponent<NavMeshObstacle>().enabled=false;
			}
		}
	}
	void Update(){
		for (int i=0;i<4;i++){
			// Each cable runs from its copter straight down to 6 units above the cage root, and
			// its attachment sits at 7.1 units.
			if (lineUsed[i]){
				lines[i].SetPosition(0, Copter[i].position);
				lines[i].SetPosition(1, new Vector3(Copter[i].position.x, CageParts[0].parent.transform.position.y+6f, Copter[i].position.z));
				CableAttachs[i].transform.position=new Vector3(Copter[i].position.x, CageParts[0].parent.transform.position.y+7.1f, Copter[i].position.z);
			}
		}
		CopterUpdate();
		// Each frame the wall is reset to its original spot and then offset by 10 × closewalls. At
		// a rate of 3 per second the walls close in about 0.33 s; at closewalls 0.5 they are still
		// 5 units out.
		if (closewalls!=-1f){
			if (closewalls>0f){
				closewalls=Mathf.Max(0f, closewalls-Time.deltaTime*3);
				for (int i=0;i<CageWalls.Length;i++){
					if (i!=1){
						CageWalls[i].localPosition=CageOrigWalls[i];
						CageWalls[i].position+=CageWalls[i].right*10f*closewalls;
					}
				}
			}
		}

		lightforce=Mathf.Max(0f, lightforce-Time.deltaTime*3f);
		CrowdLight.transform.position=PlayerController.meanPointRioters+Vector3.up;
		// With 20 active rioters and lightforce 1, the intensity is 5 × 1 × 0.5 = 2.5; it stops
		// growing at 40 rioters.
		CrowdLight.intensity=5f*lightforce*Mathf.Clamp01(PlayerController.nbActiveRioters/40f);
		CageUpdate();
		if (!CageTrapped){
			ParticlesTractRiot.transform.position=PlayerController.meanPointRioters;

			alarm_emit=Mathf.Max(0f, alarm_emit-Time.deltaTime);
			if (Input.GetKeyDown(KeyCode.Space) && !ManagerGame.keyboardFrozen){
				ParticlesTractRiot.Emit(20);
			}
			// Every 2 seconds the burst is n − 9 particles, so 15 rioters emit 6 and nine or fewer
			// emit none.
			if (alarm_emit==0f){
				alarm_emit=2f;
				ParticlesTractRiot.Emit(Mathf.Max(0, PlayerController.nbActiveRioters-9));
			}
			if (alarmlogic==0f){
				// With 12 rioters k = 0.5. The volume climbs 0.1 per second up to k but drops at
				// once if k falls.
				float k=Mathf.Clamp01((PlayerController.nbActiveRioters-8)/8f);
				if (k>0f && !startedplay){
					startedplay=true;
					Fiesta.Play();
				}
				Fiesta.volume=Mathf.Min(k, Fiesta.volume+Time.deltaTime/10f);
			}else{
				alarmlogic=Mathf.Max(0f, alarmlogic-Time.deltaTime);
			}
		}else{
			// While trapped, every frame sends each rioter to a random point within 3 units of the
			// cage root, until the lift starts.
			if (navmeshExist){
				for (int i=0;i<PlayerController.riotersActive.Count;i++){
					PlayerController.riotersActive[i].GetComponent<NavMeshAgent>().SetDestination(CageParts[0].parent.position+
					                                                                                             new Vector3(Random.Range(-3f, 3f), 0, Random.Range(-3f, 3f)));
				}
			}
		}
	}
	public void CageUpdate(){
		if (AlarmCageFall!=-1f){
			float oldf=AlarmCageFall;
			
			AlarmCageFall=Mathf.Max(0f, AlarmCageFall-Time.deltaTime);
			// Half a second before the first step, every rioter is sent to the cage centre.
			if (oldf>0.5f && AlarmCageFall<=0.5f && CageStep==-1){
				for (int i=0;i<PlayerController.riotersActive.Count;i++){
					PlayerController.riotersActive[i].GetComponent<NavMeshAgent>().SetDestination(CageParts[0].parent.position);
				}
			}
			// Play sets 1.3 s, then the step waits are 1 s after step 0, 4 s after step 3 and 0.3
			// s otherwise. From the trap, step 0 comes at 1.3 s, step 3 at 2.9 s, step 4 at 6.9 s
			// and the copters at step 6, 7.5 s. CageStep keeps counting past the parts array;
			// those extra steps drop nothing.
			if (AlarmCageFall==0f){
				CageStep++;
				if (CageStep==0){
					AlarmCageFall=1;
					CageParts[0].parent.GetComponent<AudioSource>().Play();
					for (int i=0;i<copsdeploy.Count;i++){
						copsdeploy[i].SetActive(true);
						copsdeploy[i].transform.FindChild("Cone").gameObject.SetActive(false);
					}
				}else
				if (CageStep==3){
					AlarmCageFall=4f;
				}else{
					AlarmCageFall=0.3f;
				}
				if (CageStep==6 && CopterMode==-1){
					CopterMode=0;
					for (int i=0;i<Copter.Length;i++){
						Copter[i].gameObject.SetActive(true);
					}
				}
				// Cops are split by which side of the cage they stand on and lined up 7 units left
				// or right of it, 1 unit apart and centred. With three on one side the offsets are
				// −1, 0 and 1.
				if (CageStep==3){
					CageParts[0].parent.GetChild(0).GetComponent<AudioSource>().Play();
					transform.GetChild(1).GetComponent<AudioSource>().Play();
					int c1=0;
					int c2=0;
					for (int i=0;i<copsdeploy.Count;i++){
						if (copsdeploy[i].transform.position.x<CageParts[0].position.x){
							c1++;
						}else{
							c2++;
						}
					}
					int q1=0;
					int q2=0;
					Vector3 vl=CageParts[0].parent.position;
					// The height is zeroed so the cop targets lie on the ground plane.
					vl=new Vector3(vl.x, 0, vl.z);
					for (int i=0;i<copsdeploy.Count;i++){
						if (copsdeploy[i].transform.position.x<CageParts[0].position.x){
							copsdeploy[i].GetComponent<NavMeshAgent>().SetDestination(vl-Vector3.right*7f+Vector3.forward*(-(c1-1f)/2f+q1));
							q1++;
						}else{
							copsdeploy[i].GetComponent<NavMeshAgent>().SetDestination(vl+Vector3.right*7f+Vector3.forward*(-(c2-1f)/2f+q2));
							q2++;
						}
					}
				}
			}
		}
		if (CageStep!=-1){
			for (int i=0;i<CageParts.Length;i++){
				if (i<=CageStep){
					// Each part falls at 3 per second, so it covers its 10 units in about 0.33 s.
					if (CageHeight[i]>0f){
						CageHeight[i]=Mathf.Max(0f, CageHeight[i]-Time.deltaTime*3);
						CageParts[i].localPosition=CageOriginalPos[i]+Vector3.up*CageHeight[i]*10f;
						CageParts[i].GetComponent<Renderer>().enabled=true;
						if (CageHeight[i]==0f){
							// When part 4 lands it sets the Prison child and plays dust on parts 0
							// to 3 instead of itself.
							if (i==4){
								CageParts[0].transform.parent.FindChild("Prison").transform.localPosition=Vector3.up*0.15f;
								for (int j=0;j<4;j++){
									CageParts[j].GetChild(0).GetComponent<ParticleSystem>().Play();
								}
							}else{
								CageParts[i].GetChild(0).GetComponent<ParticleSystem>().Play();
							}
							Sound.Manager.BuildingHit.Play();
							AnarCam.instance.Shake(0.5f,0.8f);
						}
					}
				}
			}
		}
	}
	public void CopterUpdate(){
		// A blend weighted 70% toward the original facing and 30% toward the direction of the four
		// copters' centroid.
		HelicoPoint.forward=Vector3.Lerp(((Copter[0].position+Copter[1].position+Copter[2].position+Copter[3].position)/4f)-HelicoPoint.position, orighelicopointforward, 0.7f);
		AnimationCurve ca=AnimationCurve.EaseInOut(0,0,1,1);
		// The difference of the eased curve over the next 0.1 of progress pitches each copter by
		// up to about 15 degrees mid-approach (0.575 − 0.425 ≈ 0.15, × 100). It applies only in
		// mode 0.
		float rotval=ca.Evaluate(Mathf.Clamp01(copterprogress+0.1f))-ca.Evaluate(Mathf.Clamp01(copterprogress));
		if (CopterMode!=0){
			rotval=0f;
		}
		for (int i=0;i<Copter.Length;i++){
			HeliceTop[i].Rotate(Vector3.forward*Time.deltaTime*1500f);
			HeliceWoosh[i].Rotate(Vector3.forward*Time.deltaTime*700f);
			HeliceBack[i].Rotate(Vector3.right*Time.deltaTime*1200f);
			Copter[i].localRotation=Quaternion.Euler(rotval*100f, 270,0);
		}
		switch (CopterMode){
			case 0:
				// The approach takes 5 seconds, and the first copter's engine volume follows the
				// progress.
				copterprogress=Mathf.Min(1f, copterprogress+Time.deltaTime/5f);
				
				Copter[0].GetComponent<AudioSource>().volume=copterprogress;
				for (int i=0;i<Copter.Length;i++){
					Copter[i].position=Vector3.Lerp(CopterOrigPos[i]+helicostartadd, CopterOrigPos[i], ca.Evaluate(copterprogress));
				}
				if (copterprogress==1f){
					CopterMode++;
					copterprogress=0;
					Copter[1].GetComponent<AudioSource>().Play();
				}
				break;
			case 1:
				// A pause of about 1/6 of a second before the cables drop.
				copterprogress=Mathf.Min(1f, copterprogress+Time.deltaTime*6f);
				if (copterprogress==1f){
					CopterMode++;
					copterprogress=0f;
				}
				break;
			case 2:
				float prog=copterprogress;
				copterprogress=Mathf.Min(4f, copterprogress+Time.deltaTime*4f);
				for (int i=0;i<Copter.Length;i++){
					// Progress runs from 0 to 4 at 4 per second, so copter i attaches its cable
					// when progress crosses i, one every quarter second. Its smoke is detached and
					// placed at the attach height.
					if (prog<=i && copterprogress>i){
						lineUsed[i]=true;
						Transform baba=Copter[i].FindChild("smoke");
						baba.parent=null;
						Vector3 posbaba=Copter[i].position; posbaba=new Vector3(posbaba.x, CageParts[0].parent.transform.position.y+7f, posbaba.z);
						baba.position=posbaba;
						baba.GetComponent<ParticleSystem>().Play();
						Sound.Manager.Rioter_ReviveCharge.Play(Random.Range(1f, 1.6f), 0.6f);
						AnarCam.instance.Shake(0.3f,0.8f);
					}
				}
				if (copterprogress==4){
					CopterMode++;
					copterprogress=0f;
					navmeshExist=false;
					// Reparenting the cage and the rioters, with their agents and CuteRioter
					// disabled, lets the container's movement in mode 3 lift them all.
					CageParts[0].parent.parent=RioterContainer;
					for (int i=0;i<PlayerController.riotersActive.Count;i++){
						PlayerController.riotersActive[i].GetComponent<NavMeshAgent>().enabled=false;
						PlayerController.riotersActive[i].GetComponent<CuteRioter>().enabled=false;
						PlayerController.riotersActive[i].transform.parent=RioterContainer;
					}
				}
				break;
			case 3:
				copterprogress=Mathf.Min(1f, copterprogress+Time.deltaTime/5f);

				// The text under BlackFade's parent is shown only between progress 0.2 and 0.8,
				// with its alpha taken from the curve at (p − 0.2) / 0.6.
				if (copterprogress>0.2f && copterprogress<0.8f){
					BlackFade.transform.parent.GetChild(1).GetComponent<Text>().enabled=true;
					BlackFade.transform.parent.GetChild(1).GetComponent<Text>().color=new Color(1f, 1f, 1f, AlphaCurveTeamPresent.Evaluate((copterprogress-0.2f)/0.6f));
				}else{
					BlackFade.transform.parent.GetChild(1).GetComponent<Text>().enabled=false;
				}
				
				// Over 5 seconds the crowd rises to 20, the copters climb 30 units and the screen
				// fades to black.
				RioterContainer.position=new Vector3(RioterContainer.position.x, copterprogress*20f, RioterContainer.position.z);
				BlackFade.color=new Color(0,0,0,copterprogress);
				for (int i=0;i<Copter.Length;i++){
					Copter[i].position=CopterOrigPos[i]+Vector3.up*30*copterprogress;
				}
				if (copterprogress==1f){
					AnarCam.ComeFromFirstLevel=true;
					SaveLoad.SetInt("Progress_IntroLevel", 1);
					// The second child's audio is detached and kept across the scene load so the
					// music continues.
					Transform fiesta=transform.GetChild(1);
					fiesta.parent=null;
					fiesta.name="MusicDontFade";
					DontDestroyOnLoad(fiesta.gameObject);
					MainMenu.LevelPlayingKey="Tokyo_0";
					if (MainMenu.EventMode){
						MainMenu.LevelPlayingKey="Event_0";
					}
					MainMenu.LevelName="Tsubomi";
					FadeTransitionScript.ToUse.mutewhenfade=false;
					FadeTransitionScript.ToUse.PlayTransition("LevelTokyo01", false);
					SaveLoad.Save();
					// Moving to mode 4 leaves the switch with no case, so the transition code runs
					// once.
					CopterMode++;
				}
				break;
		}
	}
	
	void OnTriggerEnter(Collider col){
		// Only characters entering before the trap is set trigger Play.
		if (!CageTrapped){
			if (col.gameObject.tag=="Character"){
				Play ();
			}
		}
	}
	public void Play(){
		AnarCam.instance.HasSeenMinimap=true;
		Fiesta.Stop();
		GetComponent<AudioSource>().Stop();
		Sound.Manager.Sifflet.Play();
		CageTrapped=true;
		AlarmCageFall=1.3f;
		AnarCam.instance.PlayMiniCutscene(CageScenePoint, HelicoPoint);
		PlayerController.instance.canControl=false;
		PlayerController.instance.CageTrapped=true;
		RioterFlare[] rioterco=GameObject.FindObjectsOfType<RioterFlare>();
		for (int i=0;i<rioterco.Length;i++){
			rioterco[i].WasTrapped=true;
		}
		// Starts closing the walls that Start pushed outward.
		closewalls=1f;
	}

}
