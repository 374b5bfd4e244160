/*
 * A serializable link to a Device, with editable intermediate points and three fields hidden from
 * the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class SwitchDeviceLink{
	public Device LinkedDevice;
	public Vector3[] IntermediatePoint;
	[HideInInspector]
	public Vector3[] WavePoint;
	[HideInInspector]
	public float EnergyPos;
	[HideInInspector]
	public float CableLength;
}
