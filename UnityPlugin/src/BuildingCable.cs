/*
 * Builds and animates a sagging cable between two linked ends. The end that owns the line draws it
 * and, for frozen cables, also spawns stalactites and a trigger volume beneath it. Start anchors
 * each end to a nearby building level or electric pylon. Break, reached through
 * BuildingLevel.BreakCables, frees an end so that Update swings it toward the other end, redraws
 * the line through whichever end owns the LineRenderer, and then destroys both ends. Both ends
 * read each other's fields, so linkcable must point both ways for most of this to run.
 */
using UnityEngine;

public class BuildingCable : MonoBehaviour
{
    public bool DisableStalactites = false;

    public bool FrozenCable = false;
    /// <summary>
    /// The other end of the cable; most of the logic here runs only when this reference points back
    /// to this end.
    /// </summary>
    public BuildingCable linkcable;
    private LineRenderer line;
    private bool isfixed;
    private BuildingLevel mylevel;
    /// <summary>
    /// Detach progress from 0 to 1, advanced in Update once the end is freed; ReDraw also uses it
    /// to flatten the sag.
    /// </summary>
    private float detachpos;
    /// <summary>
    /// Recorded before any snap to a pylon in Start, so the detach swing starts from the placed
    /// position.
    /// </summary>
    private Vector3 startpos;
    /// <summary>
    /// Cable length, set only on the end that builds the line; on the other end it stays zero.
    /// </summary>
    private float lengthadd;
    public Material matcable;
    public Material matcablefrozen;
    /// <summary>
    /// First child, holding the particle system that plays on break; it is detached before this
    /// object is destroyed.
    /// </summary>
    private Transform parts;

    [HideInInspector]
    public bool Unbreakable;
    [HideInInspector]
    public Transform StalactitePrefab;
    [HideInInspector]
    public Transform MiniStalactitePrefab;
    [HideInInspector]
    public Mesh[] MiniStalactiteGraphs;

    //Runtime instances
    private Stalactite[] stalactites;
    private Transform[] ministalactite;
    /// <summary>
    /// Guards StalacBreak so it does its work once, even though Break calls it on both ends.
    /// </summary>
    private bool StalactitesFallen;

