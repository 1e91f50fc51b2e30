using UnityEngine;

/// <summary>
/// Ghost planets mission.
/// </summary>
public class GhostPlanetsMission : Mission
{
    /// <summary>
    /// The nr of planets ghosted.
    /// </summary>
    private int nrOfPlanets;

    /// <summary>
    /// Keeps track of which planets were ghosted (true or not).
    /// </summary>
    private bool[] ghostPlanets = new bool[3];

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // Game over and level complete both clear the ghost tracking, so progress within a run is
        // lost between runs.
        EventManager.Instance.AddHandler("GameOver", HandleGameOver);
        EventManager.Instance.AddHandler("LevelComplete", HandleGameOver);
    }

    /// <summary>
    /// Handles the game over (to cleanup).
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    private void HandleGameOver(string eventId, object[] args)
    {
        for (int i = 0; i < 3; i++)
        {
            ghostPlanets[i] = false;
        }

        nrOfPlanets = 0;
    }

    /// <summary>
    /// Handles the mission event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    protected override void HandleMissionEvent(string eventId, object[] args)
    {
        int index = System.Convert.ToInt32(args[0]);

        // Ghosting the same planet twice counts once; args[0] must be 0 to 2 or the array index
        // throws.
        bool isNewPlanet = !ghostPlanets[index];
        if (isNewPlanet)
        {
            nrOfPlanets++;
        }

        ghostPlanets[index] = true;

        // The third planet ghosted adds one, once per run until the tracking is cleared.
        if (isNewPlanet && nrOfPlanets == 3)
        {
            ValueCollected++;
            CheckMissionCompletion();
        }
    }

    /// <summary>
    /// Gets the mission description.
    /// </summary>
    /// <value>The mission description.</value>
    public override string MissionDescription
    {
        get
        {
            return LocalisationManager.Instance.GetLocalisedText(MissionId, ValueCollected, "\n");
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
