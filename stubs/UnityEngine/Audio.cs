// Plain stand-in for Unity's audio, not the real thing: no sound, only what would be playing and for how long.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length = 1;   // seconds
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		[SerializeField] float vol = 1;
		public float volume { get { return vol; } set { vol = System.Math.Max(0f, System.Math.Min(1f, value)); } }   // kept in 0..1
		public bool loop;
		// Stand-in only: every clip given to PlayOneShot, so tests can see sounds played.
		[System.NonSerialized] public List<AudioClip> oneShots = new List<AudioClip>();
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startTime;

		// True after Play until Stop or Pause, or until a non-looping clip's length of scaled time has passed.
		public bool isPlaying
		{
			get { return playing && clip != null && (loop || Time.time - startTime < clip.length); }
		}

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop() { playing = false; }

		public void Pause() { playing = false; }

		public void PlayOneShot(AudioClip c) { oneShots.Add(c); }
	}
}
