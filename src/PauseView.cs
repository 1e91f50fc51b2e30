using UnityEngine;

/// <summary>
/// Pause view.
/// Shows the pause screens and gives the user options to continue, quit or restart.
/// </summary>
public class PauseView : View
{
	#region Serialized Properties
	[SerializeField] private SpriteText title;
	[SerializeField] private SpriteText score;
	[SerializeField] private UIButton resumeButton;
	[SerializeField] private UIButton replayButton;
	[SerializeField] private UIButton mainMenuButton;
	[SerializeField] private MissionsContainer missionsContainer;
	/// <summary>
	/// Only the Android settings menu is wired to events and checked by the handlers; the other is
	/// just deactivated in Start.
	/// </summary>
	[SerializeField] private SettingsPauseMenu settingsIphoneMenu;
	[SerializeField] private SettingsPauseMenuAndroid settingsAndroidMenu;
	
	[SerializeField] private Color backgroundColor;
	[SerializeField] private GameObject[] backgroundBoxes;
	
	// Background mask is the big box that frames the screen
	private GameObject bgMask;
	private Vector3 bgMaskPos;
	private Vector3 bgMaskSettingsMenuOpenPos;
	private bool isTransitioning;
	private float animationTime = 0.2f;
	#endregion
	
	#region Accessors
	public SettingsPauseMenuAndroid SettingsAndroidMenu
	{
		get { return settingsAndroidMenu; }
	}
	
	public SettingsPauseMenu SettingsIphoneMenu
	{
		get { return settingsIphoneMenu; }
	}
	
	public bool IsTransitioning
	{
		get { return isTransitioning;}
	}
	#endregion
	
	#region Unity Methods
	protected override void Start ()
	{
		settingsIphoneMenu.gameObject.SetActive(false);
		
		title.Text = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("pauseTitle").ToUpper();
		
		resumeButton.SetValueChangedDelegate(HandleResumeButtonPressed);
		replayButton.SetValueChangedDelegate(HandleReplayButtonPressed);
		mainMenuButton.SetValueChangedDelegate(HandleMainMenuButtonPressed);
		
		// Have to call base.Start here as it checks if missionCanvasGrouo has an overridden color - if it does it sets UI invisible
		base.Start();
		
		// Disable sections if tutorial
		if(MonoSingleton<LevelManager>.Instance.IsTutorial)
		{
			missionsContainer.gameObject.SetActive(false);
			// In a tutorial the score box is deactivated here, and the score transition below also
			// leaves its renderers off.
			backgroundBoxes[1].SetActive(false);
		}
		
		for(int i=0; i<missionsContainer.MissionItems.Count; i++)
		{
			missionsContainer.MissionItems[i].SetVisibility(false);
		}
		
		DisplayButtons(false);
		
		bgMask = MonoSingleton<ViewManager>.Instance.BackgroundMask;
		bgMaskPos = bgMask.transform.position;
		// Opening settings slides the mask 5 units up from where it stood at Start, for example y
		// 0 to y 5; closing returns it to this stored spot.
		bgMaskSettingsMenuOpenPos = bgMaskPos + new Vector3(0, 5, 0);
		
		// Add listeners for when settings menu is open
		SettingsAndroidMenu.OnSettingsMenuOpening += OnSettingsMenuOpening;
		SettingsAndroidMenu.OnSettingsMenuClosed += OnSettingsMenuClosed;
	}
	
	
	#endregion
	
	private void OnSettingsMenuOpening()
	{
		// Move background mask to reveal settings menu
		Transition trans = Transition.T(iTween.MoveTo, bgMask,
					iTween.Hash("position", bgMaskSettingsMenuOpenPos, "time", 1f, "ignoretimescale", true));
		trans.BeginTransition();
		
		MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(0.5f, 1f);
	}
	
	private void OnSettingsMenuClosed()
	{
		// Move background mask back
		Transition trans = Transition.T(iTween.MoveTo, bgMask,
					iTween.Hash("position", bgMaskPos, "time", 1f, "ignoretimescale", true));
		trans.BeginTransition();
		
		MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(0, 1f);
	}
	
