/*
 * Animates the score screen's head unlocks. Start builds a hidden display head for each child of
 * the rioter's head container. Play needs Start to have run and at least one entry in headunlocks;
 * it shows the heads, saves each unlock and keeps the score displayer. Update runs only while
 * Active and places the heads on a wheel centred on HeadDisplay. In mode 0 it reveals each
 * unlocked head in turn, and in mode 1 it scrolls the wheel away and sets the displayer's Step to
 * 2 halfway through.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreHeadplaceTest : MonoBehaviour {
	public Transform[] heads;
	private float headanimpos;
	private float HeadDisplay = -3;
	private Script_ScoreDisplayer displayerscore;
	internal List<int> headunlocks = new List<int>();
	public Transform RioterRef;
	public float Zmin;
	public float Zmax;
	public float Xmin;
	public float Xmax;
	public float Ymin;
	public float Ymax;
	public AnimationCurve ScaleCurve;
	[Range(0f, 1f)]
	public float Pos;
	internal bool Active;
	public static ScoreHeadplaceTest instance;
	private int mode;
	private float alarmcontinue = -1;
	private float startmovepos = -3;
	public ParticleSystem partunlock;
	private float unlockshine;
	public Transform Text1;
	public Transform Text2;
	public UnityEngine.UI.Text UI_Text1;
	public UnityEngine.UI.Text UI_Text2;
	private int read = 0;
	
	void Start () {
		instance = this;
		Transform parent = RioterRef.GetComponent<CuteRioter>().headContainer;
		
		SkinTexAdapt skin = RioterRef.GetChild(1).GetChild(1).GetComponent<SkinTexAdapt>();

		Glossary.GetWithFont("UI_JoinedRiot", UI_Text2);

		// Child 1 is the template head and already fills one slot, so childCount - 1 clones give
		// one slot per head. Slots start at child 1, which matches GetChild(i + 1) below.
		for (int i= 1; i < parent.childCount; i++) {
			Transform copyme = Instantiate(transform.GetChild(1));
			copyme.SetParent(transform, false);
		}

		heads = new Transform[parent.childCount];
		for (int i = 0; i < parent.childCount; i++) {
			// Each head gets its own material copy, so its _Unknown and _Hit values leave the
			// source heads and the other heads unchanged.
			Material copy = Instantiate(parent.GetChild(i).GetComponent<Renderer>().sharedMaterial);
			heads[i] = transform.GetChild(i + 1);
			heads[i].GetComponent<MeshFilter>().mesh = parent.GetChild(i).GetComponent<MeshFilter>().sharedMesh;
			heads[i].GetComponent<Renderer>().material = copy;
			heads[i].GetComponent<Renderer>().material.SetTexture("_MainTex", skin.RioterTex[skin.MeshTex[i]]);
			heads[i].GetComponent<Renderer>().enabled = false;

			// A stored -1, the default, means the head was never saved as unlocked; Play writes 1
			// for new unlocks.
			if (SaveLoad.GetInt("Head_" + i.ToString(), -1) == -1) {
				heads[i].GetComponent<Renderer>().material.SetFloat("_Unknown", 1);
			}

			// The head at index childCount - 5 is kept at zero scale here and again every frame in
			// Update.
			if (i == parent.childCount - 5)
				heads[i].localScale = Vector3.zero;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (Active) {
			for (int i = 0; i < heads.Length; i++) {
				if (heads[i] != null) {
					// ToNumber maps a head's distance from HeadDisplay onto 0..1. With HeadDisplay
					// 3, head 3 gets 0.5, heads at 6.5 or beyond get 0 and heads at -0.5 or below
					// get 1. At 0.5 the angle is PI, which puts the head at mid X and at Ymin and
					// Zmin; at either end it sits at Ymax and Zmax.
					float ToNumber = Mathf.Clamp01(0.5f - (i - HeadDisplay) / 7);
					float Test = ToNumber * Mathf.PI * 2;
					heads[i].localPosition = Vector3.right * Mathf.Lerp(Xmin, Xmax, 0.5f + Mathf.Sin(Test) / 2) + Vector3.up * Mathf.Lerp(Ymin, Ymax, 0.5f + Mathf.Cos(Test) / 2) + Vector3.forward * Mathf.Lerp(Zmin, Zmax, 0.5f + Mathf.Cos(Test) / 2);
					heads[i].localScale = Vector3.one * ScaleCurve.Evaluate(ToNumber);
					if (i == heads.Length - 5)
						heads[i].localScale = Vector3.zero;
					// Lerp clamps its factor, so the yaw eases from 390 to 240 as ToNumber goes
					// from 0 to 0.5 and stays at 240 beyond that.
					heads[i].localRotation = Quaternion.Euler(new Vector3(270, Mathf.Lerp(390f, 240f, ToNumber * 2f), 0f));
				}
			}

			if (mode == 0) {
				if (headanimpos < 1) {
					// headanimpos climbs over two seconds, and Min makes it land on exactly 1, so
					// the reveal below runs once per unlock.
					headanimpos = Mathf.Min(1, headanimpos + Time.deltaTime / 2);
					if (headanimpos == 1) {
						heads[headunlocks[read]].GetComponent<Renderer>().material.SetFloat("_Unknown", 0);
						displayerscore.Shake(0.4f);

						partunlock.transform.parent = heads[headunlocks[read]].transform;
						partunlock.transform.localPosition = Vector3.zero;
						partunlock.Play();
						unlockshine = 1;
						Sound.Manager.Animal_Unlock.Play();
						heads[headunlocks[read]].GetComponent<Renderer>().material.SetFloat("_Hit", unlockshine);
						UI_Text1.enabled = true;

						SaveLoad.SetInt("Notif_NewHead", 1);

						Glossary.GetWithFont("Animal_" + headunlocks[read].ToString(), UI_Text1);

						UI_Text2.enabled = true;
					}
				}

				// The shine fades from 1 to 0 in a quarter second while both texts ease from 0.6
				// to full scale; reaching 0 starts a three-second wait.
				if (unlockshine > 0) {
					unlockshine = Mathf.Max(0, unlockshine - Time.deltaTime * 4);
					heads[headunlocks[read]].GetComponent<Renderer>().material.SetFloat("_Hit", unlockshine);
					float scaletexts = AnimationCurve.EaseInOut(0f, 0.6f, 1f, 1f).Evaluate(1 - unlockshine);
					Text1.localScale = Vector3.one * scaletexts;
					Text2.localScale = Vector3.one * scaletexts;

					if (unlockshine == 0)
						alarmcontinue = 3;
				}

				HeadDisplay = AnimationCurve.EaseInOut(0, startmovepos, 1, headunlocks[read]).Evaluate(headanimpos);

				if (alarmcontinue > 0) {
					if (Input.GetButtonDown("Attack") || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && (ControllerInterface.Instance.GI_KeyDown("Input_Attack") || Input.anyKeyDown))) {
						alarmcontinue = 0;
					} else {
						alarmcontinue = Mathf.Max(0, alarmcontinue - Time.deltaTime);
					}
				}
				// An alarmcontinue of -1 means no wait is running. On the last unlock, mode 1
				// starts in this same frame; otherwise the next move starts from the head just
				// shown.
				if (alarmcontinue == 0) {
					if (read == headunlocks.Count - 1) {
						mode = 1;
					} else {
						mode = 0;
						startmovepos = headunlocks[read];
						read++;
						headanimpos = 0;
						alarmcontinue = -1;
						unlockshine = 0;
					}
					headanimpos = 0;
				}
			}

			if (mode == 1) {
				float prev = headanimpos;
				headanimpos = Mathf.Min(1, headanimpos + Time.deltaTime);
				if (prev < 0.5f && headanimpos >= 0.5f) {
					displayerscore.Step = 2;
				}
				// heads.Length + 4 is far enough that every head clamps to ToNumber 1 and leaves
				// the centre of the wheel.
				HeadDisplay = AnimationCurve.EaseInOut(0, headunlocks[read], 1, heads.Length + 4).Evaluate(headanimpos);

				Text1.localPosition += Vector3.right * Time.deltaTime * headanimpos * 10;
				Text2.localPosition += Vector3.right * Time.deltaTime * headanimpos * 10;
			}
		}
	}

	public void Play(Script_ScoreDisplayer display) {
		displayerscore = display;
		Active = true;

		for (int i = 0; i < heads.Length; i++) {
			heads[i].GetComponent<Renderer>().enabled = true;
		}

		partunlock.transform.parent = heads[headunlocks[read]].transform;
		partunlock.transform.localPosition = Vector3.zero;

		// Unlocks are saved as soon as Play runs, before the animation reveals them.
		for (int i = 0; i < headunlocks.Count; i++) {
			SaveLoad.SetInt("Head_" + headunlocks[i].ToString(), 1);
		}
	}
}
