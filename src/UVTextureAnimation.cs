using UnityEngine;
using System;

[Serializable]
public class UVTextureAnimation : MonoBehaviour {
	
	public int uvAnimationTileX = 4;
	public int uvAnimationTileY = 4;
	public float framesPerSecond = 10.0f;
	
	public void Update() {
	    // Frame number from elapsed time. At 10 fps, 2.35 s gives frame 23, which becomes 7 on a
	    // 4x4 sheet.
	    var index = (int)(Time.time * framesPerSecond);
	    // Repeat when exhausting all frames
	    index = index % (uvAnimationTileX * uvAnimationTileY);
	 
	    // Size of every tile
	    var size = new Vector2(1.0f / uvAnimationTileX, 1.0f / uvAnimationTileY);
	 
	    // split into horizontal and vertical index
	    var uIndex = index % uvAnimationTileX;
	    // Frame 7 on a 4-wide sheet is column 3, row 1.
	    var vIndex = index / uvAnimationTileX;
	 
	    // build offset
	    // v coordinate is the bottom of the image in opengl so we need to invert.
	    var offset = new Vector2(uIndex * size.x, 1.0f - size.y - vIndex * size.y);
	    
	    // Writing to renderer.material gives this renderer its own material instance.
	    renderer.material.SetTextureOffset("_MainTex", offset);
	    renderer.material.SetTextureScale("_MainTex", size);
	}
	
}
