/*
 * A settings pop-out menu: a toggle button fans five option buttons out from the toggle's spot and
 * collapses them back, with staggered iTween moves and alpha fades. Start caches each button's
 * GameObject and resting position, wires the handlers, then stacks every button invisibly on
 * menuPosition. Opening or closing goes through HandleSettingsButtonPressed, which flips
 * settingsMenuOpen, locks or unlocks the map, and starts a transition. The transition's own
 * handlers keep isTransitioning set for its whole run, so presses are ignored until it ends. Each
 * option handler then talks to the shared singleton managers for sound, social login, analytics
 * and levels.
 */
using UnityEngine;
using System.Collections;

public class SettingsMenu : MonoBehaviour {

	/// <summary>
	/// Indexed by the handlers and transitions as 0 sound, 1 Game Center, 2 credits, 3 Facebook and
	/// 4 apps, so the order in the inspector matters.
	/// </summary>
	[SerializeField] private UIButton[] buttons;
	/// <summary>
	/// Set to one less than the length of buttons, so the last entry of buttons is never cached or
	/// animated; the transitions reach index 4, which needs at least six entries.
	/// </summary>
	private int numButtons;
	[SerializeField] private FacebookButton facebookButton;
	 [SerializeField] private PackedSprite musicIcon;
	 [SerializeField] private ButtonWithFadingText resetButton;
	 [SerializeField] private ButtonWithFadingText unit9Button;
	[SerializeField] private ButtonWithFadingText creditsButton;
	[SerializeField] private ButtonWithFadingText soundButton;
	[SerializeField] private ButtonWithFadingText gcButton;
	/// <summary>
	/// Parallel to buttons for indices 0 to numButtons-1, so the transitions can move and activate
	/// each button's object directly.
	/// </summary>
	private GameObject[] buttonGOs;

	private Vector3 menuPosition;
	/// <summary>
	/// Each button's resting position when open, read in Start before HideMenuImmediately stacks
	/// the buttons on menuPosition; the show transition moves button i back to entry i.
	/// </summary>
	private Vector3[] cachedButtonPositions;

	/// <summary>
	/// Durations in seconds: show and hide set the move time and the stagger spacing, the fades set
	/// the alpha tweens, and textFadeDuration sets both label fades and the pause before hiding
	/// starts.
	/// </summary>
	private float settingsShowTime 			= 0.15f;
	private float settingsHideTime 			= 0.1f;
	private float textFadeDuration 			= 0.15f;
	private float settingsShowFadeDuration 	= 0.15f;
	private float settingsHideFadeDuration 	= 0.05f;

	/// <summary>
	/// True from the began handler to the complete handler of a show or hide transition; while
	/// true, toggle presses are ignored.
	/// </summary>
	private bool isTransitioning;
	private bool settingsMenuOpen;
	/// <summary>
	/// When false, HandleSettingsButtonPressed and so CloseSettingsMenu do nothing; the option
	/// buttons keep working.
	/// </summary>
	private bool isEnabled = true;

	private UIButton button;

	public delegate void SettingsMenuEventHandler();
	
	// Events
	public SettingsMenuEventHandler OnSettingsMenuOpening;
	public SettingsMenuEventHandler OnSettingsMenuOpen;
	public SettingsMenuEventHandler OnSettingsMenuClosing;
	public SettingsMenuEventHandler OnSettingsMenuClosed;

	// Setters & Getters
	
	public Vector3 Position 
	{
		// The setter also moves the menu object. HideMenuImmediately stacks the buttons on
		// menuPosition, so a new value takes effect for them the next time it runs.
		get { return menuPosition; }
		set 
		{
			menuPosition = value;
			gameObject.transform.position = menuPosition;
		}
	}
	
	// Properties
	public bool SettingsMenuOpen { get { return settingsMenuOpen; } }
	public bool IsTransitioning { get { return isTransitioning; } }
	
	public UIButton Button { get { return button; } }
	
	public bool IsEnabled
	{
		set { isEnabled = value; }
		get { return isEnabled; }
	}
	
