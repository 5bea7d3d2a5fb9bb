/*
 * Positions the race camera behind a target car each frame and sets every car's engine pitch from
 * how fast it moves toward or away from the camera. LateUpdate runs the follow step only while a
 * target is set and following is on, then runs UpdateDoppler and sends UpdateAfterCamera to each
 * object in the shared static list. The follow step damps the yaw and height toward the target,
 * lifts the camera above the car and the terrain, and pulls it in from walls. ZoomTo eases the
 * field of view and follow distance toward presets that Start indexes by name. PerformVantages
 * takes over the camera for a scripted flyby until a key or mouse press cancels it.
 */
using UnityEngine;
using System.Collections;
	
[System.Serializable]
public class CarCamera : MonoBehaviour{
	
	
	public Transform target;	
	public float targetHeight = 0.1f;
	public float distance = 0.6f;
	public float height = 0.2f;
	public float stuckHeight = 6f;
	public float heightDamping = 4f;
	public float rotationDamping = 12f;
	public float velocityThreshold = 1.2f;
	public float minimumHeight = 0.02f; 
	public float wallBuffer = 0.6f;
	/// <summary>
	/// Yaw in degrees that the camera turns toward; it follows the car's velocity, is reset by
	/// Snap, gets 180 added for the reverse view, and stays put while the camera is stuck against a
	/// wall.
	/// </summary>
	private float wantedRotationAngle = 0f;
	public float speedOfSound = 1.5f;
	public float introAnimationLength = 0.5f;
	private bool followOn = false;
	/// <summary>
	/// Set when the last wall check hit something; while true, OldUpdateCamera stops updating the
	/// wanted yaw, so the camera does not swing around along a wall.
	/// </summary>
	private bool stuck = false;
	private Vector3 finalPos;
	public GUITexture blackBars;
	public LayerMask cameraCollideLayerMask;
	
	[HideInInspector]
	public Transform myTransform;
	
	[HideInInspector]
	public Camera myCamera;
	
	public LayerMask raycastLayers;
	/// <summary>
	/// Seconds the target has stayed blocked in UpdateCamera; it goes back to zero on the first
	/// clear frame.
	/// </summary>
	private float obstructedTime = 0f;
	
	/// <summary>
	/// When the race is not in game, these fields switch the camera between the forward and reverse
	/// views on random timers; the first forward stretch lasts the full 5 seconds.
	/// </summary>
	private bool useReverse = false;
	private float useReverseTimer = 0f;
	private float useReverseLength = 5f;
	
	
	public FieldOfViewData[] fieldsOfView;
	/// <summary>
	/// Lookup from preset name to FieldOfViewData, filled in Start; ZoomTo needs a name that is a
	/// key here, or the cast yields null and reading fov throws.
	/// </summary>
	private Hashtable nameToFOVHash = new Hashtable();
			
	/// <summary>
	/// Shared by every instance: LateUpdate sends UpdateAfterCamera to each GameObject here once
	/// the camera has moved this frame, including frames when it is not following.
	/// </summary>
	public static ArrayList updateAfterCameraList = new ArrayList();
	
	public static CarCamera _instance;
	
	public void Awake(){
		_instance = this;
	}

	public IEnumerator Start(){
		
		// Cache own transform	
		myTransform = transform;
		myCamera = camera;
		
		foreach (FieldOfViewData fieldOfView in fieldsOfView){
			nameToFOVHash[fieldOfView.name] = fieldOfView;
		}
		
		// Set our initial position
		finalPos = transform.position;
		
	
		yield return null;
	}
	
		
	public void SetFollowOn(bool on){
		
		followOn = on;
	}
	
	/// <summary>
	/// Aims the wanted yaw along the car's facing; this holds until the car's speed goes above
	/// velocityThreshold and its velocity takes over again.
	/// </summary>
	public void Snap(){
		
		if (!target) return;
		
	    // calculate current rotation angles
    	wantedRotationAngle = Quaternion.LookRotation(target.forward).eulerAngles.y;
	}
	
