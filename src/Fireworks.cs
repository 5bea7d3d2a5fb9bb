using UnityEngine;

/// <summary>
/// The end-of-game fireworks: Toggle switches its emitters, SendBurst fires one burst from each.
/// </summary>
[System.Serializable]
public class Fireworks : MonoBehaviour
{
	public void Toggle(bool on)
	{
		foreach (ParticleEmitter emitter in GetComponentsInChildren(typeof(ParticleEmitter)))
			emitter.emit = on;
	}

	public void SendBurst()
	{
		foreach (ParticleEmitter emitter in GetComponentsInChildren(typeof(ParticleEmitter)))
			emitter.Emit();
	}
}
