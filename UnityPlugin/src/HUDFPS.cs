/*
 * Shows a frames-per-second average on the Text named FPS every updateInterval seconds, coloured
 * by threshold. It also keeps static minimum, maximum and mean figures that reset on each level
 * load. Only the instance that GameObject.Find returns for "HudFPS" survives and persists across
 * scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5f;
    private float accum = 0;
    private int frames = 0;
    private float timeleft;
    public static int minFPS = 0;
    public static int maxFPS;
    public static float moyFPS;
    public static int countFPS;
    Text textFPS;

    void Awake(){
        if(GameObject.Find ("HudFPS") != gameObject){
            Destroy(gameObject);
        }else{
            DontDestroyOnLoad (gameObject);
        }
    }

    void Start()
    {
        textFPS = GameObject.Find("FPS").GetComponent<Text>();
        if (GameObject.Find("HudFPS") != gameObject)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
        timeleft = updateInterval;
    }

    void Update()
    {                            
        timeleft -= Time.deltaTime;
        // Sums instantaneous fps scaled by timeScale; while paused the frame time is 0 and the samples read 0.
        accum += Time.deltaTime > 0 ? Time.timeScale / Time.deltaTime : 0;
        ++frames;                                                 
        if (timeleft <= 0)
        {            
            // Mean of the per-frame samples over the interval. Below 10 shows red, below 30
            // yellow, otherwise green.
            float fps = accum / frames;
            string format = System.String.Format("{0:F2} FPS", fps);                       
            if (VersionGame.instance.showFPS){
                textFPS.text = format;
                if (fps < 10)
                    textFPS.color = Color.red;
                else if (fps < 30)
                    textFPS.color = Color.yellow;
                else
                    textFPS.color = Color.green;
            }

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
            // Zero marks an unset value, so the first sample seeds both min and max.
            if (fps < minFPS || minFPS == 0)
            {
                minFPS = (int)fps;
            }
            if (fps > maxFPS || maxFPS == 0)
            {
                maxFPS = (int)fps;
            }
            if (moyFPS == 0)
            {
                moyFPS = fps; countFPS++;
            }
            else
            {
                // Equals (moyFPS × countFPS + fps) / (countFPS + 1), a running mean: moyFPS 30,
                // countFPS 1 and fps 60 give 45, and countFPS becomes 2.
                moyFPS = (moyFPS + fps / countFPS) * countFPS / (countFPS + 1); countFPS++;
            }
        }       
    }

    /// <summary>
    /// The statistics cover one level at a time.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        maxFPS = 0;
        minFPS = 0;
        moyFPS = 0;
        countFPS = 0;
    }
}
