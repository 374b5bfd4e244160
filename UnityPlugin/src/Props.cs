/*
 * Runs a physics prop that rioters pick up by touching it and throw at enemies. OnCollisionEnter
 * sorts each hit by what was struck (a rioter, a cop, a bomb slot, an auto-aimable target, a
 * surface for a mine, terrain) and sends it to pickup, ThrownEffect, CollapseEffect or mine
 * engagement. ThrownEffect settles a throw and clears the carry state (carried, carrier, thrown,
 * bounce count). It can call Explose, which runs CollapseEffect itself before asking the game
 * manager for an explosion. Inspector flags such as Tree, explosive, oneTimeThrowable and
 * noEffectBeforeCarried pick which branches apply, and a collapsed tree starts a coroutine that
 * later freezes it in place on the ground.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Props : MonoBehaviour {

	
	/// <summary>
	/// ThrownEffect clears this for one-time throwables, and Explose clears it too. A false
	/// starting value is copied into canNeverBeCarried in Awake, so ThrownEffect never turns
	/// carrying back on for such props.
	/// </summary>
	public bool canBeCarried = true;
	public bool affectedByExplosion = true;
	
	#region SpecialProps

	[Header("Special Props")]
	public bool Shield;
	public bool Tree;
	public bool electricPylone;

	#endregion

	#region MainParameters

    public enum PropsType { conductor = 2 }
	[Header("Main Parameters")]
    public int propsType;
    /// <summary>
    /// When true and noEffectBeforeCarried is false, ThrownEffect leaves canBeCarried false, so the
    /// prop cannot be picked up again.
    /// </summary>
    public bool oneTimeThrowable;
	public bool carried;
	public bool explosive;
    public bool destroyedAfterExplosion; //doit disparaître après le kabooom ?
    public bool noEffectBeforeCarried; //doit avoir un effet uniquement après avoir été lancé ?
	/// <summary>
	/// Checked at the end of OnCollisionEnter after the hit is otherwise handled. It is skipped
	/// when the handler returns early: stuck on a shield, or a mine landing on a FrozenFloor.
	/// </summary>
	public bool destroyOnCollision;
	#region Rotation & CarryParameters

	[Header("Rotation & Pickup Parameters")]
	public bool overrideRotationActive;
    public Vector3 overrideRotation = Vector3.zero;
	public Vector3 carriedPositionModifier;
	#endregion

	#region Damages & Destruction

	[Header("Damage & Size parameters")]
	public int damagesOnThrow = 50;
	/// <summary>
	/// Base power passed to ManagerGame.Explosion. It is multiplied by the player's
	/// explosionCapaFactor when the big explosions skill is unlocked.
	/// </summary>
	public float explosivePower = 25;
	public float objectNavMeshSize = 0.3f;

	[Header("Collision & Destruction effects")]
	public Material materialDestroyed;
    /// <summary>
    /// Particle object for the current bounce level. It is destroyed and replaced on every bounce
    /// after the first.
    /// </summary>
    private GameObject partBounce;
	/// <summary>
	/// Unparented before the prop is destroyed, so its particle system and audio source are played
	/// from an object that survives.
	/// </summary>
	public GameObject childDestroyOnCollision;

	#endregion

	#endregion

	#region AdditionalSubsystems

	[Header("Audio")]
	public bool PlaySoundOnPickup;
    public float audioMinPitch = 0.8f;
    public float audioMaxPitch = 1.2f;
    #endregion

    internal Quaternion originalRotation;
	internal Rigidbody propRigidbody;
	internal bool exploded;
	/// <summary>
	/// Mines that stuck to this prop. ThrownEffect calls DestroyMine on each when the effect fires.
	/// </summary>
	internal List<Mine> MinesOnMe = new List<Mine>();
	internal bool destroyed;
    /// <summary>
    /// While true, OnCollisionEnter ignores every collision.
    /// </summary>
    internal bool stuckOnShield;
	/// <summary>
	/// Up to three cables are stored by AddCable, and BreakCables breaks every one that is set.
	/// </summary>
	internal BuildingCable cable1;
	internal BuildingCable cable2;
	internal BuildingCable cable3;
    /// <summary>
    /// Passed as the damage source when a thrown prop hurts a cop or drone. ThrownEffect and mine
    /// sticking set it back to null.
    /// </summary>
    internal GameObject carrier;
    public bool thrown;
    /// <summary>
    /// Number of cop hits in the current chained throw. ThrownEffect resets it to 0.
    /// </summary>
    private int numBounce;
    /// <summary>
    /// Holds damagesOnThrow from before the second hit quarters it.
    /// </summary>
    private int damagesBeforeBounce;
    private bool TreeFallen;
	private bool TreeStuck;
    /// <summary>
    /// Top of the tree in local space. FreezeTreeAfterCollapse uses it to tell whether the tree
    /// lies flat.
    /// </summary>
    private Vector3 localTop = Vector3.zero;
	private bool canNeverBeCarried;
    /// <summary>
    /// Lets a rioter swap a carried prop for this one, and makes a BombSlot collision insert it.
    /// </summary>
    internal bool ImBomb;
	private bool PlayedPickupSound;
	private AudioSource mysound;
	public Mine myMine;
	private TeslaGrenade Tesla;
	internal bool Weapon;

	/// <summary>
	/// Shared by every Props instance. PlaySound plays a non-pickup sound only while this is below
	/// 6.
	/// </summary>
	private static int propsPlaying = 0;

	/// <summary>
	/// Caches components and derives values the collision handlers read later, including
	/// propRigidbody, originalRotation and canNeverBeCarried.
	/// </summary>
	void Awake () {

		Tesla = GetComponent<TeslaGrenade>();



		mysound = GetComponent<AudioSource>();
		if (mysound != null)
		{
			// Unity AudioSource priority runs from 0 (highest) to 256. 140 is just below the
			// default of 128, so these sounds lose out to default-priority sources.
			mysound.priority = 140;
		}
		if (Tree)
		{
			var objRenderer = GetComponent<Renderer>();

			// Takes the world point one renderer-height above the pivot and stores it in local
			// space, so it follows the tree as it rotates. At unit scale, a 6 unit tall upright
			// tree gives a point 6 units up its vertical axis.
			localTop = transform.InverseTransformPoint(transform.position + Vector3.up * objRenderer.bounds.size.y);
			if (mysound != null)
			{
				ViewCastInfo cast = GetComponent<ViewCastInfo>();
				if (cast != null)
				{
					cast.treesound = mysound;
				}
			}
		}

        if (overrideRotationActive)
        {
            originalRotation = Quaternion.Euler(overrideRotation);
        }
        else
        {
            originalRotation = transform.rotation;    
        }
		propRigidbody = GetComponent<Rigidbody> ();

		if (!canBeCarried)
		{
			canNeverBeCarried = true;
		}

		myMine = GetComponent<Mine>();
	}

	/// <summary>
	/// Branches first on the Character tag (rioter pickup or cop hit) and otherwise on what the
	/// other object is. Every path that does not return early then resets the layer and applies
	/// destroyOnCollision.
	/// </summary>
	void OnCollisionEnter(Collision collisionInfos) {
        if (stuckOnShield)
        {
            return;
        }
		if (collisionInfos.transform.tag == "Character") {
			if(collisionInfos.transform.GetComponent<CuteRioter>() ) {
				CuteRioter cop = collisionInfos.transform.GetComponent<CuteRioter> ();
				// A rioter picks up a carriable prop only when dashing is allowed in the level and
				// the rioter is active and enabled, or flagged canCarryAnyway.
				if (canBeCarried) {
					if (PlayerController.instance.canDashinthislevel) {
                        
						if ((cop.characterActive && cop.enabled) || cop.canCarryAnyway) {
							if(!cop.carryObject) {
								cop.Carry (gameObject);
								PlaySound(true);
							} 
				   
							else {
								Props prop = cop.carryObject.GetComponent<Props>();
                                // Swap rule: the rioter drops its prop upward and takes this one
                                // if it holds a type 0 prop and this one is not type 0, or this
                                // one is a bomb, and it is not already carrying a bomb. Otherwise
                                // this prop is knocked upward.
                                if (((prop.propsType == 0 && propsType != 0) || ImBomb) && !cop.CarryBomb)
                                {
                                    cop.ThrowProps(Vector3.up, 10);
                                    cop.Carry(gameObject);
                                    PlaySound(true);
                                } else
                                {
									propRigidbody.AddForce(Vector3.up * 3, ForceMode.Impulse);

								}

							}
						
						
						}
						// Unless the prop is already destroyed, carried or explosive, a rioter
						// contact collapses it.
						if (!destroyed && !carried && !explosive) {
							CollapseEffect();
						}
				}
				}
				else if (!destroyed && !carried) {
					CollapseEffect();
				}

			} else if(collisionInfos.transform.GetComponent<CuteCop>() ) {
				CuteCop flic = collisionInfos.transform.GetComponent<CuteCop>();
				// Only a thrown prop affects a cop. A prop with a Mine sticks to the cop, arms,
				// and makes it flee; any other prop deals damage and may bounce.
				if (thrown) {
					if (myMine) {
						transform.SetParent (collisionInfos.transform, true); 
						myMine.Engage (true, false, 2);
						myMine.cuteCopOn = flic;                            
						// Aligns the mine's up with the contact normal, then sinks it 0.35 units
						// into the cop.
						transform.up = collisionInfos.contacts [0].normal;
						transform.position += transform.up * -0.35f;
						canBeCarried = true;
						carried = false;
						thrown = false;
						flic.Flee ();
						flic.cowardFactor = 100;
						flic.timeFleeing = 3;
						// Made kinematic with zero velocity and no interpolation, so it moves only
						// with the cop it is now parented to.
						propRigidbody.isKinematic = true;
						propRigidbody.interpolation = RigidbodyInterpolation.None;
						propRigidbody.velocity = Vector3.zero;
					} 
					else {
						
						if (!flic.throwResistant) {
							flic.DamagesReceived (damagesOnThrow, carrier);
							Sound.Manager.MeleeFight.Play();
						}
                        // With the prop-load skill unlocked, a non-explosive prop chains from the
                        // hit cop to the nearest other active cop within 10 units.
                        if (BoulonTech.Instance.skill_PropLoad.Unlocked && !explosive)
                        {
                            bool canBounce = true;

                            // numBounce is read before its increment. The first hit (0) shows no
                            // bounce effect. The second (1) saves the damage and quarters it, and
                            // hits 2 to 8 only change the particle. At 9 the hit deals 1000
                            // damage, reports the bounce stat and stops the chain.
                            if (numBounce > 0)
                            {
                                Destroy(partBounce);
                                if (numBounce == 1)
                                {
                                    damagesBeforeBounce = damagesOnThrow;
                                    damagesOnThrow /= 4;
                                    partBounce = Particle.manager.Bounce1.GetOne();
                                }
                                else if (numBounce == 2)
                                {
                                    partBounce = Particle.manager.Bounce2.GetOne();
                                }
                                else if (numBounce == 3)
                                {
                                    partBounce = Particle.manager.Bounce3.GetOne();
                                }
                                else if (numBounce == 4)
                                {
                                    partBounce = Particle.manager.Bounce4.GetOne();
                                }
                                else if (numBounce == 5)
                                {
                                    partBounce = Particle.manager.Bounce5.GetOne();
                                }
                                else if (numBounce == 6)
                                {
                                    partBounce = Particle.manager.Bounce6.GetOne();
                                }
                                else if (numBounce == 7)
                                {
                                    partBounce = Particle.manager.Bounce7.GetOne();
                                }
                                else if (numBounce == 8)
                                {
                                    partBounce = Particle.manager.Bounce8.GetOne();
                                }
                                else if (numBounce == 9)
                                {
                                    partBounce = Particle.manager.Bounce9.GetOne();
                                    flic.DamagesReceived(1000, carrier);
                                    canBounce = false;

                                    AchievementsSystem.SendStat(AchievementsSystem.Achievement.PROPS_BOUNCE);
                                }
                                else
                                {
                                    partBounce = Particle.manager.Bounce9.GetOne();
                                }

                                partBounce.transform.position = flic.transform.position + new Vector3(0, 2,0);


                            }
                            numBounce++;

                    
                            // distmin starts at 999 so the first cop within distmax is taken.
                            // Closer cops then replace it.
                            float distmax = 10f;
                            float distmin = 999f;
                            CuteCharacters cuteCharaClosest = flic;

                            foreach(CuteCharacters cuteChara in PlayerController.copsActive )
                            {
                                if (cuteChara != flic)
                                {
                                    float dist = Vector3.Distance(cuteChara.transform.position, transform.position);

                                    if (dist < distmin && dist <= distmax)
                                    {
                                        distmin = dist;
                                        cuteCharaClosest = cuteChara;
                                    }
                                }
                            }

                            // Moves the prop above the hit cop and launches it at the target's
                            // head height with speed three times the distance. A target 4 units
                            // away gives a speed of 12.
                            if (cuteCharaClosest != flic && canBounce)
                            {
                                transform.position = flic.transform.position + new Vector3(0, 1.5f, 0);
                                Vector3 dir = ((cuteCharaClosest.transform.position + Vector3.up * 1.5f) - transform.position).normalized;
                                            
                                            propRigidbody.velocity = dir * distmin * 3;
                            }
                            else
                            {
                                // With no cop in range, or the chain stopped at hit 9, the throw
                                // resolves normally and numBounce is reset.
                                ThrownEffect();
                            }
                        }
                        else
                        {
                        ThrownEffect();
                        }
                        
						
					}
				}

			}

		} else {
			// Any rigidbody with non-zero speed that hits a pylon breaks its cables.
			if (electricPylone) {
				Rigidbody otherRb = collisionInfos.collider.GetComponent<Rigidbody> ();
				if (otherRb) {
					
					if (otherRb.velocity.magnitude > 0) {
						BreakCables();
					} 
				}

			}
			if (propRigidbody!= null) {
				
				// Impacts faster than 1.3 units per second knock off the lamp cone child. Once the
				// camera intro is done, they also play the impact sound one time in three, since
				// Random.Range(0, 3) returns 0, 1 or 2.
				if (propRigidbody.velocity.magnitude > 1.3f) { 
					if(Random.Range(0, 3) == 0 && AnarCam.instance != null && AnarCam.instance.IntroDone){
						Sound.Manager.PropImpact.Play();
					}
					if(transform.FindChild("props_lampadaireCone"))
					{
						Destroy(transform.FindChild("props_lampadaireCone").gameObject);
					}
				}	
			} 
			// A prop with a Mine never takes the auto-aim damage path. It sticks to surfaces in a
			// later branch instead.
			bool modeMineActive = false;

			if(myMine != null){
				modeMineActive = true;
			}

			BombSlot slot = collisionInfos.gameObject.GetComponent<BombSlot>();

			if(slot && slot.enabled ) { //if il y a slot ET son DETACH n'est pas déclenché
				if(ImBomb){
					slot.InsertBomb(transform);
				}

			} else if (
				collisionInfos.transform.tag == "AutoAimable"
				&& !modeMineActive
			) {	 
				// Each target type takes its own call. The copter, box, wall climber and melee hit
				// box need the prop to be thrown, while drones, the boss core and the statue head
				// react to any contact. The Paris boss is stunned only by explosive props.
				Copter gg = collisionInfos.gameObject.GetComponent<Copter>();

				if(gg!= null){
					if(thrown){
						gg.Damage(10);
					}

				}
				else if(collisionInfos.gameObject.GetComponent<CharacterDrone>()){
					collisionInfos.gameObject.GetComponent<CharacterDrone>().Damages(1, carrier);

				} else if (collisionInfos.gameObject.GetComponent<BossParis>() && explosive){
					collisionInfos.gameObject.GetComponent<BossParis>().Stun();

				} else if (collisionInfos.gameObject.GetComponent<BossParisCore>()){
					collisionInfos.gameObject.GetComponent<BossParisCore>().Damages(10);
					propRigidbody.AddForce((transform.position - collisionInfos.transform.position).normalized * 5, ForceMode.Impulse);

				}  else if (collisionInfos.gameObject.GetComponent<StatueHead>()){
					collisionInfos.gameObject.GetComponent<StatueHead>().DamageStatue();
				}

                else if (collisionInfos.gameObject.GetComponent<RioterBox>() && thrown)
                {
                    RioterBox box = collisionInfos.gameObject.GetComponent<RioterBox>();
                    if (!box.ImActuallyABombDispenser && !box.ImActuallyAButtonWeight && box.canBeDestroyedByProps)
                    {
                        collisionInfos.gameObject.GetComponent<RioterBox>().Damage(transform.position);
                        
                    } 
                }
				else if( collisionInfos.gameObject.GetComponent<WallClimber>() && thrown )
				{
					WallClimber wall = collisionInfos.gameObject.GetComponent<WallClimber>();
					wall.PropDamage();
				}
                else if (collisionInfos.gameObject.GetComponent<MeleeHitBox>() && thrown)
                {
                    collisionInfos.gameObject.GetComponent<MeleeHitBox>().PropDamage(damagesOnThrow, this);
                }

                if (thrown && collisionInfos.transform.name == "BigEye_Top")
                {
                    SpiderBoss.Instance.EyeDamage(collisionInfos.gameObject);
                }

				// Every auto-aimable contact resolves as a throw, whether or not thrown is set.
				ThrownEffect();
			}
			else if(modeMineActive && thrown) {
                bool inBossLevel = false;
                // In this boss level, other props are not surfaces a mine sticks to.
                if (Application.loadedLevelName == "LevelReykjavikBoss")
                {
                    inBossLevel = true;
                }

                if ( collisionInfos.gameObject.tag == "Terrain" || 
                    (collisionInfos.gameObject.GetComponent<Props>() && !inBossLevel)
                    || collisionInfos.gameObject.GetComponent<CrashDoor>() 
                    || collisionInfos.gameObject.GetComponent<Copter>() 
                    || collisionInfos.gameObject.GetComponent<MineWeakPoint>() 
                    || collisionInfos.gameObject.GetComponent<CharacterDrone>() 
				)
				{
				// Parenting happens before the FrozenFloor check, so a mine that lands there stays
				// parented but unarmed, with thrown still set.
				transform.SetParent (collisionInfos.transform, true); 

                if (collisionInfos.gameObject.GetComponent<FrozenFloor>())
                {
                    return;
                }
				

				// Engaged here on every sticking hit, then engaged again with other arguments on
				// weak points and on doors, copters and drones.
				GetComponent<Mine>().Engage(true, false);
				MineWeakPoint mineWeak = collisionInfos.gameObject.GetComponent<MineWeakPoint>();
				if (mineWeak)
				{
					transform.SetParent(collisionInfos.transform, true);
					Mine thisMine = GetComponent<Mine>();
					thisMine.Engage(true, true, 1);
					thisMine.WeakPoint = mineWeak;
					mineWeak.MinesOnMe.Add(thisMine);
					mineWeak.WaitForMine = true;


				}
                if (collisionInfos.gameObject.GetComponent<CrashDoor>() 
                    || collisionInfos.gameObject.GetComponent<Copter>() 
                    || collisionInfos.gameObject.GetComponent<CharacterDrone>()
                    )
                {
					GetComponent<Mine>().Engage(true, true);
				}


				
                // Sits the mine on the contact normal. On surfaces that are not terrain it is also
                // pushed 0.35 units inward.
                transform.up = collisionInfos.contacts[0].normal;
                if(collisionInfos.gameObject.tag != "Terrain")
                {
                    transform.position += transform.up * -0.35f; //attention de ne pas créer un prop qui soit au sol
					//mais aussi une histoire de navmesh super important

                }
				
				canBeCarried = true;
                carried = false;
				carrier = null;
                thrown = false;

				// On another prop, the mine registers in that prop's MinesOnMe so that prop's
				// ThrownEffect destroys it. Its Rigidbody is removed so it moves with its parent.
				if (collisionInfos.gameObject.GetComponent<Props>()){
					collisionInfos.gameObject.GetComponent<Props>().MinesOnMe.Add(GetComponent<Mine>());
					GetComponent<Mine>().FixedOnProp = true;
					Destroy(GetComponent<Rigidbody>());
				}
				}
				
			}
			else if (collisionInfos.gameObject.tag == "Terrain" || collisionInfos.gameObject.tag == "Sand") {
                // Terrain or sand ends a carry, and ends a throw through ThrownEffect.
                if (carried)
                {
                    carried = false;
                }
                if (thrown)
                {
                    ThrownEffect();
                }
				
			} else if (transform.FindChild("ColliderSup")){
				transform.FindChild ("ColliderSup").GetComponent<Collider> ().enabled = true;
			}

		}
		// Non-tree props go back to the default layer after a collision. Trees keep the layer
		// FreezeTreeAfterCollapse gives them.
		if (!Tree) {
			gameObject.layer = 0;
		}
		if(destroyOnCollision){
			if(childDestroyOnCollision){
				// Unparented first so it survives the Destroy below.
				childDestroyOnCollision.transform.parent = null;
				childDestroyOnCollision.GetComponent<ParticleSystem>().Play();
				childDestroyOnCollision.GetComponent<AudioSource>().Play();
			}
			Destroy(gameObject);
		}
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Water")
        {
            // Puts the splash at the water surface height, 0.05 s ahead along the current
            // velocity. At 10 units per second it lands 0.5 units ahead.
            Vector3 position = transform.position + GetComponent<Rigidbody>().velocity * 0.05f;
            position = new Vector3(position.x, col.transform.position.y, position.z);

            Particle.manager.BigWaterSplash.PlayOneShot(position);
			if(AnarCam.instance.IntroDone){
				Sound.Manager.WaterSplash.Play(transform.position);
			}
        }
    }

    //called after the props is launched at an NPC
    public void ThrownEffect()
    {
        PlaySound();
		// With noEffectBeforeCarried set, a throw only plays its sound and resets state: no mines
		// are destroyed, and nothing explodes or emits particles.
		if (!noEffectBeforeCarried) {
			for (int i = 0; i < MinesOnMe.Count; i++) {
				MinesOnMe [i].DestroyMine ();
			}

			if (materialDestroyed) {
				GetComponent<Renderer> ().material = materialDestroyed;
			}

			if (explosive) {
				Explose ();
			} else {
				LaunchParticles ();
			}    
		}
		// One-time throwables lose carrying for good. Other props get it back unless
		// canNeverBeCarried was set in Awake.
		if (oneTimeThrowable && !noEffectBeforeCarried) {
			canBeCarried = false;
		} else if (!canNeverBeCarried){
			canBeCarried = true;    
		}
		carried = false;
		carrier = null;
		thrown = false;
        // numBounce above 1 means the second hit quartered the damage, so the saved value is put
        // back.
        if (numBounce > 1)
        {
            damagesOnThrow = damagesBeforeBounce;
        }
        numBounce = 0;
        
    }

    public void BreakCables()
    {
        if (cable1 != null || cable2 != null || cable3 != null)
        {
            if (cable1 != null) { cable1.Break(); }
            if (cable2 != null) { cable2.Break(); }
            if (cable3 != null) { cable3.Break(); }
        }
    }

    //called after the prop hit the ground
    public void CollapseEffect()
    {
        // Returns before anything else, so destroyed stays false for props that only act after
        // being carried.
        if (noEffectBeforeCarried) return;
        BreakCables();
        LaunchParticles();
        PlaySound();

        // Lets the prop fall under physics if it was kinematic.
        if (propRigidbody.isKinematic)
        {
            propRigidbody.isKinematic = false;
        }
        
        if (transform.FindChild("ColliderSup"))
        {
            transform.FindChild("ColliderSup").GetComponent<Collider>().enabled = true;
        }

        if (transform.FindChild("props_lampadaireCone"))
        {
            Destroy(transform.FindChild("props_lampadaireCone").gameObject);
        }

        if (transform.FindChild("neige"))
        {
            Destroy(transform.FindChild("neige").gameObject);
        }
        // Keeps later rioter contacts from collapsing the prop again.
        destroyed = true;
    }

    private void LaunchParticles()
    {
		// The freeze coroutine starts only on the first collapse of a tree.
		if (Tree && !TreeFallen) {
			TreeFallen = true;
			StartCoroutine(FreezeTreeAfterCollapse());
		}
		// Weapons skip playing their child particle systems.
		if(!Weapon){
     	   ParticleSystem[] ps = GetComponentsInChildren<ParticleSystem>();
	        foreach (ParticleSystem p in ps)
	        {
	            p.Play();
	        }
    	}
    }

    private void PlaySound(bool Pickup = false)
    {
        if (mysound != null)
        {
			// With PlaySoundOnPickup set, only the first pickup call plays. Otherwise only
			// non-pickup calls play, and only while propsPlaying is below 6.
			if ((PlaySoundOnPickup && !PlayedPickupSound && Pickup) || (!PlaySoundOnPickup && !Pickup && propsPlaying < 6))
			{
				PlayedPickupSound = true;
				mysound.pitch = Random.Range(audioMinPitch, audioMaxPitch);
				mysound.Play();
			}
        }
    }
    public void Explose(int characterTypeAffected = 1) // 1 pour cop / 2 pour rioter
    {
        // exploded stops a second explosion, and noEffectBeforeCarried blocks the explosion
        // entirely.
        if (!exploded && !noEffectBeforeCarried)
        {

			if (Tesla) {
				Tesla.ElectricExplosion (transform.position, false);
				ManagerGame.instance.NextExplosionBlue = true;
			}
			if (materialDestroyed) {
				GetComponent<Renderer> ().material = materialDestroyed;
			}
            
            CollapseEffect();

            exploded = true;
			destroyed = true;
			canBeCarried = false;

            float power;
            // With the big explosions skill, power is scaled. For example, explosivePower 25 with
            // a factor of 1.5 gives 37.5.
            if (BoulonTech.Instance.skill_BigExplosions.Unlocked)
            {
                power = PlayerController.instance.explosionCapaFactor * explosivePower;
            }
            else
            {
                power = explosivePower;
            }
            ManagerGame.instance.Explosion(transform.position, power, true, characterTypeAffected, null, gameObject, true);

            // Turns off the collider and every renderer at once. The GameObject itself is
            // destroyed 3 s later.
            if (destroyedAfterExplosion)
            {
                GetComponent<Collider>().enabled = false;
                if (GetComponent<Renderer>())
                {
                    GetComponent<Renderer>().enabled = false;
                }
                MeshRenderer[] meshRend = GetComponentsInChildren<MeshRenderer>();

                foreach(MeshRenderer m in meshRend)
                {
                    if (m)
                    {
                        m.enabled = false;
                    }
                }
                Destroy(gameObject, 3);
            }

        }
    }
    /// <summary>
    /// Fills the first empty slot. Once all three are taken, each further cable replaces cable3.
    /// </summary>
    public void AddCable(BuildingCable cab)
    {
        if (cable1 == null) { cable1 = cab; }
        else if (cable2 == null) { cable2 = cab; }
        else { cable3 = cab; }
    }

    //fonction appelée par PlayerController pour un fix fugace
    public void FixBodyInterpolation()
    {
        if (propRigidbody != null)
        {
            propRigidbody.interpolation = RigidbodyInterpolation.None;
        }
    }
	/// <summary>
	/// Waits in 0.5 s steps until the tree has tipped 10 degrees from its starting forward, then
	/// moves it to layer 19. It then checks once a second until the pivot and top are both below y
	/// 0.5 and the speed is under 0.5. At that point it disables the collider and removes the
	/// Rigidbody, which freezes the tree.
	/// </summary>
	IEnumerator FreezeTreeAfterCollapse() {
		ViewCastInfo cast = GetComponentInChildren<ViewCastInfo>();
		if (cast != null) {
			cast.AlwaysVisible ();
		}
		Vector3 OriginalTreeForward = transform.forward;
		while(Vector3.Angle(OriginalTreeForward, transform.forward) < 10) {
			
			yield return new WaitForSeconds(0.5f);
		}
		gameObject.layer = 19; //layer interactible pour les projectiles mais pas pour les mines
		while (!TreeStuck){
			
			if (transform.position.y < 0.5f) {
				if (transform.TransformPoint(localTop).y < 0.5f) {
					if (propRigidbody.velocity.magnitude < 0.5f) {
						TreeStuck = true;
						GetComponent<Collider>().enabled = false;
						Destroy(GetComponent<Rigidbody>());
					} 
				} 
			} 
			yield return new WaitForSeconds(1f);

		}
	}

}
