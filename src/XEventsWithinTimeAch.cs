/*
 * Counts bursts of events. The first event starts a countdown, later events add to a tally, and
 * when the countdown stops the burst counts once toward the achievement if the tally reached
 * NumRequired. The timer is advanced from Update and cleared when it stops, so the next event
 * opens a new window.
 */
using UnityEngine;

public class XEventsWithinTimeAch : Achievement
{
    [SerializeField]
    float countDownTime;
    Timer countDownTimer;
    int numOfEventsOccured;

    protected override void HandleAchievementEvent( string eventId, params object[] args )
    {
        numOfEventsOccured++;
        if ( countDownTimer == null )
        {
            countDownTimer = new Timer();
            countDownTimer.StartCountdown( true, countDownTime );
            countDownTimer.OnTimerStopped += CountdownDone;
        }
    }

    void Update()
    {
        if ( countDownTimer != null )
            countDownTimer.Update();
    }

    protected void CountdownDone()
    {
        countDownTimer = null;
        if ( numOfEventsOccured >= NumRequired )
        {
            // With NumRequired 3, four events in one window add one here, and two events add
            // nothing.
            numCollected++;
            CheckAchievementCompletion();
        }
        numOfEventsOccured = 0;
    }
}
