// Sound and music, effects and ambience.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// Set-up the platform, media and story tests share: objects as a level scene holds them.
static class Stage
{
	// A component on an inactive object, so its inspector fields are set before it wakes (SetActive(true)).
	internal static T Held<T>(string name = null) where T : Component
	{
		// A null name falls back to the component's type name. The object is deactivated before
		// AddComponent, and that is what holds back Awake and OnEnable; on an active object they
		// would run at once, with the fields still empty.
		GameObject go = new GameObject(name ?? typeof(T).Name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	// The level's camera, game manager and HUD are there but asleep: their own set-up needs the whole level
	// (HUD camera, minimap, canvases, pause menu); the code under test only reads their state and calls them.
	internal static AnarCam DormantCam()
	{
		AnarCam cam = Held<AnarCam>("AnarCam");
		// The blur is there but disabled, so code that looks it up on the camera finds it. The
		// assignment below sets the static instance and also returns the same camera.
		cam.gameObject.AddComponent<Blur>().enabled = false;
		return AnarCam.instance = cam;
	}

	/// <summary>
	/// All three objects stay inactive. Only the static instance fields point at them, and none of
	/// their own set-up runs.
	/// </summary>
	internal static void DormantLevel()
	{
		DormantCam();
		ManagerGame.instance = Held<ManagerGame>();
		GUIManager.instance = Held<GUIManager>();
	}

	// The level's sound manager: the pooled sound prefab, the mixer, and every effect given a clip and the effects group.
	internal static Sound Sound()
	{
		GameObject prefab = EngineHost.CreatePrefab("SoundEffect");
		// Pooled copies are made from this prefab. With playOnAwake off, a copy sounds only when
		// an effect plays it.
		prefab.AddComponent<AudioSource>().playOnAwake = false;
		prefab.AddComponent<Script_SoundEffect>();
		Sound sound = Held<Sound>("Sound");
		sound.SoundPrefab = prefab.transform;
		sound.mixer = EngineHost.CreateAsset<AudioMixer>("Mixer");
		sound.DefaultSFXGroup = EngineHost.CreateAsset<AudioMixerGroup>("Sfx");
		// Public fields of other types, and effect fields left null, match none of the patterns
		// below and are skipped. Each clip is named after its field, and pitch is pinned to 1 so
		// only the tests that set a range see one.
		foreach (var field in typeof(Sound).GetFields())
		{
			AudioClip clip = EngineHost.CreateAsset<AudioClip>(field.Name);
			object effect = field.GetValue(sound);
			if (effect is SoundEffect_Simple simple) { simple.mysound = clip; simple.MinPitch = simple.MaxPitch = 1; simple.Output = sound.DefaultSFXGroup; }
			if (effect is SoundEffect_Cluster cluster) { cluster.mysound = new[] { clip }; cluster.MinPitch = cluster.MaxPitch = 1; cluster.Output = sound.DefaultSFXGroup; }
			if (effect is SoundEffect_Melody melody) { melody.MySounds = new[] { clip }; melody.PitchOrder = new[] { 1f }; melody.SoundOrder = new[] { 0 }; }
		}
		// Waking comes last so the manager finds every field filled. The effects test expects 30
		// copies in the pool right after this.
		sound.gameObject.SetActive(true);
		return sound;
	}

	internal static List<AudioSource> Playing(Sound sound)
	{
		// GetComponentsInChildren skips inactive objects by default, so only copies that are
		// active under the manager can be counted.
		return sound.GetComponentsInChildren<AudioSource>().Where(a => a.isPlaying).ToList();
	}

	// The particle manager with every effect set to the given prefab, under the level's GameMaster.
	internal static Particle Particles(GameObject prefab)
	{
		// This object is made before the particles wake, and the particle test later finds the
		// pooled copies under it by this name.
		new GameObject("GameMaster");
		Particle particles = Held<Particle>("Particles");
		foreach (var field in typeof(Particle).GetFields())
			if (field.GetValue(particles) is MagicParticle effect) effect.part = prefab;
		particles.gameObject.SetActive(true);
		return particles;
	}

	internal static GameObject Puff()
	{
		GameObject prefab = EngineHost.CreatePrefab("Puff");
		// A non-looping system ends on its own, and that is what lets the pool take a copy back.
		prefab.AddComponent<ParticleSystem>().loop = false;
		return prefab;
	}

	// The first scene's fade transition, as the boot leaves it.
	internal static void Fade()
	{
		Boot.OpenFirstScene();
		// Object.Destroy takes effect at the end of the frame, so the two steps run with the
		// initialization object already gone.
		Object.Destroy(GameObject.Find("GameInitialization"));
		EngineHost.Step(2);
	}
}

public class MediaTests : GameTest
{
	/// <summary>
	/// The level is loaded first, and its name sets the track (LevelParis02 gives the Paris clip).
	/// The sound manager is built next, and the music wakes only once its track list is set. Each
	/// clip is named after its place, and that name is what the assertions compare.
	/// </summary>
	static Music StartMusic(string level, params TrackData.TrackPlace[] places)
	{
		Application.LoadLevel(level);
		EngineHost.Step();
		Stage.Sound();
		Music music = Stage.Held<Music>("Music");
		music.Tracks = places.Select(p => new TrackData { Place = p, Track = EngineHost.CreateAsset<AudioClip>(p.ToString()) }).ToList();
		music.gameObject.SetActive(true);
		EngineHost.Step();
		return music;
	}

	/// <summary>
	/// n counts from 1, so Source(music, 1) is the first child, the one the tests call the theme.
	/// </summary>
	static AudioSource Source(Music music, int n) { return music.transform.GetChild(n - 1).GetComponent<AudioSource>(); }

	[Fact]
	public void EffectsPlayFromThePoolAndTheLevelTrackCrossfadesOnAlertAndVictory()
	{
		Music music = StartMusic("LevelParis02", TrackData.TrackPlace.Tokyo, TrackData.TrackPlace.Paris, TrackData.TrackPlace.Action, TrackData.TrackPlace.Victory);
		Sound sound = global::Sound.Manager;
		// The pool holds 30 copies at start and 29 while the dash plays, then 30 again once three
		// frames have let the dash end.
		Assert.Equal(30, sound.Soundprefabs.Count);
		sound.Dash.MinPitch = 1.2f;
		sound.Dash.MaxPitch = 1.4f;
		sound.Dash.Play(new Vector3(3, 4, 5));
		AudioSource dash = Stage.Playing(sound).Single();
		Assert.Equal(29, sound.Soundprefabs.Count);
		Assert.Same(sound.Dash.mysound, dash.clip);
		// With the range set above, the pitch must fall between 1.2 and 1.4. The clip and the
		// output group are the ones Sound() gave the effect.
		Assert.InRange(dash.pitch, 1.2f, 1.4f);
		Assert.Same(sound.DefaultSFXGroup, dash.outputAudioMixerGroup);
		EngineHost.Step(3);
		Assert.False(dash.isPlaying);
		Assert.Equal(30, sound.Soundprefabs.Count);

		AudioSource theme = Source(music, 1), extra = Source(music, 2);
		Assert.Equal("Paris", theme.clip.name);
		Assert.True(theme.isPlaying);
		// The alert starts the Action clip on the second source at 0.7. EndAssault then fades it
		// to between 0.4 and 0.6 after 60 frames and to 0 after 260, while the theme returns to
		// 0.7.
		music.PlayAlert();
		Assert.Equal("Action", extra.clip.name);
		Assert.Equal(0.7f, extra.volume, 3);
		music.EndAssault();
		EngineHost.Step(60);
		Assert.InRange(extra.volume, 0.4f, 0.6f);
		EngineHost.Step(200);
		Assert.Equal(0f, extra.volume);
		Assert.Equal(0.7f, theme.volume, 3);

		music.PlayVictory();
		Assert.Equal("Victory", extra.clip.name);
		EngineHost.Step(240);
		// After 240 frames the victory clip is expected at 1.2 × 0.8 × 0.7 = 0.672, with the theme
		// faded to 0.
		Assert.Equal(1.2f * 0.8f * 0.7f, extra.volume, 3);
		Assert.Equal(0f, theme.volume, 3);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ClustersCapSimultaneousPlaysDelayedPlaysWaitAndAnEmptyPoolGrows()
	{
		Sound sound = Stage.Sound();
		// With the cap at 2, the third play is refused: actPlayed stops at 2 and only two copies
		// leave the pool, leaving 28. Three frames later the count is back to 0 and a new play
		// goes through.
		sound.RioterHit.maxSimultaneous = 2;
		for (int i = 0; i < 3; i++) sound.RioterHit.Play();
		Assert.Equal(2, sound.RioterHit.actPlayed);
		Assert.Equal(28, sound.Soundprefabs.Count);
		EngineHost.Step(3);
		Assert.Equal(0, sound.RioterHit.actPlayed);
		sound.RioterHit.Play();
		Assert.Single(Stage.Playing(sound));

		EngineHost.Step(3);
		// Steps run at 60 a second, since SmashTests passes a 5 s delay with 300 steps, so 0.5 s
		// is 30 frames. The copy leaves the pool at once (29) but is still silent at frame 20, and
		// it is heard within 15 more frames.
		sound.Thunder.LatencyPlay(0.5f);
		EngineHost.Step(20);
		Assert.Empty(Stage.Playing(sound));
		Assert.Equal(29, sound.Soundprefabs.Count);
		Assert.True(RunUntil(() => Stage.Playing(sound).Count == 1, 15));
		Assert.Same(sound.Thunder.mysound, Stage.Playing(sound)[0].clip);
		EngineHost.Step(3);
		Assert.Equal(30, sound.Soundprefabs.Count);

		// 31 plays on a pool of 30 empty the pool and make one more copy, and all 31 are playing.
		for (int i = 0; i < 31; i++) sound.Dash.Play();
		Assert.Empty(sound.Soundprefabs);
		Assert.Equal(31, Stage.Playing(sound).Count);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BossLevelsTakeTheirOwnTrackAndCarriedMusicKeepsPlaying()
	{
		// This is a track carried over from a previous scene. The test expects Music to rename it
		// MusicToDestroy and to leave its own first source silent while the carried track plays.
		AudioSource carried = new GameObject("MusicDontFade").AddComponent<AudioSource>();
		Object.DontDestroyOnLoad(carried.gameObject);
		carried.clip = EngineHost.CreateAsset<AudioClip>("Fiesta");
		carried.loop = true;
		carried.Play();
		Music music = StartMusic("LevelTokyo02", TrackData.TrackPlace.Tokyo);
		Assert.False(Source(music, 1).isPlaying);
		Assert.Equal("MusicToDestroy", carried.name);
		music.StopNonDestructibleMusic();
		Assert.False(carried.isPlaying);

		// Reset clears the scene between the three cases, so each StartMusic builds a fresh
		// manager and a fresh music object.
		EngineHost.Reset();
		music = StartMusic("LevelTokyoBoss", TrackData.TrackPlace.Tokyo, TrackData.TrackPlace.Boss_Tokyo);
		Assert.Equal("Boss_Tokyo", Source(music, 1).clip.name);
		Assert.True(Source(music, 1).isPlaying);
		// The track list has no Apocalypse entry, and the test expects the first source to switch
		// to the Tokyo clip.
		music.PlayTrack(TrackData.TrackPlace.Apocalypse);
		Assert.Equal("Tokyo", Source(music, 1).clip.name);

		EngineHost.Reset();
		// This track list holds only the Boss_Paris clip, and the test expects the first source
		// not to play.
		music = StartMusic("LevelParisBoss", TrackData.TrackPlace.Boss_Paris);
		Assert.False(Source(music, 1).isPlaying);
	}

	[Fact]
	public void PooledParticlesAreHandedOutAndTakenBackWhenTheyEnd()
	{
		Particle particles = Stage.Particles(Stage.Puff());
		Transform master = GameObject.Find("GameMaster").transform;
		// The particle manager fills the master with pre-made copies as it wakes. precharged is
		// that count, and every later index and count is read against it.
		int precharged = master.childCount;
		Assert.True(precharged > 20);
		particles.Stomp.PlayOneShot(new Vector3(1, 2, 3));
		// The one-shot copy is expected at the index just after the pre-made ones, moved to the
		// position it was played at.
		Transform stomp = master.GetChild(precharged);
		Assert.Equal(new Vector3(1, 2, 3), stomp.position);
		Assert.True(stomp.GetComponent<ParticleSystem>().isPlaying);
		GameObject stars = particles.StunStars.GetOne(true);
		Assert.True(stars.GetComponent<ParticleSystem>().isPlaying);
		// LoveStart gets its own prefab that does not play on awake, so if it is playing one frame
		// later, GetOneShot with true started it.
		particles.LoveStart.part = Stage.Puff();
		particles.LoveStart.part.GetComponent<ParticleSystem>().playOnAwake = false;
		GameObject love = particles.LoveStart.GetOneShot(Vector3.zero, true);
		EngineHost.Step();
		Assert.True(love != null && love.GetComponent<ParticleSystem>().isPlaying);

		// After 200 frames one child more than the pre-made count remains, and after 100 +
		// precharged + 1 more frames the master is empty. stars is still alive then, so the copy
		// GetOne handed out is no longer under the master.
		EngineHost.Step(200);
		Assert.Equal(precharged + 1, master.childCount);
		EngineHost.Step(100 + precharged + 1);
		Assert.Equal(0, master.childCount);
		Assert.True(stars != null);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void LightsAmbienceAndStormParticlesFollowTheRiotLevel()
	{
		Light sun = Add<Light>("Sun");
		AnarTech tech = Stage.Held<AnarTech>("AnarTech");
		// The sun's intensity runs from 0 toward directionalIntensityEnd, and the ambient gradient
		// runs from black to white.
		tech.AnarTechDirectionalLight.directionalToggle = true;
		tech.AnarTechDirectionalLight.directionalLight = sun;
		tech.AnarTechDirectionalLight.directionalIntensityEnd = 2;
		tech.ambientFlat.colorKeys = new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) };
		GameObject storm = EngineHost.CreatePrefab("Storm");
		storm.AddComponent<ParticleSystem>();
		// start and end mark the range of the riot value in which the storm plays.
		tech.particles = new[] { new ATParticles { particles = storm, start = 0.5f, end = 1 } };
		tech.gameObject.SetActive(true);
		EngineHost.Step();
		Assert.Equal(0f, sun.intensity);
		Assert.False(tech.particles[0].particlesSystemInGame.isPlaying);

		// The assertions fit one value set by UpdateAnarTech: 0 at start, 0.75 for (1, 4) and 0
		// for (4, 4). At 0.75 the sun is 2 × 0.75 = 1.5 and the gradient's red is 0.75. 0.75 also
		// lies in the storm's 0.5 to 1 range, so the storm plays.
		tech.UpdateAnarTech(1, 4);
		// The 100 frames let the light and the ambience reach their new values.
		EngineHost.Step(100);
		Assert.Equal(1.5f, sun.intensity, 3);
		Assert.Equal(0.75f, RenderSettings.ambientGroundColor.r, 3);
		Assert.True(tech.particles[0].particlesSystemInGame.isPlaying);

		tech.UpdateAnarTech(4, 4);
		EngineHost.Step();
		Assert.Equal(0f, sun.intensity);
		Assert.False(tech.particles[0].particlesSystemInGame.isPlaying);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ChildSkinnedMeshesAreCombinedIntoOneRendererWithAllTheirBones()
	{
		SkinnedMeshCombiner combiner = Stage.Held<SkinnedMeshCombiner>("Crowd");
		// The combiner starts off the origin, and the test expects it back at zero once the meshes
		// are combined.
		combiner.transform.position = Vector3.one * 5;
		for (int i = 0; i < 2; i++)
		{
			SkinnedMeshRenderer part = new GameObject("Part" + i).AddComponent<SkinnedMeshRenderer>();
			part.transform.SetParent(combiner.transform);
			// Each part's mesh is one vertex with uv (1,1), so the combined uvs show where each
			// part landed in the atlas.
			part.sharedMesh = new Mesh { vertices = new Vector3[1], uv = new[] { new Vector2(1, 1) } };
			if (i == 1) part.material.mainTexture = new Texture2D(8, 8); // the first part has no texture
			// Each part has two bones. The combined renderer lists them in child order, four in
			// all, with one bindpose each.
			part.bones = new[] { new GameObject("Bone" + i).transform, new GameObject("Tip" + i).transform };
		}
		combiner.gameObject.SetActive(true);
		// Waking starts the combining, and two frames let it finish. By then the part objects are
		// gone, so childCount is 0.
		EngineHost.Step(2);
		SkinnedMeshRenderer whole = combiner.GetComponent<SkinnedMeshRenderer>();
		Assert.Equal(Vector3.zero, combiner.transform.position);
		Assert.Equal(new[] { "Bone0", "Tip0", "Bone1", "Tip1" }, whole.bones.Select(b => b.name));
		Assert.Equal(4, whole.sharedMesh.bindposes.Length);
		Assert.Equal(2, whole.materials.Length);
		Assert.Equal(new Vector2(1, 1), whole.sharedMesh.uv[1]); // the textured part's corner of the atlas
		// The untextured first part's uv is moved below 1 in x, while the textured part keeps its
		// corner.
		Assert.True(whole.sharedMesh.uv[0].x < 1);
		Assert.Equal(0, combiner.transform.childCount);
		Assert.Empty(EngineHost.Exceptions);
	}
}
