using UnityEngine;
using System.Collections;

// describes and drives a vehicle

[System.Serializable]
[RequireComponent(typeof(Rigidbody))]
public class Car : MonoBehaviour{
	
	// the array of different wheel descriptions:
	public WheelType[] wheelTypes;
	
	// the list of wheels that belong to this vehicle:
	public Wheel[] wheels;
	
	// the layer-mask that defines what the wheels can collide with.
	public LayerMask wheelCollideLayers;

	// the center of mass when airborn
	public Vector3 centerOfMassWhileAirborn = new Vector3(0, 1.0f, 0);

	// the center of mass when grounded
	public Vector3 centerOfMassWhileGrounded = new Vector3(0, -0.25f, 0);

	
	// the two inputs, driving the car:
	public float steeringInput = 0.0f;
	public float motorInput = 0.0f;
	public bool brake = false;
	
	// cache
	private Transform myTransform;
	private Rigidbody myRigidbody;
	
	/// <summary>
	/// Must be present when playerControl is false or on death, since FixedUpdate and the respawn
	/// coroutine call it without a check.
	/// </summary>
	[HideInInspector]
	public CarAI myCarAI;
	
	[HideInInspector]
	public Character myCharacter;


	// internal usage only:
	private int numberOfWheels = 0;
	
	[HideInInspector]
	public int numberOfWheelsGrounded = 0;
	// powertrain:
	private float minSteeringAngle = 10;
	private float maxSteeringAngle = 60;
	private float highSpeed = 20;
	
	// the motor will simulate a rotating motor
	private float motorMass = 4;
	
	// this is an artifial angular-drag for the motor:
	public float motorDrag = 10;
	
	// maximum acceleration of the motor
	private float maxAcceleration = 100;
	
	// the maximal velocity of the motor
	private float maxMotorSpeed = 20;
	
	// the maximal velocity of the motor while reversing
	private float maxMotorSpeedReverse = 8;
	
	// the minimal torque the motor can exert at any time, even at the maximal speed
	private float minTorque = 150;
	
	// the maximal torque the motor can exert at any time
	private float maxTorque = 900;
	
	// the currently used torque
	public float motorTorque = 0;
	
	// the currently used acceleration
	public float motorAccel = 0;
	
	// the current speed of the rotation of the wheel
	public float motorSpeed = 0.0f;
	
	// the current steering angle
	public float steeringAngle = 0.0f;
	
	private float usedMaxMotorSpeed = 0.9f;
	
	// how much brake power to use.
	private float brakePower = 2.0f;
	
	
	// used to X-up the car if it has fallen over:
	private Vector3 averageContactNormal = Vector3.up;
	
	// hud object
	public GUITexture indicator;
	
	public int bonus = 0;
	
	// track props
	public int laps = 0;
	
	// used to compare with other cars to see what place they're in
	public float lapPosition = 0.0f;

	// which powerup the player should currently have
	public PowerupType heldPowerup = PowerupType.None;
	
	[HideInInspector]
	public float wantedPitch = 1.0f;
	
	private float skidThreshold = 0.4f;
	
	private float upForce = 30.0f;
	
	private Texture2D splatTexture;
	
	private Vector3 terrainSizeInverse = new Vector3(0,0,0);

	[HideInInspector]
	public BoostStrip boostStrip;
		
	// Allow the player to influence orientation of the vehicle when airborne:
	public float airSteering = 5;
	
	[HideInInspector]
	public CarCamera carCamera;
	
	public float boostTime = 0;
	
	public float cheating = 1;
	
	// whether the car is disabled (allow for inputs, etc.)
	public bool inputLocked = false;
	
	// respawn count-down
	private float timeToRespawn = 2;
	private float respawnTimer = 0;
	
	public bool shielded;
	
	// health properties
	public int maxHealth = 4;
	
	public int health = 4;
	
	/// <summary>
	/// Skid marks are only laid on colliders in this layer.
	/// </summary>
	private int groundLayer = 9;
	
	public bool dead = false;
	
	public bool playerControl = false;
	
	public HappyPeople happyPeoplePrefab;
	
	[HideInInspector]
	public float deadRespawnTimer = 0;
	
	public static float deadRespawnLength = 0.1f;
	
