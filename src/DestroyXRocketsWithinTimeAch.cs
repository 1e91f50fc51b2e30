/*
 * Counts toward the timed burst only those deaths whose cause matches deathId. When useMaxRockets
 * is set, each event raises the target to the current level's rocket count.
 */
using UnityEngine;

public class DestroyXRocketsWithinTimeAch : XEventsWithinTimeAch
{
    [SerializeField]
    Pursuer.CauseOfDeath deathId;
    [SerializeField]
    bool useMaxRockets;

    protected override void HandleAchievementEvent( string eventId, params object[] args )
    {
        if ( useMaxRockets )
            numRequired = MonoSingleton<LevelManager>.Instance.CurrentLevel.NrOfRockets;
        if ( (int)deathId == (int)args [ 0 ] )
            base.HandleAchievementEvent( eventId, args );
    }
}
