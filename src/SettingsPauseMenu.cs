/*
 * Drives a settings pop-out that hangs off a toggle button. Pressing it fans four sub-buttons
 * (sound, Game Center, Facebook and a social-link button) out from the menu root with staggered
 * iTween moves and alpha fades, and pressing again folds them back. Start records each button's
 * scene position and then collapses all of them onto the root, so the recorded positions are where
 * the show animation sends them. settingsMenuOpen flips as soon as a press is accepted, while
 * isTransitioning stays true for the whole animation and blocks further toggles. Listeners get
 * opening, open, closing and closed events, and the map stays locked while the menu is open.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Expects buttons to hold at least four entries. RegisterHandlers and both transition builders
/// index 0 to 3 directly, so a shorter array throws during Start.
/// </summary>
public class SettingsPauseMenu : MonoBehaviour 
{
    /// <summary>
    /// Index order sets both layout and animation: on show, element i flies out to
    /// cachedButtonPositions[i], and on hide, elements 1 to 3 slide to the slot of the element
    /// before them.
    /// </summary>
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

    [SerializeField]
    private ButtonWithFadingText gcButton;

    /// <summary>
    /// Seconds for each button's move. The stagger spacing comes from these values: 0.15 - 0.15/3 =
    /// 0.1 when showing, and 0.1 - 0.1/3 ≈ 0.067 when hiding.
    /// </summary>
    private float settingsShowTime = 0.15f;
    private float settingsHideTime = 0.1f;

    /// <summary>
    /// Shared by the four labels' fades. It is also passed to the first Transition.W of the hide
    /// sequence.
    /// </summary>
    private float textFadeDuration = 0.15f;
    /// <summary>
    /// Alpha runs from 0 to 1 on show and from 1 to 0 on hide. The 0.05 hide fade is half the 0.1
    /// hide move time.
    /// </summary>
    private float settingsShowFadeDuration = 0.15f;
    private float settingsHideFadeDuration = 0.05f;

    /// <summary>
    /// Parallel to buttons. It is filled once in CacheGameObjects and then read by index everywhere
    /// else.
    /// </summary>
    private GameObject[] buttonGOs;
    private Vector3 menuPosition;
    /// <summary>
    /// World positions taken in Start, before the buttons are collapsed. They are not recomputed
    /// later, even when Position moves the root.
    /// </summary>
    private Vector3[] cachedButtonPositions;

    /// <summary>
    /// True only between the began and complete callbacks of a show or hide stagger.
    /// HandleSettingsButtonPressed and CloseSettingsMenu refuse to toggle while it is set.
    /// </summary>
    private bool isTransitioning;

    private bool isEnabled = true;

    /// <summary>
    /// Holds the requested state, not the visual one. It changes the moment a press is accepted,
    /// before the animation has started.
    /// </summary>
    private bool settingsMenuOpen = false;

    /// <summary>
    /// The UIButton on this same GameObject, used as the toggle; if it is null, RegisterHandlers
    /// throws.
    /// </summary>
    private UIButton button;

    /// <summary>
    /// Events fire in this order: Opening right after the show animation starts, Open when the show
    /// stagger completes, Closing right after the hide animation starts, and Closed once the hide
    /// stagger completes and the buttons are reset. Each call is null-checked, so no subscriber is
    /// needed.
    /// </summary>
    public delegate void SettingsMenuEventHandler();
    public SettingsMenuEventHandler OnSettingsMenuOpening;
    public SettingsMenuEventHandler OnSettingsMenuOpen;
    public SettingsMenuEventHandler OnSettingsMenuClosing;
    public SettingsMenuEventHandler OnSettingsMenuClosed;

    private bool fbEditor = false;
    /// <summary>
    /// Set by OnApplicationPause and read one second after the social-link button tries the profile
    /// link.
    /// </summary>
    private bool leftApp = false;

    /// <summary>
    /// Setting this moves only the root transform. HideMenuImmediately then parks the buttons at
    /// the new value, but the show animation still targets the positions captured in Start.
    /// </summary>
    public Vector3 Position
    {
        get
        {
            return menuPosition;
        }

        set
        {
            menuPosition = value;
            this.gameObject.transform.position = menuPosition;
        }
    }

    public bool SettingsMenuOpen
    {
        get
        {
            return settingsMenuOpen;
        }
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
    /// Order matters here. CachePositions reads buttonGOs from CacheGameObjects, and it has to run
    /// before HideMenuImmediately moves every button onto menuPosition; otherwise every cached
    /// position would equal the root and the menu would open in place.
    /// </summary>
    private void Start()
    {
        CacheGameObjects();
        CachePositions();
        RegisterHandlers();

        SetupFadingButtons();
        HideMenuImmediately();
    }

    private void CacheGameObjects()
    {
        button = this.gameObject.GetComponent<UIButton>();

        // cache button GO references
        buttonGOs = new GameObject[buttons.Length];
        for (int i = 0; i < buttons.Length; ++i)
        {
            buttonGOs[i] = buttons[i].gameObject;
        }
    }

    /// <summary>
    /// Each button's position at Start becomes its slot in the open menu.
    /// </summary>
    private void CachePositions()
    {
        // cache the initial positions of the button menus
        menuPosition = this.gameObject.transform.position;

        cachedButtonPositions = new Vector3[buttons.Length];

        for (int i = 0; i < buttons.Length; ++i)
        {
            cachedButtonPositions[i] = buttonGOs[i].transform.position;
        }
    }

    /// <summary>
    /// Indices 0 to 3 are bound to sound, Game Center, Facebook and the social link. The transition
    /// builders assume the same order.
    /// </summary>
    private void RegisterHandlers()
    {
        button.SetValueChangedDelegate(HandleSettingsButtonPressed);
        buttons[0].SetValueChangedDelegate(HandleSoundButtonPressed);
        buttons[1].SetValueChangedDelegate(HandleGameCenterButtonPressed);
        buttons[2].SetValueChangedDelegate(HandleFBSettingsButtonPressed);
        buttons[3].SetValueChangedDelegate(HandleUnit9AppsButtonsPressed);
    }

    private void HandleSettingsButtonPressed(IUIObject obj)
    {
        // Presses that arrive while disabled or mid-animation are dropped entirely, with no click
        // sound and no state change.
        if (isEnabled == true && isTransitioning == false)
        {
            MonoSingleton<SoundManager>.Instance.PlayButtonSelected();

            if (settingsMenuOpen == false)
            {
                settingsMenuOpen = true;

                // Disable the scrolling of the map
                if (MonoSingleton<MapController>.IsInitialized)
                {
                    MonoSingleton<MapController>.Instance.IsScrollable = false;
                    MonoSingleton<MapController>.Instance.EnableButtons(false);
                }

                // Sets the sound label and mute icon from the current audio state before any
                // button is visible. The first show step calls this again when it begins.
                UpdateButtonsState();

                ShowMenu();

                // trigger event
                if (OnSettingsMenuOpening != null)
                {
                    OnSettingsMenuOpening();
                }
                MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Settings Menu Opened");
            }
            else            
            {
                // Closing reverses the open path. The map is unlocked at once, not when the hide
                // animation ends.
                settingsMenuOpen = false;

                // Enable the scrolling of the map
                if (MonoSingleton<MapController>.IsInitialized)
                {
                    MonoSingleton<MapController>.Instance.IsScrollable = true;
                    MonoSingleton<MapController>.Instance.EnableButtons(true);
                }
                
                HideMenu();
                
                // trigger event
                if (OnSettingsMenuClosing != null)
                {
                    OnSettingsMenuClosing();
                }
            }
        }
    }

    /// <summary>
    /// Gives all four labels the same 0.15 s fade.
    /// </summary>
    private void SetupFadingButtons()
    {
        facebookButton.FadeDuration = textFadeDuration;
        unit9Button.FadeDuration = textFadeDuration;
        soundButton.FadeDuration = textFadeDuration;
        gcButton.FadeDuration = textFadeDuration;
    }

    /// <summary>
    /// Resets to the closed layout with no animation: labels get HideText(true), buttons become
    /// fully transparent, and each is parked on menuPosition and deactivated. The show animation
    /// starts from this state, and the hide animation ends by calling this again.
    /// </summary>
    private void HideMenuImmediately()
    {
        facebookButton.HideText(true);
        unit9Button.HideText(true);
        soundButton.HideText(true);
        gcButton.HideText(true);

        for (int i = 0; i < buttons.Length; ++i)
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
    /// Only the label and icon follow AudioEnabled here; the audio setting itself is not touched.
    /// </summary>
    private void UpdateButtonsState()
    {
        // update sound button state
        if (MonoSingleton<SoundManager>.Instance.AudioEnabled == true)
        {
         	//sound on icon
            musicIcon.PlayAnim("MuteOff");
            soundButton.Text = "SOUND ON";
        }
        else
        {
         	//sound off icon
            musicIcon.PlayAnim("MuteOn");
            soundButton.Text = "SOUND OFF";
        }

        // Runs each time the menu opens. OnApplicationPause also runs it while the menu is open.
        MonoSingleton<SocialPlatformsManager>.Instance.CheckIfRefreshFacebookUsername();
    }

    /// <summary>
    /// This goes through the same toggle as the menu button, so map scrolling and events stay
    /// paired. It does nothing while the menu is closed.
    /// </summary>
    public void CloseSettingsMenu()
    {
        if (isTransitioning == false && settingsMenuOpen == true)
        {
            HandleSettingsButtonPressed(button);
        }
    }

    /// <summary>
    /// Toggles first and then reads AudioEnabled, so the icon, label and analytics event all
    /// reflect the new state.
    /// </summary>
    private void HandleSoundButtonPressed(IUIObject obj)
    {
        MonoSingleton<SoundManager>.Instance.PlayButtonSelected();

        MonoSingleton<SoundManager>.Instance.ToggleAudio();

        if (MonoSingleton<SoundManager>.Instance.AudioEnabled == true)
        {
         	//sound on icon
            musicIcon.PlayAnim("MuteOff");
            MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
            MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Sound On");
            soundButton.Text = "SOUND ON";
        }
        else
        {
         	//sound off icon
            musicIcon.PlayAnim("MuteOn");
            MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Sound Off");
            soundButton.Text = "SOUND OFF";
        }
    }

    private void HandleGameCenterButtonPressed(IUIObject obj)
    {
        MonoSingleton<SoundManager>.Instance.PlayButtonSelected();

        MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Game Center Opened");
    }

    /// <summary>
    /// Works as a login/logout toggle keyed on LoggedInToFacebook. Login runs as a coroutine on
    /// this component, while logout happens straight away.
    /// </summary>
    private void HandleFBSettingsButtonPressed(IUIObject obj)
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

    /// <summary>
    /// Runs AttemptFacebookLogin under this MonoBehaviour's StartCoroutine. Unity stops the
    /// coroutine if this GameObject is deactivated or destroyed.
    /// </summary>
    private IEnumerator FacebookLoginCoroutine()
    {
        yield return MonoSingleton<SocialPlatformsManager>.Instance.AttemptFacebookLogin();
    }

    /// <summary>
    /// Every call sets leftApp, which OpenUnit9AppsWebsite reads to decide whether the profile link
    /// took the user out of the app.
    /// </summary>
    private void OnApplicationPause()
    {
        leftApp = true;

        if(SettingsMenuOpen)
        {
            MonoSingleton<SocialPlatformsManager>.Instance.CheckIfRefreshFacebookUsername();
        }
    }

    private void HandleCreditsButtonPressed(IUIObject obj)
    {
        MonoSingleton<LevelManager>.Instance.CurrentLevelIndex = MonoSingleton<LevelManager>.Instance.Levels.Count - 1;

        MonoSingleton<MapController>.Instance.StartCoroutine("StartLevel");
    }

    /// <summary>
    /// Runs as a coroutine so it can wait between trying the profile link and falling back to the
    /// web page.
    /// </summary>
    private void HandleUnit9AppsButtonsPressed(IUIObject obj)
    {
        StartCoroutine(OpenUnit9AppsWebsite());
    }

    /// <summary>
    /// Worked case: when not logged in, no profile link is tried, so after the wait leftApp is
    /// still false unless some other pause happened, and the web page opens.
    /// </summary>
    private IEnumerator OpenUnit9AppsWebsite()
    {
        leftApp = false;
        if(MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook)
        {
            Application.OpenURL("fb://profile/000000000000000");
        }

        // If the app was paused within this second, the profile link is taken to have opened, and
        // the web page is skipped. The flag is cleared before the link, so only this attempt counts.
        yield return new WaitForSeconds(1);

        // Clearing the flag here keeps a later attempt from seeing this pause.
        if(leftApp)
        {
            leftApp = false;
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/exampleapps");
        }
    }
        
    /// <summary>
    /// After logout, ShowText(true) is called on the Facebook label.
    /// </summary>
    private void LogUserOutOfFacebook()
    {
        MonoSingleton<SocialPlatformsManager>.Instance.FacebookLogout();

        facebookButton.ShowText(true);
    }

    /// <summary>
    /// A new transition graph is built on every call, so callbacks never pile up across repeated
    /// opens.
    /// </summary>
    public void ShowMenu()
    {
        GetShowMenuTransition().BeginTransition();
    }

    public void HideMenu()
    {
        GetHideMenuTransition().BeginTransition();
    }

    /// <summary>
    /// Builds one step per button and staggers them in index order. Step i is made with
    /// Transition.T from iTween.MoveTo, buttonGOs[i] and a hash targeting cachedButtonPositions[i]
    /// over settingsShowTime. Its began callback activates the button and fades it from 0 to 1, and
    /// its complete callback shows the label. The outer stagger's callbacks set and clear
    /// isTransitioning and raise OnSettingsMenuOpen.
    /// </summary>
    private Transition GetShowMenuTransition()
    {
        Transition showSoundButtonTransition = Transition.T(iTween.MoveTo, buttonGOs[0], iTween.Hash(
            "position", cachedButtonPositions[0],
            "time", settingsShowTime,
            "ignoretimescale", true));
        showSoundButtonTransition.Data = buttonGOs[0];
        // Data is handed back as the callback argument, so g is buttonGOs[0]. It was deactivated
        // by HideMenuImmediately and becomes active only when this step begins.
        showSoundButtonTransition.TransitionBeganWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(true);
            UpdateButtonsState();
            buttonGOs[1].SetActive(true);
            iTween.MoveTo(buttonGOs[1], iTween.Hash(
                "position", cachedButtonPositions[0],
                "time", settingsShowTime,
                "ignoretimescale", true));
            buttonGOs[1].SetActive(false);
            // ValueTo runs from 0 to 1 and passes each value boxed as object to onupdate. That
            // value is cast back to float and used as the alpha of a white colour.
            iTween.ValueTo(g, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", settingsShowFadeDuration,
                "onupdate", new System.Action<object>(delegate(object x)
                {
                    Color c = Color.white;
                    c.a = (float) x;
                    buttons[0].Color = c;
                    // musicIcon takes the same alpha as buttons[0], so the icon fades together
                    // with the sound button.
                    musicIcon.Color = c;/*Don't losen color*/
                }),
                "ignoretimescale", true));
        };
        // The label is shown only when this button's step completes.
        showSoundButtonTransition.TransitionComplete += delegate
        {
            soundButton.ShowText();
        };
        
        Transition showGameCenterButtonTransition = Transition.T(iTween.MoveTo, buttonGOs[1], iTween.Hash(
            "position", cachedButtonPositions[1],
            "time", settingsShowTime,
            "ignoretimescale", true));
        showGameCenterButtonTransition.Data = buttonGOs[1];
        showGameCenterButtonTransition.TransitionBeganWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(true);
            buttonGOs[2].SetActive(true);
            iTween.MoveTo(buttonGOs[2], iTween.Hash(
                "position", cachedButtonPositions[1],
                "time", settingsShowTime,
                "ignoretimescale", true));
            buttonGOs[2].SetActive(false);
            iTween.ValueTo(g, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", settingsShowFadeDuration,
                "onupdate", new System.Action<object>(delegate(object x)
                {
                    Color c = Color.white;
                    c.a = (float) x;
                    buttons[1].Color = c;
                }),
                "ignoretimescale", true));
        };
        showGameCenterButtonTransition.TransitionComplete += delegate
        {
            gcButton.ShowText();
        };
        
        Transition showFBButtonTransition = Transition.T(iTween.MoveTo, buttonGOs[2], iTween.Hash(
            "position", cachedButtonPositions[2],
            "time", settingsShowTime,
            "ignoretimescale", true));
        showFBButtonTransition.Data = buttonGOs[2];
        showFBButtonTransition.TransitionBeganWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(true);
            buttonGOs[3].SetActive(true);
            iTween.MoveTo(buttonGOs[3], iTween.Hash(
                "position", cachedButtonPositions[2],
                "time", settingsShowTime,
                "ignoretimescale", true));
            buttonGOs[3].SetActive(false);
            iTween.ValueTo(g, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", settingsShowFadeDuration,
                "onupdate", new System.Action<object>(delegate(object x)
                {
                    Color c = Color.white;
                    c.a = (float) x;
                    buttons[2].Color = c;
                }),
                "ignoretimescale", true));
        };
        showFBButtonTransition.TransitionComplete += delegate
        {
            facebookButton.ShowText();
        };
        
        // The last button has no following button to place, so its step only activates and fades
        // it.
        Transition showUnit9SocialButtonTransition = Transition.T(iTween.MoveTo, buttonGOs[3], iTween.Hash(
            "position", cachedButtonPositions[3],
            "time", settingsShowTime,
            "ignoretimescale", true));
        showUnit9SocialButtonTransition.Data = buttonGOs[3];
        showUnit9SocialButtonTransition.TransitionBeganWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(true);
            iTween.ValueTo(g, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", settingsShowFadeDuration,
                "onupdate", new System.Action<object>(delegate(object x)
                {
                    Color c = Color.white;
                    c.a = (float) x;
                    buttons[3].Color = c;
                }),
                "ignoretimescale", true));
        };
        showUnit9SocialButtonTransition.TransitionComplete += delegate
        {
            unit9Button.ShowText();
        };

        // The stagger spacing is settingsShowTime minus a third of itself, 0.15 - 0.05 = 0.1 s,
        // and the steps are passed sound first.
        Transition showAllButtonsTransitionStagger = Transition.Stagger(
            settingsShowTime - settingsShowTime/3,
            true,
            new Transition[] {
                showSoundButtonTransition,
                showGameCenterButtonTransition,
                showFBButtonTransition,
                showUnit9SocialButtonTransition});

        // These two callbacks bracket the whole stagger, which is what lets isTransitioning block
        // toggles for the full animation.
        showAllButtonsTransitionStagger.TransitionBegan += delegate
        {
            isTransitioning = true;
        };

        showAllButtonsTransitionStagger.TransitionComplete += delegate
        {
            isTransitioning = false;

            if (OnSettingsMenuOpen != null)
            {
                OnSettingsMenuOpen();
            }
        };

        return showAllButtonsTransitionStagger;
    }

    /// <summary>
    /// Mirrors the show graph in reverse. Steps are listed from buttons[3] down to buttons[0], and
    /// buttons 1 to 3 each target the cached slot of the button before them. The step for
    /// buttons[0] is built with Transition.W rather than a MoveTo and only fades. Each step's
    /// complete callback deactivates its button.
    /// </summary>
    private Transition GetHideMenuTransition()
    {
        Transition soundButtonHideTransition = Transition.W(settingsHideTime, true);
        soundButtonHideTransition.Data = buttonGOs[0];
        // HideText is called while the graph is built, not inside a callback. So all four labels
        // get their HideText call as soon as HideMenu runs, before any step begins.
        soundButton.HideText();
        soundButtonHideTransition.TransitionBeganWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;

            iTween.ValueTo(g, iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "time", settingsHideFadeDuration,
                "onupdate", new System.Action<object>(delegate(object x)
                {
                    Color c = Color.white;
                    c.a = (float) x;
                    buttons[0].Color = c;
                    musicIcon.Color = c;/*Don't lose color*/
                }),
                "ignoretimescale", true));
        };
        soundButtonHideTransition.TransitionCompleteWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(false);
        };
        
        // Slides onto the sound button's slot, cachedButtonPositions[0], while fading out.
        Transition gameCenterButtonHideTransition = Transition.T(iTween.MoveTo, buttonGOs[1], iTween.Hash(
            "position", cachedButtonPositions[0],
            "time", settingsHideTime,
            "ignoretimescale", true));
        gameCenterButtonHideTransition.Data = buttonGOs[1];
        gcButton.HideText();
        gameCenterButtonHideTransition.TransitionBeganWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(true);
            iTween.ValueTo(g, iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "time", settingsHideFadeDuration,
                "onupdate", new System.Action<object>(delegate(object x)
                {
                    Color c = Color.white;
                    c.a = (float) x;
                    buttons[1].Color = c;
                }),
                "ignoretimescale", true));
        };
        gameCenterButtonHideTransition.TransitionCompleteWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(false);
        };

        Transition fbButtonHideTransition = Transition.T(iTween.MoveTo, buttonGOs[2], iTween.Hash(
            "position", cachedButtonPositions[1],
            "time", settingsHideTime,
            "ignoretimescale", true));
        fbButtonHideTransition.Data = buttonGOs[2];
        facebookButton.HideText();
        fbButtonHideTransition.TransitionBeganWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(true);
            iTween.ValueTo(g, iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "time", settingsHideFadeDuration,
                "onupdate", new System.Action<object>(delegate(object x)
                {
                    Color c = Color.white;
                    c.a = (float) x;
                    buttons[2].Color = c;
                }),
                "ignoretimescale", true));
        };
        fbButtonHideTransition.TransitionCompleteWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(false);
        };
        
        // The hide stagger lists this step first, so the outermost button folds first.
        Transition unit9ButtonHideTransition = Transition.T(iTween.MoveTo, buttonGOs[3], iTween.Hash(
            "position", cachedButtonPositions[2],
            "time", settingsHideTime,
            "ignoretimescale", true));
        unit9ButtonHideTransition.Data = buttonGOs[3];
        unit9Button.HideText();
        unit9ButtonHideTransition.TransitionBeganWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(true);
            iTween.ValueTo(g, iTween.Hash(
                "from", 1.0f,
                "to", 0.0f,
                "time", settingsHideFadeDuration,
                "onupdate", new System.Action<object>(delegate(object x)
                {
                    Color c = Color.white;
                    c.a = (float) x;
                    buttons[3].Color = c;
                }),
                "ignoretimescale", true));
        };
        unit9ButtonHideTransition.TransitionCompleteWithData += delegate(object o)
        {
            GameObject g = (GameObject) o;
            g.SetActive(false);
        };

        // The first element is built from textFadeDuration, the same 0.15 s given to the label
        // fades started above. The inner stagger uses a spacing of 0.1 - 0.1/3 ≈ 0.067 s.
        Transition hideAllButtonsTransitionStagger = Transition.S(new Transition[] {
            Transition.W(textFadeDuration, true),
            Transition.Stagger(
                settingsHideTime - settingsHideTime/3,
                true,
                new Transition[] {
                unit9ButtonHideTransition,
                fbButtonHideTransition,
                gameCenterButtonHideTransition,
                soundButtonHideTransition})
                });

        hideAllButtonsTransitionStagger.TransitionBegan += delegate
        {
            isTransitioning = true;
        };

        // HideMenuImmediately returns every button to menuPosition, transparent and inactive, so
        // the next ShowMenu starts from the same state Start left.
        hideAllButtonsTransitionStagger.TransitionComplete += delegate
        {
            isTransitioning = false;
            HideMenuImmediately();

            if (OnSettingsMenuClosed != null)
            {
                OnSettingsMenuClosed();
            }
        };

        return hideAllButtonsTransitionStagger;
    }
}
