// Plain stand-in of the Xbox storage sample's examples: each saves a blob through the storage plug-in, loads it back, reports its steps on the on-screen log and is done.
using System;
using System.Text;
using Storage;

public class ConnectedStorageExample : IExample
{
    private readonly int userId;
    private readonly ConnectedStorageCreationFlags flags;

    public ConnectedStorageExample(int userId, ConnectedStorageCreationFlags flags)
    {
        this.userId = userId;
        this.flags = flags;
    }

    public bool AmDone { get; private set; }

    public void Start()
    {
        string mode = flags == ConnectedStorageCreationFlags.CONNECTED_STORAGE_FLAG_USE_ON_DEMAND ? " (on demand)" : "";
        SaveAndLoad("Connected storage of " + (userId == -1 ? "the machine" : "user " + userId) + mode, userId, "connected/ExampleBlob");
        AmDone = true;
    }

    public void Cleanup()
    {
    }

    internal static void SaveAndLoad(string what, int userId, string name)
    {
        OnScreenLog.Add(what + ": saving " + name + "\n");
        byte[] data = Encoding.UTF8.GetBytes("Saved at " + DateTime.Now.ToString("o"));
        byte[] loaded = StorageManager.Write(userId, name, data) ? StorageManager.Read(userId, name) : null;
        OnScreenLog.Add(loaded == null ? what + ": failed\n" : what + ": loaded " + loaded.Length + " bytes back: " + Encoding.UTF8.GetString(loaded) + "\n");
    }
}

public class TitleStorageExample : IExample
{
    private readonly int userId;

    public TitleStorageExample(int userId)
    {
        this.userId = userId;
    }

    public bool AmDone { get; private set; }

    public void Start()
    {
        ConnectedStorageExample.SaveAndLoad("Title storage of user " + userId, userId, "title/ExampleFile");
        AmDone = true;
    }

    public void Cleanup()
    {
    }
}
