using UnityEngine;

/// <summary>
/// The camera's glow settings; the renderer reads them to draw the glow.
/// </summary>
[System.Serializable]
public class CustomGlowEffect : MonoBehaviour
{
	public Color glowTint = Color.white;
	public float glowIntensity = 1.0f;
}
