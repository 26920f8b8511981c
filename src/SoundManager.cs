/*
 * Central audio player with three sources: area music on this object's own source, dialog music on
 * a secondary one, and one-shot effects on a third, the last two created in Start. Music comes in
 * themes. Update counts play time outside dialog mode and, once a theme's timePerTrack is
 * exceeded, ChangeMusicTrack picks another random track and fades between them. The fades are
 * coroutines that share the isBusy flag: a fade started while another runs does nothing, and
 * callers poll isBusy to wait. Sound effects are dropped when out of range or when a clip of the
 * same name played within sfxFilterTime.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


[System.Serializable]
public class MusicTheme {
	
	public string key;
	public AudioClip[] Tracks;
	public float timePerTrack;
	
}

public class SoundManager : MonoBehaviour {
	
	public bool enableSound = true;
	
	public bool enableMusic = true;
	
	public MusicTheme[] MusicThemes;
	
	/// <summary>
	/// Minimum real-time seconds between two plays of clips with the same name.
	/// </summary>
	public float sfxFilterTime = 0.05f;
	
	/// <summary>
	/// Set while a fade coroutine runs. Other fades that start meanwhile do nothing, and
	/// ChangeMusicTrack and FadeDialogToArea wait for it to clear.
	/// </summary>
	public bool isBusy;
	
	/// <summary>
	/// Keeps Update from starting another ChangeMusicTrack every frame while one is in progress.
	/// </summary>
	public bool isChangingTrack;
	
	/// <summary>
	/// Set when dialog music starts and cleared only at the end of FadeDialogToArea; while it is
	/// set, the track timer pauses and no track change begins.
	/// </summary>
	public bool isInDialogMode;
	
	private AudioSource sfxAudioSource;
	public float sfxAudioVolume;
	
	private AudioSource secondaryMusicSource;
	
	/// <summary>
	/// Name of the clip on the main source. It is used to skip replaying that clip and to avoid
	/// picking it again, and becomes null after a fade-out or stop.
	/// </summary>
	public string currentlyPlayingMusic;
	
	public float currentMusicCounter;
	
	public MusicTheme currentMusicTheme;
	
	public float currentMusicVolumeLevel;
	
	
	/// <summary>
	/// Turning music off stops the main source at once; turning it on restarts nothing until the
	/// next PlayMusic call.
	/// </summary>
	public bool EnableMusic {
		get { return enableMusic; }
		set {
			enableMusic = value;
			if(!enableMusic) {
				if(IsPlayingMusic) {
					audio.Stop();
					currentlyPlayingMusic = null;
				}
			} else {
			}			
		}
	}
	
	public bool IsPlayingMusic {
		get {
			return audio.isPlaying;
		}
	}
	
	void Start () {
		// Adds an AudioSource when this object has none, because every music method works through
		// the audio property.
		if(audio == null) {
			this.gameObject.AddComponent<AudioSource>();
		}
		
		GameObject sfxAudioObject = new GameObject();
		sfxAudioObject.name = "Sfx AudioSource";
		
		sfxAudioSource = sfxAudioObject.AddComponent<AudioSource>();
		// The effect volume is copied once here; later changes to sfxAudioVolume do not reach the
		// source.
		sfxAudioSource.volume = sfxAudioVolume;
		
		GameObject musicAudioObject = new GameObject();
		musicAudioObject.name = "Secondary Music AudioSource";
		
		secondaryMusicSource = musicAudioObject.AddComponent<AudioSource>();
		
		
		// The throttle dictionary is created only here, so PlaySoundEffect depends on Start having
		// run.
		sfxTimeFilter = new Dictionary<string, float>();
			
		GameObject.DontDestroyOnLoad(sfxAudioObject);
		GameObject.DontDestroyOnLoad(musicAudioObject);
	}
	
	public Dictionary<string, float> sfxTimeFilter;
	
	void Update() {
		// Only count the seconds in the area if we're out of Buy screens etc...
		if(!isInDialogMode) {
			currentMusicCounter += Time.deltaTime;
		}
		
		// A track change starts only with an active theme, its time exceeded, no change already
		// running, and dialog mode off.
		if(currentMusicTheme != null && currentMusicCounter > currentMusicTheme.timePerTrack && !isChangingTrack && !isInDialogMode) {
			StartCoroutine(ChangeMusicTrack());
		}
	}
	
	public bool EnableAudio {
		get { return enableMusic; }
		set {
			// The setter applies one value to both flags and stops playing music whichever way it
			// is set.
			enableSound = value;
			enableMusic = value;
			if(IsPlayingMusic) {
				audio.Stop();
				currentlyPlayingMusic = null;
			}
		}
	}
	
	/// <summary>
	/// Themes are matched by the enum's name. With no match, the theme is cleared so Update stops
	/// switching tracks, and the null-clip overload fades the music out over 1 second.
	/// </summary>
	public void PlayAreaMusic(MusicTrackKey key) {
		foreach(MusicTheme theme in MusicThemes) {
			if(theme.key == key.ToString()) {
				PlayMusicTheme(theme);
				return;
			}
		}
		// Fade out current music, and leave no theme to change tracks!
		currentMusicTheme = null;
		PlayAreaMusic((AudioClip)null);
		return;
	}
	
	public void PlayMusicTheme(MusicTheme theme) {		
		// Requesting the same theme again is ignored, so the current track keeps playing. A new
		// theme stops every coroutine on this component, including fades and dialog transitions,
		// and resets both flags, because a stopped coroutine never clears them itself.
		if(currentMusicTheme != theme) {
			StopAllCoroutines();
			isBusy = false;
			isChangingTrack = false;

			currentMusicTheme = theme;
			
			StartCoroutine(ChangeMusicTrack());
		}
	}
	
	/// <summary>
	/// A null clip fades the music out instead of playing. A clip whose name matches the playing
	/// one is ignored; otherwise it starts and the counter resets, so timePerTrack counts from this
	/// start.
	/// </summary>
	public void PlayAreaMusic(AudioClip audioClip) {
		if(audioClip == null) {
			StartCoroutine(FadeOutMusic(1f));
			currentlyPlayingMusic = null;
			currentMusicCounter = 0f;
			return;
		}
		
		if(audioClip.name == currentlyPlayingMusic) {
			return;
		}
		
		currentlyPlayingMusic = audioClip.name;
		PlayMusic(audioClip);
		
		currentMusicCounter = 0f;
	}
	
	/// <summary>
	/// Dialog music starts silent and looping, then FadeAreaToDialog crossfades to it. Dialog mode
	/// is set even with music disabled, which pauses track changes.
	/// </summary>
	public void PlayDialogMusic(AudioClip audioClip) {
		secondaryMusicSource.volume = 0f;
		secondaryMusicSource.clip = audioClip;
		secondaryMusicSource.loop = true;
		if(enableMusic) {
			secondaryMusicSource.Play();
		}
		isInDialogMode = true;
		
		StartCoroutine(FadeAreaToDialog(CoreSystems.Constants.SOUND_DEFAULT_FADETIME));
		
	}
	public void ReturnFromDialogMusic() {
		StartCoroutine(FadeDialogToArea(CoreSystems.Constants.SOUND_DEFAULT_FADETIME));
	}
	
	/// <summary>
	/// Rerolls a random pick once per frame until its name differs from the current clip. Playing
	/// music fades out over four times the default fade time, and the coroutine waits for isBusy to
	/// clear. The new clip then starts at volume 0 and fades in over the same span. A theme with no
	/// tracks only fades out.
	/// </summary>
	private IEnumerator ChangeMusicTrack() {
		if(currentMusicTheme != null && !isChangingTrack) {
			isChangingTrack = true;
			
			if(currentMusicTheme.Tracks != null && currentMusicTheme.Tracks.Length > 0) {				
				if(currentMusicTheme.Tracks.Length > 0) {
	
					AudioClip nextTrack = currentMusicTheme.Tracks[Random.Range(0, currentMusicTheme.Tracks.Length)];
					while(nextTrack.name == currentlyPlayingMusic) {
						nextTrack = currentMusicTheme.Tracks[Random.Range(0, currentMusicTheme.Tracks.Length)];
						yield return new WaitForEndOfFrame();
					}
					
					if(audio.isPlaying) {
						// FadeOutMusic clears currentlyPlayingMusic, so the PlayAreaMusic call
						// below will not skip the new clip.
						StartCoroutine(FadeOutMusic(CoreSystems.Constants.SOUND_DEFAULT_FADETIME * 4f));
						while(isBusy) {
							yield return new WaitForEndOfFrame();
						}
					}
					
					// Zeroed before play because FadeOutMusic leaves the volume at 1 when it ends.
					audio.volume = 0f;
					PlayAreaMusic(nextTrack);
					
					StartCoroutine(FadeInMusic(CoreSystems.Constants.SOUND_DEFAULT_FADETIME * 4f));
					while(isBusy) {
						yield return new WaitForEndOfFrame();
					}	

				}				
			} else {	
				if(audio.isPlaying) {
					StartCoroutine(FadeOutMusic(CoreSystems.Constants.SOUND_DEFAULT_FADETIME));
					while(isBusy) {
						yield return new WaitForEndOfFrame();
					}	
				}
				
			}
		}
		// Cleared on every path, so Update can start the next change.
		isChangingTrack = false;
		yield return null;
	}
	
	
	/// <summary>
	/// Linear ramp from 1 down to 0 regardless of the starting volume; e.g. fadeTime 2 with 0.5 s
	/// elapsed gives 0.75. At the end the source is stopped and reset to volume 1 with no clip.
	/// </summary>
	private IEnumerator FadeOutMusic(float fadeTime) {
		if(!isBusy) {
			isBusy = true;
			
			float fadeCounter 		= 0f;
			while(fadeCounter < fadeTime) {
				fadeCounter 		+= Time.deltaTime;
				float progress 		= fadeCounter / fadeTime;
				audio.volume 		= (1f - progress);
				yield return new WaitForEndOfFrame();
			}
			
			audio.Stop();
			
			audio.volume 			= 1f;
			audio.clip				= null;
			currentlyPlayingMusic 	= null;
			
			isBusy = false;
		}
	}
	
	/// <summary>
	/// Linear ramp from 0 to 1; with fadeTime 4 and 1 s elapsed the volume is 0.25.
	/// </summary>
	private IEnumerator FadeInMusic(float fadeTime) {
		if(!isBusy) {
			isBusy = true;
			
			float fadeCounter 		= 0f;
			while(fadeCounter < fadeTime) {
				fadeCounter 		+= Time.deltaTime;
				float progress 		= fadeCounter / fadeTime;
				audio.volume 		= (progress);
				yield return new WaitForEndOfFrame();
			}
			
			isBusy = false;
		}
	}
	
	/// <summary>
	/// Crossfades the main source down as the dialog source rises, then pauses the main source
	/// rather than stopping it so it can resume later. If another fade holds isBusy, nothing
	/// happens and the area music stays at full volume.
	/// </summary>
	private IEnumerator FadeAreaToDialog(float fadeTime) {
		if(!isBusy) {
			isBusy = true;
			
			float fadeCounter 		= 0f;

			while(fadeCounter < fadeTime) {
				fadeCounter 				+= Time.deltaTime;
				float progress 				= fadeCounter / fadeTime;
				audio.volume 				= (1f - progress);
				secondaryMusicSource.volume = progress;
				yield return new WaitForEndOfFrame();
			}
			
			audio.volume 				= 0;
			audio.Pause();
			
			isBusy = false;
		}
	}
	
	/// <summary>
	/// The area music resumes from its paused point and the dialog flag clears only after the fade
	/// ends. A running fade is waited out first.
	/// </summary>
	private IEnumerator FadeDialogToArea(float fadeTime) {
		while(isBusy) {
			yield return new WaitForEndOfFrame();
		}
		if(!isBusy) {
			isBusy = true;
			
			float fadeCounter 		= 0f;
			
			audio.volume			= 0;
			audio.Play();
			
			while(fadeCounter < fadeTime) {
				fadeCounter 				+= Time.deltaTime;
				float progress 				= fadeCounter / fadeTime;
				audio.volume 				= (progress);
				secondaryMusicSource.volume = (1f - progress);
				yield return new WaitForEndOfFrame();
			}
			
			// Stopping resets the dialog source, so the next PlayDialogMusic starts its clip from
			// the beginning.
			secondaryMusicSource.Stop();
			
			isInDialogMode = false;
			
			isBusy = false;
		}
	}
	
	/// <summary>
	/// The current clip is stopped before enableMusic is checked, so with music disabled this call
	/// still silences the main source. The clip is assigned before the null check, so a null clip
	/// leaves the source empty.
	/// </summary>
	public void PlayMusic(AudioClip audioClip) {
		if(audio.isPlaying) {
			audio.Stop();
		}
		
		if(!enableMusic) {
			return;
		}
		
		audio.clip = audioClip;
		if(audio.clip == null) {
			Debug.LogWarning("music clip was null");
			return;
		}
		audio.loop = true;
		audio.Play();
	}
	
	
	public void PlaySoundEffect(AudioClip[] audioClips, Vector3 worldPosition) {
		if(audioClips == null || audioClips.Length <= 0) {
			return;
		}
		
		try {
			// Random.Range with int bounds excludes the upper bound, so each index from 0 to
			// Length-1 can be picked.
			PlaySoundEffect(audioClips[UnityEngine.Random.Range(0, audioClips.Length)], worldPosition);
		} catch {
			if(audioClips == null) {
				Debug.LogError("audioClips == null");
			} else {
				Debug.LogError("audioClips length:"+audioClips.Length);
			}
		}
	}
	
	/// <summary>
	/// Returns true before GameMaster exists, so early sounds are not filtered. Otherwise a sound
	/// is out of range only when its distance strictly exceeds SFX_RANGE_CHECK.
	/// </summary>
	public bool isInHearingRange(Vector3 worldPosition) {
		// if this is called before we've been created, don't filter it out
		if(CoreSystems.GameMaster == null) {
			return true;
		}
		
		if( CoreSystems.GameMaster.DistanceFromPlayer(worldPosition) > CoreSystems.Constants.SFX_RANGE_CHECK) {
			return false;
		}
		
		return true;
	}
	
	public void PlaySoundEffect(AudioClip audioClip, Vector3 worldPosition) {
		if(audioClip == null || !isInHearingRange(worldPosition)) {
			return;
		}
		
		// Throttles by clip name using real time, and a dropped request does not update the
		// timestamp. With a 0.05 filter, requests at 1.00, 1.03 and 1.06 play, drop and play. The
		// timestamp is recorded even when enableSound is off.
		if(sfxTimeFilter.ContainsKey(audioClip.name)) {
			if(sfxTimeFilter[audioClip.name] + sfxFilterTime > Time.realtimeSinceStartup) {
				return;
			} else {
				sfxTimeFilter[audioClip.name] = Time.realtimeSinceStartup;
			}
		} else {
			sfxTimeFilter.Add(audioClip.name, Time.realtimeSinceStartup);
		}
		
		PlaySoundEffect(audioClip);
	}
	
	/// <summary>
	/// Last gate before output: respects enableSound, and PlayOneShot lets overlapping effects
	/// share the single effect source.
	/// </summary>
	private void PlaySoundEffect(AudioClip audioClip) {
		if(!enableSound) {
			return;
		}
		
		if(audioClip == null) {
			Debug.LogWarning("audioClip: was null");
			return;
		}
		sfxAudioSource.PlayOneShot(audioClip);
	}
}
