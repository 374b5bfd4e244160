/*
 * Runs one district map of a level-selection menu: it reads each level's saved state, rank and
 * time from SaveLoad keys built from KeyPrefs plus the level index, then builds point cylinders,
 * flags, sparkle effects and two overlapping link sprites per connection. Start allocates the
 * arrays (ranks, circles, flagbounce, sparkles) that Update indexes, so it must run first. While
 * Active, Update pops the circles in on a staggered schedule, types the selected level's name,
 * animates the selector and calls MapNavigation. MapNavigation moves the selection by stick angle
 * or mouse hover, and on validation queues the level, plus any chained boss or cutscene levels, in
 * MainMenu.levelstoplay before showing the sign. When Active turns false, the circles and links
 * shrink back and one more colour and link pass runs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Expects its children to be the clickable point circles, in the same order as links and no more
/// of them than links has entries. It also expects its parent to hold LinkContainers, Cylinder and
/// Cube children and a PreviewDistricts component.
/// </summary>
public class LevelSelector : MonoBehaviour{

	[HideInInspector]
	public Sprite Spr_Flag;
	[HideInInspector]
	public Sprite Spr_Selector;
	[HideInInspector]
	public Sprite Spr_Point;
	[HideInInspector]
	public Sprite Spr_Link;
	[HideInInspector]
	public Sprite Spr_Bourgeon;
	[HideInInspector]
	public bool Active = false;
	[HideInInspector]
	public AnimationCurve SelectorAnimCurve;
	[HideInInspector]
	public AnimationCurve RingPopCurve;
	public Color UnlockedPoint;
	public Color LockedPoint;
	public Color UnlockedLink;
	
	[HideInInspector]
	public Color[] Color1_Rank;
	[HideInInspector]
	public Color[] Color2_Rank;
	[HideInInspector]
	public string[] RankNames;
	
	[HideInInspector]
	public AnimationCurve FlagCurve;
	[HideInInspector]
	public AnimationCurve CompletionCurve;
	[HideInInspector]
	public AnimationCurve CirclePopCurve;
	[HideInInspector]
	public AnimationCurve PopFreeCurve;
	[HideInInspector]
	public TextMesh bestrank;
	[HideInInspector]
	public Renderer bestrankframe;
	[HideInInspector]
	public Renderer bestranktitle;
	
	public GameObject Selector;
	public GameObject RingSelector;
	Renderer SelectorRender;
	
	/// <summary>
	/// Index into links of the selected point. MapNavigation changes it, as does the automatic jump
	/// after a flag animation in Update.
	/// </summary>
	internal int levelselected = 0;
	/// <summary>
	/// Looping 0..1 phase that drives the selector scale and ring curves. It is set to 0.6 after a
	/// move and to 0 after an automatic jump.
	/// </summary>
	float SelectorAnimPos = 0;
	
	/// <summary>
	/// Pop-in progress from 0 to 1. It rises one unit per second while active and falls three per
	/// second while inactive. The unlock sequence waits for it to reach exactly 1.
	/// </summary>
	float circlepop = 0f;

    [HideInInspector]
    public TextMesh LevelName;
    /// <summary>
    /// Countdown between typed characters of the level name; each character resets it to 0.02
    /// seconds.
    /// </summary>
    float typealarm = 0f;
    
    [HideInInspector]
    public float NameCadreSize;
    [HideInInspector]
    public float NameCadreMargin;
    
    [HideInInspector]
    public Transform BackButton;
	/// <summary>
	/// Cooldown after a move, set to 0.1 seconds, during which stick input is ignored.
	/// </summary>
	float cannavigate = 0f;
	
	[HideInInspector]
	public float HoldReset;
	
	[HideInInspector]
	public Color RingColor;
	
	[HideInInspector]
	public Sprite ThumbHidden;
	
	[HideInInspector]
	public Sprite StarPoint;

	
	
	
	Transform[] circles;
	
	
	/// <summary>
	/// Per-level wobble strength, set to 1 when that level is selected and decaying to 0 in about
	/// one second.
	/// </summary>
	float[] flagbounce;
	/// <summary>
	/// Link thickness from 0 to 1. It only starts growing once circlepop reaches 0.6, and while it
	/// is 0 the links also have zero depth.
	/// </summary>
	float linesscale = 0f;
	
	/// <summary>
	/// Saved rank per level, or -1 when none is saved. Rank 0 is the value that gets sparkles, the
	/// Color2_Rank[0] point colour and its own flag variant.
	/// </summary>
	int[] ranks;
	/// <summary>
	/// Saved time in seconds: the stored integer is in hundredths, so 12345 becomes 123.45.
	/// </summary>
	float[] times;
	
	ParticleSystem[] sparkles;
	[HideInInspector]
	public Transform sparklesref;
	bool sparkstarted = false;
	
	[HideInInspector]
	public float PathScale = 9f;
	
	
	internal bool MustPlayUnlock = false;
	bool UnlockAnimationOver = true;
	/// <summary>
	/// The value -1 means no unlock sequence is running. Any other value keeps the city-name
	/// timeline in Update advancing.
	/// </summary>
	float timerplayunlock = -1f;
	
	
	/// <summary>
	/// Seconds elapsed in the unlock sequence. Its thresholds at 0.2, 1 and 3 trigger the city
	/// name, the fireworks and the screen change.
	/// </summary>
	float citypopname = 0f;
	public Transform CityName;
	public Transform CityName2;
	
	
	/// <summary>
	/// Written by reference in UpdateFlagAnim. When false, the selector and ring are hidden and
	/// validation is refused.
	/// </summary>
	bool ShowSelector = true;
	
	
	/// <summary>
	/// Skips the staggered pop-in by forcing circlepop and linesscale to 1. It is cleared whenever
	/// the map is inactive.
	/// </summary>
	internal bool instantdeploy = false;
	
	
	/// <summary>
	/// With HiddenBossLimit set, only this many circles are scaled, and links are refreshed only
	/// for indices below LimitCircle-1.
	/// </summary>
	int LimitCircle = 8;
	bool RealNamesFound = false;
	
	public List<LevelMapLink> links;
	public int TownID;
	public string KeyPrefs;
	
	Transform DecoContainer;
	Transform LinkContainer;
	
	bool HiddenBossLimit = false;
	/// <summary>
	/// Validation needs the ceiling of this value to reach 0. It counts down every frame that
	/// passes the early returns in Update, so a press only counts after two seconds.
	/// </summary>
	float DelayBeforeCanValidate = 2f;
	
	[HideInInspector]
	public static bool CanMove = true;
	
	void Start () {
	
		// Link sprites are parented under LinkContainers/<this object's name>Cont in the parent,
		// which keeps them outside this object's children, the list that feeds circles.
		LinkContainer = transform.parent.Find("LinkContainers").Find(name+"Cont");
        
		//Save initialize
		for(int i = 0; i < 10; i++){
			if(SaveLoad.GetInt(KeyPrefs+i.ToString(), 1337) == 1337){
				SaveLoad.SetInt(KeyPrefs+i.ToString(), -1);
			}
			if(i == 0 && SaveLoad.GetInt(KeyPrefs+i.ToString(), -1) == -1){
				SaveLoad.SetInt(KeyPrefs+i.ToString(), 0);
			}
		}
		
		//Save data initialize
		ranks = new int[links.Count];
		times = new float[links.Count];
		bool[] specials = new bool[links.Count];
		for(int i = 0; i < links.Count; i++){
			ranks[i] = SaveLoad.GetInt(KeyPrefs+i.ToString()+"_Rank", -1);
			times[i] = SaveLoad.GetInt(KeyPrefs+i.ToString()+"_Time", -1)/100f;
			specials[i] = (SaveLoad.GetInt(KeyPrefs+i.ToString()+"_SpeedrunAward", -1) == 1);
		}
		
		
		// Each child circle gets a thin 1x1x0.05 collider and a MenuMouseButton flagged
		// DistrictPoint. MapNavigation uses that flag on MainMenu.Instance.PrevMouseButton to
		// treat hovering a circle as a move and a click as a validation.
		circles = new Transform[transform.childCount];
		for(int i = 0; i < circles.Length; i++){
			circles[i] = transform.GetChild(i);
			
			circles[i].localScale = Vector3.zero;
			BoxCollider box = circles[i].gameObject.AddComponent<BoxCollider>();
			box.center = Vector3.zero;
			box.size = new Vector3(1,1, 0.05f);
			
			MenuMouseButton but = circles[i].gameObject.AddComponent<MenuMouseButton>();
			but.DistrictPoint = true;
			
		}
		
		
		
        // The name starts empty with a zero-width frame; Update then types it in one character at
        // a time and resizes the frame to fit.
        LevelName.text = "";
        LevelName.transform.GetChild(0).localScale = new Vector3(0,2,1);
        
        
        
		
		// Gives this ring its own material copy before tinting it with RingColor and driving _Size
		// and _Weight each frame.
		RingSelector.GetComponent<Renderer>().material = (Material)Instantiate(RingSelector.GetComponent<Renderer>().material);
		RingSelector.GetComponent<Renderer>().material.SetColor("_Color", RingColor);
		
		
		
		flagbounce = new float[links.Count];
		
		
		//Actual point visual prep
		for(int i = 0; i < links.Count; i++){
            links[i].Point.transform.position += Vector3.up*0.03f;
		}	
		for(int i = 0; i < links.Count; i++){
			
			// MiniObject's inspector scale is stored before zeroing it, so the pop-in can scale it
			// from zero back to that stored size.
			links[i].SprPoint = links[i].Point.GetComponent<SpriteRenderer>();
			if(links[i].MiniObject != null)
			{
				links[i].StartObjectScale = links[i].MiniObject.localScale;
				links[i].MiniObject.localScale = Vector3.zero;
			}
			
			// The cylinder copied from the parent's Cylinder child sits under the point;
			// UpdateLinkColor later writes its _EmissionColor.
			Transform cyl = (Transform)Instantiate(transform.parent.Find("Cylinder"));
			cyl.transform.parent = links[i].Point.transform;
			cyl.transform.localScale = new Vector3(0.57f, 0.16f, 0.57f);
			cyl.GetComponent<Renderer>().enabled = true;
			
			cyl.localPosition = new Vector3(0,0,-0.171f);
			cyl.localRotation = Quaternion.Euler(new Vector3(0,90,90));
			
			links[i].RenderCylinder = cyl.GetComponent<Renderer>();
			
			links[i].Paths = new GameObject[links[i].LinkedPoints.Length];
			links[i].PathsCompletion = new GameObject[links[i].LinkedPoints.Length];
			
			

			//Add the flag
			Transform flag = (Transform)Instantiate(transform.parent.GetComponent<PreviewDistricts>().MiniFlagPrefab);
			flag.parent = transform.parent;
			links[i].Flag = flag.gameObject;
			links[i].Flag.transform.localScale = Vector3.zero;
			
			if(links[i].LeadsToCutscene){
				 flag.GetChild(4).gameObject.SetActive(true);
			}else if(ranks[i] == 0)
			{
				flag.GetChild(2).gameObject.SetActive(true);
				// SPEEDRUN FLAG
			}else if(!links[i].Unlocked && links[i].Name.Contains("Boss")){
				if(!links[i].CanVisit)
				{
					flag.GetChild(1).gameObject.SetActive(true);	
				}
				flag.GetChild(1).transform.localScale/=2;
				flag.GetChild(3).gameObject.SetActive(true);
				
				// BOSS FLAG
			}else{
				flag.GetChild(0).gameObject.SetActive(true);
			}
			
			//Little hack: keep the flag out of sight until it pops
			links[i].Flag.transform.position = -Vector3.up*100;
			
			
			if(SaveLoad.GetInt(KeyPrefs+i.ToString(), -1) == 1){
				links[i].Unlocked = true;
				
			}
			
			
			// Each connection gets two sprites on top of each other: Paths in LockedPoint colour
			// and PathsCompletion in UnlockedLink colour. LookRotation points local up at the
			// target and the 90 degree turn about forward then points local right at it, which the
			// offset along right in the layout passes relies on. The y scale of 0 keeps both
			// invisible until the layout passes resize them.
			for(int k = 0; k < links[i].Paths.Length; k++)
			{
				//BLUE LINK
				links[i].Paths[k] = new GameObject();
				GameObject path = links[i].Paths[k];
				path.AddComponent<SpriteRenderer>();
				path.GetComponent<SpriteRenderer>().sprite = Spr_Link;
				
				path.transform.position = links[i].Point.transform.position;
				path.transform.rotation = Quaternion.LookRotation(links[i].Point.transform.forward, (links[i].LinkedPoints[k].transform.position - links[i].Point.transform.position));
				path.transform.RotateAround(path.transform.position, path.transform.forward, 90f);
				
				float f = (links[i].LinkedPoints[k].transform.position - links[i].Point.transform.position).magnitude;
				path.transform.localScale = new Vector3(f*10f, 0, 1);
				
				path.name = "Link";
				path.GetComponent<SpriteRenderer>().sortingOrder = -1;
				path.GetComponent<SpriteRenderer>().color = LockedPoint;
				
				path.transform.parent = LinkContainer;
				
				// The Cube copy placed on each sprite gets an emission at 60% of the link colour,
				// which darkens it toward black.
				Transform bourgeon = (Transform)Instantiate(transform.parent.Find("Cube"));
				bourgeon.transform.parent = path.transform;
				bourgeon.transform.localScale = new Vector3(0.12f, 0.16f, 0.635f);
				bourgeon.GetComponent<Renderer>().enabled = true;
				
				bourgeon.localPosition = new Vector3(0.318f,0,-0.082f);
				bourgeon.localRotation = Quaternion.Euler(new Vector3(0,90,90));
				
				bourgeon.GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.Lerp(Color.black, LockedPoint, 0.6f));
				
				
				
				//ORANGE LINK
				
				links[i].PathsCompletion[k] = new GameObject();
				path = links[i].PathsCompletion[k];
				path.AddComponent<SpriteRenderer>();
				path.GetComponent<SpriteRenderer>().sprite = Spr_Link;
				
				path.transform.position = links[i].Point.transform.position;
				path.transform.rotation = Quaternion.LookRotation(links[i].Point.transform.forward, (links[i].LinkedPoints[k].transform.position - links[i].Point.transform.position));
				path.transform.RotateAround(path.transform.position, path.transform.forward, 90f);
				
				f = (links[i].LinkedPoints[k].transform.position - links[i].Point.transform.position).magnitude;
				path.transform.localScale = new Vector3(f*10f, 0, 1);
				
				path.name = "LinkCompletion";
				path.GetComponent<SpriteRenderer>().sortingOrder = -1;
				path.GetComponent<SpriteRenderer>().color = UnlockedLink;
				
				path.transform.parent = LinkContainer;
				
				bourgeon = (Transform)Instantiate(transform.parent.Find("Cube"));
				bourgeon.transform.parent = path.transform;
				bourgeon.transform.localScale = new Vector3(0.12f, 0.16f, 0.635f);
				bourgeon.GetComponent<Renderer>().enabled = true;
				
				bourgeon.localPosition = new Vector3(0.318f,0,-0.082f);
				bourgeon.localRotation = Quaternion.Euler(new Vector3(0,90,90));
				
				bourgeon.GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.Lerp(Color.black, UnlockedLink, 0.6f));
				
			}
			

		}
		
		// One sparkle system per level. They are placed above the flag now, but Update moves them
		// to the flag's current position again before playing.
		sparkles = new ParticleSystem[links.Count];
		for(int i = 0; i < links.Count; i++)
		{
			
			Transform spr = (Transform)Instantiate(sparklesref);
			spr.transform.parent = transform.parent;
			sparkles[i] = spr.GetComponent<ParticleSystem>();
			sparkles[i].transform.position = links[i].Flag.transform.position+Vector3.up*0.05f;
			
		}
		
		
		
		
		
        
        
        
		//Initialize Links
		for(int i = 0; i < links.Count; i++){
			// KeyUnlockWhenComplete collects the save keys of the levels whose Point is one of
			// this level's LinkedPoints. Linked points that match no level add nothing.
			int rank = SaveLoad.GetInt(KeyPrefs+i.ToString(), -1);
			if(links[i].LinkedPoints.Length > 0){
				List<string> keys = new List<string>();
				for(int j = 0; j < links[i].LinkedPoints.Length; j++){
					for(int k = 0; k < links.Count; k++){
						//check if that linked point is in the list of links
						if(links[i].LinkedPoints[j] == links[k].Point){
    
							keys.Add(KeyPrefs+k.ToString());	
						}
					}
				}
				
				links[i].KeyUnlockWhenComplete = keys.ToArray();
			}
			
			
			
			// State 1 makes a level both visitable and unlocked; state 0 makes it only visitable.
			if(rank == 1){
				links[i].CanVisit = true;
				links[i].Unlocked = true;
			}
			if(rank == 0){
				links[i].CanVisit = true;
			}
		}
		
		// First layout of every connection. The locked sprite covers the remaining length and is
		// shifted past the completed part. Example: distance 0.5, PathScale 9, completion 0.4
		// gives the locked sprite x scale 2.7, the completion sprite 1.8, and a 0.2 shift of the
		// locked sprite. A visitable target forces full completion and stores Completion = 1.
		for(int i = 0; i < links.Count; i++){
			
			for(int j = 0; j < links[i].Paths.Length; j++)
			{
				
				GameObject path = links[i].Paths[j];
				GameObject pathCompletion = links[i].PathsCompletion[j];
				
				float completionscale = CompletionCurve.Evaluate(links[i].Completion);
				
				for(int k = 0; k < links.Count; k++){
					if(links[k].Point == links[i].LinkedPoints[j] && links[k].CanVisit)
					{
						links[i].Completion = 1f;
						completionscale = 1f;
					}	
				}
				
				float f = (links[i].LinkedPoints[j].transform.position - links[i].Point.transform.position).magnitude;
					
				// linesscale is still 0 during Start, so both sprites get zero thickness and depth
				// here.
				float fs = (linesscale == 0f) ? 0f : 1f;
					
				
				path.transform.localScale = new Vector3(f*PathScale*(1-completionscale), 0.25f*linesscale, fs);
				pathCompletion.transform.localScale = new Vector3(f*PathScale*completionscale, 0.25f*linesscale, fs);
				
				path.transform.position = links[i].Point.transform.position;
				pathCompletion.transform.position = links[i].Point.transform.position;
				path.transform.position += path.transform.right*f*completionscale;
				
				// A fully completed connection from an unlocked level makes its target visitable.
				// Because this pass runs in index order, a target opened here only counts for
				// connections handled later; Update repeats the pass every active frame.
				if(completionscale == 1f){
					for(int k = 0; k < links.Count; k++){
						if(links[k].Point == links[i].LinkedPoints[j] && links[i].Unlocked)
						{
							links[k].CanVisit = true;	
						}	
					}
				}
				
			}
		}
		
		
		for(int i = 0; i < links.Count; i++)
		{
			// Without FullRefresh, each call moves the colours only one frame step; later calls in
			// Update carry the fade on.
			UpdateLinkColor(links[i], ranks[i]);
			
		}
		
		
		// For TownID 4, the map is cut at LimitCircle while the level at index 7 is not unlocked.
		if(TownID == 4)
		{
			if(!links[7].Unlocked)
			{
				HiddenBossLimit= true;	
			}
		}	
		
		SelectorRender = Selector.GetComponent<Renderer>();
		
		
		
		
		
		PreviewDistricts.instance.SetCurrentRankAndHeads(TownID, levelselected, false);
	}
	
	/// <summary>
	/// Scans every AnimalsInside entry of every level and requires a saved Head_ key (not -1) for
	/// each one. Levels with empty lists pass the check. If all pass, Head_(TownID + 41) is set to
	/// 0, but only when it is still -1; for example, TownID 2 writes Head_43.
	/// </summary>
	public void CheckForLegendaryUnlocks()
	{
		bool stuffToComplete = true;
		
		for(int i = 0; i < links.Count; i++){
			for( int j = 0; j < links[i].AnimalsInside.Count; j++)
			{
				
				if(SaveLoad.GetInt("Head_"+links[i].AnimalsInside[j].ToString(), -1) == -1){
					stuffToComplete = false;	
				}
				
			}
		}
		
		if(stuffToComplete)
		{
			if(SaveLoad.GetInt("Head_"+(TownID + 41).ToString(), -1) == -1){
				SaveLoad.SetInt("Head_"+(TownID + 41).ToString(), 0);
			}
		}
		
		
	}
	
	bool mustUpdate = true;
	bool SelectorOnNext = false;
	/// <summary>
	/// Besides the per-frame animations, Update resolves translated names once, runs the city
	/// unlock timeline, and refreshes the link colours and sizes.
	/// </summary>
	void Update () {
	    
	    
	    //if real level names not found
	    if(!RealNamesFound)
	    {
	     RealNamesFound = true;
	     for(int i = 0; i < links.Count; i++)
	     {
	      if(links[i].LeadsToCutscene)
	      {
	       links[i].RealLevelName = Glossary.GetTradOnly(links[i].Name, Glossary.GlossaryEntry.Any, true);
	      }else{
	        links[i].RealLevelName = Glossary.GetTradOnly(links[i].Name, Glossary.GlossaryEntry.Any, true);
	        }
	      }
	     }
	     
	     
	    
	    
	    //If black screen and in transition, do nothing
	    if(FadeTransitionScript.Instance != null && FadeTransitionScript.Instance.mode == (int)FadeTransitionScript.FadeMode.ToFull) {return;}
	    if(MainMenu.Instance.targetScreen == MainMenu.MenuScreen.GaugeCusto) { return; }
	    
	    
	    //unlock sequences
	    if(MustPlayUnlock)
	    {
		    UnlockAnimationOver = false;
	    }
	    
	    
	    // The sequence starts only once the circles have fully popped, the menu transition is at
	    // rest and no fade instance exists. It selects the first level with a non-empty
	    // SpecialCityUnlock, plays its sounds and moves the FireWork object just above that point.
	    if(MustPlayUnlock && (circlepop == 1f) && MainMenu.Instance.TransitionPos == 0 && FadeTransitionScript.Instance == null)
	    {
		    MustPlayUnlock = false;
		    UnlockAnimationOver = false;
		    //IT'S TIME TO PLAY!!!
		    
		    //Play intro, etc..
		    for(int i = 0; i < links.Count; i++)
		    {
			    if(links[i].SpecialCityUnlock != "")
			    {
				    timerplayunlock = 1.3f;
				    
				    levelselected = i;
				    Sound.Manager.ChargeTownUnlock.Play(1.2f, 0.7f);
				    
				    Sound.Manager.riotHoy.Play();
				    
				    GameObject arrow = GameObject.Find("FireWork");
				    arrow.transform.position = links[i].Point.transform.position + (Vector3.up*0.1f);
				    break;
			    }
		    }
		    
		    
		    
		    
		    
	    }
	    
	    
	    //That unlock sequence
	    if(timerplayunlock != -1f)
	    {
	    
		    	
	    
		    // Each stage below fires once, detected by comparing the previous citypopname with the
		    // new one against its threshold.
		    timerplayunlock = Mathf.Max(0, timerplayunlock-Time.deltaTime);
		    
		    
		    
		    float prevpop = citypopname;
		    citypopname +=Time.deltaTime;
		    
		    
		    if(citypopname > 0.2f)
		    {
			    
			    if(prevpop <= 0.2f)
			    {
				   
				    string cityname = "TOKYO";
				    string isfree = Glossary.GetTradOnly("Menu_IsFree", Glossary.GlossaryEntry.Any, false);
				    
				    
				    // Town names are fixed per TownID, and any other ID keeps TOKYO. For TownID 4
				    // the second line uses the Menu_NoMore translation instead of Menu_IsFree.
				    switch(TownID){
					    
					    case 0:
						    cityname = "TOKYO"; 
						    break;
					    case 1:
						     cityname = "PARIS"; 
						    break;
					    case 2:
						     cityname = "MIAMI"; 
						    break;
					    case 3:
						     cityname = "REYKJAVIK"; 
						    break;
					    case 4:
						     cityname = "ANARLAND";
					     	//Pretty bad hack here
					     	isfree =   Glossary.GetTradOnly("Menu_NoMore", Glossary.GlossaryEntry.Any, false); 
						    break;
						    
				    }	   
				    
				    
				    
				    CityName.GetComponent<TextMesh>().text = cityname;
				    
				    
				    TextMesh[] txtCity = CityName.GetComponentsInChildren<TextMesh>();
				    for(int i = 0; i < txtCity.Length; i++)
				    {
					    txtCity[i].text = cityname;
				    }
				    
				    // The text is assigned after each GetWithFont call, so for TownID 4 the
				    // Menu_NoMore string is what shows even though those calls pass Menu_IsFree.
				    Glossary.GetWithFont("Menu_IsFree", CityName2.GetComponent<TextMesh>(), Glossary.GlossaryEntry.Any);
					    
				    CityName2.GetComponent<TextMesh>().text = isfree;
				    
				    txtCity = CityName2.GetComponentsInChildren<TextMesh>();
				    for(int i = 0; i < txtCity.Length; i++)
				    {
					    Glossary.GetWithFont("Menu_IsFree", txtCity[i], Glossary.GlossaryEntry.Any);
					    txtCity[i].text = isfree;
				    }
				    
				    
				    
				}
				
				// Pop scale from PopFreeCurve, using the time past 0.2 seconds clamped to 0..1.
				CityName.localScale = Vector3.one*PopFreeCurve.Evaluate(Mathf.Clamp01(citypopname-0.2f));
			}
			if(citypopname > 1f)
		    {
			    if(prevpop <= 1f)
			    {
				    GameObject arrow = GameObject.Find("FireWork");
				    arrow.GetComponent<ParticleSystem>().Play();
					Sound.Manager.FireWork.Play();
					
					
					
					GameObject.Find("CityBottomFlare").GetComponent<ParticleSystem>().Play();
					GameObject.Find("CityTopFlare").GetComponent<ParticleSystem>().Play();
					Sound.Manager.Score_Great.Play();
					
					
					
					
					
					Sound.Manager.RocketFire.Play();
					MainMenu.Instance.JumpAllRioters();
				}
					
				CityName2.localScale = Vector3.one*PopFreeCurve.Evaluate(Mathf.Clamp01(citypopname-1f));
			}
			// After three seconds the menu moves to TownSelect and navigation is released. The two
			// names then keep drifting apart every frame the timer is not -1.
			if(citypopname > 3f)
			{
				
				if(prevpop < 3f)
			    {
				    
						MainMenu.Instance.MoveScreen(MainMenu.MenuScreen.TownSelect);
						MustPlayUnlock = false;
						UnlockAnimationOver = true;
						
				}
				float anim = PopFreeCurve.Evaluate((citypopname-3f));
				CityName.localPosition += Vector3.up * Time.deltaTime *anim*2;
				CityName2.localPosition -= Vector3.up * Time.deltaTime *anim*2;
			}
			
		}
		
		
		if(!UnlockAnimationOver && timerplayunlock != -1f)
		{
		// Music on the menu's first child is turned down by one unit per second, but never below
		// 0.2, while the sequence runs.
		AudioSource music = MainMenu.Instance.transform.GetChild(0).GetComponent<AudioSource>();
		
			music.volume = Mathf.Max(0.2f, music.volume - Time.deltaTime);
		
		}
		
		
		//Little animations that happen on victories
		if(Active){
			
			// Sparkles start once per activation, only when the links are fully grown and only for
			// rank 0 levels; deactivation stops every one and re-arms this.
			if(!sparkstarted && linesscale == 1f)
			{
				sparkstarted = true;
				for(int i = 0; i < sparkles.Length; i++)
				{
					if(ranks[i] == 0)
					{
						
						sparkles[i].transform.position = links[i].Flag.transform.position+Vector3.up*0.05f;
						sparkles[i].Play();
						
					}
				}
				
			}
		}else{
			if(sparkstarted)
			{
				sparkstarted = false;
				for(int i = 0; i < sparkles.Length; i++)
				{
					sparkles[i].Stop();
				}
			}
		}
		
		
		DelayBeforeCanValidate = Mathf.Max(0f, DelayBeforeCanValidate - Time.deltaTime);
		
		
		if(!Active){
			instantdeploy = false;
		}
		
		//If active, update flags, click things, place selectors, and so on
		if(Active){
			
			
			
			// Shows the best-rank label for the selected level: rank 7 would clamp to 5, and -1
			// hides the label and its frame.
			if(ranks[levelselected] == -1)
			{
				bestrank.text = "";
				bestrankframe.enabled = false;
				
				
			}else{
				bestrankframe.enabled = true;
				int r = Mathf.Clamp(ranks[levelselected], 0, 5);
				bestrankframe.GetComponent<SpriteRenderer>().color = Color2_Rank[r];
				bestrank.color = Color1_Rank[r];
				bestrank.text = RankNames[r] +"  "+ IntTimeToString(times[levelselected]);
			}
			
			
			if(MainMenu.Instance.TransitionPos == 0)
			{
				// Circle i is delayed by 0.6*i/(n-1) and takes 0.4 of pop progress to grow. With
				// nine circles, circle 4 pops between 0.3 and 0.7 and circle 8 between 0.6 and
				// 1.0. A sound plays as each one leaves zero, with pitch falling by index.
				for(int i = 0; i < ((HiddenBossLimit)?LimitCircle : circles.Length); i++){
					
					float prevpop = Mathf.Clamp01((circlepop + ((float)i/(float)(circles.Length-1))*-0.6f)/0.4f);
					float nextpop = Mathf.Clamp01((circlepop + Time.deltaTime+((float)i/(float)(circles.Length-1))*-0.6f)/0.4f);
					
					if(nextpop > 0 && prevpop == 0){
						Sound.Manager.PickupProp.Play(1-((float)i/(float)circles.Length)*0.5f, 0.3f);	
					}
					
					float basis = 0.35f;
					// Circles of boss-leading levels use a base size of 0.7, twice the 0.35 of the
					// others.
					if(links[i].LeadsToBoss){basis = 0.7f;}
					float scale = CirclePopCurve.Evaluate(Mathf.Clamp01((circlepop + ((float)i/(float)(circles.Length-1))*-0.6f)/0.4f));
					circles[i].localScale = Vector3.one*basis*scale;
					// The flag appears at full size only once its circle has fully popped; until
					// then it stays at zero scale.
					if(nextpop != 1f)
					{
						links[i].Flag.transform.localScale = Vector3.zero;
					}else{
						links[i].Flag.transform.localScale = Vector3.one;
						
					}
					
					// When a circle crosses 80% pop, the Animation on each active flag variant
					// among the five children plays.
					if(prevpop < 0.8f && nextpop >= 0.8f)
			    		{
				    		for(int j = 0; j < 5; j++)
				    		{
					    		if(links[i].Flag.transform.GetChild(j).gameObject.activeSelf)
					    		{
					    			links[i].Flag.transform.GetChild(j).GetComponent<Animation>().Play();	
						    	}
					    
					    	}
			    		}
					
					if(links[i].MiniObject != null)
					{
						
						links[i].MiniObject.localScale = links[i].StartObjectScale * scale;
					}
					
				}
				circlepop = Mathf.Min(1f, circlepop + Time.deltaTime);
				if(instantdeploy)
				{
					circlepop = 1f;
				}
				
				// Links only start thickening once circlepop passes 0.6. At seven units per second
				// they are full about 0.14 seconds later.
				if(circlepop >= 0.6)
				{
					linesscale = Mathf.Min(1f, linesscale + Time.deltaTime*7);
					
					if(instantdeploy)
					{
						linesscale = 1f;
					}
				}
			}
			
			
			//Map Navigation
			if(CanMove)
				MapNavigation();
			if(!CanMove)
				CanMove = true;
			
			//Level name appear progressively
            LevelName.GetComponent<Renderer>().enabled = true;
            LevelName.transform.GetChild(0).GetChild(0).GetComponent<Renderer>().enabled = true;
            
            // Every 0.02 seconds a visitable level's name gains one more character of
            // RealLevelName, while a level that is not visitable shows up to five question marks.
            if(typealarm == 0f){
                if(LevelName.text.Length < links[levelselected].RealLevelName.Length && links[levelselected].CanVisit){
                    LevelName.text = links[levelselected].RealLevelName.Substring(0, LevelName.text.Length+1);
                }
                if(LevelName.text.Length < 5 && !links[levelselected].CanVisit){
                    LevelName.text += "?";
                }
                
                typealarm = 0.02f;
            }
			Transform t = PreviewDistricts.instance.Preview;
			LevelName.transform.rotation = t.rotation;
			// The name plate moves halfway toward its spot each frame, just in front of and below
			// the preview, offset left by a seventh of its frame width.
			LevelName.transform.position += ((t.position - t.forward*0.02f - t.up*0.25f - LevelName.transform.GetChild(0).localScale.x/7*t.right)-LevelName.transform.position)/2;
			
			typealarm = Mathf.Max(0f, typealarm-Time.deltaTime);
            
            // Rotation is zeroed while measuring, so the text bounds are axis-aligned. The frame
            // width is extents.x * NameCadreSize + NameCadreMargin.
            Quaternion q = LevelName.transform.rotation;

            LevelName.transform.rotation = Quaternion.Euler(Vector3.zero);
            LevelName.transform.GetChild(0).localScale = new Vector3(LevelName.GetComponent<Renderer>().bounds.extents.x*NameCadreSize*1f+NameCadreMargin,1.1f,1f);
            LevelName.transform.rotation = q;
	
			
			
			
			MainMenu.Instance.lookatdistrictdestination = Selector.transform.position;
			
			// The preview only updates when the target thumbnail differs. Levels that are not
			// visitable, or lead to cutscenes, show ThumbHidden and no heads.
			if(PreviewDistricts.instance.ThumbnailTarget != links[levelselected].ThumbNail){
				if(!links[levelselected].CanVisit || links[levelselected].LeadsToCutscene){
					PreviewDistricts.instance.ThumbnailTarget = ThumbHidden;
					PreviewDistricts.instance.SetCurrentRankAndHeads(TownID, levelselected, false);
				}else{
					PreviewDistricts.instance.ThumbnailTarget = links[levelselected].ThumbNail;
					PreviewDistricts.instance.SetCurrentRankAndHeads(TownID, levelselected, !links[levelselected].LeadsToCutscene);
				}
			}
			
			
		}else{
			
			// Setting mustUpdate while inactive lets the colour and link block below run again for
			// each inactive frame, with no further passes after the first active frame.
			HoldReset =0;
			mustUpdate = true;
			for(int i = 0; i < ((HiddenBossLimit)?LimitCircle : circles.Length); i++){
				
				float basis = 0.35f;
				if(links[i].LeadsToBoss){basis = 0.7f;}
				
				float scale = CirclePopCurve.Evaluate(Mathf.Clamp01((circlepop + ((float)i/(float)(circles.Length-1))*-0.6f)/0.4f));
				circles[i].localScale = Vector3.one*basis*scale;
				
				
				if(links[i].MiniObject != null)
				{
					links[i].MiniObject.localScale = links[i].StartObjectScale * scale;
				}
			}
			circlepop = Mathf.Max(0f, circlepop - Time.deltaTime*3);
			linesscale = Mathf.Max(0f, linesscale - Time.deltaTime*3);
			
			
		}
		
		
		
		
		
		
		//Updating that little tiny selector AND flags only if the mode is active or we have changed the mode recently
		if(Active){
			
			// The selector pulses on a one-second loop. With a keyboard controller and no hovered
			// mouse button, hasmouse zeroes its scale and the ring weight.
			SelectorAnimPos = (SelectorAnimPos+Time.deltaTime)%1f;
			
			float hasmouse = 1f;
			if(ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && MainMenu.Instance.PrevMouseButton == null)
			{
				hasmouse = 0f;	
			}
			
			Selector.transform.localScale = Vector3.one*0.4f*SelectorAnimCurve.Evaluate(SelectorAnimPos)*hasmouse;
			Selector.transform.forward = links[levelselected].Point.transform.forward;
			Selector.transform.position = links[levelselected].Point.transform.position + Selector.transform.forward*0.01f;
			
			RingSelector.transform.position = Selector.transform.position - Selector.transform.forward*0.01f;
			RingSelector.transform.forward = -Selector.transform.forward;
			Renderer rend = RingSelector.GetComponent<Renderer>();
			rend.material.SetFloat("_Size", Mathf.Lerp(0.45f, 0.2f, RingPopCurve.Evaluate(SelectorAnimPos)));
			rend.material.SetFloat("_Weight", Mathf.Lerp(0f, 0.15f, RingPopCurve.Evaluate(SelectorAnimPos)*hasmouse));
			
			SelectorRender.enabled = ShowSelector;
			rend.enabled = ShowSelector;
		}
		
		
		if(Active || mustUpdate)
		{
			mustUpdate = false;
			for(int i = 0; i < links.Count; i++){
				UpdateLinkColor(links[i], ranks[i]);
				
				
				bool wasvisible = ShowSelector;
				
				// The wobble angle is FlagCurve(1 - bounce) * 20, with a sign of -1 for even
				// indices and +1 for odd ones. When UpdateFlagAnim returns true, the selection
				// jumps to the level at that level's first linked point. SelectorOnNext keeps this
				// jump from repeating.
				if( links[i].UpdateFlagAnim(FlagCurve, FlagCurve.Evaluate(1-flagbounce[i])*20*(-1+i%2*2), ref ShowSelector))
				{
					
					//scroll manually to next, a bit dirty
					if(links[i].NumberOfLinks > 0 && !SelectorOnNext)
					{
						for(int j = 0; j < links.Count; j++)
						{
							if(links[j].Point == links[i].LinkedPoints[0])
							{
								levelselected = j;
								
								SelectorOnNext = true;
								SelectorAnimPos = 0;
				                LevelName.text = "";
				                LevelName.transform.GetChild(0).localScale = new Vector3(0,2,1);
				                if(!wasvisible && ShowSelector)
								{
									PreviewDistricts.instance.SetCurrentRankAndHeads(TownID, levelselected, links[levelselected].LeadsToCutscene);
								}
								break;
							}
						}
						
					}
				}
				flagbounce[i] = Mathf.Max(0f, flagbounce[i] - Time.deltaTime);
				
				// Under HiddenBossLimit, connections from index LimitCircle-1 onward are not
				// resized or propagated.
				if(!HiddenBossLimit || i < LimitCircle-1){
					for(int j = 0; j < links[i].Paths.Length; j++)
					{
						
						GameObject path = links[i].Paths[j];
						GameObject pathCompletion = links[i].PathsCompletion[j];
						
						float completionscale = CompletionCurve.Evaluate(links[i].Completion);
						
						
						
						// Unlike Start, a connection whose Completion is exactly 0 is not forced
						// full by a visitable target, so it follows CompletionCurve(0).
						if(links[i].Completion != 0f){
							
							for(int k = 0; k < links.Count; k++){
								if(links[k].Point == links[i].LinkedPoints[j] && links[k].CanVisit)
								{
									
									completionscale = 1f;
								}	
							}
						}
						
						float f = (links[i].LinkedPoints[j].transform.position - links[i].Point.transform.position).magnitude;
							
						float fs = (linesscale == 0f) ? 0f : 1f;
							
						
						path.transform.localScale = new Vector3(f*PathScale*(1-completionscale), 0.25f*linesscale, fs);
						pathCompletion.transform.localScale = new Vector3(f*PathScale*completionscale, 0.25f*linesscale, fs);
						
						path.transform.position = links[i].Point.transform.position;
						pathCompletion.transform.position = links[i].Point.transform.position;
						path.transform.position += path.transform.right*f*completionscale;
						
						// Same propagation as Start, but each newly visitable target also loses
						// its flag child 1, if that child is active.
						if(completionscale == 1f){
							for(int k = 0; k < links.Count; k++){
								if(links[k].Point == links[i].LinkedPoints[j] && links[i].Unlocked)
								{
									links[k].CanVisit = true;	
									if(links[k].Flag.transform.GetChild(1).gameObject.activeSelf)
									{
										links[k].Flag.transform.GetChild(1).gameObject.SetActive(false);
									}
								}	
							}
						}
					}
				}
			}
		}
		
		
		
	}
	
	/// <summary>
	/// Fades a point toward the colour of its state. Visitable and unlocked fades to Color2_Rank[0]
	/// when rank is 0, otherwise to UnlockedPoint. Visitable only fades to UnlockedLink. Not
	/// visitable gets LockedPoint once, when LerpToVisitColor holds the -1 sentinel. The Lerp
	/// weight grows by three per second, reaching 1 after about a third of a second, or at once
	/// with FullRefresh. The cylinder emission follows at 60% of the sprite colour.
	/// </summary>
	public void UpdateLinkColor(LevelMapLink link, int rank, bool FullRefresh = false)
	{
		
		
		SpriteRenderer spr = link.SprPoint;
		Renderer render = link.RenderCylinder;
		
		Color newcol = Color.black;
		
		float lerpspeed = (FullRefresh) ? 1f : Time.deltaTime*3;
		
		if(link.CanVisit){
			if(link.Unlocked){
				if(link.LerpToCompleteColor < 1f){
					link.LerpToCompleteColor = Mathf.Min(1f, link.LerpToCompleteColor+lerpspeed);
					link.MustUpdateColor = true;
					
					if(rank == 0){
						spr.color = Color.Lerp(spr.color, Color2_Rank[0], link.LerpToCompleteColor);		
						newcol = Color.Lerp(Color.black, spr.color, 0.6f);
					}else{
						spr.color = Color.Lerp(spr.color, UnlockedPoint, link.LerpToCompleteColor);
						newcol = Color.Lerp(Color.black, spr.color, 0.6f);
					}
				}
				
			}else{
				if(link.LerpToVisitColor < 1f){
					link.LerpToVisitColor = Mathf.Min(1f, link.LerpToVisitColor+lerpspeed);
					spr.color = Color.Lerp(spr.color, UnlockedLink, link.LerpToVisitColor);
					newcol = Color.Lerp(Color.black, spr.color, 0.6f);
					link.MustUpdateColor = true;
				}
			}
		}else{
			if(link.LerpToVisitColor == -1f){
				spr.color = LockedPoint;
				newcol = Color.Lerp(Color.black, spr.color, 0.6f);
				link.LerpToVisitColor = 0f;
				link.MustUpdateColor = true;
			}
		}
		
		
		// Once a fade has finished, no branch sets newcol, so it stays black and the material is
		// not written again.
		if(link.MustUpdateColor && newcol != Color.black)
		{
			render.material.SetColor("_EmissionColor", newcol);
			link.MustUpdateColor = false;
		}
	
	
	}
	
	
	
	
	/// <summary>
	/// Moves the selection to the connected point whose direction is closest to the stick
	/// direction, or to the hovered circle, then handles validation and the two-step confirmation
	/// sign.
	/// </summary>
	public void MapNavigation() 
	{
		if(FadeTransitionScript.Instance != null) {return;}
		// Moving needs an expired cooldown, no pending or running unlock sequence and no sign on
		// screen.
		if(cannavigate == 0 && !MustPlayUnlock && UnlockAnimationOver && !PreviewDistricts.instance.ShowSign){
			
		
			
			if(MainMenu.Instance.GoLeft()
				||MainMenu.Instance.GoRight()
				||MainMenu.Instance.GoUp()
				||MainMenu.Instance.GoDown()
			|| (MainMenu.Instance.PrevMouseButton != null && MainMenu.Instance.PrevMouseButton.DistrictPoint && MainMenu.Instance.PrevMouseButton.mySelector == this))
			{  
				
				// The horizontal stick axis is negated, and the D-pad axes are added only when
				// Debug_UseDPad is set.
				Vector2 direction = new Vector2(-Input.GetAxis("Horizontal Left Joystick") + (MainMenu.Instance.Debug_UseDPad ? Input.GetAxis("Rotation D-Pad") : 0f), Input.GetAxis("Vertical Left Joystick")- (MainMenu.Instance.Debug_UseDPad ? Input.GetAxis("Zoom D-Pad") : 0f));
				
				float candistance = -1f;
				GameObject cango = null;
				
				// A hovered circle of this map wins directly, with angle 0.
				if(MainMenu.Instance.PrevMouseButton != null && MainMenu.Instance.PrevMouseButton.DistrictPoint && MainMenu.Instance.PrevMouseButton.mySelector == this)
				{
					//if we have mouse data, use that instead
					cango = MainMenu.Instance.PrevMouseButton.gameObject;
					candistance = 0f;
				}else{
					
				//Look for new target with exits	
					
					if(!HiddenBossLimit || levelselected != LimitCircle-1){
					for(int j = 0; j < links[levelselected].LinkedPoints.Length; j++){
						
						Vector2 pointDirection = new Vector2(links[levelselected].LinkedPoints[j].transform.localPosition.x - links[levelselected].Point.transform.localPosition.x, links[levelselected].LinkedPoints[j].transform.localPosition.y - links[levelselected].Point.transform.localPosition.y);
						
						if(candistance == -1f || Vector2.Angle(direction, pointDirection) < candistance)
						{
							candistance = Vector2.Angle(direction, pointDirection);
							cango = links[levelselected].LinkedPoints[j];
						}
						
		            }
					}
					
					for(int i = 0; i < links.Count; i++){
						if(links[i].Point != links[levelselected].Point)
						{
					    	for(int j = 0; j < links[i].LinkedPoints.Length; j++){
								if(links[i].LinkedPoints[j] == links[levelselected].Point){
									Vector2 pointDirection = new Vector2(links[i].Point.transform.localPosition.x - links[levelselected].Point.transform.localPosition.x, links[i].Point.transform.localPosition.y - links[levelselected].Point.transform.localPosition.y);
									
									
									if(candistance == -1f || Vector2.Angle(direction, pointDirection) < candistance)
									{
										candistance = Vector2.Angle(direction, pointDirection);
										cango= links[i].Point;
									}
								}
							}
						}
					}
				}
				
				//If found, in a tiny little cone
				if(candistance != -1f && candistance < 80f) {
					for(int i = 0; i < links.Count; i++){
						
						// A matching level that is already selected does nothing. Otherwise the
						// name is reset, the flag bounces, and a 0.1 second cooldown starts.
						if(links[i].Point == cango && levelselected != i)
						{
							LevelName.text = "";
			                LevelName.transform.GetChild(0).localScale = new Vector3(0,2,1);
							Sound.Manager.PickupProp.Play(Random.Range(0.6f, 1.3f), 0.5f);
							
							levelselected = i;
							links[levelselected].Bounce();
							flagbounce[i] = 1f;
			                
							cannavigate = 0.1f;
							SelectorAnimPos = 0.6f;
							break;
							
						}
						
						
					}
					Transform t = PreviewDistricts.instance.Preview;
					// Unlike the easing in Update, the name plate snaps straight to its spot after
					// a move.
					LevelName.transform.position = t.position - t.forward*0.02f - t.up*0.25f - LevelName.transform.GetChild(0).localScale.x/7*t.right;
				}
			}
		}else{
			// Counts down whenever the gate above is closed, including while the sign is shown or
			// an unlock is pending.
			cannavigate = Mathf.Max(0, cannavigate - Time.deltaTime);
		}
		
		
		// A press counts from MainMenu.Validate, or from a left click while a circle of this map
		// or a panel button is hovered.
		bool clicked = false;
		if(MainMenu.Instance.Validate())
		{
			clicked = true;
		}
		
		
		if(Input.GetMouseButtonDown(0))
		{
			if(MainMenu.Instance.PrevMouseButton != null && MainMenu.Instance.PrevMouseButton.DistrictPoint && MainMenu.Instance.PrevMouseButton.mySelector == this)
			{
				clicked = true;
			}
			if(MainMenu.Instance.PrevMouseButton && MainMenu.Instance.PrevMouseButton.Panelbutton)
			{
				clicked = true;
			}
		}
		
		
		
		
		//Validate new navigation
		if(clicked && ShowSelector && (MainMenu.Instance.TransitionPos == 0) && Active && (Mathf.CeilToInt(DelayBeforeCanValidate) == 0)
		  && MainMenu.Instance.currentScreen == MainMenu.MenuScreen.DistrictSelect && UnlockAnimationOver && ShowSelector) {
			bool unlockSpf = false;
			if(links[levelselected].CanVisit || unlockSpf) {
				
				//Create a list of levels to go on MainMenu
				if(links[levelselected].SceneName != "")
				{
					int oldselected = levelselected;
					// The gauge choice follows Progress_GaugeEditor, defaulting to on. In event
					// mode it depends only on whether Event_3 is saved.
					bool gaugeActive = (SaveLoad.GetInt("Progress_GaugeEditor", 1) == 1);
					if(MainMenu.EventMode) {
						if(SaveLoad.GetInt("Event_3", -1) != -1) {
							gaugeActive = true;
						}else{
							gaugeActive = false;
						}
					}
					
					// The queue starts with the selected level. It then follows LinkedPoints[0]
					// only while the first level leads to a boss and the next one leads to a
					// cutscene or boss and has a scene. Example: boss B, then cutscene C, then
					// boss D, then a plain level: the queue is B, C, D.
					MainMenu.levelstoplay.Clear();
					
					
					
					MainMenu.levelstoplay.Add(new MenuLevelData(levelselected, TownID, KeyPrefs+levelselected.ToString(), links[levelselected].SceneName, links[levelselected].RealLevelName, links[levelselected].UnlockKey,links[levelselected].SpecialCityUnlock ));
					
					bool firstlevelwasboss = links[levelselected].LeadsToBoss;
					string debugreason = "";
					bool done = false;
					do {
						
						if(links[levelselected].LinkedPoints.Length == 0){
							done = true;
							debugreason += "nolink_";
						}else if(links[levelselected].LinkedPoints[0] == null){
							done = true;
							debugreason += "linknull_";
						}else{
							//Look for links with this info
							done = true;
							for(int j = 0; j < links.Count; j++){
								if(links[j].Point == links[levelselected].LinkedPoints[0])
								{
									
									if(links[j].SceneName == "")
									{
										done = true;
										debugreason += "linknoscene_";
					            		break;	
									}
									
									if((!links[j].LeadsToCutscene && !links[j].LeadsToBoss) || !firstlevelwasboss)
									{
										done = true;
										break;	
									}
									done = false;
									levelselected = j;
									
								MainMenu.levelstoplay.Add(new MenuLevelData(levelselected, TownID, KeyPrefs+levelselected.ToString(), links[levelselected].SceneName, links[levelselected].RealLevelName, links[levelselected].UnlockKey, links[levelselected].SpecialCityUnlock ));			
					                
								break;	
								}
								
							}
						}
					} while(!done);
					
					// The chain walk changes levelselected, so the original selection is restored
					// before the sign uses it.
					levelselected = oldselected;
					
					debugreason += MainMenu.levelstoplay.Count + "_";
					
					MainMenu.ReadLevelToGo();
					
					//If we need to show the level name, just do that
					bool showvaliddialog = true;
					
					
					// The first valid press opens the sign for the selected level. Later presses
					// act only once SignHolderShow is exactly 1. Choice 1 with the gauge goes to
					// the gauge screen, Choice 0 fades to MainMenu.leveltarget, and Choice 1
					// without the gauge closes the sign.
					if(!PreviewDistricts.instance.ShowSign)
					{
						
						
						
						PreviewDistricts.instance.SetPancarteText(KeyPrefs+levelselected.ToString(), links[levelselected]);
						
						
						PreviewDistricts.instance.ShowSign = true;
					}else{
						
						if(PreviewDistricts.instance.SignHolderShow == 1f)
						{
							//Both buttons are by default nice now and enabled
							
							if(gaugeActive && showvaliddialog && PreviewDistricts.instance.Choice == 1)
							{
								
								MainMenu.Instance.JumpAllRioters();
								Active = false;
								MainMenu.Instance.MoveScreen(MainMenu.MenuScreen.GaugeCusto);
								MainMenu.Instance.gaugeEditor.mapgoback = this;
								MainMenu.Instance.gaugeEditor.GoBackToTownScreen = false;
							}else if (PreviewDistricts.instance.Choice == 0)
							{
								// The transition starts only when no fade instance exists, so
								// repeated presses do not launch a second one.
								if(FadeTransitionScript.Instance == null) 
								{
									Active = false;
									FadeTransitionScript.ToUse.PlayTransition(MainMenu.leveltarget, false);
								}
							}else if(PreviewDistricts.instance.Choice == 1)
							{
								PreviewDistricts.instance.ShowSign = false;
							}
						}
					}
				}
			}
		}

	}
	
	/// <summary>
	/// Formats seconds as minutes, colon, two-digit seconds and a double quote, dropping fractions:
	/// 125.7 gives minutes 2 and seconds 5, so "2:05\"".
	/// </summary>
	public string IntTimeToString(float time)
	{
		string finalstring = "";
		
		float minutes = Mathf.Floor(time/60);
		float seconds = Mathf.Floor(time - minutes*60);
		
		string level1 = "";
		if(seconds < 10)
		{
			level1 = "0";
		}
		
		finalstring = minutes.ToString()+":"+level1+seconds.ToString()+"\"";
		
		return finalstring;
	}
	
	/// <summary>
	/// Returns true only when key is not yet saved as 1 and some level whose SpecialCityUnlock
	/// equals key has a state of 1.
	/// </summary>
	public bool TownShouldUnlock(string key)
	{
		
		bool totalResult = false;
		
		if(SaveLoad.GetInt(key, 0) != 1)
		{
			
			for(int i = 0; i < links.Count; i++)
			{
				if(links[i].SpecialCityUnlock == key)
				{
					if(SaveLoad.GetInt(KeyPrefs+i.ToString(), -1) == 1)
					{
						totalResult = true;	
						break;
					}
				}
			}
			
		}
		return totalResult;
	}
	
	/// <summary>
	/// True when every level's state key is 1; with an empty links list it returns true.
	/// </summary>
	public bool AreAllLevelDone()
	{
		bool result = true;
		for(int i = 0; i < links.Count; i++)
		{
			if(SaveLoad.GetInt(KeyPrefs+i.ToString(), -1) != 1)
			{
				result = false;
				
				break;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// Unlockable is true when KeyPrefs+"Unlocked" is saved, or when TownID is 5. Unlocked is true
	/// only if every non-cutscene level checked has a saved rank of 0. TownID 5 checks only the
	/// first seven levels. nboftripleS is increased by the count of rank 0 levels, never reset, so
	/// the caller's value accumulates.
	/// </summary>
	public void CheckCloth(ref bool Unlockable, ref bool Unlocked, ref int nboftripleS)
	{
		
		
		
		if((SaveLoad.GetInt(KeyPrefs+"Unlocked",-1) != -1) || TownID == 5)
		{
			
			Unlockable = true;
			
			
			bool triplesLock = true;
			
			for(int i = 0; i < ((TownID == 5) ? 7 : links.Count); i++)
			{
				if(!links[i].LeadsToCutscene)
				{
					if(SaveLoad.GetInt(KeyPrefs+i.ToString()+"_Rank",-1) != 0)
					{
						triplesLock = false;
						
					}
					else{
						nboftripleS++;	
					}
				}
			}
			
			
			if(triplesLock)
			{
				Unlocked = true;
			}else{
				Unlocked = false;
			}
			
			
		}else{
			Unlockable = false;
			Unlocked = false;	
		}
		
	}
	
	/// <summary>
	/// True when any level flagged LandMarkForMenu has a state of 1; a missing key reads as 0.
	/// </summary>
	public bool LandMarkDestroyed()
	{
		
		bool result = false;
		for(int i = 0; i < links.Count; i++)
		{
			if(links[i].LandMarkForMenu && SaveLoad.GetInt(KeyPrefs+i.ToString(), 0) == 1)
			{
				result = true;
				break;	
			}
			
		}
		return result;
	}
	
	/// <summary>
	/// Same reset as on a selection change, so the next active frames retype the name from empty
	/// with a zero-width frame.
	/// </summary>
	public void ResetLevelName()
	{
			LevelName.text = "";
			LevelName.transform.GetChild(0).localScale = new Vector3(0,2,1);	
	}
}
