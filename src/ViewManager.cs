using UnityEngine;
using System.Collections;

/// <summary>
/// View manager, singleton that controls which views are available for display.
/// </summary>
public class ViewManager : MonoSingleton<ViewManager>
{
    /// <summary>
    /// The view switcher.
    /// </summary>
    private ViewSwitcher viewSwitcher;

    /// <summary>
    /// The main view. (May have unexpected behaviour in MainView script if changed.)
    /// </summary>
    [SerializeField]
    private View mainView;

    /// <summary>
    /// The pause view. (Be careful if changed.)
    /// </summary>
    [SerializeField]
    private PauseView pauseView;

    /// <summary>
    /// The missions view. (May be unexpected behaviour in missions buttons if changed.)
    /// </summary>
    [SerializeField]
    private View missionsView;

    /// <summary>
    /// The complete level view. (Can be changed.)
    /// </summary>
    [SerializeField]
    private View completeLevelView;

    /// <summary>
    /// The game over view. (Be careful if changed.)
    /// </summary>
    [SerializeField]
    private View gameOverView;

    /// <summary>
    /// The credits view. (Can be changed.)
    /// </summary>
    [SerializeField]
    private View creditsView;

    /// <summary>
    /// Background object, used to change colour. (Should not be changed)
    /// </summary>
    [SerializeField]
    private GameObject background; 

    /// <summary>
    /// The solid background. (Should not be changed)
    /// </summary>
    [SerializeField]
    private GameObject solidBackground;

    /// <summary>
    /// The background mask. (Should not be changed)
    /// </summary>
    [SerializeField]
    private GameObject backgroundMask;

    /// <summary>
    /// Background quad with stars, between color and solidBackgroundQuad.
    /// </summary>
    [SerializeField]
    private ScreenQuad backgroundQuad;

    /// <summary>
    /// Gets the stars background.
    /// </summary>
    /// <value>The stars background.</value>
    [SerializeField]
    private ScreenQuad starsBackgroundQuad;

    /// <summary>
    /// The ScreenQuad of the backgound.
    /// </summary>
    [SerializeField]
    private ScreenQuad solidBackgroundQuad;

    /// <summary>
    /// The screen quad to use when masking backgrounds.
    /// </summary>
    [SerializeField]
    private ScreenQuad backgroundMaskQuad;

    /// <summary>
    /// The screen quad to use when ending the game.
    /// </summary>
    [SerializeField]
    private ScreenQuad endingScreenQuad;

    /// <summary>
    /// The tutorial view.
    /// </summary>
    [SerializeField]
    private TutorialView tutorialView;

    /// <summary>
    /// Gets the complete level view.
    /// </summary>
    /// <value>The complete level view.</value>
    public View CompleteLevelView
    {
        get
        { 
            return completeLevelView;
        }
    }

    /// <summary>
    /// Gets the pause view.
    /// </summary>
    /// <value>The pause view.</value>
    public PauseView PauseView
    {
        get
        { 
            return pauseView;
        }
    }

    /// <summary>
    /// Gets the game over view.
    /// </summary>
    /// <value>The game over view.</value>
    public View GameOverView
    {
        get
        { 
            return gameOverView;
        }
    }

    /// <summary>
    /// Gets the missions view.
    /// </summary>
    /// <value>The missions view.</value>
    public View MissionsView
    {
        get
        { 
            return missionsView;
        }
    }

    /// <summary>
    /// Gets the background mask.
    /// </summary>
    /// <value>The background mask.</value>
    public GameObject BackgroundMask
    {
        get
        { 
            return backgroundMask;
        }
    }

    /// <summary>
    /// Gets the stars background quad.
    /// </summary>
    /// <value>The stars background quad.</value>
    public ScreenQuad StarsBackgroundQuad
    {
        get
        { 
            return starsBackgroundQuad;
        }
    }

    /// <summary>
    /// Gets the main background quad.
    /// </summary>
    /// <value>The background quad.</value>
    public ScreenQuad BackgroundQuad
    {
        get
        { 
            return backgroundQuad;
        }
    }

    /// <summary>
    /// Gets the main view.
    /// </summary>
    /// <value>The main view.</value>
    public View MainView
    {
        get
        { 
            return mainView;
        }
    }

    /// <summary>
    /// Gets the ending screen quad.
    /// </summary>
    /// <value>The ending screen quad.</value>
    public ScreenQuad EndingScreenQuad
    {
        get
        { 
            return endingScreenQuad;
        }
    }

