/*
 * Plays the activation clip, sets car.shielded, and polls each frame until other code clears the
 * flag. It then plays the deactivate clip at the car's position and destroys itself.
 */
using System.Collections;
using UnityEngine;

public class Shield : MonoBehaviour {
	public AudioClip clip;
	public float clipVolume = 0.7f;
	public AudioClip deactivateClip;

	[HideInInspector]
	public Car car;

	public IEnumerator Start() {
		car = transform.root.GetComponent<Car>();

		AudioSource source = AudioSourcex.PlayClipAtTransform (clip, car.transform, clipVolume, Random.Range(0.9f, 1.1f));
		// A low rolloff keeps the shield sound audible far from the car.
		source.rolloffFactor = 0.1f;
		source.maxVolume = clipVolume;

		car.shielded = true;
		while (car.shielded) {
			yield return null;
		}

		source = AudioSourcex.PlayClipAtPosition (deactivateClip, car.transform.position, clipVolume, Random.Range(0.9f, 1.1f));
		source.rolloffFactor = 0.1f;
		source.maxVolume = clipVolume;

		Destroy(gameObject);
	}
}