    // Use this for initialization
    void Start()
    {
        parts = transform.GetChild(0);
        startpos = this.transform.position;
        // The end's own renderer is hidden, so the cable is seen only through the LineRenderer.
        GetComponent<Renderer>().enabled = false;
        // Only mutually linked ends take part; an end whose link does not point back gets no line,
        // no anchor and no stalactites.
        if (linkcable != null && linkcable.linkcable == this)
        {

            //Only one of these instantiated them
            if (transform.position.y > linkcable.transform.position.y ||
                transform.position.y == linkcable.transform.position.y && transform.position.x > linkcable.transform.position.x)
            {
                // The higher end builds the line and decorations; at equal height the end with the
                // larger x does. So of two ends at different positions, only one builds them.
                lengthadd = Vector3.Distance(transform.position, linkcable.transform.position);

                //Compute the cable direction
                Vector3 CableDir = transform.position - linkcable.transform.position;
                // Flattened to the horizontal plane so stalactite orientation ignores the height
                // difference between the ends.
                CableDir = new Vector3(CableDir.x, 0, CableDir.z).normalized;

                //For frozen cables, we fwrite a collider
                if (FrozenCable && !DisableStalactites)
                {
                    // Facing the other end makes the collider's local +z axis run along the cable.
                    transform.forward = -CableDir;

                    BoxCollider collider = gameObject.AddComponent<BoxCollider>();
                    collider.isTrigger = true;
                    // The box is 4 wide, as tall as this end's world height and as long as the
                    // cable; for example, an end at y 12 with a 20-long cable gives a size of (4,
                    // 12, 20).
                    collider.size = new Vector3(4f, transform.position.y, lengthadd);
                    // The center moves the box down by half its height and forward by half its
                    // length, so it hangs below the end and reaches toward the other end.
                    collider.center = new Vector3(0f, -collider.size.y / 2f, collider.size.z / 2f);
                }

                line = this.gameObject.AddComponent<LineRenderer>();
                line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                // Seven points; each is the straight lerp minus a sine sag of up to 1 unit, which
                // is zero at both ends (i 0 and 6) and full at the middle point (i 3).
                int num = 7;
                line.SetVertexCount(num);
                if (!FrozenCable)
                {
                    line.SetWidth(0.05f, 0.05f);
                    line.material = matcable;
                }

                else
                {
                    line.SetWidth(0.2f, 0.2f);
                    line.material = matcablefrozen;
                }

                Vector3 posStart = this.transform.position;
                Vector3 posEnd = linkcable.transform.position;

                for (int i = 0; i < num; i++)
                {
                    line.SetPosition(i, Vector3.Lerp(posStart, posEnd, i / (float)(num - 1)) - Mathf.Sin(Mathf.PI * i / (num - 1)) * Vector3.up * 1f);
                }


                // Seeding from the horizontal position makes the jitter below repeat identically
                // for the same placement; Abs keeps the % 1 fractions non-negative.
                float seed = this.transform.position.x + this.transform.position.z;
                seed = Mathf.Abs(seed);

                if (FrozenCable)
                {
                    /// <summary>
                    /// We spawn stalactites along the path, something like one every 2.5m
                    /// </summary>
                    if (!DisableStalactites)
                    {
                        // One stalactite per 2.5 units, rounded down: a 10-long cable gets 4, and
                        // a cable shorter than 2.5 gets none.
                        stalactites = new Stalactite[Mathf.FloorToInt((lengthadd / 2.5f))];
                        for (int i = 0; i < stalactites.Length; i++)
                        {
                            Transform SpawnedStal = UnityEngine.Object.Instantiate(StalactitePrefab);

                            //We set a random position along the cable
                            float pos = (i + 1 + Mathf.Lerp(-.5f, .5f, (i * 3.7f + seed) % 1)) / (stalactites.Length + 1);
                            // Slot i sits at (i+1)/(n+1), jittered by up to half a slot; for n 4
                            // and i 0 the fraction lands between 0.1 and 0.3, and the same sine
                            // sag as the line keeps it on the cable.
                            SpawnedStal.position = Vector3.Lerp(posStart, posEnd, pos) - Mathf.Sin(Mathf.PI * pos) * Vector3.up * 1f;
                            SpawnedStal.Rotate(Mathf.Lerp(0, 360, (i * 3.7f + seed) % 1) * Vector3.up);
                            // Scale ranges from 0.5 to 1, with an extra offset every few indices
                            // so it does not exactly track the rotation fraction.
                            SpawnedStal.localScale = Vector3.one * Mathf.Lerp(.5f, 1f, (i * 3.7f + seed + Mathf.Floor((i / 2.5f)) * 7.2f) % 1);
                            stalactites[i] = SpawnedStal.GetComponent<Stalactite>();
                            // Parenting to this end means destroying the cable also removes the
                            // stalactites.
                            SpawnedStal.transform.parent = this.transform;
                        }
                    }


                    /// <summary>
                    /// Mini stalactites, can also fall
                    /// </summary>
                    ministalactite = new Transform[Mathf.FloorToInt((lengthadd / 0.7f))];
                    // One mini stalactite per 0.7 units; slots divide by n+2 with jitter of up to
                    // a whole slot, and each sits 0.2 above the sag curve.
                    for (int i = 0; i < ministalactite.Length; i++)
                    {
                        Transform SpawnedMiniStal = UnityEngine.Object.Instantiate(MiniStalactitePrefab);

                        float pos = (i + 1 + Mathf.Lerp(-1f, 1f, (i * 5.37f + seed) % 1)) / (ministalactite.Length + 2);


                        SpawnedMiniStal.position = Vector3.Lerp(posStart, posEnd, pos) - Mathf.Sin(Mathf.PI * pos) * Vector3.up * 1f + Vector3.up * 0.2f;
                        // Local forward points up, and local up points along the horizontal cable
                        // direction.
                        SpawnedMiniStal.rotation = Quaternion.LookRotation(Vector3.up, CableDir);
                        ministalactite[i] = SpawnedMiniStal;
                        // Random.Range with int bounds picks index 0, 1 or 2, so only the first
                        // three meshes are used.
                        SpawnedMiniStal.GetComponent<MeshFilter>().mesh = MiniStalactiteGraphs[UnityEngine.Random.Range(0, 3)];
                        SpawnedMiniStal.transform.parent = this.transform;
                    }

                }
            }
            // Both linked ends run this anchor search within 0.5 units; the first matching
            // collider wins and the loop stops.
            Collider[] ColliderFound = Physics.OverlapSphere(transform.position, .5f);
            foreach (Collider cIt in ColliderFound)
            {
                if (cIt.tag == "BuildingLevel")
                {
                    // A fixed end is ignored by Update; the level keeps it in its cables list so
                    // BreakCables can free it later.
                    isfixed = true;
                    mylevel = cIt.GetComponent<BuildingLevel>();
                    mylevel.cables.Add(this);
                    break;
                }

                if (cIt.GetComponent<Props>() && cIt.GetComponent<Props>().electricPylone)
                {
                    // The end snaps to the pylon's first child after startpos has already been
                    // recorded.
                    transform.position = (cIt.transform.GetChild(0)).transform.position;
                    cIt.GetComponent<Props>().AddCable(this);
                    isfixed = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Unbreakable system, when a cable tells that is unbreakable, we inform everything connected to him also
        /// </summary>
        if (this.Unbreakable && this.linkcable != null)
        {
            // Pushes the flag to the linked end only.
            this.linkcable.Unbreakable = true;
        }

    }

    private void Update()
    {
        // Runs only for a freed, breakable, mutually linked end; Unbreakable keeps a cable in
        // place even after Break clears isfixed.
        if (!this.Unbreakable && !isfixed && linkcable != null && linkcable.linkcable == this)
        {
            // At 1.3 per second, the swing takes about 0.77 s and clamps at 1.
            detachpos = Mathf.Min(1f, detachpos + Time.deltaTime * 1.3f);
            // Moves from startpos to the other end, dipping by sin(pi*t) times half the cable
            // length; on the end without the line, lengthadd is zero, so that end travels in a
            // straight line.
            transform.position = Vector3.Lerp(startpos, linkcable.transform.position, detachpos) - Vector3.up * Mathf.Sin(Mathf.PI * detachpos) * lengthadd / 2;

            // The line lives on one end only, so the freed end redraws through whichever end owns
            // it.
            if (line)
            {
                this.ReDraw();
            }

            else
            {
                this.linkcable.ReDraw();
            }

            if (detachpos >= 1)
            {
                // Particles are aimed along the swing and unparented so they outlive the destroyed
                // ends.
                parts.forward = (transform.position - startpos);
                parts.GetComponent<ParticleSystem>().Play();
                parts.parent = null;

                parts.gameObject.AddComponent <ParticleDestroyAfterPlay>();
         
                // Both ends are destroyed together, taking their parented stalactites with them.
                Object.Destroy(gameObject);
                Object.Destroy(linkcable.gameObject);
            }
        }
    }

    public void Break()
    {
        // Only an anchored end with a link reacts; clearing isfixed is what lets Update start the
        // swing.
        if (isfixed && linkcable != null)
        {
            isfixed = false;
            parts.transform.forward = linkcable.transform.position - transform.position;
            parts.GetComponent<ParticleSystem>().Play();

            /// <summary>
            /// Falling stalactite support
            /// </summary>
            this.StalacBreak();
            this.linkcable.StalacBreak();
        }
    }

    public void StalacBreak()
    {
        if (!StalactitesFallen)
        {
            StalactitesFallen = true;


            // Ends that spawned no stalactites have null arrays and skip this step.
            if (stalactites != null)
                for (int i = 0; i < stalactites.Length; i++)
                {
                    if (stalactites[i] != null)
                    {
                        stalactites[i].ForceFall(false);
                    }
                }

            if (ministalactite != null)
                for (int i = 0; i < ministalactite.Length; i++)
                {
                    // Mini stalactites are removed rather than dropped.
                    Destroy(ministalactite[i].gameObject);
                }
        }
    }

    public void OnTriggerEnter(Collider col)
    {
        // A character or copter entering the trigger shakes the stalactites; removing the box
        // collider makes this happen only once.
        if(col.GetComponent<CuteCharacters>() || col.GetComponent<Copter>())
        {
            Destroy(this.GetComponent<BoxCollider>());

            if (stalactites != null)
                for (int i = 0; i < stalactites.Length; i++)
                {
                    if (stalactites[i] != null)
                    {
                        stalactites[i].Shake();
                    }
                }
        }
    }

    public void ReDraw()
    {
        Vector3 posStart = this.transform.position;
        Vector3 posEnd = linkcable.transform.position;
        int num = 7;
        for (int i = 0; i < num; i++)
        {
            if (line != null)
            {
                // The sag is scaled by 1 - detachpos: 1 unit before a break, 0.5 at half swing and
                // flat when the swing ends; with line null, nothing is drawn.
                line.SetPosition(i, Vector3.Lerp(posStart, posEnd, i / (float)(num - 1)) - Mathf.Sin(Mathf.PI * i / (num - 1)) * Vector3.up * (1 - detachpos));
            }
        }
    }         
}
