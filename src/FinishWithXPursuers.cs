using UnityEngine;

/// <summary>
/// Finish level with X Pursuers on screen.
/// </summary>
public class FinishWithXPursuers : Mission
{
    /// <summary>
    /// Handles the mission event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    protected override void HandleMissionEvent(string eventId, object[] args)
    {
        // Takes the pursuers on screen that CompleteLevel counted before clearing them, clamped to
        // the requirement, then checks completion.
        ValueCollected = System.Convert.ToInt32(args[1]);
        CheckMissionCompletion();
    }
}
