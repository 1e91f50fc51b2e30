/*
 * Runs a settings popup over the map. A toggle button slides four option buttons out from the
 * menu's own position into slots recorded at start, and slides them back again. Start caches the
 * option buttons and their slots, wires the press handlers, then collapses everything onto
 * menuPosition, which is where every show animation begins. Each toggle press flips
 * settingsMenuOpen, locks or unlocks map scrolling, and builds a fresh show or hide Transition;
 * those transitions set isTransitioning, which blocks further toggles. The option handlers switch
 * audio, log in or out of Facebook, start the credits level, or open a Facebook page.
 */
using UnityEngine;
using System;
using System.Collections;


public class SettingsMenuAndroid : MonoBehaviour {
	/// <summary>
	/// Inspector order matters: indices 0 to 3 are sound, credits, Facebook and the fourth option,
	/// as RegisterHandlers wires them. The show and hide transitions index buttonGOs up to 3, so
	/// numButtons must be at least four.
	/// </summary>
	[SerializeField] private UIButton[] buttons;
	/// <summary>
	/// Set to buttons.Length minus one, so the last entry of buttons is left out of the caching,
	/// collapsing and fading loops. Five entries give four managed buttons.
	/// </summary>
	private int numButtons;
	
	// buttons
	[SerializeField] private FacebookButton facebookButton;
	
	[SerializeField] private PackedSprite musicIcon;
	
	[SerializeField] private ButtonWithFadingText resetButton;
	[SerializeField] private ButtonWithFadingText unit9Button;
	[SerializeField] private ButtonWithFadingText creditsButton;
	
	[SerializeField] private ButtonWithFadingText soundButton;
	
	/// <summary>
	/// GameObjects of the managed buttons, filled by CacheGameObjects. The transitions activate,
	/// move and deactivate these.
	/// </summary>
	private GameObject[] buttonGOs;
	
	// all 4 buttons share the same animation position
	private Vector3 menuPosition;
	
	// cache the intended buttons positions
	private Vector3[] cachedButtonPositions;
	
	/// <summary>
	/// Seconds per slide when showing. It is also the base for the stagger gap on show: 0.15 −
	/// 0.15/3 = 0.10 s.
	/// </summary>
	private float settingsShowTime = 0.15f;
	/// <summary>
	/// Slide time when hiding. The stagger gap on hide is 0.10 − 0.10/3 ≈ 0.067 s.
	/// </summary>
	private float settingsHideTime = 0.10f;
	
	/// <summary>
	/// Given to every fading button in SetupFadingButtons. It is also the wait that opens the hide
	/// sequence, so the texts fade before any button moves.
	/// </summary>
	private float textFadeDuration = 0.15f;
	private float settingsShowFadeDuration = 0.15f;
	private float settingsHideFadeDuration = 0.05f;
	
	
#region temp stuff
	/// <summary>
	/// Setting this moves the menu and replaces menuPosition, the point the buttons collapse to and
	/// slide out from. cachedButtonPositions are not recomputed, so the open slots stay where Start
	/// recorded them.
	/// </summary>
	public Vector3 Position {
		get {
			return menuPosition;
		}
		set {
			menuPosition = value;
			gameObject.transform.position = menuPosition;
		}
	}
#endregion

#region properties
	public bool SettingsMenuOpen {
		get {
			return settingsMenuOpen;
		}
	}
	
	/// <summary>
	/// True between the begin and complete callbacks of the show or hide transition.
	/// HandleSettingsButtonPressed and CloseSettingsMenu ignore presses while it is set.
	/// </summary>
	public bool IsTransitioning {
		get {
			return isTransitioning;
		}
	}
	
	private bool isTransitioning;

	public UIButton Button {
		get {
			return button;
		}
	}

	/// <summary>
	/// When false, only the toggle press is ignored; the option buttons keep working.
	/// </summary>
	public bool IsEnabled {
		get { return isEnabled; }
		set { isEnabled = value; }
	}
#endregion

#region state variables
	private bool isEnabled = true;
	#endregion

