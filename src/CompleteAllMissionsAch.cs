/// <summary>
/// Counts its event only while the LevelManager reports every mission completed.
/// </summary>
public class CompleteAllMissionsAch : Achievement
{
    protected override void HandleAchievementEvent( string eventId, params object[] args )
    {
        if ( MonoSingleton<LevelManager>.Instance.AreAllMissionsCompleted )
            base.HandleAchievementEvent( eventId, args );
    }
}
