using UnityEngine;

// describes a wheel-type.
[System.Serializable]
public class WheelType {
	// shapes the suspension spring.
	public float suspensionSize = 0;
	
	// the constant of the spring.
	public float suspensionSpring = 0;
	
	// the constant of the shock absorber.
	public float suspensionShock = 0;
	
	// the orientation of the suspension-axis in the entity's local space
	public Vector3 suspensionAxis = Vector3.down;
	
	// the wheel's radius
	public float radius = 1;
	
	// the wheel's mass (influenses the acceration/deceleration impact and lateral impulse)
	public float mass = 0.1f;
		
	// describes this wheel types friction
	public WheelFriction forwardFriction;
	/// <summary>
	/// Each wheel type needs its own instances: Compute keeps usedFriction and slipping as state,
	/// so wheels sharing one type share this state.
	/// </summary>
	public WheelFriction sidewaysFriction;
	

	// used for the skid-marks only:
	public float width = 0.1f;
	
	// for internal use only
	
	// cache of 360 divided by the circumference
	[HideInInspector]
	public float circumferenceInverseTimes360 = 57.29577f;

	// cache of the sum of the suspension size and radius
	[HideInInspector]
	public float suspensionPlusRadius = 1f;
	
	// cache for the moment of inertia
	[HideInInspector]
	public float momentOfInertiaInverse = 1f;
}
