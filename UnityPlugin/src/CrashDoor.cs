/*
 * Drives a destructible door. Damage lowers a random Health, flashes and jitters the parts, adds
 * fires and lowers height; at zero Health, Collapse turns every part into launched debris and
 * removes the obstacles. All parts share one copied material that Damage and
 * UpdateDestructiblePart tint. Doors with NewCrashDoors unset also show the required rioter count
 * on two texts, each with a grid of icons that fills while CanBeTakenDown is positive. Attached
 * cameras keep sweeping around their start direction until the door falls.
 */
using UnityEngine;
using System.Collections.Generic;

public class CrashDoor : MonoBehaviour
{
    public bool NewCrashDoors;

    public Transform[] Cameras;
    Vector3[] StartCamVectors;
    Vector3[] TargetCamVectors;
    float[] CameraTimers;

    public Transform[] Obstacles;
    public Transform[] Parts;
    public TextMesh[] Texts;

    [Range(0, 99)]
    public int RioterMin;
    public Transform[] Triggers;
    public bool collapsed;
    public float Shake = 0;
    Vector3[] startpartpos;
    private ParticleSystem partElectricityCam;
    /// <summary>
    /// Counts down by one per second; while it is positive, the old-style gauge fills and the texts
    /// blink.
    /// </summary>
    public float CanBeTakenDown = 0;
    float FillGauge = 1;
    float Blink;
    float starttextsize;
    public Transform Filler;
    public Color FillerFull;
    public Color FillerEmpty;
    /// <summary>
    /// Two rows, one per text transform, each holding one icon per required rioter.
    /// </summary>
    Transform[,] Fillers;
    public Vector3 fillercenter;
    public float WSpacing;
    public float HSpacing;
    public float IconWidth;
    public float IconHeight;
    public AnimationCurve Lines;
    float OldFillGauge;
    public int MinHealth;
    public int MaxHealth;
    public int Health;
    List<Transform> fires = new List<Transform>();
    /// <summary>
    /// Starts at 1 and drops by 0.05 per hit; it drives the red tint and the staged explosions once
    /// Health is gone.
    /// </summary>
    float height = 1;
    Material doormat;

    void Start()
    {
        name = "CrashDoor";
        startpartpos = new Vector3[Parts.Length];
        for (int i = 0; i < startpartpos.Length; i++)
        {
            startpartpos[i] = Parts[i].localPosition;
        }

        StartCamVectors = new Vector3[Cameras.Length];
        TargetCamVectors = new Vector3[Cameras.Length];
        CameraTimers = new float[Cameras.Length];
        for (int i = 0; i < Cameras.Length; i++)
        {
            StartCamVectors[i] = Cameras[i].forward;
            TargetCamVectors[i] = StartCamVectors[i];
            CameraTimers[i] = Random.Range(1.0f, 3.0f);
        }

        if (!NewCrashDoors)
        {
            Texts[0].text = RioterMin.ToString();
            Texts[1].text = RioterMin.ToString();
            starttextsize = Texts[0].characterSize;
            GenerateFiller(new Transform[2] { Texts[0].transform, Texts[1].transform }, RioterMin);
        }
        Triggers[0].GetComponent<BuildingTrigger>().nbRiotersToDestroy = RioterMin;
        Triggers[1].GetComponent<BuildingTrigger>().nbRiotersToDestroy = RioterMin;
        partElectricityCam = this.GetComponentInChildren<ParticleSystem>();

        // The integer overload of Random.Range excludes its upper bound, hence the + 1 so that
        // MaxHealth itself can be drawn.
        Health = Random.Range(MinHealth, MaxHealth + 1);

        // The door's parts share a copy of the first part's material, so tinting it leaves objects
        // that use the original material unchanged.
        doormat = (Material)Instantiate(Parts[0].GetComponent<Renderer>().material);
        panelrender = Parts[0].GetComponent<Renderer>();
        doorrender = Parts[1].GetComponent<Renderer>();
        doorrender.material = doormat;
        panelrender.material = doormat;

        if (!NewCrashDoors)
        {
            wallrender = Parts[2].GetComponent<Renderer>();
            wallrender.material = doormat;
        }
    }

