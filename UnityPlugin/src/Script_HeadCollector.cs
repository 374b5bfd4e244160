/*
 * Builds and drives a sticker board where the player browses animal heads and outfits, switches
 * which heads are worn, and picks an outfit. Start reads each head's saved state ("Head_" key: 1
 * worn, 0 unlocked but off, -1 unknown) and creates one sticker per visible head plus six outfit
 * stickers. The stickers live in the parallel lists stickers, animalRef, scale and bouncescale,
 * and are also sorted into the HeadsOn, HeadsOff and Clothes columns. Update lays out the columns,
 * animates the selected sticker, turns input into moves of the select index and saves toggles.
 * Whenever select changes it calls UpdateRioterName, which refreshes the demo character, the name
 * plate and the tooltip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Sound;
using UnityEngine.UI;


public class Script_HeadCollector : MonoBehaviour
{
    /// <summary>
    /// Holds the head count (AnimalSelection.Length) while Start's loop runs, then the total
    /// sticker count once Start ends.
    /// </summary>
    int TotalAnimalStickers = 10;

    public Transform StickerPrefab;
    public Transform StickerFrame;
    public int Columns = 5;

    /// <summary>
    /// Index into stickers, and through the parallel animalRef, scale and bouncescale lists, of the
    /// sticker that is highlighted.
    /// </summary>
    public int select = 0;

    /// <summary>
    /// Maps each sticker's scale entry (0 to 1) to a size factor and to a tilt; see Update.
    /// </summary>
    public AnimationCurve popcurve;
    /// <summary>
    /// One pop timer per sticker, parallel to stickers: it rises from 0 to 1 while that sticker is
    /// selected and is reset to 0 otherwise.
    /// </summary>
    public List<float> scale = new List<float>();

    /// <summary>
    /// Size multiplier evaluated on a sticker's bouncescale entry while its press bounce runs.
    /// </summary>
    public AnimationCurve bounce;

    [Header("Default unlock animal Type")]
    public AnimalList[] DefaultHeadUnlock;

    /// <summary>
    /// Start replaces this array with one sized to the number of heads; each entry caches that
    /// head's saved state of 1, 0 or -1.
    /// </summary>
    internal int[] AnimalSelection = new int[22];//Animal 54 is nogreen;
    /// <summary>
    /// Bounce timer per sticker: 0 means idle, and a value above 0 advances each frame until it
    /// passes 1 and returns to 0.
    /// </summary>
    private List<float> bouncescale = new List<float>();
    
    /// <summary>
    /// Distance between grid cells in local units; outfit stickers use 1.5 times this vertically.
    /// </summary>
    float Spacing = 0.28f;
    float StickerScale = 0.25f;

    public Color col_notselected;
    public Color col_selected;
    public Color col_notselected_legendary;
    public Color col_selected_legendary;
    public Color col_clothes;
    public Transform TextInfo;

    public Transform HeadContainer;

    /// <summary>
    /// HeadsOff holds unlocked-but-not-worn heads as well as unknown (-1) heads, while HeadsOn
    /// holds only worn heads.
    /// </summary>
    List<Transform> HeadsOff = new List<Transform>();
    List<Transform> HeadsOn = new List<Transform>();
    List<Transform> Clothes = new List<Transform>();
    List<Transform> stickers = new List<Transform>();
    /// <summary>
    /// For each sticker, its head index (0 upward) or its outfit slot (195 to 200); this is also
    /// the suffix of its "Head_Seen_" key.
    /// </summary>
    List<int> animalRef = new List<int>();

    public Transform NewClothesPanel;
    public Image NewClothesPanelImg;
    /// <summary>
    /// Star sprites of stickers that still carry a "new" marker; UpdateRioterName removes a star
    /// from this list once its sticker has been selected.
    /// </summary>
    List<SpriteRenderer> newNotifs = new List<SpriteRenderer>();
    /// <summary>
    /// Sticker index requested by a mouse click through SetStickerSelect, consumed on the next
    /// active Update; -1 means no request.
    /// </summary>
    int selectbymouse = -1;

    public SkinTexAdapt TexAdapter;
    public CuteRioter DemoRioter;

    public bool Active = false;

    public Vector3 LocalPosHeadOn;
    public Vector3 LocalPosHeadOff;
    public Vector3 LocalPosClothes;

    /// <summary>
    /// Awake runs before Start, so the demo character is already in head-demo mode when Start calls
    /// ChangeDemoHead on it.
    /// </summary>
    private void Awake()
    {
        DemoRioter.DemoHead = true;
    }

    /// <summary>
    /// Builds the board once: reads saved heads, sends unlock stats, then creates head stickers and
    /// outfit stickers in one loop, and finally selects the first worn head.
    /// </summary>
    void Start()
    {
        Infobulle.enabled = false;
        InfobulleSize.enabled = false;
        InfobulleDisplay.enabled = false;

        AnimalNames = new string[(Enum.GetValues(typeof(AnimalList)).Length - 1)];//By minus one,we remove the last one, because it's -1 (none)
        for (int i = 0; i < AnimalNames.Length; i++)
        {
            AnimalNames[i] = "Animal_" + i;
        }

        AnimalSelection = new int[AnimalNames.Length];//Maximum animal number
        int TotalHeadNoUnknown = 0;

        // The legendary unlock checks run before the "Head_" keys are read below; event mode skips
        // them.
        if (!MainMenu.EventMode)
        {
            for (int l = 0; l < 5; l++)
            {
                LevelSelectors[l].CheckForLegendaryUnlocks();
            }
        }

        for (int i = 0; i < AnimalNames.Length; i++)
        {
            // DefaultHeadUnlock holds enum values that are one above a head index, so an entry
            // with value 5 marks head 4 as worn by default.
            bool DefaultHeadYes = false;
            for (int j = 0; j < DefaultHeadUnlock.Length; j++)
            {
                if ((int)DefaultHeadUnlock[j] - 1 == i)
                    DefaultHeadYes = true;
            }
            // A head with no saved key gets 1 (worn) if it is a default head, otherwise -1
            // (unknown), and ReadHead stores that value.
            AnimalSelection[i] = ReadHead("Head_" + i, DefaultHeadYes ? 1 : -1);
            if (i != 54 && AnimalSelection[i] != -1 && i < AnimalNames.Length)
                TotalHeadNoUnknown++;
        }
        if(AnimalSelection[(int)AnimalList.Butterfly] != -1)
        {
            AchievementsSystem.SendStat(AchievementsSystem.Achievement.UNLOCK_BUTTERFLY, 1);
        }
        AchievementsSystem.SendStat(AchievementsSystem.Achievement.UNLOCK_ALL_HEADS, TotalHeadNoUnknown);

        // Replaces the prefab reference with a scene copy, so later writes move the copy and leave
        // the prefab untouched.
        StickerFrame = (Transform)Instantiate(StickerFrame);
        StickerFrame.parent = this.transform;

        TotalAnimalStickers = AnimalSelection.Length;
        int hit = 0;

        // Tokyo is treated as always seen; each other city counts as seen only when its
        // "_Unlocked" key equals 1.
        bool TokyoSeen = true;
        bool ParisSeen = SaveLoad.GetInt("Paris_Unlocked",-1) == 1;
        bool MiamiSeen = SaveLoad.GetInt("Miami_Unlocked", -1) == 1;
        bool ReykjavikSeen = SaveLoad.GetInt("Reykjavik_Unlocked", -1) == 1;
        bool AnarlandSeen = SaveLoad.GetInt("Anarland_Unlocked", -1) == 1;

        // Slots 0 up to the head count are heads and slots 195 to 200 are the six outfits; numbers
        // in between only add a sticker if they are below the head count.
        for (int i = 0; i <= 200; i++)
        {
            bool AddSticker = false;

            if (i >= 195)
                AddSticker = true;
            else if (i < TotalAnimalStickers)
            {
                // In event mode every head is listed except 41 to 45.
                if (MainMenu.EventMode)
                {
                    if (i != 41 && i != 42 && i != 43 && i != 44 && i != 45)
                    {
                        AddSticker = true;
                    }
                }
                else if (((dataTown.HeadValues[i].InTokyo && TokyoSeen) ||
                    (dataTown.HeadValues[i].InParis && ParisSeen) || (dataTown.HeadValues[i].InMiami && MiamiSeen) || (dataTown.HeadValues[i].InReykjavik && ReykjavikSeen) || (dataTown.HeadValues[i].InAnarland && AnarlandSeen) ||
                    dataTown.HeadValues[i].AlreadyDefaultUnlock) && i != 54 || (AnimalSelection[i] != -1 && i != 54))
                    AddSticker = true;
            }

            if (AddSticker)
            {
                // Every listed slot appends to stickers, animalRef, scale and bouncescale
                // together, so the four lists keep the same indices.
                Transform NewSticker = (Transform)Instantiate(StickerPrefab);
                stickers.Add(NewSticker);
                animalRef.Add(i);
                stickers[stickers.Count - 1].parent = this.transform;
                scale.Add(0.0f);
                bouncescale.Add(0.0f);

                NewSticker.forward = this.transform.forward;
                NewSticker.localScale = Vector3.one * StickerScale;
                // Parked far below until Update lays it out; an outfit sticker that never joins
                // Clothes stays here.
                NewSticker.position = -Vector3.up * 20.0f;

                if (i < 195)
                {
                    // Copies child i of HeadContainer, so that container's child order has to
                    // match head indices.
                    Transform NewAnimal = ((Transform)Instantiate(HeadContainer.GetChild(i)));
                    NewAnimal.transform.parent = NewSticker.GetChild(0);
                    NewAnimal.transform.localPosition = Vector3.zero;
                    NewAnimal.GetComponent<Renderer>().enabled = true;
                    NewAnimal.localScale = Vector3.one * 1.5f;

                    Renderer myrend = NewAnimal.GetComponent<Renderer>();

                    // The shader's "_Unknown" flag is set for heads whose saved state is -1.
                    if (AnimalSelection[i] == -1)
                        myrend.material.SetFloat("_Unknown", 1.0f);
                    else
                        myrend.material.SetFloat("_Unknown", 0.0f);

                    // The star (child 1) shows only for unlocked heads whose "Head_Seen_" key is
                    // still 0; otherwise both the star and its own child 1 are hidden.
                    if (SaveLoad.GetInt("Head_Seen_" + i, 0) == 0 && AnimalSelection[i] != -1)
                    {
                        newNotifs.Add(NewSticker.GetChild(1).GetComponent<SpriteRenderer>());
                        NewSticker.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
                    }
                    else
                    {
                        NewSticker.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                        NewSticker.GetChild(1).GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    }

                    // MeshTex maps the head index to an index into RioterTex.
                    myrend.material.SetTexture("_MainTex", TexAdapter.RioterTex[TexAdapter.MeshTex[i]]);
                    myrend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    NewAnimal.localRotation = Quaternion.Euler(new Vector3(315.0f, 170.0f, 50.0f));

                    if (NewAnimal.childCount > 0)
                        NewAnimal.GetChild(0).GetComponent<Renderer>().enabled = false; //Shadow is disabled.

                    NewSticker.GetChild(0).localScale = new Vector3(1.0f, 1.0f, 0.05f);
                    NewSticker.GetChild(0).localPosition = new Vector3(0, 0, -0.03f);

                    // Only state 1 goes to HeadsOn; both 0 and -1 go to HeadsOff.
                    if (AnimalSelection[i] == 1)
                        HeadsOn.Add(NewSticker);
                    else
                        HeadsOff.Add(NewSticker);

                    if (AnimalSelection[i] == -1)
                    {
                        // Heads whose index falls in the SeaSlug to Velociraptor enum range get
                        // the legendary frame colours.
                        if (i >= (int)(AnimalList.SeaSlug) && i <= (int)(AnimalList.Velociraptor))//If legendaries are undiscovered
                        {
                            NewSticker.GetComponent<Renderer>().material.SetColor("_Color", col_notselected_legendary);
                        }
                        else
                        {
                            NewSticker.GetComponent<Renderer>().material.SetColor("_Color", col_notselected);
                        }
                    }
                    else
                    {
                        if (i >= (int)(AnimalList.SeaSlug) && i <= (int)(AnimalList.Velociraptor))
                        {
                            NewSticker.GetComponent<Renderer>().material.SetColor("_Color", col_selected_legendary);
                        }
                        else
                        {
                            NewSticker.GetComponent<Renderer>().material.SetColor("_Color", col_selected); //Selected color
                        }
                    }
                }
                else
                {//Mode for Clothes
                    // UnlockHappened makes the outfit appear at all, and LegendaryKill decides
                    // whether it can be chosen; slot 195 always sets both, so Clothes is never
                    // empty.
                    bool UnlockHappened = false;
                    bool LegendaryKill = false;
                    if (i == 195)
                    {
                        UnlockHappened = true;
                        LegendaryKill = true;
                    }
                    else if (i == 196 && MainMenu.EventMode)
                    {
                        EventSelector.CheckCloth(ref UnlockHappened, ref LegendaryKill, ref hit);
                    }
                    else
                    {
                        // Outside event mode, slots 196 to 200 map to LevelSelectors[0] through
                        // [4]; in event mode slot 196 asks EventSelector instead, and hit
                        // accumulates through the ref calls.
                        LevelSelectors[i - 196].CheckCloth(ref UnlockHappened, ref LegendaryKill, ref hit);
                    }
                    if (LegendaryKill)
                        NumberOfClothes++;//This is the number of clothes unlocked

                    if (UnlockHappened)
                    {
                        Clothes.Add(NewSticker);
                        // Outfit stickers are drawn at twice the head sticker size here; Update
                        // later rescales them with a factor of 1.5.
                        NewSticker.localScale = Vector3.one * StickerScale * 2.0f;

                        Transform NewAnimal = ((Transform)Instantiate(BodyRef));
                        NewAnimal.transform.parent = NewSticker.GetChild(0);
                        NewAnimal.transform.localPosition = Vector3.zero;
                        NewAnimal.gameObject.SetActive(true);
                        NewAnimal.localScale = new Vector3(1.5f, 0.4f, 1.5f);
                        NewAnimal.localRotation = Quaternion.Euler(new Vector3(282.0f, 112.0f, 80.0f));
                        NewAnimal.localPosition = new Vector3(0.010f, 0.002f, 0.040f);

                        Renderer myrend = NewAnimal.GetComponent<Renderer>();
                        myrend.material = Instantiate(myrend.material); //So we can have different modification of that body...
                        // Slot 195 gives shirt value 0, 196 gives 3, and so on up to 15 for slot
                        // 200.
                        myrend.material.SetFloat("_Shirt", (i - 195) * 3);

                        if (!LegendaryKill)
                        {//If not unlocked : clothes needs legendaries to unlock : 

                            // The "Locked" name is how Update and UpdateRioterName later recognise
                            // an outfit that cannot be chosen.
                            NewSticker.name = "Locked";
                            myrend.material.SetFloat("_Unknown", 1.0f);
                        }

                        // The saved "RioterClothes" value is compared with the slot offset (i -
                        // 195) to colour the current outfit.
                        if (SaveLoad.GetInt("RioterClothes", 0) == (i - 195))
                        {//Color to change if selected or not
                            NewSticker.GetComponent<Renderer>().material.SetColor("_Color", col_selected); //Selected color 

                        }
                        else
                        {
                            NewSticker.GetComponent<Renderer>().material.SetColor("_Color", col_clothes);

                        }
                    }

                    // An outfit gets the "new" star only when it is fully unlocked and its
                    // "Head_Seen_" key for slot i is still 0.
                    if (SaveLoad.GetInt("Head_Seen_" + i, 0) == 0 && UnlockHappened && LegendaryKill)
                    {
                        newNotifs.Add(NewSticker.GetChild(1).GetComponent<SpriteRenderer>());
                        NewSticker.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
                    }
                    else
                    {
                        NewSticker.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                        NewSticker.GetChild(1).GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    }
                }
            }
        }

        // NumberOfClothes counts every outfit with LegendaryKill, including slot 195, so the value
        // 6 means all six outfits.
        if (NumberOfClothes == 6)
        {
            AchievementsSystem.SendStat(AchievementsSystem.Achievement.TRIPLE_S, hit);
        }

        // From here on TotalAnimalStickers is the number of created stickers, and TotalNewNotifs
        // fixes the starting count used for the unlock-sound pitch.
        TotalAnimalStickers = stickers.Count;
        TotalNewNotifs = newNotifs.Count;
        // Needs at least one worn head; the demo character then shows that head.
        select = stickers.IndexOf(HeadsOn[0]);//Select the first element

        DemoRioter.ChangeDemoHead(animalRef[select], AnimalSelection[animalRef[select]] == -1, true);
    }

    /// <summary>
    /// Coroutine that waits 0.6 s and then plays a cheer and two firework sounds.
    /// </summary>
    IEnumerator NotifyAboutNewClothes()
    {
        yield return new WaitForSeconds(0.6f);
        Sound.Manager.RioterWahou.Play();
        Sound.Manager.FireWork.Play(transform.position);
        Sound.Manager.FireWorkExplode.Play();
    }


    /// <summary>
    /// Cycle phase from 0 to 1 shared by the "new" panel and the star sprites.
    /// </summary>
    float PanelBlink = 0;
    public Gradient PanelColor;
    public AnimationCurve PanelScale;
    int NumberOfClothes = 0;

    int TotalNewNotifs = 0;
    /// <summary>
    /// How many alert sounds have played; capped at 3 in Update.
    /// </summary>
    int NumberNewPlayAlert = 0;

    /// <summary>
    /// Each frame this animates the "new" panel and stars; while Active it lays out the columns,
    /// animates the stickers, handles moves and validation, and drives the spotlight, and while
    /// inactive it clears the name and fades the light out.
    /// </summary>
    void Update()
    {
        float oldpanelbllink = PanelBlink;
        // Advancing 1.6 per second gives one cycle every 0.625 s.
        PanelBlink = ((PanelBlink + (Time.deltaTime) * 1.6f)) % 1.0f; ;

        if (newNotifs.Count > 0)
        {
            // The alert plays only on the frame the phase crosses 0.2, only on the town-select
            // screen, and at most three times in this component's lifetime.
            if (oldpanelbllink < 0.2f && PanelBlink >= 0.2f && MainMenu.Instance.currentScreen == MainMenu.MenuScreen.TownSelect && NumberNewPlayAlert < 3)
            {
                Manager.PowerUp.Play(1.6f, 0.4f);
                NumberNewPlayAlert++;
            }
            NewClothesPanel.localScale = Vector3.one * PanelScale.Evaluate(PanelBlink);
        }
        else
        {
            NewClothesPanel.localScale = Vector3.zero;
        }
        Color NewCol = PanelColor.Evaluate(PanelBlink);

        NewClothesPanelImg.color = NewCol;
        // Stars whose current alpha is exactly 0 are left alone; the others get this frame's
        // gradient colour.
        foreach(SpriteRenderer rendy in newNotifs)
        {
            Color FindOutIfAlready = rendy.color;
            if(FindOutIfAlready.a != 0.0f)
            rendy.color = NewCol;
        }

        if (Active)
        {
            for (int i = 0; i < HeadsOn.Count; i++)
            {
                // Column is i % Columns and row is i / Columns; even rows shift 0.04 left and odd
                // rows 0.04 right. Example with Columns 5: i = 7 gives column 2 and row 1, so the
                // offset is (0.56 + 0.04, -0.28).
                HeadsOn[i].localPosition = LocalPosHeadOn + Vector3.right * ((i % Columns) * Spacing) - Vector3.up * ((Mathf.Floor(i / Columns)) * Spacing) + Vector3.right * 0.04f * (-1.0f + 2.0f * (Mathf.Floor(i / Columns) % 2));
            }
            for (int i = 0; i < HeadsOff.Count; i++)
            {
                // Same grid as HeadsOn, but with the row stagger reversed.
                HeadsOff[i].localPosition = LocalPosHeadOff + Vector3.right * ((i % Columns) * Spacing) - Vector3.up * ((Mathf.Floor(i / Columns)) * Spacing) - Vector3.right * 0.04f * (-1.0f + 2.0f * (Mathf.Floor(i / Columns) % 2));
            }
            for (int i = 0; i < Clothes.Count; i++)
            {
                // Outfits form one column with 0.42 units between them (Spacing × 1.5).
                Clothes[i].localPosition = LocalPosClothes - Vector3.up * (Spacing) * i * 1.5f;
            }

            for (int i = 0; i < stickers.Count; i++)
            {
                // A press starts a bounce by making the timer positive; at 3 per second it runs
                // about a third of a second before resetting.
                if (bouncescale[i] > 0.0f)
                {
                    bouncescale[i] += Time.deltaTime * 3.0f;
                    if (bouncescale[i] > 1.0f)
                        bouncescale[i] = 0.0f;
                }
                float ClothFactor = 1.0f;
                if (Clothes.Contains(stickers[i]))
                    ClothFactor = 1.5f;
                stickers[i].localScale = Vector3.one * StickerScale * popcurve.Evaluate(scale[i]) * ClothFactor;

                float ZShift = 0.0f;
                if (select == i)
                    ZShift = -0.1f;
                stickers[i].localPosition += Vector3.forward * ZShift;//Each time the scale is changed along with shifting in position, then we need to shift the sticker on his natural position.

                // Tilt is 10 degrees at pop 0 and falls to 0 as popcurve reaches 1.
                stickers[i].localRotation = Quaternion.Euler(-Vector3.forward * (1.0f - popcurve.Evaluate(scale[i])) * 10.0f);

                if (select == i && Active)
                {
                    // Renames this GameObject when a head still in the unknown state is selected.
                    if (!Clothes.Contains(stickers[select]) && AnimalSelection[animalRef[i]] == -1)
                    {
                        this.name = "Hidden animal!";
                    }
                    StickerFrame.localPosition = stickers[i].localPosition + Vector3.forward * 0.001f;
                    StickerFrame.localRotation = stickers[i].localRotation;
                    StickerFrame.localScale = stickers[i].localScale * 1.2f;
                    StickerFrame.localScale *= bounce.Evaluate(bouncescale[i]);
                    // A selected sticker's pop grows at 3 per second up to 1, which takes about a
                    // third of a second.
                    scale[i] = Mathf.Min(1.0f, scale[i] + Time.deltaTime * 3.0f);
                }
                else
                {
                    scale[i] = 0.0f;
                }

                stickers[i].localScale *= bounce.Evaluate(bouncescale[i]);
            }

            int lastselect = select;

            if (Active)
            {//Display the main-stage sticker ! Change the demo animal mesh !
                //Clamping values is a part of the work !

                List<Transform> LoopColumn = HeadsOn;
                // Finds which column holds the selection and its position inside it, because every
                // move below is computed within that column.
                int PosInLoop = 0;
                if (HeadsOn.Contains(stickers[select]))
                {
                    LoopColumn = HeadsOn;
                    PosInLoop = HeadsOn.IndexOf(stickers[select]);
                }
                if (HeadsOff.Contains(stickers[select]))
                {
                    LoopColumn = HeadsOff;
                    PosInLoop = HeadsOff.IndexOf(stickers[select]);
                }
                if (Clothes.Contains(stickers[select]))
                {
                    LoopColumn = Clothes;
                    PosInLoop = Clothes.IndexOf(stickers[select]);
                }

                if (MainMenu.Instance.GoUp())
                {
                    if (LoopColumn == Clothes)
                    {
                        if (PosInLoop > 0)
                        {
                            PosInLoop = Math.Max(0, PosInLoop - 1);
                            Manager.PropImpact.Play();
                            select = stickers.IndexOf(LoopColumn[PosInLoop]);
                        }
                    }
                    else
                        if (PosInLoop >= Columns)
                    {
                        Manager.PropImpact.Play();
                        PosInLoop -= Columns;
                        select = stickers.IndexOf(LoopColumn[PosInLoop]);
                    }
                }
                else
                if (MainMenu.Instance.GoDown())
                {
                    if (LoopColumn == Clothes)
                    {
                        if (PosInLoop < LoopColumn.Count - 1)
                        {
                            PosInLoop++;
                            Manager.PropImpact.Play();
                            select = stickers.IndexOf(LoopColumn[PosInLoop]);
                        }
                    }
                    else
                        if (PosInLoop < (Mathf.Floor(LoopColumn.Count / Columns) * Columns) && (PosInLoop + Columns < LoopColumn.Count))
                    {
                        Manager.PropImpact.Play();
                        PosInLoop += Columns;
                        select = stickers.IndexOf(LoopColumn[PosInLoop]);
                    }
                }
                else
                if (MainMenu.Instance.GoLeft())
                {
                    if (LoopColumn == Clothes)
                    {//Thing to transform from clothes to Head On.
                        LoopColumn = HeadsOn;
                        // Leaving the outfits lands on the last column of HeadsOn's first row, or
                        // on its last sticker if that row is short.
                        PosInLoop = Math.Min(HeadsOn.Count - 1, (Columns - 1));
                        Manager.PropImpact.Play();
                        select = stickers.IndexOf(LoopColumn[PosInLoop]);
                    }
                    else
                        if (PosInLoop > (Mathf.Floor(PosInLoop / Columns) * Columns))
                    {
                        Manager.PropImpact.Play();
                        PosInLoop--;
                        select = stickers.IndexOf(LoopColumn[PosInLoop]);
                    }
                    else
                    if (LoopColumn == HeadsOn && HeadsOff.Count > 0)
                    {
                        Manager.PropImpact.Play();
                        LoopColumn = HeadsOff;
                        // Crossing from HeadsOn to HeadsOff lands on the last column of the same
                        // row, clamped to HeadsOff's size. Example: position 5 with 7 off-stickers
                        // gives 5 + 4 = 9, clamped to 6.
                        PosInLoop = Mathf.Max(0, Mathf.Min(LoopColumn.Count - 1, ((int)Mathf.Floor(PosInLoop / Columns) * Columns + Columns - 1)));
                        PosInLoop = Mathf.Max(0, Mathf.Min(LoopColumn.Count - 1, ((int)Mathf.Floor(PosInLoop / Columns) * Columns + Columns - 1)));

                        select = stickers.IndexOf(LoopColumn[PosInLoop]);
                    }
                }
                else
                if (MainMenu.Instance.GoRight())
                {
                    if (LoopColumn != Clothes)
                    {
                        // Steps right while the selection is not in the last column of its row and
                        // not on the last sticker.
                        if (PosInLoop < (Mathf.Floor(PosInLoop / Columns) * Columns + Columns - 1) && PosInLoop < LoopColumn.Count - 1)
                        {
                            Manager.PropImpact.Play();
                            PosInLoop++;
                            select = stickers.IndexOf(LoopColumn[PosInLoop]);
                        }
                        else
                        if (LoopColumn == HeadsOff)
                        {
                            Manager.PropImpact.Play();
                            LoopColumn = HeadsOn;
                            // Crossing from HeadsOff to HeadsOn lands on the first column of the
                            // same row, clamped to HeadsOn's size.
                            PosInLoop = Mathf.Max(0, Mathf.Min(LoopColumn.Count - 1, ((int)Mathf.Floor(PosInLoop / Columns) * Columns)));
                            PosInLoop = Mathf.Max(0, Mathf.Min(LoopColumn.Count - 1, ((int)Mathf.Floor(PosInLoop / Columns) * Columns)));
                            select = stickers.IndexOf(LoopColumn[PosInLoop]);
                        }
                        else
                        if (LoopColumn == HeadsOn)
                        {
                            Manager.PropImpact.Play();
                            LoopColumn = Clothes;
                            PosInLoop = 0;
                            // From the right edge of HeadsOn, Right goes to the first outfit.
                            select = stickers.IndexOf(LoopColumn[PosInLoop]);
                        }
                    }
                }

                // A pending mouse pick overrides any keyboard move made this frame; an IndexOf
                // miss yields -1, which is ignored.
                if (selectbymouse != -1)
                {
                    Manager.PropImpact.Play();
                    select = selectbymouse;
                    selectbymouse = -1;
                }
            }

            // Selection changes are only accepted while the menu transition is at rest.
            if (Active && MainMenu.Instance.TransitionPos == 0.0f)
            {
                bool ChangeMade = false;
                if (MainMenu.Instance.Validate())
                { //For keyboard and controller.
                    ChangeMade = true;
                }
                // A click counts only if the last hovered menu button is a head sticker and that
                // sticker is the selected one.
                if (Input.GetMouseButtonDown(0) && MainMenu.Instance.PrevMouseButton != null && MainMenu.Instance.PrevMouseButton.HeadSticker && MainMenu.Instance.PrevMouseButton.mySticker != null && stickers.IndexOf(MainMenu.Instance.PrevMouseButton.mySticker) == select)//For the mouse.
                {
                    ChangeMade = true;
                }

                if (ChangeMade)
                {
                   if (Clothes.Contains(stickers[select]))
                    {
                        if (stickers[select].name != "Locked") //We don't allow clothes who aren't unlocked yet, so you can't reload data from slot to affect rioter (to prevent dev error harm). Moever, we can't get the index of a recent added clothing.
                        {
                            // Saves the outfit's position in Clothes and gives only that sticker
                            // the selected colour; every choice other than the first outfit also
                            // sends the UNLOCK_CLOTH stat.
                            int ClothesIndex = Clothes.IndexOf(stickers[select]);
                            if (ClothesIndex == 0)
                            {
                                SaveLoad.SetInt("RioterClothes", 0);
                                for (int l = 0; l < Clothes.Count; l++)
                                {
                                    if (l == ClothesIndex)
                                    {
                                        Clothes[l].GetComponent<Renderer>().material.SetColor("_Color", col_selected);
                                    }
                                    else
                                    {
                                        Clothes[l].GetComponent<Renderer>().material.SetColor("_Color", col_clothes);
                                    }
                                }
                            }
                            else
                            {
                                SaveLoad.SetInt("RioterClothes", ClothesIndex);
                                AchievementsSystem.SendStat(AchievementsSystem.Achievement.UNLOCK_CLOTH, 1);
                                for (int l = 0; l < Clothes.Count; l++)
                                {
                                    if (l == ClothesIndex)
                                    {
                                        Clothes[l].GetComponent<Renderer>().material.SetColor("_Color", col_selected);
                                    }
                                    else
                                    {
                                        Clothes[l].GetComponent<Renderer>().material.SetColor("_Color", col_clothes);
                                    }
                                }
                            }
                        }
                    }
                    else
                    if (AnimalSelection[animalRef[select]] != -1)
                    {
                        Manager.PickupProp.Play();
                        bouncescale[select] += Time.deltaTime;
                        Manager.TakePhoto.Play();
                        Transform Sticky = stickers[select];
                        if (HeadsOff.Contains(Sticky))
                        {
                            int OldIndex = -1;
                            for (int l = 0; l < 4; l++)
                            {
                                Manager.RioterWihi.LatencyPlay(UnityEngine.Random.Range(0.0f, 0.3f), 0.3f);
                            }
                            SaveLoad.SetInt("Head_" + animalRef[select], 1);

                            // If this was the last off-sticker, HeadsOff is about to be empty, so
                            // the selection jumps to the first worn head.
                            if (HeadsOff.Count == 1)
                            {
                                select = stickers.IndexOf(HeadsOn[0]);
                            }
                            else
                            {
                                OldIndex = HeadsOff.IndexOf(Sticky);
                            }

                            HeadsOn.Add(Sticky);
                            HeadsOff.Remove(Sticky);

                            // Keeps the cursor in place within HeadsOff: it selects whichever
                            // sticker now sits at the old index, clamped to the new size.
                            if (OldIndex != -1)
                            {
                                OldIndex = Mathf.Max(0, Mathf.Min(HeadsOff.Count - 1, OldIndex));
                                select = stickers.IndexOf(HeadsOff[OldIndex]);
                            }
                        }
                        else
                        if (HeadsOn.Count > 1)
                        {//Do not remove the last sticker, or there will be an error...
                            Manager.RioterHit.Play();
                            SaveLoad.SetInt("Head_" + animalRef[select], 0);
                            int OldIndex = -1;
                            OldIndex = HeadsOn.IndexOf(Sticky);

                            HeadsOff.Add(Sticky);
                            HeadsOn.Remove(Sticky);
                            OldIndex = Mathf.Max(0, Mathf.Min(HeadsOn.Count - 1, OldIndex));
                            select = stickers.IndexOf(HeadsOn[OldIndex]);
                        }
                    }
                }
            }

            // Name, tooltip and demo only refresh when select changed, whether by arrows, mouse or
            // toggling.
            if (lastselect != select)
            {
                UpdateRioterName();
            }
            if (!Active)
            {
                StickerFrame.localScale = Vector3.zero;
            }

            // The frame's two child sprites are hidden when the selected sticker is the only worn
            // head, matching the rule that the last worn head cannot be removed.
            if(HeadsOn.Contains(stickers[select]) && HeadsOn.Count <= 1)//Do not remove your only head !
            {
                StickerFrame.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
                StickerFrame.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
            }
            else
            {
                StickerFrame.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
                StickerFrame.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
            }      

            myLight.enabled = true;
            // Light power rises at 1 per second up to 1, and LightIntensity maps it to intensity.
            myLight.intensity = LightIntensity.Evaluate(LightPower);
            LightPower = Mathf.Min(1.0f, LightPower + Time.deltaTime);

            // Head stickers set the light colour by known or unknown state; outfits keep whatever
            // colour was last set.
            if (!Clothes.Contains(stickers[select]))
            {
                if (AnimalSelection[animalRef[select]] != -1)
                {
                    myLight.color = LightOn;
                }
                else
                {
                    myLight.color = LightHidden;
                }
            }
        }
        else
        {
            NameAnimal.text = string.Empty;
            NameAnimalFrame.text = string.Empty;
            NameFrame.enabled = false;
            if (LightPower > 0.0f)
            {
                // When inactive, the power falls at 3 per second and the light is switched off
                // once it reaches 0.
                LightPower = Mathf.Max(0.0f, LightPower - (Time.deltaTime) * 3.0f);
                myLight.intensity = LightIntensity.Evaluate(LightPower);
            }
            else
            {
                myLight.enabled = false;
            }
        }
    }

    /// <summary>
    /// Refreshes everything tied to the selected sticker: it clears its "new" star, updates the
    /// demo character when UpdateCrowd is true, and sets the name plate and tooltip for an outfit,
    /// an unknown head or a known head.
    /// </summary>
    public void UpdateRioterName(bool UpdateCrowd = true)
    {
        // Child 1 of a sticker is its "new" star; the star's child 0 holds a particle system and
        // its child 1 holds another sprite.
        SpriteRenderer Star = stickers[select].GetChild(1).GetComponent<SpriteRenderer>();
        if (Star.enabled && UpdateCrowd)
        {
            Star.enabled = false;
            Star.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
            newNotifs.Remove(Star);
            Star.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            Manager.FireWorkExplode.Play(UnityEngine.Random.Range(0.8f, 1.5f), 0.6f);
            // Pitch rises from 1 toward 3 as stars are cleared. Example: with 4 stars at start and
            // 1 left after this removal, pitch is lerp(1, 3, 0.75) = 2.5.
            Manager.Animal_Unlock.Play(Mathf.Lerp(1.0f, 3.0f, 1.0f - ((float)newNotifs.Count / (float)TotalNewNotifs)), 0.4f);
            // For outfits animalRef holds 195 to 200, so this writes the same key Start checks for
            // that slot.
            SaveLoad.SetInt("Head_Seen_" + animalRef[select], 1);

            if (newNotifs.Count == 0)
            {
                Manager.RioterWahou.Play();
            }
        }

        if (Clothes.Contains(stickers[select]))
        {
            int ClothesIndex = Clothes.IndexOf(stickers[select]);
            // Passes -1 as the head together with the outfit's position in Clothes and its locked
            // flag.
            if (UpdateCrowd)
                DemoRioter.ChangeDemoHead(-1, false, true, true, ClothesIndex, stickers[select].name == "Locked");
            if (stickers[select].name != "Locked")
            {
                Infobulle.enabled = false;
                InfobulleSize.enabled = false;
                InfobulleDisplay.enabled = false;
            }
            else
            {
                Infobulle.enabled = true;
                InfobulleSize.enabled = true;
                InfobulleDisplay.enabled = true;
                // Both tooltip texts receive the same entry; semicolons are turned into commas,
                // and [CITY] is filled from the outfit's position (2 Paris, 3 Miami, 4 Reykjavik,
                // 5 Anarland, any other value Tokyo).
                Glossary.GetWithFont("Menu_Unlock_Outfit", InfobulleSize, Glossary.GlossaryEntry.Any);
                Glossary.GetWithFont("Menu_Unlock_Outfit", InfobulleDisplay, Glossary.GlossaryEntry.Any);
                InfobulleSize.text = InfobulleSize.text.Replace(";", ",");
                InfobulleDisplay.text = InfobulleDisplay.text.Replace(";", ",");
                string levelname = "Menu_Tokyo";

                switch (Clothes.IndexOf(stickers[select]))
                {
                    case 2:
                        levelname = "Menu_Paris";
                        break;
                    case 3:
                        levelname = "Menu_Miami";
                        break;
                    case 4:
                        levelname = "Menu_Reykjavik";
                        break;
                    case 5:
                        levelname = "Menu_Anarland";
                        break;
                }

                InfobulleSize.text = InfobulleSize.text.Replace("[CITY]", Glossary.GetTradOnly(levelname));
                InfobulleDisplay.text = InfobulleDisplay.text.Replace("[CITY]", Glossary.GetTradOnly(levelname));
                       
            }

            // Outfit names follow the position in Clothes from 0 to 5; any other position leaves
            // the previous name text.
            switch (Clothes.IndexOf(stickers[select]))
            {
                case (0):
                    Glossary.GetWithFont("Animal_Suit_Riot", NameAnimal, Glossary.GlossaryEntry.Any);
                    break;
                case (1):
                    Glossary.GetWithFont("Animal_Suit_Tokyo", NameAnimal, Glossary.GlossaryEntry.Any);
                    break;
                case (2):
                    Glossary.GetWithFont("Animal_Suit_Paris", NameAnimal, Glossary.GlossaryEntry.Any);
                    break;
                case (3):
                    Glossary.GetWithFont("Animal_Suit_Miami", NameAnimal, Glossary.GlossaryEntry.Any);
                    break;
                case (4):
                    Glossary.GetWithFont("Animal_Suit_Reykjavik", NameAnimal, Glossary.GlossaryEntry.Any);
                    break;
                case (5):
                    Glossary.GetWithFont("Animal_Suit_Anarland", NameAnimal, Glossary.GlossaryEntry.Any);
                    break;
            }
            // The frame text copies the name's font and text.
            NameAnimalFrame.font = NameAnimal.font;
            NameAnimalFrame.text = NameAnimal.text;
            NameFrame.enabled = true;
        }
        else
        {
            if (UpdateCrowd)
                DemoRioter.ChangeDemoHead(animalRef[select], AnimalSelection[animalRef[select]] == -1, true);

            // Unknown heads show a hidden name; only heads 41 to 45 also get a tooltip, whose
            // [CITY] follows the head index (41 falls back to Tokyo).
            if (AnimalSelection[animalRef[select]] == -1 )
            {
                Glossary.GetWithFont("HeadCollect_Hidden", NameAnimal, Glossary.GlossaryEntry.Any);
                NameAnimalFrame.font = NameAnimal.font;
                NameAnimalFrame.text = NameAnimal.text;
                NameFrame.enabled = true;
                if (animalRef[select] >= 41 && animalRef[select] <= 45)
                {
                    Infobulle.enabled = true;
                    InfobulleSize.enabled = true;
                    InfobulleDisplay.enabled = true;
                    Glossary.GetWithFont("Menu_Unlock_Legend", InfobulleSize, Glossary.GlossaryEntry.Any);
                    Glossary.GetWithFont("Menu_Unlock_Legend", InfobulleDisplay, Glossary.GlossaryEntry.Any);
                    InfobulleSize.text = InfobulleSize.text.Replace(";", ",");
                    InfobulleDisplay.text = InfobulleDisplay.text.Replace(";", ",");
                    string levelname = "Menu_Tokyo";

                    switch (animalRef[select])
                    {
                        case 42:
                            levelname = "Menu_Paris";
                            break;
                        case 43:
                            levelname = "Menu_Miami";
                            break;
                        case 44:
                            levelname = "Menu_Reykjavik";
                            break;
                        case 45:
                            levelname = "Menu_Anarland";
                            break;
                    }

                    InfobulleSize.text = InfobulleSize.text.Replace("[CITY]", Glossary.GetTradOnly(levelname));
                    InfobulleDisplay.text = InfobulleDisplay.text.Replace("[CITY]", Glossary.GetTradOnly(levelname));

                }
                else
                {
                    Infobulle.enabled = false;
                    InfobulleSize.enabled = false;
                    InfobulleDisplay.enabled = false;
                }
            }
            else//!= -1
            {
                // Heads 41 to 45 use fixed glossary keys, while all other heads use the "Animal_"
                // plus index keys built in Start.
                if (animalRef[select] >= 41 && animalRef[select] <= 45)
                {
                    string TextAnimal = AnimalNames[animalRef[select]];
                    switch (animalRef[select])
                    {
                        case 41:
                            TextAnimal = "Animal_SeaSlug";
                            break;
                        case 42:
                            TextAnimal = "Animal_Unicorn";
                            break;
                        case 43:
                            TextAnimal = "Animal_FloridaTurtle";
                            break;
                        case 44:
                            TextAnimal = "Animal_GoblinShark";
                            break;
                        case 45:
                            TextAnimal = "Animal_Velociraptor";
                            break;
                    }
                    Glossary.GetWithFont(TextAnimal, NameAnimal, Glossary.GlossaryEntry.Any);
                    NameAnimalFrame.font = NameAnimal.font;
                    NameAnimalFrame.text = NameAnimal.text;
                    NameFrame.enabled = true;
                }
                else
                {
                    string TextAnimal = AnimalNames[animalRef[select]];
                    Glossary.GetWithFont(TextAnimal, NameAnimal, Glossary.GlossaryEntry.Any);
                    NameAnimalFrame.font = NameAnimal.font;
                    NameAnimalFrame.text = NameAnimal.text;
                    NameFrame.enabled = true;
                }

                Infobulle.enabled = false;
                InfobulleSize.enabled = false;
                InfobulleDisplay.enabled = false;
            }
        }
    }

    /// <summary>
    /// Hides the tooltip image and both of its texts.
    /// </summary>
    public void HideInfoBulle()
    {
        Infobulle.enabled = false;
        InfobulleSize.enabled = false;
        InfobulleDisplay.enabled = false;
    }

    /// <summary>
    /// Rewrites every "Head_" key to 1 for default heads and -1 for all others; "Head_Seen_" keys
    /// are not touched.
    /// </summary>
    public void ClearUnlocks()
    {
        int HeadAmount = (Enum.GetValues(typeof(AnimalList)).Length - 1);
        for (int i = 0; i < HeadAmount; i++)
        {
            bool DefaultHeadYes = false;
            for (int j = 0; j < DefaultHeadUnlock.Length; j++)
            {
                if ((int)DefaultHeadUnlock[j] - 1 == i)
                    DefaultHeadYes = true;
            }
            SaveLoad.SetInt("Head_" + i, DefaultHeadYes ? 1 : -1);
        }
    }

    /// <summary>
    /// Draws 8 distinct indices from 0 to 40; Random.Range with int arguments excludes the upper
    /// bound, and the loop redraws on any repeat.
    /// </summary>
    public void UnlockThreeRandoms()
    {
        int[] Trirandom = new int[8];
        for (int i = 0; i < Trirandom.Length; i++)
        {
            Trirandom[i] = -1;
        }

        for (int i = 0; i < Trirandom.Length; i++)
        {
            bool Bingo = false;

            do
            {
                Bingo = false;
                Trirandom[i] = UnityEngine.Random.Range(0, 41);
                for (int j = 0; j < i; j++)
                {
                    if(Trirandom[i] == Trirandom[j])
                    {
                        Bingo = true;
                        break;
                    }
                }
            } while (Bingo);
        }

        // Only indices below DefaultHeadUnlock.Length are written: the first three draws get 1,
        // the other five draws get 0, and every other index gets -1.
        for (int i = 0; i < DefaultHeadUnlock.Length; i++)
        {
            bool DefaultHeadYes = false;
            int PositionInArray = -1;

            for (int j = 0; j < Trirandom.Length; j++)
            {
                if (Trirandom[j] == i)
                {
                    DefaultHeadYes = true;
                    PositionInArray = j;
                }
            }
            if (DefaultHeadYes)
            {
                if (PositionInArray < 3)
                    SaveLoad.SetInt("Head_" + i, 1);
                else
                    SaveLoad.SetInt("Head_" + i, 0);
            }
            else
            {
                SaveLoad.SetInt("Head_" + i, -1);
            }
        }
    }

    /// <summary>
    /// -10 serves as the "no key" marker: a missing key gets the default saved and returned, and an
    /// existing key is returned as stored.
    /// </summary>
    public int ReadHead(string keyname, int defaut)
    {
        if (SaveLoad.GetInt(keyname, -10) == -10)
        {
            SaveLoad.SetInt(keyname, defaut);
            return defaut;
        }
        return SaveLoad.GetInt(keyname, defaut);
    }

    /// <summary>
    /// Queues a mouse pick for the next active Update; a transform that is not a sticker gives -1,
    /// which Update ignores.
    /// </summary>
    public void SetStickerSelect(Transform stick)
    {
        selectbymouse = stickers.IndexOf(stick);
    }

    /// <summary>
    /// Per-head city flags and default-unlock flags that Start uses to decide which heads are
    /// listed.
    /// </summary>
    public HeadDataTown dataTown;

    /// <summary>
    /// Spotlight fade level from 0 to 1, raised while Active and lowered otherwise.
    /// </summary>
    float LightPower = 0.0f;
    public Light myLight;
    public Color LightOn;
    public Color LightHidden;
    public AnimationCurve LightIntensity;

    public Text NameAnimal;
    public Text NameAnimalFrame;
    public Image NameFrame;

    /// <summary>
    /// The two texts always receive the same tooltip string.
    /// </summary>
    public Text InfobulleSize;
    public Text InfobulleDisplay;
    public Image Infobulle;

    /// <summary>
    /// Filled in Start with "Animal_" plus the index, one entry per head; the entries double as
    /// glossary keys.
    /// </summary>
    string[] AnimalNames;

    /// <summary>
    /// Body model copied under each outfit sticker.
    /// </summary>
    public Transform BodyRef;

    /// <summary>
    /// Entries 0 to 4 run the legendary unlock checks in Start and decide outfit slots 196 to 200.
    /// </summary>
    public LevelSelector[] LevelSelectors;

    /// <summary>
    /// Decides outfit slot 196 instead of LevelSelectors[0] when event mode is on.
    /// </summary>
    public LevelSelector EventSelector;
}
