using UnityEngine;
using System.Collections;

/// <summary>
/// Mission view.
/// This view shows the mission data at the before displaying the main view.
/// </summary>

public class MissionsView : View
{
	#region Serialized Properties
	[SerializeField] private SpriteText title;
	[SerializeField] private SpriteText score;
	[SerializeField] private UIButton startButton;
	[SerializeField] private UIButton quitButton;
	
	[SerializeField] private Color backgroundColor;
	[SerializeField] private GameObject[] backgroundBoxes;
	
	[SerializeField] private MissionsContainer missionsContainer;
	#endregion
	
	private float animationTime = 0.3f;
	
	#region Accessors
	#endregion
	
	#region Unity Methods
	/// <summary>
	/// Title is uppercased from the current level, so LevelManager must already hold a level when
	/// this view starts.
	/// </summary>
	protected override void Start ()
	{
		title.Text = MonoSingleton<LevelManager>.Instance.CurrentLevel.LevelTitle.ToUpper();
		
		// Set the mission's initial visual states
		for(int i=0; i<missionsContainer.MissionItems.Count; i++)
		{
			missionsContainer.MissionItems[i].SetVisibility(false);
		}
		
		// The loop above has already dereferenced missionsContainer, so this check only guards the
		// call below, not the loop.
		if(missionsContainer)
		{
			missionsContainer.SetDisplayNumCollected(false);
		}
		
		// Hook up events
		startButton.SetValueChangedDelegate(HandleStartButtonPressed);
		quitButton.SetValueChangedDelegate(HandleQuitButtonPressed);
		
		// Have to call base.Start here as it checks if missionCanvasGrouo has an overridden color - if it does it sets UI invisible
		base.Start();
		
		// Buttons stay inactive until the mission items have finished animating in, so Start and
		// Quit cannot be pressed mid-intro.
		DisplayButtons(false);
	}

	#endregion
	
	#region Handlers
	public void HandleQuitButtonPressed(IUIObject obj)
	{
		// Play Sound
		MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		
		// Quit Game
		MonoSingleton<GameController>.Instance.Quit();
	}
	public void HandleStartButtonPressed(IUIObject obj)
	{
		// Play Sound
		MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		
		// Check the button isn't enabled, the mask looks worse if pressed multiple times quickly
		obj.controlIsEnabled = false;
		
		StartCoroutine(InitMainView());
	}
	#endregion
	
	private IEnumerator InitMainView()
	{
		float fadeTime = .5f;
		
		// Hide the screen
		MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(1, fadeTime);
		
		// The level is only initialised once the solid background is fully opaque, so the rebuild
		// happens out of sight.
		yield return new WaitForSeconds(fadeTime);
		
		// Initalise everything and hide missions screen
		missionsContainer.gameObject.SetActive(false);
		// Missions are hidden before InitialiseLevel, and the fade back to clear starts right
		// after it, taking the same half second.
		MonoSingleton<GameController>.Instance.InitialiseLevel();
		MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(0, fadeTime);
		
		// Credits levels go to their own view instead of the main view.
		if(MonoSingleton<LevelManager>.Instance.IsCreditsLevel)
		{
			MonoSingleton<ViewManager>.Instance.SwitchToCreditsView();
		}
		else
		{	// Move to main view
			MonoSingleton<ViewManager>.Instance.SwitchToMainView();
		}
	}
	
	#region Inherited Methods
	protected override void HideTransitionBegan()
	{
		base.HideTransitionBegan();

		// Boxes and buttons are hidden at the start of hiding so their colliders cannot take
		// presses while the view leaves.
		HideUI();
		DisplayButtons(false);
		
		missionsContainer.gameObject.SetActive(false);
	}
	
	protected override void DisplayTransitionBegan()
	{
		base.DisplayTransitionBegan();
		startButton.controlIsEnabled = true;
		missionsContainer.gameObject.SetActive(true);
		
		// Change texture on background large box
		MonoSingleton<ViewManager>.Instance.SetBackgroundMaterial();

		HideUI();

		// Set the mission's initial visual states
		for(int i=0; i<missionsContainer.MissionItems.Count; i++)
		{
			missionsContainer.MissionItems[i].SetVisibility(false);
		}
		
		StartTransitions();
		
		// Set background colour
		HSBColor col = new HSBColor(MonoSingleton<LevelManager>.Instance.CurrentLevel.BackgroundColour);
		// Brightness is forced to 0.1, so the level's hue is kept but the backdrop is always dark.
		col.b = .1f;
		backgroundColor = col.ToColor();
		MonoSingleton<ViewManager>.Instance.ChangeBackgroundColour(backgroundColor, false);
		
		MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(0, 1);
		// The event name embeds the level index, for example "Level 3 : Mission Screen Viewed".
		MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Level " + MonoSingleton<LevelManager>.Instance.CurrentLevelIndex + " : Mission Screen Viewed", false);
		
	}
	#endregion
	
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
		startButton.gameObject.SetActive(isVisible);
		quitButton.gameObject.SetActive(isVisible);
	}
	
	/// <summary>
	/// Order is background boxes, then title, score and the first mission together, then missions
	/// two and three, then the buttons.
	/// </summary>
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
			backgroundBoxes[1].renderer.enabled = true;
			backgroundBoxes[1].transform.GetChild(0).renderer.enabled = true;
		};
		
		Transition quitButtonTrans = Transition.T(iTween.ScaleFrom, quitButton.gameObject, iTween.Hash("scale", Vector3.zero, "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		Transition startButtonTrans = Transition.T(iTween.ScaleFrom, startButton.gameObject, iTween.Hash("scale", Vector3.zero, "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
		Transition buttonsT = Transition.P(quitButtonTrans, startButtonTrans);
		buttonsT.TransitionBegan += () =>
		{
			DisplayButtons(true);
		};

		// Mission items - as we need to wait between each missions transition the best way to animate these is to create a waiting transition
		// and listen for it to complete, then play the next transition
		System.Collections.Generic.List<Transition> missionTransitions = new System.Collections.Generic.List<Transition>();
		// Exactly three mission items are assumed; fewer than three in MissionItems throws here.
		for(int i=0; i<3; i++)
		{
			// Each wait of 0.1 seconds spaces the mission pops, so the three appear about 0.1
			// seconds apart.
			Transition trans = Transition.W(.1f);
			trans.Data = missionsContainer.MissionItems[i];
			// The item travels in Data rather than being captured, so each handler gets its own
			// item instead of the shared loop variable.
			trans.TransitionBeganWithData += (object o) =>
			{
				MissionItemView mi = (MissionItemView)o;
				mi.SetVisibility(true);
				iTween.ScaleFrom(mi.gameObject, iTween.Hash("scale", new Vector3(1.2f, 1.2f, 1.2f), "time", animationTime, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
			};
			missionTransitions.Add(trans);
		}
		// Each mission's wait starts the next one, and the last starts the buttons, giving a
		// strict chain.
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
		// Only the first mission starts in parallel with title and score; the others follow
		// through the chain above.
		Transition UITransition = Transition.P(titleTrans, scoreTrans, missionTransitions[0]);
		
		bgTrans.TransitionBegan += () => 
		{
			for(int i=0; i<3; i++)
			{
				// Boxes are switched on when their scale-in begins, because HideUI left boxes 0
				// and 2 inactive.
				backgroundBoxes[i].SetActive(true);
			}
		};

		bgTrans.TransitionComplete += () => 
		{
			// UI pieces start only after all three background boxes finish scaling.
			UITransition.BeginTransition();
		};
		bgTrans.BeginTransition();
	}
}
