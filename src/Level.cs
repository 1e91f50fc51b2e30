using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// The Level holds all the values which make up each level, such as heroSpeed, rocketSpeed, background colour, missions, etc.
/// </summary>
public class Level : MonoBehaviour, ISaveable
{
    /// <summary>
    /// The index of this level in levels array.
    /// </summary>
    [SerializeField]
    private int levelIndex;

    /// <summary>
    /// The hero speed for this level. (Acclerates to)
    /// </summary>
    [SerializeField]
    private int heroSpeed;

    /// <summary>
    /// The max number of rockets for this level.
    /// </summary>
    [SerializeField]
    private int nrOfRockets;

    /// <summary>
    /// When false, this level does not spawn mines.
    /// </summary>
    [SerializeField]
    private bool spawnMines = true;

    /// <summary>
    /// The maximum speed of all rockets. (Used to initialize rockets' speed.)
    /// </summary>
    [SerializeField]
    private int rocketMaxSpeed;

    /// <summary>
    /// The rockets spawn time.
    /// </summary>
    [SerializeField]
    private float rocketsSpawnTime;

    /// <summary>
    /// The rocket spawn delay.
    /// </summary>
    [SerializeField]
    private float rocketSpawnDelay;

    /// <summary>
    /// The rocket speed factor.
    /// </summary>
    [SerializeField]
    private float rocketSpeedFactor;

    /// <summary>
    /// The spawn chance for all planets. (Between 0 and 1.0f.)
    /// </summary>
    [SerializeField]
    private float spawnProbability;

    /// <summary>
    /// The target distance. (How far ahead of the hero the view should be.)
    /// </summary>
    [SerializeField]
    private float targetDistance;

    /// <summary>
    /// The trail offset. (How far away from hero to place trails.)
    /// </summary>
    [SerializeField]
    private float trailOffset;

    /// <summary>
    /// The camera's size.
    /// </summary>
    [SerializeField]
    private float cameraSize = 80; 

    /// <summary>
    /// The common planets. (Spawns before extras.)
    /// </summary>
    [SerializeField]
    private Planet[] commonPlanetTypes;

    /// <summary>
    /// The extra planets. (Special planets like talking, super sized, merge, etc. Spawns after commons.)
    /// </summary>
    [SerializeField]
    private Planet[] extraPlanetTypes;

    /// <summary>
    /// If this level should spawn comets. (Warning, comets have different behaviour.)
    /// </summary>
    [SerializeField]
    private bool spawnComets;

    /// <summary>
    /// The missions for this level.
    /// </summary>
    [SerializeField]
    private List<Mission> missions;

    /// <summary>
    /// The background colour for this level.
    /// </summary>
    [SerializeField]
    private Color backgroundColour;

    /// <summary>
    /// The background material.
    /// </summary>
    [SerializeField]
    private Material backgroundMaterial;

    /// <summary>
    /// If this level is unlocked.
    /// </summary>
    private bool isUnlocked;

    /// <summary>
    /// The music type for this level.
    /// </summary>
    [SerializeField]
    private LevelMusicType musicType;

    /// <summary>
    /// The model planet used in missions view.
    /// </summary>
    [SerializeField]
    private GameObject missionViewPlanet;

    /// <summary>
    /// The model animal used in missions view.
    /// </summary>
    [SerializeField]
    private GameObject animal;

    /// <summary>
    /// The current score for this level.
    /// </summary>
    private ModelData<int> currentScore = new ModelData<int>();

    /// <summary>
    /// The best score for this level.
    /// </summary>
    private ModelData<int> bestScore = new ModelData<int>();

    /// <summary>
    /// The direction vector.
    /// </summary>
    private Vector3 directionVector;

    /// <summary>
    /// Highest mission count seen so far; only ever raised by the MissionsCompleted setter and
    /// never persisted here.
    /// </summary>
    private int missionsCompleted = 0;

    /// <summary>
    /// Gets the index of the level.
    /// </summary>
    /// <value>The index of the level.</value>
    public int LevelIndex
    {
        get { return levelIndex; }
    }

    /// <summary>
    /// Gets or sets the hero speed.
    /// </summary>
    /// <value>The hero speed.</value>
    public int HeroSpeed
    {
        get { return heroSpeed; }
        set { heroSpeed = value; }
    }

    /// <summary>
    /// Gets or sets the number of rockets.
    /// </summary>
    /// <value>The number of rockets.</value>
    public int NrOfRockets
    {
        get { return nrOfRockets; }
        set { nrOfRockets = value; }
    }

    /// <summary>
    /// Gets or sets the rocket maximum speed.
    /// </summary>
    /// <value>The rocket maximum speed.</value>
    public int RocketMaxSpeed
    {
        get { return rocketMaxSpeed; }
        set { rocketMaxSpeed = value; }
    }

    /// <summary>
    /// Gets or sets the rocket speed factor.
    /// </summary>
    /// <value>The rocket speed factor.</value>
    public float RocketSpeedFactor
    {
        get { return rocketSpeedFactor; }
        set { rocketSpeedFactor = value; }
    }

