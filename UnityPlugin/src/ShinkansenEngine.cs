/*
 * Runs a train that crosses a straight rail, vanishes, and returns after a random delay. Position
 * is the fraction along the rail, from ExitEnd behind the start point (0) to ExitFront ahead of it
 * (1), measured along the initial -transform.right. Mode 0 moves the train, fades its sound and
 * shows or hides its segments as it enters or leaves. Mode 1 waits, then respawns the train on a
 * random side with a random wagon count.
 */
using UnityEngine;

public class ShinkansenEngine : MonoBehaviour {
	public float ShinkansenSpeed = 10;

	public int MinRespawnTime;
	public int MaxRespawnTime;

	float ExitFront;
	float ExitEnd;
	float OtherRail;

	ShinkansenEngineEditor myEditor;
	Transform[] wagons;

	int NumberOfWagonsUsed = 1;

	float Position;
	float Side = 1;
	float Spacing = 6.3f;

	Vector3 startPoint;
	Vector3 vectorAxis = Vector3.zero;
	Vector3 siderail;

	float alarmTravel;

	int mode;

	AudioSource mySound;
	public ParticleSystem Sparks;

	void Start () {
		mySound = GetComponent<AudioSource>();
		siderail = transform.up;

		vectorAxis = - transform.right;
		myEditor = GetComponent<ShinkansenEngineEditor>();
		ExitFront = myEditor.ExitFront;
		ExitEnd = myEditor.ExitEnd;
		OtherRail = myEditor.OtherRail;
		wagons = GetComponent<ShinkansenEngineEditor>().Wagons;

		// This fraction puts the engine back on startPoint. For example, ExitEnd 20 and ExitFront
		// 30 give 0.4, and 0.4 × 50 - 20 = 0.
		Position = ExitEnd / (ExitFront + ExitEnd);

		startPoint = transform.position;
		
		for (int i = 0; i < wagons.Length; i++) {
			wagons[i].parent = null;
		}

		NumberOfWagonsUsed = wagons.Length - 1;
	}
	
	// Update is called once per frame
	void Update () {		
		if (mode == 0) {
			// This is the train length in rail units; for example, 3 wagons give 31.5.
			// roadblockmulti is that length as a fraction of the rail.
			float exitToUse = NumberOfWagonsUsed * 6.5f + 12;
			float roadblockmulti = (exitToUse) / (ExitEnd + ExitFront);
			Position += Time.deltaTime * ShinkansenSpeed * Side / (ExitFront + ExitEnd);

			if ((Side == 1 && Position > 1 + roadblockmulti) || (Side == -1 && Position < -roadblockmulti)) {
				alarmTravel = Random.Range((float)MinRespawnTime, (float)MaxRespawnTime);
				mode = 1;
				Sparks.Stop();
				mySound.Stop();
			}

			float AlarmDistance = 0;

			// AlarmDistance is 0..1 while the train runs past the exit end and -1..0 while it
			// enters. For example, Side 1, roadblockmulti 0.2 and Position 0.05 give -0.75.
			if (Side == 1) {
				if (Position >= 1) {
					AlarmDistance = (Position - 1) / (roadblockmulti);
				} else if (Position < roadblockmulti) {
					AlarmDistance = -1 + Mathf.Clamp01(Position / roadblockmulti);
				}
			}

			if (Side == -1) {
				if (Position <= 0) {
					AlarmDistance = - (Position / roadblockmulti);
				} else if (Position > 1 - roadblockmulti) {
					AlarmDistance = -1 + Mathf.Clamp01((1 - Position) / roadblockmulti);
				}
			}

			float Sound = 1;
			if (AlarmDistance > 0) {
				Sound = 1 - AlarmDistance;
			}
			if (AlarmDistance < 0) {
				Sound = 1 + AlarmDistance;
			}
			// The sound plays at full volume within 10 units of the rioters' mean point and is
			// silent beyond 60.
			float distplayer = 1 - Mathf.Clamp01( (Vector3.Distance(transform.position - vectorAxis * exitToUse, PlayerController.meanPointRioters) - 10) / 50f);
			mySound.volume = Sound * distplayer;

			// Segment 0 is the engine and the last segment is the tail wagon. While the train
			// leaves, low segments hide first: with 2 wagons and AlarmDistance 0.3, the thresholds
			// 0, 0.25, 0.5 and 0.75 hide the engine and the first wagon.
			for (int i = 0; i < NumberOfWagonsUsed + 2; i++) {
				bool render = AlarmDistance <= (float)i / (float)(NumberOfWagonsUsed + 2f);
				if (AlarmDistance < 0) {
					render = -AlarmDistance < 1 - (float)i / (float)(NumberOfWagonsUsed + 2f);
				}
				if (AlarmDistance == 0) {
					render = true;
				}

				if (i == 0) {
					GetComponent<Renderer>().enabled = render;
				} else if (i == NumberOfWagonsUsed + 1) {
					wagons[wagons.Length - 1].GetComponent<Renderer>().enabled = render;
				} else {
					wagons[i - 1].GetComponent<Renderer>().enabled = render;
				}
			}

			Debug.DrawLine(startPoint + vectorAxis * ExitFront, startPoint - vectorAxis * ExitEnd);
			Debug.DrawLine(startPoint + vectorAxis * ExitFront + siderail * OtherRail, startPoint - vectorAxis * ExitEnd + siderail * OtherRail);
		
			Vector3 projection = Vector3.zero;
			if (Side == -1)
			{
				projection = siderail * OtherRail;
			}
			transform.position = startPoint + projection - vectorAxis * ExitEnd + (Position * (ExitFront + ExitEnd) * vectorAxis);
		}

		if (mode == 1) {
			alarmTravel = Mathf.Max(0, alarmTravel - Time.deltaTime);
			if (alarmTravel <= 0) {
				Sparks.Play();
				mySound.Play();
				mode = 0;
				Side = 1;
				if (Random.Range(0, 2) == 0) {
					Side = -1;
				}
				if (Side == 1) {
					Position = 0 - 0.3f;
				} else {
					Position = 1 + 0.3f;
				}
				// The integer Range excludes its max, so 1 to wagons.Length - 1 middle wagons are
				// used.
				NumberOfWagonsUsed  = Random.Range(1, wagons.Length);

				transform.rotation = Quaternion.LookRotation(Vector3.up, Quaternion.Euler(-Vector3.up * 90) * vectorAxis);
				if (Side == -1) {
					transform.Rotate(Vector3.up * 180, Space.World);
				}

				wagons[wagons.Length - 1].rotation = Quaternion.LookRotation(Vector3.up, Quaternion.Euler(Vector3.up * 90) * vectorAxis);
				if (Side == -1) {
					wagons[wagons.Length - 1].Rotate(Vector3.up * 180, Space.World);
				}

				for (int i = 0; i < wagons.Length - 1; i++) {
					wagons[i].GetComponent<Renderer>().enabled = false;
				}
			}
		}

		// Wagons trail the engine 6.3 units apart: with 2 used, they sit at 6.8 and 13.1, and the
		// tail sits at 19.9.
		for (int i = 0; i < wagons.Length; i++) {
			if (i < wagons.Length - 1) {
				wagons[i].position = transform.position - Side * vectorAxis * ((i + 1) * Spacing + 0.5f);
			} else {
				wagons[i].position = transform.position - Side * vectorAxis * ((NumberOfWagonsUsed * Spacing + 7.3f));
			}			
		}
	}
}
