/*
 * Serializable bundle of a field-of-view value, distance and name.
 */
using UnityEngine;

[System.Serializable]
public class FieldOfViewData
{
	public float fov = 80.0f;
	public float distance = 4.0f;
	
	public string name = "Default";
}
