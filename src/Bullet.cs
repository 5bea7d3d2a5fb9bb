/*
 * Drives a fired projectile. Start starts two coroutines: one grows the bullet in, and one keeps
 * searching for the nearest car in view, then steers toward it each physics step. Start then
 * destroys the bullet after timeOut seconds. On its first qualifying trigger contact, the bullet
 * either nudges the car it hit or runs Explode, credits the owner's bonus, spawns an effect and
 * destroys itself. FixedUpdate keeps it at least 1.2 units above the active terrain the whole
 * time.
 */
using System.Collections;
using UnityEngine;

public class Bullet : MonoBehaviour {
	public Car owner;
	public int bonus = 100;

	public float timeOut = 2.0f;
	public int damage = 3;
	public GameObject hitCarExplosion;
	public GameObject hitGenericExplosion;
	public float velocityModOnHit = 0.9f;
	public float angularVelocityModOnHit = 1.5f;
	public float yVelocityIncrease = 0.1f;
	public bool useExplosionHit = false; // for rockets
	public float explosionRadius = 10.0f;
	public float explosionPower = 5.0f;
	public Transform deadCarSmoke;

	public bool useLazyFollow = false;
	public float followSmoothing = 3.0f;

	/// <summary>
	/// Layer numbers are fixed here; layer 2, filtered alongside them, is Unity's built-in Ignore
	/// Raycast layer.
	/// </summary>
	private int carLayer = 11;
	private int guiLayer = 10;
	private int bulletLayer = 12;
	private int hitLayerMask = 0;

	public LayerMask raycastLayerMask;

	private bool alive = true;
	private Transform myTransform;

	private Transform target = null;
	/// <summary>
	/// Random delay range between target searches in FindAndSeekCar.
	/// </summary>
	public Rangef findInterval = new Rangef(0.1f, 0.3f);
	public float seekAngle = 20.0f;
	public float seekRange = 10.0f;

	public IEnumerator Start() {
		myTransform = transform;
		// Sets every bit except the car, waypoint, GUI, bullet and Ignore Raycast layers.
		hitLayerMask = ~((1 << carLayer) | (1 << Waypoint.waypointLayer) | (1 << guiLayer) | (1 << bulletLayer) | (1 << 2) );

		StartCoroutine(BerpIn());
		StartCoroutine(FindAndSeekCar());

		yield return new WaitForSeconds(timeOut);
		Destroy(gameObject);
	}

	public IEnumerator BerpIn () {
		transform.localScale = Vector3.one * 0.01f;
		float t = 0.0f;
		float maxTime = 0.5f;
		while (t < maxTime) {
			t += Time.deltaTime;
			transform.localScale = Vector3x.Berp(Vector3.one * 0.01f, Vector3.one, t/maxTime);
			yield return null;
		}
		transform.localScale = Vector3.one;
	}

	public void OnTriggerEnter(Collider other) {
		// Destroy takes effect only at the end of the frame, so this flag stops a second trigger
		// in the same frame from applying effects twice.
		if (!alive)
			return;

		// Uses the root object so a hit on any child collider of a car counts as the car.
		GameObject root = other.transform.root.gameObject;

		// Ignore us, if it happens
		if (root == owner.gameObject)
			return;
		if (other.gameObject.layer == Waypoint.waypointLayer)
			return;
		if (other.gameObject.layer == bulletLayer)
			return;
		if (other.gameObject.layer == 2) // IgnoreRaycast
			return;

		alive = false;

		// Apply damage
		GameObject explosion = hitGenericExplosion;
		// The car test uses the root's layer, not the touched collider's layer.
		if (root.layer == carLayer) {
			explosion = hitCarExplosion;
			if(useExplosionHit) {
				Explode();
			} else {
				// With the defaults, a car moving at (10,0,0) leaves at (9,0.1,0), and its spin
				// grows by 1.5 times.
				root.rigidbody.velocity *= velocityModOnHit;
				root.rigidbody.velocity += new Vector3(0, yVelocityIncrease,0);
				root.rigidbody.angularVelocity *= angularVelocityModOnHit;
			}
			// This bonus comes on top of Explode's. A rocket hitting one car whose position is
			// inside explosionRadius gives 100 there plus 100 here, so 200.
			owner.bonus += bonus;
		} else if(useExplosionHit) {
			Explode();
		}

		// Spawn effects
		Instantiate(explosion, transform.position, transform.rotation);
		Destroy(gameObject);
	}

