/*
 * Keeps one instance alive across scenes. It fills the TextVersion and Watermark labels with a
 * name, then "r" and the version number, and can take the name from the Steam user. It can also
 * hide those labels or turn off the FPS counter.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class VersionGame : MonoBehaviour {

	public static VersionGame instance;

	public int version;

	public bool steamWatermark = false;

	public string waterMark = "";

	public bool freezeKeyboardShortcuts = false;

	private Text uiText;

	private Text uiTextWatermark;

	public bool showVersion = true;

	public bool showFPS = true;

	void Awake () {
        //If the instance already exists and is not this, then this is a duplicate. Destroy it!
        if(instance!=this && instance!=null) {
            Destroy (gameObject);
            return;
        }
        instance = this;

        DontDestroyOnLoad (gameObject);
        
        if(freezeKeyboardShortcuts){
        	ManagerGame.keyboardFrozen = true;
        }

        uiText = GameObject.Find ("TextVersion").GetComponent<Text>();

        if(steamWatermark==true){
        	string steamID;
            steamID = SteamUser.GetSteamID().m_SteamID.ToString();
        	// waterMark stores the persona name with the Steam ID appended, but the label shows
        	// only the name and the version, e.g. "Name r12".
        	waterMark = SteamFriends.GetPersonaName()+steamID;

        	string title = SteamFriends.GetPersonaName();
            uiText.text = title+" r"+version;
        }else{
        	uiText.text = waterMark+" r"+version;
        }
        uiTextWatermark = GameObject.Find ("Watermark").GetComponent<Text>();
        uiTextWatermark.text = uiText.text ;

        if(!showVersion){
        	Destroy(uiText.gameObject);
        	Destroy(uiTextWatermark.gameObject);
        }

        if(!showFPS){
        	GameObject.Find("FPS").GetComponent<Text>().enabled = false;
        }
	}
}
