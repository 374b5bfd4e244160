// Switches and devices, hazards, level objectives.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its own scene in one of two ways. The first group calls OpenLevel and makes
/// each object by hand with Make. The later group calls SmashTests.Open and places objects with Put
/// and On. Every test ends by asserting that EngineHost recorded no exceptions.
/// </summary>
public class DeviceTests : GameTest
{
	// --- a level scene with only what these paths read --------------------------------------------------

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		// With worldPositionStays false, the child keeps an identity local position, rotation and
		// scale, so it sits exactly on its parent.
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T At<T>(T c, float x, float z) where T : Component
	{
		// The object goes on the ground plane at y 0; for example, At(point, 5, 0) puts a path
		// point at (5, 0, 0).
		c.transform.position = new Vector3(x, 0, z);
		return c;
	}

	// A component whose fields are set, as the scene holds them, before it wakes.
	static T Make<T>(string name, Action<T> set) where T : Component
	{
		var go = new GameObject(name);
		// Because the object is inactive, AddComponent does not yet run the component's Awake or
		// OnEnable. They run at SetActive(true), after set has filled the fields, so wake-time
		// code already sees them.
		go.SetActive(false);
		T c = go.AddComponent<T>();
		set(c);
		go.SetActive(true);
		return c;
	}

	static void OpenLevel()
	{
		// One blank clip and one mixer group are shared by every sound effect the Sound component
		// holds.
		var clip = EngineHost.CreateAsset<AudioClip>("Blank");
		var group = EngineHost.CreateAsset<AudioMixerGroup>("Sfx");
		Make<Sound>("Sound", s =>
		{
			s.mixer = EngineHost.CreateAsset<AudioMixer>("Mixer");
			GameObject snd = EngineHost.CreatePrefab("Snd");
			snd.AddComponent<AudioSource>();
			snd.AddComponent<Script_SoundEffect>();
			s.SoundPrefab = snd.transform;
			// Reflection visits each public field of Sound and fills only those holding one of the
			// three effect types; any other field is left as it is. A Melody gets one clip, pitch
			// 1 and sound order index 0, so its three arrays have the same length.
			foreach (var f in typeof(Sound).GetFields())
			{
				if (f.GetValue(s) is SoundEffect_Cluster c) { c.mysound = new[] { clip }; c.Output = group; }
				if (f.GetValue(s) is SoundEffect_Simple e) { e.mysound = clip; e.Output = group; }
				if (f.GetValue(s) is SoundEffect_Melody m) { m.MySounds = new[] { clip }; m.PitchOrder = new[] { 1f }; m.SoundOrder = new[] { 0 }; m.Output = group; }
			}
		});
		GameObject fx = EngineHost.CreatePrefab("Fx");
		fx.AddComponent<ParticleSystem>();
		// A single particle prefab is registered under each of these seven resource paths, so any
		// of these effects loaded by name resolves to the same object.
		foreach (string p in new[] { "DashRioter", "DoubleDashRioter", "PickupProp", "ChargeComplete", "RiotChargeLoad", "animalSleep", "animaWaken" })
			EngineHost.AddResource("Prefabs/Particles/PE - " + p, fx);
		Make<Particle>("Particle", p =>
		{
			// Each public MagicParticle field of Particle gets the same particle prefab; fields of
			// other types are not touched.
			foreach (var f in typeof(Particle).GetFields())
				if (f.GetValue(p) is MagicParticle m) m.part = fx;
		});
		Make<ManagerGame>("GameMaster", m =>
		{
			GameObject light = EngineHost.CreatePrefab("Light");
			light.AddComponent<Light>();
			light.AddComponent<LightFlash>();
			// Both explosion light fields point at the one light prefab with its LightFlash.
			m.pointLightExplosion = m.pointLightExplosionHuge = light;
			// The settings prefab is a tree of Settings, then Canvas, then BasicScreen, each
			// parented without moving.
			GameObject settings = EngineHost.CreatePrefab("Settings");
			var canvas = EngineHost.CreatePrefab("Canvas");
			canvas.AddComponent<RectTransform>();
			canvas.AddComponent<Canvas>();
			canvas.transform.SetParent(settings.transform, false);
			EngineHost.CreatePrefab("BasicScreen").transform.SetParent(canvas.transform, false);
			m.prefabSettings = settings;
		});
		Camera();
		var perks = new GameObject("BoulonTech");
		perks.SetActive(false); // the perk gauge's HUD is not in this level: its skills are read, all locked
		// The perk object is inactive, so BoulonTech's Awake has not run. Instance is therefore
		// assigned here directly.
		BoulonTech.Instance = perks.AddComponent<BoulonTech>();
		// The player controller is made last, with no fields set, after every object above has
		// woken.
		Make<PlayerController>("PlayerController", p => { });
	}

	static GameObject Ui(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		// Adding a RectTransform replaces the plain Transform, so Image and Text components can
		// sit under it as UI.
		go.AddComponent<RectTransform>();
		return go;
	}

	// The level camera as it wakes; its frame loop (camera moves, HUD) is off: a test builds the task list
	// (InitTasks) as its first HUD frame does.
	static AnarCam Camera()
	{
		return Make<AnarCam>("MainCamera", c =>
		{
			c.enabled = false;
			c.gameObject.AddComponent<Camera>();
			// The HUD camera holds CanvasMainUI, which later tests find by name to hang extra UI
			// under.
			GameObject hud = Child(c.gameObject, "HudCamera");
			Child(Child(hud, "CanvasMainUI"), "GameOverCircle");
			Child(c.gameObject, "MinimapCamera");
			c.MinimapInstruction = Child(c.gameObject, "MinimapInstruction").transform;
			c.WindowSplat = Child(c.gameObject, "WindowSplat").AddComponent<MeshRenderer>();
			c.ShockWaveOriginal = Child(c.gameObject, "ShockWave").AddComponent<MeshRenderer>().transform;
			c.MatMiniBuildings = EngineHost.CreateAsset<Material>("MiniBuildings");
			c.CinematicMode = Child(hud, "CinematicMode").transform;
			// The task template is a Frame image, a Desc text, and an Icon image inside a Square.
			GameObject task = Ui(hud, "Task");
			c.TaskReference = task.transform;
			Ui(task, "Frame").AddComponent<Image>();
			Ui(task, "Desc").AddComponent<Text>();
			Ui(Ui(task, "Square"), "Icon").AddComponent<Image>();
			c.taskcolors = new[] { new TaskColor() };
			// The minimap objective icon is built with four sprite parts and the objective icon
			// with three.
			c.MinimapIcon_Objectif = Icon(4);
			c.ObjectifIconRef = Icon(3);
		});
	}

	// An objective marker prefab: sprites, the first one with a sprite of its own.
	static Transform Icon(int parts)
	{
		GameObject icon = Sprite(null);
		for (int i = 0; i < parts; i++) Sprite(icon);
		// GetChild(0) is the first sprite made by the loop, so parts must be at least 1 or Unity
		// throws an out-of-bounds error. For example, Icon(4) makes a root, four children and one
		// grandchild: six sprites in all.
		Sprite(icon.transform.GetChild(0).gameObject);
		return icon.transform;
	}