	/// <summary>
	/// Flipped at the moment of the press, before the animation runs, so during a transition it
	/// reports the target state.
	/// </summary>
	private bool settingsMenuOpen = false;
	
	/// <summary>
	/// The UIButton on this same GameObject, used as the menu toggle.
	/// </summary>
	private UIButton button;
	

	// Events
	public delegate void SettingsMenuEventHandler();
	/// <summary>
	/// Opening and Closing fire right after a press starts an animation. Open and Closed fire from
	/// the transitions' completion callbacks.
	/// </summary>
	public SettingsMenuEventHandler OnSettingsMenuOpening;
	public SettingsMenuEventHandler OnSettingsMenuOpen;
	public SettingsMenuEventHandler OnSettingsMenuClosing;
	public SettingsMenuEventHandler OnSettingsMenuClosed;
	
	private bool fbEditor;
	
	/// <summary>
	/// Set by OnApplicationPause and read one second after OpenUnit9AppsWebsite tries the Facebook
	/// app link, to tell whether the app was left in that time.
	/// </summary>
	private bool leftApp;
	
	/// <summary>
	/// Order matters here. numButtons must be known before caching, and the caches must exist
	/// before handlers are wired. HideMenuImmediately needs the menuPosition that CachePositions
	/// records. The resetButton object is destroyed first and is not used again.
	/// </summary>
	void Start() {
		numButtons = buttons.Length - 1;
		
		UnityEngine.Object.Destroy(resetButton.gameObject);
		
		CacheGameObjects();
		CachePositions();
		RegisterHandlers();
		
		
		SetupFadingButtons();
		
		HideMenuImmediately();
	}
	
	void CacheGameObjects() {
		// Fetched here because RegisterHandlers uses it next.
		button = gameObject.GetComponent<UIButton>();
		buttonGOs = new GameObject[numButtons];
		for (int i = 0; i < numButtons; i++) {
			buttonGOs[i] = buttons[i].gameObject;
		}
	}
	
	void CachePositions() {
		// Recorded before the first collapse, so the scene layout at start defines the open slots.
		menuPosition = gameObject.transform.position;
		
		cachedButtonPositions = new Vector3[numButtons];
		for (int i = 0; i < numButtons; i++) {
			cachedButtonPositions[i] = buttonGOs[i].transform.position;
		}
	}
	
	void RegisterHandlers() {
		// This fixes which handler each buttons index gets; reordering buttons in the inspector
		// changes the wiring.
		button.SetValueChangedDelegate(HandleSettingsButtonPressed);
		buttons[0].SetValueChangedDelegate(HandleSoundButtonPressed);
		buttons[1].SetValueChangedDelegate(HandleCreditsButtonPressed);
		buttons[2].SetValueChangedDelegate(HandleFBSettingsButtonPressed);
		buttons[3].SetValueChangedDelegate(HandleUnit9AppsButtonsPressed);
	}
	
#region button press handling
	void HandleSettingsButtonPressed(IUIObject obj) {
		// Both checks must pass. A press during an animation is dropped, not queued.
		if(isEnabled && !isTransitioning){	
			MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
			
			if(!settingsMenuOpen){
				settingsMenuOpen = true;
				
				// Map scrolling and map buttons are off while the menu is open, and the close
				// branch restores them.
				MonoSingleton<MapController>.Instance.IsScrollable = false;
				MonoSingleton<MapController>.Instance.EnableButtons(false);
				
				ShowMenu();
				// The labels are refreshed after the show starts. The texts are still hidden at
				// this point and fade in as each button's slide completes.
				UpdateButtonsState();
				
				if(OnSettingsMenuOpening != null){
					OnSettingsMenuOpening();
				}
				MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Settings Menu Opened", false);

			} else {
				settingsMenuOpen = false;
				
				MonoSingleton<MapController>.Instance.IsScrollable = true;
				MonoSingleton<MapController>.Instance.EnableButtons(true);
				
				HideMenu();
				
				if(OnSettingsMenuClosing != null){
					OnSettingsMenuClosing();
				}
			}	
		}			
	}
#endregion

#region show / hide settings
	void SetupFadingButtons() {
		facebookButton.FadeDuration = textFadeDuration;
		unit9Button.FadeDuration = textFadeDuration;
		creditsButton.FadeDuration = textFadeDuration;
		soundButton.FadeDuration = textFadeDuration;
	}
	
