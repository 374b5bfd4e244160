/*
 * A pickup weapon that fires an electric arc at a random eligible character near the shot point.
 * When none qualifies, it aims at a scattered point instead. It draws that arc, plus a small idle
 * arc between two antenna points, with line renderers. ShootDevice picks the target, deals damage
 * and restarts the arc timer. Update redraws the arc each frame until the timer reaches duration,
 * then clears the target. Start must run first: it builds the four renderers, reads the antenna
 * offsets from TeslaCoilEditor and attaches the coil to a nearby building level, which Detach
 * undoes.
 */
using UnityEngine;
using static Particle;
using static Sound;
using System.Collections.Generic;

public class TeslaCoil : PickupWeapon
{
	Transform HitBody;
	/// <summary>
	/// Refilled on every shot with the characters that qualified in range.
	/// </summary>
	public List<Transform> bodynear=new List<Transform>();
	public Material bloommat;
	public Material boltmat;
	LineRenderer bolt;
	LineRenderer bloom;
	LineRenderer minibolt;
	LineRenderer minibloom;
	public float size=10;
	float duration=0.3f;
	/// <summary>
	/// Drawn between 0.8 and 1.2 per shot, so an arc lasts from 0.25 to 0.375 seconds.
	/// </summary>
	float speedfactor=1.0f;
	Vector3[] randomsarc1;
	Vector3[] randomsarc2;
	Vector3 addDistort=Vector3.zero;
	/// <summary>
	/// (0, -1, 0) here means "no target point"; Update draws the main arc only while this differs
	/// or HitBody is set.
	/// </summary>
	Vector3 HitVector=-Vector3.up;
	public bool Attached=false;
	Vector3 antenna1;
	Vector3 antenna2;
	GameObject sparks;
	float timeDuration;
	/// <summary>
	/// The only character type a shot can hurt; type 0 also requires the target to be awake. Detach
	/// resets it to 1.
	/// </summary>
	public int damagesToType=1;
	public bool Lit=true;
	public ParticleSystem partImpact;
	/// <summary>
	/// Makes shine particles emit only on the first frame each shot is drawn.
	/// </summary>
	internal bool AddShinePlayed;
	public ParticleSystem ShinePart;

	void Start (){
		// Reparents the impact particles so they stay where they were placed instead of following
		// the coil.
		partImpact.transform.parent=GameObject.Find("GameMaster").transform;
		antenna1=GetComponent<TeslaCoilEditor>().Antenna1;
		antenna2=GetComponent<TeslaCoilEditor>().Antenna2;
		sparks=Particle.manager.Electricity_Small.GetOne(transform.position, false);
		sparks.transform.parent=transform;
		sparks.transform.localPosition=Vector3.up;
		sparks.transform.localScale=Vector3.one/2.0f;
		GameObject aux = new GameObject();
		aux.transform.position = transform.position;
		aux.transform.parent=transform;
		bolt = aux.AddComponent<LineRenderer> ();
		aux = new GameObject();
		aux.transform.position = transform.position;
		aux.transform.parent=transform;
		bloom = aux.AddComponent<LineRenderer> ();
		bolt.material = boltmat;
		bloom.material = bloommat;
		bolt.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		bloom.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		bolt.receiveShadows = false;
		bloom.receiveShadows = false;
		aux = new GameObject();
		aux.transform.position = transform.position;
		aux.transform.parent=transform;
		minibolt = aux.AddComponent<LineRenderer> ();
		aux = new GameObject();
		aux.transform.position = transform.position;
		aux.transform.parent=transform;
		minibloom = aux.AddComponent<LineRenderer> ();
		minibolt.material = boltmat;
		minibloom.material = bloommat;
		minibloom.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		minibolt.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		minibolt.receiveShadows = false;
		minibloom.receiveShadows = false;
		// The arcs' vertex count is fixed here from the truncated size, for example 10 vertices
		// for size 10. Update and RandomizeArc index up to (int)size, so size must not grow later.
		randomsarc1 = new Vector3[(int)size];
		randomsarc2 = new Vector3[(int)size];
		RandomizeArc ();
		// Attaches the coil to the first collider tagged "BuildingLevel" within 0.5 units, then
		// turns off its collider and gravity so it stays fixed.
		Collider[] cols = Physics.OverlapSphere (transform.position, 0.5f);
		foreach (Collider c in cols) {
			if(c.tag=="BuildingLevel"){
				Attached=true;
				transform.parent=c.transform;
				break;
			}
		}
		if (Attached) {
			GetComponent<Collider>().enabled=false;
			GetComponent<Rigidbody>().useGravity=false;
		}
	}

