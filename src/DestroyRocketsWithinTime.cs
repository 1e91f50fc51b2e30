using UnityEngine;

/// <summary>
/// Destroy rockets within time x.
/// </summary>
public class DestroyRocketsWithinTime : Mission
{
    /// <summary>
    /// The count down time needed in which rockets must be destroyed. (Using game timer since mission is timed based on play time, not "system" time.)
    /// </summary>
    [SerializeField]
    private float countDownTime;

    /// <summary>
    /// The rockets required.
    /// </summary>
    [SerializeField]
    private int rocketsRequired;
    
    /// <summary>
    /// The count down timer used to check for count down time.
    /// </summary>
    private Timer countDownTimer;

    /// <summary>
    /// The nr of rockets destroyed before counter is over.
    /// </summary>
    private int nrOfRockets;

    /// <summary>
    /// The death identifier, used to know what death type is required for this mission.
    /// </summary>
    [SerializeField]
    private Pursuer.CauseOfDeath deathId;
    
    /// <summary>
    /// if set to <c>true</c> [no specific death req]. This is used for the first mission, which does not require a specific cause of death.
    /// </summary>
    [SerializeField]
    private bool noSpecificDeathReq;

    /// <summary>
    /// Handles the mission event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    protected override void HandleMissionEvent(string eventId, object[] args)
    {
        if (noSpecificDeathReq || (Pursuer.CauseOfDeath)args[0] == deathId)
        {
		    nrOfRockets++;
            // The first matching rocket opens the time window, as in DestroyPlanetsWithinTime.
            if (countDownTimer == null)
            {
                countDownTimer = new Timer();
                countDownTimer.StartCountdown(true,countDownTime);
                countDownTimer.OnTimerStopped += RocketsTimeMission;
            }
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        if (countDownTimer != null)
        {
            countDownTimer.Update();
        }
    }

    private void RocketsTimeMission()
    {
        countDownTimer = null;
        if (nrOfRockets >= rocketsRequired)
        {
            ValueCollected++;
            CheckMissionCompletion();
        }
        // Any rocket in the window raises the achievement event, whether or not the mission target
        // was met.
        if (nrOfRockets >= 1)
        {
            // For achviement
            EventManager.Instance.Enqueue("RocketsDestroyedByMineAch");
        }
        nrOfRockets = 0;

    }

    /// <summary>
    /// Gets the mission description.
    /// </summary>
    /// <value>The mission description.</value>
    public override string MissionDescription
    {
        get
        {
            return LocalisationManager.Instance.GetLocalisedText(MissionId, rocketsRequired, "\n");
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
