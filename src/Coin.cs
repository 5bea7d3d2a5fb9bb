/*
 * When a car picks it up, spawns an effect, adds 100 to the car's bonus and marks its
 * ParticleZoneite component Dead.
 */
using UnityEngine;

public class Coin : MonoBehaviour {
	public Transform effect;
	[HideInInspector]
	public bool dead = false;

	public void OnPickedUp (Car car) {
		Instantiate(effect, transform.position, Quaternion.identity);
		car.bonus+= 100;
		GetComponent<ParticleZoneite>().Dead = true;

	}
}
