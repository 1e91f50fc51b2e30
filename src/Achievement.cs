/*
 * Tracks one achievement by counting a configured event raised through the EventManager and
 * deciding completion with a count rule. MoreThan achievements are judged on each event, while
 * LessThan and Exactly ones are judged when "LevelComplete" fires. Setting IsCompleted to true is
 * the one point that reports the completion to the social platform, achievement manager and
 * analytics, and then saves it. Save and Load store the completed flag every time and the count
 * only for cross-session achievements. Subclasses filter events by overriding
 * HandleAchievementEvent before handing them to the base count.
 */
using System;
using UnityEngine;

public class Achievement : MonoBehaviour, ISaveable
{
    
    /// <summary>
    /// Comparison rule between numCollected and numRequired that decides completion.
    /// </summary>
    public enum NumReqType
    {
        MoreThan,
        LessThan,
        Exactly
    }

    [SerializeField]
    string achievementId;
    [SerializeField]
    string eventId;
    [SerializeField]
    string fbAchievementId;
    [SerializeField]
    bool isCrossSesssion;
    /// <summary>
    /// Target count, which subclasses may overwrite at run time; TutorialInXSecsAch compares a time
    /// against it instead of a count.
    /// </summary>
    [SerializeField]
    protected int numRequired;
    [SerializeField]
    NumReqType numReqType;
    /// <summary>
    /// Events counted so far, stored between sessions only when isCrossSesssion is set.
    /// </summary>
    protected int numCollected;
    bool isCompleted;

    /*
     * Ids / Properties
     */

    public string AchievementId
    {
        get
        {
            // Prefixes the configured id with a fixed reverse-domain string, while the save keys
            // use the raw achievementId without it.
            return
                "com.zalreza.AstroSharkHD." + achievementId;
        }
    }

    public string FBAchievementID
    {
        get
        {
            return fbAchievementId;
        }
    }

    protected int NumRequired
    {
        get
        {
            return numRequired;
        }
    }

    public float CompletionPercentage
    {
        get
        {
            if ( isCompleted )
                return 100f;
            // An Exactly achievement reports 0 until it completes, since partial progress says
            // nothing for an exact count. Otherwise 3 of 4 gives 75, and 6 of 4 is clamped to 100.
            if ( numReqType == NumReqType.Exactly )
                return 0f;
            return Mathf.Clamp( ( numCollected / (float)numRequired ) * 100, 0f, 100f );
        }
    }

    public bool IsCompleted
    {
        get
        {
            return isCompleted;
        }
        // Only a true value has side effects; false just clears the field, so
        // CheckAchievementCompletion can assign false again and again without reporting anything.
        protected set
        {
            isCompleted = value;
            if ( value )
            {
                // The Facebook achievement is addressed by a localised base URL followed by the
                // Facebook id, and is posted only while logged in.
                if ( MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook )
                    MonoSingleton<SocialPlatformsManager>.Instance.CompleteFacebookAchievement( MonoSingleton<LocalisationManager>.Instance.GetLocalisedText( "fb_connect_achievement_url" ) + FBAchievementID );

                MonoSingleton<AchievementManager>.Instance.PostAchievement( AchievementId, CompletionPercentage );
                // The analytics name drops the "com.zalreza." part of the prefix.
                MonoSingleton<AnalyticsManager>.Instance.TrackEvent( AchievementId.Replace( "com.zalreza.", string.Empty ) + " is Completed", false );
                // Saving here makes the completion persist at the moment it happens.
                Save();
            }
        }
    }

    /*
     * Methods
     */

    void Start ()
    {
        // Exactly and LessThan are judged only at level completion, since the count could still
        // change during the level.
        if ( numReqType != NumReqType.MoreThan )
            MonoSingleton<EventManager>.Instance.AddHandler( "LevelComplete", HandleExactlyEvent );
        MonoSingleton<EventManager>.Instance.AddHandler( eventId, HandleAchievementEvent );
	}

    /// <summary>
    /// Each event adds one to the count unless the achievement is already completed, then
    /// re-evaluates completion.
    /// </summary>
    protected virtual void HandleAchievementEvent( string eventId, params object[] args )
    {
        if ( !IsCompleted )
        {
            numCollected++;
            CheckAchievementCompletion();
        }
    }

    /// <summary>
    /// For Exactly, 5 collected against 5 required completes the achievement. For LessThan, 2
    /// against 3 completes it and 3 against 3 does not.
    /// </summary>
    protected virtual void HandleExactlyEvent( string eventId, params object[] args )
    {
        // A level index of 0 is skipped, so an exact or less-than count there never completes.
        if ( !IsCompleted && MonoSingleton<LevelManager>.Instance.CurrentLevelIndex != 0 && numReqType != NumReqType.MoreThan )
            IsCompleted = ( numReqType == NumReqType.Exactly ? numCollected == numRequired : numCollected < numRequired );
    }

    protected void CheckAchievementCompletion()
    {
        switch ( numReqType )
        {
            case NumReqType.MoreThan:
                // Completes once the count reaches the target, so MoreThan means at least: 4 of 4
                // completes.
                IsCompleted = ( numCollected >= numRequired );
                return;
            case NumReqType.LessThan:
            case NumReqType.Exactly:
                // LessThan and Exactly are decided in HandleExactlyEvent and never here.
                break;
            default:
                return;
        }
    }

    public void Save () 
    {
        // The key is the raw id plus a suffix, so achievements sharing an id share stored state.
        MonoSingleton<PersistanceManager>.Instance.SetBool( achievementId + "IsCompleted", isCompleted );
        if ( isCrossSesssion )
            PlayerPrefs.SetInt( achievementId + "NumCollected", numCollected );
	}

    public void Load ()
    {
        // Each value is read only when its key exists, so a first run keeps the field defaults.
        if ( PlayerPrefs.HasKey( achievementId + "IsCompleted" ) )
            isCompleted = MonoSingleton<PersistanceManager>.Instance.GetBool( achievementId + "IsCompleted" );
        if ( isCrossSesssion && PlayerPrefs.HasKey( achievementId + "NumCollected" ) )
            numCollected = PlayerPrefs.GetInt( achievementId + "NumCollected" );
    }

    /// <summary>
    /// Clears completion in memory, in storage and on Facebook when logged in. The count is zeroed
    /// only for cross-session achievements, so a per-session count keeps its current value.
    /// </summary>
    public void ResetData()
    {
        isCompleted = false;
        if ( isCrossSesssion )
            numCollected = 0;
        if ( MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook )
            MonoSingleton<SocialPlatformsManager>.Instance.DeleteFacebookAchievement( MonoSingleton<LocalisationManager>.Instance.GetLocalisedText( "fb_connect_achievement_url" ) + FBAchievementID );
        Save();
    }
}
