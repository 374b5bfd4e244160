/*
 * Drives a cage event. Start parks the cage 40 units below. Once all four antennas have collapsed,
 * Update switches the door devices off every frame. On the first frame myDevice is lit, Update
 * plays the slowed open animation and raises the cage. AssaultStart runs the trap cutscene, the
 * siren and the alarm pulse, then barrack waves until none remain, then the explosion finale that
 * completes the attached Objectif.
 */
using UnityEngine;
using System.Collections;

public class SecretCageRescue : MonoBehaviour {
	public Animation Anim;
	bool Activated;

	public Transform CageRiot;
	public float HeightCageMin;
	public float HeightCageMax;
	[Range(0f, 1f)]
	public float TestCage;

	public Device myDevice;
	public Device[] devicefromdoors;

	public Device[] DevicesFromLasers;
	public Barrack[] barracks;
	public Transform[] CampointCompletion;
	public Transform[] CamPointTrap;
	public CustomGyrophare[] GyropharesTurnOn;

	public RadioAntenna[] antennas;

	void Start () {
		CageRiot.position = transform.position - Vector3.up * 40;
	}
	
	void Update () {
		if (antennas[0].collapsed && antennas[1].collapsed && antennas[2].collapsed && antennas[3].collapsed) {
			for (int i = 0; i < devicefromdoors.Length; i++) {
				devicefromdoors[i].Lit = false;
			}
		}

		// Activated latches, so the opening starts only once even if the device stays lit.
		if (myDevice.Lit && !Activated) {
			Activated = true;
			Anim["open"].speed = 0.3f;
			Anim.Play ();
			StartCoroutine (OpenRoutine ());
		}
	}

	IEnumerator OpenRoutine() {
		for (int i = 0; i < DevicesFromLasers.Length; i++) {
			DevicesFromLasers[i].Lit = true;
		}

		yield return new WaitForSeconds (2f);
		// The cage carries no tag while it rises and is tagged AutoAimable only at full height.
		CageRiot.tag = "Untagged";
		while (TestCage < 1) {
			// Starting from 0, TestCage reaches 1 in 2.5 seconds; the cage stays 0.4 units in
			// front of this object.
			TestCage = Mathf.Min(1, TestCage + Time.deltaTime / 2.5f);
			CageRiot.position = transform.position + transform.forward * 0.4f + Vector3.up * Mathf.Lerp(HeightCageMin, HeightCageMax, TestCage);
			yield return null;
		}
		CageRiot.tag = "AutoAimable";
	}

	public void AssaultStart() {
		StartCoroutine (AssaultStartRoutine ());
	}

	IEnumerator AnarAlert() {
		float alarmstartangle = 0;
		AnarTech anartech = GameObject.Find ("AnarTech").GetComponent<AnarTech>();

		while (alarmstartangle < Mathf.PI * 6) {
			alarmstartangle = Mathf.Min(Mathf.PI * 6, alarmstartangle + Time.deltaTime * 3);
			// The angle runs to 6PI at 3 per second, about 6.3 seconds, giving six abs(sin)
			// pulses. Pulse height is 1 until 3PI, then drops to 1 - 1/(3PI), about 0.89, over the
			// next radian and holds there.
			anartech.AlarmOverride = Mathf.Abs(Mathf.Sin(alarmstartangle)) * Mathf.Clamp01(1 - Mathf.Clamp01(alarmstartangle - Mathf.PI * 3) / (Mathf.PI * 3));
			yield return null;
		}
	}

	IEnumerator AssaultStartRoutine() {
		Music.Manager.StopAllMusic();
		AnarCam.instance.PlayMiniCutscene (CamPointTrap, CutSceneTrigger.CutsceneSkippableMode.Skippable, true);
		yield return new WaitForSeconds (1f);
		Sound.Manager.SirenAlarm.Play ();
		foreach (CustomGyrophare gyro in GyropharesTurnOn) {
			gyro.Activate();
		}
		StartCoroutine (AnarAlert ());
		yield return new WaitForSeconds (3f);
		Music.Manager.PlayAlert ();
		yield return new WaitForSeconds (0.5f);
		foreach (Barrack bar in barracks) {
			bar.StartWave(0);
		}
		yield return null;
		bool Over = false;
		int WavePlay = 0;
		// Waits until every barrack reports WaveOver, then after 0.5 s asks each barrack to start
		// the next wave. The loop ends only when no barrack returns true for that wave.
		while (!Over) {
			Over = true;
			foreach (Barrack bar in barracks) {
				if (!bar.WaveOver) {
					Over = false;
					break;
				}
			}
			if (Over) {
				bool notover = false;
				WavePlay++;
				yield return new WaitForSeconds (0.5f);
				foreach (Barrack bar in barracks) {
					if (bar.StartWave(WavePlay)) {
						notover = true;
					}
				}
				if (notover) {
					Over = false;
				}
			}
			yield return null;
		}
		Music.Manager.EndAssault ();
		StartCoroutine (Completion ());
	}

	IEnumerator Completion() {
		//hards coded cutscene...
		AnarCam.instance.PlayMiniCutscene (CampointCompletion, CutSceneTrigger.CutsceneSkippableMode.SkippableHold, true);
		
		//EXPLOSIONS!
		float explosion = 0;
		while (explosion < 1) {
			float prev = explosion;
			explosion = Mathf.Min (1f, explosion + Time.deltaTime);


			int round = 7;
			// An explosion fires on each frame that crosses a seventh of the second, so at most
			// seven fire in all. Each lands up to 5 units to either side and 3 forward or back, at
			// world height 0.5.
			if (Mathf.Floor(explosion * round) != Mathf.Floor(prev * round)) {
				ManagerGame.instance.Explosion(transform.position + Vector3.right * Random.Range(-5f, 5f) + Vector3.forward * Random.Range(-3f, 3f) + Vector3.up * (0.5f - transform.position.y), 0, true, 1);
			}
			yield return null;
		}

		GetComponent<Objectif> ().Completed ();
	}
}
