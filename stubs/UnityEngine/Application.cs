// A plain stand-in for the Unity engine's Application, Time, Screen, Input and Debug, not the real thing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
	public static class Application {
		// Scene loads happen at the end of the frame (Engine.RegisterScene gives the builders).
		public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }

		public static void Quit() {
			foreach (Behaviour b in Object.FindLive<Behaviour>()) Engine.Message(b, "OnApplicationQuit", null, false);
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		public static string dataPath { get; set; } = Directory.GetCurrentDirectory() + "/Data";
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
	}

	// Simulated clocks: every frame lasts 0.02 s.
	public static class Time {
		internal static double now;
		internal static double realtime;

		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return 0.02f * timeScale; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float realtimeSinceStartup { get { return (float)realtime; } }
		// Scaled time since the start (sum of deltaTime).
		internal static float time { get { return (float)now; } }

		internal static void Reset() { now = 0; realtime = 0; timeScale = 1f; }
	}

	public static class Screen {
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static bool showCursor { get; set; } = true;

		internal static void Reset() { width = 1280; height = 720; showCursor = true; }
	}

	public enum KeyCode { Escape = 27 }

	// The host sets what is held; down and up hold during the first frame after the change.
	public static class Input {
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector3 mouse;

		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
		public static bool GetButtonUp(string buttonName) { return up.Contains(buttonName); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static Vector3 mousePosition { get { return mouse; } }

		// Stand-in only: buttons and keys (KeyCode.Escape is the button "Escape").
		public static void SetButton(string name, bool isHeld) {
			if (isHeld && held.Add(name)) down.Add(name);
			if (!isHeld && held.Remove(name)) up.Add(name);
		}
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetMousePosition(Vector3 position) { mouse = position; }

		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); axes.Clear(); mouse = Vector3.zero; }
	}

	// Writes to standard error; errors are also kept in Engine.Errors.
	public static class Debug {
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) {
			Console.Error.WriteLine("Error: " + message);
			Engine.Errors.Add(message == null ? "null" : message.ToString());
		}
	}
}
