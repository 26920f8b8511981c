// A plain stand-in for the Unity engine's coroutines and yield instructions, not the real thing.
using System.Collections;

namespace UnityEngine {
	public class YieldInstruction { }

	// Scaled time: it doesn't run out while timeScale is 0.
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// A running coroutine; the loop in Engine resumes it.
	public sealed class Coroutine : YieldInstruction {
		internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Nested }

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done, running;
		internal Wait wait;
		internal double until;
		internal int frame;
		internal Coroutine child, parent;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string method) {
			this.owner = owner;
			this.routine = routine;
			this.method = method;
		}
	}
}
