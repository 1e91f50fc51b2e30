// Stand-in for the Unity engine's Social API with a local Game Center: a local user, and achievements and scores it records.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	/// <summary>
	/// A local platform: its user signs in on Authenticate, and it records the achievement progress
	/// and scores reported while signed in, answering each callback.
	/// </summary>
	public class GameCenterPlatform
	{
		class LocalUser : ILocalUser
		{
			public string userName { get { return Environment.UserName; } }
			public string id { get { return "local:" + Environment.UserName; } }
			public bool authenticated { get; set; }
			public void Authenticate(Action<bool> callback)
			{
				// Signing in always succeeds at once here, while Unity's Game Center platform asks
				// the device's service and can report false.
				authenticated = true;
				Debug.Log("Game Center: " + userName + " signed in");
				if (callback != null) callback(true);
			}
		}

		internal readonly ILocalUser localUser = new LocalUser();
		public readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();
		public readonly List<KeyValuePair<string, long>> Scores = new List<KeyValuePair<string, long>>();

		internal void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			bool ok = localUser.authenticated;
			if (ok) Achievements[achievementID] = progress;
			Debug.Log("Game Center: achievement " + achievementID + " " + progress + "% " + (ok ? "recorded" : "refused, not signed in"));
			if (callback != null) callback(ok);
		}

		internal void ReportScore(long score, string board, Action<bool> callback)
		{
			bool ok = localUser.authenticated;
			if (ok) Scores.Add(new KeyValuePair<string, long>(board, score));
			Debug.Log("Game Center: score " + score + " on " + board + " " + (ok ? "recorded" : "refused, not signed in"));
			if (callback != null) callback(ok);
		}
	}
}

namespace UnityEngine
{
	public static class Social
	{
		public static GameCenterPlatform Active { get; private set; } = new GameCenterPlatform();
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		/// <summary>
		/// Only logs, where Unity opens the platform's achievements screen.
		/// </summary>
		public static void ShowAchievementsUI() { Debug.Log("Game Center: achievements shown, " + Active.Achievements.Count + " reported"); }
		internal static void Reset() { Active = new GameCenterPlatform(); }
	}
}
