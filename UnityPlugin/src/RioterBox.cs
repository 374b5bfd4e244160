/*
 * Implements a breakable cage holding sleeping rioters that Awake spawns from RioterPrefab at
 * rioterlocalpos. Each accepted Damage spins and shakes the box, swings the hinged rotator facing
 * the rioters, and lowers Life until Open runs. Open saves any unlock, then calls Break either at
 * once or after the DramaticBreak squash when a head-unlock camera sequence starts. Break frees
 * the rioters and balloons and turns the walls into physics bodies thrown outward. If one of the
 * three ImActually flags is set, Damage only forwards the hit to that component, and Awake and
 * Update skip the cage logic.
 */
using UnityEngine;
using System.Collections;

public class RioterBox : MonoBehaviour
{
	public bool ImActuallyABombDispenser=false;
	public bool ImActuallyAButtonWeight=false;
	public bool ImActuallyATrainingDummy=false;
	[HideInInspector]
	public bool Opened=false;
	GameObject[] rioters;
	public Transform RioterPrefab;
	public bool UnlockBox=false;
	public AnimalList UnlockAnimal;
	/// <summary>
	/// Index 4 is the roof that Update shrinks and destroys after Open.
	/// </summary>
	public Transform[] walls; //5
	public Transform[] rotators; //4
	/// <summary>
	/// Rest rotations of the rotators, restored before each swing so that swings never accumulate.
	/// </summary>
	Quaternion[] originalRotatorAngle; //around the hinges
	public bool canBeDestroyedByProps=true;
	/// <summary>
	/// Starts at 4 hits. Each hit removes 1, plus 1 more above 20 active rioters and another above
	/// 50. With 60 rioters the box opens on the second hit (4, 1, -2).
	/// </summary>
	int Life=4;
	int rotatorusing;
	float rotatorprogress=0;
	public Vector3[] rioterlocalpos;
	public ParticleSystem partbreak;

	internal Mesh headmesh;
	internal Material headmat;

	Vector3[] wallspos;

	float roofscale=1;
	float shake=0;
	float RotateSpeed=0;
	public CustomSlider SliderPlay;
	public AnimationCurve RotateCurve;

	BalloonTrap[] Balloons;
	SecretCageRescue TrappeBalloonRescue;
	AutoAimSpec mySpec;

	public bool DebugUnlock;

	public AnimationCurve ScaleCompressCurve;
	public AnimationCurve CompressShakeCurve;
	public bool FastUnlockException;

	void Awake()
	{
		mySpec=GetComponent<AutoAimSpec>();
		if(!ImActuallyABombDispenser)
		{
		Balloons=GetComponentsInChildren<BalloonTrap>();
		if(Balloons!=null && Balloons.Length>0)
		{
			TrappeBalloonRescue=FindObjectOfType<SecretCageRescue>();
		}


		if(UnlockAnimal==AnimalList.Mandrill)
		{
			// Once MonkeySaved is stored, the Mandrill box removes itself. Destroy only takes
			// effect at the end of the frame, so the return stops the rest of Awake from spawning
			// rioters.
			if(SaveLoad.GetInt("MonkeySaved",-1)!=-1){
				Destroy(this.gameObject);
				return;
			}
		}


	
		// When any rotators exist there must be at least four, because indexes 0 to 3 are read
		// here and in Damage.
		originalRotatorAngle=new Quaternion[4];
		if(rotators.Length>0)
		{
			for (int i = 0; i < originalRotatorAngle.Length; i++) {
				originalRotatorAngle[i]=rotators[i].localRotation;

	
			}
		}


		if(UnlockAnimal==AnimalList.Mandrill)
		{
			// A Mandrill box keeps only its first rioter position.
			Vector3 memy=rioterlocalpos[0];
			rioterlocalpos=new Vector3[1];
			rioterlocalpos[0]=memy;
		}


	
		rioters=new GameObject[rioterlocalpos.Length];
		for(int i=0;i<rioters.Length;i++)
		{
			Transform r=(Transform)Instantiate(RioterPrefab,transform.TransformPoint(rioterlocalpos[i]),Quaternion.identity);
			r.parent=transform;
			r.localPosition=rioterlocalpos[i];
			rioters[i]=r.gameObject;
			r.GetComponent<SleepMode>().isSleeping=true;
			if(UnlockAnimal==AnimalList.none){
				r.GetComponent<CuteRioter>().HeadToUse=-1;
			}else{
				// The head index is the enum value minus 1. The rioter wears that head only while
				// "Head_<index>" is still unset (-1) or DebugUnlock is on; otherwise it gets -1,
				// like a box with no animal.
				if(SaveLoad.GetInt("Head_"+(((int)UnlockAnimal)-1).ToString(),-1)==-1 || DebugUnlock){
					r.GetComponent<CuteRioter>().HeadToUse=((int)UnlockAnimal)-1;
				}else{
					r.GetComponent<CuteRioter>().HeadToUse=-1;
				}
			}

	
		}


		// Caged, asleep and with the nav agent off, the rioters stay put inside the box until
		// Break re-enables them.
		for(int i=0;i<rioters.Length;i++)
		{	
			SleepMode sl=rioters[i].GetComponent<SleepMode>();
			sl.EnCaged=true;
			sl.MakeSleep(true);
			rioters[i].GetComponent<NavMeshAgent>().enabled=false;
		}

		wallspos=new Vector3[walls.Length];
		for (int i = 0; i < wallspos.Length; i++) {
			wallspos[i]=walls[i].localPosition;
		}
		}
	}

