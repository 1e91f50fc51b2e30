/*
 * Runs one play session as a scene-wide singleton. Start picks the tutorial, restart, credits or
 * missions entry path. InitialiseLevel builds the universe, places the camera over the starting
 * planet, wires the timer's custom interval to rocket spawning and spawns the hero a tenth of a
 * second later. StartLevel begins timing, mine, rocket and comet spawning, while FixedUpdate moves
 * the camera and ticks the timer. CompleteLevel and GameOver end the session by dropping the timer
 * and pending invokes, then destroying actors; NextLevel, RestartLevel and Quit reload scenes, and
 * other controllers are reached through MonoSingleton instances and string events on EventManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoSingleton<GameController>
{

	[SerializeField] private Camera gameCamera;
	[SerializeField] private Camera hudCamera;

	[SerializeField] private Astro heroPrefab;
	private Astro hero;

	/// <summary>
	/// Prefab variants; each spawned rocket picks one of them at random.
	/// </summary>
	[SerializeField] private Pursuer[] pursuerPrefab;

	/// <summary>
	/// Live rockets; its count is checked against the level's NrOfRockets before spawning, and
	/// RemovePursuer, DestroyPursuers and DestroyActors shrink it.
	/// </summary>
	private List<Pursuer> pursuers = new List<Pursuer> ();
	private List<Comet> cometsList = new List<Comet> ();
	/// <summary>
	/// Cycles from 0 up to the rocket's NumOfTrailColors and wraps back to 0, so successive rockets
	/// get different trail colours.
	/// </summary>
	private int pursuerTrailColorIndex = 0;

	[SerializeField] private UniverseGenerator universePrefab;
	private UniverseGenerator universe = null;
	
	[SerializeField] private Comet cometPrefab;

	private Planet startingPlanet;

	[SerializeField] private CloudsExplosion explosionPrefab;
	CloudsExplosion planetExplosion;

	[SerializeField] private AudioClip levelCompleteSound;
	[SerializeField] private AudioClip gameOverSound;

	[SerializeField] private TargetAnimalView targetViewPrefab;
	private TargetAnimalView targetAnimalView;

	/// <summary>
	/// CleanUpScene sets this to null when the session ends; FixedUpdate and SessionTime check for
	/// that.
	/// </summary>
	private Timer timer = new Timer ();

	bool isPaused = false;
	bool isGameOver = false;
	/// <summary>
	/// Holds the final played time once the timer has been dropped.
	/// </summary>
	float sessionTime;

	/// <summary>
	/// Guards InitialiseLevel so the universe and hero are built only once per scene load.
	/// </summary>
	bool isInitialised;

	/// <summary>
	/// Static so it survives the Main scene reload done by RestartLevel; ChangeGameView reads and
	/// clears it on the next Start.
	/// </summary>
	static bool isRestart = false;

	/// <summary>
	/// Used as an absolute world position when the hero spawns, not as an offset from the starting
	/// planet.
	/// </summary>
	Vector3 heroStartOffset = new Vector3 (-100.0f, 1.0f, 0.0f);
	Vector3 cometStartOffset = new Vector3 (-200.0f, 0.0f, 0.0f);
	/// <summary>
	/// Height the game camera keeps while it follows in x and z.
	/// </summary>
	float cameraDefaultY = 40.0f;
	/// <summary>
	/// Lerp rate while following the hero, doubled and scaled by fixedDeltaTime; at a 0.02 s step
	/// the camera closes 8 × 2 × 0.02 = 32% of the gap per physics tick.
	/// </summary>
	float cameraDamping = 8.0f;

	/// <summary>
	/// On game over this is moved near the hero's last position and every rocket's quarry is
	/// switched to it.
	/// </summary>
	[SerializeField] Vehicle dummyTarget;

	[SerializeField] GameObject bossRocketPrefab;
	GameObject bossRocket;

	bool isMoviePlaying = false;
	float movieStarted;
	float movieLength = 35.0f;

	/// <summary>
	/// Set once in FixedUpdate so the target animal view loads a single time on arrival.
	/// </summary>
	bool reachedTargetPlanet = false;

	public Camera GameCamera
	{
		get
		{ return gameCamera; }
	}

	public Camera HudCamera
	{
		get
		{ return hudCamera; }
	}

	public Astro Hero
	{
		get
		{ return hero; }
	}

	public UniverseGenerator Universe
	{
		get
		{ return universe; }
	}

	public Planet StartingPlanet
	{
		get
		{ return startingPlanet; }
		set
		{ this.startingPlanet = value; }
	}
	public CloudsExplosion PlanetExplosion
	{
		get
		{ return planetExplosion; }	
	}
				
	public bool IsPaused
	{
		get
		{ return isPaused; }
		set
		{ isPaused = value; }
	}

	public bool IsGameOver
	{
		get
		{ return isGameOver; }
	}

	public Timer Timer
	{
		get
		{ return timer; }	
	}

	public string StrTimePlayed
	{
		get
		{ return timer.GetTime (); }
	}

	public float TimePlayed
	{
		get
		{ return timer.GetTimeFloat (); }
	}

	/// <summary>
	/// Reads the live timer until CleanUpScene nulls it, then the time frozen into sessionTime.
	/// </summary>
	public float SessionTime
	{
		get
		{ 
			if (timer != null) {
				return TimePlayed;
			} else {
				return sessionTime; 
			}
		}
	}

	public string GameOverMessage
	{ get; set; }

	public int NumOfPursuers
	{
		get
		{ return pursuers.Count; }
	}

	public Vehicle DummyTarget
	{
		get
		{ return dummyTarget; }
	}

	void Awake()
	{
		// Make sure this object is initialized.
		MonoSingleton<GameController>.Instance = this;
	}

	void Start()
	{
		ChangeGameView();
	}

	public bool IsMoviePlaying
	{
		get
		{ return isMoviePlaying; }
	}

	public float MovieStarted
	{
		get
		{ return movieStarted; }	
	}

	public float MovieLength
	{
		get
		{ return movieLength; }
	}

	/// <summary>
	/// Tutorial is checked first and starts the level at once with the intro movie; a pending
	/// restart or the credits level go straight to the missions view's InitMainView coroutine;
	/// anything else shows the missions view.
	/// </summary>
	private void ChangeGameView()
	{
		if (MonoSingleton<LevelManager>.Instance.IsTutorial) {
			isRestart = false;
			MonoSingleton<ViewManager>.Instance.SwitchToTutorialView();
			InitialiseLevel();
			if (MonoSingleton<ViewManager>.IsInitialized) {
				MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(0.0f, 1.0f);
			}
			MonoSingleton<ViewManager>.Instance.TutorialView.HidePauseButton();
			// Hides the pause button now and again 0.2 s later through Invoke on the tutorial
			// view.
			MonoSingleton<ViewManager>.Instance.TutorialView.Invoke("HidePauseButton", 0.2f);

			isMoviePlaying = true;
			// Timer reading at movie start, exposed with MovieLength through the MovieStarted
			// property.
			movieStarted = TimePlayed;
			Handheld.PlayFullScreenMovie("IntroMovie.mp4", Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFill);
		} else if (isRestart) {
			isRestart = false;
			MonoSingleton<ViewManager>.Instance.MissionsView.StartCoroutine("InitMainView");
		} else if (MonoSingleton<LevelManager>.Instance.IsCreditsLevel) {
			MonoSingleton<ViewManager>.Instance.MissionsView.StartCoroutine("InitMainView");
		} else {
			MonoSingleton<ViewManager>.Instance.SwitchToMissionsView();
		}
	}

	/// <summary>
	/// Builds the level once per scene: resets score, generates the universe, positions the camera,
	/// hooks rocket spawning and schedules the hero. Level index 0 skips StartLevel here.
	/// </summary>
	public void InitialiseLevel()
	{
		if (isInitialised) {
			return;
		}
		isInitialised = true;

		// Reset score.
		MonoSingleton<LevelManager>.Instance.CurrentLevel.CurrentScore.Data = 0;

		GenerateUniverse();
		GameCamera.orthographicSize = MonoSingleton<LevelManager>.Instance.CurrentLevel.CameraSize;

		// startingPlanet must be set by this point; only the StartingPlanet setter assigns it.
		gameCamera.transform.position = new Vector3(startingPlanet.gameObject.transform.position.x, cameraDefaultY,
			startingPlanet.gameObject.transform.position.z);
		
		// Because InitialiseLevel runs once, the spawn handler is added to the timer event only
		// once.
		SetRocketsSpawningTime();

		if (MonoSingleton<LevelManager>.Instance.CurrentLevelIndex != 0) {
			StartLevel();
		}

		MonoSingleton<LevelManager>.Instance.CurrentLevel.StartLevel();
		// Delayed 0.1 s, so the hero is spawned after the universe generation started above.
		Invoke("SpawnPlayerAtStartingPlanet", 0.1f);
	}

	private void GenerateUniverse()
	{
		universe = (UniverseGenerator) Instantiate(universePrefab);

		universe.GenerateStartingPlanet();
		universe.StartPlanetGeneration();
	}

	/// <summary>
	/// When a starting planet exists the hero is placed at heroStartOffset, pushed along +x at its
	/// minimum speed and hooked into orbit around that planet with nearest-planet search turned
	/// off; its max speed always comes from the level.
	/// </summary>
	private void SpawnPlayerAtStartingPlanet()
	{
		hero = (Astro) Instantiate(heroPrefab);

		if (startingPlanet != null) {
			hero.transform.position = heroStartOffset;
			hero.SpeedLimit = hero.MinSpeed;
			hero.rigidbody.AddForce(Vector3.right * hero.SpeedLimit, ForceMode.Force);
			hero.OrbitFocus = startingPlanet;
			hero.IsOrbiting = true;
			hero.CheckForClosestPlanet = false;
			hero.DeployHook(hero.AstroSprite.gameObject.transform, hero.OrbitFocus.transform);
		}

		hero.MaxSpeed = MonoSingleton<LevelManager>.Instance.CurrentLevel.HeroSpeed;
		hero.ChangeTrail = true;

		// For the tutorial level.
		if (MonoSingleton<LevelManager>.Instance.IsTutorial) {
			hero.IsControllable = false;
		}

		// For the credits level.
		if (MonoSingleton<LevelManager>.Instance.IsCreditsLevel) {
			MonoSingleton<EventManager>.Instance.Enqueue("InitialiseCredits");
		}

		// Create target planet.
		if (!MonoSingleton<LevelManager>.Instance.IsTutorial && !MonoSingleton<LevelManager>.Instance.IsLastLevel
			&& !MonoSingleton<LevelManager>.Instance.IsCreditsLevel) {
			universe.GenerateTargetPlanet ();
		}
	}

	public void SpawnExplosion(Vector3 position, Quaternion explosionRot, bool isRocket)
	{
		planetExplosion = (CloudsExplosion) Instantiate(explosionPrefab);
		planetExplosion.StartParticlesEffect(position, explosionRot, isRocket);
	}

	void SetRocketsSpawningTime()
	{
		timer.CustomInterval = MonoSingleton<LevelManager>.Instance.CurrentLevel.RocketsSpawnTime;
		timer.OnCustomIntervalFired += SpawnAIOnlyPursuer;
	}

	/// <summary>
	/// Starts the timed part of a level: raises GameStarted, sizes cameras, resets and starts the
	/// timer and schedules spawns. The boss level gets no mines and no first delayed rocket from
	/// here, though the timer interval hooked in SetRocketsSpawningTime can still spawn rockets.
	/// </summary>
	public void StartLevel()
	{
		MonoSingleton<EventManager>.Instance.Enqueue("GameStarted");

		if (MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook && !MonoSingleton<LevelManager>.Instance.IsCreditsLevel)
		{
			MonoSingleton<SocialPlatformsManager>.Instance.PlayLevelViaOG(MonoSingleton<LevelManager>.Instance.CurrentLevel.LevelTitle);  
		}
		
		ResizeCameras(MonoSingleton<LevelManager>.Instance.CurrentLevel.CameraSize);
		
		MonoSingleton<SoundManager>.Instance.PlayMainMusic();
		ResetStats();
		timer.StartTimer();

		if (MonoSingleton<LevelManager>.Instance.CurrentLevelIndex != (int)LevelManager.Level.BossLevel) {
			universe.StartMineGeneration();
			// The first rocket comes after the level's RocketSpawnDelay; later ones come from the
			// timer's custom interval.
			Invoke ("SpawnAIOnlyPursuer", MonoSingleton<LevelManager>.Instance.CurrentLevel.RocketSpawnDelay);
		}

		if (MonoSingleton<LevelManager>.Instance.CurrentLevel.SpawnComets) {
			// First comet after 1 s, then one every 10 s until CleanUpScene cancels all invokes.
			InvokeRepeating ("SpawnComet", 1.0f, 10.0f);
		}
	}

	/// <summary>
	/// Adds one rocket only while fewer than NrOfRockets are alive, a hero exists and the game is
	/// not over.
	/// </summary>
	public void SpawnAIOnlyPursuer()
	{
		if (pursuers.Count < MonoSingleton<LevelManager>.Instance.CurrentLevel.NrOfRockets && hero && !isGameOver) {

			// Spawn point lies on a 600-unit circle around the hero at height offset 1; e.g. theta
			// = π/2 gives cos 0, sin 1, so the rocket appears 600 units along +z from the hero.
			float theta = Random.Range (0.0f, 2 * Mathf.PI);
			Vector3 spawnOffset = new Vector3 (600.0f * Mathf.Cos (theta), 1.0f, 600.0f * Mathf.Sin (theta));
			spawnOffset = hero.transform.position + spawnOffset;
			Pursuer currentPursuer = (Pursuer) Instantiate (pursuerPrefab [Random.Range (0, pursuerPrefab.Length)], spawnOffset, Quaternion.identity);
			if (currentPursuer && currentPursuer.GetComponent<PursuerAI>() && MonoSingleton<GameController>.Instance.Hero) {
				currentPursuer.GetComponent<PursuerAI>().Quarry = MonoSingleton<GameController>.Instance.Hero.GetComponent<Vehicle>();
			}
			MonoSingleton<SoundManager>.Instance.Play(currentPursuer.RocketSpawnedSound, 0.8f);

			// Check level preferences for custom rocket settings
			currentPursuer.SpeedThreshold = MonoSingleton<LevelManager>.Instance.CurrentLevel.RocketMaxSpeed;
			currentPursuer.SpeedFactor = MonoSingleton<LevelManager>.Instance.CurrentLevel.RocketSpeedFactor;
			currentPursuer.SetRainbowTrailColor (pursuerTrailColorIndex);

			// Rotate between color indices
			pursuerTrailColorIndex++;
			if (pursuerTrailColorIndex == currentPursuer.NumOfTrailColors) {
				pursuerTrailColorIndex = 0;
			}

			pursuers.Add (currentPursuer);

			// Raised once for each rocket spawned.
			MonoSingleton<EventManager>.Instance.Enqueue("SurviveRockets");
		}
	}

	public void RemovePursuer(Pursuer target)
	{
		if (target) {
			pursuers.Remove (target);
		}
	}

	/// <summary>
	/// Tells each rocket to die with cause GameOver, then empties the list.
	/// </summary>
	void DestroyPursuers()
	{
		for (int i = 0; i < pursuers.Count; i++) {
			pursuers[i].Die (Pursuer.CauseOfDeath.GameOver);
		}
		pursuers.Clear();
	}

	/// <summary>
	/// Each comet spawns at cometStartOffset, starts moving 1 s later and is tracked so
	/// DestroyActors can remove it.
	/// </summary>
	void SpawnComet()
	{
		Comet currentComet = (Comet) Instantiate (cometPrefab, cometStartOffset, Quaternion.identity);
		cometsList.Add (currentComet);

		currentComet.Invoke("StartComet", 1.0f);
	}

	public void RemoveComet(Comet comet)
	{
		cometsList.Remove (comet);
	}

	/// <summary>
	/// Timer is reset only when not paused.
	/// </summary>
	void ResetStats()
	{
		if (!isPaused) {
			ResetRestOfStats ();
		}
	}

	void ResetRestOfStats()
	{
		timer.ResetTimer ();
		timer.CustomInterval = MonoSingleton<LevelManager>.Instance.CurrentLevel.RocketsSpawnTime;
	}

	/// <summary>
	/// Toggles pause: timeScale 0 freezes game time and takes control from the hero, and unpausing
	/// restores both; a hero must exist.
	/// </summary>
	public void Pause()
	{
		isPaused = !isPaused;

		if (IsPaused) {
			Time.timeScale = 0.0f;
			hero.IsControllable = false;
		} else {
			Time.timeScale = 1.0f;
			hero.IsControllable = true;
		}
	}

	/// <summary>
	/// Last level runs its FinalCutScene coroutine; other levels load the target animal view and
	/// complete.
	/// </summary>
	public void DebugCompleteLevel()
	{
		if (!MonoSingleton<LevelManager>.Instance.IsLastLevel) {
			LoadTargetAnimalView();
			CompleteLevel();
		} else {
			MonoSingleton<LevelManager>.Instance.CurrentLevel.StartCoroutine("FinalCutScene");
		}
	}

	/// <summary>
	/// Input is processed only while a hero is alive and the game is not over; the back key is
	/// checked every frame.
	/// </summary>
	void Update()
	{
		if (hero && !isGameOver) {
			hero.ProcessInput ();
		}

		AndroidBackButtonFunction();
	} 

	/// <summary>
	/// Never shown in the tutorial; the view is parented to this controller.
	/// </summary>
	void LoadTargetAnimalView()
	{
		if (!MonoSingleton<LevelManager>.Instance.IsTutorial) {
			targetAnimalView = (TargetAnimalView)Instantiate (targetViewPrefab);
			targetAnimalView.transform.parent = transform;
		}
	}

	/// <summary>
	/// While autopiloting the camera drifts toward the hero's orbit focus at 2 × fixedDeltaTime per
	/// tick; otherwise it follows the hero at the faster cameraDamping rate.
	/// </summary>
	void FixedUpdate()
	{
		if (hero) {
			if (hero.IsAutoPiloting) {
				gameCamera.transform.position = Vector3.Lerp (gameCamera.transform.position, new Vector3 (hero.OrbitFocus.transform.position.x, cameraDefaultY,
					hero.OrbitFocus.transform.position.z),
					2 * Time.fixedDeltaTime);

				// Coming within 40 units of the target planet loads the animal view once, except
				// on ice and tutorial levels.
				if (Vector3.Distance (gameCamera.transform.position, Universe.TargetPlanet.transform.position) < 40.0f
					&& !reachedTargetPlanet && !MonoSingleton<LevelManager>.Instance.IsIceLevel 
					&& !MonoSingleton<LevelManager>.Instance.IsTutorial) {
					reachedTargetPlanet = true;
					LoadTargetAnimalView();
				}

			} else {
				gameCamera.transform.position = Vector3.Lerp (gameCamera.transform.position, new Vector3 (hero.transform.position.x, cameraDefaultY,
					hero.transform.position.z),
					cameraDamping * 2 * Time.fixedDeltaTime);
			}
		}
		// Ticking stops once CleanUpScene has nulled the timer.
		if (timer != null) {
			timer.Update ();
		}
	} 

	/// <summary>
	/// Marks game over so input and spawning stop, then cleans up. The tutorial skips cleanup and
	/// goes to LoadNextLevel; the ice level brings in the boss rocket; the last level detaches the
	/// hero, destroys actors and shows the ending screen.
	/// </summary>
	public void CompleteLevel()
	{
		isGameOver = true;

		// TimePlayed must be read here, before CleanUpScene nulls the timer.
		MonoSingleton<EventManager>.Instance.Enqueue("LevelComplete", TimePlayed, CalcNumOfPursuersOnScreen());

		if (!MonoSingleton<LevelManager>.Instance.IsTutorial) {
			CleanUpScene ();
			DestroyPursuers ();
			if (MonoSingleton<LevelManager>.Instance.IsIceLevel) {
				StartCoroutine ("BossRocketAppearance");
			}
		} else {
			LoadNextLevel();
		}

		if (MonoSingleton<LevelManager>.Instance.IsLastLevel) {
			Hero.DetachFromPlanet();
			DestroyActors();
			if (MonoSingleton<ViewManager>.IsInitialized) {
				StartCoroutine (MonoSingleton<ViewManager>.Instance.DisplayEndingScreen());
			}
		}

		MonoSingleton<SoundManager>.Instance.Play (levelCompleteSound, 1.0f);
	}

	/// <summary>
	/// Does nothing on tutorial and last levels; otherwise removes the animal view, marks missions
	/// completed, shows the complete-level view and disables the hero's assets.
	/// </summary>
	public void LoadNextLevel()
	{
		if (!MonoSingleton<LevelManager>.Instance.IsTutorial && !MonoSingleton<LevelManager>.Instance.IsLastLevel) {
			if(targetAnimalView) {
				Destroy (targetAnimalView.gameObject);
			}

			MonoSingleton<LevelManager>.Instance.CurrentLevel.SetMissionsCompleted();
			MonoSingleton<ViewManager>.Instance.SwitchToCompleteLevelView();
			Hero.DisableAssets(true, true);
		}
	}

	/// <summary>
	/// Score goes to the social feed except on tutorial and credits levels; saving then runs for
	/// all registered data.
	/// </summary>
	public void SaveGameData()
	{
		// Save highscore on the social networks
		if (!MonoSingleton<LevelManager>.Instance.IsTutorial && !MonoSingleton<LevelManager>.Instance.IsCreditsLevel)
		{
			MonoSingleton<SocialPlatformsManager>.Instance.PostScoreToActivityFeed(MonoSingleton<LevelManager>.Instance.CurrentLevel.LevelTitle, MonoSingleton<LevelManager>.Instance.CurrentLevel.CurrentScore.Data);
		}
		
		// Save level data (listOfMissions, nrOfTimesPlayed)
		MonoSingleton<PersistanceManager>.Instance.SaveData();
	}

	/// <summary>
	/// Spawns the boss rocket 500 units along +x from the hero and aims it at the hero, shows the
	/// animal view after 5 s and removes the rocket 2 s later.
	/// </summary>
	IEnumerator BossRocketAppearance()
	{
		bossRocket = (GameObject) Instantiate (bossRocketPrefab, MonoSingleton<GameController>.Instance.Hero.transform.position + new Vector3(500.0f, 2.0f, 0.0f), Quaternion.identity);

		if (MonoSingleton<GameController>.Instance.Hero) {
			bossRocket.GetComponent<PursuerAI>().Quarry = MonoSingleton<GameController>.Instance.Hero.GetComponent<Vehicle>();
		}

		yield return new WaitForSeconds (5.0f);
		LoadTargetAnimalView ();
		yield return new WaitForSeconds (2.0f);

		Destroy (bossRocket);
	}

	/// <summary>
	/// Freezes the timer reading into sessionTime, drops the timer and cancels every pending Invoke
	/// on this controller, including comet and rocket spawning.
	/// </summary>
	void CleanUpScene()
	{
		// Stop the timer.
		if (timer != null) {
			timer.StopTimer ();
			sessionTime = TimePlayed;
			// Once null, later calls skip this block.
			timer = null;
		}

		CancelInvoke ();
	}

	/// <summary>
	/// Ends the current level, saves and reloads Main for the next index; when the current index
	/// equals NumOfLevels it loads Map instead.
	/// </summary>
	public void NextLevel()
	{
		MonoSingleton<LevelManager>.Instance.CurrentLevel.GameOver();

		if (MonoSingleton<LevelManager>.Instance.CurrentLevelIndex != MonoSingleton<LevelManager>.Instance.NumOfLevels) {
			MonoSingleton<LevelManager>.Instance.CurrentLevelIndex = MonoSingleton<LevelManager>.Instance.NextLevelIndex;
			MonoSingleton<PersistanceManager>.Instance.SaveData();
			// Load next level.
			Application.LoadLevel ("Main");
		} else {
			Application.LoadLevel ("Map");
		}
	}

	public void RestartLevel()
	{
		MonoSingleton<EventManager>.Instance.Enqueue("Quit");
		MonoSingleton<LevelManager>.Instance.CurrentLevel.GameOver();
		// Set before reloading so the next Start takes the restart path.
		isRestart = true;
		Application.LoadLevel ("Main");
	}
		
	/// <summary>
	/// Moves the dummy target 100 units back in x and z from the hero and retargets every rocket to
	/// it before stopping the session; views and actors follow in GameOverDelay.
	/// </summary>
	public void GameOver(Astro.CauseOfDeath causeOfDeath)
	{
		MonoSingleton<EventManager>.Instance.Enqueue("GameOver", causeOfDeath);

		// Set retarget
		if (hero) {
			dummyTarget.transform.position = hero.transform.position + new Vector3(-100.0f, 0.0f, -100.0f);
		}
		
		foreach (Pursuer current in pursuers) {
			current.rigidbody.GetComponent<PursuerAI>().Quarry = dummyTarget;
		}

		CleanUpScene ();

		StartCoroutine(GameOverDelay());
	}
	
	/// <summary>
	/// WaitForSeconds uses scaled time, so this one-second wait does not advance while timeScale is
	/// 0.
	/// </summary>
	IEnumerator GameOverDelay() 
	{
        yield return new WaitForSeconds (1.0f);
		MonoSingleton<SoundManager>.Instance.Play(gameOverSound, 1.0f);
		MonoSingleton<ViewManager>.Instance.SwitchToGameOverView();
		DestroyActors();
	}

	public void Quit()
	{
		MonoSingleton<AnalyticsManager>.Instance.SendReports();

		// Remove old data
		MonoSingleton<EventManager>.Instance.Enqueue("Quit");

		MonoSingleton<LevelManager>.Instance.CurrentLevel.GameOver();
		
		LoadMapLevel ();
	}

	/// <summary>
	/// Destroys hero, comets, rockets and universe; the lists are emptied so a later call finds
	/// none of these entries left.
	/// </summary>
	public void DestroyActors()
	{
		if (hero != null) {
			Destroy (hero.gameObject);
		}

		if (cometsList != null) {
			foreach (Comet current in cometsList) {
				Destroy (current.gameObject);
			}
			cometsList.Clear ();
		}

		for (int i = 0; i < pursuers.Count; i++) {
			if (pursuers[i]) {
				Destroy(pursuers[i].gameObject);
			}
		}
		pursuers.Clear ();

		if (universe != null) {
			Destroy (universe.gameObject);
		}
	}

	void LoadMapLevel()
	{
		Application.LoadLevel ("Map");
	}

	/// <summary>
	/// Counts rockets whose Outside flag is false.
	/// </summary>
	public int CalcNumOfPursuersOnScreen()
	{
		int numOfPursuersOn = 0;
		foreach (Pursuer current in pursuers) {
			if (!current.Outside) {
				numOfPursuersOn++;
			}
		}

		return numOfPursuersOn;
	}

	/// <summary>
	/// Background quads are rebuilt only when ViewManager exists, and the ending quad only on the
	/// last level.
	/// </summary>
	public void ResizeCameras(float size)
	{
		GameCamera.orthographicSize = size;

		if (MonoSingleton<ViewManager>.IsInitialized) {
			// Resize the background quads.
			MonoSingleton<ViewManager>.Instance.BackgroundQuad.CreateQuad();
			MonoSingleton<ViewManager>.Instance.StarsBackgroundQuad.CreateQuad();

			if (MonoSingleton<LevelManager>.Instance.IsLastLevel) {
				// Resize ending screen quad.
				MonoSingleton<ViewManager>.Instance.EndingScreenQuad.CreateQuad();
			}
		}
	}

	void OnApplicationPause(bool pause)	
	{
		// Sends reports and pauses with the pause view only when going to the background outside
		// the intro movie and when the view allows pausing.
		if (pause && !isMoviePlaying && MonoSingleton<ViewManager>.Instance.CanPause()) {
			MonoSingleton<AnalyticsManager>.Instance.SendReports();
			Pause ();
			MonoSingleton<ViewManager>.Instance.SwitchToPauseView();
		}
	}

	/// <summary>
	/// Back key quits from the missions, complete-level or game-over panels. When paused it closes
	/// an open settings menu, or returns to the main or tutorial view and unpauses, doing nothing
	/// mid-transition; when running it shows the pause view and pauses.
	/// </summary>
	void AndroidBackButtonFunction() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// If any of panels is displayed.
			if(MonoSingleton<ViewManager>.Instance.MissionsView.IsDisplaying || 
				MonoSingleton<ViewManager>.Instance.CompleteLevelView.IsDisplaying || 
				MonoSingleton<ViewManager>.Instance.GameOverView.IsDisplaying) {
				
				MonoSingleton<GameController>.Instance.Quit();
				return;
			}

			if(MonoSingleton<GameController>.Instance.IsPaused) {

				if(!MonoSingleton<ViewManager>.Instance.PauseView.IsTransitioning) {
					if(MonoSingleton<ViewManager>.Instance.PauseView.SettingsAndroidMenu.SettingsMenuOpen) {
						MonoSingleton<ViewManager>.Instance.PauseView.SettingsAndroidMenu.CloseSettingsMenu();
						return;
					}

					if(!MonoSingleton<LevelManager>.Instance.IsTutorial) {
						MonoSingleton<ViewManager>.Instance.SwitchToMainView();
					} else {
						MonoSingleton<ViewManager>.Instance.SwitchToTutorialView();
					}
				} else {
					return;
				}
			} else {
				MonoSingleton<ViewManager>.Instance.SwitchToPauseView();
			}

			// Reached only on the unpause and pause branches; every other path returns earlier.
			Pause();
		}
	}
}
