/*
 * Controls one level of a building: it links itself to its owning Building, keeps one random
 * window light, and reacts to hits once it falls. While canDealDamages is on, a collapsed level
 * that touches a character deals heavy damage. Once the level calms down, the same touch removes
 * it through DestroyLevel, which plays pooled particles, shrinks the level and destroys it. The
 * first terrain hit shakes the camera and scatters debris decals. BreakCables frees the cables
 * registered here, and collapsed levels that no longer deal damage remove themselves after 30
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingLevel : MonoBehaviour
{
    /// <summary>
    /// Turned off after 5 s, or after 3 s once the rigidbody stands still.
    /// </summary>
    public bool canDealDamages = false;
    private float actTimeDealDamages = 0;
    private float timeDealDamages = 3.0f;

    private float actTimeDealDamagesSafe = 0;
    private float timeDealDamagesSafe = 5.0f;

    public bool shaked = false;
    public bool collapsed = false;
    public bool collapseSelf = false;
    public bool topLevel = false;

    public Transform lightSaved;
    public Building building;

    /// <summary>
    /// Time spent collapsed with canDealDamages off; at 30 s the level destroys itself.
    /// </summary>
    private float actTimeAutoDestroy = 0;
    private float timeAutoDestroy = 30.0f;

    internal Renderer myRenderer;

    /// <summary>
    /// Filled by BuildingCable.Start for cable ends within 0.5 units of this level, and emptied by
    /// BreakCables.
    /// </summary>
    [HideInInspector]
    public List<BuildingCable> cables;

    public bool LandMark;

    // Use this for initialization
    void Start()
    {
        gameObject.layer = 16;
        if (!LandMark)
        {
            // The owning Building is searched on the parent, then the grandparent, then the
            // great-grandparent; landmarks skip the search and keep any preset value.
            building = transform.parent.GetComponent<Building>();
            if (!building)
            {
                building = transform.parent.parent.GetComponent<Building>();
            }

            if (!building)
            {
                building = transform.parent.parent.parent.GetComponent<Building>();
            }
        }
        // Init the lights
        if (transform.FindChild("Lights") && transform.FindChild("Lights").gameObject.activeSelf)
        {
            // The result includes the Lights transform itself, so the random pick can land on it.
            Transform[] lights = transform.FindChild("Lights").GetComponentsInChildren<Transform>();
            lightSaved = lights[Random.Range(0, lights.Length)];

            if (lightSaved.name == "Lights")
            {
                // When the pick lands on the Lights root, no regular window light is kept.
                lightSaved = null;
            }

            foreach (Transform light in lights)
            {
                // Everything except the kept light, the root and the police light is destroyed.
                if (light != lightSaved && light.name != "Lights" && light.name != "immeublePolice_light")
                {
                    Object.Destroy(light.gameObject);
                }
            }
        }
        // Levels start kinematic, so physics does not move them.
        GetComponent<Rigidbody>().isKinematic = true;
        myRenderer = GetComponent<Renderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Re-enables the renderer and the kept light whenever they have been turned off.
        if (!myRenderer.enabled)
        {
            myRenderer.enabled = true;

            if (lightSaved)
            {
                lightSaved.GetComponent<Renderer>().enabled = true;
            }
        }


        if (canDealDamages)
        {
            // The 5 s limit counts from the first frame canDealDamages is on and is not reset
            // here.
            actTimeDealDamagesSafe += Time.deltaTime;
            if (actTimeDealDamagesSafe > timeDealDamagesSafe)
            {
                canDealDamages = false;
            }

            if (GetComponent<Rigidbody>())
            {
                actTimeDealDamages += Time.deltaTime;
                // The 3 s limit also requires a velocity of exactly zero.
                if (GetComponent<Rigidbody>().velocity.magnitude == 0 &&
                    actTimeDealDamages > timeDealDamages)
                {
                    canDealDamages = false;
                }
            }
        }

        else if (collapsed)
        {
            actTimeAutoDestroy += Time.deltaTime;
            if (actTimeAutoDestroy > timeAutoDestroy)
            {
                actTimeAutoDestroy = 0;
                DestroyLevel(true);
            }
        }
    }

    public void DestroyLevel(bool autoDestruct = false)
    {
        // Takes an object from the shared pool; toggling it off and on restarts it before the
        // particles play.
        GameObject go = Particle.manager.LevelDestroy.GetOne(false);
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;
        go.gameObject.SetActive(false);
        go.gameObject.SetActive(true);
        go.gameObject.AddComponent<ParticleDestroyAfterPlay>();
        go.GetComponent<ParticleSystem>().Play();

        // Shrinks over 0.5 s and is destroyed at 0.6 s, after the tween ends.
        iTween.ScaleTo(gameObject, new Vector3(0.1f, 0.1f, 0.1f), 0.5f);

        // Auto-destruction from the 30 s timer skips the camera shake and the sound.
        if (!autoDestruct)
        {
            AnarCam.instance.Shake(1.0f, 0.8f);
            Sound.Manager.BuildingOnGround.Play(Random.Range(0.8f, 1.4f), 1);
        }

        Object.Destroy(gameObject, 0.6f);
    }

    public void BreakCables()
    {
        ///
        /// Break strings and stun mode for TESLA
        /// 
        TeslaGrenade[] teslaInBuilding = GetComponentsInChildren<TeslaGrenade>();
        foreach (TeslaGrenade tesla in teslaInBuilding)
        {
            tesla.Detach(3.0f, false);
        }

        if (cables.Count > 0)
        {
            foreach (BuildingCable cableIt in cables)
            {
                cableIt.Break();
            }
        }

        // Clearing the list means a later call breaks nothing.
        cables.Clear();
    }

    void OnCollisionEnter(Collision OtherCollider)
    {
        LaserDevice mylaser = OtherCollider.gameObject.GetComponent<LaserDevice>();
        // Only intact, non-lethal lasers without a LaserProp break on contact.
        if (mylaser != null && !mylaser.Broken && !mylaser.Lethal && mylaser.GetComponent<LaserProp>() == null)
        {
            mylaser.Break();
        }
        // A collapsed level hitting a tagged character either kills it with 1000 damage while
        // still dangerous, or is removed itself.
        if (OtherCollider.gameObject.GetComponent<CuteCharacters>() && OtherCollider.transform.tag == "Character" && collapsed)
        {
            if (canDealDamages)
            {
                OtherCollider.gameObject.GetComponent<CuteCharacters>().DamagesReceived(1000, gameObject);
            }

            else
            {
                DestroyLevel();
            }
        }

        // Reacts to the first terrain hit only; shaked blocks later ones.
        if (!shaked && OtherCollider.transform.tag == "Terrain")
        {
            AnarCam.instance.Shake(1.0f, 0.8f);
            shaked = true;

            string suffixe = string.Empty;

            // The Paris level loads its own debris set through a name suffix.
            if (Application.loadedLevelName == "NiveauParis")
            {
                suffixe = "_paris";
            }

            // Integer Random.Range excludes the upper bound: this gives 1 or 2 decals, prefab
            // index 1 to 5 and offsets from -2 to 1.
            int debrisCount = Random.Range(1, 3);
            for (int i = 0; i < debrisCount; i++)
            {
                GameObject particle = Instantiate(
                    Resources.Load("Prefabs/Decals/plane" + suffixe + "_debris0" + Random.Range(1, 6),
                    typeof(GameObject)),
                    new Vector3(this.transform.position.x + Random.Range(-2, 2),
                    0f + Random.Range(0.00001f,0.00999f),
                    this.transform.position.z + Random.Range(-2, 2)),
                    Quaternion.identity) as GameObject;
                // Rotated -90 around x to lie flat, with a random yaw.
                particle.transform.Rotate(new Vector3(-90, Random.Range(0, 360), 0));
            }

            // Self-collapsing levels play a quieter landing sound and vanish at once.
            if (collapseSelf)
            {
                Sound.Manager.BuildingOnGround.Play(Random.Range(0.8f, 1.4f), 0.7f);
                Object.Destroy(gameObject);
            }
        }
    }
}