	public void Start(){
		myTransform = transform;
		myRigidbody = rigidbody;
		myCarAI = GetComponent<CarAI>();
		myCharacter = GetComponent<Character>();	
		
		
		// set some constants:
		myRigidbody.centerOfMass = centerOfMassWhileAirborn;
		// Start needs an active terrain with at least one alphamap texture and a main camera
		// carrying CarCamera, or the lookups fail.
		numberOfWheels = wheels.Length;
		
		// calculate constants for the wheel-types:
		UpdateWheelConstants();
		
		splatTexture = Terrain.activeTerrain.terrainData.alphamapTextures[0];
		terrainSizeInverse = new Vector3(1.0f/Terrain.activeTerrain.terrainData.size.x, 1.0f/Terrain.activeTerrain.terrainData.size.y, 1.0f/Terrain.activeTerrain.terrainData.size.z);
		carCamera = Camera.main.GetComponent<CarCamera>();
	}
	
	public void FixedUpdate() {
		if (inputLocked) {
			steeringInput = 0;
			motorInput = 0;
			brake = true;
		}
		if (!inputLocked && !dead) {
			if (playerControl) {
				steeringInput = Input.GetAxis("Horizontal");
					motorInput = Input.GetAxis("Vertical");
					brake = Input.GetButton("Brake");
					if (Input.GetButton("Activate")) {
						myCarAI.ActivatePowerup();
					}
			} else {
					myCarAI.Drive();
					brake = false;
			}
		}
		if (dead) {
			brake = true;
		}


		// cheating above 1 raises drag towards 0.22 (cheating 2 reaches it), below 1 lowers it
		// towards 0.04; 1 gives 0.16.
		if (cheating>1) {
			myRigidbody.drag = Mathf.Lerp(0.16f, 0.22f, cheating-1);
		} else {
			myRigidbody.drag = Mathf.Lerp(0.16f, 0.04f, 1-cheating);
		}
		
		float dT = Time.deltaTime;
		
		float myVelocity = myRigidbody.velocity.magnitude;
		float uphillFactor = Vector3.Dot(myTransform.forward, Vector3.up);

		// Torques the car's up vector towards the averaged ground normal whenever any wheel is off
		// the ground; the angular velocity term damps the correction.
		if (numberOfWheelsGrounded < wheels.Length) {
			Vector3 up = myTransform.up;
			up += myRigidbody.angularVelocity * 0.1f;
			
			// X-Up!
			myRigidbody.AddTorque(Vector3.Cross(up, averageContactNormal) * dT * upForce, ForceMode.VelocityChange);
		}
		
		if (boostStrip) {
			Vector3 relForward = myTransform.InverseTransformDirection(boostStrip.transform.forward);
			// Pulls steering towards the strip's heading, sideways direction only, by steeringHelp
			// per step.
			steeringInput = Mathf.Lerp(steeringInput, Mathf.Sign(relForward.x), boostStrip.steeringHelp);
		}
		
		// drive!
	 	Vector3 inverseVelocity = myTransform.InverseTransformDirection(myRigidbody.velocity);
		Vector3 forward = myTransform.forward;

		// Backing up with no forward throttle uses the lower reverse speed cap.
		if (inverseVelocity.z < -0.1f && motorInput < 0.01f) {
			usedMaxMotorSpeed = maxMotorSpeedReverse;
		} else {
			usedMaxMotorSpeed= maxMotorSpeed;
		}
		
		usedMaxMotorSpeed /= cheating;
		
		// we need torque and acceleration depending on the motor speed for a nicer car feel.
		motorTorque = Mathf.Lerp(maxTorque, minTorque, motorSpeed/usedMaxMotorSpeed) * Mathf.Abs(motorInput);
		// Floor of 1 keeps the drag division below from dividing by zero when motorInput is 0.
		if (motorTorque < 1) motorTorque = 1;

		motorAccel = Mathf.Lerp(maxAcceleration, 0, Mathf.Abs(motorSpeed)/usedMaxMotorSpeed);
		
		steeringAngle = Mathf.Lerp(maxSteeringAngle, minSteeringAngle, myRigidbody.velocity.magnitude/highSpeed);
		
		// calculate the motor speed
		motorSpeed += motorInput * motorAccel/motorMass * Time.deltaTime;
		
		// apply some brake if the motor input is low
		float usedBrakePower = brakePower;
		if (Mathf.Abs(motorInput) < 0.1f) {
			// With no throttle the brake lerp parameter reaches 1 at normal frame times, stopping
			// the motor outright.
			usedBrakePower = 100;
		}
		if (brake) {
			motorSpeed = Mathf.Lerp(motorSpeed, 0, Time.deltaTime * usedBrakePower);
		}
		
		// apply some drag on the motor:
		float dragForce = motorDrag * myVelocity;
		motorSpeed = Mathf.Lerp(motorSpeed, 0, dragForce / motorTorque * dT * cheating);
		
		// set the center of mass to "ground" if we are "on the ground"
		if (numberOfWheelsGrounded > 0) {
			myRigidbody.centerOfMass = Vector3.Lerp(myRigidbody.centerOfMass, centerOfMassWhileGrounded, dT*5);
		} else {
			myRigidbody.centerOfMass = Vector3.Lerp(myRigidbody.centerOfMass, centerOfMassWhileAirborn, dT*5);
			myRigidbody.AddRelativeTorque(Vector3.up * steeringInput * dT * airSteering, ForceMode.VelocityChange);
		}
		
		// Counted anew in the wheel loop; the X-up and centre of mass steps above used last step's
		// count.
		numberOfWheelsGrounded = 0;
		// iterate through all wheels:
		foreach (Wheel wheel in wheels){
			WheelType wheelType = wheelTypes[wheel.wheelTypeIndex];
			
			// the wheel's axle-direction and position in world-space
			Vector3 direction = wheel.axleTransform.TransformDirection(wheelType.suspensionAxis);
			Vector3 position = wheel.axleTransform.position;
			
			// raycast for wheel suspension
			RaycastHit hit = new RaycastHit();
			
			wheel.skidMarkTimer = wheel.skidMarkTimer + dT;
			
	
			if (wheel.steering) {
				// Angles the axle by the steering fraction of 90 degrees; e.g. steering 1 at 60
				// degrees gives direction (0.67, 0, 0.33).
				wheel.axleTransform.localRotation = Quaternion.LookRotation(new Vector3(steeringInput * (steeringAngle/90), 0, 1 + (-1 * Mathf.Abs(steeringInput*(steeringAngle/90)))));
			}
			
			if (Physics.Raycast(position, direction, out hit, wheelType.suspensionPlusRadius, wheelCollideLayers.value)) {
				// Hits on the car's own rigidbody are ignored so the wheels do not push against
				// the body.
				if (hit.rigidbody == null || (hit.rigidbody !=null && hit.rigidbody != myRigidbody)) {
					Vector3 pointVelocity = myRigidbody.GetPointVelocity(hit.point);
					Vector3 localVelocity = wheel.axleTransform.InverseTransformDirection(pointVelocity);
					
					// 1 at zero hit distance, 0 at the full suspension plus radius reach.
					float normalizedCompression = (hit.distance * -1) / wheelType.suspensionPlusRadius + 1;
					
					wheel.contactPoint = hit.point;
					
					// suspension force from shock absorber/spring:
					Vector3 suspensionForce = -direction * normalizedCompression * wheelType.suspensionSpring;
					suspensionForce += wheel.axleTransform.TransformDirection(new Vector3(0, localVelocity.y * -1, 0)) * wheelType.suspensionShock;
					
					// wheel influence due to motor-drive:
					if (wheel.driven) {
						if (brake) { // brake
							if (myVelocity > 3) {
								wheel.tangentalSpeed = Mathf.Lerp(wheel.tangentalSpeed, motorSpeed, dT * 7.0f);
							} else {
								wheel.tangentalSpeed = 0;
							}
						} else { // accelerate
						
			 				if (boostTime > 0.001f) {
			 					// Boost adds speed along the current sign: 160 per second below
			 					// 30, 80 per second up to 80; a wheel at exactly zero speed gets
			 					// none.
			 					if (wheel.tangentalSpeed < 30)
			 						wheel.tangentalSpeed = wheel.tangentalSpeed + Mathf.Sign(wheel.tangentalSpeed) * dT*80;
			 					if (wheel.tangentalSpeed < 80)
			 						wheel.tangentalSpeed = wheel.tangentalSpeed + Mathf.Sign(wheel.tangentalSpeed) * dT*80;
			 				}
			 				
			 				// if we are currently on a boost strip...
			 				if (boostStrip) {
			 					if (wheel.tangentalSpeed < boostStrip.speed) // check speed
			 						wheel.tangentalSpeed = Mathf.Lerp(wheel.tangentalSpeed, boostStrip.speed, dT * boostStrip.acceleration * Vector3.Dot(forward, boostStrip.transform.forward));
			 				} else { // if not, use basic speed calculations
			 					if (Mathf.Abs(motorSpeed) > Mathf.Abs(wheel.tangentalSpeed)) 
									wheel.tangentalSpeed = motorSpeed;			 					
			 					
			 					
									float uphillFactorModifier = wheel.tangentalDragConstant;
									if (uphillFactor > 0)
										uphillFactorModifier = wheel.tangentalUphillDragConstant;
			 					wheel.tangentalSpeed = Mathf.Lerp(wheel.tangentalSpeed, 0, dT * uphillFactorModifier * cheating);
			 				}
						}
					}
					
					// wheel coupling (this influenses the rotation of the rigidbody by applying forces to the wheels):
					float velocityDifference = localVelocity.z - wheel.tangentalSpeed;
					
					// Forward friction opposes the difference between ground speed and wheel speed
					// along the axle.
					Vector3 forwardCouplingForce = wheelType.forwardFriction.Compute(normalizedCompression, velocityDifference, dT) * 
												wheel.axleTransform.TransformDirection(0, 0, velocityDifference * -1);
					suspensionForce += forwardCouplingForce;
					
					Vector3 lateralCouplingForce = wheelType.sidewaysFriction.Compute(normalizedCompression, localVelocity.x, dT) * 
												wheel.axleTransform.TransformDirection(new Vector3(localVelocity.x * -1, 0 ,0));
					
					suspensionForce += lateralCouplingForce;					
					
					// this is actually used as velocityDifference by the visuals, since it is updated right at the end.
					wheel.tangentalSpeed = localVelocity.z;
					
					// attach the forces to the rigidbody:
					if (hit.normal.y > 0.6f) {
						myRigidbody.AddForceAtPosition(suspensionForce, hit.point);
					}
					
					// visuals:
					wheel.suspensionTransform.position = position + direction * (hit.distance - wheelType.radius);
					wheel.wheelTransform.Rotate(wheel.tangentalSpeed * wheelType.circumferenceInverseTimes360 * dT, 0, 0);
					wheel.hasContact = true;
					wheel.contactNormal = hit.normal;
					
					// used to update the weel-couplings when grounded.
					numberOfWheelsGrounded++;
					
					// calculate the number of particles
					wheel.particleCount = (int)Mathf.Abs(wheel.tangentalSpeed);	
					
					// skid marks
					if(hit.transform.gameObject.layer == groundLayer
						&& wheel.skidMarkTimer > wheel.skidMarkRate) {
						// Marks when combined slip exceeds the threshold, or when braking above 5;
						// the mark's intensity is clamped to 0..1.
						if (wheelType.sidewaysFriction.slipping + wheelType.forwardFriction.slipping > skidThreshold || (brake && myVelocity > 5)) {
							wheel.skidMarkTimer = 0;
							if (brake) {
								SkidmarksManager.instance.Add
								(hit.point, hit.normal, wheelType.width, wheel.tangentalSpeed*0.1f, ref wheel.lastSkidMarkIndex);
							} else {
								SkidmarksManager.instance.Add
								(hit.point, hit.normal, wheelType.width,
								 Mathf.Clamp01(Mathf.Abs(
	 								wheelType.forwardFriction.slipping + wheelType.sidewaysFriction.slipping
	 								 - skidThreshold) * 6),
	 								ref wheel.lastSkidMarkIndex);
	 						}
	 						wheel.isSkidding = true;
	 						wheel.particleCount *= 5;
	 						
	 					} else {
	 						wheel.lastSkidMarkIndex = -1;
	 						wheel.isSkidding = false;
	 					}
					}
					
					// Skips the airborne handling below; a miss or a hit on the car's own body
					// falls through to it.
					continue; // no travel without a collision!
				}
			}
			// if the wheel is not in contact:
			wheel.suspensionTransform.position = Vector3.Lerp(wheel.suspensionTransform.position,
															position + direction * wheelType.radius, dT);
			
			// mark the position, that nehter a particle, nor a skidmark can be spawned!
			wheel.hasContact = false;
			wheel.tangentalSpeed = Mathf.Lerp(wheel.tangentalSpeed, 0, dT);
			wheel.lastSkidMarkIndex = -1;
			wheel.isSkidding = false;
		}
		
		
		// Averages contact normals of all wheels, including stale normals of airborne ones from
		// their last contact.
		if (numberOfWheelsGrounded > 0) {
			averageContactNormal = Vector3.zero;
			foreach (Wheel wheel in wheels) {
				averageContactNormal += wheel.contactNormal;
			}
			averageContactNormal.Normalize();
		} else {
			averageContactNormal = Vector3.Lerp(averageContactNormal, Vector3.up, dT);
		}
	}
	
