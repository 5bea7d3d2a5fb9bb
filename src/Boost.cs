/*
 * Gives the car at this object's root a timed boost: plays a sound at the car, adds boostTime to
 * the car's own timer so overlapping boosts stack, and emits particles. If the main camera follows
 * this car, motion lines show for the boost. The object is destroyed at once when there is no main
 * camera.
 */
using UnityEngine;

[System.Serializable]
public class Boost : MonoBehaviour
{
    public AudioClip clip;
    public float clipVolume = 0.7f;
    public float boostTime = 1.0f;

    [HideInInspector]
    public Car car;

    System.Collections.IEnumerator Start ()
    {
        car = (Car)transform.root.GetComponent(typeof(Car));
        if (clip) {
            var source = AudioSourcex.PlayClipAtTransform(clip, car.transform, clipVolume, Random.Range(0.9f, 1.1f));
            source.rolloffFactor = 0.1f;
            source.maxVolume = clipVolume;
        }

        car.boostTime = car.boostTime + boostTime;
        particleEmitter.emit = true;
        
        if (!Camera.main) {
            Destroy(gameObject);
        } else {
            var carCameraScript = (CarCamera)Camera.main.GetComponent(typeof(CarCamera));
            var isTarget = false;
            if (carCameraScript.target == car.transform) isTarget = true;
            if (isTarget) MotionLines.Instance().Activate();

            yield return new WaitForSeconds(boostTime);

            particleEmitter.emit = false;
            if (isTarget) MotionLines.Instance().Deactivate();

            // Waiting for the particles' longest lifetime lets particles already emitted fade out
            // before the object is removed.
            yield return new WaitForSeconds(particleEmitter.maxEnergy);
            Destroy(gameObject);
        }
    }

    public void Main () {}
}
