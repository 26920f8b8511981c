/*
 * Covers the title and game menus, each test booting the host into its own temporary folder that
 * Dispose removes after resetting the engine. Menus are driven by clicking drawn texts and
 * stepping frames, then checked against the exact texts drawn, the music theme, the settings file
 * and the stored save slots. Save writes a GameData shaped as a played game into a slot. PlaySave
 * marks the slots before the target completed, so the target's PLAY is the first one drawn.
 * KillPlayer destroys the player and waits for the main menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Title menu, options, save slots, settings, game over, win and credits, from Boot.Start.
public class MenuTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "menu-" + Guid.NewGuid().ToString("N"));

	public MenuTests() { Directory.CreateDirectory(dir); }

	public void Dispose() { Engine.Reset(); Directory.Delete(dir, true); }

	static string[] Buttons() { return GUILayout.Drawn.Where(s => s.StartsWith("[")).ToArray(); }

	/// <summary>
	/// Three frames by default let the menu redraw before Drawn is read; callers pass 80 when a
	/// click loads a game.
	/// </summary>
	static void Click(string text, int frames = 3) { GUILayout.Click(text); Engine.Frames(frames); }

	// The one live T, through the stand-in's own lookup (the game never searches for objects).
	static T Live<T>() { return Peek.Live<T>().SingleOrDefault(); }

	[Fact]
	public void TitleOptionsAboutAndExit()
	{
		Boot.Start(dir);
		Engine.Frames(3);
		SoundManager sound = CoreSystems.SoundManager;
		Assert.Equal("titlescreen", sound.currentMusicTheme.key);
		Assert.True(sound.IsPlayingMusic);
		Assert.Equal(new[] { "[PLAY]", "[OPTIONS]", "[ABOUT]", "[EXIT]" }, Buttons());

		Click("OPTIONS");
		Assert.Equal(new[] { "[x] Music - Enabled", "[x] SFX - Enabled", "[BACK]" }, GUILayout.Drawn);
		Click("Music - Enabled");
		// Unchecking music stops the playing theme at once; unchecking SFX turns enableSound off.
		Assert.False(sound.IsPlayingMusic);
		Click("SFX - Enabled");
		Assert.Equal(new[] { "[ ] Music - Disabled", "[ ] SFX - Disabled", "[BACK]" }, GUILayout.Drawn);
		Assert.False(sound.enableSound);
		Click("BACK");
		Click("ABOUT");
		Assert.Contains("Official Homepage:", GUILayout.Drawn);
		Click("BACK");
		Assert.Equal(new[] { "[PLAY]", "[OPTIONS]", "[ABOUT]", "[EXIT]" }, Buttons());

		Click("EXIT");
		Assert.True(Engine.QuitRequested);
		// Changing music and SFX in the options menu does not lead to settings.xml being written
		// on EXIT.
		Assert.False(File.Exists(Path.Combine(dir, "settings.xml")));
		Assert.Empty(Engine.Errors);
	}

	// A save as a played game leaves it: not new, in Area2 at entrance 1, 13 map tiles uncovered.
	static GameData Save(SaveSlot slot, Action<GameData> set)
	{
		GameData d = new GameData();
		// ClearNewGame marks the data as not new. That is why the slot list shows completion and
		// time for this save, not "New Game".
		d.init();
		d.ClearNewGame();
		d.SetGameOptions("CharA", "Normal", false, false, 80);
		// 3725.678 s is 1 h 2 min 5.678 s, drawn as "01:02:05.67". The tests later expect gold 55,
		// soul stones 2 and hp 80 from this save.
		d.SetSavePoint("Area2", 1, 3725.678f, 80, 0, 55, 0, 2);
		// The first 13 valid map tiles are uncovered; this feeds the map exploration share of the
		// completion figure.
		for (int i = 0; i < 13; i++) d.UncoverMapTile(CoreSystems.GlobalGameData.allValidMapTiles[i]);
		set(d);
		PersistenceManager.SaveGameData(d, slot);
		return d;
	}

	[Fact]
	public void SaveSlotsListClearCancelAndConfirm()
	{
		Boot.Start(dir);
		Engine.Frames(3);
		GameData b = Save(SaveSlot.B, d => { });
		Save(SaveSlot.C, d => d.SetGameCompleted());
		// Computed with the same calculation the menu uses, so the drawn line must match this
		// format exactly.
		string completion = string.Format("Completion:  {0:0.00} %", GameDataUtil.calculateGameStats(b).CompletionPercentage * 100f);
		Click("PLAY");
		// A completed slot, C here, has no PLAY, only CLEAR; an empty slot has no CLEAR.
		Assert.Equal(new[] { "Game A", "New Game", "[PLAY]",
			"Game B", completion, "Time      :  01:02:05.67", "[CLEAR]", "[PLAY]",
			"Game C Completed!", completion, "Time      :  01:02:05.67", "[CLEAR]", "[BACK]" }, GUILayout.Drawn);

		Click("CLEAR");
		Assert.Equal(new[] { "Clear Game B ?", "Game B", completion, "Time      :  01:02:05.67", "[CANCEL]", "[CONFIRM]" }, GUILayout.Drawn);
		Click("CANCEL");
		// Drawn entries 4 to 7 belong to Game B, where CLEAR must appear again after the cancel.
		Assert.Contains("[CLEAR]", GUILayout.Drawn.Skip(4).Take(4));
		Click("CLEAR");
		Click("CONFIRM");
		Assert.Equal(new[] { "Game B", "New Game", "[PLAY]" }, GUILayout.Drawn.Skip(3).Take(3));
		// Confirming rewrites slot B as a new game, not only its menu entry.
		Assert.True(PersistenceManager.LoadGameData(SaveSlot.B).NewGame);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void PlayStartsNewGameOrContinuesSave()
	{
		Boot.Start(dir);
		Engine.Frames(3);
		Click("PLAY");
		// The second click hits the first PLAY drawn, Game A's, which is empty, so a new game
		// starts with START_HP.
		Click("PLAY", 80);
		GameData data = CoreSystems.GameData;
		Assert.Equal(new[] { "CharA", "Normal" }, new[] { data.character, data.suit });
		Assert.Equal(CoreSystems.Constants.START_HP, data.hp);
		Assert.Equal(CoreSystems.Constants.START_HP, CoreSystems.GameMaster.PlayerAsCreature.currentHp);
		Assert.Empty(Engine.Errors);

		// Boots again and continues slot A from the save just written, in Area2.
		PlaySave(dir, SaveSlot.A, d => { });
		Creature player = CoreSystems.GameMaster.PlayerAsCreature;
		Assert.Equal(new[] { 55, 2, 80 }, new[] { player.currentGold, player.currentSoulStones, player.currentHp });
		Assert.Equal("Area2", CoreSystems.GameMaster.CurrentArea.SceneName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SettingsLoadAtStartAndSaveWhenDirty()
	{
		string file = Path.Combine(dir, "settings.xml");
		Boot.Start(dir);
		Engine.Frames(3);
		GameSettings settings = CoreSystems.GameSettings;
		Assert.False(settings.isHardCoreModeUnlocked);
		GameObject core = CoreSystems.SoundManager.gameObject;
		// Pausing while the settings are not dirty writes nothing, and so does resuming after they
		// are marked dirty. Only the next pause writes the file and clears isDirty.
		core.SendMessage("OnApplicationPause", true);
		Assert.False(File.Exists(file));
		settings.isHardCoreModeUnlocked = settings.isDirty = true;
		core.SendMessage("OnApplicationPause", false);
		Assert.False(File.Exists(file));
		core.SendMessage("OnApplicationPause", true);
		Assert.False(settings.isDirty);

		Boot.Start(dir);
		Engine.Frames(3);
		Assert.True(CoreSystems.GameSettings.isHardCoreModeUnlocked);
		// Malformed XML makes the next boot fall back to defaults, without any entry in
		// Engine.Errors.
		File.WriteAllText(file, "<GameSettings><isDirty>");
		Boot.Start(dir);
		Engine.Frames(3);
		Assert.False(CoreSystems.GameSettings.isHardCoreModeUnlocked);
		Assert.Empty(Engine.Errors);
	}

	// The four stats lines the game over and win screens draw.
	static string[] Stats(GameStats s, float time)
	{
		// Percentages are scaled by 100 and shown with two decimals, followed by the time through
		// formatSeconds.
		return new[] { "Total Completion\t:  " + string.Format("{0:0.00} %", s.CompletionPercentage * 100f),
			" - Items\t\t\t:  " + string.Format("{0:0.00} %", s.PowerupsPercentage * 100f),
			" - Map Exploration\t:  " + string.Format("{0:0.00} %", s.MapExplorationPercentage * 100f),
			"Time      \t\t\t:  " + CoreSystems.formatSeconds(time) };
	}

	// Boots, writes the slot (the ones above it completed, so its PLAY is the first), plays it and lets the player reach its area.
	static void PlaySave(string dir, SaveSlot slot, Action<GameData> set)
	{
		Boot.Start(dir);
		Engine.Frames(3);
		// Walks the enum from A up to the slot before the target.
		for (SaveSlot s = SaveSlot.A; s < slot; s++) Save(s, d => d.SetGameCompleted());
		Save(slot, set);
		Click("PLAY");
		Click("PLAY", 80);
	}

	static void KillPlayer()
	{
		UnityEngine.Object.Destroy(CoreSystems.GameMaster.PlayerObject);
		// Destroying the player object is enough to end the game; within 80 frames the main menu
		// scene is loaded.
		Engine.Frames(80);
		Assert.Equal("MainMenuScene", Engine.LoadedLevelName);
	}

	[Fact]
	public void GameOverOffersResumeOrHardcoreStats()
	{
		// NumberOfSaves = 1 makes the game over screen offer RESUME, which continues slot B in its
		// saved area.
		PlaySave(dir, SaveSlot.B, d => d.NumberOfSaves = 1);
		KillPlayer();
		Assert.Equal(new[] { "Game Over", "[RESUME]", "[EXIT]" }, GUILayout.Drawn);
		Click("RESUME", 80);
		Assert.Equal(SaveSlot.B, CoreSystems.GameDataSlot);
		Assert.Equal("Area2", CoreSystems.GameMaster.CurrentArea.SceneName);
		Assert.Empty(Engine.Errors);

		PlaySave(dir, SaveSlot.C, d => d.isHardCoreGame = true);
		KillPlayer();
		CurrentGameInfo info = CoreSystems.CurrentGameInfo;
		// The saved 3725.678 s plus a little over a second of play.
		Assert.InRange(info.lastGameTime, 3726f, 3730f);
		Assert.Equal(new[] { "Game Over", "Hardcore Mode - Stats:" }
			.Concat(Stats(GameDataUtil.calculateGameStats(CoreSystems.GameData), info.lastGameTime)).Append("[EXIT]"), GUILayout.Drawn);
		// A hardcore game over resets its slot to a new game. Slot B stays completed because this
		// PlaySave marked A and B completed.
		Assert.True(PersistenceManager.LoadGameData(SaveSlot.C).NewGame);
		Assert.True(PersistenceManager.LoadGameData(SaveSlot.B).GameCompleted);
		Click("EXIT");
		Assert.Equal(new[] { "[PLAY]", "[OPTIONS]", "[ABOUT]", "[EXIT]" }, Buttons());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WinShowsStatsUnlocksModesAndRollsCredits()
	{
		PlaySave(dir, SaveSlot.A, d => { });
		CoreSystems.CurrentGameInfo.state = ReturnToMenuState.WinGame;
		CoreSystems.GameMaster.quitToMenu();
		Engine.Frames(3);
		// The win screen shows the saved time exactly, 3725.678 s.
		Assert.Equal(new[] { "You made it!" }.Concat(Stats(GameDataUtil.calculateGameStats(CoreSystems.GameData), 3725.678f))
			.Append("[NEXT]"), GUILayout.Drawn);
		Click("NEXT");
		GameSettings settings = CoreSystems.GameSettings;
		// The first win unlocks both modes and marks the settings dirty, so settings.xml exists
		// after EXIT below.
		Assert.True(settings.isHardCoreModeUnlocked && settings.isSpeedRunModeUnlocked && settings.isDirty);
		Assert.Equal("endgame", CoreSystems.SoundManager.currentMusicTheme.key);
		Assert.False(Live<MainMenu>().backgroundObject.activeSelf);
		CreditsRoll roll = Live<CreditsRoll>();
		float y = roll.transform.position.y;
		Engine.Frames(10);
		// At 0.02 s a frame, ten frames move the roll by 10 × 0.02 × scrollSpeed.
		Assert.Equal(y + 10 * 0.02f * roll.scrollSpeed, roll.transform.position.y, 3);
		roll.transform.position = new Vector3(0, roll.stopAtY - 0.5f, 0);
		Engine.Frames(5);
		// Started just short of stopAtY, the roll advances one step in five frames and then holds.
		Assert.Equal(roll.stopAtY - 0.5f + 0.02f * roll.scrollSpeed, roll.transform.position.y, 3);
		Click("Skip");
		Assert.True(roll == null);
		Assert.Equal("titlescreen", CoreSystems.SoundManager.currentMusicTheme.key);
		Assert.True(Live<MainMenu>().backgroundObject.activeSelf);
		Click("EXIT");
		Assert.True(File.Exists(Path.Combine(dir, "settings.xml")));
		Assert.Empty(Engine.Errors);
	}

	// An unsaved normal game offers no RESUME; a later win, with the modes already unlocked, leaves the settings clean.
	[Fact]
	public void UnsavedGameOverAndSecondWin()
	{
		PlaySave(dir, SaveSlot.A, d => { });
		KillPlayer();
		Assert.Equal(new[] { "Game Over", "[EXIT]" }, GUILayout.Drawn);
		// Without any save the game over offers no RESUME, and slot A keeps its saved data.
		Assert.False(PersistenceManager.LoadGameData(SaveSlot.A).NewGame);

		Click("EXIT");
		Click("PLAY");
		Click("PLAY", 80);
		GameSettings settings = CoreSystems.GameSettings;
		settings.isHardCoreModeUnlocked = true;
		CoreSystems.CurrentGameInfo.state = ReturnToMenuState.WinGame;
		CoreSystems.GameMaster.quitToMenu();
		Engine.Frames(3);
		Click("NEXT");
		// With hard-core mode already unlocked, a win unlocks nothing more and leaves isDirty
		// false, yet credits still roll.
		Assert.False(settings.isDirty || settings.isSpeedRunModeUnlocked);
		Assert.NotNull(Live<CreditsRoll>());
		Assert.Empty(Engine.Errors);
	}

	// Quick spawn (a tester's setting) skips the title and continues the configured slot at its scene and entrance;
	// the cursor hides after the mouse stays still and shows again when it moves.
	[Fact]
	public void QuickSpawnAndIdleCursor()
	{
		Boot.Start(dir);
		Engine.Frame();
		GlobalGameSetings quick = CoreSystems.GlobalGameSetings;
		// Set after the first frame, and slot B saved, before the menu reads them in the frames
		// that follow.
		quick.loadQuickspawnLocationOnStartup = true;
		quick.quickSpawnUseSaveSlot = SaveSlot.B;
		Save(SaveSlot.B, d => { });
		quick.quickSpawnScene = "Area1";
		quick.quickSpawnEntranceIndex = 2;
		Engine.Frames(3);
		Assert.Equal(new[] { "Loading ..." }, GUILayout.Drawn);
		Engine.Frames(80);
		Assert.Equal(SaveSlot.B, CoreSystems.GameDataSlot);
		Assert.Equal("Area1", CoreSystems.GameMaster.CurrentArea.SceneName);
		// Entrance 2 of Area1 puts the player at x 440.
		Assert.Equal(440f, CoreSystems.GameMaster.PlayerObject.transform.position.x, 0);
		Assert.True(Screen.showCursor);
		// 150 frames is 3 s of game time with the mouse still; any mouse move shows the cursor
		// again on the next frame.
		Engine.Frames(150);
		Assert.False(Screen.showCursor);
		Input.SetMousePosition(new Vector3(10, 10, 0));
		Engine.Frame();
		Assert.True(Screen.showCursor);
		Assert.Empty(Engine.Errors);
	}
}
