/*
 * Drives a police building that counts as a final building. It pulses and spins two gyro lights,
 * turns its floor lights on from the bottom up as a flag's completion rises, and completes its
 * objective either after capture or a few seconds after collapsing. Awake gathers the floor lights
 * and their materials, and Start finds the gyros. Update polls the flag through Capture, ticks
 * each LightInst fade, and runs the capture and collapse timers. Capture and Collapse both call
 * BreakGyro and LaunchCopters, which alerts the copters only once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildingCop : Building
{
    private float gyrophareanim;
    private Color gyrocol1;
    private Color gyrocol2;

    /// <summary>
    /// Filled in Start from children whose names contain gyrophare; the building needs two of them,
    /// since Update and BreakGyro use both.
    /// </summary>
    internal GameObject gyro1;
    internal GameObject gyro2;
    public Color copblue;
    public Color copred;

    public Color lightCopBuilding;
    public List<Transform> buildingFinalLights;
    private bool endLaunched = false;
    private float actTimeFinal = 0;
    /// <summary>
    /// Seconds after collapse before the objective completes.
    /// </summary>
    private float timeFinal = 4.0f;
    public Flag buildingFlag;

    private float actTimeCheckFlag = 0;
    /// <summary>
    /// Flag poll interval; Capture lowers it to 0.5 once any progress is seen.
    /// </summary>
    private float timeCheckFlag = 1.0f;

    private List<LightInst> lightsInstances;

    public bool captured = false;
    public MeshRenderer topScreen;
    public MeshRenderer topScreenMini;
    private Material topScreenMat;
    private Material topScreenMatMini;
    private float actTimeCapturedAnim = 0.0f;
    public float timeCapturedAnim = 1.0f;
    public AnimationCurve animTopScreen;
    public float endYOffsetTopScreen = 1.0f;

    public Copter[] coptersOnDestroy;
    private bool copterAlerted;

    /// <summary>
    /// Extra wait after the capture animation, set to 1 s when the camera point plays.
    /// </summary>
    private float DelayBeforeCompletion = 0;

    void Awake()
    {
        // Set before base Start runs so that Start's gyro lookup takes place.
        buildingFinal = true;
        buildingFinalLights = new List<Transform>();

        foreach (BuildingLevel buildingLevel in GetComponentsInChildren<BuildingLevel>())
        {
            if (buildingLevel.transform.FindChild("Lights"))
            {
                // Only levels with a Lights child contribute, and each one must hold an
                // immeublePolice_light, which BuildingLevel keeps when it prunes the other lights.
                buildingFinalLights.Add(buildingLevel.transform.FindChild("Lights").FindChild("immeublePolice_light"));
            }
        }

        // Sorted by height, so index 0 is the lowest floor and capture lights the floors from the
        // bottom up.
        buildingFinalLights = buildingFinalLights.OrderBy(light => light.transform.position.y).ToList<Transform>();

        lightsInstances = new List<LightInst>();
        foreach (Transform light in buildingFinalLights)
        {
            LightInst lightInst = new LightInst();
            lightInst.lightCopBuildingUntaken = lightCopBuildingUntaken;
            lightInst.lightCopBuilding = lightCopBuilding;
            // Reading material gives each light its own material instance, so fading one light
            // does not tint the others.
            lightInst.lightMat = light.GetComponent<MeshRenderer>().material;
            lightsInstances.Add(lightInst);
        }

        topScreenMat = topScreen.GetComponent<MeshRenderer>().material;
        topScreenMatMini = topScreenMini.GetComponent<MeshRenderer>().material;
    }
    public override void Start()
    {
        base.Start();

        if (this.buildingFinal)
        {
            /// This will get the GYROS materials
            for (int i = 0; i < this.transform.childCount; i++)
            {
                if (this.transform.GetChild(i).name.Contains("gyrophare"))
                {
                    // The first gyrophare child fills gyro1; every later one is written to gyro2.
                    if (this.gyro1 == null)
                    {
                        this.gyro1 = this.transform.GetChild(i).GetChild(0).gameObject;
                    }

                    else
                    {
                        this.gyro2 = this.transform.GetChild(i).GetChild(0).gameObject;
                    }
                    continue;
                }
            }
        }

    }

    /// <summary>
    /// Starting tint of a floor light before capture; this field initializer runs before Awake
    /// copies it into each LightInst.
    /// </summary>
    private Color lightCopBuildingUntaken = Color.black;
    public override void Update()
    {
        if (captured)
        {
            if (actTimeCapturedAnim < timeCapturedAnim)
            {
                // Checked only on the first frame of the animation; if the camera point plays,
                // completion waits an extra second.
                if (actTimeCapturedAnim == 0 && objectif && objectif.PlayCamPointIfLast())
                {
                    DelayBeforeCompletion = 1.0f;
                }

                actTimeCapturedAnim += Time.deltaTime;
                // The offset runs from endYOffsetTopScreen*(1 - curve(0)) to
                // endYOffsetTopScreen*(1 - curve(1)); with a curve from 0 to 1 and an offset of 1,
                // it slides from 1 to 0 over timeCapturedAnim seconds.
                float topScreenOffsetY = endYOffsetTopScreen * (1f - animTopScreen.Evaluate(actTimeCapturedAnim / timeCapturedAnim));
                topScreenMat.SetTextureOffset("_MainTex", new Vector2(0, topScreenOffsetY));
                topScreenMatMini.SetTextureOffset("_MainTex", new Vector2(0, topScreenOffsetY));
            }

            else
            {
                if (objectif)
                {
                    this.DelayBeforeCompletion = Mathf.Max(0, DelayBeforeCompletion - Time.deltaTime);

                    // Completed is called once, guarded by the objective's completed flag.
                    if (!objectif.completed && DelayBeforeCompletion == 0)
                    {
                        objectif.Completed();
                    }
                }
            }
        }

        if (!this.collapsed)
        {
            // The phase advances twice per second and wraps at 1, so one blue-to-red cycle lasts
            // 0.5 s.
            this.gyrophareanim = (this.gyrophareanim + Time.deltaTime * 2.0f) % 1f;
            // A sine over one full phase maps to the range 0 to 1: 0.5 at phase 0, 1 at 0.25 and 0
            // at 0.75.
            float num = 0.5f + Mathf.Sin(6.28318548f * this.gyrophareanim) * 0.5f;
            this.gyro1.GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.Lerp(this.copblue, this.copred, num));
            this.gyro2.GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.Lerp(this.copblue, this.copred, num));
            // The inner child spins 300 degrees per second.
            this.gyro1.transform.GetChild(0).Rotate(Vector3.forward * Time.deltaTime * 300f);
            this.gyro2.transform.GetChild(0).Rotate(Vector3.forward * Time.deltaTime * 300f);
        }
        base.Update();

        if (collapsed && !endLaunched)
        {
            actTimeFinal += Time.deltaTime;
            // Completes about 4 s after collapse, once.
            if (actTimeFinal > timeFinal && objectif)
            {
                if (!objectif.completed)
                {
                    objectif.Completed();
                }
                // Set only when an objective exists, which stops this timer after the first pass
                // beyond timeFinal.
                endLaunched = true;
            }
        }

        actTimeCheckFlag += Time.deltaTime;
        if (actTimeCheckFlag > timeCheckFlag)
        {
            actTimeCheckFlag = 0;
            // Feeds the flag's completion fraction into Capture at each interval.
            Capture(buildingFlag.flagCompletion);
        }

        for (int i = 0; i < lightsInstances.Count; i++)
        {
            LightInst lightInst = lightsInstances[i];
            lightInst.UpdateLight();
        }
    }

    public override void Collapse(bool LaunchAfterHold = false, bool ForceCollapse = false)
    {
        // The gyro breaks on the first collapse, or again whenever selfcollapsealarm is zero.
        if (!this.collapsed || this.selfcollapsealarm == 0)
        {
            this.BreakGyro();
        }
        this.LaunchCopters();
        // The arguments are not forwarded; the base always receives false, false.
        base.Collapse(false, false);

    }

    public void Capture(float capturePercent)
    {
        if (buildingFinal && !captured)
        {
            if (capturePercent > 0)
            {
                // Once capture starts, the flag is polled twice as often.
                timeCheckFlag = 0.5f;
            }

            int numLights = buildingFinalLights.Count;
            for (int i = 0; i < numLights; i++)
            {
                // Lights with an index below count * percent turn on: with 5 lights and 0.5, the
                // limit 2.5 lets indices 0, 1 and 2 through. A lower value later never turns a
                // light off.
                if (i >= numLights * capturePercent)
                {
                    break;
                }
                lightsInstances[i].activated = true;
            }

            if (capturePercent >= 1.0f)
            {
                // Full capture happens once; captured stops further Capture work and starts the
                // screen animation in Update.
                captured = true;
                this.BreakGyro();
                this.LaunchCopters();
            }
        }
    }

    void BreakGyro()
    {
        /// Modify the gyro material
        Color brokenGyroColor = new Color(0.3019608f, 0.14509805f, 0.14509805f);

        this.gyro1.GetComponent<Renderer>().material.SetColor("_EmissionColor", brokenGyroColor);
        this.gyro2.GetComponent<Renderer>().material.SetColor("_EmissionColor", brokenGyroColor);
        // Zero scale hides the gyro mesh, while the colour is also set to the broken tint.
        this.gyro1.transform.localScale = Vector3.zero;
        this.gyro2.transform.localScale = Vector3.zero;

        // Child 1 of each gyro is stopped and child 2 is played.
        gyro1.transform.GetChild(1).GetComponent<ParticleSystem>().Stop();
        gyro1.transform.GetChild(2).GetComponent<ParticleSystem>().Play();

        gyro2.transform.GetChild(1).GetComponent<ParticleSystem>().Stop();
        gyro2.transform.GetChild(2).GetComponent<ParticleSystem>().Play();
    }

    void LaunchCopters()
    {
        //a building is destroyed, alert coptera !
        if (this.coptersOnDestroy != null && !this.copterAlerted)
        {
            foreach (Copter copter in this.coptersOnDestroy)
            {
                // Detect is called with null; copterAlerted limits this to one alert per building.
                copter.Detect(null);
            }
            this.copterAlerted = true;
        }
    }
}

/// <summary>
/// Fades one floor light's tint from the untaken colour to the captured colour over timeToRed
/// seconds after activation; BuildingCop ticks it every frame.
/// </summary>
public class LightInst
{
    public Material lightMat;
    float actTimeToRed = 0;
    float timeToRed = 1.0f;
    public bool transitionDone = false;
    public Color lightCopBuildingUntaken;
    public Color lightCopBuilding;
    public bool activated = false;

    public void UpdateLight()
    {
        if (activated)
        {
            if (!transitionDone)
            {
                if (actTimeToRed < timeToRed)
                {
                    actTimeToRed += Time.deltaTime;
                    // The last step can push the ratio past 1; Color.Lerp clamps it, and the next
                    // frame marks the transition done.
                    lightMat.SetColor("_TintColor", Color.Lerp(lightCopBuildingUntaken, lightCopBuilding, actTimeToRed / timeToRed));
                }

                else
                {
                    transitionDone = true;
                }
            }
        }
    }
}
