/*
 * Scales the object so that pixelSize covers that many screen pixels, even in edit mode, for
 * example 128 on a 1024-wide screen gives 0.125. It recomputes only when the screen size or
 * pixelSize changes and keeps the z scale.
 */
using UnityEngine;


[ExecuteInEditMode]
public class PixelPerfect : MonoBehaviour {
	public Vector2 pixelSize = new Vector2(128.0f, 128.0f);

	private float nativeRatio = 4.0f/3.0f;
	private int screenWidth = -1;
	private int screenHeight = -1;
	private Vector2 currentSize = new Vector2(-1.0f, -1.0f);


	public void LateUpdate() {
		if(Screen.width == screenWidth && Screen.height == screenHeight && ((currentSize - pixelSize).sqrMagnitude <= 0.00001f)) {
			return;
		}
		
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		currentSize = pixelSize;

		transform.localScale = new Vector3(currentSize.x/screenWidth, currentSize.y/screenHeight, transform.localScale.z);
	}
	
	
	public void Main() {}
}
