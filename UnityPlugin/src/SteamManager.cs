using UnityEngine;
using System;

using System.Text;

using Steamworks;
/// <summary>
/// Persistent singleton that owns the Steamworks API lifetime: it initializes it once, pumps
/// callbacks every frame and shuts it down on destroy.
/// </summary>
class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private static SteamManager Instance
    {
        get
        {
            // Touching Instance before any SteamManager exists creates one on a new GameObject, so
            // Initialized can be read from anywhere without scene setup.
            return s_instance ?? new GameObject("SteamManager").AddComponent<SteamManager>();
        }
    }

    private bool m_bInitialized;
	public static bool Initialized
	{
		get
		{
			return Instance.m_bInitialized;
		}
	}

    private SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

    static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
    {
        Debug.LogWarning(pchDebugText);
    }

    void Awake()
    {
        // A second copy, for example from reloading a scene that contains one, destroys itself so
        // Init and Shutdown run only once.
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;

        // The manager must survive scene loads, because destroying it would call SteamAPI.Shutdown
        // while the game keeps running.
        DontDestroyOnLoad(gameObject);

        if (!Packsize.Test())
        {
            Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
        }

        if (!DllCheck.Test())
        {
            Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
        }

        try
        {
            // If Steam is not running or the game wasn't started through Steam, SteamAPI_RestartAppIfNecessary starts the 
			// Steam client and also launches this game again if the User owns it. This can act as a rudimentary form of DRM.
            // Once you get a Steam AppID assigned by Valve, you need to replace AppId_t.Invalid with it and
			// remove steam_appid.txt from the game depot. eg: "(AppId_t)480" or "new AppId_t(480)".
            // See the Valve documentation for more information: https://partner.steamgames.com/documentation/drm#SteamAPI_RestartAppIfNecessary
            if (SteamAPI.RestartAppIfNecessary(AppId_t.Invalid))
            {
                // Steam will relaunch the game through the client, so this process quits and does
                // no further setup.
                Application.Quit();
                return;
            }
        }
        catch (System.DllNotFoundException e) // We catch this exception here, as it will be the first occurrence of it.
        {
            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e, this);

            Application.Quit();
            return;
        }

        // Initializes the Steamworks API.
        // If this returns false then this indicates one of the following conditions:
        // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
        // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
        // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
        // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
        // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
        // Valve's documentation for this is located here:
        // https://partner.steamgames.com/documentation/bootstrap_error
        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Refer to Valve's documentation or the comment above this line for more information.", this);

            // Without Steam the language stays at whatever Glossary already holds, and Update and
            // OnEnable skip all Steam calls.
            return;
        }
	
		// language setting
		if (!MainMenu.EventMode) {
			string language = SteamApps.GetCurrentGameLanguage();
			// Keys are the Steam API language names; any name not listed leaves Glossary.Language
			// unchanged.
			switch (language) {
			case "english":
				Glossary.Language = Glossary.LanguageGlossary.English;
				break;
				
			case "french":
				Glossary.Language = Glossary.LanguageGlossary.French;
				break;
				
			case "german":
				Glossary.Language = Glossary.LanguageGlossary.German;
				break;
				
			// Both the Brazilian and the European Portuguese names map to the single Portuguese
			// glossary.
			case "brazilian":
				Glossary.Language = Glossary.LanguageGlossary.Portuguese;
				break;
				
			case "italian":
				Glossary.Language = Glossary.LanguageGlossary.Italian;
				break;
				
			case "japanese":
				Glossary.Language = Glossary.LanguageGlossary.Japanese;
				break;
				
			case "koreana":
				Glossary.Language = Glossary.LanguageGlossary.Korean;
				break;
				
			case "portuguese":
				Glossary.Language = Glossary.LanguageGlossary.Portuguese;
				break;
				
			case "russian":
				Glossary.Language = Glossary.LanguageGlossary.Russian;
				break;
				
			case "spanish":
				Glossary.Language = Glossary.LanguageGlossary.Spanish;
				break;
				
			// Simplified and traditional Chinese share one glossary entry.
			case "schinese":
				Glossary.Language = Glossary.LanguageGlossary.Chinese;
				break;
				
			case "tchinese":
				Glossary.Language = Glossary.LanguageGlossary.Chinese;
				break;
			}
		}
    }

    void OnEnable()
    {
        // Reclaims the singleton slot if it was cleared while this object stayed alive, so
        // Instance does not build a second manager.
        if (s_instance == null)
        {
            s_instance = this;
        }

        if (!m_bInitialized)
        {
            return;
        }

        // Set up our callback to recieve warning messages from Steam.
        // You must launch with "-debug_steamapi" in the launch args to recieve warnings.
        if (m_SteamAPIWarningMessageHook == null)
        {
            m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
            SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
        }
    }

    // OnApplicationQuit gets called too early to shutdown the SteamAPI.
    // Because the SteamManager should be persistent and never disabled or destroyed we can shutdown the SteamAPI here.
    // Thus it is not recommended to perform any Steamworks work in other OnDestroy functions as the order of execution can not be garenteed upon Shutdown. Prefer OnDisable().
    void OnDestroy()
    {
        // Duplicates destroyed in Awake reach here too; only the registered instance may shut the
        // API down.
        if (s_instance != this)
        {
            return;
        }

        s_instance = null;

        if (!m_bInitialized)
        {
            return;
        }

        SteamAPI.Shutdown();
    }

    void Update()
    {
        if (!m_bInitialized)
        {
            return;
        }

        // Run Steam client callbacks
        SteamAPI.RunCallbacks();
    }
}
