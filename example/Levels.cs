// Stands in for the game's data set in the Unity inspector: the 13 level prefabs with their missions, the achievements, and the event ids the EventManager accepts.
using System.Collections.Generic;
using UnityEngine;
using static Placeholders;

/// <summary>
/// Builds the templates of every level and of the achievements. Build makes the planet templates
/// once and shares them between levels, then builds one prefab per level index, from 0 to 12, in
/// list order. Begin stores the new level object in the static field current, and Level&lt;T&gt;
/// and M attach the level component and its missions to it. Because C# evaluates arguments left to
/// right, each Begin(n) call runs before the mission arguments that follow it. Play adds the music
/// type to the level component, and Fill sets whatever references are still null. Achievements
/// makes its objects under a parent that the caller gives.
/// </summary>
public static class Levels
{
	/// <summary>Every id that the code enqueues or handles, so that AddHandler never throws.</summary>
	public static readonly string[] EventIds =
	{
		"AsteroidReleased", "AsteroidSelected", "AsteroidsCollided", "AstroFrozen", "BossRocketHit", "CometSpawned",
		"FinishedCredits", "FreezeRocket", "FrozenEffectOver", "GameOver", "GameStarted", "GoThroughGhostPlanets",
		"HitIcePlanetWhileFrozen", "HitPlanet", "HitTargetPlanet", "InitialiseCredits", "InitialiseTutorial",
		"LevelComplete", "MineActivated", "MineGroupCollected", "MineGroupWithPlanet", "MissionComplete",
		"MultipleNearMiss", "NewHighScore", "NotAtMaxSpeed", "OrbitDebris", "PlanetCrumbled", "PlanetHitWhileOrbiting",
		"PulsarAttract", "PulsarReleased", "Quit", "RocketDestroyed", "RocketNearMiss", "RocketsDestroyedByMineAch",
		"SunNearMiss", "SurviveRockets", "SwitchState", "TapGhostPlanets"
	};

	/// <summary>
	/// One background colour per level, read as colours[index] in Level&lt;T&gt;, so its 13 entries
	/// match indices 0 to 12. A higher index throws IndexOutOfRangeException, and the boss tint
	/// reuses entry 11.
	/// </summary>
	static readonly Color[] colours =
	{
		new Color(0.2f, 0.3f, 0.6f), new Color(0.1f, 0.4f, 0.5f), new Color(0.4f, 0.2f, 0.5f), new Color(0.5f, 0.7f, 0.9f),
		new Color(0.4f, 0.3f, 0.2f), new Color(0.7f, 0.3f, 0.1f), new Color(0.3f, 0.3f, 0.3f), new Color(0.2f, 0.1f, 0.4f),
		new Color(0.1f, 0.5f, 0.4f), new Color(0.1f, 0.1f, 0.3f), new Color(0.05f, 0.05f, 0.15f), new Color(0.5f, 0.1f, 0.1f),
		new Color(0.1f, 0.1f, 0.1f)
	};

