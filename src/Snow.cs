/*
 * Keeps a fixed set of emitted particles in a box around the camera. Start places the emitter at
 * the camera and emits count particles. UpdateAfterCamera sums camera movement every call. Every
 * updateInterval seconds it moves the emitter to the camera, shifts each particle back by the
 * summed movement and wraps it into a box height tall and diameter wide.
 */
using UnityEngine;
using System;

[Serializable]
public class Snow : MonoBehaviour {
	
	public float height = 50;
	public float diameter = 100;
	public int count = 1000;
	public float updateInterval = 0.25f;
	public float offset = 0;
	
	private Transform cameraTransform;
	private Vector3 lastPosition = Vector3.zero;
	
	private Transform myTransform;
	private ParticleEmitter myParticleEmitter;
	
	private float bottom = -25;
	private float top = 25;
	private float min = -50;
	private float max = 50;
	private float updateTime;
	private Vector3 delta = Vector3.zero;
	
	public void Start() {
		myTransform = transform;
		myParticleEmitter = particleEmitter;
		
		cameraTransform = CarCamera.Instance().transform;
		lastPosition = cameraTransform.position;
		transform.position = lastPosition;
		
		// Populate shortcuts
		bottom = height / -2;
		top = height / 2;
		min = diameter / -2;
		max = diameter / 2;
		
		// Emit count
		myParticleEmitter.Emit(count);
	}
	
	public void UpdateAfterCamera() {
		var position = cameraTransform.position;
		// Movement is summed between refreshes, so frames that skip the refresh still count toward
		// the shift.
		delta += position - lastPosition;
		lastPosition = position;
		
		updateTime += Time.deltaTime;
		if (updateTime > updateInterval) {
			// Setting the timer to zero rather than subtracting the interval discards any leftover
			// time.
			updateTime = 0;
			
			myTransform.position = position + new Vector3(0, offset, 0);
			
			var particles = myParticleEmitter.particles;
			var count = particles.Length;
			var pos = Vector3.zero;
			for (var i = 0; i < count; ++i) {
				pos = particles[i].position - delta;
				while (pos.y < bottom) pos.y += height;
				while (pos.y > top) pos.y -= height;
				while (pos.x < min) pos.x += diameter;
				while (pos.x > max) pos.x -= diameter;
				while (pos.z < min) pos.z += diameter;
				while (pos.z > max) pos.z -= diameter;
				particles[i].position = pos;
				// The large energy is re-applied on every refresh, which keeps particles from
				// expiring.
				particles[i].energy = 100000;
			}
			myParticleEmitter.particles = particles;
			
			delta = Vector3.zero;
		}
	}
}
