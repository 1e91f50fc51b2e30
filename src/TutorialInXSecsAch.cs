/// <summary>
/// Completes at once when the tutorial event's time argument is at most NumRequired, bypassing the
/// count.
/// </summary>
public class TutorialInXSecsAch : Achievement
{
    protected override void HandleAchievementEvent( string eventId, params object[] args )
    {
        if ( MonoSingleton<LevelManager>.Instance.IsTutorial && (float)args [ 0 ] <= NumRequired )
            IsCompleted = true;
    }
}
