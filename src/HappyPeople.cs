/*
 * Animates a particle crowd that flies down to a car, circles it while the car is carried back to
 * a respawn pose, then flies away before the object destroys itself. The car, respawn position and
 * respawn rotation are public fields that must be set before Start, because Start launches Create
 * and Create reads the car at once. Create runs in three timed phases; each frame it reads the
 * emitter's particles, sets every position and energy, and writes the array back. The done flag
 * turns true once the car is physical again, before the swarm-out phase.
 */
using System.Collections;
using UnityEngine;


public class HappyPeople : MonoBehaviour {
	public int people = 50;
	public float peopleSize = 0.6f;
	public float swarmInHeight = 20.0f;
	public float swarmInLength = 0.5f;
	public float swarmInSpacing = 0.02f;
	public float swirlRadius = 1;
	public float swirlSpeed = 12;
	public Vector3 goalOffset = new Vector3(0, 0.5f, 0);
	public float beatLength = 0.5f;
	public AudioClip clip;
	[HideInInspector]public Car car;
	[HideInInspector]public Vector3 carRespawnPosition;
	[HideInInspector]public Quaternion carRespawnRotation;
	
	private ParticleEmitter myParticleEmitter;
	[HideInInspector]public bool done = false;


	public void Start() {
		myParticleEmitter = particleEmitter;
		StartCoroutine(Create());
	}
	

