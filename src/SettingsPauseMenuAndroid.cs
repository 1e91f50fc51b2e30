/*
 * Drives a settings button that unfolds three entries out of the menu's own position and folds
 * them back: a sound toggle, Facebook login or logout, and a link that opens a Facebook profile or
 * page. Start caches the entries and their scene positions, wires the handlers, then collapses
 * everything. Each press of the settings button flips settingsMenuOpen, locks or frees the map,
 * and plays a show or hide transition that is built anew each time. isTransitioning, set by those
 * transitions, blocks further toggles while one runs, and the four public delegates report
 * opening, open, closing and closed.
 */
using System;
using System.Collections;
using UnityEngine;

public class SettingsPauseMenuAndroid : MonoBehaviour
{

	[SerializeField]
	private UIButton[] buttons;
	[SerializeField]
	private FacebookButton facebookButton;

	[SerializeField]
	private PackedSprite musicIcon;
	[SerializeField]
	private ButtonWithFadingText unit9Button;
	[SerializeField]
	private ButtonWithFadingText soundButton;

	/// <summary>
	/// GameObjects of the buttons array, using the same indices; filled in CacheGameObjects.
	/// </summary>
	private GameObject[] buttonGOs;

	/// <summary>
	/// The point every entry collapses onto when hidden. The Position setter changes it and moves
	/// this object, while cachedButtonPositions keep the values read in Start.
	/// </summary>
	private Vector3 menuPosition;
	/// <summary>
	/// Each entry's position as placed in the scene, read once in Start before HideMenuImmediately
	/// moves the entries onto menuPosition. The show transition slides the entries back to these
	/// slots.
	/// </summary>
	private Vector3[] cachedButtonPositions;

	public delegate void SettingsMenuEventHandler();
	
	public SettingsMenuEventHandler OnSettingsMenuOpening;
	public SettingsMenuEventHandler OnSettingsMenuOpen;
	public SettingsMenuEventHandler OnSettingsMenuClosing;
	public SettingsMenuEventHandler OnSettingsMenuClosed;

	/// <summary>
	/// Slide durations in seconds. The Stagger calls also derive their first argument from these
	/// values.
	/// </summary>
	private float settingsShowTime = 0.15f;
	private float settingsHideTime = 0.1f;

	/// <summary>
	/// textFadeDuration is given to all three fading text buttons. It is also the length passed to
	/// the Transition.W that heads the hide transition, whose labels start hiding while that
	/// transition is built.
	/// </summary>
	private float textFadeDuration = 0.15f;
	private float settingsShowFadeDuration = 0.15f;
	private float settingsHideFadeDuration = 0.05f;

	/// <summary>
	/// isEnabled lets other code make settings-button presses be ignored. isTransitioning is true
	/// from a show or hide transition's begin until its completion.
	/// </summary>
	private bool isEnabled = true;
	private bool isTransitioning;

	/// <summary>
	/// Flipped at the press, before the show or hide animation runs, so during a transition it
	/// already reports the target state.
	/// </summary>
	private bool settingsMenuOpen;

	private bool fbEditor;

	private UIButton button;
	
	public Vector3 Position 
	{ 
		get 
		{
			return menuPosition;
		}
		set
		{
			menuPosition = value;
			gameObject.transform.position = menuPosition;
		} 
	}

	public bool SettingsMenuOpen
	{
		get { return settingsMenuOpen; }
	}

	public bool IsTransitioning 
	{ 
		get 
		{ 
			return isTransitioning; 
		} 
	}

	public UIButton Button
	{
		get
		{
			return button;
		}
	}

