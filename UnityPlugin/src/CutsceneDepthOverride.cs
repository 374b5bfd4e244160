/*
 * Holds a depth value that CuteSceneEngine's parallax uses in place of the element's z, and draws
 * a 10-unit line at that depth.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CutsceneDepthOverride : MonoBehaviour {

    public float DepthOverride;

    void Update()
    {
        Debug.DrawLine(new Vector3(-5, 0, DepthOverride), new Vector3(5, 0, DepthOverride));
    }
    
}
