/*
 * Spins RotateContainer about local up once every CompleteTurnTime seconds; Angle is the fraction
 * of a turn, wrapped at 1.
 */
using UnityEngine;

public class RotatorDevice : MonoBehaviour 
{
	public float CompleteTurnTime;
	float Angle;
	public Transform RotateContainer;

	void Start () 
	{
	}
	
	void Update () 
	{
		Angle=(Angle+Time.deltaTime/CompleteTurnTime)%1;
		RotateContainer.localRotation=Quaternion.Euler(Vector3.up*360*Angle);
	}

}
