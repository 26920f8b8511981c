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
		internal Animation owner;
		float next, startTime;
		public float length;

		// On the playing clip, where it is, and setting it moves the clip there; else where its next Play starts.
		public float time
		{
			get { return owner.playing == this ? Time.time - startTime : next; }
			set { if (owner.playing == this) startTime = Time.time - value; else next = value; }
		}

		internal void Start() { startTime = Time.time - next; next = 0; }
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		[SerializeField] List<AnimationClip> clips = new List<AnimationClip>();
		[System.NonSerialized] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		[System.NonSerialized] internal AnimationState playing;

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
				return states[clipName] = new AnimationState { owner = this, length = c.length };
			}
		}

		// True while the playing clip's length of scaled time has not passed.
		public bool isPlaying
		{
			get { return playing != null && playing.time < playing.length; }
		}

		void Awake()
		{
			if (playAutomatically) Play();
		}

		public void Play()
		{
			if (clip != null) Play(clip.name);
		}

		public void Play(string clipName)
		{
			AnimationState s = this[clipName];
			if (s == null) return;
			s.Start();
			playing = s;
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
