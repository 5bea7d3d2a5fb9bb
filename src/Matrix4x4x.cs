using UnityEngine;

public class Matrix4x4x
{
	/// <summary>
	/// Scales about origin instead of about zero, so origin stays where it is.
	/// </summary>
	public static Matrix4x4 ScaleAtOrigin(Vector3 origin, Vector3 scale)
	{
		return Matrix4x4.TRS(origin, Quaternion.identity, scale) * Matrix4x4.TRS(origin * -1, Quaternion.identity, Vector3.one);
	}
}
