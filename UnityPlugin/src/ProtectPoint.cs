/*
 * Moves an escorted cart along a chain of path points. In the editor it rebuilds that chain from
 * its first child's children, flattens each point to y = 0, turns each toward the next and draws
 * debug lines. At play time FixedUpdate moves the rigidbody toward the current point. Update
 * handles what happens on arrival (timed stops, barrack waves, copters, alarm, doors) and
 * positions the life panel over the cart on screen. Movement is gated by canMove: arrival events
 * clear it, and a finished timer, ended waves or an opened door set it again. ProtectPointSaddle
 * starts the run by setting hasStarted and canMove. After the last point a bomb deploys over
 * TimeToDeployBomb seconds, then the objective completes; Damage lowers life and at zero plays a
 * destruction sequence that loses the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Update also runs in the editor, which is why Start and Update both branch on
/// Application.isPlaying.
/// </summary>
[ExecuteInEditMode]

public class ProtectPoint : MonoBehaviour {

	private Rigidbody rigidProtect;
	public int startLife = 500;
	/// <summary>
	/// Damage clamps this to 0, and Start resets it to startLife.
	/// </summary>
	public int life = 500;
	public float radiusCanAttack = 3;

	public ParticleSystem[] particlesLife;
	public GameObject[] objectLife;
	public ParticleSystem[] particlesDamage;
	public ParticleSystem particlesStopped;
	public ParticleSystem particleElecStop;
	private GameObject graph;
	private Vector3 basePosition;

	public Transform saddleGraph;

	/// <summary>
	/// The shake plays while actTimeShake &lt; timeShake, so setting actTimeShake to 0 restarts it.
	/// </summary>
	private float timeShake = 0.5f;
	public AnimationCurve shakeCurve;
	private float actTimeShake;
	public float shakeForce = 0.1f;

	private Objectif objectif;
	public float timeCompleteObjectif = 150;

	public bool hasStarted;

	/// <summary>
	/// Index of the next target in pathPosition; once it reaches the count, the cart stops moving.
	/// </summary>
	private int indexPath = 0;
	public ProtectPathPoint[] path;
	private static Color rayColor = Color.red;
	private static Color rayColorRotation = new Color (1, 0.1f, 0);

	/// <summary>
	/// Snapshot of the point positions taken in Start, so moving path points during play does not
	/// change the route.
	/// </summary>
	private List<Vector3> pathPosition = new List<Vector3>();
	/// <summary>
	/// Counts up toward timeWait during a timed stop; movement resumes when it reaches timeWait.
	/// </summary>
	private float actTimeWait;
	private float timeWait;
	public bool canMove = true;

	public float speed = 3;
	public float slowSpeed = 3;
	public float speedRotation = 5;

	/// <summary>
	/// Barracks whose waves must all end before the cart moves again.
	/// </summary>
	private List<Barrack> actBarracks = new List<Barrack>();

	private DoorOpenCheck doorCheck;
	/// <summary>
	/// -1 means no alarm; otherwise it counts seconds since an alarm point was reached.
	/// </summary>
	private float alarmalert = -1;

	private bool foundLifeBar;
	private Transform CartPanel;
	private Transform DeployPanel;
	/// <summary>
	/// Panel appear progress from 0 to 1, mapped to scale through PanelScaleCurve.
	/// </summary>
	private float AppearPanel;
	public AnimationCurve PanelScaleCurve;
	private Camera mainCam;
	private RectTransform panelPos;
	private Image LifeBarUI;
	private Image DeployUI;
	/// <summary>
	/// Seconds during which a recent hit keeps the life panel shown; Damage sets it to 6.
	/// </summary>
	private float hitCoolDown;

	public AudioSource BikeSound;

	void Start () {
		if(Application.isPlaying){
			BikeSound = GetComponent<AudioSource>();
			BikeSound.volume = 0;

			life = startLife;
			actTimeShake = timeShake;
			
			rigidProtect = GetComponent<Rigidbody>();
			
			objectif = GetComponent<Objectif>();
			
			graph = transform.FindChild("Graph").gameObject;
			foreach (ProtectPathPoint p in path) {
				pathPosition.Add(p.transform.position);
			}
			
			basePosition = graph.transform.localRotation.eulerAngles;
			
			// If several points match DebugPath, the last match wins; the cart then sits exactly
			// on it, so that point's arrival events fire on the first moving frame.
			if (DebugPath != null && UseDebugPath) {
				for(int i = 0; i < path.Length; i++){
					if(path[i].transform == DebugPath){
						transform.position = path[i].transform.position;
						indexPath = i;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Taken from each point on arrival and kept until the next arrival, so the slow speed applies
	/// to the segment after a slow point.
	/// </summary>
	bool SlowPoint;
	
	
	// Update is called once per frame
	void Update () {
		if(!Application.isPlaying){
			
			// Rebuilt every editor frame from the first child's children, so edits made directly
			// to the array are overwritten.
			path = new ProtectPathPoint[transform.GetChild(0).childCount];
			
			for(int i = 0; i < path.Length; i++){
				path[i] = transform.GetChild(0).GetChild(i).GetComponent<ProtectPathPoint>();
			}
			
			if(path.Length > 0 && path.Length >= 1){
				for(int i = 0; i < path.Length; i++){
					if(path[i]){
						path[i].transform.position = new Vector3(path[i].transform.position.x, 0, path[i].transform.position.z);
					}
					
					if(i < path.Length -1){
						// Each point faces the next one; the last copies the rotation of the one
						// before it.
						path[i].transform.rotation = Quaternion.LookRotation(path[i + 1].transform.position - path[i].transform.position, Vector3.up);
					}
					else{
						path[i].transform.rotation = path[i - 1].transform.rotation;	
					}
					
					if(i > 0){
						if(path[i - 1] && path[i]){
							Debug.DrawLine(path[i - 1].transform.position, path[i].transform.position, rayColor);
						}
					}
					else if(path[0]){
						// The first segment is drawn from the cart itself to path[0].
						Debug.DrawLine(transform.position, path[0].transform.position, rayColor);
					}
					
					if(path[i].barracks != null){
						for(int j = 0; j < path[i].barracks.Length; j++){
							if(path[i].barracks[j] != null){
								Vector3 posBarrack = path[i].barracks[j].transform.position;
								Debug.DrawLine(path[i].transform.position, new Vector3(posBarrack.x, 0, posBarrack.z), Color.green);
							}
						}
					}
					
					if(path[i].doorOpeningWait != null){
						Debug.DrawLine(path[i].transform.position, new Vector3(path[i].doorOpeningWait.transform.position.x,0,path[i].doorOpeningWait.transform.position.z), Color.Lerp(Color.red, Color.yellow, 0.4f));
					}
					ProtectPathPoint point= path[i];
					
					// These three lines draw an arrowhead 0.5 above the ground showing the point's
					// facing.
					Debug.DrawLine(point.transform.right * 0.5f + point.transform.position + new Vector3(0, 0.5f, 0) + point.transform.forward * -0.3f,
					               point.transform.position + point.transform.forward * 0.8f + new Vector3(0, 0.5f, 0),
					               rayColorRotation);
					Debug.DrawLine(point.transform.right * -0.5f + point.transform.position + new Vector3(0, 0.5f, 0) + point.transform.forward * -0.3f,
					               point.transform.position + point.transform.forward * 0.8f + new Vector3(0, 0.5f, 0),
					               rayColorRotation);
					Debug.DrawLine(point.transform.right * -0.5f + point.transform.position + new Vector3(0, 0.5f, 0) + point.transform.forward * -0.3f,
					               point.transform.right * 0.5f + point.transform.position + new Vector3(0, 0.5f, 0) + point.transform.forward * -0.3f,
					               new Color(rayColorRotation.r, rayColorRotation.g, rayColorRotation.b, 0.4f));
					
				}
			}
		}
		else{
			
			bool bikeOn = true;
			
			// Recovers from 0 to 1 over one second after a hit. FixedUpdate scales speed by it, so
			// a hit stops the cart and it speeds back up; 0.25 s after a hit, a speed of 3 becomes
			// 0.75.
			damageDelay = Mathf.Min(1, damageDelay + Time.deltaTime);
			
			if(alarmalert != -1)
			{
				// Comparing old and new values detects the frame that crosses each threshold, so
				// the siren plays once at 1 s and the alert music once at 3 s, whatever the frame
				// rate.
				float old = alarmalert;
				alarmalert += Time.deltaTime;
				
				if(alarmalert >= 1 && old < 1)
				{
					Sound.Manager.SirenAlarm.Play();
				}
				if(alarmalert >= 3 && old < 3)
				{
					Music.Manager.PlayAlert();
				}
			}
			
			if(life > 0){	
				if(hitCoolDown > 0)
				{
					hitCoolDown = Mathf.Max(0, hitCoolDown - Time.deltaTime);
				}

				if(!this.objectif.completed)
				{
					// Progress fills over TimeToDeployBomb seconds. The rocket, radio collapse and
					// completion coroutine each start once when it reaches 1. The guard keeps
					// them from running again on later frames.
					if (DeployingBomb && BombDeployProgress < 1f)
					{
						BombDeployProgress += Time.deltaTime / TimeToDeployBomb;
						DeployUI.fillAmount = Mathf.Clamp01(BombDeployProgress);
						if (RocketToFire != null && BombDeployProgress >= 1f)
						{
							RocketToFire.Fire();
							if (CameraFinal != null)
							{
								AnarCam.instance.PlayMiniCutscene(new Transform[] {CameraFinal}, CutSceneTrigger.CutsceneSkippableMode.SkippableHold);
							}
						}

						if (RadioToHack != null && BombDeployProgress >= 1f)
						{
							RadioToHack.Collapse((RadioToHack.transform.position - this.transform.position).normalized);
						}
						if (BombDeployProgress >= 1f)
						{
							StartCoroutine(CompleteObjectif(CompletionDelay));
						}
                    }
                }
				
				// A timed stop ends here, turning off the stopped particles.
				if(actTimeWait < timeWait){	
					actTimeWait += Time.deltaTime;
					if(actTimeWait >= timeWait){
						canMove = true;
						particlesStopped.Stop();
					}
				}
				if(actBarracks.Count > 0)
				{
					// The cart resumes only when every tracked barrack reports WaveOver.
					bool waveOver = true;
					
					foreach(Barrack b in actBarracks)
					{
						if(!b.WaveOver)
						{
							waveOver = false;
						}
					}
					
					if(waveOver)
					{
						actBarracks.Clear();
						canMove = true;
						particlesStopped.Stop();		
					}
				}
				
				if(doorCheck != null && doorCheck.Open)
				{
					// The door reference is dropped once it opens, so this check stops running.
					canMove = true;
					doorCheck = null;
				}
				
				if(LifeBarUI != null)
				LifeBarUI.fillAmount = (float)life / (float)startLife;
				
				if(hasStarted)
				{
					// On the first started frame, find the CartLife UI and enable its images and
					// texts. The horizontal-fill image becomes the life bar, and the child named
					// TimerLoad becomes the deploy panel, with its second child as the fill. Both
					// panels start at scale zero.
					if(!foundLifeBar)
					{
						this.mainCam = AnarCam.instance.mycam;
						
						foundLifeBar = true;
						GameObject LifeBar = GameObject.Find("CartLife");
						this.CartPanel = LifeBar.transform;
						for(int i = 0; i < LifeBar.transform.childCount; i++)
						{
							if(LifeBar.transform.GetChild(i).GetComponent<Image>())
							{
								if(LifeBar.transform.GetChild(i).GetComponent<Image>().fillMethod == Image.FillMethod.Horizontal)
								{
									LifeBarUI = LifeBar.transform.GetChild(i).GetComponent<Image>();
								}
								LifeBar.transform.GetChild(i).GetComponent<Image>().enabled = true;
							
								if(LifeBar.transform.GetChild(i).name == "TimerLoad")
								{
									DeployPanel = LifeBar.transform.GetChild(i);
									DeployPanel.localScale = Vector3.zero;
									
									DeployUI = DeployPanel.GetChild(1).GetComponent<Image>();
									DeployUI.fillAmount = 0;
									
									DeployPanel.GetChild(0).GetComponent<Image>().enabled = true;
									DeployPanel.GetChild(1).GetComponent<Image>().enabled = true;
								}
							}
							if(LifeBar.transform.GetChild(i).GetComponent<Text>())
							{
								LifeBar.transform.GetChild(i).GetComponent<Text>().enabled = true;
							}
						}
						
						this.CartPanel.localScale = Vector3.zero;
						this.panelPos = CartPanel.GetComponent<RectTransform>();
					}
					else
					{
						// Projects a point 5 above the cart to the viewport and maps 0..1 onto the
						// panel's anchored range; viewport (0.5, 0.75) gives (0, 105).
						Vector3 toViewPort = this.mainCam.WorldToViewportPoint(this.transform.position + Vector3.up * 5);
						if (BombDeployProgress >= 1f)
						{
							this.AppearPanel = 0;
							this.CartPanel.localScale = Vector3.zero;
						}
						else
						{
							this.panelPos.anchoredPosition = new Vector2(Mathf.Lerp(-340, 340, toViewPort.x), Mathf.Lerp(-210, 210, toViewPort.y));
							if (this.DeployingBomb)
							{
								this.DeployPanel.localScale = Vector3.one;
							}
							// The panel grows while the cart is damaged and was hit in the last 6
							// s, or while deploying, and shrinks otherwise. At 3 per second a full
							// grow or shrink takes a third of a second.
							if (AppearPanel < 1 && ((life < startLife && hitCoolDown > 0) || this.DeployingBomb))
							{
								AppearPanel = Mathf.Min(1, AppearPanel + Time.deltaTime * 3);
								this.CartPanel.localScale = Vector3.one * this.PanelScaleCurve.Evaluate(AppearPanel);
							}
							else if (AppearPanel > 0)
							{
								AppearPanel = Mathf.Max(0, AppearPanel - Time.deltaTime * 3);
								this.CartPanel.localScale = Vector3.one * this.PanelScaleCurve.Evaluate(AppearPanel);
								if (AppearPanel == 0)
								{
									this.CartPanel.localScale = Vector3.zero;
								}
							}
						}
					}
				}
				
				// Arrival handling, within 0.2 units of the target. It runs in this order: timed
				// wait, barracks, copters, alarm, slow flag, door, then the index moves on.
				// Several of these can clear canMove on the same arrival.
				if(canMove && hasStarted && indexPath < pathPosition.Count){
					// The saddle spins in proportion to speed.
					saddleGraph.transform.Rotate(new Vector3(0, -1600 * Time.deltaTime * speed, 0));
					
					if(Vector3.Distance(transform.position, pathPosition[indexPath]) <= 0.2f){
						if(path[indexPath].timeWait > 0){
							timeWait = path[indexPath].timeWait;
							actTimeWait = 0;
							canMove = false;
							
							particleElecStop.Play();
							Sound.Manager.Electricity.Play();
							Sound.Manager.BuildingHit.Play();
							particlesStopped.Play();
							
							actTimeShake = 0;
						}
						
						// PeacefulFastDebug skips barrack waves and copters. With waitForBarracks,
						// the cart also stops until every started wave is over.
						if(path[indexPath].barracks.Length > 0 && !PeacefulFastDebug){
							foreach(Barrack b in path[indexPath].barracks){
								b.StartWave(path[indexPath].waveNumber);
								
								if(path[indexPath].waitForBarracks){
									actBarracks.Add(b);
								}
							}
							
							if(path[indexPath].waitForBarracks){
								canMove = false;
								
								particleElecStop.Play();
								Sound.Manager.Electricity.Play();
								Sound.Manager.BuildingHit.Play();
								particlesStopped.Play();
								
								actTimeShake = 0;
							}
						}
						if(path[indexPath].CoptersToAwake.Length > 0 && !PeacefulFastDebug)
						{
							for(int i = 0; i < path[indexPath].CoptersToAwake.Length; i++)
							{
								if(path[indexPath].CoptersToAwake[i] != null)
								{
									path[indexPath].CoptersToAwake[i].AttackCart = path[indexPath].ShouldCopterAttackCart;
									path[indexPath].CoptersToAwake[i].Detect(null);
								}
							}
						}
						
						if(path[indexPath].StartAlarm)
						{
							// The alarm point sets off an explosion, stops the music and starts
							// the alarm clock at 0, which Update advances.
							ManagerGame.instance.Explosion(this.transform.position + this.transform.forward * 2 + this.transform.up * 4, 25, false);
							
							Music.Manager.StopAllMusic();
							
							alarmalert = 0;
						}
						
						SlowPoint = path[indexPath].SlowDownpoint;		
						
						// The cart waits only if the door is not already open.
						if(path[indexPath].doorOpeningWait != null && !path[indexPath].doorOpeningWait.Open)
						{
							doorCheck = path[indexPath].doorOpeningWait;
							canMove = false;
						}
						
						indexPath++;
						
						// After the last point, the cart stops and the bomb deploy block in Update
						// starts filling.
						if(indexPath >= path.Length){
							canMove = false;
							this.DeployingBomb = true;
						}
					}
				}
				else
				{
					// Not moving means no bike sound; the volume is set below.
					bikeOn = false;
				}
			}
			else{
				
				// At zero life the panel is hidden.
				if(CartPanel != null)
				{
					this.CartPanel.localScale = Vector3.zero;
				}
				
				bikeOn = false;
			}
			
			BikeSound.volume = bikeOn? 0.3f: 0f;
		}
	}
	/// <summary>
	/// Starts at 1, so the cart moves at full speed until its first hit.
	/// </summary>
	private float damageDelay = 1;
	/// <summary>
	/// Seconds for BombDeployProgress to go from 0 to 1; at 15 s and 60 fps each frame adds about
	/// 0.0011.
	/// </summary>
	public float TimeToDeployBomb = 15;
	public float CompletionDelay;
	public bool PeacefulFastDebug;
	float BombDeployProgress;
	bool DeployingBomb;
	public RocketShip RocketToFire;
	public RadioAntenna RadioToHack;
	public Transform CameraFinal;
	/// <summary>
	/// Waits timer seconds, then marks the objective completed.
	/// </summary>
	IEnumerator CompleteObjectif(float timer) {
		yield return new WaitForSeconds(timer);
		this.objectif.Completed();
	}
	
	public Transform DebugPath;
	public bool UseDebugPath;
	
	public Transform MyCamPoint;
	
	
	public void FixedUpdate(){
		if(life > 0){	
			if(actTimeShake < timeShake){	
				actTimeShake += Time.deltaTime;
				
				// Sets the graph's yaw from shakeCurve over normalized time, scaled by shakeForce,
				// keeps z and resets x to 0.
				graph.transform.localRotation = Quaternion.Euler(new Vector3(0, shakeCurve.Evaluate(actTimeShake / timeShake) * shakeForce, graph.transform.localRotation.eulerAngles.z));
			}

			if(canMove && hasStarted && indexPath < pathPosition.Count){
			    // The direction is recomputed each tick. At speed 3 and a 0.02 s fixed step, each
			    // move is 0.06 units; even the debug speed of 8 gives 0.16, below the 0.2 arrival
			    // radius.
			    Vector3 dir = (pathPosition[indexPath] - transform.position).normalized;
			    float spd = speed;
					
					if(SlowPoint){
						spd = slowSpeed;
					}

					spd *= damageDelay;
					
					if(PeacefulFastDebug){
						spd = 8;
					}
					
					rigidProtect.MovePosition(transform.position + dir * spd * Time.fixedDeltaTime);
					
					
					// The target rotation has its forward along world up and its up along the
					// travel direction; it is approached by Lerp at deltaTime * speedRotation.
					if(rigidProtect.rotation != Quaternion.LookRotation(Vector3.up, dir))
					{
						rigidProtect.MoveRotation(Quaternion.Lerp(rigidProtect.rotation, Quaternion.LookRotation(Vector3.up, dir), Time.deltaTime * speedRotation));
					}
					
					saddleGraph.transform.Rotate(new Vector3(0, -100 * Time.fixedDeltaTime, 0));
			}
		}
	}
	
	/// <summary>
	/// Hits are ignored once life is 0. Each hit stops the cart through damageDelay and shows the
	/// panel through hitCoolDown.
	/// </summary>
	public void Damage(int nbDamages){
		if(life > 0){
			damageDelay = 0;
			hitCoolDown = 6;
			
			Sound.Manager.Metal_Poc.Play(Random.Range(0.8f, 1.2f), 0.6f);
			Sound.Manager.Tambour.Play(Random.Range(0.8f, 1.2f), 1);
			
			life -= nbDamages;

			if(actTimeShake >= timeShake){
				actTimeShake = 0;
			}

			particlesDamage[Random.Range(0, particlesDamage.Length)].Play();
			
			// Damage effects scale with lost life. With startLife 500 and life 350, the factor is
			// 0.3, so with 10 entries the first 3 particles play and the first 3 objects detach.
			float factor = 1 - (float)life / (float)startLife;
			
			int truc = (int)(particlesLife.Length * factor);
			
			for(int i = 0;i < particlesLife.Length;i++){
				if(i < truc){	
					particlesLife[i].Play();
				}
			}
			
			int trucObj = (int)(objectLife.Length * factor);
			
			for(int i = 0;i < objectLife.Length;i++){
				// The parent check makes each object detach and get thrown only once.
				if(i < trucObj && objectLife[i].transform.parent != null){
					objectLife[i].transform.parent = null;
					Rigidbody r = objectLife[i].AddComponent<Rigidbody>();
					r.isKinematic = false;
					
					Vector3 dir = (objectLife[i].transform.position - transform.position).normalized;
					
					r.AddForce(dir * 10, ForceMode.Impulse);
				}
			}

			if(life < 0){
				life = 0;
			}
			
			// Destruction starts only when PlayerController.instance.CannotLoseNow is false;
			// otherwise life stays at 0 and the cart stays still.
			if(life <= 0 && !PlayerController.instance.CannotLoseNow){
				StartCoroutine(PointDestroyed());
			}
		}
	}
	
	/// <summary>
	/// Detaches the camera point and places it 15 up and 15 horizontally toward the camera, looking
	/// at the cart. It then sets off six small explosions 0.3 s apart and a heavy one. After that
	/// it calls LooseGame and hides the HUD every frame without end.
	/// </summary>
	public IEnumerator PointDestroyed(){
		
		MyCamPoint.parent = null;
		
		Transform CamPointChild = MyCamPoint.GetChild(0);
		
		
		Vector3 AnarDir = AnarCam.instance.transform.position - transform.position;
		AnarDir = new Vector3(AnarDir.x, 0, AnarDir.z).normalized;
		
		MyCamPoint.transform.position = transform.position + Vector3.up * 15 + AnarDir * 15;
		MyCamPoint.transform.forward = transform.position - MyCamPoint.transform.position;
		
		StartCoroutine(FocusCutsceneOnMe(CamPointChild));
		AnarCam.instance.PlayMiniCutscene(MyCamPoint, false);
		
		rigidProtect.isKinematic = false;
		for(int i = 0; i < 6; i++)
		{
			ManagerGame.instance.Explosion(transform.position + Vector3.forward * 3 + Random.insideUnitSphere * 3, 0, true);
			yield return new WaitForSeconds(0.3f);
		}
		
		yield return new WaitForSeconds(1);
		
		ManagerGame.instance.Explosion(transform.position + Vector3.forward * 3, 0, true, 1, Particle.manager.ExplosionHeavy);
		
		
		yield return new WaitForSeconds(0.2f);
		
		while(true)
		{
			ManagerGame.instance.LooseGame();
			AnarCam.instance.ShowHUD = false;
			yield return null;
		}
	}
	
	/// <summary>
	/// Each frame places campoint 10 units behind, along its own forward, from a spot 2 ahead of
	/// the cart, keeping the cart in view; it never ends on its own.
	/// </summary>
	public IEnumerator FocusCutsceneOnMe(Transform campoint)
	{
		while(true)
		{
			campoint.position = transform.position + transform.forward * 2 - campoint.forward * 10;
			yield return null;
		}
	}
	
	public void OnTriggerEnter(Collider col)
	{
		// Crash doors not yet collapsed fall away from the cart with an explosion.
		CrashDoor Crash = col.gameObject.GetComponent<CrashDoor>();
		if(Crash != null && !Crash.collapsed)
		{
			Crash.Collapse((Crash.transform.position - transform.position).normalized);
			ManagerGame.instance.Explosion(Crash.transform.position + this.transform.up * 4, 25, false);
		}
		
		DoorDevice door = col.gameObject.GetComponent<DoorDevice>();
		if(door != null)
		{
			// Door devices are damaged repeatedly within this one call until their Health reaches
			// 0.
			while(door.Health > 0)
			{
				door.Damage();
			}
		}
	}
}
