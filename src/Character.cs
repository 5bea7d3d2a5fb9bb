/*
 * Drives a kart driver's animation blending and punches. Start sets up the layered animation
 * states and hides the weapons. Each Update blends the lean states from the car's steering and the
 * hair state from its speed, and starts a Hit, from player buttons or, for AI, by random chance
 * near other cars. Hit shows a weapon and, at a set fraction of the clip, pushes and stuns every
 * car on the swinging side within range through their OnStunned, which damages that car and sets a
 * short stun flag.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Asset set for one character type: prefab, kart materials and three health icons.
/// </summary>
[System.Serializable]
public class CharacterData{
	
	public CharacterType characterType;
	
	public Transform characterPrefab;
	
	public Material wagonMaterial;
	
	public Material frontWheelMaterial;
	
	public Texture2D healthNormalIcon;
	
	public Texture2D healthMediumIcon;
	
	public Texture2D healthLowIcon;
}

[System.Serializable]
public class Character : MonoBehaviour{
	
	public CharacterData characterData;
	
	public CharacterType characterType = CharacterType.Pucca;
	
	[HideInInspector]
	public Animation ca;
	
	public AudioCrumb punchCrumb;
	public Rigidbody punchBurst;
	public AudioCrumb thwackCrumb;
	
	private Car car;
	
    private AnimationState sit;
	private AnimationState leanLeft;
    private AnimationState leanRight;
	private AnimationState leanNone;
	private AnimationState hair;
	private AnimationState hitLeft;
	private AnimationState hitRight;
	private AnimationState stunned;
	
	private float hitRange = 4f;
	/// <summary>
	/// Impact moment as a fraction of the hit clip's played length; e.g. a 1-second clip at speed 3
	/// plays for 0.333 seconds, so the hit lands after about 0.11 seconds.
	/// </summary>
	private float hitImpactNormalizedTime = 0.33f;
	private bool isHitting = false;
	private bool isHittingRight = false;
	
	private Transform leftWeapon;
	private Transform rightWeapon;
	
	private float stunnedLength = 0.5f;
	
    private bool isStunned = false;
	
	private Transform myTransform;
	
	public void Awake(){
	
		myTransform = transform;
	}

	
	// Use this for initialization
	public void Start () {
		
		// Layer numbers set how states stack: sitting on layer 0, hits on 1, stunned on 2, hair on
		// 9 and leaning on 10, with the lean, hair and stunned states blending additively over
		// what is below.
		int leanLayer = 10;
		
		Transform characterTransform = transform.Find("Character");
		
		if (!characterTransform){
			Debug.LogError("Couldn't find Character.");
		}
		
		ca = (Animation)characterTransform.GetComponent(typeof(Animation));
		car = (Car)this.GetComponent(typeof(Car));
	
		sit = ca["Sittin Pose"];
		sit.wrapMode = WrapMode.Loop;
		sit.speed = 0.02f;
		sit.layer = 0;
		sit.enabled = true;
		
		ca.Play("Sittin Pose");
		
		// Lean in turns
		leanRight = ca["Lean Right"];
		leanRight.wrapMode = WrapMode.ClampForever;
		leanRight.blendMode = AnimationBlendMode.Additive;
		leanRight.layer = leanLayer;
		leanRight.weight = 0f;
		leanRight.enabled = true;
	   
		leanLeft = ca["Lean Left"];
		leanLeft.wrapMode = WrapMode.ClampForever;
		leanLeft.blendMode = AnimationBlendMode.Additive;
		leanLeft.layer = leanLayer;
		leanLeft.weight = 0f;
		leanLeft.enabled = true;
		
		
		// Hair moves when racing!
		hair = ca["Hair Moves Up"];
		hair.wrapMode = WrapMode.Loop;
		hair.speed = 1.25f;
		hair.layer = 9;
		hair.blendMode = AnimationBlendMode.Additive;
		hair.weight = 0f;
		hair.enabled = true;
		
		// Punches!
		hitLeft = ca["Hit Left"];
		hitLeft.speed = 3f;
		hitLeft.layer = 1;
		
		hitRight = ca["Hit Right"];
		hitRight.speed = 3f;
		hitRight.layer = 1;

		
		leftWeapon = ca.transform.Find("Torso/Left_Shoulder/Left_Hand/Left_Hand_Weapon/Weapon");
		if (leftWeapon == null){
			Debug.LogError("Couldn't find left weapon.", this.gameObject);		
		}
		leftWeapon.gameObject.SetActiveRecursively(false);
		
		rightWeapon = ca.transform.Find("Torso/Right_Shoulder/Right_Hand/Right_Hand_Weapon/Weapon");
		if (rightWeapon == null){
			Debug.LogError("Couldn't find right weapon.", this.gameObject);
		}
		rightWeapon.gameObject.SetActiveRecursively(false);
		
		
		// Stunned!
		stunned = ca["Stunned"];
		stunned.blendMode = AnimationBlendMode.Additive;
		stunned.layer = 2;
	}
	
	public void Update () {
		
		// Fades the leans out at 10 per second and stops the hair while the race is not running or
		// is over, while an AI car is stunned, or while the car is respawning.
		if (!RaceManager.Instance().running || RaceManager.Instance().raceOver || (!car.playerControl && this.isStunned) || car.myCarAI.respawning){
			leanRight.weight = Mathf.Lerp(leanRight.weight, 0f, Time.deltaTime*10f);
			leanLeft.weight = Mathf.Lerp(leanLeft.weight, 0f, Time.deltaTime*10f);
			
			hair.weight = 0f;
			
			return;
		}
		
		// Add lean when turning
		float steering = car.steeringInput;
		
		float speed = 10f;
		
		// Leaning in is slower (4) than settling back (10); each side's weight follows how far the
		// steering goes that way.
		if (Mathf.Abs(steering) > 0.001f) speed = 4f;
		
			leanRight.weight = Mathf.Lerp(leanRight.weight, steering > 0.0001f ? steering : 0f, Time.deltaTime*speed);
			leanLeft.weight = Mathf.Lerp(leanLeft.weight, steering < -0.0001f ? Mathf.Abs(steering) : 0f, Time.deltaTime*speed);
		
		// Add hair action when racing faster
		float currentSpeed = car.rigidbody.velocity.magnitude;
		
		// Hair weight rises with speed toward 1 at 40, and its play speed goes from 0.1 to 1.25 as
		// speed reaches 30; e.g. at 15 the speed is 0.675, and Lerp holds it at 1.25 above 30.
		hair.weight = Mathfx.Hermite(0f, 1f, currentSpeed / 40f);
		hair.speed = Mathf.Lerp(0.1f,1.25f,currentSpeed/30f);
		
		// Punch?! 
		if (isHitting){
			// During a punch, the lean toward the other side fades quickly so it does not fight
			// the swing.
			if (isHittingRight && leanLeft.weight > 0.1f) leanLeft.weight = Mathf.Lerp(leanLeft.weight, 0f, Time.deltaTime*20f);
			if (!isHittingRight && leanRight.weight > 0.1f) leanRight.weight = Mathf.Lerp(leanRight.weight, 0f, Time.deltaTime*20f);
		}
		else if (!car.dead){
		
			if (car.playerControl){
				// Hit sets isHitting before it first yields, so holding the button does not start
				// a second punch until the current one ends.
				if (Input.GetButton("Hit Left")) StartCoroutine(Hit( false ));
				else if (Input.GetButton("Hit Right")) StartCoroutine(Hit( true ));
			}
			else{ // AI opponents can hit back!
				bool foundTarget = false;
				foreach (Car a in RaceManager.Instance().cars){
					Vector3 myPosition = myTransform.position;
					Vector3 otherPosition = a.transform.position;
					if (myTransform != a.transform && Vector3.Distance(myPosition, otherPosition) < hitRange){
						if (Random.value < 0.04f){
							// Each car in range gets a 4% chance per frame, and the first success
							// swings toward that car's side: a positive local x means it is to the
							// right.
							StartCoroutine(Hit( myTransform.InverseTransformDirection( otherPosition - myPosition).x > 0f ));
							foundTarget = true;
							break;
						}
					}
				}
				
				// An AI with no target still swings at random about once per thousand frames.
				if (!foundTarget && Random.value < 0.001f){
					StartCoroutine(Hit( Random.value < 0.5f ));
				}
			}
		}
	}
	
	/// <summary>
	/// Received by SendMessage from Hit. amount is 1 at point-blank range and falls toward 0 at
	/// hitRange, and is doubled for the stun weight, so hits within half the range give full
	/// weight. Each stun costs 1 damage, and isStunned lasts stunnedLength seconds.
	/// </summary>
	public IEnumerator OnStunned(float amount){
		ca.Play("Stunned");
		stunned.weight = Mathf.Clamp01( amount * 2f );
		isStunned = true;
		car.ApplyDamage(1);
		yield return new WaitForSeconds(stunnedLength);
		isStunned = false;
	}
	
	public IEnumerator Hit( bool hitRight ){
		isHitting = true;
		isHittingRight = hitRight;
		Transform weapon = !hitRight ? leftWeapon : rightWeapon;
		
		string hitAnim = !hitRight ? "Hit Left" : "Hit Right";
		ca.Play(hitAnim);
		
		AudioSourcex.PlayClipAtTransform(punchCrumb.clip, myTransform, punchCrumb.volume, Random.Range(0.8f, 1.2f));
		
		weapon.gameObject.SetActiveRecursively(true);
		
		// Waits until the impact fraction of the clip's real duration, length divided by speed,
		// then checks for targets; the remaining fraction is waited out at the end before the
		// weapon is hidden.
		yield return new WaitForSeconds(hitImpactNormalizedTime * (ca[hitAnim].length/ca[hitAnim].speed));
		
		// Check kart targets!
		Vector3 otherPosition;
		foreach (Car otherCar in RaceManager.Instance().cars){
			Vector3 myPosition = myTransform.position;
			otherPosition = otherCar.transform.position;
			if (myTransform != otherCar.transform && Vector3.Distance(myPosition, otherPosition) < hitRange){	
				// If it's a front or back hit vs. hitting an enemy...
				// Roundabout way of needing to flip left and right vars
				if ( (myTransform.InverseTransformDirection( otherPosition - myPosition).x > 0f) 
							== hitRight){
					// A car is hit only if its side matches the swing, e.g. a right punch reaches
					// cars with positive local x. It gets an instant velocity change of up to 9
					// with an upward push, over a radius of twice hitRange.
					otherCar.rigidbody.AddExplosionForce(9f, myPosition, hitRange*2f, 2f, ForceMode.VelocityChange);

					AudioSourcex.PlayClipAtTransform(thwackCrumb.clip, myTransform, thwackCrumb.volume, Random.Range(0.8f, 1.2f));
					
					// Stun strength falls off with distance, e.g. a car 1 unit away with a
					// hitRange of 4 gets 0.75.
					otherCar.gameObject.SendMessage("OnStunned", 1f - Vector3.Distance(myPosition, otherPosition) / hitRange);
					
					// Spawn a puff where we hit
					Rigidbody burstObj = (Rigidbody)Instantiate(punchBurst, Vector3.Lerp(weapon.position, otherPosition, 0.1f), Quaternion.identity);
					// The puff spawns 10% of the way from the weapon to the target and takes on
					// this kart's velocity, so it moves along with the kart.
					burstObj.velocity = rigidbody.velocity;
				}
			}
		}

		yield return new WaitForSeconds((1f-hitImpactNormalizedTime) * (ca[hitAnim].length/ca[hitAnim].speed));
		isHitting = false;
		weapon.gameObject.SetActiveRecursively(false);
	}
}
