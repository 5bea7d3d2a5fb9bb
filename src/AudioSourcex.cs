using UnityEngine;

/// <summary>
/// One-shot sounds: each gets an object of its own that removes itself when the clip ends.
/// </summary>
public class AudioSourcex
{
	public static AudioSource PlayClipAtTransform(AudioClip clip, Transform transform, float volume, float pitch)
	{
		AudioSource source = PlayClipAtPosition(clip, transform.position, volume, pitch);
		// Follows the transform while it plays.
		source.transform.parent = transform;
		return source;
	}

	public static AudioSource PlayClipAtPosition(AudioClip clip, Vector3 position, float volume, float pitch)
	{
		GameObject go = new GameObject("One shot audio");
		go.transform.position = position;
		AudioSource source = (AudioSource)go.AddComponent(typeof(AudioSource));
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		if (clip && SoundFX.on)
			source.Play();
		Object.Destroy(go, clip ? clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f) : 0.0f);
		return source;
	}
}