	/// <summary>
	/// Resets to the closed state with no animation: texts hidden immediately, and every managed
	/// button transparent, stacked on menuPosition and inactive. Used by Start and at the end of
	/// the hide transition.
	/// </summary>
	void HideMenuImmediately() {
		facebookButton.HideText(true);
		unit9Button.HideText(true);
		soundButton.HideText(true);
		creditsButton.HideText(true);
		
		for (int i = 0; i < numButtons; i++) {
			buttons[i].Color = Color.clear;
			buttonGOs[i].transform.position = menuPosition;
			
			if(i == 0){
				buttonGOs[i].SetActive(false);
			} else {
				buttonGOs[i].SetActive(false);
			}
			
		}
	}
	
	/// <summary>
	/// Matches the sound icon and label to SoundManager.AudioEnabled and asks for a Facebook name
	/// refresh.
	/// </summary>
	void UpdateButtonsState(){
		MonoSingleton<SocialPlatformsManager>.Instance.CheckIfRefreshFacebookUsername();
		
		if(MonoSingleton<SoundManager>.Instance.AudioEnabled){
			musicIcon.PlayAnim("MuteOff");
			soundButton.Text = "SOUND ON";
		} else {
			musicIcon.PlayAnim("MuteOn");
			soundButton.Text = "SOUND OFF";
		}
	}
	
	/// <summary>
	/// Goes through the press handler so closing also restores map scrolling and buttons; it
	/// does nothing while the menu is closed.
	/// </summary>
	public void CloseSettingsMenu(){
		if(!isTransitioning && settingsMenuOpen){
			HandleSettingsButtonPressed(button);
		}
	}
	
	/// <summary>
	/// Toggles audio first, then reads AudioEnabled back, so the label and icon show the state
	/// after the toggle. A press while sound is on yields MuteOn and SOUND OFF.
	/// </summary>
	void HandleSoundButtonPressed(IUIObject obj) {
		
		MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		MonoSingleton<SoundManager>.Instance.ToggleAudio();
		
		if(MonoSingleton<SoundManager>.Instance.AudioEnabled){
			musicIcon.PlayAnim("MuteOff");

			soundButton.Text = "SOUND ON";
			
			MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
			
			MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Sound On", false);
		} else {
			musicIcon.PlayAnim("MuteOn");

			soundButton.Text = "SOUND OFF";
			
			MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Sound Off", false);
		}
	}
	
	/// <summary>
	/// Chooses login or logout from the current LoggedInToFacebook value. After logout, the
	/// Facebook button text is shown again.
	/// </summary>
	void HandleFBSettingsButtonPressed(IUIObject obj) {
		MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		if(!MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook){
			StartCoroutine(FacebookLoginCoroutine());
		} else {
			LogUserOutOfFacebook();
		}
	}
	
	/// <summary>
	/// Yields whatever AttemptFacebookLogin returns, so the login waits inside this component's
	/// coroutine.
	/// </summary>
	IEnumerator FacebookLoginCoroutine(){
		yield return MonoSingleton<SocialPlatformsManager>.Instance.AttemptFacebookLogin();
	}
	
	void HandleUnit9AppsButtonsPressed(IUIObject obj){
		StartCoroutine(OpenUnit9AppsWebsite());
	}
	
	/// <summary>
	/// Tries the Facebook app link only when logged in, then waits one second. If
	/// OnApplicationPause set leftApp in the meantime, the browser link is skipped; otherwise it
	/// opens. When not logged in, the browser link opens after the wait unless the app was paused.
	/// </summary>
	IEnumerator OpenUnit9AppsWebsite(){
		leftApp = false;
		if(MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook) {
			Application.OpenURL("fb://profile/100000000000000");
		}
			
		// WaitForSeconds follows Time.timeScale, unlike the menu tweens, which ignore it.
		yield return new WaitForSeconds(1);	
		
		if(leftApp){
			leftApp = false;
		} else {
			Application.OpenURL("https://www.facebook.com/sampledeveloper");
		}
	}
	
