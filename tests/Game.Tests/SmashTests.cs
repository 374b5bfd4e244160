// Smash buildings, doors, barriers; landmarks and set pieces; props; weapons.
using System;
using UnityEngine;
using Xunit;

// The pieces are built under the level's root with Level (CrowdTests.cs) and wake with it in Level.Play.
public class SmashTests : GameTest
{
	static Transform Root { get { return Level.Root.transform; } }

	/// <summary>
	/// The search includes inactive objects, because the level is built but does not wake until
	/// Level.Play.
	/// </summary>
	static BoulonTech Perks { get { return Level.Root.GetComponentsInChildren<BoulonTech>(true)[0]; } }

	// The object at path under parent, placed at the given position, with its T.
	static T At<T>(Transform parent, string path, Vector3 position) where T : Component
	{
		// Level.At resolves the path under the parent, and the position is then set in world
		// space.
		T c = Level.At<T>(parent, path);
		c.transform.position = position;
		return c;
	}

	static T At<T>(Component parent, string path) where T : Component { return Level.At<T>(parent.transform, path); }

	// Opens the level with no crowd, the explosions' damage curve, the minimap's building icon on the camera;
	// characters have kinematic bodies (a dead cop's turns dynamic) and capsules standing on their pivot, as
	// the prefabs hold them.
	internal static void Open()
	{
		Level.Open(0);
		// ManagerGame is still inactive, so it is found with includeInactive. The curve rises from
		// 0 to 1 over 0 to 1.
		Level.Root.GetComponentsInChildren<ManagerGame>(true)[0].explosionFactor = AnimationCurve.EaseInOut(0, 0, 1, 1);
		// These edits change the prefabs themselves, so every rioter and cop spawned later gets
		// them. That is why Open must run before Level.Rioter and Level.Cop.
		foreach (GameObject prefab in new[] { Level.RioterPrefab, Level.CopPrefab })
		{
			prefab.GetComponent<CapsuleCollider>().center = Vector3.up;
			prefab.GetComponent<Rigidbody>().isKinematic = true;
		}
		// The icon is made outside the level with a Sprite child and assigned to the
		// still-inactive camera's building-icon field.
		Transform icon = Level.At<MeshRenderer>(null, "MinimapBuilding", true).transform;
		Level.At<SpriteRenderer>(icon, "Sprite", true);
		Level.Root.GetComponentsInChildren<AnarCam>(true)[0].MinimapIcon_Building = icon;
	}

	static void Hold(string button, int frames)
	{
		// The release only counts from the next step on, so the button reads down for exactly that
		// many steps.
		EngineHost.SetButton(button, true);
		EngineHost.Step(frames);
		EngineHost.SetButton(button, false);
	}

	internal static bool Mash(Func<bool> done)
	{
		bool press = false;
		// press flips before each call, so the first frame presses and the next releases. That
		// gives one full press every two frames, for at most 300 frames, stopping once done
		// returns true.
		return RunUntil(() => { EngineHost.SetButton("Attack Building", press = !press); return done(); }, 300);
	}

	// A loose prop: a body that physics moves and the Props script (with T if it is a weapon or a special prop).
	static T Prop<T>(Vector3 position) where T : Component
	{
		// When T is Props itself, the existing component is returned instead of a second one being
		// added.
		Props p = At<Props>(Root, "Prop", position);
		p.name = typeof(T).Name;
		// The prop is tagged Props, with a collider and a non-kinematic body, and the object
		// carries T's type name.
		p.tag = "Props";
		p.gameObject.AddComponent<BoxCollider>();
		p.gameObject.AddComponent<Rigidbody>();
		return p.GetComponent<T>() ?? p.gameObject.AddComponent<T>();
	}

	// --- smash buildings, doors, barriers ----------------------------------------------------------------

	// A building of three kinematic levels with its mash trigger on the -z face, facing into it.
	static Building Building(Vector3 position)
	{
		Building b = At<Building>(Root, "Building", position);
		b.name = "Building" + position.x;
		b.tag = "Building";
		// The box is 6 × 12 × 6, so the -z face lies 3 units in front of the pivot.
		b.gameObject.AddComponent<BoxCollider>().size = new Vector3(6, 12, 6);
		for (int i = 0; i < 3; i++)
		{
			BuildingLevel level = At<BuildingLevel>(b, "Level" + i);
			level.tag = "BuildingLevel";
			// Levels 4 units high, centred at y 2, 6 and 10, stack from 0 to 12 and fill the box.
			level.transform.localPosition = new Vector3(0, 2 + 4 * i, 0);
			level.gameObject.AddComponent<MeshRenderer>();
			level.gameObject.AddComponent<BoxCollider>().size = new Vector3(6, 4, 6);
			level.gameObject.AddComponent<Rigidbody>();
		}
		BuildingTrigger trigger = At<BuildingTrigger>(b, "Trigger");
		trigger.gameObject.AddComponent<MeshRenderer>();
		// The trigger sits half a unit out from the -z face at -3, one unit up, and facing +z
		// points it into the building.
		trigger.transform.localPosition = new Vector3(0, 1, -3.5f);
		trigger.TypeOfTrigger = TriggerType.Building;
		return b;
	}

