/*
 * Passes formatted callback exception text to the native library as UTF-16.
 */
using System.Runtime.InteropServices;

namespace UnityPlugin
{
	class Log
	{
		[DllImport("GameDVR", EntryPoint = "LogCallbackException")]
		public static extern void LogCallbackException([MarshalAs(UnmanagedType.LPWStr)] string message);
	}

}
