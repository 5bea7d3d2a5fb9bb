/*
 * Keeps at most one pickup as a child. Start spawns the first without sound; OnPickedUp clears the
 * flag and, after a random frequencyInterval delay, spawns another with sound.
 */
using System.Collections;
using UnityEngine;

public class Spawner : MonoBehaviour {
	public Transform pickupPrefab;

	public Rangef frequencyInterval = new Rangef(5, 10);

	private bool spawned = false;

	public void Start () {
		StartCoroutine(Spawn(false));
	}

	public void OnPickedUp() {
		spawned = false;
		StartCoroutine(SpawnOnTimer());
	}

	public IEnumerator SpawnOnTimer() {
		yield return new WaitForSeconds(frequencyInterval.random);
		StartCoroutine(Spawn(true));
	}

	public IEnumerator Spawn(bool playAudio) {
		// The flag makes calls while a pickup exists do nothing.
		if(!spawned) {
			spawned = true;

			if(playAudio)
				audio.Play();

			float time = 0.3f;

			Transform pickup = (Instantiate(pickupPrefab, transform.position, transform.rotation) as Transform);
			pickup.parent = transform;

			float t = 0.0f;
			// Growth from 0.01 to full scale over 0.3 s stops early if the pickup is destroyed
			// mid-grow.
			while(pickup != null && t < time) {
				pickup.localScale = Vector3x.Berp(new Vector3(0.01f,0.01f,0.01f), Vector3.one, t/time);
				t += Time.deltaTime;
				yield return null;
			}

			// Snaps to full size, since the last step's t/time stays below 1.
			if(pickup != null)
				pickup.localScale = Vector3.one;
		}
	}

	public void OnDrawGizmos() {
		Gizmos.DrawIcon (transform.position, "Powerup.tif");
	}
}