	public bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}

	/// <summary>
	/// Order matters. CachePositions reads buttonGOs filled by CacheGameObjects, RegisterHandlers
	/// needs button, and HideMenuImmediately must follow CachePositions so the scene positions are
	/// captured before the entries are moved.
	/// </summary>
	void Start()
	{
		CacheGameObjects();
		CachePositions();
		RegisterHandlers();
		SetupFadingButtons();
		HideMenuImmediately();
	}
	
	private void CacheGameObjects()
	{
		// The settings toggle is the UIButton on this same object. RegisterHandlers and both
		// transitions index buttons 0 to 2, so at least three entries are required.
		button = gameObject.GetComponent<UIButton>();
		
		buttonGOs = new GameObject[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttonGOs[i] = buttons[i].gameObject;
		}
	}
	
	private void CachePositions()
	{
		menuPosition = gameObject.transform.position;
		
		cachedButtonPositions = new Vector3[buttons.Length];
		for (int i = 0; i < buttons.Length; i++)
		{
			cachedButtonPositions[i] = buttonGOs[i].transform.position;
		}
	}

	private void RegisterHandlers()
	{
		button.SetValueChangedDelegate(HandleSettingsButtonPressed);
		
		// Index order is fixed: 0 is sound, 1 is Facebook and 2 is unit9Button's link. The show
		// and hide transitions use the same indices.
		buttons[0].SetValueChangedDelegate(HandleSoundButtonPressed);
		buttons[1].SetValueChangedDelegate(HandleFBSettingsButtonPressed);
		buttons[2].SetValueChangedDelegate(HandleUnit9AppsButtonsPressed);
	}

	private void HandleSettingsButtonPressed (IUIObject obj)
	{
		// Presses while disabled or during a show or hide animation are dropped entirely,
		// including the click sound.
		if (isEnabled && !isTransitioning)
		{
			MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
			
			if (!settingsMenuOpen)
			{

				settingsMenuOpen = true;
				// The map is locked only when MapController is initialized; the close branch
				// unlocks it under the same check.
				if (MonoSingleton<MapController>.IsInitialized)
				{
					MonoSingleton<MapController>.Instance.IsScrollable = false;
					MonoSingleton<MapController>.Instance.EnableButtons(false);
				}
				// Sets the sound icon and label before the slide starts. This runs again when the
				// first entry begins sliding in.
				UpdateButtonsState();
				ShowMenu();
	
				if (OnSettingsMenuOpening != null) 
				{
					// Opening fires once ShowMenu has started its transition. OnSettingsMenuOpen
					// fires later, from that transition's completion.
					OnSettingsMenuOpening();
				}
				MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Settings Menu Opened");
			}
			else
			{
				settingsMenuOpen = false;
				if (MonoSingleton<MapController>.IsInitialized)
				{
					MonoSingleton<MapController>.Instance.IsScrollable = true;
					MonoSingleton<MapController>.Instance.EnableButtons(true);
				}
				// OnSettingsMenuClosed fires from the hide transition's completion, after
				// HideMenuImmediately has reset the entries.
				HideMenu();
	
				if (OnSettingsMenuClosing != null)
				{
					OnSettingsMenuClosing();
				}
			}
		}
	}
	
	#region Buttons Handling
	
	private void SetupFadingButtons()
	{
		facebookButton.FadeDuration = textFadeDuration;
		unit9Button.FadeDuration = textFadeDuration;
		soundButton.FadeDuration = textFadeDuration;
	}
	
	/// <summary>
	/// Puts every entry in the collapsed state: labels hidden with the true flag, fully
	/// transparent, moved onto menuPosition and deactivated. Both Start and the end of the hide
	/// transition rely on it.
	/// </summary>
	private void HideMenuImmediately()
	{
		facebookButton.HideText(true);
		unit9Button.HideText(true);
		soundButton.HideText(true);
		for (int i = 0; i < buttons.Length; i++)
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
	
	/// <summary>
	/// Syncs the sound entry with SoundManager.AudioEnabled, using the same animation names and
	/// labels as HandleSoundButtonPressed, then asks the social manager to check the Facebook
	/// username.
	/// </summary>
	private void UpdateButtonsState()
	{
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

		MonoSingleton<SocialPlatformsManager>.Instance.CheckIfRefreshFacebookUsername();
	}
	
	/// <summary>
	/// Goes through the toggle handler; it does nothing while the menu is closed.
	/// </summary>
	public void CloseSettingsMenu()
	{
		if (!isTransitioning && settingsMenuOpen)
		{
			HandleSettingsButtonPressed(button);
		}
	}

	private void HandleSoundButtonPressed (IUIObject obj)
	{
		MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
				
		// The click plays before the toggle. When audio ends up enabled, the click is played a
		// second time below.
		MonoSingleton<SoundManager>.Instance.ToggleAudio();
		
			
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
	
	private void HandleFBSettingsButtonPressed (IUIObject obj)
	{
		MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
				
		if (!MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook)
		{
			StartCoroutine(FacebookLoginCoroutine());
		}
		else
		{
			LogUserOutOfFacebook();
		}
	}
	
	private IEnumerator FacebookLoginCoroutine()
	{
		yield return MonoSingleton<SocialPlatformsManager>.Instance.AttemptFacebookLogin();
	}
	

	/// <summary>
	/// Set by OnApplicationPause and read by OpenUnit9AppsWebsite to tell whether the native link
	/// took the player out of the app.
	/// </summary>
	private bool leftApp;
	
	/// <summary>
	/// Every call marks leftApp. While the menu is open it also runs the same Facebook username
	/// check as opening the menu does.
	/// </summary>
	void OnApplicationPause()
	{
		leftApp = true;
		
		if (SettingsMenuOpen)
		{
			MonoSingleton<SocialPlatformsManager>.Instance.CheckIfRefreshFacebookUsername();
		}
	}
	
	private void HandleCreditsButtonPressed (IUIObject obj)
	{
		// Selects the last level in the list (Count - 1, so 5 levels give index 4) and starts
		// MapController's StartLevel coroutine by name.
		MonoSingleton<LevelManager>.Instance.CurrentLevelIndex = MonoSingleton<LevelManager>.Instance.Levels.Count - 1;
		
		MonoSingleton<MapController>.Instance.StartCoroutine("StartLevel");
	}
	
	private void HandleUnit9AppsButtonsPressed (IUIObject obj)
	{
		StartCoroutine(OpenUnit9AppsWebsite());
	}
	
	/// <summary>
	/// Tries the native profile link when logged in, waits one frame, and falls back to the web
	/// page only if no pause was seen since the press; leftApp is cleared first, so only this
	/// attempt counts.
	/// </summary>
	IEnumerator OpenUnit9AppsWebsite()
	{
		leftApp = false;
		if (MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook)
		{
			Application.OpenURL("fb://profile/000000000000000");
		}
		
		yield return null;
		
		if (leftApp)
		{
			leftApp = false;
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/examplestudioapps");	
		}
	}
	
	private void LogUserOutOfFacebook()
	{
		MonoSingleton<SocialPlatformsManager>.Instance.FacebookLogout();
		// After logout, the Facebook entry's label is shown with the same true flag that
		// HideMenuImmediately passes to HideText.
		facebookButton.ShowText(true);
	}
	#endregion
	
	#region Show/Hide
	
	public void ShowMenu()
	{
		Transition showMenu = GetShowMenuTransition();
		
		showMenu.BeginTransition();
	}

	public void HideMenu()
	{
		Transition hideMenu = GetHideMenuTransition();
		
		hideMenu.BeginTransition();
	}
	
	/// <summary>
	/// Builds one slide per entry, from wherever the entry currently is (menuPosition after a hide)
	/// to its cached slot. Each slide fades its button from alpha 0 to 1 over
	/// settingsShowFadeDuration and shows the entry's label when it completes.
	/// </summary>
	private Transition GetShowMenuTransition()
	{
		Transition settingsSlideIn = Transition.T(iTween.MoveTo, buttonGOs[0], iTween.Hash("position", cachedButtonPositions[0], "time", settingsShowTime, "ignoretimescale", true));
		settingsSlideIn.Data = buttonGOs[0];
		// Data carries the entry's GameObject into the handler. When this entry begins, the next
		// entry is briefly activated so an iTween move toward this entry's slot can be started on
		// it, then it is deactivated again until its own slide begins.
		settingsSlideIn.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject)o;
			
			button.SetActive(true);
			
			UpdateButtonsState();
			
			buttonGOs[1].SetActive(true);
			iTween.MoveTo(buttonGOs[1], iTween.Hash("position", cachedButtonPositions[0], "time", settingsShowTime, "ignoretimescale", true));
			buttonGOs[1].SetActive(false);
			
			iTween.ValueTo(button, iTween.Hash(
				"from", 0.0f,
				"to", 1.0f,
				"time", settingsShowFadeDuration,
				"onupdate", (Action<object>)delegate(object a) {
					// Starting from white means only alpha changes. The sound entry also fades
					// musicIcon with it.
					Color color = Color.white;
					color.a = (float) a;
					buttons[0].Color = color;
					musicIcon.Color = color;
				},
				"ignoretimescale", true));
		};
		settingsSlideIn.TransitionComplete += () =>
		{
			soundButton.ShowText();
		};
		
		Transition facebookSlideIn = Transition.T(iTween.MoveTo, buttonGOs[1], iTween.Hash("position", cachedButtonPositions[1], "time", settingsShowTime, "ignoretimescale", true));
		facebookSlideIn.Data = buttonGOs[1];
		facebookSlideIn.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject)o;
			
			button.SetActive(true);
			
			buttonGOs[2].SetActive(true);
			iTween.MoveTo(buttonGOs[2], iTween.Hash("position", cachedButtonPositions[1], "time", settingsShowTime, "ignoretimescale", true));
			buttonGOs[2].SetActive(false);
			
			iTween.ValueTo(button, iTween.Hash(
				"from", 0.0f,
				"to", 1.0f,
				"time", settingsShowFadeDuration,
				"onupdate", (Action<object>)delegate(object a) {
					Color color = Color.white;
					color.a = (float) a;
					buttons[1].Color = color;
				},
				"ignoretimescale", true));
				
		};
		facebookSlideIn.TransitionComplete += () =>
		{
			facebookButton.ShowText();
		};
		
		Transition unit9AppsSlideIn = Transition.T(iTween.MoveTo, buttonGOs[2], iTween.Hash("position", cachedButtonPositions[2], "time", settingsShowTime, "ignoretimescale", true));
		unit9AppsSlideIn.Data = buttonGOs[2];
		unit9AppsSlideIn.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject)o;
			
			button.SetActive(true);
		
			iTween.ValueTo(button, iTween.Hash(
				"from", 0.0f,
				"to", 1.0f,
				"time", settingsShowFadeDuration,
				"onupdate", (Action<object>)delegate(object a) {
					Color color = Color.white;
					color.a = (float) a;
					buttons[2].Color = color;
				},
				"ignoretimescale", true));
		};
		unit9AppsSlideIn.TransitionComplete += () =>
		{
			unit9Button.ShowText();
		};

		// With the default settingsShowTime, the first Stagger argument is 0.15 - 0.15 / 3 = 0.1
		// s.
		Transition slideMenuItems = Transition.Stagger(settingsShowTime 
			- settingsShowTime / 3, true, settingsSlideIn, facebookSlideIn, unit9AppsSlideIn);
		
		slideMenuItems.TransitionBegan += () => {
			isTransitioning = true;
		};
		// Clearing isTransitioning here is what lets the settings toggle respond again.
		slideMenuItems.TransitionComplete += () => {
			isTransitioning = false;
			
			if (OnSettingsMenuOpen != null)
			{
				OnSettingsMenuOpen();
			}
		};
		
		return slideMenuItems;
	}
	
	/// <summary>
	/// Reverses the show. unit9Button's entry moves into the Facebook slot and the Facebook entry
	/// moves into the sound slot. The sound entry is built with Transition.W and gets no move, so
	/// it only fades. Each entry fades from 1 to 0 over settingsHideFadeDuration and is deactivated
	/// when its part completes.
	/// </summary>
	private Transition GetHideMenuTransition()
	{
		
		Transition settingsSlideOut = Transition.W(settingsHideTime, true);
		settingsSlideOut.Data = buttonGOs[0];
		// The HideText calls run while the transition is built, not when it begins, so the labels
		// start fading as soon as HideMenu is called.
		soundButton.HideText();
		settingsSlideOut.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject)o;

			iTween.ValueTo(button, iTween.Hash(
				"from", 1.0f,
				"to", 0.0f,
				"time", settingsHideFadeDuration,
				"onupdate", (Action<object>)delegate(object a) {
					Color color = Color.white;
					color.a = (float) a;
					buttons[0].Color = color;
					musicIcon.Color = color;
				},
				"ignoretimescale", true));
		};
		settingsSlideOut.TransitionCompleteWithData += delegate(object o) {
			GameObject button = (GameObject)o;
			
			button.SetActive(false);
		};
		
		Transition facebookSlideOut = Transition.T(iTween.MoveTo, buttonGOs[1], iTween.Hash("position", cachedButtonPositions[0], "time", settingsHideTime, "ignoretimescale", true));
		facebookSlideOut.Data = buttonGOs[1];
		facebookButton.HideText();
		facebookSlideOut.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject)o;
			
			button.SetActive(true);
			
			iTween.ValueTo(button, iTween.Hash(
				"from", 1.0f,
				"to", 0.0f,
				"time", settingsHideFadeDuration,
				"onupdate", (Action<object>)delegate(object a) {
					Color color = Color.white;
					color.a = (float) a;
					buttons[1].Color = color;
				},
				"ignoretimescale", true));
				
		};
		facebookSlideOut.TransitionCompleteWithData += delegate(object o) {
			GameObject button = (GameObject)o;
			
			button.SetActive(false);
		};
		
		Transition unit9AppsSlideOut = Transition.T(iTween.MoveTo, buttonGOs[2], iTween.Hash("position", cachedButtonPositions[1], "time", settingsHideTime, "ignoretimescale", true));
		unit9AppsSlideOut.Data = buttonGOs[2];
		unit9Button.HideText();
		unit9AppsSlideOut.TransitionBeganWithData += delegate(object o) {
			GameObject button = (GameObject)o;
			
			button.SetActive(true);

			iTween.ValueTo(button, iTween.Hash(
				"from", 1.0f,
				"to", 0.0f,
				"time", settingsHideFadeDuration,
				"onupdate", (Action<object>)delegate(object a) {
					Color color = Color.white;
					color.a = (float) a;
					buttons[2].Color = color;
				},
				"ignoretimescale", true));
		};
		unit9AppsSlideOut.TransitionCompleteWithData += delegate(object o) {
			GameObject button = (GameObject)o;
			
			button.SetActive(false);
		};

		// The Stagger lists the entries in reverse order. With the default settingsHideTime its
		// first argument is 0.1 - 0.1 / 3 ≈ 0.067 s. The leading Transition.W gets
		// textFadeDuration, the same 0.15 s the labels take to fade.
		Transition result = Transition.S(Transition.W(textFadeDuration, true), Transition.Stagger(settingsHideTime 
			- settingsHideTime / 3, true, 
			unit9AppsSlideOut, facebookSlideOut, settingsSlideOut));
		
		result.TransitionBegan += () => {
			isTransitioning = true;
		};
		result.TransitionComplete += () => {
			isTransitioning = false;
			
			// Resets positions, colours and active state, so the next ShowMenu starts from
			// menuPosition.
			HideMenuImmediately();

			if (OnSettingsMenuClosed != null)
			{
				OnSettingsMenuClosed();
			}
		};
		
		return result;
	}
	#endregion
}
