/*
 * Drives the in-game HUD and the pause menu. The HUD parts are a frenzy gauge whose size, colour,
 * stains and ring pop follow the player's frenzy value, the frenzy button prompts, and a fading
 * black overlay. Start caches scene objects by name, applies localized labels and starts a
 * coroutine that pushes the sleeping-rioter count to AnarTech every 0.2 s. Update polls
 * PlayerController, ControllerInterface and AnarCam each frame, then runs UpdateFrenzy and
 * RefreshControlLayouts. SetPauseMenu picks the highlighted entry, and UpdateControlInfos slides
 * the entries and the controller panel toward that choice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GUIManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start rather than Awake, so other scripts' Awake cannot rely on it yet.
    /// </summary>
    public static GUIManager instance;

    float timeBeforeHideFrenzy = 0.75f;
    public float timeHideFrenzy = 0.2f;
    /// <summary>
    /// Normalizes the prompt pop animation: the curve is sampled at elapsed / 0.25, so after 0.125
    /// s it reads the curve at 0.5.
    /// </summary>
    float timeAnimFenzyBtn = 0.25f;

    internal Canvas canvasMainUI;
    [HideInInspector] public Image frenzyGauge;
    Image frenzyGaugeBack;
    public Gradient frenzyColor;
    public AnimationCurve frenzyGaugeHide;
    public AnimationCurve MenuOptionsHeightCurve;
    public AnimationCurve MenuControllerScaleCurve;
    public AnimationCurve animFrenzyBtn;

    /// <summary>
    /// Count up while frenzy is zero and drop back to 0 whenever frenzy is nonzero; Start seeds
    /// them with the configured durations.
    /// </summary>
    float actTimeBeforeHideFrenzy;
    float actTimeHideFrenzy;

    GameObject frenzyBtnX;
    GameObject frenzyBtnB;
    float actTimeAnimFenzyBtn;

    /// <summary>
    /// -1 means armed to fire when the gauge fills, values from 1 down to 0 drive the ring
    /// animation, and 0 means finished but waiting for the gauge to drop below full before
    /// re-arming.
    /// </summary>
    float ringPop = -1;

    internal int NumberAwake = -1;
    internal int nbManifSleeping;
    /// <summary>
    /// -1 means the rioters have not been counted yet; refreshInfos counts only once, while it is
    /// still -1.
    /// </summary>
    internal int nbSleepingAtStart = -1;

    public bool showBlackScreen;
    public Image blackScreen;
    /// <summary>
    /// Starts equal to timeBlackScreen so no fade runs until ShowBlackScreen or HideBlackScreen
    /// resets it to 0.
    /// </summary>
    public float actTimeBlackScreen = 3;
    public float timeBlackScreen = 3;

    public Canvas pauseMenuCanvas;
    public GameObject pauseContinue, pauseRestart, pauseExit, pauseDark, pauseOptions, pauseControls, pauseController;
    public GameObject gameCamera;

    [HideInInspector] public AnarTech anarTech;

    Material dashmat;
    Transform XButton;

    bool PauseControllerShow;
    /// <summary>
    /// Progress from 0 (controller panel hidden) to 1 (fully shown).
    /// </summary>
    float PauseControllerAppear = 0;

    public Color MenuNotUsed;

    /// <summary>
    /// Blink phase in [0,1) that picks the gradient colour while the gauge is full.
    /// </summary>
    float FrenzyColorBlink;

    public Transform[] FrenzyGaugeStains;
    public Image[] FrenzyGaugeRings;
    public Image FrenzyOutline;
    /// <summary>
    /// Falls from 1 to 0 over 3 s of scaled time; stains read the curve at Clamp01(size*5), so they
    /// hold the curve's end value until size drops below 0.2 and shrink only in the last 0.6 s.
    /// </summary>
    float StainFrenzySize;
    /// <summary>
    /// Instantiate creates a copy of the first ring's material that every ring then shares, so one
    /// SetFloat animates all rings without touching the asset material.
    /// </summary>
    Material RingFrenzyMat;

    public LocaUIText Reprendre;
    public LocaUIText Recommencer;
    public LocaUIText Menu;
    public LocaUIText Options;
    public LocaUIText Controles;
    public UnityEngine.Audio.AudioMixer MixerForLowPass;

    public Transform[] FrenzyDashStomp_PC;
    bool OriginalPosPCInit;
    Vector3[] OriginalPos_FrenzyPC;
    private void Awake()
    {
        // Only sizes the array; the first Update fills it with the prompts' starting positions.
        OriginalPos_FrenzyPC = new Vector3[FrenzyDashStomp_PC.Length];
    }

    public GameObject controlsGamepad, controlsKeyboard;

    void Start()
    {
        instance = this;
        // Uses the same LowPassFilter value that SwitchPause restores when unpausing.
        MixerForLowPass.SetFloat("LowPassFilter", 22000);
        Reprendre.BasicApply();
        Recommencer.BasicApply();
        Menu.BasicApply();
        Options.BasicApply();
        Controles.BasicApply();

        // The routine waits 0.2 s before its first refreshInfos call, so anarTech, which is
        // assigned further down in Start, is set by then.
        StartCoroutine(RefreshRoutine());
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        RingFrenzyMat = Instantiate(FrenzyGaugeRings[0].material) as Material;
        for (int a = 0; a < FrenzyGaugeRings.Length; ++a)
            FrenzyGaugeRings[a].material = RingFrenzyMat;
        // Stains start at zero scale and only grow once the gauge first fills.
        for (int a = 0; a < FrenzyGaugeStains.Length; ++a)
            FrenzyGaugeStains[a].localScale = Vector3.zero;
        FrenzyOutline.enabled = false;

        // These lookups need objects with these exact names in the scene; a missing one makes Find
        // return null and the chained GetComponent throw.
        canvasMainUI = GameObject.Find("CanvasMainUI").GetComponent<Canvas>();
        gameCamera = GameObject.Find("AnarCam");
        frenzyGauge = GameObject.Find("FrenzyGaugeActive").GetComponent<Image>();
        frenzyGaugeBack = GameObject.Find("FrenzyGauge").GetComponent<Image>();
        frenzyBtnX = GameObject.Find("FrenzyBtnX");
        frenzyBtnB = GameObject.Find("FrenzyBtnB");
        actTimeBeforeHideFrenzy = timeBeforeHideFrenzy;
        actTimeHideFrenzy = timeHideFrenzy;

        blackScreen = GameObject.Find("BlackScreen").GetComponent<Image>();
        pauseMenuCanvas = GameObject.Find("CanvasPause").GetComponent<Canvas>();
        if (pauseMenuCanvas != null)
            pauseMenuCanvas.overrideSorting = false;

        pauseContinue = GameObject.Find("PauseContinue");
        pauseRestart = GameObject.Find("PauseRestart");
        pauseExit = GameObject.Find("PauseExit");
        pauseExit = GameObject.Find("PauseExit");
        pauseControls = GameObject.Find("PauseControls");
        pauseOptions = GameObject.Find("PauseOptions");
        pauseController = GameObject.Find("PauseController");

        // State 0 highlights Continue and clears PauseControllerShow; it does nothing if any entry
        // was not found.
        SetPauseMenu();
        // Entries are spaced 40 units apart around a shared offset taken from the curve at 0, the
        // same formula UpdateControlInfos uses, so the menu starts at the hidden-panel layout.
        float curveHeight = 100 * MenuOptionsHeightCurve.Evaluate(0);
        pauseContinue.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(0, 80 + curveHeight, 0f);
        pauseRestart.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(0, 40 + curveHeight, 0f);
        pauseExit.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(0, 0 + curveHeight, 0f);
        pauseOptions.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(0, -40 + curveHeight, 0f);
        pauseControls.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(0, -80 + curveHeight, 0f);

        anarTech = GameObject.Find("AnarTech").GetComponent<AnarTech>();

        // An immediate first count, so nbSleepingAtStart is set before the coroutine's first tick.
        refreshInfos();
    }

    void Update()
    {
        // Runs once on the first frame, after every Start, to record the PC prompt positions and
        // hide the prompts until frenzy becomes available.
        if (!OriginalPosPCInit)
        {
            OriginalPosPCInit = true;
            for (int a = 0; a < FrenzyDashStomp_PC.Length; ++a)
            {
                OriginalPos_FrenzyPC[a] = FrenzyDashStomp_PC[a].localPosition;
                FrenzyDashStomp_PC[a].gameObject.SetActive(false);
            }
        }

        // With no frenzy the gauge background turns fully transparent and the hide timers
        // accumulate; any frenzy shows it at 0.2 alpha and resets them.
        if (PlayerController.instance.actFrenzy == 0)
        {
            actTimeBeforeHideFrenzy += Time.deltaTime;
            actTimeHideFrenzy += Time.deltaTime;
            frenzyGaugeBack.color = new Color(0, 0, 0, 0f);
        }
        else
        {
            frenzyGaugeBack.color = new Color(0, 0, 0, 0.2f);
            actTimeBeforeHideFrenzy = 0;
            actTimeHideFrenzy = 0;
        }

        if (PlayerController.instance.frenzyAvailable)
        {
            // Unscaled time keeps the pop animating even while ShowBlackScreen has slowed
            // timeScale to near zero.
            actTimeAnimFenzyBtn += Time.unscaledDeltaTime;
            float scaleVal = animFrenzyBtn.Evaluate(actTimeAnimFenzyBtn / timeAnimFenzyBtn);
            // On keyboard the gamepad X/B prompts are forced to scale 0 and the PC prompts are
            // shown in their place.
            if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard)
            {
                scaleVal = 0;
                for (int a = 0; a < FrenzyDashStomp_PC.Length; ++a)
                    FrenzyDashStomp_PC[a].gameObject.SetActive(true);
            }
            else
                for (int a = 0; a < FrenzyDashStomp_PC.Length; ++a)
                    FrenzyDashStomp_PC[a].gameObject.SetActive(false);
            frenzyBtnB.transform.localScale = new Vector3(scaleVal, scaleVal, scaleVal);
            frenzyBtnX.transform.localScale = new Vector3(scaleVal, scaleVal, scaleVal);
        }
        else
        {
            // Resetting the timer makes the next availability replay the pop from the start.
            actTimeAnimFenzyBtn = 0;
            frenzyBtnB.transform.localScale = new Vector3(0, 0, 0);
            frenzyBtnX.transform.localScale = new Vector3(0, 0, 0);
            for (int a = 0; a < FrenzyDashStomp_PC.Length; ++a)
                FrenzyDashStomp_PC[a].gameObject.SetActive(false);
        }
        
        // The fade runs only while the timer is below its duration; for example, with a duration
        // of 3, after 1.5 s alpha is 0.3 when showing or 0.3 when hiding. Lerp clamps t, so the
        // last frame lands exactly on the end alpha.
        if (actTimeBlackScreen < timeBlackScreen)
        {
            actTimeBlackScreen += Time.unscaledDeltaTime;
            if (showBlackScreen)
                blackScreen.color = new Color(0, 0, 0, Mathf.Lerp(0, 0.6f, actTimeBlackScreen / timeBlackScreen));
            else
                blackScreen.color = new Color(0, 0, 0, Mathf.Lerp(0.6f, 0, actTimeBlackScreen / timeBlackScreen));
        }

        // Runs after the prompt logic, so when the HUD is hidden its deactivation of the PC
        // prompts wins over the activation above in the same frame.
        UpdateFrenzy();
        RefreshControlLayouts();
    }

    /// <summary>
    /// Loops for as long as the coroutine lives, which Unity ends when the object is disabled or
    /// destroyed.
    /// </summary>
    private IEnumerator RefreshRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            refreshInfos();
        }
    }

    public void refreshInfos()
    {
        // Counts once the objects tagged Character that have CuteCharacters, are Rioter type, are
        // alive and whose SleepMode reports sleeping; those objects must also carry SleepMode.
        if (nbSleepingAtStart == -1)
        {
            nbManifSleeping = 0;
            GameObject[] gos = GameObject.FindGameObjectsWithTag("Character");
            foreach (GameObject go in gos)
            {
                if (go.GetComponent<CuteCharacters>() && go.GetComponent<CuteCharacters>().type == (int)CuteCharacters.Type.Rioter && go.GetComponent<CuteCharacters>().alive && go.GetComponent<SleepMode>().isSleeping == true)
                    ++nbManifSleeping;
            }
            nbSleepingAtStart = nbManifSleeping;
            nbManifSleeping = nbSleepingAtStart;
        }

        // Later calls only forward the current count, clamped at 0, and the start count, and skip
        // even that while AnarTech's anarScaleBypass is set.
        if (!anarTech.anarScaleBypass)
            anarTech.UpdateAnarTech(Mathf.Max(0, nbManifSleeping), nbSleepingAtStart, false);
    }


    public void UpdateFrenzy()
    {
        // Advances three blink cycles per real second and wraps with % 1.
        FrenzyColorBlink = (FrenzyColorBlink + Time.unscaledDeltaTime * 3) % 1;
        if (StainFrenzySize > 0)
        {
            // An emptied gauge snaps the stains to zero instead of letting them shrink.
            StainFrenzySize = Mathf.Max(0, StainFrenzySize - Time.deltaTime / 3);
            if (PlayerController.instance.actFrenzy == 0)
                StainFrenzySize = 0;
            for (int a = 0; a < FrenzyGaugeStains.Length; ++a)
                FrenzyGaugeStains[a].localScale = Vector3.one * MenuOptionsHeightCurve.Evaluate(Mathf.Clamp01(StainFrenzySize*5));
        }
        // InterfacePresenceSettings 2 hides the gauge; 1 shrinks it to 0.6 and shows it only at
        // 75% full or more; any other value shows it at 0.75.
        float size = 0.75f;
        bool forceShow = true;
        if (AnarCam.instance.InterfacePresenceSettings == 2)
            forceShow = false;
        else if (AnarCam.instance.InterfacePresenceSettings == 1)
        {
            size = 0.6f;
            if (PlayerController.instance.actFrenzy / PlayerController.instance.frenzyMax < 0.75f)
                forceShow = false;
        }
        // A hidden gauge also hides the PC prompts, overriding what Update set this frame.
        if (AnarCam.instance.ShowHUD && forceShow)
            frenzyGaugeBack.transform.localScale = Vector3.one * size;
        else
        {
            frenzyGaugeBack.transform.localScale = Vector3.zero;
            for (int a = 0; a < FrenzyDashStomp_PC.Length; ++a)
                FrenzyDashStomp_PC[a].gameObject.SetActive(false);
        }
        if (PlayerController.instance.actFrenzy == 0)
            FrenzyOutline.enabled = false;
        else
            FrenzyOutline.enabled = true;
        // At full, the colour blinks through the gradient; an armed ringPop fires once: sound,
        // stains to full, ring from 1 and blink restarted.
        if (PlayerController.instance.actFrenzy / PlayerController.instance.frenzyMax == 1)
        {
            frenzyGauge.color = frenzyColor.Evaluate(FrenzyColorBlink);
            if (ringPop == -1)
            {
                Sound.Manager.FrenzyBarFull.Play();
                StainFrenzySize = 1;
                ringPop = 1;
                FrenzyColorBlink = 0;
            }
        }
        else
        {
            // Re-arms only once the ring has decayed to exactly 0, so a gauge that drops
            // mid-animation does not re-arm until the ring finishes.
            if (ringPop == 0)
                ringPop = -1;
            // Below full, the gauge is white with alpha equal to the fill ratio.
            frenzyGauge.color = new Color(1, 1, 1, PlayerController.instance.actFrenzy / PlayerController.instance.frenzyMax);
        }
        if (ringPop > 0)
        {
            // Decays at 2.3 per real second, about 0.43 s in all. The progress 1-ringPop is eased
            // through MenuOptionsHeightCurve and inverted before driving size and weight.
            ringPop = Mathf.Max(0, ringPop - Time.unscaledDeltaTime * 2.3f);
            RingFrenzyMat.SetFloat("_Size", Mathf.Lerp(0.5f, 0.16f, 1-MenuOptionsHeightCurve.Evaluate(1-ringPop)));
            RingFrenzyMat.SetFloat("_Weight", Mathf.Lerp(0.0f, 0.2f, 1-MenuOptionsHeightCurve.Evaluate(1-ringPop)));
        }
    }
    public void UpdateControlInfos()
    {
        // Works only while the panel is not yet at its target, and steps by fixedDeltaTime*2.5 per
        // call whatever the frame rate; with a 0.02 fixed step a full slide takes 20 calls.
        if ((PauseControllerShow && PauseControllerAppear < 1) || ((!PauseControllerShow) && PauseControllerAppear > 0))
        {
            if (PauseControllerShow)
                PauseControllerAppear = Mathf.Min(1, PauseControllerAppear + Time.fixedDeltaTime * 2.5f);
            else
                PauseControllerAppear = Mathf.Max(0, PauseControllerAppear - Time.fixedDeltaTime * 2.5f);
            // All five entries shift by the same curve offset and keep their 40-unit spacing.
            float curveHeight = 100 * MenuOptionsHeightCurve.Evaluate(PauseControllerAppear);
            pauseContinue.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(0, 80 + curveHeight, 0f);
            pauseRestart.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(0, 40 + curveHeight, 0f);
            pauseExit.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(0, 0 + curveHeight, 0f);
            pauseOptions.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(0, -40 + curveHeight, 0f);
            pauseControls.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(0, -80 + curveHeight, 0f);
            // The panel is deactivated only on reaching 0, so it stays visible while shrinking.
            if (PauseControllerAppear == 0)
                pauseController.SetActive(false);
            else
            {
                pauseController.SetActive(true);
                pauseController.transform.localScale = Vector3.one * MenuControllerScaleCurve.Evaluate(PauseControllerAppear);
            }
        }
    }

    /// <summary>
    /// Does nothing unless paused. It swaps panels only when the gamepad panel's state disagrees
    /// with the controller type, which the check reads from controlsGamepad alone, unless
    /// byPassCheck forces the swap.
    /// </summary>
    public void RefreshControlLayouts(bool byPassCheck = false)
    {
        if (!ManagerGame.instance.gamePaused)
            return;
        if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.GamePad)
        {
            if (controlsGamepad.activeSelf == false || byPassCheck)
            {
                controlsGamepad.SetActive(true);
                controlsKeyboard.SetActive(false);
            }
        }
        else
        {
            if (controlsGamepad.activeSelf == true || byPassCheck)
            {
                controlsGamepad.SetActive(false);
                controlsKeyboard.SetActive(true);
            }
        }
    }

    /// <summary>
    /// States 0 to 4 map to Continue, Restart, Exit, Options and Controls; only 4 opens the
    /// controller panel. Other values leave the outlines as they were but still clear
    /// PauseControllerShow and recolour.
    /// </summary>
    public void SetPauseMenu(int pauseState = 0)
    {
        if (pauseContinue == null || pauseRestart == null || pauseExit == null || pauseOptions == null || pauseControls == null)
            return;
        if (pauseState == 4)
            PauseControllerShow = true;
        else
            PauseControllerShow = false;
        if (pauseState == 0)
        {
            pauseContinue.GetComponent<UnityEngine.UI.Outline>().enabled = true;
            pauseRestart.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseExit.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseOptions.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseControls.GetComponent<UnityEngine.UI.Outline>().enabled = false;
        }
        else if (pauseState == 1)
        {
            pauseContinue.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseRestart.GetComponent<UnityEngine.UI.Outline>().enabled = true;
            pauseExit.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseOptions.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseControls.GetComponent<UnityEngine.UI.Outline>().enabled = false;
        }
        else if (pauseState == 2)
        {
            pauseContinue.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseRestart.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseExit.GetComponent<UnityEngine.UI.Outline>().enabled = true;
            pauseOptions.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseControls.GetComponent<UnityEngine.UI.Outline>().enabled = false;
        }
        else if (pauseState == 3)
        {
            pauseContinue.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseRestart.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseExit.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseOptions.GetComponent<UnityEngine.UI.Outline>().enabled = true;
            pauseControls.GetComponent<UnityEngine.UI.Outline>().enabled = false;
        }
        else if (pauseState == 4)
        {
            pauseContinue.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseRestart.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseExit.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseOptions.GetComponent<UnityEngine.UI.Outline>().enabled = false;
            pauseControls.GetComponent<UnityEngine.UI.Outline>().enabled = true;
        }

        // The loop uses the same index order as the states and colours the outlined entry white
        // and the others MenuNotUsed.
        for (int a = 0; a < 5; ++a)
        {
            GameObject go = pauseContinue;
            if (a == 1)
                go = pauseRestart;
            if (a == 2)
                go = pauseExit;
            if (a == 3)
                go = pauseOptions;
            if (a == 4)
                go = pauseControls;
            if (go.GetComponent<UnityEngine.UI.Outline>().enabled == true)
                go.GetComponent<UnityEngine.UI.Text>().color = Color.white;
            else
                go.GetComponent<Text>().color = MenuNotUsed;
        }
    }

    public void SwitchPause()
    {
        // Pause is toggled by reading the canvas's enabled state, not the game's paused flag.
        if (pauseMenuCanvas.enabled == true)
        {
            MixerForLowPass.SetFloat("LowPassFilter", 22000);
            pauseMenuCanvas.enabled = false;
            pauseDark.GetComponent<Image>().enabled = false;
            controlsGamepad.SetActive(false);
            controlsKeyboard.SetActive(false);
        }
        else
        {
            // Both control panels are activated, so RefreshControlLayouts must be forced; without
            // the bypass its check could leave both panels on.
            MixerForLowPass.SetFloat("LowPassFilter", 3000);
            pauseMenuCanvas.enabled = true;
            pauseDark.GetComponent<Image>().enabled = true;
            controlsGamepad.SetActive (true);
            controlsKeyboard.SetActive(true);
            RefreshControlLayouts(true);
        }
    }

    /// <summary>
    /// Starts a fade to 0.6 alpha over time seconds of unscaled time and removes player control.
    /// With freezeTime it slows timeScale to 0.00001, and the fade still finishes because it uses
    /// unscaled time.
    /// </summary>
    public void ShowBlackScreen(float time = 3, bool freezeTime = false)
    {
        showBlackScreen = true;
        actTimeBlackScreen = 0;
        PlayerController.instance.canControl = false;
        timeBlackScreen = time;
        if (freezeTime)
            UnityEngine.Time.timeScale = 0.00001f;
    }
    /// <summary>
    /// Fades back to clear and restores control. timeScale returns to 1 only when unFreezeTime is
    /// true, so a frozen show needs a matching hide that passes it.
    /// </summary>
    public void HideBlackScreen(float time = 3, bool unFreezeTime = false)
    {
        showBlackScreen = false;
        actTimeBlackScreen = 0;
        PlayerController.instance.canControl = true;
        timeBlackScreen = time;
        if (unFreezeTime)
            UnityEngine.Time.timeScale = 1;
    }
}

/// <summary>
/// Serializable so its Text and glossary key can be set in the inspector; BasicApply fills the text
/// and font from the glossary entry for that key.
/// </summary>
[System.Serializable]
public class LocaUIText
{
    public Text text;
    public string Key;  

    public void BasicApply()
    {
        Glossary.GetWithFont(Key, text, Glossary.GlossaryEntry.Any);
    }
}
