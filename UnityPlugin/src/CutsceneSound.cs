/*
 * Plays timed cutscene audio. Each clip entry owns one AudioSource per delay, built in Start. Each
 * CutsceneSound.Play call advances Timer by the frame time and passes the previous and new times
 * to every clip. A clip fires a source when its delay, or a TimeLoop repeat after it, falls inside
 * that step. Crossing DelayClipStop also stops the listed clips on any active AudioSource.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class CutsceneSoundClip
{

    public string Name;
    public AudioClip clip;
    [Range(0f, 15f)]
    public float[] PlayDelays;
    [Range(0f, 3f)]
    public float TimeLoop = 1;
    [Range(0f, 1f)]
    public float PitchVariance;
    public bool Loop;
    [Range(0.1f, 3f)]
    public float PitchMultiplier = 1;
    [Range(0f, 1f)]
    public float Volume = 1;

    /// <summary>
    /// Holds one source per PlayDelays entry at the same index, filled by CutsceneSound.Start in
    /// play mode. Play and Stop need Start to have run.
    /// </summary>
    internal AudioSource[] sources;
    public bool SoundStays;

    public bool PlayDramaticEffect;
    public float DramaMoment;


    public void Play(float prevtimer, float timer)
    {
        for (int i = 0; i < PlayDelays.Length; i++)
        {
            // Fires when the delay falls in (prevtimer, timer]. A delay of 0 also fires on the
            // first step, where prevtimer is 0 and the strict > would miss it.
            if ((PlayDelays[i] > prevtimer && PlayDelays[i] <= timer) || (PlayDelays[i] == 0 && prevtimer == 0))
            {
                // The random factor lies in 1±PitchVariance; a variance of 0.2 with multiplier 1
                // gives a pitch from 0.8 to 1.2.
                sources[i].pitch = (1f + UnityEngine.Random.Range(-1f, 1f)*PitchVariance) * PitchMultiplier;
                if(sources[i].gameObject.activeInHierarchy)
                    sources[i].Play();
            }
            else if (timer >= PlayDelays[i] && TimeLoop != 0  && ((timer - PlayDelays[i]) % TimeLoop < (prevtimer - PlayDelays[i]) % TimeLoop))
            {
                // Reached from the else-if, this replays the sound when the time since the delay
                // wraps past a TimeLoop multiple. For example, with delay 1 and TimeLoop 1, a step
                // from 2.98 to 3.01 gives 2.01 % 1 = 0.01, which is below 1.98 % 1 = 0.98.
                sources[i].pitch = (1f + UnityEngine.Random.Range(-1f, 1f) * PitchVariance)*PitchMultiplier;
                if (sources[i].gameObject.activeInHierarchy)
                    sources[i].Play();
            }
        }
        if (PlayDramaticEffect)
        {
            // Triggers the drama effect once, on the step that crosses DramaMoment.
            if (DramaMoment > prevtimer && DramaMoment <= timer)
            {
                CuteSceneEngine.Instance.DramaEffect();
            }
        }
    }

    public void Stop()
    {
        for (int i = 0; i < PlayDelays.Length; i++)
        {
            sources[i].Stop();
        }
    }
}

[ExecuteInEditMode]
public class CutsceneSound : MonoBehaviour
{
	public bool DebugMode;

    [Range(0f, 10f)]
    public float Timer;
    public AudioMixerGroup Group;
    public CutsceneSoundClip[] Clips;

    public float DelayClipStop;

    public AudioClip[] clipstostop;

    void Start()
    {
        if (Application.isPlaying)
        {
            for(int i = 0; i < Clips.Length; i++)
            {
                // Sizes the sources to match PlayDelays, as Play and Stop index them by delay.
                Clips[i].sources = new AudioSource[Clips[i].PlayDelays.Length];
                for(int j = 0; j < Clips[i].sources.Length; j++)
                {
                    var audgo = new GameObject();
                    audgo.transform.parent = transform;
                    audgo.transform.localPosition = Vector3.zero;
                    Clips[i].sources[j] = audgo.AddComponent<AudioSource>();
                    Clips[i].sources[j].playOnAwake = false;
                    Clips[i].sources[j].clip = Clips[i].clip;
                    Clips[i].sources[j].loop = Clips[i].Loop;
                    Clips[i].sources[j].outputAudioMixerGroup = Group;
                    Clips[i].sources[j].volume = Clips[i].Volume;
                    //forever sources
                    if (Clips[i].SoundStays)
                    {
                        // Unparented sources are not among the children that Reset destroys.
                        Clips[i].sources[j].transform.parent = null;
                    }
                }
            }
            // With DelayClipStop at 0 the stop runs here, because Play's crossing check needs
            // prevtimer < 0 and Timer never goes below 0.
            if(DelayClipStop == 0)
            {
                KillAudioSourceStaying();
            }
        }
    }
    
    public void KillAudioSourceStaying()
    {
        if(clipstostop != null && clipstostop.Length > 0)
        {
            // Only active AudioSources are found, and every one whose clip matches a listed clip
            // is stopped, wherever it lives.
            var listAudioSource = FindObjectsOfType<AudioSource>();
            for(int i = 0; i < clipstostop.Length; i++)
            {
                for(int j = 0; j < listAudioSource.Length; j++)
                {
                    if (listAudioSource[j].clip == clipstostop[i])
                    {
                        listAudioSource[j].Stop();
                    }
                }
            }
        }
    }

    void Update()
    {
        if (Application.isPlaying)
        {

        }
        else
        {
            for (int i = 0; i < Clips.Length; i++)
            {
                if (Clips[i].clip != null)
                {
                    // In edit mode, keeps each entry's Name equal to its clip's name.
                    Clips[i].Name = Clips[i].clip.name;
                }
            }
        }
    }

    public void Reset()
    {
        if (!Application.isPlaying)
            return;
        transform.parent.gameObject.SetActive(false);
        transform.parent.gameObject.SetActive(true);
        // DestroyImmediate lowers childCount at once; a deferred Destroy would keep this loop from
        // ending.
        while (transform.childCount > 0)
            DestroyImmediate(transform.GetChild(0).gameObject);
        // Start is called directly to rebuild the sources, and Timer is zeroed so delays at 0 fire
        // again on the next Play.
        Start();
        Timer = 0;
    }

    public void Play()
    {
        var prevtimer = Timer;
        // The clock advances only when Play is called, so the caller sets the pace.
        Timer += Time.deltaTime;

        if (Timer >= DelayClipStop && prevtimer < DelayClipStop)
        {
            KillAudioSourceStaying();
        }

        for (int i = 0; i < Clips.Length; i++)
        {
            Clips[i].Play(prevtimer, Timer);
        }
    }

    public void Interrupt()
    {
        for (int i = 0; i < Clips.Length; i++)
        {
            Clips[i].Stop();
        }
        Timer = 0;
    }
}
