/*
 * Activates a Zone when its collider enters this trigger and deactivates it on exit.
 */
using UnityEngine;

[System.Serializable]
public class ZoneBoss : MonoBehaviour
{

	public void OnTriggerEnter(Collider other)
	{
		Zone zone = other.GetComponent(typeof(Zone)) as Zone;

		if(zone)
			zone.Activate();
	}
	
	public void OnTriggerExit(Collider other)
	{
		Zone zone = other.GetComponent(typeof(Zone)) as Zone;

		if(zone)
			zone.Deactivate();
	}
}
