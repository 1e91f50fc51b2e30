/*
 * Holds two persisted prompt flags and some shared static tag strings, and saves and loads the
 * flags through PersistanceManager.
 */
using UnityEngine;

public class Settings : MonoSingleton<Settings>, ISaveable {
	public static string kBaseTag = "Base";
	public static string kAnimalTag = "TargetPlanet";
	public static string kLevelTag = "LevelPlanet";
	public static string bundleId = "com.zalreza.AstroSharkHD.";
	
	private bool fbDismissed = false;
	private bool fbRemind = true;
	
	public bool FacebookConnectDismissed {
		get { return fbDismissed; }
		set { fbDismissed = value; }
	}
	
	public bool FacebookConnectRemind {
		get { return fbRemind; }
		set { fbRemind = value; }
	}
	
	private void Awake () {
		Instance = this;
	}
	
	private void Start () {
		// Start runs after Awake for objects loaded with the scene, so PersistanceManager's list
		// already exists and its delayed LoadData includes this object.
		MonoSingleton<PersistanceManager>.Instance.RegisterPersistence (this);
	}
	
	
	//////////////////////////////////////////////
	/// Settings
	//////////////////////////////////////////////
	
	public void Save() {
		// Writes only; PersistanceManager.SaveData flushes afterwards.
		MonoSingleton<PersistanceManager>.Instance.SetBool("FBConnectDismissed", fbDismissed);
		MonoSingleton<PersistanceManager>.Instance.SetBool("FBConnectRemind", fbRemind);
	}
	
	public void Load() {
		// The key check matters for fbRemind: GetBool reads a missing key as false, while this
		// flag's default is true.
		if(MonoSingleton<PersistanceManager>.Instance.HasKey("FBConnectDismissed")) {
			fbDismissed = MonoSingleton<PersistanceManager>.Instance.GetBool("FBConnectDismissed");
		}else {
			fbDismissed = false;
		}
		
		if(MonoSingleton<PersistanceManager>.Instance.HasKey("FBConnectRemind")) {
			fbRemind = MonoSingleton<PersistanceManager>.Instance.GetBool("FBConnectRemind");
		}else {
			fbRemind = true;
		}
	}
	
	/// <summary>
	/// Values go back to the defaults whether or not their key was saved yet.
	/// </summary>
	public void ResetData() {
		fbDismissed = false;
		
		fbRemind = true;
	}
}
