/*
 * Every LateUpdate, rebuilds the mesh from the vertices captured at Start, dropping each vertex
 * onto the active terrain height plus offset. The mesh therefore follows the terrain as the object
 * moves.
 */
using UnityEngine;
using System;

[Serializable]
public class SuckToTerrainConstantly : MonoBehaviour {
	
	public float offset = 0.1f;

	private Transform myTransform;
	private MeshFilter meshFilter;
	private Mesh mesh;
	private Vector3[] originalVertices;
	private Int32 vertexCount = 0;
	
	public void Start() {
		myTransform = transform;
		meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
		mesh = meshFilter.mesh;
		// Keeping the original vertices means each frame starts from the unmodified shape, not
		// from the previous frame's snapped result.
		originalVertices = mesh.vertices;
		vertexCount = mesh.vertexCount;
	}
	
	public void LateUpdate() {
		// A mesh with no vertices is skipped entirely.
		if (vertexCount < 1)
			return;
		
		var vertices = new Vector3[vertexCount];
		var pos = Vector3.zero;
		var terrain = Terrain.activeTerrain;
		
		for (var i = 0; i < vertexCount; i++) {
			pos = myTransform.TransformPoint(originalVertices[i]);
			pos.y = terrain.SampleHeight(pos) + offset;
			vertices[i] = myTransform.InverseTransformPoint(pos);
		}
		
		mesh.vertices = vertices;
		mesh.RecalculateBounds();
	}
	
}