    /// <summary>
    /// Gets or sets the rockets spawn time.
    /// </summary>
    /// <value>The rockets spawn time.</value>
    public float RocketsSpawnTime
    {
        get { return rocketsSpawnTime; }
        set { rocketsSpawnTime = value; }
    }

    /// <summary>
    /// Gets or sets the rocket spawn delay.
    /// </summary>
    /// <value>The rocket spawn delay.</value>
    public float RocketSpawnDelay
    {
        get { return rocketSpawnDelay; }
        set { rocketSpawnDelay = value; }
    }
    
    public bool SpawnMines
    {
        get { return spawnMines; }
        set { spawnMines = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Level"/> has comets.
    /// </summary>
    /// <value><c>true</c> if spawn comets; otherwise, <c>false</c>.</value>
    public bool SpawnComets
    {
        get { return spawnComets; }
        set { spawnComets = value; }
    }

    /// <summary>
    /// Gets the extra planets.
    /// </summary>
    /// <value>The extra planets.</value>
    public Planet[] ExtraPlanetTypes
    {
        get { return extraPlanetTypes; }
    }

    /// <summary>
    /// Gets the common planets.
    /// </summary>
    /// <value>The common planets.</value>
    public Planet[] CommonPlanetTypes
    {
        get { return commonPlanetTypes; }
    }

    /// <summary>
    /// Gets the level title, gets the correct string from index.
    /// </summary>
    /// <value>The level title.</value>
    public string LevelTitle
    {
        // The localisation key is built from the index, so level 2 reads "level2_Title"; changing
        // levelIndex changes the title shown.
        get { return LocalisationManager.Instance.GetLocalisedText("level" + LevelIndex + "_Title"); }
    }

    /// <summary>
    /// Gets the number of missions in missions list.
    /// </summary>
    /// <value>The number of missions.</value>
    public int NumberOfMissions
    {
        // Throws if the missions list was never assigned in the inspector.
        get { return missions.Count; }
    }

    /// <summary>
    /// Gets or sets the color of the background.
    /// </summary>
    /// <value>The color of the background.</value>
    public Color BackgroundColour
    {
        get { return backgroundColour; }
        set { backgroundColour = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Level"/> is unlocked.
    /// </summary>
    /// <value><c>true</c> if is unlocked; otherwise, <c>false</c>.</value>
    public bool IsUnlocked
    {
        get { return isUnlocked; }
        set { isUnlocked = value; }
    }

    /// <summary>
    /// Gets the size of the camera.
    /// </summary>
    /// <value>The size of the camera.</value>
    public float CameraSize
    {
        get { return cameraSize; }
    }

    /// <summary>
    /// Gets or sets the spawn probability.
    /// </summary>
    /// <value>The spawn probability.</value>
    public float SpawnProbability
    {
        get { return spawnProbability; }
        set { spawnProbability = value; }
    }

    /// <summary>
    /// Gets the missions list.
    /// </summary>
    /// <value>The missions.</value>
    public List<Mission> Missions
    {
        get { return missions; }
    }

    /// <summary>
    /// Gets or sets the current score.
    /// </summary>
    /// <value>The current score.</value>
    public ModelData<int> CurrentScore
    {
        get { return currentScore; }
        set { currentScore = value; }
    }

    /// <summary>
    /// Gets or sets the best score.
    /// </summary>
    /// <value>The best score.</value>
    public ModelData<int> BestScore
    {
        get { return bestScore; }
        set { bestScore = value; }
    }

    /// <summary>
    /// Gets the type of the music used during level.
    /// </summary>
    /// <value>The type of the music.</value>
    public LevelMusicType MusicType
    {
        get { return musicType; }
    }

    /// <summary>
    /// Gets the mission view planet model.
    /// </summary>
    /// <value>The mission view planet.</value>
    public GameObject MissionViewPlanet
    {
        get { return missionViewPlanet; }
    }

    /// <summary>
    /// Gets the animal on mission view model.
    /// </summary>
    /// <value>The animal.</value>
    public GameObject Animal
    {
        get { return animal; }
    }

    /// <summary>
    /// Gets or sets the missions completed for this level.
    /// </summary>
    /// <value>The missions completed.</value>
    public int MissionsCompleted
    {
        get
        {
            // The getter counts completed missions live, while the setter only tracks a high-water
            // mark; reading and writing this property use different sources.
            int countCompleted = 0;
            foreach (Mission m in missions)
            {
                if (m.IsCompleted)
                {
                    countCompleted++;
                }
            }
            return countCompleted;
        }
        set
        {
            // Analytics fire only when the count goes up, so repeating a result or a lower one
            // sends nothing.
            if (value > missionsCompleted)
            {
                if(AnalyticsManager.IsInitialized)
                {
                    Dictionary<string,string> analyticsData=new Dictionary<string, string>();
                    analyticsData.Add("Number of Sessions to Complete",AnalyticsManager.Instance.NumOfSessions.ToString());
                    // The event name uses the previous best before it is overwritten, e.g. going
                    // from 1 to 2 reports "Best Missions 1".
                    AnalyticsManager.Instance.TrackEventWithParams("Level "+LevelManager.Instance.CurrentLevelIndex+" Best Missions "+missionsCompleted,analyticsData,true);
                }
                missionsCompleted = value;
            }
        }
    }

    /// <summary>
    /// Gets the trail offset.
    /// </summary>
    /// <value>The trail offset.</value>
    public float TrailOffset
    {
        get { return trailOffset; }
    }

    /// <summary>
    /// Gets the target distance.
    /// </summary>
    /// <value>The target distance.</value>
    public float TargetDistance
    {
        get { return targetDistance; }
    }

    /// <summary>
    /// Gets a radial random vector between 0 and 2 pi. (Vector needs to be random each level so this variable is here.)
    /// </summary>
    /// <value>The direction vector.</value>
    public Vector3 DirectionVector
    {
        get { return directionVector; }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    public virtual void Start()
    {

    }

    /// <summary>
    /// Starts the level. Called by GameController when game starts.
    /// </summary>
    public virtual void StartLevel()
    {
        // Score is cleared on every start, but bestScore is kept and only written in Save.
        CurrentScore.Data = 0;

        // Direction vector should be initialized only when the game starts
        directionVector = UnityEngine.Random.onUnitSphere;
        // The random unit vector is flattened onto the XZ plane; it is not renormalised, so its
        // length is at most 1.
        directionVector.y = 0.0f; // also make sure vector stays in comet plane

        foreach (Mission m in missions)
        {
            // Activating each mission subscribes its event handlers through the IsActive setter.
            m.IsActive = true; // mission start by default active since game would be started
        }
    }

    /// <summary>
    /// Called by Game Controller when game over. (Death or pause.)
    /// </summary>
    public virtual void GameOver()
    {
        // Completion is reset before missions are reset, matching the order game over expects.
        ResetMissionCompletion();
        ResetMissions();
    }

    public Mission GetMission(int missionIndex)
    {
        // No bounds check; an index outside 0 to NumberOfMissions-1 throws.
        return missions[missionIndex];
    }

    /// <summary>
    /// Resets the mission completion.
    /// </summary>
    public void ResetMissionCompletion()
    {
    }

    /// <summary>
    /// Resets the missions.
    /// </summary>
    public void ResetMissions()
    {
        foreach (Mission m in missions)
        {
            m.Reset();
        }
    }

    /// <summary>
    /// Pushes the live count through the setter so analytics see any new best.
    /// </summary>
    public void SetMissionsCompleted()
    {
        int nrCompleted = 0;
        foreach (Mission m in missions)
        {
            if (m.IsCompleted)
            {
                nrCompleted++;
            }
        }
        MissionsCompleted = nrCompleted;
    }

    /// <summary>
    /// Gets the background material.
    /// </summary>
    /// <value>The background material.</value>
    public Material BackgroundMaterial
    {
        get { return backgroundMaterial; }
    }

    /// <summary>
    /// Save this instance.
    /// </summary>
    public void Save()
    {
        // Keys are prefixed by level index, e.g. level 3 saves "3IsUnlocked" and "3BestScore"; two
        // levels sharing an index would overwrite each other.
        PersistanceManager.Instance.SetBool(LevelIndex + "IsUnlocked", isUnlocked);
        PlayerPrefs.SetInt(LevelIndex + "BestScore", bestScore.Data);

        foreach(Mission m in missions)
        {
            // Each mission saves under its own missionId, so mission ids must be unique across all
            // levels.
            m.Save();
        }
    }

    /// <summary>
    /// Load this instance.
    /// </summary>
    public void Load()
    {
        // The first load on a device without the "WasReset" key wipes all save data once and then
        // sets the key so it never happens again.
        if (!PlayerPrefs.HasKey("WasReset"))
        {
            PersistanceManager.Instance.ResetSaveData();
            PersistanceManager.Instance.SetBool("WasReset",true);
        }

        //Note: do not "reset" unlocked status since that will unlock all levels between new install/opening levels
        if (PlayerPrefs.HasKey(LevelIndex + "IsUnlocked"))
        {
            isUnlocked = PersistanceManager.Instance.GetBool(LevelIndex + "IsUnlocked");
            
        }
        else
        {
            isUnlocked = false;
            // With no saved value, only level 0 starts unlocked.
            if (LevelIndex == 0)
            {
                isUnlocked = true;
            }
            Debug.LogWarning(LevelIndex + "IsUnlocked was not in player prefs, setting it to " + isUnlocked);
        }
        // Without a saved best score, the in-memory value is left unchanged.
        if (PlayerPrefs.HasKey(LevelIndex + "BestScore"))
        {
            bestScore.Data = PlayerPrefs.GetInt(LevelIndex + "BestScore");
        }

        foreach (Mission m in missions)
        {
            m.Load();
        }
    }

    public void ResetData()
    {
        bestScore.Data = 0;
        // Level 0 always stays unlocked so there is always a playable level after a reset.
        if (levelIndex != 0)
        {
            isUnlocked = false;
        }
        foreach(Mission m in missions)
        {
            // Mission resets write their cleared state straight to persistence, but the level's
            // own fields are only saved on the next Save.
            m.ResetData();
        }
    }
}