	/// <summary>
	/// Marks the app as left for OpenUnit9AppsWebsite. While the menu is open, it also asks for a
	/// Facebook name refresh on pause.
	/// </summary>
	void OnApplicationPause(){
		leftApp = true;
		if(SettingsMenuOpen){
			MonoSingleton<SocialPlatformsManager>.Instance.CheckIfRefreshFacebookUsername();
		}
	}
	
	/// <summary>
	/// Plays the credits by making the last level current and starting MapController's StartLevel
	/// coroutine by name. With 12 levels the index becomes 11; an empty Levels list gives -1. The
	/// menu's open state is not changed here.
	/// </summary>
	void HandleCreditsButtonPressed(IUIObject obj) {
		MonoSingleton<LevelManager>.Instance.CurrentLevelIndex = MonoSingleton<LevelManager>.Instance.Levels.Count - 1;
		MonoSingleton<MapController>.Instance.StartCoroutine("StartLevel");
	}
	
	void LogUserOutOfFacebook() {
		MonoSingleton<SocialPlatformsManager>.Instance.FacebookLogout();
		facebookButton.ShowText(true);
	}
	
	/// <summary>
	/// Each call builds a new Transition graph; nothing is reused between opens.
	/// </summary>
	public void ShowMenu() {
		GetShowMenuTransition().BeginTransition();
	}

	public void HideMenu() {
		GetHideMenuTransition().BeginTransition();
	}
	
	/// <summary>
	/// Builds one slide per button, from menuPosition to its cached slot. Each slide fades alpha
	/// from 0 to 1 over 0.15 s and shows its text on completion. The four slides are staggered in
	/// the order sound, credits, Facebook, fourth button. The stagger's begin and complete
	/// callbacks set and clear isTransitioning and raise OnSettingsMenuOpen.
	/// </summary>
	Transition GetShowMenuTransition() {
		
		// button 1
		Transition soundButtonShow = Transition.T(iTween.MoveTo, 
			buttonGOs[0],
			iTween.Hash("position", cachedButtonPositions[0], 
				"time", settingsShowTime, 
				"ignoretimescale", true));
		soundButtonShow.Data = buttonGOs[0];
		soundButtonShow.TransitionBeganWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(true);
			
			// The next button is activated just long enough to start a MoveTo toward this button's
			// slot, then deactivated until its own transition begins.
			buttonGOs[1].SetActive(true);
			iTween.MoveTo(buttonGOs[1], iTween.Hash(
				"position", cachedButtonPositions[0],
				"time", settingsShowTime,
				"ignoretimescale", true));
			buttonGOs[1].SetActive(false);
			
			// button fading in
			iTween.ValueTo(buttonGO, iTween.Hash("from", 0.0f, "to", 1.0f, 
				"time", settingsShowFadeDuration, "onupdate", 
				new Action<object>(delegate (object x) {
					// Alpha comes from the tween value and RGB is reset to white on each update.
					// Only the sound button also fades musicIcon.
					Color tempColor = Color.white;
					tempColor.a = (float)x;
					buttons[0].Color = tempColor;
					musicIcon.Color = tempColor;
				}), "ignoretimescale", true));
		};
		soundButtonShow.TransitionComplete += delegate() {
			soundButton.ShowText();
		};

		
		
		// button 2
		Transition creditsButtonShow = Transition.T(iTween.MoveTo, 
			buttonGOs[1],
			iTween.Hash("position", cachedButtonPositions[1], 
				"time", settingsShowTime, 
				"ignoretimescale", true));
		creditsButtonShow.Data = buttonGOs[1];
		creditsButtonShow.TransitionBeganWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(true);
			
			buttonGOs[2].SetActive(true);
			iTween.MoveTo(buttonGOs[2], iTween.Hash(
				"position", cachedButtonPositions[1],
				"time", settingsShowTime,
				"ignoretimescale", true));
			buttonGOs[2].SetActive(false);
			
