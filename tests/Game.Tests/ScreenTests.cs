/*
 * Drives the game's screens end to end through GameRun, which presses objects by name, advances
 * time, sends keys and app background or foreground events, and searches the log. Each test then
 * checks view display states, whether buttons are active, and singletons such as GameController,
 * LevelManager and SoundManager. Private view fields are read by name through Placeholders.Get, so
 * renaming one of those fields breaks these tests. The order of waits and checks matters: a check
 * made before a wait sees a view partway through its animation, as the mission and button checks
 * do.
 */
using MelriTix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ScreenTests
	{
		/// <summary>From the map: level 1's missions screen, then Start, on to the level being played.</summary>
		static void PlayLevel1()
		{
			GameRun.Play(1);
			// Callers go on to use the pause button and the Hero, so the level's MainView must be
			// up before this returns.
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MainView"));
		}

		static View.DisplayState DisplayState(string view)
		{
			// GameObject.Find matches the scene object's name, so the argument must be that name;
			// if no object matches, the GetComponent call throws and the test fails instead of
			// returning a state.
			return GameObject.Find(view).GetComponent<View>().CurrentDisplayState;
		}

		/// <summary>Whether the view's object in the named field (a button, say) is active.</summary>
		static bool Active(Object view, string field)
		{
			// The field's value is cast to Component so any component works here, and
			// activeInHierarchy also turns false when a parent object is switched off.
			return ((Component)Placeholders.Get(view, field)).gameObject.activeInHierarchy;
		}

		/// <summary>Waits out a scene load (and the start of its level) and checks the scene.</summary>
		static void WaitForScene(string scene)
		{
			// This is a fixed wait and not a poll, so if loading and a level's opening take longer
			// than this, the scene check below fails.
			GameRun.Wait(2.5f);
			Assert.Equal(scene, Application.loadedLevelName);
		}

		[Fact]
		public void MissionsScreenAnimatesInThenQuitReturnsToTheMapAndStartPlays()
		{
			GameRun.StartOnLevel(1);
			GameRun.Press("Level1");
			// At this point the screen is already Displayed but its content is still animating in:
			// the third mission's text and both buttons stay hidden until one more second passes.
			GameRun.Wait(0.95f);

			MissionsView view = Object.FindObjectOfType<MissionsView>();
			MissionsContainer missions = (MissionsContainer)Placeholders.Get(view, "missionsContainer");
			Assert.Equal(View.DisplayState.Displayed, view.CurrentDisplayState);
			Assert.Equal("FIRST FLIGHT", ((SpriteText)Placeholders.Get(view, "title")).Text);
			Assert.True(missions.gameObject.activeInHierarchy);
			Assert.Equal("Smash 5 planets", missions.MissionItems[0].MissionText.Text);
			Assert.False(missions.MissionItems[2].MissionText.renderer.enabled);
			Assert.False(Active(view, "startButton") || Active(view, "quitButton"));
			GameRun.Wait(1);
			Assert.True(missions.MissionItems[2].MissionText.renderer.enabled);
			Assert.True(Active(view, "startButton") && Active(view, "quitButton"));

			// Press returns whether the named object took the press, so asserting true shows the
			// button was there and live.
			Assert.True(GameRun.Press("quitButton"));
			WaitForScene("Map");
			GameRun.Press("Level1");
			GameRun.Wait(2);
			// Escape on the missions screen leaves for the map just as Quit does.
			GameRun.Do("key escape");
			WaitForScene("Map");

			GameRun.Press("Level1");
			GameRun.Wait(2);
			Assert.True(GameRun.Press("startButton"));
			// Straight after Start the missions view is still Displayed, and it is Hidden half a
			// second later, so its hide animation ends inside that window.
			GameRun.Wait(0.3f);
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MissionsView"));
			GameRun.Wait(0.5f);
			Assert.Equal(View.DisplayState.Hidden, DisplayState("MissionsView"));
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MainView"));
			Assert.True(Active(Object.FindObjectOfType<MainView>(), "pauseButton"));
			Assert.NotNull(GameController.Instance.Hero);

			// Shown again on the same scene, it shows its missions and its Start takes a press again.
			missions = (MissionsContainer)Placeholders.Get(Object.FindObjectOfType<MissionsView>(), "missionsContainer");
			// The container was fetched before re-showing, so the checks below look at the same
			// object. The final press shows that Start was not left unusable by its earlier press.
			ViewManager.Instance.SwitchToMissionsView();
			GameRun.Wait(2);
			Assert.True(missions.gameObject.activeInHierarchy && missions.MissionItems[2].MissionText.renderer.enabled);
			Assert.True(GameRun.Press("startButton"));
		}

		[Fact]
		public void PauseShowsTheMissionsAndResumesReplaysOrGoesToTheMenu()
		{
			PlayLevel1();
			PauseView pause = Object.FindObjectOfType<PauseView>();
			MissionsContainer missions = (MissionsContainer)Placeholders.Get(pause, "missionsContainer");
			Assert.True(GameRun.Press("pauseButton"));
			GameRun.Wait(1);
			Assert.True(GameController.Instance.IsPaused);
			// Pausing freezes game time by setting the time scale to zero, and resuming sets it
			// back to one.
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(View.DisplayState.Displayed, pause.CurrentDisplayState);
			Assert.True(missions.MissionItems[2].MissionText.renderer.enabled);
			// The pause view shows progress as a count, here none of five, where the missions
			// screen shows only the goal.
			Assert.Equal("Smash 0/5 planets", missions.MissionItems[0].MissionText.Text);
			Assert.True(Active(pause, "resumeButton") && Active(pause, "replayButton") && Active(pause, "mainMenuButton"));

			Assert.True(GameRun.Press("resumeButton"));
			GameRun.Wait(0.5f);
			Assert.False(GameController.Instance.IsPaused);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MainView"));

			// Escape pauses from play. While the settings menu is open, the first Escape closes
			// only the menu and the game stays paused, and the next Escape resumes.
			GameRun.Do("key escape");
			GameRun.Wait(1);
			Assert.True(GameController.Instance.IsPaused);
			Assert.True(GameRun.Press("PauseView/SettingsButton"));
			GameRun.Wait(1);
			Assert.True(pause.SettingsAndroidMenu.SettingsMenuOpen);
			Assert.True(Active(pause.SettingsAndroidMenu, "soundButton"));
			GameRun.Do("key escape");
			GameRun.Wait(1);
			Assert.False(pause.SettingsAndroidMenu.SettingsMenuOpen);
			Assert.True(GameController.Instance.IsPaused);
			GameRun.Do("key escape");
			GameRun.Wait(0.5f);
			Assert.False(GameController.Instance.IsPaused);
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MainView"));

			// A trip to the background pauses the game and brings up the pause view by itself.
			GameRun.Do("background");
			GameRun.Do("foreground");
			GameRun.Wait(1);
			Assert.True(GameController.Instance.IsPaused);
			Assert.Equal(View.DisplayState.Displayed, pause.CurrentDisplayState);
			Assert.True(GameRun.Press("replayButton"));
			WaitForScene("Main");
			// Replay reloads the scene with normal time and no pause, even though it was pressed
			// while paused.
			Assert.Equal(1f, Time.timeScale);
			Assert.False(GameController.Instance.IsPaused);
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MainView"));
			Assert.NotNull(GameController.Instance.Hero);

			Assert.True(GameRun.Press("pauseButton"));
			GameRun.Wait(1);
			Assert.True(GameRun.Press("mainMenuButton"));
			WaitForScene("Map");
			// Going to the menu from pause also puts the time scale back to one.
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void GameOverViewReplaysOrQuits()
		{
			PlayLevel1();
			GameController.Instance.Hero.Die(Astro.CauseOfDeath.Pursuer);
			GameRun.Wait(1.5f);
			GameOverView view = Object.FindObjectOfType<GameOverView>();
			Assert.Equal(View.DisplayState.Displayed, view.CurrentDisplayState);
			// The buttons stay hidden for a while after the view is Displayed and appear after
			// another wait.
			Assert.False(Active(view, "replayButton") || Active(view, "quitButton"));
			GameRun.Wait(1.5f);
			Assert.True(Active(view, "replayButton") && Active(view, "quitButton"));

			Assert.True(GameRun.Press("replayButton"));
			WaitForScene("Main");
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MainView"));
			Assert.True(GameController.Instance.Hero.IsAlive);

			GameController.Instance.Hero.Die(Astro.CauseOfDeath.Pursuer);
			// This single wait covers both the view's arrival and its buttons' delay before Quit
			// is pressed.
			GameRun.Wait(3);
			Assert.True(GameRun.Press("quitButton"));
			WaitForScene("Map");
		}

		[Fact]
		public void LevelCompleteViewReplaysGoesOnOrGoesToTheMenu()
		{
			PlayLevel1();
			// The score is set before the debug completion, so the complete view tallies 120 and
			// shows it padded to seven digits.
			LevelManager.Instance.CurrentLevel.CurrentScore.Data = 120;
			GameRun.Do("debug-complete");
			GameRun.Wait(8);
			LevelCompleteView view = Object.FindObjectOfType<LevelCompleteView>();
			SpriteText score = (SpriteText)Placeholders.Get(view, "score");
			GameObject best = (GameObject)Placeholders.Get(view, "newHighScore");
			Assert.Equal(View.DisplayState.Displayed, view.CurrentDisplayState);
			// The view is up after eight seconds, but its buttons come only after the score tally,
			// five seconds later.
			Assert.False(Active(view, "nextLevelButton"));
			GameRun.Wait(5);
			Assert.True(Active(view, "nextLevelButton") && Active(view, "replayButton") && Active(view, "mainMenuButton"));
			// Completing level 1 unlocks level 2.
			Assert.True(LevelManager.Instance.GetLevel(2).IsUnlocked);
			Assert.Equal("0000120", score.Text);
			Assert.True(best.renderer.enabled);

			// Shown a second time with no new best: the score is tallied again and the badge stays off.
			view.GetHideTransition().BeginTransition();
			// Hiding and then displaying restarts the view's display sequence without a scene
			// load, and the long wait lets the tally finish again.
			view.GetDisplayTransition().BeginTransition();
			GameRun.Wait(13);
			Assert.Equal("0000120", score.Text);
			Assert.False(best.renderer.enabled);

			Assert.True(GameRun.Press("replayButton"));
			WaitForScene("Main");
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MainView"));

			GameRun.Do("debug-complete");
			GameRun.Wait(13);
			// Going on loads the same scene for level 2 and starts on the missions screen, not on
			// MainView as a replay does.
			Assert.True(GameRun.Press("nextLevelButton"));
			WaitForScene("Main");
			Assert.Equal(2, LevelManager.Instance.CurrentLevelIndex);
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MissionsView"));

			Assert.True(GameRun.Press("startButton"));
			GameRun.Wait(1);
			GameRun.Do("debug-complete");
			GameRun.Wait(13);
			Assert.True(GameRun.Press("mainMenuButton"));
			WaitForScene("Map");
		}

		[Fact]
		public void MapSettingsMenuOpensWithItsButtonsAndClosesAndTheBackKeyClosesItThenQuits()
		{
			GameRun.Start();
			SettingsMenuAndroid menu = Object.FindObjectOfType<MapView>().SettingsAndroidMenu;
			// The buttons array may hold null entries, so both checks skip nulls.
			UIButton[] items = (UIButton[])Placeholders.Get(menu, "buttons");
			AudioSource music = (AudioSource)Placeholders.Get(SoundManager.Instance, "mainSource");
			Assert.True(GameRun.Press("SettingsButton"));
			GameRun.Wait(1);
			Assert.True(menu.SettingsMenuOpen);
			Assert.True(System.Array.TrueForAll(items, b => b == null || b.gameObject.activeInHierarchy));
			// While the menu is open, the map's level buttons take no presses.
			Assert.False(GameRun.Press("Level0"));

			// Sound toggles: off drops the music source to zero volume, and on sets it back to
			// half.
			Assert.True(GameRun.Press("SettingsSound"));
			Assert.False(SoundManager.Instance.AudioEnabled);
			Assert.Equal(0f, music.volume);
			Assert.True(GameRun.Press("SettingsSound"));
			Assert.True(SoundManager.Instance.AudioEnabled);
			Assert.Equal(0.5f, music.volume);
			Assert.True(GameRun.Press("SettingsFacebook"));
			GameRun.Wait(0.5f);
			Assert.True(SocialPlatformsManager.Instance.LoggedInToFacebook);
			Assert.True(GameRun.Press("SettingsStudio"));
			// The studio page opens after a delay, and the log line is how the test sees that the
			// page was opened.
			GameRun.Wait(1.1f);
			Assert.True(GameRun.Logged("Opening URL: https://www.facebook.com/"));

			Assert.True(GameRun.Press("SettingsButton"));
			GameRun.Wait(1);
			Assert.False(menu.SettingsMenuOpen);
			Assert.True(System.Array.TrueForAll(items, b => b == null || !b.gameObject.activeInHierarchy));
			// Closing the menu turns touch scrolling of the map list back on.
			Assert.True(((UIScrollList)Placeholders.Get(MapController.Instance, "mapList")).touchScroll);

			Assert.True(GameRun.Press("SettingsButton"));
			GameRun.Wait(1);
			GameRun.Do("key escape");
			GameRun.Wait(1);
			Assert.False(menu.SettingsMenuOpen);
			Assert.False(Host.QuitRequested);
			// With no menu left open, Escape on the map asks the host to quit.
			GameRun.Do("key escape");
			GameRun.Wait(0.1f);
			Assert.True(Host.QuitRequested);
		}

		[Fact]
		public void FeedbackPopupShowsAndItsButtonsOpenPagesAndClose()
		{
			GameRun.Start();
			DonationView popup = Object.FindObjectOfType<DonationView>();
			Component exit = (Component)Placeholders.Get(popup, "exitButton");
			Assert.Equal(View.DisplayState.Hidden, popup.CurrentDisplayState);
			Assert.False(exit.renderer.enabled);
			// Scrolling is switched off here so the last check shows that closing the popup turns
			// it back on.
			MapController.Instance.IsScrollable = false;

			popup.GetDisplayTransition().BeginTransition();
			// This is checked without a wait, so beginning the display transition marks the view
			// Displayed at once.
			Assert.Equal(View.DisplayState.Displayed, popup.CurrentDisplayState);
			Assert.True(exit.renderer.enabled);
			Assert.StartsWith("SEND US YOUR FEEDBACK", ((SpriteText)Placeholders.Get(popup, "messageText")).Text);
			Assert.True(GameRun.Press("DonationView/facebookButton"));
			Assert.True(GameRun.Logged("Opening URL: http://www.facebook.com/"));
			Assert.True(GameRun.Press("DonationView/twitterButton"));
			Assert.True(GameRun.Logged("Opening URL: https://twitter.com/"));
			Assert.True(GameRun.Press("DonationView/exitButton"));
			// Exit takes about half a second to hide the popup and turn its exit button's renderer
			// off.
			GameRun.Wait(0.6f);
			Assert.Equal(View.DisplayState.Hidden, popup.CurrentDisplayState);
			Assert.False(exit.renderer.enabled);
			Assert.True(((UIScrollList)Placeholders.Get(MapController.Instance, "mapList")).touchScroll);
		}

		[Fact]
		public void TheMissionBannerSlidesInAndBackToItsStart()
		{
			PlayLevel1();
			LevelManager.Instance.CurrentLevel.NrOfRockets = 0;
			Transform banner = Object.FindObjectOfType<EventFeedbackView>().transform;
			float start = banner.position.z;
			for (int i = 0; i < 5; i++)
			{
				// Five HitPlanet events are queued, as many planets as the first mission's text
				// asks for.
				EventManager.Instance.Enqueue("HitPlanet", Vector3.zero);
			}
			GameRun.Wait(1.5f);
			// The banner slides 32 units down in z, compared to one decimal place, and three
			// seconds later it is back where it started.
			Assert.Equal(start - 32f, banner.position.z, 1);
			GameRun.Wait(3);
			Assert.Equal(start, banner.position.z, 1);
		}

		[Fact]
		public void SettingsMenusCloseOnlyWhenOpenAndTheStudioPageOpensAfterAnEarlierPause()
		{
			// On the map: both platforms' menus, after a trip to the background.
			GameRun.Start();
			MapView map = Object.FindObjectOfType<MapView>();
			// The other platform's menu is switched on by hand so that both menus exist and both
			// get the background trip.
			map.SettingsIphoneMenu.gameObject.SetActive(true);
			GameRun.Do("background");
			GameRun.Do("foreground");
			GameRun.Wait(1);
			// Both menus are already closed here; closing them again must leave both closed and
			// map scrolling still on.
			map.SettingsAndroidMenu.CloseSettingsMenu();
			map.SettingsIphoneMenu.CloseSettingsMenu();
			GameRun.Wait(1);
			Assert.False(map.SettingsAndroidMenu.SettingsMenuOpen || map.SettingsIphoneMenu.SettingsMenuOpen);
			Assert.True(((UIScrollList)Placeholders.Get(MapController.Instance, "mapList")).touchScroll);
			Assert.True(GameRun.Press("SettingsButton"));
			GameRun.Wait(1);
			Assert.True(GameRun.Press("SettingsButton/SettingsStudio"));
			GameRun.Wait(1.1f);
			// The studio page still opens after the earlier trip to the background.
			Assert.True(GameRun.Logged("Opening URL: https://www.facebook.com/sampledeveloper"));

			// On the pause view, which the trip to the background opens.
			PlayLevel1();
			PauseView pause = Object.FindObjectOfType<PauseView>();
			pause.SettingsIphoneMenu.gameObject.SetActive(true);
			GameRun.Do("background");
			GameRun.Do("foreground");
			GameRun.Wait(1);
			pause.SettingsAndroidMenu.CloseSettingsMenu();
			pause.SettingsIphoneMenu.CloseSettingsMenu();
			GameRun.Wait(1);
			Assert.False(pause.SettingsAndroidMenu.SettingsMenuOpen || pause.SettingsIphoneMenu.SettingsMenuOpen);
			Assert.True(GameRun.Press("PauseView/SettingsButton"));
			GameRun.Wait(1);
			Assert.True(GameRun.Press("SettingsButton/SettingsStudio"));
			// Under pause, this menu's page is logged after only a short wait.
			GameRun.Wait(0.1f);
			Assert.True(GameRun.Logged("Opening URL: https://www.facebook.com/examplestudioapps"));
			// The other platform's menu waits a second of game time, so its page opens once play resumes.
			GameRun.Do("key escape");
			GameRun.Wait(1);
			Assert.True(GameRun.Press("SettingsButtonOther"));
			GameRun.Wait(1);
			Assert.True(GameRun.Press("SettingsButtonOther/SettingsStudio"));
			// Resuming restarts game time, so the delayed page opens within the wait below.
			Assert.True(GameRun.Press("resumeButton"));
			GameRun.Wait(1.1f);
			Assert.True(GameRun.Logged("Opening URL: https://www.facebook.com/exampleapps"));
		}
	}
}
