// The host's side of the engine stand-in: what Unity's player does around the scripts (scenes, frames, screen, input).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Drives the engine stand-in for the example and the tests: registers and loads scenes, runs
	/// frames on a simulated clock, sets the screen, feeds the pointer and keys, and pauses the app.
	/// </summary>
	public static class Host
	{
		public static float FrameTime = 1f / 60f;

		/// <summary>Scene builders run in loading mode: Awake waits until the builder returns.</summary>
		public static void RegisterScene(string name, Action build) { Engine.Scenes[name] = build; }
		public static void LoadScene(string name) { Engine.LoadScene(name); }

		/// <summary>A template object: it and everything parented under it run no lifecycle.</summary>
		public static GameObject CreatePrefab(string name) { return new GameObject(name, false); }

		public static void Step() { Engine.Step(FrameTime); }
		public static void RunSeconds(float seconds)
		{
			int frames = Mathf.RoundToInt(seconds / FrameTime);
			for (int i = 0; i < frames && !Engine.QuitRequested; i++) Step();
		}

		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static void PointerDown(float x, float y) { Input.PointerDown(new Vector2(x, y)); }
		public static void PointerUp() { Input.PointerUp(); }
		public static void PressKey(KeyCode key) { Input.PressKey(key); }
		public static void ApplicationPause(bool paused) { Engine.SendToAll("OnApplicationPause", paused); }

		public static bool QuitRequested { get { return Engine.QuitRequested; } }

		/// <summary>Everything goes, as when the program quits and starts again; saved preferences are reread.</summary>
		public static void Reset()
		{
			Engine.Reset();
			PlayerPrefs.Reload();
		}

		/// <summary>Every line the game logs, besides standard output.</summary>
		public static event Action<string> LogWritten;
		internal static void Write(string line)
		{
			Console.Out.WriteLine(line);
			if (LogWritten != null) LogWritten(line);
		}
	}
}