	#region Handlers
	private void HandleResumeButtonPressed(IUIObject obj)
	{
		// Don't fire event if settings menu is open
		if(!settingsAndroidMenu.SettingsMenuOpen)
		{
			// Play Sound
			MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
			
			// Change game states
			MonoSingleton<GameController>.Instance.Pause();
			
			if(!MonoSingleton<LevelManager>.Instance.IsTutorial)
			{
				// Resume returns to whichever view the level came from: main play or tutorial.
				MonoSingleton<ViewManager>.Instance.SwitchToMainView();
			}
			else
			{
				MonoSingleton<ViewManager>.Instance.SwitchToTutorialView();
			}
		}
	}
	
	private void HandleMainMenuButtonPressed(IUIObject obj)
	{
		if(!settingsAndroidMenu.SettingsMenuOpen)
		{
			// Play Sound
			MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
			
			// Change game states
			MonoSingleton<GameController>.Instance.Quit();
			
			// Reset level's missions
			MonoSingleton<LevelManager>.Instance.CurrentLevel.ResetMissions();
			
			// Unpause, it pauses the game at the end of InitialiseLevel
			MonoSingleton<GameController>.Instance.Pause();
		}
	}
	
	private void HandleReplayButtonPressed(IUIObject obj)
	{
		if(!settingsAndroidMenu.SettingsMenuOpen)
		{
			// Play Sound
			MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
			
			// Change game states
			MonoSingleton<GameController>.Instance.Pause();
			MonoSingleton<GameController>.Instance.RestartLevel();
		}
	}
	#endregion
	
	#region Inherited Methods
	protected override void DisplayTransitionBegan ()
	{
		base.DisplayTransitionBegan ();
		// Stays true until the button transition completes; IsTransitioning exposes it to other
		// code.
		isTransitioning = true;
		
		HideUI();
		
		// Set the mission's initial visual states
		for(int i=0; i<missionsContainer.MissionItems.Count; i++)
		{
			missionsContainer.MissionItems[i].SetVisibility(false);
		}
		
		StartTransitions();
		
		// Reset on every display so the title follows a language change made while paused.
		title.Text = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("pauseTitle").ToUpper();
		
		MonoSingleton<ViewManager>.Instance.MaskBackground(0.75f, 0.5f);
		
		// Add high pass filter if sound manager is initialised - OS logos can sometimes trigger pause screen before sound is initialised
		if(MonoSingleton<SoundManager>.IsInitialized)
		{
			MonoSingleton<SoundManager>.Instance.AddHighPassFilter();
		}
		// The Android settings menu is enabled only while this view is shown and disabled again in
		// HideTransitionComplete.
		SettingsAndroidMenu.IsEnabled = true;
		MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Level " + MonoSingleton<LevelManager>.Instance.CurrentLevelIndex + ": Paused", false);
	}
	
	protected override void HideTransitionBegan ()
	{
		base.HideTransitionBegan ();
		
		HideUI();
		MonoSingleton<ViewManager>.Instance.UnmaskBackground(0.5f);
	}
	
	protected override void DisplayTransitionComplete ()
	{
		// Update visibility on mission coins
		base.DisplayTransitionComplete ();
		if(missionsContainer)
		{
			missionsContainer.SetDisplayNumCollected(true);
		}
	}
	
	protected override void HideTransitionComplete ()
	{
		base.HideTransitionComplete ();
		
		DisplayButtons(false);
		// This call has no IsInitialized check, unlike the add in DisplayTransitionBegan.
		MonoSingleton<SoundManager>.Instance.RemoveHighPassFilter();
		SettingsAndroidMenu.IsEnabled = false;
	}
	#endregion
	
	// Functions to deal with corrnering the interface
	private void HideUI()
	{
		// Disable the game object so we have no hidden colliders doing bad things to the buttons.
		backgroundBoxes[0].SetActive(false);
		
		// Score title thing
		backgroundBoxes[1].renderer.enabled = false;
		backgroundBoxes[1].transform.GetChild(0).renderer.enabled = false;
		
		backgroundBoxes[2].SetActive(false);
	}
	
	private void DisplayButtons(bool isVisible)
	{
		resumeButton.gameObject.SetActive(isVisible);
		mainMenuButton.gameObject.SetActive(isVisible);
		replayButton.gameObject.SetActive(isVisible);
	}
	
