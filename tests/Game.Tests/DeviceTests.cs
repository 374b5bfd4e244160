// J19 (switches and devices), J20 (hazards), J21 (level objectives).
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class DeviceTests : GameTest
{
	// --- a level scene with only what these paths read --------------------------------------------------

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T At<T>(T c, float x, float z) where T : Component
	{
		c.transform.position = new Vector3(x, 0, z);
		return c;
	}

	// A component whose fields are set, as the scene holds them, before it wakes.
	static T Make<T>(string name, Action<T> set) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		set(c);
		go.SetActive(true);
		return c;
	}

	static void OpenLevel()
	{
		var clip = EngineHost.CreateAsset<AudioClip>("Blank");
		var group = EngineHost.CreateAsset<AudioMixerGroup>("Sfx");
		Make<Sound>("Sound", s =>
		{
			s.mixer = EngineHost.CreateAsset<AudioMixer>("Mixer");
			GameObject snd = EngineHost.CreatePrefab("Snd");
			snd.AddComponent<AudioSource>();
			snd.AddComponent<Script_SoundEffect>();
			s.SoundPrefab = snd.transform;
			foreach (var f in typeof(Sound).GetFields())
			{
				if (f.GetValue(s) is SoundEffect_Cluster c) { c.mysound = new[] { clip }; c.Output = group; }
				if (f.GetValue(s) is SoundEffect_Simple e) { e.mysound = clip; e.Output = group; }
				if (f.GetValue(s) is SoundEffect_Melody m) { m.MySounds = new[] { clip }; m.PitchOrder = new[] { 1f }; m.SoundOrder = new[] { 0 }; m.Output = group; }
			}
		});
		GameObject fx = EngineHost.CreatePrefab("Fx");
		fx.AddComponent<ParticleSystem>();
		foreach (string p in new[] { "DashRioter", "DoubleDashRioter", "PickupProp", "ChargeComplete", "RiotChargeLoad", "animalSleep", "animaWaken" })
			EngineHost.AddResource("Prefabs/Particles/PE - " + p, fx);
		Make<Particle>("Particle", p =>
		{
			foreach (var f in typeof(Particle).GetFields())
				if (f.GetValue(p) is MagicParticle m) m.part = fx;
		});
		Make<ManagerGame>("GameMaster", m =>
		{
			GameObject light = EngineHost.CreatePrefab("Light");
			light.AddComponent<Light>();
			light.AddComponent<LightFlash>();
			m.pointLightExplosion = m.pointLightExplosionHuge = light;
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
		BoulonTech.Instance = perks.AddComponent<BoulonTech>();
		Make<PlayerController>("PlayerController", p => { });
	}

	static GameObject Ui(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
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
			GameObject hud = Child(c.gameObject, "HudCamera");
			Child(Child(hud, "CanvasMainUI"), "GameOverCircle");
			Child(c.gameObject, "MinimapCamera");
			c.MinimapInstruction = Child(c.gameObject, "MinimapInstruction").transform;
			c.WindowSplat = Child(c.gameObject, "WindowSplat").AddComponent<MeshRenderer>();
			c.ShockWaveOriginal = Child(c.gameObject, "ShockWave").AddComponent<MeshRenderer>().transform;
			c.MatMiniBuildings = EngineHost.CreateAsset<Material>("MiniBuildings");
			c.CinematicMode = Child(hud, "CinematicMode").transform;
			GameObject task = Ui(hud, "Task");
			c.TaskReference = task.transform;
			Ui(task, "Frame").AddComponent<Image>();
			Ui(task, "Desc").AddComponent<Text>();
			Ui(Ui(task, "Square"), "Icon").AddComponent<Image>();
			c.taskcolors = new[] { new TaskColor() };
			c.MinimapIcon_Objectif = Icon(4);
			c.ObjectifIconRef = Icon(3);
		});
	}

	// An objective marker prefab: sprites, the first one with a sprite of its own.
	static Transform Icon(int parts)
	{
		GameObject icon = Sprite(null);
		for (int i = 0; i < parts; i++) Sprite(icon);
		Sprite(icon.transform.GetChild(0).gameObject);
		return icon.transform;
	}

	static GameObject Sprite(GameObject parent)
	{
		GameObject sprite = EngineHost.CreatePrefab("Sprite");
		sprite.AddComponent<SpriteRenderer>();
		if (parent != null) sprite.transform.SetParent(parent.transform, false);
		return sprite;
	}

	// A rioter as the crowd prefab holds it: body, animator, heads, sleep mode, agent and body physics.
	static CuteRioter Rioter(Vector3 position)
	{
		var go = new GameObject("Rioter") { tag = "Character", layer = 13 };
		go.SetActive(false);
		go.transform.position = position;
		Child(go, "Body").AddComponent<SkinnedMeshRenderer>();
		Child(go, "Armature").AddComponent<Animator>();
		Child(go, "Graph");
		Child(go, "Particles");
		GameObject heads = Child(go, "Heads");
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
		go.SetActive(true);
		return r;
	}

	// A cop as its prefab holds it: body on a bone, animator, agent and body physics.
	static CuteCop Cop(Vector3 position)
	{
		GameObject sign = EngineHost.CreatePrefab("WarningSign");
		sign.AddComponent<MeshRenderer>();
		EngineHost.AddResource("Prefabs/Signs&Feedbacks/WarningSign", sign);
		var go = new GameObject("Cop") { tag = "Character" };
		go.SetActive(false);
		go.transform.position = position;
		Child(Child(go, "Armature"), "Spine").AddComponent<SkinnedMeshRenderer>();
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
		go.SetActive(true);
		return cop;
	}

	// --- J19 ---------------------------------------------------------------------------------------------

	static CopSwitch Switch(Vector3 position, params Device[] devices)
	{
		return Make<CopSwitch>("CopSwitch", s =>
		{
			s.transform.position = position;
			s.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			Child(Child(s.gameObject, "Base"), "Button").AddComponent<MeshRenderer>();
			s.ring = s.gameObject.AddComponent<ParticleSystem>();
			s.Halo = Child(s.gameObject, "Halo").AddComponent<MeshRenderer>();
			s.WavePrefab = EngineHost.CreatePrefab("Wave").transform;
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
			s.PositionX = new AnimationCurve(new Keyframe(0, 0, 10, 10), new Keyframe(1, 10, 10, 10));
		});
		CopSwitch sw = Switch(new Vector3(10, 0, 0), slider.GetComponent<Device>());
		CuteRioter rioter = Rioter(Vector3.zero);
		EngineHost.Step(5);
		Assert.Equal(0, slider.ContainerSlide.localPosition.x);

		rioter.transform.position = sw.transform.position;
		Assert.True(RunUntil(() => slider.ContainerSlide.localPosition.x > 1, 120));
		Assert.True(sw.TurnedOn);
		rioter.transform.position = Vector3.zero;
		EngineHost.Step(3);
		float x = slider.ContainerSlide.localPosition.x;
		EngineHost.Step(10);
		Assert.False(slider.GetComponent<Device>().Lit);
		Assert.Equal(x, slider.ContainerSlide.localPosition.x);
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
			b.OpenCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
		});
		CopSwitch held = Switch(new Vector3(10, 0, 0), blocker.myDevice);
		CopSwitch free = Switch(new Vector3(-10, 0, 0), blocker.myDevice);
		RioterBox weight = Make<RioterBox>("ButtonWeight", w =>
		{
			w.transform.position = held.transform.position;
			w.ImActuallyAButtonWeight = true;
			w.gameObject.AddComponent<ButtonWeight>();
			w.gameObject.AddComponent<AutoAimSpec>();
			Child(w.gameObject, "Graph");
			GameObject dust = Child(w.gameObject, "Dust");
			dust.AddComponent<ParticleSystem>();
			dust.AddComponent<ParticleDestroyAfterPlay>().enabled = false;
		});
		CuteRioter rioter = Rioter(free.transform.position);
		EngineHost.Step(60);
		Assert.True(held.TurnedOn && free.TurnedOn && blocker.myDevice.Lit);

		rioter.transform.position = Vector3.zero;
		EngineHost.Step(120);
		Assert.False(free.TurnedOn);
		Assert.True(blocker.myDevice.Lit);
		Assert.Equal(Quaternion.identity, blocker.Glass.localRotation);

		for (int i = 0; i < 3; i++)
		{
			weight.Damage(weight.transform.position);
			EngineHost.Step(30);
		}
		Assert.True(weight == null);
		Assert.False(held.TurnedOn || blocker.myDevice.Lit);
		EngineHost.Step(180);
		Assert.Equal(90, blocker.Glass.localRotation.eulerAngles.y, 1);
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- J20 ---------------------------------------------------------------------------------------------

	[Fact]
	public void ARioterEnteringADamageTriggerIsHurt()
	{
		OpenLevel();
		DamageTrigger trap = Make<DamageTrigger>("Spikes", t =>
		{
			t.transform.position = new Vector3(10, 0, 0);
			t.gameObject.AddComponent<BoxCollider>().isTrigger = true;
			t.DamageDeal = 30;
		});
		CuteRioter rioter = Rioter(Vector3.zero);
		EngineHost.Step(3);
		rioter.transform.position = trap.transform.position;
		EngineHost.Step(3);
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
			tip.enabled = false;
		});
		CuteRioter rioter = Rioter(new Vector3(0, 0, -10));
		EngineHost.Step(3);
		Assert.Equal(100, rioter.life);
		rioter.transform.position = new Vector3(0, 0, 3);
		Assert.True(RunUntil(() => rioter.life < 100, 60));
		Assert.Equal(50, rioter.life);
		Assert.True(trap.myArrow.myBody.velocity.z > 10);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void IceFreezesARioterOnItAndLetsItGoOffIt()
	{
		OpenLevel();
		Make<FrozenFloor>("Ice", f =>
		{
			f.gameObject.layer = 17;
			BoxCollider ice = f.gameObject.AddComponent<BoxCollider>();
			ice.isTrigger = true;
			ice.size = new Vector3(10, 1, 10);
		});
		CuteRioter rioter = Rioter(new Vector3(20, 0, 0));
		EngineHost.Step(3);
		rioter.transform.position = Vector3.zero;
		EngineHost.Step(60);
		Assert.True(rioter.frozen);

		rioter.transform.position = new Vector3(20, 0, 0);
		EngineHost.Step(60);
		Assert.False(rioter.frozen);
		Assert.Null(rioter.GetComponent<Frozen>());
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
			s.chanceToMakeSleep = 0;
		});
		CuteRioter rioter = Rioter(new Vector3(20, 0, 0));
		Rioter(new Vector3(20, 0, 5));
		EngineHost.Step(3);
		Assert.Contains(rioter, PlayerController.riotersActive);
		rioter.transform.position = Vector3.zero;
		EngineHost.Step(3);
		Assert.True(rioter.sleepMode.isSleeping);
		Assert.DoesNotContain(rioter, PlayerController.riotersActive);
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- J21 ---------------------------------------------------------------------------------------------

	[Fact]
	public void EscortingTheCartToItsLastPointTakesTheAntennaDownAndCompletesTheObjective()
	{
		OpenLevel();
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
			p.path = new[] { At(Add<ProtectPathPoint>("Point"), 5, 0), At(Add<ProtectPathPoint>("Point"), 10, 0) };
			p.RadioToHack = antenna;
		});
		Add<Objectif>("OtherObjective");
		CuteRioter rioter = Rioter(new Vector3(-5, 0, 0));
		Rioter(new Vector3(-5, 0, 5));
		EngineHost.Step();
		AnarCam.instance.InitTasks();
		EngineHost.Step(3);
		Assert.False(cart.hasStarted);

		rioter.transform.position = cart.transform.position;
		Assert.True(RunUntil(() => cart.GetComponent<Objectif>().completed, 600));
		Assert.True(antenna.collapsed);
		Assert.True(antenna.GetComponent<Objectif>().completed);
		Assert.DoesNotContain(rioter, PlayerController.riotersActive);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DowningTheCopsBoundToAFlagTakesItAndCompletesTheObjective()
	{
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

		far.DamagesReceived(far.lifeMax, rioter.gameObject);
		EngineHost.Step(90);
		Assert.False(flag.taken);
		near.DamagesReceived(near.lifeMax, rioter.gameObject);
		Assert.True(RunUntil(() => flag.GetComponent<Objectif>().completed, 60));
		Assert.True(flag.taken);
		Assert.Empty(EngineHost.Exceptions);
	}
}
