using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// Countdown mission. For timed missions, counts up seconds gameplay until mission completed.
/// Example mission: 60ft in 60 seconds.
/// 
/// </summary>
public class CountdownMission : Mission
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
        // Subscribed once in Start and never removed, unlike the handlers that IsActive adds and
        // removes.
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
        // A timer starts only when the game starts while active and none is running, so restarting
        // does not restart a timer already in progress.
        if (IsActive && countDownTimer == null)
        {
            countDownTimer = new Timer();
            countDownTimer.StartCountdown(true, countDownTime);
            countDownTimer.OnTimerStopped+=CountdownDone;
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // The timer advances only in Update while the mission is active, so it stops counting
        // after completion or reset.
        if (countDownTimer != null && IsActive)
        {
            countDownTimer.Update();
        }
    }
    
    /// <summary>
    /// Called when timer times out and resets the class, signifies one mission completing.
    /// </summary>
    private void CountdownDone()
    {
        countDownTimer = null;
        // Each full countdown adds one; with a requirement of 1, surviving countDownTime seconds
        // completes the mission.
        ValueCollected++;
        CheckMissionCompletion();
    }

    /// <summary>
    /// Times the ellapsed in game.
    /// </summary>
    /// <returns>The ellapsed.</returns>
    private int TimeElapsed()
    {
        // Shows whole seconds of session time, e.g. 59.9 shows as 59.
        return Mathf.FloorToInt(GameController.Instance.SessionTime);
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
        // Drops the running timer so the next GameStarted starts a fresh countdown.
        countDownTimer = null;
    }

}
