// Plain stand-in of the Steam client API (Steamworks.NET): the signed-in user (the machine's user) and the client's settings.
using System;

namespace Steamworks
{
    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            string language = Environment.GetEnvironmentVariable("STEAM_LANGUAGE");
            return string.IsNullOrEmpty(language) ? "english" : language;
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return Environment.UserName;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            // An individual account in the public universe, its account number taken from the user name.
            uint account = 0;
            foreach (char c in Environment.UserName)
                account = account * 31 + c;
            return new CSteamID(76561197960265728UL + account);
        }
    }

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }
}
