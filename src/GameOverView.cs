/*
 * Game-over screen. Start wires the replay and quit buttons, each of which logs view analytics and
 * plays a click when sound exists. It then hides the view and, on ordinary levels, picks one of
 * three tip texts at random. When display begins, it masks the background, hides the score and the
 * title panel, and runs a chained animation: the two panels scale in together, then the title,
 * score and helmet animate in parallel. Once the helmet group completes, the buttons appear and
 * scale in. When hiding completes, the title panel and buttons are deactivated and the background
 * is unmasked.
 */
using UnityEngine;
using System;

public class GameOverView : View
{
    [SerializeField]
    private SpriteText failTitle;

	[SerializeField]
	private SpriteText score;

    [SerializeField]
    private UIButton replayButton;

    [SerializeField]
    private UIButton quitButton;
	
	[SerializeField]
	private GameObject helmet;
	
	[SerializeField]
	private Color backgroundColor;
	
	private float animationTime = 0.15f;

    protected override void Start()
    {
        replayButton.SetValueChangedDelegate(HandleReplayButtonPressed);
        quitButton.SetValueChangedDelegate(HandleQuitButtonPressed);
        base.Start();
        Hide();
        if (failTitle && !LevelManager.Instance.IsTutorial && !LevelManager.Instance.IsCreditsLevel)
        {
	    	// Random.Range with int bounds leaves out 3, so on level 4 the key is one of
	    	// "level4Tip_0" to "level4Tip_2", shown upper-cased.
	    	failTitle.Text = LocalisationManager.Instance.GetLocalisedText("level" + (LevelManager.Instance.CurrentLevelIndex) + "Tip_" + UnityEngine.Random.Range(0,3)).ToUpper();
        }
    }

    public void HandleQuitButtonPressed(IUIObject obj)
	{
	    ProcessViewAnalytics("Quit");
        if (SoundManager.IsInitialized)
        {
            SoundManager.Instance.PlayButtonSelected();
        }
	    GameController.Instance.Quit();
	}

    public void HandleReplayButtonPressed(IUIObject obj)
	{
	    ProcessViewAnalytics("Replay");
        if (SoundManager.IsInitialized)
        {
            SoundManager.Instance.PlayButtonSelected();
        }
	    GameController.Instance.RestartLevel();
	}

    protected override void HideTransitionComplete()
    {
        base.HideTransitionComplete();

        // Turns the title panel and buttons off again, so the next display starts from the same
        // hidden state that DisplayTransitionBegan expects.
        failTitle.transform.parent.gameObject.SetActive(false);
        DisplayButtons(false);
        ViewManager.Instance.UnmaskBackground(0.5f);
    }
	
	protected override void DisplayTransitionComplete()
	{
		base.DisplayTransitionComplete();
		ViewManager.Instance.ChangeBackgroundColour(backgroundColor, false);
	}

    protected override void DisplayTransitionBegan()
    {
		// On the last level, the game-over background material is set before the base display
		// transition starts.
		if(LevelManager.Instance.IsLastLevel)
		{
			ViewManager.Instance.SetGameOverBackgroundMaterial();
		}

		base.DisplayTransitionBegan();
		
        // The score renderer and the title panel are hidden first, so each one appears only when
        // its own transition begins.
        score.renderer.enabled = false;
        failTitle.transform.parent.gameObject.SetActive(false);
        ViewManager.Instance.MaskBackground(0.5f, 0.5f);
        StartTransitions();
    }

    private void DisplayButtons(bool isVisible)
    {
        quitButton.gameObject.SetActive(isVisible);
        replayButton.gameObject.SetActive(isVisible);
    }