	/// <summary>
	/// Running in LateUpdate means the car has already moved this frame, so the camera, the pitch
	/// and the listeners all see where the car ends up.
	/// </summary>
	public void LateUpdate(){		
		
		if (!target || !followOn){
			UpdateDoppler();
			foreach (GameObject updateAfterCamera in updateAfterCameraList){
				updateAfterCamera.SendMessage("UpdateAfterCamera");
			}
			return;
		}
		
		
		
		OldUpdateCamera();
		
		UpdateDoppler();	
		
		foreach (GameObject updateAfterCamera in updateAfterCameraList){
			updateAfterCamera.SendMessage("UpdateAfterCamera");
		}
		
	}
	
	/// <summary>
	/// Places the camera at GetRaceCameraPosition and tracks how long the line from the car outward
	/// is blocked; the obstruction only adds to the timer and does not move the camera.
	/// </summary>
	public void UpdateCamera(){
		
		Vector3 newCameraPos = GetRaceCameraPosition();

		float denom = 3;
		
		Vector3 focusTarget = target.position;
		
		// put camera between target car and new position if obstructed
		RaycastHit hit;
		
		// Pushes the test point out to three times the camera's offset, so the check covers space
		// beyond the camera, e.g. an offset of 0.6 is tested out to 1.8.
		Vector3 adjustedPos = (newCameraPos-focusTarget)*denom + focusTarget;
	
		Debug.DrawLine(adjustedPos, focusTarget);
	
		if (Physics.Linecast(focusTarget, adjustedPos, out hit, raycastLayers)){
		
			obstructedTime += Time.deltaTime;
			
			if (obstructedTime > 0.3f){
			
				Debug.Log("Derp " + Time.time);
			}
		}
		else{
			obstructedTime = 0f;
		}
		
		transform.position = newCameraPos;
		transform.LookAt(focusTarget+Vector3.up*targetHeight);
		
		
	}
	
	/// <summary>
	/// Returns a point distance behind the target along the damped yaw, at targetHeight above the
	/// car; e.g. with distance 0.6 and a yaw of 90 degrees, the point sits 0.6 units toward
	/// negative x from the car.
	/// </summary>
	public Vector3 GetRaceCameraPosition(){
		
		if (target.rigidbody.velocity.magnitude > velocityThreshold){
        	wantedRotationAngle = Quaternion.LookRotation(target.rigidbody.velocity).eulerAngles.y;
        }
        
        float wantedHeight = target.position.y + height;
        
        
        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;
        
        // damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        // damp the height
        currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
        
        // convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler (0f, currentRotationAngle, 0f);
        
        // set the position of the camera on the x-z plane to distance
        // from the player
		Vector3 pos = target.position;
		pos.y += targetHeight;
		return pos - currentRotation * Vector3.forward * distance;
	}
	