	// Lifecycle
	void Start ()
	{
		// Computed before CacheGameObjects and CachePositions because both size their arrays from
		// it.
		numButtons = buttons.Length - 1;
		// The reset button is removed as soon as the menu starts; its field is not used again.
		Destroy(resetButton.gameObject);
		
		// The order matters: CachePositions reads transforms through buttonGOs, and
		// HideMenuImmediately must run last because it moves the buttons away from the positions
		// just cached.
		CacheGameObjects();
		CachePositions ();
		
		RegisterHandlers();
		
		SetupFadingButtons();
		
		// Starts closed: labels hidden, buttons transparent, stacked and inactive, matching
		// settingsMenuOpen being false.
		HideMenuImmediately();
	}
	
	// Housekeeping
	private void CacheGameObjects()
	{
		// The UIButton on this same object is the toggle; it is exposed through Button and passed
		// as the sender by CloseSettingsMenu.
		button = gameObject.GetComponent<UIButton>();

		buttonGOs = new GameObject[numButtons];
		for (int i = 0; i < numButtons; ++i) {
			buttonGOs[i] = buttons[i].gameObject;
		}
	}

	private void CachePositions ()
	{
		// Taken from the menu's own transform, so every hidden button is stacked on the toggle's
		// spot.
		menuPosition = gameObject.transform.position;
		
		cachedButtonPositions = new Vector3[numButtons];
		for (int i = 0; i < numButtons; ++i) 
		{
			cachedButtonPositions[i] = buttonGOs[i].transform.position;
		}
	}
	
	private void RegisterHandlers()
	{
		// Each option handler is bound by index, so this mapping and the order of buttons must
		// agree.
		button.SetValueChangedDelegate(HandleSettingsButtonPressed);
		buttons[0].SetValueChangedDelegate(HandleSoundButtonPressed);
		buttons[1].SetValueChangedDelegate(HandleGameCenterButtonPressed);
		buttons[2].SetValueChangedDelegate(HandleCreditsButtonPressed);
		buttons[3].SetValueChangedDelegate(HandleFBSettingsButtonPressed);
		buttons[4].SetValueChangedDelegate(HandleUnit9AppsButtonsPressed);
	}
	
	// Handlers
	private void HandleSettingsButtonPressed(IUIObject obj)
	{
		// Presses during an animation are dropped instead of queued, so state cannot flip halfway
		// through a transition.
		if (!isEnabled || isTransitioning) return;
		
		MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		
		// Opening turns map scrolling and map buttons off so touches do not reach the map behind
		// the menu; closing turns them back on.
		if (!settingsMenuOpen)
		{
			settingsMenuOpen = true;
			MonoSingleton<MapController>.Instance.IsScrollable = false;
			MonoSingleton<MapController>.Instance.EnableButtons(false);
			// UpdateButtonsState runs after ShowMenu has started the transition, so the sound
			// label is corrected while the labels are still fading in.
			ShowMenu();
			UpdateButtonsState();

			if (OnSettingsMenuOpening != null)
			{
				// Opening and closing listeners fire here, at the start; the Open and Closed
				// listeners fire from the transitions' complete handlers.
				OnSettingsMenuOpening();
			}
			MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Settings Menu Opened");
		}
		else 
		{
			settingsMenuOpen = false;
			MonoSingleton<MapController>.Instance.IsScrollable = true;
			MonoSingleton<MapController>.Instance.EnableButtons(true);
			HideMenu();
			
			if (OnSettingsMenuClosing != null)
			{
				OnSettingsMenuClosing();
			}
		}
	}
	
	/// <summary>
	/// gcButton is not given a fade duration here, unlike the other four labelled buttons.
	/// </summary>
	private void SetupFadingButtons()
	{;
		facebookButton.FadeDuration = textFadeDuration;
		unit9Button.FadeDuration = textFadeDuration;
		creditsButton.FadeDuration = textFadeDuration;
		soundButton.FadeDuration = textFadeDuration;
	}
	
	/// <summary>
	/// Also called at the end of every hide transition, so each show starts from the same state:
	/// every button clear, at menuPosition and inactive.
	/// </summary>
	private void HideMenuImmediately()
	{
		facebookButton.HideText(true);
		unit9Button.HideText(true);
		soundButton.HideText(true);
		creditsButton.HideText(true);
		
		// Runs over the cached buttons only, so it has the same length rule as numButtons.
		for (int i = 0; i < numButtons; ++i) 
		{
			buttons[i].Color = Color.clear;
			buttonGOs[i].transform.position = menuPosition;
			if (i == 0) 
			{
				buttonGOs[i].SetActive(false);
			}
			else 
			{
				buttonGOs[i].SetActive(false);
			}
		}
	}
	
