/*
 * Plays named songs on the attached AudioSource, each an optional one-shot intro followed by an
 * optional main clip. Play stops any running PlayHelper coroutine and starts a new one, which
 * fades the current clip out, plays the intro to its end, then starts the main clip, looping if
 * asked. FadeVolume stores its target and duration in fields, then runs a separate fade toward
 * that target scaled by volume and the current song's modifier. Instance finds the scene's Jukebox
 * on first use and caches it statically.
 */
using System.Collections;
using UnityEngine;


[System.Serializable]
public class Song {
	public string name = string.Empty;
	public AudioClip intro;
	public AudioClip main;
	public float volumeModifier = 1;
}


[RequireComponent(typeof(AudioSource))]
public class Jukebox : MonoBehaviour {
	public static Jukebox _instance;
	public Song[] songs;
	public float volume = 1;
	
	private Song currentSong = null;
	/// <summary>
	/// True only while PlayHelper is between finding a song and starting its main clip; Play uses
	/// it to stop that coroutine.
	/// </summary>
	private bool playLock = false;
	private float to = 0;
	private float length = 1;
	private IEnumerator playing;
	

	public void Play(string name, bool loop, float fadeOutLength) {
		if(playLock) {
			StopCoroutine(playing);
		}
		playing = PlayHelper(name, loop, fadeOutLength);
		StartCoroutine(playing);
	}


	public void Play(string name, bool loop) {
		Play(name, loop, 0.5f);
	}


	public IEnumerator PlayHelper(string name, bool loop, float fadeOutLength) {
		Song song = GetSongByName(name);
		if(song == null) {
			Debug.LogWarning("Couldn't find song \""+name+"\" to play.");
			yield break;
		}
		currentSong = song;
		
		playLock = true;
		// A fade shorter than one frame is skipped and the clip simply stops.
		if(audio.isPlaying && fadeOutLength > Time.deltaTime) {
			//Fade out
			float oldVolume = audio.volume;
			float newVolume = 0;
			float timer = 0;
			
			while(timer < fadeOutLength) {
				timer += Time.deltaTime;
				audio.volume = Mathfx.Exponential(oldVolume, newVolume, timer/fadeOutLength);
				audio.maxVolume = audio.volume;
				yield return null;
			}
		}
		audio.Stop();
		
		
		//Intro
		if(song.intro) {
			audio.loop = false;
			audio.clip = song.intro;
			audio.volume = volume*song.volumeModifier;
			audio.maxVolume = audio.volume;
			audio.Play();
			while(audio.isPlaying) {
				yield return null;
			}
		}

		//Main
		if(song.main) {
			audio.loop = loop;
			audio.clip = song.main;
			audio.volume = volume*song.volumeModifier;
			audio.maxVolume = audio.volume;
			audio.Play();
		}

		playLock = false;
	}
	
	
	public void FadeVolume(float toIn, float lengthIn) {
		to = toIn;
		length = lengthIn;
		StartCoroutine(FadeVolumeHelper());
	}
	
	
	public IEnumerator FadeVolumeHelper() {
		float timer = 0;
		float songModifier = 1;
		if(currentSong != null) {
			songModifier = currentSong.volumeModifier;
		}
		float from = audio.volume;
		
		while(timer < length) {
			timer += Time.deltaTime;
			// Each frame eases from the starting volume toward the scaled target, kept within
			// 0..1.
			audio.volume = Mathf.Clamp(Mathfx.Lerp(from, to*songModifier*volume, timer/length), 0, 1);
			yield return null;
		}
		
		// Lands exactly on the target; for example, to 0.5, volume 1 and modifier 0.8 give 0.4.
		audio.volume = Mathf.Clamp(to*volume*songModifier, 0, 1);
	}


	public Song GetSongByName(string name) {
		for(int i = 0, l = songs.Length; i < l; i++) {
			if(songs[i].name == name) {
				return songs[i];
			}	
		}
		return null;
	}
	
	
	public static Jukebox Instance() {
		if(!_instance) {
			_instance = (Jukebox)FindObjectOfType(typeof(Jukebox));
			if(!_instance) {
				Debug.LogError("There must be one Jukebox script in the scene.");
			}
		}
		return _instance;
	}


	public void OnApplicationQuit() {
		_instance = null;
	}
	
	
	public void Main() {}
}
