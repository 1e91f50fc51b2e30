using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An iTween function such as iTween.MoveTo, run by Transition.T.
/// </summary>
public delegate void TweenFunction(GameObject target, Hashtable args);

/// <summary>
/// One step of a UI animation: a tween, a wait, or a group of steps run together (P), in order (S)
/// or staggered. Nothing runs until BeginTransition; the events fire when it begins, completes, or
/// is interrupted (its tween target missing at the start or its tween stopped before the end). A
/// tween whose target is destroyed while it runs ends silently, as transitions do with their scene.
/// </summary>
public class Transition : UnityEngine.Object
{
	/// <summary>
	/// Drives waits and watches running tweens once a frame; it lives in the scene, so pending
	/// transitions end silently with the scene that started them.
	/// </summary>
	private class TransitionRunner : MonoBehaviour
	{
		public readonly List<Transition> Watched = new List<Transition>();

		private void Update()
		{
			foreach (Transition t in Watched.ToArray())
			{
				if (t.isRunning && t.onFrame != null)
				{
					t.onFrame();
				}
			}
			Watched.RemoveAll(t => !t.isRunning);
		}
	}

	private static TransitionRunner runner;

	public object Data;

	public event Action TransitionBegan;
	public event Action TransitionComplete;
	public event Action TransitionInterrupted;
	public event Action<object> TransitionBeganWithData;
	public event Action<object> TransitionCompleteWithData;

	private Action onBegin;
	private Action onFrame;
	private bool isRunning;

	protected Transition()
	{
	}

	/// <summary>
	/// A transition that completes as soon as it begins.
	/// </summary>
	public static Transition Null()
	{
		return new Transition();
	}

	/// <summary>
	/// Runs the tween on target when begun and completes when the tween does (a looping tween at
	/// the end of its first cycle).
	/// </summary>
	public static Transition T(TweenFunction tween, GameObject target, Hashtable args)
	{
		Transition t = new Transition();
		t.onBegin = () => t.RunTween(tween, target, args);
		return t;
	}

	public static Transition W(float seconds)
	{
		return W(seconds, false);
	}

	/// <summary>
	/// Waits the given seconds of game time, or of real time when ignoreTimeScale is set.
	/// </summary>
	public static Transition W(float seconds, bool ignoreTimeScale)
	{
		Transition t = new Transition();
		t.onBegin = () =>
		{
			float end = Now(ignoreTimeScale) + seconds;
			t.Watch(() =>
			{
				if (Now(ignoreTimeScale) >= end)
				{
					t.Complete();
				}
			});
		};
		return t;
	}

	/// <summary>
	/// Begins all parts together and completes when every part has; null parts are skipped.
	/// </summary>
	public static Transition P(params Transition[] transitions)
	{
		Transition t = new Transition();
		List<Transition> parts = NonNull(transitions);
		int remaining = 0;
		foreach (Transition part in parts)
		{
			part.TransitionComplete += () =>
			{
				if (t.isRunning && --remaining == 0)
				{
					t.Complete();
				}
			};
			part.TransitionInterrupted += () => t.Interrupt();
		}
		t.onBegin = () =>
		{
			remaining = parts.Count;
			if (remaining == 0)
			{
				t.Complete();
				return;
			}
			foreach (Transition part in parts)
			{
				part.BeginTransition();
			}
		};
		return t;
	}

	/// <summary>
	/// Begins the parts one after another, each when the one before completes.
	/// </summary>
	public static Transition S(params Transition[] transitions)
	{
		Transition t = new Transition();
		List<Transition> parts = NonNull(transitions);
		int current = -1;
		Action advance = () =>
		{
			current++;
			if (current < parts.Count)
			{
				parts[current].BeginTransition();
			}
			else
			{
				t.Complete();
			}
		};
		for (int i = 0; i < parts.Count; i++)
		{
			int index = i;
			parts[i].TransitionComplete += () =>
			{
				if (t.isRunning && current == index)
				{
					advance();
				}
			};
			parts[i].TransitionInterrupted += () =>
			{
				if (current == index)
				{
					t.Interrupt();
				}
			};
		}
		t.onBegin = () =>
		{
			current = -1;
			advance();
		};
		return t;
	}

	public static Transition Stagger(float delay, params Transition[] transitions)
	{
		return Stagger(delay, false, transitions);
	}

	/// <summary>
	/// Begins the parts delay seconds apart and completes when all of them have.
	/// </summary>
	public static Transition Stagger(float delay, bool ignoreTimeScale, params Transition[] transitions)
	{
		List<Transition> parts = NonNull(transitions);
		for (int i = 1; i < parts.Count; i++)
		{
			parts[i] = S(W(delay * i, ignoreTimeScale), parts[i]);
		}
		return P(parts.ToArray());
	}

	public void BeginTransition()
	{
		if (isRunning)
		{
			return;
		}
		isRunning = true;
		if (TransitionBegan != null)
		{
			TransitionBegan();
		}
		if (TransitionBeganWithData != null)
		{
			TransitionBeganWithData(Data);
		}
		Run();
	}

	protected virtual void Run()
	{
		if (onBegin != null)
		{
			onBegin();
		}
		else
		{
			Complete();
		}
	}

	/// <summary>
	/// Starts the tween with an "oncompleteaction" that completes this transition, and watches the
	/// target and the tween's component: a destroyed target ends it silently, a stopped tween
	/// interrupts it.
	/// </summary>
	protected void RunTween(TweenFunction tween, GameObject target, Hashtable args)
	{
		if (target == null)
		{
			Interrupt();
			return;
		}
		if (args == null)
		{
			args = new Hashtable();
		}
		args["oncompleteaction"] = (Action)Complete;
		iTween[] before = target.GetComponents<iTween>();
		tween(target, args);
		iTween tweenComponent = null;
		foreach (iTween component in target.GetComponents<iTween>())
		{
			if (!Array.Exists(before, c => ReferenceEquals(c, component)))
			{
				tweenComponent = component;
			}
		}
		Watch(() =>
		{
			if (target == null)
			{
				isRunning = false;
			}
			else if ((object)tweenComponent != null && tweenComponent == null)
			{
				Interrupt();
			}
		});
	}

	protected void Complete()
	{
		if (!isRunning)
		{
			return;
		}
		isRunning = false;
		if (TransitionComplete != null)
		{
			TransitionComplete();
		}
		if (TransitionCompleteWithData != null)
		{
			TransitionCompleteWithData(Data);
		}
	}

	protected void Interrupt()
	{
		if (!isRunning)
		{
			return;
		}
		isRunning = false;
		if (TransitionInterrupted != null)
		{
			TransitionInterrupted();
		}
	}

	private void Watch(Action check)
	{
		if (!isRunning)
		{
			return;
		}
		onFrame = check;
		if (runner == null)
		{
			runner = new GameObject("Transitions").AddComponent<TransitionRunner>();
		}
		if (!runner.Watched.Contains(this))
		{
			runner.Watched.Add(this);
		}
	}

	private static float Now(bool ignoreTimeScale)
	{
		return ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
	}

	private static List<Transition> NonNull(Transition[] transitions)
	{
		List<Transition> parts = new List<Transition>();
		if (transitions != null)
		{
			foreach (Transition part in transitions)
			{
				if ((object)part != null)
				{
					parts.Add(part);
				}
			}
		}
		return parts;
	}
}
