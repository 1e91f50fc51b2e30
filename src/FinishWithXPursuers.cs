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
        // Samples pursuers on screen when the event fires and clamps it to the requirement; no
        // completion check runs here.
        ValueCollected = GameController.Instance.CalcNumOfPursuersOnScreen();
    }
}
