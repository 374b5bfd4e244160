/*
 * Drives a laser emitter every frame. In edit mode LateUpdate only previews the cannon aim as a
 * debug line driven by SliderTest. In play mode it advances a phase through TotalLaserTime, turns
 * the cannon with the rotation curves and raycasts the beam. It then reads LaserPower to show
 * either the full three-part beam or a flickering thin charge line. Start picks one of Pack's
 * graphic children (0 plain or prop, 1 lethal, 2 boss) and caches its parts. While the beam is at
 * full weight, LaserEffect hits whatever lies along it and stores the endpoints that LateUpdate
 * uses for beam volume.
 */
using UnityEngine;

// Laser device, cast lethad ray and gives it visual effects (ie sound)

[ExecuteInEditMode ()]
public class LaserDevice : MonoBehaviour {
	
	/// <summary>
	/// Only read by the edit-mode preview, where it stands in for the phase p.
	/// </summary>
	[Header("Move this slider to test lasers")]
	[Range(0,1)]public float SliderTest;
	
	// Laser device / wall
	[Header("Laser rotation")]public bool EnableXRotate;
	public bool EnableYRotate;
	public bool EnableZRotate;
	/// <summary>
	/// Curves are evaluated at a phase in 0..1, and each result times 360 is added in degrees to a
	/// base of 90 around Z; a value of 0.25 adds 90 degrees.
	/// </summary>
	public AnimationCurve XRotation;
	public AnimationCurve YRotation;
	public AnimationCurve ZRotation;
	
	// motherfuker of a laser
	[Header("Laser power and duration")]public AnimationCurve LaserPower;
	/// <summary>
	/// Seconds for the phase to go from 0 to 1; the 0.5 minimum keeps the divisions by it away from
	/// zero.
	/// </summary>
	[Range(0.5f,20)]public float TotalLaserTime;
	/// <summary>
	/// Loop restarts the phase at 0; PingPong runs it up to 1 and back down, so one full swing
	/// lasts twice TotalLaserTime.
	/// </summary>
	public enum WrapLaser {PingPong, Loop};
	public WrapLaser LaserWrap;
	/// <summary>
	/// Lethal selects graphic child 1 (unless a prop), the building mask, 40 damage with sideways
	/// knockback, and a brighter random intensity.
	/// </summary>
	public bool Lethal;
	/// <summary>
	/// Shifts the phase earlier by LaserDelay/TotalLaserTime of a cycle; see the offset in
	/// LateUpdate.
	/// </summary>
	[Range(0,10)]public float LaserDelay;
	
	// Main variables
	
	// Layers                                                              
	public LayerMask Mask_Objects;                                                                                              
	/// <summary>
	/// Props and lethal lasers stop on this mask, others on Mask_Objects; Mask_Characters is only
	/// used for the hit sweep in LaserEffect.
	/// </summary>
	public LayerMask Mask_Buildings;   
	public LayerMask Mask_Characters;  
	
	LineRenderer LineRenderLaser;
	
	Device myDevice;
	Vector3 crowdpos;
	
	[Header("Editor Links")]                                                                                                                                     
	public Transform Pack; 
	public Transform Canon;
	Props propComp;
	
	// Visual effect
	ParticleSystem laserPersistence;

	/// <summary>
	/// When OverrideAimPoint is set, the cannon faces this point and the curves are read at phase
	/// 1.
	/// </summary>
	internal Vector3 AimPoint = Vector3.zero;
	/// <summary>
	/// Starts true so the first unpowered play frame runs the shutdown branch once and hides the
	/// beam.
	/// </summary>
	internal bool DeviceWasLit = true;
	internal bool OverrideAimPoint = false;
	/// <summary>
	/// Beam reach in units; replaced by MaxLenOverride when that is not -1, and by 100 for boss
	/// lasers while powered.
	/// </summary>
	float MaxLen = 20;
	public float MaxLenOverride = -1;
	internal bool isProp;
	
	public float LaserScaleFactor = 1;
	
	/// <summary>
	/// Once set, the device no longer counts as lit, though the beam keeps updating until weight
	/// fades to 0.
	/// </summary>
	internal bool Broken;
	
