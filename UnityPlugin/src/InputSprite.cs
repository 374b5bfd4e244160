using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen key prompt that shows the key currently bound to inputName.
/// </summary>
public class InputSprite : MonoBehaviour {
    /// <summary>
    /// name of the input we want
    /// </summary>
    public string inputName = string.Empty;
    /// <summary>
    /// this sprite is displayed if nothing except if there is a InputSpriteLink with this Input which override this sprite
    /// </summary>
    public Sprite defaultSprite;
    /// <summary>
    /// Sprite when we write something on multi character
    /// </summary>
    public Sprite largeSprite;
    /// <summary>
    /// different sprite we may assign to an input
    /// </summary>
    public InputSpriteLink[] specialSpritesLink;
    /// <summary>
    /// current input
    /// </summary>
    [HideInInspector]
    public KeyCode inputKeyCode;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// this text contain the key name that we'll set for english keyboard
    /// </summary>
    public Text keyText;
    /// <summary>
    /// this text contain the action that this input make in the game like 'jump'
    /// </summary>
    public Text inputText;
    /// <summary>
    /// using canvas then need to refresh position but not last
    /// </summary>
    public bool orderTop;
    /// <summary>
    /// when set, the input is refreshed on the next update
    /// </summary>
    internal bool lateUpdate = true;
    /// <summary>
    /// Registration with the settings screen is retried each frame until its instance exists, then
    /// done once.
    /// </summary>
    private bool AddedToScreenSettings;

	// Use this for initialization
	void Start () {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        if (!keyText) {
            keyText = GetComponentInChildren<Text>();
        }
        if (inputText) {
            Glossary.GetWithFont("Menu_" + inputName, inputText, Glossary.GlossaryEntry.Any);
        }
        if (orderTop) {
            spriteRenderer.sortingLayerName = "Top";
            // The Top layer is set on the key text's parent canvas, so this needs keyText under a
            // Canvas and inputText assigned.
            keyText.transform.parent.GetComponent<Canvas>().sortingLayerName = "Top";
            keyText.transform.SetParent(transform);
            inputText.transform.SetParent(transform);
            inputText.transform.localScale = Vector3.one * 0.01f;
        }
    }

    /// <summary>
    /// Refreshing in Update instead of OnEnable waits until ControllerInterface is ready after
    /// enabling.
    /// </summary>
    void Update() {
        if (!AddedToScreenSettings && SettingScreen.Instance != null) {
            AddedToScreenSettings = true;
            SettingScreen.Instance.inputSprites.Add(this);
        }
        if (lateUpdate) {
            lateUpdate = false;
            RefreshInput();
        }
    }

    void OnEnable() {
        lateUpdate = true;
    }

    /// <summary>
    /// refresh the sprite and text keys from the current input accessed
    /// </summary>
    public void RefreshInput() {
        inputKeyCode = ControllerInterface.Instance.GI_GetKeyCode(inputName);

        Sprite SpriteToSet = defaultSprite;
        bool hasNoText = false;
        //we try to find a sprite which match this input between special sprites links
        foreach (InputSpriteLink link in specialSpritesLink) {
            // The first link listing the key wins; the outer loop stops once the sprite has
            // changed.
            foreach (KeyCode kc in link.keyCodes) {
                if (kc == inputKeyCode) {
                    SpriteToSet = link.sprite;
                    hasNoText = link.noText;
                    break;
                }
            }
            // A link whose sprite is the default sprite itself will not stop the search.
            if (SpriteToSet != defaultSprite) {
                break;
            }
        }
        if (hasNoText) {
            //the special sprites doesnt need text
            keyText.enabled = false;
        } else {
            keyText.enabled = true;
            string txt = inputKeyCode.ToString();
            //customize sprite and text when string is more than one character
            if (txt.Length > 1) {
                SpriteToSet = largeSprite;
                keyText.transform.localScale = Vector3.one * 0.0033f;
            } else {
                keyText.transform.localScale = Vector3.one * 0.008f;
            }
            keyText.text = txt;
        }

        spriteRenderer.sprite = SpriteToSet;

    }
}

//class to check if it's needed to replace the current sprite by another under certain input keys set
[System.Serializable]
public class InputSpriteLink {
    public string name;
    public KeyCode[] keyCodes;
    public Sprite sprite;//will be assigned to input above
    //some sprites no need for text
    public bool noText = true;
}
