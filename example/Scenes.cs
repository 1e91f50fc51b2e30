// Stands in for the game's Unity scenes "Load", "Map" and "Main": the objects and components the scripts expect, with placeholder art.
using System.Collections.Generic;
using MelriTix;
using UnityEngine;
using static Placeholders;

public static class Scenes
{
	/// <summary>
	/// Only hands each builder to Host under its scene name; nothing is built here.
	/// </summary>
	public static void Register()
	{
		Host.RegisterScene("Load", BuildLoad);
		Host.RegisterScene("Map", BuildMap);
		Host.RegisterScene("Main", BuildMain);
	}

	/// <summary>Boot, and the managers under SingletonManager, which keeps them across scenes.</summary>
	static void BuildLoad()
	{
		// Each manager is made as a child of this object's transform t, so the managers share this
		// parent's lifetime.
		GameObject singletons = new GameObject("SingletonManager");
		singletons.AddComponent<SingletonManager>();
		Transform t = singletons.transform;
		Manager<EventManager>(t).Set("possibleEventIds", Levels.EventIds);
		Manager<PersistanceManager>(t);
		Manager<LevelManager>(t).Set("levelsPrefabs", Levels.Build());
		Manager<Settings>(t);
		Manager<LocalisationManager>(t);
		Manager<SoundManager>(t).Set("planetExplodedSounds", new AudioClip[] { Clip("PlanetExploded") });
		Manager<AnalyticsManager>(t);
		Manager<SocialPlatformsManager>(t);
		// Kept in a local because the achievement list is built under this manager's own transform
		// before being set on it.
		AchievementManager achievements = Manager<AchievementManager>(t);
		achievements.Set("achievements", Levels.Achievements(achievements.transform));
		Manager<LeaderboardManager>(t);
		// Runs once the whole manager hierarchy exists and every manager's fields are set.
		Fill(singletons);
		// Boot is made last, on its own object outside SingletonManager, after every manager
		// exists.
		new GameObject("Boot").AddComponent<Boot>();
	}

	/// <summary>The level map: one planet button per level in a scroll list, the hero, the map view and its menus.</summary>
	static void BuildMap()
	{
		Camera cam = GameCamera();
		Camera hud = HudCamera();
		Transform ui = hud.transform.parent;
		UIScrollList list = new GameObject("MapList").AddComponent<UIScrollList>();
		// Thirteen level items. The arrays buttons and planets and list.sceneItems share index i,
		// so entry i of each is the same object.
		int count = 13;
		UIListButton[] buttons = new UIListButton[count];
		Planet[] planets = new Planet[count];
		list.sceneItems = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			GameObject go = Child("Level" + i, list.transform, typeof(SphereCollider));
			// Levels sit 200 units apart along x: level 0 at x=0, level 12 at x=2400.
			go.transform.localPosition = new Vector3(i * 200, 0, 0);
			go.tag = Settings.kLevelTag;
			go.layer = Prefabs.Layer("Planets");
			go.AddComponent<PackedSprite>().SetSize(40, 40);
			buttons[i] = go.AddComponent<UIListButton>();
			planets[i] = go.AddComponent<Planet>();
			list.sceneItems[i] = go;
		}

		MapView view = Add<MapView>("MapView", ui);
		GameObject scoreBox = Child("ScoreBox", view.transform);
		ScoreView score = Add<ScoreView>("Score", scoreBox.transform);
		// This score shows the best score, written into a SpriteText on the score's own object.
		score.Set("scoreType", ScoreView.ScoreType.BestScore, "scoreText", score.gameObject.AddComponent<SpriteText>());
		// Both settings menus are built: the Android one active, and the iPhone one made inactive
		// by Menu.
		view.Set("missionStars", Row("Star", view.transform, 3), "titleBoxSize", Sprite("TitleBox", view.transform, 40, 8), "score", score,
			"settingsAndroidMenu", Menu<SettingsMenuAndroid>(ui, true, "soundButton", "Sound", "creditsButton", "Credits", "facebookButton", "Facebook", "unit9Button", "Studio", "resetButton", "Reset"),
			"settingsIphoneMenu", Menu<SettingsMenu>(ui, false, "soundButton", "Sound", "gcButton", "GameCenter", "creditsButton", "Credits", "facebookButton", "Facebook", "unit9Button", "Studio", "resetButton", "Reset"));
		Add<DonationView>("DonationView", ui);
		view.Set("hideOnInit", false);