	/// <summary>
	/// Crowd-used lasers only harm type 1 characters, count kills, and can damage copters.
	/// </summary>
	internal bool UsedByCrowd;
	/// <summary>
	/// One-shot: the next LaserEffect call spawns an explosion at the beam end and clears it.
	/// </summary>
	internal bool FireExplosion;
	/// <summary>
	/// Phase accumulator, kept in [0,1) for Loop and [0,2) for PingPong.
	/// </summary>
	internal float laserpos;
	
	public bool BossLaser = true;
	public int damageOverride = -1;
	/// <summary>
	/// Replaces the curve power when not -1; for boss lasers a value of at least 1 also sets
	/// intense, which unmutes the boss sound.
	/// </summary>
	public float powerevaloverride = -1;
	ParticleSystem Part_Persistence;
	ParticleSystem Part_PersistenceChild;
	ParticleSystem Part_Glow;
	ParticleSystem Part_Load;
	LensFlare Flare_End;
	LensFlare Flare_Start;
	Transform End;
	Transform Begin;
	Transform Mid;
	Renderer Render_End;
	Renderer Render_Begin;
	Renderer Render_Mid;
	
	Transform GraphLaser;
	
	/// <summary>
	/// Tracks whether the full-beam visuals are shown, so they are toggled only on transitions.
	/// </summary>
	bool WasLit;
	
	ParticleSpiral Spiral;
	
	/// <summary>
	/// 1 while power is full and the device lit, then falls by 5 per second (0 after 0.2 s);
	/// LaserEffect only runs at exactly 1.
	/// </summary>
	float weight;
	
	AudioSource LaserBossSound;
	
	/// <summary>
	/// Set the first time charge power exceeds 0.3, so Part_Load.Play is issued only then.
	/// </summary>
	bool LoadPlaying;
	AudioSource mySource;

	
	bool IsSoundPlaying;
	/// <summary>
	/// Cleared at the top of every LateUpdate and set again by LaserEffect, which runs before the
	/// sound block in the same frame.
	/// </summary>
	bool MustPlaySound;
	Vector3 p1Sound;
	Vector3 p2Sound;