	/// <summary>The level prefabs handed to LevelManager: 0 tutorial, 1-10 play levels (3 the ice level), 11 boss, 12 credits.</summary>
	public static List<Level> Build()
	{
		// Each template below is created once and used by reference in every level that lists it,
		// so a change to one of them shows in all those levels.
		Planet planet = Prefabs.Planet<Planet>("Planet", "GamePlanet", 30);
		Planet small = Prefabs.Planet<Planet>("SmallPlanet", "GamePlanet", 20);
		Planet crumbling = Prefabs.Crumbling();
		Planet asteroid = Prefabs.Planet<PlanetAsteroid>("Asteroid", "Asteroid", 24);
		Planet ice = Prefabs.Ice();
		Planet sun = Prefabs.Sun();
		Planet pulsar = Prefabs.Pulsar();
		Planet debris = Prefabs.DebrisPlanet();
		Planet mines = Prefabs.MinesPlanet();
		// The fields after the size set colliderSize to 0.3f on the PlanetCollider component
		// through Set.
		Planet ringed = Prefabs.Planet<PlanetCollider>("RingedPlanet", "GamePlanet", 40, "colliderSize", 0.3f);
		// The ghosts have colour ids 0, 1 and 2 in this order, and the boss level picks them out
		// by index.
		Planet[] ghosts = { Prefabs.Ghost(0, Color.green), Prefabs.Ghost(1, new Color(1, 0, 1)), Prefabs.Ghost(2, Color.cyan) };
		GameObject target = Prefabs.Target().gameObject;
		GameObject animal = Prefabs.Animal();
		Planet[] common = { planet, small };

		List<Level> levels = new List<Level>();
		// The tutorial passes 0 rockets, false for mines, a target distance of 600 and no
		// missions, so its mission list is empty.
		Level tutorial = Level<Tutorial>(Begin(0), target, animal, new Planet[] { planet }, new Planet[0], 0, false, 600);
		// The tutorial level gets its own rocket template.
		tutorial.Set("rocketPrefab", Prefabs.Rocket().gameObject);
		levels.Add(Fill(tutorial.gameObject).GetComponent<Level>());

		// Level 1 has 2 rockets, a target distance of 1500 and slow music. Its missions are
		// created under the Level1 object because Begin(1) has already run by the time M is
		// evaluated.
		levels.Add(Play(Begin(1), target, animal, common, new[] { crumbling }, 2, 1500, LevelMusicType.Slow,
			M<Mission>("l1_smash", "HitPlanet", 5),
			Survive("l1_survive", 45),
			M<DestroyRockets>("l1_mines", "RocketDestroyed", 2, "deathId", Pursuer.CauseOfDeath.Mine)));
		levels.Add(Play(Begin(2), target, animal, common, new[] { mines }, 3, 1800, LevelMusicType.Slow,
			M<Mission>("l2_arm", "MineActivated", 10),
			M<Mission>("l2_rings", "MineGroupCollected", 1),
			M<DestroyRocketsWithinTime>("l2_chain", "RocketDestroyed", 1, "rocketsRequired", 2, "countDownTime", 3f, "deathId", Pursuer.CauseOfDeath.Mine)));
		levels.Add(Play(Begin(3), target, animal, common, new[] { ice }, 3, 1800, LevelMusicType.Medium,
			M<FreezeRocketsAtOnce>("l3_freeze", "FreezeRocket", 1, "numberRequired", 2),
			M<DestroyRockets>("l3_shatter", "RocketDestroyed", 3, "deathId", Pursuer.CauseOfDeath.Froze),
			M<FinishWithXPursuers>("l3_tail", "LevelComplete", 2)));
		levels.Add(Play(Begin(4), target, animal, common, new[] { asteroid }, 3, 2000, LevelMusicType.Medium,
			M<FlyOnAsteroidForXTime>("l4_ride", "AsteroidSelected", 1, "countDownTime", 5f),
			M<DestroyRockets>("l4_smash", "RocketDestroyed", 3, "deathId", Pursuer.CauseOfDeath.Meteor),
			M<Mission>("l4_collide", "AsteroidsCollided", 1)));
		levels.Add(Play(Begin(5), target, animal, common, new[] { sun }, 4, 2000, LevelMusicType.Medium,
			M<Mission>("l5_skim", "SunNearMiss", 3),
			M<DestroyRockets>("l5_burn", "RocketDestroyed", 3, "deathId", Pursuer.CauseOfDeath.Sun),
			M<MultipleNearMiss>("l5_dodge", "MultipleNearMiss", 1, "rocketsRequired", 2, "countDownTime", 3f)));
		levels.Add(Play(Begin(6), target, animal, common, new[] { crumbling, debris }, 4, 2200, LevelMusicType.Medium,
			M<Mission>("l6_crumble", "PlanetCrumbled", 5),
			M<DestroyRockets>("l6_debris", "RocketDestroyed", 2, "deathId", Pursuer.CauseOfDeath.Debris),
			M<DestroyPlanetsWithinTime>("l6_smash", "HitPlanet", 1, "planetsRequired", 3, "countDownTime", 5f)));
		levels.Add(Play(Begin(7), target, animal, common, new[] { pulsar }, 4, 2200, LevelMusicType.Fast,
			M<OrbitOnPulsarForXTime>("l7_orbit", "PulsarAttract", 1, "countDownTime", 3f),
			M<DestroyRockets>("l7_pull", "RocketDestroyed", 3, "deathId", Pursuer.CauseOfDeath.DeadlyPlanet),
			M<Mission>("l7_waves", "PulsarAttract", 3)));
		levels.Add(Play(Begin(8), target, animal, common, ghosts, 5, 2400, LevelMusicType.Fast,
			M<GhostPlanetsMission>("l8_ghosts", "GoThroughGhostPlanets", 1),
			M<Mission>("l8_burst", "TapGhostPlanets", 5),
			M<DestroyRockets>("l8_blast", "RocketDestroyed", 3, "deathId", Pursuer.CauseOfDeath.DeadlyExplosion)));
		// This level keeps the planet and the ringed planet as its common types instead of common,
		// and adds the asteroid and the sun as extras.
		Level comets = Play(Begin(9), target, animal, new[] { planet, ringed }, new[] { asteroid, sun }, 5, 2600, LevelMusicType.Fast,
			M<Mission>("l9_comets", "CometSpawned", 3),
			M<DestroyRocketsWithinTime>("l9_rockets", "RocketDestroyed", 1, "rocketsRequired", 3, "countDownTime", 5f, "noSpecificDeathReq", true),
			M<CountdownMissionWithEvent>("l9_careful", "PlanetHitWhileOrbiting", 1, "countDownTime", 45f, "missionType", MissionType.LessThan));
		// spawnComets is set before the level is added, so the level in the list already has it.
		levels.Add(comets.Set("spawnComets", true));
		// Level 10 has the most extra planet types of the play levels (5) and the most rockets
		// (6).
		levels.Add(Play(Begin(10), target, animal, common, new[] { ice, pulsar, ghosts[0], debris, asteroid }, 6, 3000, LevelMusicType.Fast,
			M<Mission>("l10_nearmiss", "RocketNearMiss", 10),
			M<DestroyRockets>("l10_destroy", "RocketDestroyed", 10, "noSpecificDeathReq", true),
			M<FinishLevelWithinTimeX>("l10_fast", "LevelComplete", 180, "missionType", MissionType.LessThan)));

		// The boss level spawns extra planets by index ranges per boss phase: [0] a pulsar, whose pull hurts the boss; [1..3] the ghosts, whose blasts break a shield of their colour; [4] ice, which freezes it.
		Level boss = Level<FinalLevel>(Begin(11), target, animal, common, new[] { pulsar, ghosts[0], ghosts[1], ghosts[2], ice }, 3, true, 3000,
			M<Mission>("l11_hit", "BossRocketHit", 5),
			M<DestroyRockets>("l11_destroy", "RocketDestroyed", 5, "noSpecificDeathReq", true),
			Survive("l11_survive", 90));
		// The boss health bar template holds nine dot sprites.
		GameObject dots = Host.CreatePrefab("HealthBar");
		PackedSprite[] healthDots = new PackedSprite[9];
		for (int i = 0; i < healthDots.Length; i++)
		{
			// Each dot is 3 by 3 units.
			healthDots[i] = Sprite("Dot" + i, dots.transform, 3, 3);
			// x = i * 4 - 16 places the dots from -16 (i = 0) to 16 (i = 8), 4 units apart and
			// centred on 0, which leaves a 1-unit gap between 3-unit dots.
			healthDots[i].transform.localPosition = new Vector3(i * 4 - 16, 0, 0);
		}
		// The boss level is built with Level<FinalLevel> and not with Play, so its music type is
		// set here along with the boss rocket, the health bar and three tint colours. The
		// HealthBar component goes on the dots object and receives the dot array.
		boss.Set("bossRocketPrefab", Prefabs.BossRocket().GetComponent<BossRocket>(), "healthBarPrefab", dots.AddComponent<HealthBar>().Set("healthDots", healthDots),
			"tintColors", new Color[] { colours[11], new Color(0.6f, 0.3f, 0.1f), new Color(0.7f, 0.1f, 0.1f) }, "musicType", LevelMusicType.Fast);
		levels.Add(Fill(boss.gameObject).GetComponent<Level>());

		// Credits use a single credits planet, with no extra planets, no rockets and no mines.
		Level credits = Level<Credits>(Begin(12), target, animal, new Planet[] { Prefabs.CreditsPlanet() }, new Planet[0], 0, false, 600);
		// CreditsLine returns the base type, so the icon entry, a CreditsUnit9Icon, fits in the
		// CreditsNameView array.
		credits.Set("creditsViewPrefab", new CreditsNameView[] { CreditsLine<CreditsNameView>("CreditsName"), CreditsLine<CreditsNameView>("CreditsTitle"), CreditsLine<CreditsUnit9Icon>("CreditsIcon") });
		levels.Add(Fill(credits.gameObject).GetComponent<Level>());
		// The list order is the level index, from 0 to 12.
		return levels;
	}