    /// <summary>
    /// Gets the tutorial view.
    /// </summary>
    /// <value>The tutorial view.</value>
    public TutorialView TutorialView
    {
        get
        { 
            return tutorialView;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        // Sets the singleton before anything else so other scripts reading ViewManager.Instance
        // during their own startup find this object.
        Instance = this;
        // The switcher starts with no current view, so CanPause returns false until the first
        // switch.
        viewSwitcher = new ViewSwitcher(null);
        // Reassigns the quad colour with identical channels, which pushes the serialized colour
        // through the ScreenQuad setter once at startup.
        endingScreenQuad.Color = new Color(endingScreenQuad.Color.r, endingScreenQuad.Color.g, endingScreenQuad.Color.b, endingScreenQuad.Color.a);
    }


    /// <summary>
    /// Changes the colour of the background.
    /// </summary>
    /// <param name="color">The color of the background.</param>
    /// <param name="fast">if set to <c>true</c> changes colour quickly.</param>
    public void ChangeBackgroundColour(Color color, bool fast)
    {
        // A missing background object makes this a silent no-op rather than an iTween error.
        if (background)
        {
            // The "fast" branch uses a 0.3 second tween and the other 1.0 second.
            if (fast)
            {
                // Both tweens ignore time scale so the fade still runs while gameplay is paused at
                // time scale zero.
                iTween.ColorTo(background, iTween.Hash("color", color, "time", 0.3f, "ignoretimescale", true));
            }
            else
            {
                iTween.ColorTo(background, iTween.Hash("color", color, "time", 1.0f, "ignoretimescale", true));
            }
        }
    }

    /// <summary>
    /// Changes the colour of the background.
    /// </summary>
    /// <param name="fast">if set to <c>true</c> [fast].</param>
    public void ChangeBackgroundColour(bool fast)
    {
        // Does nothing before LevelManager exists or before a level is chosen, so it is safe to
        // call from early menu code.
        if (LevelManager.IsInitialized && LevelManager.Instance.CurrentLevel != null)
        {
            Color levelColour = LevelManager.Instance.CurrentLevel.BackgroundColour;

            ChangeBackgroundColour(levelColour, fast);
        }
    }

    /// <summary>
    /// Changes the colour of the background.
    /// </summary>
    public void ChangeBackgroundColour()
    {
        ChangeBackgroundColour(false);
    }

    /// <summary>
    /// Switches to missions view.
    /// </summary>
    public void SwitchToMissionsView()
    {
        // Every switch asks the switcher for a transition to the target view and starts it at
        // once; the view fields must be assigned in the inspector or this throws.
        viewSwitcher.GetViewSwitchTransition(missionsView, true).BeginTransition();
    }
    
    /// <summary>
    /// Switches to main view.
    /// </summary>
    public void SwitchToMainView()
    {
        viewSwitcher.GetViewSwitchTransition(mainView, true).BeginTransition();
    }
    
    /// <summary>
    /// Switches the pause view.
    /// </summary>
    public void SwitchToPauseView()
    {
        viewSwitcher.GetViewSwitchTransition(pauseView, true).BeginTransition();
    }
    
    /// <summary>
    /// Switches the complete level view.
    /// </summary>
    public void SwitchToCompleteLevelView()
    {
        viewSwitcher.GetViewSwitchTransition(completeLevelView, true).BeginTransition();
    }
    
    /// <summary>
    /// Switches the game over view.
    /// </summary>
    public void SwitchToGameOverView()
    {
        viewSwitcher.GetViewSwitchTransition(gameOverView, true).BeginTransition();
    }
    
    /// <summary>
    /// Switches to tutorial view.
    /// </summary>
    public void SwitchToTutorialView()
    {
        viewSwitcher.GetViewSwitchTransition(tutorialView, true).BeginTransition();
    }
    
    /// <summary>
    /// Switches to credits view.
    /// </summary>
    public void SwitchToCreditsView()
    {
        viewSwitcher.GetViewSwitchTransition(creditsView, true).BeginTransition();
    }
    
    /// <summary>
    /// Determines if game can be paused.
    /// </summary>
    /// <returns><c>true</c> if this instance can pause; otherwise, <c>false</c>.</returns>
    public bool CanPause()
    {
        // Pause is only allowed from the in-game views (main or tutorial); menus such as missions,
        // game over or credits cannot be paused over.
        if (viewSwitcher.CurrentView == tutorialView || viewSwitcher.CurrentView == mainView)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    /// <summary>
    /// Masks the background over a time (used when masking in a menu.)
    /// </summary>
    /// <param name="amount">The amount to fade to.</param>
    /// <param name="time">The fade time.</param>
    public void MaskBackground(float amount, float time)
    {
        // The mask fades toward black; amount is its final alpha, so 1 hides the background
        // completely and 0 leaves it fully visible.
        ChangeBackgroundAlpha(backgroundMask, backgroundMaskQuad, amount, time, Color.black);
    }

    /// <summary>
    /// Umasks the background over a time.
    /// </summary>
    /// <param name="time">The fade time.</param>
    public void UnmaskBackground(float time)
    {
        ChangeBackgroundAlpha(backgroundMask, backgroundMaskQuad, 0, time, Color.black);
    }

    /// <summary>
    /// Changes the solid background alpha. (Background alpha, not mask alpha.)
    /// </summary>
    /// <param name="alpha">The alpha to fade to.</param>
    /// <param name="time">The time to fade in or out.</param>
    public void ChangeSolidBackgroundAlpha(float alpha, float time)
    {
        ChangeBackgroundAlpha(solidBackground, solidBackgroundQuad, alpha, time, Color.black);
    }

    /// <summary>
    /// Changes the background alpha. (Used by Mask and Background)
    /// </summary>
    /// <param name="background">The background to alpha.</param>
    /// <param name="backgroundQuad">The background quad to alpha.</param>
    /// <param name="alpha">The amount to alpha to.</param>
    /// <param name="time">The fade time.</param>
    /// <param name="c">Alpha to black or white.</param>
    public void ChangeBackgroundAlpha(GameObject background, ScreenQuad backgroundQuad, float alpha, float time, Color c)
    {
        if (background)
        {
            // Tweens from the quad's current alpha, so a fade started mid-way continues from where
            // the last one left off instead of jumping.
            Transition t = Transition.T(iTween.ValueTo, background, iTween.Hash("from", backgroundQuad.Color.a, "to", alpha, "time", time, "ignoretimescale", true, "onupdate", new System.Action<object>((object x) =>
                                                                                {
                // Only the alpha of c is replaced each update; c's RGB picks the fade tint, so
                // passing Color.gray fades in a grey quad.
                c.a = (float)x;
                backgroundQuad.Color = c;
            }
            )));
            t.BeginTransition();
        }
    }

    /// <summary>
    /// Sets the background material determined by the current level.
    /// </summary>
    public void SetBackgroundMaterial()
    {
        // Assumes a current level is set; unlike ChangeBackgroundColour there is no null check
        // here.
        BackgroundQuad.renderer.material = LevelManager.Instance.CurrentLevel.BackgroundMaterial;
    }

    /// <summary>
    /// Sets the game over background material.
    /// </summary>
    public void SetGameOverBackgroundMaterial()
    {
    }

    /// <summary>
    /// Displays the ending screen.
    /// </summary>
    /// <returns>The ending screen.</returns>
    public IEnumerator DisplayEndingScreen()
    {
        //Fade out fake background
        ChangeBackgroundAlpha(backgroundQuad.gameObject, backgroundQuad, 1, 0, Color.black);

        //Move in and fade in ending screen
        Transition finalScreen = Transition.T(iTween.MoveTo, endingScreenQuad.gameObject, iTween.Hash("z", GameController.Instance.GameCamera.transform.position.z, "time", 3.0f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutExpo));
        // The ending quad slides to the camera's z over 3 seconds with an expo ease, ignoring time
        // scale like the other fades.
        finalScreen.BeginTransition();
        // Fades the ending quad in almost immediately, 0.05 seconds, while it is still moving in.
        ChangeBackgroundAlpha(endingScreenQuad.gameObject, endingScreenQuad, 1, 0.05f, Color.gray);

        //Wait and then move on to the next level
        yield return new WaitForSeconds(7.0f);
        // Sequence: 7 seconds on the ending screen, 1 second fade to black, then unmask over 0.5
        // seconds while the next level loads behind it.
        MaskBackground(1.0f, 1.0f);
        yield return new WaitForSeconds(1.0f);
        UnmaskBackground(0.5f);
        GameController.Instance.NextLevel();
    }

}
