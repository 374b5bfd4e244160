/*
 * Plays a slide-show cutscene whose slides are the children of "CutesceneContainer". Start records
 * every element's original position and hides all slides; after a half-second delay Update shows
 * slide 0 and starts the TV music. Each frame Update runs the hold-to-skip bar, the slide's camera
 * shake and the music volumes. It also runs a small state machine: a slide timer advances slides
 * through a swipe transition that swaps the visible slide at its midpoint. A manual skip or the
 * end of the last slide enters a closing state that later loads the next level or shows the score.
 * LateUpdate moves elements for joystick parallax relative to the recorded positions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;


public class CuteSceneEngine : MonoBehaviour
{
    public enum TransitionType
    {
        Swipe,
    }

    TransitionType TypeTransition;

    public Transform SwipeTransition;
    /// <summary>
    /// Swipe progress from 0 to 1; the slide swap happens at exactly 0.5 and the swipe ends at 1.
    /// </summary>
    float Transition;
    /// <summary>
    /// True during a swipe and also for the whole closing phase, which stops the auto-advance logic
    /// from running again.
    /// </summary>
    bool Transitioning;
    /// <summary>
    /// Set once the cutscene is ending; it hides the skip bar and sends Update into the load-delay
    /// branch.
    /// </summary>
    bool Closing;

    Transform Container;
    /// <summary>
    /// Index of the slide shown, also used to index ElementPos.
    /// </summary>
    int ScreenLookAt;

    /// <summary>
    /// One array per slide, in child order, of element world positions taken in Start; parallax
    /// always offsets from these, so offsets never build up.
    /// </summary>
    List<Vector3[]> ElementPos = new List<Vector3[]>();


    public AnimationCurve ParallaxCurve;
    public ParticleSystem ShutDownParticles;

    float XAxis;
    float YAxis;

    CutsceneSlideParameters CurrentSlideParams;

    public AudioClip[] TVMusics;
    AudioSource mySound;
    public bool PlayClassicTVIntro = true;
    bool CutsceneStarted;

    public Color[] ButtonColor;
    public AudioSource SpecialSound;
    float delayBeforeCutsceneStart = 0.5f;
    /// <summary>
    /// -1 means the regular TV music; any other value indexes TVMusics and plays on SpecialSound.
    /// </summary>
    int SpecialMusicPlay = -1;

    /// <summary>
    /// Seconds after closing before the next step fires; set to -1 once it has fired.
    /// </summary>
    float DelayBeforeNextMap = 0.6f;

    /// <summary>
    /// Rate of change of FillSkip per second, between -2 and 1.
    /// </summary>
    float FillVelocity;
    /// <summary>
    /// Skip bar fill from 0 to 1.
    /// </summary>
    float FillSkip;
    public Image Fill;
    public Image Void;

    public Text TextFill;
    public Text TextVoid;

    public Transform SkipBar;
    /// <summary>
    /// Drives the skip bar's scale through HideSkipCurve; 1 while input is held, decaying at 1 per
    /// second once the fill is empty.
    /// </summary>
    float SkipBarShow;
    public AnimationCurve HideSkipCurve;

    CutsceneSound[] Sounds;
    public TiltShiftHdr tiltshift;
    public Bloom bloom;
    public static CuteSceneEngine Instance;

    public AnimationCurve DramaticWobbleCurve;

    void Start()
    {
        Instance = this;
        AudioListener.volume = 1;

        
        // Falls back to placeholder text when the glossary has no entry for the skip label.
        if (Glossary.GetTradOnly("UI_Skip", Glossary.GlossaryEntry.Any) == "textnotfound")
        {
            TextFill.text = "tempo";
            TextVoid.text = "tempo";
        }
        else
        {
            Glossary.GetWithFont("UI_Skip", TextFill, Glossary.GlossaryEntry.Any);
            Glossary.GetWithFont("UI_Skip", TextVoid, Glossary.GlossaryEntry.Any);
        }
        

        mySound = GetComponent<AudioSource>();
        //get all def pos of array
        Container = GameObject.Find("CutesceneContainer").transform;
        // Hides every slide and caches its element positions; UpdateScreenParallax relies on
        // ElementPos being filled before the cutscene starts.
        for (int i = 0; i < Container.childCount; i++)
        {
            Container.GetChild(i).gameObject.SetActive(false);
            Vector3[] TempArray = new Vector3[Container.GetChild(i).childCount];
            for (int j = 0; j < Container.GetChild(i).childCount; j++)
            {
                TempArray[j] = Container.GetChild(i).GetChild(j).position;
            }
            ElementPos.Add(TempArray);
        }

        CurrentSlideParams = null;
        // ScreenLookAt is still 0 here, so this reads slide 0's parameters.
        CurrentSlideParams = Container.GetChild(ScreenLookAt).GetComponent<CutsceneSlideParameters>();
    }

    public bool MiamiHideSwipeTransitionForFinalSlides = false;

    public void DramaEffect()
    {
        StartCoroutine(Flash());
        StartCoroutine(Wobble());
    }

    public bool GetInput()
    {
        // Any held key counts, so holding any key fills the skip bar.
        return Input.GetButton("Attack") || Input.GetMouseButton(0) || Input.anyKey;
    }

    void Update()
    {
        if (Sounds != null)
        {
            foreach (CutsceneSound cs in Sounds)
            {
                cs.Play();
            }
        }

        if (GetInput())
        {
            SkipBarShow = 1;
            // A fresh press starts the fill at 0.1 rising 1 per second, so holding fills it in 0.9
            // s; later frames keep the velocity at 1.
            if (FillSkip == 0)
            {
                FillSkip = 0.1f;
                FillVelocity = 1;
            }
            else
            {
                FillVelocity = Mathf.Min(1, FillVelocity + Time.deltaTime * 10);
            }
        }
        else
        {
            if (FillSkip > 0)
            {
                // On release the velocity falls 10 per second down to -2, so after about 0.3 s the
                // bar drains at 2 per second.
                FillVelocity = Mathf.Max(-2, FillVelocity - Time.deltaTime * 10);
            }
            else FillVelocity = 0;

            if (FillSkip <= 0)
            {
                SkipBarShow = Mathf.Max(0, SkipBarShow - Time.deltaTime);
            }
        }

        if (Closing)
        {
            SkipBarShow = 0;
        }

        SkipBar.localScale = Vector3.one * HideSkipCurve.Evaluate(SkipBarShow);

        FillSkip = Mathf.Min(1, Mathf.Max(0, FillSkip + Time.deltaTime * FillVelocity));
        Fill.fillAmount = FillSkip;
        Void.fillAmount = 1 - FillSkip;

        bool skipSlide = false;

        // A skip needs the bar full and the input still held on the same frame.
        if (FillSkip >= 1 && GetInput())
        {
            skipSlide = true;
        }

        if (CurrentSlideParams != null)
        {
            if (CurrentSlideParams.Shaker > 0)
            {
                shakepos += Time.deltaTime * 20;
                // Perlin noise sampled along an advancing shakepos gives smooth -1 to 1 offsets
                // per axis, scaled by Shaker times 0.1, around the base camera position at z =
                // -10.
                transform.position = (-Vector3.forward * 10) + (0.1f * (Vector3.right * Mathf.Lerp(-1, 1, Mathf.PerlinNoise(0, shakepos)) * CurrentSlideParams.Shaker + Vector3.up * Mathf.Lerp(-1, 1, Mathf.PerlinNoise(shakepos, 0.5f)) * CurrentSlideParams.Shaker));
            }
            else
            {
                transform.position = (-Vector3.forward * 10);
            }
        }
        else
        {
            transform.position = (-Vector3.forward * 10);
        }

        if (CurrentSlideParams.HideTVMusic)
        {
            // Slides marked HideTVMusic fade the main track out at 1 per second.
            mySound.volume = Mathf.Max(0, mySound.volume - Time.deltaTime);
        }
        else
        {
            if (PlayClassicTVIntro)
            {
                // Once the intro clip has finished after the start, swaps to TVMusics[1] on loop.
                if (!mySound.isPlaying && mySound.clip == TVMusics[0] && CutsceneStarted)
                {
                    mySound.clip = TVMusics[1];
                    mySound.Play();
                    mySound.loop = true;
                }


                if (SpecialMusicPlay == -1)
                {
                    if (mySound.clip == TVMusics[0])
                    {
                        mySound.volume = 1;
                    }
                    else
                    {
                        // After the intro the regular music sinks to a floor of 0.2, losing a
                        // third of full volume each second.
                        mySound.volume = Mathf.Max(0.2f, mySound.volume - (Time.deltaTime / 3));
                    }
                }
                else
                {
                    // The override track fades in from 0 up to a cap of 0.3.
                    SpecialSound.volume = Mathf.Min(0.3f, SpecialSound.volume + Time.deltaTime);
                }
            }
            else
            {
                mySound.volume = 0;
            }
        }


        if (CutsceneStarted)
        {

            if (!Transitioning)
            {

                int LastScreenLookAt = ScreenLookAt;

                // Counts down the timer stored on the slide's own parameters component, so the
                // value is used up as it goes.
                CurrentSlideParams.AutoSkipTimer = Mathf.Max(0, CurrentSlideParams.AutoSkipTimer - Time.deltaTime);
                bool DoNotSkipBecauseOfSlideSound = false;
                if (Sounds != null)
                {
                    if (Sounds.Length > 0)
                    {
                        // A first slide sound in DebugMode holds the slide, blocking both the
                        // timer and a manual skip.
                        if (Sounds[0].DebugMode)
                        {
                            DoNotSkipBecauseOfSlideSound = true;
                        }
                    }
                }
                if ((CurrentSlideParams.AutoSkipTimer <= 0 || skipSlide) && !DoNotSkipBecauseOfSlideSound)
                {
                    // Timer expiry moves to the next slide; a manual skip, or the timer running
                    // out on the last slide, closes the whole cutscene instead.
                    if (ScreenLookAt < Container.childCount - 1 && !skipSlide)
                    {
                        ScreenLookAt = Mathf.Min(Container.childCount - 1, ScreenLookAt + 1);
                    }
                    else
                    {
                        Transitioning = true;
                        Closing = true;
                        // Closing stops slide sounds, hides every slide, plays the shutdown
                        // particles, resets the swipe sprite's sort order and x, and cuts the TV
                        // music for the antenna sound.
                        foreach (CutsceneSound cs in Sounds)
                        {
                            cs.Interrupt();
                        }

                        for (int i = 0; i < Container.childCount; i++)
                        {
                            Container.GetChild(i).gameObject.SetActive(false);
                        }
                        ShutDownParticles.Play();
                        SwipeTransition.GetComponent<SpriteRenderer>().sortingOrder = 0;
                        SwipeTransition.localPosition = new Vector3(0, SwipeTransition.localPosition.y, SwipeTransition.localPosition.z);

                        GetComponent<AudioSource>().Stop();
                        Sound.Manager.AntennaShutDown.Play(2.5f);
                    }
                }

                // A changed index starts the swipe from the next frame on.
                if (LastScreenLookAt != ScreenLookAt)
                {
                    Transitioning = true;
                }

               
            }
            else if (!Closing)
            {
                // From slide index 5 on, this flag hides the swipe sprite while the transitions
                // keep running.
                if (MiamiHideSwipeTransitionForFinalSlides && ScreenLookAt >= 5)
                {
                    SwipeTransition.GetComponent<SpriteRenderer>().enabled = false;
                }

                switch (TypeTransition)
                {
                    case TransitionType.Swipe:
                        if (Transition < 0.5f)
                        {
                            // The first half moves the sprite from x -53 to -26 in about 1/6 s;
                            // the Min clamp lands exactly on 0.5, so the swap block runs once.
                            Transition = Mathf.Min(0.5f, Transition + Time.deltaTime * 3);
                            SwipeTransition.localPosition = new Vector3(Mathf.Lerp(-53, -26, Transition * 2), 0, 0.5f);
                            if (Transition == 0.5f)
                            {
                                // Shows only the target slide and resets its sounds, which Update
                                // then plays every frame.
                                for (int i = 0; i < Container.childCount; i++)
                                {
                                    if (i == ScreenLookAt)
                                    {
                                        Container.GetChild(i).gameObject.SetActive(true);
                                        Sounds = Container.GetChild(i).GetComponentsInChildren<CutsceneSound>();
                                        foreach (CutsceneSound cs in Sounds)
                                        {
                                            cs.Reset();
                                        }
                                    }
                                    else
                                    {
                                        Container.GetChild(i).gameObject.SetActive(false);
                                    }
                                }


                                CurrentSlideParams = null;
                                CurrentSlideParams = Container.GetChild(ScreenLookAt).GetComponent<CutsceneSlideParameters>();
                                AudioListener.volume = 1;


                                SpecialMusicPlay = -1;

                                // MusicOverride -1 resumes the TV music and stops the special
                                // track; any other index ducks the main track to 0.05 and restarts
                                // SpecialSound from silence for Update to fade in.
                                if (CurrentSlideParams != null)
                                {
                                    SpecialMusicPlay = CurrentSlideParams.MusicOverride;

                                    if (SpecialMusicPlay == -1)
                                    {
                                        if (!mySound.isPlaying)
                                        {
                                            mySound.Play();
                                        }

                                        SpecialSound.Stop();
                                    }
                                    else
                                    {
                                        mySound.volume = 0.05f;
                                        SpecialSound.clip = TVMusics[SpecialMusicPlay];
                                        SpecialSound.Stop();
                                        SpecialSound.Play();
                                        SpecialSound.volume = 0;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Transition = Mathf.Min(1, Transition + Time.deltaTime * 3);
                            // The second half moves the sprite from x 25 to 52, then clears the
                            // state so the timer runs again.
                            SwipeTransition.localPosition = new Vector3(Mathf.Lerp(25, 52, (Transition - 0.5f) * 2), 0, 0.5f);
                            if (Transition == 1)
                            {
                                Transition = 0; Transitioning = false;
                            }
                        }
                        break;
                }
            }
            else
            {
                if (DelayBeforeNextMap >= 0)
                {
                    // The Max clamp lets the delay reach exactly 0, so the load fires; the delay
                    // is then set below 0, so the >= 0 check fails on later frames.
                    DelayBeforeNextMap = Mathf.Max(0, DelayBeforeNextMap - Time.deltaTime);

                    if (DelayBeforeNextMap == 0)
                    {
                        DelayBeforeNextMap = -1;
                        // Without a score displayer in the scene it writes 1 to the cutscene key
                        // unless already 1. It then loads MainMenu.leveltarget if set, and only
                        // when FadeTransitionScript.Instance is null.
                        if (!FindObjectOfType<Script_ScoreDisplayer>())
                        {

                            if (FadeTransitionScript.Instance == null)
                            {
                                if (SaveLoad.GetInt(MainMenu.CutsceneKeyCheck, 1377) != 1)
                                {
                                    SaveLoad.SetInt(MainMenu.CutsceneKeyCheck, 1);
                                }
                                if (MainMenu.leveltarget != string.Empty)
                                {
                                    FadeTransitionScript.ToUse.PlayTransition(MainMenu.leveltarget);
                                }
                            }
                        }
                        else
                        {
                            FindObjectOfType<Script_ScoreDisplayer>().GetComponent<Script_ScoreDisplayer>().Play(10, 10, 0, 60, 60, 10);
                        }
                    }
                }
            }
        }
        else
        {
            // Waits 0.5 s before the first slide appears and the music starts.
            delayBeforeCutsceneStart = Mathf.Max(0, delayBeforeCutsceneStart - Time.deltaTime);
            if (delayBeforeCutsceneStart == 0)
            {
                CutsceneStarted = true;
                mySound.Play();
                for (int i = 0; i < Container.childCount; i++)
                {
                    if (i == ScreenLookAt)
                    {
                        Container.GetChild(i).gameObject.SetActive(true);
                        Sounds = Container.GetChild(i).GetComponentsInChildren<CutsceneSound>();
                        foreach (CutsceneSound cs in Sounds)
                        {
                            cs.Reset();
                        }
                    }
                    else
                    {
                        Container.GetChild(i).gameObject.SetActive(false);
                    }
                }
            }

        }
    }

    float shakepos;
    public void LateUpdate()
    {
        // Runs after Update so parallax uses the slide that Update has just chosen.
        UpdateScreenParallax();
    }
    IEnumerator Flash()
    {
        float flash = 1;

        while (flash > 0)
        {
            // Over 0.5 s the blur eases down from 10 and the bloom from 3, both to 0.
            flash = Mathf.Max(0, flash - Time.deltaTime * 2);
            tiltshift.maxBlurSize = flash * 10;
            bloom.bloomIntensity = flash * 3;
            yield return null;
        }
    }

    IEnumerator Wobble()
    {
        Camera mycam = GetComponent<Camera>();
        float origcamsize = mycam.orthographicSize;
        float wobble = 0;
        while (wobble < 1)
        {
            wobble = Mathf.Min(1, wobble + Time.deltaTime);
            // Over 1 s scales the orthographic size by the curve, relative to the size when the
            // wobble began.
            mycam.orthographicSize = origcamsize * DramaticWobbleCurve.Evaluate(wobble);
            yield return null;
        }
    }

    public void UpdateScreenParallax()
    {
        if (CutsceneStarted)
        {
            // Smooths the stick: each frame closes 10 times deltaTime of the gap, about a sixth at
            // 60 fps.
            XAxis += (Input.GetAxis("Horizontal Left Joystick") - XAxis) * (Time.deltaTime * 10);
            YAxis += (Input.GetAxis("Vertical Left Joystick") - YAxis) * (Time.deltaTime * 10);
            Transform TargetParent = Container.GetChild(ScreenLookAt);
            Vector3 AxisMove = new Vector3(XAxis, YAxis, 0);
            for (int i = 0; i < TargetParent.childCount; i++)
            {
                // Assumes the slide has as many children as when Start sized this array.
                Vector3 OrigPos = ElementPos[ScreenLookAt][i];
                // Depth is 1 at z 0 and 0 at z 20; an override's value replaces z, and
                // ParallaxCurve maps depth to how far the element follows the stick.
                float Depth = (20 - OrigPos.z) / 20;
                CutsceneDepthOverride depthOver = TargetParent.GetChild(i).GetComponent<CutsceneDepthOverride>();
                if (depthOver != null)
                {
                    Depth = (20 - depthOver.DepthOverride) / 20;
                }
                TargetParent.GetChild(i).position = OrigPos + AxisMove * ParallaxCurve.Evaluate(Depth);
            }
        }
    }
}
