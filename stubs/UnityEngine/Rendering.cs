// Stand-in for the Unity engine's rendering side: renderers, materials, meshes, particles and cameras; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object { }

	public class Texture2D : Texture { }

	/// <summary>Holds its properties by name; a copy gets its own values.</summary>
	public class Material : Object
	{
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "Default";
		}
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}
		internal override Object CloneAsset() { return new Material(this); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float v; return floats.TryGetValue(propertyName, out v) ? v : 0f; }
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
		public Vector2 GetTextureScale(string propertyName) { Vector2 v; return scales.TryGetValue(propertyName, out v) ? v : new Vector2(1, 1); }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		Material instance;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Material sharedMaterial
		{
			get
			{
				if (m_Material == null) m_Material = new Material((Shader)null);
				return m_Material;
			}
			set
			{
				m_Material = value;
				instance = null;
			}
		}
		/// <summary>Like Unity's, the first read gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (instance == null)
				{
					instance = new Material(sharedMaterial);
					m_Material = instance;
				}
				return instance;
			}
			set
			{
				m_Material = instance = value;
			}
		}
		/// <summary>True while enabled, active and inside the view of an enabled camera.</summary>
		public bool isVisible
		{
			get
			{
				if (!m_Enabled || go == null || !go.activeInHierarchy) return false;
				Vector3 s = transform.lossyScale;
				float extent = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))) * 0.5f;
				SphereCollider sphere = GetComponent<SphereCollider>();
				if (sphere != null) extent = Mathf.Max(extent, sphere.radius * extent * 2f);
				foreach (Camera cam in Camera.allCameras)
				{
					if (cam.Sees(transform.position, extent, go.layer)) return true;
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		[SerializeField] float m_Time = 5f;
		public float time { get { return m_Time; } set { m_Time = value; } }
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = new Vector3[2];
		[SerializeField] float m_StartWidth = 1f, m_EndWidth = 1f;
		public void SetVertexCount(int count) { Array.Resize(ref m_Positions, count); }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public void SetWidth(float start, float end)
		{
			m_StartWidth = start;
			m_EndWidth = end;
		}
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector3 boundsSize { get; private set; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				boundsSize = Vector3.zero;
				return;
			}
			Vector3 min = vertices[0], max = vertices[0];
			foreach (Vector3 v in vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			boundsSize = max - min;
		}
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		/// <summary>
		/// Unity's mesh getter first gives the filter its own copy of a shared mesh, but this one
		/// hands back the shared mesh itself, so edits reach every filter using it.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) m_Mesh = new Mesh();
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}

	/// <summary>Keeps its particles, moves them by their velocity and drops them when their lifetime ends.</summary>
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float size { get; set; }
			public Color32 color { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
		}

		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] Color m_StartColor = Color.white;
		[SerializeField] float m_StartLifetime = 5f, m_StartSize = 1f;
		readonly List<Particle> particles = new List<Particle>();
		bool playing;

		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
		public int particleCount { get { return particles.Count; } }

		internal override void EngineAwake() { if (m_PlayOnAwake) playing = true; }
		internal override void EngineUpdate(float dt)
		{
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				Particle p = particles[i];
				p.lifetime -= dt;
				p.position += p.velocity * dt;
				if (p.lifetime <= 0f) particles.RemoveAt(i);
				else particles[i] = p;
			}
		}

		/// <summary>
		/// Play only sets a flag, and nothing reads the flag to emit; a playing Unity system emits
		/// at its emission rate.
		/// </summary>
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				// Emitted particles start at rest here, while Unity gives them the system's start
				// speed.
				particles.Add(new Particle { position = transform.position, size = m_StartSize, color = m_StartColor, lifetime = m_StartLifetime, startLifetime = m_StartLifetime });
			}
		}
		public int GetParticles(Particle[] into)
		{
			int n = Math.Min(into.Length, particles.Count);
			particles.CopyTo(0, into, 0, n);
			return n;
		}
		public void SetParticles(Particle[] from, int size)
		{
			particles.Clear();
			for (int i = 0; i < size && i < from.Length; i++)
			{
				Particle p = from[i];
				// A particle set with no lifetime left is revived with the start lifetime here,
				// while Unity's SetParticles drops such particles.
				if (p.lifetime <= 0f)
				{
					p.lifetime = p.startLifetime = m_StartLifetime;
				}
				particles.Add(p);
			}
		}
	}

	/// <summary>Projects between world, viewport and screen, orthographic or perspective, from its transform.</summary>
	public class Camera : Behaviour
	{
		[SerializeField] bool m_Orthographic;
		[SerializeField] float m_OrthographicSize = 5f, m_FieldOfView = 60f, m_NearClipPlane = 0.3f, m_FarClipPlane = 1000f, m_Depth;

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		public static Camera[] allCameras { get { return Engine.Active<Camera>().FindAll(c => c.enabled).ToArray(); } }
		public static Camera main
		{
			get
			{
				foreach (Camera cam in allCameras)
				{
					if (cam.CompareTag("MainCamera")) return cam;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		float HalfHeight(float depth) { return m_Orthographic ? m_OrthographicSize : depth * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(local.z);
			if (h == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
		}

		/// <summary>
		/// The layer is taken but never tested, while a Unity camera draws only the layers in its
		/// culling mask; this camera has no mask.
		/// </summary>
		internal bool Sees(Vector3 position, float extent, int layer)
		{
			Vector3 v = WorldToViewportPoint(position);
			if (v.z < m_NearClipPlane - extent || v.z > m_FarClipPlane + extent) return false;
			float h = HalfHeight(Mathf.Max(v.z, m_NearClipPlane));
			float mx = extent / (2f * h * aspect), my = extent / (2f * h);
			return v.x >= -mx && v.x <= 1f + mx && v.y >= -my && v.y <= 1f + my;
		}
	}
}
