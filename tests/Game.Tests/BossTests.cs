// The Paris boss, the shark, Reykjavik, the monkey, the donut.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class BossTests : GameTest
{
	/// <summary>
	/// One blank clip shared by every sound slot that the helpers below fill.
	/// </summary>
	static readonly AudioClip Clip = EngineHost.CreateAsset<AudioClip>("Blank");

	// A component whose inspector fields are set before its Awake runs, as a scene loads it.
	static T Scene<T>(string name, Action<T> inspector) where T : Component
	{
		GameObject go = new GameObject(name);
		// The object is inactive, so AddComponent does not run Awake yet; activating it afterwards
		// runs Awake with the fields already set.
		go.SetActive(false);
		T c = go.AddComponent<T>();
		inspector(c);
		go.SetActive(true);
		return c;
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		// EngineHost.CreatePrefab gives an object that is used as a prefab; the listed components
		// are added to it by type.
		GameObject go = EngineHost.CreatePrefab(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static GameObject Child(Component parent, string name, params Type[] components)
	{
		// Parented with worldPositionStays false, so the child keeps an identity local transform
		// under its parent.
		GameObject go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static GameObject Part(GameObject prefab, string name, params Type[] components)
	{
		// Like Child, but the part is itself made as a prefab and nested in the given prefab, so
		// instantiating that prefab copies it along.
		GameObject go = Prefab(name, components);
		go.transform.SetParent(prefab.transform, false);
		return go;
	}

	// Every clip and mixer group of a sound effect, as the level's Sound object has them.
	static void Blank(object effect, AudioMixerGroup group)
	{
		// Walks the effect's public fields by reflection: clips get the blank clip, clip arrays
		// get a one-entry array, the group is assigned, int arrays become {0} and float arrays
		// become {1}; fields of other types are left as they are.
		foreach (FieldInfo f in effect.GetType().GetFields())
			if (f.FieldType == typeof(AudioClip)) f.SetValue(effect, Clip);
			else if (f.FieldType == typeof(AudioClip[])) f.SetValue(effect, new[] { Clip });
			else if (f.FieldType == typeof(AudioMixerGroup)) f.SetValue(effect, group);
			else if (f.FieldType == typeof(int[])) f.SetValue(effect, new[] { 0 });
			else if (f.FieldType == typeof(float[])) f.SetValue(effect, new[] { 1f });
	}

	// A serialized class as the inspector gives it: arrays empty, nested classes, curves and gradients made.
	static object Inspected(Type t)
	{
		// Needs a parameterless constructor; fields already set by initializers are kept, and
		// Unity object references stay null.
		object o = Activator.CreateInstance(t);
		foreach (FieldInfo f in t.GetFields())
			if (f.GetValue(o) == null && !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
				f.SetValue(o, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : f.FieldType == typeof(string) ? "" : Inspected(f.FieldType));
		return o;
	}

	static T Inspected<T>(Action<T> inspector)
	{
		// Builds the inspector defaults first, then lets the caller override only the fields the
		// test needs.
		T o = (T)Inspected(typeof(T));
		inspector(o);
		return o;
	}

	// The level's singletons, with blank art: sounds, particles, music, the game manager and the player's controller.
	// The camera's Awake runs, then its object is put aside with the boulon gauge and the HUD: their rigs are not
	// built, so only the calls the bosses make on them (shake, cutscenes, the win) run.
	static void Level(string level)
	{
		Application.LoadLevel(level);
		// One step lets the level load finish, so the objects made next belong to the loaded
		// level.
		EngineHost.Step();
		AudioMixerGroup group = EngineHost.CreateAsset<AudioMixerGroup>("Group");
		// One sound prefab and one particle prefab are shared by every effect and every particle
		// slot.
		GameObject sfx = Prefab("Sfx", typeof(AudioSource), typeof(Script_SoundEffect)), fx = Prefab("Fx", typeof(ParticleSystem));
		Scene<Sound>("Sound", s =>
		{
			s.mixer = EngineHost.CreateAsset<AudioMixer>("Mixer");
			s.SoundPrefab = sfx.transform;
			// Each Sound field whose type name starts with SoundEffect_ gets blank clips and the
			// group through Blank.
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
		// The camera is inactive while AnarCam is added and wired, so its Awake waits for these
		// references.
		camera.SetActive(false);
		AnarCam cam = camera.AddComponent<AnarCam>();
		cam.MinimapInstruction = Child(camera.transform, "MinimapCamera").transform;
		cam.WindowSplat = Child(camera.transform, "WindowSplat", typeof(MeshRenderer)).GetComponent<Renderer>();
		cam.ShockWaveOriginal = Child(hud.transform, "ShockWave", typeof(MeshRenderer)).transform;
		cam.TaskReference = tasks.transform;
		cam.MatMiniBuildings = EngineHost.CreateAsset<Material>("Blank");
		cam.CinematicMode = Child(hud.transform, "CinematicMode").transform;
		cam.WhiteFadeImage = Child(canvas.transform, "WhiteFade", typeof(Image)).GetComponent<Image>();
		// Activating runs AnarCam's Awake with every reference set.
		camera.SetActive(true);
		// The HUD camera is detached before the camera is switched off, so the canvas and its
		// children stay active.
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
			// The three decal fields share one array holding a single decal prefab.
			m.decalsImpact = m.decalsDeepImpact = m.decalsDeepImpactDust = new[] { Prefab("Decal", typeof(MeshRenderer)) };
			// Slow motion on death eases from 0.2 at time 0 to 1 at time 1.
			m.deathSlowTime = AnimationCurve.EaseInOut(0, 0.2f, 1, 1);
		});

		GameObject aside = new GameObject("HUD");
		// Components added to this inactive object do not run Awake; their static instances are
		// assigned by hand instead.
		aside.SetActive(false);
		BoulonTech.Instance = aside.AddComponent<BoulonTech>();
		GUIManager.instance = aside.AddComponent<GUIManager>();
		// The frenzy gauge image is built under the HUD canvas, which stays active after the
		// camera is switched off.
		GUIManager.instance.frenzyGauge = Child(Child(canvas.transform, "Frenzy").transform, "FrenzyGaugeActive", typeof(Image)).GetComponent<Image>();
	}

	/// <summary>
	/// The level counts as won once the camera has played its win animation.
	/// </summary>
	static bool Won { get { return AnarCam.instance.WinAnimationPlayed; } }

	// The Paris boss in its crater, with its three cannons (the same for each life) firing explosive missiles.
	static BossParis ParisBoss()
	{
		Level("LevelParisBoss");
		GameObject crater = new GameObject("BossTokyoCratere");
		Child(crater.transform, "m_bossTokyoCarcasse"); Child(crater.transform, "Decals"); Child(crater.transform, "Dust", typeof(ParticleSystem));
		new GameObject("FloorBeforeCrater");
		// Each missile is an explosive prop with a sign and an explosion prefab; the same prefab
		// also serves as the cops missile.
		GameObject missile = Prefab("Missile", typeof(BoxCollider), typeof(Rigidbody), typeof(AudioSource), typeof(ParticleSystem), typeof(Props), typeof(Missile));
		missile.GetComponent<Props>().explosive = true;
		missile.GetComponent<Missile>().missileSignPrefab = Prefab("MissileSign");
		missile.GetComponent<Missile>().missileExplosionPrefab = Prefab("MissileExplosion");
		return Scene<BossParis>("BossParis", b =>
		{
			b.transform.position = Vector3.forward * 20;
			b.gameObject.AddComponent<SphereCollider>();
			b.gameObject.AddComponent<AudioSource>();
			b.gameObject.AddComponent<AudioMultiSound>().Sounds = new[] { Clip, Clip, Clip, Clip, Clip };
			Child(b, "Graph", typeof(Animation)); Child(b, "Part", typeof(ParticleSystem));
			b.BossMat = EngineHost.CreateAsset<Material>("Blank");
			b.BossCore = Child(Child(b, "Core").transform, "BossCore", typeof(MeshRenderer), typeof(BossParisCore));
			// The three life arrays are one shared array, so each life fires from the same three
			// cannons.
			b.cannonsPosition1Lives = b.cannonsPosition2Lives = b.cannonsPosition3Lives = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				b.cannonsPosition1Lives[i] = Child(b, "Cannon", typeof(Animation));
				// Each cannon gets an m_boss_sentry child with a Barrel holding a Smoke particle
				// system.
				Child(Child(Child(b.cannonsPosition1Lives[i].transform, "m_boss_sentry", typeof(Animation)).transform, "Barrel").transform, "Smoke", typeof(ParticleSystem));
			}
			b.missileExplosive = b.missileCops = missile;
			b.Panels = new Transform[3];
			for (int i = 0; i < 3; i++) { b.Panels[i] = Child(b, "Panel", typeof(MeshRenderer)).transform; Child(b.Panels[i], "Gear"); }
			b.BodyToShake = Child(b, "Body").transform;
			b.capotAnimator = Child(b, "Capot", typeof(Animator)).GetComponent<Animator>();
			b.stunStars = Child(b, "Stars", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			b.lightFlash = Child(b, "Flash", typeof(Light), typeof(LightFlash)).GetComponent<LightFlash>();
			b.cutSceneDead = Child(b, "CutScene").transform;
			b.timeWaitEntry = 0.5f;
			// These five tuning fields share one array of four 0.5 values.
			b.rotationSpeed = b.timeShoot = b.timeBetweenWave = b.timeWaitAfterShoot = b.missileTimeToTarget = new[] { 0.5f, 0.5f, 0.5f, 0.5f };
			// Both precision arrays are all zeros, so no random spread and no prediction are
			// added.
			b.missilePrecisionRandomness = b.missilePrecisionPrediction = new float[4];
			b.missilesPerWave = new[] { 1, 1, 1, 1 };
			b.missileBrokenEveryXMissiles = new[] { 2, 2, 2, 2 };
			// All zeros, so the cops missile is given no chance.
			b.missileCopsChance = new int[4];
		});
	}

	[Fact]
	public void ParisBossLosesALifeAtATwoThirdsOfItsHpAndItsDeathWinsTheLevel()
	{
		BossParis boss = ParisBoss();
		BossParisCore core = boss.BossCore.GetComponent<BossParisCore>();
		// One step lets the boss start before damage is dealt.
		EngineHost.Step();

		// A first hit of 10 leaves 3 lives; ten more hits, 110 in total, bring the boss down to 2.
		core.Damages(10);
		Assert.Equal(3, boss.lives);
		for (int i = 0; i < 10; i++) core.Damages(10);
		Assert.Equal(2, boss.lives);
		while (boss.lives > 0) core.Damages(10);
		Assert.Equal(0, boss.hp);
		// The win is not immediate: the death sequence has up to 1200 steps to play it.
		Assert.False(Won);
		Assert.True(RunUntil(() => Won, 1200));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ParisBossFiresAVolleyFromEachCannonOfItsLifeAndEveryThirdMissileLandsBrokenForTheCrowd()
	{
		BossParis boss = ParisBoss();
		Missile[] volley = null;
		// Waits for exactly three missiles in the scene, one from each cannon of the current life.
		Assert.True(RunUntil(() => (volley = UnityEngine.Object.FindObjectsOfType<Missile>()).Length == 3, 600));
		// With missileBrokenEveryXMissiles at 2, only the third missile of the volley is broken.
		Assert.Equal(new[] { false, false, true }, Array.ConvertAll(volley, m => m.broken));
		EngineHost.Step(60);
		// After 60 steps the two intact missiles have exploded and the broken one has not.
		Assert.Equal(new[] { true, true, false }, Array.ConvertAll(volley, m => m.GetComponent<Props>().exploded));
		// The broken missile stays an enabled prop with a non-kinematic body.
		Assert.True(volley[2].GetComponent<Props>().enabled && !volley[2].GetComponent<Rigidbody>().isKinematic);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SpiderBossRagesAfterEachBrokenLegAndTheFourthKillsItAndWinsTheLevel()
	{
		Level("LevelParisBoss");
		new GameObject("WaterLegOut1", typeof(ParticleSystem)); new GameObject("WaterLegOut2", typeof(ParticleSystem));
		new GameObject("Point_BossDeath");
		// Each leg part prefab carries five nested parts; FootClaws is made inactive and the other
		// four stay active.
		GameObject leg = Prefab("LegPart", typeof(BoxCollider), typeof(Rigidbody));
		foreach (string part in new[] { "Middle", "Shoulder", "Tip", "FootClaws", "Sparks" })
			Part(leg, part, typeof(MeshRenderer), typeof(ParticleSystem)).SetActive(part != "FootClaws");
		// The eye's lasers stand by: no laser is used at any difficulty here.
		GameObject lasers = new GameObject("Lasers");
		// The parent is inactive, so the LaserProps added under it do not run Awake.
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
			// Eye hitpoints and spider count share one array of four 1s.
			b.EyeHitpoints = b.NumberOfSpider = new[] { 1, 1, 1, 1 };
			// Four speed fields share one array of four 5s.
			b.MoveSpeed = b.MoveSpeedWhenAboutToSpawnSpider = b.RotateSpeed = b.RageMaxSpeed = new[] { 5f, 5f, 5f, 5f };
			b.RageTime = new[] { 1f, 1f, 1f, 1f };
		});
		EngineHost.Step();
		// One step puts the boss into Attack mode.
		Assert.Equal(SpiderBoss.BossMode.Attack, boss.Mode);

		// The laser hits a leg's bar again as soon as the leg can be hurt: two hits break it.
		Func<int, Func<bool>, bool> breakLeg = (i, until) => RunUntil(() => { boss.DamageLeg(boss.TempoLaserBars[i].gameObject); return until(); }, 1500);
		// The first three legs each send the boss into Rage, and it then returns to Attack.
		for (int i = 0; i < 3; i++)
		{
			Assert.True(breakLeg(i, () => boss.Mode == SpiderBoss.BossMode.Rage));
			Assert.True(RunUntil(() => boss.Mode == SpiderBoss.BossMode.Attack));
		}
		// The fourth broken leg wins the level and hides the body.
		Assert.True(breakLeg(3, () => Won));
		Assert.False(boss.Body.gameObject.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SharkBossLosesAStepEachTimeItsAquariumBreaksAndTheThirdBreakWinsTheLevel()
	{
		Level("LevelMiamiBoss");
		new GameObject("WetPlaya", typeof(MeshRenderer)); new GameObject("CamPoint3");
		AnarCam.instance.CutscenePos = 1;
		GameObject island = new GameObject("Island");
		// The tsunami and shockwave prefabs carry their boss behaviours, spawned by the shark and
		// the leg.
		GameObject wave = Prefab("Tsunami", typeof(AudioSource), typeof(BossSharkTsunami)), shockwave = Prefab("Shockwave", typeof(BossSharkChocwave));
		GameObject mine = Prefab("Mine", typeof(SphereCollider), typeof(BoxCollider), typeof(Rigidbody), typeof(Props), typeof(Mine));
		Mine m = mine.GetComponent<Mine>();
		m.myProp = mine.GetComponent<Props>();
		// Both disabled signs use one mesh renderer, and sparks and engage effects share one
		// particle system.
		m.DisabledSign = m.DisabledSign2 = Part(mine, "Mesh", typeof(MeshRenderer)).GetComponent<Renderer>();
		Part(Part(mine, "Ring", typeof(MeshRenderer)), "Sign", typeof(MeshRenderer));
		m.MineSparks = m.EngageParts = Part(mine, "Flare", typeof(LensFlare), typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		// Builds a pillar with destroyed cleared; isAquarium tells the aquarium apart from the
		// plain pillar.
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
		// One plain pillar and one aquarium; the shark's pillars array lists both.
		BossSharkPillar stack = pillar("Pillar", false), tank = pillar("Aquarium", true);
		BossSharkLeg leg = Scene<BossSharkLeg>("Leg", l => { l.gameObject.AddComponent<Animator>(); Child(Child(l, "Graph").transform, "Mesh", typeof(MeshRenderer)); l.prefabShockwave = shockwave; });
		BossSharkBase socle = Scene<BossSharkBase>("Base", b =>
		{
			b.baseLegs = new[] { leg };
			b.baseLegsRotation = new float[1];
			b.steps = new StepShots[3];
			// Three shot steps, each using only leg 0 of the base.
			for (int i = 0; i < 3; i++) b.steps[i] = Inspected<StepShots>(step => step.indexesLegs = new[] { 0 });
			b.partSandDisappear = Child(b, "Sand", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		});
		SharkBoss shark = Scene<SharkBoss>("Shark", s =>
		{
			s.transform.SetParent(island.transform, false);
			s.TrailWater = Child(s, "Trail").transform;
			s.dangerZone = Child(s, "DangerZone", typeof(MeshRenderer));
			Child(s, "Fish", typeof(Animator));
			// Four sand and swim particle fields share one particle system.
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
			s.prefabMines = mine;
			// The mine drop curve rises from 0 to 1 at half time and falls back to 0.
			s.animDropMines = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
			s.animCurMine = s.animCurMineY = AnimationCurve.EaseInOut(0, 0, 1, 1);
			s.steps = new BossStep[4];
			// Four steps, each with one tsunami at its inspector defaults, two mines, times of 1
			// and a 0.5 wait before the mines.
			for (int i = 0; i < 4; i++)
				s.steps[i] = Inspected<BossStep>(step =>
				{
					step.tsunamies = new[] { Inspected<TsunamiLaunch>(wave => { }) };
					step.timeSpawnTsunami = step.timeDropMines = 1;
					step.nbMines = 2;
					step.waitBeforeMines = 0.5f;
				});
		});

		// Each round: the wave, the mines, then the pillars rise under the aquarium; the wrecking ball takes the
		// pillar down, the aquarium falls onto the socle and the ball breaks it.
		for (int step = 2; step >= 0; step--)
		{
			Assert.True(RunUntil(() => shark.inAquarium, 1200));
			Mine[] dropped = UnityEngine.Object.FindObjectsOfType<Mine>();
			Assert.NotEmpty(dropped);
			// Each dropped mine is tagged Mine, rests at y -0.11 within 0.001, and has no
			// BossSharkMineDrop left on it.
			Assert.All(dropped, d => Assert.True(d.tag == "Mine" && Mathf.Abs(d.transform.position.y + 0.11f) < 0.001f && d.GetComponent<BossSharkMineDrop>() == null));
			stack.DestroyPillar(Vector3.zero);
			// The plain pillar is destroyed once; the aquarium is destroyed at every step until
			// actStep reaches the round's value.
			Assert.True(RunUntil(() => { tank.DestroyPillar(Vector3.zero); return shark.actStep == step; }, 600));
		}
		Assert.True(tank.vitreBroken.activeSelf);
		// After the third break, the glass shows broken and the win follows within 600 steps.
		Assert.True(RunUntil(() => Won, 600));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DonutBossFallsWhenItsHoldingHandsAreBrokenAndLosesAShieldPerHeadKillTillTheLastWinsTheLevel()
	{
		Level("LevelAnarlandBoss_Phase2");
		AnarCam.instance.CutscenePos = 1;
		GameObject sky = new GameObject("Sky");
		// Sky is inactive, so AnarTech and AnarTechStorm are added without running Awake.
		sky.SetActive(false);
		GameObject world = new GameObject("World"), hold = Child(world.transform, "HoldPoint");
		// The head and the boss share this one shield array.
		GameObject[] shields = { new GameObject("Shield"), new GameObject("Shield"), new GameObject("Shield") };
		MeleeHitBoxBossHead head = null;
		BossDonut boss = Scene<BossDonut>("BossDonut", b =>
		{
			b.gameObject.AddComponent<AudioSource>();
			b.windUpMeshRenderer = b.windDownMeshRenderer = b.heatMeshRenderer = Child(b, "Wind", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			b.groundLight1Material = b.groundLight2Material = b.groundMaterial = EngineHost.CreateAsset<Material>("Ground");
			b.anarTech = sky.AddComponent<AnarTech>();
			b.anarTechStorm = sky.AddComponent<AnarTechStorm>();
			b.world = world;
			b.handsHolder = Child(b, "Hands");
			b.handsIdleHolder = Child(b, "IdleHands");
			b.bossHead = Child(b, "Head");
			// The head is built inside the boss's setup, so it exists before the boss's Awake; one
			// hit kills it.
			head = Scene<MeleeHitBoxBossHead>("Mask", m =>
			{
				m.gameObject.AddComponent<AutoAimSpec>();
				m.HitLife = 1;
				m.partDestroyed = Child(m, "Coins", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
				m.partShield = b.partShield = shields;
			});
			head.transform.SetParent(b.bossHead.transform, false);
			b.hands = new BossDonutHand[3];
			b.cutSceneHandPoints = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				b.hands[i] = Scene<BossDonutHand>("Hand", h =>
				{
					Child(h, "Graph", typeof(Animator));
					h.gameObject.AddComponent<AutoAimSpec>();
					// Each hand dies from a single hit.
					h.gameObject.AddComponent<MeleeHitBoxBossDonutHand>().HitLife = 1;
				});
				b.cutSceneHandPoints[i] = Child(b, "CutScenePoint");
			}
			b.partSmokeCrash = b.partsMoney = b.deathEnergy = b.deathExplosion = Child(b, "Fx", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			b.spriteWhiteCloud = Child(b, "Cloud", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			b.monkey = Child(b, "Monkey");
			b.monkeyAnimator = b.monkey.AddComponent<Animator>();
			b.monkeyEndPosition = Child(b, "MonkeyEnd");
			b.doorCore = Child(b, "Door");
			b.meshGlass = Child(b, "Glass", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			b.audioAmbient = Child(b, "Ambient", typeof(AudioSource)).GetComponent<AudioSource>();
			b.camPointEnd = Child(b, "CamPointEnd");
			b.bossDonutSteps = new BossDonutStep[4];
			for (int i = 0; i < 4; i++)
				b.bossDonutSteps[i] = Inspected<BossDonutStep>(step =>
				{
					step.skyStrate.timeToGo = 0.5f;
					step.skyStrate.yPosition = -300;
					step.nbHandsHold = step.nbHandsFight = 1;
					step.positionsHandsHold = new[] { hold };
					step.timeCheckCrush = 1;
					step.intervalSpawnEnemies = 999;
				});
		});
		// Only the first hand is driven through the rounds.
		BossDonutHand hand = boss.hands[0];

		// Each round the hand holding the arena up in the sky is broken, the arena falls and the head comes down
		// to be hit: a shield breaks and the next round is harder; with no shield left the boss dies.
		for (int step = 1; step <= 4; step++)
		{
			Assert.True(RunUntil(() => hand.tag == "AutoAimable" && boss.phase == BossDonut.DonutPhase.OnSky, 1200));
			// One damage kills the hand, since its HitLife is 1.
			hand.meleeHitBox.Damage(1);
			Assert.Equal(BossDonutHand.HandState.Killed, hand.handState);
			// Once the hand is killed, the head comes down to be hit and the boss is Stunned.
			Assert.True(RunUntil(() => head.tag == "AutoAimable", 600));
			Assert.Equal(BossDonut.DonutPhase.Stunned, boss.phase);
			head.Damage(1);
			// After rounds 1 to 3, actStep equals the round and the head is alive again; the
			// fourth hit has no next round.
			if (step < 4) Assert.True(RunUntil(() => boss.actStep == step && head.alive, 600));
		}
		// The third shield object has been destroyed, so the Unity null check holds.
		Assert.True(shields[2] == null);
		Assert.True(RunUntil(() => Won, 3000));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MonkeyBossIsHitAfterEachSwallowedBombAndTheFourthBombWinsTheLevel()
	{
		Level("LevelAnarlandBoss_Phase1");
		Material blank = EngineHost.CreateAsset<Material>("Blank");
		GameObject bomb = Prefab("MonkeyBomb", typeof(BoxCollider), typeof(Rigidbody), typeof(Props), typeof(MonkeyBomb));
		bomb.GetComponent<MonkeyBomb>().myProp = bomb.GetComponent<Props>();
		bomb.GetComponent<MonkeyBomb>().PartDestroy = Part(bomb, "Burst", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		GameObject armPart = Prefab("ArmPart", typeof(ParticleSystem));
		// The arm part's mesh renderer is given two material slots, both blank.
		Part(armPart, "Mesh", typeof(MeshRenderer)).GetComponent<Renderer>().materials = new[] { blank, blank };
		// The arm's laser is not used here: the tweak values allow slaps only.
		GameObject laser = Prefab("Laser", typeof(BoxCollider), typeof(Rigidbody), typeof(LaserProp), typeof(LaserDevice));
		Part(Part(Part(laser, "Pack"), "Canon"), "Mesh", typeof(MeshRenderer));
		laser.SetActive(false);
		MonkeyArm arm = Scene<MonkeyArm>("Arm", a =>
		{
			a.NumberOfArmParts = 2;
			a.ArmPartPrefab = armPart.transform;
			a.LaserProp = laser.transform;
			a.CraterRef = Prefab("Crater").transform;
			a.PrefabHandDrop = Prefab("HandDrop").transform;
			a.MonkeyBombPrefab = bomb.transform;
			a.CableMat = blank;
			a.myDmgTrigger = Child(a, "DamageTrigger", typeof(BoxCollider)).GetComponent<Collider>();
			a.RectDanger = Child(a, "Rect", typeof(MeshRenderer)).transform;
			a.DiskDanger = Child(a, "Disk", typeof(MeshRenderer)).transform;
			a.Elbow1 = Child(a, "Elbow1", typeof(MeshRenderer)).transform;
			a.Elbow2 = Child(a, "Elbow2", typeof(MeshRenderer)).transform;
			a.Hand = Child(a, "Hand", typeof(MeshRenderer)).transform;
			a.HandModel = a.PropRootRef = Child(a, "HandModel").transform;
			// Hand is also the laser danger renderer, and HandRender is that object's renderer.
			a.HandRender = (a.RenderDangerLaser = a.Hand).GetComponent<Renderer>();
			a.Root = a.transform;
			a.StompParts = Child(a, "Stomp", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			a.myAnim = Child(a, "Graph", typeof(Animator)).GetComponent<Animator>();
			a.FingerBones = new Transform[4];
			a.DamagedFingers = new Renderer[4];
			// Each finger's bone and its damaged renderer come from the same child.
			for (int i = 0; i < 4; i++) a.DamagedFingers[i] = (a.FingerBones[i] = Child(a, "Finger", typeof(MeshRenderer)).transform).GetComponent<Renderer>();
			a.myHitbox = Child(a, "HitBox", typeof(BoxCollider), typeof(MeleeHitBox)).GetComponent<MeleeHitBox>();
			// The hit box is linked back to its arm.
			a.myHitbox.MyArm = a;
		});
		GameObject monkey = new GameObject("Monkey");
		Child(monkey.transform, "Squish");
		Boss_AnarlandTennis boss = Scene<Boss_AnarlandTennis>("Boss", b =>
		{
			b.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			b.FastBossTest = true;
			// Grids per level 0; arms and normal slaps 1; wind slaps and lasers 0 at every level.
			b.NumberOfGridsPerLevel = new[] { 0 };
			b.NumberOfArmsPerLevel = b.MaxSimultaneousNormalSlap = new[] { 1, 1, 1, 1 };
			b.MaxSimultaneousWindSlap = b.MaxSimultaneousLaser = new int[4];
			b.GridRotateSpeed = new[] { 1f, 1f, 1f, 1f };
			b.Arms = new[] { arm };
			b.Monkey = monkey.transform;
			b.MonkeySquish = monkey.transform.GetChild(0);
			b.MonkeyAnim = monkey.AddComponent<Animator>();
			b.MonkeyHitBox = monkey.AddComponent<HitMonkey>();
			b.MonkeyHitBox.BossHitBox = true;
			b.GridContainer = Child(b, "Grids").transform;
			b.Grids = new[] { Child(b.GridContainer, "Grid").transform };
			Child(Child(b.Grids[0].transform, "Gate").transform, "Sparks", typeof(ParticleSystem));
			b.NumberOfGrids = 1;
			b.BombPrefab = Child(b, "Bomb").transform;
			b.TransitionPrefab = Prefab("Transition").transform;
			b.MatShadowLeave = blank;
			b.SweatParts = Child(b, "Sweat", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			b.Panels = new Transform[4];
			for (int i = 0; i < 4; i++) b.Panels[i] = Child(b, "Panel").transform;
			b.Wheel = b.WheelRotator = Child(b, "Wheel").transform;
			// All these head transforms point at one shared object.
			b.HeadScaler = b.MouthClack = b.Nose = b.LEye = b.REye = b.Rotator = b.HeadLooker = Child(b, "Head").transform;
			b.Graph = b.ThroneTargetPos = b.Chair = b.ChairPivot = Child(b, "Throne").transform;
			b.CamPointToMove = b.MonkeyFallTarget = b.ArenaCenter = Child(b, "Arena").transform;
			b.LeafContainer = b.DallesContainer = Child(b, "Leaves").transform;
		});

		// Each round the arm is hit till it has no finger left: it drops a bomb that the crowd brings into the
		// mask's mouth; the monkey thrown out is hit till the arm takes it back to its throne.
		for (int round = 1; round <= 4; round++)
		{
			// A round begins when the boss is in Intro, the arm is active and out of water, and no
			// bomb exists.
			Assert.True(RunUntil(() => boss.Phase == Boss_AnarlandTennis.TennisBossPhase.Intro && arm.Active && !arm.InWater && boss.Bombs.Count == 0, 1200));
			// Hits the arm at every step until one bomb exists with its collider enabled.
			Assert.True(RunUntil(() => { arm.myHitbox.Damage(1); return boss.Bombs.Count == 1 && boss.Bombs[0].GetComponent<Collider>().enabled; }, 300));
			// Putting the bomb at the boss's position, inside its trigger collider, makes it
			// swallowed within 3 steps.
			boss.Bombs[0].transform.position = boss.transform.position;
			Assert.True(RunUntil(() => boss.Phase == Boss_AnarlandTennis.TennisBossPhase.Explode, 3));
			if (round == 4) break;
			Assert.True(RunUntil(() => boss.Phase == Boss_AnarlandTennis.TennisBossPhase.Vulnerable, 600));
			// A bomb brought in while the monkey is out is not swallowed.
			GameObject late = (GameObject)UnityEngine.Object.Instantiate(bomb, boss.transform.position, Quaternion.identity);
			EngineHost.Step(5);
			Assert.True(late != null && boss.Phase == Boss_AnarlandTennis.TennisBossPhase.Vulnerable);
			// Hits the monkey at every step until the boss reaches Repair.
			Assert.True(RunUntil(() => { boss.MonkeyHitBox.Damage(1); return boss.Phase == Boss_AnarlandTennis.TennisBossPhase.Repair; }, 600));
		}
		Assert.True(RunUntil(() => Won, 1200));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ReykjavikBossBreaksIntoItsCopsAtEachMineHitAndItsRocketCaporalFallingWinsTheLevel()
	{
		Level("LevelReykjavikBoss");
		AnarCam.instance.SkipCutscene = true;
		new GameObject("m_bossReykArena"); new GameObject("AnarTech", typeof(AnarTech));
		EngineHost.AddResource("Prefabs/Signs&Feedbacks/WarningSign", Prefab("WarningSign", typeof(MeshRenderer)));
		GameObject cop = Prefab("Cop", typeof(CapsuleCollider), typeof(Rigidbody), typeof(NavMeshAgent), typeof(CuteCop));
		cop.tag = "Character";
		cop.GetComponent<CuteCop>().navMeshAgent = cop.GetComponent<NavMeshAgent>();
		Part(cop, "Graph", typeof(SkinnedMeshRenderer), typeof(Animator)); Part(cop, "Particles");
		Part(cop, "Detector", typeof(MeshRenderer), typeof(MeshCollider), typeof(PoliceDetector));
		// Sixty cops in a 10 by 6 grid: for example, i = 23 is placed at (3, 0, 2).
		for (int i = 0; i < 60; i++) UnityEngine.Object.Instantiate(cop, new Vector3(i % 10, 0, i / 10), Quaternion.identity);
		GameObject laser = Prefab("Laser", typeof(BoxCollider), typeof(Rigidbody), typeof(LaserProp), typeof(LaserDevice));
		laser.GetComponent<LaserProp>().CanonGraph = Part(Part(laser, "Canon"), "Mesh", typeof(MeshRenderer)).transform.parent;
		laser.SetActive(false);
		GameObject swarm = Prefab("Swarm", typeof(Props), typeof(SwarmRocketLauncher));
		// The swarm launcher is given no missiles, and both swarm fields share one instance.
		swarm.GetComponent<SwarmRocketLauncher>().MaxNumberOfMissiles = 0;
		MineWeakPoint weakPoint = null;
		ReykjavikBoss boss = Scene<ReykjavikBoss>("MegaCop", b =>
		{
			b.transform.position = Vector3.forward * 20;
			b.gameObject.AddComponent<NavMeshAgent>(); b.gameObject.AddComponent<CapsuleCollider>();
			// The caporal is a separate cop instance, apart from the grid.
			b.Caporal = ((GameObject)UnityEngine.Object.Instantiate(cop)).GetComponent<CuteCop>();
			b.RatioLimitPerLevel = new[] { 0.8f, 0.6f, 0.4f };
			b.laserPrefab = laser.transform;
			b.Lasers = new[] { Child(b, "Laser1").transform, Child(b, "Laser2").transform };
			b.Graph = Child(b, "Graph").transform;
			Child(b.Graph, "Part_Reception", typeof(ParticleSystem));
			b.Torso = Child(b.Graph, "Torso").transform;
			b.Legs = b.HeadDrop = Child(b.Graph, "Legs").transform;
			b.AnimatorLegs = b.AnimatorTorso = b.Legs.gameObject.AddComponent<Animator>();
			b.myRenderers = new[] { b.Torso.gameObject.AddComponent<MeshRenderer>(), b.Legs.gameObject.AddComponent<MeshRenderer>() };
			b.DangerLine = Child(b, "DangerLine", typeof(MeshRenderer)).transform;
			b.DangerZone = Child(b, "DangerZone", typeof(MeshRenderer)).transform;
			b.Shields = new[] { Child(b, "Shield1", typeof(MeshRenderer)).transform, Child(b, "Shield2", typeof(MeshRenderer)).transform };
			b.ShieldBreaks = new[] { Child(b, "Break1", typeof(ParticleSystem)).GetComponent<ParticleSystem>(), Child(b, "Break2", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
			b.ParticleFusion = b.ParticleFusionSpark = b.Part_LaunchMines = Child(b, "Fusion", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			b.RocketCaporal = Child(b, "RocketCaporal", typeof(MeshRenderer)).transform;
			b.CaporalRender = b.RocketCaporal.GetComponent<Renderer>();
			b.CaporalMelee = b.RocketCaporal.gameObject.AddComponent<MeleeHitBox>();
			b.PropsCaporal = new[] { Prefab("Debris").transform };
			b.RocketSwarm = b.SecondRocketSwarm = ((GameObject)UnityEngine.Object.Instantiate(swarm)).GetComponent<SwarmRocketLauncher>();
			weakPoint = b.myWeakPoint = Child(b, "WeakPoint", typeof(BoxCollider), typeof(MineWeakPoint)).GetComponent<MineWeakPoint>();
			weakPoint.BossReykjavik = b;
		});
		// The caporal takes four hits; this is set after Awake has run.
		boss.CaporalMelee.HitLife = 4;
		EngineHost.Step();
		// Started after one step, once the boss has run its Awake and Start.
		boss.StartleBoss();

		// Each mine stuck on the weak point blows, as Mine does on it, and breaks a shield; with none left the robot
		// breaks into its cops, and once the crowd has beaten enough of them it forms again one level up, with a
		// shield more. At the third level it forms the rocket caporal.
		for (int level = 1; level <= 3; level++)
		{
			Assert.True(RunUntil(() => !boss.BeingDestroyed && weakPoint.tag == "AutoAimable", 1800));
			// Level n takes n hits, and only the last sets BeingDestroyed: at level 2, the first
			// hit gives false and the second true.
			for (int hit = 1; hit <= level; hit++)
			{
				weakPoint.Damage(null);
				Assert.Equal(hit == level, boss.BeingDestroyed);
			}
			Assert.True(RunUntil(() =>
			{
				// Each step beats one living cop at full scale with 1000 damage until the boss
				// forms again.
				CuteCop beaten = Array.Find(UnityEngine.Object.FindObjectsOfType<CuteCop>(), c => c.alive && c.transform.localScale == Vector3.one);
				if (beaten != null) beaten.DamagesReceived(1000, null);
				return !boss.BeingDestroyed;
			}, 1200));
		}
		Assert.True(RunUntil(() => boss.RocketCaporal.tag == "AutoAimable", 1200));
		// Hits the caporal at every step until it is hidden, then waits for the win.
		Assert.True(RunUntil(() => { boss.CaporalMelee.Damage(1); return !boss.RocketCaporal.gameObject.activeSelf; }, 1200));
		Assert.True(RunUntil(() => Won, 1200));
		Assert.Empty(EngineHost.Exceptions);
	}
}
