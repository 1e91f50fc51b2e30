using UnityEngine;

/// <summary>
/// Destroy planets within time x.
/// </summary>
public class DestroyPlanetsWithinTime : Mission
{
    /// <summary>
    /// The count down time needed to complete mission.
    /// </summary>
    [SerializeField]
    private float countDownTime;

    /// <summary>
    /// The number of planets required to destroy to complete mission.
    /// </summary>
    [SerializeField]
    private int planetsRequired;
    
    /// <summary>
    /// Timer used for count down.
    /// </summary>
    private Timer countDownTimer;
    
    /// <summary>
    /// The planets destroyed.
    /// </summary>
    private int nrOfPlanets;
    
    /// <summary>
    /// Handles the mission event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    protected override void HandleMissionEvent(string eventId, object[] args)
    {
        nrOfPlanets++;
        // The first planet starts a window of countDownTime; later planets only add to the count
        // within that window.
        if (countDownTimer == null)
        {
            countDownTimer = new Timer();
            countDownTimer.StartCountdown(true, countDownTime);
            countDownTimer.OnTimerStopped += PlanetsTimeMission;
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
    /// Planets the time mission that handles the completion after time span.
    /// </summary>
    private void PlanetsTimeMission()
    {
        countDownTimer = null;
        // When the window closes, one is added only if enough planets fell in it; the count then
        // goes back to zero for the next window.
        if (nrOfPlanets >= planetsRequired)
        {
            ValueCollected++;
            CheckMissionCompletion();
        }
        nrOfPlanets = 0;
    }
    
    /// <summary>
    /// Gets the mission description.
    /// </summary>
    /// <value>The mission description.</value>
    public override string MissionDescription
    {
        get
        {
            return LocalisationManager.Instance.GetLocalisedText(MissionId, planetsRequired, "\n");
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
