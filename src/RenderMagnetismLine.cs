/*
 * Draws a flat strip between two transforms as a four-vertex, two-triangle mesh. Start builds the
 * mesh on the MeshFilter, and OnEnable and FixedUpdate then reposition its corners from the
 * transforms. The strip sits five units below both points and is six units wide across the line in
 * the horizontal plane. Its u coordinate runs from 0 at A to 2 at B.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class RenderMagnetismLine : MonoBehaviour
{
    #region Public Variables
    public Transform transformA;
    public Transform transformB;
    #endregion Public Variables

    #region Private Variables
    private Mesh mesh;

    public float scrollSpeed = 5.0f;
    #endregion Private Variables

    private void Start()
    {
        // Requirements
        MeshFilter meshFilter = (MeshFilter) GetComponent(typeof(MeshFilter));

        // Create the Mesh
        mesh = new Mesh();    // init obj

        // set indices
        int[] mindices = new int[6] {
			0, 1, 3,
			1, 2, 3};

        // Four-entry arrays fix the counts that UpdateLine reads back and overwrites. Vertices are
        // assigned before triangles so that the indices have vertices to refer to.
        mesh.vertices = new Vector3[4];
        mesh.uv = new Vector2[4];
        mesh.triangles = mindices;

        // Assign mesh
        meshFilter.sharedMesh = mesh;
    }

    private void OnEnable()
    {
        // when instantiated by the levelbuilder, the transforms are sometimes assigned after this.
        if (mesh && transformA != null && transformB != null)
        {
            UpdateLine();
        }
    }

    public void FixedUpdate()
    {
        if (gameObject.activeSelf)
        {
            UpdateLine();
        }
    }

    private void UpdateLine()
    {
        if (transformA == null || transformB == null)
        {
            return;
        }

        Vector3 pointA = transformA.position + new Vector3(0, -5, 0);
        Vector3 pointB = transformB.position + new Vector3(0, -5, 0);

        float tScrollSpeed = 1.0f;
        float tIntensity = 1.0f;
        float lineSize = 3.0f;

        Vector3 lineDirection = pointA - pointB;

        // Crossing the direction with up gives a horizontal perpendicular scaled to half-width 3;
        // for example, A−B along +x gives d = (0,0,−3). When A and B coincide, d is zero and the
        // strip collapses.
        Vector3 d = -Vector3.Cross(lineDirection.normalized, Vector3.up) * tIntensity * lineSize;

        // Unity returns copies from mesh.vertices and mesh.uv, so each array is edited and then
        // assigned back.
        Vector3[] temp_verts = mesh.vertices;
        temp_verts[0] = pointA + d;
        temp_verts[1] = pointA - d;
        temp_verts[2] = pointB - d;
        temp_verts[3] = pointB + d;

        // UVs
        Vector2[] uvs = mesh.uv;
        uvs[0] = new Vector2(-1 + tScrollSpeed, 1);
        uvs[1] = new Vector2(-1 + tScrollSpeed, 0);
        uvs[2] = new Vector2(1 + tScrollSpeed, 0);
        uvs[3] = new Vector2(1 + tScrollSpeed, 1);

        // Assign verticies and UVs
        mesh.vertices = temp_verts;
        mesh.uv = uvs;
        mesh.RecalculateBounds();
    }
}