	/// <summary>
	/// Out of game, forward stretches after the first one last 4 to 7 seconds and reverse stretches
	/// last 2 to 5, because each switch sets the length of the stretch that follows it; in game,
	/// the view is reversed only while R is held.
	/// </summary>
	public void OldUpdateCamera(){
		
		if (!RaceManager.Instance().inGame){
			useReverseTimer += Time.deltaTime;
			
			if (!useReverse){
				if (useReverseTimer > useReverseLength){
					useReverseTimer = 0f;
					useReverseLength = Random.Range(2f, 5f);
					useReverse = !useReverse;
				}
			}
			else{
				if (useReverseTimer > useReverseLength){
					useReverseTimer = 0f;
					useReverseLength = Random.Range(4f, 7f);
					useReverse = !useReverse;
				}
			}
		}
		else{
			useReverse = Input.GetKey("r");
		}
		
		if (target.rigidbody.velocity.magnitude > velocityThreshold && !stuck){
        	wantedRotationAngle = Quaternion.LookRotation(target.rigidbody.velocity).eulerAngles.y;
        	
        	if (useReverse){
        		wantedRotationAngle += 180f;
        	}
        }
        
        float wantedHeight = target.position.y + height;
        
        
        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;
        
        // damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        // damp the height
        currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
        
        
        
        // convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler (0f, currentRotationAngle, 0f);
        
        // set the position of the camera on the x-z plane to distance
        // from the player
		Vector3 focusTarget = target.position;
		focusTarget.y += targetHeight;
		finalPos = focusTarget;
		// The rotated forward times distance sets the offset on the ground plane, and the next
		// line swaps in the damped height; e.g. a heightDamping of 4 with a 0.02-second frame
		// closes 8% of the height gap each frame.
		finalPos -= currentRotation * 
                     Vector3.forward * distance;

        // set the height of the camera
        finalPos.y = currentHeight;
        
        // Keeps the camera at least minimumHeight above the car, then at least minimumHeight above
        // the terrain height sampled under it.
        if (currentHeight < target.position.y + minimumHeight){
        	finalPos.y = target.position.y + minimumHeight;
        }
        
        float groundY = Terrain.activeTerrain.SampleHeight(finalPos);
        
        finalPos.y = Mathf.Max(finalPos.y, groundY + minimumHeight);
		
		RaycastHit hit;
		
		Vector3 stuckFocusPoint = target.position + Vector3.up * stuckHeight;
		
		Vector3 dir = (finalPos-stuckFocusPoint).normalized;
		
		// Casts from a point stuckHeight above the car to just past the camera; on a hit, the
		// camera moves back to wallBuffer short of the hit point along the same line, so it stays
		// out of the wall.
		if (Physics.Linecast(stuckFocusPoint, finalPos + dir * wallBuffer, out hit, cameraCollideLayerMask.value)){		
			finalPos = hit.point - dir * wallBuffer;
			stuck = true;
			
			Debug.DrawLine(stuckFocusPoint, finalPos + (dir * wallBuffer), Color.red);
		}
		else{
			stuck = false;
		}
		
		transform.position = finalPos;
		transform.LookAt(focusTarget);
		
		UpdateDoppler();
	}
	
	/// <summary>
	/// Estimates how much closer each car gets to the camera over one frame, from both velocities,
	/// and scales the car's wantedPitch like a Doppler shift.
	/// </summary>
	public void UpdateDoppler() {
	    
	    Vector3 old_pos = transform.position;
	    
	    Vector3 new_pos = old_pos + (camera.velocity*Time.deltaTime);
	    
		foreach (Car car in RaceManager.Instance().cars){
	        float dist = (car.transform.position - old_pos).magnitude;
	        float new_dist = (car.transform.position + car.rigidbody.velocity*Time.deltaTime - new_pos).magnitude;

	        // A positive closing distance raises the pitch; e.g. with speedOfSound 1.5 and a
	        // closing distance of 0.3, the pitch is wantedPitch × 1.5 / 1.2 = 1.25 ×. The result
	        // is clamped to 0.05–15 and eased in at 10 per second.
	        float newPitch = car.wantedPitch*(speedOfSound/(speedOfSound-(dist-new_dist)));
	        
	        car.audio.pitch = Mathf.Lerp(car.audio.pitch, Mathf.Clamp(newPitch, 0.05f, 15f), Time.deltaTime * 10f);
	    }
	}
	
	/// <summary>
	/// Moves the field of view and follow distance together from their current values to the named
	/// preset over length seconds, passing elapsedTime/length to Mathfx.Hermite; the last frame can
	/// pass a ratio slightly above 1.
	/// </summary>
	public IEnumerator ZoomTo(string name, float length){
		
		float elapsedTime = 0f;
		float startingFov = myCamera.fieldOfView;
		
		FieldOfViewData fieldOfView = (FieldOfViewData)nameToFOVHash[name];
		
		float targetFov = fieldOfView.fov;
		
		float startingDistance = distance;
		float targetDistance = fieldOfView.distance;	
		
		while(elapsedTime < length){
			
			elapsedTime += Time.deltaTime;
			
			myCamera.fieldOfView = Mathfx.Hermite(startingFov, targetFov, elapsedTime/length);
			
			distance = Mathfx.Hermite(startingDistance, targetDistance, elapsedTime/length);
			
			yield return null;
		}
	}
	
