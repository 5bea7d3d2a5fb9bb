using UnityEngine;

public class Colorx
{
	/// <summary>
	/// Blends each channel from a to b; t is clamped to 0..1.
	/// </summary>
	public static Color Slerp(Color a, Color b, float t)
	{
		return Color.Lerp(a, b, t);
	}
}
