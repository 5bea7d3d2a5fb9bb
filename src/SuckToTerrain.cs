/*
 * Once, on start, moves every vertex of this object's mesh onto the active terrain's height plus
 * offset, then removes this component. Without a MeshFilter, the component just removes itself.
 */
using UnityEngine;
using System;

[Serializable]
public class SuckToTerrain : MonoBehaviour {
	
	public float offset = 0.1f;

	private Transform myTransform;
	
	public void Start() {
		myTransform = transform;
		MeshFilter meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
		if (!meshFilter) {
			Destroy(this);
			return;
		}
		
		var mesh = meshFilter.mesh;
		var vertices = mesh.vertices;
		var count = mesh.vertexCount;
		var pos = Vector3.zero;
		var terrain = Terrain.activeTerrain;
		
		for (var i = 0; i < count; i++) {
			// The vertex is sampled in world space and converted back to local space, so only its
			// world height changes.
			pos = myTransform.TransformPoint(vertices[i]);
			pos.y = terrain.SampleHeight(pos) + offset;
			vertices[i] = myTransform.InverseTransformPoint(pos);
		}
		
		mesh.vertices = vertices;
		// The bounds are recomputed so that culling matches the moved vertices.
		mesh.RecalculateBounds();
		
		Destroy(this);
	}
	
}