	void Update()
	{	//BreakMode
		if(!ImActuallyABombDispenser && !ImActuallyAButtonWeight && !ImActuallyATrainingDummy){
		if(RotateSpeed!=0){
			// Spins at RotateSpeed*100 degrees per second. The clamp below takes off at most 5 per
			// second and never overshoots zero, so a speed of 1 stops after 0.2 seconds.
			transform.RotateAround(transform.position,Vector3.up,RotateSpeed*Time.deltaTime*100);
			float dec=5f;
			RotateSpeed-=Mathf.Clamp(RotateSpeed,-Time.deltaTime*dec,Time.deltaTime*dec);
		}

		// Shake runs out at 1 per second, moving each wall randomly by up to shake*0.5 units. The
		// final pass, with shake at 0, puts the walls back at rest.
		if(shake>0){
			shake=Mathf.Max(0,shake-Time.deltaTime);
			for (int i = 0; i < wallspos.Length; i++) {
				walls[i].localPosition=wallspos[i]+Random.insideUnitSphere*shake*0.5f;
			}
		}

		// A value of 0 means no swing is running; Damage starts one at 0.001. The swing advances 5
		// per second, so it lasts 0.2 seconds, rotating by up to 7 degrees times the curve about
		// the rotator's right axis.
		if(rotatorprogress!=0)
		{
			rotatorprogress=Mathf.Min(1f,rotatorprogress+Time.deltaTime*5);
			rotators[rotatorusing].localRotation=originalRotatorAngle[rotatorusing];
			rotators[rotatorusing].RotateAround(rotators[rotatorusing].position,rotators[rotatorusing].right,-RotateCurve.Evaluate(rotatorprogress)*7);
			if(rotatorprogress==1){rotatorprogress=0;}
		}

		// The roof flattens over one second and is then destroyed. A box opened by Damage has Life
		// at 0 or below and skips this.
		if(Opened && roofscale>0 && Life>0)
		{
				roofscale=Mathf.Max(0,roofscale-Time.deltaTime);
				walls[4].localScale=new Vector3(1,roofscale,1);
				if(roofscale<=0){ Destroy(walls[4].gameObject); }
		}

		}

	}

	public void Damage(Vector3 positionDamage)
	{	//BreakMode
		if(!ImActuallyABombDispenser && !ImActuallyAButtonWeight  && !ImActuallyATrainingDummy){
			// Hits are ignored while a shake is still running, which gives a 0.2 second cooldown.
			if(shake==0 && Life>0){
				// The integer Range(0,2) yields 0 or 1, so the spin direction is -1 or +1.
				RotateSpeed=Random.Range(0,2)*2+-1;
				shake=0.2f;
				Sound.Manager.BuildingHit.Play();
				Life--;
				if(PlayerController.nbActiveRioters>20){Life--;}
				if(PlayerController.nbActiveRioters>50){Life--;}
				if(mySpec!=null){
					mySpec.LifeLeft=((float)Life)/4f;
				}
				if(Life<=0)
				{
					Open();
				}else if(rotatorprogress==0){
					// Picks the rotator whose forward axis has the smallest angle to the rioter
					// mean point, despite the dotp names holding angles.
					rotatorusing=-1;
					float dotpmax=0;
					for (int i = 0; i < 4; i++) {

						if(rotatorusing==-1){rotatorusing=i;dotpmax=Vector3.Angle(rotators[i].forward,(PlayerController.meanPointRioters-rotators[i].position));}
						else{
							float dotp=Vector3.Angle(rotators[i].forward,(PlayerController.meanPointRioters-rotators[i].position));
							if(dotp<dotpmax){rotatorusing=i;dotpmax=dotp;}
						}

					}
					rotatorprogress=0.001f;
				}
			}
		}else{
			if(ImActuallyABombDispenser)
			{
				GetComponent<BombDispenser>().SpitBomb();
			}
			if(ImActuallyAButtonWeight)
			{
				GetComponent<ButtonWeight>().Damage();
			}
			if(ImActuallyATrainingDummy)
			{
				GetComponent<TrainingDummy>().Damage(positionDamage);
			}
			
		}
	}

	