	/// <summary>
	/// The level object being built, shared by Begin, Level&lt;T&gt; and M. It is null until the
	/// first Begin call, so calling M before that call throws NullReferenceException.
	/// </summary>
	static GameObject current;

	/// <summary>Starts a level prefab; the missions built next (the following arguments) go under it.</summary>
	static int Begin(int index)
	{
		// Each call replaces current, so a later Begin redirects every mission built after it.
		current = Host.CreatePrefab("Level" + index);
		// The index is returned so that Begin(n) can itself be the index argument.
		return index;
	}

	/// <summary>
	/// Every play level spawns mines and uses the base Level component. The music type is the only
	/// setting added beyond Level&lt;T&gt;.
	/// </summary>
	static Level Play(int index, GameObject target, GameObject animal, Planet[] common, Planet[] extra, int rockets, float distance, LevelMusicType music, params Mission[] missions)
	{
		Level level = Level<Level>(index, target, animal, common, extra, rockets, true, distance, missions).Set("musicType", music);
		return Fill(level.gameObject).GetComponent<Level>();
	}

	/// <summary>
	/// Tuning grows with the index. Level 0 gets heroSpeed 115, rocketMaxSpeed 105,
	/// rocketsSpawnTime 9 and rocketSpeedFactor 0.1. Level 10 gets 125, 125, 5 and 0.3. Level 12
	/// gets 127, 129, 4.2 and 0.34.
	/// </summary>
	static Level Level<T>(int index, GameObject target, GameObject animal, Planet[] common, Planet[] extra, int rockets, bool mines, float distance, params Mission[] missions) where T : Level
	{
		// Set converts a value with Convert.ChangeType when it does not match the field type, so
		// these int expressions also fit float fields. The missions array is copied into a new
		// list, and an empty params array gives an empty list.
		return current.AddComponent<T>().Set("levelIndex", index, "heroSpeed", 115 + index, "nrOfRockets", rockets, "spawnMines", mines,
			"rocketMaxSpeed", 105 + index * 2, "rocketsSpawnTime", 9f - index * 0.4f, "rocketSpawnDelay", 3f, "rocketSpeedFactor", 0.1f + index * 0.02f,
			"spawnProbability", 0.3f, "targetDistance", distance, "trailOffset", 2f, "cameraSize", 80f, "commonPlanetTypes", common,
			"extraPlanetTypes", extra, "missions", new List<Mission>(missions), "backgroundColour", colours[index],
			"missionViewPlanet", target, "animal", animal);
	}

