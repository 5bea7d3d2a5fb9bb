using UnityEngine;

/// <summary>
/// Switches its particle emitter with the zone. Setting Dead is how a taken pickup leaves: the
/// particles stop, the Spawner it hangs under is told, and the object goes.
/// </summary>
[System.Serializable]
public class ParticleZoneite : Zoneite
{
	public override void OnActivatedZone()
	{
		particleEmitter.emit = true;
	}

	public override void OnDeactivatedZone()
	{
		particleEmitter.emit = false;
	}

	public bool Dead
	{
		set
		{
			if (!value)
				return;
			if (particleEmitter)
				particleEmitter.emit = false;
			if (transform.parent) {
				Spawner spawner = transform.parent.GetComponent<Spawner>();
				if (spawner)
					spawner.OnPickedUp();
			}
			Destroy(gameObject);
		}
	}
}
