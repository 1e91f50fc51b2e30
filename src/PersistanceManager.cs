/*
 * Keeps a list of ISaveable objects and fans save, load and reset out to each one in registration
 * order, with values stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class PersistanceManager : MonoSingleton<PersistanceManager>{
    
	private List<ISaveable> registeredPersistences;
	
	private void Awake() {
        Instance = this;
		registeredPersistences = new List<ISaveable>();
    }
	
	private void Start() {
		// give the LevelManager time to load everything before calling load
		Invoke("LoadData", .1f);
	}
	
	public void SaveData()
    {
		foreach(var item in registeredPersistences) {
			item.Save();
		}
		
        // Flushes PlayerPrefs to disk once, after every item has written.
        PlayerPrefs.Save();
    }

    public void LoadData()
    {
		foreach(var item in registeredPersistences) {
			item.Load();
		}
    }

    public void ResetSaveData()
    {
		foreach(var item in registeredPersistences) {
			item.ResetData();
		}
		
        this.SaveData();
		
        // Reloads the map scene so objects start again from the reset values.
        Application.LoadLevel("Map");
    }

    public static void DeleteSaveData()
    {
        // Wipes every PlayerPrefs key, including ones no registered item owns; values already held
        // in memory stay as they are.
        PlayerPrefs.DeleteAll();
    }
	
	public void RegisterPersistence(ISaveable persistence) {
		registeredPersistences.Add(persistence);
	}
	
	public void SetBool(string key, bool val) {
		PlayerPrefs.SetInt(key, val == true ? 1 : 0);
	}
	
	public bool GetBool(string key) {
		// A missing key reads as 0, so it returns false.
		return PlayerPrefs.GetInt(key) == 1;
	}
	
	public bool HasKey(string key) {
		return PlayerPrefs.HasKey(key);
	}
}
