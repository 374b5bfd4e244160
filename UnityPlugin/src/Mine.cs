/*
 * Runs a proximity mine through idle, armed, hacked and exploded states. While idle it blinks its
 * ring and emission when the players are near. OnTriggerEnter, Engage and StompLaunch arm it, and
 * an armed mine counts down from TimeToExplode. At zero it arms every idle, unhacked mine whose
 * radius overlaps its own, then calls DestroyMine. Disengage turns an idle mine into a physics
 * prop, and Engage turns it back into a mine. Start must run first, because it sets up the
 * per-mine materials, the sign and the flare that every other method uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class Mine : MonoBehaviour
	{
		[Range(0f, 10f), Header("Adjust mine radius")]
		public float Radius;
		public float fixedSlowBlink;
		public bool FakeMine;
		public ParticleSystem FakeMinePop;
		[HideInInspector]
		public Renderer DisabledSign;
		[HideInInspector]
		public Renderer DisabledSign2;
		[HideInInspector]
		public Color FlareColorOn;
		[HideInInspector]
		public Color FlareColorOff;
		[HideInInspector]
		public Color ColorOffensive;
		[HideInInspector]
		public ParticleSystem MineSparks;
		[HideInInspector]
		public ParticleSystem EngageParts;
		[HideInInspector]
		public AnimationCurve RadiusCurve;
		[HideInInspector]
		public CuteCop cuteCopOn;
		[HideInInspector]
		public float explosionForce = 25f;
		[HideInInspector]
		public float explosionForceAfterHack = 90f;
		internal MineWeakPoint WeakPoint;
		internal bool FixedOnProp;
		internal bool Amorced;
		internal bool Hacked;
		internal List<Mine> listtodeletefrom;
		private bool wasHacked;
		private bool mineDestroyed;
		private float RadiusVisibility = 1f;
		private float TimeToExplode = 0.4f;
		private float maxtimeexplode;
		private float SlowBlink;
		private Mine[] Mines;
		private Material ring;
		private Material minemat;
		private Transform sign;
		private LensFlare flare;
		private Vector3 mypos;
		public Props myProp;
		
		
		public void Start() {
			if (transform.FindChild("DisabledMine")) {
				transform.FindChild("DisabledMine").localScale = Vector3.one * 2f;
			}
			// The edit-mode helper is removed at runtime.
			Destroy(GetComponent<MineEditor>());
			DisabledSign2.enabled = false;
			DisabledSign.enabled = false;
			mypos = transform.position;
			GetComponent<SphereCollider>().radius = Radius;
			if (fixedSlowBlink != 0) {
				SlowBlink = fixedSlowBlink;
			}
			else {
				// A random blink phase keeps mines from blinking in step unless fixedSlowBlink
				// sets one.
				SlowBlink = UnityEngine.Random.Range(0f, 1f);
			}
			// The list is gathered once, so mines created later are not reached by chain
			// reactions.
			Mines = FindObjectsOfType<Mine>();
			if (Mines == null) {
				Mines = FindObjectsOfType<Mine>();
			}
			maxtimeexplode = TimeToExplode;
			transform.GetChild(1).localScale = Vector3.one * Radius * 2.3f;
			sign = transform.GetChild(1);
			// Each mine gets its own copy of the ring and body materials, so the colour changes in
			// Update affect only this mine.
			ring = (Material)UnityEngine.Object.Instantiate(sign.GetComponent<Renderer>().material);
			sign.GetComponent<Renderer>().material = ring;
			minemat = (Material)UnityEngine.Object.Instantiate(transform.GetChild(0).GetComponent<Renderer>().material);
			transform.GetChild(0).GetComponent<Renderer>().material = minemat;
			sign.localScale = Vector3.one * Radius * 2.3f;
			flare = transform.GetChild(2).GetComponent<LensFlare>();
			flare.enabled = true;
			transform.GetChild(1).GetChild(0).localScale = Vector3.one;
			DisabledSign.enabled = false;
			DisabledSign2.enabled = false;
		}
		
		
		private void Update() {
			// Hacked or carried mines shrink their radius ring over 0.5 s, shaped by RadiusCurve,
			// and hide its renderers at zero. Otherwise the ring grows back. Its renderers are
			// turned back on in Engage when it is on the ground.
			if (Hacked || FixedOnProp) {
				if (RadiusVisibility > 0) {
					RadiusVisibility = Mathf.Max(0f, RadiusVisibility - (Time.deltaTime * 2f));
					transform.GetChild(1).localScale = Vector3.one * Radius * 2.3f * RadiusCurve.Evaluate(RadiusVisibility);
					if (RadiusVisibility == 0) {
						sign.GetComponent<Renderer>().enabled = false;
						sign.GetChild(0).GetComponent<Renderer>().enabled = false;
					}
				}
			}
			else if (RadiusVisibility < 1) {
				RadiusVisibility = Mathf.Min(1f, RadiusVisibility + (Time.deltaTime * 2f));
				transform.GetChild(1).localScale = Vector3.one * Radius * 2.3f * RadiusCurve.Evaluate(RadiusVisibility);
			}
			if (Amorced) {
				flare.enabled = true;
				SlowBlink = (SlowBlink + (Time.deltaTime * 5f)) % 1f;
				// Mathf.Lerp clamps its factor to 0..1, so s stays at 1 for most of the upper half
				// of the sine wave and at 0 for most of the lower half. At SlowBlink 0 the factor
				// is 0.5, giving s 0.5.
				float s = Mathf.Lerp(0f, 1f, 0.5f + Mathf.Sin(SlowBlink * Mathf.PI * 2));
				minemat.SetColor("_EmissionColor", new Color(s, s, s, 1));
				ring.SetColor("_TintColor", new Color(ColorOffensive.r, ColorOffensive.g, ColorOffensive.b, s));
				// Fires on the frame the countdown first drops below maxtimeexplode. With the
				// default 0.4 that is the first armed frame; a larger specialTimer delays it.
				if (TimeToExplode >= maxtimeexplode && TimeToExplode - Time.deltaTime < maxtimeexplode) {
					Sound.Manager.MineActivate.Play();
				}
				TimeToExplode = Mathf.Max(0f, TimeToExplode - Time.deltaTime);
				if (TimeToExplode <= 0) {
					foreach (Mine OtherMine in Mines) {
						if (OtherMine != null) {
							if (!OtherMine.Amorced && !OtherMine.Hacked) {
								// Chain reaction: with radii 3 and 2, another mine 4.5 away is
								// armed, because 4.5 < 5.
								if (Vector3.Distance(transform.position, OtherMine.transform.position) < (Radius + OtherMine.Radius)) {
									OtherMine.Amorced = true;
								}
							}
						}
					}
					DestroyMine();
				}
			}
			else {
				Vector3 plaPos = PlayerController.meanPointRioters;
				// Idle blinking runs only within 15 units on both x and z, which is a square
				// region, or always when fixedSlowBlink is set.
				if (Mathf.Abs(plaPos.x - mypos.x) < 15f || this.fixedSlowBlink != 0) {
					if (Mathf.Abs(plaPos.z - mypos.z) < 15f || this.fixedSlowBlink != 0) {
						SlowBlink = (SlowBlink + (Time.deltaTime / 2f)) % 1f;
						ring.SetColor("_TintColor", new Color(ColorOffensive.r, ColorOffensive.g, ColorOffensive.b, Mathf.Lerp(0.1f, 0.7f, 0.5f + Mathf.Sin(SlowBlink * Mathf.PI * 2))));
						float s = Mathf.Lerp(0f, 0.4f, 0.5f + Mathf.Sin(SlowBlink * Mathf.PI * 2));
						minemat.SetColor("_EmissionColor", new Color(s, s, s, 1));
						flare.brightness = s * 2.5f;
					}
				}
			}
		}
		
		
		public void DestroyMine() {
			// mineDestroyed makes repeated calls, for example from chained explosions, do nothing
			// after the first.
			if (!this.mineDestroyed) {
				this.mineDestroyed = true;
				if (listtodeletefrom != null) {
					this.listtodeletefrom.Remove(this);
				}
				float force = this.explosionForce;
				if (wasHacked) {
					force = this.explosionForceAfterHack;
				}
				int ownertype = -1;
				// Owner type 1 is used only for a hacked mine whose parent is neither tagged
				// "Terrain" nor named "Props"; otherwise it is -1.
				if (wasHacked && this.transform.parent != null && this.transform.parent.tag != "Terrain" && this.transform.parent.name != "Props") {
					ownertype = 1;
				}
				if (!FakeMine) {
					ManagerGame.instance.Explosion(transform.position, force, false, ownertype, Particle.manager.ExplosionSimple, this.gameObject, true, this.Radius, false);
					this.myProp.ThrownEffect();
					Destroy(this.gameObject, 0.01f);
					AnarCam.instance.Shake(1f, 0.8f);
					Particle.manager.MineSparkles.PlayOneShot(transform.position + Vector3.up * 0.5f);
					if (cuteCopOn != null) {
						cuteCopOn.cowardFactor = cuteCopOn.cowardFactorBase;
					}
					if (WeakPoint != null) {
						WeakPoint.Damage(this);
					}
				}
				else {
					// A fake mine only pops and hides its renderers, then is destroyed after 2 s
					// instead of exploding.
					Sound.Manager.PartyPooper.Play(transform.position);
					Sound.Manager.BalloonBurst.Play();
					FakeMinePop.Play();
					transform.GetChild(0).GetComponent<Renderer>().enabled = false;
					transform.GetChild(1).GetComponent<Renderer>().enabled = false;
					transform.GetChild(1).GetChild(0).GetComponent<Renderer>().enabled = false;
					flare.enabled = false;
					Destroy(this.gameObject, 2f);
				}
			}
		}
		
		
		public void OnTriggerEnter(Collider col) {
			// Contact can arm only an idle, unhacked mine that is not fixed on a prop. Characters
			// arm it; props moving faster than 3 arm it unless the prop is itself a hacked mine;
			// any StompableObject arms it.
			if (!Amorced && !this.Hacked && !this.FixedOnProp) {
				if (col.tag == "Character") {
					Amorced = true;
					if (col.GetComponent<CuteRioter>()) {
						bool accepted = true;
						if (transform.parent != null) {
							{
								if (transform.parent.tag == "Character") {
									accepted = false;
								}
							}
						}
						if (accepted)
						{
							// A rioter that is not parented to a Character makes a later hacked
							// explosion use the normal force.
							explosionForceAfterHack = this.explosionForce;
						}
					}
				}
				else if (col.GetComponent<Props>()) {
					bool isHackedMine = false;
					if (col.GetComponent<Mine>()) {
						if (col.GetComponent<Mine>().Hacked) {
							isHackedMine = true;
						}
					}
					if (col.GetComponent<Rigidbody>()) {
						if (col.GetComponent<Rigidbody>().velocity.magnitude > 3f && !isHackedMine) {
							Amorced = true;
						}
					}
				}
				else if (col.GetComponent<StompableObject>()) {
					Amorced = true;
				}
			}
		}
		
		
		public void Disengage(bool partial = false) {
			// Runs only from the idle state. Radius drops to 2, which shortens both chain reach
			// and the blast radius passed to Explosion. With partial set, the colliders and
			// gravity are left as they are.
			if (!Amorced && !FixedOnProp && WeakPoint == null && !Hacked) {
				Sound.Manager.OverheatSizzle.Play();
				wasHacked = true;
				Sound.Manager.MineDisengage.Play();
				MineSparks.Play();
				flare.color = FlareColorOff;
				Hacked = true;
				Radius = 2f;
				DisabledSign2.enabled = true;
				DisabledSign.enabled = true;
				tag = "Props";
				if (!partial) {
					GetComponent<BoxCollider>().enabled = true;
					GetComponent<Rigidbody>().useGravity = true;
					GetComponent<SphereCollider>().enabled = false;
				}
			}
		}
		
		
		public void Engage(bool OnGround, bool AutoAmorce, float specialTimer = -1, bool keepRigid = false) {
			EngageParts.Play();
			Sound.Manager.MineEngage.Play();
			// -1 keeps the current TimeToExplode; maxtimeexplode is not changed.
			if (specialTimer != -1) {
				TimeToExplode = specialTimer;
			}
			flare.color = FlareColorOn;
			if (OnGround) {
				sign.GetComponent<Renderer>().enabled = true;
				sign.GetChild(0).GetComponent<Renderer>().enabled = true;
			}
			tag = "Mine";
			// Unless keepRigid is set, the mine is frozen in place, with gravity off and velocity
			// cleared, and acts only through its trigger sphere.
			if (!keepRigid) {
				GetComponent<BoxCollider>().enabled = false;
				GetComponent<Rigidbody>().useGravity = false;
				GetComponent<Rigidbody>().velocity = Vector3.zero;
				GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			}
			else {
			}
			GetComponent<SphereCollider>().enabled = true;
			DisabledSign2.enabled = false;
			DisabledSign.enabled = false;
			Hacked = false;
			if (AutoAmorce) {
				Amorced = true;
			}
		}
		
		
		public void StompLaunch(Vector3 stompcenter) {
			if (!FixedOnProp) {
				Amorced = true;
				Rigidbody RigBody = GetComponent<Rigidbody>();
				RigBody.isKinematic = false;
				RigBody.useGravity = true;
				GetComponent<BoxCollider>().enabled = true;
				// The push is horizontal, away from the stomp. A mine at (3,0,4) with the stomp at
				// the origin gets (0.6,0,0.8)·20 plus up, which is (12,1,16).
				Vector3 awayVec = transform.position - stompcenter;
				awayVec = new Vector3(awayVec.x, 0, awayVec.z).normalized;
				RigBody.velocity = RigBody.velocity + (awayVec * 20f + Vector3.up);
				RigBody.freezeRotation = true;
				RigBody.interpolation = RigidbodyInterpolation.Interpolate;
			}
		}
	}
