/*
 * Links a switch to devices with drawn cables and animates the switch, its button and its cable.
 * Start adds the switch to each linked device's switches list and builds one smoothed, level cable
 * per linked device. It also creates one wave object per Devices entry. Update drives the button
 * visuals, turns a player-triggered switch off once no living character is near, plays the press
 * animation, swaps the cable material on state change and moves each wave along its cable.
 * OnTriggerEnter and external callers change state through Switch, which plays sounds and swaps
 * the button material.
 */
using UnityEngine;
using System.Collections.Generic;

public class CopSwitch : MonoBehaviour {

	/// <summary>
	/// Set when OnTriggerEnter turned the switch on; Update then keeps it on only while a living
	/// character stays within 1.3 units.
	/// </summary>
	[HideInInspector]
	public bool TriggeredByPlayer;
	[HideInInspector]
	public Material CableMat;
	[HideInInspector]
	public Material CableMatOn;
	[HideInInspector]
	public Transform WavePrefab;
	[HideInInspector]
	public AnimationCurve PressCurve;
	[HideInInspector]
	public ParticleSystem ring;

	public Vector3 CableStartPoint;
	/// <summary>
	/// Every entry gets a wave slot, but only entries with a LinkedDevice get a cable, a wave
	/// position and registration.
	/// </summary>
	public SwitchDeviceLink[] Devices;
	public bool TurnedOn;

	/// <summary>
	/// Waves is indexed the same as Devices, while linerenderers holds only linked entries in
	/// order, so the two arrays' indices differ whenever an entry is unlinked.
	/// </summary>
	private Transform[] Waves;
	private GameObject[] linerenderers;

	private bool CableVisual;
	private Material OriginalMatButton;
	private Renderer buttonrender;
	private Transform basebutton;
	/// <summary>
	/// Zero means no press animation is running; Switch sets it just above zero to start one.
	/// </summary>
	private float PressFloat;
	private Transform buttonswitch;
	public bool NotPhysicalSwitch;
	public bool InvisibleLink;

	public Renderer Halo;

