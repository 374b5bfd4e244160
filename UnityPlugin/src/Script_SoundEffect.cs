/*
 * Plays its AudioSource after an optional delay, then adds its transform to
 * Sound.Manager.Soundprefabs once. The timer counts down by frame time, and Mathf.Max clamps it to
 * exactly 0, which starts playback.
 */
using UnityEngine;

public class Script_SoundEffect : MonoBehaviour
{
    public float timer;
    AudioSource mySource;
    [HideInInspector]
    public SoundEffect_Cluster cluster;
    public bool soundplay = true;

    // Use this for initialization
    void Start()
    {
        mySource = GetComponent<AudioSource>();
    }
    void Update()
    {
        if (timer > 0)
        {
            timer = Mathf.Max(0, timer - Time.deltaTime);
            if (timer == 0)
            {
                mySource.Play();
            }
        }
        if (!mySource.isPlaying && soundplay)
        {
            // Hand-back waits while a delay is still running. Clearing soundplay prevents a second
            // add, and the cluster's count drops by one.
            if (timer == 0)
            {
                soundplay = false;
                Sound.Manager.Soundprefabs.Add(transform);
                if (cluster != null)
                {
                    cluster.actPlayed -= 1;
                    cluster = null;
                }
            }
        }
    }
}
