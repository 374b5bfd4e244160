/*
 * Helps lay out cutscene slides in the editor and does nothing in play mode. Each editor frame it
 * draws a translucent guide below SceneBackPoint. The guide has two side rails running 20 units
 * back from SceneBackPoint's depth and cross lines at 10 and 20 units. It then clamps the depth of
 * everything under "CutesceneContainer" into that 20-unit band. Content placed by hand is snapped
 * back between SceneBackPoint.z and SceneBackPoint.z - 20 as soon as it strays.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CuteSceneEditor : MonoBehaviour {

    public float HeightDrawScene;
    public float WidthDrawScene;
    public Vector3 SceneBackPoint;
	
	void Update () {
        if (Application.isPlaying) return;

        Color TrahnsparentColor = new Color(1, 1, 1, 0.3f);

        Debug.DrawLine(SceneBackPoint - HeightDrawScene * Vector3.up + Vector3.right * WidthDrawScene, SceneBackPoint - HeightDrawScene * Vector3.up + Vector3.right * WidthDrawScene - Vector3.forward * 20, TrahnsparentColor);
        Debug.DrawLine(SceneBackPoint - HeightDrawScene * Vector3.up - Vector3.right * WidthDrawScene, SceneBackPoint - HeightDrawScene * Vector3.up - Vector3.right * WidthDrawScene - Vector3.forward * 20, TrahnsparentColor);
        Debug.DrawLine(SceneBackPoint - HeightDrawScene * Vector3.up - Vector3.right * WidthDrawScene - Vector3.forward * 10, SceneBackPoint - HeightDrawScene * Vector3.up + Vector3.right * WidthDrawScene - Vector3.forward * 10, TrahnsparentColor);
        Debug.DrawLine(SceneBackPoint - HeightDrawScene * Vector3.up - Vector3.right * WidthDrawScene - Vector3.forward * 20, SceneBackPoint - HeightDrawScene * Vector3.up + Vector3.right * WidthDrawScene - Vector3.forward * 20, TrahnsparentColor);
        if (GameObject.Find("CutesceneContainer"))
        {
            Transform Container = GameObject.Find("CutesceneContainer").transform;
            Transform[] AllObjectsInScenes = Container.GetComponentsInChildren<Transform>();
            for (int i = 0; i < AllObjectsInScenes.Length; i++)
            {
                // Direct children are the slides, so only their contents are clamped; the
                // container itself is also in the array and passes this test.
                if (AllObjectsInScenes[i].parent != Container)
                {
                    // Example with SceneBackPoint.z = 5: an element at z 8 moves to 5, one at z
                    // -20 moves to -15, and z 0 stays put.
                    if (AllObjectsInScenes[i].position.z > SceneBackPoint.z)
                    {
                        AllObjectsInScenes[i].position = new Vector3(AllObjectsInScenes[i].position.x, AllObjectsInScenes[i].position.y, SceneBackPoint.z);
                    }
                    if (AllObjectsInScenes[i].position.z < SceneBackPoint.z - 20)
                    {
                        AllObjectsInScenes[i].position = new Vector3(AllObjectsInScenes[i].position.x, AllObjectsInScenes[i].position.y, SceneBackPoint.z - 20);
                    }
                }
            }
            
        }
    }
}