    private void StartTransitions()
    {
        // Each ScaleFrom jumps to the given scale and eases back to the object's current scale.
        // Panels and buttons start from zero, texts from 1.2. ignoretimescale keeps the animations
        // running even when Time.timeScale is zero.
        Transition failModal = Transition.T(iTween.ScaleFrom,
                                           failTitle.transform.parent.gameObject,
                                           iTween.Hash("scale", Vector3.zero,
                                                            "time", animationTime,
                                                            "ignoretimescale", true,
                                                            "easetype", iTween.EaseType.easeOutBack));
        Transition scoreModal = Transition.T(iTween.ScaleFrom,
                                            score.transform.parent.gameObject,
                                            iTween.Hash("scale", Vector3.zero,
                                                             "time", animationTime,
                                                             "ignoretimescale", true,
                                                             "easetype", iTween.EaseType.easeOutBack));
        // This transition animates failTitle, while scoreTransition animates score and fills
        // it with the "failTitle" text. Keep each callback paired with its target.
        Transition failTitleTransition = Transition.T(iTween.ScaleFrom,
                                          failTitle.gameObject,
                                          iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.2f),
                                                           "time", animationTime,
                                                           "ignoretimescale", true,
                                                           "easetype", iTween.EaseType.easeOutBack));
        // The title object is switched on at the moment its scale-in starts.
        failTitleTransition.TransitionBegan += () => 
        {
            failTitle.gameObject.SetActive(true);
        };
          
        Transition scoreTransition = Transition.T(iTween.ScaleFrom,
                                               score.gameObject,
                                               iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.2f),
                                                                "time", animationTime,
                                                                "ignoretimescale", true,
                                                                "easetype", iTween.EaseType.easeOutBack));
        scoreTransition.TransitionBegan += () => 
        {
            score.Text = LocalisationManager.Instance.GetLocalisedText("failTitle").ToUpper();

            score.renderer.enabled = true;
        };
        Transition quitButtonScaleUp = Transition.T(iTween.ScaleFrom,
                                               quitButton.gameObject,
                                               iTween.Hash("scale", Vector3.zero,
                                                                "time", animationTime,
                                                                "ignoretimescale", true,
                                                                "easetype", iTween.EaseType.easeOutBack));
        Transition replayButtonScaleUp = Transition.T(iTween.ScaleFrom,
                                               replayButton.gameObject,
                                               iTween.Hash("scale", Vector3.zero,
                                                                "time", animationTime,
                                                                "ignoretimescale", true,
                                                                "easetype", iTween.EaseType.easeOutBack));
        // Quit and replay scale up in parallel, but buttonsT is not started here; helmetT's
        // completion starts it.
        Transition buttonsT = Transition.P(quitButtonScaleUp, replayButtonScaleUp);
        buttonsT.TransitionBegan += () => 
        {
            DisplayButtons(true);   
        };
        
        // The helmet moves 5 units up in z over 1 s and ping-pongs back, looping.
        Transition helmetFly = Transition.T(iTween.MoveTo,
                                               helmet,
                                               iTween.Hash("z", helmet.transform.position.z + 5.0f,
                                                                "time", 1.0f,
                                                                "easetype", iTween.EaseType.easeInOutSine,
                                                                "looptype", iTween.LoopType.pingPong));
		// ValueTo passes values from 0 to 1 over one second to onupdate. Each value arrives boxed
		// as object and is written into the sprite's alpha, keeping its colour.
		Transition helmetAlpha = Transition.T(iTween.ValueTo,
			                                  helmet,
			                                  iTween.Hash("from", 0.0f,
			                                              "to", 1.0f,
			                                              "time", 1.0f,
			                                              "onupdate", (Action<object>)(x =>
			{
			    PackedSprite s = helmet.GetComponent<PackedSprite>();
			    if (s)
			    {
			        s.SetColor(new Color(s.Color.r, s.Color.g, s.Color.b, (float)x));
			    }
			})));
		Transition helmetT = Transition.P(helmetAlpha, helmetFly);
        helmetT.TransitionComplete += () => 
        {
            // The buttons are activated here and again in buttonsT's own TransitionBegan.
            DisplayButtons(true);   
            buttonsT.BeginTransition();
        };
        
        // Order of the chain: mainModals, then on completion UITransition with title, score and
        // helmet in parallel, then buttonsT once helmetT finishes.
        Transition mainModals = Transition.P(failModal, scoreModal);
        
        Transition UITransition = Transition.P(failTitleTransition, scoreTransition, helmetT);
            
        mainModals.TransitionBegan += () => 
        {
            // Re-activates the title panel that DisplayTransitionBegan switched off, so the panels
            // are visible while scaling.
            failTitle.transform.parent.gameObject.SetActive(true);
        };
            
        mainModals.TransitionComplete += () => 
        {
            UITransition.BeginTransition();
        };
        // Only the first stage is started here; every later stage starts from a completion
        // callback.
        mainModals.BeginTransition();
    }
}