    void Update()
    {
        // Remembered so that the icons and texts are refreshed only on frames where the gauge
        // moved.
        OldFillGauge = FillGauge;

        CanBeTakenDown = Mathf.Max(0, CanBeTakenDown - Time.deltaTime);
        // Cycles from 0 to 1 three times per second and drives the text flashing.
        Blink += Time.deltaTime * 3;
        Blink = Blink % 1;

        if (!collapsed && !NewCrashDoors)
        {
            if (CanBeTakenDown == 0)
            {
                Texts[0].color = Color.white;
                Texts[1].color = Color.white;
                Texts[0].characterSize = starttextsize;
                Texts[1].characterSize = starttextsize;

                // The gauge drains at 2 per second, so full to empty takes half a second; it fills
                // at the same rate below.
                FillGauge = Mathf.Max(0, FillGauge - Time.deltaTime * 2);
            }
            else
            {
                Texts[0].color = Color.Lerp(Color.white, Color.black, Mathf.Sin(Blink * Mathf.PI));
                Texts[1].color = Color.Lerp(Color.white, Color.black, Mathf.Sin(Blink * Mathf.PI));

                FillGauge = Mathf.Min(1, FillGauge + Time.deltaTime * 2);
            }
        }


        if (Shake > 0)
        {
            Shake = Mathf.Max(0, Shake - Time.deltaTime);

            for (int i = 0; i < Parts.Length; i++)
            {
                if (Parts[i] != null)
                {
                    // Each part jitters within a sphere of radius Shake × 1.5 around its start
                    // position while Shake decays by one per second; parts nulled by a collapse
                    // are skipped.
                    Parts[i].localPosition = startpartpos[i] + Random.insideUnitSphere * Shake * 1.5f;
                }
            }
        }

        if (!collapsed)
        {
            if (!NewCrashDoors)
            {

                // Fillers has two rows, so half its length is the icon count per row, which is
                // RioterMin.
                int maxWidth = Fillers.Length / 2;
                if (OldFillGauge != FillGauge)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        for (int j = 0; j < maxWidth; j++)
                        {
                            // Lights the gauge's share of the active rioters, e.g. a gauge of 0.5
                            // with 6 active rioters lights icons 0 to 2.
                            if (j < FillGauge * PlayerController.nbActiveRioters)
                            {
                                Fillers[i, j].GetComponent<SpriteRenderer>().color = FillerFull;
                            }
                            else
                            {
                                Fillers[i, j].GetComponent<SpriteRenderer>().color = FillerEmpty;
                            }
                        }
                    }
                    // Shows how many rioters are still missing, never below 0, e.g. RioterMin 10,
                    // gauge 1 and 4 active rioters gives 6.
                    Texts[0].text = ((int)Mathf.Max(0, RioterMin - FillGauge * PlayerController.riotersActive.Count)).ToString();
                    Texts[1].text = ((int)Mathf.Max(0, RioterMin - FillGauge * PlayerController.riotersActive.Count)).ToString();
                }
            }

