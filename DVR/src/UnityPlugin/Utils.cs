using System;

namespace UnityPlugin
{
	class Utils
	{
		/// <summary>
		/// The exception's type, message and stack trace as one string.
		/// </summary>
		public static string FormatException(Exception ex)
		{
			return ex.GetType().FullName + ": " + ex.Message + Environment.NewLine + ex.StackTrace;
		}
	}

}
