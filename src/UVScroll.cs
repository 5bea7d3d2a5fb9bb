/*
 * Scrolls a material's main texture offset at speed units per second, keeping the offset within
 * about ±100.
 */
using UnityEngine;
using System;

[Serializable]
public class UVScroll : MonoBehaviour {
	
	public Material material;
	public Vector2 speed = new Vector2(1.0f, 1.0f);
	
	public void Start() {
		if (!material) {
			Debug.LogError("UVScroll doesn't have a material set.");
			enabled = false;
		}
	}
	
	public void Update() {
		var offset = material.mainTextureOffset + speed * Time.deltaTime;
		
		// Taking off whole units leaves a repeating texture looking the same. For example, 100.2
		// becomes 0.2.
		if (offset.x > 100)
			offset.x -= 100;
		if (offset.x < -100)
			offset.x += 100;
		
		if (offset.y > 100)
			offset.y -= 100;
		if (offset.y < -100)
			offset.y += 100;
		
		material.mainTextureOffset = offset;
	}
	
	// Reset material texture offset
	public void OnDisable() {
		// The check covers the no-material case, because Start disables the component then and
		// that triggers OnDisable.
		if (material)
			material.mainTextureOffset = new Vector3(0.0f, 0.0f);
	}
	
}