	[Fact]
	public void CrowdMashingAtABuildingCollapsesIt()
	{
		Open();
		// With the building at z 10, its -z face is at z 7 and its trigger at 6.5, a short way
		// ahead of the rioter at z 5.
		Building building = Building(new Vector3(0, 0, 10));
		Level.Rioter(new Vector3(0, 0, 5));
		// A face that another building hides gets no trigger.
		Building hidden = Building(new Vector3(12, 0, 10));
		// The wall at z 5.5 stands in front of the second building's trigger at z 6.5. It is
		// tagged as background, and the test expects that to remove the trigger.
		At<BoxCollider>(Root, "Wall", new Vector3(12, 1, 5.5f)).tag = "BackgroundBuilding";
		// A landmark trigger on a statue that is no landmark is never shown, even closer to the crowd.
		BuildingTrigger phantom = At<BuildingTrigger>(At<Transform>(Root, "Statue", new Vector3(0, 0, 5.5f)), "Trigger");
		phantom.gameObject.AddComponent<MeshRenderer>();
		phantom.TypeOfTrigger = TriggerType.LandMark;
		// The take-down skill is unlocked for the test, and gaugeActive is then expected as soon
		// as the level plays.
		Perks.skill_TakeDownBuilding.ForceUnlockTest = true;
		Level.Play();
		Assert.Null(hidden.GetComponentInChildren<BuildingTrigger>());
		Assert.True(PlayerController.instance.gaugeActive);

		// Mashing ends with the gauge back at 0, every level body dynamic, and the fall along +z,
		// away from the rioter at z 5.
		Assert.True(Mash(() => building.collapsed));
		Assert.Equal(0, PlayerController.instance.mashLevel);
		Assert.All(building.rigidLevels, r => Assert.False(r.isKinematic));
		Assert.Equal(Vector3.forward, building.collapseDirection);
		Assert.NotNull(building.partSmokeColumn);
		// The 60 frames let the collapse run, so any exception it throws is caught by the check
		// below.
		EngineHost.Step(60);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A crash door across z = position.z, with its three parts and a mash trigger on each face.
	static CrashDoor Door(Vector3 position)
	{
		CrashDoor d = At<CrashDoor>(Root, "Door", position);
		d.tag = "AutoAimable";
		// The door is an 8 × 4 × 1 slab, so its faces lie half a unit to either side of its z.
		d.gameObject.AddComponent<BoxCollider>().size = new Vector3(8, 4, 1);
		d.gameObject.AddComponent<DoorOpenCheck>();
		At<ParticleSystem>(d, "Electricity");
		d.NewCrashDoors = true;
		// The door has two health points, and the explosion test expects one blast to leave one of
		// them.
		d.MinHealth = d.MaxHealth = 2;
		d.Parts = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			d.Parts[i] = At<DestructibleStructPart>(d, "Part" + i).transform;
			d.Parts[i].gameObject.AddComponent<MeshRenderer>();
			d.Parts[i].gameObject.AddComponent<BoxCollider>();
		}
		d.Triggers = new Transform[2];
		for (int i = 0; i < 2; i++)
		{
			BuildingTrigger t = At<BuildingTrigger>(d, "Trigger" + i);
			t.gameObject.AddComponent<MeshRenderer>();
			t.TypeOfTrigger = TriggerType.Door;
			// Trigger 0 sits on the -z side facing +z, and trigger 1 sits on the +z side turned
			// 180°, so each faces into the door from its own side.
			t.transform.localPosition = new Vector3(0, 1, i == 0 ? -1 : 1);
			t.transform.localRotation = Quaternion.Euler(0, 180 * i, 0);
			d.Triggers[i] = t.transform;
		}
		return d;
	}

