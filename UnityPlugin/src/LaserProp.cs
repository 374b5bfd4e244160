/*
 * Drives a pickup laser that cuts a short sweeping slice through a target point. ShootDevice
 * stores the target, two horizontal slice axes and a side sign, then sets shootTimer to 1. Each
 * frame while that timer is nonzero, Update moves the LaserDevice aim point along the slice and
 * keeps the Device lit. While idle and carried, Update turns the cannon graphic toward the
 * player's aim device instead. Detach turns an attached, kinematic prop into a loose physics body.
 */
using UnityEngine;

public class LaserProp : PickupWeapon {

	private LineRenderer bolt;
	private LineRenderer bloom;
	private LineRenderer minibolt;
	private LineRenderer minibloom;
	
	private Vector3[] randomsarc1;
	private Vector3[] randomsarc2;
	
	public int damagesToType = 1;

	
	public bool Attached;
	private Vector3 antenna1;
	private Vector3 antenna2;

	private GameObject sparks;
	private LaserDevice myLaser;
	[HideInInspector]
	public Props myPropComponent;
	private Device myDevice;
	internal bool Fire;
	internal float shootTimer;
    public bool Lit = true;    
    public AnimationCurve SliceCurve;
    public float size = 10f;
    public Transform CanonGraph;
    private float TimerLookAtAim;
    
    public int Life = 45;
    public int LifeMax = 45;

    private bool PerpendicularSlice = true;
    private Vector3 slicevector = Vector3.zero;
    private Vector3 sliceparable = Vector3.zero;
    /// <summary>
    /// Either -1 or 1. It picks which end the sweep starts from and is flipped on every shot.
    /// </summary>
    private float sideslice = -1;
    internal Vector3 pointaim = -Vector3.up;
	void Start () {
        // Integer Random.Range excludes its upper bound, so this yields 0 or 1, mapped to -1 or 1.
        sideslice = -1 + Random.Range(0,2)*2;
        myLaser = GetComponent<LaserDevice>();
		myPropComponent = GetComponent<Props>();
		myDevice = GetComponent<Device>();
		if(Attached){
			GetComponent<Collider>().enabled = false;
			GetComponent<Rigidbody>().useGravity = false;
			GetComponent<Rigidbody>().isKinematic = true;
		}
        Life = LifeMax;
	}
	void Update(){
        TimerLookAtAim = Mathf.Max(0, TimerLookAtAim - Time.deltaTime);
        if (myPropComponent.carried)
        {
            myLaser.UsedByCrowd = true;
            myLaser.damageOverride = DamageByCrowd;
            // Re-aims only between shots and once TimerLookAtAim has run out. That timer is set to
            // 1 on every firing frame, so the cannon holds its pose for about a second after a
            // slice ends.
            if (shootTimer == 0 && PlayerController.instance.CopDeviceNumber > 0 && TimerLookAtAim == 0)
            { 
                CanonGraph.forward = PlayerController.instance.AimDevice.position - CanonGraph.position;
            }
        }
        else
        { 
            myLaser.damageOverride = DamageByFoes;
        }
        if (shootTimer != 0)
        {
            TimerLookAtAim = 1;
            myLaser.OverrideAimPoint = true;
            float x = SliceCurve.Evaluate(1 - shootTimer);
            // Worked example: x runs from 0 to 1 over the shot, so the side offset goes from -3 to
            // +3 units times sideslice, a 6-unit sweep through pointaim. Meanwhile sin(PI*x) adds
            // up to 1 unit along sliceparable at the midpoint and nothing at either end.
            myLaser.AimPoint = pointaim  +slicevector*3* sideslice * (-1 + x * 2) + sliceparable*Mathf.Sin(Mathf.PI*x);
			
			myDevice.Lit = true;
            // Counting down at 2.5 per second, a shot starting at 1 lasts 0.4 seconds.
            shootTimer = Mathf.Max(0, shootTimer - Time.deltaTime * 2.5f);
            // Checked only on the frame the timer reaches zero, so each shot sends the stat at
            // most once. KillsByLaser was reset when the shot began.
            if (shootTimer == 0 && myLaser.RecordCopKillForAchievement && myLaser.KillsByLaser >= 7)
            {
                AchievementsSystem.SendStat(AchievementsSystem.Achievement.LASER, 1, false);
            }
        }
        else
        {
            myDevice.Lit = false;
            if (Ammo <= 0 && myPropComponent.carrier != null)
            {
                myPropComponent.carrier.GetComponent<CuteRioter>().KillProps();
            }
        }	
	}
	public void Detach(float force=3, bool upForce = false){
		if(Attached){
			GetComponent<Collider>().enabled = true;
			var rigidbody = GetComponent<Rigidbody>();
			rigidbody.useGravity = true;
			rigidbody.isKinematic = false;
			FixInterpolation(rigidbody);
		    rigidbody.AddForce(Vector3.up*7, ForceMode.Impulse);
			transform.parent= null;
			SetRightScale();
			damagesToType = 1;
			GetComponent<Props>().carried = false;
			GetComponent<LaserDevice>().SetForUseCrowd();
			myLaser.Lethal = true;
            Life = LifeMax;
			Attached = false;
		}
    }
	
	public override void ShootDevice(Vector3 shootpos){
		// A new shot is ignored while the previous one is still sweeping.
		if(shootTimer == 0){
			myLaser.KillsByLaser = 0;
			if(!Attached){
				myLaser.RecordCopKillForAchievement = true;
			} else {
				myLaser.RecordCopKillForAchievement = false;
			}
			Sound.Manager.LaserWarp.Play(transform.position);
			Sound.Manager.LaserBzzzt.Play(transform.position);
			sideslice = -sideslice;
            Sound.Manager.LaserBzzzt.Play();
			Sound.Manager.LaserSciFi.Play();
			AnarCam.instance.Shake(0.3f, 0.8f);
			// Scatters the target by up to 1 unit on each horizontal axis.
			shootpos += new Vector3(Random.Range(-2f,2f), 0, Random.Range(-2f,2f))/2;
			slicevector = shootpos - transform.position;
			slicevector = new Vector3(slicevector.x, 0, slicevector.z).normalized;
			if(PerpendicularSlice){
				sliceparable = slicevector;
				// Rotating 90 degrees about the vertical turns the slice across the line of fire.
				// The original firing direction becomes the bulge axis.
				slicevector = Quaternion.Euler(Vector3.up*90)*slicevector;
			} else {
				sliceparable = Vector3.zero;
			}
            pointaim = shootpos;
			shootTimer = 1;
			AnarCam.instance.Shake(0.6f, 0.8f);
		}
    }
	public void HideGraph(){
		CanonGraph.GetChild(0).GetComponent<Renderer>().enabled = false;
    }
	public void FireExplosion(Vector3 shootpos){
		myLaser.FireExplosion = true;
	}
}
