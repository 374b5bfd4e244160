/*
 * Looks up the scene object named HUD_LockTarget once at start and keeps it in HudTarget; Update
 * does nothing each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScreenshotsMaker : MonoBehaviour
{
    public static bool devMode = false;
    bool freeCam;
    //Movement input axes
    float AxisX_Left;
    float AxisY_Left;
    //Camera input axes
    float AxisX_Right;
    float oldZoom;
    float AxisY_Right;

    public int superSize = 2;

    float bulletTimeFactor = 10f;
    GameObject HudTarget;

    void Start()
    {
        HudTarget = GameObject.Find("HUD_LockTarget");
    }
    void Update()
    {
    }
}