	static GameObject Sprite(GameObject parent)
	{
		GameObject sprite = EngineHost.CreatePrefab("Sprite");
		sprite.AddComponent<SpriteRenderer>();
		// A null parent leaves the sprite as a root, which Icon uses for the icon's top object.
		if (parent != null) sprite.transform.SetParent(parent.transform, false);
		return sprite;
	}

	// A rioter as the crowd prefab holds it: body, animator, heads, sleep mode, agent and body physics.
	static CuteRioter Rioter(Vector3 position)
	{
		// The tag and layer 13 are set in the initializer, before the object is deactivated and
		// before any component exists.
		var go = new GameObject("Rioter") { tag = "Character", layer = 13 };
		go.SetActive(false);
		go.transform.position = position;
		Child(go, "Body").AddComponent<SkinnedMeshRenderer>();
		Child(go, "Armature").AddComponent<Animator>();
		Child(go, "Graph");
		Child(go, "Particles");
		GameObject heads = Child(go, "Heads");
		// Eighteen heads, one for each of the 18 entries in MeshTex below.
		for (int i = 0; i < 18; i++)
		{
			GameObject h = Child(heads, "Head" + i);
			h.AddComponent<MeshRenderer>();
			h.AddComponent<MeshFilter>();
		}
		go.AddComponent<CapsuleCollider>();
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<SleepMode>();
		CuteRioter r = go.AddComponent<CuteRioter>();
		r.characterActive = true;
		r.navMeshAgent = go.AddComponent<NavMeshAgent>();
		r.headContainer = heads.transform;
		r.SkinAdapter = go.AddComponent<SkinTexAdapt>();
		r.SkinAdapter.MeshTex = new int[18];
		r.SkinAdapter.RioterTex = new Texture[] { EngineHost.CreateAsset<Texture>("Skin") };
		r.skincolors = new[] { Color.white };
		r.MoumoutePart = Child(go, "Moumoute").AddComponent<MeshRenderer>();
		// Activation comes last, so CuteRioter, SleepMode and the agent all wake with every field
		// above already set.
		go.SetActive(true);
		return r;
	}

	// A cop as its prefab holds it: body on a bone, animator, agent and body physics.
	static CuteCop Cop(Vector3 position)
	{
		GameObject sign = EngineHost.CreatePrefab("WarningSign");
		sign.AddComponent<MeshRenderer>();
		// Each Cop call creates a fresh warning-sign prefab and registers it under the same
		// resource path.
		EngineHost.AddResource("Prefabs/Signs&Feedbacks/WarningSign", sign);
		var go = new GameObject("Cop") { tag = "Character" };
		go.SetActive(false);
		go.transform.position = position;
		Child(Child(go, "Armature"), "Spine").AddComponent<SkinnedMeshRenderer>();
		// Armature is the cop's first child, so GetChild(0) reaches it. The Animator goes on
		// Armature, while its Spine child carries the body mesh.
		go.transform.GetChild(0).gameObject.AddComponent<Animator>();
		Child(go, "Graph");
		Child(go, "Particles");
		GameObject cone = Child(go, "Cone");
		cone.AddComponent<MeshRenderer>();
		cone.AddComponent<PoliceDetector>();
		go.AddComponent<CapsuleCollider>();
		CuteCop cop = go.AddComponent<CuteCop>();
		cop.rigidCop = go.AddComponent<Rigidbody>();
		cop.navMeshAgent = go.AddComponent<NavMeshAgent>();
		// As with Rioter, activating last lets CuteCop wake with rigidCop and navMeshAgent already
		// assigned.
		go.SetActive(true);
		return cop;
	}

	// --- switches and devices ----------------------------------------------------------------------------

	static CopSwitch Switch(Vector3 position, params Device[] devices)
	{
		return Make<CopSwitch>("CopSwitch", s =>
		{
			s.transform.position = position;
			// The switch's box is a trigger, so a character standing on it overlaps it rather than
			// colliding.
			s.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			Child(Child(s.gameObject, "Base"), "Button").AddComponent<MeshRenderer>();
			s.ring = s.gameObject.AddComponent<ParticleSystem>();
			s.Halo = Child(s.gameObject, "Halo").AddComponent<MeshRenderer>();
			s.WavePrefab = EngineHost.CreatePrefab("Wave").transform;
			// Each device becomes a link with no intermediate points. A null entry gives a link
			// whose LinkedDevice is null, as in the empty-slot test below.
			s.Devices = Array.ConvertAll(devices, d => new SwitchDeviceLink { LinkedDevice = d, IntermediatePoint = new Vector3[0] });
		});
	}

