/*
 * Each frame, replaces the emitter's particles with one white particle at the origin. Its energy
 * ramps from 0 to 1 over ten seconds and then repeats; for example, 25 seconds gives 0.5.
 */
using UnityEngine;

[System.Serializable]
public class ParticleTest : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        particleEmitter.Emit();
    }

    // Update is called once per frame
    void LateUpdate ()
    {
        var particles = new Particle[1];
        for (int i = 0; i < particles.Length; i++) {
            particles[i].position = Vector3.zero;
            particles[i].energy = Mathf.Repeat(Time.time * 0.1f, 1.0f);
            particles[i].size = 1.0f;
            particles[i].color = Color.white;
        }
        particleEmitter.particles = particles;
    }

    public void Main () {}
}
