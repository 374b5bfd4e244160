// The Game DVR wrapper's calls reach the completion handlers (native side: the stand-in in stubs/GameDVR).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DVR;
using Xunit;

public class DvrTests
{
	/// <summary>
	/// Result codes compared against what the handlers receive: 0 is expected after a stop that
	/// follows a start, 3 after a stop with no recording started.
	/// </summary>
	const uint SUCCESS = 0, FAILED_NOTREADY = 3; // GameDVRResult

	// Runs the calls with two handlers subscribed; returns what both received.
	static List<(int, uint)> Reports(Action calls)
	{
		// Both handlers append to this one list, so each completion shows up twice in a row, first
		// handler's entry first.
		var reports = new List<(int, uint)>();
		OnRecordCompletedDelegate first = (user, code) => reports.Add((user, code));
		OnRecordCompletedDelegate second = (user, code) => reports.Add((user, code));
		// Create runs before the subscriptions. The finally block below removes both handlers even
		// when the calls throw, so the static event holds none of them in later tests.
		GameDVR.Create();
		GameDVR.OnRecordCompleted += first;
		GameDVR.OnRecordCompleted += second;
		try { calls(); }
		finally { GameDVR.OnRecordCompleted -= first; GameDVR.OnRecordCompleted -= second; }
		return reports;
	}

	[Fact]
	public void StopRecordReachesEveryHandlerWithUserAndCode()
	{
		// The same user id 7 is passed to start and stop, and both entries must carry it back with
		// SUCCESS.
		var reports = Reports(() => { GameDVR.StartRecord(7); GameDVR.StopRecord(7, "moment", "clip"); });
		Assert.Equal(new[] { (7, SUCCESS), (7, SUCCESS) }, reports);
	}

	[Fact]
	public void StopWithNoRecordingReportsNotReady()
	{
		Assert.Equal(new[] { (8, FAILED_NOTREADY), (8, FAILED_NOTREADY) }, Reports(() => GameDVR.StopRecord(8, "moment", "clip")));
	}

	/// <summary>
	/// These are declared against glibc, so this test can only run where libc.so.6 loads.
	/// </summary>
	[DllImport("libc.so.6")] static extern int dup(int fd);
	[DllImport("libc.so.6")] static extern int dup2(int fd, int fd2);
	[DllImport("libc.so.6")] static extern int close(int fd);

	[Fact]
	public void ThrowingHandlerIsLoggedNotThrownIntoNative()
	{
		OnRecordCompletedDelegate thrower = (user, code) => throw new InvalidOperationException("handler failed");
		string path = Path.GetTempFileName();
		// Keeps a copy of descriptor 2 so stderr can be put back after the redirect, in the
		// finally block.
		int saved = dup(2);
		GameDVR.Create();
		GameDVR.OnRecordCompleted += thrower;
		using (var file = File.OpenWrite(path))
		{
			// Descriptor 2 now points at the temp file, so anything the native side or the runtime
			// writes to stderr goes there.
			dup2((int)file.SafeFileHandle.DangerousGetHandle(), 2); // native stderr into the file
			// GetClips has to report through the throwing handler. The test passes only if the
			// call returns and the exception text was written to stderr.
			try { GameDVR.GetClips(9); }
			finally { dup2(saved, 2); close(saved); GameDVR.OnRecordCompleted -= thrower; }
		}
		// The file is read only after the using block has closed it and stderr has been restored.
		Assert.Contains("System.InvalidOperationException: handler failed", File.ReadAllText(path));
		File.Delete(path);
	}
}
