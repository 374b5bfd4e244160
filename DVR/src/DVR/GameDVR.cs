/*
 * Wraps one native GameDVR recorder for managed callers: Create allocates the native instance,
 * keeps its handle in a static field and registers one static thunk for completion callbacks. Each
 * recording method passes that handle and its own arguments to the native library unchanged.
 * Completion reports come back through the thunk to whatever handlers are subscribed to
 * OnRecordCompleted. Create must run before the other calls, since until then the handle holds
 * IntPtr.Zero.
 */
using System;
using UnityPlugin;

namespace DVR
{
	public delegate void OnRecordCompletedDelegate(Int32 userId, UInt32 returnCode);


	public class GameDVR
	{
		/// <summary>
		/// Private and empty, so the class is never instantiated and all of its state lives in
		/// static fields.
		/// </summary>
		private GameDVR(System.IntPtr self)
		{
		}

		static private OnRecordCompletedDelegate m_OnRecordCompletedDelegate;

		static private System.IntPtr m_Self;

		static public void Create()
		{
			// Create an instance of our GameDVR class in native
			m_Self = GameDVRPlugin.GameDVR_Init();

			// Register with the plugin for callback on GameDVR completion, using thunk
			GameDVRPlugin.RegisterOnDRVCompletedCallback(gOnRecordCompletedThunk);
		}

		public static event OnRecordCompletedDelegate OnRecordCompleted
		{
			add
			{
				// Lock-free subscribe: combine the handler onto the last list seen, and publish it
				// only if no other thread replaced the field in the meantime; otherwise retry from
				// the newer list.
				OnRecordCompletedDelegate current_sys;
				OnRecordCompletedDelegate previous_sys = m_OnRecordCompletedDelegate;
				do
				{
					current_sys = previous_sys;
					OnRecordCompletedDelegate value_sys = (OnRecordCompletedDelegate)System.Delegate.Combine(current_sys, value);
					previous_sys = System.Threading.Interlocked.CompareExchange(ref m_OnRecordCompletedDelegate, value_sys, current_sys);
				} while (previous_sys != current_sys);
			}

			remove
			{
				OnRecordCompletedDelegate current_sys;
				OnRecordCompletedDelegate previous_sys = m_OnRecordCompletedDelegate;
				do
				{
					current_sys = previous_sys;
					OnRecordCompletedDelegate value_sys = (OnRecordCompletedDelegate)System.Delegate.Remove(current_sys, value);
					previous_sys = System.Threading.Interlocked.CompareExchange(ref m_OnRecordCompletedDelegate, value_sys, current_sys);
				} while (previous_sys != current_sys);
			}
		}

		static public void CancelRecord(Int32 userId)
		{
			GameDVRPlugin.GameDVR_CancelRecord(m_Self, userId);
		}

		static public void StartRecord(Int32 userId)
		{
			GameDVRPlugin.GameDVR_StartRecord(m_Self, userId);
		}
		static public void StopRecord(Int32 userId, string momentId, string clipName)
		{
			GameDVRPlugin.GameDVR_StopRecord(m_Self, userId, momentId, clipName);
		}
		static public void RecordPastDuration(Int32 userId, float duration, string momentId, string clipName)
		{
			GameDVRPlugin.GameDVR_RecordPastDuration(m_Self, userId, duration, momentId, clipName);
		}
		static public void RecordForDuration(Int32 userId, float duration, string momentId, string clipName)
		{
			GameDVRPlugin.GameDVR_RecordForDuration(m_Self, userId, duration, momentId, clipName);
		}
		static public void GetClips(Int32 userId)
		{
			GameDVRPlugin.GameDVR_GetClips(m_Self, userId);
		}

		[UnityAOT.MonoPInvokeCallback(typeof(OnRecordCompletedDelegate))]
		public static void OnRecordCompletedThunk(Int32 userId, UInt32 returnCode)
		{
			try
			{
				m_OnRecordCompletedDelegate(userId, returnCode);
			}
			catch (Exception ex)
			{
				Log.LogCallbackException(Utils.FormatException(ex));
			}
		}

		/// <summary>
		/// Kept in a static field so the delegate handed to native code stays reachable and is not
		/// collected while the library may still call it.
		/// </summary>
		static private readonly OnRecordCompletedDelegate gOnRecordCompletedThunk = new OnRecordCompletedDelegate(OnRecordCompletedThunk);

	}

}