	public void ZoomTo(string name){
		StartCoroutine(ZoomTo(name, 0.15f));
	}
	
	
	/// <summary>
	/// Plays child vantages named "1", "2", … in order and stops at the first missing number. Each
	/// one snaps the camera to its pose and then drifts it by per-second rates, with black bars
	/// shown.
	/// </summary>
	public IEnumerator PerformVantages(GameObject vantagesContainer){
		
		if (!vantagesContainer){
			Debug.LogError("Couldn't find vantages container.");
			yield break;
		}
		
		if (blackBars) blackBars.enabled = true;
		
		bool performingVantages = true;
		
		int vantageIndex = 1;
		
		Transform vantageTransform = vantagesContainer.transform.Find(vantageIndex.ToString());
		
		bool cancelVantages = false;
		// Unlike nonDelayedTime, this keeps adding up across vantages, so input can cancel only
		// after the first second of the whole flyby.
		float vantageProgress = 0f;
		
		float nonDelayedTime = 0f;
		
		float startingFieldOfView = myCamera.fieldOfView;
		
		
		while (vantageTransform){
			Vantage vantage = vantageTransform.GetComponent<Vantage>();
			if (!vantage){		
				Debug.LogError("Vantage does not have vantage script attached.", vantageTransform.gameObject);
				
				if (blackBars) blackBars.enabled = false;
			
				performingVantages = false;
				yield break;
			}
			
			nonDelayedTime = 0f;
			
			// Set initial position & rotation
			transform.position = vantage.transform.position;
			transform.rotation = vantage.transform.rotation;
			
			myCamera.fieldOfView = vantage.fieldOfView;
			
			while(nonDelayedTime < vantage.length){
				
				// if they hit a key and enough time has passed
				if (!cancelVantages && vantageProgress > 1f){
					if (Input.GetMouseButtonDown(0) ||
									Input.GetMouseButtonDown(1) ||
									Input.anyKeyDown
								){
						cancelVantages = true;
					}
				}
				
				if (cancelVantages){
					myCamera.fieldOfView = startingFieldOfView;
					
					if (blackBars) blackBars.enabled = false;
					
					performingVantages = false;
					yield break;
				}
			
				// Dividing by timeScale gives real seconds, so the flyby keeps its pace when the
				// game is slowed.
				float delta = Time.deltaTime / Time.timeScale;
				
				vantageProgress += delta;
				nonDelayedTime += delta;
				
				// Translate or rotate the camera accordingly
				Space space = Space.Self;
				// The translate types move in world space and the other types move along the
				// camera's own axes; the rotation below picks its space the same way.
				if (vantage.type == VantageType.Translate || vantage.type == VantageType.TranslateAndRotate){
					space = Space.World;
				}
				
				transform.Translate(vantage.velocity*delta, space);
				
				space = Space.Self;
				if (vantage.type == VantageType.Rotate || vantage.type == VantageType.TranslateAndRotate){
					space = Space.World;
				}
				
				transform.Rotate(vantage.angularVelocity*delta, space);
				
				myCamera.fieldOfView += vantage.fieldOfViewVelocity * delta;
				
				yield return null;
			}
			
			vantageIndex++;
			vantageTransform = vantagesContainer.transform.Find(vantageIndex.ToString());
		}
		
		myCamera.fieldOfView = startingFieldOfView;
			
		if(blackBars) blackBars.enabled = false;
		performingVantages = false;
		
		// Once the last vantage ends, the field of view and bars are restored and the sequence
		// starts again from vantage 1, so it repeats until input cancels it.
		StartCoroutine(PerformVantages(vantagesContainer));
	}
	
	/// <summary>
	/// Returns the instance set in Awake, or searches the scene for one on first use and logs an
	/// error if there is none.
	/// </summary>
	public static CarCamera Instance() {
		
		if( ! _instance ) {
			
			_instance = (CarCamera)FindObjectOfType( typeof(CarCamera) );
			
			if( ! _instance ){
				Debug.LogError( "There must be one CarCamera script in the scene." );
			}
		}
		return _instance;
	}
	
	public void OnApplicationQuit(){
		
		_instance = null;
	}
}