	[Fact]
	public void CrowdMashingAtADoorBreaksItOpen()
	{
		Open();
		// With the door at z 8, trigger 0 is at z 7, on the side facing the rioter at z 5.
		CrashDoor door = Door(new Vector3(0, 0, 8));
		Level.Rioter(new Vector3(0, 0, 5));
		Perks.skill_TakeDownBuilding.ForceUnlockTest = true;
		Level.Play();
		Assert.True(PlayerController.instance.gaugeActive);

		Assert.True(Mash(() => door.collapsed));
		Assert.True(door.GetComponent<DoorOpenCheck>().Open);
		Assert.False(door.GetComponent<Collider>().enabled);
		// Assert.Null passes through Unity's destroyed-object equality, so each part has been
		// destroyed.
		Assert.All(door.Parts, p => Assert.Null(p));
		EngineHost.Step(60);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void ExplosionsWearBuildingsDoorsAndObstaclesDown()
	{
		Open();
		Building building = Building(new Vector3(0, 0, 10));
		// The blast at (0, 0, 6) lies between the crash door at z 3 and the building at z 10, with
		// the door device and the obstacle at x 3 and -3.
		CrashDoor crashDoor = Door(new Vector3(0, 0, 3));
		DoorDevice doorDevice = At<DoorDevice>(Root, "DoorDevice", new Vector3(3, 0, 6));
		doorDevice.tag = "AutoAimable";
		doorDevice.gameObject.AddComponent<BoxCollider>();
		// Lit marks the door device as powered.
		doorDevice.gameObject.AddComponent<Device>().Lit = true;
		doorDevice.gameObject.AddComponent<DoorOpenCheck>();
		BreakableObstacle obstacle = At<BreakableObstacle>(Root, "Obstacle", new Vector3(-3, 0, 6));
		obstacle.tag = "AutoAimable";
		obstacle.gameObject.AddComponent<BoxCollider>();
		obstacle.gameObject.AddComponent<NavMeshObstacle>();
		At<Transform>(obstacle, "Graph");
		Level.Play();
		Assert.False(doorDevice.GetComponent<DoorOpenCheck>().Open);

		// The first blast shakes the building and wears the doors; a strong one takes two door points.
		ManagerGame.instance.Explosion(new Vector3(0, 0, 6), 60);
		// One blast leaves the building at 1 life point, the crash door at 1 of its 2, and the
		// door device at 0. The obstacle is broken, with its Graph child hidden.
		Assert.Equal(1, building.LifePoints);
		Assert.Equal(1, crashDoor.Health);
		Assert.Equal(0, doorDevice.Health);
		Assert.True(obstacle.broken);
		Assert.False(obstacle.transform.GetChild(0).gameObject.activeSelf);

		// The second brings the building down, away from the blast, and the door.
		EngineHost.Step(2);
		ManagerGame.instance.Explosion(new Vector3(0, 0, 6), 60);
		Assert.True(building.collapsed);
		// The building, at z 10, falls along +z, away from the blast at z 6.
		Assert.Equal(Vector3.forward, building.collapseDirection);
		Assert.True(crashDoor.collapsed);
		// The door device does not open at once after the blast, so the test waits up to 60 frames
		// for it.
		Assert.True(RunUntil(() => doorDevice.GetComponent<DoorOpenCheck>().Open, 60));
		Assert.False(doorDevice.GetComponent<Collider>().enabled);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CollapseBreaksTheBuildingsCablesAndTheCrowdKnocksABarrierOver()
	{
		Open();
		Level.Rioter(Vector3.zero);
		// The barrier is 3 × 1 × 0.3 with a dynamic body, straight ahead of the rioter.
		Barriere barrier = At<Barriere>(Root, "Barrier", new Vector3(0, 0, 3));
		barrier.gameObject.AddComponent<BoxCollider>().size = new Vector3(3, 1, 0.3f);
		barrier.gameObject.AddComponent<Rigidbody>();
		// A cable from the building's middle level to a pylon.
		Building building = Building(new Vector3(20, 0, 10));
		var ends = new BuildingCable[2];
		for (int i = 0; i < 2; i++)
		{
			// End 0 is 0.2 out from the building's -x face at x 17, at y 6, the middle level's
			// height. End 1 sits at the pylon's position.
			ends[i] = At<BuildingCable>(Root, "Cable" + i, i == 0 ? new Vector3(17.2f, 6, 10) : new Vector3(10, 3, 10));
			ends[i].gameObject.AddComponent<MeshRenderer>();
			At<ParticleSystem>(ends[i], "Sparks");
		}
		ends[0].linkcable = ends[1];
		ends[1].linkcable = ends[0];
		Props pylon = Prop<Props>(new Vector3(10, 3, 10));
		pylon.electricPylone = true;
		pylon.GetComponent<Rigidbody>().isKinematic = true;
		At<Transform>(pylon, "Attach");
		Level.Play();
		// Waking attaches end 0 to the middle level it touches and end 1 to the pylon at the same
		// spot.
		Assert.Contains(ends[0], building.rigidLevels[1].GetComponent<BuildingLevel>().cables);
		Assert.Same(ends[1], pylon.cable1);

		EngineHost.SetAxis("Vertical", 1);
		// Walking forward knocks the barrier over: its collider goes off and its body is removed.
		Assert.True(RunUntil(() => !barrier.GetComponent<Collider>().enabled, 120));
		EngineHost.SetAxis("Vertical", 0);
		Assert.Null(barrier.GetComponent<Rigidbody>());

		// Both cable ends are expected destroyed within 60 frames of the collapse.
		building.Collapse(false, true);
		EngineHost.Step(60);
		Assert.True(ends[0] == null && ends[1] == null);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SelfCollapsingBuildingLetsAllItsLevelsFallPastABodyThatIsNoLevel()
	{
		Open();
		Level.Rioter(Vector3.zero);
		Building building = Building(new Vector3(0, 0, 20));
		building.collapseSelf = true;
		// The antenna has a body but no BuildingLevel, and every level is still expected to take
		// collapseSelf.
		At<Rigidbody>(building, "Antenna").gameObject.AddComponent<BoxCollider>();
		Level.Play();
		building.Collapse(false, true);
		EngineHost.Step(200);
		Assert.All(building.GetComponentsInChildren<BuildingLevel>(), l => Assert.True(l.collapseSelf));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SurfaceFinderGivesTheWallOfTheFaceANormalPointsTo()
	{
		Open();
		Building building = Building(new Vector3(10, 0, 0));
		building.transform.rotation = Quaternion.Euler(-90, 0, 0); // as the building meshes are imported
		building.RDC_MeshKey = "Tower";
		BuildingSurfaceFinder finder = At<BuildingSurfaceFinder>(Root, "Finder");
		// Only the Tower key has a shape, so the Shed building below gets no wall area. The shape
		// has size only along its right axis.
		finder.Shapes = new[] { new BuildingShape { MeshKey = "Tower", RightSize = new Vector3(3, 0, 0) } };
		Level.Play();
		Vector3 bottomLeft, upRight, side = building.transform.right;
		// The face the building's own up points to gives a wall from y 2 up to three times
		// LevelHeight. The side face, along its right, gives none.
		Assert.True(finder.GetWallArea(building, Vector3.zero, building.transform.up, out bottomLeft, out upRight));
		Assert.Equal(2, bottomLeft.y, 3);
		Assert.Equal(3 * finder.LevelHeight, upRight.y, 3);
		Assert.False(finder.GetWallArea(building, Vector3.zero, side, out bottomLeft, out upRight)); // a face with no width
		building.RDC_MeshKey = "Shed";
		Assert.False(finder.GetWallArea(building, Vector3.zero, building.transform.up, out bottomLeft, out upRight));
	}

	// --- landmarks and set pieces ------------------------------------------------------------------------

	// A landmark of two stacked kinematic pieces.
	static LandMark Landmark(Vector3 position)
	{
		LandMark l = At<LandMark>(Root, "LandMark", position);
		for (int i = 0; i < 2; i++)
		{
			MeshFilter piece = At<MeshFilter>(l, "Piece" + i);
			// The two pieces are centred at y 2 and 6 and stay kinematic until the landmark
			// collapses.
			piece.transform.localPosition = new Vector3(0, 2 + 4 * i, 0);
			piece.gameObject.AddComponent<MeshRenderer>();
			piece.gameObject.AddComponent<BoxCollider>();
			piece.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		}
		return l;
	}

	static BombSlot Slot(Vector3 position)
	{
		BombSlot s = At<BombSlot>(Root, "BombSlot" + position.x, position);
		BoxCollider box = s.gameObject.AddComponent<BoxCollider>();
		box.size = new Vector3(2, 3, 2);
		// The centre is raised by half the height, so the 2 × 3 × 2 box rests on the ground at the
		// slot's position.
		box.center = new Vector3(0, 1.5f, 0);
		s.BombGhost = At<Transform>(s, "BombGhost");
		s.GraphParent = At<Transform>(s, "Graph");
		s.Particles = At<ParticleSystem>(s, "Particles");
		s.InsertCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		return s;
	}

	// A bomb as the dispenser's prefab holds it, with the countdown that runs once it is dropped.
	static Transform BombPrefab()
	{
		GameObject bomb = EngineHost.CreatePrefab("Bomb");
		bomb.tag = "Props";
		foreach (Type t in new[] { typeof(MeshRenderer), typeof(BoxCollider), typeof(Rigidbody) }) bomb.AddComponent(t);
		BombHotPotato hot = bomb.AddComponent<BombHotPotato>();
		hot.myProp = bomb.AddComponent<Props>();
		hot.Mesh = Level.At<TextMesh>(bomb.transform, "Timer", true);
		return bomb.transform;
	}

	// A dispenser of those bombs, 4 units behind the crowd.
	static BombDispenser Dispenser()
	{
		// z -4 puts the dispenser 4 units behind a rioter standing at the origin.
		BombDispenser dispenser = At<BombDispenser>(Root, "BombDispenser", new Vector3(0, 0, -4));
		dispenser.gameObject.AddComponent<Device>();
		dispenser.trappeanim = dispenser.gameObject.AddComponent<Animation>();
		dispenser.Graph = At<Transform>(dispenser, "Graph");
		dispenser.Bombprefab = BombPrefab();
		return dispenser;
	}

	[Fact]
	public void BombFromTheDispenserThrownIntoItsSlotBlowsUpTheLandmark()
	{
		Open();
		CuteRioter rioter = Level.Rioter(Vector3.zero);
		LandMark landmark = Landmark(new Vector3(0, 0, 12));
		// The slot at z 6 stands between the rioter and the landmark at z 12.
		BombSlot slot = Slot(new Vector3(0, 0, 6));
		slot.landmarkDestroy = landmark;
		// The dispenser 4 units behind the crowd drops its bomb at the crowd's feet.
		BombDispenser dispenser = Dispenser();
		Level.Play();
		// The slot is aimable only while a bomb is carried: it is Untagged before, and AutoAimable
		// once the rioter holds one.
		Assert.Equal("Untagged", slot.tag);
		// Once lit, the dispenser drops a bomb, and the rioter picks it up within 120 frames.
		dispenser.GetComponent<Device>().Lit = true;
		Assert.True(RunUntil(() => rioter.carryObject != null, 120));
		Assert.Equal(1, PlayerController.instance.bombsCarried);
		Assert.Equal("AutoAimable", slot.tag);

		EngineHost.SetButton("Attack", true);
		// Attack throws the bomb, and the landmark blows up within 600 frames. Its pieces turn
		// dynamic and the carried count falls to 0.
		Assert.True(RunUntil(() => rioter.carryObject == null, 10));
		EngineHost.SetButton("Attack", false);
		Assert.True(RunUntil(() => landmark.collapsed, 600));
		Assert.All(landmark.GetComponentsInChildren<Rigidbody>(), r => Assert.False(r.isKinematic));
		Assert.Equal(0, PlayerController.instance.bombsCarried);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void BombDispenserDropsABombOnItsOwnShortlyAfterTheLevelStarts()
	{
		Open();
		CuteRioter rioter = Level.Rioter(Vector3.zero);
		Dispenser();
		Level.Play();
		// Nothing lights the dispenser here, yet the test expects a bomb to be picked up within
		// 400 frames of Play.
		Assert.True(RunUntil(() => rioter.carryObject != null, 400));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TowerFallsOnceEveryPillarIsBlown()
	{
		Open();
		LandMark tower = Landmark(new Vector3(0, 0, 12));
		var pillars = new EiffelTowerPillar[2];
		var slots = new BombSlot[2];
		for (int i = 0; i < 2; i++)
		{
			pillars[i] = At<EiffelTowerPillar>(tower, "Pillar" + i);
			pillars[i].gameObject.AddComponent<MeshRenderer>();
			// The slots stand at x -4 and 4, each tied to one pillar of the tower.
			slots[i] = Slot(new Vector3(8 * i - 4, 0, 8));
			slots[i].eiffelTowerPillarDestroy = pillars[i];
		}
		Level.Play();
		// A bomb lands in each slot in turn (what Props does with a bomb that hits a slot).
		slots[0].InsertBomb(((GameObject)UnityEngine.Object.Instantiate(BombPrefab().gameObject)).transform);
		// The slot is destroyed once its bomb goes off, and the pillar's renderer is hidden. One
		// pillar is not enough to bring the tower down.
		Assert.True(RunUntil(() => slots[0] == null, 400));
		Assert.False(pillars[0].GetComponent<Renderer>().enabled);
		Assert.False(tower.collapsed);

		slots[1].InsertBomb(((GameObject)UnityEngine.Object.Instantiate(BombPrefab().gameObject)).transform);
		Assert.True(RunUntil(() => tower.collapsed, 400));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheCrowdWalkingThroughBurstsAPlantAndCrumblesASandCastle()
	{
		Open();
		Level.Rioter(Vector3.zero);
		PlantContactDestroy plant = At<PlantContactDestroy>(Root, "Plant", new Vector3(0, 0, 2));
		plant.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		plant.MyDeathParticles = At<ParticleSystem>(plant, "Leaves");
		SandCastle castle = At<SandCastle>(Root, "SandCastle", new Vector3(0, 0, 5));
		castle.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		castle.CamPointsFinal = new[] { At<CameraIntroPoint>(castle, "Cam").transform };
		At<Transform>(castle, "Cam/End");
		castle.MonkeyAnim = At<Animator>(castle, "Monkey");
		castle.CastleFull = At<MeshRenderer>(castle, "Full").transform;
		castle.CastleTop = At<MeshRenderer>(castle, "Top").transform;
		castle.CastleBottom = At<MeshRenderer>(castle, "Bottom").transform;
		castle.TopTarget = At<Transform>(castle, "TopTarget");
		castle.TopTarget.localPosition = new Vector3(2, -1, 0);
		castle.PartCastleBreak = At<ParticleSystem>(castle, "Break");
		castle.MonkeyTear = At<ParticleSystem>(castle, "Tear");
		castle.SandCastleCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		Level.Play();

		// Holding the stick forward walks the rioter through the plant at z 2 and on toward the
		// castle at z 5. The 30 extra frames keep it walking into the castle.
		EngineHost.SetAxis("Vertical", 1);
		Assert.True(RunUntil(() => plant.transform.localScale.x == 0, 120)); // shrunk; gone once its leaves end
		Assert.False(plant.GetComponent<Collider>().enabled);
		EngineHost.Step(30);
		EngineHost.SetAxis("Vertical", 0);
		// The full castle is hidden, and its top slides onto TopTarget, offset (2, -1, 0) from the
		// castle.
		Assert.True(RunUntil(() => !castle.CastleFull.GetComponent<Renderer>().enabled, 120));
		Assert.True(RunUntil(() => Vector3.Distance(castle.CastleTop.position, castle.TopTarget.position) < 0.001f, 120));
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- props -------------------------------------------------------------------------------------------

	[Fact]
	public void RioterPicksUpAPropAndThrowsItAtACop()
	{
		Open();
		CuteCop cop = Level.Cop(new Vector3(0, 0, 6));
		CuteRioter rioter = Level.Rioter(Vector3.zero);
		// The prop is placed half a unit ahead of the rioter at the origin, close enough to be
		// picked up as the level starts.
		Props prop = Prop<Props>(new Vector3(0, 0.5f, 0.5f));
		Level.Play();
		Assert.Equal(prop.gameObject, rioter.carryObject);
		Assert.True(prop.carried);

		EngineHost.SetButton("Attack", true);
		// The throw hits the cop at z 6 for exactly damagesOnThrow. Afterwards the prop is no
		// longer thrown and can be carried again, and the rioter holds nothing.
		Assert.True(RunUntil(() => cop.life < cop.lifeMax, 120));
		Assert.Equal(cop.lifeMax - prop.damagesOnThrow, cop.life);
		Assert.Null(rioter.carryObject);
		Assert.False(prop.thrown);
		Assert.True(prop.canBeCarried);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TheCrowdBreaksCratesByTouchAndStompsACarOntoACop()
	{
		Open();
		Level.Rioter(Vector3.zero);
		CuteCop cop = Level.Cop(new Vector3(0, 0, 5.5f));
		// The car spans z 2 to 5 on a kinematic body, between the rioter at 0 and the cop at 5.5.
		StompableObject car = At<StompableObject>(Root, "Car", new Vector3(0, 0.5f, 3.5f));
		car.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 1, 3);
		car.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		At<Transform>(car, "PartSmoke");
		PropsDestroySwap crate = At<PropsDestroySwap>(Root, "Crate", new Vector3(0, 0.5f, -1));
		crate.gameObject.AddComponent<BoxCollider>();
		crate.gameObject.AddComponent<Rigidbody>();
		// This is the prefab the crate swaps to when broken. Its piece sits one unit behind its
		// centre, toward -z.
		crate.swapPrefab = EngineHost.CreatePrefab("Pieces");
		Level.At<Rigidbody>(crate.swapPrefab.transform, "Piece", true).transform.localPosition = -Vector3.forward;
		crate.forceImpulse = 3;
		Perks.skill_CanStomp.ForceUnlockTest = true;
		Level.Play();
		// The crate breaks by touch as the level starts. The piece's velocity along -z shows it is
		// pushed away from the crowd.
		Assert.True(crate == null);
		Assert.True(GameObject.Find("Pieces(Clone)").transform.GetChild(0).GetComponent<Rigidbody>().velocity.z < 0); // pushed away

		// The stomp charges while the key is held and goes off on release once full.
		Hold("Cancel", 30);
		// 30 frames of charge are not enough, and the car stays kinematic. 70 frames fill the
		// charge, and on release the car drops onto the cop within 10 frames.
		EngineHost.Step(2);
		Assert.True(car.GetComponent<Rigidbody>().isKinematic);
		Hold("Cancel", 70);
		Assert.True(RunUntil(() => !cop.alive, 10));
		Assert.False(car.GetComponent<Rigidbody>().isKinematic);
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- weapons -----------------------------------------------------------------------------------------

	[Fact]
	public void PickedUpMortarFiresAtTheAimUntilItsAmmoRunsOut()
	{
		Open();
		CuteRioter rioter = Level.Rioter(Vector3.zero);
		CuteCop cop = Level.Cop(new Vector3(0, 0, 10));
		cop.lifeMax = 1000;
		MortarWeapon mortar = Prop<MortarWeapon>(new Vector3(0, 0.5f, 0.5f));
		mortar.Ammo = 2;
		Grenade grenade = Level.At<Grenade>(null, "Grenade", true);
		grenade.gameObject.AddComponent<MeshRenderer>();
		grenade.gameObject.AddComponent<TrailRenderer>();
		grenade.DangerZone = Level.At<MeshRenderer>(grenade.transform, "DangerZone", true).transform;
		grenade.GravityCurve = grenade.HeightCurve = grenade.DangerShow = AnimationCurve.EaseInOut(0, 0, 1, 1);
		mortar.GrenadePrefab = grenade.transform;
		Level.Play();
		Assert.Equal(mortar.gameObject, rioter.carryObject);
		// Picking up the mortar counts one cop device.
		Assert.Equal(1, PlayerController.instance.CopDeviceNumber);

		int life = cop.life;
		for (int shot = 1; shot <= 2; shot++)
		{
			// Loads while the attack is held (the first time past the camera's one-second hold-to-skip), fires on release.
			EngineHost.SetButton("Attack", true);
			// At 60 steps a second, 90 frames is 1.5 s, past the one-second hold, while the second
			// shot needs only 5 frames.
			EngineHost.Step(shot == 1 ? 90 : 5);
			Assert.True(PlayerController.instance.LoadingCopDevice);
			EngineHost.SetButton("Attack", false);
			Assert.True(RunUntil(() => cop.life < life, 60));
			life = cop.life;
		}
		// The two shots spend both rounds. The device count goes to 0, and holding attack loads
		// nothing more.
		Assert.Equal(0, mortar.Ammo);
		Assert.Equal(0, PlayerController.instance.CopDeviceNumber);
		EngineHost.SetButton("Attack", true);
		EngineHost.Step(2);
		Assert.False(PlayerController.instance.LoadingCopDevice);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void WreckingBallSpunByStickCirclesKnocksACopOut()
	{
		Open();
		CuteRioter rioter = Level.Rioter(Vector3.zero);
		CuteCop cop = Level.Cop(new Vector3(4, 0, 0));
		WreckBallProp wreck = Prop<WreckBallProp>(new Vector3(0, 0.5f, 0.5f));
		wreck.gameObject.AddComponent<LineRenderer>();
		WreckingBall ball = At<WreckingBall>(wreck, "Ball");
		// The ball gets its own body, sphere and mesh filter, and ChainBox is a separate box
		// collider on the ball.
		foreach (Type t in new[] { typeof(SphereCollider), typeof(Rigidbody), typeof(MeshFilter) }) ball.gameObject.AddComponent(t);
		ball.ChainBox = ball.gameObject.AddComponent<BoxCollider>();
		wreck.myBall = ball.transform;
		wreck.myHandle = At<Transform>(wreck, "Handle");
		wreck.myBody = wreck.GetComponent<Rigidbody>();
		wreck.CurveDistance = wreck.CurveChain = wreck.LaunchCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		Level.Play();
		Assert.Equal(wreck.gameObject, rioter.carryObject);

		float angle = 0;
		Assert.True(RunUntil(() =>
		{
			// At 20° a step, the stick turns a full circle every 18 frames, for at most 400
			// frames.
			angle += 20 * Mathf.Deg2Rad;
			EngineHost.SetAxis("Horizontal", Mathf.Cos(angle));
			EngineHost.SetAxis("Vertical", Mathf.Sin(angle));
			return !cop.alive;
		}, 400));
		Assert.Equal(WreckBallProp.WreckBallCarryMode.CarriedByCrowd, wreck.CarryMode);
		Assert.True(wreck.CircleComplete);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TeslaGrenadeThrownAtAPoweredDoorArcsToTheCopsAround()
	{
		Open();
		CuteRioter rioter = Level.Rioter(Vector3.zero);
		CuteCop cop = Level.Cop(new Vector3(3, 0, 8));
		// The door stands at z 6, ahead of the rioter, with the cop at (3, 0, 8) just beyond it.
		DoorDevice door = At<DoorDevice>(Root, "DoorDevice", new Vector3(0, 0, 6));
		door.tag = "AutoAimable";
		door.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 6, 1);
		door.gameObject.AddComponent<Device>().Lit = true;
		door.gameObject.AddComponent<AutoAimSpec>();
		TeslaGrenade tesla = Prop<TeslaGrenade>(new Vector3(0, 0.5f, 0.5f));
		Props grenade = tesla.GetComponent<Props>();
		// The grenade is marked explosive, which makes the powered door its aim target.
		grenade.explosive = true;
		grenade.propsType = 1;
		tesla.gameObject.AddComponent<TeslaCoilEditor>();
		tesla.partImpact = At<ParticleSystem>(tesla, "Impact");
		tesla.damagePerArc = 10;
		tesla.size = 10.5f; // bolts of 10 vertices
		Level.Play();
		// A powered door is a target for explosives only; the grenade arms 5 s after it wakes.
		EngineHost.Step();
		Assert.Equal(door.transform.position, PlayerController.instance.aimPoint.transform.position);
		// 300 frames at 60 a second pass the 5 s arming delay.
		EngineHost.Step(300);

		EngineHost.SetButton("Attack", true);
		Assert.True(RunUntil(() => grenade.exploded, 60));
		// The blast leaves the door at 1 health.
		Assert.Equal(1, door.Health);
		Assert.InRange(cop.life, cop.lifeMax - 22, cop.lifeMax - 18); // two arcs of 10 ±10%
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void TeslaGrenadeAtItsDefaultDamageHurtsACopWithEveryArc()
	{
		Open();
		// The rioter stands far off so it does not pick up the grenade. The cops stand between 3
		// and about 4.2 units from it.
		Level.Rioter(new Vector3(40, 0, 40));
		CuteCop[] cops = { Level.Cop(new Vector3(3, 0, 3)), Level.Cop(new Vector3(-3, 0, 3)), Level.Cop(new Vector3(0, 0, -3)) };
		TeslaGrenade tesla = Prop<TeslaGrenade>(Vector3.zero);
		tesla.gameObject.AddComponent<TeslaCoilEditor>();
		tesla.partImpact = At<ParticleSystem>(tesla, "Impact");
		Level.Play();
		EngineHost.Step(300); // the grenade arms 5 s after it wakes
		// The explosion is called directly at the grenade's position, with damagePerArc left at
		// its default.
		tesla.ElectricExplosion(tesla.transform.position);
		Assert.All(cops, c => Assert.Equal(c.lifeMax - 2, c.life)); // two arcs of 1 each
		Assert.Empty(EngineHost.Exceptions);
	}

	// --- smashing, props and weapons, later parts --------------------------------------------------------

	[Fact]
	public void GatlingFiresAPacketPerShotAndIsDroppedOnceTheLastPacketIsOut()
	{
		Open();
		CuteRioter rioter = Level.Rioter(Vector3.zero);
		// The cop's life is raised so two packets of 600 damage each cannot kill it.
		CuteCop cop = Level.Cop(new Vector3(0, 0, 8), 180);
		cop.lifeMax = 10000;
		Gatling gun = Prop<Gatling>(new Vector3(0, 0.5f, 0.5f));
		gun.Ammo = 2;
		gun.myAnim = At<Animator>(gun, "Graph");
		gun.OverheatRender = At<MeshRenderer>(gun, "Graph/Heat");
		gun.ShootRoots = new[] { At<Transform>(gun, "Graph/R0"), At<Transform>(gun, "Graph/R1"), At<Transform>(gun, "Graph/R2") };
		gun.FlareCanon = At<ParticleSystem>(gun, "Flare/Fx").transform.parent;
		gun.BulletShells = At<ParticleSystem>(gun, "Shells");
		gun.ColorOverHeat = new Gradient();
		// 0.05 s between bullets is 3 frames at 60 steps a second, so a packet of ten takes 30
		// frames. At speed 20 a bullet crosses the 8 units to the cop in 24 frames, and the
		// 60-frame wait covers both.
		gun.ShootingCadency = 0.05f;
		SlowBullet bullet = Level.At<SlowBullet>(null, "Bullet", true);
		bullet.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		bullet.myRender = bullet.gameObject.AddComponent<MeshRenderer>();
		bullet.PartImpact = Level.At<ParticleSystem>(bullet.transform, "Impact", true);
		bullet.ImpactSound = bullet.gameObject.AddComponent<AudioSource>();
		bullet.MoveSpeed = bullet.MoveSpeedFromRioter = 20;
		gun.BulletPrefab = bullet.transform;
		Level.Play();
		Assert.Equal(gun.gameObject, rioter.carryObject);

		// Each release fires ten bullets of 60 at the aim; the empty gun goes only once its last packet is out.
		for (int shot = 1; shot <= 2; shot++)
		{
			int life = cop.life;
			Hold("Attack", shot == 1 ? 90 : 5);
			EngineHost.Step(60);
			// Ten bullets of 60 each take 600 life per packet.
			Assert.Equal(life - 600, cop.life);
		}
		// gun == null passes through Unity's destroyed-object equality, so the empty gun is gone.
		Assert.True(gun == null);
		Assert.Null(rioter.carryObject);
		Assert.Equal(0, PlayerController.instance.CopDeviceNumber);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SwarmRocketsFallOnTheAimedSpotAndAShotMidSalveCostsNoAmmo()
	{
		Open();
		Level.Rioter(Vector3.zero);
		// One cop stands to the right at x 10 and one straight ahead at z 10.
		CuteCop aimed = Level.Cop(new Vector3(10, 0, 0), -90), ahead = Level.Cop(new Vector3(0, 0, 10), 180);
		SwarmRocketLauncher launcher = Prop<SwarmRocketLauncher>(new Vector3(0, 0.5f, 0.5f));
		launcher.MaxNumberOfMissiles = 4;
		launcher.Roots = new Transform[4];
		for (int i = 0; i < 4; i++) launcher.Roots[i] = At<Transform>(launcher, "Root" + i);
		launcher.RepopCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		Transform missile = Level.At<LensFlare>(null, "Missile", true).transform;
		missile.gameObject.AddComponent<TrailRenderer>();
		Level.At<Transform>(missile, "Graph", true);
		Level.At<ParticleSystem>(missile, "Fume/Spray", true);
		Level.At<ParticleSystem>(missile, "Fume", true);
		launcher.MissilePrefab = missile;
		Level.Play();
		// A touch of the stick to the right turns the aim there.
		EngineHost.SetAxis("Horizontal", 1);
		EngineHost.Step();
		EngineHost.SetAxis("Horizontal", 0);
		int ammo = launcher.Ammo;

		// A second shot while the salve flies is refused and costs nothing.
		Hold("Attack", 90);
		EngineHost.Step(20);
		// The second press comes 20 frames after the first release, while the salve is still in
		// the air.
		Hold("Attack", 5);
		Assert.True(RunUntil(() => aimed.life < aimed.lifeMax, 120));
		// Only one round is spent and the cop ahead is untouched. The launcher is not ready again
		// until its missiles grow back, within 200 frames.
		Assert.Equal(ammo - 1, launcher.Ammo);
		Assert.False(launcher.ReadyToFire);
		Assert.Equal(ahead.lifeMax, ahead.life);
		Assert.True(RunUntil(() => launcher.ReadyToFire, 200)); // once every missile has grown back
		Assert.Empty(EngineHost.Exceptions);
	}

	static CopSwitch Button(Component parent, string name)
	{
		CopSwitch b = At<CopSwitch>(parent, name);
		// The switch has no linked devices, and the two flags make it invisible and non-physical.
		b.Devices = new SwitchDeviceLink[0];
		b.InvisibleLink = b.NotPhysicalSwitch = true;
		At<Transform>(b, "Base/Button");
		return b;
	}

	// The big wheel of an assault level: its statue, bomb dispenser, last trap door, two light shows,
	// one step of objects shown per hit, and a pillar on each side.
	static GrandeRoue Wheel(Vector3 position)
	{
		GrandeRoue w = At<GrandeRoue>(Root, "Wheel", position);
		w.grandeRoue = At<Rigidbody>(w, "GrandeRoue").gameObject;
		w.grandeRoue.GetComponent<Rigidbody>().isKinematic = true;
		// The wheel sits 10 units up, and its fallen position is 10 units out along local z, where
		// the test expects it to end.
		w.grandeRoue.transform.localPosition = new Vector3(0, 10, 0);
		w.grandeRoueDestroyPosition = At<Transform>(w, "Fallen").gameObject;
		w.grandeRoueDestroyPosition.transform.localPosition = new Vector3(0, 0, 10);
		w.speedCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
		// This curve runs from 1 down to 0.
		w.animYDestroy = AnimationCurve.EaseInOut(0, 1, 1, 0);
		w.steps = new GR_Steps[6];
		for (int i = 0; i < 6; i++)
		{
			w.steps[i] = new GR_Steps { activatedGameobjects = new[] { At<Transform>(w, "Step" + i).gameObject } };
			// The step objects start hidden, and the test expects each one shown by the last step.
			w.steps[i].activatedGameobjects[0].SetActive(false);
		}
		w.peignoirTech = At<PeignoirTech>(w, "Show0");
		w.peignoirTechTwo = At<PeignoirTech>(w, "Show1");
		foreach (PeignoirTech show in new[] { w.peignoirTech, w.peignoirTechTwo })
		{
			show.material = EngineHost.CreateAsset<Material>("Show");
			show.steps = new[] { new PeignoirTech.PTStep { particlesToLaunch = new ParticleSystem[0] } };
		}
		// The statue, the dispenser and the trap door are placed around the wheel under the level
		// root, not under the wheel itself.
		AssaultStatue statue = w.assaultStatue = At<AssaultStatue>(Root, "Statue", position + new Vector3(8, 0, 0));
		statue.Head = At<MeshRenderer>(statue, "Body/Head").transform;
		statue.Head.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		At<ParticleSystem>(statue.Head, "Hit");
		statue.Gyrophare = At<MeshRenderer>(statue, "Gyro").transform;
		At<MeshRenderer>(statue.Gyrophare, "Light");
		statue.popgyro = statue.shakestatue = AnimationCurve.EaseInOut(0, 0, 1, 1);
		statue.ButtonStart = Button(statue, "Start");
		statue.ButtonEnd = Button(statue, "End");
		BombDispenser dispenser = w.bombDispenser = At<BombDispenser>(Root, "BombDispenser", position + new Vector3(-8, 0, 0));
		dispenser.gameObject.AddComponent<Device>();
		dispenser.trappeanim = dispenser.gameObject.AddComponent<Animation>();
		dispenser.Graph = At<Transform>(dispenser, "Graph");
		dispenser.Lights = new Renderer[0];
		TrapDoor trap = w.lastBombTrapDoor = At<TrapDoor>(Root, "TrapDoor", position + new Vector3(-8, 0, 8));
		trap.doorOne = At<Transform>(trap, "One").gameObject;
		trap.doorTwo = At<Transform>(trap, "Two").gameObject;
		trap.objectHidden = At<Transform>(trap, "Hidden").gameObject;
		// This is the parent of Cam/End, and the next line gives the Cam path a CameraIntroPoint.
		w.cuteSceneDestroy = new[] { At<Transform>(w, "Cam/End").parent };
		At<CameraIntroPoint>(w, "Cam");
		w.deactivateOnDestroy = new[] { At<Transform>(w, "Intact").gameObject };
		w.activateOnDestroy = new[] { At<Transform>(w, "Ruin0").gameObject, At<Transform>(w, "Ruin1").gameObject };
		for (int i = 0; i < 2; i++)
		{
			GrandeRouePillar pillar = At<GrandeRouePillar>(w, "Pillar" + i);
			// Each pillar uses its own object as its explosion position.
			pillar.explosionPosition = pillar.gameObject;
		}
		return w;
	}

	[Fact]
	public void BigWheelFallsOnceABombHasBlownUnderItsPillarsForEveryStep()
	{
		Open();
		Level.Rioter(Vector3.zero);
		GrandeRoue wheel = Wheel(new Vector3(0, 0, 20));
		GrandeRouePillar[] pillars = wheel.GetComponentsInChildren<GrandeRouePillar>(true);
		var slots = new BombSlot[6];
		// Six slots stand at x -10, -6, -2, 2, 6 and 10 on z 12, alternating between pillar 0 and
		// pillar 1, so three bombs fall under each pillar.
		for (int i = 0; i < 6; i++) (slots[i] = Slot(new Vector3(4 * i - 10, 0, 12))).grandeRouePillar = pillars[i % 2];
		Level.Play();
		// The pillars' test key stays off in the game (it is also the attack key).
		EngineHost.SetKey(Level.AttackKey, true);
		EngineHost.Step(2);
		EngineHost.SetKey(Level.AttackKey, false);
		// actStep -1 means no step has happened yet, so the key press did nothing.
		Assert.Equal(-1, wheel.actStep);

		foreach (BombSlot slot in slots) slot.InsertBomb(((GameObject)UnityEngine.Object.Instantiate(BombPrefab().gameObject)).transform);
		// The six bombs take actStep from -1 to 5, the last of the six steps. The statue breaks
		// and every step object is shown. Then the ruins appear, the wheel reaches its fallen
		// position, and the intact object is hidden.
		Assert.True(RunUntil(() => wheel.actStep == 5, 400));
		Assert.True(wheel.assaultStatue.Broken);
		Assert.All(wheel.steps, s => Assert.True(s.activatedGameobjects[0].activeSelf));
		Assert.True(RunUntil(() => wheel.activateOnDestroy[1].activeSelf, 400));
		Assert.Equal(wheel.grandeRoueDestroyPosition.transform.position, wheel.grandeRoue.transform.position);
		Assert.False(wheel.deactivateOnDestroy[0].activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void PoliceTowerIsCapturedAndLitOnceTheCopsOfItsFlagAreDown()
	{
		Open();
		CuteRioter rioter = Level.Rioter(Vector3.zero);
		CuteCop[] cops = { Level.Cop(new Vector3(3, 0, 8), 180), Level.Cop(new Vector3(-3, 0, 8), 180) };
		BuildingCop tower = At<BuildingCop>(Root, "PoliceTower", new Vector3(0, 0, 14));
		tower.tag = "Building";
		tower.lightCopBuilding = Color.red;
		var lights = new Renderer[2];
		for (int i = 0; i < 2; i++)
		{
			BuildingLevel level = At<BuildingLevel>(tower, "Level" + i);
			level.transform.localPosition = new Vector3(0, 2 + 4 * i, 0);
			level.gameObject.AddComponent<MeshRenderer>();
			level.gameObject.AddComponent<Rigidbody>();
			// Each level has a light renderer, and each is expected to turn red once the tower is
			// captured.
			lights[i] = At<MeshRenderer>(level, "Lights/immeublePolice_light");
			Transform gyro = At<MeshRenderer>(tower, "gyrophare" + i + "/Gyro").transform;
			foreach (string n in new[] { "Spin", "On", "Broken" }) At<ParticleSystem>(gyro, n);
		}
		tower.topScreen = At<MeshRenderer>(tower, "Screen");
		tower.topScreenMini = At<MeshRenderer>(tower, "ScreenMini");
		tower.animTopScreen = AnimationCurve.EaseInOut(0, 0, 1, 1);
		Flag flag = tower.buildingFlag = At<Flag>(tower, "Flag");
		// Local z -6 puts the flag at z 8, level with the two cops.
		flag.transform.localPosition = new Vector3(0, 0, -6);
		flag.gameObject.AddComponent<Objectif>();
		foreach (string n in new[] { "m_gameplayElement_flagRioters", "m_gameplayElement_flagCops" }) At<Transform>(flag, "root_flag/" + n);
		foreach (string n in new[] { "PE - flagVictory", "PE - flagSparkles" }) At<ParticleSystem>(flag, "root_flag/" + n);
		flag.LinkMaterial = flag.LinkMaterialBloom = EngineHost.CreateAsset<Material>("Link");
		// This adds a second objective elsewhere, so the flag's objective is not the level's only
		// one.
		At<Objectif>(Root, "OtherObjective");
		Level.Play();

		cops[0].DamagesReceived(cops[0].lifeMax, rioter.gameObject);
		// With one of the two cops down, the flag counts half: 0.5.
		Assert.True(RunUntil(() => flag.flagCompletion == 0.5f, 90));
		Assert.False(tower.captured);

		// The last one falls just after the flag counted its cops: the flag is taken before it counts again.
		cops[1].DamagesReceived(cops[1].lifeMax, rioter.gameObject);
		Assert.True(RunUntil(() => flag.taken, 30));
		Assert.True(RunUntil(() => tower.captured, 150));
		// Level 1 turns red within 90 frames, and level 0 is already red by then. Gyro 1 is scaled
		// to zero and the flag's objective is completed.
		Assert.True(RunUntil(() => lights[1].material.GetColor("_TintColor") == Color.red, 90));
		Assert.Equal(Color.red, lights[0].material.GetColor("_TintColor"));
		Assert.Equal(Vector3.zero, tower.gyro1.transform.localScale);
		Assert.True(flag.GetComponent<Objectif>().completed);
		Assert.Empty(EngineHost.Exceptions);
	}
}
