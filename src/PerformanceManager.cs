using UnityEngine;

[System.Serializable]
public class PerformanceManager : MonoBehaviour
{
	// Use this for initialization
	public void Start () 
	{
		// activeTerrain is null in scenes without a terrain.
		Terrain t = Terrain.activeTerrain;
		if (t)
		{	
		}
	}
}
