/*
 * Maps the players' mean position onto a segment from StartLine to EndLine and blends a forced
 * camera Y angle between AngleStart and AngleEnd. In edit mode it only draws guide lines. The
 * angles are fractions of a full turn, so 0.25 draws at 90°.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class MansionTravelling : MonoBehaviour
	{
		public Vector3 StartLine;
		public Vector3 EndLine;
		[Range(-1f, 2f)]
		public float AngleStart;
		[Range(-1f, 2f)]
		public float AngleEnd;
		
		private void Start() {
		}
		
		
		private void Update() {
			if (!Application.isPlaying) {
				Debug.DrawLine(this.StartLine, this.EndLine, Color.yellow);
				Debug.DrawLine(this.StartLine, this.StartLine + (Quaternion.Euler(Vector3.up * 360f * this.AngleStart) * -(Vector3.forward) * 5f), Color.red);
				Debug.DrawLine(this.EndLine, this.EndLine + (Quaternion.Euler(Vector3.up * 360f * this.AngleEnd) * (Vector3.forward) * 5f), Color.red);
			}
			else {
				float percentage = 0f;
				// Projects the offset from StartLine onto the segment. For example, with StartLine
				// (0,0,0), EndLine (10,0,0) and the point at (4,0,3), the projection is (4,0,0)
				// and percentage is 0.4.
				Vector3 origine = PlayerController.meanPointRioters - StartLine;
				Vector3 projection = Vector3.Project(origine, EndLine - StartLine);
				// A point behind StartLine gives a projection that opposes the segment, and
				// percentage stays 0. A point past EndLine, such as x 15, gives 1.5, which is
				// clamped to 1.
				bool isValid = Vector3.Dot(projection, EndLine - StartLine) > 0;
				if (isValid)
				{
					percentage = projection.magnitude / (EndLine - StartLine).magnitude;
					percentage = Mathf.Min(1f, percentage);
				}
				Vector3 shouldBePos = Vector3.Lerp(this.StartLine, this.EndLine, percentage);
				Debug.DrawLine(shouldBePos, shouldBePos - (Vector3.right * 5f), Color.red);
				AnarCam.instance.ForcedCameraYAngle = Mathf.Lerp(this.AngleStart, this.AngleEnd, percentage);
			}
		}
	}
