/*
 * Stores inspector-set values only and runs no logic; the inspector limits Shaker to 0–1.
 */
using UnityEngine;

public class CutsceneSlideParameters : MonoBehaviour
{
	[Range(0f,1f)]
	public float Shaker;
	public bool HideTVMusic;
	public int MusicOverride = -1;
	public float AutoSkipTimer = 3f;
}
