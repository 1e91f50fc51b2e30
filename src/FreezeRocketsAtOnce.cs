using UnityEngine;

/// <summary>
/// Freeze rockets at once.
/// </summary>
public class FreezeRocketsAtOnce : Mission
{
    /// <summary>
    /// The number required to freeze at once.
    /// </summary>
    [SerializeField]
    private int numberRequired;

    /// <summary>
    /// Temporary number.
    /// </summary>
    private int nrOfFrozenRockets;
    
    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        EventManager.Instance.AddHandler("FrozenEffectOver", HandleFrozenEffectOver);
    }
    
    /// <summary>
    /// Handles freeze event(when all rockets have been unfrozen).
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    private void HandleFrozenEffectOver(string eventId, object[] args)
    {
        // Freezes are counted per wave; when the freeze effect ends, the wave is scored and the
        // count cleared.
        IceWaveDone();
    }
    
    /// <summary>
    /// Handles the mission event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    protected override void HandleMissionEvent(string eventId, object[] args)
    {
        nrOfFrozenRockets++;
    }
    
    /// <summary>
    /// Ices the wave done and checks to see if mission is valid.
    /// </summary>
    private void IceWaveDone()
    {
        // Only a wave of at least numberRequired frozen rockets counts, e.g. 4 frozen against 3
        // required adds one.
        if (nrOfFrozenRockets >= numberRequired)
        {
            ValueCollected++;
            CheckMissionCompletion();
        }
        nrOfFrozenRockets = 0;
    }
    
    /// <summary>
    /// Gets the mission description.
    /// </summary>
    /// <value>The mission description.</value>
    public override string MissionDescription
    {
        get
        {
            return LocalisationManager.Instance.GetLocalisedText(MissionId, numberRequired, "\n");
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
