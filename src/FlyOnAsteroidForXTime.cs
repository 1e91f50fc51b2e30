using UnityEngine;

/// <summary>
/// Fly on asteroid for X time.
/// </summary>
public class FlyOnAsteroidForXTime : Mission
{
    /// <summary>
    /// The count down time required.
    /// </summary>
    [SerializeField]
    private float countDownTime;
        
    /// <summary>
    /// The count down timer used for checking timer.
    /// </summary>
    private Timer countDownTimer;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        EventManager.Instance.AddHandler("AsteroidReleased", HandleAsteroidReleased);
        // A freeze kill or releasing the asteroid drops the timer, so the ride must last the full
        // time without either.
        EventManager.Instance.AddHandler("RocketDestroyed", HandleRocketDestroyed);
    }

    /// <summary>
    /// Handles the rocket destroyed. (Sent by enemy freeze for achievement.)
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    private void HandleRocketDestroyed(string eventId, object[] args)
    {
        if((Pursuer.CauseOfDeath)args[0]==Pursuer.CauseOfDeath.Froze)
        {
            ResetTimer();
        }
    }
    
    /// <summary>
    /// Handles the asteroid released.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    private void HandleAsteroidReleased(string eventId, object[] args)
    {
        ResetTimer();
    }

    /// <summary>
    /// Called when event released.
    /// </summary>
    private void ResetTimer()
    {
        countDownTimer = null;
    }

    /// <summary>
    /// Handles the mission event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    protected override void HandleMissionEvent(string eventId, object[] args)
    {
        // Repeated events while riding do not restart the timer; it runs on from the first event.
        if (countDownTimer == null)
        {
            countDownTimer = new Timer();
            countDownTimer.StartCountdown(true, countDownTime);
            countDownTimer.OnTimerStopped += AsteroidsTimeMission;
        }
    }

    /// <summary>
    /// Update this instance for countdown timer.
    /// </summary>
    private void Update()
    {
        if (countDownTimer != null)
        {
            countDownTimer.Update();
        }
    }
    
    /// <summary>
    /// Asteroids the time mission. (Called at end of countdown.)
    /// </summary>
    private void AsteroidsTimeMission()
    {
        // Each uninterrupted ride of countDownTime adds one.
        countDownTimer = null;
        ValueCollected++;
        CheckMissionCompletion();
    }
    
    /// <summary>
    /// Gets the mission description.
    /// </summary>
    /// <value>The mission description.</value>
    public override string MissionDescription
    {
        get
        {
            return LocalisationManager.Instance.GetLocalisedText(MissionId, countDownTime);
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
            return MissionDescription;
        }
    }
}