	public void Open()
	{
		if(!Opened){
			bool useAnarCam=false;
			Opened=true;
			tag="Untagged";
			// A Mandrill box only stores MonkeySaved and never starts the camera sequence, so it
			// breaks at once.
			if(UnlockBox && UnlockAnimal!=AnimalList.none){
				if(UnlockAnimal==AnimalList.Mandrill){
					SaveLoad.SetInt("MonkeySaved",1);
				}else{
					if(SaveLoad.GetInt("Head_"+((((int)UnlockAnimal)-1).ToString()),-1)==-1 || DebugUnlock){
						AnarCam.instance.StartHeadUnlock(gameObject,((int)UnlockAnimal)-1,headmesh,headmat);
						ScoreHeadplaceTest.instance.headunlocks.Add(((int)UnlockAnimal)-1);
						useAnarCam=true;
					}
				}
				
			}
			if(useAnarCam && !FastUnlockException)
			{
				StartCoroutine(DramaticBreak());
			}else{Break();}
			
		}
	}


	IEnumerator DramaticBreak()
	{

		float Compress=0;

		// Compress goes from 0 to 1 in about 1.3 seconds. The box widens by sc on x and z and
		// shortens by sc on y, while rotators[0] jitters around local z -1.5 by up to a tenth of
		// the shake curve.
		while(Compress<1)
		{
			Compress=Mathf.Min(1,Compress+Time.deltaTime/(1.3f));
			yield return null;
			float sc=ScaleCompressCurve.Evaluate(Compress);
			transform.localScale=new Vector3(1+sc,1-sc,1+sc);

			rotators[0].transform.localPosition=Vector3.forward*-1.5f+(Vector3.right*Random.Range(-1f,1f)+Vector3.forward*Random.Range(-1f,1f))*CompressShakeCurve.Evaluate(Compress)*0.1f;
		}
		transform.localScale=Vector3.one;

		Break();

	}

	public void Break()
	{
		if(SliderPlay!=null){SliderPlay.Play();Music.Manager.StopAllMusic();Music.Manager.PlayAlert();}
		Destroy(GetComponent<NavMeshObstacle>());
		// Each caged rioter is set active, its nav agent re-enabled and EnCaged cleared.
		for(int i=0;i<rioters.Length;i++)
		{

			rioters[i].gameObject.SetActive(true);
			rioters[i].GetComponent<NavMeshAgent>().enabled=true;
			rioters[i].GetComponent<SleepMode>().EnCaged=false;
		}
		foreach (var item in Balloons) {
			item.transform.parent=null;
			item.Activate();
		}
		for(int i=0;i<walls.Length;i++)
		{
			// Each wall stops being kinematic and is launched at 10 units per second along its own
			// forward axis.
			walls[i].GetComponent<Rigidbody>().isKinematic=false;
			walls[i].GetComponent<Rigidbody>().velocity=walls[i].forward*10;
			walls[i].GetComponent<DestructibleStructPart>().CanBeCleaned=true;
			AnarCam.instance.Shake(0.4f,0.8f);
		}
		Particle.manager.MineSparkles.PlayOneShot(transform.position+Vector3.up*2);
		Particle.manager.BigSmokecircle.PlayOneShot(transform.position);
		for (int i = 0; i < 3; i++) {
			Sound.Manager.BuildingOnGround.LatencyPlay(Random.Range(0f,0.1f));
		}
		Sound.Manager.BuildingHit.Play();
		partbreak.Play();
		GetComponent<BoxCollider>().enabled=false;
		// Boxes with balloon traps start the rescue assault and play the particle system on child
		// index 2, so the child order matters.
		if(Balloons!=null && Balloons.Length>0)
		{
			TrappeBalloonRescue.AssaultStart();
			transform.GetChild(2).GetComponent<ParticleSystem>().Play();
			Sound.Manager.BalloonBurst.Play(transform.position);
		}
	}

}