	[Fact]
	public void StandingOnASwitchLightsItsDeviceWhichSlides()
	{
		OpenLevel();
		SliderDevice slider = Make<SliderDevice>("Slider", s =>
		{
			s.gameObject.AddComponent<Device>();
			s.ContainerSlide = Child(s.gameObject, "Container").transform;
			// The curve runs from 0 at time 0 to 10 at time 1, with slope 10 at both ends. The
			// test only waits for x to pass 1.
			s.PositionX = new AnimationCurve(new Keyframe(0, 0, 10, 10), new Keyframe(1, 10, 10, 10));
		});
		// The switch is at x 10 and the rioter starts at the origin, off it.
		CopSwitch sw = Switch(new Vector3(10, 0, 0), slider.GetComponent<Device>());
		CuteRioter rioter = Rioter(Vector3.zero);
		EngineHost.Step(5);
		// After five steps with nobody on the switch, the container has not moved.
		Assert.Equal(0, slider.ContainerSlide.localPosition.x);

		rioter.transform.position = sw.transform.position;
		// RunUntil is given a budget of 120 for the container to pass x 1 once the rioter stands
		// on the switch.
		Assert.True(RunUntil(() => slider.ContainerSlide.localPosition.x > 1, 120));
		Assert.True(sw.TurnedOn);
		rioter.transform.position = Vector3.zero;
		EngineHost.Step(3);
		// Three steps after the rioter leaves, x is read. The next ten steps must leave the device
		// unlit and x unchanged, so an unlit slider holds its place rather than sliding back.
		float x = slider.ContainerSlide.localPosition.x;
		EngineHost.Step(10);
		Assert.False(slider.GetComponent<Device>().Lit);
		Assert.Equal(x, slider.ContainerSlide.localPosition.x);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ASwitchWithAnEmptyDeviceSlotLightsItsOtherDevice()
	{
		OpenLevel();
		Device device = Add<Device>();
		// null fills the first device slot and device the second.
		CopSwitch sw = Switch(new Vector3(10, 0, 0), null, device);
		EngineHost.Step(2);
		// Two steps let the switch wake first. It is then turned on directly through Switch(true),
		// with no character on it.
		sw.Switch(true);
		EngineHost.Step(5);
		Assert.True(device.Lit);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ADeviceStaysLitWhileAnyOfItsSwitchesIsOnAndTheBlockerOpensWhenAllAreOff()
	{
		OpenLevel();
		ButtonBlocker blocker = Make<ButtonBlocker>("Blocker", b =>
		{
			b.myDevice = b.gameObject.AddComponent<Device>();
			b.obstacle = b.gameObject.AddComponent<NavMeshObstacle>();
			b.Glass = Child(b.gameObject, "Glass").transform;
			// OpenCurve rises linearly from 0 to 1 over time 0 to 1.
			b.OpenCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
		});
		CopSwitch held = Switch(new Vector3(10, 0, 0), blocker.myDevice);
		// Both switches drive the same Device: held at x 10 and free at x -10.
		CopSwitch free = Switch(new Vector3(-10, 0, 0), blocker.myDevice);
		RioterBox weight = Make<RioterBox>("ButtonWeight", w =>
		{
			// The weight sits on held for the whole test, keeping that switch pressed until it is
			// destroyed.
			w.transform.position = held.transform.position;
			w.ImActuallyAButtonWeight = true;
			w.gameObject.AddComponent<ButtonWeight>();
			w.gameObject.AddComponent<AutoAimSpec>();
			Child(w.gameObject, "Graph");
			GameObject dust = Child(w.gameObject, "Dust");
			dust.AddComponent<ParticleSystem>();
			// The dust's self-destroy component is disabled from the start.
			dust.AddComponent<ParticleDestroyAfterPlay>().enabled = false;
		});
		CuteRioter rioter = Rioter(free.transform.position);
		EngineHost.Step(60);
		// After 60 steps the weight holds one switch and the rioter the other, so both are on and
		// the shared device is lit.
		Assert.True(held.TurnedOn && free.TurnedOn && blocker.myDevice.Lit);

		rioter.transform.position = Vector3.zero;
		EngineHost.Step(120);
		// Free turns off once the rioter leaves, but held still has the weight. So the device
		// stays lit and the glass keeps its identity rotation.
		Assert.False(free.TurnedOn);
		Assert.True(blocker.myDevice.Lit);
		Assert.Equal(Quaternion.identity, blocker.Glass.localRotation);

		for (int i = 0; i < 3; i++)
		{
			// Three hits, each followed by 30 steps, destroy the weight. weight == null uses
			// Unity's overloaded equality, which is true for a destroyed object.
			weight.Damage(weight.transform.position);
			EngineHost.Step(30);
		}
		Assert.True(weight == null);
		Assert.False(held.TurnedOn || blocker.myDevice.Lit);
		EngineHost.Step(180);
		// With both switches off, the glass turns to 90 degrees on y within 180 steps; xUnit
		// compares it rounded to one decimal place.
		Assert.Equal(90, blocker.Glass.localRotation.eulerAngles.y, 1);
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- hazards -----------------------------------------------------------------------------------------

	[Fact]
	public void ARioterEnteringADamageTriggerIsHurt()
	{
		OpenLevel();
		DamageTrigger trap = Make<DamageTrigger>("Spikes", t =>
		{
			// The trap is at x 10; the rioter starts at the origin, outside it.
			t.transform.position = new Vector3(10, 0, 0);
			t.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			t.DamageDeal = 30;
		});
		CuteRioter rioter = Rioter(Vector3.zero);
		EngineHost.Step(3);
		rioter.transform.position = trap.transform.position;
		EngineHost.Step(3);
		// Rioters start at 100 life, so one hit of DamageDeal 30 leaves 70. Two hits in those
		// three steps would leave 40 and fail.
		Assert.Equal(70, rioter.life);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AnArrowTrapSteppedOnShootsTheRioterInFrontOfIt()
	{
		OpenLevel();
		ArrowTrap trap = Make<ArrowTrap>("ArrowTrap", t =>
		{
			t.gameObject.AddComponent<Props>();
			t.gameObject.AddComponent<LineRenderer>();
			// The trap is at the origin with no rotation, so its forward is +z.
			t.TriggerLength = 4;
			t.Part_ArrowShoot = t.gameObject.AddComponent<ParticleSystem>();
			t.ArrowPlace = Child(t.gameObject, "ArrowPlace").transform;
			GameObject arrow = Child(t.ArrowPlace.gameObject, "Arrow");
			arrow.AddComponent<BoxCollider>().enabled = false;
			arrow.AddComponent<TrailRenderer>().enabled = false;
			Rigidbody body = arrow.AddComponent<Rigidbody>();
			body.isKinematic = true;
			t.myArrow = Child(arrow, "Spear").AddComponent<ArrowSpear>();
			t.myArrow.myBody = body;
			SphereCollider tip = t.myArrow.gameObject.AddComponent<SphereCollider>();
			tip.isTrigger = true;
			// The arrow's collider, trail and tip trigger all start disabled, and its body is
			// kinematic.
			tip.enabled = false;
		});
		// At z -10 the rioter is behind the trap.
		CuteRioter rioter = Rioter(new Vector3(0, 0, -10));
		EngineHost.Step(3);
		Assert.Equal(100, rioter.life);
		// z 3 is in front of the trap, less than TriggerLength 4 from it.
		rioter.transform.position = new Vector3(0, 0, 3);
		Assert.True(RunUntil(() => rioter.life < 100, 60));
		// One arrow takes 50 of the rioter's 100 life, and the arrow's body is moving along +z
		// faster than 10.
		Assert.Equal(50, rioter.life);
		Assert.True(trap.myArrow.myBody.velocity.z > 10);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A floor of ice, 10 by 10, at the origin.
	static FrozenFloor IceFloor()
	{
		return Make<FrozenFloor>("Ice", f =>
		{
			// The ice is on layer 17. Its box spans x and z from -5 to 5, so the rioter at x 20 is
			// off the ice and at the origin on it.
			f.gameObject.layer = 17;
			BoxCollider ice = f.gameObject.AddComponent<BoxCollider>();
			ice.isTrigger = true;
			ice.size = new Vector3(10, 1, 10);
		});
	}

	[Fact]
	public void IceFreezesARioterOnItAndLetsItGoOffIt()
	{
		OpenLevel();
		IceFloor();
		CuteRioter rioter = Rioter(new Vector3(20, 0, 0));
		EngineHost.Step(3);
		rioter.transform.position = Vector3.zero;
		EngineHost.Step(60);
		Assert.True(rioter.frozen);

		rioter.transform.position = new Vector3(20, 0, 0);
		EngineHost.Step(60);
		Assert.False(rioter.frozen);
		// Leaving the ice must both clear frozen and remove the Frozen component from the rioter.
		Assert.Null(rioter.GetComponent<Frozen>());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AnInstaFrozenCopOnIceIsCubedAndKeepsItsSpeedForWhenItMelts()
	{
		OpenLevel();
		IceFloor();
		GameObject cube = EngineHost.CreatePrefab("IceCube");
		// The ice cube prefab has a body, a box collider, Props, a Graph child and a Melt particle
		// system.
		foreach (Type t in new[] { typeof(Rigidbody), typeof(BoxCollider), typeof(Props) }) cube.AddComponent(t);
		Child(cube, "Graph");
		Child(cube, "Melt").AddComponent<ParticleSystem>();
		CuteCop cop = Cop(Vector3.zero);
		// The agent's speed is read before freezing, so it can be compared once the cop is cubed.
		float speed = cop.navMeshAgent.speed;
		// Its Frozen is set as the scene holds it, before it wakes.
		cop.gameObject.SetActive(false);
		Frozen frozen = cop.gameObject.AddComponent<Frozen>();
		frozen.instaFreeze = true;
		frozen.prefabIceCube = cube;
		cop.gameObject.SetActive(true);
		// A non-null parent on the cop is taken as the sign that it has been put in the cube; the
		// budget is 60.
		Assert.True(RunUntil(() => cop.transform.parent != null, 60));
		Assert.Equal(speed, cop.navMeshAgent.speed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SleepingSmokePutsAnActiveRioterToSleepAndOutOfTheCrowd()
	{
		OpenLevel();
		Make<SleepingSmoke>("Smoke", s =>
		{
			s.gameObject.AddComponent<SphereCollider>().isTrigger = true;
			s.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			// chanceToMakeSleep is 0 here, yet the test expects the rioter in the smoke to fall
			// asleep.
			s.chanceToMakeSleep = 0;
		});
		CuteRioter rioter = Rioter(new Vector3(20, 0, 0));
		// A second rioter at (20, 0, 5) stays outside the smoke for the whole test.
		Rioter(new Vector3(20, 0, 5));
		EngineHost.Step(3);
		Assert.Contains(rioter, PlayerController.riotersActive);
		rioter.transform.position = Vector3.zero;
		EngineHost.Step(3);
		Assert.True(rioter.sleepMode.isSleeping);
		// Falling asleep removes the rioter from PlayerController.riotersActive, which held it
		// three steps earlier.
		Assert.DoesNotContain(rioter, PlayerController.riotersActive);
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- level objectives --------------------------------------------------------------------------------

	[Fact]
	public void EscortingTheCartToItsLastPointTakesTheAntennaDownAndCompletesTheObjective()
	{
		OpenLevel();
		// GameObject.Find only returns active objects. CanvasMainUI is active under the camera
		// made by OpenLevel, so the cart's life bar and timer UI can go there.
		GameObject cartLife = Ui(GameObject.Find("CanvasMainUI"), "CartLife");
		Ui(cartLife, "Life").AddComponent<Image>().fillMethod = Image.FillMethod.Horizontal;
		GameObject timer = Ui(cartLife, "TimerLoad");
		timer.AddComponent<Image>();
		Ui(timer, "Back").AddComponent<Image>();
		Ui(timer, "Fill").AddComponent<Image>();
		RadioAntenna antenna = Make<RadioAntenna>("Antenna", a =>
		{
			a.gameObject.AddComponent<Objectif>();
			a.generator = Child(a.gameObject, "Generator").transform;
			a.generator.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		});
		ProtectPoint cart = Make<ProtectPoint>("ProtectPoint", p =>
		{
			p.gameObject.AddComponent<Objectif>();
			p.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			p.gameObject.AddComponent<AudioSource>();
			Child(p.gameObject, "Graph");
			GameObject saddle = Child(p.gameObject, "Saddle");
			saddle.AddComponent<BoxCollider>().isTrigger = true;
			saddle.AddComponent<ProtectPointSaddle>();
			p.saddleGraph = Child(saddle, "Wheel").transform;
			p.particlesStopped = p.particleElecStop = p.gameObject.AddComponent<ParticleSystem>();
			// The cart's path has two points, at (5, 0, 0) and (10, 0, 0); the second one waits
			// 0.5.
			p.path = new[] { At(Add<ProtectPathPoint>("Point"), 5, 0), At(Add<ProtectPathPoint>("Point"), 10, 0) };
			p.path[1].timeWait = 0.5f;
			p.RadioToHack = antenna;
		});
		// A second Objectif with no gameplay component sits alongside the cart's and the
		// antenna's.
		Add<Objectif>("OtherObjective");
		CuteRioter rioter = Rioter(new Vector3(-5, 0, 0));
		Rioter(new Vector3(-5, 0, 5));
		EngineHost.Step();
		// One step lets every object wake before InitTasks builds the task list by hand.
		AnarCam.instance.InitTasks();
		EngineHost.Step(3);
		// With no rioter near it, the cart does not start.
		Assert.False(cart.hasStarted);

		rioter.transform.position = cart.transform.position;
		// The cart must come within 0.2 of its last point, (10, 0, 0), within a budget of 600.
		Assert.True(RunUntil(() => Vector3.Distance(cart.transform.position, new Vector3(10, 0, 0)) < 0.2f, 600));
		// The bomb deploys over TimeToDeployBomb seconds once the cart stands at its last point.
		EngineHost.Step(60);
		Assert.False(cart.GetComponent<Objectif>().completed);
		// The objective completes within 1800 more, after being still incomplete 60 steps in.
		Assert.True(RunUntil(() => cart.GetComponent<Objectif>().completed, 1800));
		Assert.True(antenna.collapsed);
		Assert.True(antenna.GetComponent<Objectif>().completed);
		// Once the objective completes, the rioter that escorted the cart is no longer in
		// riotersActive.
		Assert.DoesNotContain(rioter, PlayerController.riotersActive);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ARepairedStationAntennaStandsBackUpSwitchedOff()
	{
		OpenLevel();
		RadioAntenna station = Make<RadioAntenna>("Station", a =>
		{
			a.generator = Child(a.gameObject, "Generator").transform;
			a.generator.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			a.Screen = Child(a.gameObject, "Screen").AddComponent<MeshRenderer>();
			// This station has no Objectif and an empty RadioParticles array.
			a.RadioParticles = new ParticleSystem[0];
		});
		// The switch is made at (0, 0, 3) and then parented to the station while keeping that
		// world position.
		Switch(new Vector3(0, 0, 3), Add<Device>()).transform.SetParent(station.transform, true);
		EngineHost.Step();
		station.Collapse(Vector3.right);
		EngineHost.Step(30);
		// Collapsing toward +x moves the generator off its rest position within 30 steps.
		Assert.NotEqual(Vector3.zero, station.generator.localPosition);

		station.Repair();
		Assert.True(RunUntil(() => !station.collapsed, 60));
		Assert.Equal(Vector3.zero, station.generator.localPosition);
		// After repair the generator is back at its rest position and the station reports
		// TurnedOff.
		Assert.True(station.TurnedOff);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DowningTheCopsBoundToAFlagTakesItAndCompletesTheObjective()
	{
		// The two cops are made before OpenLevel, so they wake before the level's managers exist.
		// far is 30 units from the flag at the origin and near is 3.
		CuteCop near = Cop(new Vector3(3, 0, 0)), far = Cop(new Vector3(30, 0, 0));
		OpenLevel();
		Flag flag = Make<Flag>("Flag", f =>
		{
			f.gameObject.AddComponent<Objectif>();
			GameObject root = Child(f.gameObject, "root_flag");
			Child(root, "m_gameplayElement_flagRioters");
			Child(root, "m_gameplayElement_flagCops");
			Child(root, "PE - flagVictory").AddComponent<ParticleSystem>();
			Child(root, "PE - flagSparkles").AddComponent<ParticleSystem>();
			f.LinkMaterial = f.LinkMaterialBloom = EngineHost.CreateAsset<Material>("Link");
		});
		Add<Objectif>("OtherObjective");
		CuteRioter rioter = Rioter(new Vector3(-15, 0, 0));
		EngineHost.Step();
		AnarCam.instance.InitTasks();
		EngineHost.Step(60);
		Assert.False(flag.taken);

		// DamagesReceived with lifeMax deals each cop its full life, credited to the rioter.
		// Downing far alone leaves the flag untaken after 90 steps, while downing near takes it.
		far.DamagesReceived(far.lifeMax, rioter.gameObject);
		EngineHost.Step(90);
		Assert.False(flag.taken);
		near.DamagesReceived(near.lifeMax, rioter.gameObject);
		Assert.True(RunUntil(() => flag.GetComponent<Objectif>().completed, 60));
		Assert.True(flag.taken);
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- hazards and objectives in a level (Level, SmashTests.Open) ---------------------------------

	static T Put<T>(string name, Vector3 at) where T : Component
	{
		// The component is fetched through Level.At under Level.Root, then moved to the world
		// position at.
		T c = Level.At<T>(Level.Root.transform, name);
		c.transform.position = at;
		return c;
	}

	static T On<T>(Component parent, string path) where T : Component { return Level.At<T>(parent.transform, path); }

	static void Walk(string axis, float value, Func<bool> until)
	{
		// The axis stays at value until the condition holds, then returns to 0 so later steps get
		// no input. The assert fails if RunUntil's budget of 300 runs out first.
		EngineHost.SetAxis(axis, value);
		Assert.True(RunUntil(until, 300));
		EngineHost.SetAxis(axis, 0);
	}

	static Transform CamPoint(Component parent, string name)
	{
		// The name + "/End" path is requested first, then the CameraIntroPoint at name; the
		// point's own transform is returned.
		On<Transform>(parent, name + "/End");
		return On<CameraIntroPoint>(parent, name).transform;
	}

	// A barrack with one wave of one cop for each wave number given.
	static Barrack Barrack(Vector3 at, params int[] waves)
	{
		Barrack b = Put<Barrack>("Barrack", at);
		b.tag = "Barrack";
		b.gameObject.AddComponent<AudioSource>();
		b.gameObject.AddComponent<NavMeshObstacle>();
		// The Animation goes on Mesh, the parent of the Wall renderer.
		On<MeshRenderer>(b, "Building/Mesh/Wall").transform.parent.gameObject.AddComponent<Animation>();
		b.Gyrophare = On<MeshRenderer>(b, "Gyro").transform;
		On<MeshRenderer>(b.Gyrophare, "Light");
		// Both flare fields share one LensFlare.
		b.Flare1 = b.Flare2 = b.gameObject.AddComponent<LensFlare>();
		b.GyroParts = b.gameObject.AddComponent<ParticleSystem>();
		b.BarrackDestroyed = On<MeshRenderer>(b, "Ruins/Rubble").transform.parent.gameObject;
		// The ruins object starts inactive.
		b.BarrackDestroyed.SetActive(false);
		// Each wave number gives one wave with one cop of Level.CopPrefab. For example,
		// Barrack(at, 0) has a single wave numbered 0.
		b.Waves = Array.ConvertAll(waves, n => new BarrackWave { waveNumber = n, waveCops = new[] { new BarrackWaveCops { prefabCop = Level.CopPrefab } } });
		return b;
	}

	static void BeatTheWave(Barrack barrack)
	{
		Assert.True(RunUntil(() => barrack.coplist.Count > 0, 600));
		EngineHost.Step();
		// After the first cop appears and one more step passes, every listed cop takes 500 damage
		// with no source. The loop runs over a copy, so it does not depend on coplist staying
		// unchanged while cops are hit.
		foreach (CuteCop cop in barrack.coplist.ToArray()) cop.DamagesReceived(500, null);
	}

	[Fact]
	public void ACopChasingTheCrowdOverAMineSetsItOffAndTheBlastHurtsOnlyWhoIsInItsRadius()
	{
		SmashTests.Open();
		CuteRioter rioter = Level.Rioter(new Vector3(0, 0, 2));
		CuteCop cop = Level.Cop(new Vector3(8, 0, 2), -90);
		// On the z 2 line, the mine at x 4.5 lies between the rioter at x 0 and the cop at x 8.
		Mine mine = Put<Mine>("Mine", new Vector3(4.5f, 0, 2));
		mine.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		mine.gameObject.AddComponent<BoxCollider>();
		mine.gameObject.AddComponent<Rigidbody>().useGravity = false;
		mine.myProp = mine.gameObject.AddComponent<Props>();
		On<MeshRenderer>(mine, "Mesh");
		On<MeshRenderer>(mine, "Ring/Sign");
		On<MeshRenderer>(mine, "Ring");
		On<LensFlare>(mine, "Flare");
		mine.DisabledSign = mine.DisabledSign2 = On<MeshRenderer>(mine, "Disabled");
		mine.MineSparks = mine.EngageParts = On<ParticleSystem>(mine, "Sparks");
		mine.RadiusCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		// Radius 1 with RadiusCurve easing from 0 to 1.
		mine.Radius = 1;
		// A prop rolling into it slower than 3 units a second does not set it off.
		Props crate = Put<Props>("Crate", new Vector3(4.5f, 0.5f, 3.2f));
		crate.tag = "Props";
		crate.gameObject.AddComponent<BoxCollider>();
		// The crate's velocity of -forward is 1 unit a second toward -z, from z 3.2 toward the
		// mine's line at z 2.
		crate.gameObject.AddComponent<Rigidbody>().velocity = -Vector3.forward;
		Level.Play();
		// Right after Play the crate has not left the mine Amorced.
		Assert.False(mine.Amorced);

		// The crowd walks toward +x until the cop has picked an attack target.
		Walk("Horizontal", 1, () => cop.attackTarget != null);
		Assert.True(RunUntil(() => mine == null, 120));
		Assert.True(cop.life < cop.lifeMax);
		// The mine is gone within 120 and the cop has lost life, while the rioter keeps all 100.
		Assert.Equal(100, rioter.life);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheCrowdCallsAMeteorThatScaresTheCopsAndWarmsALavaGeyserWhoseLavaBurnsTheCrowdInReach()
	{
		SmashTests.Open();
		CuteRioter rioter = Level.Rioter(new Vector3(2, 0, -2));
		// A cop inside the meteor's trigger does not call it; it flees to the rally point once the meteor comes.
		CuteCop cop = Level.Cop(new Vector3(3, 0, 12), 0);
		Put<Transform>("CopRallyPoint", new Vector3(-20, 0, 20));
		// The geyser is at z 16 with LavaReach 6, and its single Fume system fills all five
		// particle fields.
		LavaGeyser lava = Put<LavaGeyser>("LavaGeyser", new Vector3(0, 0, 16));
		lava.colcap = lava.gameObject.AddComponent<SphereCollider>();
		lava.colcap.isTrigger = true;
		lava.SphereDebug = lava.Lavarender = On<MeshRenderer>(lava, "Lava");
		lava.WarmFume = lava.PartTopGeyser = lava.PartGeyserOver = lava.PartBubble = lava.PartWave = On<ParticleSystem>(lava, "Fume");
		lava.GeyserSource = lava.gameObject.AddComponent<AudioSource>();
		lava.ColumnRoot = On<Transform>(lava, "Column");
		lava.Rocks = On<Transform>(lava, "Rocks");
		lava.TexScale = new Texture2D(32, 1);
		lava.SpreadCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		lava.LavaReach = 6;
		lava.LavaSpeed = 1;
		MoonLanding moon = Put<MoonLanding>("MoonLanding", new Vector3(0, 0, 9));
		// The meteor's landing spot is at z 9 with Radius 2, between the crowd and the geyser.
		moon.Radius = 2;
		(moon.myTrigger = moon.gameObject.AddComponent<SphereCollider>()).isTrigger = true;
		moon.gameObject.AddComponent<MeshRenderer>();
		moon.gameObject.AddComponent<NavMeshObstacle>();
		moon.DangerArea = On<MeshRenderer>(moon, "Danger").transform;
		moon.MeteorScaler = On<Transform>(moon, "Scaler");
		moon.Meteor = moon.MeteorHeat = On<MeshRenderer>(moon, "Scaler/Meteor").transform;
		moon.Crater = On<MeshRenderer>(moon, "Crater");
		moon.ImpactParticles = On<ParticleSystem>(moon, "Impact");
		moon.DangerAreaCurve = moon.MeteorCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		moon.fumes = new Fume[4];
		// Four fumes, each with a LineRenderer of its own assigned to Line.
		for (int i = 0; i < 4; i++) (moon.fumes[i] = On<Fume>(moon, "Fume" + i)).Line = moon.fumes[i].gameObject.AddComponent<LineRenderer>();
		// The meteor's crash is tied to this geyser through ForceWarmingOnCrash.
		moon.ForceWarmingOnCrash = lava;
		Level.Play();
		EngineHost.Step(30);
		// With no input for 30 steps, the meteor has not appeared.
		Assert.Equal(Vector3.zero, moon.MeteorScaler.localScale);

		Walk("Vertical", 1, () => moon.MeteorScaler.localScale != Vector3.zero);
		// Above z 12 the rioter is less than 4 from the geyser at z 16, inside LavaReach 6.
		Walk("Vertical", 1, () => rioter.transform.position.z > 12);
		Assert.True(RunUntil(() => moon.Crater.enabled, 150));
		Assert.True(cop.flee);
		Assert.True(lava.Warming);
		Assert.True(RunUntil(() => !rioter.alive, 300));
		// The rioter dies within 300 and the lava is showing.
		Assert.True(lava.Lavarender.enabled);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AnElectricAntennaOutOfItsHatchShootsAwakeRiotersUntilTheCopOnItsSwitchIsBeatenThenShootsCops()
	{
		SmashTests.Open();
		CuteRioter rioter = Level.Rioter(new Vector3(0, 0, 0.5f)), back = Level.Rioter(new Vector3(-10, 0, -10));
		// The third argument marks this rioter as asleep.
		CuteRioter sleeper = Level.Rioter(new Vector3(-4, 0, 9), true);
		// The antenna is at (0, 0, 9). The rioter at z 0.5 is 8.5 from it, and the one at the back
		// is further.
		ElectricAntenna antenna = Put<ElectricAntenna>("ElectricAntenna", new Vector3(0, 0, 9));
		antenna.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		Device device = antenna.gameObject.AddComponent<Device>();
		antenna.gameObject.AddComponent<DoorOpenCheck>();
		On<RadioAntenna>(antenna, "Station");
		antenna.Screen1 = On<MeshRenderer>(antenna, "Screen");
		antenna.Area = On<MeshRenderer>(antenna, "Area/Ring/Cone").transform.parent.parent;
		On<MeshRenderer>(antenna.Area, "Ring");
		antenna.arcRoot = antenna.WeaponHolder = On<Transform>(antenna, "Holder");
		antenna.Line1 = antenna.Line2 = On<LineRenderer>(antenna, "Lines");
		antenna.CaptureComplete = On<ParticleSystem>(antenna, "Captured");
		antenna.myTesla = On<TeslaCoil>(antenna.WeaponHolder, "Tesla");
		foreach (Type t in new[] { typeof(TeslaCoilEditor), typeof(BoxCollider), typeof(Rigidbody), typeof(Props) }) antenna.myTesla.gameObject.AddComponent(t);
		// One chained assignment makes the coil's body kinematic and marks it Attached.
		antenna.myTesla.GetComponent<Rigidbody>().isKinematic = antenna.myTesla.Attached = true;
		antenna.myTesla.partImpact = antenna.myTesla.ShinePart = On<ParticleSystem>(antenna.myTesla, "Impact");
		antenna.animTopScreen = antenna.SinCurveScale = antenna.capCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		antenna.Radius = 5;
		// Radius 5 with a 360-degree cone.
		antenna.ConeSize = 360;
		TechHatch hatch = Put<TechHatch>("Hatch", antenna.transform.position);
		hatch.myAntenna = antenna;
		hatch.LatchContainer = On<Transform>(hatch, "Latches");
		hatch.Latch1 = On<Transform>(hatch.LatchContainer, "Latch1");
		hatch.Latch2 = On<Transform>(hatch.LatchContainer, "Latch2");
		hatch.LatchHeight = hatch.LatchWidth = AnimationCurve.EaseInOut(0, 0, 1, 1);
		// AntennaHeight runs from 1 down to 0, the reverse of the latch curves.
		hatch.AntennaHeight = AnimationCurve.EaseInOut(0, 1, 1, 0);
		hatch.Opened = true;
		CopSwitch button = Switch(new Vector3(3, 0, 2), device);
		// The guard stands on the switch at (3, 0, 2), which drives the antenna's Device. The
		// second cop is at (3, 0, 12).
		CuteCop guard = Level.Cop(button.transform.position), cop = Level.Cop(new Vector3(3, 0, 12));
		Level.Play();
		// The guard keeps the device lit from the first step after Play.
		Assert.True(guard.StandingOnButton && device.Lit);
		Assert.True(RunUntil(() => antenna.OutOfHatchScale == 1, 120));
		EngineHost.Step(120);
		// The sleeper at (-4, 0, 9) is 4 from the antenna, inside Radius 5, but still has 100 life
		// after 120 more steps.
		Assert.Equal(100, sleeper.life);

		// Above z 6 the rioter is within 3 of the antenna.
		Walk("Vertical", 1, () => rioter.transform.position.z > 6);
		Assert.True(RunUntil(() => !rioter.alive, 200));
		guard.DamagesReceived(10, back.gameObject);
		EngineHost.Step();
		// Ten damage from the rioter at the back is enough for the device to be unlit by the next
		// step.
		Assert.False(device.Lit);
		Assert.True(RunUntil(() => cop.life < cop.lifeMax, 400));
		Assert.True(antenna.GetComponent<DoorOpenCheck>().Open);
		// The antenna then hits the other cop and opens its DoorOpenCheck, while the rioter at the
		// back keeps all 100 life.
		Assert.Equal(100, back.life);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ALitLaserWallHurtsTheCopInItsBeamAndCutsTheHookOfTheCraneItPowered()
	{
		SmashTests.Open();
		Level.Rioter(new Vector3(0, 0, -6));
		LaserDevice laser = Put<LaserDevice>("Laser", new Vector3(-6, 0.5f, 6));
		// Turned 90 on y, the laser's forward is +x, toward the crane at x 6.
		laser.transform.rotation = Quaternion.Euler(0, 90, 0);
		laser.BossLaser = false;
		Device power = laser.gameObject.AddComponent<Device>();
		laser.gameObject.AddComponent<LineRenderer>();
		laser.Pack = On<Transform>(laser, "Pack");
		for (int i = 0; i < 3; i++)
		{
			foreach (string part in new[] { "LaserStart", "LaserEnd", "LaserMid" }) On<MeshRenderer>(laser.Pack, "Graph" + i + "/" + part);
			On<ParticleSystem>(laser.Pack, "Graph" + i + "/LaserStart/RayLoad");
			On<LensFlare>(laser.Pack, "Graph" + i + "/LaserStart/Flare");
			On<LensFlare>(laser.Pack, "Graph" + i + "/LaserEnd/Flare");
			On<ParticleSystem>(laser.Pack, "Graph" + i + "/LaserMid/Glow");
		}
		On<ParticleSystem>(laser.Pack, "Persistence/Child");
		On<ParticleSystem>(laser.Pack, "Persistence");
		laser.Canon = On<Transform>(laser, "Canon");
		laser.TotalLaserTime = 2;
		// Power rises from 0 to full at time 0.5 and holds there until 1.
		laser.LaserPower = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 1));
		laser.Mask_Objects = laser.Mask_Buildings = new LayerMask { value = 1 << 9 };
		// 1 << 9 is 512, so objects and buildings are layer 9 only; -1 sets every bit, so the
		// character mask takes all layers.
		laser.Mask_Characters = new LayerMask { value = -1 };
		// The crane turns while the cop holds its switch, a wrecking ball welded under its magnet.
		CraneDevice crane = Put<CraneDevice>("Crane", new Vector3(6, 0, 6));
		// The crane is on layer 9, so the laser's object and building masks include it.
		crane.gameObject.layer = 9;
		crane.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 4, 2);
		foreach (Type t in new[] { typeof(Crane), typeof(AudioSource), typeof(LineRenderer) }) crane.gameObject.AddComponent(t);
		On<ParticleSystem>(crane, "PE - Sparkles");
		On<ParticleSystem>(crane, "PE - CutableDestroyed");
		crane.craneRotator = On<Transform>(crane, "Rotator").gameObject;
		crane.signRotation = On<Transform>(crane, "Sign").gameObject;
		crane.cutBase = On<Transform>(crane, "Base").gameObject;
		crane.cutBaseCut = On<Transform>(crane, "BaseCut").gameObject;
		crane.cablePoints = new[] { On<Transform>(crane, "Cable0"), On<Transform>(crane, "Cable1") };
		crane.timeAnimCable = 1;
		SpringJoint hook = On<SpringJoint>(crane.craneRotator.transform, "Hook");
		(hook.connectedBody = On<Rigidbody>(hook, "Magnet")).transform.position = new Vector3(10, 5, 6);
		// The hook body and the Weld child's body are both set kinematic in one chained
		// assignment.
		hook.GetComponent<Rigidbody>().isKinematic = On<FixedJoint>(hook.connectedBody, "Weld").GetComponent<Rigidbody>().isKinematic = true;
		// The ball sits at y 4.7, just under the magnet at y 5.
		WreckingBall ball = Put<WreckingBall>("Ball", new Vector3(10, 4.7f, 6));
		ball.gameObject.AddComponent<SphereCollider>();
		ball.gameObject.AddComponent<Rigidbody>();
		CopSwitch button = Switch(new Vector3(0, 0, 6), crane.gameObject.AddComponent<Device>());
		// The cop on the switch at (0, 0, 6) stands on the line between the laser at x -6 and the
		// crane at x 6.
		CuteCop cop = Level.Cop(button.transform.position);
		Level.Play();
		// Unlit, the laser is harmless.
		EngineHost.Step(120);
		Assert.Equal(100, cop.life);
		// While the cop holds the switch, the crane turns past 10 degrees, and the weld holds the
		// ball's body.
		Assert.True(crane.craneRotator.transform.eulerAngles.y > 10);
		Assert.Same(ball.GetComponent<Rigidbody>(), crane.GetComponentInChildren<FixedJoint>().connectedBody);

		// Lighting the laser's Device directly turns the beam on.
		power.Lit = true;
		Assert.True(RunUntil(() => crane.cutBaseCut.activeSelf, 120));
		Assert.True(cop.life < cop.lifeMax);
		EngineHost.Step(2);
		float angle = crane.craneRotator.transform.eulerAngles.y;
		Assert.True(RunUntil(() => hook.connectedBody == null, 120));
		// The angle is read two steps after the cut. Once the hook lets go, the crane must not
		// have turned any further.
		Assert.Equal(angle, crane.craneRotator.transform.eulerAngles.y);
		Assert.False(ball.hasEffect);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheCrowdBreaksTheStatueAndItsObjectiveCompletesOnlyOnceTheAlarmsWaveIsBeaten()
	{
		SmashTests.Open();
		Level.Rioter(Vector3.zero);
		AssaultStatue statue = Put<AssaultStatue>("Statue", new Vector3(0, 0, 6));
		statue.gameObject.AddComponent<Objectif>();
		statue.Head = On<MeshRenderer>(statue, "Body/Head").transform;
		statue.Head.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		On<ParticleSystem>(statue.Head, "Sparks");
		statue.Gyrophare = On<MeshRenderer>(statue, "Gyro").transform;
		On<MeshRenderer>(statue.Gyrophare, "Light");
		statue.popgyro = statue.shakestatue = AnimationCurve.EaseInOut(0, 0, 1, 1);
		BuildingTrigger trigger = On<BuildingTrigger>(statue, "Trigger");
		trigger.gameObject.AddComponent<MeshRenderer>();
		trigger.TypeOfTrigger = TriggerType.AssaultStatue;
		// The trigger sits at local (0, 1, -3), world z 3, on the statue's side facing the crowd
		// at the origin.
		trigger.transform.localPosition = new Vector3(0, 1, -3);
		statue.ButtonStart = Switch(new Vector3(5, 0, 0));
		// Both switches are made with no devices.
		statue.ButtonEnd = Switch(new Vector3(-5, 0, 0));
		Barrack barrack = Barrack(new Vector3(10, 0, 10), 0);
		// includeInactive true is needed to find the level's BoulonTech. ForceUnlockTest then
		// unlocks the take-down skill on it.
		Level.Root.GetComponentsInChildren<BoulonTech>(true)[0].skill_TakeDownBuilding.ForceUnlockTest = true;
		Level.Play();
		Assert.True(SmashTests.Mash(() => statue.Broken));
		Assert.True(statue.ButtonStart.TurnedOn);
		Assert.True(RunUntil(() => barrack.coplist.Count > 0, 600));
		EngineHost.Step(180);
		// The wave has spawned, yet 180 steps later the statue's objective is still incomplete.
		Assert.False(statue.GetComponent<Objectif>().completed);

		BeatTheWave(barrack);
		Assert.True(RunUntil(() => statue.GetComponent<Objectif>().completed, 300));
		// Beating the wave completes the objective, turns ButtonStart off and plays the win
		// animation.
		Assert.False(statue.ButtonStart.TurnedOn);
		Assert.True(AnarCam.instance.WinAnimationPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void AlertingTheConcertsCopsStartsWavesThatPowerItUpTillTheStageBlowsAndCompletesTheObjective()
	{
		SmashTests.Open();
		Level.Rioter(Vector3.zero);
		ConcertMain concert = Put<ConcertMain>("Concert", new Vector3(0, 0, 12));
		foreach (Type t in new[] { typeof(Objectif), typeof(BoxCollider), typeof(AudioSource) }) concert.gameObject.AddComponent(t);
		PeignoirTech lights = concert.gameObject.AddComponent<PeignoirTech>();
		lights.material = EngineHost.CreateAsset<Material>("Stage");
		// Stage lights have one step with no particles to launch.
		lights.steps = new[] { new PeignoirTech.PTStep { particlesToLaunch = new ParticleSystem[0] } };
		concert.oscillationDj = On<Oscillation>(concert, "Dj");
		concert.dj = concert.oscillationDj.transform;
		concert.djRotations = new[] { new Vector3(0, 30, 0) };
		concert.aiguille = On<Transform>(concert, "Needle").gameObject;
		concert.shakeDistanceCurve = concert.concertPowerCurved = concert.concertPowerMusicCurved = AnimationCurve.EaseInOut(0, 0, 1, 1);
		concert.oscillationsProjos = new Oscillation[0];
		// The single speaker gets a kinematic body, checked later to see whether it was released.
		concert.vibrationsBaffles = new[] { On<ConcertVibrations>(concert, "Speaker") };
		Rigidbody speaker = concert.vibrationsBaffles[0].gameObject.AddComponent<Rigidbody>();
		speaker.isKinematic = true;
		concert.SparklesHigh = new[] { On<ParticleSystem>(concert, "Sparkles") };
		concert.explosionPos = new[] { On<Transform>(concert, "Boom") };
		concert.finalCamPoint = CamPoint(concert, "Cam1");
		concert.finalCamPoint2 = CamPoint(concert, "Cam2");
		concert.cuteCops = new[] { Level.Cop(new Vector3(0, 0, 9), 180) };
		concert.maxWaves = 2;
		// maxWaves is 2, and there is one barrack with a single wave numbered 0.
		concert.barracks = new[] { Barrack(new Vector3(10, 0, 12), 0) };
		Level.Play();
		// The cops dance while none has seen the crowd.
		EngineHost.Step(180);
		Assert.False(concert.alertLaunched);

		Walk("Vertical", 1, () => concert.alertLaunched);
		// Right after the alert, concertPowerToGo is 0.5 with maxWaves at 2.
		Assert.Equal(0.5f, concert.concertPowerToGo);
		BeatTheWave(concert.barracks[0]);
		// Beating that barrack's wave pushes concertPowerToGo above 1 within 60.
		Assert.True(RunUntil(() => concert.concertPowerToGo > 1, 60));
		Assert.True(RunUntil(() => concert.GetComponent<Objectif>().completed, 900));
		// When the stage blows, the speaker body is no longer kinematic.
		Assert.False(speaker.isKinematic);
		Assert.True(AnarCam.instance.WinAnimationPlayed);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TakingDownAnAntennaAndKnockingOverALandmarkCompleteTheirObjectives()
	{
		SmashTests.Open();
		CuteRioter rioter = Level.Rioter(Vector3.zero);
		RadioAntenna antenna = Put<RadioAntenna>("Antenna", new Vector3(8, 0, 0));
		antenna.gameObject.AddComponent<Objectif>();
		// The antenna at x 8 and the landmark at z 8 each get their own Objectif.
		antenna.generator = On<Rigidbody>(antenna, "Generator").transform;
		antenna.generator.GetComponent<Rigidbody>().isKinematic = true;
		antenna.RadioParticles = new ParticleSystem[0];
		LandMark landmark = Put<LandMark>("LandMark", new Vector3(0, 0, 8));
		landmark.gameObject.AddComponent<Objectif>();
		On<MeshFilter>(landmark, "Piece").gameObject.AddComponent<Rigidbody>().isKinematic = true;
		// Mash triggers on the face toward the crowd: the antenna's faces -x.
		foreach (Component target in new Component[] { antenna, landmark })
		{
			BuildingTrigger trigger = On<BuildingTrigger>(target, "Trigger");
			trigger.gameObject.AddComponent<MeshRenderer>();
			trigger.TypeOfTrigger = target == antenna ? TriggerType.Antenna : TriggerType.LandMark;
			// The antenna's trigger is at local (-1.5, 0, 0), world x 6.5, turned 90 on y. The
			// landmark's is at local (0, 1, -4), world z 4.
			trigger.transform.localPosition = target == antenna ? new Vector3(-1.5f, 0, 0) : new Vector3(0, 1, -4);
			trigger.transform.localRotation = Quaternion.Euler(0, target == antenna ? 90 : 0, 0);
		}
		// As in the statue test, the take-down skill is unlocked on the inactive BoulonTech.
		Level.Root.GetComponentsInChildren<BoulonTech>(true)[0].skill_TakeDownBuilding.ForceUnlockTest = true;
		Level.Play();
		// Past x 5.5 the rioter is about a unit short of the antenna trigger at x 6.5.
		Walk("Horizontal", 1, () => rioter.transform.position.x > 5.5f);
		EngineHost.Step(10);
		Assert.True(SmashTests.Mash(() => antenna.collapsed));
		Assert.True(RunUntil(() => antenna.GetComponent<Objectif>().completed, 10));
		// The antenna's objective completes within 10, but there is no win while the landmark
		// still stands.
		Assert.False(AnarCam.instance.WinAnimationPlayed);

		Walk("Horizontal", -1, () => rioter.transform.position.x < 0.5f);
		// The crowd goes back to near x 0, then up past z 2.5, toward the landmark trigger at z 4.
		Walk("Vertical", 1, () => rioter.transform.position.z > 2.5f);
		EngineHost.Step(30);
		Assert.True(SmashTests.Mash(() => landmark.collapsed));
		// The landmark's objective completes two seconds after its fall.
		EngineHost.Step(90);
		Assert.False(landmark.GetComponent<Objectif>().completed);
		// The win animation plays once the landmark's objective completes.
		Assert.True(RunUntil(() => AnarCam.instance.WinAnimationPlayed, 60));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CopsBeatingTheCartToNothingLoseTheLevel()
	{
		SmashTests.Open();
		Level.Rioter(new Vector3(0, 0, -3));
		ProtectPoint cart = Put<ProtectPoint>("ProtectPoint", Vector3.zero);
		cart.tag = "Props";
		foreach (Type t in new[] { typeof(Objectif), typeof(BoxCollider), typeof(AudioSource) }) cart.gameObject.AddComponent(t);
		cart.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		On<Transform>(cart, "Graph");
		cart.saddleGraph = On<ProtectPointSaddle>(cart, "Saddle").transform;
		cart.particlesStopped = cart.particleElecStop = On<ParticleSystem>(cart, "Sparks");
		cart.particlesDamage = new[] { cart.particlesStopped };
		cart.MyCamPoint = CamPoint(cart, "Cam");
		// The cart is at the origin with one path point at z 30 and 30 starting life.
		cart.path = new[] { Put<ProtectPathPoint>("Point", new Vector3(0, 0, 30)) };
		cart.startLife = 30;
		// A cop that sees the cart attacks it.
		Level.Cop(new Vector3(0, 0, 3.5f), 180);
		Level.Play();
		// The cart's life reaches 0 within 600, then the game-over sequence finishes.
		Assert.True(RunUntil(() => cart.life == 0, 600));
		Assert.True(RunUntil(() => AnarCam.instance.GameOverDone, 300));
		Assert.True(RunUntil(() => FadeTransitionScript.Instance != null, 300));
		// The fade transition's target level is compared to a fixed name.
		Assert.Equal("LevelTokyo02", FadeTransitionScript.ToUse.leveltarget);
		Assert.Empty(EngineHost.Exceptions);
	}
}
