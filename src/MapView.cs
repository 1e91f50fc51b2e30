/*
 * Runs the level-map screen for the current level. UpdateInfo writes the title, scales the title
 * box to it, formats the best score, sets each mission star's animation and height, and fills the
 * overall mission progress. Start caches sizes and the social buttons' positions, moves those
 * buttons to their hidden spots, destroys the unlock button and fills the localised messages.
 * While the Facebook prompt is neither dismissed nor switched off through FacebookConnectRemind,
 * the login and skip buttons slide in on display and out on hide, and pressing either one saves
 * that choice. Opening and closing the settings menu masks and unmasks the map background.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapView : View {

    /*============================================================================*/
    /* Inspector                                                                  */
    /*============================================================================*/

    [SerializeField] private SpriteText title           = null;

    [SerializeField] private SpriteText facebookSkippedMessage  = null;
    [SerializeField] private SpriteText levelLockedMessage      = null;

    [SerializeField] private SpriteText buildVersion    = null;
    [SerializeField] private SpriteText progressText    = null;

    [SerializeField] private UIButton unlockButton      = null;
    [SerializeField] private UIButton fbLoginButton     = null;
    [SerializeField] private UIButton fbSkipButton      = null;

    /// <summary>
    /// Indexed by mission number in UpdateInfo, so it needs at least as many entries as the level
    /// has missions.
    /// </summary>
    [SerializeField] private PackedSprite[] missionStars = null;

    [SerializeField] private ScaleSprite titleBoxScale;
    [SerializeField] private ScaleSprite scoreBoxScale;

    [SerializeField] private PackedSprite titleBoxSize;

    [SerializeField] private ScoreView score;
    public SpriteText scoreText;

    /// <summary>
    /// Cached by CacheGameObjects and read by CachePositions, so those two calls must run in that
    /// order.
    /// </summary>
    private GameObject fbLogin 		= null;
    private GameObject fbSkip  		= null;

    [SerializeField]
    private SettingsMenu settingsIphoneMenu;

    [SerializeField]
    private SettingsMenuAndroid settingsAndroidMenu;

    /// <summary>
    /// Z at which the social buttons rest when shown; their hidden z is socialHiddenOffset lower,
    /// so a shown z of 10 gives a hidden z of -20.
    /// </summary>
    private float socialShownPositionZ;
    private Vector3 fbLoginHiddenPosition;
    private Vector3 fbSkipHiddenPosition;

    private float socialHiddenOffset = 30;

    /// <summary>
    /// Replaced in Start by titleBoxSize.width and used as the divisor when scaling the title box.
    /// </summary>
    private float cachedBoxSize = 1f; // title box size initial scale
    public float cachedScorePos;
    public float cachedScoreBoxPos;
    public float scoreScallingFactor = 1.7f;

    /*============================================================================*/
    /* Public Properties                                                          */
    /*============================================================================*/

    public SettingsMenuAndroid SettingsAndroidMenu {
        get {
            return this.settingsAndroidMenu;
        }
    }

    public SettingsMenu SettingsIphoneMenu {
        get {
            return this.settingsIphoneMenu;
        }
    }

    public SpriteText LevelLockedMessage {
        get {
            return levelLockedMessage;
        }
    }

    /*============================================================================*/
    /* Unity                                                                      */
    /*============================================================================*/

    protected override void Start() {
        base.Start();

        // Taken before UpdateInfo, which divides by cachedBoxSize.
        this.cachedBoxSize = this.titleBoxSize.width;
        this.cachedScorePos = this.score.transform.localPosition.x;
        this.cachedScoreBoxPos = this.scoreBoxScale.transform.position.x;
        this.scoreText = this.score.GetComponent<SpriteText>();

        this.UpdateInfo();
        // CacheGameObjects must run before CachePositions, and both must run before HideButtons
        // uses the hidden positions.
        this.CacheGameObjects();
        this.CachePositions();

        // The buttons start at their hidden positions; DisplayTransitionComplete may slide them in
        // later.
        this.HideButtons();

        settingsIphoneMenu.gameObject.SetActive(false);

        // The menu's open and close events drive the map background mask.
        this.SettingsAndroidMenu.OnSettingsMenuOpening += OnSettingsMenuOpening;
        this.SettingsAndroidMenu.OnSettingsMenuClosed  += OnSettingsMenuClosed;

        this.fbLoginButton.SetValueChangedDelegate(this.HandleFBLoginPressed);
        this.fbSkipButton.SetValueChangedDelegate(this.HandleFBSkipPressed);

        GameObject.Destroy(this.unlockButton.gameObject);

        StartCoroutine(CheckForUnpostedAchievements());
        // Both messages are localised and upper-cased once, at start.
        this.facebookSkippedMessage.Text = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("fb_connect_skip_message").ToUpper();
        this.levelLockedMessage.Text = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("level_locked_message").ToUpper();
    }

    private void OnSettingsMenuOpening() {
        MonoSingleton<MapController>.Instance.MaskBackground(0.75f, 0.5f);
    }

    private void OnSettingsMenuClosed() {
        MonoSingleton<MapController>.Instance.UnmaskBackground(0.5f);
    }

    IEnumerator CheckForUnpostedAchievements() {
        yield return MonoSingleton<SocialPlatformsManager>.Instance.CheckForUnpostedFBAchievements();
    }

    public void UpdateInfo() {

        var level = MonoSingleton<LevelManager>.Instance.CurrentLevel;
        this.title.Text = level.LevelTitle.ToUpper();

        //  box size dynamic scalling
        this.titleBoxScale.XScalingFactor = title.TotalWidth / this.cachedBoxSize + 0.2f;

        this.score.FormatScore(MonoSingleton<LevelManager>.Instance.CurrentLevel.BestScore.Data);

        // Update missions, if available
        if (level.IsUnlocked && level.NumberOfMissions != 0) {
        
            // The score's parent group is shown only for unlocked levels that have missions.
            this.score.transform.parent.gameObject.SetActive(true);
        
            for (int i = 0, iLen = level.Missions.Count; i < iLen; i++) {

                // Completed stars sit at y 0 and play Active, while the others drop to y -0.5 and
                // play Inactive; with two of three missions done, the third star sits lower.
                Vector3 starPosition = this.missionStars[i].transform.localPosition;

                this.missionStars[i].autoResize = true;

                if (level.Missions[i].IsCompleted) {

                    starPosition.y = 0.0f;
                    this.missionStars[i].PlayAnim("Active");

                }
                else {

                    starPosition.y = -0.5f;
                    this.missionStars[i].PlayAnim("Inactive");

                }

                this.missionStars[i].transform.localPosition = starPosition;

            }
        
        }
        else {

            this.score.transform.parent.gameObject.SetActive(false);

        }

        // Written as completed over total, e.g. "7/30".
        this.progressText.Text = MonoSingleton<LevelManager>.Instance.NumOfMissionsCompleted + "/" + MonoSingleton<LevelManager>.Instance.NumOfMissions;

    }

    private void CacheGameObjects() {

        this.fbLogin = this.fbLoginButton.gameObject;
        this.fbSkip = this.fbSkipButton.gameObject;
       

    }

    private void CachePositions() {
        this.socialShownPositionZ = fbLogin.transform.position.z;
        // Hidden spots are the scene positions moved back socialHiddenOffset units along z.
        this.fbLoginHiddenPosition = fbLogin.transform.position - new Vector3(0, 0, socialHiddenOffset);
        this.fbSkipHiddenPosition = fbSkip.transform.position - new Vector3(0, 0, socialHiddenOffset);
    }

    private void HandleUnlockButtonPressed(IUIObject obj) {
        if (!settingsAndroidMenu.SettingsMenuOpen) {
            MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
            MonoSingleton<MapController>.Instance.UnlockLevel();
        }
    }

    private void HandleFBLoginPressed(IUIObject obj) {
        // Presses are ignored while the Android settings menu is open.
        if (!settingsAndroidMenu.SettingsMenuOpen) {
            MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
            // Login runs as a coroutine while the buttons hide at once, and HideSocialButtons
            // clears FacebookConnectRemind so they do not slide back in on later displays.
            StartCoroutine(FacebookLoginCoroutine());
            this.HideSocialButtons();
            MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Initial Facebook Prompt Pressed", false);
        }
    }

    IEnumerator FacebookLoginCoroutine() {

        yield return MonoSingleton<SocialPlatformsManager>.Instance.AttemptFacebookLogin();

    }

    private void HandleFBSkipPressed(IUIObject obj) {
        if (!settingsAndroidMenu.SettingsMenuOpen) {
            MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
            // Sets FacebookConnectDismissed, saves, and starts a hide transition; a second hide is
            // also the first step of the message sequence below.
            this.HideSocialButtonsPermanently();

            float tweenTime = 4;

            // The skip message moves to the shown z over 4 s, then moves socialHiddenOffset lower
            // over 2 s.
            var t1 = Transition.T(iTween.MoveTo, this.facebookSkippedMessage.gameObject, iTween.Hash("z", this.socialShownPositionZ, "time", tweenTime));
            var t2 = Transition.T(iTween.MoveTo, this.facebookSkippedMessage.gameObject, iTween.Hash("z", this.socialShownPositionZ - socialHiddenOffset, "time", 2f));
            var t3 = Transition.S(GetHideSocialButtonsTransition(), t1, t2);
            t3.BeginTransition();
        }
    }

    private void HideSocialButtonsPermanently() {
        // Either this flag or a cleared FacebookConnectRemind keeps the buttons from sliding in on
        // later displays.
        MonoSingleton<Settings>.Instance.FacebookConnectDismissed = true;
        MonoSingleton<PersistanceManager>.Instance.SaveData();
        var hideT = this.GetHideSocialButtonsTransition();
        hideT.BeginTransition();
        MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Initial Facebook Prompt Dismissed", false);
    }

    private void HideSocialButtons() {
        var hideT = GetHideSocialButtonsTransition();
        MonoSingleton<Settings>.Instance.FacebookConnectRemind = false;
        MonoSingleton<PersistanceManager>.Instance.SaveData();
        hideT.BeginTransition();
    }

    protected override void HideTransitionBegan() {
        base.HideTransitionBegan();
        this.settingsAndroidMenu.gameObject.SetActive(false);

        // Slides the buttons away only under the same condition that DisplayTransitionComplete
        // used to show them.
        if (!MonoSingleton<Settings>.Instance.FacebookConnectDismissed && MonoSingleton<Settings>.Instance.FacebookConnectRemind) {
            this.GetHideSocialButtonsTransition().BeginTransition();
        }
    }

    protected override void DisplayTransitionBegan() {
        // The settings button is disabled here and re-enabled 2.5 s after the display completes.
        this.settingsAndroidMenu.GetComponent<UIButton>().controlIsEnabled = false;
    }

    protected override void DisplayTransitionComplete() {
        base.DisplayTransitionComplete();
        this.UpdateInfo();
        this.settingsAndroidMenu.gameObject.SetActive(true);

        if (!MonoSingleton<Settings>.Instance.FacebookConnectDismissed && MonoSingleton<Settings>.Instance.FacebookConnectRemind) {
            this.GetShowSocialButtonsTransition().BeginTransition();
        }

        // Invoke finds the method by its string name, so renaming EnableSettingsButton breaks this
        // call silently.
        this.Invoke("EnableSettingsButton", 2.5f);
    }

    private void EnableSettingsButton() {
        this.settingsAndroidMenu.GetComponent<UIButton>().controlIsEnabled = true;
    }

    private Transition GetShowSocialButtonsTransition() {

        // Login and skip each move to the shown z over 0.4 s of unscaled time, staggered by 0.3 s.
        return Transition.S(Transition.W(1),
                            Transition.Stagger(0.3f,
                                               Transition.T(iTween.MoveTo, this.fbLoginButton.gameObject, iTween.Hash("z", this.socialShownPositionZ, "time", 0.4f, "ignoretimescale", true)),
                                               Transition.T(iTween.MoveTo, this.fbSkipButton.gameObject, iTween.Hash("z", this.socialShownPositionZ, "time", 0.4f, "ignoretimescale", true))));

    }

    private Transition GetHideSocialButtonsTransition() {

        // Skip moves first, then login, each to the hidden z, with the same timing as showing.
        return Transition.Stagger(0.3f,
                                    Transition.T(iTween.MoveTo, this.fbSkipButton.gameObject, iTween.Hash("z", this.socialShownPositionZ - this.socialHiddenOffset, "time", 0.4f, "ignoretimescale", true)),
                                    Transition.T(iTween.MoveTo, this.fbLoginButton.gameObject, iTween.Hash("z", this.socialShownPositionZ - this.socialHiddenOffset, "time", 0.4f, "ignoretimescale", true)));

    }

    private void HideButtons() {
        this.fbLoginButton.transform.position = this.fbLoginHiddenPosition;
        this.fbSkipButton.transform.position = this.fbSkipHiddenPosition;
    }

    private void OnApplicationResume() {
        if (MonoSingleton<SocialPlatformsManager>.IsInitialized) {
            // When already logged in, the user name is refreshed on the social manager's coroutine
            // runner and the prompt buttons are hidden.
            if (MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook) {
                MonoSingleton<SocialPlatformsManager>.Instance.StartCoroutine(MonoSingleton<SocialPlatformsManager>.Instance.RefreshFacebookUserName());
                this.HideSocialButtons();
            }
        }
    }

    private void OnApplicationPause() {
        if (MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook) {
            MonoSingleton<SocialPlatformsManager>.Instance.StartCoroutine(MonoSingleton<SocialPlatformsManager>.Instance.RefreshFacebookUserName());
            this.HideSocialButtons();
        }
        // Reports are sent on every OnApplicationPause call, whether or not the user is logged in.
        MonoSingleton<AnalyticsManager>.Instance.SendReports();
    }

}
