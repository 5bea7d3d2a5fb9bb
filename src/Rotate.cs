/*
 * Turns the object to a random angle about the rotation axis, then spins it each frame at rotation
 * degrees per second.
 */
using UnityEngine;


//ATTACH THIS SCRIPT TO 3D OBJECT
[System.Serializable]
public class Rotate : MonoBehaviour
{
	public Vector3 rotation = Vector3.up;
	Transform myTransform;
	public void Start () 
	{
		transform.Rotate(Random.value*360 * rotation.normalized);
		myTransform = transform;
	}
	
	public void Update () 
	{
		myTransform.Rotate(rotation*Time.deltaTime);
	}
}
