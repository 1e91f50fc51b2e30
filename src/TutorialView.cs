/*
 * Tutorial screen view with a message banner, a start button and a pause button. Start wires both
 * buttons and shows the first localised message. SetText later swaps messages by moving the banner
 * to its start position, changing the text, resizing its box, then moving the banner down. Button
 * visibility follows the view's display and hide completions, but the start button never comes
 * back once pressed.
 */
using System;
using UnityEngine;

public class TutorialView : View 
{
	[SerializeField]
	private SpriteText message;
	[SerializeField]
	private UIButton startButton;
	
	[SerializeField]
	private UIButton pauseButton;
	
	[SerializeField]
	private Color backgroundColor;
	
	[SerializeField]
	private ScaleSprite titleBoxScale;
	
	[SerializeField]
	private PackedSprite titleBoxSize;
	
	private bool wasPressed;
	
	private Vector3 titlePosition;
	
	/// <summary>
	/// textOffset is the z drop of the message after each change. cachedBoxSize is the title box's
	/// width read in Start and is the base for its X scaling.
	/// </summary>
	private float textOffset = 24;
	private float cachedBoxSize = 1;
	
	protected override void Start() 
	{
		base.Start();
		
		cachedBoxSize = titleBoxSize.width;
	
		startButton.SetValueChangedDelegate(HandleStartButtonPressed);
		pauseButton.SetValueChangedDelegate(HandlePauseButtonPressed);
		titlePosition = message.gameObject.transform.position;
		SetText(MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message0"), false);
	}
	
	public void HandleStartButtonPressed(IUIObject obj)
	{
		
		if( MonoSingleton<SoundManager>.IsInitialized )
		{
			MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		}				
		
		// wasPressed keeps DisplayButtons from reactivating the start button on later displays.
		wasPressed = true;
		// disable button
		obj.controlIsEnabled = false;	
		
		startButton.gameObject.SetActive(false);
		
		MonoSingleton<EventManager>.Instance.Enqueue("InitialiseTutorial");
	}
	
	public void HandlePauseButtonPressed(IUIObject obj)
	{
		if( MonoSingleton<SoundManager>.IsInitialized )
		{
			MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		}	
		
		MonoSingleton<GameController>.Instance.Pause();
	
		MonoSingleton<ViewManager>.Instance.SwitchToPauseView();
	}
	
	protected override void HideTransitionComplete()
	{
		base.HideTransitionComplete();
		
		DisplayButtons(false);
	}
	
	protected override void DisplayTransitionComplete()
	{
		base.DisplayTransitionComplete();
		
		// Fades the solid background alpha to 0 over 0.5 s, then shows the buttons.
		MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(0f, 0.5f);
		DisplayButtons(true);
		
		if (MonoSingleton<ViewManager>.IsInitialized)
		{
			MonoSingleton<ViewManager>.Instance.ChangeBackgroundColour();
		}
	}
	
	public void SetText(string tutorialText, bool orbitIcon)
	{
		// Does nothing unless ViewManager has a TutorialView set.
		if (MonoSingleton<ViewManager>.Instance.TutorialView != null) 
		{
			Transition moveUp = Transition.T(iTween.MoveTo, message.gameObject, iTween.Hash(
				"position", new Vector3(titlePosition.x, titlePosition.y, titlePosition.z),
				"time", 0.5f));
				
			Transition moveDown = Transition.T(iTween.MoveTo, message.gameObject, iTween.Hash(
				"position", new Vector3(titlePosition.x, titlePosition.y, titlePosition.z - textOffset),
				"time", 0.5f));
				
			// The text and box scale change once the message reaches titlePosition. For example, a
			// text 400 wide over a 200-wide box sets XScalingFactor to 400 / 200 + 0.15 = 2.15.
			moveUp.TransitionComplete += delegate {
				moveDown.BeginTransition();
				message.Text = tutorialText.ToUpper();
				titleBoxScale.XScalingFactor = ((message.TotalWidth / cachedBoxSize) + 0.15f);
			};
			moveUp.BeginTransition();
		}
	}
	
	private void DisplayButtons(bool isVisible)
	{		
		pauseButton.gameObject.SetActive(isVisible);
		
		if (!wasPressed)
		{
			startButton.gameObject.SetActive(isVisible);
		}
	}	
	public void HidePauseButton()
	{
		// Flips the renderer on each call, so two calls restore it.
		pauseButton.renderer.enabled = !pauseButton.renderer.enabled;
	}
}
