using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// Countdown mission with event.
/// </summary>
public class CountdownMissionWithEvent : Mission
{
    /// <summary>
    /// The count down time needed to complete mission.
    /// </summary>
    [SerializeField]
    private float countDownTime;
    
    /// <summary>
    /// Timer used to calculate countdown. (Instance of time class.)
    /// </summary>
    private Timer countDownTimer;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // Subscribed for the object's lifetime, whether active or not.
        EventManager.Instance.AddHandler("LevelComplete", HandleLevelComplete);
        EventManager.Instance.AddHandler("GameStarted", HandleStartGameEvent);
    }
    
    /// <summary>
    /// Handles the level complete.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    private void HandleLevelComplete(string eventId, object[] args)
    {
        countDownTimer = null;
    }
    
    /// <summary>
    /// Handles the start game event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    private void HandleStartGameEvent(string eventId, object[] args)
    {
        if (IsActive)
        {
            StartTimer();
        }
    }

    /// <summary>
    /// Starts the timer.
    /// </summary>
    private void StartTimer()
    {
        // Guard so the game start and mission events never run two timers at once.
        if (countDownTimer == null)
        {
            countDownTimer = new Timer();
            countDownTimer.StartCountdown(true, countDownTime);
            countDownTimer.OnTimerStopped += CountdownDone;
        }
    }

    /// <summary>
    /// Handles the mission event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    protected override void HandleMissionEvent(string eventId, object[] args)
    {
        // Every mission event restarts the countdown from full, so the mission checks
        // CheckMissionCompletion only after countDownTime passes without the event.
        countDownTimer = null;
        StartTimer();
        FireMissionChanged();
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // Unlike CountdownMission, this timer keeps running even while inactive.
        if (countDownTimer != null)
        {
            countDownTimer.Update();
        }
    }
    
    /// <summary>
    /// Called when [timer finished].
    /// </summary>
    private void CountdownDone()
    {
        countDownTimer = null;
        FireMissionChanged();
        // ValueCollected is never raised here, so with a First type this completes only when the
        // requirement is 0 or less.
        CheckMissionCompletion();
    }

    /// <summary>
    /// Times the ellapsed.
    /// </summary>
    /// <returns>The ellapsed.</returns>
    private int TimeElapsed()
    {
        if(countDownTimer!=null)
            return Mathf.FloorToInt(countDownTimer.GetTimeFloat());
        // Without a running timer, the full countdown time is shown.
        return Mathf.FloorToInt(countDownTime);
    }
    
    /// <summary>
    /// Gets the mission description.
    /// </summary>
    /// <value>The mission description.</value>
    public override string MissionDescription
    {
        get
        {
            return LocalisationManager.Instance.GetLocalisedText(MissionId, TimeElapsed(), countDownTime, "\n");
        }
    }
    
    /// <summary>
    /// Gets the mission description without value. (Weird solution, but works.)
    /// </summary>
    /// <value>The mission description without value.</value>
    public override string MissionDescriptionWithoutValue
    {
        get
        {
            return Regex.Replace(LocalisationManager.Instance.GetLocalisedText(MissionId, ValueCollected, countDownTime, "\n"), ValueCollected + "/", string.Empty);
        }
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        countDownTimer = null;
    }
}
