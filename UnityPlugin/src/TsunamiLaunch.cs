using System;
using UnityEngine;

/// <summary>
/// One wave of a shark boss step: its speed and what it brings ashore (enemiesNb[i] of
/// enemiesToSpawn[i], and propsToSpawn).
/// </summary>
[Serializable]
public class TsunamiLaunch
{
	public float speed = 4f;
	public GameObject[] enemiesToSpawn;
	public int[] enemiesNb;
	public GameObject[] propsToSpawn;
}
