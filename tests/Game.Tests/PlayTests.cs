/*
 * Each fact restarts the game through GameRun.Play. It then presses screen points, moves the hero,
 * rockets and planets directly, queues events and advances time with GameRun.Wait or Host.Step.
 * The Hero property reads the controller's hero on every use, so the helpers work only while a
 * level runs. Private game fields are read by name through Placeholders.Get.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>Playing levels through the example's scenes: orbit, death, completion, tutorial, boss and credits.</summary>
	public class PlayTests
	{
		/// <summary>
		/// Gives whatever GameController.Instance.Hero holds now, so after a death it compares
		/// equal to null through the engine's overloaded ==, as the game-over fact checks.
		/// </summary>
		static Astro Hero
		{
			get { return GameController.Instance.Hero; }
		}

		/// <summary>
		/// Projects the world position through Camera.main to pixels and presses there until a
		/// later "release" command. With no camera tagged MainCamera, Camera.main is null and this
		/// throws.
		/// </summary>
		static void Hold(Component c)
		{
			Vector3 s = Camera.main.WorldToScreenPoint(c.transform.position);
			Host.PointerDown(s.x, s.y);
		}

		[Fact]
		public void HoldingAPlanetHooksTheHeroWhichOrbitsItAndReleasingFliesOn()
		{
			GameRun.Play(1);
			Planet home = GameController.Instance.StartingPlanet;
			Assert.Same(home, Hero.OrbitFocus);

			// A press and release at pixel (5, 5), a corner of the 960 by 640 screen GameRun sets,
			// frees the hero from its starting planet, as the null OrbitFocus confirms.
			GameRun.Do("hold 5 5");
			GameRun.Wait(0.1f);
			GameRun.Do("release");
			GameRun.Wait(0.4f);
			Assert.Null(Hero.OrbitFocus);
			// This distance after free flight caps the orbit check below: each sample must lie
			// between 10 and away + 20 units from the planet.
			float away = Vector3.Distance(Hero.transform.position, home.transform.position);

			Hold(home);
			GameRun.Wait(0.2f);
			Assert.Same(home, Hero.OrbitFocus);
			List<Vector3> path = new List<Vector3>();
			for (int i = 0; i < 15; i++)
			{
				GameRun.Wait(0.1f);
				path.Add(Hero.transform.position - home.transform.position);
			}
			// Around the planet: close by, and the heading turns through more than half a circle.
			Assert.All(path, p => Assert.InRange(p.magnitude, 10f, away + 20f));
			// Vector3.Angle never exceeds 180, so a near-full turn can bring the last sample back
			// close to the first, and the midpoint covers that. For example, 300 degrees over
			// samples 0 to 14 leaves path[14] 60 degrees off, but path[7], about 150 round,
			// passes.
			Assert.True(Vector3.Angle(path[0], path[14]) > 90f || Vector3.Angle(path[0], path[7]) > 90f);

			GameRun.Do("release");
			GameRun.Wait(1.5f);
			Assert.Null(Hero.OrbitFocus);
			// Past 100 units after 1.5 s means the hero flew on rather than staying hooked.
			Assert.True(Vector3.Distance(Hero.transform.position, home.transform.position) > 100f);
		}

		[Fact]
		public void ARocketThatReachesTheHeroKillsItAndTheGameOverViewFollowsASecondLater()
		{
			GameRun.Play(1);
			string cause = null;
			EventManager.Instance.AddHandler("GameOver", (id, args) => cause = args[0].ToString());
			GameController.Instance.SpawnAIOnlyPursuer();
			Pursuer rocket = Object.FindObjectOfType<Pursuer>();
			// The rocket starts 40 units ahead along the hero's facing. The loop waits at most 20
			// tenths of a second and stops once the GameOver handler has set cause.
			rocket.transform.position = Hero.transform.position + Hero.transform.forward * 40;

			for (int i = 0; i < 20 && cause == null; i++)
			{
				GameRun.Wait(0.1f);
			}
			Assert.Equal("Pursuer", cause);
			// The view is still hidden right after the death and shown 1.2 s later, which bounds
			// its delay.
			Assert.False(ViewManager.Instance.GameOverView.IsDisplaying);
			GameRun.Wait(1.2f);
			Assert.True(ViewManager.Instance.GameOverView.IsDisplaying);
			Assert.True(Hero == null);
		}

		[Fact]
		public void ArrivalAtTheQuarryIsReportedOnceAndKillsTheHeroOnlyOutsideTheTutorial()
		{
			// Without its collider a rocket can only kill by arriving: its pursuit force falls to zero
			// inside the two radii and the steering reports arrival to Pursuer.HitPlayer.
			GameRun.Play(1);
			GameController.Instance.SpawnAIOnlyPursuer();
			Pursuer rocket = Object.FindObjectOfType<Pursuer>();
			rocket.collider.enabled = false;
			int arrivals = 0;
			// With the rocket left on the hero for 0.1 s, exactly one OnArrival call shows that
			// arrival is reported once, not on every step.
			rocket.GetComponent<PursuerAI>().OnArrival += e => arrivals++;
			rocket.transform.position = Hero.transform.position;
			GameRun.Wait(0.1f);
			Assert.Equal(1, arrivals);
			Assert.False(Hero.IsAlive);

			// Level 0 is opened without pressing Start. A rocket is then built from the level's
			// rocketPrefab on the hero and aimed at it through Quarry.
			GameRun.Play(0, false);
			GameRun.Wait(0.5f);
			GameObject prefab = (GameObject)Placeholders.Get(LevelManager.Instance.CurrentLevel, "rocketPrefab");
			GameObject tutorialRocket = (GameObject)Object.Instantiate(prefab, Hero.transform.position, Quaternion.identity);
			PursuerAI pursuit = tutorialRocket.GetComponent<PursuerAI>();
			pursuit.Quarry = Hero.GetComponent<Vehicle>();
			tutorialRocket.collider.enabled = false;
			arrivals = 0;
			pursuit.OnArrival += e => arrivals++;
			GameRun.Wait(0.05f);
			Assert.Equal(1, arrivals);
			// The arrival is reported and recorded, yet on this level the hero lives.
			Assert.True(pursuit.ReportedArrival);
			Assert.True(Hero.IsAlive);
			// Another quarry clears the report, so arriving there is reported again.
			pursuit.Quarry = GameController.Instance.DummyTarget;
			Assert.False(pursuit.ReportedArrival);
		}

		static string TutorialText()
		{
			return ((SpriteText)Placeholders.Get(ViewManager.Instance.TutorialView, "message")).Text;
		}

		/// <summary>
		/// Looks up "tutorial_Message" + n, e.g. tutorial_Message3 for n = 3, and upper-cases it,
		/// so comparing with TutorialText expects capitals on screen.
		/// </summary>
		static string Step(int n)
		{
			return LocalisationManager.Instance.GetLocalisedText("tutorial_Message" + n).ToUpper();
		}

		/// <summary>Holds the nearest planet on screen that passes the test, at least 40 units from the hero.</summary>
		static Planet HoldNearest(System.Func<Planet, bool> test)
		{
			Planet best = null;
			foreach (Planet p in Object.FindObjectsOfType<Planet>())
			{
				float d = Vector3.Distance(p.transform.position, Hero.transform.position);
				// A planet counts only with its collider on and its renderer seen by an enabled
				// camera. The best distance is recomputed on every comparison, so the nearest
				// qualifying planet wins. If none qualifies, nothing is pressed and null is
				// returned.
				if (p.collider.enabled && p.renderer.isVisible && d > 40 && test(p) && (best == null || d < Vector3.Distance(best.transform.position, Hero.transform.position)))
				{
					best = p;
				}
			}
			if (best != null)
			{
				Hold(best);
			}
			return best;
		}

		/// <summary>
		/// The budget counts rounds of 0.1, not the time each() itself waits. The tap loop's rounds
		/// take 0.2 + 0.4 + 0.1 s, so its budget of 8 allows about 80 rounds, near 56 s of play.
		/// The Assert fails the fact if done is still false.
		/// </summary>
		static void Until(System.Func<bool> done, float seconds, System.Action each)
		{
			for (float t = 0; t < seconds && !done(); t += 0.1f)
			{
				each();
				GameRun.Wait(0.1f);
			}
			Assert.True(done());
		}

		[Fact]
		public void TheTutorialAdvancesOnTapsOrbitAndDirectionsAndMovesOnToLevelOne()
		{
			GameRun.Play(0, false);
			// Played up to the orbit step, then replayed from the pause menu: it starts over and runs through.
			for (int run = 0; run < 2; run++)
			{
				if (run == 1)
				{
					// The second run lets go of any hold, pauses and presses replay, after which
					// the Start button must be offered again.
					GameRun.Do("release");
					Assert.True(GameRun.Press("pauseButton"));
					GameRun.Wait(1);
					Assert.True(GameRun.Press("PauseView/replayButton"));
					GameRun.Wait(2);
				}
				Assert.True(GameRun.Press("startButton"));
				GameRun.Wait(0.7f);
				Assert.Equal(Step(1), TutorialText());

				// Three planets tapped, then one held for a full orbit.
				for (int n = 2; n <= 4; n++)
				{
					// last is read once per message, before its Until. The lambdas capture last
					// and n, which holds because Until finishes before the loop moves on.
					Planet last = Hero.OrbitFocus;
					Until(() => TutorialText() == Step(n), 8, () =>
					{
						GameRun.Do("release");
						GameRun.Wait(0.2f);
						HoldNearest(p => p != last);
						GameRun.Wait(0.4f);
					});
				}
				GameRun.Wait(0.2f);
			}
			// The ring is taken before the orbit step, so the check after it can see its object
			// destroyed through the overloaded ==.
			GameObject ring = ((Component)Placeholders.Get(LevelManager.Instance.CurrentLevel, "circleMesh")).gameObject;
			Planet third = Hero.OrbitFocus;
			Until(() => TutorialText() == Step(5), 12, () =>
			{
				// The hero is released and re-held only while it is free or still on the third
				// planet, so any new hook lasts long enough for a full orbit.
				if (Hero.OrbitFocus == null || Hero.OrbitFocus == third)
				{
					GameRun.Do("release");
					GameRun.Wait(0.2f);
					HoldNearest(p => p != third);
				}
			});
			// The orbit's ring goes with its step.
			Assert.True(ring == null);
			GameRun.Do("release");

			// Right, up and left: each marked planet is flown to and hooked; without one the hero hops on.
			Planet hop = null;
			Until(() => TutorialText() == Step(9), 40, () =>
			{
				GameRun.Do("release");
				GameRun.Wait(0.1f);
				// The planet flagged IsTutorialTarget is the one the current direction marks. The
				// hero is set 70 units from it on the hero's own side, 0.3 s before the hold.
				Planet marked = System.Array.Find(Object.FindObjectsOfType<Planet>(), p => p.IsTutorialTarget);
				if (marked != null)
				{
					Vector3 back = (Hero.transform.position - marked.transform.position).normalized;
					Hero.transform.position = marked.transform.position + back * 70;
					GameRun.Wait(0.3f);
					Hold(marked);
				}
				else
				{
					// ?? keeps the previous hop when nothing qualifies, so the next round still
					// avoids the planet last hooked.
					hop = HoldNearest(p => p != hop) ?? hop;
					GameRun.Wait(0.6f);
				}
				GameRun.Wait(0.3f);
			});

			// The target planet with the animal: flown to, then hooked.
			GameRun.Do("release");
			Planet target = GameController.Instance.Universe.TargetPlanet;
			// The hero starts 100 units from the target along +x. With a budget of 5, the loop
			// below allows about 50 rounds.
			Hero.transform.position = target.transform.position + new Vector3(100, 0, 0);
			GameRun.Wait(0.5f);
			Until(() => TutorialText() == Step(10), 5, () =>
			{
				GameRun.Do("release");
				GameRun.Wait(0.1f);
				Hold(target);
				GameRun.Wait(0.3f);
			});
			// Five seconds on, the game has moved by itself to level 1 in Main, with level 1
			// unlocked.
			GameRun.Wait(5);
			Assert.Equal("Main", Application.loadedLevelName);
			Assert.Equal(1, LevelManager.Instance.CurrentLevelIndex);
			Assert.True(ViewManager.Instance.MissionsView.IsDisplaying);
			Assert.True(LevelManager.Instance.Levels[1].IsUnlocked);
			Assert.DoesNotContain(GameRun.Log, line => line.StartsWith("Exception"));
		}

		/// <summary>Puts a planet of the level's extra type at the boss, where they meet.</summary>
		static void PlanetAtBoss(BossRocket boss, int type)
		{
			Object.Instantiate(LevelManager.Instance.CurrentLevel.ExtraPlanetTypes[type], boss.transform.position, Quaternion.identity);
			GameRun.Wait(0.1f);
		}

		[Fact]
		public void TheBossIsBeatenThroughItsThreePhasesThenTheEndingScreenLeadsToTheCredits()
		{
			GameRun.Play(11);
			GameRun.Wait(1);
			BossRocket boss = ((FinalLevel)LevelManager.Instance.CurrentLevel).BossRocket;
			HealthBar bar = Object.FindObjectOfType<HealthBar>();
			Assert.Equal(BossRocket.ROCKETSTATE.Phase1, boss.RocketState);
			// Kept clear of rockets and of the boss's touch, which kills in the first two phases.
			LevelManager.Instance.CurrentLevel.NrOfRockets = 0;
			Hero.collider.enabled = false;

			// Phase 1: it crashes into pulsars in sight.
			for (int hit = 0; hit < 3; hit++)
			{
				// The boss is set 50 units from the hero along world z and 1 above, and a pulsar
				// is placed on it; 2.1 s follow each hit.
				boss.transform.position = Hero.transform.position + new Vector3(0, 1, 50);
				GameRun.Wait(0.05f);
				PlanetAtBoss(boss, 0);
				GameRun.Wait(2.1f);
			}
			Assert.Equal(BossRocket.ROCKETSTATE.Phase2, boss.RocketState);
			// The bar reads 6 after these three hits, 3 after the next three and 0 after the last
			// three, so each hit costs one life.
			Assert.Equal(6, bar.CurrentLife);

			// Phase 2: ghost blasts of the shield's colour, with the boss held still as after a hit.
			LevelManager.Instance.CurrentLevel.NrOfRockets = 0;
			boss.GetComponent<PursuerAI>().enabled = false;
			boss.rigidbody.velocity = Vector3.zero;
			Shield shield = (Shield)Placeholders.Get(boss, "shield");
			for (int hit = 0; hit < 3; hit++)
			{
				// colorIndex is read from the shield again on every hit, so the blast follows the
				// current colour; colorIndex 2 picks ExtraPlanetTypes[3].
				PlanetGhost ghost = (PlanetGhost)LevelManager.Instance.CurrentLevel.ExtraPlanetTypes[1 + (int)Placeholders.Get(shield, "colorIndex")];
				GameObject blast = (GameObject)Object.Instantiate((GameObject)Placeholders.Get(ghost, "deadlyExplosion"), boss.transform.position, Quaternion.identity);
				blast.GetComponent<DeadlyExplosion>().SetColor(Color.white, (int)Placeholders.Get(ghost, "colourID"));
				GameRun.Wait(0.6f);
			}
			Assert.Equal(BossRocket.ROCKETSTATE.Phase3, boss.RocketState);
			Assert.Equal(3, bar.CurrentLife);

			// Phase 3: frozen by ice, then rammed by the hero.
			Hero.collider.enabled = true;
			for (int hit = 0; hit < 3; hit++)
			{
				// The hero waits 60 units from the boss along -z while the ice freezes it. It is
				// then moved onto the boss, which must be thawed 0.1 s later. The first two rams
				// are followed by 4 s and the last by 0.5 s.
				Hero.transform.position = boss.transform.position + new Vector3(0, 0, -60);
				PlanetAtBoss(boss, 4);
				Assert.True(boss.IsFrozen);
				Hero.transform.position = boss.transform.position;
				GameRun.Wait(0.1f);
				Assert.False(boss.IsFrozen);
				GameRun.Wait(hit < 2 ? 4 : 0.5f);
			}
			Assert.Equal(0, boss.CurrentLife);
			Assert.Equal(0, bar.CurrentLife);

			GameRun.Wait(4);
			Assert.True(boss == null);
			Assert.True(ViewManager.Instance.EndingScreenQuad.Color.a > 0.5f);
			GameRun.Wait(9);
			Assert.Equal(12, LevelManager.Instance.CurrentLevelIndex);
			Assert.True(Object.FindObjectOfType<CreditsView>().IsDisplaying);
			Assert.DoesNotContain(GameRun.Log, line => line.StartsWith("Exception"));
		}

		[Fact]
		public void TheCreditsScrollUpWhileTheHeroHopsPlanetsThenReturnToTheMapAsDoesQuit()
		{
			GameRun.Play(12, false);
			Assert.True(Object.FindObjectOfType<CreditsView>().IsDisplaying);
			GameRun.Wait(1);
			CreditsNameView first = Object.FindObjectOfType<CreditsNameView>();
			// The first name's HUD pixel position is taken one second apart. x must match to one
			// decimal place, xUnit's precision argument, and y must rise by over 100 pixels.
			Vector3 from = GameController.Instance.HudCamera.WorldToScreenPoint(first.transform.position);
			HashSet<Planet> hopped = new HashSet<Planet>();
			for (int i = 0; i < 10; i++)
			{
				GameRun.Wait(0.1f);
				if (Hero.OrbitFocus != null)
				{
					hopped.Add(Hero.OrbitFocus);
				}
			}
			Vector3 to = GameController.Instance.HudCamera.WorldToScreenPoint(first.transform.position);
			Assert.Equal(from.x, to.x, 1);
			Assert.True(to.y > from.y + 100);
			// Up to 200 more tenths of a second while the scene is Main. The guard skips the read
			// once the controller or hero is gone during the scene change.
			for (int i = 0; i < 200 && Application.loadedLevelName == "Main"; i++)
			{
				GameRun.Wait(0.1f);
				if (MonoSingleton<GameController>.IsInitialized && Hero != null && Hero.OrbitFocus != null)
				{
					hopped.Add(Hero.OrbitFocus);
				}
			}
			Assert.True(hopped.Count >= 3);
			Assert.Equal("Map", Application.loadedLevelName);

			GameRun.Play(12, false);
			Assert.True(GameRun.Press("CreditsView/quitButton"));
			GameRun.Wait(1);
			Assert.Equal("Map", Application.loadedLevelName);
		}

		[Fact]
		public void ScoreBubblesAddTheirPointsByCauseAndCombosPayForThreeRocketsOrMore()
		{
			GameRun.Play(1);
			Level level = LevelManager.Instance.CurrentLevel;
			level.NrOfRockets = 0;
			EventManager events = EventManager.Instance;
			events.Enqueue("RocketDestroyed", Pursuer.CauseOfDeath.Mine, Vector3.zero);
			events.Enqueue("RocketDestroyed", Pursuer.CauseOfDeath.Froze, Vector3.zero);
			events.Enqueue("RocketDestroyed", Pursuer.CauseOfDeath.GameOver, Vector3.zero);
			events.Enqueue("RocketDestroyed", Pursuer.CauseOfDeath.Astroshark, Vector3.zero);
			events.Enqueue("HitPlanet", Vector3.zero);
			events.Enqueue("RocketNearMiss");
			// After 0.5 s no points have landed; 2 s later all of them have, 750 in total.
			GameRun.Wait(0.5f);
			// Points land when a bubble reaches the main score.
			Assert.Equal(0, level.CurrentScore.Data);
			GameRun.Wait(2);
			Assert.Equal(200 + 100 + 50 + 400, level.CurrentScore.Data);

			// Three rockets in pursuit: 3 x 10 every five seconds.
			level.NrOfRockets = 3;
			for (int i = 0; i < 3; i++)
			{
				GameController.Instance.SpawnAIOnlyPursuer();
			}
			foreach (Pursuer rocket in Object.FindObjectsOfType<Pursuer>())
			{
				// Adding position minus the hero's position puts each rocket at twice its offset
				// from the hero, so one 30 units away ends 60 away.
				rocket.transform.position += rocket.transform.position - Hero.transform.position;
			}
			// 6.5 s must hold exactly one payment: 750 + 30 = 780, where two would give 810.
			GameRun.Wait(6.5f);
			Assert.Equal(750 + 30, level.CurrentScore.Data);
		}

		[Fact]
		public void ABubbleStillInFlightWhenTheLevelCompletesAddsNoPoints()
		{
			GameRun.Play(1);
			Level level = LevelManager.Instance.CurrentLevel;
			level.NrOfRockets = 0;
			EventManager.Instance.Enqueue("RocketNearMiss");
			GameRun.Wait(2);
			EventManager.Instance.Enqueue("RocketNearMiss");
			GameRun.Wait(0.5f);
			GameRun.Do("debug-complete");
			GameRun.Wait(3);
			// Both scores at 400 show that only the bubble given 2 s landed. The one launched 0.5
			// s before debug-complete added nothing.
			Assert.Equal(400, level.CurrentScore.Data);
			Assert.Equal(400, level.BestScore.Data);
		}

		[Fact]
		public void MissionsCountTheirOwnEventsAndFinishOnTheirRule()
		{
			GameRun.Play(1);
			LevelManager.Instance.CurrentLevel.NrOfRockets = 0;
			List<Mission> missions = LevelManager.Instance.CurrentLevel.Missions;
			EventManager events = EventManager.Instance;
			// Smash 5 planets: each HitPlanet counts, and the count stops at the requirement.
			for (int i = 0; i < 6; i++)
			{
				events.Enqueue("HitPlanet", Vector3.zero);
			}
			// Lure 2 rockets into mines: other causes do not count.
			events.Enqueue("RocketDestroyed", Pursuer.CauseOfDeath.Meteor, Vector3.zero);
			events.Enqueue("RocketDestroyed", Pursuer.CauseOfDeath.Mine, Vector3.zero);
			GameRun.Wait(0.2f);
			Assert.Equal(5, missions[0].ValueCollected);
			Assert.True(missions[0].HasCompleted);
			Assert.False(missions[0].IsActive);
			Assert.Equal(1, missions[2].ValueCollected);
			Assert.False(missions[2].HasCompleted);
			// A field mine (laid at y = 5, above the hero's plane) is armed as the hero passes over
			// it, and then a rocket that reaches it dies by the mine.
			Mine mine = System.Array.Find(Object.FindObjectsOfType<Mine>(), m => m.transform.position.y == 5);
			Vector3 heroWas = Hero.transform.position;
			Hero.transform.position = new Vector3(mine.transform.position.x, heroWas.y, mine.transform.position.z);
			GameRun.Wait(0.1f);
			Assert.Equal(LayerMask.NameToLayer("Mines"), mine.gameObject.layer);
			Hero.transform.position = heroWas;
			LevelManager.Instance.CurrentLevel.NrOfRockets = 1;
			GameController.Instance.SpawnAIOnlyPursuer();
			LevelManager.Instance.CurrentLevel.NrOfRockets = 0;
			Pursuer rocket = Object.FindObjectOfType<Pursuer>();
			rocket.transform.position = new Vector3(mine.transform.position.x, rocket.transform.position.y, mine.transform.position.z);
			GameRun.Wait(0.1f);
			Assert.Equal(2, missions[2].ValueCollected);
			Assert.True(missions[2].HasCompleted);
			// The survival countdown finishes only when its time runs out.
			Assert.False(missions[1].HasCompleted);
			GameRun.Wait(45);
			Assert.True(missions[1].HasCompleted);
			// Survive 2 rockets for 3 seconds, twice: the countdown starts with the second rocket, and a
			// rocket lost on the way stops it; the count goes on following the rockets after a countdown.
			Mission survive = new GameObject("survive").AddComponent<SurviveXRocketsForXTime>().Set("eventId", "SurviveRockets",
				"missionId", "survive", "valueRequired", 2, "rocketsRequired", 2, "countDownTime", 3f);
			survive.IsActive = true;
			Host.Step();
			// Traced through the asserts: two SurviveRockets start a countdown that the lost
			// rocket stops, so the count is 0. One more gives 1. Then two lost rockets and two
			// more SurviveRockets complete the second of the 2 required.
			events.Enqueue("SurviveRockets");
			events.Enqueue("SurviveRockets");
			events.Enqueue("RocketDestroyed", Pursuer.CauseOfDeath.Meteor, Vector3.zero);
			GameRun.Wait(4);
			Assert.Equal(0, survive.ValueCollected);
			events.Enqueue("SurviveRockets");
			GameRun.Wait(4);
			Assert.Equal(1, survive.ValueCollected);
			events.Enqueue("RocketDestroyed", Pursuer.CauseOfDeath.Meteor, Vector3.zero);
			events.Enqueue("RocketDestroyed", Pursuer.CauseOfDeath.Meteor, Vector3.zero);
			events.Enqueue("SurviveRockets");
			events.Enqueue("SurviveRockets");
			GameRun.Wait(4);
			Assert.True(survive.HasCompleted);
			// Through all three ghost planets: one a run, however many ghosts follow.
			Mission ghosts = new GameObject("ghosts").AddComponent<GhostPlanetsMission>().Set("eventId", "GoThroughGhostPlanets",
				"missionId", "ghosts", "valueRequired", 2);
			ghosts.IsActive = true;
			Host.Step();
			// 0, 1, 2 is one full run. The trailing 0 and 1 start a second run that never
			// completes, so the count is 1 of 2.
			foreach (int colour in new[] { 0, 1, 2, 0, 1 })
			{
				events.Enqueue("GoThroughGhostPlanets", colour);
			}
			GameRun.Wait(0.1f);
			Assert.Equal(1, ghosts.ValueCollected);
			Assert.False(ghosts.HasCompleted);

			// Finish with 2 rockets on your tail (level 3) reads the rockets on screen at the finish;
			// finish within 180 seconds (level 10) the time played.
			foreach (int index in new[] { 3, 10 })
			{
				GameRun.Play(index);
				LevelManager.Instance.CurrentLevel.NrOfRockets = 0;
				Mission last = LevelManager.Instance.CurrentLevel.Missions[2];
				// 200 s is over 180, and 1 rocket is short of 2, so the first LevelComplete leaves
				// the mission open. 12 s and 2 rockets meet both rules.
				EventManager.Instance.Enqueue("LevelComplete", 200f, 1);
				GameRun.Wait(0.1f);
				Assert.False(last.HasCompleted);
				EventManager.Instance.Enqueue("LevelComplete", 12f, 2);
				GameRun.Wait(0.1f);
				Assert.True(last.HasCompleted);
			}
		}

		[Fact]
		public void ReachingTheTargetPlanetCompletesTheLevelShowsTheScoreAndUnlocksTheNextLevel()
		{
			GameRun.Play(1);
			Planet target = GameController.Instance.Universe.TargetPlanet;
			Hero.transform.position = target.transform.position;
			GameRun.Wait(0.1f);
			Assert.True(Hero.IsAutoPiloting);
			Assert.True(GameController.Instance.IsGameOver);

			bool animalShown = false;
			// Up to 140 tenths of a second for the complete view; |= keeps a sighting of the
			// animal view from any sample.
			for (int i = 0; i < 140 && !ViewManager.Instance.CompleteLevelView.IsDisplaying; i++)
			{
				GameRun.Wait(0.1f);
				animalShown |= Object.FindObjectOfType<TargetAnimalView>() != null;
			}
			Assert.True(animalShown);
			Assert.True(ViewManager.Instance.CompleteLevelView.IsDisplaying);
			GameRun.Wait(8);
			Level level = LevelManager.Instance.CurrentLevel;
			// The best score must equal this run's score, and level 2 must be unlocked both in
			// memory and under the key 2IsUnlocked, the form StartOnLevel writes.
			Assert.Equal(level.CurrentScore.Data, level.BestScore.Data);
			Assert.True(LevelManager.Instance.Levels[2].IsUnlocked);
			Assert.Equal(1, PlayerPrefs.GetInt("2IsUnlocked"));
			Assert.True(GameRun.Press("nextLevelButton"));
		}

		[Fact]
		public void AMissileArrowBlinksItsRadarForARocketCloseBehindTheHeroAndNotForOneAhead()
		{
			GameRun.Play(1);
			LevelManager.Instance.CurrentLevel.NrOfRockets = 1;
			GameController.Instance.SpawnAIOnlyPursuer();
			LevelManager.Instance.CurrentLevel.NrOfRockets = 0;
			Pursuer rocket = Object.FindObjectOfType<Pursuer>();
			GameRun.Wait(0.1f);
			PackedSprite icon = ((GameObject)Placeholders.Get(rocket.Arrow, "icon")).GetComponent<PackedSprite>();
			// side 1 puts the rocket 400 units ahead and side -1 400 behind. alpha keeps the
			// lowest icon alpha over 15 steps, which must dip below 1 exactly when the rocket is
			// behind.
			foreach (int side in new[] { 1, -1 })
			{
				// 400 units off, out of sight and inside the radar's range.
				rocket.transform.position = Hero.transform.position + Hero.transform.forward * side * 400;
				GameRun.Wait(0.05f);
				float alpha = 1;
				for (int i = 0; i < 15; i++)
				{
					Host.Step();
					alpha = Mathf.Min(alpha, icon.Color.a);
				}
				Assert.Equal(side < 0, alpha < 1);
			}
		}

		[Fact]
		public void AnArmedMineBlastsOnceHoweverManyRocketsRunIntoIt()
		{
			GameRun.Play(1);
			Mine mine = System.Array.Find(Object.FindObjectsOfType<Mine>(), m => m.transform.position.y == 5);
			Vector3 heroWas = Hero.transform.position;
			Hero.transform.position = new Vector3(mine.transform.position.x, heroWas.y, mine.transform.position.z);
			GameRun.Wait(0.1f);
			Hero.transform.position = heroWas;
			LevelManager.Instance.CurrentLevel.NrOfRockets = 2;
			GameController.Instance.SpawnAIOnlyPursuer();
			GameController.Instance.SpawnAIOnlyPursuer();
			LevelManager.Instance.CurrentLevel.NrOfRockets = 0;
			foreach (Pursuer rocket in Object.FindObjectsOfType<Pursuer>())
			{
				rocket.transform.position = new Vector3(mine.transform.position.x, rocket.transform.position.y, mine.transform.position.z);
			}
			// The blast grows by 1.25 a step up to twice its armed size, which takes its reach to 55 units.
			float reach = 0;
			// Keeps the largest collider radius over at most 60 steps, until the mine is
			// destroyed. The cast throws if the collider is not a SphereCollider, and 50 to 56
			// leaves room around 55.
			for (int i = 0; i < 60 && mine != null; i++)
			{
				reach = Mathf.Max(reach, ((SphereCollider)mine.collider).radius);
				Host.Step();
			}
			Assert.True(mine == null);
			Assert.InRange(reach, 50f, 56f);
		}

		[Fact]
		public void ALessThanAchievementIsJudgedWhenTheLevelCompletes()
		{
			GameRun.Play(1);
			LevelManager.Instance.CurrentLevel.NrOfRockets = 0;
			Achievement few = new GameObject("few").AddComponent<Achievement>().Set("achievementId", "few", "eventId", "HitPlanet",
				"numRequired", 2, "numReqType", Achievement.NumReqType.LessThan);
			Achievement none = new GameObject("none").AddComponent<Achievement>().Set("achievementId", "none", "eventId", "HitPlanet",
				"numRequired", 1, "numReqType", Achievement.NumReqType.LessThan);
			Host.Step();
			EventManager.Instance.Enqueue("HitPlanet", Vector3.zero);
			GameRun.Wait(0.1f);
			// few needs fewer than 2 HitPlanet events and none fewer than 1. Before completion few
			// stays open although its count of 1 is already under 2. At completion 1 < 2 passes
			// few, and 1 is not below 1, so none fails.
			Assert.False(few.IsCompleted);
			GameRun.Do("debug-complete");
			GameRun.Wait(0.5f);
			Assert.True(few.IsCompleted);
			Assert.False(none.IsCompleted);
		}

		[Fact]
		public void APulsarWarnsThePlanetsInRangeWithABlinkingOverlayAndPullsThemToItself()
		{
			GameRun.Play(10);
			Level level = LevelManager.Instance.CurrentLevel;
			level.NrOfRockets = 0;
			Hero.collider.enabled = false;
			GameController.Instance.Universe.StopPlanetGeneration();
			GameRun.Do("hold 5 5");
			GameRun.Wait(0.1f);
			GameRun.Do("release");
			GameRun.Wait(1.5f);
			// Far from the world's origin, a pulsar with a planet and a ghost planet in its range (the mines, which it pulls too, kept out).
			Hero.transform.position = new Vector3(3000, Hero.transform.position.y, 0);
			GameRun.Wait(1);
			Vector3 at = Hero.transform.position + Hero.transform.forward * 60;
			at.y = 0;
			foreach (Mine mine in Object.FindObjectsOfType<Mine>())
			{
				mine.collider.enabled = false;
			}
			Planet pulsar = (Planet)Object.Instantiate(level.ExtraPlanetTypes[1], at, Quaternion.identity);
			Planet planet = (Planet)Object.Instantiate(level.CommonPlanetTypes[0], at + new Vector3(0, 0, 100), Quaternion.identity);
			Object.Instantiate(level.ExtraPlanetTypes[2], at + new Vector3(0, 0, -100), Quaternion.identity);
			GameRun.Wait(0.1f);
			Hold(pulsar);
			GameRun.Wait(0.1f);
			Assert.Same(pulsar, Hero.OrbitFocus);
			Vector3 from = planet.transform.position;
			GameRun.Wait(0.3f);
			// Warned, before the pull turns deadly: the overlay fades in, and the planet heads for the pulsar.
			Assert.True(((GameObject)Placeholders.Get(planet, "deadlyPlanet")).GetComponent<PackedSprite>().Color.a > 0.1f);
			Vector3 moved = planet.transform.position - from;
			Assert.True(moved.magnitude > 5);
			Assert.True(Vector3.Angle(moved, pulsar.transform.position - from) < 3);
			Assert.DoesNotContain(GameRun.Log, line => line.StartsWith("Exception"));
		}

		[Fact]
		public void PlanetsAreKeptToHalfAScreenAroundTheViewAndCleanUpStopsPlanetsAndMinesForGood()
		{
			GameRun.Play(1);
			LevelManager.Instance.CurrentLevel.NrOfRockets = 0;
			GameRun.Do("hold 5 5");
			GameRun.Wait(0.1f);
			GameRun.Do("release");
			GameRun.Wait(3);
			// Spawned within half a screen of the view, and culled once further off (the target planet aside).
			Camera camera = GameController.Instance.GameCamera;
			// Planets with isPOI are removed. Each other planet's viewport coordinates must lie
			// within -0.65 to 1.65, which is half a screen past each edge (-0.5 to 1.5) plus 0.15.
			List<Planet> planets = new List<Planet>(Object.FindObjectsOfType<Planet>());
			planets.RemoveAll(p => p.isPOI);
			Assert.NotEmpty(planets);
			foreach (Planet p in planets)
			{
				Vector3 v = camera.WorldToViewportPoint(p.transform.position);
				Assert.InRange(v.x, -0.65f, 1.65f);
				Assert.InRange(v.y, -0.65f, 1.65f);
			}

			UniverseGenerator universe = GameController.Instance.Universe;
			// A full second after both clean-up calls, no planet or mine may exist, so none is
			// made again in that time.
			universe.CleanUpPlanets();
			universe.CleanUpMines();
			GameRun.Wait(1);
			Assert.Empty(Object.FindObjectsOfType<Planet>());
			Assert.Empty(Object.FindObjectsOfType<Mine>());
		}
	}
}