	internal bool RecordCopKillForAchievement;
	internal int KillsByLaser;

	
	// Init
	void Start ()
	{
		
		// Under ExecuteInEditMode nothing is cached in edit mode; the preview in LateUpdate
		// fetches components directly.
		if (!Application.isPlaying)
		{
			return;
		}
		
		if(BossLaser){
			
			// The boss loop plays from the start at volume 0; LateUpdate switches it between 0 and
			// 1 instead of starting and stopping it.
			LaserBossSound = gameObject.AddComponent<AudioSource>();
			LaserBossSound.spatialBlend = 0;
			LaserBossSound.clip = Sound.Manager.BigLaser.mysound;
			LaserBossSound.outputAudioMixerGroup = Sound.Manager.BigLaser.Output;
			LaserBossSound.loop = true;
			LaserBossSound.volume = 0;
			LaserBossSound.Play();
			
			
		}
		
		isProp = GetComponent<LaserProp>() != null;
		
		// Get gameObjects
		myDevice = GetComponent<Device>();
		propComp = GetComponent<Props>();
		LineRenderLaser = GetComponent<LineRenderer>();
		LineRenderLaser.useWorldSpace = true;
	
		if(!BossLaser){
			
			// The two conditions are complements, so exactly one assigns GraphLaser for non-boss
			// lasers.
			if(!Lethal || isProp){
				GraphLaser = Pack.GetChild(0);
			}
			if(Lethal && !isProp){
				GraphLaser = Pack.GetChild(1);
			}
			
		}else{
			GraphLaser = Pack.GetChild(2);
			Pack.GetChild(2).FindChild("Particle_MegaLaser").gameObject.SetActive(true);
			
			Spiral = Pack.GetChild(2).FindChild("Particle_MegaLaser").GetComponent<ParticleSpiral>();
			
		}
		
		GraphLaser.gameObject.SetActive(true);
		
		Part_Load = GraphLaser.FindChild("LaserStart").FindChild("RayLoad").GetComponent<ParticleSystem>();
		End = GraphLaser.FindChild("LaserEnd");
		Mid = GraphLaser.FindChild("LaserMid");
		Begin = GraphLaser.FindChild("LaserStart");
		
		Render_End = End.GetComponent<Renderer>();
		Render_Mid = Mid.GetComponent<Renderer>();
		Render_Begin = Begin.GetComponent<Renderer>();
		
		// All beam parts start hidden until LateUpdate sees full power.
		Render_End.enabled = false;
		Render_Mid.enabled = false;
		Render_Begin.enabled = false;
		
		Part_Glow = Mid.GetComponentInChildren<ParticleSystem>();
		Part_Load = Begin.GetComponentInChildren<ParticleSystem>();
		
		Flare_End =	End.GetComponentInChildren<LensFlare>();
		Flare_Start = Begin.GetComponentInChildren<LensFlare>();
		
		Part_Glow.enableEmission = false;
		Part_Load.enableEmission = false;
		
		Flare_End.brightness = 0;
		Flare_Start.brightness = 0;
		
		if (!isProp)
		{
			
			// Set canon orientation
			float p = 0;
			if(LaserWrap == WrapLaser.Loop){
				// Advances the phase by one frame; with TotalLaserTime 4 and deltaTime 0.02,
				// laserpos becomes 0.005.
				laserpos = (laserpos + Time.deltaTime / TotalLaserTime)%1;
				p = laserpos;
			}
			if(LaserWrap == WrapLaser.PingPong){
				laserpos = (laserpos + Time.deltaTime / TotalLaserTime)%2;
				// Folds the second half back: laserpos 1.3 gives p 0.7.
				if(laserpos >= 1){
					p = 2 - laserpos;
				}else{
					p = laserpos;
				}
			}
			
			Vector3 toeval = Vector3.forward * 90;
			
			if (EnableXRotate)
			{
				toeval = toeval + XRotation.Evaluate(p)*360*Vector3.right;
			}
			
			if (EnableYRotate)
			{
				toeval = toeval + YRotation.Evaluate(p)*360*Vector3.up;
			}
			
			if (EnableZRotate)
			{
				toeval = toeval + ZRotation.Evaluate(p)*360*Vector3.forward;
				
			}
			
			Canon.localRotation = Quaternion.Euler(toeval);
			
		}
		
		Part_Persistence = Pack.FindChild("Persistence").GetComponent<ParticleSystem>();
		Part_Persistence.Clear();
		Part_Persistence.enableEmission = false;
		
		Part_PersistenceChild = Part_Persistence.transform.GetChild(0).GetComponent<ParticleSystem>();
		Part_PersistenceChild.Clear();
		Part_PersistenceChild.enableEmission = false;
		
		// Silent looping source, not yet playing; LateUpdate starts or pauses it and sets its
		// volume from the beam's distance to the crowd.
		mySource=gameObject.AddComponent<AudioSource>();
		mySource.clip = Sound.Manager.LaserBeam.mysound;
		mySource.outputAudioMixerGroup = Sound.Manager.LaserBeam.Output;
		mySource.loop = true;
		mySource.volume = 0;
		mySource.playOnAwake = false;
		mySource.spatialBlend = 0;
	}
	
