/*
 * Tests round-trips of saved GameData and the stats derived from it. Each test resets the engine,
 * points Application.dataPath at a new temporary Data folder, and deletes the whole tree in
 * finally. No test can therefore read another test's saves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Save slots and game stats, through the game's own PersistenceManager and GameDataUtil.
public class PersistenceTests
{
	/// <summary>
	/// Returns the parent of Data, because the save files are expected there, for example
	/// saveslot_b.xml directly under root.
	/// </summary>
	static string NewDataFolder()
	{
		// The GUID in N format makes each folder name unique per call.
		string root = Path.Combine(Path.GetTempPath(), "persistence-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(root, "Data"));
		Application.dataPath = Path.Combine(root, "Data");
		return root;
	}

	[Fact]
	public void SaveSlotRoundTripAndFallbacks()
	{
		Engine.Reset();
		string root = NewDataFolder();
		try
		{
			GameData data = new GameData();
			data.init();
			// Without ClearNewGame the loaded copy could not be checked for NewGame false.
			data.ClearNewGame();
			data.gold = 123;
			data.UncoverMapTile(new Tile2(3, 4));
			// The negative coordinate checks that the sign and the insertion order survive the
			// round trip.
			data.UncoverMapTile(new Tile2(-1, 7));
			data.TakePowerup(new PowerupConfiguration { Key = "area1.jump", PowerupType = PowerupType.double_jump });
			data.addFlag("area1.door");
			PersistenceManager.SaveGameData(data, SaveSlot.B);
			Assert.True(File.Exists(Path.Combine(root, "saveslot_b.xml")));

			GameData back = PersistenceManager.LoadGameData(SaveSlot.B);
			Assert.False(back.NewGame);
			Assert.Equal(123, back.gold);
			Assert.Equal(new[] { "3,4", "-1,7" }, back.uncoveredMapTiles.ConvertAll(t => t.ToString()));
			Assert.Equal("area1.jump", Assert.Single(back.takenPowerups).Key);
			Assert.Equal(PowerupType.double_jump, back.takenPowerups[0].PowerupType);
			Assert.Equal(new[] { "area1.door" }, back.flags);

			// Slot C was never written, so loading it must yield a fresh new game with no
			// uncovered tiles.
			GameData missing = PersistenceManager.LoadGameData(SaveSlot.C);
			Assert.True(missing.NewGame);
			Assert.Empty(missing.uncoveredMapTiles);

			// The truncated XML must load as a default new game, with 0 gold and no powerups, and
			// not as partial data.
			File.WriteAllText(Path.Combine(root, "saveslot_a.xml"), "<GameData><gold>12");
			GameData corrupt = PersistenceManager.LoadGameData(SaveSlot.A);
			Assert.True(corrupt.NewGame);
			Assert.Equal(0, corrupt.gold);
			Assert.Empty(corrupt.takenPowerups);
		}
		finally
		{
			Directory.Delete(root, true);
		}
	}

	[Fact]
	public void GameStatsCountTilesPowerupsAndGhosts()
	{
		Engine.Reset();
		string root = NewDataFolder();
		try
		{
			// Stats read their totals from the GlobalGameData reached through CoreSystems, so a
			// minimal core object is built by hand with 100 tiles, 10 powerups and 5 ghosts.
			GameObject core = new GameObject();
			CoreSystems systems = core.AddComponent<CoreSystems>();
			GlobalGameData global = core.AddComponent<GlobalGameData>();
			systems.globalGameData = global;
			global.allValidMapTiles = new List<Tile2>();
			global.powerupConfigurations = new List<PowerupConfiguration>();
			global.ghostKeys = new List<string>();
			// i % 10 and i / 10 give a 10 by 10 grid, so all 100 tiles are distinct.
			for (int i = 0; i < 100; i++) global.allValidMapTiles.Add(new Tile2(i % 10, i / 10));
			for (int i = 0; i < 10; i++) global.powerupConfigurations.Add(new PowerupConfiguration { Key = "p" + i });
			for (int i = 0; i < 5; i++) global.ghostKeys.Add("g" + i);
			// One frame lets the new components start before the stats are calculated.
			Engine.Frame();

			GameData data = new GameData();
			data.init();
			for (int i = 0; i < 30; i++) data.UncoverMapTile(global.allValidMapTiles[i]);
			data.TakePowerup(global.powerupConfigurations[0]);
			data.TakePowerup(global.powerupConfigurations[1]);
			data.SaveGhost("g0");

			GameStats stats = GameDataUtil.calculateGameStats(data);
			Assert.Equal(30, stats.MapTilesUncovered);
			Assert.Equal(100, stats.MapTilesTotal);
			Assert.Equal(2, stats.PowerupsTaken);
			Assert.Equal(10, stats.PowerupsTotal);
			Assert.Equal(1, stats.GhostsSaved);
			Assert.Equal(5, stats.GhostsTotal);
			// 30 of 100 tiles gives 0.3.
			Assert.Equal(0.3f, stats.MapExplorationPercentage);
			// Completion counts every item the same: (30 tiles + 2 powerups + 1 ghost) / (100 + 10
			// + 5) = 33 / 115.
			Assert.Equal(33f / 115f, stats.CompletionPercentage);
		}
		finally
		{
			Directory.Delete(root, true);
		}
	}
}
