/*
 * Drives the on-screen rioter gauge and the skill-unlock HUD. Awake registers each skill with its
 * rioter threshold and reads saved equip flags. The first normal Update calls Init, which builds
 * the unlock frames and the floating +1/-1 labels. Each frame, the live rioter count moves through
 * three values: a target, a stepped integer display, and a smoothed float that drives fills,
 * colours and unlock checks. Reaching a threshold queues a notifier popup, and UpdatePopup
 * animates the queued popups one after another.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BoulonTech : MonoBehaviour
{
	/// <summary>
	/// Rioters needed per skill level: AddSkill sets MinimumRioters to this times the level, so
	/// with 8 a level-3 skill needs 24.
	/// </summary>
	public int RioterNumberSpacing = 8;
	/// <summary>
	/// Gauge capacity. The fill amounts and the frame heights are rioter counts divided by this
	/// value and clamped to 0..1.
	/// </summary>
	public int TotalUnits = 70;

	public BoulonUnlockable skill_TakeDownBuilding;
	public BoulonUnlockable skill_FreeProps;
	public BoulonUnlockable skill_CanStomp;
	public BoulonUnlockable skill_FastRioter;
	public BoulonUnlockable skill_MegaStomp;
	public BoulonUnlockable skill_DoubleDash;
	public BoulonUnlockable skill_PropLoad;
	public BoulonUnlockable skill_TurtleShield;
	public BoulonUnlockable skill_ThunderDash;
	public BoulonUnlockable skill_FlameStomp;
	public BoulonUnlockable skill_BigExplosions;
	public BoulonUnlockable Skill_ReloadWeapons;
	public BoulonUnlockable skill_FreeExplosiveProps;
	public BoulonUnlockable skill_BuildingHolder;
	public BoulonUnlockable skill_MagneticRiot;
	public BoulonUnlockable skill_SuperCute;

	/// <summary>
	/// Curves are evaluated with 0..1 inputs: SinCurve for gauge slide and scale, ShineCurve for
	/// the shine and notifier pop, and the Notif curves for the popup bump.
	/// </summary>
	[HideInInspector] public AnimationCurve Repartition;
	[HideInInspector] public AnimationCurve ScaleCurve;
	[HideInInspector] public AnimationCurve SinCurve;

	[HideInInspector] public GameObject FrameRef;
	[HideInInspector] public GameObject GaugeRef;
	[HideInInspector] public GameObject CountRef;
	[HideInInspector] public GameObject PopCountRef;
	[HideInInspector] public GameObject NotifierRef;
	[HideInInspector] public GameObject DeadGaugeRef;
	[HideInInspector] public GameObject AliveGaugeRef;
	[HideInInspector] public GameObject Perma1;
	[HideInInspector] public GameObject Perma2;
	[HideInInspector] public GameObject Perma3;
	[HideInInspector] public GameObject BlinkGauge;
	[HideInInspector] public GameObject GaugeShine;

	[HideInInspector] public Sprite LapinNormal;
	[HideInInspector] public Sprite LapinHappy;
	[HideInInspector] public Sprite LapinSad;

	/// <summary>
	/// Stepped count shown in the label. It moves toward TempoRealRioterNumber by at most one per
	/// step.
	/// </summary>
	int DisplayedRioterNumber = 0;
	/// <summary>
	/// Target count for this frame: active rioters plus FakeRioterBonus.
	/// </summary>
	int TempoRealRioterNumber = 0;

	float startX;
	float startY;

	/// <summary>
	/// Bounce amount for the counter icon. It is set to 1 on each step and decays at 8 per second
	/// of unscaled time, so a bounce lasts 0.125 s.
	/// </summary>
	float AddBounce = 0;

	/// <summary>
	/// Number of consecutive steps, capped at 10. It raises the gain pitch and lowers the loss
	/// pitch.
	/// </summary>
	float combosound = 0;
	/// <summary>
	/// Popup state: 1 starts a popup, (0,1) animates it, and 0 down to -1 fades it out. At -1 the
	/// notifier is hidden.
	/// </summary>
	float popnotif = 0;

	/// <summary>
	/// Gauge presence. It eases toward 0 or 1 at 3 per second. A value of 6 holds the gauge fully
	/// shown for about 1.7 s before it fades.
	/// </summary>
	internal float Visibility;

	bool init = false;
	Color notifierOriginalColor;

	/// <summary>
	/// Smoothed float that chases DisplayedRioterNumber. The gauge fill and the colours of the
	/// permanent icons follow this value.
	/// </summary>
	internal float RioterNumber = 0;

	[HideInInspector] public AnimationCurve NotifPopCurve;
	public AnimationCurve NotifHeightBumpCurve;
	public AnimationCurve NotifDisappearCurve;
	[HideInInspector] public AnimationCurve ShineCurve;

	/// <summary>
	/// Static, so it survives scene changes. OnLevelWasLoaded resets it to 0, and while it is
	/// non-zero no unlock checks run.
	/// </summary>
	public static  int FakeRioterBonus=0;

	/// <summary>
	/// FIFO queue of skills that still need a popup. UpdatePopup consumes index 0, and Update
	/// appends to it.
	/// </summary>
	List<BoulonUnlockable> PopupUnlock = new List<BoulonUnlockable>();

	/// <summary>
	/// Floating +1/-1 labels, used as a pool. A label whose alpha is 0 is free for reuse.
	/// </summary>
	List<Transform>  PopParts = new List<Transform>();
	float NotifierHeightBump = 40;
	[HideInInspector] public Color NotUnlockedColor;

	/// <summary>
	/// Skills that are in play for this run, in AddSkill order. The unlockchildimages and
	/// TextsPowerNotif arrays are indexed in parallel with this list.
	/// </summary>
	internal List<GUIUnlockFrame> Unlocks = new List<GUIUnlockFrame>();
	/// <summary>
	/// Added to the smoothed count to size the dead gauge. For example, with 35 alive, 7 dead and
	/// 70 units the fills are 0.5 and 0.6.
	/// </summary>
	internal int DeadRioters = 0;

	/// <summary>
	/// True when an Anargauge_Editor component is present. In that mode Init, most of Update and
	/// the popups are skipped.
	/// </summary>
	bool InGaugeCusto = false;

	public Text[] TextsPowerNotif;
	public Text PowerRioterMin;

	float OriginalNotifierScale;
	Vector2 OriginalNotifierPos;

	/// <summary>
	/// Instance is set first so that other scripts can reach the gauge during their own startup.
	/// </summary>
	void Awake ()
	{

		Instance = this;


		// The intro and credits levels hide the counter animation and never unlock skills.
		if(Application.loadedLevelName=="LevelTokyoIntroLevel"
		   ||Application.loadedLevelName=="LevelCredits")
		{
			introlevelhide=true;
			CanUnlockCapa=false;
		}
	
		if(AliveGaugeRef!=null)
		{
			AliveGaugeImage=AliveGaugeRef.GetComponent<Image>();
			DeadGaugeImage=DeadGaugeRef.GetComponent<Image>();
		}

		// Must run before the AddSkill calls, because AddSkill chooses which skills to register
		// based on this flag.
		if(GetComponent<Anargauge_Editor>()) {
			InGaugeCusto=true;
		}

        

        // Call order fixes the save key read by each skill. AddSkill increments readskill, so
        // TakeDownBuilding reads Skill_0, FreeProps reads Skill_1, CanStomp reads Skill_2, and so
        // on. Reordering these calls remaps saved data.
        AddSkill(skill_TakeDownBuilding, 3, true);
        AddSkill(skill_FreeProps, 5, true);
        AddSkill(skill_CanStomp, 1, true);

		AddSkill (skill_FastRioter, 2);
		AddSkill (skill_MegaStomp,2);
		AddSkill (skill_DoubleDash, 2);
		AddSkill (skill_PropLoad, 2);
		AddSkill (skill_TurtleShield, 4);
		AddSkill (skill_FlameStomp, 4);
		AddSkill (skill_BigExplosions, 4);
		AddSkill (Skill_ReloadWeapons, 4);
		AddSkill (skill_FreeExplosiveProps,6);

		AddSkill (skill_BuildingHolder,6);
		AddSkill (skill_ThunderDash, 6);
		AddSkill (skill_SuperCute, 6);

		if(!InGaugeCusto)
		{
			Perma1.transform.GetChild(0).GetComponent<Image>().sprite=skill_CanStomp.Icon;
			Perma2.transform.GetChild(0).GetComponent<Image>().sprite=skill_TakeDownBuilding.Icon;
			Perma3.transform.GetChild(0).GetComponent<Image>().sprite=skill_FreeProps.Icon;

			// A save value of -1 (never set) collapses the permanent icon to zero scale. Any other
			// value marks the skill equipped.
			if(SaveLoad.GetInt("Skill_0",-1)==-1)
			{
				Perma2.transform.localScale=Vector3.zero;
			}
			else
			{
				skill_TakeDownBuilding.Equipped=true;
			}
			
			if(SaveLoad.GetInt("Skill_1",-1)==-1)
			{
				Perma3.transform.localScale=Vector3.zero;
			}
			else
			{
				skill_FreeProps.Equipped=true;
			}
			
			if(SaveLoad.GetInt("Skill_2",-1)==-1)
			{
				Perma1.transform.localScale=Vector3.zero;
			}
			else
			{
				skill_CanStomp.Equipped=true;
			}
		}
	}

	List<Text> SkillNames = new List<Text>();

	/// <summary>
	/// Runs once, lazily, from the first normal Update. It needs the Unlocks list that Awake filled
	/// and the thresholds that AddSkill set.
	/// </summary>
	void Init()
	{
		if(InGaugeCusto)return;
		startX=GaugeRef.GetComponent<RectTransform>().anchoredPosition.x;
		startY=GaugeRef.GetComponent<RectTransform>().anchoredPosition.y;
		init=true;

		// Height maps the threshold onto -237..-10. For example, CanStomp at 8 of 70 gives about
		// -211. The three permanent icons share Perma1's x.
		Perma1.GetComponent<RectTransform>().anchoredPosition = new Vector2(Perma1.GetComponent<RectTransform>().anchoredPosition.x,Mathf.Lerp (-237,-10,Mathf.Clamp01(((float)skill_CanStomp.MinimumRioters/(float)TotalUnits))));
		Perma2.GetComponent<RectTransform>().anchoredPosition = new Vector2(Perma1.GetComponent<RectTransform>().anchoredPosition.x,Mathf.Lerp (-237,-10,Mathf.Clamp01(((float)skill_TakeDownBuilding.MinimumRioters/(float)TotalUnits))));
		Perma3.GetComponent<RectTransform>().anchoredPosition = new Vector2(Perma1.GetComponent<RectTransform>().anchoredPosition.x,Mathf.Lerp (-237,-10,Mathf.Clamp01(((float)skill_FreeProps.MinimumRioters/(float)TotalUnits))));

		for(int i=0;i<Unlocks.Count;i++)
		{
			// Only non-permanent skills get a cloned frame. Permanent ones keep their fixed Perma
			// icons, and their Frame stays null.
			if(!Unlocks[i].myUnlock.PermanentSkill)
			{
				Transform newframe = Instantiate(FrameRef.transform) as Transform;
				newframe.SetParent(FrameRef.transform.parent,false);
				Unlocks[i].Frame=newframe;
				if(InGaugeCusto)
				{
					newframe.GetChild(1).GetComponent <Text>().text=Unlocks[i].myUnlock.MinimumRioters.ToString();
				}
				else
				{
					newframe.GetChild(1).GetComponent <Text>().text=Unlocks[i].myUnlock.Name;
					SkillNames.Add(newframe.GetChild(1).GetComponent <Text>());
				}
				newframe.GetChild(0).GetComponent <Image>().sprite=Unlocks[i].myUnlock.Icon;
			}
		}

		SkillNames.Add(Perma1.transform.GetChild(1).GetComponent<Text>());
		SkillNames.Add(Perma2.transform.GetChild(1).GetComponent<Text>());
		SkillNames.Add(Perma3.transform.GetChild(1).GetComponent<Text>());

		Glossary.GetWithFont("PerkName_Stomp", Perma1.transform.GetChild(1).GetComponent<Text>());
		Glossary.GetWithFont("PerkName_Building", Perma2.transform.GetChild(1).GetComponent<Text>());
		Glossary.GetWithFont("PerkName_InfiniteProps", Perma3.transform.GetChild(1).GetComponent<Text>());

		// The template is destroyed only after every clone has been made from it.
		Destroy(FrameRef.gameObject);

        
		PopParts.Add(PopCountRef.transform);
		// Alpha 0 marks a label as free, both here and in Update.
		PopCountRef.GetComponent<Text>().color = new Color(1,1,1,0);

		// The original label plus ten clones gives eleven labels that can float at once.
		for(int i=0;i<10;i++)
		{
			Transform cc = Instantiate(PopCountRef.transform) as Transform;
			cc.SetParent(PopCountRef.transform.parent,false);
			PopParts.Add (cc);
		}

		notifierOriginalColor=NotifierRef.GetComponent<Image>().color;

		OriginalNotifierScale=NotifierRef.transform.localScale.x;
		OriginalNotifierPos=NotifierRef.GetComponent<RectTransform>().anchoredPosition;
		// Scale and position are stored before the notifier is hidden at zero scale, so that the
		// popup can restore them.
		NotifierRef.GetComponent<RectTransform>().localScale=Vector3.zero;

		unlockchildimages = new Image[Unlocks.Count];

		// Entries for permanent skills stay null. Update only reads this array for non-permanent
		// skills.
		for (int i=0;i<unlockchildimages.Length;i++)
		{
			if(Unlocks[i].Frame!=null)
			{
				unlockchildimages[i]=Unlocks[i].Frame.GetChild(0).GetComponent<Image>();
			}
		}

		for(int i=0;i<Unlocks.Count;i++)
		{
			Unlocks[i].myUnlock.Desc= Glossary.GetTradOnly("PerkDesc_"+Unlocks[i].myUnlock.Key);
			Unlocks[i].myUnlock.Name= Glossary.GetTradOnly("PerkName_"+Unlocks[i].myUnlock.Key);

			// A power label is linked only when TextsPowerNotif has an entry at the same index.
			// UpdatePopup later uses myTextPower on every unlock.
			if(TextsPowerNotif.Length>i && TextsPowerNotif[i]!=null)
			{
				Unlocks[i].myUnlock.myTextPower=TextsPowerNotif[i];
				Glossary.GetWithFont(Unlocks[i].myUnlock.Name,Unlocks[i].myUnlock.myTextPower);
				Unlocks[i].myUnlock.myTextPower.text=Unlocks[i].myUnlock.Name;
			}
		}

		foreach(Text x in TextsPowerNotif)
		{
			x.transform.localScale=Vector3.zero;
		}
    }
	Image[] unlockchildimages;

	void Update()
	{
		if(BlinkGetThing>0)
		{
			// The timer runs from 1 to 0 over 0.5 s of unscaled time. Flooring x*6 alternates
			// hidden and shown six times during that span.
			BlinkGetThing=Mathf.Max(0,BlinkGetThing-(Time.unscaledDeltaTime/0.5f));

			if(Mathf.Floor(BlinkGetThing*6)%2==0)
			{
				BlinkGauge.transform.localScale=Vector3.zero;
			}
			else
			{
				BlinkGauge.transform.localScale=Vector3.one;
			}

			// ss falls from 1 to 0 while the timer drops from 1 to 0.6, so the shine flares and
			// fades during the first 0.2 s.
			float ss = Mathf.Clamp01((BlinkGetThing-0.6f)*2.5f);
			float aa = ShineCurve.Evaluate(1-ss);
			GaugeShine.transform.localScale=new Vector3(0.75f*aa+1,1f+0.1f*aa,1);
			GaugeShine.GetComponent<Image>().color=new Color(1,1,1,ss);
		}

		// The blink above still runs in customization mode, while everything below is skipped.
		if(InGaugeCusto)return;

        if (!init) Init();

		if(AlarmChangeLapinFace>0)
		{
			// Uses scaled time, so the happy or sad face holds for one game second and then
			// reverts.
			AlarmChangeLapinFace=Mathf.Max(0, AlarmChangeLapinFace-Time.deltaTime);
			if(AlarmChangeLapinFace==0)
			{
				CountRef.GetComponent<Image>().sprite=LapinNormal;
			}
		}
		
		for(int i=0;i<PopParts.Count;i++)
		{
			Text target = PopParts[i].GetComponent<Text>();

			if(target.color.a!=0)
			{
				// Each active label fades at 3 per second, about a third of a second, and rises 20
				// units as it fades.
				target.color=new Color(1,1,1,Mathf.Max(0,target.color.a-(Time.unscaledDeltaTime*3)));

				PopParts[i].GetComponent<RectTransform>().anchoredPosition=new Vector2(2.8f,32+(20f*(1-target.color.a)));
			}
		}

		// Compares against prevAddBounce, which starts at -100, so the scale is written on the
		// first frame and then only while a bounce decays.
		if(prevAddBounce!=AddBounce || AddBounce>0)
		{
			CountRef.GetComponent<RectTransform>().localScale=Vector3.one*(1+((AddBounce)*0.6f));
			AddBounce=Mathf.Max (0,AddBounce-Time.unscaledDeltaTime*8);
			prevAddBounce=AddBounce;
		}

		TempoRealRioterNumber=PlayerController.nbActiveRioters+FakeRioterBonus;
	
		// For the first 0.2 s the label snaps straight to the real count, which excludes the
		// bonus. This prevents a count-up animation at level start.
		if(initriotercountalarm!=0)
		{
			initriotercountalarm = Mathf.Max(0,initriotercountalarm-Time.unscaledDeltaTime);
			if(initriotercountalarm==0)
			{
				GUIManager.instance.refreshInfos();
				TempoRealRioterNumber=PlayerController.nbActiveRioters; DisplayedRioterNumber=TempoRealRioterNumber; RioterNumber=TempoRealRioterNumber;
				CountRef.transform.GetChild(0).GetComponent<Text>().text=DisplayedRioterNumber.ToString();
			}
		}

		// A step happens only once the smoothed value has caught up, so each +1 or -1 waits for
		// the gauge before the next one.
		if(DisplayedRioterNumber!=TempoRealRioterNumber
		   && RioterNumber==DisplayedRioterNumber && initriotercountalarm==0 && !introlevelhide)
		{
			bool add = false;

			if(TempoRealRioterNumber>DisplayedRioterNumber)
			{
				add=true;
			}

			DisplayedRioterNumber+=Mathf.Clamp((TempoRealRioterNumber-DisplayedRioterNumber),-1,1);
			CountRef.transform.GetChild(0).GetComponent<Text>().text=DisplayedRioterNumber.ToString();

			// 6 is a hold value. See Visibility.
			if(AnarCam.instance.ShowHUD && AnarCam.instance.InterfacePresenceSettings!=2)Visibility=6;

			AddBounce=1;
			
			if(add)
			{
				// Pitch climbs with consecutive steps, up to 3 for gains and down to 0.5 for
				// losses.
				Sound.Manager.GUIGainRioter.Play(1f+combosound/5, 1f);
				CountRef.GetComponent<Image>().sprite=LapinHappy;
				//+1
			}
			else
			{
				Sound.Manager.GUILoseRioter.Play(1-combosound/20, 1f);
				CountRef.GetComponent<Image>().sprite=LapinSad;
				//-1
			}

			AlarmChangeLapinFace=1;

			combosound=Mathf.Min(10,combosound+1);

			// Takes the first free label. If all eleven are busy, no label is shown for this step.
			for(int i=0;i<PopParts.Count;i++)
			{
				if(PopParts[i].GetComponent<Text>().color.a==0)
				{
					if(add)
					{
						PopParts[i].GetComponent<Text>().text="+1";
					}
					else
					{
						PopParts[i].GetComponent<Text>().text="-1";
					}

					PopParts[i].GetComponent<Text>().color=new Color(1,1,1,1);
					PopParts[i].GetComponent<RectTransform>().anchoredPosition=new Vector2(-19f,37f);
					break;
				}
			}
		}

		// The gauge fades when the HUD is off, in the intro or credits, or when the presence
		// setting is 1 or more and the info key is not held.
		if(!AnarCam.instance.ShowHUD
           || introlevelhide
		   || (AnarCam.instance.InterfacePresenceSettings>=1 && !PlayerController.instance.Key_Infos))
		{
			Visibility=Mathf.Max (0,Visibility-(Time.unscaledDeltaTime*3)); 
		}
		else Visibility=Mathf.Min(1,Visibility+(Time.unscaledDeltaTime*3)); 
		

		if(RioterNumber!=DisplayedRioterNumber)
		{
			// Moves at up to 5 units per second upward and 8 downward. combosound resets only once
			// the stepped value has reached the target.
			RioterNumber+=Mathf.Clamp((DisplayedRioterNumber-RioterNumber),-Time.unscaledDeltaTime*8,Time.unscaledDeltaTime*5);

			if(DisplayedRioterNumber==TempoRealRioterNumber)
			{
				combosound=0;
			}
		}

		float aliveFill=Mathf.Clamp01((RioterNumber/TotalUnits));
		float deadFill=Mathf.Clamp01((RioterNumber+DeadRioters)/TotalUnits);

		// Fill amounts are written only when they change, compared against cached values that
		// start at -100.
		if (prev_alivefill != aliveFill) {
			AliveGaugeImage.fillAmount = aliveFill;
			prev_alivefill = aliveFill;
		}
		
		DeadGaugeImage.color=Color.Lerp(Color.black,Color.red,0.5f+(Mathf.Sin (DeadBlink*Mathf.PI*2)/2));

		// Advances 2 per second of scaled time, so the dead bar pulses between black and red twice
		// a second.
		DeadBlink = (DeadBlink+(Time.deltaTime*2))%1;

		if (prev_deadfill != deadFill) {
			DeadGaugeImage.fillAmount = deadFill;
			prev_deadfill = deadFill;
		}

		if (GaugeRefRect == null) {
			GaugeRefRect = GaugeRef.GetComponent<RectTransform> ();
		}

		float MapRatio = AnarCam.instance.minimapfullview;
		// The x position slides toward 95 as the minimap opens and moves up to 140 units off to
		// the left as Visibility drops. The y position lifts by up to 60.
		GaugeRefRect.anchoredPosition= new Vector2(Mathf.Lerp (startX,95,SinCurve.Evaluate(MapRatio*Visibility)) -(1-SinCurve.Evaluate(Mathf.Clamp01(Visibility)))*140,startY+Mathf.Lerp (0,60,SinCurve.Evaluate(MapRatio)));

		GaugeRef.transform.localScale=Vector3.one*Mathf.Lerp (0.65f,0.8f,SinCurve.Evaluate(MapRatio));

		// Names fade in at 1 per second once the minimap is more than 0.3 open, and fade out three
		// times faster.
		if(AnarCam.instance.minimapfullview>0.3f)
		{
			showSkillNames=Mathf.Min (1,showSkillNames+Time.deltaTime);
		}
		else showSkillNames=Mathf.Max (0,showSkillNames-(Time.deltaTime*3));

		//SkillNames

		for(int i=0;i<SkillNames.Count;i++)
		{
			float see = Mathf.Clamp01(showSkillNames*2.5f);
			// At see=0 the text is turned edge-on, which hides it. It becomes fully upright once
			// showSkillNames reaches 0.4.
			SkillNames[i].transform.localRotation=Quaternion.Euler(new Vector3(180*(1-see),90*(1-see),0));
		}
        // Unlock state is updated only when there is no fake bonus, time is unpaused at scale 1,
        // and the level allows unlocks. ForceUnlockTest keeps a skill unlocked regardless of
        // count.
        if (FakeRioterBonus == 0 && Time.timeScale == 1 && CanUnlockCapa) {
            for (int i = 0; i < Unlocks.Count; i++) {
                int neededRioterCount = Unlocks[i].myUnlock.MinimumRioters;
                if (neededRioterCount > DisplayedRioterNumber && !Unlocks[i].myUnlock.ForceUnlockTest) {
                    Unlocks[i].myUnlock.Unlocked = false;
                } else {
                    // A popup is queued only when the skill changes from locked to unlocked while
                    // the cutscene position is 1.
                    if (!Unlocks[i].myUnlock.Unlocked && AnarCam.instance.CutscenePos == 1f) {
                        popnotif = 1;
						// Notifier height uses 60 as its scale. For example, a 16-rioter skill
						// sits at about -44.8.
						OriginalNotifierPos=new Vector2(OriginalNotifierPos.x,Mathf.Lerp (-80,52,Unlocks[i].myUnlock.MinimumRioters/60f));
                        PopupUnlock.Add(Unlocks[i].myUnlock);
                    }
                    Unlocks[i].myUnlock.Unlocked = true;
                }
                if (!Unlocks[i].myUnlock.PermanentSkill) {
					// Frames are positioned on the first frame only, because the flag is set true
					// right after this loop.
					if(!unlocksframesinposition)
					{
						Unlocks[i].Frame.GetComponent<RectTransform>().anchoredPosition = new Vector2(12.8f, Mathf.Lerp(-237, -10, Mathf.Clamp01((float)Unlocks[i].myUnlock.MinimumRioters / (float)TotalUnits)));
                    }

                    if (!Unlocks[i].myUnlock.Unlocked) {
						unlockchildimages[i].color = NotUnlockedColor;
                    } else {
						unlockchildimages[i].color = Color.white;
                    }
                }
            }
        }

		unlocksframesinposition=true;

		UpdatePopup();

		if(!PermanentChildrenFound)
		{
			PermanentChildrenFound=true;
			Perma1child=Perma1.transform.GetChild(0).GetComponent<Image>();
			Perma2child=Perma2.transform.GetChild(0).GetComponent<Image>();
			Perma3child=Perma3.transform.GetChild(0).GetComponent<Image>();
		}

        // Permanent icons compare against the smoothed count, not the stepped one, so they light
        // up as the fill passes their mark.
        if (RioterNumber >= skill_CanStomp.MinimumRioters) {
			Perma1child.color = Color.white;
        } else {
			Perma1child.color = NotUnlockedColor;
        }

        if (RioterNumber >= skill_TakeDownBuilding.MinimumRioters) {
			Perma2child.color = Color.white;
        } else {
			Perma2child.color = NotUnlockedColor;
        }

        if (RioterNumber >= skill_FreeProps.MinimumRioters) {
			Perma3child.color = Color.white;
        } else {
			Perma3child.color = NotUnlockedColor;
        }
    }

	float showSkillNames=0;

	/// <summary>
	/// Runs a single popup at a time from PopupUnlock. Queued entries play back to back, and once
	/// the queue empties the notifier fades out.
	/// </summary>
	void UpdatePopup()
	{
		if(InGaugeCusto)return;

		// A value of exactly 1 starts a new popup. It plays the sounds only during a cutscene at
		// position 1, then consumes the head of the queue.
		if(popnotif==1)
		{
			if(AnarCam.instance.CutscenePos==1)
			{
				Sound.Manager.GetSkill.Play();
				Sound.Manager.PowerUp.Play();
				Sound.Manager.OpenCan.Play();
			}
			BlinkGetThing=1;
			NotifierRef.GetComponent<RectTransform>().anchoredPosition=new Vector2(OriginalNotifierPos.x,OriginalNotifierPos.y);
			NotifierRef.transform.localScale=Vector3.one*OriginalNotifierScale;

			NotifierRef.GetComponent<Image>().color=Color.white;
			NotifierRef.GetComponent<Outline>().effectColor=Color.white;
			//Image
			NotifierRef.transform.GetChild(1).GetComponent<Image>().sprite=PopupUnlock[0].Icon;
			
			// Assumes every unlock has a myTextPower, which Init links by index from
			// TextsPowerNotif.
			foreach(GUIUnlockFrame x in Unlocks)
			{
				x.myUnlock.myTextPower.transform.localScale=Vector3.zero;
			};

			PopupUnlock[0].myTextPower.transform.localScale=Vector3.one*0.6f;
			Glossary.GetWithFont("UI_Rioters",PowerRioterMin);
			// The number is prepended to whatever text the glossary call leaves in the label.
			PowerRioterMin.text=PopupUnlock[0].MinimumRioters.ToString()+" "+PowerRioterMin.text;

			PopupUnlock.RemoveAt(0);

			NotifierRef.GetComponent<RectTransform>().localScale=Vector3.one*Mathf.Clamp01(Visibility);
		}
		if(popnotif>0)
		{
			// Drops at most one stale entry per frame: the newest one, if the count has fallen
			// below its threshold.
			if(PopupUnlock.Count>0 && DisplayedRioterNumber<PopupUnlock[PopupUnlock.Count-1].MinimumRioters)
			{
				PopupUnlock.RemoveAt(PopupUnlock.Count-1);
			}

			// A popup lasts 2 s of unscaled time. invalpha is 1 only for the first 0.2 s, which
			// drives the pop scale.
			popnotif=Mathf.Max (0,popnotif-Time.unscaledDeltaTime/2);

			float invalpha = Mathf.Clamp01((popnotif-0.9f)*10);

			NotifierRef.GetComponent<Outline>().effectColor=new Color(1,1,1,(popnotif-0.4f)*2);
			NotifierRef.GetComponent<RectTransform>().anchoredPosition=new Vector2(OriginalNotifierPos.x,OriginalNotifierPos.y-(NotifierHeightBump*(1-NotifHeightBumpCurve.Evaluate(popnotif))));
			NotifierRef.transform.localScale=new Vector3(Mathf.Lerp(0.5f,1,ShineCurve.Evaluate(1-invalpha)),Mathf.Lerp(0.5f,1,ShineCurve.Evaluate(1-invalpha)),1)*Mathf.Clamp01(Visibility)*OriginalNotifierScale;


			//Text 'New Ability'
			NotifierRef.transform.GetChild(2).GetChild(0).GetComponent<RectTransform>().anchoredPosition=new Vector2(-41.3f,Mathf.Lerp(220,-110,(1-popnotif)*3));

			// Starts white and settles to the stored colour once popnotif falls to 0.8.
			NotifierRef.GetComponent<Image>().color=Color.Lerp(notifierOriginalColor,Color.white,(popnotif-0.8f)*5);
			// If the queue still has entries when a popup ends, the next one starts at once
			// without a fade.
			if(popnotif==0 && PopupUnlock.Count>0)
				popnotif=1;
		}

		else if(popnotif>-1)
		{
			// Fades over one third of a second, with alpha reaching 0 only in the last half. At -1
			// alpha is reset to 1 behind a zero scale, ready for the next popup.
			popnotif=Mathf.Max (-1, popnotif-(Time.unscaledDeltaTime*3));

			float alpha = Mathf.Clamp01((popnotif+1)*2);

			if(popnotif==-1)
			{
				alpha=1;
				NotifierRef.GetComponent<RectTransform>().localScale=Vector3.zero;
			}

			AdjustColor(NotifierRef,1,alpha);
			AdjustColor(NotifierRef.transform.GetChild(0).gameObject,1,alpha);
			AdjustColor(NotifierRef.transform.GetChild(1).gameObject,1,alpha);
			AdjustColor(NotifierRef.transform.GetChild(2).gameObject,1,alpha);
			AdjustColor(NotifierRef.transform.GetChild(3).gameObject,1,alpha);
		}
	}

	/// <summary>
	/// Replaces only alpha, with BaseAlpha*Alpha, keeping RGB. An Image takes priority over a Text,
	/// and objects with neither are left unchanged.
	/// </summary>
	public void AdjustColor(GameObject obj, float BaseAlpha, float Alpha)
	{
		Image Im = obj.GetComponent<Image>();
		Text Te = obj.GetComponent<Text>();

		if(Im)
		{
			Im.color=new Color(Im.color.r,Im.color.g,Im.color.b,BaseAlpha*Alpha);
		}
		else if (Te)
		{
			Te.color=new Color(Te.color.r,Te.color.g,Te.color.b,BaseAlpha*Alpha);
		}
	}

	int readskill=0;
	bool PermanentChildrenFound = false;

	bool introlevelhide;
	bool unlocksframesinposition = false;
	bool CanUnlockCapa = true;

	Image Perma1child;
	Image Perma2child;
	Image Perma3child;
	Image AliveGaugeImage;
	Image DeadGaugeImage;
	RectTransform GaugeRefRect;

	float AlarmChangeLapinFace = 0;
	float BlinkGetThing = 0;

	/// <summary>
	/// Threshold is spacing times level. Outside customization a skill is added only if a test flag
	/// is set or its save value is exactly 1. In customization mode every non-permanent skill is
	/// added.
	/// </summary>
	public void AddSkill(BoulonUnlockable skill, int Level,bool permanent=false)
	{
		skill.PermanentSkill=permanent;
		skill.MinimumRioters=RioterNumberSpacing*Level;

		if(InGaugeCusto && !permanent
		   || !InGaugeCusto&&
		   (skill.ForceUnlockTest
		   || skill.ForceEquipTest
		    || SaveLoad.GetInt("Skill_"+readskill,-1)==1))
		{
			skill.Equipped=true;
			Unlocks.Add(new GUIUnlockFrame(skill));
		}

		// Increments on every call, even when the skill is not added, so save keys track call
		// order.
		readskill++;
	}

	public static BoulonTech Instance = null;

	
	/// <summary>
	/// Seconds before the first snap to the real count. See the check in Update.
	/// </summary>
	private float initriotercountalarm = 0.2f;

	private float prevAddBounce = -100;
	private float prev_alivefill = -100;
	private float prev_deadfill = -100;

	public void OnLevelWasLoadead () {
		FakeRioterBonus = 0;
	}

	/// <summary>
	/// Unity's legacy scene-load message. It forwards to the public reset so the static bonus does
	/// not carry into the next level.
	/// </summary>
	private void OnLevelWasLoaded (int level) {
		OnLevelWasLoadead();
	}

	private float DeadBlink = 0f;
}