		GameObject root = new GameObject("MapRoot");
		// Distance 5 puts this black quad in front of the background at 60. With the camera at
		// y=40 looking down, they land at world y=35 and y=-20.
		GameObject mask = Quad("SolidBackground", cam, 5, Color.black).gameObject;
		GameObject lockIcon = Host.CreatePrefab("Lock");
		lockIcon.AddComponent<PackedSprite>().SetSize(12, 12);
		// The mask goes in twice, as the object and as its ScreenQuad. The buttons and planets
		// arrays are the ones filled in the loop above.
		Add<MapController>("MapController", root.transform).Set("gameCamera", cam, "hudCamera", hud, "lockIconPrefab", Look(lockIcon),
			"heroPrefab", Prefabs.Hero(), "mapView", view, "mapList", list, "solidBackground", mask, "solidBackgroundQuad", mask.GetComponent<ScreenQuad>(),
			"levelSelectButtons", buttons, "planets", planets);
		Quad("Background", cam, 60, new Color(0.1f, 0.1f, 0.25f));
		// The fills run after every object of the scene exists and its fields are set.
		Fill(root);
		Fill(ui.gameObject);
		Fill(list.gameObject);
		// Done after the fills, so the locked-level message starts hidden.
		view.LevelLockedMessage.gameObject.SetActive(false);
	}

	/// <summary>The level being played: game controller, views, score, cameras and background quads.</summary>
	static void BuildMain()
	{
		// The game controller starts before the views (the scene's script order): its Start shows the
		// missions view before that view's own Start would hide it and its missions.
		GameObject managers = new GameObject("GameManagers");
		GameController game = Add<GameController>("GameController", managers.transform);
		Camera cam = GameCamera();
		Camera hud = HudCamera();
		Transform ui = hud.transform.parent;
		// Distances from the game camera order the layers, nearest first: solid 5, mask 6, ending
		// 50, stars 55, background 60.
		ScreenQuad background = Quad("Background", cam, 60, Color.white);
		ScreenQuad stars = Quad("StarsBackground", cam, 55, Color.white);
		ScreenQuad solid = Quad("SolidBackground", cam, 5, Color.black);
		ScreenQuad mask = Quad("BackgroundMask", cam, 6, Color.clear);
		ScreenQuad ending = Quad("EndingScreen", cam, 50, Color.clear);

		GameObject mainScore = Child("MainScore", ui);
		// The in-game score shows the current score. Its object is also given to MainView and, as
		// a transform, to ScoreController.
		ScoreView scoreView = mainScore.AddComponent<ScoreView>().Set("scoreType", ScoreView.ScoreType.CurrentScore, "scoreText", mainScore.AddComponent<SpriteText>());
		MainView main = Add<MainView>("MainView", ui).Set("mainScore", mainScore);
		PauseView pause = Add<PauseView>("PauseView", ui);
		// The pause view, like the missions and level-complete views, gets its own mission rows
		// and background boxes.
		pause.Set("missionsContainer", Missions(pause.transform), "backgroundBoxes", Boxes(pause.transform),
			"settingsAndroidMenu", Menu<SettingsPauseMenuAndroid>(pause.transform, true, "soundButton", "Sound", "facebookButton", "Facebook", "unit9Button", "Studio"),
			"settingsIphoneMenu", Menu<SettingsPauseMenu>(pause.transform, false, "soundButton", "Sound", "gcButton", "GameCenter", "facebookButton", "Facebook", "unit9Button", "Studio"));
		MissionsView missions = Add<MissionsView>("MissionsView", ui);
		missions.Set("missionsContainer", Missions(missions.transform), "backgroundBoxes", Boxes(missions.transform));
		LevelCompleteView complete = Add<LevelCompleteView>("LevelCompleteView", ui);
		complete.Set("missionsContainer", Missions(complete.transform), "backgroundBoxes", Boxes(complete.transform),
			"starGlitterPrefab", Glitter("StarGlitter"), "highScoreGlitterPrefab", Glitter("HighScoreGlitter"));
		GameOverView gameOver = Add<GameOverView>("GameOverView", ui);
		gameOver.Set("failTitle", Add<SpriteText>("FailTitle", Child("FailBox", gameOver.transform).transform),
			"score", Add<SpriteText>("Score", Child("ScoreBox", gameOver.transform).transform));
		CreditsView credits = Add<CreditsView>("CreditsView", ui);
		TutorialView tutorial = Add<TutorialView>("TutorialView", ui);
		tutorial.Set("titleBoxSize", Sprite("TitleBox", tutorial.transform, 40, 8));
		EventFeedbackView feedback = Add<EventFeedbackView>("EventFeedbackView", ui);
		feedback.Set("eventFeedBackBox", Sprite("FeedbackBox", feedback.transform, 40, 8));

		// ViewManager gets every view, and each quad both as a GameObject and as its ScreenQuad.
		Add<ViewManager>("ViewManager", managers.transform).Set("mainView", main, "pauseView", pause, "missionsView", missions,
			"completeLevelView", complete, "gameOverView", gameOver, "creditsView", credits, "tutorialView", tutorial,
			"background", background.gameObject, "solidBackground", solid.gameObject, "backgroundMask", mask.gameObject,
			"backgroundQuad", background, "starsBackgroundQuad", stars, "solidBackgroundQuad", solid, "backgroundMaskQuad", mask, "endingScreenQuad", ending);
		Add<ScoreController>("ScoreController", managers.transform).Set("mainScorePos", mainScore.transform);
		// CameraUtil measures the HUD camera here, not the game camera, so its edges are in HUD
		// units (orthographic size 32).
		Add<CameraUtil>("CameraUtil", managers.transform).Set("viewCamera", hud);
		// Filled after the views and managers exist. pursuerPrefab is an array holding one rocket.
		game.Set("gameCamera", cam, "hudCamera", hud, "heroPrefab", Prefabs.Hero(),
			"pursuerPrefab", new Pursuer[] { Prefabs.Rocket() }, "universePrefab", Prefabs.Universe(), "cometPrefab", Prefabs.Comet(),
			"explosionPrefab", Prefabs.Explosion(), "targetViewPrefab", Prefabs.TargetView(), "bossRocketPrefab", Prefabs.BossRocket());
		Fill(ui.gameObject);
		Fill(managers);
	}

	static T Manager<T>(Transform parent) where T : Component
	{
		// One object per manager, named after its type (for example EventManager). Returning the
		// component lets callers chain Set.
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>The game camera: orthographic, top-down at y=40, so screen x is world x and screen y is world z.</summary>
	static Camera GameCamera()
	{
		GameObject go = new GameObject("GameCamera");
		// The MainCamera tag makes Camera.main return this camera, which CameraUtil falls back to
		// when its viewCamera is unset.
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0, 40, 0);
		go.transform.rotation = Quaternion.Euler(90, 0, 0);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		// Orthographic size 80 shows world z from -80 to 80 at the centre, with a width set by the
		// aspect ratio.
		cam.orthographicSize = 80;
		return cam;
	}

	/// <summary>The interface camera, far above the game; the views go under "HUD", its parent, in front of it.</summary>
	static Camera HudCamera()
	{
		GameObject ui = new GameObject("HUD");
		// The HUD root sits at y=450 and its camera at y=500, looking down with far plane 100. It
		// sees roughly y 400 to 500: the views under HUD, but not the game at y=40 and below.
		ui.transform.position = new Vector3(0, 450, 0);
		GameObject go = new GameObject("HudCamera");
		go.transform.parent = ui.transform;
		go.transform.position = new Vector3(0, 500, 0);
		go.transform.rotation = Quaternion.Euler(90, 0, 0);
		Camera cam = go.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 32;
		cam.farClipPlane = 100;
		// Depth 1 renders this camera after cameras of lower depth, over the game view.
		cam.depth = 1;
		return cam;
	}

	/// <summary>A full-screen quad in front of the camera, at the given distance.</summary>
	static ScreenQuad Quad(string name, Camera cam, float distance, Color colour)
	{
		GameObject go = Child(name, cam.transform, typeof(MeshFilter));
		// The camera looks along its local z, so distance is how far below the camera the quad
		// lies.
		go.transform.localPosition = new Vector3(0, 0, distance);
		ScreenQuad quad = go.AddComponent<ScreenQuad>();
		quad.renderCamera = cam;
		quad.Color = colour;
		return quad;
	}

	static PackedSprite[] Row(string name, Transform parent, int count)
	{
		PackedSprite[] row = new PackedSprite[count];
		for (int i = 0; i < count; i++)
		{
			row[i] = Sprite(name + i, parent, 4, 4);
			// x = i*5-5 gives -5, 0 and 5 for three sprites, which is centred on the parent only
			// when count is 3.
			row[i].transform.localPosition = new Vector3(i * 5 - 5, 0, -6);
		}
		return row;
	}

	/// <summary>The three background boxes of a panel; the middle one has an inner box.</summary>
	static GameObject[] Boxes(Transform parent)
	{
		GameObject[] boxes = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			boxes[i] = Sprite("Box" + i, parent, 50, 12).gameObject;
		}
		// Only the middle box gets the 46 by 10 inner box, 4 units smaller in width and 2 in
		// height than the 50 by 12 boxes.
		Sprite("Inner", boxes[1].transform, 46, 10);
		return boxes;
	}

	/// <summary>Three mission rows (star and text each, filled by the filler).</summary>
	static MissionsContainer Missions(Transform parent)
	{
		MissionsContainer box = Add<MissionsContainer>("Missions", parent);
		List<MissionItemView> rows = new List<MissionItemView>();
		for (int i = 0; i < 3; i++)
		{
			rows.Add(Add<MissionItemView>("Mission" + i, box.transform));
			// Rows sit at z 6, 0 and -6, top to bottom in the top-down view.
			rows[i].transform.localPosition = new Vector3(0, 0, 6 - i * 6);
		}
		// Set returns the container, so the rows are assigned and the container returned in one
		// step.
		return box.Set("missionItems", rows);
	}

	static GameObject Glitter(string name)
	{
		GameObject go = Host.CreatePrefab(name);
		go.AddComponent<ParticleSystem>();
		return Look(go);
	}

	/// <summary>
	/// A settings menu: the gear button carrying T, and its item buttons (named Settings + item) set to
	/// T's "buttons" in order and to the named fields. An inactive menu stays as it is.
	/// </summary>
	static T Menu<T>(Transform parent, bool active, params string[] fieldsAndItems) where T : Component
	{
		// An inactive menu's gear is named SettingsButtonOther and is deactivated at once.
		GameObject gear = Child(active ? "SettingsButton" : "SettingsButtonOther", parent, typeof(UIButton));
		gear.SetActive(active);
		T menu = gear.AddComponent<T>();
		// Arguments come in pairs, field name then item; integer division drops a trailing
		// unpaired name.
		UIButton[] buttons = new UIButton[fieldsAndItems.Length / 2];
		for (int i = 0; i < buttons.Length; i++)
		{
			string item = fieldsAndItems[i * 2 + 1];
			// Example: the pair soundButton, Sound makes child SettingsSound at z -8 and sets the
			// menu's soundButton field. The Facebook item gets a FacebookButton in place of
			// ButtonWithFadingText, and its field gets whatever GetComponent<ButtonWithFadingText>
			// finds on that object.
			GameObject go = Child("Settings" + item, gear.transform, typeof(UIButton), item == "Facebook" ? typeof(FacebookButton) : typeof(ButtonWithFadingText));
			// Each item sits 8 units further down in z: -8, -16, -24 and so on.
			go.transform.localPosition = new Vector3(0, 0, -8 * (i + 1));
			buttons[i] = go.GetComponent<UIButton>();
			menu.Set(fieldsAndItems[i * 2], go.GetComponent<ButtonWithFadingText>());
		}
		// The buttons array keeps the order of the arguments.
		return menu.Set("buttons", buttons);
	}
}
