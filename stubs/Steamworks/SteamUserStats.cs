// Plain stand-in of the Steam client API (Steamworks.NET): the user's stats, kept in memory while the client runs.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> stats = new Dictionary<string, int>();

        public static bool RequestCurrentStats()
        {
            return SteamAPI.Running;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return SteamAPI.Running && stats.TryGetValue(pchName, out pData);
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!SteamAPI.Running)
                return false;
            stats[pchName] = nData;
            return true;
        }

        /// <summary>
        /// Stats stay only in memory here and are lost on exit, unlike Steam, which sends them to
        /// its servers.
        /// </summary>
        public static bool StoreStats()
        {
            return SteamAPI.Running;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            if (!SteamAPI.Running)
                return false;
            foreach (string name in new List<string>(stats.Keys))
                stats[name] = 0;
            return true;
        }
    }
}
