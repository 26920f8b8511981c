// Plain stand-in for Unity's legacy animation and particle systems, not the real thing: only timing, nothing moves or is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1;   // seconds
	}

	public class AnimationState
	{
		public float time;     // where the next Play of this clip starts
		public float length;
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		[System.NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[System.NonSerialized] AnimationState playing;
		[System.NonSerialized] float startTime;

		// Stand-in only: registers a clip for Play(name) and this[name].
		public void AddClip(AnimationClip c) { clips.Add(c); }

		// The state of a registered clip (or of `clip`), null for an unknown name.
		public AnimationState this[string clipName]
		{
			get
			{
				AnimationState s;
				if (clipName == null) return null;
				if (states.TryGetValue(clipName, out s)) return s;
				AnimationClip c = clips.Find(x => x != null && x.name == clipName);
				if (c == null && clip != null && clip.name == clipName) c = clip;
				if (c == null) return null;
				return states[clipName] = new AnimationState { length = c.length };
			}
		}

		// True while the playing clip's length of scaled time has not passed.
		public bool isPlaying
		{
			get { return playing != null && Time.time - startTime < playing.length; }
		}

		public void Play()
		{
			if (clip != null) Play(clip.name);
		}

		public void Play(string clipName)
		{
			AnimationState s = this[clipName];
			if (s == null) return;
			playing = s;
			startTime = Time.time - s.time;
			s.time = 0;
		}

		public void Stop() { playing = null; }
	}

	public class ParticleSystem : Component
	{
		public float duration = 1;   // seconds
		public float emissionRate;
		public float startSize;
		public bool enableEmission = true;
		[System.NonSerialized] float startTime = Time.time;

		// True for duration seconds of scaled time after this (or a particle system below it) was made.
		public bool IsAlive()
		{
			foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>())
				if (Time.time - p.startTime < p.duration) return true;
			return false;
		}
	}
}