			// button fading in
			iTween.ValueTo(buttonGO, iTween.Hash("from", 0.0f, "to", 1.0f, 
				"time", settingsShowFadeDuration, "onupdate", 
				new Action<object>(delegate (object x) {
						Color tempColor = Color.white;
						tempColor.a = (float)x;
						buttons[1].Color = tempColor;
				}), "ignoretimescale", true));
		};
		creditsButtonShow.TransitionComplete += delegate() {
			creditsButton.ShowText();
		};
		
		
		
		//button 3
		Transition facebookButtonShow = Transition.T(iTween.MoveTo,
			buttonGOs[2], 
			iTween.Hash("position", cachedButtonPositions[2],
				"time", settingsShowTime, 
				"ignoretimescale", true));
		facebookButtonShow.Data = buttonGOs[2];
		facebookButtonShow.TransitionBeganWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(true);
			buttonGOs[3].SetActive(true);
			iTween.MoveTo(buttonGOs[3], iTween.Hash(
				"position", cachedButtonPositions[2],
				"time", settingsShowTime,
				"ignoretimescale", true));
			buttonGOs[3].SetActive(false);
			
			// button fading in
			iTween.ValueTo(buttonGO, iTween.Hash("from", 0.0f, "to", 1.0f, 
				"time", settingsShowFadeDuration, "onupdate", 
				new Action<object>(delegate (object x) {
					Color tempColor = Color.white;
					tempColor.a = (float)x;
					buttons[2].Color = tempColor;
				}), "ignoretimescale", true));
		};
		facebookButtonShow.TransitionComplete += delegate() {
			facebookButton.ShowText();	
		};
		
		
		//button 4
		
		Transition unit9ButtonShow = Transition.T(iTween.MoveTo,
			buttonGOs[3], 
			iTween.Hash("position", cachedButtonPositions[3],
				"time", settingsShowTime, 
				"ignoretimescale", true));
		unit9ButtonShow.Data = buttonGOs[3];
		unit9ButtonShow.TransitionBeganWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(true);
			
			// button fading in
			iTween.ValueTo(buttonGO, iTween.Hash("from", 0.0f, "to", 1.0f, 
				"time", settingsShowFadeDuration, "onupdate", 
				new Action<object>(delegate (object x) {
					Color tempColor = Color.white;
					tempColor.a = (float)x;
					buttons[3].Color = tempColor;
				}), "ignoretimescale", true));
		};
		unit9ButtonShow.TransitionComplete += delegate() {
			unit9Button.ShowText();	
		};
		
		// The gap passed to Stagger is 0.15 − 0.05 = 0.10 s, shorter than one 0.15 s slide.
		Transition settingsMenuShow = Transition.Stagger(settingsShowTime - (settingsShowTime / 3.0f), true, 
			soundButtonShow, creditsButtonShow, facebookButtonShow, unit9ButtonShow);
		
		settingsMenuShow.TransitionBegan += delegate() {
			isTransitioning = true;
		};
		settingsMenuShow.TransitionComplete += delegate() {
			isTransitioning = false;
			
			if(OnSettingsMenuOpen != null){
				OnSettingsMenuOpen();
			}
		};
		
		return settingsMenuShow;
	}
	
	/// <summary>
	/// Mirrors the show. The texts are told to hide while the graph is built, and a
	/// textFadeDuration wait runs first. The buttons then go in reverse order, each sliding to the
	/// previous button's slot, fading from 1 to 0 over 0.05 s and deactivating on completion. The
	/// sound button doesn't move: its step is a settingsHideTime wait while it fades.
	/// </summary>
	Transition GetHideMenuTransition() {
		// button 1
		Transition soundButtonHide = Transition.W(settingsHideTime, true);
		soundButtonHide.Data = buttonGOs[0];
		soundButtonHide.TransitionBeganWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			
			// button fading out
			iTween.ValueTo(buttonGO, iTween.Hash("from", 1.0f, "to", 0.0f, 
				"time", settingsHideFadeDuration, "onupdate", 
				new Action<object>(delegate (object x) {
						Color tempColor = Color.white;
						tempColor.a = (float)x;
						buttons[0].Color = tempColor;
						musicIcon.Color = tempColor;
				}), "ignoretimescale", true));
		};
		soundButtonHide.TransitionCompleteWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(false);
		};
		// Called while building rather than in a callback, so this text starts fading as soon as
		// HideMenu runs.
		soundButton.HideText();
		
		
		// button 2
		Transition creditsButtonHide = Transition.T(iTween.MoveTo, 
			buttonGOs[1], 
			iTween.Hash("position", cachedButtonPositions[0], "time", settingsHideTime, "ignoretimescale", true));
		creditsButtonHide.Data = buttonGOs[1];
		creditsButtonHide.TransitionBeganWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(true);
			
			// button fading out
			iTween.ValueTo(buttonGO, iTween.Hash("from", 1.0f, "to", 0.0f, 
				"time", settingsHideFadeDuration, "onupdate", 
				new Action<object>(delegate (object x) {
						Color tempColor = Color.white;
						tempColor.a = (float)x;
						buttons[1].Color = tempColor;
				}), "ignoretimescale", true));
		};
		creditsButtonHide.TransitionCompleteWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(false);
		};
		creditsButton.HideText();
		
		
		
		
		// button 3
		Transition facebookButtonHide = Transition.T(iTween.MoveTo, 
			buttonGOs[2], 
			iTween.Hash("position", cachedButtonPositions[1], "time", 
				settingsHideTime, "ignoretimescale", true));
		facebookButtonHide.Data = buttonGOs[2];
		facebookButtonHide.TransitionBeganWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(true);
			// button fading out
			iTween.ValueTo(buttonGO, iTween.Hash("from", 1.0f, "to", 0.0f, 
				"time", settingsHideFadeDuration, "onupdate", 
				new Action<object>(delegate (object x) {
						Color tempColor = Color.white;
						tempColor.a = (float)x;
						buttons[2].Color = tempColor;
				}), "ignoretimescale", true));
		};
		facebookButtonHide.TransitionCompleteWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(false);
		};
		facebookButton.HideText();
		
		// button 4
		Transition unit9ButtonHide = Transition.T(iTween.MoveTo, 
			buttonGOs[3], 
			iTween.Hash("position", cachedButtonPositions[2], "time", 
				settingsHideTime, "ignoretimescale", true));
		unit9ButtonHide.Data = buttonGOs[3];
		unit9ButtonHide.TransitionBeganWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(true);
			// button fading out
			iTween.ValueTo(buttonGO, iTween.Hash("from", 1.0f, "to", 0.0f, 
				"time", settingsHideFadeDuration, "onupdate", 
				new Action<object>(delegate (object x) {
						Color tempColor = Color.white;
						tempColor.a = (float)x;
						buttons[3].Color = tempColor;
				}), "ignoretimescale", true));
		};
		unit9ButtonHide.TransitionCompleteWithData += delegate(object o) {
			GameObject buttonGO = (GameObject)o;
			buttonGO.SetActive(false);
		};
		unit9Button.HideText();
		
		// The stagger gap is 0.10 − 0.0333 ≈ 0.067 s, and the leading 0.15 s wait equals
		// textFadeDuration.
		Transition settingsMenuHide = Transition.S(
			Transition.W(textFadeDuration, true),
			Transition.Stagger(settingsHideTime - (settingsHideTime / 3.0f), true, 
				unit9ButtonHide, facebookButtonHide, creditsButtonHide, soundButtonHide));
				
		settingsMenuHide.TransitionBegan += delegate() {
			isTransitioning = true;
		};
		settingsMenuHide.TransitionComplete += delegate() {
			isTransitioning = false;
			// Snaps everything back to menuPosition, transparent and inactive, which is the state
			// GetShowMenuTransition expects on the next open.
			HideMenuImmediately();	
			
			if(OnSettingsMenuClosed != null){
				OnSettingsMenuClosed();
			}
		};
		return settingsMenuHide;
	}	
#endregion
	
}