	/// <summary>A mission object; its id is also its localisation key. Fields after the requirement are name, value pairs.</summary>
	static Mission M<T>(string id, string eventId, int required, params object[] fields) where T : Mission
	{
		// The mission object is named after its id and placed under current. The defaults are set
		// first and the fields are applied after them, so a field can override missionType. A
		// field name that does not exist throws MissingFieldException.
		return Add<T>(id, current.transform).Set("missionId", id, "eventId", eventId, "valueRequired", required, "missionType", MissionType.MoreThan).Set(fields);
	}

	/// <summary>Survive the countdown. GameStarted is queued before the level activates its missions, so only the finished countdown counts.</summary>
	static Mission Survive(string id, float seconds)
	{
		// A CountdownMission on GameStarted with 1 required, plus the countdown length in seconds.
		return M<CountdownMission>(id, "GameStarted", 1, "countDownTime", seconds);
	}

	/// <summary>A credits entry. A name faces the interface camera, which looks down, so its local up (the way it scrolls) is up the screen; the icon scrolls along its forward, which already is.</summary>
	static CreditsNameView CreditsLine<T>(string name) where T : CreditsNameView
	{
		// Each entry gets its own template object.
		GameObject go = Host.CreatePrefab(name);
		// Only the exact base type is rotated. Subclasses such as the icon keep their orientation.
		if (typeof(T) == typeof(CreditsNameView))
		{
			// A 90-degree turn about the x axis.
			go.transform.rotation = Quaternion.Euler(90, 0, 0);
		}
		go.AddComponent<T>();
		// GetComponent<CreditsNameView> finds the T just added, because T derives from it.
		return Fill(go).GetComponent<CreditsNameView>();
	}

