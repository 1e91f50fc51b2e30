/*
 * Owns the level objects: Start instantiates every level prefab under this object, sorts them by
 * LevelIndex, unlocks the next level on LevelComplete and registers with PersistanceManager.
 * Levels are looked up by LevelIndex, while special levels are recognised by index: 0 tutorial, 3
 * ice, count − 2 last and count − 1 credits. Save and Load keep the current index in PlayerPrefs
 * and pass the call on to each level.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelManager : MonoSingleton<LevelManager>, ISaveable 
{
	/// <summary>
	/// GameController compares 11 with CurrentLevelIndex to detect the boss level.
	/// </summary>
	public enum Level { Tutorial = 0, BossLevel = 11 }
	
    [SerializeField]
	private List<global::Level> levelsPrefabs;

    private List<global::Level> levels;
    
	private int currentLevelIndex;
    
    public List<global::Level> Levels
    {
        get
        {
            return levels;
        }
    }

    public int CurrentLevelIndex
    {
        get
        {
            return this.currentLevelIndex;
        }
        set
        {
            this.currentLevelIndex = value;
        }
    }

    /// <summary>
    /// Allows values up to levels.Count; e.g. with 13 levels index 12 gives 13, and index 13 stays
    /// 13.
    /// </summary>
    public int NextLevelIndex
    {
        get
        {
            if (this.currentLevelIndex + 1 <= levels.Count)
            {
                return this.currentLevelIndex + 1;
            }
            else
                return this.currentLevelIndex;
        }
    }

    /// <summary>
    /// Null when no level carries that LevelIndex.
    /// </summary>
    public global::Level CurrentLevel
    {
        get
        {
            return GetLevel(currentLevelIndex);
        }
    }

    public int NumOfLevels
    {
        get
        {
            return levels.Count;
        }
    }

	public int NumOfMissions
	{
		// Three missions per remaining level; e.g. 14 levels give (14 − 2) × 3 = 36.
		get
		{
			// Substract the first (Tutorial) and last (Credits) levels.
			return (NumOfLevels - 2) * 3;
		}
	}

	public int NumOfMissionsCompleted
	{
		get
		{
			int completed = 0;
			foreach (global::Level current in levels) {
				completed += current.MissionsCompleted;
			}

			return completed;
		}
	}

	public bool AreAllMissionsCompleted
	{
		get
		{ return NumOfMissions == NumOfMissionsCompleted; }
	}

	public bool IsTutorial
	{
		// Second check needs CurrentLevel to be non-null.
		get
		{ return CurrentLevelIndex == 0 || CurrentLevel.LevelTitle == "Tutorial"; }
	}

	public bool IsLastLevel
	{
		get
		{ return CurrentLevelIndex == (levels.Count - 2) ; }
	}

	public bool IsIceLevel
	{
		get
		{ return CurrentLevelIndex == 3; }
	}

	public bool IsCreditsLevel
	{
		get
		{ return CurrentLevelIndex == (levels.Count - 1); }
	}
		
	void Awake ()
	{
        MonoSingleton<LevelManager>.Instance = this;
    }
	
	// Use this for initialization
	void Start () 
	{
		levels = new List<global::Level> ();
		CreateLevels ();

		MonoSingleton<EventManager>.Instance.AddHandler("LevelComplete", HandleLevelCompleted);

		// Register persistence.
		MonoSingleton<PersistanceManager>.Instance.RegisterPersistence(this);

		// Unlocks level 0 after 0.2 s if it is still locked.
		Invoke ("UnlockTutorial", 0.2f);
	}

	void CreateLevels()
	{
		for (int i = 0; i < levelsPrefabs.Count; i++) {
				global::Level level = (global::Level) Instantiate(levelsPrefabs[i]);
				level.transform.parent = transform;
				levels.Add(level);
		}

		// Sort the levels after the LevelIndex property.
		levels.Sort(delegate(global::Level l1, global::Level l2) {
			return l1.LevelIndex.CompareTo(l2.LevelIndex);
		});
	}

    /// <summary>
    /// Linear scan; with duplicate LevelIndex values the last match in list order wins.
    /// </summary>
    public global::Level GetLevel(int levelIndex)
    {
        global::Level level = null;
        foreach (global::Level current in levels)
        {
            if (current.LevelIndex == levelIndex)
                level = current;
        }
        return level;
    }

    void HandleLevelCompleted(string eventId, object args)
    {
        UnlockLevel(this.NextLevelIndex);
    }

    /// <summary>
    /// Uses list position, which matches LevelIndex only while sorted indices run 0 to count − 1;
    /// indices at or past the count are ignored.
    /// </summary>
    void UnlockLevel(int levelIndex)
    {
        // Is there an item with such an index in the pool?
        if (levelIndex < levels.Count)
        {
            levels[levelIndex].IsUnlocked = true;
        }
    }

    void UnlockTutorial()
    {
        if (!levels[0].IsUnlocked)
        {
            UnlockLevel(0);
        }       
    }

	#region Persistence

	public void Save()
	{

        PlayerPrefs.SetInt("CurrentLevelIndex", this.CurrentLevelIndex);
        
		// Save all levels.
		foreach (global::Level current in levels)
		{
			current.Save();
		}
	}

	public void Load()
	{
		if (PlayerPrefs.HasKey("CurrentLevelIndex"))
		{
			this.CurrentLevelIndex = PlayerPrefs.GetInt("CurrentLevelIndex");
		}
		else
		{
			// Missing key falls back to index 0.
			currentLevelIndex = 0;
			Debug.Log ("CurrentLevelIndex key not found in PlayerPrefs, setting it to " + CurrentLevelIndex);
		}
		
		// Load all levels.
		foreach (global::Level current in levels)
		{
			current.Load();
		}
	}

	public void ResetData()
	{
		// Reset all levels.
		foreach (global::Level current in levels)
		{
			current.ResetData();
		}
	}

	#endregion
}
