using UnityEngine;

/// <summary>
/// A flat ring on the XZ plane, from innerRadius to outerRadius, filled clockwise from +z (the top
/// of the screen) through degrees (0 to 360). It is built into the MeshFilter on this object;
/// call UpdateMesh after changing the fields.
/// </summary>
public class WelvavelCircleMesh : MonoBehaviour
{
	private const int SegmentsPerCircle = 64;

	public float innerRadius = 1.0f;
	public float outerRadius = 2.0f;
	public float degrees = 360.0f;

	private Mesh mesh;

	private void Awake()
	{
		UpdateMesh();
	}

	public void UpdateMesh()
	{
		if (mesh == null)
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter == null)
			{
				filter = gameObject.AddComponent<MeshFilter>();
			}
			mesh = new Mesh();
			filter.mesh = mesh;
		}

		float sweep = Mathf.Clamp(degrees, 0, 360);
		float inner = Mathf.Min(innerRadius, outerRadius);
		float outer = Mathf.Max(innerRadius, outerRadius);
		int steps = Mathf.CeilToInt(SegmentsPerCircle * sweep / 360.0f);

		Vector3[] vertices = new Vector3[(steps + 1) * 2];
		Vector2[] uv = new Vector2[vertices.Length];
		int[] triangles = new int[steps * 6];
		for (int i = 0; i <= steps; i++)
		{
			float fraction = steps > 0 ? (float)i / steps : 0;
			float angle = sweep * fraction * Mathf.Deg2Rad;
			Vector3 direction = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));
			vertices[i * 2] = direction * inner;
			vertices[i * 2 + 1] = direction * outer;
			uv[i * 2] = new Vector2(fraction, 0);
			uv[i * 2 + 1] = new Vector2(fraction, 1);
		}
		// Clockwise seen from above, so the ring faces the camera looking down -Y.
		for (int i = 0; i < steps; i++)
		{
			int v = i * 2;
			triangles[i * 6] = v;
			triangles[i * 6 + 1] = v + 1;
			triangles[i * 6 + 2] = v + 2;
			triangles[i * 6 + 3] = v + 2;
			triangles[i * 6 + 4] = v + 1;
			triangles[i * 6 + 5] = v + 3;
		}

		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
	}
}
