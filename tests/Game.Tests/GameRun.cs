using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Starts the game as the example does, over the example's own scenes, and drives it with the
	/// example's commands. A new start is a restart of the program: the engine is emptied, the
	/// game's static flags are cleared and the plug-ins start signed out with nothing recorded.
	/// </summary>
	static class GameRun
	{
		public static readonly List<string> Log = new List<string>();

		static GameRun()
		{
			Host.LogWritten += line => Log.Add(line);
		}

		/// <summary>Load scene, then the map after <paramref name="seconds"/>; saved progress is wiped unless kept.</summary>
		public static void Start(bool keepSaves = false, float seconds = 3f)
		{
			Host.Reset();
			if (!keepSaves)
			{
				PlayerPrefs.DeleteAll();
				PlayerPrefs.Save();
			}
			FacebookAndroid.logout();
			Facebook.instance.Requests.Clear();
			FlurryAndroid.Events.Clear();
			typeof(Boot).GetField("hasBooted", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			typeof(GameController).GetField("isRestart", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
			Log.Clear();
			Host.SetScreen(960, 640);
			Scenes.Register();
			Host.LoadScene("Load");
			Host.RunSeconds(seconds);
		}

		/// <summary>Saves the level as current and unlocked, restarts, and scrolls the map to it.</summary>
		public static void StartOnLevel(int level)
		{
			Start();
			PlayerPrefs.SetInt("CurrentLevelIndex", level);
			PlayerPrefs.SetInt(level + "IsUnlocked", 1);
			PlayerPrefs.Save();
			Start(true);
			Do("scroll " + level);
			// The game seeds its random numbers from the clock, again as the level starts; a fixed seed
			// each time makes the level repeatable.
			Random.seed = 7;
			EventManager.Instance.AddHandler("GameStarted", (eventId, args) => Random.seed = 7);
		}

		/// <summary>Opens the level from the map, pressing its missions screen's Start unless told not to.</summary>
		public static void Play(int level, bool start = true)
		{
			StartOnLevel(level);
			Assert.True(Press("Level" + level));
			Wait(2);
			if (start)
			{
				Assert.True(Press("startButton"));
				Wait(1);
			}
		}

		/// <summary>Runs one of the example's commands, e.g. "press Level0" or "wait 2".</summary>
		public static void Do(string command)
		{
			Program.Run(command.Split(' '));
		}

		public static bool Press(string name)
		{
			return Program.Press(name);
		}

		public static void Wait(float seconds)
		{
			Host.RunSeconds(seconds);
		}

		public static bool Logged(string text)
		{
			return Log.Exists(line => line.Contains(text));
		}
	}
}
