using UnityEngine;

/// <summary>
/// A float range: random picks a value inside it, Lerp walks from min to max.
/// </summary>
[System.Serializable]
public class Rangef
{
	public float min;
	public float max;

	public Rangef(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public float random
	{
		get { return Random.Range(min, max); }
	}

	public float Lerp(float t)
	{
		return Mathf.Lerp(min, max, t);
	}
}
