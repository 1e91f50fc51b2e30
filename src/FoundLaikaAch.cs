/// <summary>
/// Counts its event only while the LevelManager reports the last level.
/// </summary>
public class FoundLaikaAch : Achievement
{
    protected override void HandleAchievementEvent( string eventId, params object[] args )
    {
        if ( MonoSingleton<LevelManager>.Instance.IsLastLevel )
            base.HandleAchievementEvent( eventId, args );
    }
}
