// Stand-in for the Unity engine's player loop: lifecycle messages, frames, invokes, coroutines, destruction and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> Live = new List<GameObject>();
		internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		internal static string LoadedLevel = string.Empty;
		internal static string PendingLevel;
		internal static int Suspended;
		internal static bool QuitRequested;

		class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float at, repeat;
		}

		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static float fixedAccumulator;

		#region Objects

		internal static void Register(GameObject go)
		{
			go.registered = true;
			Live.Add(go);
		}

		/// <summary>The live components of a type on active objects, in creation order.</summary>
		internal static List<T> Active<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Live)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					T t = c as T;
					if (t != null && !t.destroyed) list.Add(t);
				}
			}
			return list;
		}

		internal static bool IsDormant(GameObject go) { return go.isTemplate || Suspended > 0 || go.destroyed; }

		internal static void ComponentAdded(Component c)
		{
			if (!IsDormant(c.go) && c.go.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c)
		{
			if (c.destroyed) return;
			if (!c.awoken)
			{
				c.awoken = true;
				c.EngineAwake();
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) Call(mb, "Awake", null);
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !b.destroyed && b is MonoBehaviour) Call((MonoBehaviour)b, "OnEnable", null);
		}

		/// <summary>Awake and OnEnable for every component not yet awake of the given live objects, in order.</summary>
		internal static void WakeAll(List<GameObject> objects)
		{
			foreach (GameObject go in objects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (!c.awoken) Wake(c);
				}
			}
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (IsDormant(go)) return;
			foreach (Component c in go.components.ToArray())
			{
				if (nowActive)
				{
					Wake(c);
				}
				else if (c.awoken && c is MonoBehaviour)
				{
					MonoBehaviour mb = (MonoBehaviour)c;
					if (mb.enabled) Call(mb, "OnDisable", null);
					StopCoroutines(mb, null);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.go == null || IsDormant(b.go) || !b.awoken || !b.go.activeInHierarchy || !(b is MonoBehaviour)) return;
			Call((MonoBehaviour)b, b.enabled ? "OnEnable" : "OnDisable", null);
		}

		internal static void ParentChanged(Transform t, bool wasActive)
		{
			Transform p = t.parent;
			if (p != null && p.gameObject.isTemplate && !t.gameObject.isTemplate)
			{
				List<GameObject> subtree = new List<GameObject>();
				t.CollectSubtree(subtree);
				foreach (GameObject g in subtree)
				{
					g.isTemplate = true;
					Live.Remove(g);
				}
				return;
			}
			bool now = t.gameObject.activeInHierarchy;
			if (now != wasActive)
			{
				List<GameObject> subtree = new List<GameObject>();
				t.CollectSubtree(subtree);
				foreach (GameObject g in subtree)
				{
					if (g.activeSelf) ActiveChanged(g, now);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (comp is Transform)
			{
				go = comp.go;
				comp = null;
			}
			if (go != null)
			{
				List<GameObject> subtree = new List<GameObject>();
				go.transform.CollectSubtree(subtree);
				foreach (GameObject g in subtree)
				{
					foreach (Component c in g.components.ToArray()) Retire(c, g.activeInHierarchy);
				}
				foreach (GameObject g in subtree)
				{
					g.destroyed = true;
					foreach (Component c in g.components) c.destroyed = true;
					Live.Remove(g);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			}
			else if (comp != null)
			{
				Retire(comp, comp.go.activeInHierarchy);
				comp.destroyed = true;
				comp.go.components.Remove(comp);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Retire(Component c, bool active)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.awoken && !c.go.isTemplate)
			{
				if (active && mb.enabled) Call(mb, "OnDisable", null);
				Call(mb, "OnDestroy", null);
				StopCoroutines(mb, null);
				invokes.RemoveAll(i => i.target == (object)mb);
			}
			Physics.Forget(c as Collider);
		}

		#endregion

		#region Messages

		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methodCache.TryGetValue(type, out byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (byName.TryGetValue(name, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
					{
						found = m;
						break;
					}
				}
			}
			byName[name] = found;
			return found;
		}

		/// <summary>Calls a method by name, as Unity's messages do; an exception is logged and play goes on.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 1 ? new object[] { arg } : null;
			if (args != null && arg == null && m.GetParameters()[0].ParameterType.IsValueType) args[0] = Activator.CreateInstance(m.GetParameters()[0].ParameterType);
			try
			{
				IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
				// Any message whose method returns an IEnumerator is run as a coroutine here,
				// Update and FixedUpdate included, while Unity runs only some messages, such as
				// Start, as coroutines.
				if (routine != null) StartCoroutine(mb, routine, name);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		static void Broadcast(string name, Func<MonoBehaviour, bool> when, object arg)
		{
			foreach (GameObject go in Live.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && mb.awoken && mb.enabled && !go.destroyed && go.activeInHierarchy && when(mb)) Call(mb, name, arg);
				}
			}
		}

		internal static void SendToAll(string name, object arg) { Broadcast(name, mb => true, arg); }

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				Broadcast("Start", mb =>
				{
					if (mb.started) return false;
					mb.started = any = true;
					return true;
				}, null);
			}
		}

		#endregion

		#region Invoke and coroutines

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			invokes.Add(new Invocation { target = mb, method = method, at = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			invokes.RemoveAll(i => i.target == (object)mb && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return invokes.Exists(i => i.target == (object)mb && i.method == method);
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray())
			{
				if (!invokes.Contains(inv) || Time.time < inv.at) continue;
				if (inv.target.destroyed)
				{
					invokes.Remove(inv);
					continue;
				}
				if (inv.repeat > 0f) inv.at += inv.repeat;
				else invokes.Remove(inv);
				if (!Call(inv.target, inv.method, null))
				{
					Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (mb.go == null || !mb.go.activeInHierarchy || mb.destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(mb, routine, name);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb, string name)
		{
			foreach (Coroutine co in coroutines)
			{
				if (co.owner == (object)mb && (name == null || co.methodName == name)) co.done = true;
			}
		}

		static void Advance(Coroutine co)
		{
			co.resumeAt = -1f;
			co.waitEndOfFrame = false;
			co.waitFor = null;
			co.resumeFrame = Time.frameCount;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) co.done = true;
					continue;
				}
				object current = top.Current;
				if (current is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
				else if (current is WaitForEndOfFrame) co.waitEndOfFrame = true;
				else if (current is Coroutine) co.waitFor = (Coroutine)current;
				else if (current is IEnumerator)
				{
					co.stack.Push((IEnumerator)current);
					continue;
				}
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				bool ready;
				if (endOfFrame) ready = co.waitEndOfFrame;
				else if (co.waitEndOfFrame || co.resumeFrame == Time.frameCount) ready = false;
				else if (co.waitFor != null) ready = co.waitFor.done;
				else ready = co.resumeAt < 0f || Time.time >= co.resumeAt;
				if (ready) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		#endregion

		#region Frames and scenes

		internal static void Step(float dt)
		{
			Time.frameCount++;
			// This clock advances only by each step's unscaled dt, not by wall-clock time as
			// Unity's does, so 60 steps of 1/60 s add one second however long they take to run.
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			RunStarts();
			fixedAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			// No cap on the frame's delta applies here: a 1 s frame with a fixed step of 0.02 s
			// runs about 50 FixedUpdate and physics steps, where Unity first limits the delta to
			// Time.maximumDeltaTime; the 1e-6 slack also lets a remainder just under one step run
			// a step, offsetting float rounding.
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate", mb => mb.started, null);
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = frameDelta;
			RunStarts();
			Broadcast("Update", mb => mb.started, null);
			RunCoroutines(false);
			RunInvokes();
			Broadcast("LateUpdate", mb => mb.started, null);
			foreach (GameObject go in Live.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) c.EngineUpdate(Time.deltaTime);
			}
			RunCoroutines(true);
			foreach (KeyValuePair<Object, float> d in pendingDestroys.ToArray())
			{
				if (Time.time >= d.Value)
				{
					pendingDestroys.Remove(d);
					if (d.Key) DestroyNow(d.Key);
				}
			}
			if (PendingLevel != null)
			{
				string level = PendingLevel;
				PendingLevel = null;
				LoadScene(level);
			}
		}

		internal static void LoadScene(string name)
		{
			Action build;
			if (!Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in Live.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
			}
			pendingDestroys.RemoveAll(d => !d.Key);
			LoadedLevel = name;
			int first = Live.Count;
			Suspended++;
			try
			{
				build();
			}
			finally
			{
				Suspended--;
			}
			WakeAll(Live.GetRange(first, Live.Count - first));
		}

		internal static void Reset()
		{
			foreach (GameObject go in Live.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			}
			Live.Clear();
			invokes.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			PendingLevel = null;
			LoadedLevel = string.Empty;
			QuitRequested = false;
			fixedAccumulator = 0f;
			Time.ResetClock();
			Input.Reset();
			Random.seed = 0;
			Physics.Reset();
			Social.Reset();
		}

		#endregion
	}
}
