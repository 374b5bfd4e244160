// Plain stand-in of the Steam client API (Steamworks.NET): its id types.
namespace Steamworks
{
    public struct AppId_t
    {
        public static readonly AppId_t Invalid = new AppId_t(0);
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }
    }
}
