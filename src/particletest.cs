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
        // Replaces the particles every frame with one white particle at the origin.
        var aux = new Particle[1];
        for (int i = 0; i < aux.Length; i++) {
            aux[i].position = Vector3.zero;
            // Energy goes from 0 up to 1 every 10 seconds, then starts over.
            aux[i].energy = Mathf.Repeat(Time.time * 0.1f, 1.0f);
            aux[i].size = 1.0f;
            aux[i].color = Color.white;
        }
        particleEmitter.particles = aux;
    }

    public void Main () {}
}
