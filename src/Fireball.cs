/*
 * Launches one shot on Start and then destroys itself. It plays the crumb, spawns a Bullet owned
 * by the root Car, plays a pitch-varied clip and parents a flash to the bullet.
 */
using UnityEngine;

public class Fireball : MonoBehaviour {
	public Vector3 bulletVelocity = new Vector3(0,0,3);
	public Bullet bulletPrefab;
	public Transform flashPrefab;

	public AudioCrumb crumb;
	public AudioClip clip;
	public float clipVolume = 0.7f;

	[HideInInspector]
	public bool activated = false;
	[HideInInspector]
	public Car car;

	public void Start () {
		car = transform.root.GetComponent<Car>();

		crumb.Play();

		Bullet bullet = (Instantiate(bulletPrefab, transform.position, transform.rotation) as Bullet);
		// The owner lets the bullet ignore its shooter and receive bonus credit.
		bullet.owner = car;

		// The bullet inherits the car's velocity, plus bulletVelocity turned to world space. By
		// default it leaves 3 units/s faster along this object's forward.
		bullet.rigidbody.velocity = car.rigidbody.velocity + transform.TransformDirection(bulletVelocity);

		AudioSource source = AudioSourcex.PlayClipAtTransform (clip, car.transform, clipVolume, Random.Range(0.9f, 1.1f));
		source.maxVolume = clipVolume;

		Transform t = (Instantiate(flashPrefab, transform.position, transform.rotation) as Transform);
		t.parent = bullet.transform;

		Destroy(gameObject);
	}
}
