using UnityEngine;

/// <summary>
/// Destroy rockets.
/// </summary>
public class DestroyRockets : Mission
{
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
        // args[0] must be a Pursuer.CauseOfDeath; if it is not, the cast throws.
        if (noSpecificDeathReq || (Pursuer.CauseOfDeath)args[0] == deathId)
        {
            base.HandleMissionEvent(eventId, args);
        }
    }
}
