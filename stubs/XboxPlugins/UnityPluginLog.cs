// Plain stand-in of the Xbox plug-ins' log: raises OnLog for what the plug-ins log once Create has been called.
using System;

namespace UnityPluginLog
{
    public enum LogChannels
    {
        LOG_CHANNEL_ALL,
        LOG_CHANNEL_ERROR
    }

    public static class PluginLogManager
    {
        static bool created;

        public static event Action<LogChannels, string> OnLog;

        public static void Create(string logFile)
        {
            created = true;
        }

        internal static void Log(LogChannels channels, string message)
        {
            if (created && OnLog != null)
                OnLog(channels, message);
        }
    }
}
