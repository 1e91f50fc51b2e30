/*
 * This test checks that starting the game lands on the map, with the singleton object present and
 * the tutorial as the current, unlocked level, shown upper-cased as the map title.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void LoadSceneRoutesToTheMapWithTheCurrentLevelsTitle()
		{
			GameRun.Start();

			Assert.Equal("Map", Application.loadedLevelName);
			Assert.NotNull(GameObject.Find("SingletonManager"));
			Assert.Equal(0, LevelManager.Instance.CurrentLevelIndex);
			Assert.Equal("Tutorial", LevelManager.Instance.CurrentLevel.LevelTitle);
			Assert.True(LevelManager.Instance.CurrentLevel.IsUnlocked);
			SpriteText title = (SpriteText)Placeholders.Get(Object.FindObjectOfType<MapView>(), "title");
			Assert.Equal("TUTORIAL", title.Text);
			// The test fails if any log line from startup begins with Exception or Error.
			Assert.DoesNotContain(GameRun.Log, line => line.StartsWith("Exception") || line.StartsWith("Error"));
		}
	}
}
