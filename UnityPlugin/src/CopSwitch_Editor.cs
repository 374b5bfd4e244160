/*
 * Previews the switch's cables in the editor by redrawing, each edit-mode frame, the same level,
 * smoothed curves that CopSwitch.Start builds, using Debug.DrawLine. Zero intermediate points are
 * first filled with a default, and the preview is skipped while playing and for invisible links.
 * DebugCable separately draws a sagging test arc between two points.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CopSwitch_Editor : MonoBehaviour 
{
	// Update is called once per frame
	void Update () 
	{
		if (Application.isPlaying) return; //no cables in game
		if (GetComponent<CopSwitch> ().InvisibleLink == true) return; //no cables this is an invisible link

		// Cable start point of the switch, converted to world space.
		Vector3 switchpos = transform.TransformPoint (GetComponent<CopSwitch> ().CableStartPoint);

		//draw a spline between all the devices
		CopSwitch c = GetComponent<CopSwitch> ();
		SwitchDeviceLink[] links = c.Devices;
		if (links.Length > 0) {
			for (int i = 0; i < links.Length; i++) 
			{
				for (int j = 0; j < links[i].IntermediatePoint.Length; j++) 
				{
					if (links[i].LinkedDevice != null && links[i].IntermediatePoint[j] == Vector3.zero) 
					{
						// A zero intermediate point counts as unset and becomes the midpoint
						// between this switch's and the linked device's positions. It is written
						// into the switch's own Devices entries, so the value stays.
						links[i].IntermediatePoint[j] = ((links[i].LinkedDevice.transform.position - transform.position) / 2f) + transform.position;
					}
				}
			}
			for (int i = 0; i < links.Length; i++) 
			{
				if (links[i].LinkedDevice != null) 
				{
					List<Vector3> lerpCurvePoints = new List<Vector3> ();
					List<Vector3> linerend = new List<Vector3> ();

					lerpCurvePoints.Add (switchpos);
					for (int j = 0; j < links[i].IntermediatePoint.Length; j++) 
					{
						lerpCurvePoints.Add (links[i].IntermediatePoint[j]);
					}
					lerpCurvePoints.Add (links [i].LinkedDevice.transform.TransformPoint (links [i].LinkedDevice.CableStartPoint));

					//make the line level
					for (int o = 0; o < lerpCurvePoints.Count; o++) {
						lerpCurvePoints [o] = new Vector3 (lerpCurvePoints [o].x, 0.05f, lerpCurvePoints [o].z);
					}
						
					// Repeats the curve construction in CopSwitch.Start, so the preview matches
					// the runtime cable only while both copies stay identical.
					for (int j = 0; j < lerpCurvePoints.Count - 1; j++) 
					{
						Vector3 i1 = (lerpCurvePoints [j + 1] - lerpCurvePoints [j]).normalized;
						Vector3 i2 = (lerpCurvePoints [j + 1] - lerpCurvePoints [j]).normalized;
						if (j > 0) 
							i1 = ((lerpCurvePoints [j + 1] - lerpCurvePoints [j]).normalized + (lerpCurvePoints [j] - lerpCurvePoints [j - 1]).normalized).normalized * 3f; //the 3f is to control the fatness of the curve
						if (j < lerpCurvePoints.Count - 2)
							i2 = ((lerpCurvePoints [j + 2] - lerpCurvePoints [j + 1]).normalized + (lerpCurvePoints [j + 1] - lerpCurvePoints [j]).normalized).normalized * 3f;
						
						Vector3 p = lerpCurvePoints [j];
						Vector3 p1 = lerpCurvePoints [j] + i1;
						Vector3 p2 = lerpCurvePoints [j + 1] - i2;
						Vector3 p3 = lerpCurvePoints [j + 1];
						
						Vector3 m1 = (p + p1) / 2;
						Vector3 m2 = (p2 + p3) / 2;
						
						for (float t = 0; t < 1; t += 0.1f) 
						{
							Vector3 A = Vector3.Lerp (p, m1, t);
							Vector3 B = Vector3.Lerp (m1, p1, t);
							Vector3 C = Vector3.Lerp (p1, p2, t);
							Vector3 D = Vector3.Lerp (p2, m2, t);
							Vector3 E = Vector3.Lerp (m2, p3, t);

							Vector3 AB = Vector3.Lerp (A, B, t);
							Vector3 BC = Vector3.Lerp (B, C, t);
							Vector3 CD = Vector3.Lerp (C, D, t);
							Vector3 DE = Vector3.Lerp (D, E, t);

							Vector3 ABC = Vector3.Lerp (AB, BC, t);
							Vector3 BCD = Vector3.Lerp (BC, CD, t);
							Vector3 CDE = Vector3.Lerp (CD, DE, t);
							
							Vector3 ABCD = Vector3.Lerp (ABC, BCD, t);
							Vector3 BCDE = Vector3.Lerp (BCD, CDE, t);
							
							linerend.Add (Vector3.Lerp (ABCD, BCDE, t));
						}
					}
						
					linerend.Add (lerpCurvePoints [lerpCurvePoints.Count - 1]);
						
					for (int j = 0; j < linerend.Count-1; j++) 
					{
						// The lines last one frame, which this per-frame Update redraws.
						Debug.DrawLine (linerend [j], linerend [j + 1], Color.white);
					}
				}
			}
		}
	}
	/// <summary>
	/// Draws ten line pieces from p1 to p2, sagging up to one unit below the straight line at the
	/// middle.
	/// </summary>
	public void DebugCable(Vector3 p1, Vector3 p2) 
	{
		for (float i = 0; i < 10; i++)
		{
			// The sag is sin(pi*t) downward: 0 at both ends and 1 at t = 0.5.
			Vector3 p = Vector3.Lerp (p1, p2, i / 10) + (Mathf.Sin(Mathf.PI * (i / 10)) * -Vector3.up);
			Vector3 p3 = Vector3.Lerp (p1, p2, (i + 1) / 10) + (Mathf.Sin(Mathf.PI * ((i + 1) / 10)) * -Vector3.up);
			// X is eased with a cosine curve, so at t = 0.5 it is still the x midpoint but the
			// samples bunch toward the ends.
			p = new Vector3(Mathf.Lerp(p1.x, p2.x, 0.5f - Mathf.Cos(i / 10 * Mathf.PI) / 2), p.y, p.z);
			p3 = new Vector3(Mathf.Lerp(p1.x, p2.x, 0.5f - Mathf.Cos((i + 1) / 10 * Mathf.PI) / 2), p3.y, p3.z);
			// Keeps every point at least 0.05 high, matching the level of the cables.
			p = new Vector3(p.x, Mathf.Max(0.05f, p.y), p.z);
			p3 = new Vector3(p3.x, Mathf.Max(0.05f, p3.y), p3.z);
			Debug.DrawLine(p, p3);
		}
	}
}
