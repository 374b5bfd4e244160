/*
 * Spreads a disc of lava from a geyser once it fires, bounded by nearby walls. Raycasts measure
 * its reach in 32 directions, 11.25 degrees apart: in the editor on every Update, and in play mode
 * once through Initialize. Initialize also builds a ring of 32 damaging trigger boxes and hands
 * the per-direction reach to the lava shader as a one-row texture. After AlreadyFired, Update
 * grows Growth from 0 to 1, scales the shader and the trigger ring with it, and warms other lava
 * geysers within range. It also sends the cops found within LavaReach at Start to their rally
 * points, once.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LavaGeyser : Geyser{
	[Range(1, 20)]
	public float LavaReach;
	[Range(1, 20)]
	public float GeyserTriggerReach;
	[Range(0, 10)]
	public float LavaSpeed = 5;
	[HideInInspector]
	public LayerMask buildingmask;
	[HideInInspector]
	public Renderer Lavarender;

	private MaterialPropertyBlock Block;
	/// <summary>
	/// Per-direction reach is 0.9 of the hit distance, or 0.9 of LavaReach when nothing is hit.
	/// Scale holds that value divided by LavaReach, so reach 10 with a wall at 5 gives 4.5 and
	/// 0.45.
	/// </summary>
	private float[] MaxDistance = new float[32];
	private BoxCollider[] flamers = new BoxCollider[32];
	private float Growth;
	[HideInInspector]
	public Texture2D TexScale;
    [HideInInspector]
    public float[] Scale;
    [HideInInspector]
	public AnimationCurve SpreadCurve;
	[HideInInspector]
	public ParticleSystem PartBubble;
	[HideInInspector]
	public ParticleSystem PartWave;
	
	private LavaGeyser[] nearbyLava;
	
	private void Awake(){
		Lava = true;
	}
	
	public override void Start () {
		base.Start();
		if(Application.isPlaying){
			// Start runs before the first Update, so Block exists by the time Initialize writes to
			// it.
			Block = new MaterialPropertyBlock();
			Lavarender.GetPropertyBlock(Block);
			Lavarender.enabled = false;
			// The list includes this geyser, which the warming loop skips.
			nearbyLava = FindObjectsOfType<LavaGeyser>();
            CuteCop[] cops = FindObjectsOfType<CuteCop>();
            for (int i = 0; i < cops.Length; i++) {
                if (Vector3.Distance(transform.position, cops[i].transform.position) < LavaReach) {
                    copstoalert.Add(cops[i]);
                }
            }
		}
	}
    private bool initialized;
    private bool alertednearbycops;
    private System.Collections.Generic.List<CuteCop> copstoalert = new System.Collections.Generic.List<CuteCop>();


    public override void Update(){
		base.Update();
		if(!Application.isPlaying){
			MaxDistance = new float[32];
			for(int i = 0 ; i < 32 ; i++){
				Ray ray = new Ray(transform.position + Vector3.up
					, Quaternion.Euler(i*11.25f*Vector3.up)*Vector3.forward);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit, LavaReach)){
					MaxDistance[i] = (hit.point
						- (transform.position + Vector3.up)).magnitude * 0.9f;
				} else {
					MaxDistance[i] = LavaReach * 0.9f;
				}
			}
			Scale= new float[MaxDistance.Length];
			MaxDistance.CopyTo(Scale, 0);
			for(int i = 0 ; i < 32 ; i++){
				Scale[i] = MaxDistance[i] / LavaReach;
			}
		} else {
            if (!initialized) {
                initialized = true;
                Initialize();
            }
			if(AlreadyFired){
                if (!alertednearbycops) {
                    alertednearbycops = true;
                    for (int i = 0; i < copstoalert.Count; i++) {
                        copstoalert[i].GotoRallypoint(true);
                    }
                }
				if(Growth < 1){
					if(Growth == 0){
						Lavarender.enabled = true;
						PartBubble.Play();
					}
					float lastgrowth = Growth;
					// With the default LavaSpeed of 5, Growth rises by 0.16 per second and reaches
					// 1 after about 6.25 seconds.
					Growth = Mathf.Min(1, Growth + Time.deltaTime*0.8f/LavaSpeed);
					// Plays the wave effect once, on the frame Growth first passes 0.2.
					if(Growth > 0.2f && lastgrowth <= 0.2f){
						PartWave.Play();
					}
					Block.SetFloat("_Scale", SpreadCurve.Evaluate(Growth)*LavaReach);
					Lavarender.SetPropertyBlock(Block);
					for(int i = 0 ; i < nearbyLava.Length; i++){
						if(nearbyLava[i] != this && !nearbyLava[i].Warming &&
							!nearbyLava[i].AlreadyFired &&
							Vector3.Distance(transform.position, nearbyLava[i].transform.position)
							<= GeyserTriggerReach*Growth){
							nearbyLava[i].Warming = true;
						}
					}
					//Trigger put to right scale
					for(int i = 0 ; i < 32 ; i++){
						int j = (i+1)%32;
						// Each ring point sits at the smaller of the wall limit and the current
						// spread, times LavaReach*0.9, one unit up. j wraps 31 back to 0, so the
						// 32 boxes close the ring.
						Vector3 height = transform.position + Quaternion.Euler(Vector3.up
							*(float)i*11.25f)*Vector3.forward*Mathf.Min(Scale[i]
							, SpreadCurve.Evaluate(Growth))*LavaReach*0.9f+Vector3.up;
						Vector3 height2 =  transform.position + Quaternion.Euler(Vector3.up
							*(float)j*11.25f)*Vector3.forward*Mathf.Min(Scale[j]
							, SpreadCurve.Evaluate(Growth))*LavaReach*0.9f+Vector3.up;
						flamers[i].transform.position = (height + height2)/2;
						// Coinciding points give no direction, so the box keeps its previous
						// orientation and size.
						if(height2 != height){
							flamers[i].transform.forward = (height2 - height).normalized;
							flamers[i].transform.position += flamers[i].transform.right*0.5f;
							flamers[i].size = new Vector3(1, 1, (height - height2).magnitude);
						}
					}
				}
				// Each frame the effects move to a random direction at a random fraction of the
				// current radius, scattering them across the surface.
				int rint = Random.Range(0,32);
				PartBubble.transform.position = transform.position + Quaternion.Euler(Vector3.up
					*(float)rint*11.25f)*Vector3.forward*Scale[rint]*Growth*LavaReach*Random.Range(0f,0.8f)+Vector3.up*0.35f;
				PartWave.transform.position = transform.position + Quaternion.Euler(Vector3.up
					*(float)rint*11.25f)*Vector3.forward*Scale[rint]*Growth*LavaReach*Random.Range(0f,0.7f)+Vector3.up*0.35f;
			}
		}
	}
	public void Initialize(){
		// Works on a copy, so SetPixel leaves the shared texture asset untouched.
		TexScale = Instantiate(TexScale);
		MaxDistance = new float[32];
		for(int i = 0 ; i < 32 ; i++){
			Ray ray = new Ray(transform.position + Vector3.up
				, Quaternion.Euler(i*11.25f*Vector3.up)*Vector3.forward);
			RaycastHit hit;
			// Unlike the editor pass, only layers in buildingmask stop the lava here.
			if(Physics.Raycast(ray, out hit, LavaReach, buildingmask.value)){
				MaxDistance[i] = (hit.point
					- (transform.position + Vector3.up)).magnitude * 0.9f;
			} else {
				MaxDistance[i] = LavaReach * 0.9f;
			}
			GameObject go = new GameObject();
			flamers[i] = go.AddComponent<BoxCollider>();
			var del = go.AddComponent<DamageTrigger>();
			del.DamageDeal = 100;
			flamers[i].size = new Vector3(0,0,0);
			flamers[i].transform.parent = transform;
			flamers[i].isTrigger = true;
		}
		Scale= new float[MaxDistance.Length];
		MaxDistance.CopyTo(Scale, 0);
		for(int i = 0 ; i < 32 ; i++){
			Scale[i] = MaxDistance[i] / LavaReach;
		}
		for(int i = 0 ; i < 32 ; i++){
			// Texel i stores direction i's scale in its red channel.
			TexScale.SetPixel(i, 0, new Color(Scale[i], 0, 0));
		}
		TexScale.Apply();
		Block.SetTexture("_TexScale", TexScale);
		Block.SetFloat("_MaxReach", LavaReach);
		Lavarender.SetPropertyBlock(Block);
	}
}
