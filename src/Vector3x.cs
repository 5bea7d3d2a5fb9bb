using UnityEngine;

/// <summary>
/// Easing curves between two points; value runs from 0 to 1 and is clamped.
/// </summary>
public class Vector3x
{
	// Overshoots end, swings back and settles on it.
	public static Vector3 Berp(Vector3 start, Vector3 end, float value)
	{
		value = Mathf.Clamp01(value);
		float eased = 1.0f - (1.0f - value) * (1.0f - value) * Mathf.Cos(value * Mathf.PI * 3.0f);
		return start + (end - start) * eased;
	}

	// Eases out: fast start, slow end.
	public static Vector3 Sinerp(Vector3 start, Vector3 end, float value)
	{
		value = Mathf.Clamp01(value);
		return Vector3.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
	}

	// Eases in: slow start, fast end.
	public static Vector3 Coserp(Vector3 start, Vector3 end, float value)
	{
		value = Mathf.Clamp01(value);
		return Vector3.Lerp(start, end, 1.0f - Mathf.Cos(value * Mathf.PI * 0.5f));
	}

	public static Vector3 Hermite(Vector3 start, Vector3 end, float value)
	{
		value = Mathf.Clamp01(value);
		return Vector3.Lerp(start, end, value * value * (3.0f - 2.0f * value));
	}
}
