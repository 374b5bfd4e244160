/*
 * Starts a camera mini-cutscene and related level events when an awake rioter enters the trigger,
 * or when a watched building, radio antenna or electric antenna reaches its state. Start fills in
 * the cutscene point fields, the first Update hides objectsToActivate, and Play fires every
 * configured effect before LateActivate reveals those objects after waitToActivate seconds. When a
 * mouth entrance target is set, Play runs one of two coroutines that take away player control and
 * send the active rioters toward it. The full version fades to black, moves the crowd to the boss
 * arena and fades back in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class CutSceneTrigger : MonoBehaviour {

	[Header("Points")]
	public Transform[] CutscenePoints;
	public enum CutsceneSkippableMode { Skippable, SkippableHold, NoSkip}
	public CutsceneSkippableMode SkipMode;
	public enum CrowdControlMode { Control, NoControl }
	public CrowdControlMode ControlMode = CrowdControlMode.Control;

	[HideInInspector]
	public Transform cutScenePoint;
	[HideInInspector]
	public Transform OptionalCutscenePoint;

	public bool awakeRioterObjects;
	public bool lateStartDone;
	public bool FirstPointOnCam;

	[Header("Specifics")]
	public Building needBuildingDestroyed;
	public Flag needFlagTaken;
	public RadioAntenna needRadioCaptured;
	public ElectricAntenna needElectricCaptured;
	public CrashDoor needCrashDoorNotDestroyed;
	public Device DeviceTurnOn;
	public CuteCopWrecker WreckCop;
	public ReykjavikMoonBlow BlowTheMoon;
	public ReykjavikBoss BossMegaCop;
    public Boss_AnarlandTennis TennisBoss;
	public Transform BaseMouthEntranceTarget;
    public bool lightMouth;
	public GameObject[] objectsToActivate;
	public float waitToActivate;
	public Copter[] HelicosAlert;

	private bool ReduceAudiosourceVolume;
	private AudioSource myAudio;

	public bool ObjectiveDelayEnabler;
	public bool ConsiderMinimapSeen;
	/// <summary>
	/// When not empty, Play stores 1 under this key through SaveLoad.SetInt.
	/// </summary>
	public string setSave = string.Empty;
	/// <summary>
	/// LateActivate clears this when it starts and sets it once it has activated the objects; Play
	/// destroys the object only while it is set.
	/// </summary>
	private bool canDestroy = false;

	// Use this for initialization
	public void Start () {
		myAudio = GetComponent<AudioSource> ();
		if (BossMegaCop != null) {
			// With a boss assigned, the attached audio starts playing five seconds into its clip.
			GetComponent<AudioSource> ().time = 5f;
			GetComponent<AudioSource> ().Play ();
		}

		// A filled inspector list takes priority, and its first entry becomes cutScenePoint.
		// Otherwise the array is built from the single point plus the optional second one, and it
		// stays as assigned when neither point is set.
		if (CutscenePoints.Length > 0) {
			cutScenePoint = CutscenePoints[0];
		} else {
		
			if (cutScenePoint != null) {
				if (OptionalCutscenePoint != null) {
					CutscenePoints = new Transform[2]{ cutScenePoint, OptionalCutscenePoint };
				} else {
					CutscenePoints = new Transform[1]{ cutScenePoint };
				}
			}
		}
	}
	
	// Update is called once per frame
	public void Update () {
		if (ReduceAudiosourceVolume && myAudio != null && myAudio.volume > 0f) {
			// Play sets this flag for the full mouth entrance. Volume drops by one unit per
			// second, so a volume of 1 reaches 0 after about a second and is clamped there.
			myAudio.volume = Mathf.Max(0f, myAudio.volume - Time.deltaTime);
		}
		// Runs only on the first frame, so objectsToActivate start hidden until LateActivate turns
		// them back on.
		if (!lateStartDone) {
			lateStartDone = true;
			foreach (GameObject g in objectsToActivate) {
				g.SetActive (false);
			}
		}
		if (needBuildingDestroyed && needBuildingDestroyed.collapsed) {
			AnarCam.instance.PlayMiniCutscene(CutscenePoints, SkipMode,  ControlMode == CrowdControlMode.Control, false);
			// A collapsed building removes the whole GameObject, while the two antenna checks
			// below destroy only this component.
			Destroy(gameObject);
		}
		if (needRadioCaptured && needRadioCaptured.Captured) {
			AnarCam.instance.PlayMiniCutscene(CutscenePoints, SkipMode,  ControlMode == CrowdControlMode.Control, false);
			Destroy(this);
		}
		// The electric antenna must also be more than 80 percent through its capture area
		// progress.
		if (needElectricCaptured && needElectricCaptured.Captured && needElectricCaptured.captureareaprogress > .8f) {
			AnarCam.instance.PlayMiniCutscene(CutscenePoints, SkipMode,  ControlMode == CrowdControlMode.Control, false);
			Destroy(this);
		}
	}

	public void OnTriggerEnter(Collider other) {
		bool canPlay = true;
		// Play needs the flag taken, the crash door still standing, and an entering collider with
		// a CuteRioter whose SleepMode reports it awake.
		if (needFlagTaken && !needFlagTaken.taken) {
			canPlay = false;
		}
		if (needCrashDoorNotDestroyed && needCrashDoorNotDestroyed.collapsed) {
			canPlay = false;
		}
		if (canPlay && other.GetComponent<CuteRioter>() && !other.GetComponent<SleepMode>().isSleeping) {
			Play();
		}
	}

	public void Play() {
		if (ObjectiveDelayEnabler) {
			AnarCam.instance.DelayObjectiveEnabled = true;
		}
		if (BaseMouthEntranceTarget != null) {
            if (lightMouth)
            {
                StartCoroutine(LightMouthEntrance());
            }
            else
            {
                ReduceAudiosourceVolume = true;
			    StartCoroutine(MouthEntrance());
            }
		}
		if (DeviceTurnOn != null) {
			DeviceTurnOn.Lit = true;
		}
        if (TennisBoss != null)
        {
            TennisBoss.PlayIntro();
        }
		// The coroutine clears canDestroy at once, before its first wait, and reveals the objects
		// after waitToActivate seconds.
		StartCoroutine(LateActivate());
		if (cutScenePoint) {
			// Copies the camera's current pose into the first point so the cutscene opens from the
			// current view.
			if (FirstPointOnCam) {
				cutScenePoint.position = AnarCam.instance.transform.position;
				cutScenePoint.rotation = AnarCam.instance.transform.rotation;
			}
			if (CutscenePoints != null && CutscenePoints.Length > 0) {
				AnarCam.instance.PlayMiniCutscene(CutscenePoints, SkipMode,  ControlMode == CrowdControlMode.Control, false);
			}
		}
		if (setSave != string.Empty) {
			SaveLoad.SetInt (setSave, 1);
		}
		if (BlowTheMoon != null) {
			BlowTheMoon.Play ();
		}
		if (GameObject.Find ("SpiderBoss")) {
			GameObject.Find ("SpiderBoss").GetComponent<SpiderBoss>().LaunchBoss();
		}

		// Each assigned helicopter is alerted with no detected target.
		if (HelicosAlert.Length > 0) {
			for (int i=0 ; i < HelicosAlert.Length ; i++) {
				if (HelicosAlert[i] != null) {
					HelicosAlert[i].Detect (null);
				}
			}
		}

		if (WreckCop != null) {
			WreckCop.transform.GetComponentInChildren<PoliceDetector> ().ForceDetect ();
		}
		if (BaseMouthEntranceTarget == null && canDestroy) {
			Destroy (gameObject);
		}
		// Disabling the collider stops later entries from calling Play again.
		GetComponent<Collider> ().enabled = false;
	}

	IEnumerator LateActivate() {
		canDestroy = false;
		yield return new WaitForSeconds (waitToActivate);
		foreach (GameObject g in objectsToActivate) {
			g.SetActive (true);
			// When awakeRioterObjects is set, each activated object that has a SleepMode is also
			// woken.
			if (awakeRioterObjects && g.GetComponent<SleepMode>()) {
				g.GetComponent<SleepMode>().AwakeCharacter();
			}
		}
		canDestroy = true;
		// With zero delay or a mouth entrance target the object is kept alive, since the mouth
		// coroutines may still be running on it.
		if (waitToActivate > 0f && BaseMouthEntranceTarget == null) {
			Destroy(gameObject);
		}
	}

    IEnumerator LightMouthEntrance()
    {
        PlayerController.instance.canControl = false;
		foreach (CuteRioter riot in PlayerController.riotersActive) {
			riot.GoTo(BaseMouthEntranceTarget.position);
		}
		// After 1.5 seconds of walking, the camera plays the win animation; player control is not
		// handed back here.
		yield return new WaitForSeconds(1.5f);
		AnarCam.instance.PlayWinAnimation ();
    }

	IEnumerator MouthEntrance() {
        PlayerController.instance.canControl = false;
		foreach (CuteRioter riot in PlayerController.riotersActive) {
			riot.GoTo(BaseMouthEntranceTarget.position);
		}
		float fade = 0f;
		RenderSettings.fog = false;
		yield return new WaitForSeconds (1f);
		// fade grows by deltaTime each frame, so the overlay goes from clear to opaque black in
		// about one second.
		while (fade < 1f) {
			fade = Mathf.Min(1f, fade + Time.deltaTime);
			AnarCam.instance.WhiteFadeImage.enabled = true;
			AnarCam.instance.WhiteFadeImage.color = new Color(0f,0f,0f, fade);
			yield return null;
		}
		// The camera constraint and crowd centres move to the object named m_bossReykArena while
		// the screen is black.
		AnarCam.instance.ArenaContraintCenter = GameObject.Find ("m_bossReykArena").transform.position;
		AnarCam.instance.CameraCrowdCenter = AnarCam.instance.ArenaContraintCenter;
		yield return new WaitForSeconds (2.5f);
		for (int i=0 ; i < PlayerController.riotersActive.Count ; i++) {
			NavMeshAgent agent = PlayerController.riotersActive[i].GetComponent<NavMeshAgent>();
			// The agent is switched off so the rioter can be placed directly 25 units behind the
			// boss along -Z, then switched back on so it can walk.
			agent.enabled = false;
			PlayerController.riotersActive[i].transform.position = BossMegaCop.transform.position - Vector3.forward * 25f;
			agent.enabled = true;
			// Each rioter heads to a point on a ring of radius 4 centred 22 units behind the boss.
			// With 4 rioters, the angles are 0, 90, 180 and 270 degrees.
			agent.SetDestination(BossMegaCop.transform.position - Vector3.forward * 22f + Quaternion.Euler(Vector3.up * 360f * i /PlayerController.riotersActive.Count) * Vector3.right * 4f);
		}
		AudioSource source = base.transform.FindChild ("HighTechLab").GetComponent<AudioSource> ();
		source.volume = 0f;
		source.Play ();
		// The fade reverses over about one second, and the child HighTechLab audio rises from 0 to
		// full volume as the overlay clears.
		while (fade > 0f) {
			fade = Mathf.Max(0f, fade - Time.deltaTime);
			source.volume = 1f - fade;
			AnarCam.instance.WhiteFadeImage.enabled = true;
			AnarCam.instance.WhiteFadeImage.color = new Color(0f,0f,0f, fade);
			yield return null;
		}
		if (BossMegaCop != null) {
			// The boss is startled only after the screen has cleared.
			BossMegaCop.StartleBoss ();
		}
		yield return null;
	}
}
