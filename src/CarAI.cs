/*
 * Drives a computer-controlled Car along a chain of Waypoint triggers and handles what the car
 * touches. Drive turns the offset position of the next waypoint into car-local steering and motor
 * inputs, then adds rubber-banding against the player, reversing when a short raycast finds the
 * car blocked, and steering smoothing. OnTriggerEnter advances the waypoint pair on each waypoint
 * hit, keeps a separate pair of non-helper waypoints for respawning, and handles kill zones,
 * coins, powerups and the finish line. Update starts Respawn when lap position stalls. Respawn
 * places the car behind the last real waypoint through a HappyPeople object and locks input until
 * that object reports done.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CarAI : MonoBehaviour {
	
	private Waypoint nextWaypoint = null;
	private Waypoint lastWaypoint = null;
	/// <summary>
	/// The real pair skips helper waypoints and is what Respawn restores the car to.
	/// </summary>
	public Waypoint lastRealWaypoint = null;
	public Waypoint nextRealWaypoint = null;
	/// <summary>
	/// Lateral offset handed to GetOffsetedPosition, kept in [-1, 1]: Start picks it at random, and
	/// each counted waypoint drifts it by up to plus or minus waypointDrift.
	/// </summary>
	public float waypointOffset = 0;
	//Note that WaypointOffset and WaypointDrift is _in addition_ to the randomness that is
	//maintained by Waypoint.AquireRespawnOffsetIndex / ReleaseRespawnOffsetIndex
	private float waypointDrift = 0.33f;
	float respawnHeight = 0.5f;
	/// <summary>
	/// Set on entering a startOfHelper waypoint and cleared at the first non-helper waypoint after
	/// it.
	/// </summary>
	bool gettingHelp = false;
	
	Car car;
	
	//pull back to race if they're not winning after a given period of time
	float goalLapPosition = -1;
	/// <summary>
	/// Starting goalLapPosition at -1 means the first Update check sets a real goal. Progress must
	/// then reach the goal, lapPositionInterval ahead, within timeBetweenLapPositionIntervals
	/// seconds.
	/// </summary>
	float lapPositionInterval = 50;
	float timeBetweenLapPositionIntervals = 8;
	float noMoveTimer = 0;

	//back up when beached
	float reverseTimer = 0;
	/// <summary>
	/// Length of the blocking raycast; the reverse and forward timers must exceed timeToReverse
	/// seconds before they override the inputs.
	/// </summary>
	float backupDistance = 0.5f;
	float timeToReverse = 0.5f;
	float forwardTimer = 0;
	Vector3 lastVelocity = Vector3.zero;
	float timerUntilReverseSteeringAgain = 0;
	bool wasBackingUp = false;
	bool wasMovingForward = false;
	bool wasReversingSteering = false;
	
	Transform myTransform;
	Rigidbody myRigidbody;
	
	[HideInInspector]
	public bool respawning = false;

	public void Awake() {
		myTransform = transform;
		myRigidbody = rigidbody;
		
		car = GetComponent(typeof(Car)) as Car;
	}
	
	public void Start() {
		GameObject wpObj = GameObject.FindWithTag("StartWaypoint");
		if (!wpObj) {
			Debug.LogWarning("No StartWaypoint defined.  Turning off CarAI");
		}
		else {
			lastWaypoint = wpObj.GetComponent(typeof(Waypoint)) as Waypoint;
			lastRealWaypoint = lastWaypoint;
			nextWaypoint = lastWaypoint.next;
			nextRealWaypoint = nextWaypoint;
			
			waypointOffset = Random.Range(-1.0f, 1.0f);
		}
	}
	
	public void Drive () {
		// With no target, or once the race is over, inputs are zeroed and the brake held.
		if (nextWaypoint == null || RaceManager.Instance().raceOver) {
			car.steeringInput = 0;
			car.motorInput = 0;
			
			car.brake = true;
		}
		else {
			//If we are _between_ two waypoints, go to the second one.
			if (nextWaypoint == lastWaypoint && nextWaypoint.next)
				nextWaypoint = nextWaypoint.next;
			
			//correct speed
			float playerPos = RaceManager.Instance().playerCar.lapPosition;
			float carPos = car.lapPosition;
			
			// Beyond 90% of the race length the value is fixed at 1.3. When the car leads the
			// player, the target rises from 1.3 to 3.0 as the lead grows to 200, so a lead of 100
			// gives 2.15. Otherwise it falls from 1 to 0.25 as the player's lead grows to 200.
			// Each frame the value eases toward the target by deltaTime.
			if (carPos > RaceManager.Instance().raceLength*0.9f)
				car.cheating = 1.3f;
			else if (playerPos < carPos)
				car.cheating = Mathf.Lerp(car.cheating, Mathf.Lerp(1.3f, 3.0f, Mathf.InverseLerp(0, -200, playerPos - carPos)), Time.deltaTime);
			else
				car.cheating = Mathf.Lerp(car.cheating, Mathf.Lerp(1, 0.25f, Mathf.InverseLerp(0, 200, playerPos - carPos)), Time.deltaTime);
			
			//determine which way we need to go
			Vector3 agentPosition = myTransform.position;
			Vector3 target = nextWaypoint.GetOffsetedPosition(waypointOffset);
			
			// In local space x is the sideways error and z the forward error, used directly as raw
			// steering and speed.
			Vector3 targetVec = myTransform.InverseTransformDirection(target - agentPosition);
			
			//find steering and speed to get there
			float steering = targetVec.x;
			float speed = targetVec.z;
			
			// Adding ten times the velocity change since the last frame predicts ahead, so a
			// sudden stop registers at once.
			Vector3 velocityVector = myTransform.InverseTransformDirection (myRigidbody.velocity + (myRigidbody.velocity - lastVelocity) * 10.0f);
			lastVelocity = myRigidbody.velocity;
			Vector3 castPosition;
			
			//add we're too slow and aren't steered toward the waypoint, for a time, reverse until you can go forward again
			if (velocityVector.z < 0.5f && speed > 0.01f) {
				castPosition = myTransform.forward;
				castPosition.y = 0;
				if (Physics.Raycast(myTransform.position + Vector3.up * 0.02f, castPosition, backupDistance))
					reverseTimer += Time.deltaTime;
				else
					reverseTimer = Mathf.Max(reverseTimer-Time.deltaTime*2.0f, 0);
				wasBackingUp = true;
			}
			else {
				reverseTimer = Mathf.Max(reverseTimer - Time.deltaTime, 0);
				wasBackingUp = false;
			}
			
			// Mirror case for a target behind while the car is not reversing, using a rearward ray
			// and forwardTimer.
			if (velocityVector.z > -0.2f && speed < -0.01f) {
				castPosition = myTransform.forward * -1;
				castPosition.y = 0;
				if (Physics.Raycast(myTransform.position + Vector3.up * 0.02f, castPosition, backupDistance))
					forwardTimer += Time.deltaTime;
				else
					forwardTimer = Mathf.Max(forwardTimer-Time.deltaTime*2.0f, 0);
				wasMovingForward = true;
			}
			else {
				forwardTimer = Mathf.Max(forwardTimer - Time.deltaTime, 0);
				wasMovingForward = false;
			}
			
			//lerp steering if we're behind us - smooth reverse
			// this protects against the sudden new waypoint, effectively not too drifty
			float steeringNoise = 5;
			if (Mathf.Abs(velocityVector.z) > 2)
				steeringNoise = 1000;
			
			speed = Mathf.Clamp(speed, -1, 1);
			
			// With the target well behind and the car slow, steering is inverted, as when
			// reversing. An ongoing inversion renews itself, and a new one waits for the cooldown.
			// Setting the timer to 0.5 means that after leaving this state the check below keeps
			// steering inverted for the remaining half second.
			timerUntilReverseSteeringAgain -= Time.deltaTime;
			if (speed < -0.5f && velocityVector.z < 5) {
				if (wasReversingSteering || timerUntilReverseSteeringAgain < 0) {
					steering = Mathf.Sign(steering) * -1;
					steeringNoise = 1;
					wasReversingSteering = true;
					timerUntilReverseSteeringAgain = 0.5f;
				}
			}
			else {
				wasReversingSteering = false;
			}
			
			if (timerUntilReverseSteeringAgain > 0 && timerUntilReverseSteeringAgain < 0.5f) {
				steering = Mathf.Sign(steering) * -1;
				steeringNoise = 1;
			}
			
			// Mathf.Sign returns 1 for zero, so a zero speed becomes 0.5 forward.
			if (Mathf.Abs (speed) < 0.5f)
				speed = Mathf.Sign (speed) * 0.5f;
			
			//check if we've been blocked long enough to back up
			if (reverseTimer > timeToReverse && !car.inputLocked && Mathf.Repeat(Time.time, 3) < 1.5f) {
				steering = Mathf.Sign(steering) * -1;
				steeringNoise = 5;
				//reverse
				speed =	-1;
			}
			
			if (forwardTimer > timeToReverse && !car.inputLocked && Mathf.Repeat(Time.time, 3) > 1.5f) {
				steering = Mathf.Sign(steering);
				steeringNoise = 5;
				//go forward, horrible waypoint
				speed = 1;
			}
			
			// A dot product below -0.2 means the nose points downward; the motor is cut.
			float upDot = Vector3.Dot(myTransform.forward, Vector3.up);
			if (upDot < -0.2f) {
				//too vertical, turn around
				speed = 0;
			}
							
			steering = Mathf.Clamp(steering, -1, 1);
		
		
			//do it
			car.steeringInput = Mathf.Lerp(car.steeringInput, steering, Time.deltaTime * steeringNoise);
			car.motorInput = speed;
		}
	}
	
	public void OnDrawGizmosSelected () {
		if (nextWaypoint) {
			Gizmos.color = Color.green;
			Vector3 myGoal = nextWaypoint.GetOffsetedPosition(waypointOffset);
			Gizmos.DrawLine(transform.position, myGoal);
		}
	}
	
	/// <summary>
	/// Waypoints count only while the car is alive and not respawning, and a waypoint with no next
	/// is ignored. Any waypoint still returns before the other checks.
	/// </summary>
	public void OnTriggerEnter(Collider other) {
		Waypoint wp = other.GetComponent(typeof(Waypoint)) as Waypoint;
		if (!car.dead && !respawning) {
			//detect waypoint collision if we're still alive
			if (wp && wp.next != null) {
				if (gettingHelp && !wp.helper)
					gettingHelp = false;
				
				if (wp.startOfHelper)
					gettingHelp = true;
				
				waypointOffset = Mathf.Clamp(waypointOffset + Random.Range(waypointDrift * -1, waypointDrift), -1.0f, 1.0f);
				lastWaypoint = wp;
				nextWaypoint = wp.next;
				
				// Helper waypoints move the steering target but not the real pair; the real pair
				// shifts forward by one.
				if (!wp.helper) {
					lastRealWaypoint = nextRealWaypoint;
					nextRealWaypoint = nextWaypoint;
				}
				
				if (wp.tag == "StartWaypoint")
					RaceManager.Instance().DidLap(car);
			}
		}
		
		if (wp) return;
		
		//if it's not a waypoint, try something else
		if (other.GetComponent(typeof(KillZone))) {
			//drop dead
			StartCoroutine (Respawn());
		}
		else {
			Coin coin = other.GetComponent(typeof(Coin)) as Coin;
			if (coin && !coin.dead) {
				coin.OnPickedUp(car);
				coin.dead = true;
			}
			else {
				Powerup pup = other.GetComponent(typeof(Powerup)) as Powerup;
				if (pup && !pup.dead) {
					pup.OnPickedUp(car);
					pup.dead = true;
					
					StartCoroutine(ReceivedPowerup());
				}
				else {
					FinishLine finish = other.GetComponent(typeof(FinishLine)) as FinishLine;
					if (finish && !finish.dead) {
						// Only the player's car crossing the line triggers the finish sequence.
						if (RaceManager.Instance().playerCar == car) {
							finish.dead = true;
							RaceManager.Instance().StartCoroutine(RaceManager.Instance().PlayerCrossedFinishLine());
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Waits 0.3 seconds, then plays the clip at the main camera if one exists.
	/// </summary>
	public IEnumerator PlayPickupAfterDelay (AudioClip clip) {
		yield return new WaitForSeconds(0.3f);
		if (Camera.main)
			AudioSourcex.PlayClipAtTransform(clip, Camera.main.transform, 1.0f, 1.0f);
	}
	
	/// <summary>
	/// Stall check: at lap position 120 the goal becomes 170. If 170 is not reached within 8
	/// seconds, the car respawns.
	/// </summary>
	public void Update () {
		if (!RaceManager.Instance().running) {
			return;
		}
		if (car.dead || respawning)
			noMoveTimer = 0;
		else {
			noMoveTimer += Time.deltaTime;
			if (car.lapPosition >= goalLapPosition) {
				goalLapPosition = car.lapPosition + lapPositionInterval;
				noMoveTimer = 0;
			}
			if (noMoveTimer > timeBetweenLapPositionIntervals) {
				noMoveTimer = 0;
				StartCoroutine(Respawn());
			}
		}
		
		// Keeps the real pair on two distinct waypoints.
		if (lastRealWaypoint == nextRealWaypoint && nextRealWaypoint != null && nextRealWaypoint.next != null)
			nextRealWaypoint = nextRealWaypoint.next;
	}
	
	[ContextMenu ("Respawn")]
	public IEnumerator Respawn () {
		// The respawning flag blocks overlapping respawns. Attempts that cannot run clear it at
		// the end.
		if (!respawning) {
			respawning = true;
			
			if (nextWaypoint == null)
				Debug.Log("Couldn't respawn because nextWaypoint == null", gameObject);
			else if (lastWaypoint == null)
				Debug.Log("Couldn't respawn because lastWaypoint == null", gameObject);
			else if (myRigidbody.isKinematic)
				Debug.Log("Couldn't respawn because kinematic", gameObject);
			else {
				if (lastRealWaypoint == nextRealWaypoint)
					nextRealWaypoint = nextRealWaypoint.next;
				nextWaypoint = nextRealWaypoint;
				lastWaypoint = lastRealWaypoint;
				
				//if this is a repeat, step forward a little for a more random position
				if (lastWaypoint == nextWaypoint)
					nextWaypoint = nextWaypoint.next;
				
				if (nextWaypoint != null && lastWaypoint != null) {
					HappyPeople hp = Instantiate(car.happyPeoplePrefab) as HappyPeople;
					hp.car = car;
					// Respawns at the waypoint's centre, pushed backward by slot index times
					// respawnSpacing so cars sharing a waypoint do not overlap. Height comes from
					// the active terrain, raised by spawnOffset, respawnHeight and up to 0.1 at
					// random.
					Vector3 respawnPosition = (lastWaypoint.LeftEdge() + lastWaypoint.RightEdge()) * 0.5f;
					var respawnOffsetIndex = lastWaypoint.AquireRespawnOffsetIndex();
					Vector3 respawnNormal = lastWaypoint.transform.forward * -1;
					var respawnSpacing = RaceManager.Instance().respawnSpacing;
					respawnPosition += respawnOffsetIndex * respawnSpacing * respawnNormal; 
					respawnPosition.y = Terrain.activeTerrain.SampleHeight(respawnPosition);
					hp.carRespawnPosition = respawnPosition + Vector3.up * (lastWaypoint.spawnOffset + respawnHeight + Random.Range(0f, 0.1f));
					if ((nextWaypoint.transform.position - lastWaypoint.transform.position).magnitude < 0.1f)
						Debug.LogError("Dual waypoints ayeee.", gameObject);
					hp.carRespawnRotation = Quaternion.LookRotation(nextWaypoint.transform.position - lastWaypoint.transform.position, Vector3.up);
					
					// Clears motor and steering state so the car does not carry momentum into the
					// respawn.
					car.motorTorque = 0;
					car.motorAccel = 0;
					car.motorSpeed = 0;
					car.steeringAngle = 0;
					
					car.dead = false;
					noMoveTimer = 0;
					car.health = car.maxHealth;
					
					//lock controls until hopped off
					car.inputLocked = true;
					
					// Waits frame by frame for HappyPeople to finish, keeping health full
					// throughout.
					while (!hp.done) {
						yield return 1;
						car.health = car.maxHealth;
					}
					
					// Recomputing lap position and goal restarts the stall check from the new
					// spot.
					car.lapPosition = RaceManager.Instance().GetLapPosition(car);
					goalLapPosition = car.lapPosition + lapPositionInterval;
					car.inputLocked = false;
					
					respawning = false;
					// The offset slot is freed half a second later, in a coroutine on the
					// waypoint.
					lastWaypoint.StartCoroutine(lastWaypoint.ReleaseRespawnOffsetIndexAfterDelay(respawnOffsetIndex, 0.5f));
					
					if (car.carCamera.target == myTransform)
						car.carCamera.Snap();

					yield break;
				}
			}
			// Reached only when the respawn could not run, so a later one can still start.
			respawning = false;
		}
	}

	/// <summary>
	/// AI only. Waits 0 to 10 seconds, rechecks control, then retries every 0 to 3 seconds while
	/// the car is dead.
	/// </summary>
	public IEnumerator ReceivedPowerup () {
		//ai Will launch powerup randomly
		if (car.playerControl)
			yield break;
		
		yield return new WaitForSeconds(Random.Range(0f, 10f));
		
		if (car.playerControl)
			yield break;
		
		while(true) {
			if (car.dead)
				yield return new WaitForSeconds(Random.Range(0f, 3f));
			else {
				ActivatePowerup();
				yield break;
			}
		}
	}
	
	public void ActivatePowerup () {
		// While input is locked or the race is over the powerup is kept. Otherwise it spawns and
		// the held powerup is cleared.
		if (car.inputLocked || RaceManager.Instance().raceOver) return;

		switch(car.heldPowerup) {
			
			case PowerupType.Attack:
				Fireball f = Instantiate(fireballPrefab, fireballSpawnLocation.position, fireballSpawnLocation.rotation) as Fireball;
				f.transform.parent = fireballSpawnLocation;
				break;
			
			case PowerupType.Defend:
				Shield s = Instantiate(shieldPrefab, fireballSpawnLocation.position, fireballSpawnLocation.rotation) as Shield;
				s.transform.parent = fireballSpawnLocation;
				break;
			
			case PowerupType.Boost:
				Boost b = Instantiate(boostPrefab, myTransform.position, myTransform.rotation) as Boost;
				b.transform.parent = myTransform;
				
				break;
			
			default:
				//Do Nothing;
				//Should be no powerup
				break;	
		}
		
		car.heldPowerup = PowerupType.None;
	}
	
	/// <summary>
	/// Prefabs spawned by ActivatePowerup. Attack and Defend spawn at fireballSpawnLocation and
	/// become its children; Boost becomes a child of the car.
	/// </summary>
	public Fireball fireballPrefab;
	public Transform fireballSpawnLocation;
	public Boost boostPrefab;
	public Shield shieldPrefab;
}
