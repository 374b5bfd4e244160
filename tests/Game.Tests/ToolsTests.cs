// Developer tools, editor tools in edit mode.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ToolsTests : GameTest
{
	/// <summary>
	/// Holds the key down for exactly one engine step and then releases it without stepping, so the
	/// release is only seen by whatever step the caller runs next.
	/// </summary>
	static void Press(KeyCode key) { EngineHost.SetKey(key, true); EngineHost.Step(); EngineHost.SetKey(key, false); }

	/// <summary>
	/// Attaches the component to an object the caller already has and returns it, so a field can be
	/// set in the same expression.
	/// </summary>
	static T On<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	/// <summary>
	/// The parent is set before the position, and position is world space, so the given point stays
	/// the child's world position whatever the parent's transform is.
	/// </summary>
	static GameObject Child(GameObject parent, string name, Vector3 position)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		go.transform.position = position;
		return go;
	}

	[Fact]
	public void DeveloperKeysFlyTheCameraLiftTheWorldAndLaunchALevel()
	{
		// The shortcuts pressed below need keyboardFrozen to be false; the finally block sets it
		// back to true, so a failing assertion does not leave live shortcuts for later tests.
		ManagerGame.keyboardFrozen = false; // a developer build: its shortcuts are not frozen
		try
		{
			// This is a separate main camera with its own listener; after F4 the asserts expect it
			// to be inactive while the flycam's camera is enabled.
			GameObject main = new GameObject("Main Camera");
			On<AudioListener>(main);
			var fly = Add<ExtendedFlycam>();
			// The flycam's camera and listener start disabled, so the assert after F4 shows that
			// the key turned them on.
			On<Camera>(fly.gameObject).enabled = false;
			On<AudioListener>(fly.gameObject).enabled = false;

			var world = Add<WorldTakeOffTest>();
			// A single linear curve from (0,0) to (1,1) is shared by the take-off and both landing
			// animations, so their progress follows time in a straight line.
			world.animTakeOff = world.animLandXZ = world.animLandY = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
			world.anchorParis = new GameObject("Paris");
			world.anchorParis.transform.position = new Vector3(5, 2, 5);

			var launcher = Add<DevLevelLauncher>();
			launcher.Levels.Add(new DevLevel { LevelName = "Tokyo", SceneID = 2 });
			// This entry has no LevelName, and its icon text is expected to read "Empty(id: 6)".
			launcher.Levels.Add(new DevLevel { SceneID = 6 });
			EngineHost.Step();

			Press(KeyCode.F4);
			Assert.True(fly.GetComponent<Camera>().enabled);
			Assert.False(main.activeSelf);
			// With the Vertical axis at 1 and Q held for 30 steps, the asserts expect the flycam
			// at z 5 and y 2, to two decimals.
			EngineHost.SetAxis("Vertical", 1);
			EngineHost.SetKey(KeyCode.Q, true);
			EngineHost.Step(30);
			EngineHost.SetAxis("Vertical", 0);
			EngineHost.SetKey(KeyCode.Q, false);
			Assert.Equal(5f, fly.transform.position.z, 2);
			Assert.Equal(2f, fly.transform.position.y, 2);
			// F2 is expected to put the flycam back at the origin.
			Press(KeyCode.F2);
			Assert.Equal(Vector3.zero, fly.transform.position);

			// The first Space is expected to lower the world to y -80 within ten steps, and the
			// second to bring it back to the Paris anchor at (5, 2, 5).
			Press(KeyCode.Space);
			EngineHost.Step(10);
			Assert.Equal(-80f, world.transform.position.y, 2);
			Press(KeyCode.Space);
			EngineHost.Step(10);
			Assert.Equal(new Vector3(5, 2, 5), world.transform.position);

			Assert.Equal("Empty(id: 6)", launcher.Icons[1].GetComponent<TextMesh>().text);
			EngineHost.SetAxis("Vertical Left Joystick", -1);
			// With the left stick held at -1, RunUntil waits up to 3 for the selection to reach
			// index 1, the entry with SceneID 6.
			Assert.True(RunUntil(() => launcher.Selected == 1, 3));
			EngineHost.SetAxis("Vertical Left Joystick", 0);
			// Attack on that entry is expected to load the level named "7" within one step.
			EngineHost.SetButton("Attack", true);
			EngineHost.Step();
			Assert.Equal("7", Application.loadedLevelName);
			Assert.Empty(EngineHost.Exceptions);
		}
		finally { ManagerGame.keyboardFrozen = true; }
	}

	[Fact]
	public void SelfRunningToolsTimeCountAndFollowThenHStripsEveryScript()
	{
		// The objects are found by name later, for example "FPS", so these names must match the
		// lookups.
		foreach (string n in new[] { "TextVersion", "Watermark", "FPS" }) On<Text>(new GameObject(n));
		Add<VersionGame>();
		var hud = Add<HUDFPS>("HudFPS");
		Add<FrameCounter>(); Add<ShowFPS>(); Add<ScreenshotsMaker>();
		// A velocity of (3, 4, 0) has a magnitude of 5, which is the number the console check
		// below expects after "Rigidbody velocity".
		var body = On<Rigidbody>(Add<VelocityRigidbody>().gameObject);
		body.velocity = new Vector3(3, 4, 0);

		// The first checkpoint starts running and has a trigger collider, and its next checkpoint
		// is the one at x 50; the runner starts at x 20 and is only moved onto the first
		// checkpoint after the first 40 steps.
		var first = Add<CheckPointSpeed>("Start");
		var second = Add<CheckPointSpeed>("Finish");
		On<BoxCollider>(first.gameObject).isTrigger = true;
		first.textMesh = On<TextMesh>(first.gameObject);
		second.textMesh = On<TextMesh>(second.gameObject);
		second.gameObject.transform.position = Vector3.right * 50;
		first.running = true;
		first.nextCheckPoint = second;
		// The runner gets a child named "Graph" with a skinned mesh, a collider, a kinematic body
		// and bypassStates set.
		GameObject runner = new GameObject("Rioter");
		new GameObject("Graph").transform.SetParent(runner.transform);
		On<SkinnedMeshRenderer>(runner.transform.GetChild(0).gameObject);
		On<BoxCollider>(runner);
		On<Rigidbody>(runner).isKinematic = true;
		On<CuteCharacters>(runner).bypassStates = true;
		runner.transform.position = Vector3.right * 20;

		// The crowd's mean point is at the origin and the avoider starts at z 10 with a 4 to 8
		// band; the asserts expect it to settle at z 6.
		PlayerController.meanPointRioters = Vector3.zero;
		var avoider = Add<CrowdAvoiderTest>();
		avoider.Agent = On<NavMeshAgent>(avoider.gameObject);
		avoider.transform.position = new Vector3(0, 0, 10);
		avoider.MinDis = 4; avoider.MaxDis = 8;

		// Console output goes to a StringWriter only for these 40 steps, and the finally block
		// restores the real console even if a step throws.
		var log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try { EngineHost.Step(40); } finally { Console.SetOut(console); }
		Assert.Contains("Rigidbody velocity5", log.ToString());
		// 60.00 FPS fits the checkpoint assert below: 30 steps at 60 steps a second give the
		// expected 0.5.
		Assert.Equal("60.00 FPS", GameObject.Find("FPS").GetComponent<Text>().text);
		Assert.Equal(FrameCounter.fontSize, GUI.skin.GetStyle("Label").fontSize);

		runner.transform.position = Vector3.zero;
		EngineHost.Step(30);
		Assert.False(first.running);
		Assert.True(second.running);
		Assert.Equal(0.5f, float.Parse(second.textMesh.text), 2);
		Assert.Equal(new Vector3(0, 0, 6), avoider.PointGoTo);
		Assert.Equal(6f, avoider.transform.position.z, 3);

		// The next scene's HUD gives way to the one kept.
		Add<HUDFPS>("HudFPS");
		// After two steps, only the HUDFPS created first is expected to remain.
		EngineHost.Step(2);
		Assert.Same(hud, Assert.Single(Object.FindObjectsOfType<HUDFPS>()));
		// Three steps with timeScale at 0 give zero-length frames; the asserts after the 40 steps
		// at normal speed check that neither the HUD text nor moyFPS became NaN.
		Time.timeScale = 0; // a pause
		EngineHost.Step(3);
		Time.timeScale = 1;
		EngineHost.Step(40);
		Assert.DoesNotContain("NaN", GameObject.Find("FPS").GetComponent<Text>().text);
		Assert.False(float.IsNaN(HUDFPS.moyFPS));

		GameObject cam = new GameObject("Main Camera");
		cam.SetActive(false);
		AnarCam.instance = On<AnarCam>(cam); // the level's camera, asleep: its set-up is another job's
		Add<DeactivateAllScripts>();
		// hud being still alive, checked with Unity's bool conversion, shows that the press did
		// nothing while shortcuts were frozen.
		Press(KeyCode.H); // frozen shortcuts do nothing
		EngineHost.Step();
		Assert.True(hud);
		// The press runs its step while shortcuts are live; afterwards the only MonoBehaviour
		// expected to remain is DeactivateAllScripts.
		ManagerGame.keyboardFrozen = false;
		try { Press(KeyCode.H); } finally { ManagerGame.keyboardFrozen = true; }
		EngineHost.Step();
		Assert.Empty(EngineHost.Exceptions);
		Assert.IsType<DeactivateAllScripts>(Assert.Single(Object.FindObjectsOfType<MonoBehaviour>()));
	}

	[Fact]
	public void AnarCamEditorCleansTheLevelInEditMode()
	{
		// IsPlaying false makes the steps run as edit mode, which is where these editor tools act.
		EngineHost.IsPlaying = false;
		var tool = Add<AnarCam_Editor>("Main Camera");
		On<AnarCam>(tool.gameObject);
		// Each name is expected to yield a different tag: "RouteDroite_2" gives Road,
		// "RouteVirage_Sable" gives Untagged, and "borderMiami_3" gives BackgroundBuilding.
		GameObject road = new GameObject("RouteDroite_2"), sand = new GameObject("RouteVirage_Sable"), ground = new GameObject("sol_herbe");
		GameObject border = new GameObject("borderMiami_3") { isStatic = true }, back = new GameObject("Back") { tag = "BackgroundBuilding" };
		On<Animator>(ground); On<Animator>(back); On<ShowBackgroundBuilding>(back);
		On<AudioSource>(new GameObject("AnarTech"));
		// receiveShadows starts true, so the assert shows the clean-up turned it off for a window
		// light under a Building.
		MeshRenderer light = On<MeshRenderer>(Child(On<Building>(new GameObject("Building")).gameObject, "win_light", Vector3.zero));
		light.receiveShadows = true;

		// CleanAll works as a one-shot trigger and is expected to be false again after the step.
		tool.CleanAll = true;
		EngineHost.Step();
		Assert.False(tool.CleanAll);
		Assert.Equal(new[] { "Road", "Untagged", "BackgroundBuilding" }, new[] { road.tag, sand.tag, border.tag });
		// Ground, border and back are all expected to end on layer 16, and the border to lose
		// isStatic.
		Assert.Equal(new[] { 16, 16, 16 }, new[] { ground.layer, border.layer, back.layer });
		Assert.False(border.isStatic);
		Assert.Null(ground.GetComponent<Animator>());
		Assert.Null(back.GetComponent<Animator>());
		Assert.Null(back.GetComponent<ShowBackgroundBuilding>());
		Assert.Null(GameObject.Find("AnarTech").GetComponent<AudioSource>());
		Assert.False(light.receiveShadows);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PlacementEditorsSnapScaleAndClampTheirObjectsInEditMode()
	{
		EngineHost.IsPlaying = false;
		// The vision cone's renderer starts disabled and is expected to be enabled after the
		// steps.
		var drone = Add<CopterEditor>("Drone");
		drone.VisionCone = Child(drone.gameObject, "Cone", Vector3.zero).transform;
		MeshRenderer cone = On<MeshRenderer>(drone.VisionCone.gameObject);
		cone.enabled = false;
		On<BoxCollider>(new GameObject("Ground") { tag = "Terrain" });

		// The antenna's Radius of 5 is expected to be copied into its sphere collider.
		var antenna = Add<ElectricAntennaEditor>("Antenna");
		On<ElectricAntenna>(antenna.gameObject).Radius = 5;
		SphereCollider range = On<SphereCollider>(antenna.gameObject);

		// With a Radius of 2, the first child is expected to be scaled to 2, Area to (4.6, 4.6,
		// 1), and Ring to go from 3 back to 1.
		var mine = Add<MineEditor>("Mine");
		On<Mine>(mine.gameObject).Radius = 2;
		Child(mine.gameObject, "DisabledMine", Vector3.zero);
		GameObject area = Child(mine.gameObject, "Area", Vector3.zero), ring = Child(area, "Ring", Vector3.zero);
		ring.transform.localScale = Vector3.one * 3;

		// The waypoint at (3, 2, 1) is expected to drop to (3, 0, 1), keeping x and z.
		var patrol = Add<PatrolModeEditor>("Cop");
		On<PatrolMode>(patrol.gameObject).patrolGameObjectsPositions = new[] { new GameObject("Waypoint") };
		patrol.GetComponent<PatrolMode>().patrolGameObjectsPositions[0].transform.position = new Vector3(3, 2, 1);

		// With SceneBackPoint at z 10, the slide is expected to stay at z 40 while Near moves from
		// 15 to 10 and Far from -30 to -10.
		var slides = Add<CuteSceneEditor>("Slides");
		slides.SceneBackPoint = new Vector3(0, 0, 10);
		GameObject slide = Child(new GameObject("CutesceneContainer"), "Slide1", new Vector3(0, 0, 40));
		GameObject near = Child(slide, "Near", new Vector3(0, 0, 15)), far = Child(slide, "Far", new Vector3(0, 0, -30));

		// The cable starts 0.2 from the pylon and is expected to move onto the pylon's "Top" child
		// at (20, 3, 0).
		var cable = Add<CableEditor>("Cable");
		On<BuildingCable>(cable.gameObject);
		GameObject pylon = new GameObject("Pylon");
		On<BoxCollider>(pylon);
		On<Props>(pylon).electricPylone = true;
		pylon.transform.position = new Vector3(20, 0, 0);
		Child(pylon, "Top", new Vector3(20, 3, 0));
		cable.transform.position = new Vector3(20.2f, 0, 0);

		// The single intermediate point starts at zero and is expected to become (5, 0, 2), half
		// of the door's position (10, 0, 4).
		var copSwitch = Add<CopSwitch_Editor>("Switch");
		var device = On<Device>(new GameObject("Door"));
		device.transform.position = new Vector3(10, 0, 4);
		On<CopSwitch>(copSwitch.gameObject).Devices = new[] { new SwitchDeviceLink { LinkedDevice = device, IntermediatePoint = new Vector3[1] } };

		Add<TextMeshResizer>().gameObject.AddComponent<TextMesh>();
		Add<ShinkansenEngineEditor>(); Add<TeslaCoilEditor>();
		On<SpiderBoss>(Add<SpiderBossEditor>().gameObject);
		EngineHost.Step(2);

		Assert.True(cone.enabled);
		Assert.Equal(5f, range.radius);
		Assert.Equal(Vector3.one * 2, mine.transform.GetChild(0).localScale);
		Assert.Equal(new Vector3(4.6f, 4.6f, 1), area.transform.localScale);
		Assert.Equal(Vector3.one, ring.transform.localScale);
		Assert.Equal(new Vector3(3, 0, 1), patrol.GetComponent<PatrolMode>().patrolGameObjectsPositions[0].transform.position);
		Assert.Equal(new[] { 40f, 10f, -10f }, new[] { slide.transform.position.z, near.transform.position.z, far.transform.position.z });
		Assert.Equal(new Vector3(20, 3, 0), cable.transform.position);
		Assert.Equal(new Vector3(5, 0, 2), copSwitch.GetComponent<CopSwitch>().Devices[0].IntermediatePoint[0]);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void DataEditorsFillTextsFontsLinksAndBuildingPosesInEditMode()
	{
		EngineHost.IsPlaying = false;
		// RioterMin 12 is expected to appear as "12" in both gauge texts.
		var door = On<CrashDoor>(Add<CrashDoor_Editor>("CrashDoor").gameObject);
		door.RioterMin = 12;
		door.Texts = new[] { On<TextMesh>(new GameObject("Gauge1")), On<TextMesh>(new GameObject("Gauge2")) };

		var district = Add<DistrictEditor>("Tokyo");
		GameObject level = Child(district.gameObject, "Level1", Vector3.zero);
		// SceneName is expected to be filled from the name of the link's SceneObject.
		On<LevelSelector>(level).links = new System.Collections.Generic.List<LevelMapLink> { new LevelMapLink { SceneObject = new GameObject("LevelTokyo01") } };

		Font oldFont = EngineHost.CreateAsset<Font>("Waku"), newFont = EngineHost.CreateAsset<Font>("NewWaku");
		var menu = Add<MainMenu_Editor>("Menu");
		menu.FontWaku = oldFont; menu.FontNewWaku = newFont; menu.MatNewWaku = EngineHost.CreateAsset<Material>("NewWaku");
		// FixWaku is expected to switch texts from the old font to the new one, along with the new
		// material, and to move the menu to its first camera point (1, 2, 3).
		menu.FixWaku = true;
		On<MainMenu>(menu.gameObject).CamPoints = new[] { new GameObject("TitlePoint").transform };
		menu.GetComponent<MainMenu>().CamPoints[0].position = new Vector3(1, 2, 3);
		TextMesh title = On<TextMesh>(new GameObject("Title"));
		title.font = oldFont; title.fontSize = 40;

		// Both texts end up using the new font, and both sizes, 40 and 25, are expected to be set
		// to 0.
		var fonts = Add<SetFontSizeNull>();
		fonts.fonts = new[] { newFont };
		fonts.FixFontSize = true;
		TextMesh label = On<TextMesh>(new GameObject("Label"));
		label.font = newFont; label.fontSize = 25;

		var crasher = Add<BuildingCrasher>("Crasher");
		crasher.FindBuildings = true;
		// Both buildings are collapsed, but only the one at x 5 is expected in crash; the one at x
		// 50 is left out.
		Building near = On<Building>(new GameObject("Near")), far = On<Building>(new GameObject("Far"));
		near.transform.position = Vector3.right * 5;
		far.transform.position = Vector3.right * 50;
		near.collapsed = far.collapsed = true;
		GameObject floor = Child(near.gameObject, "Floor", new Vector3(5, 1, 0));
		On<Rigidbody>(floor);
		EngineHost.Step();

		Assert.Equal(new[] { "12", "12" }, door.Texts.Select(t => t.text));
		Assert.Equal("LevelTokyo01", level.GetComponent<LevelSelector>().links[0].SceneName);
		Assert.Equal(new Vector3(1, 2, 3), menu.transform.position);
		Assert.Same(newFont, title.font);
		Assert.Same(menu.MatNewWaku, title.GetComponent<Renderer>().sharedMaterial);
		Assert.Equal(new[] { 0, 0 }, new[] { title.fontSize, label.fontSize });
		Assert.Equal(new[] { near }, crasher.crash);

		// The floor is moved away from (5, 1, 0), its position at the first step, and is expected
		// back there, with neither building still collapsed.
		floor.transform.position = Vector3.down * 4;
		crasher.PutOnOriginalPlace = crasher.Fix = true;
		EngineHost.Step();
		Assert.Equal(new Vector3(5, 1, 0), floor.transform.position);
		Assert.False(near.collapsed || far.collapsed);
		Assert.Empty(EngineHost.Exceptions);
	}
}