	private void StartTransitions()
	{
		// Background small boxes
		Transition smallBackgroundBoxTrans = Transition.T(iTween.ScaleFrom, backgroundBoxes[0],
					iTween.Hash("scale", Vector3.zero, "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
	
		// Background large box
		Transition largeBackgroundBoxTrans = Transition.T(iTween.ScaleFrom, backgroundBoxes[1],
					iTween.Hash("scale", Vector3.zero, "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
	
		// Bottom background box
		Transition bottomBackgroundBoxTrans = Transition.T(iTween.ScaleFrom, backgroundBoxes[2],
					iTween.Hash("scale", Vector3.zero, "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		
		// Title
		Transition titleTrans = Transition.T(iTween.ScaleFrom, title.gameObject,
					iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.2f), "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		titleTrans.TransitionBegan += () =>
		{
			// Turning off the title & score visually can cause it's transform to go funny
			// This hack just never hides them
			// Wobblescore messes up second transition, so just never hide
			title.gameObject.SetActive(true);
		};
		
		// Score
		Transition scoreTrans = Transition.T(iTween.ScaleFrom, score.gameObject,
					iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.2f), "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		scoreTrans.TransitionBegan += () =>
		{
			// Don't show if tutorial
			if(!MonoSingleton<LevelManager>.Instance.IsTutorial)
			{
				backgroundBoxes[1].renderer.enabled = true;
				backgroundBoxes[1].transform.GetChild(0).renderer.enabled = true;
			}
		};
		
		Transition resumeButtonTrans = Transition.T(iTween.ScaleFrom, resumeButton.gameObject, iTween.Hash("scale", Vector3.zero, "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		Transition replayButtonTrans = Transition.T(iTween.ScaleFrom, replayButton.gameObject, iTween.Hash("scale", Vector3.zero, "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		Transition mainMenuButtonTrans = Transition.T(iTween.ScaleFrom, mainMenuButton.gameObject, iTween.Hash("scale", Vector3.zero, "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		Transition buttonsT = Transition.P(resumeButtonTrans, replayButtonTrans, mainMenuButtonTrans);
		buttonsT.TransitionBegan += () =>
		{
			DisplayButtons(true);
		};
		buttonsT.TransitionComplete += () =>
		{
			isTransitioning = false;
		};
		
		// Mission items - as we need to wait between each missions transition the best way to animate these is to create a waiting transition
		// and listen for it to complete, then play the next transition
		System.Collections.Generic.List<Transition> missionTransitions = new System.Collections.Generic.List<Transition>();
		for(int i=0; i<3; i++)
		{
			// Unlike the missions screen, the wait takes a second argument, true.
			Transition trans = Transition.W(.1f, true);
			trans.Data = missionsContainer.MissionItems[i];
			trans.TransitionBeganWithData += (object o) =>
			{
				// Update all missions that are time based - if one is active the others should update too
				MissionItemView mi = (MissionItemView)o;
				// Timed missions refresh their info each time the pause screen opens, since their
				// values change during play.
				if(mi.Mission && mi.Mission.IsTimedMission)
				{
					mi.SetMissionInfo();
				}
				
				mi.SetVisibility(true);
				iTween.ScaleFrom(mi.gameObject, iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.2f), "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
			};
			missionTransitions.Add(trans);
		}
		missionTransitions[0].TransitionComplete += () =>
		{
			missionTransitions[1].BeginTransition();
		};
		missionTransitions[1].TransitionComplete += () =>
		{
			missionTransitions[2].BeginTransition();
		};
		missionTransitions[2].TransitionComplete += () =>
		{
			buttonsT.BeginTransition();
		};
				
		// Compund transitions
		Transition bgTrans = Transition.P(smallBackgroundBoxTrans, largeBackgroundBoxTrans, bottomBackgroundBoxTrans);
		Transition UITransition = Transition.P(titleTrans, scoreTrans, missionTransitions[0]);
		
		bgTrans.TransitionBegan += () => 
		{
			for(int i=0; i<3; i++)
			{
				backgroundBoxes[i].SetActive(true);
			}
		};

		bgTrans.TransitionComplete += () => 
		{
			UITransition.BeginTransition();
		};
		
		// Tutorials skip the background boxes and start straight from the title, score and
		// missions.
		if(MonoSingleton<LevelManager>.Instance.IsTutorial)
		{
			UITransition.BeginTransition();
		}
		else
		{
			bgTrans.BeginTransition();
		}
	}

	
}
