/*
 * Drives the level-select map scene. It fades the backdrop in and starts the level-select music.
 * About 0.2 seconds later it prunes the button list, scrolls to the current level, spawns the hero
 * orbiting that level's planet and marks locked levels with lock icons. Snapping the scroll list
 * to a button makes that level current and retargets the hero's orbit. Tapping the current button
 * either starts the level, fading the backdrop, saving and loading the "Main" scene, or, when
 * locked, shakes its lock icon and fades a locked message in and out. LevelManager's current level
 * index is the shared state these steps read or write.
 */
using UnityEngine;
using MelriTix;
using System.Collections;
using System.Collections.Generic;

public class MapController : MonoSingleton<MapController> {
		[SerializeField]
		private Camera gameCamera;
		[SerializeField]
		private Camera hudCamera;
		[SerializeField]
		private GameObject lockIconPrefab;

		/// <summary>
		/// Set to planets[CurrentLevelIndex] at spawn and on every snap, so it follows the level
		/// the list last snapped to.
		/// </summary>
		private Planet startingPlanet;
    public Planet StartingPlanet {
        get { return startingPlanet; }
    }

    [SerializeField]
    private Astro heroPrefab;
    /// <summary>
    /// Created in SpawnPlayerAtStartingPlanet; SetCurrentLevel assigns its orbit, so it assumes
    /// this already exists.
    /// </summary>
    private Astro hero;
    public Astro Hero {
        get { return hero; }
    }

    [SerializeField]
    private MapView mapView;
    
    [SerializeField]
    private UIScrollList mapList;
    
    [SerializeField]
    private GameObject solidBackground;
    public GameObject SolidBackground {
    	get { return solidBackground; }
    }
    
    [SerializeField]
    private ScreenQuad solidBackgroundQuad;

		/// <summary>
		/// Write-only; toggles touch scrolling of mapList, which is turned off once a level is
		/// being started.
		/// </summary>
		public bool IsScrollable {
			set { this.mapList.touchScroll = value; }
		}
    
    [SerializeField]
    private UIListButton[] levelSelectButtons;
    
    [SerializeField]
    private Planet[] planets;

		private int demoLevelIndex;

    [SerializeField]
    private AudioClip lockSound;
    
    [SerializeField]
    private float planetLockShakeMag = 4.0f;
    
    /// <summary>
    /// Subtracted from each color channel on press and added back on release; a white button at 1.0
    /// goes to 0.7 and returns to 1.0.
    /// </summary>
    private float buttonSelectedDarkness = 0.3f;
    
    /// <summary>
    /// Added to the parent's position whenever a lock icon is placed or put back after shaking.
    /// </summary>
    private Vector3 lockIconOffset = new Vector3(0, 0, -10);
    
    private Color solidBackgroundColor;
    
    /// <summary>
    /// True from the moment the locked message starts fading in until its fade-out completes; while
    /// set, taps on locked levels do nothing.
    /// </summary>
    private bool lockedTextOn;

		/// <summary>
		/// Registers this instance with the singleton base in Awake, ahead of Start, so other
		/// objects can reach it through Instance.
		/// </summary>
		private void Awake() {
			MapController.Instance = this;
		}
		
    private void Start() {
    	// Fades the black backdrop from its current alpha down to 0 over 2.5 seconds.
    	UnmaskBackground(2.5f);
      
      AddLevelSelectButtonHandlers();
      
      if (SoundManager.IsInitialized) {
     		SoundManager.Instance.PlayLevelSelectMusic();     	
      }
      
      // Need to wait a little bit for the mapList to initialise before starting it at the right Planet
      Invoke("InitialiseScrollView", 0.2f);
    }	
    
    /// <summary>
    /// Runs once, 0.2 seconds after Start. SetCurrentLevel, registered here as the snap delegate,
    /// uses the hero that SpawnPlayerAtStartingPlanet creates a few lines later.
    /// </summary>
    private void InitialiseScrollView() {
		// Drops any button whose object is named RandomDonatePlanet from the scroll list before
		// scrolling to the current level.
		for (int i = 0, l = levelSelectButtons.Length; i < l; i++){
			if (levelSelectButtons[i].gameObject.name == "RandomDonatePlanet")
				mapList.RemoveItem(levelSelectButtons[i] as IUIListObject, true);
		}

      // Brings the current level's button into view before the snap delegate is attached.
      mapList.ScrollToItem(LevelManager.Instance.CurrentLevelIndex, 0);     
			mapList.AddItemSnappedDelegate(SetCurrentLevel);
      SpawnPlayerAtStartingPlanet();
      // UpdateInfo is skipped when there is no current level, but the view is displayed either
      // way.
      if (LevelManager.Instance.CurrentLevel) {
      	mapView.UpdateInfo();
      }
      mapView.Display();
      
      SetupLevelIsLockedState();
    }
    
