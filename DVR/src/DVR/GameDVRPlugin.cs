/*
 * Declares the exports of the native GameDVR library that the managed wrapper calls, plus a result
 * enumeration. Each extern binds to the export named in its EntryPoint. The handle returned by
 * GameDVR_Init is passed as self to the instance functions.
 */
using System;
using System.Runtime.InteropServices;

namespace DVR
{
	/// <summary>
	/// Values are numbered implicitly from 0 in declaration order, so SUCCESS is 0 and
	/// FAILED_UNKNOWN is 5.
	/// </summary>
	enum GameDVRResult
	{
		SUCCESS,
		FAILED_NOUSER,
		FAILED_OUTOFBOUNDS,
		FAILED_NOTREADY,
		FAILED_EXCEPTION,
		FAILED_UNKNOWN
	}


	public class GameDVRPlugin
	{

		[DllImport("GameDVR", EntryPoint = "InitializePlugin")]
		// returns an int
		public static extern int InitializePlugin();

		/// <summary>
		/// The bool return uses default marshaling, which reads a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("GameDVR", EntryPoint = "AmFullyInitialized")]
		public static extern bool AmFullyInitialized(); 

		// returns Pointer to GameDVR instance
		[DllImport("GameDVR", EntryPoint = "GameDVR_Init")]
		public static extern IntPtr GameDVR_Init();

		[DllImport("GameDVR", EntryPoint = "GameDVR_CancelRecord")]
		public static extern void GameDVR_CancelRecord(IntPtr self, Int32 userId);

		[DllImport("GameDVR", EntryPoint = "GameDVR_StartRecord")]
		public static extern void GameDVR_StartRecord(IntPtr self, Int32 userId);

		/// <summary>
		/// The string arguments use default DllImport marshaling, which is ANSI, unlike the
		/// explicit wide string in Log.
		/// </summary>
		[DllImport("GameDVR", EntryPoint = "GameDVR_StopRecord")]
		public static extern void GameDVR_StopRecord(IntPtr self, Int32 userId, string momentId, string clipName);

		[DllImport("GameDVR", EntryPoint = "GameDVR_RecordPastDuration")]
		public static extern void GameDVR_RecordPastDuration(IntPtr self, Int32 userId, float duration, String momentId, String clipName);

		[DllImport("GameDVR", EntryPoint = "GameDVR_RecordForDuration")]
		public static extern void GameDVR_RecordForDuration(IntPtr self, Int32 userId, float duration, String momentId, String clipName);

		[DllImport("GameDVR", EntryPoint = "GameDVR_GetClips")]
		public static extern void GameDVR_GetClips(IntPtr self, Int32 userId);

		// Registration functions for callbacks
		[DllImport("GameDVR", EntryPoint = "RegisterOnDRVCompletedCallback")]
		public static extern void RegisterOnDRVCompletedCallback(OnRecordCompletedDelegate callback);

		[DllImport ("GameDVR", EntryPoint = "RemoveOnDRVCompletedCallback") ]
		public static extern void RemoveOnDRVCompletedCallback(OnRecordCompletedDelegate callback);

	}

}