	/// <summary>The achievements, as children of the AchievementManager object.</summary>
	public static List<Achievement> Achievements(Transform parent)
	{
		// Most entries need a count of their event, and some add a countdown or a death cause.
		// Counts of 25, 50 and 100 are paired with isCrossSesssion set to true.
		return new List<Achievement>
		{
			Ach<TutorialInXSecsAch>(parent, "tutorial_fast", "LevelComplete", 90),
			Ach<CompleteAllMissionsAch>(parent, "all_missions", "MissionComplete", 1),
			Ach<FoundLaikaAch>(parent, "last_animal", "LevelComplete", 1),
			Ach<DestroyXRocketsWithinTimeAch>(parent, "mine_chain", "RocketDestroyed", 3, "countDownTime", 3f, "deathId", Pursuer.CauseOfDeath.Mine),
			Ach<XEventsWithinTimeAch>(parent, "near_misses", "RocketNearMiss", 3, "countDownTime", 5f),
			Ach<Achievement>(parent, "crumbler", "PlanetCrumbled", 25, "isCrossSesssion", true),
			Ach<Achievement>(parent, "mine_layer", "MineActivated", 50, "isCrossSesssion", true),
			Ach<Achievement>(parent, "planet_smasher", "HitPlanet", 100, "isCrossSesssion", true),
			Ach<Achievement>(parent, "sunburn", "SunNearMiss", 1),
			Ach<Achievement>(parent, "frozen", "AstroFrozen", 1),
			Ach<Achievement>(parent, "mine_trap", "RocketsDestroyedByMineAch", 1),
			Ach<Achievement>(parent, "steady", "PlanetHitWhileOrbiting", 0, "numReqType", Achievement.NumReqType.Exactly)
		};
	}

	/// <summary>
	/// Same pattern as M: defaults first, then the name and value pairs, under the given parent.
	/// </summary>
	static Achievement Ach<T>(Transform parent, string id, string eventId, int required, params object[] fields) where T : Achievement
	{
		// The id fills achievementId, the object name and fbAchievementId alike.
		return Add<T>(id, parent).Set("achievementId", id, "eventId", eventId, "fbAchievementId", id, "numRequired", required).Set(fields);
	}
}