	public void Update () {
		if (!RaceManager.Instance().running)
			return;
			
		
		boostTime -= Time.deltaTime;
		if (boostTime < 0)
			boostTime = 0;
		
	
		Vector3 myPos = myTransform.position;
		
		float dist = (carCamera.myTransform.position - myPos).sqrMagnitude;

		// Maps world x and z to alphamap pixels, assuming the terrain sits at the world origin.
		Color splatMix = splatTexture.GetPixel(
						(int)(myPos.x * terrainSizeInverse.x * splatTexture.width), 
						(int)(myPos.z * terrainSizeInverse.z * splatTexture.height)
						);
		float absMotorSpeed = myRigidbody.velocity.magnitude;
		float smokeMotorSpeedAmp = Mathf.Lerp(0.2f, 1, absMotorSpeed * 0.03f);
		
		foreach (Wheel wheel in wheels){

			float dragConstant = 0.01f;
			float uphillDragConstant = 0.1f;
			if (splatMix.r > 0.5f) {
				dragConstant = 0.4f; // grass
				uphillDragConstant = 0.8f;
			} else if (splatMix.g > 0.5f) { // dirt
			} else if (splatMix.b > 0.5f) { // snow
				dragConstant = 1.1f;
				uphillDragConstant = 2.2f;
			} else { // pavement
				dragConstant = 0.9f;
				uphillDragConstant = 1.5f;
			}
			
			wheel.tangentalDragConstant = dragConstant;
			wheel.tangentalUphillDragConstant = uphillDragConstant;
		
			int grass = 0;
			int dirt = 0;
			int snow = 0;
			int rockP = 0;
			// Squared camera distance: dust and snow within about 45 units, grass and rock within
			// about 32.
			if (dist < 2000) {
				dirt = (int)(Random.value < smokeMotorSpeedAmp * 0.2f ? wheel.particleCount * splatMix.g * 0.2f : 0);
				snow = (int)(Random.value < 0.5f ? wheel.particleCount * splatMix.b * 0.2f : 0);
				if (brake) {
					dirt = (int)(dirt + Mathf.Lerp(0, 5, absMotorSpeed * 0.2f) * splatMix.g);
					snow = (int)(snow + Mathf.Lerp(0, 2, absMotorSpeed * 0.1f) * splatMix.b);
				}
				
				if (dist < 1000) {				
					grass = (int)(wheel.particleCount * splatMix.r * 0.2f);
					rockP = (int)(Random.value < 0.4f ? wheel.particleCount * splatMix.a * 0.2f : 0);
					if (brake) {
						grass = (int)(grass + (Mathf.Lerp(0, 1, absMotorSpeed * 0.1f) ) * splatMix.r);
						rockP = (int)(rockP + (Mathf.Lerp(0, 1, absMotorSpeed * 0.1f) ) * splatMix.a);
					}
				}
				
			}
			
			
			int i;
			Vector3 rand;
			float lv;
			ParticleEmitter em = EnvironmentManager.Instance().rockParticleEffect;
			for (i = 0; i < rockP; i ++) {
				rand = Random.insideUnitSphere;
				lv = rand.sqrMagnitude;
				em.Emit(wheel.contactPoint + rand * 0.2f,
										  wheel.contactNormal * 3 + rand +Vector3.up * lv,
										  lv * 0.1f + 0.01f,
										  rand.sqrMagnitude * 0.2f,
										  Color.white);
			}
			
			em = EnvironmentManager.Instance().roadParticleEffect;
			for (i = 0; i < dirt; i ++) {
				rand = Random.insideUnitSphere;
				lv = rand.sqrMagnitude;
				em.Emit(wheel.contactPoint + rand * 0.2f,
										  (wheel.contactNormal * 3  * smokeMotorSpeedAmp + rand + Vector3.up * lv),
										  lv * 0.1f + 0.01f,
										  rand.sqrMagnitude * 0.3f,
										  Color.white);
			}
			em = EnvironmentManager.Instance().roadParticleEffect2;			
			for (i = 0; i < dirt; i ++) {
				rand = Random.insideUnitSphere;
				lv = rand.sqrMagnitude;
				em.Emit(wheel.contactPoint + rand * 0.2f,
										  (wheel.contactNormal * 6 + rand + Vector3.up * lv)  * smokeMotorSpeedAmp,
										  lv * 2 + 0.1f,
										  rand.sqrMagnitude * 0.4f,
										  Color.white);
			}
			em = EnvironmentManager.Instance().snowParticleEffect;
			for (i = 0; i < snow; i ++) {
				rand = Random.insideUnitSphere;
				lv = rand.sqrMagnitude;
				em.Emit(wheel.contactPoint + rand * 0.2f,
										  (wheel.contactNormal * 6 + rand + Vector3.up * lv) * smokeMotorSpeedAmp,
										  lv * 2.2f + 0.2f,
										  rand.sqrMagnitude * 0.4f,
										  Color.white);
			}
			em = EnvironmentManager.Instance().grassParticleEffect;
			for (i = 0; i < grass; i ++) {
				rand = Random.insideUnitSphere;
				lv = rand.sqrMagnitude;
				em.Emit(wheel.contactPoint + rand * 0.2f,
										  wheel.contactNormal * 4.5f + rand + Vector3.up * lv,
										  lv * 0.3f + 0.05f,
										  rand.sqrMagnitude * 0.4f,
										  Color.white);
			}
		}
		
		// deadRespawnTimer is nonzero while the timer runs, so only one respawn coroutine starts
		// per death.
		if (dead && deadRespawnTimer ==0)
		    StartCoroutine(StartDeadRespawnTimer());
	}
	
