/*
 * Runs the end-of-level screen. Each display resets the score, mission rows, badge and boxes to
 * hidden or zero values. StartTransitions then wires iTween animations into Transition objects:
 * the background boxes and title scale in, and their completion starts the score's fade-and-grow
 * together with a count-up from zero, whose completion may start a new-high-score badge. Mission
 * rows 0, 1 and 2 are linked so that each completion begins the next, and the last row's
 * completion shows the buttons, stores the best score and may spawn a looping animal. The
 * "NewHighScore" event only sets a flag that StartTransitions reads, and each button logs
 * analytics before handing control to GameController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelCompleteView : View {

    /*============================================================================*/
    /* Inspector                                                                  */
    /*============================================================================*/

    [SerializeField]
    SpriteText title = null;

    /// <summary>
    /// Set to 0000000 with zero size and alpha on each display, then grown to character size 15 and
    /// counted up by the transition chain.
    /// </summary>
    [SerializeField]
    SpriteText score = null;

    [SerializeField]
    UIButton mainMenuButton = null;

    [SerializeField]
    UIButton replayButton = null;

    [SerializeField]
    UIButton nextLevelButton = null;

    /// <summary>
    /// World position where the level's animal is instantiated once the last mission row completes.
    /// </summary>
    [SerializeField]
    Transform animalOffset = null;

    [SerializeField]
    MissionsContainer missionsContainer = null;

    /// <summary>
    /// Indexed directly as 0, 1 and 2 by ToggleBoxes and StartTransitions, so it needs at least
    /// three entries.
    /// </summary>
    [SerializeField]
    GameObject[] backgroundBoxes = null;

    /// <summary>
    /// Its renderer stays disabled until the high-score transition begins, so the badge appears
    /// only when a high score was flagged for this display.
    /// </summary>
    [SerializeField]
    GameObject newHighScore = null;

    [SerializeField]
    Color backgroundColor;

    [SerializeField]
    private GameObject starGlitterPrefab = null;

    [SerializeField]
    private GameObject highScoreGlitterPrefab = null;

    /*============================================================================*/
    /* Private Properties                                                         */
    /*============================================================================*/

    private float animationTime = 0.15f;

    /// <summary>
    /// Assigned only when the final mission row completes on a level with MissionViewPlanet set;
    /// the instance is parented to this view.
    /// </summary>
    GameObject animal;

    /// <summary>
    /// Set by the "NewHighScore" event and read only when StartTransitions builds the chain, so the
    /// event has to arrive before the display transition begins. It is cleared once read, so the
    /// badge shows for that display only.
    /// </summary>
    bool displayHighScore;

    /// <summary>
    /// Set again each time the view is displayed, so each display builds its score tally once.
    /// </summary>
    private bool tallyUpFirstTime = true;

    /*============================================================================*/
    /* Unity                                                                      */
    /*============================================================================*/

    protected override void Start() {
        // Cleared here, and the NewHighScore handler is registered only at the end of Start, so
        // the flag reflects events from that point on.
        this.displayHighScore = false;
        this.title.Text = MonoSingleton<LevelManager>.Instance.CurrentLevel.LevelTitle.ToUpper();

        // Mission rows start hidden; each one is revealed by its own begin handler in
        // StartTransitions.
        for (int i = 0; i < this.missionsContainer.MissionItems.Count; i++) {
            this.missionsContainer.MissionItems[i].SetVisibility(false);
        }

        this.newHighScore.renderer.enabled = false;

        this.DisplayButtons(false);

        // All three buttons route through the handlers below, which record analytics before
        // acting.
        mainMenuButton.SetValueChangedDelegate(HandleMainMenuButtonPressed);
        replayButton.SetValueChangedDelegate(HandleReplayButtonPressed);
        nextLevelButton.SetValueChangedDelegate(HandleNextLevelPressed);
        base.Start();

        // HandleNewHighScore only sets displayHighScore, which StartTransitions consumes when it
        // builds the chain.
        MonoSingleton<EventManager>.Instance.AddHandler("NewHighScore", this.HandleNewHighScore);
    }

    /*============================================================================*/
    /* Private                                                                    */
    /*============================================================================*/

    private void HandleMainMenuButtonPressed(IUIObject obj) {

        // Records the pressed button along with the level's completed missions and score; see
        // ProcessViewAnalytics.
        ProcessViewAnalytics("Main Menu");

        // The click sound is skipped when SoundManager has not been initialized.
        if (MonoSingleton<SoundManager>.IsInitialized) {
            MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
        }
        // Progress is saved before Quit hands control to GameController.
        MonoSingleton<PersistanceManager>.Instance.SaveData();
        MonoSingleton<GameController>.Instance.Quit();
    }

    private void HandleReplayButtonPressed(IUIObject obj) {

        ProcessViewAnalytics("Replay");

        if (MonoSingleton<SoundManager>.IsInitialized) {
            MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
        }
        // Saved before RestartLevel, in the same way as the main menu path.
        MonoSingleton<PersistanceManager>.Instance.SaveData();
        MonoSingleton<GameController>.Instance.RestartLevel();
    }

    private void HandleNextLevelPressed(IUIObject obj) {

        ProcessViewAnalytics("Next Level");

        if (MonoSingleton<SoundManager>.IsInitialized) {
            MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
        }
        // No SaveData call is made here; the button transition's completion handler in
        // StartTransitions has already called SaveGameData.
        MonoSingleton<GameController>.Instance.NextLevel();
    }

    /// <summary>
    /// Resets what the display chain turns on, so the next display starts with hidden buttons and
    /// boxes and an opaque white score.
    /// </summary>
    protected override void HideTransitionComplete() {
        base.HideTransitionComplete();
        this.DisplayButtons(false);
        this.ToggleBoxes(false);
        // Undoes the background mask applied in DisplayTransitionComplete.
        MonoSingleton<ViewManager>.Instance.UnmaskBackground(0.5f);
        score.SetColor(Color.white);
    }

    protected override void DisplayTransitionComplete() {
        base.DisplayTransitionComplete();
        // Dims the background behind the panel once the view is fully shown.
        MonoSingleton<ViewManager>.Instance.MaskBackground(0.7f, 0.5f);
    }

    /// <summary>
    /// Called with false from Start and after hiding, and with true when the button transition
    /// begins.
    /// </summary>
    private void DisplayButtons(bool isVisible) {
        if (MonoSingleton<LevelManager>.Instance.IsLastLevel) {
            this.nextLevelButton.gameObject.SetActive(isVisible);
        }
        else {
            this.nextLevelButton.gameObject.SetActive(isVisible);
        }
        this.mainMenuButton.gameObject.SetActive(isVisible);
        this.replayButton.gameObject.SetActive(isVisible);
    }

    /// <summary>
    /// Puts every animated element back into its hidden or zero state before StartTransitions
    /// rebuilds the chain, because each display reuses the same scene objects.
    /// </summary>
    protected override void DisplayTransitionBegan() {

        base.DisplayTransitionBegan();

        for (int i = 0; i < this.missionsContainer.MissionItems.Count; i++) {
            this.missionsContainer.MissionItems[i].SetVisibility(false);
        }

        this.newHighScore.renderer.enabled = false;

        this.ToggleBoxes(false);

        // Seven digits, matching the format that TallyUpScoreByAmount writes.
        this.score.Text = "0000000";
        // Zero size and, below, zero alpha are the starting values that scoreAlphaAndScaleUp
        // animates up from.
        this.score.SetCharacterSize(0.0f);
        this.tallyUpFirstTime = true;

        // Keeps the current RGB and zeroes only the alpha.
        this.score.SetColor(new Color(this.score.Color.r, this.score.Color.g, this.score.Color.b, 0.0f));
        this.StartTransitions();
    }

    /// <summary>
    /// Ignores the event arguments; only the flag matters.
    /// </summary>
    private void HandleNewHighScore(string eventId, object[] args) {
        this.displayHighScore = true;
    }

    /// <summary>
    /// Toggles only the renderers of boxes 0 to 2; they are hidden at display start and shown as
    /// their scale-in group begins.
    /// </summary>
    private void ToggleBoxes(bool isDisplayed) {
        this.backgroundBoxes[0].renderer.enabled = isDisplayed;
        this.backgroundBoxes[1].renderer.enabled = isDisplayed;
        this.backgroundBoxes[2].renderer.enabled = isDisplayed;
    }

    /// <summary>
    /// Appends the level's completed mission count and current score to viewAnalyticsParams after
    /// the base call, then sends them under an event named from the level index, e.g. index 3 gives
    /// "Level 3 : Complete".
    /// </summary>
    protected override void ProcessViewAnalytics(string buttonId) {

        base.ProcessViewAnalytics(buttonId);
        viewAnalyticsParams.Add("Completed Missions", MonoSingleton<LevelManager>.Instance.CurrentLevel.MissionsCompleted.ToString());
        viewAnalyticsParams.Add("Score", MonoSingleton<LevelManager>.Instance.CurrentLevel.CurrentScore.Data.ToString());
        MonoSingleton<AnalyticsManager>.Instance.TrackEventWithParams("Level " + MonoSingleton<LevelManager>.Instance.CurrentLevelIndex + " : Complete", viewAnalyticsParams, false);

        // Cleared after sending, so a later press starts with no leftover parameters.
        viewAnalyticsParams.Clear();
    }

    /// <summary>
    /// Every transition is rebuilt on each display, so handlers and captured locals belong to that
    /// display alone; only startTransitions is begun directly here, and the rest start from
    /// completion handlers.
    /// </summary>
    private void StartTransitions() {

        // Each box scales up from zero to its scene scale with easeOutBack; ignoretimescale keeps
        // it animating even when Time.timeScale is zero.
        var t1 = Transition.T(iTween.ScaleFrom, this.backgroundBoxes[0], iTween.Hash("scale", Vector3.zero, "time", this.animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
        var t2 = Transition.T(iTween.ScaleFrom, this.backgroundBoxes[1], iTween.Hash("scale", Vector3.zero, "time", this.animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
        var t3 = Transition.T(iTween.ScaleFrom, this.backgroundBoxes[2], iTween.Hash("scale", Vector3.zero, "time", this.animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
        var backgroundsTransition = Transition.P(t1, t2, t3);
        // Renderers are switched on only when the group begins, because DisplayTransitionBegan hid
        // them.
        backgroundsTransition.TransitionBegan += () => {
            this.ToggleBoxes(true);
        };

        // The title shrinks from 1.2 times into place instead of growing from zero.
        var titleTransition = Transition.T(iTween.ScaleFrom, this.title.gameObject, iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.2f), "time", this.animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
        titleTransition.TransitionBegan += () => {
            this.title.gameObject.SetActive(true);
        };

        var t4 = Transition.T(iTween.ScaleFrom, this.mainMenuButton.gameObject, iTween.Hash("scale", Vector3.zero, "time", this.animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
        var t5 = Transition.T(iTween.ScaleFrom, this.replayButton.gameObject, iTween.Hash("scale", Vector3.zero, "time", this.animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
        var t6 = Transition.T(iTween.ScaleFrom, this.nextLevelButton.gameObject, iTween.Hash("scale", Vector3.zero, "time", this.animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
        var buttonsT = Transition.P(t4, t5, t6);
        buttonsT.TransitionBegan += () => {
            this.DisplayButtons(true);
        };

        // Game data is saved once the buttons have finished their scale-in.
        buttonsT.TransitionComplete += () => {
            MonoSingleton<GameController>.Instance.SaveGameData();
        };

        // Target character size. The onupdate below divides by it so that alpha rises with size:
        // size 7.5 gives alpha 0.5, and size 15 gives 1.
        var characterSize = 15.0f;
        var scoreAlphaAndScaleUp = Transition.T(iTween.ValueTo, this.score.gameObject, iTween.Hash("from", 0.0f,
                                                                                                   "to", characterSize,
                                                                                                   "time", 0.5f,
                                                                                                   "ignoretimescale", true,
                                                                                                   "onupdate", (Action<object>)(x => {
            this.score.SetCharacterSize((float)x);
            this.score.SetColor(new Color(this.score.Color.r, this.score.Color.g, this.score.Color.b, (float)x / characterSize));
        })));
        scoreAlphaAndScaleUp.TransitionBegan += () => {
            this.score.gameObject.SetActive(true);
        };

        // Filled by the begin handler below. highScoreT stays null when no high score was flagged,
        // and the completion check further down relies on that.
        GameObject highScoreGlitter = null;
        Transition highScoreT = null;
        if (this.displayHighScore) {
            this.displayHighScore = false;
            if (MonoSingleton<SoundManager>.IsInitialized) {
                // The sound is queued with a 1 s delay as soon as the chain is built, not when the
                // badge transition begins.
                MonoSingleton<SoundManager>.Instance.PlayWithDelay(MonoSingleton<SoundManager>.Instance.NewHighscore, 1.0f);
            }
            highScoreT = Transition.T(iTween.ScaleFrom, this.newHighScore.gameObject, iTween.Hash("scale", Vector3.zero, "time", 1.0f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
            highScoreT.TransitionBegan += () => {
                this.newHighScore.renderer.enabled = true;
                // The glitter is parented to the badge so it follows the badge's transform.
                highScoreGlitter = (GameObject)GameObject.Instantiate(highScoreGlitterPrefab, this.newHighScore.transform.position, Quaternion.identity);
                highScoreGlitter.transform.parent = newHighScore.transform;
                highScoreGlitter.GetComponent<ParticleSystem>().Play();
            };

            highScoreT.TransitionComplete += () => {
            };
        }

        // One chain per mission row; the loop reads MissionItems 0 to 2, so the container needs at
        // least three items.
        var missionTransitions = new List<Transition>();
        for (int i = 0; i < 3; i++) {

            var missionViewT = Transition.W(0.1f); // WAIT TIMER
            missionViewT.Data = this.missionsContainer.MissionItems[i]; // cache the mission item
            var star = this.missionsContainer.MissionItems[i].Star; // cache the star
            GameObject starGlitter = null;

            // Receives the mission item through Data. Timed missions refresh their info before the
            // text is shown, and completed missions get a star glitter that is spawned here but
            // played only when the star transition begins.
            missionViewT.TransitionBeganWithData += (o) => {
                MissionItemView mView = (MissionItemView)o;
                if (mView.Mission.IsTimedMission) mView.SetMissionInfo();
                mView.MissionText.renderer.enabled = true;

                iTween.ScaleFrom(mView.MissionText.gameObject, iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.2f), "time", this.animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));

                if (mView.Mission.HasCompleted) {
                    // Stored in the loop-local starGlitter, which each iteration declares afresh,
                    // so every row's star handler sees only its own glitter.
                    starGlitter = (GameObject)GameObject.Instantiate(starGlitterPrefab, mView.Star.transform.position, Quaternion.identity);
                    starGlitter.transform.parent = mView.Star.transform;
                }
            };

            // Default star animation: scales down from double size over 0.75 s after a 0.1 s
            // delay.
            var starT1 = Transition.T(iTween.ScaleFrom, star.gameObject, iTween.Hash("scale",       new Vector3(2.0f, 2.0f, 2.0f),
                                                                                     "delay", 0.1f,
                                                                                     "time",  0.75f,
                                                                                     "ignoretimescale", true));
            // Completed missions replace starT1 with one built from the undelayed starGlitterT,
            // and they queue a star sound.
            if (missionsContainer.MissionItems[i].Mission.HasCompleted) {
                var starGlitterT = Transition.T(iTween.ScaleFrom, star.gameObject, iTween.Hash("scale",  new Vector3(2.0f, 2.0f, 2.0f),
                                                                                                "time",   0.75f, 
                                                                                                "ignoretimescale", true
                                                                                                ));

                starT1 = Transition.P(null, starGlitterT);

                // play sound with delay
                var initDelay = 1.75f;
                var delay     = 0.75f;

                if (MonoSingleton<SoundManager>.IsInitialized) {
                    // Delays grow with the row index: row 0 plays at 1.75 s, row 1 at 2.5 s and
                    // row 2 at 3.25 s after the chain is built.
                    MonoSingleton<SoundManager>.Instance.PlayWithDelay(MonoSingleton<SoundManager>.Instance.StarAwarded, initDelay + i * delay);
                }
            }

            // The star object is passed through Data and handed back to the begin handler as
            // starObj.
            starT1.Data = star.gameObject;
            starT1.TransitionBeganWithData += (starObj) => {
                ((GameObject)starObj).renderer.enabled = true; // enable star game object (disabled for glitter init)
                // Only completed missions spawned a glitter, so Unity's null check skips the
                // others.
                if (starGlitter) starGlitter.GetComponent<ParticleSystem>().Play();
            };

            var chain = Transition.S(missionViewT, starT1);
            missionTransitions.Add(chain);
        }

        // missionTransitions chaining
        missionTransitions[0].TransitionComplete += () => {
            // Row 1 begins only when row 0 completes; row 2 follows row 1 the same way.
            missionTransitions[1].BeginTransition();
        };

        missionTransitions[1].TransitionComplete += () => {
            missionTransitions[2].BeginTransition();
        };

        missionTransitions[2].TransitionComplete += () => {
            // The buttons appear only after the last mission row completes.
            buttonsT.BeginTransition();

            // update high score
            if (MonoSingleton<LevelManager>.Instance.CurrentLevel.CurrentScore.Data >= MonoSingleton<LevelManager>.Instance.CurrentLevel.BestScore.Data) {
                // The comparison is >=, so an equal score is also written back and reported again.
                MonoSingleton<LevelManager>.Instance.CurrentLevel.BestScore.Data = MonoSingleton<LevelManager>.Instance.CurrentLevel.CurrentScore.Data;
                MonoSingleton<LeaderboardManager>.Instance.ReportHighScore();
            }

            // animal
            if (MonoSingleton<LevelManager>.Instance.CurrentLevel.MissionViewPlanet) { // only show animal for some levels
                // Created at animalOffset and parented to this view.
                animal = (GameObject)GameObject.Instantiate(MonoSingleton<LevelManager>.Instance.CurrentLevel.Animal, this.animalOffset.position, Quaternion.identity);
                animal.transform.parent = this.transform;
                if (animal) {
                    // After its intro, the animal moves 5 units along z over 2 s and restarts,
                    // looping without end.
                    var cycleAnimal = Transition.T(iTween.MoveTo, animal, iTween.Hash("position", new Vector3(animal.transform.position.x, animal.transform.position.y, animal.transform.position.z + 5),
                                                                    "time", 2f,
                                                                    "easetype", iTween.EaseType.linear,
                                                                    "looptype", iTween.LoopType.loop));
                    // The intro slides the animal in from 50 units further along x over 5 s.
                    var introAnimal = Transition.T(iTween.MoveFrom, animal, iTween.Hash("position", new Vector3(animal.transform.position.x + 50, animal.transform.position.y, animal.transform.position.z),
                                                                                            "time", 5f));
                    var animationChain = Transition.S(introAnimal, cycleAnimal);
                    animationChain.BeginTransition();
                }
            }
        };

        // Entry point of the chain: everything after the boxes and title is started from
        // completion handlers.
        var startTransitions = Transition.S(backgroundsTransition, titleTransition);
        startTransitions.TransitionComplete += () => {
            // TallyUpScoreByAmount's argument is not used.
            var starScoreAlphaTallyUpChain = Transition.P(scoreAlphaAndScaleUp, TallyUpScoreByAmount(0.0f));

            // The high-score badge begins only after the score group completes, and only when it
            // was built.
            starScoreAlphaTallyUpChain.TransitionComplete += () => {
                if (highScoreT) { // play only if highscore is true
                    highScoreT.BeginTransition();
                }
            };

            // Mission row 0 is part of this chain; rows 1 and 2 are started by the completion
            // handlers wired above.
            var startT = Transition.S(starScoreAlphaTallyUpChain,
                                        Transition.W(0.5f),
                                        missionTransitions[0]);
            startT.BeginTransition();

        };
        startTransitions.BeginTransition();
    }

    /// <summary>
    /// Builds a count-up from 0 to the level's current score over 0.5 s, written as seven
    /// zero-padded digits, so 1234 shows as 0001234. Only the first call after
    /// DisplayTransitionBegan builds it; later calls return null.
    /// </summary>
    private Transition TallyUpScoreByAmount(float amount) {
        var tallyUpScoreBy = default(Transition);
        if (this.tallyUpFirstTime) {
            tallyUpScoreBy = Transition.T(iTween.ValueTo, this.score.gameObject, iTween.Hash("from", 0f,
                                                                      "to", (float)MonoSingleton<LevelManager>.Instance.CurrentLevel.CurrentScore.Data,
                                                                      "time", 0.5f,
                                                                      "onupdate", (Action<object>)(x => {
                // The tweened float is cast to int, which drops fractions so the text shows whole
                // points.
                this.score.Text = ((int)(float)x).ToString("0000000");
            })));
            this.tallyUpFirstTime = false;
        }
        return tallyUpScoreBy;
    }
}
