/*
 * Holds a pickup's icon, sound crumb, powerup type and alive flag, with no behaviour.
 */
using UnityEngine;

public class Pickup : MonoBehaviour {
	public Texture2D graphic;
	public AudioCrumb crumb;

	public PowerupType powerupType = PowerupType.Attack;

	[HideInInspector]
	public bool alive = true;
}