	void Start () 
	{
		// The edit-mode cable preview is not needed at runtime, so it is removed as the game
		// starts.
		Destroy(GetComponent<CopSwitch_Editor>());
		for (int o = 0; o < Devices.Length; o++)
			if (Devices[o].LinkedDevice != null)
				Devices[o].LinkedDevice.switches.Add(this);

		int length = 0;
		for (int o = 0;o < Devices.Length; o++) 
		{
			if (Devices [o].LinkedDevice != null) 
			{
				length += 1;
			}
		}

		if (!InvisibleLink) 
		{
			Waves = new Transform[Devices.Length];
			for (int o = 0; o < Waves.Length; o++) 
			{
				Waves [o] = Instantiate (WavePrefab) as Transform;
				Waves [o].transform.parent = transform;
			}
		}

		// Sized by the linked-entry count computed above, matching how many cables the loop below
		// creates.
		linerenderers = new GameObject[length];
		int totalindex = 0;

		int LineSegments = 6;
		if (!InvisibleLink) 
		{
			for (int o = 0; o < Devices.Length; o++) 
			{
				if (Devices [o].LinkedDevice != null) 
				{
					linerenderers [totalindex] = new GameObject ();
					linerenderers [totalindex].name = "CablePart";
					linerenderers [totalindex].AddComponent<LineRenderer> ();
					linerenderers [totalindex].GetComponent<LineRenderer> ().SetVertexCount (((LineSegments + 1)) * (1 + Devices [o].IntermediatePoint.Length) - 1);
					linerenderers [totalindex].GetComponent<LineRenderer> ().SetWidth (0.2f, 0.2f);
					linerenderers [totalindex].GetComponent<LineRenderer> ().material = CableMat as Material;
					// The default ShadowCastingMode value is Off.
					linerenderers [totalindex].GetComponent<LineRenderer>().shadowCastingMode = new UnityEngine.Rendering.ShadowCastingMode();

					List<Vector3> lerpCurvePoints = new List<Vector3> (); //list to store the base nodes
					List<Vector3> linerend = new List<Vector3> (); //list to store the lerped points rendered to the screen

					lerpCurvePoints.Add (transform.TransformPoint (CableStartPoint)); //origin point - to add to all coordinates to make the position absolute

					for (int i = 0; i < Devices[o].IntermediatePoint.Length; i++)
					{
						lerpCurvePoints.Add(Devices[o].IntermediatePoint[i]); //add the lerping points
					}

                    lerpCurvePoints.Add(Devices[o].LinkedDevice.transform.TransformPoint (Devices[o].LinkedDevice.CableStartPoint)); //add the point relative to linked device

                    //make the line level
                    for (int i = 0; i < lerpCurvePoints.Count; i++)
                    {
                        lerpCurvePoints[i] = new Vector3(lerpCurvePoints[i].x, 0.05f, lerpCurvePoints[i].z);
                    }

					for (int k = 0; k < lerpCurvePoints.Count - 1; k++)
					{
						// Each end of a segment starts with the segment's own direction as its
						// tangent; interior points instead use the averaged in and out directions,
						// so consecutive segments share a tangent and join smoothly.
						Vector3 i1 = (lerpCurvePoints[k+1] - lerpCurvePoints[k]).normalized;
						Vector3 i2 = (lerpCurvePoints[k + 1] - lerpCurvePoints[k]).normalized;
						if(k > 0)
                            i1 = ((lerpCurvePoints[k + 1] - lerpCurvePoints[k]).normalized + (lerpCurvePoints[k] - lerpCurvePoints[k - 1]).normalized).normalized * 3f; //the 3f is to control the fatness of the curve
                        if(k < lerpCurvePoints.Count-2)
                            i2 = ((lerpCurvePoints[k + 2] - lerpCurvePoints[k + 1]).normalized + (lerpCurvePoints[k + 1] - lerpCurvePoints[k]).normalized).normalized * 3f;

						Vector3 p = lerpCurvePoints[k];
						Vector3 p1 = lerpCurvePoints[k] + i1;
						Vector3 p2 = lerpCurvePoints[k + 1] - i2;
						Vector3 p3 = lerpCurvePoints[k + 1];

						// The six points p, m1, p1, p2, m2, p3 are reduced by repeated lerps (de
						// Casteljau) to one point of a quintic Bezier curve at t.
						Vector3 m1 = (p + p1) / 2;
						Vector3 m2 = (p2 + p3) / 2;

						// Samples start at t = 0 and step by 0.1 while below 1, so a segment's end
						// is supplied by the next segment's first sample.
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

					// The sampling never reaches t = 1, so the linked device's point is appended
					// to close the cable.
					linerend.Add (lerpCurvePoints [lerpCurvePoints.Count-1]);

					LineRenderer renderer = linerenderers [totalindex].GetComponent<LineRenderer> ();
					renderer.shadowCastingMode = new UnityEngine.Rendering.ShadowCastingMode(); //don't cast shadows
					renderer.SetVertexCount (linerend.Count);

					// Update moves this entry's wave along these world points, so WavePoint must
					// hold at least two points.
					Devices[o].WavePoint = linerend.ToArray();
					linerenderers [totalindex].transform.parent = transform;
					for (int i = 0; i < linerend.Count-1; i++)
					{
						Devices[o].CableLength += Vector3.Distance(linerend[i], linerend[i+1]);
					}
					for (int i = 0; i < linerend.Count; i++)
					{
						renderer.SetPosition(i, linerend[i]);
					}
					totalindex += 1;
				}
			}
		}

		// Expects the first child to be the button base and its first child the pressable part
		// that carries the renderer.
		basebutton = transform.GetChild (0);
		buttonswitch = basebutton.GetChild(0);
		buttonrender = transform.GetChild (0).GetChild (0).GetComponent<Renderer>();
		// Saved so Switch can restore it after turning off replaces the material with a darkened
		// copy.
		if (!NotPhysicalSwitch) OriginalMatButton = buttonrender.material;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!NotPhysicalSwitch) 
		{
			if (TurnedOn) 
			{
				ring.enableEmission = true;
				buttonswitch.localScale = Vector3.one;
				Halo.enabled = true;
			} else 
			{
				ring.enableEmission = false;
				buttonswitch.localScale = new Vector3(1,1,4);
				Halo.enabled = false;
			}

			// This check only applies to a switch turned on by a character, so a switch turned on
			// by a call to Switch stays on.
			if (TurnedOn && TriggeredByPlayer) 
			{
				Collider[] cols = Physics.OverlapSphere (transform.position, 1.3f);
				bool character = false;
				foreach (Collider c in cols)
				{
					// Same test as OnTriggerEnter: tag Character, layer 13 and a living
					// CuteCharacters.
					if(c.tag == "Character" && c.gameObject.layer == 13 && c.GetComponent<CuteCharacters>().alive == true)
					{
						character = true;
						break;
					}
				}
				if(!character)
				{
					Switch(false);
					TriggeredByPlayer = false;
				}
			}

			// Runs for about one second of game time: at 1 the value resets to 0 and the animation
			// stops, leaving the last curve-driven scale on the base.
			if(PressFloat != 0)
			{
				PressFloat += Time.deltaTime;
				float CurveValue = PressCurve.Evaluate(PressFloat) * 1f;
				basebutton.localScale = new Vector3(1f + CurveValue, 1f + CurveValue, 1f - CurveValue);
				if(PressFloat >= 1f)
				{
					PressFloat = 0;
				}
			}
		}
		
		// CableVisual starts false, so an off switch keeps the material set in Start, and a switch
		// already on gets the on material in its first frame.
		if (TurnedOn != CableVisual) 
		{
			if (!InvisibleLink) 
			{
				for (int o = 0; o < linerenderers.Length; o++) 
				{
					if (!TurnedOn) 
					{
						linerenderers [o].GetComponent<LineRenderer> ().material = CableMat as Material;
					} else 
					{
						linerenderers [o].GetComponent<LineRenderer> ().material = CableMatOn as Material;
					}
				}
				CableVisual = TurnedOn;
			}
		}

		if (!InvisibleLink) {
			for (int o = 0; o < Devices.Length; o++) {
				if (!TurnedOn || Devices [o].LinkedDevice == null) {
					Waves [o].position = -Vector3.up * 10;
				} else {
					// The wave advances three polyline points per second and wraps at Length - 1,
					// so pos + 1 stays in range; with 21 points, EnergyPos stays below 20 and the
					// highest pos is 19.
					Devices [o].EnergyPos = (Devices [o].EnergyPos + Time.deltaTime * 3) % (Devices [o].WavePoint.Length - 1);
					int pos = (int)Mathf.Floor (Devices [o].EnergyPos);
					Waves [o].position = Vector3.Lerp (Devices [o].WavePoint [pos], Devices [o].WavePoint [pos + 1], Devices [o].EnergyPos - pos);
					// A random rotation and scale each frame make the wave flicker.
					Waves [o].rotation = Quaternion.Euler (Random.insideUnitSphere * 360);
					Waves [o].localScale = Vector3.one * Random.Range (0.3f, 0.5f);
				}
			}
		}
	}

