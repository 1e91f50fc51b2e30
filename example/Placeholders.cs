// Stands in for the art and the inspector links of the game's scenes and prefabs: blank placeholder objects and a filler for the references the scene setup does not set by hand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Placeholders
{
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
	static readonly Assembly game = typeof(Level).Assembly;
	// Links that the game sets itself at run time, or that must name a scene camera.
	static readonly HashSet<string> leaveNull = new HashSet<string> { "_quarry", "renderCamera", "starDust", "scoreText" };

	/// <summary>Sets fields by name (private ones of base classes too): name, value, name, value...</summary>
	public static T Set<T>(this T target, params object[] pairs) where T : class
	{
		for (int i = 0; i < pairs.Length; i += 2)
		{
			FieldInfo f = Field(target.GetType(), (string)pairs[i]);
			object v = pairs[i + 1];
			if (v != null && !f.FieldType.IsInstanceOfType(v)) v = Convert.ChangeType(v, f.FieldType);
			f.SetValue(target, v);
		}
		return target;
	}

	public static object Get(object target, string name)
	{
		return Field(target.GetType(), name).GetValue(target);
	}

	static FieldInfo Field(Type t, string name)
	{
		for (; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, Fields);
			if (f != null) return f;
		}
		throw new MissingFieldException(name);
	}

	/// <summary>A new object under parent at its origin, with the given components.</summary>
	public static GameObject Child(string name, Transform parent, params Type[] components)
	{
		GameObject go = Bare(name, parent);
		foreach (Type t in components)
		{
			go.AddComponent(t);
		}
		return Look(go);
	}

	public static T Add<T>(string name, Transform parent) where T : Component
	{
		return (T)Child(name, parent, typeof(T)).GetComponent(typeof(T));
	}

	static GameObject Bare(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
		}
		return go;
	}

	/// <summary>A flat sprite of the given size (the art's stand-in).</summary>
	public static PackedSprite Sprite(string name, Transform parent, float width, float height)
	{
		PackedSprite s = Add<PackedSprite>(name, parent);
		s.SetSize(width, height);
		return s;
	}

	/// <summary>Gives the object a renderer if it has none.</summary>
	public static GameObject Look(GameObject go)
	{
		if (go.GetComponent<Renderer>() == null)
		{
			go.AddComponent<MeshRenderer>();
		}
		return go;
	}

	public static Material Mat()
	{
		return new Material(Shader.Find("Diffuse"));
	}

	public static AudioClip Clip(string name)
	{
		return AudioClip.Create(name, 22050, 1, 44100, false, false);
	}

	/// <summary>
	/// Fills every null serialized reference of the game's scripts under root: an object link gets a
	/// placeholder child (a separate template when the field names a prefab) carrying the component,
	/// itself filled in turn; clips and materials get blank ones; null arrays and lists get empty ones.
	/// </summary>
	public static GameObject Fill(GameObject root)
	{
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
		{
			Fill(mb, 0);
		}
		return root;
	}

	static void Fill(Component owner, int depth)
	{
		for (Type t = owner.GetType(); t != null && t.Assembly == game; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(Fields))
			{
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || leaveNull.Contains(f.Name) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
				{
					continue;
				}
				object v = f.GetValue(owner);
				if (v is Object ? (Object)v != null : v != null)
				{
					continue;
				}
				object made = Make(f.FieldType, f.Name, owner, depth);
				if (made != null)
				{
					f.SetValue(owner, made);
				}
			}
		}
	}

	static object Make(Type type, string name, Component owner, int depth)
	{
		if (type.IsArray)
		{
			return Array.CreateInstance(type.GetElementType(), 0);
		}
		if (typeof(IList).IsAssignableFrom(type) && !type.IsAbstract)
		{
			return Activator.CreateInstance(type);
		}
		if (type == typeof(AudioClip))
		{
			return Clip(name);
		}
		if (type == typeof(Material))
		{
			return Mat();
		}
		if (type == typeof(AnimationCurve))
		{
			return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		}
		if (depth > 3 || type == typeof(Camera))
		{
			return null;
		}
		if (type == typeof(GameObject))
		{
			return Placeholder(name, owner, typeof(PackedSprite), depth).gameObject;
		}
		if (type == typeof(Transform))
		{
			return Placeholder(name, owner, null, depth).transform;
		}
		if (type == typeof(Renderer))
		{
			type = typeof(MeshRenderer);
		}
		if (type == typeof(Collider))
		{
			type = typeof(SphereCollider);
		}
		if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
		{
			return Placeholder(name, owner, type, depth);
		}
		return null;
	}

	static Component Placeholder(string name, Component owner, Type type, int depth)
	{
		GameObject go = name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 ? Host.CreatePrefab(name) : Bare(name, owner.transform);
		Component c = type != null ? go.AddComponent(type) : go.transform;
		Look(go);
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			Fill(mb, depth + 1);
		}
		return c;
	}
}