	void LateUpdate ()
	{
		
		// Read every frame so MaxLenOverride can be changed at run time.
		if(MaxLenOverride != -1){
			MaxLen = MaxLenOverride;
		}
		
		MustPlaySound = false;
		
		if (!Application.isPlaying)
		{
			
			if(!GetComponent<LaserProp>()){
				
				float p = GetComponent<LaserDevice>().SliderTest;
				
				Vector3 toeval = Vector3.forward * 90;
				
				if (GetComponent<LaserDevice>().EnableXRotate)
				{
					toeval = toeval + GetComponent<LaserDevice>().XRotation.Evaluate(p)*360*Vector3.right;
				}
				
				if (GetComponent<LaserDevice>().EnableYRotate)
				{
					toeval = toeval + GetComponent<LaserDevice>().YRotation.Evaluate(p)*360*Vector3.up;
				}
				
				
				if (GetComponent<LaserDevice>().EnableZRotate)
				{
					toeval = toeval + (GetComponent<LaserDevice>().ZRotation.Evaluate(p)*360+90)*Vector3.forward;
				}
				
				Vector3 pos = Pack.position;
				Color col = Color.white;
				// Red marks phases where the curve power reaches 1, white the harmless ones.
				if(GetComponent<LaserDevice>().LaserPower.Evaluate(p) >= 1){
					col = Color.red;
				}
				
				Debug.DrawLine(pos, pos + Canon.forward*10, col);
				
			}
				
			
			return;
		}
		
		bool doingTheEffect = false;
		Vector3 Aimedpoint = Vector3.zero;
		
		
		
		bool intense = false;
		
		// && binds tighter than ||, so a fading beam (weight above 0) keeps updating after power
		// is lost or the device breaks.
		if (myDevice.Lit && !Broken || weight > 0)
		{

			if(BossLaser){
				MaxLen = 100;
			}
			DeviceWasLit = true;
			
			
			float p = 0;
			
			if (!OverrideAimPoint)
			{
				if(LaserWrap == WrapLaser.Loop){
					laserpos = (laserpos + Time.deltaTime / TotalLaserTime)%1;
					p = laserpos;
				}else if(LaserWrap == WrapLaser.PingPong){
					laserpos = (laserpos + Time.deltaTime / TotalLaserTime)%2;
					if(laserpos >= 1){
						p = 2 - laserpos;
					}else{
						p = laserpos;
					}
				}
				// With LaserDelay 1 and TotalLaserTime 4 this adds 0.75, so phase 0.5 becomes
				// 0.25.
				p = (p+(1-LaserDelay/TotalLaserTime))%1;
				
				if(!isProp){
					Vector3 toeval = Vector3.forward * 90;
					
					if (EnableXRotate)
					{
						toeval = toeval + XRotation.Evaluate(p)*360*Vector3.right;
					}
					
					if (EnableYRotate)
					{
						toeval = toeval + YRotation.Evaluate(p)*360*Vector3.up;
					}
					
					
					if (EnableZRotate)
					{
						toeval = toeval + ZRotation.Evaluate(p)*360*Vector3.forward;
					}
					
					Canon.localRotation = Quaternion.Euler(toeval);
				}
			}else{
				// Aiming at AimPoint bypasses the curves; p is pinned to 1 for the power reads
				// below.
				Canon.forward = AimPoint - Canon.position;
				p = 1;
				
			}
			
			crowdpos = PlayerController.meanPointRioters;
			
			
			
			// The ray starts one unit behind Pack; the later dL-1 removes that unit from the drawn
			// length.
			Vector3 origin = Pack.position - Canon.forward;
			Ray ray = new Ray(origin, Canon.forward);
			RaycastHit hit;
			
			LayerMask maskToUse = Mask_Objects;
			
			if(isProp || Lethal){
				maskToUse = Mask_Buildings;
			}
			
			// Ground is the plane y = 0; only downward rays can meet it.
			Plane ground = new Plane(Vector3.up, Vector3.zero);
			
			bool doHitGround = false;
			Vector3 groundpoint = Vector3.zero;
			float dist = 0;
			
			// Check that we are not too far 
			bool toScan = false;
			
			Vector3 p1f = ray.origin;
			Vector3 p2f = origin+ray.direction.normalized*MaxLen;
			
			// Raycasts only when the start lies within 35 units (x and z) of the crowd mean or the
			// far end within 25. Otherwise the line positions are not updated, dL stays 1 and
			// LaserEffect is skipped.
			if((Mathf.Abs(p1f.x-crowdpos.x) < 35 && Mathf.Abs(p1f.z-crowdpos.z) < 35)){
				toScan = true;
			}
			
			if(!toScan && (Mathf.Abs(p2f.x-crowdpos.x) < 25 && Mathf.Abs(p2f.z-crowdpos.z) < 25)){
				toScan = true;
			}
			
			float dL = 1;
			
			if(toScan){
				
				if(ray.direction.y < 0 && ground.Raycast(ray, out dist)){
					
					doHitGround = true;
					groundpoint = ray.origin+ray.direction*dist;	
					
				}
				
				
				if (Physics.Raycast(ray, out hit, MaxLen, maskToUse))
				{
					
					Vector3 pos = hit.point;
					
					// A hit below ground level is clipped to where the ray meets y = 0.
					if(doHitGround && groundpoint.y > pos.y){
						pos = groundpoint;
					}
					
					LineRenderLaser.SetPosition ( 0, origin );
					LineRenderLaser.SetPosition ( 1, pos );
					
					dL = (pos-origin).magnitude;
					
					Aimedpoint = pos;
					
					doingTheEffect = true;
					
					// weight is updated further down, so this check uses the value left by the
					// previous frame.
					if(weight == 1){
						LaserEffect(origin, hit.point, hit, p);
					}

				}else{
					// A default RaycastHit has no collider, so LaserEffect's loop skips it.
					hit = new RaycastHit();
					
					Vector3 pos = origin+ray.direction.normalized*MaxLen;
					
					if(doHitGround){
						pos = groundpoint;
						
					}
					
					LineRenderLaser.SetPosition ( 0, origin );
					LineRenderLaser.SetPosition ( 1, pos );
					
					
					dL = (pos-origin).magnitude;
					
					if(weight == 1){
						LaserEffect(origin, pos, hit, p);
					}
					
				}
			}
			
			
			float intensity = 0;
			
			float actualPower = LaserPower.Evaluate(p);
			// Power only counts while the curve is flat or rising: if 0.5 reads 1 and 0.51 reads
			// 0.9, power is 0.
			if(LaserPower.Evaluate(p+0.01f)<actualPower){
				actualPower = 0;
			}
			if(powerevaloverride != -1){
				actualPower = powerevaloverride;
				if(actualPower >= 1 && BossLaser){
					intense = true;
				}
			}
			
			// Keeps the persistence effect from following the hit point while power is below full.
			if(actualPower < 1){
				doingTheEffect = false;
			}
			
			if (actualPower >= 1 && myDevice.Lit){
				weight = 1;
			}else{
				weight = Mathf.Max(0,weight - Time.deltaTime*5);
			}
			
			if(Spiral != null){
				Spiral.weight = weight;
			}
			
			// THE LASER IS ON, GIVE IT THE ACTUAL VISUAL WE WANT
			if (actualPower >= 1 ||weight > 0)
			{
				
				if(!WasLit){
					Part_Load.enableEmission = false;
					
					WasLit = true;
					Render_Begin.enabled = true;
					Render_End.enabled = true;
					Render_Mid.enabled = true;
					
					
					Part_Glow.enableEmission = true;
					Flare_End.enabled = true;
					Flare_Start.enabled = true;
					
				}
				
				if(Lethal){
					
					
					
					if(lastlasermat != 0){
						lastlasermat = 0;
					}
					
					intensity = Random.Range(1.3f,2f);
				}else{
					
					
					if(lastlasermat != 1){
						lastlasermat = 1;
					}
					
					intensity = Random.Range(0.9f,1.4f);
					
				}
				
				// The thin line is hidden while the three-part mesh draws the full beam.
				LineRenderLaser.SetWidth(0,0);
				
				// Cancels the parent's world scale along x: a parent scaled 2 gives Pack 0.5, back
				// to 1 in world space.
				Pack.localScale = Vector3.one / Pack.transform.parent.TransformVector(Vector3.right).magnitude;
				
				dL = dL-1;
				
				Begin.localScale = Vector3.one*intensity;
				End.localScale = Vector3.one*intensity;
				
				float sizepos1 = intensity*0.5f;
				float sizepos2 = 0.5f*intensity;
				
				Flare_End.brightness = intensity;
				Flare_Start.brightness = intensity;
				
				if(Spiral != null){
					Spiral.LaserLength = dL;
					
				}
				// Begin, End and the flares keep full intensity, while the middle section and the
				// positions below shrink with weight during a fade.
				intensity = intensity*weight;
				
				
				// sizepos1 + sizepos2 equals the unweighted intensity, so with dL 10 and intensity
				// 1.5 the z scale is (10-1.5)/0.5 = 17.
				Mid.localScale = new Vector3(intensity , intensity, (dL-sizepos2-sizepos1)/0.5f);
				Mid.localPosition = Vector3.forward*0.5f*intensity;
				// At weight 1 this is 0.75 + (10 - 0.75) = 10 for the example above, placing End
				// at the beam length.
				End.localPosition = Vector3.forward*(0.5f*intensity+(dL-sizepos1));
				
				// Rolls End among six 60-degree steps.
				End.localRotation = Quaternion.Euler(Vector3.forward*(270+Random.Range(0,6)*60));
				
			}
			
			// THE LASER IS OFF
			else
			{
				
				if(WasLit){
					Part_Load.enableEmission = true;
					if(Spiral != null){
						Spiral.LaserLength = 0;
					}
					WasLit = false;
					Render_Begin.enabled = false;
					Render_End.enabled = false;
					Render_Mid.enabled = false;
					
					
					Part_Glow.enableEmission = false;
					Part_Glow.Clear();
					Flare_End.enabled = false;
					Flare_Start.enabled = false;
				}
				
				
				
				
				// Charge line width goes from 0.3 at power 0 to 0.1 at power 1; power 0.5 gives
				// 0.2.
				intensity = 0.3f - Mathf.Clamp01(actualPower)/5;
				
				LineRenderLaser.SetWidth(intensity, intensity);
				
				
				if(!LoadPlaying){
					if(actualPower > 0.3f){
					LoadPlaying = true;
					Part_Load.Play();
					}
				}
				
				// Blinks as power rises: alpha is 0 when floor(power*30) is even. Power 0.5 gives
				// 15, odd, alpha 0.167; power 0.54 gives 16, even, alpha 0.
				LineRenderLaser.material.SetColor("_TintColor", new Color(0.5f,0.5f,0.5f, (Mathf.Floor(actualPower*30)%2 == 0?0:Mathf.Clamp01(actualPower/3)) ));
				
			} 
			
		}
		
		// The Laser does not receive power anymore and was on, stop it
		else if (DeviceWasLit)
		{
			// Runs once when power is lost, since DeviceWasLit is cleared here and set again only
			// while powered.
			Part_Load.enableEmission = false;
			if(Spiral != null){
				Spiral.LaserLength = 0;
			}
			DeviceWasLit = false;
			
			
			WasLit = false;
			
			LineRenderLaser.SetWidth(0,0);
			
			Render_Begin.enabled = false;
			Render_End.enabled = false;
			Render_Mid.enabled = false;
			
			Part_Glow.enableEmission = false;
			Part_Glow.Clear();
			Flare_End.enabled = false;
			Flare_Start.enabled = false;
			
		}
		
		if(BossLaser){
			if(intense){
				LaserBossSound.volume = 1;
			}else{
				LaserBossSound.volume = 0;
			}
			
		}
		
		if(laserPersistence != null && doingTheEffect)
		{
			laserPersistence.transform.position = Aimedpoint;
		}
		
		if(!MustPlaySound){
			
			if (IsSoundPlaying){
				mySource.Pause();
				IsSoundPlaying = false;
			}
			
		}
		else{
			
			bool mustPlaySound = false;
			if(!IsSoundPlaying){
				
				mustPlaySound = true;
				
				mySource.Play();
				IsSoundPlaying = true;
			}
			
			Vector3 p3 = PlayerController.meanPointRioters;
			
			
			// These steps find the point on the beam segment nearest the crowd. The point is p1
			// when the projection points backward, else the projection is capped at the segment
			// length.
			Vector3 ptp = Vector3.Project(p3-p1Sound,p2Sound-p1Sound);
			
			Vector3 newposToUse = p1Sound;
			
			if(Vector3.Dot(ptp.normalized,(p2Sound-p1Sound).normalized) > 0){
				newposToUse = p1Sound+Vector3.ClampMagnitude(ptp, (p2Sound-p1Sound).magnitude);
			}
			
			float age = Vector3.Distance(newposToUse, p3);
			
			float a = 10;
			float b = 20;
			
			float maxVol = 0.5f;
			
			// Full volume within 10 units, silent past 20, linear between: 15 units gives 0.5,
			// times maxVol 0.25.
			float vol = 1-Mathf.Clamp01((age-a)/(b-a));
			
			mySource.volume = vol * maxVol;
			
			// The start cue plays only on the frame the loop begins.
			if(mustPlaySound){
				Sound.Manager.LaserStart.Play(Random.Range(0.7f,2), vol*1);
			}
		}
	}
	
	
	public void Break ()
	{
		// Only the first call plays the electricity sound.
		if (!Broken)
		{
			Broken = true;
			Sound.Manager.Electricity.Play();
		}
	}


