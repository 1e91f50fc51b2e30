/*
 * Keeps this button's label in step with the Facebook username held by SocialPlatformsManager. It
 * shows the name in upper case, or a localised not-logged-in text when the name is empty.
 */
using UnityEngine;

public class FacebookButton : ButtonWithFadingText {
    #region Private Methods
    private void Start()
    {
        // When the manager is not initialized, no handler is attached here, so later name changes
        // will not reach the label.
        if (MonoSingleton<SocialPlatformsManager>.IsInitialized)
        {
            MonoSingleton<SocialPlatformsManager>.Instance.FacebookUsername.DataChanged += HandleSocialPlatformsManagerInstanceFacebookUsernameDataChanged;
        }
    }

    private void HandleSocialPlatformsManagerInstanceFacebookUsernameDataChanged(string data)
    {
        if (data.Length > 0 && text != null)
        {
            text.Text = data.ToUpper();
        }
        else if (text != null)
        {
            text.Text = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("SocialNotLoggedIn");
        }
    }

    public override void ShowText(bool showImmediately)
    {
        base.ShowText(showImmediately);
    }

    public override void HideText(bool hideImmediately)
    {
        base.HideText(hideImmediately);
    }
    #endregion Private Methods
}
