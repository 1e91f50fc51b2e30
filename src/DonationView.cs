/*
 * Feedback popup: Start sets a fixed message, the Facebook and Twitter buttons open those pages
 * after the base handling runs, and the exit button masks the map background and lets the map
 * scroll again.
 */
using UnityEngine;

public class DonationView : PopupView 
{
    protected override void Start()
    {
        base.Start();
        SetMessageText("SEND US YOUR FEEDBACK \n\n AND FOLLOW US TO HEAR ABOUT\n\n THE RELEASE OF ASTROSHARK!");
    }

    protected override void HandleFacebookButtonPressed(IUIObject obj)
    {
        base.HandleFacebookButtonPressed(obj);
        Application.OpenURL("http://www.facebook.com/unit9apps");
    }

	protected override void HandleTwitterButtonPressed(IUIObject obj)
	{
		base.HandleTwitterButtonPressed(obj);
	    Application.OpenURL("https://twitter.com/unit9apps");
	}
	
	protected override void HandleExitButtonPressed(IUIObject obj)
	{
	    base.HandleExitButtonPressed(obj);
		MapController.Instance.MaskBackground(0.5f, 0.5f);
		MapController.Instance.IsScrollable = true;
	}
}
