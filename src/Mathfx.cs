using UnityEngine;

/// <summary>
/// Easing curves over floats; value runs from 0 to 1 and is clamped.
/// </summary>
public class Mathfx
{
	// Smooth start and end.
	public static float Hermite(float start, float end, float value)
	{
		value = Mathf.Clamp01(value);
		return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
	}

	public static float Lerp(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, value);
	}

	// Fast change at first that slows as it reaches end.
	public static float Exponential(float start, float end, float value)
	{
		value = Mathf.Clamp01(value);
		float eased = value >= 1.0f ? 1.0f : 1.0f - Mathf.Pow(2.0f, -10.0f * value);
		return start + (end - start) * eased;
	}

	// A hop: start at both ends, end at the top halfway.
	public static float DragBounce(float start, float end, float value)
	{
		value = Mathf.Clamp01(value);
		return start + (end - start) * Mathf.Sin(value * Mathf.PI);
	}
}
