/*
 * Holds the settings of one camera cutscene point as plain fields, with its look-at points hidden
 * from the Inspector.
 */
using UnityEngine;

public class CameraIntroPoint : MonoBehaviour {

	public bool hasBeenPlayed;
	public bool Smooth;
	public float Duration = 1;
	public bool IntroCutscene = true;

	[HideInInspector]
	public Vector3 LookAtPoint = Vector3.zero;
	[HideInInspector]
	public Vector3 SubLookAtPoint = Vector3.zero;

}
