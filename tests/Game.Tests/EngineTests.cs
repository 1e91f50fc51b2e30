/*
 * Three facts start the game through GameRun and check it. The 13 levels are clones with separate
 * score objects. Pause sets timeScale to 0 and freezes TimePlayed until a second Pause. A
 * destroyed rocket reads as null only after the next Host.Step, and DestroyActors then empties the
 * pursuer list without an Exception log line.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>What the game's jobs rest on in the engine stand-in, seen through the game's own classes.</summary>
	public class EngineTests
	{
		[Fact]
		public void EachLevelCopyKeepsItsOwnScore()
		{
			GameRun.Start();
			List<Level> levels = LevelManager.Instance.Levels;
			Assert.Equal(13, levels.Count);

			levels[1].CurrentScore.Data = 5;

			Assert.Equal(0, levels[2].CurrentScore.Data);
			Assert.NotSame(levels[1].CurrentScore, levels[2].CurrentScore);
			Assert.EndsWith("(Clone)", levels[1].name);
		}

		[Fact]
		public void PauseHoldsTheLevelTimerUntilResumed()
		{
			GameRun.Play(1);
			GameController game = GameController.Instance;
			Assert.True(game.Hero);
			float played = game.TimePlayed;

			game.Pause();
			GameRun.Wait(2f);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(played, game.TimePlayed);

			game.Pause();
			GameRun.Wait(1f);
			Assert.True(game.TimePlayed > played + 0.5f);
		}

		[Fact]
		public void DestroyedRocketReadsAsNullAfterTheFrameAndIsSkipped()
		{
			GameRun.Play(1);
			GameController game = GameController.Instance;
			game.SpawnAIOnlyPursuer();
			List<Pursuer> pursuers = (List<Pursuer>)Placeholders.Get(game, "pursuers");
			Pursuer rocket = pursuers[pursuers.Count - 1];

			Object.Destroy(rocket.gameObject);
			// Destroy waits for the end of the frame, so the overloaded == still gives non-null
			// until Host.Step runs one.
			Assert.True(rocket != null);
			Host.Step();
			Assert.True(rocket == null);
			Assert.False(rocket);

			game.DestroyActors();
			Assert.Empty(pursuers);
			Assert.DoesNotContain(GameRun.Log, line => line.StartsWith("Exception"));
		}
	}
}
