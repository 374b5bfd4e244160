/*
 * Binds every active cop and every copter standing within flagRadius to this flag when play
 * starts, draws a FlagLink from the flag to each bound cop, and turns the flag to the rioters'
 * side once those units are down. Start collects the units and builds the links. Each frame Update
 * drives the links, and each FlagLink calls Disconnect once when its cop is gone, so the last snap
 * arms a short countdown to the take. CheckFlag turns the share of bound units still alive into
 * flagCompletion, which decides the take when only copters are bound. After the take, the flag
 * swaps its models and may play a cutscene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs in the editor too, which is why Start and Update return early unless the game is playing.
/// </summary>
[ExecuteInEditMode]
public class Flag : MonoBehaviour
{
	[HideInInspector]
	public bool copBuildingFlag;

	[HideInInspector]
	public AnimationCurve animationFlagUp;

	[HideInInspector]
	public AnimationCurve FlickerDesactivate;

	public bool WaitForNoAlert;

	public DoorDevice DoorUpdateWhenNoAlert;

	public Transform cutScenePoint;

	[HideInInspector]
	public Material LinkMaterial;

	[HideInInspector]
	public Material LinkMaterialBloom;

	private float actTimeFlagUp;

	private float actTimeCheckFlag;

	private float tempFlagCompletion;

	private Objectif objectif;

	private Transform rootFlag;

	private GameObject flagRioters;

	private GameObject flagCops;

	private ParticleSystem partTaken;

	private ParticleSystem partTaking;

	/// <summary>
	/// One link per bound cop, in the order of copsOnFlag; copters get none.
	/// </summary>
	private FlagLink[] links;

	/// <summary>
	/// totalcop is the number of links and currentcop how many of them have snapped; when the two
	/// meet, aboutToExplode is armed.
	/// </summary>
	private int totalcop;

	private int currentcop;

	/// <summary>
	/// Seconds left before the flag is taken; zero means no countdown is running.
	/// </summary>
	private float aboutToExplode;

	private bool hasDevice;

	private bool cageFreed;

	private CopSwitch myDevice;

	private BigCageOfFreedom cageFree;

	internal float flagCompletion;

	private Material CircleMat;

	private MaterialPropertyBlock Block;

	private Renderer circleRender;

	private float circlecompletion;

	private bool hasCompletionCircle;

	private bool BuildingFlag;

	public bool CutsceneFreezeTime;

	/// <summary>
	/// Capture distance from the flag's position, checked only in Start, so units that walk in
	/// later are never bound.
	/// </summary>
	[Header("Flag Area Size")]
	[Range(0f, 50f)]
	public float flagRadius = 10f;

	[HideInInspector]
	public bool Linked = true;

	[HideInInspector]
	public float timeFlagUp = 2.5f;

	private List<CuteCop> copsOnFlag = new List<CuteCop>();

	private List<Copter> coptersOnFlag = new List<Copter>();

	/// <summary>
	/// Bound cops plus bound copters; holds 1 until Start recounts it, and becomes 0 when nothing
	/// was in range.
	/// </summary>
	private int nbCops = 1;

	private float timeCheckFlag = 1f;

	private float DelayCompletion = -1f;

	private void Start()
	{
		if (Application.isPlaying)
		{
			// Building flags anchor their links to the parent building instead of to the flag
			// itself.
			if (base.transform.parent != null && base.transform.parent.tag == "Building")
			{
				this.BuildingFlag = true;
			}
			if (base.transform.FindChild("CompletionCircle"))
			{
				this.hasCompletionCircle = true;
				Transform transform = base.transform.FindChild("CompletionCircle");
				this.Block = new MaterialPropertyBlock();
				this.circleRender = transform.GetComponent<Renderer>();
				this.circleRender.GetPropertyBlock(this.Block);
			}
			if (Application.loadedLevelName == "LevelTokyo01")
			{
				this.cageFree = GameObject.Find("CageDisplay").GetComponent<BigCageOfFreedom>();
			}
			if (base.GetComponent<CopSwitch>())
			{
				this.hasDevice = true;
				this.myDevice = base.GetComponent<CopSwitch>();
			}
			
			this.rootFlag = base.transform.FindChild("root_flag");
			this.flagRioters = this.rootFlag.transform.FindChild("m_gameplayElement_flagRioters").gameObject;
			this.flagCops = this.rootFlag.transform.FindChild("m_gameplayElement_flagCops").gameObject;
			this.flagRioters.gameObject.SetActive(false);
			this.partTaken = this.rootFlag.transform.FindChild("PE - flagVictory").GetComponent<ParticleSystem>();
			this.partTaking = this.rootFlag.transform.FindChild("PE - flagSparkles").GetComponent<ParticleSystem>();
			// Snapshot of the cops active at this moment; bound cops can no longer flee and point
			// back at this flag.
			foreach (CuteCop cuteCop in PlayerController.copsActive)
			{
				if (Vector3.Distance(cuteCop.transform.position, base.transform.position) < this.flagRadius)
				{
					this.copsOnFlag.Add(cuteCop);
					cuteCop.canFlee = false;
					cuteCop.myFlag = this;
				}
			}
			Copter[] array = Object.FindObjectsOfType<Copter>() as Copter[];
			foreach (Copter copter in array)
			{
				if (Vector3.Distance(copter.transform.position, base.transform.position) < this.flagRadius)
				{
					this.coptersOnFlag.Add(copter);
					copter.myFlag = this;
				}
			}
			this.nbCops = this.copsOnFlag.Count + this.coptersOnFlag.Count;
			if (base.GetComponent<Objectif>())
			{
				this.objectif = base.GetComponent<Objectif>();
			}
			// Links are made only for cops, so totalcop can be smaller than nbCops.
			this.links = new FlagLink[this.copsOnFlag.Count];
			for (int j = 0; j < this.copsOnFlag.Count; j++)
			{
				this.links[j] = (FlagLink)ScriptableObject.CreateInstance("FlagLink");
				this.links[j].Create((!this.BuildingFlag) ? base.transform : base.transform.parent, this.copsOnFlag[j].transform, this.LinkMaterial, this.LinkMaterialBloom, this, this.BuildingFlag);
			}
			this.totalcop = this.links.Length;
		}
	}

	private void CheckFlag()
	{
		int num = 0;
		if (this.nbCops > 0)
		{
			foreach (CuteCop cuteCop in this.copsOnFlag)
			{
				if (cuteCop.alive)
				{
					num++;
				}
			}
			foreach (Copter copter in this.coptersOnFlag)
			{
				if (copter.Alive)
				{
					num++;
				}
			}
			// Example: 4 bound units with 1 still alive gives 1 - 1/4 = 0.75; with no bound units
			// the value is left as it was.
			this.flagCompletion = 1f - (float)num / (float)this.nbCops;
		}
	}

	/// <summary>
	/// Draws the links, reads the completion every timeCheckFlag seconds, and takes the flag when the
	/// countdown armed by the last snapped link runs out, or, with no link, when every bound unit is
	/// down. Taking it turns its switch off, completes its objective and opens the big cage of the first level.
	/// </summary>
	private void Update()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		foreach (FlagLink link in this.links)
		{
			link.UpdateLink();
		}
		// Completion is refreshed once every timeCheckFlag seconds, so it can lag the real count
		// by up to a second.
		this.actTimeCheckFlag += Time.deltaTime;
		if (this.actTimeCheckFlag > this.timeCheckFlag)
		{
			this.actTimeCheckFlag = 0f;
			this.CheckFlag();
		}
		// Links keep updating after the take, so snapped lines finish their spring animation.
		if (this.taken)
		{
			return;
		}
		bool take;
		if (this.aboutToExplode > 0f)
		{
			// Counts down the 0.3 s set by Disconnect; the take fires on the frame it reaches
			// zero.
			this.aboutToExplode = Mathf.Max(0f, this.aboutToExplode - Time.deltaTime);
			take = this.aboutToExplode == 0f;
		}
		else
		{
			// Copters get no link, so a flag held by copters alone is taken on its completion.
			take = this.totalcop == 0 && this.nbCops > 0 && this.flagCompletion >= 1f;
		}
		if (take)
		{
			this.TakeFlag();
			this.partTaken.Play();
			if (this.hasDevice)
			{
				this.myDevice.TurnedOn = false;
			}
			if (this.objectif)
			{
				this.objectif.Completed();
			}
			if (this.cageFree != null)
			{
				this.cageFree.Open(base.transform.position);
			}
		}
	}

	private void TakeFlag()
	{
		// Set first, so Update never takes the flag twice.
		this.taken = true;
		this.flagRioters.gameObject.SetActive(true);
		this.flagCops.gameObject.SetActive(false);
		// With a door to show, the cutscene starts inside the coroutine; otherwise it starts at
		// once without freezing time.
		if (this.cutScenePoint != null)
		{
			if (this.DoorUpdateWhenNoAlert != null)
			{
				base.StartCoroutine(this.PlayDoorAnimUnscaled());
			}
			else
			{
				AnarCam.instance.PlayMiniCutscene(this.cutScenePoint, false);
			}
		}
	}

	private IEnumerator PlayDoorAnimUnscaled()
	{
		// The door runs on unscaled time across two one-second waits, with the cutscene starting
		// between them.
		this.DoorUpdateWhenNoAlert.PlayUnscaledTime = true;
		yield return new WaitForSeconds(1f);
		if (this.cutScenePoint != null)
		{
			AnarCam.instance.PlayMiniCutscene(this.cutScenePoint, this.CutsceneFreezeTime);
		}
		yield return new WaitForSeconds(1f);
		this.DoorUpdateWhenNoAlert.PlayUnscaledTime = false;
	}

	public void Disconnect()
	{
		// Pitch rises with each snap: with 4 links, the first plays at 1.0 and the last at 1.75.
		Sound.Manager.Elastic_Tchoing.Play(1f + (float)this.currentcop / (float)this.totalcop, 1f);
		this.currentcop++;
		// Only the snap that brings the count to exactly totalcop arms the countdown.
		if (this.currentcop == this.totalcop)
		{
			this.aboutToExplode = 0.3f;
		}
	}

	public void ShareDetection(GameObject target)
	{
		// Spreads an alert to every unit bound to this flag; destroyed entries test false and are
		// skipped.
		for (int i = 0; i < this.copsOnFlag.Count; i++)
		{
			if (this.copsOnFlag[i] && this.copsOnFlag[i].policeDetector)
			{
				this.copsOnFlag[i].policeDetector.DetectEffect();
			}
		}
		for (int j = 0; j < this.coptersOnFlag.Count; j++)
		{
			if (this.coptersOnFlag[j])
			{
				this.coptersOnFlag[j].Detect(null);
			}
		}
	}

	/// <summary>
	/// Set by TakeFlag and read by Update to stop any second take.
	/// </summary>
	[HideInInspector]
	public bool taken;
}
