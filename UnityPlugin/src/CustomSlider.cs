/*
 * After Play, moves a set of Devices along straight paths over TotalDuration seconds, following
 * PosCurve. It sets each device's Lit state for the start, running and finished phases, and ends
 * the assault music when done.
 */
using UnityEngine;

public class CustomSlider : MonoBehaviour
{
    public CustomSlideDevice[] devices;
    public AnimationCurve PosCurve;
    public float TotalDuration = 10;
    int Mode;
    /// <summary>
    /// Starting at -1 makes the first Update apply the start states.
    /// </summary>
    int LastMode = -1;
    float progress;

    void Update()
    {
        if (Mode != LastMode || Mode == 1)
        {
            LastMode = Mode;
            float posProgress = PosCurve.Evaluate(progress);

            if (Mode == 1)
            {
                // Advances linearly, so a TotalDuration of 10 takes ten seconds; the position uses
                // the curve value read before this step.
                progress = Mathf.Min(1f, Time.deltaTime / TotalDuration + progress);
                if (progress == 1)
                {
                    Mode = 2;
                }
            }
            for (int i = 0; i < devices.Length; i++)
            {
                //0 = start, 1 = runing, 2 = finish
                if (Mode == 0)
                {
                    devices[i].myDevice.Lit = devices[i].startState;
                }
                if (Mode == 1)
                {
                    devices[i].myDevice.Lit = devices[i].progressState;
                    devices[i].myDevice.transform.localPosition = Vector3.Lerp(devices[i].startPos, devices[i].endPos, posProgress);
                }
                if (Mode == 2)
                {
                    devices[i].myDevice.Lit = devices[i].endState;
                    Music.Manager.EndAssault();
                }
            }
        }
    }
    public void Play()
    {
        Mode = 1;
    }
}

[System.Serializable]
public class CustomSlideDevice
{
    public Device myDevice;
    public Vector3 startPos;
    public Vector3 endPos;

    public bool startState;
    public bool endState;
    public bool progressState;
}
