/*
 * Holds field of view, velocity, angular velocity, type and length as data, with no behaviour.
 */
using UnityEngine;
using System;

[Serializable]
public class Vantage : MonoBehaviour {
	
	//Field of View
	public float fieldOfView = 90.0f;
	public float fieldOfViewVelocity = 0.0f;
	
	//Position
	public Vector3 velocity;
	
	//Rotation
	public Vector3 angularVelocity;
	
	public int type = 0;
	public float length = 2.0f;
	
}