	// Logic
	private void UpdateButtonsState()
	{
		// Asks the social manager to refresh the Facebook name each time the menu opens, and again
		// on pause while it is open.
		MonoSingleton<SocialPlatformsManager>.Instance.CheckIfRefreshFacebookUsername();
		
		// Reads the current audio state without changing it, unlike HandleSoundButtonPressed,
		// which toggles first.
		if (MonoSingleton<SoundManager>.Instance.AudioEnabled)
		{
			musicIcon.PlayAnim("MuteOff");
			soundButton.Text = "SOUND ON";
		}
		else
		{
			musicIcon.PlayAnim("MuteOn");
			soundButton.Text = "SOUND OFF";
		}
	}

	// Extensions
	public void CloseSettingsMenu()
	{
		// Returns when already closed, because HandleSettingsButtonPressed would otherwise open
		// the menu; it also returns while an animation is running, and the toggle itself still
		// checks isEnabled.
		if (isTransitioning || !settingsMenuOpen) return;
		// Reuses the toggle path so closing from code also unlocks the map and raises
		// OnSettingsMenuClosing.
		HandleSettingsButtonPressed(button);
	}
	
	private void HandleSoundButtonPressed(IUIObject obj)
	{
		// The click plays before the toggle; when audio turns back on it plays again below,
		// because the first call ran while audio was still off.
		MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		MonoSingleton<SoundManager>.Instance.ToggleAudio();
		
		// Reads the new state after ToggleAudio, so the icon, label and analytics event all show
		// the result of the toggle.
		if (MonoSingleton<SoundManager>.Instance.AudioEnabled)
		{
			musicIcon.PlayAnim("MuteOff");
			MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
			MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Sound On");
			soundButton.Text = "SOUND ON";
		}
		else
		{
			musicIcon.PlayAnim("MuteOn");
			MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Sound Off");
			soundButton.Text = "SOUND OFF";
		}
	}
	
	/// <summary>
	/// Only plays the click and records an analytics event.
	/// </summary>
	private void HandleGameCenterButtonPressed(IUIObject obj)
	{
		MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Game Center Opened");
	}
	
	private void HandleFBSettingsButtonPressed(IUIObject obj)
	{
		MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		
		// One button does both: it logs in when logged out and logs out when logged in.
		if (!MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook)
		{
			StartCoroutine(FacebookLoginCoroutine());
		}
		else
		{	
			LogUserOutOfFacebook();		
		}
	}
	
	/// <summary>
	/// Runs the manager's login routine inside this object's coroutine, so it stops if this object
	/// is disabled or destroyed.
	/// </summary>
	private IEnumerator FacebookLoginCoroutine()
	{
		yield return MonoSingleton<SocialPlatformsManager>.Instance.AttemptFacebookLogin();
	}
	
	private void HandleUnit9AppsButtonsPressed(IUIObject obj)
	{
		StartCoroutine(OpenUnit9AppsWebsite());
	}
	
	private IEnumerator OpenUnit9AppsWebsite()
	{
		// Cleared before the app-scheme attempt so that only a pause after this point counts as
		// having left the app.
		leftApp = false;
		
		if (MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook)
		{
			// Only logged-in Facebook users get the app link tried first; others always go to the
			// web page after the wait.
			Application.OpenURL("fb://profile/100000000000000");
		}
		
		// WaitForSeconds uses scaled time, so a timeScale of 0 would hold this wait.
		yield return new WaitForSeconds(1.0f);
		
		// A pause in the last second is taken to mean the app link opened, so the web fallback is
		// skipped; otherwise the web page opens.
		if(leftApp)
		{
			leftApp = false;
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/sampleapps");			
		}
	}
	
	/// <summary>
	/// Shared by OpenUnit9AppsWebsite and OnApplicationPause: set to true by any pause, cleared by
	/// the coroutine.
	/// </summary>
	private bool leftApp = false;
	
