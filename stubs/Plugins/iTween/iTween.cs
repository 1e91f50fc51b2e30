// Stand-in for the iTween tweening library: one component per tween on the target, run on the engine's simulated clock.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only these eight ease types exist here, while iTween defines many more, such as easeInQuad
	/// and easeOutBounce.
	/// </summary>
	public enum EaseType
	{
		linear,
		spring,
		easeInOutQuad,
		easeInOutSine,
		easeOutExpo,
		easeInOutExpo,
		easeOutBack,
		easeOutElastic
	}

	public enum LoopType
	{
		none,
		loop,
		pingPong
	}

	private enum Kind
	{
		MoveTo,
		MoveFrom,
		ScaleTo,
		ScaleFrom,
		Value,
		ColorTo,
		PunchScale,
		RotateAdd,
		Shake
	}

	private enum ValueKind
	{
		Float,
		Vector3,
		Color
	}

	private Hashtable args;
	private Kind kind;
	private ValueKind valueKind;
	private string tweenName;
	private float time;
	private float delayLeft;
	private EaseType easeType;
	private LoopType loopType;
	private bool isLocal;
	private bool ignoreTimeScale;
	private bool running;
	private bool stopped;
	private bool reverse;
	private float runningTime;
	private float lastRealTime;
	private float[] from;
	private float[] to;
	private Quaternion startRotation;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveFrom); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleFrom); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ColorTo); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateAdd); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.Shake); }

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			if (tween.tweenName == name)
			{
				tween.Dispose();
			}
		}
	}

	private static void Launch(GameObject target, Hashtable args, Kind kind)
	{
		iTween tween = target.AddComponent<iTween>();
		Hashtable a = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
		tween.args = a;
		tween.kind = kind;
		tween.tweenName = a["name"] as string;
		// A speed argument is never read, so time alone sets the length; iTween would derive the
		// time from speed when given.
		tween.time = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
		tween.delayLeft = a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f;
		// Only an EaseType value is taken; iTween also accepts the ease name as a string, which
		// here falls back to easeOutExpo.
		tween.easeType = a["easetype"] is EaseType ? (EaseType)a["easetype"] : EaseType.easeOutExpo;
		tween.loopType = a["looptype"] is LoopType ? (LoopType)a["looptype"] : LoopType.none;
		tween.isLocal = a["islocal"] is bool && (bool)a["islocal"];
		tween.ignoreTimeScale = a["ignoretimescale"] is bool && (bool)a["ignoretimescale"];
	}

	private void Start()
	{
		if (args == null)
		{
			Dispose();
			return;
		}
		lastRealTime = Time.realtimeSinceStartup;
		if (delayLeft <= 0f)
		{
			Begin();
		}
	}

	private void Update()
	{
		if (stopped || args == null)
		{
			return;
		}
		float dt = ignoreTimeScale ? Time.realtimeSinceStartup - lastRealTime : Time.deltaTime;
		lastRealTime = Time.realtimeSinceStartup;
		if (!running)
		{
			delayLeft -= dt;
			if (delayLeft > 0f)
			{
				return;
			}
			Begin();
			if (stopped)
			{
				return;
			}
			dt = 0f;
		}
		runningTime += dt;
		if (runningTime < time)
		{
			float p = runningTime / time;
			Apply(reverse ? 1f - p : p);
			return;
		}
		Apply(reverse ? 0f : 1f);
		runningTime = 0f;
		if (loopType == LoopType.none)
		{
			Complete();
			return;
		}
		if (loopType == LoopType.pingPong)
		{
			reverse = !reverse;
		}
		// A looping tween never completes; the transition waiting on it goes on after its first cycle.
		Action firstCycle = args["oncompleteaction"] as Action;
		args.Remove("oncompleteaction");
		if (firstCycle != null)
		{
			firstCycle();
		}
	}

	private void Begin()
	{
		running = true;
		if (kind != Kind.Value)
		{
			foreach (iTween other in GetComponents<iTween>())
			{
				if (other != this && other.running && !other.stopped && other.kind == kind)
				{
					if (SameArgs(other.args))
					{
						Dispose();
						return;
					}
					other.Dispose();
				}
			}
		}
		Transform t = transform;
		switch (kind)
		{
			case Kind.MoveTo:
			case Kind.MoveFrom:
				Vector3 position = isLocal ? t.localPosition : t.position;
				SetRange(position, Target("position", position), kind == Kind.MoveFrom);
				break;
			case Kind.ScaleTo:
			case Kind.ScaleFrom:
				SetRange(t.localScale, Target("scale", t.localScale), kind == Kind.ScaleFrom);
				break;
			case Kind.Value:
				object a = args["from"];
				object b = args["to"];
				valueKind = a is Vector3 ? ValueKind.Vector3 : a is Color ? ValueKind.Color : ValueKind.Float;
				from = Components(a);
				to = Components(b);
				break;
			case Kind.ColorTo:
				// Only this object's own renderer is tinted, unlike iTween, whose ColorTo also
				// tints the children unless includechildren is false.
				Renderer r = renderer;
				from = Components(r != null ? r.material.color : Color.white);
				to = Components(args["color"]);
				break;
			case Kind.PunchScale:
				from = Components(t.localScale);
				to = Components(args["amount"]);
				break;
			case Kind.RotateAdd:
				startRotation = isLocal ? t.localRotation : t.rotation;
				from = Components(Vector3.zero);
				to = Components(args["amount"]);
				break;
			case Kind.Shake:
				from = Components(isLocal ? t.localPosition : t.position);
				to = Components(args["amount"]);
				break;
		}
	}

	private void SetRange(Vector3 current, Vector3 target, bool fromTarget)
	{
		from = Components(fromTarget ? target : current);
		to = Components(fromTarget ? current : target);
		if (fromTarget)
		{
			Apply(0f);
		}
	}

	private Vector3 Target(string key, Vector3 current)
	{
		Vector3 v = args[key] is Vector3 ? (Vector3)args[key] : current;
		if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	private bool SameArgs(Hashtable other)
	{
		if (other.Count != args.Count)
		{
			return false;
		}
		foreach (DictionaryEntry entry in args)
		{
			if (!other.ContainsKey(entry.Key) || !Equals(other[entry.Key], entry.Value))
			{
				return false;
			}
		}
		return true;
	}

	private void Apply(float p)
	{
		Transform t = transform;
		if (kind == Kind.Shake)
		{
			float left = 1f - p;
			Vector3 v = new Vector3(
				from[0] + UnityEngine.Random.Range(-to[0], to[0]) * left,
				from[1] + UnityEngine.Random.Range(-to[1], to[1]) * left,
				from[2] + UnityEngine.Random.Range(-to[2], to[2]) * left);
			SetPosition(t, v);
			return;
		}
		if (kind == Kind.PunchScale)
		{
			t.localScale = new Vector3(from[0] + Punch(to[0], p), from[1] + Punch(to[1], p), from[2] + Punch(to[2], p));
			return;
		}
		float f = p >= 1f ? 1f : p <= 0f ? 0f : Ease(easeType, p);
		float[] c = new float[4];
		for (int i = 0; i < 4; i++)
		{
			c[i] = from[i] + (to[i] - from[i]) * f;
		}
		switch (kind)
		{
			case Kind.MoveTo:
			case Kind.MoveFrom:
				SetPosition(t, new Vector3(c[0], c[1], c[2]));
				break;
			case Kind.ScaleTo:
			case Kind.ScaleFrom:
				t.localScale = new Vector3(c[0], c[1], c[2]);
				break;
			case Kind.RotateAdd:
				Quaternion q = startRotation * Quaternion.Euler(c[0], c[1], c[2]);
				if (isLocal) t.localRotation = q; else t.rotation = q;
				break;
			case Kind.ColorTo:
				Renderer r = renderer;
				if (r != null)
				{
					r.material.color = new Color(c[0], c[1], c[2], c[3]);
				}
				break;
			case Kind.Value:
				// Only an Action<object> under onupdate is called; a method-name string, which is
				// how iTween takes onupdate, is silently ignored.
				Action<object> onUpdate = args["onupdate"] as Action<object>;
				if (onUpdate != null)
				{
					onUpdate(valueKind == ValueKind.Vector3 ? new Vector3(c[0], c[1], c[2]) : valueKind == ValueKind.Color ? new Color(c[0], c[1], c[2], c[3]) : (object)c[0]);
				}
				break;
		}
	}

	private void SetPosition(Transform t, Vector3 v)
	{
		if (isLocal) t.localPosition = v; else t.position = v;
	}

	private void Complete()
	{
		Dispose();
		string message = args["oncomplete"] as string;
		if (message != null)
		{
			GameObject receiver = args["oncompletetarget"] as GameObject;
			(receiver != null ? receiver : gameObject).SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
		}
		// An Action under oncompleteaction runs after the oncomplete message; iTween has no such
		// argument.
		Action action = args["oncompleteaction"] as Action;
		if (action != null)
		{
			action();
		}
	}

	private void Dispose()
	{
		stopped = true;
		Destroy(this);
	}

	private static float[] Components(object value)
	{
		if (value is Vector3)
		{
			Vector3 v = (Vector3)value;
			return new float[] { v.x, v.y, v.z, 0f };
		}
		if (value is Color)
		{
			Color c = (Color)value;
			return new float[] { c.r, c.g, c.b, c.a };
		}
		return new float[] { value == null ? 0f : Convert.ToSingle(value), 0f, 0f, 0f };
	}

	private static float Punch(float amplitude, float p)
	{
		if (p <= 0f || p >= 1f)
		{
			return 0f;
		}
		const float period = 0.3f;
		return amplitude * Mathf.Pow(2f, -10f * p) * Mathf.Sin(p * (2f * Mathf.PI) / period);
	}

	private static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.spring:
				return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
			case EaseType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
			case EaseType.easeInOutSine:
				return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
			case EaseType.easeOutExpo:
				return 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				return t < 0.5f ? 0.5f * Mathf.Pow(2f, 10f * (2f * t - 1f)) : 0.5f * (2f - Mathf.Pow(2f, -10f * (2f * t - 1f)));
			case EaseType.easeOutBack:
				const float s = 1.70158f;
				float u = t - 1f;
				return u * u * ((s + 1f) * u + s) + 1f;
			case EaseType.easeOutElastic:
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
			default:
				return t;
		}
	}
}
