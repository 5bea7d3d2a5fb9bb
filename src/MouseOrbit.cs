/*
 * Each LateUpdate, while target is set and orbit is on, mouse movement turns yaw x and pitch y,
 * with y clamped to yMinLimit..yMaxLimit. The camera is then placed distance units behind the
 * target along that rotation, facing it. Start takes both angles from the current rotation, so the
 * first frame doesn't jump.
 */
using UnityEngine;

/// <summary>
/// Circles the camera about the target as the mouse moves, while orbit is on.
/// </summary>
[System.Serializable]
public class MouseOrbit : MonoBehaviour
{
	public Transform target;
	public float distance = 10.0f;
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;
	public float yMinLimit = -20.0f;
	public float yMaxLimit = 80.0f;
	public bool orbit = true;

	private float x = 0.0f;
	private float y = 0.0f;

	public void Start()
	{
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
	}

	public void LateUpdate()
	{
		if (!target || !orbit)
			return;

		x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
		y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
		y = Mathf.Clamp(y, yMinLimit, yMaxLimit);

		Quaternion rotation = Quaternion.Euler(y, x, 0);
		transform.rotation = rotation;
		transform.position = rotation * new Vector3(0, 0, distance * -1) + target.position;
	}
}
