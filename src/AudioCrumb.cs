using UnityEngine;

/// <summary>
/// A clip and its volume, played as a 2D one-shot.
/// </summary>
[System.Serializable]
public class AudioCrumb
{
	public AudioClip clip;
	public float volume = 1.0f;

	public void Play()
	{
		if (clip)
			AudioSourcex.PlayClipAtPosition(clip, Vector3.zero, volume, 1.0f);
	}
}
