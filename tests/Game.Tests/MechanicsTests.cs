/*
 * Tests level mechanics in an Area1 that each test builds itself. Play stores the test's build
 * action and registers AreaScene as Area1 before the new game starts. AreaScene runs that action
 * on every build of the area, including each Reload. The variables a build lambda assigns are
 * therefore replaced by the freshly built objects after a reload, and a destroyed object compares
 * equal to null. The tests drive the mechanics by hammer swings, grenades, direct Toggle or Impact
 * calls and FlagChanged. They read the results from GameDataUtil flags, tile values and the last
 * child each object shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The level mechanics in an Area1 built the way the host builds areas; Area.Start hands each
// configuration to its object. The player stands at (96, 22) facing right, its hammer reaching x 102-118.
public class MechanicsTests : GameTest
{
	Action<Area, GameObject> mechanics;   // adds the test's mechanics each time the area is built

	/// <summary>
	/// Read on each use, so it follows whichever GameDataUtil CoreSystems holds after the latest
	/// boot.
	/// </summary>
	static GameDataUtil Data { get { return CoreSystems.GameDataUtil; } }

	// Boots, swaps in this test's Area1, starts a new game and waits until the player stands in the area.
	void Play(Action<Area, GameObject> build)
	{
		// Must be set before NewGame, because the first build of the area happens inside it.
		mechanics = build;
		// The callback runs after Boot.Start and before startNewGame, so this registration
		// replaces the host's Area1 before the game loads it.
		NewGame(() => Engine.RegisterScene("Area1", AreaScene));
		// Gives the player the first hammer, which the Swing-based tests rely on to reach objects
		// at x 102-118.
		CoreSystems.PlayerData.HasAtLeastOneHammer = true;
		CoreSystems.PlayerData.HammerInventory[0].IsUnlocked = true;
	}

	// Leaves the area and enters it again, as going through an exit and back would.
	static void Reload()
	{
		// Entrance 1 of the same area with a black fade; the 30 frames cover the fade and the
		// rebuild through AreaScene.
		CoreSystems.GameMaster.MoveToArea("Area1", 1, false, FadeType.Black, null, null);
		Engine.Frames(30);
	}

	void AreaScene()
	{
		GameObject root = Boot.Obj("Area1", null, 0, 0);
		// Cells are addressed in 16-unit steps: an object at (320, 16) sits on tile (20, 1), the
		// coordinates that appear in saved flag keys.
		Boot.TileMap(root, 32, 16, "1", "2");
		Boot.Box(Boot.Obj("Floor", root, 248, 0), new Vector3(512, 16, 64), false);
		// Every configuration list starts empty, so the build lambdas can append to them before
		// Area.Start reads them.
		Area area = Boot.Add<Area>(root, a =>
		{
			a.SceneName = "Area1";
			a.BackgroundScene = "Area1Background";
			a.areaSettings = new AreaSettings();
			a.worldMapAnchor = new Tile2(0, 0);
			a.FluidBodies = new List<FluidBody>();
			a.Powerups = new List<PowerupConfiguration>();
			a.Mechanics = new Mechanics { Buttons = new List<ButtonConfiguration>(), Doors = new List<DoorConfiguration>(), destructibleWalls = new List<DestructibleWallConfiguration>(), flagListeners = new List<FlagListener>() };
		});
		// Runs on every build, so objects and configurations added here exist again after each
		// Reload.
		mechanics(area, root);
	}

	/// <summary>
	/// Each name becomes one prefab; the clones show up as children named "&lt;name&gt;(Clone)",
	/// which Shown compares.
	/// </summary>
	static GameObject[] Prefabs(params string[] names) { return names.Select(Engine.CreatePrefab).ToArray(); }

	static Button MakeButton(Area area, GameObject root, float x, ButtonConfiguration conf)
	{
		Button b = Boot.Add<Button>(Boot.Obj("Button " + conf.Key, root, x, 16), c =>
		{
			c.Sprites = Prefabs("rightpassive", "rightactive", "rightpassivefire", "rightactivefire", "slotbatterypassive", "slotbatteryactive");
			c.toggleOnSound = Boot.Clip("on"); c.toggleOffSound = Boot.Clip("off"); c.denySound = Boot.Clip("deny");
		});
		// Links the configuration to its component, so Area.Start can hand this configuration to
		// the right button.
		conf.Obj = b;
		// Keeps ConnectedKeys non-null for configurations built without any keys.
		if (conf.ConnectedKeys == null) conf.ConnectedKeys = new List<string>();
		area.Mechanics.Buttons.Add(conf);
		return b;
	}

	/// <summary>
	/// The last child is what the assertions treat as the sprite currently shown, for example
	/// "rightactive(Clone)".
	/// </summary>
	static string Shown(Component c) { return c.transform.GetChild(c.transform.childCount - 1).name; }

	/// <summary>
	/// Fire1 is held for two frames, then 20 more frames let the hit resolve before anything is
	/// checked.
	/// </summary>
	static void Swing()
	{
		Input.SetButton("Fire1", true);
		Engine.Frames(2);
		Input.SetButton("Fire1", false);
		Engine.Frames(20);
	}

	[Fact]
	public void HammerTogglesAButtonAndItsKeysIgnoringQuickHits()
	{
		Button button = null;
		// At x 116 the button lies inside the hammer's reach, so a swing from the standing spot
		// hits it.
		Play((area, root) => button = MakeButton(area, root, 116, new ButtonConfiguration { Key = "b", ButtonType = ButtonType.Toggle, ConnectedKeys = new List<string> { "gate" } }));
		Assert.Equal("rightpassive(Clone)", Shown(button));

		Swing();
		Assert.True(Data.getFlagState("b"));
		Assert.True(Data.getFlagState("gate"));
		Assert.Equal("rightactive(Clone)", Shown(button));

		Swing();   // within BUTTON_TOGGLE_LOCK_TIME of the first hit
		Assert.True(Data.getFlagState("gate"));
		// The extra 20 frames carry past the lock window, so the third swing counts and turns both
		// "b" and "gate" off.
		Engine.Frames(20);
		Swing();
		Assert.False(Data.getFlagState("b"));
		Assert.False(Data.getFlagState("gate"));
		Assert.Equal("rightpassive(Clone)", Shown(button));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SwitchTimedAndElementButtonsAndTheirStateOnReload()
	{
		Button sw = null, timed = null, fire = null, slot = null;
		Play((area, root) =>
		{
			sw = MakeButton(area, root, 200, new ButtonConfiguration { Key = "sw", ButtonType = ButtonType.Switch });
			timed = MakeButton(area, root, 232, new ButtonConfiguration { Key = "timed", ButtonType = ButtonType.TimedButton, TimeInSeconds = 2, ConnectedKeys = new List<string> { "t" } });
			fire = MakeButton(area, root, 264, new ButtonConfiguration { Key = "fire", ButtonType = ButtonType.Toggle, RequireElement = Element.fire });
			slot = MakeButton(area, root, 296, new ButtonConfiguration { Key = "slot", ButtonType = ButtonType.SlotBattery });
		});
		// Toggled directly rather than by hammer. A fire-only button hit with Regular leaves its
		// flag off but changes to the "fire" passive sprite.
		sw.Toggle(Element.Regular);
		timed.Toggle(Element.Regular);
		fire.Toggle(Element.Regular);
		Assert.True(Data.getFlagState("sw"));
		Assert.True(Data.getFlagState("t"));
		Assert.False(Data.getFlagState("fire"));
		Assert.Equal("rightpassivefire(Clone)", Shown(fire));

		// 30 frames is 0.6 s at 0.02 s a frame, well inside the timed button's 2 s, so it is still
		// running for the second toggle.
		Engine.Frames(30);
		sw.Toggle(Element.Regular);      // a switch turns on once
		timed.Toggle(Element.Regular);   // jammed while it runs
		fire.Toggle(Element.fire);
		Assert.True(Data.getFlagState("sw"));
		Assert.True(Data.getFlagState("t"));
		Assert.Equal("rightactivefire(Clone)", Shown(fire));
		// The timer has run out: 30 + 80 = 110 frames × 0.02 s = 2.2 s, past TimeInSeconds of 2,
		// and both "timed" and its key "t" are cleared.
		Engine.Frames(80);
		Assert.False(Data.getFlagState("t"));
		Assert.False(Data.getFlagState("timed"));
		Assert.Equal("rightpassive(Clone)", Shown(timed));

		Assert.Equal("slotbatterypassive(Clone)", Shown(slot));
		// Flags set straight in the data, not through FlagChanged, show only after the area is
		// rebuilt.
		Data.setFlagState("timed", true);
		Data.setFlagState("slot", true);
		Reload();
		Assert.Equal("slotbatteryactive(Clone)", Shown(slot));
		Assert.Equal("rightactive(Clone)", Shown(sw));
		Assert.Equal("rightactivefire(Clone)", Shown(fire));
		Assert.Equal("rightpassive(Clone)", Shown(timed));   // timed buttons always start off
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HammerButtonTriggersItsMechanic()
	{
		Play((area, root) =>
		{
			// The bouncer stands under the player at x 96, with its button collider 20 units below
			// it. The hammer button at x 116 is in reach and triggers it, lifting the player more
			// than 20 units.
			GameObject pad = Boot.Obj("Bouncer", root, 96, 24);
			Boot.Box(pad, new Vector3(16, 32, 16), true);
			pad.AddComponent<Animation>();
			HammerBouncer bouncer = Boot.Add<HammerBouncer>(pad, b =>
			{
				b.polarity = 1; b.ChildEffectPrefab = Engine.CreatePrefab("Spark");
				b.buttonCollider = Boot.Box(Boot.Obj("Pad", pad, 0, -20), new Vector3(16, 8, 16), false);
			});
			GameObject button = Boot.Obj("Hammer Button", root, 116, 16);
			Boot.Box(button, new Vector3(16, 16, 16), false);
			Boot.Add<GenericHammerButton>(button, g => g.trigger = bouncer);
		});
		float y = Player().transform.position.y;
		Swing();
		Assert.True(Player().transform.position.y > y + 20);
		Assert.Empty(Engine.Errors);
	}

	static Door MakeDoor(Area area, GameObject root, float x, bool open)
	{
		Door d = Boot.Add<Door>(Boot.Obj("Door", root, x, 24), c => c.Sprites = Prefabs("Normal", "Normal_end"));
		// Both doors share key "d" and slide up with a length of 3. The second is configured open,
		// so the same flag moves the two doors in opposite directions.
		area.Mechanics.Doors.Add(new DoorConfiguration { Obj = d, Key = "d", Speed = 1, Length = 3, Orientation = Orientation.up, IsOpen = open });
		return d;
	}

	[Fact]
	public void DoorsSlideWhenTheirKeyChangesAndTurnBackMidway()
	{
		Door door = null, inverted = null;
		Play((area, root) => { door = MakeDoor(area, root, 300, false); inverted = MakeDoor(area, root, 400, true); });
		// Three segments, with the end piece first among the children.
		Assert.Equal(new[] { "Normal_end(Clone)", "Normal(Clone)", "Normal(Clone)" }, Enumerable.Range(0, 3).Select(i => door.transform.GetChild(i).name));
		// 72 = 24 + 3 × 16: a closed door sits its full length above its placed y.
		Assert.Equal(72, door.transform.position.y);       // closed: one door length up
		Assert.Equal(24, inverted.transform.position.y);   // configured open

		CoreSystems.GameMaster.FlagChanged("d", true);
		Engine.Frames(24);
		// At Speed 1 a door covers one unit a frame, so 24 frames bring the closed door down from
		// 72 and the open one up from 24, both to about 48.
		Assert.InRange(door.transform.position.y, 47, 49);
		Assert.InRange(inverted.transform.position.y, 47, 49);
		CoreSystems.GameMaster.FlagChanged("d", false);
		Engine.Frames(12);
		// Reversed midway: 12 frames back up from 48 give about 60. The next 20 frames need only
		// 12 of them, and the doors end exactly at 72 and 24.
		Assert.InRange(door.transform.position.y, 59, 61);
		Engine.Frames(20);
		Assert.Equal(72, door.transform.position.y);
		Assert.Equal(24, inverted.transform.position.y);
		Assert.Equal(300, door.transform.position.x);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FlagListenersRaiseTheirKeysWhenEveryFlagIsSet()
	{
		Play((area, root) =>
		{
			area.Mechanics.flagListeners.Add(new FlagListener { flags = new List<string> { "f1", "f2" }, ConnectedKeys = new List<string> { "k" } });
			area.Mechanics.flagListeners.Add(new FlagListener { flags = new List<string> { "saved" }, ConnectedKeys = new List<string> { "k2" } });
		});
		CoreSystems.GameMaster.FlagChanged("f1", true);
		// A listener raises its keys only once every flag in its list is set; "f1" alone does not
		// raise "k".
		Assert.False(Data.getFlagState("k"));
		CoreSystems.GameMaster.FlagChanged("f2", true);
		Assert.True(Data.getFlagState("k"));

		Data.setFlagState("saved", true);   // as a broken wall or crystal saves its flag
		// setFlagState does not notify listeners, so "k2" is set only when the rebuilt area's
		// listeners check their flags.
		Assert.False(Data.getFlagState("k2"));
		Reload();
		Assert.True(Data.getFlagState("k2"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void FlagGatedObjectsAreRemovedByTheirFlagAtStart()
	{
		GameObject ifSet = null, ifNotSet = null;
		Play((area, root) =>
		{
			ifSet = Boot.Add<DestroyIfKeySet>(Boot.Obj("IfSet", root, 300, 24), d => d.key = "g").gameObject;
			ifNotSet = Boot.Add<DestroyIfNotKeySet>(Boot.Obj("IfNotSet", root, 332, 24), d => d.key = "g").gameObject;
		});
		Assert.True(ifSet != null);
		// With "g" unset at start, DestroyIfNotKeySet has removed its object while DestroyIfKeySet
		// keeps its own.
		Assert.True(ifNotSet == null);
		CoreSystems.GameMaster.FlagChanged("g", true);
		Engine.Frames(2);
		// Setting the flag at run time removes nothing; the check happens only at start.
		Assert.True(ifSet != null);
		Reload();
		// After the rebuild, ifSet holds the new object, which "g" removed at start, and ifNotSet
		// holds one that now survives.
		Assert.True(ifSet == null);
		Assert.True(ifNotSet != null);
		Assert.Empty(Engine.Errors);
	}

	static GameObject CountedPrefab(string name)
	{
		GameObject g = Engine.CreatePrefab(name);
		// Each started clone adds itself to Probe.Started, so a test can count the effects a
		// mechanic spawned after clearing the list.
		g.AddComponent<Probe>();
		return g;
	}

	// The player's grenade, thrown at (x, y): it falls with its blast trigger round it.
	static Grenade Throw(float x, float y, DestructionMode mode, float lifeTime)
	{
		// The grenade prefab comes from the player's component, so it has the same blast trigger
		// the game uses.
		Grenade g = (Grenade)UnityEngine.Object.Instantiate(Player().GetComponent<PlayerComponent>().GrenadePrefab, new Vector3(x, y, 0), Quaternion.identity);
		g.destructionMode = mode;
		g.lifeTime = lifeTime;
		return g;
	}

	/// <summary>
	/// Reads a cell of the current area's layer; the assertions read -1 for a cleared cell and 3
	/// for a cell SetTiles filled.
	/// </summary>
	static int Tile(int layer, int x, int y) { return CoreSystems.GameMaster.CurrentArea.TileMap.Layers[layer].GetTile(x, y); }

	/// <summary>
	/// Fills the rectangle, both ends inclusive, with tile 3 on every layer of the map.
	/// </summary>
	static void SetTiles(GameObject root, int x0, int y0, int x1, int y1)
	{
		foreach (tk2dRuntime.TileMap.Layer layer in root.GetComponent<tk2dTileMap>().Layers)
			for (int x = x0; x <= x1; x++)
				for (int y = y0; y <= y1; y++) layer.SetTile(x, y, 3);
	}

	[Fact]
	public void GrenadeBreaksAWallOnContactAndItStaysGoneOnReload()
	{
		DestructibleWall wall = null;
		Play((area, root) =>
		{
			// Fills columns 19-21 and rows 1-3, so the checks can tell cleared tiles from
			// neighbours left standing.
			SetTiles(root, 19, 1, 21, 3);
			wall = Boot.Add<DestructibleWall>(Boot.Obj("Wall", root, 320, 16), w => { w.clearMode = TileClearMode.up; w.DestructionEffectPrefab = CountedPrefab("Dust"); });
		});
		// Cleared after setup, so only effects spawned by the break are counted.
		Probe.Started.Clear();
		Throw(320, 80, DestructionMode.oncollision, 2);
		Engine.Frames(15);
		Assert.True(wall != null);   // not yet in reach
		Engine.Frames(10);
		Assert.True(wall == null);
		// Clearing "up" from (20, 1) empties (20, 1) and (20, 2) on both layers, while (21, 1) and
		// (20, 3) keep tile 3.
		Assert.Equal(new[] { -1, -1, -1, -1, 3, 3 }, new[] { Tile(0, 20, 1), Tile(1, 20, 1), Tile(0, 20, 2), Tile(1, 20, 2), Tile(0, 21, 1), Tile(0, 20, 3) });
		Assert.Equal(2, Probe.Started.Count);
		// The saved key is built from the area name, the type and the tile coordinates: x 320 and
		// y 16 give "20,1".
		Assert.True(Data.getFlagState("Area1.destructiblewall.20,1"));

		Reload();
		// The rebuilt wall is removed at start because its flag is saved, and its tiles stay
		// cleared.
		Assert.True(wall == null);
		Assert.Equal(-1, Tile(0, 20, 2));
		Assert.Equal(3, Tile(0, 21, 1));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void GrenadeExplosionBreaksTheBlockNearItAfterItsDelay()
	{
		DestructibleWall block = null;
		Play((area, root) =>
		{
			SetTiles(root, 21, 1, 24, 4);
			// A 2 x 2 block with its root at the top-left tile (22, 3); the other corners only mark its size.
			DestructibleWall[] corners = { null, null };
			for (int i = 0; i < 2; i++)
				corners[i] = Boot.Add<DestructibleWall>(Boot.Obj("Corner", root, 368, 48 - 16 * i), w => w.enabled = false);
			block = Boot.Add<DestructibleWall>(Boot.Obj("Block", root, 352, 48), w => w.CornerType = BodyCorner.Root);
			area.Mechanics.destructibleWalls.Add(new DestructibleWallConfiguration
			{
				Key = "Area1.destructiblewall.22,3", clearMode = TileClearMode.right, topLeft = block, topRight = corners[0], bottomRight = corners[1],
				DestructionEffect = CountedPrefab("Rubble"), effectDensity = 1
			});
		});
		Probe.Started.Clear();
		// With a 0.2 s lifeTime the grenade goes off after about 10 frames, when called rather
		// than on contact.
		Grenade grenade = Throw(345, 40, DestructionMode.onfunction, 0.2f);
		Engine.Frames(5);
		// Five frames in, before the blast, the block is still solid.
		Assert.True(block.GetComponent<BoxCollider>().isTrigger == false);
		Engine.Frames(10);
		Assert.True(grenade == null);
		Assert.True(block.destroyed);
		Assert.True(block.GetComponent<BoxCollider>().isTrigger);
		Assert.Equal(3, Tile(0, 22, 3));   // cleared after destructionDelay
		Engine.Frames(40);
		// After the delay, clearing "right" has emptied columns 22-24 in layer 0 row 3 and layer 1
		// row 2. Tiles (21, 3) and (22, 4) keep tile 3.
		Assert.Equal(new[] { -1, -1, -1, -1, -1, -1, 3, 3 }, new[] { 22, 23, 24 }.SelectMany(x => new[] { Tile(0, x, 3), Tile(1, x, 2) }).Concat(new[] { Tile(0, 21, 3), Tile(0, 22, 4) }));
		Assert.Equal(6, Probe.Started.Count);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HitsStepACrystalThroughItsStagesAndBreakItForGood()
	{
		BreakableCrystal crystal = null, forGrenades = null;
		GameObject[] stages = null;
		Play((area, root) =>
		{
			GameObject g = Boot.Obj("Crystal", root, 116, 16);
			Boot.Box(g, new Vector3(16, 16, 16), false);
			g.AddComponent<Animation>();
			stages = new[] { Boot.Obj("Stage 0", g, 0, 0), Boot.Obj("Stage 1", g, 0, 0), Boot.Obj("Stage 2", g, 0, 0), Boot.Obj("Stage 3", g, 0, 0) };
			crystal = Boot.Add<BreakableCrystal>(g, c =>
			{
				c.stages = stages; c.HP = 4; c.DropsGoldValue = 3; c.GoldDropPoint = Boot.Obj("Drop", g, -20, 8);
				c.hitSfx = Boot.Clip("hit"); c.destructionSfx = Boot.Clip("break");
			});
			GameObject h = Boot.Obj("Crystal", root, 200, 16);
			Boot.Box(Boot.Add<CollisionDelegator>(Boot.Obj("Hit Box", h, 0, 0), d => d.parent = h).gameObject, new Vector3(16, 16, 16), true);
			// Its hit box is a separate child that passes collisions to the crystal.
			// RequiredElement none lets it accept the elementless grenade hit.
			forGrenades = Boot.Add<BreakableCrystal>(h, c => { c.stages = new[] { Boot.Obj("Stage", h, 0, 0) }; c.HP = 4; c.RequiredElement = Element.none; c.destructionSfx = Boot.Clip("break"); });
		});
		Func<bool[]> shown = () => stages.Select(s => s.activeSelf).ToArray();
		Assert.Equal(new[] { true, false, false, false }, shown());
		Swing();
		// A normal swing takes 4 HP to 3 and moves one stage on.
		Assert.Equal(new[] { false, true, false, false }, shown());
		crystal.Impact(HammerChargeLevel.charged, Element.fire);   // not the required element
		crystal.Impact(HammerChargeLevel.charged, Element.Regular);
		// The fire hit is ignored. The charged Regular hit jumps two stages, leaving 1 HP, so the
		// crystal is not yet broken and no flag is saved.
		Assert.Equal(new[] { false, false, false, true }, shown());
		Assert.False(Data.getFlagState("Area1.breakablecrystal.7,1"));
		Swing();
		Assert.True(crystal == null);
		Assert.Equal(new[] { false, false, false, false }, shown());
		// The key comes from its tile: x 116 and y 16 give "7,1". Breaking it also gives the
		// player its 3 gold.
		Assert.True(Data.getFlagState("Area1.breakablecrystal.7,1"));
		Assert.Equal(3, Player().currentGold);
		Throw(200, 60, DestructionMode.onfunction, 2);   // a grenade hit is supercharged (4) and elementless
		Engine.Frames(40);
		// One supercharged hit of 4 clears all 4 HP of the second crystal.
		Assert.True(forGrenades == null);

		Reload();
		Assert.True(crystal == null);
		Assert.True(forGrenades == null);

		// Four HP over three stages: a stage still shows while HP is left.
		GameObject threeStageCrystal = Boot.Obj("Crystal", null, 300, 16);
		threeStageCrystal.AddComponent<Animation>();
		GameObject[] thirds = { Boot.Obj("Third 0", threeStageCrystal, 0, 0), Boot.Obj("Third 1", threeStageCrystal, 0, 0), Boot.Obj("Third 2", threeStageCrystal, 0, 0) };
		BreakableCrystal uneven = Boot.Add<BreakableCrystal>(threeStageCrystal, c => { c.stages = thirds; c.HP = 4; c.hitSfx = Boot.Clip("hit"); });
		Engine.Frame();
		for (int i = 0; i < 3; i++) uneven.Impact(HammerChargeLevel.normal, Element.Regular);
		// After three normal hits on 4 HP, 1 HP is left and the middle of the three stages shows,
		// not the last.
		Assert.Equal(new[] { false, true, false }, thirds.Select(s => s.activeSelf).ToArray());
		Assert.Empty(Engine.Errors);
	}
}