	void Update ()
	{
		// About one frame in 200 restarts idle sparks, because the integer Random.Range excludes
		// its upper bound.
		if (Random.Range (0, 200) == 0 && !sparks.GetComponent<ParticleSystem>().isPlaying) {
			sparks.GetComponent<ParticleSystem>().Play();
		}
		Vector3 v1 = transform.TransformPoint (antenna1);
		Vector3 v2 = transform.TransformPoint (antenna2);
		minibolt.SetVertexCount (4);
		minibloom.SetVertexCount (4);
		minibolt.SetWidth (0.25f, 0.25f);
		minibloom.SetWidth (0.7f, 0.7f);
		// Places four points at fractions 0, 1/3, 2/3 and 1 between the antennas. Only the two
		// inner points jitter, so the ends stay on the antennas. The jitter blends from
		// randomsarc2 at shot time toward randomsarc1 scaled by 1.3.
		for (int i=0; i<4; i++) {
			Vector3 p=Vector3.Lerp (v1, v2, (float)i / 3.0f);
			if(i>0 && i<3){
				p+=Vector3.Lerp(randomsarc1[i]*1.3f,randomsarc2[i],1-timeDuration/duration)*0.1f;
			}
			minibolt.SetPosition (i,p);
			minibloom.SetPosition (i,p);
		}
		if (myProp.carried && PlayerController.instance.CopDeviceNumber > 0 && !Attached) {
			transform.forward=FlatVector(PlayerController.instance.AimDevice.position-transform.position);
		}
		if (HitBody != null || HitVector!=-Vector3.up) {
			// About one frame in 30 reshapes the arc, which makes it flicker.
			if(Random.Range(0, 30) == 0) RandomizeArc ();
			bolt.GetComponent<Renderer>().enabled = true;
			bloom.GetComponent<Renderer>().enabled = true;
			bolt.SetVertexCount ((int)size);
			bloom.SetVertexCount ((int)size);
			bolt.SetWidth (0.5f, 0.5f);
			bloom.SetWidth (1.4f, 1.4f);
			Vector3 hit =HitVector;
			if(HitBody!=null){
				hit=HitBody.position + Vector3.up*0.4f;
			}
			Vector3 hitpos;
			hitpos=transform.TransformPoint((antenna1+antenna2)/2.0f);
				
			for (int i=0; i<(int)size; i++) {
				// With t = i/(size-1), sin(t·π) is 0 at both ends and 1 in the middle. The random
				// jitter, a 3-unit upward lift and twice addDistort therefore bow the arc most at
				// its centre; with size 10, vertex 4 gets about 98%.
				Vector3 p=Vector3.Lerp (hitpos, hit, i / (size - 1.0f)) + Mathf.Sin (i / (size - 1.0f) * Mathf.PI)* (Vector3.Lerp(randomsarc1[i]*1.3f,randomsarc2[i],1-timeDuration/duration)*0.5f+Vector3.up*3.0f+addDistort*2.0f);
				
				bolt.SetPosition (i,p);
				bloom.SetPosition (i,p);
				if(!AddShinePlayed){
					ShinePart.transform.position=p;
					ShinePart.Emit(1);
				}
			}
			AddShinePlayed=true;
		} else {
			bolt.GetComponent<Renderer>().enabled = false;
			bloom.GetComponent<Renderer>().enabled = false;
		}

		// The timer restarts at 0 each time it reaches duration. Target clearing and the ammo
		// check therefore repeat on that period even without new shots.
		if (timeDuration<duration) {
			timeDuration=Mathf.Min(duration, timeDuration+Time.deltaTime*speedfactor);
			if(timeDuration==duration){
				HitBody=null;
				HitVector=-Vector3.up;
				timeDuration=0.0f;
				if(Ammo<=0){
					GetComponent<Props>().carrier.GetComponent<CuteRioter>().KillProps();
				}
			}
		}
	}

