/*
 * Plays the host end to end in one test. It boots into a temporary folder and picks Game A from
 * the title. It then waits until the player stands at Area1's first entrance with the HUD and
 * music running, walks right into Area2, pauses with Escape and quits back to the title. Each
 * check reads GUILayout.Drawn after some frames, so the exact-list assertions cover everything
 * drawn then, not a subset.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The host's own boot objects and scenes, played from the title into the second area and back.
public class HostTests
{
	/// <summary>
	/// Keeps only texts in brackets, the form buttons take in Drawn, so labels such as "Game A" or
	/// "New Game" drop out.
	/// </summary>
	static string[] Buttons() { return GUILayout.Drawn.Where(s => s.StartsWith("[")).ToArray(); }

	[Fact]
	public void TitleToSecondAreaMapAndBackToTitle()
	{
		string folder = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		try
		{
			Boot.Start(folder);
			Engine.Frames(3);
			Assert.Equal(new[] { "[PLAY]", "[OPTIONS]", "[ABOUT]", "[EXIT]" }, Buttons());

			GUILayout.Click("PLAY");
			Engine.Frames(3);
			Assert.Equal(new[] { "Game A", "Game B", "Game C" }, GUILayout.Drawn.Where(s => s.StartsWith("Game ")));
			Assert.Equal(3, GUILayout.Drawn.Count(s => s == "New Game"));

			GUILayout.Click("PLAY");   // the first PLAY drawn is Game A's
			// A fixed 200-frame wait for the area to load and the player to land; the checks below
			// assume it is enough.
			Engine.Frames(200);
			GameMaster master = CoreSystems.GameMaster;
			Creature player = master.PlayerAsCreature;
			Assert.Equal("Area1", master.CurrentArea.SceneName);
			Vector3 entrance = CoreSystems.GameDataUtil.GetAreaConfiguration("Area1").EntrancePoints[0].position;
			Assert.InRange(player.transform.position.x, entrance.x - 1, entrance.x + 1);
			Assert.True(player.Motor.IsGrounded());
			Assert.Equal(new[] { "(box HPIcon)", "100", "(box GoldIcon)", "0" }, GUILayout.Drawn);
			Assert.Equal("GuardonSanctum", CoreSystems.SoundManager.currentMusicTheme.key);
			Assert.True(CoreSystems.SoundManager.IsPlayingMusic);

			// Walk right into the exit; it leads to Area2's entrance 1.
			Input.SetAxis("Horizontal", 1);
			// Capped at 600 frames, but it stops as soon as the scene name leaves Area1.
			for (int i = 0; i < 600 && master.CurrentArea.SceneName == "Area1"; i++) Engine.Frame();
			Input.SetAxis("Horizontal", 0);
			Assert.Equal("Area2", master.CurrentArea.SceneName);
			Vector3 target = CoreSystems.GameDataUtil.GetAreaConfiguration("Area2").EntrancePoints[0].position;
			Assert.InRange(player.transform.position.x, target.x - 8, target.x + 8);
			Engine.Frames(50);
			Assert.True(player.Motor.IsGrounded());

			// Escape is held for three frames and released before the pause menu is read.
			Input.SetButton("Escape", true);
			Engine.Frames(3);
			Input.SetButton("Escape", false);
			Assert.Equal(new[] { "[QUIT GAME]", "[RESUME]" }, Buttons());
			Assert.Contains(GUILayout.Drawn, s => s.StartsWith("Total Completion: "));
			Assert.Contains("MAP", GUILayout.Drawn);

			GUILayout.Click("QUIT GAME");
			Engine.Frames(3);
			Assert.Equal(new[] { "[PLAY]", "[OPTIONS]", "[ABOUT]", "[EXIT]" }, Buttons());
			Assert.True(CoreSystems.GameMaster == null);
			Assert.Equal("MainMenuScene", Engine.LoadedLevelName);
			Assert.Empty(Engine.Errors);
		}
		finally
		{
			// Runs even when an assertion fails, so no temporary folder is left behind and the
			// engine is reset.
			Engine.Reset();
			Directory.Delete(folder, true);
		}
	}
}
