/*
 * Runs a shop screen where saved coins buy and toggle twelve perk cans laid out as a 4-wide, 3-row
 * grid, each row with its own price. Start builds the coin pile, the can grid with per-can
 * materials and the localized perk texts; the first Update then loads each skill's saved state (-1
 * locked, 0 owned, 1 equipped) and works out which rows are shown. Each frame Update handles grid
 * navigation, shading of the cans, buying and equipping, and the row indicators. A purchase sets
 * moneyanim to 0, and MoneyAnimUpdate then walks a character to the pile once per coin to throw it
 * into the dispenser before saving the unlock. While BuyingNow is set, navigation and the purchase
 * controls are ignored until the walk back ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Anargauge_Editor : MonoBehaviour {

	#region Refs
	[HideInInspector] public Transform Perma1;
	[HideInInspector] public Transform Perma2;
	[HideInInspector] public Transform Perma3;

	/// <summary>
	/// Per-row slots showing the icon of that row's equipped perk; slot 1 is the bottom row (cans
	/// 0-3).
	/// </summary>
	[HideInInspector] public Transform Free1;
	[HideInInspector] public Transform Free2;
	[HideInInspector] public Transform Free3;

	public AnimationCurve Bounce;
	public AnimationCurve MoveCurve;
	public AnimationCurve distribouncecurve;
	public AnimationCurve ActivateCurve;
	public AnimationCurve HandCurve;
	public AnimationCurve HandleCurve;
	public AnimationCurve CanJumpRot;
	public AnimationCurve CanJumpPos;
	public AnimationCurve CanJumpScale;
	public Text Perk_Name;
	public Text Perk_Desc;
	public Text Price;
	public Text Buy;
	public Text GaugeCount;
	/// <summary>
	/// Replaced in Start by 13 runtime clones: index 0-11 match the cans and index 12 holds the
	/// hidden-row text.
	/// </summary>
	public Text[] PerkNames;
	public Text[] PerkDescs;
	public Image ButtonAction;

	public SpriteRenderer GaugeFiller;
	public Transform CoinRef;
	public Transform DistribContainer;
	public Transform CanPreview;
	public Transform CanPreview2;
	public Transform OptionRef;
	public Transform Selector;
	public Transform Hand;
	public Transform Handle;
	public Transform[] RootsCan;
	public Animator dispenserAnim;
	public ParticleSystem MoneySpark;
	/// <summary>
	/// Atlas cell for each can: the column is value % 3 and the row is value / 3, turned into a
	/// texture offset in Start.
	/// </summary>
	public int[] TexIcon;
	#endregion

	internal LevelSelector mapgoback;
	/// <summary>
	/// Selected can index from 0 to 11, or -1 for none; index / 4 is the row and index % 4 is the
	/// column.
	/// </summary>
	internal int select;
	private List<Transform> Cans = new List<Transform>();
	private List<Transform> coins = new List<Transform>();
	/// <summary>
	/// Skill index being bought, kept until the last coin is thrown in MoneyAnimUpdate.
	/// </summary>
	private int capabuy = -1;
	/// <summary>
	/// Purchase animation state: -1 idle, 0 walk to the pile and pick a coin, 1 turn back, 2 throw,
	/// 3 walk home.
	/// </summary>
	internal int moneyanim = -1;
	private Transform myRioter;
	private Transform coinTaken;
	private Vector3 CoinPositionReference = Vector3.zero;
	internal bool GoBackToTownScreen;
	internal bool Active;

	private Vector3 PosHaloRelativeToCan;
	private BoulonTech myBoulon;
	/// <summary>
	/// Saved skill state per can: -1 locked, 0 owned but unequipped, 1 equipped. Filled on the
	/// first Update, not in Start.
	/// </summary>
	private int[] Skills;
	private int NumberOfCoins = 10;
	/// <summary>
	/// Skill indices per row (0-3, 4-7, 8-11), rebuilt by RowUnlocksFix; -10 marks a hidden row.
	/// </summary>
	private List<int> refskill1 = new List<int>();
	private List<int> refskill2 = new List<int>();
	private List<int> refskill3 = new List<int>();
	private List<float> scales = new List<float>();
	private List<float> flashes = new List<float>();
	/// <summary>
	/// Coins still to be thrown for the current purchase; counts down to 0, which grants the skill.
	/// </summary>
	private int moneytolaunch;

	/// <summary>
	/// Cost of a can in row 1, 2 and 3; also shown on the Price text and checked against
	/// NumberOfCoins.
	/// </summary>
	public int Price_Low;
	public int Price_Mid;
	public int Price_High;

	private bool SkillInitialized;
	/// <summary>
	/// True from the purchase input until MoneyAnimUpdate's walk back finishes; blocks navigation
	/// and buy input.
	/// </summary>
	private bool BuyingNow = false;

	private float distribounce;
	private float anglelookat;
	/// <summary>
	/// Walk progress fed to MoveCurve: 0 at home, 1 at the coin pile; set to 2 during the throw so
	/// it can count back to 1.
	/// </summary>
	private float poswalk;
	/// <summary>
	/// Gauge value the filler fades toward; 70 is a full gauge.
	/// </summary>
	private float gaugeTarget;
	/// <summary>
	/// -1 or 1, the side the hand tilts toward while HandShake decays.
	/// </summary>
	private float HandSide;
	private float HandShake;

	public bool DebugBuyMode;

	public Transform[] Disp_Lines;
	public Transform[] Wall_Lines;

	public bool UpdatePerkDesc;

	/// <summary>
	/// Growth of the line for each row, 0 to 1; only the selected row's line grows and the others
	/// reset to 0.
	/// </summary>
	private float[] Lineshows = new float[3];

	// Use this for initialization
	void Start () {
		Lineshows[0] = 0f;
		Lineshows[1] = 0f;
		Lineshows[2] = 0f;
		// Halo offset taken before any can is moved, so the Selector keeps this offset from
		// whichever can is selected.
		PosHaloRelativeToCan = Selector.localPosition - OptionRef.localPosition;
		myBoulon = GetComponent<BoulonTech>();
		myRioter = GameObject.Find("DispenserRioter").transform;
		myRioter.GetComponent<CuteRioter>().dispenserRioter = true;
		for (int i = 0; i < freeflash.Length; i++)
		{
			freeflash[i] = 0f;
			displayfree[i] = 0f;
		}

		CoinCountPos = CoinCount.position;

		// The pile holds one object per saved coin; CoinRef is the first, or is destroyed when
		// there are none.
		NumberOfCoins = SaveLoad.GetInt("Progress_Coins", 0);

		if (NumberOfCoins == 0)
		{
			Destroy (CoinRef.gameObject);
		}
		else
		{
			coins.Add(CoinRef);
		}

		for (int i = 1; i < NumberOfCoins; i++)
		{
			Transform clone = ((Transform)Instantiate(CoinRef));
			// Coin i is stacked 0.1 above coin i-1 with up to 0.1 of random sideways jitter, e.g.
			// the 5th coin (i = 4) sits 0.4 above CoinRef.
			clone.position = CoinRef.position + (Vector3.up * 0.1f * i) + (Random.Range(-1f, 1f) * Vector3.right * 0.1f) + (Random.Range(-1f, 1f) * Vector3.forward * 0.1f);
			coins.Add(clone);
		}

		// Puts the counter 0.05 above the top coin's height: with 10 coins that is 0.1 * 9 + 0.05
		// = 0.95 above CoinRef.
		CoinCount.position = new Vector3(CoinCountPos.x, CoinRef.position.y + 0.1f * (NumberOfCoins - 1) + 0.05f, CoinCountPos.z);

		CoinCountText.text = NumberOfCoins.ToString();

		// Can 0 reuses OptionRef and cans 1-11 are clones under the same parent; child 1 of each
		// can is its equip sprite, hidden until needed.
		for (int i = 0; i < 12; i++)
		{
			if (i == 0)
			{
				Cans.Add(OptionRef);
			}
			else
			{
				Transform clone = ((Transform)Instantiate(OptionRef));
				clone.SetParent(OptionRef.parent, false);
				Cans.Add(clone);
			}

			EquipSprites[i] = Cans[Cans.Count - 1].GetChild(1).GetComponent<SpriteRenderer>();

			EquipSprites[i].enabled = false;

			CanJumps[i] = 0;
		}

		for (int i = 0; i < 12; i++)
		{
			Renderer refcan = Cans[i].GetComponent<Renderer>();
			// Each can gets its own material copy so its icon offset and later
			// _Locked/_Outline/_Existence values stay per can; child 0 shares that copy.
			Material mat = Instantiate(refcan.material);

			// Example: TexIcon 5 gives offset (0.33 * 2, 1 * -0.15) = (0.66, -0.15), the third
			// column of the second atlas row.
			mat.SetTextureOffset(
			"_Tex_CanPic",
			new Vector2(0.33f * (TexIcon[i] % 3), Mathf.Floor(TexIcon[i] / 3f) * (-0.15f)));

			refcan.material = mat;

			Cans[i].GetChild(0).GetComponent<Renderer>().material = mat;

			Cans[i].localPosition = RootsCan[i].localPosition;

			flashes.Add(0f);

			scales.Add(0f);
		}

		// 13 entries: 0-11 follow the cans and 12 is the text for a hidden row. Index 12 first
		// reads unlock 11's key through Mathf.Min, then Menu_Hidden overwrites it.
		PerkNames = new Text[13];
		PerkDescs = new Text[13];

		for (int i = 0; i < 13; i ++)
		{
			PerkNames[i] = Instantiate(Perk_Name.transform).GetComponent<Text>();
			PerkNames[i].transform.SetParent(Perk_Name.transform.parent, false);

			PerkDescs[i] = Instantiate(Perk_Desc.transform).GetComponent<Text>();
			PerkDescs[i].transform.SetParent(Perk_Desc.transform.parent, false);

			// Descriptions of these four perks contain an input tag that is replaced by a colored
			// run of tabs and zero-width spaces, which leaves a gap inside the text.
			string mygloss = "PerkDesc_" + myBoulon.Unlocks[Mathf.Min(11, i)].myUnlock.Key;

			Glossary.GetWithFont(
				mygloss,
			                     PerkDescs[i],
			                     Glossary.GlossaryEntry.Any);

			string col = "#19283d";

			col = "#7edde0";
			
			if (mygloss == "PerkDesc_ExplosiveProps")
			{
				PerkDescs[i].text = PerkDescs[i].text.Replace("[LT]", "<color=" + col + ">\t\u200B\t\u200B\t\u200B</color>");
			}

			if (mygloss == "PerkDesc_BuildingPickup")
			{
				PerkDescs[i].text = PerkDescs[i].text.Replace("[Y]", "<color=" + col + ">\t\u200B\t\u200B\t\u200B</color>");
			}

			if (mygloss == "PerkDesc_Tortoise")
			{
				PerkDescs[i].text = PerkDescs[i].text.Replace("[B]", "<color=" + col + ">\t\u200B\t\u200B\t\u200B</color>");
			}

			if (mygloss == "PerkDesc_LightingDash")
			{
				PerkDescs[i].text = PerkDescs[i].text.Replace("[X]", "<color=" + col + ">\t\u200B\t\u200B\t\u200B</color>");
			}

			Glossary.GetWithFont(
				"PerkName_" + myBoulon.Unlocks[Mathf.Min(11, i)].myUnlock.Key,
			                     PerkNames[i],
			                     Glossary.GlossaryEntry.Any);

			if (i == 12)
			{
				Glossary.GetWithFont(
					"Menu_Hidden",
				                     PerkDescs[i],
				                     Glossary.GlossaryEntry.Any);

				Glossary.GetWithFont(
					"Menu_Hidden",
				                     PerkNames[i],
				                     Glossary.GlossaryEntry.Any);
			}

		}
		Glossary.GetWithFont(
			"Menu_Buy",
			Buy,
			Glossary.GlossaryEntry.Any);

		Perk_Desc.enabled = false;
		Perk_Name.enabled = false;
	}

	/// <summary>
	/// freeflash is a bounce timer per Free slot, set to 1 on equip; displayfree is the slot's 0-1
	/// show amount.
	/// </summary>
	float[] freeflash = new float[3];
	float[] displayfree = new float[3];

	public bool DescInputDisplayed;

	SpriteRenderer[] EquipSprites = new SpriteRenderer[12];

	/// <summary>
	/// Jump timer per can: set to 1, it decays to 0 over half a second while Update plays the jump.
	/// </summary>
	float[] CanJumps = new float[12];

	// Update is called once per frame
	void Update () {

		// Loops the counter color through the gradient once per second.
		CoinCountShine = (CoinCountShine + Time.deltaTime) % 1f;
		CoinCountText.color = CoinCountColor.Evaluate(CoinCountShine);

		MoneyAnimUpdate();

		// HandShake falls from 1 to 0 over half a second and tilts the hand by up to 30 degrees
		// toward HandSide.
		if (HandShake > 0f)
		{
			HandShake = Mathf.Max(0f, HandShake - Time.deltaTime * 2f);

			Hand.localRotation = Quaternion.Euler(new Vector3(0f, 270f, -110f + HandCurve.Evaluate(HandShake) * -HandSide * 30f));
		}

		// Skills are loaded once on the first Update and not in Start.
		if (!SkillInitialized)
		{

			SkillInitialized = true;
			
			Skills = new int[RootsCan.Length];

			bool allequip = true;
			for (int i = 0; i < Skills.Length; i++)
			{
				// Skill save keys are offset by 3, so can 0 reads Skill_3 and can 11 reads
				// Skill_14.
				Skills[i] = SaveLoad.GetInt("Skill_" + (i + 3).ToString(), -1);

				if (Skills[i] == -1) { allequip = false; }

				// The override comes after allequip is set, so the achievement check still uses
				// the saved values.
				if (DebugBuyMode) {Skills[i] = -1;}
			}

			if (allequip)
			{
				AchievementsSystem.SendStat(AchievementsSystem.Achievement.UNLOCK_CAPAS, 1);
			}

			RowUnlocksFix();
		}

		if (Active && !BuyingNow)
		{
			
			// With a keyboard the selection follows the can under the mouse, or -1 when none is
			// hovered; other controllers start at can 0.
			if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
			{
				if (MainMenu.Instance.PrevMouseButton != null && MainMenu.Instance.PrevMouseButton.GaugeCan == true)
				{
					select = Cans.IndexOf(MainMenu.Instance.PrevMouseButton.transform);
				}
				else
				{
					select = -1;
				}
			}
			else if (select == -1)
			{
				select = 0;
			}
			
			// Rows stack upward: down moves 4 indices back and up moves 4 forward, kept inside
			// 0-11; left and right stay within the row of 4.
			if (MainMenu.Instance.GoDown() && select >= 4)
			{
				select -= 4;
				HandSide = -1 + Random.Range(0, 2) * 2;
				HandShake = 1f;
			}
			if (MainMenu.Instance.GoUp() && select < 8)
			{
				select += 4;
				HandSide = -1 + Random.Range(0, 2) * 2;
				HandShake = 1f;
			}
			if (MainMenu.Instance.GoLeft() && select % 4 > 0)
			{
				select -= 1;
				HandSide = -1f;
				HandShake = 1f;
			}
			if (MainMenu.Instance.GoRight() && select % 4 < 3)
			{
				select += 1;
				HandSide = 1f;
				HandShake = 1f;
			}

		}

		// During a jump the can is reset to its root each frame, then raised, tilted by up to 20
		// degrees (left on even indices, right on odd) and squashed in x/y while it stretches in
		// z.
		for (int i = 0; i < 12 ; i++)
		{
			if (CanJumps[i] > 0f)
			{
				CanJumps[i] = Mathf.Max(0f, CanJumps[i] - Time.deltaTime * 2f);

				float anim = 1f - CanJumps[i];
				Cans[i].localRotation = Quaternion.Euler(new Vector3(CanJumpRot.Evaluate(anim) * 20f * ((i % 2 == 0) ? 1f : (-1f)), 0f, 170f));
				Cans[i].localPosition = RootsCan[i].localPosition;
				Cans[i].position += Vector3.up * CanJumpPos.Evaluate(anim) * 0.1f;
				float wobble = CanJumpScale.Evaluate(anim) * 0.3f;
				Cans[i].localScale = new Vector3(1f - wobble, 1f - wobble, 1f + wobble);
			}
		}

		// The alpha eases 5% of the remaining gap per frame toward gaugeTarget / 70, and the text
		// shows the same value back on a 0-70 scale.
		GaugeFiller.color = new Color(GaugeFiller.color.r, GaugeFiller.color.g, GaugeFiller.color.b, Mathf.Lerp(GaugeFiller.color.a, gaugeTarget / 70f, 0.05f));

		GaugeCount.text = Mathf.Round(GaugeFiller.color.a * 70).ToString();

		if (select != -1)
		{
			Selector.localPosition = Cans[select].localPosition + PosHaloRelativeToCan;
		}
		else
		{
			// No selection puts the halo 10 units below the world origin.
			Selector.position = -Vector3.up * 10f;
		}

		bool showfree1 = false;
		bool showfree2 = false;
		bool showfree3 = false;

		Free1.GetChild(0).GetComponent<SpriteRenderer>().sprite = null;
		Free2.GetChild(0).GetComponent<SpriteRenderer>().sprite = null;
		Free3.GetChild(0).GetComponent<SpriteRenderer>().sprite = null;

		int nextline = -1;
		int nextlinesub = 1;

		// Each frame, for each can: choose its row list, update the preview and gauge for the
		// selected can, shade the can from its skill state, and handle buy/equip input for the
		// selected can.
		for (int i = 0; i < Cans.Count; i++)
			{
			List<int> refskill = refskill3;

			if (i < 8) {refskill = refskill2;}
			if (i < 4) {refskill = refskill1;}

			if (i == select)
			{
				if (refskill == refskill1)
				{
					// Example: with RioterNumberSpacing 5, rows 1, 2 and 3 target 10, 20 and 30 on
					// the 70 scale.
					gaugeTarget = (float)myBoulon.RioterNumberSpacing * 2.0f;
					showfree1 = true; nextline = 0; nextlinesub = Price_Low;
				}
				if (refskill == refskill2)
				{
					gaugeTarget = (float)myBoulon.RioterNumberSpacing * 4.0f;
					showfree2 = true; nextline = 1; nextlinesub = Price_Mid;
				}
				if (refskill == refskill3)
				{
					gaugeTarget = (float)myBoulon.RioterNumberSpacing * 6.0f;
					showfree3 = true; nextline = 2; nextlinesub = Price_High;
				}
				CanPreview.GetComponent<Renderer>().material = Cans[i].GetComponent<Renderer>().material;
				CanPreview.GetComponent<Renderer>().material.SetFloat("_Outline", 0f);
				CanPreview.GetChild(0).GetComponent<Renderer>().material = CanPreview.GetComponent<Renderer>().material;
			}

			// A -10 entry marks a hidden row: its cans get _Existence 0 and, when selected, show
			// perk text 12.
			if (refskill[i % 4] != -10)
			{

				Material refmat = Cans[i].GetComponent<Renderer>().sharedMaterial;

				// Locked cans get _Locked; equipped cans get an outline and put their icon in
				// their row's Free slot, which is then shown.
				switch(Skills[refskill[i % 4]])
				{
					case -1:
						refmat.SetFloat("_Locked", 1f);
						refmat.SetFloat("_Outline", 0f);
						break;
					case 0:
						refmat.SetFloat("_Locked", 0f);
						EquipSprites[i].enabled = false;
						refmat.SetFloat("_Outline", 0f);
						break;
					case 1:
						refmat.SetFloat("_Locked", 0f);
						EquipSprites[i].enabled = false;
						refmat.SetFloat("_Outline", 1f);

						if (refskill == refskill1)
						{
							Free1.GetChild(0).GetComponent<SpriteRenderer>().sprite = BoulonTech.Instance.Unlocks[refskill[i % 4]].myUnlock.Icon;
							showfree1 = true;
						}

						if (refskill == refskill2)
						{
							Free2.GetChild(0).GetComponent<SpriteRenderer>().sprite = BoulonTech.Instance.Unlocks[refskill[i % 4]].myUnlock.Icon;
							showfree2 = true;
						}

						if (refskill == refskill3)
						{
							Free3.GetChild(0).GetComponent<SpriteRenderer>().sprite = BoulonTech.Instance.Unlocks[refskill[i % 4]].myUnlock.Icon;
							showfree3 = true;
						}
						break;
				}
				

				if (i == select && !BuyingNow)
				{
					int refskillvalue = Skills[refskill[i % 4]];
					
					if (UpdatePerkDesc)
					{
						ShowRightPerkText(refskill[i % 4]);
					}

					// Locked: show the row price and enable Buy only with enough coins. Validate
					// (or a right click with the keyboard) starts the coin animation instead of
					// unlocking at once.
					if (refskillvalue == -1)
					{
						Price.text = nextlinesub.ToString();
						if (NumberOfCoins >= nextlinesub)
						{
							Buy.enabled = true;
							ButtonAction.enabled = true;
						}
						else
						{
							Buy.enabled = false;
							ButtonAction.enabled = false;
						}
						if (MainMenu.Instance.Validate() || (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && Input.GetMouseButtonDown(1)))
						{
							if (Active && NumberOfCoins >= nextlinesub)
							{
								capabuy = refskill[i % 4];
								moneytolaunch = nextlinesub;
								moneyanim = 0;
								BuyingNow = true;
								Price.text = "";
								Buy.enabled = false;
								ButtonAction.enabled = false;
							}
						}
					}
					else
					{
						Buy.enabled = true;
						ButtonAction.enabled = true;

						if (refskillvalue == 0){Price.text = "";   Buy.enabled = true; Glossary.GetWithFont("Menu_Use", Buy, Glossary.GlossaryEntry.Any);}
						if (refskillvalue == 1){Price.text = "";   Buy.text = "";  ButtonAction.enabled = false;}
						// Owned: Validate equips. Equipped: Validate goes back to owned. Equipping
						// clears any other equipped can in the same row, so each row keeps at most
						// one equipped perk.
						if (MainMenu.Instance.Validate() && Active)
						{
							if (refskillvalue == 1)
							{
								Sound.Manager.CoinDrop.Play();
								
								SaveLoad.SetInt("Skill_" + (refskill[i % 4] + 3).ToString(), 0);
								Skills[select] = 0;

								flashes[i] = 1f;

								CanJumps[select] = 1f;
							}
							else
							{
								Sound.Manager.OpenCan.Play();

								SaveLoad.SetInt("Skill_" + (refskill[i % 4] + 3).ToString(), 1);
								Skills[select] = 1;

								CanJumps[select] = 1f;

								if (refskill == refskill1){ freeflash[0] = 1f; }
								if (refskill == refskill2){ freeflash[1] = 1f; }
								if (refskill == refskill3){ freeflash[2] = 1f; }

								for (int j = 0; j < Cans.Count; j++)
								{

									if (j != i)
									{
										List<int> refskilw = refskill3;
										if (j < 8) {refskilw = refskill2;}
										if (j < 4) {refskilw = refskill1;}

										if (refskilw == refskill)
										{
											if (SaveLoad.GetInt("Skill_" + (refskilw[j % 4] + 3).ToString(), -1) == 1)
											{
												SaveLoad.SetInt("Skill_" + (refskilw[j % 4] + 3).ToString(), 0);
												Skills[j] = 0;
											}
										}
									}
								}

								flashes[i] = 1f;
							}
						}
					}

					// Selected cans grow toward 0.5 over half a second; any other can drops back
					// to 0.
					scales[i] = Mathf.Min(0.5f, scales[i] + Time.deltaTime);

				}
				else
				{
					if (scales[i] != 0f)
					{	    
						scales[i] = 0f;
					}
				}

				flashes[i] = Mathf.Max(0f, flashes[i] - Time.deltaTime * 3f);

				// When no purchase is running, the character looks at the midpoint between the
				// selected can and the dispenser.
				if (i == select && moneyanim == -1)
				{
					myRioter.GetComponent<CuteRioter>().menuLookAtPoint = Vector3.Lerp(Cans[i].position, DistribContainer.position, 0.5f);
				}

				Cans[i].GetComponent<Renderer>().sharedMaterial.SetFloat("_Existence", 1f);
			}
			else
			{
				Cans[i].GetComponent<Renderer>().sharedMaterial.SetFloat("_Existence", 0f);

				if (i == select && UpdatePerkDesc)
				{
					ShowRightPerkText(12);
				}
			}
		}

		// Example: at Lineshows 0.9 the dispenser line is full (0.9 / 0.8 clamped to 1) and the
		// wall line is half drawn ((0.9 - 0.8) / 0.2).
		for (int i = 0; i < 3; i++)
		{
			if (nextline == i)
			{
				Lineshows[i] = Mathf.Min(1f, Lineshows[i] + Time.deltaTime * 3f);
			}
			else
			{
				Lineshows[i] = 0f;
			}
			Disp_Lines[i].localScale = new Vector3(Mathf.Clamp01(Lineshows[i] / 0.8f), 1f, 1f);
			Wall_Lines[i].localScale = new Vector3(Mathf.Clamp01((Lineshows[i]-0.8f) / 0.2f), 1f, 1f);
		}


		CanPreview.parent.Rotate(Vector3.forward * Time.deltaTime * 100f);
		CanPreview2.parent.Rotate(Vector3.forward * Time.deltaTime * 100f);

		// Free slots grow in over a quarter second when their row is selected or has an equipped
		// perk, and shrink out over about 0.17 seconds otherwise.
		if (showfree1) { displayfree[0] = Mathf.Min(1f, displayfree[0] + Time.deltaTime * 4f); } else { displayfree[0] = Mathf.Max(0f, displayfree[0] - Time.deltaTime * 6f); } 
		if (showfree2) { displayfree[1] = Mathf.Min(1f, displayfree[1] + Time.deltaTime * 4f); } else { displayfree[1] = Mathf.Max(0f, displayfree[1] - Time.deltaTime * 6f); }
		if (showfree3) { displayfree[2] = Mathf.Min(1f, displayfree[2] + Time.deltaTime * 4f); } else { displayfree[2] = Mathf.Max(0f, displayfree[2] - Time.deltaTime * 6f); }

		freeflash[0] = Mathf.Max(0f, freeflash[0] - Time.deltaTime * 3f);
		freeflash[1] = Mathf.Max(0f, freeflash[1] - Time.deltaTime * 3f);
		freeflash[2] = Mathf.Max(0f, freeflash[2] - Time.deltaTime * 3f);

		// Slot scale is 0.7 times the bounce of a fresh equip times the activation curve of its
		// show amount.
		Free1.localScale = Vector3.one * 0.7f * Bounce.Evaluate(freeflash[0]) * ActivateCurve.Evaluate(displayfree[0]);
		Free2.localScale = Vector3.one * 0.7f * Bounce.Evaluate(freeflash[1]) * ActivateCurve.Evaluate(displayfree[1]);
		Free3.localScale = Vector3.one * 0.7f * Bounce.Evaluate(freeflash[2]) * ActivateCurve.Evaluate(displayfree[2]);
		
		// During a purchase this overrides the earlier look-at and points the character ahead and
		// slightly up.
		if (moneyanim != -1 && NumberOfCoins > 0)
		{
			myRioter.GetComponent<CuteRioter>().menuLookAtPoint = myRioter.position + myRioter.forward + Vector3.up;
		}

	}

	public Transform CoinCount;
	public Transform CoinRotatorLeft;
	public Transform CoinRotatorRight;
	public AnimationCurve CoinJumpCurve;
	public AnimationCurve CoinRotCurve;
	Vector3 CoinCountPos;
	public TextMesh CoinCountText;
	public Gradient CoinCountColor;
	float CoinCountShine = 0f;

	/// <summary>
	/// Shows one perk's name and description by scale (0.01 for it, 0 for the rest) and passes the
	/// index to DescInputPlacement when one is set.
	/// </summary>
	public void ShowRightPerkText(int toshow)
	{
		for (int i = 0; i < PerkNames.Length; i ++)
		{
			PerkNames[i].transform.localScale = Vector3.one * ((i == toshow) ? 0.01f : 0f);
			PerkDescs[i].transform.localScale = Vector3.one * ((i == toshow) ? 0.01f : 0f);
		}

		if (DescInputPlacement != null)
		{
			DescInputPlacement.SkillRead = toshow;
		}
	}

	public DescInputPlacer DescInputPlacement;

	/// <summary>
	/// Rebuilds the row lists: row 2 shows only once any row-1 skill is no longer locked, and row 3
	/// only once row 2 also has one. A row that was hidden before the call and is now shown makes
	/// its four cans jump.
	/// </summary>
	public void RowUnlocksFix()
	{
		bool skiprow2 = false;
		bool skiprow3 = false;

		// The checks run only when the lists are filled, so the first call never counts a row as
		// newly shown and plays no jump.
		if (refskill2.Count > 0)
		{
			skiprow2 =	(refskill2[0] == -10)
				&&	(refskill2[1] == -10)
				&&	(refskill2[2] == -10)
				&&	(refskill2[3] == -10);
		}

		if (refskill3.Count > 0)
		{
			skiprow3 =	(refskill3[0] == -10)
				&&	(refskill3[1] == -10)
				&&	(refskill3[2] == -10)
				&&	(refskill3[3] == -10);
		}

		refskill1.Clear();
		refskill2.Clear();
		refskill3.Clear();

		for (int i = 0; i < 4; i++)
		{
			refskill1.Add(i);
			refskill2.Add(i + 4);
			refskill3.Add(i + 8);
		}

		bool hadrow1 = false; bool hadrow2 = false;

		// Reads Skills[0..7], so Skills (sized from RootsCan) needs at least 8 entries.
		if (Skills[0] != -1 || Skills[1] != -1 || Skills[2] != -1 || Skills[3] != -1)
		{
			hadrow1 = true;
			if (Skills[4] != -1 || Skills[5] != -1 || Skills[6] != -1 || Skills[7] != -1)
			{
				hadrow2 = true;
			}
		}

		if (!hadrow2)
		{
			refskill3[0] = -10;
			refskill3[1] = -10;
			refskill3[2] = -10;
			refskill3[3] = -10;
		}

		if (!hadrow1)
		{
			refskill2[0] = -10;
			refskill2[1] = -10;
			refskill2[2] = -10;
			refskill2[3] = -10;
		}

		if (skiprow2 && hadrow1)
		{
			CanJumps[4] = 1f;
			CanJumps[5] = 1f;
			CanJumps[6] = 1f;
			CanJumps[7] = 1f;
		}

		if (skiprow3 && hadrow2)
		{
			CanJumps[8] = 1f;
			CanJumps[9] = 1f;
			CanJumps[10] = 1f;
			CanJumps[11] = 1f;
		}
		
	}

	/// <summary>
	/// Tilts the handle up to -40 degrees around x along HandleCurve over one second, one step per
	/// frame.
	/// </summary>
	IEnumerator RotateManette()
	{
		float anim = 0f;

		while (anim < 1f)
		{
			anim = Mathf.Min(1f, anim + Time.deltaTime);

			Handle.localRotation = Quaternion.Euler(Vector3.right * -40f * HandleCurve.Evaluate(anim));

			yield return null;
		}
	}

	/// <summary>
	/// Moves the counter from above a stack of 'before' coins to above a stack of 'after' coins in
	/// about 0.83 s, with a 0.6 arc; the left rotator takes the curve's negative values and the
	/// right one its positive values, up to 15 degrees.
	/// </summary>
	IEnumerator CoinCountBounce(int before, int after)
	{

		Vector3 RefHeight = new Vector3(CoinCountPos.x, CoinRef.position.y, CoinCountPos.z);

		// Same height rule as Start: going from 10 to 9 coins moves the counter from 0.95 to 0.85
		// above CoinRef.
		Vector3 Before = (RefHeight + Vector3.up * (0.1f * (before - 1) + 0.05f));
		Vector3 After = (RefHeight + Vector3.up * (0.1f * (after - 1) + 0.05f));
		float Bounce = 0f;

		while (Bounce < 1f)
		{
			Bounce = Mathf.Min(1f, Bounce + Time.deltaTime * 1.2f);

			float heval = CoinJumpCurve.Evaluate(Bounce);

			CoinCount.transform.position 
			    = Vector3.Lerp(Before, After, heval)
				+ Vector3.up * Mathf.Sin(Mathf.PI * heval) * 0.6f;

			CoinRotatorLeft.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Min(0f, CoinRotCurve.Evaluate(Bounce)) * 15f));
			CoinRotatorRight.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Max(0f, CoinRotCurve.Evaluate(Bounce)) * 15f));

			yield return null;
		}
	}

	/// <summary>
	/// Runs every frame from Update. It moves the dispenser tilt and steps the purchase state
	/// machine, then always places the character from anglelookat and poswalk.
	/// </summary>
	public void MoneyAnimUpdate()
	{
		// After a coin goes in, the dispenser tilts along distribouncecurve by up to 10 degrees
		// for half a second.
		if (distribounce != 0f)
		{
			distribounce = Mathf.Max(0f, distribounce - Time.deltaTime * 2f);
			DistribContainer.localRotation = Quaternion.Euler(new Vector3(270f - distribouncecurve.Evaluate(1f-distribounce) * 10f, 270f, 0f));
		}

		switch (moneyanim)
		{
			case 0:
				// Arrival is the one frame where poswalk and anglelookat are both 1 now but were
				// not before the step; the coin is picked up only then.
				bool ifoldpos = (poswalk == 1 && anglelookat == 1);
				if (poswalk != 1) {anglelookat = Mathf.Min(1f, anglelookat + Time.deltaTime * 2f);}
				else {anglelookat = Mathf.Min(1f, anglelookat + Time.deltaTime * 6f);}
				poswalk = Mathf.Min(1f, poswalk + Time.deltaTime * 1.5f);

				// Walk animation plays while the curve, read 0.3 ahead, is strictly between 0 and
				// 1.
				if (MoveCurve.Evaluate(poswalk + 0.3f) != 0f && MoveCurve.Evaluate(poswalk + 0.3f) != 1f)
				{
					dispenserAnim.SetBool("moving", true);
				}
				else
				{
					dispenserAnim.SetBool("moving", false);
				}

				bool ifnewpos = (poswalk == 1 && anglelookat == 1);
				if (poswalk == 1 && anglelookat == 1)
				{
					// Takes the top coin off the pile and starts the counter drop. Buying needed
					// NumberOfCoins >= price, so a coin is there for each throw.
					if (!ifoldpos && ifnewpos)
					{
						//picking up
						Sound.Manager.PickupProp.Play();
						coinTaken = coins[NumberOfCoins - 1];
						CoinPositionReference = coinTaken.position;
						coins.RemoveAt(coins.Count - 1);

						StartCoroutine(CoinCountBounce(NumberOfCoins, NumberOfCoins - 1));
						NumberOfCoins--;
						CoinCountText.text = NumberOfCoins.ToString();
					}
					dispenserAnim.SetBool("moving", false);

					// holdBlend rises over 0.2 s and carries the coin from the pile to above the
					// character with a 0.5 hop; state 1 follows at full blend.
					dispenserAnim.SetFloat("holdBlend", Mathf.Min(1f, dispenserAnim.GetFloat("holdBlend") + Time.deltaTime * 5f));

					float zeblaz = dispenserAnim.GetFloat("holdBlend");

					coinTaken.position = Vector3.Lerp(CoinPositionReference, myRioter.position + Vector3.up, zeblaz) + Vector3.up * 0.5f * Mathf.Sin((zeblaz) * Mathf.PI);
					coinTaken.rotation = Quaternion.Lerp(coinTaken.rotation, Quaternion.Euler(new Vector3(-60f, 90f, 0f)), Time.deltaTime * 5f);

					if (zeblaz == 1f)
					{
						moneyanim = 1;
					}
				}
				break;
			// Turns back toward the dispenser over about 0.17 s with the coin held above. At angle
			// 0 it starts the throw and sets poswalk to 2 as a throw timer.
			case 1:
				if (anglelookat > 0f)
				{
					//returning
					anglelookat = Mathf.Max(0f, anglelookat - Time.deltaTime * 6f);
					if (coinTaken != null)
					{
						coinTaken.rotation = Quaternion.Lerp(coinTaken.rotation, Quaternion.Euler(new Vector3(-60f, 0f, 0f)), Time.deltaTime * 5f);
						coinTaken.position = myRioter.position + Vector3.up + Mathf.Sin(anglelookat * Mathf.PI) * Vector3.up * 0.1f;
					}
				}

				if (anglelookat == 0f)
				{
					dispenserAnim.SetBool("moving", false);
					dispenserAnim.SetFloat("holdBlend", 0);
					dispenserAnim.SetTrigger("throwTrigger");

					moneyanim = 2;
					poswalk = 2f;
					moneytolaunch--;
					Sound.Manager.Swoosh.Play();
					Sound.Manager.CoinDrop.Play();
				}

				break;
			case 2:
				// The coin flies only while poswalk goes from 1.5 to 1 (about 0.17 s at 3/s): walk
				// = 1 - clamp01((poswalk - 1) * 2) is 0 at 1.5 and 1 at 1.
				float walk1 = (1f - Mathf.Clamp01((poswalk - 1f) * 2f));

				poswalk = Mathf.Max(1f, poswalk - Time.deltaTime * 3f);

				float walk2 = (1f - Mathf.Clamp01((poswalk - 1f) * 2f));

				if (walk2 != 1f)
				{
					coinTaken.position 
						= Vector3.Lerp(myRioter.position + Vector3.up, DistribContainer.position + Vector3.up * 2f - DistribContainer.right * 0.5f - DistribContainer.up * 0.6f, walk2)
						+ Vector3.up * 0.5f * Mathf.Sin((walk2) * Mathf.PI);

					if (walk2 != 0f)
					{
						coinTaken.rotation 
						    = Quaternion.Lerp(coinTaken.rotation, Quaternion.Euler(Vector3.up * walk2 * 100f), Time.deltaTime * 20f);
					}
				}
				// walk1 below 1 with walk2 at 1 holds only on the frame the coin lands, so the
				// coin is removed and effects play once.
				if (walk1 != 1f && walk2 == 1f)
				{
					Sound.Manager.PropDestroy.Play();
					Sound.Manager.InsertCoin.Play();
					Destroy(coinTaken.gameObject);
					MoneySpark.Play();
					distribounce = 1f;
					coinTaken = null;

					// After the last coin the coin count is saved, the skill is saved as equipped,
					// any other equipped perk in its row is set back to owned, and rows are
					// checked again.
					if (moneytolaunch == 0)
					{
						//give capa

						SaveLoad.SetInt("Progress_Coins", NumberOfCoins);

						Sound.Manager.OpenCan.Play();
						Sound.Manager.Score_Great.Play(1.2f, 0.4f);
						Sound.Manager.UnlockCapa.Play();
						Skills[capabuy] = 1;
						SaveLoad.SetInt("Skill_" + (capabuy + 3).ToString(), 1);

						CanJumps[select] = 1f;
						
						List<int> refskill = refskill3;
						if (capabuy < 8) {refskill = refskill2;}
						if (capabuy < 4) {refskill = refskill1;}
						
						if (refskill == refskill1){ freeflash[0] = 1f; }
						if (refskill == refskill2){ freeflash[1] = 1f; }
						if (refskill == refskill3){ freeflash[2] = 1f; }
						
						for (int j = 0; j < Cans.Count; j++)
						{
							if (j != capabuy)
							{
								List<int> refskilw = refskill3;
								if (j < 8) {refskilw = refskill2;}
								if (j < 4) {refskilw = refskill1;}
								
								if (refskilw == refskill)
								{
									if (SaveLoad.GetInt("Skill_" + (refskilw[j % 4] + 3).ToString(), -1) == 1)
									{
										SaveLoad.SetInt("Skill_" + (refskilw[j % 4] + 3).ToString(), 0);
										Skills[j] = 0;
									}
								}
							}
						}

						bool tested = true;
						for (int i = 0; i < Skills.Length; i++)
						{
							if (Skills[i] == -1) { tested = false; }
						}
						if (tested) {AchievementsSystem.SendStat(AchievementsSystem.Achievement.UNLOCK_CAPAS, 1);}

						RowUnlocksFix();
					}
				}
				// Once the throw state has ended, it fetches another coin if any remain, or walks
				// home.
				if (!dispenserAnim.GetCurrentAnimatorStateInfo(0).IsName("throw") && poswalk == 1)
				{
					if (moneytolaunch == 0)
					{
						moneyanim = 3;
					}
					else
					{
						moneyanim = 0;
					}
				}
				break;

			// Walks back over one second; at 0 the purchase ends and the Buy controls come back.
			case 3:
				if (MoveCurve.Evaluate(poswalk - 0.2f) != 0f && MoveCurve.Evaluate(poswalk - 0.2f) != 1f)
				{
					dispenserAnim.SetBool("moving", true);
				}
				else
				{
					dispenserAnim.SetBool("moving", false);
				}
				poswalk = Mathf.Max(0f, poswalk - Time.deltaTime * 1f);
				
				if (poswalk == 0f)
				{
					dispenserAnim.SetBool("moving", false);
					BuyingNow = false;
					moneyanim = -1;
					Buy.enabled = true;
					ButtonAction.enabled = true;
				}
				break;
		}

		// Rotation goes from 160 degrees (anglelookat 0) to 250 degrees (1); position follows
		// MoveCurve between the home point and the pile.
		myRioter.localRotation = Quaternion.Euler(Vector3.up * Mathf.Lerp(160f, 250f, anglelookat));
		myRioter.localPosition = Vector3.Lerp(new Vector3(-9.16f, -0.11f, 3.4f), new Vector3(-10.25f, -0.1f, 3.35f), MoveCurve.Evaluate(poswalk));
	}
}