            for (int i = 0; i < Cameras.Length; i++)
            {
                // Each frame eases the camera a tenth of the remaining gap toward its target; the
                // target is rerolled every 1 to 2 seconds within ±30 degrees of pitch and yaw
                // around the start direction.
                Cameras[i].forward += (TargetCamVectors[i] - Cameras[i].forward) / 10;

                CameraTimers[i] -= Time.deltaTime;
                if (CameraTimers[i] <= 0)
                {
                    CameraTimers[i] = Random.Range(1, 2f);
                    TargetCamVectors[i] = Quaternion.Euler(new Vector3(Random.Range(-30f, 30f), Random.Range(-30f, 30f), 0)) * StartCamVectors[i];
                }
            }
        }

        if (!collapsed)
        {
            UpdateDestructiblePart();
        }
    }

    public void Collapse(Vector3 crashdirection)
    {
        collapsed = true;
        GetComponent<DoorOpenCheck>().Open = true;
        for (int i = 0; i < Parts.Length; i++)
        {
            if (Parts[i] != null)
            {
                // Each part must carry a Collider and a DestructibleStructPart; setting
                // CanBeCleaned lets characters clear the debris later.
                Parts[i].gameObject.AddComponent<Rigidbody>();
                Parts[i].GetComponent<Rigidbody>().velocity = (crashdirection + Vector3.up) * 10;
                Parts[i].GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
                Parts[i].GetComponent<DestructibleStructPart>().CanBeCleaned = true;
                Parts[i].gameObject.AddComponent<Script_DoorPart>();
                Parts[i].parent = null;
                Parts[i].GetComponent<Collider>().enabled = true;
                // Nulling the slot detaches the debris from this door, so later loops over Parts
                // skip it.
                Parts[i] = null;
            }
        }
        for (int i = 0; i < Obstacles.Length; i++)
        {
            if (Obstacles[i] != null)
            {
                Destroy(Obstacles[i].gameObject);
            }
        }
        GetComponent<Collider>().enabled = false;

        Sound.Manager.BuildingOnGround.Play();
        AnarCam.instance.Shake(1.0f, 0.8f);
        partElectricityCam.Play();
        for (int i = 0; i < Cameras.Length; i++)
        {
            Destroy(Cameras[i].transform.GetChild(0).gameObject);
        }
    }

    public void GenerateFiller(Transform[] parent, int number)
    {
        if (Fillers != null)
        {
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < Fillers.Length / 2; j++)
                {
                    Destroy(Fillers[i, j].gameObject);
                }
            }
        }

        // The Lines curve maps the icon count to a row count and must yield at least 1, e.g. 7
        // icons with a curve value of 2.4 gives 2 lines, 4 icons per line, widthOffset 1.5 and
        // lineOffset 0.5.
        int nbLines = (int)Mathf.Floor(Lines.Evaluate(number));

        float lineOffset = (nbLines - 1) / 2.0f;

        int maxWidth = (int)Mathf.Ceil((float)number / (float)nbLines);

        float widthOffset = ((float)maxWidth - 1) / 2.0f;

        Fillers = new Transform[2, number];
        // Shrinks the icons so that the grid's wider or taller extent fits within one unit.
        float sizeOffset = Mathf.Min(1f / (float)(IconWidth * maxWidth), 1f / (float)(IconHeight * nbLines));
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < number; j++)
            {
                Fillers[i, j] = (Transform)Instantiate(Filler);
                Fillers[i, j].parent = parent[i];
                Fillers[i, j].localScale = Vector3.one * sizeOffset;
                Fillers[i, j].localRotation = Quaternion.Euler(Vector3.zero);
                // The column is j % maxWidth and the row is j / maxWidth (integer division before
                // the cast); e.g. icon 5 of 7 sits in column 1, row 1, and the offsets centre the
                // grid.
                Fillers[i, j].localPosition = fillercenter + ((-widthOffset + j % maxWidth)*WSpacing * Vector3.right * sizeOffset) + ((-lineOffset + Mathf.Floor((float)(j / maxWidth))) * HSpacing * Vector3.up * sizeOffset);
            }
        }

    }
    float Hit;

    public void Damage()
    {
        // Hits count only while the door stands and has Health left; with the BigExplosions skill
        // unlocked, the first hit drops Health straight to zero.
        if (Health > 0 && !collapsed)
        {
            Hit = 1;
            Health -= 1;
            if (BoulonTech.Instance.skill_BigExplosions.Unlocked)
                Health = 0;
            height -= 0.05f;
            if (Health == 0)
            {
                doormat.SetColor("_Color", Color.white);
                Particle.manager.Electricity.PlayOneShotRotation(this.transform.position + this.transform.right * Random.Range(-3f, 3f), -Vector3.down);
                Sound.Manager.Electricity.Play();
                // Collapses toward a random direction within radius 2 and spawns two explosions at
                // random points across the door.
                Collapse(Random.insideUnitSphere * 2);
                for (int i = 0; i < 2; i++)
                {
                    ManagerGame.instance.Explosion(transform.position + transform.up * Random.Range(1f, 3f)+transform.forward*Random.Range(-3f,3f), 0f, false, 1 , Particle.manager.ExplosionSimple, gameObject);
                }
            }
            else
            {
                GameObject fire = Particle.manager.MiniFire.GetOne(true);
                // The integer Random.Range yields 0, 1 or 2, so Parts must hold at least three
                // entries here.
                fire.transform.parent = Parts[(int)Mathf.Floor(Random.Range(0, 3))];
                for (int i = 0; i < Parts.Length; i++)
                {
                    Parts[i].localRotation = Quaternion.Euler(new Vector3(270 + Random.Range(-2.0f, 2.0f), Random.Range(-2.0f, 2.0f), Random.Range(-2.0f, 2.0f)));
                }
                //[0] = side Parts[1] = front, [2] = wall
                if (fire.transform.parent == Parts[0])
                {
                    fire.transform.localPosition = new Vector3(Random.Range(-.1f, .1f), Random.Range(-3f, 3f), Random.Range(4, 6f));
                }
                if (fire.transform.parent == Parts[1])
                {
                    fire.transform.localPosition = new Vector3(Random.Range(-.3f, .3f), Random.Range(-2.5f, 2.5f), Random.Range(0, 3f));
                }
                if (fire.transform.parent == Parts[2])
                {
                    // The first factor is -1 or +1, which puts the fire on one face of the wall or
                    // the other, 3.5 to 6 units out.
                    fire.transform.localPosition = new Vector3(Random.Range(-.1f, .1f), Random.Range(0, 3.5f), (-1 + Random.Range(0, 2) * 2) * Random.Range(3.5f, 6f));
                }
                fires.Add(fire.transform);
            }
            AnarCam.instance.Shake(0.3f, 0.8f);
            Sound.Manager.BuildingHit.Play();
        }
    }

    public void UpdateDestructiblePart()
    {
        // While Health is gone and the door still stands, height shrinks by a tenth per frame and
        // snaps to 0 once it falls below 0.05.
        if (Health <= 0)
        {
            if (height < 0.05f)
                height = 0;
            else
            {
                float prevValue = height;
                height -= height / 10;
                // A burst fires each time height crosses a multiple of 1/8, e.g. going from 0.8 to
                // 0.72 moves floor(height × 8) from 6 to 5.
                if (Mathf.Floor(prevValue * 8) != Mathf.Floor(height * 8))
                {
                    Particle.manager.ExplosionSimple.PlayOneShot(this.transform.position + this.transform.right * Random.Range(-5f, 5f) + this.transform.up * Random.Range(0.5f, 1));
                    Sound.Manager.ExplosionLight.Play();
                    AnarCam.instance.Shake(0.3f, 0.8f);
                    Sound.Manager.PropDestroy.Play();
                }
            }
        }

        if (Hit > 0)
        {
            // The flash lasts half a second; floor(Hit × 5) steps 5, 4 … 0, giving red emission on
            // odd steps and black on even ones.
            Hit = Mathf.Max(0, Hit - Time.deltaTime * 2);
            if (Mathf.Floor(Hit * 5) % 2 == 0)
            {
                doormat.SetColor("_EmissionColor", Color.black);
            }
            else
            {
                doormat.SetColor("_EmissionColor", new Color(156 / 255.0f, 0 / 255.0f, 0 / 255.0f));
            }
            for (int i = 0; i < Parts.Length; i++)
            {
                Parts[i].localPosition = startpartpos[i] + Random.insideUnitSphere * Hit * 0.3f;
            }
        }
        blink += Time.deltaTime;
        blink = blink % 1;
        // Tints toward red by (1 - height) times a once-per-second pulse; Color.Lerp clamps the
        // factor to 0–1, so an unhit door at height 1 stays white.
        if (Health > 0)
            doormat.SetColor("_Color", Color.Lerp(Color.white, Color.red, (1 - height) * (.5f + Mathf.Sin(blink * Mathf.PI * 2))));
    }
    Renderer doorrender;
    Renderer panelrender;
    Renderer wallrender;
    float blink;
}
