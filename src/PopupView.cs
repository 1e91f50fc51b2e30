using UnityEngine;

/// <summary>
/// A popup with a message and Facebook, Twitter and exit buttons. Subclasses add what the social
/// buttons open; the exit button hides the popup through its hide transition.
/// </summary>
public class PopupView : View
{
	[SerializeField]
	private SpriteText messageText;

	[SerializeField]
	private UIButton facebookButton;

	[SerializeField]
	private UIButton twitterButton;

	[SerializeField]
	private UIButton exitButton;

	protected override void Start()
	{
		base.Start();
		facebookButton.SetValueChangedDelegate(HandleFacebookButtonPressed);
		twitterButton.SetValueChangedDelegate(HandleTwitterButtonPressed);
		exitButton.SetValueChangedDelegate(HandleExitButtonPressed);
	}

	public void SetMessageText(string text)
	{
		messageText.Text = text;
	}

	protected virtual void HandleFacebookButtonPressed(IUIObject obj)
	{
		PlayButtonSound();
	}

	protected virtual void HandleTwitterButtonPressed(IUIObject obj)
	{
		PlayButtonSound();
	}

	protected virtual void HandleExitButtonPressed(IUIObject obj)
	{
		PlayButtonSound();
		GetHideTransition().BeginTransition();
	}

	private void PlayButtonSound()
	{
		if (MonoSingleton<SoundManager>.IsInitialized)
		{
			MonoSingleton<SoundManager>.Instance.PlayButtonSelected();
		}
	}
}
