/*
 * On pickup, spawns an effect, adds 100 bonus, overwrites the car's held powerup with powerupType,
 * and marks ParticleZoneite Dead.
 */
using UnityEngine;

public class Powerup : MonoBehaviour {
	public Transform effect;

	public PowerupType powerupType = PowerupType.Attack;
	[HideInInspector]
	public bool dead = false;

	public void OnPickedUp (Car car) {
		Instantiate(effect, transform.position, Quaternion.identity);
		car.bonus+= 100;
		car.heldPowerup = powerupType;
		GetComponent<ParticleZoneite>().Dead = true;

	}
}
