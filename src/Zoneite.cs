using UnityEngine;

/// <summary>
/// Something a Zone switches on while the ZoneBoss is inside it; refCount counts the active zones
/// it belongs to.
/// </summary>
[System.Serializable]
public class Zoneite : MonoBehaviour
{
	[HideInInspector]
	public int refCount = 0;

	public virtual void OnActivatedZone()
	{
	}

	public virtual void OnDeactivatedZone()
	{
	}
}