	public IEnumerator Create() {
		Particle[] particles = new Particle[people];

		Vector3 center = car.transform.position;
		Vector3 origin = center+Vector3.up*swarmInHeight;

		Terrain terrain = Terrain.activeTerrain;
		
		for(int i = 0; i < people; i++) {
			particles[i].position = origin;
			// Energy is reset every frame in each phase, odd indices getting 15 and even ones 5,
			// so the particles keep living while the coroutine runs.
			particles[i].energy = (i%2 != 0)?15:5;
			particles[i].size = peopleSize;
			particles[i].color = Color.white;
		}
		// Angle between neighbours on the circle; with 50 people it is about 0.126 radians.
		float theta = 6.28f/people;
		
		myParticleEmitter.particles = particles;
		float timer = 0;
		float swirl = 0;

		//Swarm in 
		if(car == RaceManager.Instance().playerCar && Camera.main != null) {
			AudioSourcex.PlayClipAtTransform(clip, Camera.main.transform, 1, 1);
		}
		
		// Lasts until the last person can arrive: with the defaults, 0.5 + 50 × 0.02 = 1.5
		// seconds.
		while(timer < swarmInLength+particles.Length*swarmInSpacing) {
			timer += Time.deltaTime;
			// Read back each frame and sized from the array, so the loop follows whatever particle
			// count the emitter holds.
			particles = myParticleEmitter.particles;
			int peopleTotal = particles.Length;
			Vector3 swarmInLocation;
			
			center = car.transform.position;
			origin = center+Vector3.up*swarmInHeight;
			
			// The swirl angle advances swirlSpeed radians per second and wraps to 0..2π.
			swirl = Mathf.Repeat(swirl + Time.deltaTime * swirlSpeed, 2*Mathf.PI);
			for(int i = 0; i < peopleTotal; i++) {
				swarmInLocation = center+new Vector3(Mathf.Cos(swirl+i*theta)*swirlRadius, 0, Mathf.Sin(swirl+i*theta)*swirlRadius)+goalOffset;
				// Keeps the circle at least 0.2 above the terrain.
				swarmInLocation.y = Mathf.Max(terrain.SampleHeight(swarmInLocation)+0.2f, swarmInLocation.y);
				// The hop height comes from DragBounce over a 0..1 phase that restarts every
				// beatLength seconds.
				swarmInLocation.y += Mathfx.DragBounce(0, 0.5f, Mathf.Repeat(timer/beatLength, 1));
				// Each person starts i × swarmInSpacing seconds later; with the defaults, person
				// 10 starts at 0.2 s and reaches the circle at 0.7 s.
				particles[i].position = Vector3x.Sinerp(origin, swarmInLocation, (timer-i*swarmInSpacing)/swarmInLength);
				particles[i].energy = (i%2 != 0)?15:5;
			}
			myParticleEmitter.particles = particles;
			// Removes 5% of the car's velocity each frame while the crowd lands.
			car.rigidbody.velocity *= 0.95f;
			yield return null;
		}

		
		//Bring them down and respawn car's
		float respawnLength = clip.length-swarmInLength;
		// Kinematic with no interpolation, so the scripted moves below set the car's pose directly
		// instead of through physics.
		car.rigidbody.isKinematic = true;
		car.rigidbody.interpolation = RigidbodyInterpolation.None;
		Vector3 startPosition = car.transform.position;
		Quaternion start = car.transform.rotation;
		timer = 0;
		
		while(timer < respawnLength) {
			timer += Time.deltaTime;
			particles = myParticleEmitter.particles;
			int peopleTotal = particles.Length;
			
			swirl = Mathf.Repeat(swirl + Time.deltaTime*swirlSpeed, 2*Mathf.PI);
			center = car.transform.position;
		
			for(int i = 0; i < peopleTotal; i++) {
				origin = center+new Vector3(Mathf.Cos(swirl+i*theta)*swirlRadius, 0, Mathf.Sin(swirl+i*theta)*swirlRadius)+goalOffset;
				origin.y = Mathf.Max(terrain.SampleHeight(origin)+0.1f, origin.y);
				origin.y += Mathfx.DragBounce(0, 0.5f, Mathf.Repeat(timer/beatLength, 1));
				particles[i].position = origin;
				particles[i].energy = (i%2 != 0)?15:5;
			}
			myParticleEmitter.particles = particles;
			car.transform.position = Vector3x.Hermite(startPosition, carRespawnPosition, timer/respawnLength);
			Vector3 carPosition = car.transform.position;
			// The car rides an arc up to 4.5 above the terrain and never drops below its
			// interpolated height.
			carPosition.y = Mathf.Max(carPosition.y, terrain.SampleHeight(carPosition)+Mathfx.DragBounce(0, 4.5f, timer/respawnLength));
			car.transform.position = carPosition;
			// Doubling the time makes the rotation finish by the halfway mark, because Slerp
			// clamps its factor at 1.
			car.transform.rotation = Quaternion.Slerp(start, carRespawnRotation, timer*2/respawnLength);
			yield return null;
		}
		car.rigidbody.isKinematic = false;
		car.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		done = true;
		
		//Swarm out
		timer = 0;
		while(timer < swarmInLength+particles.Length*swarmInSpacing) {
			timer += Time.deltaTime;
			particles = myParticleEmitter.particles;
			int peopleTotal = particles.Length;

			swirl = Mathf.Repeat(swirl+Time.deltaTime*swirlSpeed, 2*Mathf.PI);
			
			center = car.transform.position;
			Vector3 swarmOutLocation = center+Vector3.up*swarmInHeight;
			
			for(int i = 0; i < peopleTotal; i++) {
				Vector3 swarmInLocation = center+new Vector3(Mathf.Cos(swirl+i*theta)*swirlRadius, 0, Mathf.Sin(swirl+i*theta)*swirlRadius)+goalOffset;
				swarmInLocation.y = Mathf.Max(terrain.SampleHeight(swarmInLocation)+0.2f, swarmInLocation.y);
				swarmInLocation.y += Mathfx.DragBounce(0, 0.5f, Mathf.Repeat(timer/beatLength, 1));
				// The order is reversed: the last index leaves first and index 0 last, each
				// starting (peopleTotal − i) spacings into the phase.
				particles[i].position = Vector3x.Coserp(swarmInLocation, swarmOutLocation, (timer-(peopleTotal-i)*swarmInSpacing)/swarmInLength);
				particles[i].energy = (i%2 != 0)?15:5;
			}
			myParticleEmitter.particles = particles;
			yield return null;
		}
		Destroy(gameObject);
	}


	public void Main() {}
}