	private void OnApplicationPause()
	{
		leftApp = true;
		
		// The refresh runs only while the menu is open, so a name changed outside the app is shown
		// on the Facebook button.
		if (SettingsMenuOpen)
		{
			MonoSingleton<SocialPlatformsManager>.Instance.CheckIfRefreshFacebookUsername();
		}
	}
	
	private void HandleCreditsButtonPressed(IUIObject obj)
	{
		// Moves to the last entry of Levels, for example index 9 when there are ten levels; an
		// empty list gives -1.
		MonoSingleton<LevelManager>.Instance.CurrentLevelIndex = MonoSingleton<LevelManager>.Instance.Levels.Count - 1;
		// Starts the coroutine by name on the map controller, so it runs on that object; the
		// settings menu stays open.
		MonoSingleton<MapController>.Instance.StartCoroutine("StartLevel");
	}
	
	private void LogUserOutOfFacebook()
	{
		MonoSingleton<SocialPlatformsManager>.Instance.FacebookLogout();
		// The label is shown again after logout.
		facebookButton.ShowText(true);
	}

	// Transitions
	public void ShowMenu()
	{
		// A new transition graph is built on every call, so handlers never pile up across opens.
		Transition showMenu = GetShowMenuTransition();
		showMenu.BeginTransition();
	}
	
	public void HideMenu()
	{
		// Building the hide graph starts all label fades at once, before any button moves.
		Transition hideMenu = GetHideMenuTransition();
		hideMenu.BeginTransition();
	}
	
	/// <summary>
	/// Each of the five steps moves buttonGOs[i] from menuPosition to cachedButtonPositions[i] and
	/// fades its color from clear to white. As it starts, it briefly activates buttonGOs[i+1],
	/// starts a move toward slot i, then deactivates it. The label of button i shows when its move
	/// ends.
	/// </summary>
	private Transition GetShowMenuTransition()
	{
		// ignoretimescale lets the iTween move run while the game's time scale is 0.
		Transition showFirstButton = Transition.T( 
		                                          iTween.MoveTo, 
		                                          buttonGOs[0], 
		                                          iTween.Hash ( 
		                                                        "position", 	cachedButtonPositions[0], 
		                                                        "time", 		settingsShowTime,
		                                                        "ignoretimescale", true
		                                                      ) 			
		                                         );
		// Data goes to the began handler as its argument, which is how the handler knows which
		// object to activate and fade.
		showFirstButton.Data = buttonGOs[0];
		
		showFirstButton.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(true);
			// bit of a hack to get the initial button to move to the correct position
			buttonGOs[1].SetActive(true);
			iTween.MoveTo(buttonGOs[1], iTween.Hash ( 
			                                         "position", 	cachedButtonPositions[0],
			                                         "time", 		settingsShowTime, 
			                                         "ignoretimescale", true
			                                        )
			              );
			buttonGOs[1].SetActive(false);  	
	
			// The tween's value from 0 to 1 is written as the alpha of white, so 0.5 gives white
			// at half opacity; the first step also fades the music icon with the sound button.
			iTween.ValueTo(button, iTween.Hash ( 
	                                                "from", 			0.0f, 
	                                                "to", 				1.0f,
	                                                "time", 			settingsShowFadeDuration,
	                                                "onupdate", 		(System.Action<object>) ( x => {
			                                           Color c = Color.white;
			                                           c.a = (float) x;
			                                           buttons[0].Color = c;
		                                            	musicIcon.Color = c;
	                                            }),
													"ignoretimescale", true
                                                ));
		};
		
		// Labels show only after their button's move ends, so text does not appear while a button
		// is still sliding.
		showFirstButton.TransitionComplete += delegate {
			soundButton.ShowText();
		};
		
		// Same pattern as the first step, one slot further out: it starts buttonGOs[2] toward slot
		// 1 and shows the Game Center label when done.
		Transition showSecondButton = Transition.T( 
		                                           iTween.MoveTo, 
		                                           buttonGOs[1], 
		                                           iTween.Hash ( 
		                                                        "position", 	cachedButtonPositions[1], 
		                                                        "time", 		settingsShowTime
		                                                        , "ignoretimescale", true
		                                                       ) 			
		                                          );
		showSecondButton.Data = buttonGOs[1];
		