	public void Switch(bool turnon)
	{
		// Sounds play only on a real state change, while the press animation below restarts on
		// every call.
		if (turnon != TurnedOn) {
			if(turnon)
			{
				Sound.Manager.CopSwitch_On.Play();
			}

			if(!turnon)
			{
				Sound.Manager.CopSwitch_Off.Play();
			}
		}


		PressFloat = 0;
		PressFloat += Time.deltaTime;
		TurnedOn = turnon;
		if (TurnedOn) {
			// A per-switch copy is darkened, so other objects sharing the original material are
			// unaffected.
			buttonrender.material = Instantiate(buttonrender.material) as Material;
			buttonrender.material.SetColor("_Color", new Color(0.2f, 0.2f, 0.2f));
		} else 
		{
			buttonrender.material = OriginalMatButton;
		}
	}

	public void OnTriggerEnter(Collider col)
	{
		// Only an off, physical switch reacts to entry, and it remembers that a character turned
		// it on.
		if (TurnedOn == false && NotPhysicalSwitch == false) 
		{
			if (col.tag == "Character" && col.gameObject.layer == 13 && col.GetComponent<CuteCharacters>().alive == true) 
			{
				Switch(true);
				TriggeredByPlayer = true;
			}
		}
	}

	/// <summary>
	/// Cubic interpolation over points, using the index floor(unit) and its neighbours clamped at
	/// the array ends; unit must be in [0, points.Length). At weight 0 it returns p0, and at weight
	/// 1 a+b+c+d sums to p1.
	/// </summary>
	public Vector3 LerpVector(float unit, Vector3[] points)
	{
		int pt = (int)Mathf.Floor(unit);
		int clampedMax = points.Length - 1;
		Vector3 p0 = points[pt];
		Vector3 p1 = points[Mathf.Min(pt + 1, clampedMax)];
		Vector3 m0 = points[Mathf.Max(pt - 1, 0)];
		Vector3 m1 = points[Mathf.Min(pt + 2, clampedMax)];
		float weight = unit % 1;
		Vector3 a = m1 - p1 - (m0 - p0);
		Vector3 b = m0 - p0 - a;
		Vector3 c = p1 - m0;
		Vector3 d = p0;
		return (a * weight * weight * weight + b * weight * weight + c * weight + d);
	}
}
