// Plain stand-in of the Xbox storage plug-in: blobs kept in memory, per signed-in user or (user -1) for the machine.
using System.Collections.Generic;
using UnityPluginLog;

namespace Storage
{
    public enum ConnectedStorageCreationFlags
    {
        CONNECTED_STORAGE_FLAG_NONE,
        CONNECTED_STORAGE_FLAG_USE_ON_DEMAND
    }

    public static class StorageManager
    {
        static bool created;
        static readonly Dictionary<string, byte[]> blobs = new Dictionary<string, byte[]>();

        public static void Create()
        {
            created = true;
        }

        internal static bool Write(int userId, string name, byte[] data)
        {
            if (!Ready(userId))
                return false;
            blobs[userId + "/" + name] = data;
            return true;
        }

        internal static byte[] Read(int userId, string name)
        {
            byte[] data;
            return Ready(userId) && blobs.TryGetValue(userId + "/" + name, out data) ? data : null;
        }

        static bool Ready(int userId)
        {
            string error = !created ? "StorageManager.Create was not called"
                : userId != -1 && !Users.UsersManager.Users.Exists(u => u.Id == userId) ? "user " + userId + " is not signed in"
                : null;
            if (error != null)
                PluginLogManager.Log(LogChannels.LOG_CHANNEL_ERROR, "Storage: " + error);
            return error == null;
        }
    }
}