		showSecondButton.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(true);
			buttonGOs[2].SetActive(true);
			iTween.MoveTo(buttonGOs[2], iTween.Hash ( 
			                                         "position", 	cachedButtonPositions[1], 
			                                         "time", 		settingsShowTime,
			                                         "ignoretimescale", true
			                                        )
			              );
			buttonGOs[2].SetActive(false);
			iTween.ValueTo(button, iTween.Hash ( 
			                                    "from", 			0.0f, 
			                                    "to", 				1.0f,
			                                    "time", 			settingsShowFadeDuration,
			                                    "onupdate", 		(System.Action<object>) ( x => {
				Color c = Color.white;
				c.a = (float) x;
				buttons[1].Color = c;
			}), "ignoretimescale", true
			                                   ));
		};
		
		showSecondButton.TransitionComplete += delegate {
			gcButton.ShowText();
		};
		
		// Third step: the credits button goes to slot 2, and buttonGOs[3] is started toward the
		// same slot.
		Transition showThirdButton = Transition.T( 
		                                          iTween.MoveTo, 
		                                          buttonGOs[2], 
		                                          iTween.Hash ( 
		                                                       "position", 	cachedButtonPositions[2], 
		                                                       "time", 		settingsShowTime
		                                                       , "ignoretimescale", true
		                                                      ) 			
		                                         );
		showThirdButton.Data = buttonGOs[2];
		
		showThirdButton.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(true);
			buttonGOs[3].SetActive(true);
			iTween.MoveTo(buttonGOs[3], iTween.Hash ( 
			                                         "position", 	cachedButtonPositions[2], 
			                                         "time", 		settingsShowTime,
			                                         "ignoretimescale", true
			                                        )
			              );
			buttonGOs[3].SetActive(false);
			iTween.ValueTo(button, iTween.Hash ( 
			                                    "from", 			0.0f, 
			                                    "to", 				1.0f,
			                                    "time", 			settingsShowFadeDuration,
			                                    "onupdate", 		(System.Action<object>) ( x => {
				Color c = Color.white;
				c.a = (float) x;
				buttons[2].Color = c;
			}), "ignoretimescale", true
			                                   ));
		};
		
		showThirdButton.TransitionComplete += delegate {
			creditsButton.ShowText();
		};
		
		// Fourth step: the Facebook button goes to slot 3, and buttonGOs[4] is started toward that
		// slot.
		Transition showFourthButton = Transition.T( 
		                                           iTween.MoveTo, 
		                                           buttonGOs[3], 
		                                           iTween.Hash ( 
		                                                        "position", 	cachedButtonPositions[3], 
		                                                        "time", 		settingsShowTime
		                                                        , "ignoretimescale", true
		                                                       ) 			
		                                          );
		showFourthButton.Data = buttonGOs[3];
		
		showFourthButton.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(true);
			buttonGOs[4].SetActive(true);
			iTween.MoveTo(buttonGOs[4], iTween.Hash ( 
			                                           "position", 	cachedButtonPositions[3], 
			                                           "time", 		settingsShowTime,
			                                           "ignoretimescale", true
			                                          )
			              );
			buttonGOs[4].SetActive(false);
			
			iTween.ValueTo(button, iTween.Hash ( 
			                                   "from", 			0.0f, 
			                                   "to", 				1.0f,
			                                   "time", 			settingsShowFadeDuration,
			                                   "onupdate", 		(System.Action<object>) ( x => {
				Color c = Color.white;
				c.a = (float) x;
				buttons[3].Color = c;
			}), "ignoretimescale", true
			                                  ));
		};

		showFourthButton.TransitionComplete += delegate {
			facebookButton.ShowText();
		};
		
		// Last step: there is no next button to start, so its began handler only activates and
		// fades in buttonGOs[4].
		Transition showFifthButton = Transition.T( 
		                                          iTween.MoveTo, 
		                                          buttonGOs[4], 
		                                          iTween.Hash ( 
		                                                       "position", 	cachedButtonPositions[4], 
		                                                       "time", 		settingsShowTime
		                                                       , "ignoretimescale", true
		                                                      ) 			
		                                         );
		showFifthButton.Data = buttonGOs[4];
		
		showFifthButton.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(true);
			iTween.ValueTo(button, iTween.Hash ( 
			                                    "from", 			0.0f, 
			                                    "to", 				1.0f,
			                                    "time", 			settingsShowFadeDuration,
			                                    "onupdate", 		(System.Action<object>) ( x => {
				Color c = Color.white;
				c.a = (float) x;
				buttons[4].Color = c;
			}), "ignoretimescale", true
			                                   ));
		};
		showFifthButton.TransitionComplete += delegate {
			unit9Button.ShowText();
		};
		
		// Stagger spacing is two thirds of the move time: 0.15 - 0.15/3 = 0.1 seconds, so each
		// step begins while the one before is still moving.
		Transition container = Transition.Stagger(settingsShowTime - settingsShowTime/3, true, showFirstButton, 
		                                          showSecondButton,
		                                          showThirdButton, 
		                                          showFourthButton, 
		                                          showFifthButton);
		
		// Handlers on the container, not on the steps, so the flag covers the whole sequence.
		container.TransitionBegan += delegate {
			isTransitioning = true;
		};
		
		// Clearing the flag and raising OnSettingsMenuOpen both wait until the last step finishes.
		container.TransitionComplete += delegate {
			isTransitioning = false;
			if (OnSettingsMenuOpen != null) 
			{
				OnSettingsMenuOpen();
			}
		};
		
		return container;
	}
	
	/// <summary>
	/// The reverse of the show: buttons 1 to 4 each slide onto the slot of the button before them
	/// and fade to clear. Button 0 does not move; a timed step fades it in place. Each step
	/// deactivates its object when it ends, and the menu is reset fully at the end.
	/// </summary>
	private Transition GetHideMenuTransition ()
	{
		// Used as a timed step of settingsHideTime that only fades and deactivates the sound
		// button and music icon.
		Transition wait = Transition.W(settingsHideTime);
		wait.Data = buttonGOs[0];
		
		// Label fades are started here while the graph is built, so all five begin at once when
		// HideMenu is called.
		soundButton.HideText();
		
		// Fades from 1 to 0 over settingsHideFadeDuration, which is shorter than the step itself,
		// so the icon is already clear before the object is deactivated.
		wait.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			
			iTween.ValueTo(button, iTween.Hash ( 
			                                    "from", 			1.0f, 
			                                    "to", 				0.0f,
			                                    "time", 			settingsHideFadeDuration,
			                                    "onupdate", 		(System.Action<object>) ( x => {
				Color c = Color.white;
				c.a = (float) x;
				buttons[0].Color = c;
				musicIcon.Color = c;
			}), "ignoretimescale", true
			                                   ));
		};
		
		// The step ends by deactivating the object, so a closed button cannot take presses even
		// before HideMenuImmediately runs.
		wait.TransitionCompleteWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(false);
		};
		
		// buttonGOs[1] slides back to slot 0, under the sound button; the other steps shift in the
		// same way, one slot down.
		Transition hideFirstButton = Transition.T( 
		                                          iTween.MoveTo, 
		                                          buttonGOs[1], 
		                                          iTween.Hash ( 
		                                                       "position", 	cachedButtonPositions[0], 
		                                                       "time", 		settingsHideTime, "ignoretimescale", true
		                                                      ) 			
		                                         );
		hideFirstButton.Data = buttonGOs[1];
		
		gcButton.HideText();
		
		// SetActive(true) keeps the object visible while it moves and fades, even if it was
		// inactive when the step began.
		hideFirstButton.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(true);
			
			iTween.ValueTo(button, iTween.Hash ( 
			                                    "from", 			1.0f, 
			                                    "to", 				0.0f,
			                                    "time", 			settingsHideFadeDuration,
			                                    "onupdate", 		(System.Action<object>) ( x => {
				Color c = Color.white;
				c.a = (float) x;
				buttons[1].Color = c;
			}), "ignoretimescale", true
			                                   ));
		};
		
		// Deactivated when the move ends; HideMenuImmediately later puts it back on menuPosition.
		hideFirstButton.TransitionCompleteWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(false);
		};
		
		// Credits button back to slot 1, with its label hidden while the graph is built.
		Transition hideSecondButton = Transition.T( 
		                                           iTween.MoveTo, 
		                                           buttonGOs[2], 
		                                           iTween.Hash ( 
		                                                        "position", 	cachedButtonPositions[1], 
		                                                        "time", 		settingsHideTime, "ignoretimescale", true
		                                                       ) 			
		                                          );
		hideSecondButton.Data = buttonGOs[2];
		creditsButton.HideText();
		
		hideSecondButton.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(true);
			
			iTween.ValueTo(button, iTween.Hash ( 
			                                    "from", 			1.0f, 
			                                    "to", 				0.0f,
			                                    "time", 			settingsHideFadeDuration,
			                                    "onupdate", 		(System.Action<object>) ( x => {
				Color c = Color.white;
				c.a = (float) x;
				buttons[2].Color = c;
			}), "ignoretimescale", true
			                                   ));
		};
		
		hideSecondButton.TransitionCompleteWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(false);
		};
		
		// Facebook button back to slot 2.
		Transition hideThirdButton = Transition.T( 
		                                          iTween.MoveTo, 
		                                          buttonGOs[3], 
		                                          iTween.Hash ( 
		                                                       "position", 	cachedButtonPositions[2], 
		                                                       "time", 		settingsHideTime, "ignoretimescale", true
		                                                      ) 			
		                                         );
		hideThirdButton.Data = buttonGOs[3];
		facebookButton.HideText();
		
		hideThirdButton.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(true);
			iTween.ValueTo(button, iTween.Hash ( 
			                                    "from", 			1.0f, 
			                                    "to", 				0.0f,
			                                    "time", 			settingsHideFadeDuration,
			                                    "onupdate", 		(System.Action<object>) ( x => {
				Color c = Color.white;
				c.a = (float) x;
				buttons[3].Color = c;
			}), "ignoretimescale", true
			                                   ));
		};
		
		hideThirdButton.TransitionCompleteWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(false);
		};
		
		// Outermost button back to slot 3; it is listed first below, so it starts first.
		Transition hideFourthButton = Transition.T( 
		                                           iTween.MoveTo, 
		                                           buttonGOs[4], 
		                                           iTween.Hash ( 
		                                                        "position", 	cachedButtonPositions[3], 
		                                                        "time", 		settingsHideTime, "ignoretimescale", true
		                                                       ) 			
		                                          );
		hideFourthButton.Data = buttonGOs[4];
		
		// The gcButton, creditsButton, facebookButton and unit9Button labels are hidden here too,
		// so no label is left visible while its button moves.
		unit9Button.HideText();

		hideFourthButton.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(true);
			
			iTween.ValueTo(button, iTween.Hash ( 
			                                    "from", 			1.0f, 
			                                    "to", 				0.0f,
			                                    "time", 			settingsHideFadeDuration,
			                                    "onupdate", 		(System.Action<object>) ( x => {
				Color c = Color.white;
				c.a = (float) x;
				buttons[4].Color = c;
			}), "ignoretimescale", true
			                                   ));
		};
		
		hideFourthButton.TransitionCompleteWithData += delegate(object o) {
			GameObject button = (GameObject) o;
			button.SetActive(false);
		};
		
		// textFadeDuration is combined ahead of the stagger group, so the label fades can finish
		// before buttons move. Spacing is 0.1 - 0.1/3 ≈ 0.067 seconds, and the steps are listed
		// from the outermost button inward.
		Transition hideMenu = Transition.S(Transition.W(textFadeDuration), Transition.Stagger(settingsHideTime - settingsHideTime / 3, true, hideFourthButton, 
		                                                                        hideThirdButton, 
		                                                                        hideSecondButton, 
		                                                                        hideFirstButton, 
		                                                                        wait));
		// Set when the whole sequence begins, including the opening wait, so the toggle ignores
		// presses the whole time.
		hideMenu.TransitionBegan += delegate {
			isTransitioning = true;
		};
		
		hideMenu.TransitionComplete += delegate {
			isTransitioning = false;
			// Resets every button to the closed layout before OnSettingsMenuClosed fires, so
			// listeners see the menu fully reset.
			HideMenuImmediately();
			if (OnSettingsMenuClosed != null) 
			{
				OnSettingsMenuClosed ();
			}
		};
		
		return hideMenu;
	}
}
