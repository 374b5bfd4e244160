/*
 * Holds level setup values (times, minimap shapes, camera angles, rioter cap) as inspector fields,
 * active in edit mode, with no behavior.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TimeScoreRef : MonoBehaviour {

	public float TimeReference = 60f;
    public float SpeedrunTime = 60f;

	public Vector4[] MinimapGrounds;
	public Vector3[] MinimapCircles;

    [Range(0f, 1f)]
    public float CameraXAngleSetup;
    [Range(0f, 1f)]
    public float CameraYanglesetup;

    public int OverrideNumberMaxOfRioter = -1;

    public bool EditCamPoints = true;

}
