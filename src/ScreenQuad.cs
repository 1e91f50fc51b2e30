/*
 * Builds a mesh quad that exactly covers an orthographic camera's view, and lets its colour and
 * texture offset be driven at run time. CreateQuad sizes four corners from the camera's half
 * height and the screen aspect, maps UVs with an optional quarter turn, and swaps the result into
 * the MeshFilter. When tiling is on, FixedUpdate scrolls the texture with the main camera. Colour
 * and offset are written to the shared material.
 */
using UnityEngine;
 
[ExecuteInEditMode]
public class ScreenQuad : MonoBehaviour {
	[SerializeField]
	private Color color;
	
    public Color Color {
        get { return color; }
        // Writing sharedMaterial changes every renderer that uses that material. An alpha of 0
        // hides the renderer rather than drawing it transparent.
        set {
            color = value;
            renderer.sharedMaterial.color = value;
            if (color.a == 0) {
                renderer.enabled = false;
            } else {
                renderer.enabled = true;
            }
        }
    }
	
	private MeshFilter mesh_filter;
 
	private MeshRenderer mesh_renderer;
 
	private Vector3[] vertices;
 
	private Vector3[] normals;
 
	private Vector2[] uv;
 
	private int[] triangles;
 
	/// <summary>
	/// Must be assigned before Awake, since CreateQuad reads its orthographic size.
	/// </summary>
	public Camera renderCamera;
 
	public bool rotateUV = false;
	
	public Vector2 uvOffset;
	
	[SerializeField]
	private bool tileUVs;
	
	public float tileAmount;
	
	public float prevSpeed = 0;
	
	private Texture2D newTexture;
	
	private Texture2D origTexture;
 
	public float rotAngle = 0;
 
	private void Awake () {	
		CreateQuad ();
	}
	
	private void OnDestroy () {
		// Each instance creates its own mesh, so the mesh is freed here along with the object.
		DestroyImmediate (mesh_filter.sharedMesh);
	}
	
	private void FixedUpdate () {
		if(tileUVs){
			var cameraPosition = Camera.main.transform.position;
			// Values stay within (-1, 1); for example, tileAmount 0.1 and camera x 25 give 2.5 % 1
			// = 0.5. The camera's z drives the vertical offset.
			uvOffset = new Vector2(tileAmount * cameraPosition.x % 1f, tileAmount * cameraPosition.z % 1f);
			renderer.sharedMaterial.mainTextureOffset = uvOffset;
		}
	}
	
	public void CreateQuad () {
		prevSpeed = 0;
		//set up the vertices and normals:
		vertices = new Vector3[4];
 
		normals = new Vector3[4];
 
		uv = new Vector2[4];
 
		triangles = new int[6];
		
		//screen size might change from generation to generation
		var height = renderCamera.orthographicSize;
		// orthographicSize is half the view height, so with size 5 on a 1920x1080 screen the
		// corners sit at ±8.89 by ±5.
		var width = renderCamera.orthographicSize * ((float)Screen.width / Screen.height);
		
		vertices [0] = (Vector3.up * height) + (Vector3.right * -width);
 
		vertices [1] = (Vector3.up * height) + (Vector3.right * width); 
 
		vertices [2] = (Vector3.up * -height) + (Vector3.right * width);
 
		vertices [3] = (Vector3.up * -height) + (Vector3.right * -width);
 
		//set up the normals:
		for (int i = 0; i < 4; i++) {
			normals [i] = Vector3.forward;
		}
 
		//set up the uvs:
		if (!rotateUV) {
			uv [0] = Vector2.up;
 
			uv [1] = Vector2.up + Vector2.right;
 
			uv [2] = Vector2.right;
 
			uv [3] = Vector2.zero;
 
		} else {
			uv [0] = Vector2.up + Vector2.right;
 
			uv [1] = Vector2.right;
 
			uv [2] = Vector2.zero;
 
			uv [3] = Vector2.up;
 
		}
 
		//triangles
		triangles [0] = 0;
 
		triangles [1] = 1;
 
		triangles [2] = 2;
 
		triangles [3] = 0;
 
		triangles [4] = 2;
 
		triangles [5] = 3;
 
		mesh_filter = this.gameObject.GetComponent ("MeshFilter") as MeshFilter;
 
		// A new mesh replaces any earlier one each time this is called; the earlier one is destroyed.
		DestroyImmediate (mesh_filter.sharedMesh);
		mesh_filter.sharedMesh = new Mesh ();
 
		mesh_filter.sharedMesh.vertices = vertices;
 
		mesh_filter.sharedMesh.normals = normals;
 
		mesh_filter.sharedMesh.uv = uv;
 
		mesh_filter.sharedMesh.triangles = triangles;
 
		mesh_filter.sharedMesh.RecalculateBounds ();
	}
}
