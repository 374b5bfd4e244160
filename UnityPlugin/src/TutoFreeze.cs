/*
 * Shows a step-by-step tutorial overlay once enough rioters are active. Start hides the canvas,
 * saves each text's content and leaves only step 0 visible. Update waits for the rioter count,
 * frenzy if it is required and an unset save key; then Activate translates the texts, blurs the
 * camera and writes the save key. While active, the overlay animates in with unscaled time and
 * advances on a click or button press. NextStep shows the following step and adjusts
 * BoulonTech.FakeRioterBonus, and after the last step Hide removes the overlay and destroys this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

//-- affiche un UI de tuto lors du premier freeze.
public class TutoFreeze : MonoBehaviour {

    public bool activateFrenzy = false;
    public int activateNbRioters = 9;

    /// <summary>
    /// Once Activate writes 1 under this key, the tutorial does not show again while checkSave is
    /// true.
    /// </summary>
    public string tutoSaveName = "tuto_riot_bar";
    public bool activated = false;

    private Canvas canvas;
    private float timeTutoFreeze = 1f;
    private float timeTutoFreezeAnim = 0.7f;
    private float actTimeTutoFreeze;
    private float actTimeTutoFreezeAnim;
    public AnimationCurve animCurveFreeze;

    public GameObject[] tutoStepsObjects;
    public int tutoStep = 0;

    public bool ForceGaugeDisplay;

    public bool checkSave = true;

    private UnityEngine.UI.Text[] texts;
    private string[] originaltexts;
    private float highlight;
    public Gradient highlightColor;
    private float highlightIntensity;

    public Text[] Texts_ToTranslate;
    public string[] AssociatedKeys;

    public Color XColor;
    public Color BColor;

    private ControllerInterface.ControllerType myCI;
    public Image[] ContinueButtons;
    public Sprite Spr_ButtonValid;
    public Sprite Spr_MouseClick;

    private void Start () {
        canvas = GetComponent<Canvas>();
        canvas.enabled = false;

        //-- remet tout a zero, au cas ou
        for (int i = 0; i < tutoStepsObjects.Length; i++)
        {
            // Activating every step first lets GetComponentsInChildren, which skips inactive
            // objects by default, collect the texts of all steps.
            tutoStepsObjects[i].SetActive(true);
        }
        
        texts = GetComponentsInChildren<UnityEngine.UI.Text>();
        originaltexts = new string[texts.Length];
        for (int i = 0; i < texts.Length; i++)
        {
            originaltexts[i] = texts[i].text;
        }

        //-- on affiche que le premier
        for (int i = 0; i < tutoStepsObjects.Length; i++)
        {
            tutoStepsObjects[i].SetActive(i == 0 ? true : false);
        }

    }

    private void Update()
    {
        if (myCI != ControllerInterface.Instance.controllerType)
        {
            myCI = ControllerInterface.Instance.controllerType;
            if (Spr_ButtonValid != null && Spr_MouseClick != null)
            {
                for (int i = 0; i < ContinueButtons.Length; i++)
                {
                    // Sprites are swapped only when the controller type changes, not every frame.
                    ContinueButtons[i].sprite = myCI == ControllerInterface.ControllerType.GamePad ? Spr_ButtonValid : Spr_MouseClick;
                }
            }
        }

        if (!activated && PlayerController.nbActiveRioters >= activateNbRioters)
        {
            if (!activateFrenzy || activateFrenzy && PlayerController.instance.frenzyAvailable)
            {
                // With checkSave off, the save key is ignored.
                if ((checkSave && SaveLoad.GetInt(tutoSaveName, 0) == 0) || !checkSave)
                {
                    Activate();
                }
            }
        }

		if (activated)
        {
            // Unscaled time keeps the overlay running even when Time.timeScale is 0.
            highlight = (highlight + Time.unscaledDeltaTime * 1.6f * Mathf.Max(0.5f, highlightIntensity)) % 1f;
            // Intensity starts at 2 on each step and decays by 0.4 per second, and the highlight
            // phase advances faster while it is high.
            highlightIntensity = Mathf.Max(0, highlightIntensity - Time.unscaledDeltaTime * 0.4f);
            Color highlightcol = new Color32(209, 28, 27, 255);
            string highlighthex = ColorToHex(highlightcol);

            for (int i = 0; i < texts.Length; i++)
            {
                // Works from the saved originals each frame, so the [highlight] markers are still
                // there to be replaced again.
                string finaltext = originaltexts[i].Replace("[highlight]", "<color=" + highlighthex + ">");
                finaltext = finaltext.Replace("[/highlight]", "</color>");
                // Assigns only on change so unchanged UI text is not rebuilt.
                if (texts[i].text != finaltext)
                {
                    texts[i].text = finaltext;
                }
            }

            if (ForceGaugeDisplay)
            {
                BoulonTech.Instance.Visibility = 3;
            }

            if (actTimeTutoFreezeAnim < timeTutoFreezeAnim)
            {
                actTimeTutoFreezeAnim += Time.unscaledDeltaTime;

                // The panel pops in over 0.7 s, scaled by the curve evaluated from 0 to 1 of
                // elapsed time.
                float val = animCurveFreeze.Evaluate(actTimeTutoFreezeAnim / timeTutoFreezeAnim);
                transform.GetChild(0).transform.localScale = new Vector3(val, val, val);
            }

            actTimeTutoFreeze += Time.unscaledDeltaTime;

            //on attend un peu avant une interaction a cause des doubles-clics de freeze + unfreeze
            if (actTimeTutoFreeze > timeTutoFreeze)
            {
                // Step 4 with frenzy advances on a fresh dash or fire press; every other step
                // advances on a fresh attack press on gamepad or a left click on keyboard.
                if (tutoStep == 4 && activateFrenzy)
                {
					if (PlayerController.instance.Key_Dash && !PlayerController.instance.Prev_Dash ||
                        PlayerController.instance.Key_Fire && !PlayerController.instance.Prev_Fire )
					{
						NextStep();
					}
                }
                else
                {
					if (PlayerController.instance.Key_Attack && !PlayerController.instance.Prev_Attack &&
                        ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.GamePad ||
                        ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.Keyboard && Input.GetMouseButtonDown(0))
                    {
						NextStep();
					}
                }
            }
        }
    }

	private void NextStep()
	{
        highlightIntensity = 2;
        actTimeTutoFreezeAnim = 0;
        transform.GetChild(0).transform.localScale = new Vector3(0, 0, 0);
        tutoStepsObjects[tutoStep].SetActive(false);
		tutoStep++;
		if (tutoStep >= tutoStepsObjects.Length)
        {
            Hide();
        }
        else
        {
            tutoStepsObjects[tutoStep].SetActive(true);
            // The fake rioter bonus is -4 on activation, then 10, 0 and -9 at steps 1 to 3, and
            // Hide resets it to 0.
            if (activateNbRioters > 0)
            {
                if (tutoStep == 1)
                {
                    BoulonTech.FakeRioterBonus = 10;
                }
                else if (tutoStep == 2)
                {
                    BoulonTech.FakeRioterBonus = 0;
                }
                else if (tutoStep == 3)
                {
                    BoulonTech.FakeRioterBonus = -9;
                }
            }
        }
	}

	private void Activate()
	{
        for (int i = 0; i < Texts_ToTranslate.Length; i++)
        {
            // AssociatedKeys is read at the same index, so it needs at least as many entries as
            // Texts_ToTranslate.
            Glossary.GetWithFont(AssociatedKeys[i], Texts_ToTranslate[i]);
            if (ControllerInterface.Instance.controllerType == ControllerInterface.ControllerType.GamePad)
            {
                // [X] and [B] become coloured button letters on gamepad, or the names of the bound
                // dash and stomp keys otherwise.
                Texts_ToTranslate[i].text = Texts_ToTranslate[i].text.Replace("[X]", "<color=" + ColorToHex(XColor) + ">X</color>");
                Texts_ToTranslate[i].text = Texts_ToTranslate[i].text.Replace("[B]", "<color=" + ColorToHex(BColor) + ">B</color>");
            }
            else
            {
                Texts_ToTranslate[i].text = Texts_ToTranslate[i].text.Replace("[X]", "<color=" + ColorToHex(XColor) + ">" + ControllerInterface.Instance.GI_GetKeyCode("Input_Dash").ToString() + "</color>");
                Texts_ToTranslate[i].text = Texts_ToTranslate[i].text.Replace("[B]", "<color=" + ColorToHex(BColor) + ">" + ControllerInterface.Instance.GI_GetKeyCode("Input_Stomp").ToString() + "</color>");
            }
        }
        for (int i = 0; i < texts.Length; i++)
        {
            // Takes a new snapshot of the translated texts so the highlight replacement in Update
            // starts from them rather than from the untranslated originals.
            originaltexts[i] = texts[i].text;
        }
        AnarCam.instance.gameObject.GetComponent<Blur>().enabled = true;
        activated = true;
        highlightIntensity = 2;
        actTimeTutoFreeze = 0;
		actTimeTutoFreezeAnim = 0;
		canvas.enabled = true;
        transform.GetChild(0).transform.localScale = new Vector3(0, 0, 0);
        GUIManager.instance.ShowBlackScreen(1f, true);

        if (activateNbRioters > 0 && tutoStep == 0)
        {
            BoulonTech.FakeRioterBonus = -4;
        }

        // The key is written on activation, so the tutorial counts as seen even if it is not
        // finished.
        SaveLoad.SetInt(tutoSaveName, 1);
    }

    private void Hide()
	{
        AnarCam.instance.gameObject.GetComponent<Blur>().enabled = false;
        activated = false;
		canvas.enabled = false;
        BoulonTech.FakeRioterBonus = 0;
        GUIManager.instance.HideBlackScreen(0.5f, true);

        if (activateFrenzy)
        {
            // This runs in the same frame as the last NextStep, so the press that closed a frenzy
            // tutorial also dashes or stomps and drains frenzy by its maximum.
            if (PlayerController.instance.Key_Dash && !PlayerController.instance.Prev_Dash)
            {
                PlayerController.instance.Dash(BoulonTech.Instance.skill_ThunderDash.Unlocked);
                PlayerController.instance.ChangeFrenzy(-PlayerController.instance.frenzyMax);
            }
            else if (PlayerController.instance.Key_Fire && !PlayerController.instance.Prev_Fire)
            {
                PlayerController.instance.Stomp(false);
                PlayerController.instance.ChangeFrenzy(-PlayerController.instance.frenzyMax);
            }
        }

         // Destroying the object means the tutorial can run only once per scene load.
         Destroy(gameObject);
    }

    private string ColorToHex(Color32 color)
    {
        // Converts each channel to two uppercase hex digits; a Color argument is converted to
        // Color32 first, so 209, 28, 27 gives #D11C1B.
        string hex = "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }

    private Color HexToColor(string hex)
    {
        // Expects six hex digits without a leading #; D11C1B gives 209, 28, 27 with full alpha.
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }
}
