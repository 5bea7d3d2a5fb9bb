using UnityEngine;

/// <summary>
/// Shows its renderer only while its zone is active.
/// </summary>
[System.Serializable]
public class RendererZoneite : Zoneite
{
	public override void OnActivatedZone()
	{
		renderer.enabled = true;
	}

	public override void OnDeactivatedZone()
	{
		renderer.enabled = false;
	}
}
