using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script qui permet aux bouées de tsunami de flotter en étant dirigé vers un willay
/// </summary>
public class BossSharkBuoy : MonoBehaviour
{
    /// <summary>
    /// Determine si les participants n'arrivant pas à être soulevé
    /// </summary>
    public bool elevate;
    /// <summary>
    /// Contiens le transform du graph
    /// </summary>
    public Transform graph;
    /// <summary>
    /// Vrai transform de l'objet pour les animations de gonflettes
    /// </summary>
    Transform trueGraph;
    /// <summary>
    /// Quaternion interpolé en fonction de la position de l'objet par rapport au sol
    /// </summary>
    public Quaternion rotationToGet;
    /// <summary>
    /// Layers sur lesquelles va raycast ça position sur le sol pour déterminer où poser l'objet.
    /// </summary>
    public LayerMask layers;
    /// <summary>
    /// Position de l'objet la dernière frame (pour le détecter le contact avec le sol)
    /// </summary>
    public Vector3 oldPosition;

    /// <summary>
    /// Liste des rioters sauvé par la bouée
    /// </summary>
    public List<CuteRioter> safeCuteRioters = new List<CuteRioter>();
    //Rayon causant le gonflage des participants ciblés
    public float buoySize = 5f;


    bool shouldDetectFloor;
    float timeFloor = 0.5f;
    float actTimeFloor;

    bool canSurf;
    float radiusSurf = 12f;
    Vector3 centerOfIsland;

    //Transform de la dernière wave d'eau touchée
    Transform currentWave;

    //Savoir si l'objet à touché une wave
    bool hadCurrentWave;


    //Effet de gonflage/dégonflage
    float Gonflette = 0;
    public AnimationCurve GonfletteCurve;
    float GonfleBounce = 1f;

    public ParticleSystem partDegonfle;

    void Start()
    {
        // Buoy reach scales with the object's x scale only, e.g. a collider radius of 2.5 at scale
        // 2 gives 5; Elevate compares rioter distance against this.
        buoySize = GetComponent<SphereCollider>().radius * transform.localScale.x;
        graph = transform.FindChild("Graph");
        // trueGraph must be the first child of Graph; the inflate scale is applied to it so that
        // the tilt set on graph stays separate.
        trueGraph = graph.GetChild(0);
        rotationToGet = graph.transform.rotation;
        centerOfIsland = SharkBoss.instance.centerOfIsland.position;
    }

