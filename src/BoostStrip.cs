/*
 * Tags a car entering this trigger as on the strip; Car.FixedUpdate then pulls its steering toward
 * the strip's forward and its driven wheels toward speed, scaled by acceleration.
 */
using UnityEngine;

[System.Serializable]
public class BoostStrip : MonoBehaviour {
	
	public float speed = 50;
	public float acceleration = 3;
	public float steeringHelp = 0.2f;
	
	
	public void OnTriggerEnter (Collider other) {
		Car otherCar = other.GetComponent<Car>();
    	if (otherCar){
    		otherCar.boostStrip = this;
    		if (CarCamera.Instance().target == otherCar.transform && RaceManager.Instance().inGame) {
    			audio.Play();
    			MotionLines.Instance().Activate();
    		}
    	}
	}
	
	public void OnTriggerExit (Collider other) {
		Car otherCar = other.GetComponent<Car>();
    	// Comparing with this keeps an overlapping strip entered later from being cleared.
    	if (otherCar && otherCar.boostStrip == this) {
    		if (CarCamera.Instance().target == otherCar.transform)
    			MotionLines.Instance().Deactivate();
    		otherCar.boostStrip = null;
    	}
	}
}
