/*
 * Drives one level marker on a map: UpdateFlagAnim is meant to be called every frame and moves the
 * marker through hidden, flag-appearing and completion-filling stages. The stage depends on
 * Unlocked, CanVisit, LeadsToBoss and LeadsToCutscene. It returns true only on the frame
 * Completion reaches 1. The caller's showselector flag is cleared while completion fills and set
 * again when it finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


	[Serializable]
	public class LevelMapLink
	{
		public string Name = string.Empty;
		public string SceneName = string.Empty;
		public string UnlockKey = string.Empty;
		public string SpecialCityUnlock = string.Empty;
		public bool ShowFullData;
		public UnityEngine.Object SceneObject;
		internal bool CanVisit;
		internal bool Unlocked;
		public bool LandMarkForMenu;
		public GameObject Point;
		public GameObject[] LinkedPoints;
		public bool LeadsToCutscene;
		public bool LeadsToBoss;
		public int NumberOfLinks;
		public Sprite ThumbNail;
		public int NeedRioterSaved;
		internal Vector3 StartObjectScale;
		internal string RealLevelName;
		public Transform MiniObject;
		internal SpriteRenderer SprPoint;
		internal Renderer RenderCylinder;
		internal bool MustUpdateColor;
		/// <summary>
		/// Starts at -1; nothing in this class reads it or LerpToCompleteColor.
		/// </summary>
		internal float LerpToVisitColor = -1f;
		internal float LerpToCompleteColor;
		[HideInInspector]
		public GameObject Flag;
		[HideInInspector]
		public GameObject[] Paths;
		[HideInInspector]
		public GameObject[] PathsCompletion;
		[HideInInspector]
		public float Completion;
		private float flaganimpos;
		public List<int> AnimalsInside = new List<int>();
		internal string[] KeyUnlockWhenComplete;
		/// <summary>
		/// Starts at -20 so that a first call with any other angle writes the flag rotation.
		/// </summary>
		private float lastangle = -20;
		private bool MustUpdateScale = true, MustUpdateFlagLocalRot;
		private Vector3 miniScaleBase, miniScaleSet;
		
		
		public bool UpdateFlagAnim(AnimationCurve flagcurve, float angle, ref bool showselector) {
			// A marker stays hidden unless it is unlocked, leads to a boss, or is a visitable
			// cutscene link. MustUpdateScale is never set back to true in this class, so the zero
			// scale is written only once per instance.
			if ((!this.Unlocked && !this.LeadsToBoss) && (!this.CanVisit || !this.LeadsToCutscene)) {
				this.Completion = 0f;
				if (this.MustUpdateScale) {
					this.MustUpdateScale = false;
					this.Flag.transform.localScale = Vector3.zero;
				}
				this.flaganimpos = 0f;
				return false;
			}
			else if ((this.flaganimpos >= 1f) && (this.Completion < 1f) && this.Unlocked) {
				this.Completion = Mathf.Min(1f, this.Completion + (Time.deltaTime * 0.9f));
				showselector = false;
				if (this.Completion == 1f) {
					if (this.KeyUnlockWhenComplete != null) {
						for (int i = 0; i < this.KeyUnlockWhenComplete.Length; i++) {
							// Keys already saved as 1 are left alone; any other value, or a
							// missing key (read as -1), is set to 0.
							if (SaveLoad.GetInt(this.KeyUnlockWhenComplete[i], -1) != 1) {
								SaveLoad.SetInt(this.KeyUnlockWhenComplete[i], 0);
							}
						}
					}
					showselector = true;
					return true;
				}
			}
			// flaganimpos rises at 1.4 per second, about 0.7 s in total. On each of those frames
			// the flag is re-parented to Point, reset in scale and position, and the clap is
			// restarted for cutscene links.
			if (this.flaganimpos < 1f) {
				this.flaganimpos = Mathf.Min(1f, this.flaganimpos + (Time.deltaTime * 1.4f));
				this.Flag.transform.parent = this.Point.transform;
				this.Flag.transform.localScale = Vector3.one;
				if (this.LeadsToCutscene) {
					this.Flag.transform.GetChild(4).GetComponent<Animation>().Play("clap");
				}
				this.Flag.transform.localPosition = Vector3.zero;
			}
			// Caches the angle so the rotation is rebuilt only on frames where it changes.
			if (angle != this.lastangle) {
				this.lastangle = angle;
				this.MustUpdateFlagLocalRot = true;
			}
			if (this.MustUpdateFlagLocalRot) {
				this.Flag.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, angle));
				this.MustUpdateFlagLocalRot = false;
			}
			if (this.MiniObject != null) {
				// The selector sets the pop scale before this; angle 8 makes it 10% larger. A scale
				// still as this set it last frame is not multiplied again.
				if (this.MiniObject.localScale != this.miniScaleSet) {
					this.miniScaleBase = this.MiniObject.localScale;
				}
				this.miniScaleSet = this.miniScaleBase * (1 + angle / 80f);
				this.MiniObject.localScale = this.miniScaleSet;
			}
			return false;
		}
		
		
		/// <summary>
		/// Replays the clap on the flag's fifth child, only for cutscene links.
		/// </summary>
		public void Bounce() {
			if (this.LeadsToCutscene) {
				this.Flag.transform.GetChild(4).GetComponent<Animation>().Play("clap");
			}
		}
	}
