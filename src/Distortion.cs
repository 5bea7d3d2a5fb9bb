/*
 * Renders a camera into a small square render texture that serves as the quad's bump map, turns
 * the object toward the main camera after each frame's updates, and destroys the texture on
 * disable.
 */
using UnityEngine;


public class Distortion : MonoBehaviour {
	public int textureSize = 64;
	public Camera cam;
	public Renderer quad;
	
	private RenderTexture renderTexture;
	private Transform myTransform;
	
	
	public void OnEnable() {
		myTransform = transform;

		// If the shader or image effects are unsupported, the whole object is destroyed instead.
		Shader shader = Shader.Find("FX/Glass/Stained BumpDistort");
		if(shader.isSupported && SystemInfo.supportsImageEffects) {
			renderTexture = new RenderTexture(textureSize, textureSize, 16);
			renderTexture.isPowerOfTwo = true;
			cam.targetTexture = renderTexture;
			quad.material.SetTexture("_BumpMap", renderTexture);
		} else {
			Destroy(gameObject);
		}
	}
	
	
	public void LateUpdate() {
		if(Camera.main) {
			myTransform.LookAt(Camera.main.transform);
		}
	}
	
	
	public void OnDisable() {
		if(renderTexture) {
			Destroy(renderTexture);
		}
	}
	
	
	public void Main() {}
}