	public void LaserEffect(Vector3 p1, Vector3 p2, RaycastHit originalhit, float laserread)
	{
		
		// Endpoints are stored before the power check, so the beam sound runs even on frames that
		// do no damage.
		MustPlaySound = true;
		p1Sound = p1;
		p2Sound = p2;
		
		if (FireExplosion)
		{
			FireExplosion = false;
			ManagerGame.instance.Explosion( p2, 10f, false, 0, Particle.manager.ExplosionSimple);
		}
		
		// Reads the raw curve at laserread, so powerevaloverride does not apply to this check.
		if (LaserPower.Evaluate(laserread) < 1)
		{
			return;
		}
		 
		bool toDo = true;
		
		// While CutscenePos is 1, hits only apply when either beam end lies within 30 units (x and
		// z) of the crowd.
		if(AnarCam.instance.CutscenePos == 1){
			toDo = false;
			if((Mathf.Abs(p1.x-crowdpos.x) < 30 && Mathf.Abs(p1.z-crowdpos.z) < 30)){
				toDo = true;
			}
			
			if(!toDo && (Mathf.Abs(p2.x-crowdpos.x) < 30 && Mathf.Abs(p2.z-crowdpos.z) < 30)){
				toDo = true;
			}
		}
		
		if(toDo){
		//Rumble
		
			if(BossLaser && GetDistPointToLine(p1,p2,PlayerController.meanPointRioters) < 10){
				AnarCam.instance.Shake(0.2f, 0.8f);
			}
		
		// Raycast between p1 and p2 to eliminated targets
		Ray r = new Ray(p1, p2 - p1);
		
		RaycastHit[] hits = Physics.RaycastAll(r, (p2 - p1).magnitude, Mask_Characters);
		
		RaycastHit[] allHits = new RaycastHit[hits.Length+1];
		
		hits.CopyTo(allHits, 0);
		// Appends the hit that stopped the beam, so the blocking object is processed with the
		// characters swept along the beam.
		allHits[hits.Length] = originalhit;
		
		foreach (RaycastHit hit in allHits)
		{
			if (hit.collider != null)
			{
				
				// The first matching component decides the effect; each collider gets at most one
				// branch.
				if(hit.collider.GetComponent<LaserBar>()){
					
				
					hit.collider.GetComponent<LaserBar>().Break();
					
				}else if (hit.collider.GetComponent<CraneDevice>()){
					
					hit.collider.GetComponent<CraneDevice>().DetachHook();
					
				}else if (hit.collider.GetComponent<Props>())
				{
					// Props other than MonkeyBomb get a push of 5 along the beam plus 10 upward.
					if(!hit.collider.GetComponent<MonkeyBomb>()){
						
						Rigidbody ro = hit.collider.GetComponent<Rigidbody>();
						
						if(ro){
							hit.collider.GetComponent<Rigidbody>().AddForce((p2-p1).normalized*5+Vector3.up*10);
						}
						
					}
					
				}else if (hit.collider.name == "LaserBossDetector")
				{
					// Boss legs only take damage from a LaserProp that is not attached.
					if(GetComponent<LaserProp>() && !GetComponent<LaserProp>().Attached){
						SpiderBoss.Instance.DamageLeg(hit.collider.gameObject);
					}
					
				}else{
					
					CuteCharacters cc = hit.collider.GetComponent<CuteCharacters>();
					
					if(cc != null){
						
						if(UsedByCrowd == false || (UsedByCrowd == true && cc.type == 1)){
							
							
							int dammage = 10;
							
							GameObject thecarrier = gameObject;
							if(propComp)
							{
								// When carried as a prop, the carrier is credited as the damage
								// source.
								thecarrier = propComp.carrier;
							}
							if(Lethal)
							{
								dammage = 40;
								if (damageOverride != -1)
								{
									dammage = damageOverride;
								}
								Vector3 npos = cc.poscomingfrom;
								// The beam direction turned 90 degrees about y gives a horizontal
								// side direction. The dot sign picks which side to knock the
								// character toward, at 13 units; dot values below 1 push toward
								// -forward.
								Vector3 forward = (Quaternion.Euler(Vector3.up*90)*(p2-p1));
								forward.Normalize();
								float sign = Vector3.Dot(forward,npos-transform.position);
								
								
								if(sign >= 1){
									cc.LaserDamage(dammage, thecarrier, forward*13,true);
								}else{
									cc.LaserDamage(dammage, thecarrier, (-forward)*13,true);
								}
								
								
							}
							else{
								
								cc.LaserDamage(dammage, thecarrier, Vector3.zero, false);
							}

							if(UsedByCrowd){
								// Counts a kill only when this hit leaves the character's life at
								// 0 or below.
								if(cc.life <= 0){
									KillsByLaser++;
								}
									
							}
						}
						
					}else{
						
						if(UsedByCrowd){
							Copter cp = hit.collider.GetComponent<Copter>();

							if(cp){
								cp.Damage(10);
							}
						}
						
					}
				}
			}
		}
		
		
		
		
		}
	}
	
	
	/// <summary>
	/// Distance from point to the line through origin and point2, with the projected part capped at
	/// the segment length. For origin (0,0,0), point2 (10,0,0) and point (5,3,0) the result is 3;
	/// for (15,3,0) it is the 5.83 to point2.
	/// </summary>
	public float GetDistPointToLine(Vector3 origin, Vector3 point2, Vector3 point){
		Vector3 pa = origin - point;
		Vector3 ba = point2 -  origin;
		Vector3 pdist = pa - Vector3.ClampMagnitude(Vector3.Dot(pa, ba.normalized)*ba.normalized,(point2-origin).magnitude);
		return pdist.magnitude;
	}
	
