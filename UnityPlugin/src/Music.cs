/*
 * Plays per-scene music on two child AudioSources: source1 carries the level track and source2
 * overlays the action or victory track. Both are routed to MusicGroup and are non-spatial. Start
 * exposes the instance through Manager, picks source1's clip from the scene name, and starts a
 * looping coroutine that lowers music on request. Update crossfades back from source2 after
 * EndAssault and ramps in the victory track after PlayVictory. A persistent object named
 * MusicToDestroy, when present, is the source the coroutine lowers.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

public class Music : MonoBehaviour {

    public List<TrackData> Tracks;
    public AudioMixerGroup MusicGroup;

    AudioSource source1;
    AudioSource source2;

    public static Music Manager;
    bool AssaultRunning;
    float AssaultVol;

    internal bool PlayingMainTheme;
    GameObject musictodestroy;
    AudioSource musicdestroysource;
    public static GameObject Victory;
    public float MaxMusicVol = 0.7f;
	void Start () {
        Manager = this;
        StartCoroutine(FadeMusicForDuration());
		musictodestroy = GameObject.Find("MusicToDestroy");
		if (musictodestroy)
				musicdestroysource = musictodestroy.GetComponent<AudioSource>();

        GameObject go = new GameObject();
        source1 = go.AddComponent<AudioSource>();
        go.transform.parent = transform;

        go = new GameObject();
        source2 = go.AddComponent<AudioSource>();
        go.transform.parent = transform;

        source1.name = "Music_Source1";
        source2.name = "Music_Source2";

        source1.outputAudioMixerGroup = MusicGroup;
        source2.outputAudioMixerGroup = MusicGroup;

        source1.spatialBlend = 0;
        source2.spatialBlend = 0;

        source2.volume = 0;
        // source2 starts silent; the static Victory exposes its GameObject.
        Victory = source2.gameObject;

        source1.loop = true;
        source2.loop = true;

        string sceneName = Application.loadedLevelName;

        source1.clip = null;


        // Checks run in order and later matches overwrite earlier ones: LevelTokyoBoss first gets
        // the Tokyo track, then the exact-name test swaps in Boss_Tokyo.
        if (sceneName.Contains("Tokyo"))
            source1.clip = FindTrack(TrackData.TrackPlace.Tokyo);
        if (sceneName.Contains("Paris"))
            source1.clip = FindTrack(TrackData.TrackPlace.Paris);
        if (sceneName.Contains("Miami"))
            source1.clip = FindTrack(TrackData.TrackPlace.Miami);
        if (sceneName.Contains("Reykjavik"))
            source1.clip = FindTrack(TrackData.TrackPlace.Reykjavik);
        if (sceneName.Contains("Anarland"))
            source1.clip = FindTrack(TrackData.TrackPlace.Anarland);

        if (sceneName == "LevelTokyoBoss")
            source1.clip = FindTrack(TrackData.TrackPlace.Boss_Tokyo);
		if (sceneName == "LevelMiamiBoss")
			source1.clip = FindTrack(TrackData.TrackPlace.Boss_Miami);
		if (sceneName == "LevelAnarlandBoss_Phase2")
			source1.clip = FindTrack(TrackData.TrackPlace.Boss_Final2);
            

        // These scenes keep the chosen clip loaded but return before any playback starts.
        if (sceneName == "LevelTokyoIntroLevel"
            || sceneName == "LevelMiami05Festival"
            || sceneName == "LevelAnarlandBoss_Mansion"
            || sceneName == "LevelParisBoss"
            || sceneName == "LevelReykjavikBoss"
            || sceneName == "LevelAnarlandBoss_Phase1")
            return;


        // A MusicDontFade object is renamed MusicToDestroy and adopted as the source the fade
        // coroutine lowers, and the level track is not started.
        GameObject DontFade = GameObject.Find("MusicDontFade");
        if (DontFade)
        {
            DontFade.name = "MusicToDestroy";
            musictodestroy = DontFade;
            musicdestroysource = musictodestroy.GetComponent<AudioSource>();

        }
        else
        {
            source1.loop = true;
            source1.priority = 0;
            source1.Play();
        }
	}

	bool CanPlayLittleFade=false;
	public void LowerMainMusic(){
		CanPlayLittleFade = true;
	}
	/// <summary>
	/// Runs for the object's lifetime, polling the flag each frame. The flag is cleared when a
	/// cycle starts, so a request made during a cycle runs another cycle afterward.
	/// </summary>
	IEnumerator FadeMusicForDuration(){
		while (true) {
			if (CanPlayLittleFade) {
				CanPlayLittleFade =false;
				
				if (musictodestroy) {
					FadeTransitionScript.ToUse.mutewhenfade = true;
					AudioSource current = musicdestroysource;
					float prevVol = current.volume;
					float down = 1;
					while (down>0) {
						// Fades to silence at 5 per second (about 0.2 s), pauses for 3.3 s, then
						// resumes and restores the original volume over 1 s.
						down = Mathf.Max (0, down - Time.deltaTime*5);
						current.volume = prevVol * down;
						yield return null;
					}
					current.Pause ();
					current.volume=0;
					yield return new WaitForSeconds (3.3f);
					float revol=0;
					current.Play ();
					while (revol < 1) {
						revol = Mathf.Min (1, revol + Time.deltaTime);
						current.volume = revol * prevVol;
						yield return null;
					}
						
						

				}else if (source1.isPlaying) {
					float prevVol = source1.volume;
					float down = 1;
					while (down>0) {
						down = Mathf.Max (0, down - Time.deltaTime*5);
						source1.volume = prevVol * down;
						yield return null;
					}
					source1.Pause ();
					source1.volume=0;
					yield return new WaitForSeconds (3.3f);
					float revol=0;
					source1.Play ();
					while (revol < 1) {
						revol = Mathf.Min (1, revol + Time.deltaTime);
						source1.volume = revol * prevVol;
						yield return null;
					}
				}
			}
			yield return null;
		}
	}

	void Update () {

        if (Input.GetKeyDown(KeyCode.W) && !ManagerGame.keyboardFrozen)
        {
            PlayVictory();
        }


        // After EndAssault, AssaultVol falls from 1 to 0 over four seconds. At 0.5 with
        // MaxMusicVol 0.7, both sources sit at 0.35.
        if (!AssaultRunning &&  AssaultVol > 0)
        {
            AssaultVol = Mathf.Max(0,AssaultVol - Time.deltaTime / 4);
            source2.volume = AssaultVol * MaxMusicVol;
            source1.volume = (1 - AssaultVol) * MaxMusicVol;
        }

        // PlayVictorymode is -1 until a victory call sets it to 0. It stays at 0, so this branch
        // runs every frame afterward.
        if (PlayVictorymode == 0)
        {
            float prevVol = volplayvictory;
            // Falls from 1 to the -0.2 floor in 3.6 s, and RioterWahou plays once on reaching it.
            volplayvictory = Mathf.Max(-0.2f, volplayvictory - Time.deltaTime / 3);
            if (prevVol > -0.2f && volplayvictory <= -0.2f)
                Sound.Manager.RioterWahou.Play();

            // source1 can only be lowered here. source2 rises from 0 to 1.2 × 0.8 × MaxMusicVol,
            // which is 0.672 with the default 0.7.
            source1.volume = Mathf.Min(source1.volume, volplayvictory * MaxMusicVol);
            source2.volume = (1 - volplayvictory) * 0.8f * MaxMusicVol;
        }
	
	}



    public void StopAllMusic()
    {

        source1.Stop();
        source2.Stop();
    }
    public void StopNonDestructibleMusic()
    {
        if (GameObject.Find("MusicToDestroy"))
            GameObject.Find("MusicToDestroy").GetComponent<AudioSource>().Stop();
    }

    public void PlayAlert()
    {
        AssaultRunning = true;
        AssaultVol = 1;
        source2.clip = FindTrack(TrackData.TrackPlace.Action);
        source2.loop = true;
        source2.priority = 0;
        source2.volume = 1 * MaxMusicVol;
        source2.Play();
    }

    public void EndAssault()
    {
        Sound.Manager.RioterWahou.Play();
        AssaultRunning = false;
        // source1 restarts at volume 0 so the Update crossfade brings it back.
        source1.volume = 0;
        source1.Play();

    }

    int PlayVictorymode = -1;
    float volplayvictory = 1;
    public void PlayVictory()
    {
        PlayVictorymode = 0;
        
        source2.clip = FindTrack(TrackData.TrackPlace.Victory);
        source2.Play();
        source2.volume = 0;
        volplayvictory = 1;
        PlayingMainTheme = true;

    }
    public void PlayVictoryRightNow()
    {
        // Sets source2 to full at once; Update's victory branch then recomputes its volume from
        // volplayvictory each frame.
        source1.volume = 0;
        PlayVictorymode = 0;
        source2.clip = FindTrack(TrackData.TrackPlace.Victory);
        source2.Play();
        source2.volume = 1 * MaxMusicVol;
        PlayingMainTheme = true;
    }


    public void PlayTrack(TrackData.TrackPlace place)
    {
        source1.clip = FindTrack(place);
        source1.loop = true;
        source1.priority = 0;
        source1.Play();
    }

    /// <summary>
    /// Picks randomly among all tracks tagged with place. With none, it falls back to the first
    /// entry, so Tracks must not be empty.
    /// </summary>
    public AudioClip FindTrack(TrackData.TrackPlace place)
    {
        List<AudioClip> clips = new List<AudioClip>();

        for (int i = 0; i < Tracks.Count; i++)
        {
            if (Tracks[i].Place == place) clips.Add(Tracks[i].Track);
        }

        if (clips.Count > 0)
            return clips[Random.Range(0, clips.Count)];

        return Tracks[0].Track;
    }
}