	public void Explode () {
		Vector3 myPos = transform.position;

		// First pass: every overlapping collider with a rigidbody gets pushed. Car is looked up on
		// the collider's own transform, so shielding is only seen when that collider sits on the
		// Car object.
		Collider[] hitColliders = Physics.OverlapSphere (myPos, explosionRadius);
		for (int i = 0; i < hitColliders.Length; i++) {
			if (!hitColliders[i])
				continue;

			Car c = hitColliders[i].transform.GetComponent<Car>();

			// give physical push
			if (hitColliders[i].rigidbody)
				if (!c || !c.shielded)
					hitColliders[i].rigidbody.AddExplosionForce (explosionPower, myPos, explosionRadius, yVelocityIncrease, ForceMode.VelocityChange);
		}

		// Second pass measures each race car's centre distance. A non-owner car inside the radius
		// is pushed unless shielded. Within 0.75 of the radius (7.5 by default), it also takes
		// damage and has its inputs zeroed; the shielded test covers only the push.
		int hits = 0;
		for (int i = 0; i < RaceManager.Instance().cars.Length; i++) {
			if (Vector3.Distance(RaceManager.Instance().cars[i].transform.position, myPos) < explosionRadius) {
				if (RaceManager.Instance().cars[i] != owner) {
					if (!RaceManager.Instance().cars[i].shielded)
						RaceManager.Instance().cars[i].rigidbody.AddExplosionForce (explosionPower, myPos, explosionRadius, yVelocityIncrease, ForceMode.VelocityChange);
					if (Vector3.Distance(RaceManager.Instance().cars[i].transform.position, myPos) < explosionRadius*0.75f) {
						RaceManager.Instance().cars[i].ApplyDamage(damage);
						RaceManager.Instance().cars[i].motorInput = 0;
						RaceManager.Instance().cars[i].steeringInput = 0;
					}
					owner.bonus += bonus;
					hits++;
				}
			}
		}

		// Multi-hit reward: 3 cars give 3*100 from the loop plus 100*3 here, so 600.
		if (hits > 1) {
			owner.bonus += bonus*hits;
		}
	}

	public IEnumerator FindAndSeekCar() {
		Car[] allCars = RaceManager.Instance().cars;
		// Repeats until a target is found, waiting a random interval before each try.
		while(!target) {
			yield return new WaitForSeconds(findInterval.random);

			ArrayList allowedCars = new ArrayList();
			foreach(Car car in allCars) {
				Vector3 dirToCar = car.transform.position - transform.position;
				Vector3 forward = transform.forward;
				float angleToCar = Vector3.Angle(dirToCar, forward);

				// Only non-owner cars under seekAngle degrees off this bullet's forward and closer
				// than seekRange qualify.
				if(car != owner && angleToCar < seekAngle && dirToCar.magnitude < seekRange) {
					allowedCars.Add(car);
				}
			}

			Car[] carArray = allowedCars.ToArray(typeof(Car)) as Car[];

			int len = carArray.Length;

			Car temp = null;

			float currentDist = 0;
			float prevDist = 0;

			// Bubble sort that leaves the nearest car first and the farthest last, since it swaps
			// when the earlier car is farther.
			for(int i=len-1;i>=0;i--)
			{
				for(int j=1;j<=i;j++)
				{
					// currentDist holds the earlier slot j-1 and prevDist holds slot j.
					currentDist = (carArray[j-1].transform.position-transform.position).sqrMagnitude;
					prevDist = (carArray[j].transform.position-transform.position).sqrMagnitude;
					if(currentDist > prevDist)
					{
						 temp=carArray[j-1];
						 carArray[j-1]=carArray[j];
						 carArray[j]=temp;
					}
				}
			}

			foreach (Car closeCarObj in carArray) {
				// Cars with anything in raycastLayerMask between bullet and car are skipped. The
				// first clear one in sorted order, the nearest, becomes the target; if none is
				// clear, the search repeats.
				if (Physics.Linecast(transform.position, closeCarObj.transform.position, raycastLayerMask))
					continue;
				target = closeCarObj.transform;
				break;
			}
		}

		// Aims slightly above the target's pivot.
		Vector3 targetOffset = new Vector3(0, 0.07f, 0);
		while(target) {
			transform.LookAt(target.position + targetOffset);
			// Keeps the current speed and changes only direction. Lazy follow blends by
			// followSmoothing*deltaTime per physics step, so with a 0.02 s step about 6% of the
			// way.
			Vector3 seekVelocity = rigidbody.velocity.magnitude * (target.position + targetOffset - transform.position).normalized;
			if (useLazyFollow)
				rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, seekVelocity, followSmoothing * Time.deltaTime);
			else
				rigidbody.velocity = seekVelocity;
			yield return new WaitForFixedUpdate();
		}
	}

	public void FixedUpdate () {
		Vector3 pos = myTransform.position;

		// Terrain height 5 gives y at least 6.2; a bullet already higher is left alone.
		float h = Mathf.Max( Terrain.activeTerrain.SampleHeight (pos) + 1.2f, pos.y );
		pos.y = h;

		myTransform.position = pos;
	}


	public void OnDrawGizmosSelected () {
		if (target) {
			Gizmos.color = new Color(1, 0.5f,0.5f);
			Gizmos.DrawLine(transform.position, target.transform.position);
		}
	}
}
