/*
 * Runs a storage demo menu. Start creates the storage, plugin-log and user managers, sends error
 * log messages to the Unity console, and sets phase to -1 when nobody is signed in so that Update
 * never starts an example. Otherwise phase stays at its default of 0, and the first Update starts
 * the user-based connected storage example and moves phase to 1, so it runs once. Each example is
 * kept in the example field and started at once through IExample.Start. SleepExample is a timed
 * placeholder that reports done a few seconds after its Start.
 */
using UnityEngine;

using Users;
using UnityPluginLog;
using System.Diagnostics;

public class SleepExample : IExample
{
    private System.DateTime mStart;

    public void Start()
    {
        mStart = System.DateTime.Now;
    }

    /// <summary>
    /// True once the seconds component of the time elapsed since Start is above 2, for example 3
    /// seconds after Start.
    /// </summary>
    public bool AmDone
    {
        get
        {
            return (System.DateTime.Now - mStart).Seconds > 2;
        }
    }

    public void Cleanup()
    {
        // nothing to clean up
    }
}

public class StorageMainMenu : MonoBehaviour, IMenu {
    private IExample example;
    private int phase;

    /// <summary>
    /// Looks up the object named DisplayWindow on every call and replaces its text.
    /// </summary>
    public static void DisplayText(string text)
    {
        GameObject screen = GameObject.Find("DisplayWindow");
        DisplayWindow window = screen.GetComponent<DisplayWindow>();
        window.SetFromText(text);
    }

    void Start()
    {
        OnScreenLog.Add("Initializing Systems\n");
        OnScreenLog.Add("\n");
        Storage.StorageManager.Create();
        PluginLogManager.Create(string.Empty);

        PluginLogManager.OnLog += OnLog;

        // The sign-in check below reads UsersManager, so it has to come after this Create call.
        UsersManager.Create(0);

        // it is REQUIRED that this demo have someone signed in.
        if (!UsersManager.IsSomeoneSignedIn)
        {
            OnScreenLog.Add("STORAGE EXAMPLE\n");
            OnScreenLog.Add("---------------------------------\n");
            OnScreenLog.Add("This demo requires someone be signed in to function properly.\n");
            // No case in Update matches -1, so without a signed-in user no example ever starts.
            phase = -1;
        }
        else
        {
            OnScreenLog.Add("STORAGE EXAMPLE\n");
            OnScreenLog.Add("---------------------------------\n");
            OnScreenLog.Add("Starting up...\n");
            OnScreenLog.Add("NOTE: You must have someone signed in, and you must have access to\n");
            OnScreenLog.Add("NOTE: the titles SCID (including write access) for this demo to work.\n");
            OnScreenLog.Add("NOTE: You should update the AppXManifest with your SCID to see a working version of this demo\n");
            OnScreenLog.Add("\n");
        }
    }

    void OnLog(LogChannels channels, string message)
    {
        // The comparison is exact: only messages tagged ALL or ERROR reach the Unity console, and
        // other channels are dropped.
        if (channels == LogChannels.LOG_CHANNEL_ALL || channels == LogChannels.LOG_CHANNEL_ERROR)
        {
            UnityEngine.Debug.LogError(message);
        }
    }

    private void ConnectedStorage()
    {
        example = new ConnectedStorageExample(-1, Storage.ConnectedStorageCreationFlags.CONNECTED_STORAGE_FLAG_NONE);
        example.Start();
    }

    private void UserBasedConnectedStorage()
    {
        // Uses the first user in the list; Start leaves phase at 0 only when someone is signed in.
        example = new ConnectedStorageExample(UsersManager.Users[0].Id, Storage.ConnectedStorageCreationFlags.CONNECTED_STORAGE_FLAG_NONE);
        example.Start();
    }

    private void OnDemandUserBasedConnectedStorage()
    {
        // In order to use on demand connected storage, you need two things.
        // First, you need a persistent local file, which is writen when a user registers a saveless sign out.
        // Second, you must register a callback.

        example = new ConnectedStorageExample(UsersManager.Users[0].Id, Storage.ConnectedStorageCreationFlags.CONNECTED_STORAGE_FLAG_USE_ON_DEMAND);
        example.Start();
    }

    void TitleStorageExample ()
    {
        example = new TitleStorageExample(UsersManager.Users[0].Id);
        example.Start();
    }

    void DoSleepExample()
    {
        example = new SleepExample();
        example.Start();
    }

    void GoToPhase(int cur)
    {
        // Odd phases 1, 3, 5 and 7 start the storage examples in turn; even phases and any other
        // value start the sleep example between them.
        switch (cur)
        {
            case 0:
                DoSleepExample();
                break;
            case 1:
                ConnectedStorage();
                break;
            case 2:
                DoSleepExample();
                break;
            case 3:
                UserBasedConnectedStorage();
                break;
            case 4:
                DoSleepExample();
                break;
            case 5:
                OnDemandUserBasedConnectedStorage();
                break;
            case 6:
                DoSleepExample();
                break;
            case 7:
                TitleStorageExample();
                break;
            default:
                DoSleepExample();
                break;
        }
    }

    void Update()
    {

        if (phase == 0)
        {
            UserBasedConnectedStorage();

            phase++;
        }
    }
   
    void OnGUI()
    {
    }
    #region IMenu Members

    public void HandleMenu(MenuLayout layout, Menu self)
    {
        
    }

    #endregion
}
