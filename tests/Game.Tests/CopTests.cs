// Cops on the ground; drones, snipers, helicopters, wall climbers.
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>
/// Each test builds its scene from the static helpers below. Level comes before any character, so
/// the managers and PlayerController's statics exist when characters start. The test then spawns
/// characters, drives input or calls methods, steps the engine and asserts. Most tests end by
/// requiring EngineHost.Exceptions to be empty, so a logged exception fails the test even when
/// every other assertion passed.
/// </summary>
public class CopTests : GameTest
{
	// --- a level scene, with only what the cops' and the crowd's paths read -------------------------

	static GameObject Prefab(string name, params System.Type[] components)
	{
		// The components are added in the order given; with no types the prefab is a bare object.
		GameObject p = EngineHost.CreatePrefab(name);
		foreach (System.Type t in components) p.AddComponent(t);
		return p;
	}

	// Every sound and effect a manager lists gets a blank asset, as the level's managers hold them.
	static void Blank(object o, GameObject effect)
	{
		// Only public instance fields are visited. The value is read first because it is needed
		// only for the last branch. That branch recurses into non-null objects whose type comes
		// from the same assembly as Sound, so null nested fields stay null. Field types not
		// matched, such as AudioMixer or Transform, are left as they were.
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object v = f.GetValue(o);
			// Every clip field and clip array gets its own new asset rather than a shared one.
			if (f.FieldType == typeof(AudioClip)) f.SetValue(o, EngineHost.CreateAsset<AudioClip>("clip"));
			else if (f.FieldType == typeof(AudioClip[])) f.SetValue(o, new[] { EngineHost.CreateAsset<AudioClip>("clip") });
			else if (f.FieldType == typeof(float[])) f.SetValue(o, new[] { 1f });
			else if (f.FieldType == typeof(int[])) f.SetValue(o, new[] { 0 });
			else if (f.FieldType == typeof(AudioMixerGroup)) f.SetValue(o, EngineHost.CreateAsset<AudioMixerGroup>("Sfx"));
			else if (f.FieldType == typeof(GameObject) && o is MagicParticle) f.SetValue(o, effect);
			else if (v != null && f.FieldType.IsClass && f.FieldType.Assembly == typeof(Sound).Assembly) Blank(v, effect);
		}
	}

	static GameObject Inactive(string name)
	{
		// The object is deactivated before any component is added. Components added later then get
		// no Awake or OnEnable until the caller activates it after filling their fields.
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static void Level()
	{
		// One particle prefab is registered under all five particle paths below.
		GameObject effect = Prefab("Effect", typeof(ParticleSystem));
		foreach (string p in new[] { "PE - DashRioter", "PE - DoubleDashRioter", "PE - PickupProp", "PE - ChargeComplete", "PE - RiotChargeLoad" })
			EngineHost.AddResource("Prefabs/Particles/" + p, effect);
		EngineHost.AddResource("Prefabs/Signs&Feedbacks/WarningSign", Prefab("WarningSign", typeof(MeshRenderer)));
		// Only the name is set up; nothing is attached to this object.
		new GameObject("CanvasMainUI");

		// GameMaster stays inactive while ManagerGame, Sound and Particle are filled in, and is
		// activated at the end of this block.
		GameObject master = Inactive("GameMaster");
		ManagerGame game = master.AddComponent<ManagerGame>();
		// Both explosion-light fields share one prefab.
		game.pointLightExplosion = game.pointLightExplosionHuge = Prefab("Light", typeof(Light), typeof(LightFlash));
		game.decalsImpact = new[] { Prefab("Decal", typeof(MeshRenderer)) };
		game.prefabSettings = Prefab("Settings");
		// The prefab hierarchy is Settings, then Canvas under it, then BasicScreen under the
		// canvas.
		GameObject canvas = Prefab("Canvas", typeof(RectTransform), typeof(Canvas));
		canvas.transform.parent = game.prefabSettings.transform;
		Prefab("BasicScreen").transform.parent = canvas.transform;
		Sound sound = master.AddComponent<Sound>();
		sound.mixer = EngineHost.CreateAsset<AudioMixer>("Mixer");
		sound.SoundPrefab = Prefab("Sfx", typeof(AudioSource), typeof(Script_SoundEffect)).transform;
		// Blank runs after the explicit assignments. It leaves AudioMixer and Transform fields
		// alone, so mixer and SoundPrefab keep the values just set.
		Blank(sound, effect);
		Blank(master.AddComponent<Particle>(), effect);
		master.SetActive(true);

		// The camera and the perk gauge run the HUD, which no cop path touches: they stand in the
		// scene unstarted, registered as their Awake registers them, the intro cinematic over.
		GameObject hud = Inactive("HUD");
		// The HUD object is never activated, so the static instances are assigned by hand here
		// rather than by the components themselves.
		AnarCam.instance = hud.AddComponent<AnarCam>();
		AnarCam.instance.CutscenePos = 1;
		BoulonTech.Instance = hud.AddComponent<BoulonTech>();
		// The tests below read PlayerController.instance, copsActive and alertedCops.
		Add<PlayerController>("PlayerController");
	}

	static GameObject Part(GameObject parent, string name, params System.Type[] components)
	{
		GameObject p = Prefab(name, components);
		// The part keeps the name and components given and is attached under the parent.
		p.transform.parent = parent.transform;
		return p;
	}

	static T Spawn<T>(T prefab, Vector3 at) where T : Component
	{
		// The whole GameObject is instantiated, and the same component type is fetched from the
		// clone. Edits made to a prefab before Spawn carry into the clone; edits made afterwards
		// reach only the prefab.
		return ((GameObject)Object.Instantiate(prefab.gameObject, at, Quaternion.identity)).GetComponent<T>();
	}

	// A character prefab with the parts the characters look up: the skinned body and its animator
	// under "Graph", and "Particles".
	static GameObject Character(string name)
	{
		// The rigidbody, capsule and "Character" tag are shared by rioters and cops alike.
		GameObject go = Prefab(name, typeof(Rigidbody), typeof(CapsuleCollider));
		go.tag = "Character";
		// Graph is the first child, so GetChild(0) returns it in RioterPrefab and in the
		// spider-tank test.
		Part(go, "Graph", typeof(SkinnedMeshRenderer), typeof(Animator));
		Part(go, "Particles");
		return go;
	}

	static CuteRioter RioterPrefab()
	{
		GameObject go = Character("Rioter");
		GameObject heads = Part(go, "Heads");
		// There are 18 head children, and MeshTex below is sized to match them one for one.
		for (int i = 0; i < 18; i++) Part(heads, "Head" + i, typeof(MeshRenderer), typeof(MeshFilter));
		SkinTexAdapt skin = go.AddComponent<SkinTexAdapt>();
		skin.MeshTex = new int[18];
		skin.RioterTex = new[] { EngineHost.CreateAsset<Texture>("Skin") };
		go.AddComponent<SleepMode>();
		CuteRioter r = go.AddComponent<CuteRioter>();
		r.navMeshAgent = go.AddComponent<NavMeshAgent>();
		r.headContainer = heads.transform;
		r.SkinAdapter = skin;
		r.skincolors = new[] { Color.white };
		// Child 0 is Graph, so this reads its SkinnedMeshRenderer.
		r.MoumoutePart = go.transform.GetChild(0).GetComponent<Renderer>();
		// The head anchor sits 2 units above the rioter's root.
		r.headAnchor = Part(go, "HeadAnchor");
		r.headAnchor.transform.localPosition = new Vector3(0, 2, 0);
		r.characterActive = true;
		return r;
	}

	static CuteRioter Rioter(Vector3 at) { return Spawn(RioterPrefab(), at); }

	// A gatling of the cops: its barrel first, three muzzles below it, pooled slow bullets.
	static Transform GatlingPrefab()
	{
		// Barrel is child 0, the three muzzles are children 1 to 3 and Flare is child 4.
		GameObject go = Prefab("Gatling", typeof(Rigidbody), typeof(BoxCollider), typeof(Props), typeof(Animator), typeof(MeshRenderer), typeof(ParticleSystem), typeof(Gatling));
		Gatling gun = go.GetComponent<Gatling>();
		Part(go, "Barrel");
		gun.ShootRoots = new Transform[3];
		// Each muzzle is stored in ShootRoots and then moved to the same local spot, below and
		// ahead of the gun.
		for (int i = 0; i < 3; i++) (gun.ShootRoots[i] = Part(go, "Muzzle").transform).localPosition = new Vector3(0, -1.5f, 1);
		gun.FlareCanon = Part(go, "Flare").transform;
		Part(gun.FlareCanon.gameObject, "Fire", typeof(ParticleSystem));
		gun.OverheatRender = go.GetComponent<MeshRenderer>();
		gun.myAnim = go.GetComponent<Animator>();
		gun.BulletShells = go.GetComponent<ParticleSystem>();
		gun.ShootingCadency = 0.05f;
		GameObject bullet = Prefab("Bullet", typeof(Rigidbody), typeof(SphereCollider), typeof(MeshRenderer), typeof(ParticleSystem), typeof(AudioSource), typeof(SlowBullet));
		// The bullet is kinematic and a trigger, so it is moved by SlowBullet rather than by
		// physics.
		bullet.GetComponent<Rigidbody>().isKinematic = true;
		bullet.GetComponent<Collider>().isTrigger = true;
		SlowBullet b = bullet.GetComponent<SlowBullet>();
		b.MoveSpeed = 20;
		b.myRender = bullet.GetComponent<MeshRenderer>();
		b.PartImpact = Part(bullet, "Impact", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		b.ImpactSound = bullet.GetComponent<AudioSource>();
		// The bullet is handed over as a Transform prefab; each gatling built here gets its own
		// bullet prefab.
		gun.BulletPrefab = bullet.transform;
		return go.transform;
	}

	// A cop of the given kind, facing +z, its vision cone (a trigger) 3 units ahead.
	static T CopPrefab<T>() where T : CuteCop
	{
		GameObject go = Character("Cop");
		// The cone becomes the third child after Graph and Particles. It is a trigger 3 units
		// ahead, scaled 4 wide, 2 high and 5 deep.
		GameObject cone = Part(go, "Cone", typeof(MeshRenderer), typeof(MeshCollider), typeof(PoliceDetector));
		cone.GetComponent<Collider>().isTrigger = true;
		cone.transform.localPosition = new Vector3(0, 0, 3);
		cone.transform.localScale = new Vector3(4, 2, 5);
		// The component is added after the cone exists, so the cone is already in place whenever
		// CuteCop first runs.
		T cop = go.AddComponent<T>();
		cop.navMeshAgent = go.AddComponent<NavMeshAgent>();
		cop.idleMove = false;
		cop.characterActive = true;
		return cop;
	}

	static T Cop<T>(Vector3 at) where T : CuteCop { return Spawn(CopPrefab<T>(), at); }

	// A gatling copter waiting on the ground at the origin, its vision cone reaching 20 units ahead (+z).
	static Copter Copter()
	{
		// The ground is tagged "Terrain" and centred half a unit below the origin.
		var ground = new GameObject("Ground", typeof(BoxCollider));
		ground.tag = "Terrain";
		ground.transform.position = new Vector3(0, -0.5f, 0);
		GameObject go = Inactive("Copter");
		go.transform.position = new Vector3(0, 0.4f, 0);
		go.AddComponent<Rigidbody>();
		go.AddComponent<BoxCollider>();
		go.AddComponent<AudioSource>();
		go.AddComponent<AutoAimSpec>();
		Copter copter = go.AddComponent<Copter>();
		// These parts are created loose and parented at the end with SetParent(..., false). That
		// keeps the local positions and scales set here as offsets from the copter, e.g. the cone
		// centred 10 ahead and 20 deep, and the look-at point 15 ahead.
		copter.Graph = new GameObject("Graph", typeof(MeshRenderer), typeof(AudioSource)).transform;
		copter.VisionCone = new GameObject("Cone", typeof(MeshRenderer), typeof(MeshCollider), typeof(PoliceDetector)).transform;
		copter.VisionCone.GetComponent<Collider>().isTrigger = true;
		copter.VisionCone.GetComponent<PoliceDetector>().CopterDetector = true;
		copter.VisionCone.localPosition = new Vector3(0, 0, 10);
		copter.VisionCone.localScale = new Vector3(4, 2, 20);
		copter.DangerZone = new GameObject("Danger", typeof(MeshRenderer)).transform;
		copter.GotoSphere = new GameObject("Goto").transform;
		copter.LookatSphere = new GameObject("Lookat").transform;
		copter.LookatSphere.localPosition = new Vector3(0, 0, 15);
		copter.myGatling = new GameObject("GatlingPlace").transform;
		// Each Copter call builds a fresh gatling prefab.
		copter.GatlingPrefab = GatlingPrefab();
		// OverheatParticles is the copter's own ParticleSystem, not a child's.
		copter.OverheatParticles = go.AddComponent<ParticleSystem>();
		foreach (Transform t in new[] { copter.Graph, copter.VisionCone, copter.DangerZone, copter.GotoSphere, copter.LookatSphere, copter.myGatling })
			t.SetParent(go.transform, false);
		// Activation comes last, once every field and child is in place.
		go.SetActive(true);
		return copter;
	}

	// A wall climber at (3.5, 5, 0), beside the wall of a block at the origin when the scene has one.
	static WallClimber Climber()
	{
		GameObject go = Inactive("Climber");
		go.transform.position = new Vector3(3.5f, 5, 0);
		go.AddComponent<NavMeshObstacle>();
		go.AddComponent<AutoAimSpec>();
		go.AddComponent<MeshRenderer>();
		go.AddComponent<ParticleSystem>();
		WallClimber climber = go.AddComponent<WallClimber>();
		climber.MyHitBox = go.AddComponent<MeleeHitBox>();
		climber.GatlingPrefab = GatlingPrefab();
		climber.GlassRender = go.GetComponent<MeshRenderer>();
		// StunParts and ImpactOnWall share one ParticleSystem.
		climber.StunParts = climber.ImpactOnWall = go.GetComponent<ParticleSystem>();
		// Both curves are the same ease from 0 to 1.
		climber.FallHeightCurve = climber.FallProgCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		// The order of these names fixes the child indices 0 to 4 read just below; reordering the
		// array would hand the wrong transforms to the climber.
		foreach (string part in new[] { "Gatling", "Wheels", "WheelsGraph", "VisionCone", "BallPivot" })
			new GameObject(part).transform.SetParent(go.transform, false);
		climber.myPrevGatling = go.transform.GetChild(0);
		// The gatling mount sits 3 units up the climber's local y axis.
		climber.myPrevGatling.localPosition = new Vector3(0, 3, 0);
		climber.Wheels = go.transform.GetChild(1);
		climber.WheelsGraph = go.transform.GetChild(2);
		climber.VisionCone = go.transform.GetChild(3);
		climber.BallPivot = go.transform.GetChild(4);
		go.SetActive(true);
		return climber;
	}

	// --- cops on the ground -------------------------------------------------------------------------

	[Fact]
	public void CopSeesTheCrowdChasesAndHitsItThenFallsToItsBlows()
	{
		Level();
		// The rioter stands 4 ahead of the cop, inside the cone that spans about 0.5 to 5.5 along
		// +z.
		CuteRioter rioter = Rioter(new Vector3(0, 0, 4));
		rioter.damages = 60;
		CuteCop cop = Cop<CuteCop>(Vector3.zero);

		// The cop must pick this rioter as its target within 60 steps, and be alerted by it.
		Assert.True(RunUntil(() => cop.attackTarget == rioter.gameObject, 60));
		Assert.True(cop.alerted);
		Assert.True(RunUntil(() => rioter.life < rioter.lifeMax, 300));
		// The first hit must land with the cop within 1.5 units, so the cop has closed in on the
		// rioter.
		Assert.True(Vector3.Distance(cop.transform.position, rioter.transform.position) <= 1.5f);

		bool press = false;
		// The Attack button flips between down and up each step, so a new press arrives every
		// other step instead of one held press. The loop ends when the cop dies, with a budget of
		// 600 steps.
		Assert.True(RunUntil(() => { EngineHost.SetButton("Attack", press = !press); return !cop.alive; }, 600));
		// A dead cop must leave copsActive, take the alerted count back to 0 and give the player
		// frenzy.
		Assert.DoesNotContain(cop, PlayerController.copsActive);
		Assert.Equal(0, PlayerController.alertedCops);
		Assert.True(PlayerController.instance.actFrenzy > 0);
		Assert.True(rioter.alive);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BarrackSendsItsWaveAndCollapsesOnceTheWaveIsBeaten()
	{
		Level();
		CuteRioter rioter = Rioter(new Vector3(10, 0, 0));
		GameObject go = Inactive("Barrack");
		Barrack barrack = go.AddComponent<Barrack>();
		go.AddComponent<AudioSource>();
		go.AddComponent<NavMeshObstacle>();
		// The building hierarchy is Barrack, then Building, then Mesh (with the Animation), then
		// Wall.
		var mesh = new GameObject("Mesh", typeof(Animation));
		mesh.transform.parent = new GameObject("Building").transform;
		mesh.transform.parent.parent = go.transform;
		new GameObject("Wall", typeof(MeshRenderer)).transform.parent = mesh.transform;
		barrack.Gyrophare = new GameObject("Gyrophare", typeof(MeshRenderer)).transform;
		new GameObject("Light", typeof(MeshRenderer)).transform.parent = barrack.Gyrophare;
		barrack.Gyrophare.parent = go.transform;
		// Both flare fields point at one LensFlare.
		barrack.Flare1 = barrack.Flare2 = go.AddComponent<LensFlare>();
		barrack.GyroParts = go.AddComponent<ParticleSystem>();
		barrack.BarrackDestroyed = Inactive("Ruins");
		new GameObject("Rubble", typeof(MeshRenderer)).transform.parent = barrack.BarrackDestroyed.transform;
		// There is a single wave numbered 1, spawning two plain cops 0.2 apart.
		barrack.Waves = new[] { new BarrackWave { waveNumber = 1, waveCops = new[] { new BarrackWaveCops { prefabCop = CopPrefab<CuteCop>().gameObject, nbToSpawn = 2, waitBetweenSpawns = 0.2f } } } };
		go.SetActive(true);
		// One step lets the activated barrack start up before StartWave is called.
		EngineHost.Step();

		// No wave is numbered 2, so that call must fail; the call for wave 1 must succeed.
		Assert.False(barrack.StartWave(2));
		Assert.True(barrack.StartWave(1));
		Assert.True(RunUntil(() => PlayerController.copsActive.Count == 2, 200));
		CuteCop first = (CuteCop)PlayerController.copsActive[0];
		// Wave cops come out active, chasing the crowd and unable to flee.
		Assert.True(first.characterActive && first.crowdChase && !first.canFlee);
		EngineHost.Step(30);
		// After 30 more steps the first cop must be within 9 units of the rioter at x = 10.
		Assert.True(Vector3.Distance(first.transform.position, rioter.transform.position) < 9);

		// The list is copied first because a dying cop leaves copsActive, which would change the
		// list while it is being walked.
		foreach (CuteCharacters cop in PlayerController.copsActive.ToArray()) cop.DamagesReceived(500, rioter.gameObject);
		Assert.True(RunUntil(() => barrack.BarrackDestroyed.activeSelf, 200));
		// The == null check uses the engine's object comparison, so a destroyed Gyrophare compares
		// equal to null.
		Assert.True(barrack.Gyrophare == null);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ABumpFromBehindMakesACopInvestigateAndADashHurtsIt()
	{
		Level();
		// The rioter starts 3 units behind the cop, which faces +z, out of its cone.
		CuteRioter rioter = Rioter(new Vector3(0, 0, -3));
		CuteCop bumped = Cop<CuteCop>(Vector3.zero);
		CuteCop dashed = Cop<CuteCop>(new Vector3(0, 0, 20));
		// Holding Vertical at 1 walks the crowd forward into the cop's back.
		EngineHost.SetAxis("Vertical", 1);
		Assert.True(RunUntil(() => bumped.investigating, 60));
		// The cop must investigate the bump without becoming alerted, since it never saw the
		// crowd.
		Assert.False(bumped.alerted);

		// Moving the rioter to z = 14 puts it 6 units short of the second cop, with Vertical still
		// held.
		rioter.transform.position = new Vector3(0, 0, 14);
		EngineHost.SetButton("Dash", true);
		Assert.True(RunUntil(() => dashed.life < dashed.lifeMax, 30));
		// Life must drop by exactly one dash's damage, so only a single dash hit is allowed.
		Assert.Equal(dashed.lifeMax - PlayerController.instance.dashDamages, dashed.life);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ACopWhoseInvestigationNeverArrivesStillGivesItUpAfterAWhile()
	{
		Level();
		CuteRioter rioter = Rioter(new Vector3(0, 0, -3));
		CuteCop bumped = Cop<CuteCop>(Vector3.zero);
		EngineHost.SetAxis("Vertical", 1);
		Assert.True(RunUntil(() => bumped.investigating, 60));
		EngineHost.SetAxis("Vertical", 0);

		// The rioter is sent far behind, and the cop's agent is stopped and pointed at a spot 5
		// ahead. This gives an investigation the test does not expect to complete.
		rioter.transform.position = new Vector3(0, 0, -30);
		bumped.navMeshAgent.Stop();
		bumped.navMeshAgent.SetDestination(new Vector3(0, 0, 5));
		// Within 60 * 12 steps the cop must drop the investigation on its own, still unalerted.
		Assert.True(RunUntil(() => !bumped.investigating, 60 * 12));
		Assert.False(bumped.alerted);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SpiderTankFollowsTheCrowdThenMarksItsSpotAndStrikesItWithItsCoil()
	{
		Level();
		CuteRioter prefab = RioterPrefab();
		// lifeMax is 1000 so the rioter survives the coil and its lost life can be measured.
		prefab.lifeMax = 1000;
		CuteRioter rioter = Spawn(prefab, new Vector3(0, 0, 4));
		CuteCopSpiderTank tank = CopPrefab<CuteCopSpiderTank>();
		tank.typeCops = CuteCop.CopType.SpiderTank;
		tank.spiderTankTimeFollow = 1;
		tank.DangerArea = Part(tank.gameObject, "DangerArea", typeof(MeshRenderer)).transform;
		// The coil hangs from Graph (child 0), through a "bone_weapon" part.
		GameObject coil = Part(Part(tank.transform.GetChild(0).gameObject, "bone_weapon"), "Coil", typeof(Rigidbody), typeof(BoxCollider), typeof(ParticleSystem), typeof(Props), typeof(TeslaCoilEditor), typeof(TeslaCoil));
		coil.GetComponent<TeslaCoil>().partImpact = coil.GetComponent<TeslaCoil>().ShinePart = coil.GetComponent<ParticleSystem>();
		// The variable now holds the clone, which carries every edit made to the prefab above.
		tank = Spawn(tank, Vector3.zero);

		// The tank must be following (mode 0), switch to mode 1 and grow its danger area. It then
		// returns to mode 0 with the area shrunk to zero, having cost the rioter at least 100
		// life.
		Assert.True(RunUntil(() => tank.spiderTankMode == 0, 10));
		Assert.True(RunUntil(() => tank.spiderTankMode == 1, 120));
		Assert.True(RunUntil(() => tank.DangerArea.localScale.x > 0, 120));
		Assert.True(RunUntil(() => tank.spiderTankMode == 0, 200));
		Assert.Equal(Vector3.zero, tank.DangerArea.localScale);
		Assert.True(rioter.life <= rioter.lifeMax - 100);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void WreckerSwingsAimsAndLaunchesItsBallThenLeavesItToTheCrowd()
	{
		Level();
		CuteRioter rioter = Rioter(new Vector3(0, 0, 4));
		// The wreck ball prop holds a chain box on the ball part and a separate handle part.
		GameObject ball = Prefab("WreckBall", typeof(LineRenderer), typeof(Rigidbody), typeof(BoxCollider), typeof(Props), typeof(WreckBallProp));
		WreckBallProp wreck = ball.GetComponent<WreckBallProp>();
		wreck.myBody = ball.GetComponent<Rigidbody>();
		wreck.myBall = Part(ball, "Ball", typeof(SphereCollider), typeof(WreckingBall)).transform;
		wreck.myBall.GetComponent<WreckingBall>().ChainBox = ball.GetComponent<BoxCollider>();
		wreck.myHandle = Part(ball, "Handle").transform;
		CuteCopWrecker prefab = CopPrefab<CuteCopWrecker>();
		prefab.typeCops = CuteCop.CopType.Wrecker;
		prefab.WreckingBall = ball.transform;
		prefab.DangerLine = Part(prefab.gameObject, "DangerLine", typeof(MeshRenderer)).transform;
		prefab.DangerRing = Part(prefab.gameObject, "DangerRing", typeof(MeshRenderer)).transform;
		prefab.BallRef = Part(prefab.gameObject, "BallRef", typeof(MeshRenderer)).transform;
		Part(prefab.BallRef.gameObject, "BallPlace");
		prefab.HandleRef = Part(prefab.gameObject, "HandleRef").transform;
		// The one-key curve keeps the scale at a constant 1.
		prefab.ScaleElementCurve = new AnimationCurve(new Keyframe(0, 1));
		CuteCopWrecker wrecker = Spawn(prefab, Vector3.zero);

		// The danger line must first grow (the aim) and then shrink back to zero (the launch).
		Assert.True(RunUntil(() => wrecker.DangerLine.localScale.x > 0, 400));
		Assert.True(RunUntil(() => wrecker.DangerLine.localScale.x == 0, 200));
		// Once the wrecker is killed and one step has run, the ball found in the scene must be
		// uncarried and free to be picked up.
		wrecker.DamagesReceived(500, rioter.gameObject);
		EngineHost.Step();
		wreck = Object.FindObjectOfType<WreckBallProp>();
		Assert.Equal(WreckBallProp.WreckBallCarryMode.NotCarried, wreck.CarryMode);
		Assert.True(wreck.GetComponent<Props>().canBeCarried);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void NinjaDodgesAHitInSmokeThenIsOpenForAWhile()
	{
		Level();
		// The rioter is kept 10 units away so that only the direct damage calls below touch the
		// ninja.
		CuteRioter rioter = Rioter(new Vector3(10, 0, 0));
		CuteCopNinja ninja = Cop<CuteCopNinja>(Vector3.zero);
		EngineHost.Step();

		// The first hit is dodged: life stays at 100, the ninja ends 4 units from the origin
		// (checked to 3 decimals) and is left vulnerable.
		ninja.DamagesReceived(30, rioter.gameObject);
		Assert.Equal(100, ninja.life);
		Assert.Equal(4f, ninja.transform.position.magnitude, 3);
		Assert.True(ninja.vulnerable);
		// While vulnerable the same 30 damage lands in full, 100 to 70, and the opening must close
		// within 100 steps.
		ninja.DamagesReceived(30, rioter.gameObject);
		Assert.Equal(70, ninja.life);
		Assert.True(RunUntil(() => !ninja.vulnerable, 100));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void GrenadeerLobsAtTheCrowdOnceAlertedAndDropsItsMortarOnDeath()
	{
		Level();
		CuteCopGrenadeer prefab = CopPrefab<CuteCopGrenadeer>();
		prefab.typeCops = CuteCop.CopType.Grenadeer;
		// The mortar is a child of the cop prefab, so every spawned grenadeer carries one.
		GameObject mortar = Part(prefab.gameObject, "Mortar", typeof(Rigidbody), typeof(BoxCollider), typeof(Props), typeof(MortarWeapon));
		GameObject grenade = Prefab("Grenade", typeof(MeshRenderer), typeof(TrailRenderer), typeof(Grenade));
		grenade.GetComponent<Grenade>().DangerZone = Part(grenade, "Danger", typeof(MeshRenderer)).transform;
		mortar.GetComponent<MortarWeapon>().GrenadePrefab = grenade.transform;
		CuteCopGrenadeer cop = Spawn(prefab, Vector3.zero);
		CuteRioter rioter = Rioter(new Vector3(0, 0, 30));
		EngineHost.Step(60);
		// With the rioter 30 units away, 60 steps pass with the grenadeer still in mode -1.
		Assert.Equal(-1, cop.grenadeerMode);

		rioter.transform.position = new Vector3(0, 0, 4);
		// At 4 units ahead the rioter is in the cone, and the grenadeer must switch to mode 0.
		Assert.True(RunUntil(() => cop.grenadeerMode == 0, 10));
		// The grenades are gathered once, so any made after this line are not checked. One of them
		// must reach above y = -20 within 200 steps.
		Grenade[] pool = Object.FindObjectsOfType<Grenade>();
		Assert.True(RunUntil(() => System.Array.Exists(pool, g => g.transform.position.y > -20), 200));

		// After death the mortar must be detached from the cop and no longer attached.
		cop.DamagesReceived(500, rioter.gameObject);
		MortarWeapon weapon = Object.FindObjectOfType<MortarWeapon>();
		Assert.Null(weapon.transform.parent);
		Assert.False(weapon.Attached);
	}

	[Fact]
	public void ShieldCatchesAThrownPropCallsTheAlliesOnTheThrowerAndFallsWithItsCop()
	{
		Level();
		CuteCopShield prefab = CopPrefab<CuteCopShield>();
		prefab.typeCops = CuteCop.CopType.Shield;
		// The shield bubble sits 1 unit up. It is a 1.5-radius trigger sphere held to the cop's
		// rigidbody by a spring joint.
		GameObject bubble = Part(prefab.gameObject, "Shield", typeof(SphereCollider), typeof(Rigidbody), typeof(SpringJoint), typeof(MeshRenderer), typeof(ParticleSystem), typeof(PropsShield));
		bubble.transform.localPosition = Vector3.up;
		bubble.GetComponent<SphereCollider>().isTrigger = true;
		bubble.GetComponent<SphereCollider>().radius = 1.5f;
		bubble.GetComponent<SpringJoint>().connectedBody = prefab.GetComponent<Rigidbody>();
		PropsShield shield = bubble.GetComponent<PropsShield>();
		// One MeshRenderer serves as the sphere, the material holder and the only shield mesh, and
		// one ParticleSystem as both effects.
		shield.meshSphere = shield.shieldMaterial = bubble.GetComponent<MeshRenderer>();
		shield.meshesShield = new[] { shield.meshSphere };
		shield.partReject = shield.partWave = bubble.GetComponent<ParticleSystem>();
		shield.baseScale = 1;
		shield.animBumpEject = new AnimationCurve(new Keyframe(0, 1));
		CuteCopShield cop = Spawn(prefab, Vector3.zero);
		CuteCop ally = Cop<CuteCop>(new Vector3(0, 0, -3));
		CuteRioter rioter = Rioter(new Vector3(5, 0, 0));
		GameObject crate = Prefab("Crate", typeof(Rigidbody), typeof(BoxCollider), typeof(Props));
		crate.tag = "Props";
		crate.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
		// A step runs first so the spawned characters have started before the rioter carries the
		// crate.
		EngineHost.Step();
		rioter.Carry(Spawn(crate.transform, rioter.transform.position).gameObject);
		Rigidbody prop = rioter.carryObject.GetComponent<Rigidbody>();

		// Thrown from x = 5 toward the cop at the origin, the crate would move toward negative x.
		// The test expects positive x afterwards, pointing back toward the thrower, and the ally 3
		// units behind must target the thrower.
		rioter.ThrowProps(cop.transform.position, 10);
		Assert.True(RunUntil(() => ally.attackTarget == rioter.gameObject, 30));
		Assert.True(prop.velocity.x > 0);
		Assert.True(cop.alerted);

		// The local variable held the prefab's component, so the spawned cop's shield is looked up
		// in the scene.
		shield = Object.FindObjectOfType<PropsShield>();
		cop.DamagesReceived(500, rioter.gameObject);
		// The shield must be destroyed within 60 steps of its cop's death.
		Assert.True(RunUntil(() => shield == null, 60));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PatrolWalksToItsPointsAndBackToWhereItStarted()
	{
		Level();
		// The rioter is placed 30 units away so it does not interrupt the patrol.
		Rioter(new Vector3(30, 0, 0));
		CuteCop prefab = CopPrefab<CuteCop>();
		var point = new GameObject("Point", typeof(PatrolPoint));
		point.transform.position = new Vector3(0, 0, -8);
		prefab.gameObject.AddComponent<PatrolMode>().patrolGameObjectsPositions = new[] { point };
		CuteCop cop = Spawn(prefab, new Vector3(0, 0, 2));

		// Positions are compared with ==, so the cop must reach the point at z = -8 and then its
		// spawn at z = 2 precisely.
		Assert.True(RunUntil(() => cop.transform.position == point.transform.position, 500));
		Assert.True(RunUntil(() => cop.transform.position == new Vector3(0, 0, 2), 500));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ACopFleeingTheCrowdBringsOutTheCopsItsFleeTriggerHides()
	{
		Level();
		CuteRioter rioter = Rioter(new Vector3(0, 0, 4));
		CuteCop coward = Cop<CuteCop>(Vector3.zero);
		// fleeOnSight is set on the clone after Spawn, so only this cop flees.
		coward.fleeOnSight = true;
		CuteCop hidden = Cop<CuteCop>(new Vector3(0, 0, -20));
		FleeTrigger trigger = Add<FleeTrigger>();
		trigger.copTrigger = coward;
		trigger.copsToActivate = new[] { hidden };
		EngineHost.Step();
		// After one step the trigger must have hidden the cop it lists.
		Assert.False(hidden.gameObject.activeSelf);

		Assert.True(RunUntil(() => coward.flee, 60));
		EngineHost.Step(60);
		// Sixty steps after fleeing, the coward must be over 5 units from the rioter, and the
		// rioter must be unhurt.
		Assert.True(Vector3.Distance(coward.transform.position, rioter.transform.position) > 5);
		Assert.Equal(rioter.lifeMax, rioter.life);
		// The hidden cop must now be active and chasing, and reach within 2 units of the rioter.
		Assert.True(hidden.gameObject.activeSelf && hidden.crowdChase);
		Assert.True(RunUntil(() => Vector3.Distance(hidden.transform.position, rioter.transform.position) < 2, 400));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AnAwakeRioterEnteringTheRevealZoneBringsTheHiddenCopOutOfItsProp()
	{
		Level();
		CuteRioter rioter = Rioter(Vector3.zero);
		CuteCop cop = Cop<CuteCop>(new Vector3(10, 0, 10));
		// The crate at (10, 0, 8) hides the cop standing at (10, 0, 10).
		var crate = new GameObject("Crate", typeof(Rigidbody), typeof(SphereCollider), typeof(HideInProp));
		crate.transform.position = new Vector3(10, 0, 8);
		crate.GetComponent<HideInProp>().copHidden = cop.gameObject;
		var zone = new GameObject("Zone", typeof(BoxCollider), typeof(HideReveal));
		zone.GetComponent<Collider>().isTrigger = true;
		// The reveal zone is a unit trigger box at x = 6 on the rioter's path along +x.
		zone.transform.position = new Vector3(6, 0, 0);
		zone.GetComponent<HideReveal>().hiddenInProps = new[] { crate.GetComponent<HideInProp>() };
		EngineHost.Step(30);
		// Thirty steps in, with the rioter still outside the zone, the cop must be hidden.
		Assert.False(cop.gameObject.activeSelf);

		EngineHost.SetAxis("Horizontal", 1);
		// Walking +x carries the rioter into the zone. The cop must reappear at its own spot, and
		// the crate must be thrown upward.
		Assert.True(RunUntil(() => cop.gameObject.activeSelf, 120));
		Assert.Equal(new Vector3(10, 0, 10), cop.transform.position);
		Assert.True(crate.GetComponent<Rigidbody>().velocity.y > 0);
		EngineHost.SetAxis("Horizontal", 0);
		Assert.True(RunUntil(() => cop.crowdChase && Vector3.Distance(cop.transform.position, rioter.transform.position) < 2, 300));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SpawnerSendsOneEnemyAtTheRioterWhoEntersWhileItLives()
	{
		Level();
		CuteRioter rioter = Rioter(Vector3.zero);
		EnemySpawner spawner = Add<EnemySpawner>();
		spawner.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		// checkZeroLaser is turned off, and enemies come out at a door 10 units behind the origin.
		spawner.checkZeroLaser = false;
		spawner.prefabEnemyToSpawn = CopPrefab<CuteCop>().gameObject;
		spawner.spawnPosition = new GameObject("Door");
		spawner.spawnPosition.transform.position = new Vector3(0, 0, -10);
		EngineHost.Step(2);

		// Two steps in, with the rioter already standing in the trigger, exactly one cop exists,
		// registered and aimed at the rioter.
		CuteCop cop = Assert.Single(Object.FindObjectsOfType<CuteCop>());
		Assert.Contains(cop, PlayerController.copsActive);
		Assert.Same(rioter.gameObject, cop.attackTarget);
		// A second entry by the same rioter while that cop lives must not spawn another.
		spawner.OnTriggerEnter(rioter.GetComponent<Collider>());
		Assert.Single(Object.FindObjectsOfType<CuteCop>());
		Assert.True(RunUntil(() => rioter.life < rioter.lifeMax, 300));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ADroppedEggLandsAndHatchesACopThatChasesTheCrowd()
	{
		Level();
		CuteRioter rioter = Rioter(new Vector3(0, 0, 8));
		var egg = new GameObject("Egg", typeof(CopEgg));
		// The egg starts 6 units up, with a shell part under it.
		egg.transform.position = new Vector3(0, 6, 0);
		var shell = new GameObject("Shell", typeof(Rigidbody), typeof(MeshCollider), typeof(DestructibleStructPart));
		shell.transform.parent = egg.transform;
		egg.GetComponent<CopEgg>().CopPrefab = CopPrefab<CuteCop>().transform;
		EngineHost.Step();
		CuteCop cop = Object.FindObjectOfType<CuteCop>();
		// Before the drop no CuteCop is found, though the prefab built above holds one.
		Assert.Null(cop);

		egg.GetComponent<CopEgg>().Drop(Vector3.right);
		// Dropped along +x, the egg must hatch within 70 steps a cop standing at y = 0 and
		// registered as active.
		Assert.True(RunUntil(() => Object.FindObjectOfType<CuteCop>() != null, 70));
		cop = Object.FindObjectOfType<CuteCop>();
		Assert.Equal(0, cop.transform.position.y);
		Assert.Contains(cop, PlayerController.copsActive);
		Assert.False(shell.GetComponent<Rigidbody>().isKinematic);
		Assert.True(RunUntil(() => Vector3.Distance(cop.transform.position, rioter.transform.position) < 2, 300));
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- drones, snipers, helicopters, wall climbers ------------------------------------------------

	[Fact]
	public void SniperLocksItsLaserOnARioterShootsAndFallsWhenItsLadderGoes()
	{
		Level();
		// The target stands at x = 2, under the laser point; a second rioter at x = -8 is not
		// aimed at.
		CuteRioter target = Rioter(new Vector3(2, 0, 0));
		Rioter(new Vector3(-8, 0, 0));
		// The ladder object named "top" shares the sniper's position 10 units up.
		var ladder = new GameObject("top", typeof(BoxCollider));
		ladder.transform.position = new Vector3(0, 10, 0);
		GameObject go = Inactive("Sniper");
		go.transform.position = new Vector3(0, 10, 0);
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<CapsuleCollider>();
		new GameObject("Graph", typeof(Animator)).transform.parent = go.transform;
		var laser = new GameObject("Cop_Sniper_Laser", typeof(SphereCollider), typeof(LaserPoint));
		laser.GetComponent<Collider>().isTrigger = true;
		laser.GetComponent<LaserPoint>().damagesShot = 30;
		laser.transform.parent = go.transform;
		// The position is set after parenting, so the laser point sits in world space at (2, 0.5,
		// 0), over the target.
		laser.transform.position = new Vector3(2, 0.5f, 0);
		CharacterSniper sniper = go.AddComponent<CharacterSniper>();
		sniper.lineRenderer = go.AddComponent<LineRenderer>();
		sniper.laserOrigin = go;
		go.SetActive(true);

		LaserPoint point = laser.GetComponent<LaserPoint>();
		Assert.True(RunUntil(() => point.attackTarget == target.gameObject, 10));
		Assert.True(RunUntil(() => target.life < target.lifeMax, 200));
		// One shot at damagesShot 30 takes the target to 70.
		Assert.Equal(70, target.life);

		// Tilting the ladder 30 degrees about z must kill the sniper within one step. The sniper
		// drops to physics, turns its line off and loses the laser point.
		ladder.transform.localRotation = Quaternion.Euler(0, 0, 30);
		EngineHost.Step();
		Assert.False(sniper.alive);
		Assert.False(sniper.GetComponent<Rigidbody>().isKinematic);
		Assert.False(sniper.lineRenderer.enabled);
		Assert.True(laser == null);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DroneSpotsTheCrowdSendsTheCopsBelowAndDropsAfterThreeHits()
	{
		Level();
		// The rioter starts 20 units away, outside the detector.
		CuteRioter rioter = Rioter(new Vector3(0, 0, -20));
		CuteCop cop = Cop<CuteCop>(new Vector3(0, 0, 2));
		GameObject go = Inactive("Drone");
		go.tag = "AutoAimable";
		go.transform.position = new Vector3(0, 3, 0);
		go.AddComponent<Rigidbody>();
		go.AddComponent<AudioSource>();
		go.AddComponent<Props>().canBeCarried = false;
		new GameObject("Graph", typeof(MeshRenderer)).transform.parent = go.transform;
		var cone = new GameObject("ConeDetector", typeof(MeshRenderer), typeof(Light), typeof(BoxCollider), typeof(DroneDetector));
		cone.GetComponent<Collider>().isTrigger = true;
		cone.transform.parent = go.transform;
		// The detector box is centred at ground level under the drone and spans about 2 units each
		// way in x and z.
		cone.transform.localPosition = new Vector3(0, -3, 0);
		cone.transform.localScale = new Vector3(4, 2, 4);
		CharacterDrone drone = go.AddComponent<CharacterDrone>();
		go.SetActive(true);
		EngineHost.Step(10);
		Assert.Null(cop.attackTarget);

		// At z = -1 the rioter is inside the box, and within 5 steps the cop below must target it.
		rioter.transform.position = new Vector3(0, 0, -1);
		Assert.True(RunUntil(() => cop.attackTarget == rioter.gameObject, 5));
		Assert.True(drone.followCrowd);
		// Two hits leave the drone alive and the third kills it.
		drone.Damages(1, null);
		drone.Damages(1, null);
		Assert.True(drone.alive);
		drone.Damages(1, null);
		Assert.False(drone.alive);
		// The dead drone falls with gravity, can be carried and loses its AutoAimable tag.
		Assert.True(go.GetComponent<Rigidbody>().useGravity && go.GetComponent<Props>().canBeCarried);
		Assert.Equal("Untagged", go.tag);
		// One step is run before the check because Unity's Destroy takes effect only at the end of
		// the frame.
		EngineHost.Step();
		Assert.True(cone == null);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CopterOnTheGroundSeesTheCrowdTakesOffFiresAndFallsWhenItsLifeIsGone()
	{
		Level();
		CuteRioter prefab = RioterPrefab();
		prefab.lifeMax = 1000;
		// At z = 15 the rioter is inside the copter's 20-unit cone, and lifeMax is 1000 so it
		// survives the gatling.
		CuteRioter rioter = Spawn(prefab, new Vector3(0, 0, 15));
		Copter copter = Copter();
		GameObject go = copter.gameObject;

		// Seeing the crowd must tag the copter AutoAimable within 5 steps.
		Assert.True(RunUntil(() => go.tag == "AutoAimable", 5));
		Assert.True(RunUntil(() => rioter.life < rioter.lifeMax, 400));
		Assert.True(copter.transform.position.y > 3);
		// The copter must be above 3 when it hits, and the total life lost must be a multiple of
		// 15.
		Assert.Equal(0, (rioter.lifeMax - rioter.life) % 15);

		// Dealing the copter's whole Life must leave it falling with gravity and untagged after
		// one step.
		copter.Damage(copter.Life);
		EngineHost.Step();
		Assert.True(go.GetComponent<Rigidbody>().useGravity);
		Assert.Equal("Untagged", go.tag);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CopterTriggerWakesItsCoptersForAnAwakeRioterOnly()
	{
		// This particle is registered before Level, for the sleeping rioter's SleepMode.
		EngineHost.AddResource("Prefabs/Particles/PE - animalSleep", Prefab("Zzz", typeof(ParticleSystem)));
		Level();
		CuteRioter prefab = RioterPrefab();
		prefab.GetComponent<SleepMode>().isSleeping = true;
		prefab.GetComponent<SleepMode>().distanceCheckAwoke = 0;
		// The sleeping rioter starts inside the trigger zone; the awake one starts 10 units to its
		// left, outside it.
		Spawn(prefab, new Vector3(0, 0, -10));
		Rioter(new Vector3(-10, 0, -10));
		Copter copter = Copter();
		var zone = new GameObject("Zone", typeof(BoxCollider), typeof(CopterTrigger));
		zone.transform.position = new Vector3(0, 0, -10);
		// Scaled to 4, the zone spans x from -2 to 2 around (0, 0, -10).
		zone.transform.localScale = new Vector3(4, 2, 4);
		zone.GetComponent<Collider>().isTrigger = true;
		zone.GetComponent<CopterTrigger>().copters = new[] { copter };
		EngineHost.Step(10);
		// Ten steps with only a sleeping rioter in the zone must leave the copter unwoken.
		Assert.NotEqual("AutoAimable", copter.tag);

		// Walking +x brings the awake rioter into the zone, which must wake the copter and lift it
		// above 1.
		EngineHost.SetAxis("Horizontal", 1);
		Assert.True(RunUntil(() => copter.tag == "AutoAimable", 120));
		Assert.True(RunUntil(() => copter.transform.position.y > 1, 120));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void WallClimberSpotsTheCrowdShootsAndIsKnockedOffItsWallThenBroken()
	{
		Level();
		CuteRioter prefab = RioterPrefab();
		prefab.lifeMax = 1000;
		CuteRioter rioter = Spawn(prefab, new Vector3(8, 0, 0));
		var block = new GameObject("Block", typeof(Building));
		block.GetComponent<Building>().RDC_MeshKey = "Block";
		// The storey spans x from -3 to 3 and y from 0 to 10, so the climber at (3.5, 5, 0) is
		// half a unit off its +x wall, halfway up.
		var storey = new GameObject("Level", typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(BuildingLevel));
		storey.transform.parent = block.transform;
		storey.transform.localPosition = new Vector3(0, 5, 0);
		storey.transform.localScale = new Vector3(6, 10, 6);
		// The finder's shape shares the "Block" key with the building.
		Add<BuildingSurfaceFinder>().Shapes = new[] { new BuildingShape { MeshKey = "Block", RightSize = new Vector3(3, 2, 2) } };

		WallClimber climber = Climber();

		Assert.True(RunUntil(() => climber.myMode == WallClimber.ClimberMode.SeenRioters, 120));
		// On the wall, the climber's up axis must point along +x, away from the wall, to within
		// 1e-4.
		Assert.True(Vector3.Distance(Vector3.right, climber.transform.up) < 1e-4f);
		Assert.True(RunUntil(() => rioter.life < rioter.lifeMax, 200));

		// Two prop hits keep it on the wall, and the third knocks it off.
		climber.PropDamage();
		climber.PropDamage();
		Assert.Equal(WallClimber.ClimberMode.SeenRioters, climber.myMode);
		climber.PropDamage();
		Assert.Equal(WallClimber.ClimberMode.Falling, climber.myMode);
		// It must land at y = 0, checked to 3 decimals.
		Assert.True(RunUntil(() => climber.myMode == WallClimber.ClimberMode.OnGround, 120));
		Assert.Equal(0, climber.transform.position.y, 3);
		// On the ground a fourth hit leaves it in place. The fifth, plus one step for the deferred
		// Destroy, removes it.
		climber.PropDamage();
		Assert.True(climber != null);
		climber.PropDamage();
		EngineHost.Step();
		Assert.True(climber == null);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AWallClimberWithNoBuildingBesideItJustWaitsOnItsWall()
	{
		Level();
		Rioter(new Vector3(30, 0, 0));
		// With no building or surface finder in the scene and the rioter 30 units away, the
		// climber must stay in WaitOnWall.
		WallClimber climber = Climber();

		EngineHost.Step(30);
		Assert.Equal(WallClimber.ClimberMode.WaitOnWall, climber.myMode);
		Assert.Empty(EngineHost.Exceptions);
	}
}
