/*
 * While key "5" is held, switches the terrain lightmap, the directional light colour and the main
 * camera's glow intensity to the inspector values. Otherwise it restores the values saved at
 * Start.
 */
using UnityEngine;
using System;

[Serializable]
public class TerrainLightmapTest : MonoBehaviour {

	public Texture map;
	public Color color;
	public float intensity = 3;
	
	private Texture savedMap;
	private Color savedColor;
	private float savedIntensity;
	private Light directionalLight;
	private CustomGlowEffect customGlowEffect;
	
	public void Start() {
		savedMap = Terrain.activeTerrain.terrainData.lightmap;
		
		var light = GameObject.FindWithTag("DirectionalLight");
		if (!light) {
			Debug.LogError("Couldn't find directional light tagged DirectionalLight.");
			// Disabling the component stops Update from running without a light.
			enabled = false;
		} else {
			directionalLight = light.light;
			savedColor = directionalLight.color;
			// With no main camera, the whole game object is destroyed.
			if (!Camera.main)
				Destroy(gameObject);
			else {
				customGlowEffect = (CustomGlowEffect)Camera.main.GetComponent(typeof(CustomGlowEffect));
				savedIntensity = customGlowEffect.glowIntensity;
			}
		}
	}
	
	public void Update() {
		if (Input.GetKey("5")) {
			Terrain.activeTerrain.terrainData.lightmap = (Texture2D)map;
			directionalLight.color = color;
			customGlowEffect.glowIntensity = intensity;			
		} else {
			// This branch runs on every frame the key is up, so the saved values are re-applied
			// continuously.
			Terrain.activeTerrain.terrainData.lightmap = (Texture2D)savedMap;
			directionalLight.color = savedColor;
			customGlowEffect.glowIntensity = savedIntensity;
		}
	}
	
}
