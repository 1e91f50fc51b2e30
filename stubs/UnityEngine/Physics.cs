// Stand-in for the Unity engine's physics: plain rigid bodies, sphere and capsule overlaps, contact messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	/// <summary>Integrates its forces, torques and velocity each fixed step, honouring its constraints.</summary>
	public class Rigidbody : Component
	{
		[SerializeField] float m_Mass = 1f, m_AngularDrag = 0.05f;
		[SerializeField] bool m_IsKinematic;
		[SerializeField] RigidbodyConstraints m_Constraints;
		Vector3 force, torque, angular;

		public Vector3 velocity { get; set; }
		public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(1e-7f, value); } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: force += f / m_Mass; break;
				case ForceMode.Acceleration: force += f; break;
				case ForceMode.Impulse: velocity += f / m_Mass; break;
				default: velocity += f; break;
			}
		}
		/// <summary>
		/// Torque is divided by mass alone, with no inertia tensor, whereas Unity scales angular
		/// acceleration by the body's inertia tensor.
		/// </summary>
		public void AddTorque(Vector3 t) { torque += t / m_Mass; }

		internal void Integrate(float dt)
		{
			if (m_IsKinematic)
			{
				force = torque = Vector3.zero;
				return;
			}
			// No gravity or linear drag is applied here, and only angular drag slows a body,
			// whereas Unity pulls a body with useGravity set (the default) by Physics.gravity and
			// damps it by its drag.
			Vector3 v = velocity + force * dt;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			velocity = v;
			Vector3 w = (angular + torque * dt) * Mathf.Clamp01(1f - m_AngularDrag * dt);
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
			if ((m_Constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
			angular = w;
			force = torque = Vector3.zero;
			// The body moves straight by its velocity and is never pushed out of other colliders,
			// unlike Unity, where solid colliders that overlap are separated and bounce.
			transform.position += v * dt;
			if (w.sqrMagnitude > 1e-12f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true, m_IsTrigger;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		/// <summary>The shape in world space: a segment from a to b swept by radius.</summary>
		internal virtual void Shape(out Vector3 a, out Vector3 b, out float radius)
		{
			a = b = transform.position;
			radius = 0f;
		}
		internal static float MaxAbs(float x, float y) { return Mathf.Max(Mathf.Abs(x), Mathf.Abs(y)); }
	}

	public class SphereCollider : Collider
	{
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] Vector3 m_Center;
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		internal override void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			a = b = transform.TransformPoint(m_Center);
			Vector3 s = transform.lossyScale;
			r = m_Radius * MaxAbs(s.x, MaxAbs(s.y, s.z));
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] float m_Radius = 0.5f, m_Height = 2f;
		[SerializeField] int m_Direction = 1;
		[SerializeField] Vector3 m_Center;
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		internal override void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = transform.lossyScale, axis = Vector3.zero;
			axis[m_Direction] = 1f;
			float along = Mathf.Abs(s[m_Direction]);
			r = m_Radius * MaxAbs(s[(m_Direction + 1) % 3], s[(m_Direction + 2) % 3]);
			float half = Mathf.Max(0f, m_Height * 0.5f * along - r);
			Vector3 c = transform.TransformPoint(m_Center), w = (transform.rotation * axis) * half;
			a = c - w;
			b = c + w;
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Vector3 relativeVelocity { get; internal set; }
	}

	/// <summary>Overlap tests between spheres and capsules; a new contact sends its enter message once.</summary>
	public static class Physics
	{
		static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

		static (Collider, Collider) Key(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (collider1 == null || collider2 == null) return;
			if (ignore) ignored.Add(Key(collider1, collider2));
			else ignored.Remove(Key(collider1, collider2));
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, -1); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 a, b;
				float r;
				c.Shape(out a, out b, out r);
				if (SegmentDistance(position, position, a, b) <= radius + r) found.Add(c);
			}
			return found.ToArray();
		}

		static List<Collider> Colliders() { return Engine.Active<Collider>().FindAll(c => c.enabled); }

		internal static void Forget(Collider c)
		{
			if (c == null) return;
			contacts.RemoveWhere(p => p.Item1 == (object)c || p.Item2 == (object)c);
			ignored.RemoveWhere(p => p.Item1 == (object)c || p.Item2 == (object)c);
		}

		internal static void Step(float dt)
		{
			foreach (GameObject go in Engine.Live.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				Rigidbody body = go.GetComponent<Rigidbody>();
				if (body != null) body.Integrate(dt);
			}
			List<Collider> all = Colliders();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				Vector3 a1, b1;
				float r1;
				all[i].Shape(out a1, out b1, out r1);
				Rigidbody body1 = all[i].attachedRigidbody;
				for (int j = i + 1; j < all.Count; j++)
				{
					Rigidbody body2 = all[j].attachedRigidbody;
					if ((body1 == null && body2 == null) || (body1 != null && body1 == body2)) continue;
					(Collider, Collider) key = Key(all[i], all[j]);
					if (ignored.Contains(key)) continue;
					Vector3 a2, b2;
					float r2;
					all[j].Shape(out a2, out b2, out r2);
					if (SegmentDistance(a1, b1, a2, b2) > r1 + r2) continue;
					now.Add(key);
					if (!contacts.Contains(key)) entered.Add(key);
				}
			}
			contacts.Clear();
			contacts.UnionWith(now);
			// Only enter messages are sent, once per new contact, whereas Unity also sends Stay
			// and Exit messages for triggers and collisions.
			foreach ((Collider, Collider) pair in entered)
			{
				Collider x = pair.Item1, y = pair.Item2;
				if (x.destroyed || y.destroyed) continue;
				if (x.isTrigger || y.isTrigger)
				{
					Send(x, "OnTriggerEnter", y);
					Send(y, "OnTriggerEnter", x);
				}
				else if (Dynamic(x) || Dynamic(y))
				{
					Vector3 relative = Velocity(x) - Velocity(y);
					Send(x, "OnCollisionEnter", new Collision { collider = y, relativeVelocity = relative });
					Send(y, "OnCollisionEnter", new Collision { collider = x, relativeVelocity = -relative });
				}
			}
		}

		static bool Dynamic(Collider c) { Rigidbody r = c.attachedRigidbody; return r != null && !r.isKinematic; }
		static Vector3 Velocity(Collider c) { Rigidbody r = c.attachedRigidbody; return r != null ? r.velocity : Vector3.zero; }

		static void Send(Collider to, string message, object arg)
		{
			List<GameObject> targets = new List<GameObject> { to.gameObject };
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject) targets.Add(body.gameObject);
			foreach (GameObject go in targets)
			{
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && mb.awoken && go.activeInHierarchy) Engine.Call(mb, message, arg);
				}
			}
		}

		/// <summary>The least distance between segments p1-q1 and p2-q2.</summary>
		static float SegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a <= 1e-8f && e <= 1e-8f) return r.magnitude;
			if (a <= 1e-8f)
			{
				s = 0f;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= 1e-8f)
				{
					t = 0f;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
					s = denom > 1e-8f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0f)
					{
						t = 0f;
						s = Mathf.Clamp01(-c / a);
					}
					else if (t > 1f)
					{
						t = 1f;
						s = Mathf.Clamp01((b - c) / a);
					}
				}
			}
			return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
		}

		internal static void Reset()
		{
			contacts.Clear();
			ignored.Clear();
		}
	}
}
