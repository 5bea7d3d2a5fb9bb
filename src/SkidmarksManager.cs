using UnityEngine;

/// <summary>
/// Keeps a ring of skid marks and draws them as quads in one mesh; each mark is joined to the mark
/// it continues, so a wheel leaves a strip while it skids.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(MeshFilter))]
public class SkidmarksManager : MonoBehaviour
{
	public int maxMarks = 256;
	public float groundOffset = 0.02f;

	public static SkidmarksManager instance;

	private class Mark
	{
		public Vector3 position;
		public Vector3 left;
		public Vector3 right;
		public float intensity;
		public int lastIndex = -1;
	}

	private Mark[] marks;
	private int markCount = 0;
	private bool updated = false;

	public void Awake()
	{
		instance = this;
		marks = new Mark[maxMarks];
	}

	/// <summary>
	/// Adds a mark at point, joined to the mark at lastIndex (-1 starts a new strip), and sets
	/// lastIndex to the new mark.
	/// </summary>
	public void Add(Vector3 point, Vector3 normal, float width, float intensity, ref int lastIndex)
	{
		int index = markCount % maxMarks;
		Mark mark = new Mark();
		mark.position = point + normal * groundOffset;
		mark.intensity = Mathf.Clamp01(intensity);
		mark.lastIndex = lastIndex;
		mark.left = mark.right = mark.position;

		if (lastIndex != -1 && marks[lastIndex] != null) {
			Mark last = marks[lastIndex];
			Vector3 side = Vector3.Cross(mark.position - last.position, normal).normalized * (width * 0.5f);
			mark.left = mark.position + side;
			mark.right = mark.position - side;
			// The first mark of a strip takes its width from the second.
			if (last.lastIndex == -1) {
				last.left = last.position + side;
				last.right = last.position - side;
			}
		}

		marks[index] = mark;
		markCount++;
		lastIndex = index;
		updated = true;
	}

	public void LateUpdate()
	{
		if (!updated)
			return;
		updated = false;

		int quads = 0;
		foreach (Mark mark in marks)
			if (mark != null && mark.lastIndex != -1 && marks[mark.lastIndex] != null)
				quads++;

		Vector3[] vertices = new Vector3[quads * 4];
		Color[] colors = new Color[quads * 4];
		Vector2[] uvs = new Vector2[quads * 4];
		int[] triangles = new int[quads * 6];
		int q = 0;
		foreach (Mark mark in marks) {
			if (mark == null || mark.lastIndex == -1 || marks[mark.lastIndex] == null)
				continue;
			Mark last = marks[mark.lastIndex];
			int v = q * 4;
			vertices[v] = transform.InverseTransformPoint(last.left);
			vertices[v + 1] = transform.InverseTransformPoint(last.right);
			vertices[v + 2] = transform.InverseTransformPoint(mark.left);
			vertices[v + 3] = transform.InverseTransformPoint(mark.right);
			colors[v] = colors[v + 1] = new Color(0, 0, 0, last.intensity);
			colors[v + 2] = colors[v + 3] = new Color(0, 0, 0, mark.intensity);
			uvs[v] = new Vector2(0, 0);
			uvs[v + 1] = new Vector2(1, 0);
			uvs[v + 2] = new Vector2(0, 1);
			uvs[v + 3] = new Vector2(1, 1);
			int t = q * 6;
			triangles[t] = v;
			triangles[t + 1] = v + 2;
			triangles[t + 2] = v + 1;
			triangles[t + 3] = v + 2;
			triangles[t + 4] = v + 3;
			triangles[t + 5] = v + 1;
			q++;
		}

		Mesh mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
	}
}