    /// <summary>
    /// Every button routes all its pointer events through HandleLevelSelectButtonInput.
    /// </summary>
    private void AddLevelSelectButtonHandlers() {
      for (int i = 0, l = levelSelectButtons.Length; i < l; i++) {
        levelSelectButtons[i].AddInputDelegate(HandleLevelSelectButtonInput);
      }       
    }

	/// <summary>
	/// Sets controlIsEnabled on every level button at once.
	/// </summary>
	public void EnableButtons(bool enable){
		for (int i = 0, l = levelSelectButtons.Length; i < l;  i++){
			levelSelectButtons[i].controlIsEnabled = enable;
		}
	}
		
    /// <summary>
    /// Reacts only to the button whose Index equals the current level index, the one the list last
    /// snapped to; input on any other button is ignored. Press and release darken and restore
    /// unlocked buttons, and a tap starts an unlocked level or plays the locked feedback.
    /// </summary>
    void HandleLevelSelectButtonInput(ref POINTER_INFO ptr) {
    	if (LevelManager.Instance.CurrentLevel && ptr.targetObj.gameObject.GetComponent<UIListButton>().Index == LevelManager.Instance.CurrentLevelIndex ) {
	      if (LevelManager.Instance.CurrentLevel.IsUnlocked) {
	        // Press reads the current color and darkens it; release reads the darkened color and
	        // adds the amount back, so a press and a release must pair up to return to the
	        // original.
	        Color temp = ptr.targetObj.gameObject.renderer.material.GetColor("_Color");
	        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
	          ptr.targetObj.gameObject.renderer.material.SetColor("_Color", new Color(
	            temp.r - buttonSelectedDarkness, 
	            temp.g - buttonSelectedDarkness,
	            temp.b - buttonSelectedDarkness,
	            temp.a));
	        }
	        if (ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF) {
	          ptr.targetObj.gameObject.renderer.material.SetColor("_Color", new Color(
	            temp.r + buttonSelectedDarkness, 
	            temp.g + buttonSelectedDarkness,
	            temp.b + buttonSelectedDarkness,
	            temp.a));
	        }
	      }
	      if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
	        if (LevelManager.Instance.CurrentLevel.IsUnlocked) {
						
	        	//No scrolling as level is started. To prevent camera getting stuck on other planet.
	        	
						IsScrollable = false;
             //disables collider on the clicked map
            ptr.targetObj.gameObject.collider.enabled = false;
						
						// Analytics event - player starts a level
						Dictionary<string, string> customParameters = new Dictionary<string, string>();
						// The event name embeds the level index, for example "Level 3: Best
						// Missions Attempt", with the missions completed so far as its one
						// parameter.
						customParameters.Add("No of Missions Completed", LevelManager.Instance.CurrentLevel.MissionsCompleted.ToString());
						AnalyticsManager.Instance.TrackEventWithParams ("Level " + LevelManager.Instance.CurrentLevelIndex + ": Best Missions Attempt", customParameters, false);
						
			      if (SoundManager.IsInitialized) {
			        SoundManager.Instance.Play(SoundManager.Instance.LevelSelectedSound, 0.5f);
			      }
			   		// StartLevel fades the backdrop, then saves and loads the Main scene after 0.8
			   		// seconds.
			   		StartCoroutine(StartLevel());
	        } else {
	        	// Further taps are ignored until the previous message has fully faded out, so the
	        	// locked animations never overlap.
	        	if (!lockedTextOn) {
		        	SoundManager.Instance.Play(lockSound, 0.5f);
		        	
		        	// Finds the icon added by SetupLevelIsLockedState, which strips "(Clone)" from
		        	// its name so this lookup can match.
		        	GameObject lockIcon = ptr.targetObj.gameObject.transform.FindChild("Lock").gameObject;
		        	Transition shake = Transition.T(iTween.ShakePosition, lockIcon, iTween.Hash(
		        		"amount", new Vector3(planetLockShakeMag, planetLockShakeMag, 0),
		        		"islocal", true,
		        		"time", 1.5f));
		        	// Whether the 1.5-second shake completes or is interrupted, the icon is put
		        	// back at the same spot SetupLevelIsLockedState gave it.
		        	shake.TransitionInterrupted += delegate {
		          		lockIcon.transform.localPosition = new Vector3(transform.parent.position.x, transform.parent.position.y, transform.parent.position.z) + lockIconOffset;
		          	};
		        	shake.TransitionComplete += delegate {
		          		lockIcon.transform.localPosition = new Vector3(transform.parent.position.x, 
							transform.parent.position.y, 
							transform.parent.position.z) + lockIconOffset;
		          	};
		        	shake.BeginTransition();

		        	mapView.LevelLockedMessage.gameObject.SetActive(true);
		        	// The message is placed 20 units up and 30 along z from the tapped button.
		        	mapView.LevelLockedMessage.gameObject.transform.position = ptr.targetObj.transform.position + new Vector3(
		        		0, 20, 30);
		        	// Fades the message's alpha from 0 to 1 over 0.7 seconds, ignoring time scale
		        	// and keeping its RGB.
		        	Transition lockMessageShow = Transition.T(iTween.ValueTo, mapView.LevelLockedMessage.gameObject, iTween.Hash(
		        		"from", 0f,
		        		"to", 1f,
		        		"time", 0.7f,
		        		"ignoretimescale", true,
		        		"onupdate", new System.Action<object>((x) => {
				          	mapView.LevelLockedMessage.SetColor(
				          		new Color(mapView.LevelLockedMessage.Color.r, 
						          	mapView.LevelLockedMessage.Color.g, 
						          	mapView.LevelLockedMessage.Color.b, 
						          	(float)x));
				        	})));
		        	// Resets alpha to 0 as the fade begins and raises lockedTextOn.
		        	lockMessageShow.TransitionBegan += delegate {
		          		mapView.LevelLockedMessage.SetColor(new Color(mapView.LevelLockedMessage.color.r, mapView.LevelLockedMessage.color.g, mapView.LevelLockedMessage.color.b, 0f));
		          		lockedTextOn = true;
		        	};
		        	
		        	Transition lockMessageHide = Transition.T(iTween.ValueTo, mapView.LevelLockedMessage.gameObject, iTween.Hash(
		        		"from", 1f,
		        		"to", 0f,
		        		"time", 0.7f,
		        		"ignoretimescale", true,
		        		"onupdate", new System.Action<object>((x) => {
				          mapView.LevelLockedMessage.SetColor(
				          	new Color(mapView.LevelLockedMessage.Color.r, 
					          	mapView.LevelLockedMessage.Color.g, 
					          	mapView.LevelLockedMessage.Color.b, 
					          	(float)x));
				        })));
		        	// Hiding ends by deactivating the message and clearing lockedTextOn, which
		        	// re-enables the locked feedback.
		        	lockMessageHide.TransitionComplete += delegate {
		          		mapView.LevelLockedMessage.gameObject.SetActive(false);
		          		lockedTextOn = false;
		        	};
		        	
		        	// The fade-out is not part of showSequence; it is started from showWait's
		        	// completion handler.
		        	Transition showWait = Transition.W(1.5f);
		        	showWait.TransitionComplete += delegate {
		        		lockMessageHide.BeginTransition();
		        	};
		        	
		        	Transition showSequence = Transition.P(lockMessageShow, showWait);
		        	showSequence.BeginTransition();
	        	}
	        }
	      }
	    }
    }
    
    /// <summary>
    /// Snap delegate: makes the snapped item's Index the current level, refreshes the info panel
    /// and sends the hero to orbit that level's planet, so planets must be ordered like the list
    /// items.
    /// </summary>
    void SetCurrentLevel(IUIListObject item) {
    	LevelManager.Instance.CurrentLevelIndex = item.Index;
      mapView.UpdateInfo();
      
   
			startingPlanet = planets[LevelManager.Instance.CurrentLevelIndex];

			hero.OrbitFocus = startingPlanet;
			hero.IsOrbiting = true;

    }
   
    void SpawnPlayerAtStartingPlanet() {
    	// A current index of 12 is reset to 0 before it is used to pick a planet.
    	if (LevelManager.Instance.CurrentLevelIndex == 12) {
				LevelManager.Instance.CurrentLevelIndex = 0;
    	}

			startingPlanet = planets[LevelManager.Instance.CurrentLevelIndex];
      // The hero starts at (0, 0, -120) with a speed limit of 50 and is pushed right by a force of
      // 50 before it begins orbiting the starting planet.
      hero = (Astro)Instantiate(heroPrefab);
      
      hero.transform.position = new Vector3(0, 0, -120);
      hero.SpeedLimit = 50;
      
			hero.rigidbody.AddForce(Vector3.right * hero.SpeedLimit, ForceMode.Force);

      hero.OrbitFocus = startingPlanet;
      hero.IsOrbiting = true;
      hero.ChangeTrail = false;
    }
    
    /// <summary>
    /// Lowers the settings menu by 5 units, then fades the backdrop to opaque over 0.8 seconds. It
    /// waits the same 0.8 seconds, so the scene only switches once the fade has run; data is saved
    /// just before Main loads.
    /// </summary>
    public IEnumerator StartLevel() {
      	Vector3 tempPosition = mapView.SettingsAndroidMenu.Position;
      	tempPosition.y -= 5f;
      	mapView.SettingsAndroidMenu.Position = tempPosition;

      	MaskBackground(0.8f);
      	yield return new WaitForSeconds(0.8f);
				PersistanceManager.Instance.SaveData();
				Application.LoadLevel("Main");
    }
    
    /// <summary>
    /// Button i is paired with LevelManager level i; a button whose level is null gets no lock
    /// icon.
    /// </summary>
    void SetupLevelIsLockedState() {
      for (int i = 0, l = levelSelectButtons.Length; i < l; i++) {
        if (LevelManager.Instance.GetLevel(i) != null && !LevelManager.Instance.GetLevel(i).IsUnlocked) {
            GameObject lockIcon = (GameObject)Instantiate(lockIconPrefab);
            lockIcon.transform.parent = levelSelectButtons[i].transform;
            // The parent's world position plus the offset is used as a local position.
            lockIcon.transform.localPosition = new Vector3(transform.parent.position.x, transform.parent.position.y, transform.parent.position.z) + lockIconOffset;
            // Unity appends "(Clone)" to instantiated objects; stripping it lets the
            // FindChild("Lock") lookups in the tap handler and SetupLevelUnlockedState match when
            // the prefab is named Lock.
            lockIcon.name = lockIcon.name.Replace("(Clone)", string.Empty);
        } else if (levelSelectButtons[i].GetComponentInChildren<ParticleSystem>()) {
            // Unlocked levels that have a particle system under their button start playing it.
            levelSelectButtons[i].GetComponentInChildren<ParticleSystem>().Play();
        }
      }
    }

		private void SetupDemoLevelSelect() {
			for (int i = 3, l = levelSelectButtons.Length - 1; i < l; i++) {
					mapList.RemoveItem(levelSelectButtons[i] as IUIListObject, true);
			}
		}
    
    /// <summary>
    /// The one-argument form fades the backdrop to fully opaque.
    /// </summary>
    public void MaskBackground(float time) {
    	ChangeBackgroundAlpha(1f, time);
    }
    
    public void MaskBackground(float amount, float time) {
    	ChangeBackgroundAlpha(amount, time);
    }
    
    public void UnmaskBackground(float time) {
    	ChangeBackgroundAlpha(0.0f, time);
    }
    
    /// <summary>
    /// Tweens the backdrop quad's alpha from its current value to amount over time seconds, always
    /// on black; nothing happens when solidBackground is unassigned.
    /// </summary>
    void ChangeBackgroundAlpha(float amount, float time) {
    	Color temp = Color.black;
    	if (solidBackground) {
    		Transition fadeTransition = Transition.T(iTween.ValueTo, solidBackground, iTween.Hash(
    		"from", solidBackgroundQuad.Color.a,
    		"to", amount,
    		"time", time,
    		"onupdate", new System.Action<object>((x) => {
          // temp is captured by the callback, so each update rewrites only the alpha of the same
          // black color.
          temp.a = (float)x;
          solidBackgroundQuad.Color = temp;
        })));
        
        fadeTransition.BeginTransition();
    	}
    }

		/// <summary>
		/// Destroys the current level's lock icon and starts its particle effect, matching what
		/// SetupLevelIsLockedState does for levels that are already unlocked.
		/// </summary>
		void SetupLevelUnlockedState() {
			Destroy(levelSelectButtons[LevelManager.Instance.CurrentLevelIndex].gameObject.transform.FindChild("Lock").gameObject);

      if (levelSelectButtons[LevelManager.Instance.CurrentLevelIndex].GetComponentInChildren<ParticleSystem>()) {
        levelSelectButtons[LevelManager.Instance.CurrentLevelIndex].GetComponentInChildren<ParticleSystem>().Play();
      }
		}

		/// <summary>
		/// Does nothing if the current level is already unlocked; otherwise saves the new state
		/// before updating the button.
		/// </summary>
		public void UnlockLevel(){
				if (!LevelManager.Instance.CurrentLevel.IsUnlocked) {
						LevelManager.Instance.CurrentLevel.IsUnlocked = true;
						PersistanceManager.Instance.SaveData();
						this.SetupLevelUnlockedState();
				}
		}
		
		void Update() {
			// Escape, which Unity also raises for the Android back key, closes the settings menu
			// if it is open and quits only when it is already closed.
			if (Input.GetKeyDown(KeyCode.Escape)) {  
				if (mapView.SettingsAndroidMenu.SettingsMenuOpen == true) { //Close Settings Menu
					mapView.SettingsAndroidMenu.CloseSettingsMenu();
				} else { //Close Application if Settings menu is already closed
		    	Application.Quit();
		    }
		 	}
    }
}
