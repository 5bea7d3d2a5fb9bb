/*
 * Bends this object's mesh once so that each vertex sits at the terrain height sampled below it,
 * shifted relative to the object's own height and raised by offset.
 */
using UnityEngine;

[System.Serializable]
public class MorphToTerrain : MonoBehaviour
{
    public float offset = 0.0f;

    private Transform myTransform;

    System.Collections.IEnumerator Start ()
    {
    	yield return null;
        myTransform = transform;
        var filter = (MeshFilter)GetComponent(typeof(MeshFilter));
    	var mesh = filter.mesh;
    	var vertices = mesh.vertices;
    	var length = mesh.vertexCount;
    	var targetVertex = new Vector3();
    	
    	var terrain = Terrain.activeTerrain;
    	var start = myTransform.position.y;
    	
    	for (int i = 0; i < length; i++) {
    		targetVertex = myTransform.TransformPoint(vertices[i]);
    		// Example: sampled height 12, object at y 10 and offset 0.1 move the vertex up by 2.1.
    		targetVertex.y += terrain.SampleHeight(targetVertex) - start + offset;
    		vertices[i] = myTransform.InverseTransformPoint(targetVertex);
    	}
    	
    	mesh.vertices = vertices;
    	// Bounds are recomputed because the vertices moved, so culling uses the new shape.
    	mesh.RecalculateBounds();
    }

    public void Main () {}
}
