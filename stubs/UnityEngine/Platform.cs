// Stand-in for the Unity engine's player services: time, screen, input, log, application, saved preferences, resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		static float fixedStep = 0.02f, scale = 1f;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = value; } }
		public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
		internal static void ResetClock()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			fixedStep = 0.02f;
			scale = 1f;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 960 by 640 here, whereas Unity reports the real size of the screen
		/// or window.
		/// </summary>
		public static int width { get; internal set; } = 960;
		public static int height { get; internal set; } = 640;
	}

	public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	/// <summary>One pointer that is mouse button 0 and touch 0 at once, and keys pressed for one frame.</summary>
	public static class Input
	{
		static bool held;
		static Vector2 pointer;
		static int downFrame = -1, upFrame = -1;
		static readonly Dictionary<KeyCode, int> keyFrames = new Dictionary<KeyCode, int>();

		internal static void PointerDown(Vector2 at)
		{
			held = true;
			pointer = at;
			downFrame = Time.frameCount + 1;
		}
		internal static void PointerUp()
		{
			held = false;
			upFrame = Time.frameCount + 1;
		}
		internal static void PressKey(KeyCode key) { keyFrames[key] = Time.frameCount + 1; }
		internal static void Reset()
		{
			held = false;
			downFrame = upFrame = -1;
			keyFrames.Clear();
		}

		/// <summary>
		/// Only button 0 can ever be down here, whereas Unity also reports the right and middle
		/// buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && upFrame == Time.frameCount; }
		public static Vector3 mousePosition { get { return pointer; } }
		public static bool GetKeyDown(KeyCode key) { int f; return keyFrames.TryGetValue(key, out f) && f == Time.frameCount; }
		public static Touch[] touches { get { return held ? new[] { GetTouch(0) } : new Touch[0]; } }
		public static Touch GetTouch(int index)
		{
			// A touch is never Moved here, and its position stays where the pointer went down,
			// whereas Unity tracks the finger as it moves.
			TouchPhase phase = !held ? TouchPhase.Ended : downFrame == Time.frameCount ? TouchPhase.Began : TouchPhase.Stationary;
			return new Touch { position = pointer, phase = phase };
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Write(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Host.Write("Warning: " + message); }
		public static void LogError(object message) { Host.Write("Error: " + message); }
		public static void LogException(Exception exception) { Host.Write("Exception: " + exception); }
		/// <summary>
		/// Both draw methods here do nothing, whereas Unity draws the line in the Scene view, and
		/// in the Game view when gizmos are on.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>The build the code was written for.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>Nothing here vouches for the build.</summary>
		public static bool genuine { get { return false; } }
		public static string loadedLevelName { get { return Engine.LoadedLevel; } }
		/// <summary>Like Unity's, the new scene replaces the old at the end of the frame.</summary>
		public static void LoadLevel(string name) { Engine.PendingLevel = name; }
		/// <summary>
		/// The address is only logged here, whereas Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Opening URL: " + url); }
		public static void Quit()
		{
			Debug.Log("Application quit");
			Engine.QuitRequested = true;
		}
	}

	/// <summary>Preferences kept in a plain file in the folder named by GAME_PREFS_DIR (read once; default the working folder).</summary>
	public static class PlayerPrefs
	{
		static readonly string file = Path.Combine(Environment.GetEnvironmentVariable("GAME_PREFS_DIR") ?? Directory.GetCurrentDirectory(), "PlayerPrefs.txt");
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) Reload();
				return values;
			}
		}

		internal static void Reload()
		{
			if (values != null) Save();
			values = new Dictionary<string, object>();
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), raw = Unescape(parts[2]);
				if (parts[0] == "i") values[key] = int.Parse(raw);
				else if (parts[0] == "f") values[key] = float.Parse(raw, System.Globalization.CultureInfo.InvariantCulture);
				else values[key] = raw;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		public static void Save()
		{
			if (values == null) return;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in values)
			{
				string kind = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
				string raw = pair.Value is float ? ((float)pair.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : pair.Value.ToString();
				sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(raw)).Append('\n');
			}
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, sb.ToString(), Encoding.UTF8);
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }

		static PlayerPrefs()
		{
			AppDomain.CurrentDomain.ProcessExit += delegate { Save(); };
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public override string ToString() { return text; }
	}

	/// <summary>Loads assets from a Resources folder beside the program; text files come back as TextAssets.</summary>
	public static class Resources
	{
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? string.Empty);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				// The first file matching the name is read as text, whatever its type, whereas
				// Unity returns an asset of the file's own type, such as a texture.
				return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(f, Encoding.UTF8) };
			}
			return null;
		}
		public static void UnloadAsset(Object assetToUnload)
		{
			TextAsset text = assetToUnload as TextAsset;
			if (text != null) text.text = null;
		}
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			Debug.Log("Playing full screen movie: " + path);
			// Nothing is played here and true comes back at once, whereas Unity plays the video
			// full screen.
			return true;
		}
	}

	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
	}
}
