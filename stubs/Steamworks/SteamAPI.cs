// Plain stand-in of the Steam client API (Steamworks.NET): a local client, always running, signed in as the machine's user.
namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool Running;

        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            // As the real call: only the invalid id lets the game run without being started by the client.
            return unOwnAppID.m_AppId != AppId_t.Invalid.m_AppId;
        }

        public static bool Init()
        {
            Running = true;
            return true;
        }

        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
            Running = false;
        }
    }

    public static class SteamClient
    {
        internal static SteamAPIWarningMessageHook_t WarningMessageHook;

        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            WarningMessageHook = pFunction;
        }
    }

    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, System.Text.StringBuilder pchDebugText);
}
