using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SettingScreen : MonoBehaviour
{
    public enum SettingType { Bar, SwitchEnabled, SwitchText, Link, Fill, Input }

    [Header("Parameters")]
    public float offsetAllOptionsHeight = 20;
    public float offsetOptionsHeight = 20;
    float timeBetweenInput = 0.2f;
    bool active;
    public bool Active {
        get { return active; }
        set {
            if( value == true) {
                needToResetInput = true;
            }
            active = value; }
    }
    public bool CanExit = true;
    [HideInInspector]
    public bool inGameMode = true;
    bool inputNeededLock;
    SettingElement inputNeededElement;

    [Header("References")]
    public GameObject prefabOptions;
    public GameObject prefabPanel;
    public GameObject optionsMainParent;
    public GameObject optionsBaton;
    public Sprite optionsChecked;
    public Sprite optionsUnchecked;
    public AudioMixer MixerForLowPass;
    public SettingPanel[] settingPanels;
    public SettingElement[] settingElements;
    public List<SettingElement> settingElementsUpdatable = new List<SettingElement>();
    public Color selectColor;
    public AnimationCurve bumpCurve;
    public AnimationCurve highlightCurve;
    public List<InputSprite> inputSprites = new List<InputSprite>();

    float actTimeBetweenInput = 0;
    int actPanel;
    int actOption;
    int oldOption;
    int mainPanelOptionSave;
    bool needToResetInput = true;

    [HideInInspector]
    public bool simulatePress;
    [HideInInspector]
    public GameObject currentCamera;

    bool firstLoad = true;

    private float timePlaySwitchSound = 0.3f;
    private float actTimePlaySwitchSound = 0;

    public Vector2[] screenResolutions;

    public static SettingScreen Instance;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (Application.loadedLevelName.Contains("Menu"))
        {
            inGameMode = false;
        }



        if (!inGameMode)
        {
            currentCamera = GameObject.Find("MainMenuCam");
        }
        else
        {
            currentCamera = AnarCam.instance.gameObject;
        }
            int optionCount = 0;
        for ( int i = 0; i < settingPanels.Length; i++)
        {
            CreatePanel( i);
            optionCount++;
        }
        SwitchPanel( 0);

        if (!inGameMode)
        {
            Glossary.GetWithFont("Menu_Options", this.transform.FindChild("ScreenName").GetComponent<TextMesh>());
        }else
        {
            Destroy(GameObject.Find("ScreenName"));
            this.gameObject.SetActive(false);
        }



    }

    public void CreatePanel(int idPanel = 0)
    {
        GameObject panel = Instantiate(prefabPanel) as GameObject;
        panel.transform.SetParent(optionsMainParent.transform);
        panel.transform.localPosition = Vector3.zero;
        panel.transform.localRotation = Quaternion.identity;
        panel.transform.localScale = Vector3.one;
        settingPanels[idPanel].panelTransform = panel.transform;

        List<SettingElement> listSettingElements = new List<SettingElement>();
        int settingCount = 0;

        bool computerInput = false;
#if !UNITY_XBOXONE
        computerInput = true;
#endif

        RectTransform listTransform = settingPanels[idPanel].panelTransform.FindChild("Content").GetComponent<RectTransform>();
        float fitHeight = (settingPanels[idPanel].settingElements.Length-1) * 0.451f;
        listTransform.sizeDelta = new Vector2(listTransform.sizeDelta.x, fitHeight);
        offsetAllOptionsHeight = 0.0f;

        foreach (SettingElement settingElement in settingPanels[idPanel].settingElements)
        {
            if ( (settingElement.hideInPause && inGameMode) ||
                (settingElement.showType == SettingElement.SettingShowType.OnlyPC && !computerInput) ||
                (settingElement.showType == SettingElement.SettingShowType.OnlyConsole && computerInput) ||
                (settingElement.showType == SettingElement.SettingShowType.Hidden))
            {
                continue;
            }


            GameObject settingElementPrefab = (GameObject)Instantiate(prefabOptions, Vector3.zero, Quaternion.identity);
            settingElementPrefab.transform.SetParent(listTransform, false);
            settingElementPrefab.GetComponent<RectTransform>().localPosition = new Vector3(0.0f, -offsetOptionsHeight / 2 + offsetOptionsHeight * -settingCount, 0.0f);
            settingElementPrefab.transform.localRotation = Quaternion.identity;
            settingElementPrefab.transform.localScale = Vector3.one;

            if (settingElement.icon)
            {
                settingElementPrefab.transform.FindChild("Icon").GetComponent<Image>().sprite = settingElement.icon;
            }
            else
            {
                Destroy(settingElementPrefab.transform.FindChild("Icon").gameObject);
            }

            settingElement.settingScreen = this;
            settingElement.elementTransform = settingElementPrefab.transform;
            settingElement.basePosition = settingElementPrefab.transform.position;
            settingElement.imageBack = settingElementPrefab.transform.FindChild("Back").GetComponent<Image>();
            settingElement.titleText = settingElementPrefab.transform.FindChild("Title").GetComponent<Text>();
            settingElement.titleText.text = settingElement.keyText;
            Glossary.GetWithFont(settingElement.keyText, settingElement.titleText);
            if (settingElement.titleText.text == "textnotfound")
            {
                settingElement.titleText.text = settingElement.keyText;
            }

            if (settingElement.type == SettingScreen.SettingType.SwitchEnabled)
            {
                settingElement.imageCheck = settingElementPrefab.transform.FindChild("Switch").GetComponent<Image>();
            }
            else
            {
                Destroy(settingElementPrefab.transform.FindChild("Switch").gameObject);
            }

            if ( settingElement.keyId == "Resolution")
            {
                Resolution maxScreenConstraint = Screen.resolutions[Screen.resolutions.Length -1];
                List<Vector2> res = new List<Vector2>();
                for(int i = 1; i < screenResolutions.Length; i++)
                {
                    if (screenResolutions[i].x <= maxScreenConstraint.width && screenResolutions[i].y <= maxScreenConstraint.height )
                    {
                        res.Add(new Vector2(screenResolutions[i].x, screenResolutions[i].y));
                    }
                }


                bool hasLoaded = false;


                if ( !hasLoaded )
                {
                    screenResolutions = res.ToArray();
                }
                else
                {
                    res = screenResolutions.ToList();
                }

                List<string> resStrings = new List<string>();

                foreach (Vector2 resolution in res)
                {
                    resStrings.Add(resolution.x.ToString() + " x "+ resolution.y);
                }

                settingElement.switches = resStrings.ToArray();
            }




            settingElement.switchText = settingElementPrefab.transform.FindChild("SwitchText").GetComponent<Text>();
            settingElement.switchText.GetComponent<SettingScreenOptionSwitch>().settingScreen = this;
            if (settingElement.type != SettingScreen.SettingType.SwitchText && settingElement.type != SettingScreen.SettingType.Input)
            {
                Destroy(settingElement.switchText.gameObject);
            }

            if (settingElement.type == SettingScreen.SettingType.Bar)
            {
                float bounds = (1.0f);
                float spacing = (0.300f);
                for (int i = 0; i < 10; i++)
                {
                    GameObject baton = (GameObject)Instantiate(optionsBaton, Vector3.zero, Quaternion.identity);
                    baton.transform.SetParent(settingElementPrefab.transform, false);
                    baton.transform.localPosition = Vector3.zero + Vector3.right * spacing * i + Vector3.right * bounds;
                    baton.transform.localRotation = Quaternion.identity;
                    baton.transform.localScale = Vector3.one * 0.00125f;
                    baton.GetComponent<SettingScreenOption>().settingScreen = this;
                    baton.GetComponent<SettingScreenOption>().barValue = i;
                    settingElement.batons.Add(baton.GetComponent<Image>());
                }
            }

            if (settingElement.type == SettingScreen.SettingType.Fill)
            {
                settingElement.imageFill = settingElementPrefab.transform.FindChild("GaugeFill").GetComponent<Image>();
                settingElementsUpdatable.Add(settingElement);
            }
            else
            {
                Destroy(settingElementPrefab.transform.FindChild("GaugeBack").gameObject);
                Destroy(settingElementPrefab.transform.FindChild("GaugeFill").gameObject);
            }

            settingElement.LoadSettings();

            settingCount++;
            SettingScreenOption settingOption = settingElementPrefab.GetComponent<SettingScreenOption>();
            settingOption.settingScreen = this;
            settingOption.optionId = settingCount - 1;
            listSettingElements.Add(settingElement);
        }

        settingPanels[idPanel].settingElements = listSettingElements.ToArray();
        panel.GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 1.0f;


    }

    void Update()
    {

        actTimePlaySwitchSound += Time.unscaledDeltaTime;
        if ( Active)
        {
            actTimeBetweenInput += Time.unscaledDeltaTime;

            if (!inputNeededLock)
            {

                if ((actTimeBetweenInput > timeBetweenInput) && Input.GetAxis("Vertical Left Joystick") != 0)
                {
                    actTimeBetweenInput = 0;
                    if (Input.GetAxis("Vertical Left Joystick") < 0)
                    {
                        actOption++;
                    }
                    else if (Input.GetAxis("Vertical Left Joystick") > 0)
                    {
                        actOption--;
                    }

                    actOption = Mathf.Clamp(actOption, 0, settingPanels[actPanel].settingElements.Length - 1);

                    if (actOption != oldOption)
                    {
                        SwitchOption(actOption, true);
                    }

                    float scrollerNormalized = 1 - ((float)actOption / settingPanels[actPanel].settingElements.Length);

                    if( scrollerNormalized <= (1.0f/8.0f))
                    {
                        scrollerNormalized = 0.0f;
                    }
                    settingPanels[actPanel].panelTransform.transform.FindChild("Scroller").GetComponent<ScrollRect>().verticalNormalizedPosition = scrollerNormalized;
                }

                if ((actTimeBetweenInput > timeBetweenInput) && Input.GetAxis("Horizontal Left Joystick") != 0)
                {
                    actTimeBetweenInput = 0;

                    if (settingPanels[actPanel].settingElements[actOption].type == SettingType.Bar)
                    {
                        if (Input.GetAxis("Horizontal Left Joystick") < 0)
                        {
                            settingPanels[actPanel].settingElements[actOption].barValue--;
                        }
                        else  if (Input.GetAxis("Horizontal Left Joystick") > 0 )
                        {
                            settingPanels[actPanel].settingElements[actOption].barValue++;
                        }

                        settingPanels[actPanel].settingElements[actOption].barValue = Mathf.Clamp(settingPanels[actPanel].settingElements[actOption].barValue, -1, 9);

                        if (settingPanels[actPanel].settingElements[actOption].barValue >= 0)
                        {
                            StartCoroutine(Bump(settingPanels[actPanel].settingElements[actOption].batons[settingPanels[actPanel].settingElements[actOption].barValue].gameObject, Vector3.one * 0.00125f));
                        }
                        Sound.Manager.PickupProp.Play();
                        settingPanels[actPanel].settingElements[actOption].RefreshSetting();

                    }
                    else if (settingPanels[actPanel].settingElements[actOption].type == SettingType.SwitchText)
                    {
                        if (Input.GetAxis("Horizontal Left Joystick") < 0)
                        {
                            settingPanels[actPanel].settingElements[actOption].switchTextValue--;
                        }else if(Input.GetAxis("Horizontal Left Joystick") > 0)
                        {
                            settingPanels[actPanel].settingElements[actOption].switchTextValue++;
                        }

                        settingPanels[actPanel].settingElements[actOption].switchTextValue = Mathf.Clamp(settingPanels[actPanel].settingElements[actOption].switchTextValue, 0, settingPanels[actPanel].settingElements[actOption].switches.Length -1);

                        if (settingPanels[actPanel].settingElements[actOption].switchTextValue >= 0)
                        {
                            StartCoroutine(Bump(settingPanels[actPanel].settingElements[actOption].switchText.gameObject, Vector3.one * (0.0033f)));
                        }
                        Sound.Manager.PickupProp.Play();
                        settingPanels[actPanel].settingElements[actOption].RefreshSetting();
                    }

                }

                if ( Input.GetButtonDown("Attack") || simulatePress)
                {
                    if( !needToResetInput)
                    {

                            if (settingPanels[actPanel].settingElements[actOption].type == SettingType.Bar)
                            {
                                if (settingPanels[actPanel].settingElements[actOption].barValue >= 9)
                                {
                                    settingPanels[actPanel].settingElements[actOption].barValue = -1;
                                }
                                else
                                {
                                    settingPanels[actPanel].settingElements[actOption].barValue = 9;
                                }


                                if ( settingPanels[actPanel].settingElements[actOption].barValue >= 0 )
                                {
                                    StartCoroutine(Bump(settingPanels[actPanel].settingElements[actOption].batons[settingPanels[actPanel].settingElements[actOption].barValue].gameObject, Vector3.one * 0.00125f));
                                }
                                Sound.Manager.PickupProp.Play();
                                settingPanels[actPanel].settingElements[actOption].RefreshSetting();
                            }
                            else if (settingPanels[actPanel].settingElements[actOption].type == SettingType.SwitchEnabled)
                            {
                                settingPanels[actPanel].settingElements[actOption].switchEnabledValue = !settingPanels[actPanel].settingElements[actOption].switchEnabledValue;
                                settingPanels[actPanel].settingElements[actOption].RefreshSetting();
                            StartCoroutine(Bump(settingPanels[actPanel].settingElements[actOption].imageCheck.gameObject, Vector3.one));
                                Sound.Manager.PickupProp.Play();
                            }
                            else if (settingPanels[actPanel].settingElements[actOption].type == SettingType.SwitchText)
                            {
                                settingPanels[actPanel].settingElements[actOption].switchTextValue++;
                                if (settingPanels[actPanel].settingElements[actOption].switchTextValue >= settingPanels[actPanel].settingElements[actOption].switches.Length)
                                {
                                    settingPanels[actPanel].settingElements[actOption].switchTextValue = 0;
                                }

                                settingPanels[actPanel].settingElements[actOption].switchTextValue = Mathf.Clamp(settingPanels[actPanel].settingElements[actOption].switchTextValue, 0, settingPanels[actPanel].settingElements[actOption].switches.Length - 1);

                                if (settingPanels[actPanel].settingElements[actOption].switchTextValue >= 0)
                                {
                                    StartCoroutine(Bump(settingPanels[actPanel].settingElements[actOption].switchText.gameObject, Vector3.one * (0.0033f)));
                                }
                                Sound.Manager.PickupProp.Play();
                                settingPanels[actPanel].settingElements[actOption].RefreshSetting();
                            }
                            else if (settingPanels[actPanel].settingElements[actOption].type == SettingType.Link)
                            {
                                SwitchPanel(settingPanels[actPanel].settingElements[actOption].SubMenuLink);
                            }
                            else if (settingPanels[actPanel].settingElements[actOption].type == SettingType.Input)
                            {
                                Sound.Manager.PickupProp.Play();

                                Glossary.GetWithFont("Menu_Input_Key_Needed", settingPanels[actPanel].settingElements[actOption].switchText);
                                if (settingPanels[actPanel].settingElements[actOption].switchText.text == "textnotfound")
                                {
                                    settingPanels[actPanel].settingElements[actOption].switchText.text = "Press a key";
                                }

                                inputNeededElement = settingPanels[actPanel].settingElements[actOption];
                                inputNeededElement.switchText.color = Color.white;
                                inputNeededLock = true;
                            }
                    }
                }

                if ((Input.GetButton("Attack") || simulatePress) && !needToResetInput)
                {
                        if (settingPanels[actPanel].settingElements[actOption].type == SettingType.Fill)
                        {
                            settingPanels[actPanel].settingElements[actOption].actFill += Time.unscaledDeltaTime;
                            float fillNormalized = Mathf.Clamp01(settingPanels[actPanel].settingElements[actOption].actFill / settingPanels[actPanel].settingElements[actOption].Fill);
                            settingPanels[actPanel].settingElements[actOption].imageFill.fillAmount = fillNormalized;
                            settingPanels[actPanel].settingElements[actOption].imageFill.color = Color.Lerp(Color.white, selectColor, fillNormalized + 0.5f);

                            if (fillNormalized >= 1.0f)
                            {
                                needToResetInput = true;
                                Debug.Log("Destroy EVERYTHING!!!");
                                SaveLoad.ResetEverything();
                                MainMenu.MenuComeBackScreen = MainMenu.MenuScreen.IntroTitle;
                                FadeTransitionScript.ToUse.PlayTransition("MenuFinal", false);
                                settingPanels[actPanel].settingElements[actOption].actFill = 0.0f;
                            }

                            if (fillNormalized < 0.1f)
                            {
                                settingPanels[actPanel].settingElements[actOption].actFill = settingPanels[actPanel].settingElements[actOption].Fill / 10.0f;
                            }
                        }
                }
                else
                {
                    foreach(SettingElement settingElement in settingElementsUpdatable)
                    {
                        if ( settingElement.actFill > 0)
                        {
                            settingElement.actFill -= Time.unscaledDeltaTime;
                            float fillNormalized = Mathf.Clamp01(settingElement.actFill / settingElement.Fill);
                            settingElement.imageFill.color = Color.Lerp(Color.white, selectColor, fillNormalized + 0.5f);
                            settingElement.imageFill.fillAmount = fillNormalized;
                        }

                    }
                }

                if ( !Input.GetButton("Attack") )
                {
                    needToResetInput = false;
                }
            }

            if (!inputNeededLock)
            {


                if (Input.GetButtonDown("Cancel") || (Input.GetMouseButtonDown(1) ) )
                {
                    if (actPanel != 0)
                    {
                        SwitchPanel(0);
                    }
                    else
                    {
                        if (inGameMode)
                        {
                            ManagerGame.instance.SwitchSettings();
                            MixerForLowPass.SetFloat("LowPassFilter", 3000);
                            AudioListener.volume = 0.2f;
                        }
                    }
                }
            }

            if (simulatePress && settingPanels[actPanel].settingElements[actOption].type != SettingType.Fill)
            {
                needToResetInput = true;
            }
            simulatePress = false;
        }
    }

    private void OnGUI()
    {
        if ( inputNeededLock)
        {
            if ( Input.anyKey)
            {
                Event e = Event.current;

                if ( e != null)
                {
                    if ( e.isKey || e.isMouse || e.shift)
                    {
                        if (e.isMouse)
                        {
                            inputNeededElement.keyCode = (KeyCode)Enum.Parse(typeof(KeyCode), "Mouse" + Event.current.button, true);
                        }else if(e.shift)
                        {
                            if(Input.GetKey(KeyCode.LeftShift) )
                            {
                                inputNeededElement.keyCode = KeyCode.LeftShift;
                            }else
                            {
                                inputNeededElement.keyCode = KeyCode.RightShift;
                            }
                        }
                        else
                        {
                            inputNeededElement.keyCode = e.keyCode;
                        }

                       

                        inputNeededElement.SaveSettings();
                        inputNeededElement.RefreshSetting();
                        Sound.Manager.PickupProp.Play();

                        inputNeededElement.switchText.color = selectColor;

                        inputNeededElement = null;
                        inputNeededLock = false;

                        foreach( InputSprite inSprite in inputSprites)
                        {
                            if ( inSprite != null)
                            {
                                inSprite.RefreshInput();
                            }
                        }


                    }
                }
            }
        }
    }

    public void UpdateTextNames()
    {
        
    }

    void SwitchPanel(int newPanel)
    {
        if (actPanel == 0)
        {
            mainPanelOptionSave = actOption;
        }

        actPanel = newPanel;

        int panelCount = 0;
        foreach( SettingPanel settingPanel in settingPanels )
        {
            if ( actPanel == panelCount )
            {
                settingPanel.panelTransform.gameObject.SetActive(true);
            }
            else
            {
                settingPanel.panelTransform.gameObject.SetActive(false);
            }
            panelCount++;
        }

        if (actPanel == 0)
        {
            CanExit = true;
            SwitchOption(mainPanelOptionSave, true);
        }
        else
        {
            CanExit = false;
            SwitchOption(0, true);
        }
        needToResetInput = true;
    }

    public void SwitchOption(int newOption, bool byPassSameCheck = false)
    {
        if ( actOption == newOption && !byPassSameCheck)
        {
            return;
        }

        actOption = newOption;

        int optionCount = 0;
        foreach( SettingElement optionElement in settingPanels[actPanel].settingElements)
        {
            if (actOption == optionCount)
            {
                optionElement.titleText.color = selectColor;
                if (optionElement.imageCheck)
                {
                    optionElement.imageCheck.color = selectColor;
                }
                if (optionElement.batons.Count > 0)
                {
                    foreach( Image image in optionElement.batons)
                    {
                        image.color = new Color(selectColor.r, selectColor.g, selectColor.b, image.color.a);
                    }
                }
                if (optionElement.switchText)
                {
                    optionElement.switchText.color = new Color(selectColor.r, selectColor.g, selectColor.b, optionElement.switchText.color.a);
                }
                if (inGameMode)
                {
                    if (optionElement.keyId == "Settings_MusicVol" || optionElement.keyId == "Settings_GameVol" )
                    {
                        MixerForLowPass.SetFloat("LowPassFilter", 22000);
                        AudioListener.volume = 1;

                    }
                    else
                    {
                        MixerForLowPass.SetFloat("LowPassFilter", 3000);
                        AudioListener.volume = 0.2f;
                    }
                }

                optionElement.imageBack.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);
            }
            else
            {
                optionElement.titleText.color = Color.white;
                if (optionElement.imageCheck)
                {
                    optionElement.imageCheck.color = Color.white;
                }
                if (optionElement.batons.Count > 0)
                {
                    foreach (Image image in optionElement.batons)
                    {
                        image.color = new Color(Color.white.r, Color.white.g, Color.white.b, image.color.a);
                    }
                }
                if (optionElement.switchText)
                {
                    optionElement.switchText.color = new Color(Color.white.r, Color.white.g, Color.white.b, optionElement.switchText.color.a);
                }
                optionElement.imageBack.color = new Color(0.0f, 0.0f, 0.0f, 0.2f);
            }

            if (optionElement.highlighted == true && !inGameMode)
            {
                StartCoroutine(Downlight(optionCount));
            }

            optionCount++;
        }

        oldOption = actOption;

        if (!firstLoad)
        {
            if ( actTimePlaySwitchSound > timePlaySwitchSound)
            {
                actTimePlaySwitchSound = 0;
                Sound.Manager.Menu_Switch3.Play(UnityEngine.Random.Range(0.9f, 1.1f), 0.5f);
            }
        }else
        {
            firstLoad = false;
        }
    }

    public void SwitchTextPrevious()
    {
        settingPanels[actPanel].settingElements[actOption].switchTextValue--;

        if (settingPanels[actPanel].settingElements[actOption].switchTextValue < 0)
        {
            settingPanels[actPanel].settingElements[actOption].switchTextValue = 0;
        }

        settingPanels[actPanel].settingElements[actOption].RefreshSetting();

        StartCoroutine(Bump(settingPanels[actPanel].settingElements[actOption].switchText.gameObject, Vector3.one * 0.0033f));
    }

    IEnumerator Bump( GameObject objectToBump, Vector3 baseScale)
    {

        float actTimeAnim = 0;
        float timeAnim = 0.25f;
        while (actTimeAnim < timeAnim)
        {
            actTimeAnim += Time.unscaledDeltaTime;
            objectToBump.transform.localScale = baseScale * bumpCurve.Evaluate(actTimeAnim / timeAnim);
            yield return null;
        }
    }

    IEnumerator Highlight(int idOption)
    {
        Transform optionTransform = settingPanels[actPanel].settingElements[actOption].elementTransform;
        Vector3 basePosition = optionTransform.position;
        Vector3 endPosition = settingPanels[actPanel].settingElements[actOption].basePosition + (optionTransform.forward * -0.15f);


        float actTimeAnim = 0;
        float timeAnim = 0.2f;

        while (actTimeAnim < timeAnim)
        {
            actTimeAnim += Time.unscaledDeltaTime;
            optionTransform.position = Vector3.LerpUnclamped(basePosition, endPosition, highlightCurve.Evaluate(actTimeAnim / timeAnim));
            yield return null;
        }
        settingPanels[actPanel].settingElements[actOption].highlighted = true;

    }

    IEnumerator Downlight(int idOption)
    {
        Transform optionTransform = settingPanels[actPanel].settingElements[idOption].elementTransform;
        Vector3 basePosition = optionTransform.position;
        Vector3 endPosition = settingPanels[actPanel].settingElements[idOption].basePosition;

        float actTimeAnim = 0;
        float timeAnim = 0.2f;

        while (actTimeAnim < timeAnim)
        {
            actTimeAnim += Time.unscaledDeltaTime;
            optionTransform.position = Vector3.LerpUnclamped(basePosition, endPosition, actTimeAnim / timeAnim);
            yield return null;
        }
        settingPanels[actPanel].settingElements[actOption].highlighted = false;
    }

    public void SetBar( int value)
    {
        settingPanels[actPanel].settingElements[actOption].barValue = value;
        settingPanels[actPanel].settingElements[actOption].RefreshSetting();
    }

}

[Serializable]
public class SettingPanel
{
    public string panelName = string.Empty;
    public SettingElement[] settingElements;
    [HideInInspector]
    public Transform panelTransform;
}
