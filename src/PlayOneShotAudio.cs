/*
 * Plays the clip once at this object's position when it starts, with a random pitch from the
 * range. It then sets the rolloff on the returned source.
 */
using UnityEngine;

[System.Serializable]
public class PlayOneShotAudio : MonoBehaviour
{
    public AudioClip clip;
    public Rangef pitch = new Rangef(0.95f, 1.05f);
    public float volume = 1.0f;
    public float rolloffFactor = 0.1f;

    void Start ()
    {
        var source = AudioSourcex.PlayClipAtPosition(clip, transform.position, volume, pitch.random);

        source.rolloffFactor = rolloffFactor;
    }

    public void Main () {}
}
