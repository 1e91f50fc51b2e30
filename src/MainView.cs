/*
 * Holds the in-game HUD's pause button and score object. Start wires the button to
 * HandlePauseButtonPressed, which plays a click, pauses the game and switches to the pause view
 * only while the hero is alive. The button is activated when the display transition completes,
 * alongside the background material and colour updates, and deactivated when hiding completes.
 */
using UnityEngine;

public class MainView : View {

    /*============================================================================*/
    /* Inspector                                                                  */
    /*============================================================================*/

    [SerializeField]
    UIButton pauseButton;

    /// <summary>
    /// Exposed read-only through MainScore.
    /// </summary>
    [SerializeField]
    GameObject mainScore;

    /*============================================================================*/
    /* Public Properties                                                          */
    /*============================================================================*/

    public GameObject MainScore {
        get {
            return this.mainScore;
        }
    }

    /*============================================================================*/
    /* Unity                                                                      */
    /*============================================================================*/

    protected override void Start() {
        base.Start();
        this.pauseButton.SetValueChangedDelegate(this.HandlePauseButtonPressed);
    }

    /*============================================================================*/
    /* Private                                                                    */
    /*============================================================================*/

    public void HandlePauseButtonPressed(IUIObject obj) {

        if (MonoSingleton<GameController>.Instance.Hero.IsAlive) { // not dead
            MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
            // Pause is requested before the view switch.
            MonoSingleton<GameController>.Instance.Pause();
            MonoSingleton<ViewManager>.Instance.SwitchToPauseView();
        }
    }

    protected override void HideTransitionComplete() {
        base.HideTransitionComplete();
        // The button is hidden once the view is gone, so it cannot be pressed while another view
        // is shown.
        this.pauseButton.gameObject.SetActive(false);
    }

    protected override void DisplayTransitionComplete() {
        base.DisplayTransitionComplete();
        MonoSingleton<ViewManager>.Instance.SetBackgroundMaterial();
        this.pauseButton.gameObject.SetActive(true);
        MonoSingleton<ViewManager>.Instance.ChangeBackgroundColour();
    }
}
