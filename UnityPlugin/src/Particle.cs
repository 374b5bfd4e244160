/*
 * Spawns particle-effect prefabs at world positions and removes the short-lived ones once they
 * finish. Awake stores this instance in the static manager field, picks a parent object for
 * spawned effects, and plays a set of MagicParticle effects once far below the scene. Play,
 * PlayRotation and GetOneShot instantiate a prefab, start its root ParticleSystem and add it to
 * systems_oneshot. Update then destroys each listed system once it and its children have stopped.
 * The two Get overloads return an instance without registering it, so the caller owns its
 * lifetime.
 */
using UnityEngine;
using System.Collections.Generic;

public class Particle : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so with several instances the last one to wake is the one stored here.
    /// </summary>
    public static Particle manager;

    public MagicParticle ExplosionSimple;
    public MagicParticle ExplosionHeavy;
    public MagicParticle ExplosionHeavyFast;
    public MagicParticle LevelDestroy;
    public MagicParticle MineSparkles;
    public MagicParticle BigSmokecircle;
    public MagicParticle ExplosionSimpleMega;
    public MagicParticle ExplosionHeavyMega;
    public MagicParticle BuildingDamageByExplosion;
    public MagicParticle Electricity;
    public MagicParticle Electricity_Small;
    public MagicParticle BigWaterSplash;
    public MagicParticle BossWaterSplash;

    public MagicParticle DashComet;
    public MagicParticle DashCometBoosted;

    public MagicParticle Detected;
    public MagicParticle Investigate;
    public MagicParticle DotDotDot;
    public MagicParticle Fear;
    public MagicParticle LoveStart;
    public MagicParticle LoveContinuous;
    public MagicParticle LoveEnd;

    public MagicParticle Stomp;
    public MagicParticle StompBoosted;

    public MagicParticle ShieldReady;
    public MagicParticle ShieldDeflect;

    public MagicParticle HitFeedback;
    public MagicParticle BattleStars;

    public MagicParticle SmokeDeath;
    public MagicParticle SmokeCircleDeath;
    public MagicParticle SimpleSmoke;
    public MagicParticle KillPropSmoke;
    public MagicParticle StunStars;
    public MagicParticle RadialLines;
    public MagicParticle SmokeNinjaStart;
    public MagicParticle SmokeNinjaEnd;
    public MagicParticle PopCop;
    public MagicParticle StompBossHand;

    public MagicParticle Critical;
    public MagicParticle Score100;
    public MagicParticle Score150;

    public MagicParticle Bounce1;
    public MagicParticle Bounce2;
    public MagicParticle Bounce3;
    public MagicParticle Bounce4;
    public MagicParticle Bounce5;
    public MagicParticle Bounce6;
    public MagicParticle Bounce7;
    public MagicParticle Bounce8;
    public MagicParticle Bounce9;

    public MagicParticle GruntShine;
    public MagicParticle CollapseSlice;
    public MagicParticle CollapseSliceFlash;

    public MagicParticle MiniFire;
    public MagicParticle RioterFlare;

    /// <summary>
    /// Parent for effects spawned by Play when no ManagerGame instance exists. GameMasterMenu wins
    /// if both named objects exist, and this stays null if neither is found, which leaves those
    /// effects at the scene root.
    /// </summary>
    Transform papaparticle;

    /// <summary>
    /// Effects that Update destroys once IsAlive(true) turns false; only Play, PlayRotation and
    /// GetOneShot add to it.
    /// </summary>
    List<ParticleSystem> systems_oneshot = new List<ParticleSystem>();

    void Awake()
    {
        manager = this;

        if (GameObject.Find("GameMaster"))
        {
            papaparticle = GameObject.Find("GameMaster").transform;
        }
        if (GameObject.Find("GameMasterMenu"))
        {
            papaparticle = GameObject.Find("GameMasterMenu").transform;
        }

        // The point (0, -200, 0), used for every warm-up play below.
        Vector3 posTemp = Vector3.up * -200;
        //precharge
        ExplosionSimple.PlayOneShot(posTemp);
        ExplosionHeavy.PlayOneShot(posTemp);
        Electricity.PlayOneShot(posTemp);
        Electricity_Small.PlayOneShot(posTemp);
        BigWaterSplash.PlayOneShot(posTemp);
        DashComet.PlayOneShot(posTemp);
        DashCometBoosted.PlayOneShot(posTemp);

        Detected.PlayOneShot(posTemp);
        Investigate.PlayOneShot(posTemp);
        DotDotDot.PlayOneShot(posTemp);
        Fear.PlayOneShot(posTemp);
        Stomp.PlayOneShot(posTemp);
        StompBoosted.PlayOneShot(posTemp);
        HitFeedback.PlayOneShot(posTemp);
        BattleStars.PlayOneShot(posTemp);
        SmokeDeath.PlayOneShot(posTemp);
        SmokeCircleDeath.PlayOneShot(posTemp);
        StunStars.PlayOneShot(posTemp);
        RadialLines.PlayOneShot(posTemp);

        SmokeNinjaEnd.PlayOneShot(posTemp);
        SmokeNinjaStart.PlayOneShot(posTemp);

        GruntShine.PlayOneShot(posTemp);
        CollapseSlice.PlayOneShot(posTemp);
        CollapseSliceFlash.PlayOneShot(posTemp);

        MiniFire.PlayOneShot(posTemp);

        Critical.PlayOneShot(posTemp);
        Score100.PlayOneShot(posTemp);
        Score150.PlayOneShot(posTemp);

        // Not every MagicParticle field is played here; for example ExplosionHeavyFast,
        // LevelDestroy and the Bounce fields are left out.
        BuildingDamageByExplosion.PlayOneShot(posTemp);

    }
    void Start()
    {

    }


    void Update()
    {
        // The break means at most one finished system is removed per frame, so several effects
        // that end together are destroyed over successive frames.
        for (int i = 0; i < systems_oneshot.Count; i++)
        {
            // Entries whose object was destroyed elsewhere compare equal to null under Unity's
            // equality and are skipped.
            if (systems_oneshot[i] != null)
            {
                // IsAlive(true) also checks child systems, so an effect is kept while any child
                // still has particles or will emit more.
                if (!systems_oneshot[i].IsAlive(true))
                {
                    GameObject.Destroy(systems_oneshot[i].gameObject);
                    systems_oneshot.RemoveAt(i);
                    i--;
                    break;
                }
            }
        }
    }

    public void Play(GameObject particles, Vector3 position)
    {
        // The prefab needs a ParticleSystem on its root object; otherwise GetComponent returns
        // null and the Play call below throws.
        GameObject eff = GameObject.Instantiate(particles);
        eff.transform.position = position;
        // Toggling the new instance off and then on leaves it active and runs its components'
        // enable callbacks again before Play is called.
        eff.SetActive(false);
        eff.SetActive(true);
        ParticleSystem effsys;
        effsys = eff.GetComponent<ParticleSystem>();
        effsys.Play();
        systems_oneshot.Add(effsys);


        // Assigning Transform.parent keeps the world position, so the position set above still
        // holds after reparenting.
        if (ManagerGame.instance != null)
        {
            eff.transform.parent = ManagerGame.instance.transform;
        }
        else
        {
            eff.transform.parent = papaparticle;
        }
    }
    /// <summary>
    /// Works like Play but also aims the effect's forward axis along forw, and it never reparents,
    /// so the instance stays at the scene root.
    /// </summary>
    public void PlayRotation(GameObject particles, Vector3 position, Vector3 forw)
    {
        GameObject eff = GameObject.Instantiate(particles);
        eff.transform.position = position;
        eff.transform.forward = forw;
        eff.SetActive(false);
        eff.SetActive(true);
        ParticleSystem effsys;
        effsys = eff.GetComponent<ParticleSystem>();
        effsys.Play();
        systems_oneshot.Add(effsys);
    }


    /// <summary>
    /// Returns an unregistered instance at the prefab's own position, and nothing here destroys it.
    /// With Autoplay false the system is not started by this call.
    /// </summary>
    public GameObject Get(GameObject particles, bool Autoplay)
    {
        GameObject eff = GameObject.Instantiate(particles);
        if (Autoplay)
        {
            ParticleSystem effsys;
            effsys = eff.GetComponent<ParticleSystem>();
            effsys.Play();
        }
        return eff;
    }
    /// <summary>
    /// Same as the two-argument Get, but moves the instance to pos before any playback.
    /// </summary>
    public GameObject Get(GameObject particles, bool Autoplay, Vector3 pos)
    {
        GameObject eff = GameObject.Instantiate(particles);
        eff.transform.position = pos;
        if (Autoplay)
        {
            ParticleSystem effsys;
            effsys = eff.GetComponent<ParticleSystem>();
            effsys.Play();
        }
        return eff;
    }
    /// <summary>
    /// The instance is registered for cleanup whether or not Autoplay is set. Update destroys it as
    /// soon as IsAlive(true) reports false, after which held references compare equal to null.
    /// </summary>
    public GameObject GetOneShot(GameObject particles, bool Autoplay, Vector3 pos)
    {
        GameObject eff = GameObject.Instantiate(particles);
        eff.transform.position = pos;
        eff.SetActive(false);
        eff.SetActive(true);
        if (Autoplay)
        {
            ParticleSystem effsys;
            effsys = eff.GetComponent<ParticleSystem>();
            effsys.Play();

        }
        systems_oneshot.Add(eff.GetComponent<ParticleSystem>());
        return eff;
    }
}
