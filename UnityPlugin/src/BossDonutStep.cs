using System;
using UnityEngine;

/// <summary>
/// One phase of the donut boss: the hands holding the arena, the sky layer it flies to, its
/// attacks, the colours of the flight and the rioters that dispense props on landing.
/// </summary>
[Serializable]
public class BossDonutStep
{
	/// <summary>
	/// Where the arena flies: over cityCoordinate (x, z), down to the world height yPosition, in
	/// timeToGo seconds (the fall back takes as long).
	/// </summary>
	[Serializable]
	public class SkyStrate
	{
		public float timeToGo;
		public Vector3 cityCoordinate;
		public float yPosition;
	}

	public SkyStrate skyStrate;

	[Header("Hands")]
	public int nbHandsHold;
	public GameObject[] positionsHandsHold;
	public int nbHandsFight;
	public float circleSlapSpeed;
	public int nbHandsCrush;
	public float timeCheckCrush;

	[Header("Enemies")]
	public float intervalSpawnEnemies;
	public int[] enemiesNb;

	[Header("Dispensers")]
	public RioterPropsDispenser[] rioters;
	public GameObject[] propsDispensed;
	public GameObject[] propsExplosivesDispensed;
	public int nbExplosivesDispensed;

	[Header("Colors")]
	public Gradient windUpBaseColor;
	public Gradient windUpWaveColor;
	public Gradient windDownBaseColor;
	public Gradient windDownWaveColor;
	public Gradient heatBaseColor;
	public Gradient heatWaveColor;
	public Color GrountLight1Color2;
	public Color GrountLight1Color3;
	public Color GrountLight2Color2;
	public Color GrountLight2Color3;
}
