/*
 * Plays whole sessions through the host's boot objects. Each test boots the title into its own
 * temporary folder, starts a new or saved game, then walks, presses buttons and reads the
 * GameMaster, CoreSystems, GUILayout.Drawn and recorded sounds. The constructor and Dispose reset
 * the engine and create and delete the folder, so no state leaks between tests. Play waits for a
 * grounded player with the move and pickup locks released. Walk holds an axis until a condition or
 * a frame limit is reached. Press gives a button one held frame and one released frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game session, area moves, map, HUD, powerups, info boxes, dialogue and teleporter
// rooms, played through the host's boot objects and areas.
public class SessionTests : IDisposable
{
	/// <summary>
	/// A new GUID per instance keeps each test's boot folder separate.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "session-" + Guid.NewGuid().ToString("N"));

	public SessionTests()
	{
		Engine.Reset();
		Directory.CreateDirectory(folder);
	}

	public void Dispose()
	{
		// The engine is reset before the folder is deleted.
		Engine.Reset();
		Directory.Delete(folder, true);
	}

	static GameMaster Master { get { return CoreSystems.GameMaster; } }
	static Creature Player { get { return Master.PlayerAsCreature; } }
	static float X { get { return Player.transform.position.x; } }

	// Boots and starts slot A: a new game, or the given save continued; runs until the player stands
	// in its area with pickups unlocked. Boots first unless the test already did.
	void Play(Action<GameData> save = null, bool speedRun = false, Character character = Character.CharA)
	{
		// Tests that change title-time settings boot first; the rest are booted here.
		if (CoreSystems.isNull()) BootToTitle();
		if (save == null)
			CoreSystems.startNewGame(SaveSlot.A, false, speedRun, character, CharacterSuit.Normal);
		else
		{
			GameData data = new GameData();
			data.init();
			// The save must not count as a new game, or its contents would not be restored.
			data.ClearNewGame();
			save(data);
			// The saved data reaches the game only through the slot A file that startGame reads.
			PersistenceManager.SaveGameData(data, SaveSlot.A);
			CoreSystems.startGame(SaveSlot.A);
		}
		// Waits at most 300 frames; if the conditions still fail, the test's own checks report it.
		for (int i = 0; i < 300 && (Master.PlayerObject == null || Master.MoveLock || Master.PickupLock || !Player.Motor.IsGrounded()); i++) Engine.Frame();
	}

	void BootToTitle()
	{
		Boot.Start(folder);
		Engine.Frames(3);
	}

	static void Walk(float direction, Func<bool> until, int frames = 600)
	{
		Input.SetAxis("Horizontal", direction);
		// Stops early once until holds, and the axis is cleared whether or not it did.
		for (int i = 0; i < frames && !until(); i++) Engine.Frame();
		Input.SetAxis("Horizontal", 0);
	}

	static void Press(string button)
	{
		Input.SetButton(button, true);
		Engine.Frame();
		// The released frame lets the next Press count as a new press.
		Input.SetButton(button, false);
		Engine.Frame();
	}

	static GameObject Child(string name)
	{
		// Only direct children of the current area are searched, and null is returned when no name
		// matches.
		foreach (Transform t in Master.CurrentArea.transform) if (t.gameObject.name == name) return t.gameObject;
		return null;
	}

	// A prefab the PrefabsContainer hands out by name, added after it has started.
	static void AddPrefab(string name)
	{
		((Dictionary<string, GameObject>)Private(CoreSystems.PrefabsContainer, "prefabsDicitonary")).Add(name, Engine.CreatePrefab(name));
	}

	[Fact]
	public void SavedSessionRestoresPlayerAndArea()
	{
		BootToTitle();
		// The fetch item's sprite is looked up by this prefab name.
		AddPrefab("Battery");
		Play(d =>
		{
			d.SetGameOptions("CharA", "Normal", false, false, 100);
			d.SetSavePoint("Area1", 2, 100, 80, 0, 50, 0, 2);
			d.SetMapMarker(true, new Tile2(3, 1));
			d.SetCarriedFetchItem(new PowerupConfiguration { Key = "k.battery", PowerupType = PowerupType.battery, FetchItemSpritePrefabName = "Battery" });
			d.TakePowerup(new PowerupConfiguration { Key = "k.jump", PowerupType = PowerupType.double_jump });
			d.uncoveredMapTiles.Add(new Tile2(2, 0));
			d.uncoveredMapTiles.Add(new Tile2(2, 0));   // a tile saved twice
		});
		Assert.Equal("Area1", Master.CurrentArea.SceneName);
		// The save places the player at Area1's entrance 2, around x 440.
		Assert.InRange(X, 439, 441);
		Assert.Equal(50, Player.currentGold);
		Assert.Equal(2, Player.currentSoulStones);
		Assert.Equal("Battery(Clone)", Player.AnchorFetchItem.transform.GetChild(0).gameObject.name);
		// Map tile (3, 1) is expected at 24, 8 from the -2000 corner, 8 units per map tile.
		Assert.Equal(new Vector3(-2000 + 24, -2000 + 8, -2), CoreSystems.MapManager.mapMarker.transform.position);
		CameraBounds bounds = CoreSystems.PlayerCamera.CurrentBounds;
		Assert.Equal(new Vector3(-8, -8, 0), bounds.Anchor);
		Assert.Equal(new Vector2(512, 256), bounds.Size);
		// The saved game time carries over, so it is already above 100.
		Assert.True(Master.ElapsedGameTime > 100);
		Assert.Contains("(box HPIcon)", GUILayout.Drawn);
		Assert.True(CoreSystems.PlayerData.HasDoubleJump);

		// A new game on another slot drops the old unlocks at once, and takes a powerup before any lookup.
		CoreSystems.startNewGame(SaveSlot.B, false, false, Character.CharA, CharacterSuit.Normal);
		Assert.False(CoreSystems.PlayerData.HasDoubleJump);
		CoreSystems.startNewGame(SaveSlot.C, false, false, Character.CharA, CharacterSuit.Normal);
		// The powerup is taken before anything has read the unlocks.
		CoreSystems.GameDataUtil.TakePowerup(new PowerupConfiguration { Key = "k.grenades", PowerupType = PowerupType.grenades });
		Assert.True(CoreSystems.PlayerData.HasGrenades);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void QuickSpawnWinsAfterASecondAndPickupsLockOnArrival()
	{
		BootToTitle();
		GlobalGameSetings settings = CoreSystems.GlobalGameSetings;
		settings.loadQuickspawnLocationOnStartup = true;
		settings.quickSpawnScene = "Area2";
		settings.quickSpawnEntranceIndex = 1;
		CoreSystems.startNewGame(SaveSlot.A, false, false, Character.CharA, CharacterSuit.Normal);
		// While there is no player yet, a launcher that aims at it fires its own way.
		Probe.Started.Clear();
		Boot.Add<SimpleProjectileLauncher>(Boot.Obj("Aimer", null, 300, 60), l =>
		{
			l.prefabs = new[] { Engine.CreatePrefab("A").AddComponent<Probe>().gameObject }; l.direction = new Vector3(0, 1, 0); l.ignoreMaxDistance = true; l.aimAtPlayer = true;
			// The fixed first duration and the reload are both 0.1 s, so several shots fall within
			// the 45 frames.
			l.reloadTimeSecondsMin = l.reloadTimeSecondsMax = l.firstDuration = 0.1f; l.useFixedFirstDuration = true;
		});
		Engine.Frames(45);
		Assert.Null(Master.PlayerObject);
		// After 45 frames there is still no player, yet the launcher has fired more than once.
		Assert.True(Probe.Started.Count > 1, "fired: " + Probe.Started.Count);
		for (int i = 0; i < 100 && Master.CurrentArea == null; i++) Engine.Frame();
		Assert.Equal("Area2", Master.CurrentArea.SceneName);
		// The quick spawn puts the player at Area2's entrance 1, near x 48.
		Assert.InRange(X, 47, 49);
		Assert.True(Master.PickupLock);
		Engine.Frames(10);
		// The pickup lock set on arrival clears within 10 frames.
		Assert.False(Master.PickupLock);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ExitSkipsFarTriggerIgnoresSecondMoveAndLeadsBack()
	{
		Play();
		Area area1 = Master.CurrentArea;
		area1.ExitPoints[0].ExitAreaObjects[0].OnTriggerEnter(Player.GetComponent<CharacterController>());   // 392 units off
		Assert.False(Master.MoveLock || area1.LoadLevelLock);

		Master.MoveToArea("Area2", 1, false, FadeType.Black, null, null);
		Master.MoveToArea("Area1", 2, false, FadeType.Black, null, null);   // during the move: ignored
		tk2dSprite fade = CoreSystems.PlayerCamera.FadeUtil.black;
		// The fade goes fully black at once when the move starts.
		Assert.Equal(1f, fade.color.a);
		for (int i = 0; i < 100 && (Master.MoveLock || Master.CurrentArea == area1); i++) Engine.Frame();
		Assert.Equal("Area2", Master.CurrentArea.SceneName);
		Assert.InRange(X, 40, 56);
		Engine.Frames(12);
		// The fade is clear again within 12 frames of arriving.
		Assert.Equal(0f, fade.color.a);

		Walk(-1, () => Master.CurrentArea.SceneName == "Area1" && !Master.MoveLock);   // Area2's exit leads to Area1's entrance 2
		Assert.Equal("Area1", Master.CurrentArea.SceneName);
		Assert.InRange(X, 432, 448);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MapUncoversTilesPausesAndShowsMarkersByFlag()
	{
		BootToTitle();
		CoreSystems.GlobalGameData.allValidMapTiles.RemoveAll(t => t.x == 2);   // map column 2 is outside the world
		Play();
		tk2dRuntime.TileMap.Layer fog = CoreSystems.MapManager.GetComponent<tk2dTileMap>().Layers[0];
		// Before walking, tile 1 differs from tiles 2 and 3.
		Assert.Equal(new[] { -1, 0, 0 }, new[] { fog.GetTile(1, 0), fog.GetTile(2, 0), fog.GetTile(3, 0) });
		Walk(1, () => X > 200);   // map tiles 2 and 3
		Assert.Equal(new[] { -1, 32, -1 }, new[] { fog.GetTile(1, 0), fog.GetTile(2, 0), fog.GetTile(3, 0) });
		// Column 2 was removed from the valid tiles, so it is never recorded, and only tiles 1 and
		// 3 count.
		Assert.Equal(new[] { "1,0", "3,0" }, CoreSystems.GameData.uncoveredMapTiles.Select(t => t.ToString()));
		Assert.Equal(2, CoreSystems.GameDataUtil.gameStats.MapTilesUncovered);

		Press("Escape");
		// The map screen pauses the game and hides the HUD.
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("Total Completion: 3.28 %", GUILayout.Drawn);   // 2 of 60 tiles, 0 of 1 powerup
		Assert.DoesNotContain("(box HPIcon)", GUILayout.Drawn);
		float time = Master.ElapsedGameTime;
		GUILayout.Click("RESUME");
		Engine.Frames(5);
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain("[RESUME]", GUILayout.Drawn);
		Assert.Contains("(box HPIcon)", GUILayout.Drawn);
		// Game time runs again after the resume.
		Assert.True(Master.ElapsedGameTime > time);

		GameObject shown = new GameObject("Marker Sprite");
		MapMarker marker = new GameObject("Marker").AddComponent<MapMarker>();
		marker.requireKey = "door.open"; marker.removeOnKey = "boss.dead"; marker.markerObject = shown;
		CoreSystems.MapManager.mapMarkers = new[] { marker };
		Engine.Frame();
		// Without its required flag the marker stays hidden.
		Assert.False(shown.activeSelf);
		Master.FlagChanged("door.open", true);
		Assert.True(shown.activeSelf);
		Master.FlagChanged("boss.dead", true);
		// The remove flag hides the marker even though its required flag is still set.
		Assert.False(shown.activeSelf);

		MapManager map = CoreSystems.MapManager;   // quitting leaves none of the map's kept objects behind
		Press("Escape");
		GUILayout.Click("QUIT GAME");
		Engine.Frames(3);
		Assert.True(map.mapMarker == null && map.playerIndicator == null && map.backDrop == null && map.mapCamera == null);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HudShowsWeaponsStonesHammersTimeAndWarnsAtLowHp()
	{
		BootToTitle();
		PlayerData unlocks = CoreSystems.GameDataUtil.PlayerData;
		Hammer first = unlocks.HammerInventory[0].Hammer;
		Hammer fire = Engine.CreatePrefab("Fire Hammer").AddComponent<Hammer>();
		fire.Type = PowerupType.fire_hammer; fire.HammerSprite = first.HammerSprite;
		fire.HammerHudIcon = new Texture { name = "FireHud" }; fire.HammerHudSelectedIcon = new Texture { name = "FireHudSelected" };
		// A second hammer entry is added so that the HUD shows the fire hammer's selected icon.
		unlocks.HammerInventory = new[] { unlocks.HammerInventory[0], new HammerConfiguration { Hammer = fire } };
		Play(d =>
		{
			d.SetGameOptions("CharA", "Normal", false, true, 100);
			d.SetSavePoint("Area1", 1, 3725.678f, 15, 3, 7, 1, 1);
			foreach (PowerupType t in new[] { PowerupType.grenades, first.Type, PowerupType.fire_hammer })
				d.TakePowerup(new PowerupConfiguration { Key = t.ToString(), PowerupType = t });
		});
		// 3725.678 s is 1 h 2 min 5.7 s; only the prefix is checked, because frames keep adding
		// time.
		Assert.StartsWith("TIME: 01:02:0", GUILayout.Drawn[0]);
		// The HUD values must match the save: 15 HP, 3 grenades, 7 gold and 1 soul stone, with the
		// fire hammer selected.
		Assert.Equal(new[] { "(box HPIcon)", "15", "(box GrenadesIcon)", "3", "(box GoldIcon)", "7", "(box SoulStoneIcon)", "1",
			"(box HammerHud)", "(box FireHudSelected)" }, GUILayout.Drawn.Skip(1));

		int beeps = Sounds().Count(s => s == "hp-warning-beep");
		Assert.True(beeps > 0);
		Engine.Frames(153);
		// The next 153 frames, about 3.06 s, must add exactly three beeps at this HP.
		Assert.Equal(beeps + 3, Sounds().Count(s => s == "hp-warning-beep"));
		Color flash = CoreSystems.MainCamera.GetComponent<FadeUtil>().black.color;
		// The low-HP warning tints the fade overlay red.
		Assert.True(flash.r == 1 && flash.g == 0);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PowerupIsTakenWithInfoBoxAndStaysTaken()
	{
		Play();
		// The trigger is removed so the walk left reaches the artifact and not a dialogue.
		UnityEngine.Object.Destroy(Child("Dialogue Trigger"));
		Walk(-1, () => Master.isDisplayingDialogOrInfoBox);   // onto the gold artifact
		Assert.Equal(new[] { "You found a Small Gold Artifact !", "It is worth 100 gold." }, GUILayout.Drawn.Skip(4).Take(2));
		Assert.Contains("take-powerup", Sounds());
		Assert.Equal(100, Player.currentGold);
		// Taking the powerup records it both as taken and as a set flag.
		Assert.True(CoreSystems.GameDataUtil.isPowerupTaken("Area1.goldArtifact"));
		Assert.True(CoreSystems.GameDataUtil.getFlagState("Area1.goldArtifact"));
		Assert.Equal(1, CoreSystems.GameDataUtil.gameStats.PowerupsTaken);
		Press("Escape");   // the info box keeps the game paused, with no map screen over it
		Assert.Equal(0f, Time.timeScale);
		Assert.DoesNotContain("[RESUME]", GUILayout.Drawn);
		Press("Next");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Master.isDisplayingDialogOrInfoBox);

		// Re-entering Area1 must not rebuild the taken artifact or grant its gold again.
		Master.MoveToArea("Area1", 1, false, FadeType.Black, null, null);
		for (int i = 0; i < 100 && Master.MoveLock; i++) Engine.Frame();
		Assert.True(Child("Gold Artifact") == null);
		Assert.Equal(100, Player.currentGold);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PowerupKindsGiveTheirGainsAndSlotTakesFetchItem()
	{
		Play();
		PowerupType hammer = CoreSystems.PlayerData.HammerInventory[0].Hammer.Type;
		AddPrefab("Battery");
		foreach (PowerupType t in new[] { PowerupType.life_max_up, PowerupType.grenades, PowerupType.grenades_max_up,
			PowerupType.gold_artifact_large, PowerupType.soulstone, hammer, PowerupType.battery })
		{
			Powerup item = new GameObject(t.ToString()).AddComponent<Powerup>();
			item.isFetchItem = t == PowerupType.battery;
			Master.TakePowerup(new PowerupConfiguration { Key = "k." + t, PowerupType = t, FetchItemSpritePrefabName = "Battery", Powerup = item }, "it", "");
			// Each powerup opens an info box, which Next closes before the next one.
			Press("Next");
		}
		Assert.Equal(125, CoreSystems.PlayerData.MaxHp);
		Assert.Equal(10, Player.GetComponent<GrenadeWeaponComponent>().Ammo);
		Assert.Equal(500, Player.currentGold);
		Assert.Equal(1, Player.currentSoulStones);
		Assert.True(CoreSystems.PlayerData.HammerInventory[0].IsUnlocked);
		Assert.True(CoreSystems.GameData.carriesFetchItem);
		Assert.Equal("Battery(Clone)", Player.AnchorFetchItem.transform.GetChild(0).gameObject.name);

		Button slot = new GameObject("Slot").AddComponent<Button>();
		slot.transform.position = new Vector3(X, 0, 0);
		slot.ButtonConfig = new ButtonConfiguration { Key = "slot", ButtonType = ButtonType.SlotBattery, ConnectedKeys = new List<string> { "door" }, ConnectedTo = new List<GameObject>() };
		slot.Sprites = new[] { Engine.CreatePrefab("slotbatterypassive"), Engine.CreatePrefab("slotbatteryactive") };
		slot.batteryActivationEffectPrefab = Engine.CreatePrefab("Spark");
		slot.toggleOnSound = new AudioClip { name = "slot-on" };
		Engine.Frames(3);
		Assert.False(CoreSystems.GameData.carriesFetchItem);
		// Within 3 frames the slot at the player's feet consumes the battery and removes its
		// sprite.
		Assert.Equal(0, Player.AnchorFetchItem.transform.childCount);
		// The slot sets its own flag and the flag of each connected key.
		Assert.True(CoreSystems.GameDataUtil.getFlagState("slot") && CoreSystems.GameDataUtil.getFlagState("door"));
		Assert.Empty(Engine.Errors);
	}

	class AfterDialogue : Sequence
	{
		/// <summary>
		/// Marks itself done as soon as it is triggered, so the test can see when the dialogue ends
		/// and hands over.
		/// </summary>
		public override void triggerSequence() { isDone = true; }
	}

	[Fact]
	public void DialogueFreezesPlayerStepsThroughEndsAndPlacesMarker()
	{
		Play(null, false, Character.CharB);
		Trigger trigger = Child("Dialogue Trigger").GetComponent<Trigger>();
		Dialogue talk = trigger.prefab.GetComponent<Dialogue>();
		// The first branch is kept and a CharB branch is added, whose placeholders must appear
		// filled in as asserted below.
		talk.dialogues = new[] { talk.dialogues[0], new DialogueBranch { character = Character.CharB, steps = new[] {
			new DialogueStep { text = "Hello, %8." }, new DialogueStep { text = "Take %2 HP and %10 gold." } } } };
		talk.music = new AudioClip { name = "dialog-theme", length = 30 };
		talk.addMapMarker = true;
		talk.markerLocation = new Tile2(2, 0);
		AfterDialogue after = new GameObject("After").AddComponent<AfterDialogue>();
		trigger.sequence = after;
		// Waits for any track change to finish before the dialogue starts its music.
		for (int i = 0; i < 500 && CoreSystems.SoundManager.isChangingTrack; i++) Engine.Frame();   // the area music has faded in

		Walk(-1, () => Master.isDisplayingDialogOrInfoBox);
		Assert.Contains("Hello, Heroine.", GUILayout.Drawn);
		Assert.Contains("Narrator", GUILayout.Drawn);
		Assert.Contains("[Enter]", GUILayout.Drawn);
		Assert.Contains("dialog-start", Sounds());
		Assert.True(CoreSystems.SoundManager.isInDialogMode);
		float x = X, time = Master.ElapsedGameTime;
		Walk(-1, () => false, 60);   // while the dialogue music fades in
		// While the dialogue shows, the held axis moves nothing and game time stands still.
		Assert.Equal(x, X);
		Assert.Equal(time, Master.ElapsedGameTime);
		Press("Escape");   // no map screen over a dialogue
		Assert.DoesNotContain("[RESUME]", GUILayout.Drawn);
		Press("Next");
		Assert.Contains("Take 25 HP and 500 gold.", GUILayout.Drawn);
		Assert.Contains("dialog-next", Sounds());
		Assert.False(after.isDone);
		// The last Next closes the dialogue, triggers the sequence and places the marker at tile
		// (2, 0), 16 units from -2000.
		Press("Next");
		Assert.False(Master.isDisplayingDialogOrInfoBox);
		Assert.True(after.isDone);
		Assert.Contains("dialog-end", Sounds());
		Assert.Equal(new Vector3(-1984, -2000, -2), CoreSystems.MapManager.mapMarker.transform.position);
		Engine.Frames(60);
		// Sixty frames after the dialogue the area music is back.
		Assert.False(CoreSystems.SoundManager.isInDialogMode);
		Assert.True(CoreSystems.SoundManager.IsPlayingMusic);

		Walk(1, () => X > 130);   // reaching the marker's map tile removes it
		// The removed marker is moved to -2040 on y and hasMapMarker is cleared.
		Assert.Equal(new Vector3(-2000, -2040, -2), CoreSystems.MapManager.mapMarker.transform.position);
		Assert.False(CoreSystems.GameData.hasMapMarker);

		talk.specialTime = 0.5f;
		// A special dialog shows without the Enter prompt and is gone after 0.5 s.
		Master.displaySpecialDialog(talk);
		Engine.Frame();
		Assert.Contains("Hello, Heroine.", GUILayout.Drawn);
		Assert.DoesNotContain("[Enter]", GUILayout.Drawn);
		Engine.Frames(30);
		Assert.DoesNotContain("Hello, Heroine.", GUILayout.Drawn);
		Assert.Empty(Engine.Errors);
	}

	static GhostNPC Ghost(float x)
	{
		GameObject g = Boot.Obj("Ghost", null, x, 24);
		Boot.Box(g, new Vector3(16, 32, 16), true);
		// Each call builds a fresh ghost at x, using the same vanish sound and effect.
		return Boot.Add<GhostNPC>(g, n => { n.vanishSound = new AudioClip { name = "ghost-vanish" }; n.effectPrefab = Engine.CreatePrefab("Puff"); });
	}

	[Fact]
	public void GhostVanishesForSoulStoneOnceNoDialogueIsLeft()
	{
		Play(d => { d.SetGameOptions("CharA", "Normal", false, false, 100); d.SetSavePoint("Area1", 1, 0, 100, 0, 0, 0, 1); });
		GhostNPC ghost = Ghost(136);
		ghost.dialogTrigger = new GameObject("Talk").AddComponent<Trigger>();   // not talked to yet
		// While a dialogue trigger is still attached, walking past leaves the ghost in place.
		Walk(1, () => X > 160);
		Assert.True(ghost != null);
		UnityEngine.Object.Destroy(ghost.dialogTrigger);
		Walk(-1, () => ghost == null || X < 110);
		Assert.True(ghost == null);
		// The vanish spends the player's soul stone, leaving 0.
		Assert.Equal(0, Player.currentSoulStones);
		Assert.True(CoreSystems.GameDataUtil.getFlagState("Area1.ghost.8,1"));
		Assert.Equal(new[] { "Area1.ghost.8,1" }, CoreSystems.GameData.savedGhostKeys);
		Assert.Contains("ghost-vanish", Sounds());
		GhostNPC stoneless = Ghost(200);   // no soul stone left for it
		Walk(1, () => X > 230);
		Assert.True(stoneless != null);

		GhostNPC again = Ghost(136);   // as the area builds it on a later visit
		Engine.Frame();
		// A ghost whose key is already saved removes itself within one frame.
		Assert.True(again == null);
		Assert.Empty(Engine.Errors);
	}

	static void Room(string scene, int index)
	{
		GameObject root = Boot.Obj(scene, null, 0, 0);
		Boot.TileMap(root, 4, 4, "1", "2");
		// Each room is a teleporter room with the given index and empty mechanics, so entering it
		// has nothing else to set up.
		Boot.Add<Area>(root, a =>
		{
			a.SceneName = scene;
			a.areaSettings = new AreaSettings { isTeleporterRoom = true, teleporterRoomIndex = index };
			a.worldMapAnchor = new Tile2(0, 0);
			a.Mechanics = new Mechanics { Buttons = new List<ButtonConfiguration>(), Doors = new List<DoorConfiguration>(), flagListeners = new List<FlagListener>() };
			a.FluidBodies = new List<FluidBody>();
			a.Powerups = new List<PowerupConfiguration>();
		});
	}

	[Fact]
	public void TeleporterRoomsRecordOnceAndCycleByIndex()
	{
		Play();
		Assert.Null(CoreSystems.GameData.teleportRoomsFound);   // Area1 is no teleporter room
		Room("RoomA", 1);
		Room("RoomE", 5);
		Room("RoomC", 3);
		Engine.Frame();
		Room("RoomA", 1);
		// Building RoomA a second time makes it current again but does not record it twice.
		Engine.Frame();
		Assert.Equal("RoomA", Master.CurrentArea.SceneName);
		Assert.Equal(new[] { "RoomA", "RoomE", "RoomC" }, CoreSystems.GameData.teleportRoomsFound.Select(r => r.sceneName));
		GameDataUtil util = CoreSystems.GameDataUtil;
		// Rooms cycle by index, not by discovery order: 1 goes to 3 (RoomC), 3 goes to 5 (RoomE),
		// and 5 wraps to 1 (RoomA).
		Assert.Equal(new[] { "RoomC", "RoomE", "RoomA" }, new[] { util.getNextTeleportRoom(1), util.getNextTeleportRoom(3), util.getNextTeleportRoom(5) });
		Assert.True(util.hasAtLeastTwoTeleportRooms());
		Assert.Empty(Engine.Errors);
	}
}
