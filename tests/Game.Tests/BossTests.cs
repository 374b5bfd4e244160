// J22 (the Paris boss), J23 (the shark), J24 (Reykjavik), J25 (the monkey), J26 (the donut).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class BossTests : GameTest
{
	static readonly AudioClip Clip = EngineHost.CreateAsset<AudioClip>("Blank");

	// A component whose inspector fields are set before its Awake runs, as a scene loads it.
	static T Scene<T>(string name, Action<T> inspector) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		inspector(c);
		go.SetActive(true);
		return c;
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = EngineHost.CreatePrefab(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static GameObject Child(Component parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// Every clip and mixer group of a sound effect, as the level's Sound object has them.
	static void Blank(object effect, AudioMixerGroup group)
	{
		foreach (FieldInfo f in effect.GetType().GetFields())
			if (f.FieldType == typeof(AudioClip)) f.SetValue(effect, Clip);
			else if (f.FieldType == typeof(AudioClip[])) f.SetValue(effect, new[] { Clip });
			else if (f.FieldType == typeof(AudioMixerGroup)) f.SetValue(effect, group);
			else if (f.FieldType == typeof(int[])) f.SetValue(effect, new[] { 0 });
			else if (f.FieldType == typeof(float[])) f.SetValue(effect, new[] { 1f });
	}

	// The level's singletons, with blank art: sounds, particles, music, the game manager, the player's controller, the
	// boulon gauge and the HUD. The camera's Awake runs, then its object is put aside: its HUD, minimap and cutscene rig
	// are not built, so only the calls the bosses make on it (shake, cutscenes, the win) run.
	static void Level(string level)
	{
		Application.LoadLevel(level);
		EngineHost.Step();
		AudioMixerGroup group = EngineHost.CreateAsset<AudioMixerGroup>("Group");
		GameObject sfx = Prefab("Sfx", typeof(AudioSource), typeof(Script_SoundEffect)), fx = Prefab("Fx", typeof(ParticleSystem));
		Scene<Sound>("Sound", s =>
		{
			s.mixer = EngineHost.CreateAsset<AudioMixer>("Mixer");
			s.SoundPrefab = sfx.transform;
			foreach (FieldInfo f in typeof(Sound).GetFields())
				if (f.FieldType.Name.StartsWith("SoundEffect_")) Blank(f.GetValue(s), group);
		});
		Scene<Particle>("Particle", p =>
		{
			foreach (FieldInfo f in typeof(Particle).GetFields())
				if (f.FieldType == typeof(MagicParticle)) ((MagicParticle)f.GetValue(p)).part = fx;
		});
		Scene<Music>("Music", m => m.Tracks.Add(new TrackData { Track = Clip }));
		Add<PlayerController>().mainmixer = EngineHost.CreateAsset<AudioMixer>("Main");

		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		GameObject hud = Child(camera.transform, "HudCamera"), canvas = Child(hud.transform, "CanvasMainUI");
		Child(canvas.transform, "GameOverCircle", typeof(Image));
		GameObject tasks = Child(camera.transform, "Tasks");
		Child(tasks.transform, "Back", typeof(Image)); Child(tasks.transform, "Text", typeof(Text)); Child(tasks.transform, "Icon");
		camera.SetActive(false);
		AnarCam cam = camera.AddComponent<AnarCam>();
		cam.MinimapInstruction = Child(camera.transform, "MinimapCamera").transform;
		cam.WindowSplat = Child(camera.transform, "WindowSplat", typeof(MeshRenderer)).GetComponent<Renderer>();
		cam.ShockWaveOriginal = Child(hud.transform, "ShockWave", typeof(MeshRenderer)).transform;
		cam.TaskReference = tasks.transform;
		cam.MatMiniBuildings = EngineHost.CreateAsset<Material>("Blank");
		cam.CinematicMode = Child(hud.transform, "CinematicMode").transform;
		cam.WhiteFadeImage = Child(canvas.transform, "WhiteFade", typeof(Image)).GetComponent<Image>();
		camera.SetActive(true);
		hud.transform.parent = null;
		camera.SetActive(false);

		GameObject light = Prefab("Light", typeof(Light), typeof(LightFlash)), settings = Prefab("Settings");
		GameObject settingsCanvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
		settingsCanvas.transform.SetParent(settings.transform, false);
		Child(settingsCanvas.transform, "BasicScreen");
		Scene<ManagerGame>("GameMaster", m =>
		{
			m.pointLightExplosion = m.pointLightExplosionHuge = light;
			m.prefabSettings = settings;
			m.decalsImpact = new[] { Prefab("Decal", typeof(MeshRenderer)) };
		});

		GameObject aside = new GameObject("HUD");
		aside.SetActive(false);
		BoulonTech.Instance = aside.AddComponent<BoulonTech>();
		GUIManager.instance = aside.AddComponent<GUIManager>();
		GUIManager.instance.frenzyGauge = Child(Child(canvas.transform, "Frenzy").transform, "FrenzyGaugeActive", typeof(Image)).GetComponent<Image>();
	}

	static bool Won { get { return AnarCam.instance.WinAnimationPlayed; } }

	[Fact]
	public void ParisBossLosesALifeAtATwoThirdsOfItsHpAndItsDeathWinsTheLevel()
	{
		Level("LevelParisBoss");
		BossParis boss = null;
		GameObject crater = new GameObject("BossTokyoCratere");
		Child(crater.transform, "m_bossTokyoCarcasse"); Child(crater.transform, "Decals", typeof(ParticleSystem));
		new GameObject("FloorBeforeCrater");
		boss = Scene<BossParis>("BossParis", b =>
		{
			b.gameObject.AddComponent<SphereCollider>();
			b.gameObject.AddComponent<AudioSource>();
			b.gameObject.AddComponent<AudioMultiSound>().Sounds = new[] { Clip, Clip, Clip, Clip, Clip };
			Child(b, "Graph", typeof(Animation)); Child(b, "Part", typeof(ParticleSystem));
			b.BossMat = EngineHost.CreateAsset<Material>("Blank");
			b.BossCore = Child(Child(b, "Core").transform, "BossCore", typeof(MeshRenderer), typeof(BossParisCore));
			b.cannonsPosition1Lives = new GameObject[3];
			for (int i = 0; i < 3; i++) b.cannonsPosition1Lives[i] = Child(b, "Cannon", typeof(Animation));
			b.Panels = new Transform[3];
			for (int i = 0; i < 3; i++) { b.Panels[i] = Child(b, "Panel", typeof(MeshRenderer)).transform; Child(b.Panels[i], "Gear"); }
			b.BodyToShake = Child(b, "Body").transform;
			b.capotAnimator = Child(b, "Capot", typeof(Animator)).GetComponent<Animator>();
			b.stunStars = Child(b, "Stars", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			b.lightFlash = Child(b, "Flash", typeof(Light), typeof(LightFlash)).GetComponent<LightFlash>();
			b.cutSceneDead = Child(b, "CutScene").transform;
			b.rotationSpeed = b.timeShoot = new float[4];
		});
		BossParisCore core = boss.BossCore.GetComponent<BossParisCore>();
		EngineHost.Step();

		core.Damages(10);
		Assert.Equal(3, boss.lives);
		for (int i = 0; i < 10; i++) core.Damages(10);
		Assert.Equal(2, boss.lives);
		while (boss.lives > 0) core.Damages(10);
		Assert.Equal(0, boss.hp);
		Assert.False(Won);
		Assert.True(RunUntil(() => Won, 1200));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SpiderBossRagesAfterEachBrokenLegAndTheFourthKillsItAndWinsTheLevel()
	{
		Level("LevelParisBoss");
		new GameObject("WaterLegOut1", typeof(ParticleSystem)); new GameObject("WaterLegOut2", typeof(ParticleSystem));
		new GameObject("Point_BossDeath");
		GameObject leg = Prefab("LegPart", typeof(BoxCollider), typeof(Rigidbody));
		foreach (string part in new[] { "Middle", "Shoulder", "Tip", "FootClaws", "Sparks" })
			Child(leg.transform, part, typeof(MeshRenderer), typeof(ParticleSystem)).SetActive(part != "FootClaws");
		GameObject lasers = new GameObject("Lasers");
		lasers.SetActive(false);
		SpiderBoss boss = Scene<SpiderBoss>("SpiderBoss", b =>
		{
			b.gameObject.AddComponent<SphereCollider>();
			b.gameObject.AddComponent<AudioSource>();
			b.legPrefab = leg.transform;
			b.DangerZonePrefab = Prefab("DangerZone", typeof(MeshRenderer)).transform;
			b.MatSpider = EngineHost.CreateAsset<Material>("Spider");
			b.RotateEffectsContainer = Child(b, "Effects").transform;
			b.MyDoorDevice = Child(b, "Door", typeof(Device)).GetComponent<Device>();
			b.PartRotate = Child(b, "Rotate", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			b.Body = Child(b, "Body", typeof(AudioSource)).transform;
			b.ShowCaster = Child(b, "ShowCaster").transform;
			b.FirstGlass = Child(b, "Glass1").transform;
			b.SecondGlass = Child(b, "Glass2").transform;
			b.Carcasse = Child(b, "Carcasse");
			b.Lasers = new[] { Child(lasers.transform, "Laser").AddComponent<LaserProp>(), Child(lasers.transform, "Laser").AddComponent<LaserProp>() };
			b.EyeBalls = new Transform[3];
			for (int i = 0; i < 3; i++)
			{
				b.EyeBalls[i] = Child(b, "Eye").transform;
				foreach (string part in new[] { "LidUp", "LidDown", "Iris" }) Child(b.EyeBalls[i].transform, part, typeof(MeshRenderer), typeof(ParticleSystem));
			}
			b.ShoulderAnchor = new Transform[4];
			b.TempoLaserBars = new Transform[4];
			for (int i = 0; i < 4; i++) { b.ShoulderAnchor[i] = Child(b, "Shoulder").transform; b.TempoLaserBars[i] = Child(b, "LaserBar").transform; }
			b.LaserNumberUse = new int[4];
			b.EyeHitpoints = b.NumberOfSpider = new[] { 1, 1, 1, 1 };
			b.MoveSpeed = b.MoveSpeedWhenAboutToSpawnSpider = b.RotateSpeed = b.RageMaxSpeed = new[] { 5f, 5f, 5f, 5f };
			b.RageTime = new[] { 1f, 1f, 1f, 1f };
		});
		EngineHost.Step();
		Assert.Equal(SpiderBoss.BossMode.Attack, boss.Mode);

		// The laser hits a leg's bar again as soon as the leg can be hurt: two hits break it.
		Func<int, Func<bool>, bool> breakLeg = (i, until) => RunUntil(() => { boss.DamageLeg(boss.TempoLaserBars[i].gameObject); return until(); }, 1500);
		for (int i = 0; i < 3; i++)
		{
			Assert.True(breakLeg(i, () => boss.Mode == SpiderBoss.BossMode.Rage));
			Assert.True(RunUntil(() => boss.Mode == SpiderBoss.BossMode.Attack));
		}
		Assert.True(breakLeg(3, () => Won));
		Assert.False(boss.Body.gameObject.activeSelf);
		Assert.True(Won);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SharkBossLosesAStepEachTimeItsAquariumBreaksAndTheThirdBreakWinsTheLevel()
	{
		Level("LevelMiamiBoss");
		new GameObject("WetPlaya", typeof(MeshRenderer)); new GameObject("CamPoint3");
		AnarCam.instance.CutscenePos = 1;
		GameObject island = new GameObject("Island");
		GameObject wave = Prefab("Tsunami", typeof(AudioSource), typeof(BossSharkTsunami)), shockwave = Prefab("Shockwave", typeof(BossSharkChocwave));
		Func<string, bool, BossSharkPillar> pillar = (name, aquarium) => Scene<BossSharkPillar>(name, p =>
		{
			p.gameObject.AddComponent<AudioSource>();
			p.isAquarium = aquarium;
			p.destroyed = false;
			p.partDestroy = Child(p, "Destroy", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			p.vitre = Child(p, "Glass", typeof(MeshRenderer));
			p.vitreBroken = Child(p, "Broken");
			p.partBubblesAquarium = Child(p, "Bubbles", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			p.sandCratere = Child(p, "Crater");
		});
		BossSharkPillar stack = pillar("Pillar", false), tank = pillar("Aquarium", true);
		BossSharkLeg leg = Scene<BossSharkLeg>("Leg", l => { l.gameObject.AddComponent<Animator>(); Child(Child(l, "Graph").transform, "Mesh", typeof(MeshRenderer)); l.prefabShockwave = shockwave; });
		BossSharkBase socle = Scene<BossSharkBase>("Base", b =>
		{
			b.baseLegs = new[] { leg };
			b.baseLegsRotation = new float[1];
			b.steps = new[] { new StepShots { indexesLegs = new[] { 0 } }, new StepShots { indexesLegs = new[] { 0 } }, new StepShots { indexesLegs = new[] { 0 } } };
			b.partSandDisappear = Child(b, "Sand", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		});
		SharkBoss shark = Scene<SharkBoss>("Shark", s =>
		{
			s.transform.SetParent(island.transform, false);
			s.TrailWater = Child(s, "Trail").transform;
			s.dangerZone = Child(s, "DangerZone", typeof(MeshRenderer));
			Child(s, "Fish", typeof(Animator));
			s.partSwim = s.partSandAppear = s.partSandDig = s.partSandPreTsunami = Child(s, "Sand", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			s.trailRendererSwim = Child(s, "Swim", typeof(TrailRenderer)).GetComponent<TrailRenderer>();
			s.animationCouvercle = Child(s, "Lid", typeof(Animation)).GetComponent<Animation>();
			s.basePositionCutscene = Child(s, "CutScene").transform;
			s.tsunamiPrefab = wave;
			s.randomPropsSpawned = new[] { Prefab("Crate") };
			s.pillars = new[] { stack.gameObject, tank.gameObject };
			s.pillarAquarium = tank.gameObject;
			s.pillarBase = Child(s, "Socle");
			s.basePillar = socle;
			s.moveToTime = new[] { 0.2f, 0.2f, 0.2f };
			s.steps = new BossStep[4];
			for (int i = 0; i < 4; i++)
				s.steps[i] = new BossStep { tsunamies = new[] { new TsunamiLaunch { enemiesToSpawn = new GameObject[0], enemiesNb = new int[0], propsToSpawn = new GameObject[0] } },
					objectsActivatedOnDamage = new GameObject[0], timeSpawnTsunami = 1, nbMines = 0, timeDropMines = 0, waitBeforeMines = 0.5f };
		});

		// Each round: the wave, the mines, then the pillars rise under the aquarium; the wrecking ball takes the
		// pillar down, the aquarium falls onto the socle and the ball breaks it.
		for (int step = 2; step >= 0; step--)
		{
			Assert.True(RunUntil(() => shark.inAquarium, 1200));
			stack.DestroyPillar(Vector3.zero);
			Assert.True(RunUntil(() => { tank.DestroyPillar(Vector3.zero); return shark.actStep == step; }, 600));
		}
		Assert.True(tank.vitreBroken.activeSelf);
		Assert.True(RunUntil(() => Won, 600));
		Assert.Empty(EngineHost.Exceptions);
	}
}
