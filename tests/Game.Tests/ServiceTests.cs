/*
 * These tests drive the whole game through GameRun: they start it, press buttons by name, wait in
 * game seconds and run debug commands. They then check the results in the manager singletons, in
 * the recorded Facebook requests, in what Social.Active reported and in the game log. PlayLevel1
 * takes level 1 from the map to completion, and WaitForCompleteButtons then waits until replay can
 * be pressed. Posts filters the recorded requests down to the signed-in user's POSTs. Tests that
 * set FACEBOOK_USER_NAME or FACEBOOK_LOGIN clear them in finally, so no later test inherits them.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ServiceTests
	{
		/// <summary>
		/// This reads the Facebook button's text from the map's Android settings menu, so it only
		/// works while a MapView is in the loaded scene.
		/// </summary>
		static string FacebookLabel()
		{
			MapView map = UnityEngine.Object.FindObjectOfType<MapView>();
			return ((FacebookButton)Placeholders.Get(map.SettingsAndroidMenu, "facebookButton")).Text;
		}

		/// <summary>
		/// Index 1 is the level after the tutorial, which StartTests shows at index 0.
		/// </summary>
		static Level Level1
		{
			get { return LevelManager.Instance.Levels[1]; }
		}

		/// <summary>From the map: level 1 (unlocked here), its missions screen's Start, some planets hit, then the code's own finish.</summary>
		static void PlayLevel1(int planetsHit)
		{
			// This is set before the Level1 press, so the level can be entered whatever progress
			// is saved.
			Level1.IsUnlocked = true;
			GameRun.Do("scroll 1");
			GameRun.Wait(1);
			// Asserting each press result makes the test fail at the step that did not happen, not
			// at a later assert.
			Assert.True(GameRun.Press("Level1"));
			GameRun.Wait(3);
			Assert.True(GameRun.Press("startButton"));
			GameRun.Wait(1);
			// Each queued HitPlanet event counts as one hit. With 0 the level finishes with no
			// hits, as in the achievement test, and with 5 it finishes with five hits, as in the
			// restart test.
			for (int i = 0; i < planetsHit; i++)
			{
				MonoSingleton<EventManager>.Instance.Enqueue("HitPlanet");
			}
			GameRun.Wait(2);
			GameRun.Do("debug-complete");
		}

		/// <summary>Waits for the level complete view's buttons, shown at the end of its chain once the game is saved.</summary>
		static void WaitForCompleteButtons()
		{
			LevelCompleteView view = UnityEngine.Object.FindObjectOfType<LevelCompleteView>();
			UIButton replay = (UIButton)Placeholders.Get(view, "replayButton");
			GameRun.Wait(1);
			// This polls every 0.5 s for at most 30 s (60 polls) until the view is displaying and
			// replay is active. On timeout it returns without failing, so the asserts that follow
			// report the problem.
			for (float t = 0; t < 30 && !(view.IsDisplaying && replay.gameObject.activeInHierarchy); t += 0.5f)
			{
				GameRun.Wait(0.5f);
			}
			GameRun.Wait(1);
		}

		/// <summary>The signed-in user's posts whose path ends with the action, e.g. "/achievements" or ":play".</summary>
		static List<FacebookRequest> Posts(string action)
		{
			// The trailing "/" makes the prefix match a whole path segment. For example, user "42"
			// matches "42/me/..." but not "421/...".
			string user = MonoSingleton<SocialPlatformsManager>.Instance.FacebookUserId + "/";
			return Facebook.instance.Requests.FindAll(r => r.Method == "POST" && r.Path.StartsWith(user) && r.Path.EndsWith(action));
		}

		[Fact]
		public void FacebookLoginFromTheMapPromptShowsTheNameAndLogoutClearsIt()
		{
			// This is set before GameRun.Start so the login below takes this name.
			Environment.SetEnvironmentVariable("FACEBOOK_USER_NAME", "Ada Lovelace");
			try
			{
				GameRun.Start();
				Assert.True(GameRun.Press("fbLoginButton"));
				GameRun.Wait(1);
				GameRun.Press("SettingsButton");
				GameRun.Wait(2);

				Assert.True(MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook);
				// The label shows the name upper-cased.
				Assert.Equal("ADA LOVELACE", FacebookLabel());
				Assert.False(MonoSingleton<Settings>.Instance.FacebookConnectRemind);
				Assert.True(GameRun.Logged("Flurry event: FacebookSignedIn"));

				// While logged in, this press logs out, so the session and the token are both
				// cleared.
				GameRun.Press("SettingsFacebook");
				GameRun.Wait(1);
				Assert.False(FacebookAndroid.isSessionValid());
				Assert.Null(Facebook.instance.accessToken);
				Assert.Equal("Not logged in", FacebookLabel());
			}
			finally
			{
				Environment.SetEnvironmentVariable("FACEBOOK_USER_NAME", null);
			}
		}

		[Fact]
		public void FacebookLoginCancelledEndsAndALoginAskedForWhileSignedInKeepsTheUser()
		{
			Environment.SetEnvironmentVariable("FACEBOOK_USER_NAME", "Ada Lovelace");
			try
			{
				GameRun.Start();
				GameRun.Press("SettingsButton");
				GameRun.Wait(2);
				// The next login attempt is cancelled. The variable is cleared before the second
				// press so that attempt succeeds.
				Environment.SetEnvironmentVariable("FACEBOOK_LOGIN", "cancel");
				GameRun.Press("SettingsFacebook");
				GameRun.Wait(1);
				Environment.SetEnvironmentVariable("FACEBOOK_LOGIN", null);
				GameRun.Press("SettingsFacebook");
				GameRun.Wait(1);
				// The cancelled attempt has ended, so only the second one looks the user up.
				Assert.Single(Facebook.instance.Requests.FindAll(r => r.Path == "/me"));
				Assert.Equal("ADA LOVELACE", FacebookLabel());

				// The map's prompt is still shown; its login while signed in keeps the user.
				GameRun.Press("SettingsButton");
				GameRun.Wait(2);
				Assert.True(GameRun.Press("fbLoginButton"));
				GameRun.Wait(1);
				Assert.Equal("ADA LOVELACE", FacebookLabel());
				Assert.NotEmpty(MonoSingleton<SocialPlatformsManager>.Instance.FacebookUserId);
			}
			finally
			{
				Environment.SetEnvironmentVariable("FACEBOOK_USER_NAME", null);
				Environment.SetEnvironmentVariable("FACEBOOK_LOGIN", null);
			}
		}

		[Fact]
		public void AchievementCompletedInALevelIsPostedToGameCenterAndFacebookOnce()
		{
			GameRun.Start();
			GameRun.Press("fbLoginButton");
			GameRun.Wait(1);
			PlayLevel1(0);
			GameRun.Wait(1);

			// Exactly one achievement is reported, and its value of 100 means fully complete.
			KeyValuePair<string, double> reported = Assert.Single(Social.Active.Achievements);
			Assert.Equal(MonoSingleton<AchievementManager>.Instance.Achievements.Find(a => a.name == "steady").AchievementId, reported.Key);
			Assert.Equal(100.0, reported.Value);
			FacebookRequest post = Assert.Single(Posts("/achievements"));
			Assert.Equal("https://example.org/achievements/steady", post.Parameters["achievement"]);
			Assert.Null(post.Error);
			Assert.True(GameRun.Logged("steady is Completed"));
			// This saved flag is what marks the achievement as completed across runs.
			Assert.Equal(1, PlayerPrefs.GetInt("steadyIsCompleted"));
			Assert.Null(Assert.Single(Posts(":play")).Error);

			// Replayed, the completed achievement is not reported again.
			WaitForCompleteButtons();
			Assert.True(GameRun.Press("replayButton"));
			GameRun.Wait(3);
			GameRun.Do("debug-complete");
			GameRun.Wait(1);
			Assert.Single(Posts("/achievements"));
			// Every completion posts a play, but the already completed achievement is not posted
			// again.
			Assert.Equal(2, Posts(":play").Count);
			Assert.Single(GameRun.Log.FindAll(line => line.Contains("steady is Completed")));
		}

		[Fact]
		public void NewBestScoreIsReportedToTheLevelsLeaderboardAndALowerOneIsNot()
		{
			GameRun.Start();
			GameRun.Press("fbLoginButton");
			GameRun.Wait(1);
			PlayLevel1(2);
			int score = Level1.CurrentScore.Data;
			Assert.True(score > 0);
			WaitForCompleteButtons();

			// The leaderboard id is the bundle id followed by "level1.highscore".
			Assert.Equal(new KeyValuePair<string, long>(Settings.bundleId + "level1.highscore", score), Assert.Single(Social.Active.Scores));
			Assert.Equal(score, Level1.BestScore.Data);
			FacebookRequest post = Assert.Single(Posts(":get"));
			// The newscore value ends with the score and the level title.
			Assert.EndsWith("ns=" + score + "&ln=First Flight", (string)post.Parameters["newscore"]);
			Assert.Null(post.Error);
			// The score waits for the publish permission that it asks for.
			Assert.True(GameRun.Log.FindIndex(line => line.Contains("granted publish_actions")) < GameRun.Log.FindIndex(line => line.Contains(post.Path)));

			Assert.True(GameRun.Press("replayButton"));
			GameRun.Wait(3);
			GameRun.Do("debug-complete");
			WaitForCompleteButtons();
			// The replay queues no HitPlanet events, so its lower score must leave a single
			// reported score and an unchanged best.
			Assert.True(Level1.CurrentScore.Data < score);
			Assert.Single(Social.Active.Scores);
			Assert.Equal(score, Level1.BestScore.Data);
		}

		[Fact]
		public void ProgressAndSettingsSurviveARestart()
		{
			GameRun.Start();
			// Skipping the prompt is what sets FacebookConnectDismissed, which is checked after
			// the restart.
			Assert.True(GameRun.Press("fbSkipButton"));
			GameRun.Wait(1);
			PlayLevel1(5);
			WaitForCompleteButtons();
			int best = Level1.BestScore.Data;
			Assert.True(best > 0);
			int sessions = MonoSingleton<AnalyticsManager>.Instance.NumOfSessions;

			// Saved data loads 0.1 s after start, once the managers have registered.
			GameRun.Start(keepSaves: true, seconds: 0.05f);
			// At 0.05 s, before the load, level 2 is still locked. This shows that the later
			// unlock comes from saved data and not from state left in memory.
			Assert.False(LevelManager.Instance.Levels[2].IsUnlocked);
			GameRun.Wait(3);

			Assert.Equal(1, LevelManager.Instance.CurrentLevelIndex);
			Assert.True(LevelManager.Instance.Levels[2].IsUnlocked);
			Assert.False(LevelManager.Instance.Levels[3].IsUnlocked);
			Assert.Equal(best, Level1.BestScore.Data);
			Assert.True(Level1.Missions[0].IsCompleted);
			Assert.False(Level1.Missions[1].IsCompleted);
			Assert.Equal(1, LevelManager.Instance.NumOfMissionsCompleted);
			Assert.True(MonoSingleton<Settings>.Instance.FacebookConnectDismissed);
			Assert.True(MonoSingleton<AchievementManager>.Instance.Achievements.Find(a => a.name == "steady").IsCompleted);
			// Each start counts one more session.
			Assert.Equal(sessions + 1, MonoSingleton<AnalyticsManager>.Instance.NumOfSessions);
		}
	}
}