	int lastlasermat = -1;
	
	/// <summary>
	/// Switches to graphic child 1 and hides children 0 and 2; Start assigns the same fields, so
	/// calling this before Start runs would be undone.
	/// </summary>
	public void SetForUseCrowd(){
		UsedByCrowd = true;
		
		
		GraphLaser = Pack.GetChild(1);
		Pack.GetChild(0).gameObject.SetActive(false);
		Pack.GetChild(2).gameObject.SetActive(false);
		
		GraphLaser.gameObject.SetActive(true);
		
		Part_Load = GraphLaser.FindChild("LaserStart").FindChild("RayLoad").GetComponent<ParticleSystem>();
		End = GraphLaser.FindChild("LaserEnd");
		Mid = GraphLaser.FindChild("LaserMid");
		Begin = GraphLaser.FindChild("LaserStart");
		
		Render_End = End.GetComponent<Renderer>();
		Render_Mid = Mid.GetComponent<Renderer>();
		Render_Begin = Begin.GetComponent<Renderer>();
		
		Render_End.enabled = false;
		Render_Mid.enabled = false;
		Render_Begin.enabled = false;
		
		Part_Glow = Mid.GetComponentInChildren<ParticleSystem>();
		Part_Load = Begin.GetComponentInChildren<ParticleSystem>();
		
		Flare_End =	End.GetComponentInChildren<LensFlare>();
		Flare_Start = Begin.GetComponentInChildren<LensFlare>();
		
		Part_Glow.enableEmission = false;
		Part_Load.enableEmission = false;
		
		Flare_End.brightness = 0;
		Flare_Start.brightness = 0;
	}
}
