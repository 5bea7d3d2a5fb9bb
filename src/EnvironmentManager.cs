/*
 * Holds five particle emitters assigned in the inspector, reached through a static instance that
 * is found on first request and cleared when the application quits.
 */
using UnityEngine;

[System.Serializable]
public class EnvironmentManager : MonoBehaviour
{			
	public ParticleEmitter rockParticleEffect;
	public ParticleEmitter roadParticleEffect;
	public ParticleEmitter roadParticleEffect2;
	public ParticleEmitter snowParticleEffect;
	public ParticleEmitter grassParticleEffect;
	
	public static EnvironmentManager _instance;
	/// <summary>
	/// Searches the scene only while the cached instance is missing or destroyed; if none exists it
	/// logs an error and returns null.
	/// </summary>
	public static EnvironmentManager Instance()
	{
		if (!_instance)
		{
			_instance = (EnvironmentManager)FindObjectOfType(typeof(EnvironmentManager));
			if (!_instance)
				Debug.LogError("There must be one EnvironmentManager script in the scene.");
		}
		
		return _instance;
	}

	public void OnApplicationQuit()
	{
		_instance = null;
	}
}
