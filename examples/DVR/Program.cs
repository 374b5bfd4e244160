// The one short example of the DVR library: one user records a clip; the completion callback reports its GameDVRResult code (0 is SUCCESS).
using System;
using DVR;

GameDVR.Create();
GameDVR.OnRecordCompleted += (userId, returnCode) => Console.WriteLine("Record completed for user " + userId + " with code " + returnCode);
GameDVR.StartRecord(1);
GameDVR.StopRecord(1, "moment", "clip");
