/*
 * Plays sound effects through a pool of sound objects owned by one Sound component. Awake sets the
 * static Manager, fills the pool with 30 instances and applies saved volumes. The serializable
 * SoundEffect_Simple, SoundEffect_Cluster and SoundEffect_Melody types hold clip, pitch and mixer
 * output settings, and route every play through Manager.Play or Manager.PlayLatency. Play takes
 * the first pooled object, or instantiates a new one when the pool is empty, moves it to the
 * position with z set to 0 and starts its AudioSource; PlayLatency sets it up with a delay
 * instead.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;

/// <summary>
/// One clip with a pitch range. Every play passes a null cluster, so no simultaneous cap applies.
/// </summary>
[Serializable]
public class SoundEffect_Simple
{
    public AudioClip mysound;
    public float MinPitch;
    public float MaxPitch;
    public AudioMixerGroup Output;

    public void Play(Vector3 pos)
    {
        // Random.Range with floats picks a pitch from MinPitch to MaxPitch, both ends included.
        Sound.Manager.Play(pos, mysound, UnityEngine.Random.Range(MinPitch, MaxPitch), Output, 1, null);
    }
    public void Play()
    {
        // Without a position, the sound plays at the manager's own position.
        Sound.Manager.Play(Sound.Manager.transform.position, mysound, UnityEngine.Random.Range(MinPitch, MaxPitch), Output, 1, null);
    }
    /// <summary>
    /// Plays at the given pitch and volume, skipping the random pitch range.
    /// </summary>
    public void Play(float pitch, float Volume = 1)
    {
        Sound.Manager.Play(Sound.Manager.transform.position, mysound, pitch , Output, Volume, null);
    }
    /// <summary>
    /// Goes through PlayLatency, which does not start the source itself and instead passes timer to
    /// the pooled Script_SoundEffect.
    /// </summary>
    public void LatencyPlay(float timer)
    {
        Sound.Manager.PlayLatency(Sound.Manager.transform.position, mysound, UnityEngine.Random.Range(MinPitch, MaxPitch), Output, 1, timer);
    }

}
/// <summary>
/// A set of interchangeable clips, one picked at random per play, optionally capped by
/// maxSimultaneous and optionally kept from repeating the previous pick.
/// </summary>
[Serializable]
public class SoundEffect_Cluster
{
    public AudioClip[] mysound;
    public float MinPitch;
    public float MaxPitch;
    public AudioMixerGroup Output;

    /// <summary>
    /// Sound.Play raises this only when maxSimultaneous is positive, compares it with that cap and
    /// hands the cluster to the pooled script.
    /// </summary>
    public int actPlayed;
    public bool notTheLastOne;

    /// <summary>
    /// Zero or a negative value means no cap; -1 is the default.
    /// </summary>
    public int maxSimultaneous = -1;

    /// <summary>
    /// Starts at 99, so the first pick is rerolled only if it lands on index 99.
    /// </summary>
    public int lastOne = 99;

    public void Play(Vector3 pos)
    {
        Sound.Manager.Play(pos, GetRandomSound(), UnityEngine.Random.Range(MinPitch, MaxPitch), Output, 1, this);
    }
    public void Play(Vector3 pos, float pitch)
    {
        Sound.Manager.Play(pos, GetRandomSound(), pitch, Output, 1, this);
    }
    public void Play()
    {
        Sound.Manager.Play(Sound.Manager.transform.position, GetRandomSound(), UnityEngine.Random.Range(MinPitch, MaxPitch), Output, 1, this);
    }
    /// <summary>
    /// Latency plays take no cluster, so they neither count toward actPlayed nor are capped by
    /// maxSimultaneous.
    /// </summary>
    public void LatencyPlay(float timer, float volume)
    {
        Sound.Manager.PlayLatency(Sound.Manager.transform.position, GetRandomSound(), UnityEngine.Random.Range(MinPitch, MaxPitch), Output, volume, timer);
    }
    public void LatencyPlay(float timer, float volume, float pitch)
    {
        Sound.Manager.PlayLatency(Sound.Manager.transform.position, GetRandomSound(), pitch, Output, volume, timer);
    }
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so indexes run from 0 to Length - 1;
    /// mysound needs at least one clip.
    /// </summary>
    public AudioClip GetRandomSound()
    {
        if (notTheLastOne)
        {
            //The next index shall not be the last one played
            int num = UnityEngine.Random.Range(0, mysound.Length);

            // Rerolls until the index differs from the last one. With a single clip, the Length
            // check ends the loop and the same clip repeats.
            while (num == lastOne && mysound.Length > 1)
            {
                num = UnityEngine.Random.Range(0, mysound.Length);
            }

            lastOne = num;

            return mysound[num];
        }
        else
        {
            return mysound[UnityEngine.Random.Range(0, mysound.Length)];
        }
    }
}

/// <summary>
/// Plays clips in the fixed order of SoundOrder, with pitches cycling through PitchOrder, one step
/// per play.
/// </summary>
[Serializable]
public class SoundEffect_Melody
{
    public AudioClip[] MySounds;
    public float[] PitchOrder;
    public int[] SoundOrder;
    public AudioMixerGroup Output;

    [HideInInspector]
    public int actPlayed;

    /// <summary>
    /// The step counter wraps at SoundOrder.Length after each play, so the pitch cycle also
    /// restarts at index 0 whenever the sound order wraps.
    /// </summary>
    private int sndplay;

    public int maxSimultaneous = -1;

    public void Play(Vector3 pos)
    {
        // Example with SoundOrder {0, 2, 1} and PitchOrder {1, 1.2}: steps 0, 1, 2 play clips 0,
        // 2, 1 at pitches 1, 1.2, 1, then step 0 comes again. Each SoundOrder entry wraps by
        // MySounds.Length, so an entry of 3 with two clips plays clip 1.
        Sound.Manager.Play(pos, MySounds[SoundOrder[sndplay % SoundOrder.Length] % MySounds.Length], PitchOrder[sndplay % PitchOrder.Length], Output, 1, null);
        sndplay = (sndplay + 1) % SoundOrder.Length;
    }
    public void Play()
    {
        Sound.Manager.Play(Sound.Manager.transform.position, MySounds[SoundOrder[sndplay % SoundOrder.Length] % MySounds.Length], PitchOrder[sndplay % PitchOrder.Length], Output, 1, null);
        sndplay = (sndplay + 1) % SoundOrder.Length;
    }
}

/// <summary>
/// Holds the inspector-assigned effects, the pool and the mixer; the effect types reach it through
/// the static Manager.
/// </summary>
public class Sound : MonoBehaviour
{


    /// <summary>
    /// Set in Awake and never cleared here. The last Sound to wake becomes the manager, and effect
    /// types need some Sound to have woken before they play.
    /// </summary>
    public static Sound Manager = null;

    public AudioMixerGroup DefaultSFXGroup;

    public Transform SoundPrefab;

    [HideInInspector]
    public List<Transform> Soundprefabs = new List<Transform>();

    // MENU 
    public SoundEffect_Simple Menu_Switch1;
    public SoundEffect_Simple Menu_Switch2;
    public SoundEffect_Simple Menu_Switch3;
    public SoundEffect_Simple Menu_Switch4;
    public SoundEffect_Simple Menu_Switch5;
    public SoundEffect_Simple Scratch;

    //BOOSS FIGHT 
    [Header("Boss Fights")]
    public SoundEffect_Simple Megacop_ShieldEquip;
    public SoundEffect_Simple Megacop_JumpBoost;
    public SoundEffect_Simple Megacop_Shieldbreak;
    public SoundEffect_Simple Megacop_Anger;
    public SoundEffect_Simple Megacop_GameOver;


    // DAMAGE
    [Header("Damages")]
    public SoundEffect_Simple BuildingHit;
    public SoundEffect_Simple BuildingFall;
    public SoundEffect_Simple BigLaser;
    public SoundEffect_Simple WindowHit;
    public SoundEffect_Simple WindowWipe;

    public SoundEffect_Simple LaserBeam;
    public SoundEffect_Simple LaserStart;

    public SoundEffect_Simple MonkeyScream;
    public SoundEffect_Cluster MonkeyDamage;

    public SoundEffect_Simple BuildingOnGround;

    public SoundEffect_Simple Dash;
    public SoundEffect_Simple StompCharge;
    public SoundEffect_Simple StompReady;
    public SoundEffect_Simple Stomp;
    public SoundEffect_Simple GaugeFill;
    public SoundEffect_Simple ExplosionLight;
    public SoundEffect_Simple ExplosionHeavy;
    public SoundEffect_Simple CopSwitch_On;
    public SoundEffect_Simple CopSwitch_Off;
    public SoundEffect_Simple Electricity;
    public SoundEffect_Simple Metal_Poc;
    public SoundEffect_Simple AntennaShutDown;
    public SoundEffect_Simple LaserContact;
    public SoundEffect_Simple LaserBzzzt;
    public SoundEffect_Simple LaserSciFi;
    public SoundEffect_Simple Clap;

    public SoundEffect_Simple Decapsule;
    public SoundEffect_Simple LoadSniper;
    public SoundEffect_Simple TakePhoto;
    public SoundEffect_Simple ShakeCan;
    public SoundEffect_Simple Spray;
    public SoundEffect_Simple SniperShot;
    public SoundEffect_Simple PickupProp;
    public SoundEffect_Simple ThrowProp;
    public SoundEffect_Simple SirenAlarm;

    public SoundEffect_Simple GUIGainRioter;
    public SoundEffect_Simple GUILoseRioter;

    public SoundEffect_Simple FlareLightUp;
    public SoundEffect_Simple Tambour;

    public SoundEffect_Simple Rioter_ReviveCharge;
    public SoundEffect_Simple Elastic_Tchoing;


    public SoundEffect_Simple BipAlarm;

    public SoundEffect_Melody MeleeFight;

    public SoundEffect_Simple RocketFire;

    public SoundEffect_Simple Dispenser;

    public SoundEffect_Melody MineActivate;

    public SoundEffect_Simple CoinDrop;
    public SoundEffect_Simple Anvil;
    public SoundEffect_Simple BipShort;
    public SoundEffect_Simple BipRapid;
    public SoundEffect_Simple Score_Great;
    public SoundEffect_Simple Score_Disappoint;

    public SoundEffect_Simple SmashCop;
    public SoundEffect_Simple SmashCopMute;

    public SoundEffect_Simple InsertCoin;
    public SoundEffect_Simple OpenCan;
    public SoundEffect_Simple UnlockCapa;
    public SoundEffect_Simple Blade;
    public SoundEffect_Simple Blade_Heavy;
    public SoundEffect_Simple FireWork;
    public SoundEffect_Simple ChargeTownUnlock;
    public SoundEffect_Simple GetSkill;
    public SoundEffect_Simple PowerUp;
    public SoundEffect_Simple EnergyFail;
    public SoundEffect_Simple FireWorkLaunch;
    public SoundEffect_Simple FireWorkExplode;

    public SoundEffect_Simple Sifflet;
    public SoundEffect_Simple MissionComplete;
    public SoundEffect_Simple PaperTorn;
    public SoundEffect_Simple BossDamage;

    //Jingles
    [Header("Jingles")]
    public SoundEffect_Simple Animal_Unlock;
    public SoundEffect_Simple VictoryTheme;
    public SoundEffect_Simple DeathTheme;

    public SoundEffect_Cluster Lampadaire;

    public SoundEffect_Simple WaterEmerge;
    public SoundEffect_Simple WaterSplash;

    public SoundEffect_Simple SasOpen;
    public SoundEffect_Simple OverHeat;

    public SoundEffect_Simple FrenzyBarFull;

    public SoundEffect_Simple CraneRelease;

    public SoundEffect_Simple MineDisengage;
    public SoundEffect_Simple MineEngage;

    public SoundEffect_Simple OverheatSizzle;
    public SoundEffect_Simple AntennaConvert;
    public SoundEffect_Simple AntennaDing;


    public SoundEffect_Simple GlassBreak;
    public SoundEffect_Simple HeavyGlassBreak;

    public SoundEffect_Simple Earthquake;

    public SoundEffect_Simple ShockwaveSand;
    public SoundEffect_Simple GeyserWarm;
    public SoundEffect_Simple GeyserOver;

    public SoundEffect_Simple BarrackOpen;

    public SoundEffect_Simple TingStar;

    public SoundEffect_Simple SmokeGrenadePoc;
    public SoundEffect_Simple SmokeGrenadeActivate;
    public SoundEffect_Simple LittleRocket;

    public SoundEffect_Cluster PropDestroy;

    //MONKEY DAY
    public SoundEffect_Simple EvilLaugh;
    public SoundEffect_Simple IronGate;
    public SoundEffect_Simple WalkSteps;
    public SoundEffect_Simple DoorOpen;
    public SoundEffect_Simple DoorClose;
    public SoundEffect_Simple MechaFusion;
    public SoundEffect_Simple MechaCall;
    public SoundEffect_Simple MechaDamage;
    public SoundEffect_Simple HeavyObject;
    public SoundEffect_Simple DramaticReveal;
    public SoundEffect_Simple PoofChara;
    public SoundEffect_Simple TreePull;
    public SoundEffect_Simple Gulp;
    public SoundEffect_Simple SpitBomb;
    public SoundEffect_Simple Whip;
    public SoundEffect_Simple WhipSnap;
    public SoundEffect_Simple RoboDrill;
    public SoundEffect_Simple RoboUnDrill;

    public SoundEffect_Simple BagCoins;
    public SoundEffect_Simple ComputerTurnOn;
    public SoundEffect_Simple BuildingGravel;
    public SoundEffect_Simple SpearShoot;
    public SoundEffect_Simple BassKick;
    public SoundEffect_Simple Shotgun;
    public SoundEffect_Simple GravelImpact;
    public SoundEffect_Simple AimDeviceLoad;
    public SoundEffect_Simple ElectricShock;
    public SoundEffect_Simple ElectricShockwave;
    public SoundEffect_Simple EquipWeapon;
    public SoundEffect_Simple Missile_Repop;
    public SoundEffect_Simple LaserWarp;
    public SoundEffect_Simple GunCock;
    public SoundEffect_Simple BulletShell;
    public SoundEffect_Simple PartyPooper;
    public SoundEffect_Simple BalloonBurst;
    public SoundEffect_Simple IceAppear;

    public SoundEffect_Simple DavClangs;
    public SoundEffect_Simple Thunder;
    public SoundEffect_Simple Whoosh;
    public SoundEffect_Simple EndingBreak;
    public SoundEffect_Simple MonkeyWalk;
    public SoundEffect_Simple Roulette;



    //AUDIOS RIOTERS

    public SoundEffect_Cluster CopTalk;
    public SoundEffect_Cluster CopSpiderTalk;
    public SoundEffect_Cluster CopGruntTalk;
    public SoundEffect_Cluster CopNinjaTalk;
    public SoundEffect_Cluster CopBoulderTalk;
    public SoundEffect_Cluster CopGrenadeerTalk;
    public SoundEffect_Cluster CopSteroidTalk;
    public SoundEffect_Cluster CopShieldTalk;

    public SoundEffect_Cluster RioterWihi;
    public SoundEffect_Cluster RioterWahou;
    public SoundEffect_Cluster Swoosh;
    public SoundEffect_Cluster PropImpact;
    public SoundEffect_Cluster RioterHit;
    public SoundEffect_Cluster RioterDeath;
    public SoundEffect_Cluster RioterAttack;
    public SoundEffect_Cluster riotHoy;
    public SoundEffect_Cluster rioter_song1;
    public SoundEffect_Cluster rioter_song2;
    public SoundEffect_Cluster rioter_song3;
    public SoundEffect_Cluster rioter_song4;
    public SoundEffect_Cluster CopterPilot;

    public SoundEffect_Cluster SploshFish;

    public SoundEffect_Cluster IceBreak;
    public SoundEffect_Cluster MetalHit;
    public SoundEffect_Cluster KeyboardType;

    public SoundEffect_Cluster BoosterStart;

    public SoundEffect_Cluster BossHandMetalHit; //COP
    public SoundEffect_Cluster ShieldRise; //COP
    public SoundEffect_Cluster ShieldDeflect; //COP

    public UnityEngine.Audio.AudioMixer mixer;
    void Awake()
    {
        //To prevent low pass filter leak
        mixer.SetFloat("LowPassFilter", 22000);

        // Clearing first drops any serialized entries, so the list holds only the instances
        // created below.
        Soundprefabs.Clear();
        Manager = this;
        for (int i = 0; i < 30; i++)
        {
            Transform newsnd = Instantiate(SoundPrefab);
            // Each new instance starts marked as not playing and is parented under the manager.
            newsnd.GetComponent<Script_SoundEffect>().soundplay = false;
            Soundprefabs.Add(newsnd);
            newsnd.parent = transform;
        }

        // Applies the saved volume settings to the mixer on startup.
        UpdateSoundVolume();
    }

    public void Play(Vector3 pos, AudioClip mysound, float pitchou, AudioMixerGroup output, float vol, SoundEffect_Cluster cluster = null)
    {
        // A missing output only logs a message; the clip still plays, with no mixer group.
        if (output == null) Debug.Log(mysound.name + "played with Sound.cs  has no output");

        if (cluster != null)
        {
            // Example: maxSimultaneous 3 with actPlayed 3 gives 4 > 3, so the play is dropped
            // before any pooled object is taken.
            if (cluster.actPlayed + 1 > cluster.maxSimultaneous && cluster.maxSimultaneous > 0) return;
        }
        Transform newsnd;
        // An empty pool grows by one new instance per call instead of refusing the play.
        if (Manager.Soundprefabs.Count <= 0)
        {
            newsnd = Instantiate(Manager.SoundPrefab);
            newsnd.transform.parent = transform;
        }
        else
        {
            newsnd = Manager.Soundprefabs[0];
            Manager.Soundprefabs.RemoveAt(0);
        }
        // Only x and y are kept, so every sound sits at z 0.
        newsnd.position = new Vector3(pos.x, pos.y, 0);
        Script_SoundEffect script = newsnd.GetComponent<Script_SoundEffect>();
        script.soundplay = true;
        if (cluster != null)
        {
            // Only capped clusters are counted and attached to the pooled script.
            if (cluster.maxSimultaneous > 0)
            {
                cluster.actPlayed++;
                script.cluster = cluster;
            }
        }
        else script.cluster = null;
        AudioSource aud = newsnd.GetComponent<AudioSource>();
        aud.clip = mysound;
        aud.Play();
        aud.pitch = pitchou;
        aud.volume = vol;
        aud.outputAudioMixerGroup = output;
    }


    public void PlayLatency(Vector3 pos, AudioClip mysound, float pitchou, AudioMixerGroup output, float vol, float latency)
    {
        Transform newsnd;
        if (Manager.Soundprefabs.Count <= 0)
        {
            newsnd = Instantiate(Manager.SoundPrefab);
            newsnd.transform.parent = transform;
        }
        else
        {
            newsnd = Manager.Soundprefabs[0];
            Manager.Soundprefabs.RemoveAt(0);
        }
        newsnd.position = new Vector3(pos.x, pos.y, 0);
        newsnd.GetComponent<Script_SoundEffect>().soundplay = true;
        // Stores the delay on the pooled script; unlike Play, this method does not call
        // AudioSource.Play.
        newsnd.GetComponent<Script_SoundEffect>().timer = latency;
        AudioSource aud = newsnd.GetComponent<AudioSource>();
        aud.GetComponent<AudioSource>().clip = mysound;
        aud.GetComponent<AudioSource>().pitch = pitchou;
        aud.GetComponent<AudioSource>().volume = vol;
        aud.GetComponent<AudioSource>().outputAudioMixerGroup = output;
    }


    /// <summary>
    /// Converts the saved 0 to 9 settings (default 9) into mixer decibels, since (value + 1) / 10
    /// gives 0.1 to 1.0. Music maps onto -52 to 0 dB, so a setting of 4 gives 0.5 and -26 dB. The
    /// other groups map onto -40 to 0 dB, so 9 gives 0 dB.
    /// </summary>
    public void UpdateSoundVolume()
    {
        float gamemusic = (SaveLoad.GetInt("Settings_MusicVol", 9) + 1) / 10.0f;
        float gamefx = (SaveLoad.GetInt("Settings_GameVol", 9) + 1) / 10.0f;

        float musicconvert = Mathf.Lerp(-52.0f, 0.0f, gamemusic);
        // The -80 dB mute happens only when a stored value of -1 makes the fraction 0.
        if (gamemusic == 0.0f) musicconvert = -80.0f;

        float gameconvert = Mathf.Lerp(-40.0f, 0.0f, gamefx);
        if (gamefx == 0.0f) gameconvert = -80.0f;



        mixer.SetFloat("Volume_Music", musicconvert);

        // Crowd, sound effects, GUI and ambient all share the one game volume setting.
        mixer.SetFloat("Volume_Crowd", gameconvert);
        mixer.SetFloat("Volume_Sfx", gameconvert);
        mixer.SetFloat("Volume_GUI", gameconvert);
        mixer.SetFloat("Volume_Ambient", gameconvert);
    }
}
