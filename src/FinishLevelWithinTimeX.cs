using UnityEngine;

/// <summary>
/// Finish level within time x.
/// </summary>
public class FinishLevelWithinTimeX : Mission
{
    /// <summary>
    /// Handles the mission event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    protected override void HandleMissionEvent(string eventId, object[] args)
    {
        // Stores the given value clamped to the requirement, then checks completion.
        ValueCollected = System.Convert.ToInt32(args[0]);
        CheckMissionCompletion();
    }

}