    void Update()
    {
        RaycastHit hit = new RaycastHit();
        //Cast pour savoir sur quel surface l'objet se trouve
        if (Physics.Raycast(transform.position + new Vector3(0f, 1f, 0f), Vector3.up * -1 * 10, out hit, 25, layers))
        {
            // Only surfaces above y 0 that carry a BossSharkTsunami count as a wave; any other hit
            // on the layers leaves position and currentWave unchanged.
            if (hit.point.y >= 0f && hit.transform.GetComponent<BossSharkTsunami>())
            {


                //Application des valeurs trouvés
                transform.position = hit.point + new Vector3(0f, 0f, 0f);
                // The graph's forward axis is aligned with the surface normal, so the mesh is
                // expected to face +Z as its up.
                rotationToGet = Quaternion.FromToRotation(Vector3.forward, hit.normal);
                currentWave = hit.transform;

                hadCurrentWave = true;
            }
        }
        //Vérifier si l'objet est dans le vide
        else if (hadCurrentWave)
        {
            // Fires once when the ray stops hitting: carried rioters are released and the wave
            // parent is dropped.
            hadCurrentWave = false;
            ClearSafeRioters();
        }

        //Vérifier si l'objet ne se trouve pas trop bas
        if (transform.position.y <= 0.5f)
        {


            //Pivoter l'objet
            rotationToGet = Quaternion.Euler(-90, 0f, 0f);

            // shouldDetectFloor only turns true after 0.5 s spent above 0.5, so a buoy that is
            // just dipping cannot trigger the ground contact.
            if (shouldDetectFloor)
            {
                //Contact avec le sol

                if (transform.position.y <= 0.05f)
                {
                    ClearSafeRioters();
                    shouldDetectFloor = false;
                    // Resetting the timer means the buoy has to stay up for another 0.5 s before
                    // the next ground contact can release anyone.
                    actTimeFloor = 0f;

                    // canSurf lets the buoy be picked up by the next wave even outside radiusSurf.
                    canSurf = true;


                    //Retirer la bouée de la wave parente si besoin (== la terre ou l'on se trouve)
                    if (transform.parent != null)
                    {
                        transform.parent = null;
                        currentWave = null;
                    }
                }
            }
        }
        //Timer avant de vérifier si l'objet touche le sol
        else
        {
            actTimeFloor += Time.deltaTime;
            if (actTimeFloor > timeFloor)
            {
                shouldDetectFloor = true;
            }
        }

        //Lancer le gonflage de l'objet
        if (oldPosition.y <= 0.05f)
        {
            // Take-off is the frame where the height crosses 0.05 going up; Elevate runs once per
            // crossing, not every frame.
            if (transform.position.y > 0.05f)
            {
                Elevate();
                // Restarting the bounce at 0 plays the curve again over 0.5 s, at twice deltaTime.
                GonfleBounce = 0f;
            }
        }

        //animation de gonflette
        //-----------------------------------------------------------------
        bool doScale = false;
        if (GonfleBounce < 1f)
        {
            doScale = true;
            GonfleBounce = Mathf.Min(1f, GonfleBounce + Time.deltaTime * 2);
        }

        // Inflation lasts about 0.33 s while airborne; deflation lasts 1 s at ground level, and
        // particles are emitted only during that second.
        if (transform.position.y > 0.05f)
        {

            if (Gonflette < 1f)
            {
                doScale = true;
                Gonflette = Mathf.Min(1f, Gonflette + Time.deltaTime * 3);
            }
        }
        else
        {
            if (Gonflette > 0)
            {
                partDegonfle.enableEmission = true;
                doScale = true;
                Gonflette = Mathf.Max(0f, Gonflette - Time.deltaTime);
            }
            else
            {
                partDegonfle.enableEmission = false;
            }
        }

        if (doScale)
        {
            float bounce = GonfletteCurve.Evaluate(GonfleBounce);

            // With the bounce at 0 and full inflation, the scale is (1, 1, 3); a positive bounce
            // widens x and y and flattens z.
            trueGraph.localScale = new Vector3(1f + bounce, 1f + bounce, (1f + Gonflette * 2) * (1f -bounce));
        }


        //La bouée se dirige vers le wlilay
        //Quand la bouée sort du tsunami, elle vas sur un willais
        #region Bouée vers willay

        if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z),new Vector3(centerOfIsland.x, 0, centerOfIsland.z)) < radiusSurf || canSurf)
        {
            // Parenting happens only once the wave has lifted the buoy above 6.5, so the buoy then
            // rides the wave.
            if (transform.position.y > 6.5f && currentWave != null)
            {
                transform.parent = currentWave;
                rotationToGet = Quaternion.Euler(-90, 0f, 0f);
                canSurf = false;
            }
        }

        if(currentWave != null)
        {
            // Steering ignores height and moves toward the wave's horizontal position at 5 units
            // per second.
            Vector3 look = (new Vector3(currentWave.transform.transform.position.x, transform.position.y, currentWave.transform.transform.position.z) - new Vector3(transform.position.x, transform.position.y, transform.position.z)).normalized;

            Vector3 newPosition = transform.position  + look * Time.deltaTime * 5f;

            // A step is dropped when it would leave radiusSurf + 8 (20 units) from the island
            // center, which keeps the buoy near the island.
            if (Vector3.Distance(new Vector3(newPosition.x, 0, newPosition.z), new Vector3(centerOfIsland.x, 0, centerOfIsland.z)) < radiusSurf + 8)
            {
                transform.position = newPosition;
            }

        }


        #endregion

        //Pivoter l'objet en fonction de la normal de la surface sur la quelle il se trouve
        graph.transform.rotation = Quaternion.Lerp(graph.transform.rotation, rotationToGet, Time.deltaTime * 5);

        // Must be stored last so that the next frame's take-off test sees this frame's final
        // height.
        oldPosition = transform.position;

    }

    /// <summary>
    /// Lever tous les participants d'une zone
    /// </summary>
    public void Elevate()
    {
        elevate = true;

        // The same rioter can be added twice if Elevate runs again before ClearSafeRioters, since
        // nothing checks safeCuteRioters for a match.
        foreach (CuteRioter carac in PlayerController.riotersActive)
        {
            if (Vector3.Distance(carac.transform.position, transform.position) < buoySize)
            {
                carac.NavMeshFree(true);
                // Parenting rioters to graph makes them follow the buoy's tilt and its wave ride.
                carac.transform.parent = graph;
                safeCuteRioters.Add(carac);
            }
        }
    }

    /// <summary>
    /// Arrête de lever les participants
    /// </summary>
    public void ClearSafeRioters()
    {
        foreach (CuteRioter carac in safeCuteRioters)
        {
            carac.NavMeshFree(false);
            carac.transform.parent = null;
        }
        safeCuteRioters.Clear();

        // Unparenting here also releases the buoy from its wave, whatever the reason for the
        // clear.
        transform.parent = null;
        currentWave = null;
    }


    public void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<CuteRioter>())
        {
            CuteRioter carac = other.GetComponent<CuteRioter>();
            if (carac.alive)
            {
                // Entering and leaving the buoy both play the same jump animation for living
                // rioters.
                carac.animator.SetTrigger("joyjumpTrigger");
            }

        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<CuteRioter>())
        {
            CuteRioter carac = other.GetComponent<CuteRioter>();
            if (carac.alive)
            {
                carac.animator.SetTrigger("joyjumpTrigger");
            }
        }
    }
}
