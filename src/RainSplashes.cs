/*
 * Scatters rain splash particles on the terrain around the main camera. Every 0.02 s it emits
 * splashesPerFrame particles within radiusAroundCamera, set to terrain height plus offset, with
 * random size and energy and fixed alpha. With no main camera at Start, it emits nothing.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleEmitter))]
public class RainSplashes : MonoBehaviour {
	public float radiusAroundCamera = 30;
	public int splashesPerFrame = 2;
	public Rangef size = new Rangef(0.3f, 0.5f);
	public Rangef energy = new Rangef(0.07f, 0.1f);
	public float alpha = 0.2f;
	public float offset = 0.1f;

	public IEnumerator Start() {
		if(Camera.main) {
			Transform camTransform = Camera.main.transform;
			Terrain terrain = Terrain.activeTerrain;

			Vector3 pos = Vector3.zero;
			Vector3 camPos;
			ParticleEmitter emitter = particleEmitter;
			Color color = new Color(1,1,1,alpha);

			while(true) {
				camPos = camTransform.position;

				for(int i = 0; i < splashesPerFrame; i++)  {
					pos = Random.insideUnitSphere * radiusAroundCamera + camPos;

					// The sphere point's y is replaced, so only its x and z spread matter.
					pos.y = terrain.SampleHeight(pos) + offset;

					emitter.Emit(pos,Vector3.zero,size.random,energy.random,color);
				}

				yield return new WaitForSeconds(0.02f);
			}
		}
	}
}