	public void RandomizeArc ()
	{
		for (int i=0; i<(int)size; i++) {
			randomsarc1[i]=Random.insideUnitSphere;
			randomsarc2[i]=Random.insideUnitSphere;
		}
	}

	/// <summary>
	/// Does nothing unless attached. With upForce it applies an upward impulse of force. Otherwise
	/// it sets the velocity away from the parent's position with magnitude force, so the parent
	/// must still be set at that point.
	/// </summary>
	public void Detach (float force=3, bool upForce=false)
	{
		if(Attached){
			Rigidbody rigidBody;
			rigidBody = GetComponent<Rigidbody> ();
			GetComponent<Collider>().enabled=true;
			rigidBody.useGravity = true;
			rigidBody.isKinematic=false;
			FixInterpolation(rigidBody);
			if(upForce){
				rigidBody.AddForce (Vector3.up*force, ForceMode.Impulse);
				transform.parent = null;
			}else{
				rigidBody.velocity = -(this.transform.parent.position - this.transform.position).normalized*force;
			}
			transform.parent = null;
			SetRightScale();
			damagesToType=1;
			GetComponent<Props>().carried=false;
			Attached = false;
		}
	}

	public override void ShootDevice (Vector3 shootpos){
		Manager.Electricity.Play ();
		Manager.SmashCopMute.Play ();
		addDistort = Random.insideUnitSphere;
		// Keeps the distortion horizontal so it bends the arc sideways, not up or down.
		addDistort = new Vector3 (addDistort.x, 0.0f, addDistort.z);

		AnarCam.instance.Shake (0.6f, 0.8f);
		speedfactor = Random.Range (0.8f, 1.2f);
		timeDuration=0.0f;
		HitVector=-Vector3.up;
		RandomizeArc ();
		// Scans a 3-unit radius around the shot point. Characters that match the type, are alive
		// and are not the carrier become candidates, and any Mine in range is disengaged.
		Collider[] cols=Physics.OverlapSphere (shootpos,3.0f);
		bodynear.Clear();
		foreach (Collider c in cols) {
			CuteCharacters cuteCharacter=c.GetComponent<CuteCharacters>();
			if(cuteCharacter!=null){
				if(cuteCharacter.type==damagesToType && myProp.carrier!=cuteCharacter.gameObject && cuteCharacter.alive){
					if(damagesToType==0){
						if(!c.GetComponent<SleepMode>().isSleeping){
							bodynear.Add(c.transform);
						}
					}else{
						bodynear.Add(c.transform);
					}
				}
			}else if(c.GetComponent<Mine>()){
				c.GetComponent<Mine>().Disengage(false);
			}
		}
		if (bodynear.Count > 0) {
			// An arc only strikes a character while the coil is carried or attached. Otherwise it
			// lands within ±1 unit on x and z of the shot point.
			if(GetComponent<Props>().carried || Attached){
				int rand=Random.Range(0,bodynear.Count);
				HitBody=bodynear[rand];
				// When attached, the coil deals DamageByFoes and is named as the source. When
				// carried, the carrier is named and DamageByCrowd is truncated to an int.
				if(Attached){
					bodynear[rand].GetComponent<CuteCharacters>().DamagesReceived(DamageByFoes,gameObject);
				}else{
					bodynear[rand].GetComponent<CuteCharacters>().DamagesReceived((int)DamageByCrowd,GetComponent<Props>().carrier);
				}
				// A killed target is swapped for its position, so the arc ends where the body
				// stood instead of following it.
				if(bodynear[rand].GetComponent<CuteCharacters>().life<=0){
					HitVector=HitBody.position;
					HitBody=null;
				}
			}else{
				HitBody=null;
				HitVector = shootpos + Random.Range (-1.0f, 1.0f)*Vector3.right + Random.Range (-1.0f, 1.0f)*Vector3.forward;
			}
		} else {
			HitBody=null;
			HitVector=shootpos + Random.Range (-1.0f, 1.0f)*Vector3.right + Random.Range (-1.0f, 1.0f)*Vector3.forward;
		}
		Manager.BassKick.Play(transform.position);
		Manager.ElectricShock.Play(transform.position);
		partImpact.transform.position=HitBody!=null ? HitBody.position + Vector3.up*0.4f : HitVector;
		partImpact.Play();
		AddShinePlayed=false;
	}
}
