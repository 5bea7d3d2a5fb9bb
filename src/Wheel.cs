using UnityEngine;

// this class is used to store additional information on the wheel and reference the wheel objects
[System.Serializable]
public class Wheel {

	public Transform axleTransform;
	public Transform wheelTransform;
	public Transform suspensionTransform;

	public int wheelTypeIndex = 0;
	public bool steering = false;
	public bool driven = false;

	
	// internal used values:
	
	[HideInInspector]
	public float tangentalSpeed = 0;
	
	/// <summary>
	/// Set each physics step by the wheel raycast; false means neither particles nor skid marks
	/// should be spawned for this wheel.
	/// </summary>
	[HideInInspector]
	public bool hasContact = false;
	
	[HideInInspector]
	public Vector3 contactPoint = Vector3.zero;
	
	[HideInInspector]
	public Vector3 contactNormal = Vector3.up;

	[HideInInspector]
	public bool isSkidding = false;
	
	/// <summary>
	/// -1 means no skid mark to continue, so the next mark starts a new strip; reset whenever the
	/// wheel stops skidding or leaves the ground.
	/// </summary>
	[HideInInspector]
	public int lastSkidMarkIndex = -1;
	
	[HideInInspector]
	public float skidMarkTimer = 0;
	
	[HideInInspector]
	public float skidMarkRate = 0.1f;
	
	[HideInInspector]
	public int particleCount = 0;
	
	/// <summary>
	/// Rewritten every frame by Car.Update from the terrain under the car; the uphill value is used
	/// instead while the car's nose points upward.
	/// </summary>
	[HideInInspector]
	public float tangentalDragConstant = 0.01f;
	
	[HideInInspector]
	public float tangentalUphillDragConstant = 0.1f;
}