	public void UpdateWheelConstants() {
		for (int i = 0; i < wheelTypes.Length; i ++) {
			// Degrees turned per unit travelled; radius 1 gives 360 / 6.28 = 57.3.
			wheelTypes[i].circumferenceInverseTimes360 = 360 / (2 * Mathf.PI * wheelTypes[i].radius);
			wheelTypes[i].suspensionPlusRadius = wheelTypes[i].suspensionSize + wheelTypes[i].radius;
			
			// make sure that this guy is a unit-vector:
			wheelTypes[i].suspensionAxis.Normalize();
			
			// Inverse of a solid disc's inertia, 0.5 m r²; a mass or radius of zero gives
			// infinity.
			wheelTypes[i].momentOfInertiaInverse = 1.0f / (0.5f * wheelTypes[i].mass * wheelTypes[i].radius * wheelTypes[i].radius);
		}
	}
	
	public void OnDrawGizmosSelected () {
		Gizmos.DrawWireSphere(transform.position + transform.TransformDirection(rigidbody.centerOfMass), .01f);
	}
	
	public IEnumerator StartRespawnCountdown() {
		respawnTimer = 0;
		
		while (respawnTimer < timeToRespawn) {
			// Aborts as soon as the car is roughly upright again or has died, so only cars staying
			// flipped for timeToRespawn are respawned.
			if (myTransform.TransformDirection(Vector3.up).y > 0.1f || dead) {
				yield break;
			}
			respawnTimer += Time.deltaTime;
			yield return null;
		}
		myTransform.root.gameObject.SendMessage("Respawn");
		yield return null;
	}
	
	public void OnCollisionEnter()
	{
		// Only a collision while mostly upside down starts the flip countdown; each such collision
		// starts it again.
		if (myTransform.TransformDirection(Vector3.up).y < -0.25f) {
		    StopCoroutine("StartRespawnCountdown");
		    StartCoroutine("StartRespawnCountdown");
		}
	}
	
	public void ApplyDamage(int amount)
	{
		// A shield absorbs one whole hit, of any amount, and is then gone.
		if (shielded) {
			shielded = false;
		} else {
			health-= amount;
			
			if (health <= 0) {
				dead = true;
				health = 0;
			}
		}
	}
	
	public IEnumerator StartDeadRespawnTimer(){
	    while(deadRespawnTimer < deadRespawnLength){
	        deadRespawnTimer += Time.deltaTime;
	         // Strictly greater, so the loop can also end on equality without respawning or
	         // resetting the timer.
	         if (deadRespawnTimer > deadRespawnLength){
	            dead = false;
	            deadRespawnTimer = 0;
	            myCarAI.StartCoroutine(myCarAI.Respawn());
	            break;
	        }
	        yield return null; // Yield till next frame
	    }
	}
}
