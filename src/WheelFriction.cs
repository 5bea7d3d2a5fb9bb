using UnityEngine;

// describes a wheel-type dependent friction for the wheels.
[System.Serializable]
public class WheelFriction{

	// the compression of the spring is used as the force the wheel can stand orthogonal to its plane. If compressionFactor is near 1 the the friction is (nearly) exclusivly affected by the slip
	public float compressionFactor = 0.7f;
	
	// friction for static wheel (e.g. before the wheel starts slipping)
	public float friction = 60.0f;
	
	// the amount of sliding that effectively damps itself,
	public float dampening = 2.0f;
	
	// the velocity the wheel is sliding with when at slipping
	public float slipVelocity = 3.0f;
	
	// the force to apply to the slip velocity to find the slip (slip = slipForce * velocity/ slipVelocity)
	public float slipForce = 25.0f;
	
	// friction for slipping wheel
	public float slipFriction = 15.0f;
	
	// The amount the stiffness is affected by the wheels slipping
	public float stiffnessFactor = 0.3f;
	
	// How fast the wheel can get into slipping. If high the friction changes abruptly.
	// For Rally-Racers, high smoothing values are acceptable.
	public float smoothing = 1.0f;
	
	
	[HideInInspector]
	public float usedFriction = 0;
	
	[HideInInspector]
	public float slipping = 0;
	
	/// <summary>
	/// Returns the friction coefficient for this step and updates slipping from it, so the result
	/// depends on the previous call's state.
	/// </summary>
	public float Compute (float compression, float slip, float deltaTime) {
		// friction is harder, if the wheel is compressed
		float newFriction = Mathf.Lerp(friction, slipFriction, slipping * slipping);
		// With compressionFactor 0.7 and compression 0.5, friction 60 becomes lerp(60, 30, 0.7) =
		// 39.
		newFriction = Mathf.Lerp(newFriction, newFriction * compression, compressionFactor);	
		
		if (smoothing > 0) {
			// The Lerp parameter is clamped to 1, so deltaTime * smoothing at or above 1 jumps
			// straight to the new value.
			usedFriction = Mathf.Lerp(usedFriction, newFriction, deltaTime * smoothing);
		} else {
			usedFriction = newFriction;
		}
		
		// Blends slip scaled by friction with slip relative to slipVelocity; e.g. slip 3, friction
		// 25, slipForce 25, slipVelocity 3 gives 3 and 1, blended by 0.3 to 2.4.
		slipping = Mathf.Lerp(Mathf.Abs(slip * -1 * usedFriction) / slipForce,
								Mathf.Abs(slip) / slipVelocity, stiffnessFactor);
		return usedFriction;
	}
}
