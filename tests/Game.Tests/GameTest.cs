global using static Peek;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Base of the tests: a fresh save folder, and a new game whose player stands in the host's Area1.
public abstract class GameTest : IDisposable
{
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(folder);
		Probe.Started.Clear();
	}

	public void Dispose()
	{
		Engine.Reset();
		Directory.Delete(folder, true);
	}

	protected static Creature Player() { return CoreSystems.GameMaster == null ? null : CoreSystems.GameMaster.PlayerAsCreature; }

	// Boots (then lets the test swap scenes), starts a new game on slot A and runs until the player stands.
	protected Creature NewGame(Action scenes = null)
	{
		Boot.Start(folder);
		if (scenes != null) scenes();
		Engine.Frames(3);
		CoreSystems.startNewGame(SaveSlot.A, false, false, Character.CharA, CharacterSuit.Normal);
		for (int i = 0; i < 300 && (Player() == null || Player().Motor == null || !Player().Motor.IsGrounded()); i++) Engine.Frame();
		Engine.Frames(10);
		return Player();
	}
}

// Records the objects that started, so a test can see what a spawner made.
public class Probe : MonoBehaviour
{
	public static readonly List<Probe> Started = new List<Probe>();
	void Start() { Started.Add(this); }
}

// Reads what the game keeps private, or the stand-in internal, where a test must look.
public static class Peek
{
	public static object Private(object o, string field) { return o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o); }

	// The sound effects played so far, from the SoundManager's private effects source.
	public static List<string> Sounds() { return ((AudioSource)Private(CoreSystems.SoundManager, "sfxAudioSource")).oneShots.Select(c => c.name).ToList(); }

	// Every live T, through the stand-in's own lookup (the game never searches for objects).
	public static T[] Live<T>()
	{
		MethodInfo find = typeof(UnityEngine.Object).GetMethod("FindLive", BindingFlags.Static | BindingFlags.NonPublic);
		return ((List<T>)find.MakeGenericMethod(typeof(T)).Invoke(null, null)).ToArray();
	}
}
