using MelriTix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ScreenTests
	{
		/// <summary>A fresh start to the map with level 1 unlocked and chosen in the saved preferences.</summary>
		static void StartOnLevel1()
		{
			PlayerPrefs.DeleteAll();
			PlayerPrefs.SetInt("WasReset", 1);
			PlayerPrefs.SetInt("1IsUnlocked", 1);
			PlayerPrefs.SetInt("CurrentLevelIndex", 1);
			PlayerPrefs.Save();
			GameRun.Start(true);
		}

		/// <summary>From the map: level 1's missions screen, then Start, on to the level being played.</summary>
		static void PlayLevel1()
		{
			StartOnLevel1();
			GameRun.Press("Level1");
			GameRun.Wait(2);
			Assert.True(GameRun.Press("startButton"));
			GameRun.Wait(1);
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MainView"));
		}

		static View.DisplayState DisplayState(string view)
		{
			return GameObject.Find(view).GetComponent<View>().CurrentDisplayState;
		}

		static bool Active(string name)
		{
			GameObject go = GameObject.Find(name);
			return go != null && go.activeInHierarchy;
		}

		static void Relaunch(string scene)
		{
			GameRun.Wait(2.5f);
			Assert.Equal(scene, Application.loadedLevelName);
		}

		[Fact]
		public void MissionsScreenAnimatesInThenQuitReturnsToTheMapAndStartPlays()
		{
			StartOnLevel1();
			GameRun.Press("Level1");
			GameRun.Wait(0.95f);

			MissionsView view = Object.FindObjectOfType<MissionsView>();
			MissionsContainer missions = (MissionsContainer)Placeholders.Get(view, "missionsContainer");
			Assert.Equal(View.DisplayState.Displayed, view.CurrentDisplayState);
			Assert.Equal("FIRST FLIGHT", ((SpriteText)Placeholders.Get(view, "title")).Text);
			Assert.True(missions.gameObject.activeInHierarchy);
			Assert.Equal("Smash 5 planets", missions.MissionItems[0].MissionText.Text);
			Assert.False(missions.MissionItems[2].MissionText.renderer.enabled);
			Assert.False(Active("startButton") || Active("quitButton"));
			GameRun.Wait(1);
			Assert.True(missions.MissionItems[2].MissionText.renderer.enabled);
			Assert.True(Active("startButton") && Active("quitButton"));

			Assert.True(GameRun.Press("quitButton"));
			Relaunch("Map");
			GameRun.Press("Level1");
			GameRun.Wait(2);
			GameRun.Do("key escape");
			Relaunch("Map");

			GameRun.Press("Level1");
			GameRun.Wait(2);
			Assert.True(GameRun.Press("startButton"));
			GameRun.Wait(0.3f);
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MissionsView"));
			GameRun.Wait(0.5f);
			Assert.Equal(View.DisplayState.Hidden, DisplayState("MissionsView"));
			Assert.Equal(View.DisplayState.Displayed, DisplayState("MainView"));
			Assert.True(Active("pauseButton"));
			Assert.NotNull(GameController.Instance.Hero);
		}
	}
}
