using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Mission.
/// </summary>
public class Mission : MonoBehaviour, ISaveable
{
    /// <summary>
    /// The type of the mission.
    /// </summary>
    [SerializeField]
    private MissionType missionType;

    /// <summary>
    /// The mission identifier.
    /// </summary>
    [SerializeField]
    private string missionId;

    /// <summary>
    /// The event identifier.
    /// </summary>
    [SerializeField]
    private string eventId;

    /// <summary>
    /// The value required to complete mission.
    /// </summary>
    [SerializeField]
    private int valueRequired;

    /// <summary>
    /// The value collected.
    /// </summary>
    protected int valueCollected;

    /// <summary>
    /// if set to <c>true</c> is active.
    /// </summary>
    private bool isActive;

    /// <summary>
    /// The is completed.
    /// </summary>
    private bool isCompleted;

    /// <summary>
    /// The has completed. (This bool is just used in game. IsCompleted is used for saving/loading.)
    /// </summary>
    private bool hasCompleted;

    /// <summary>
    /// The is timed mission.
    /// </summary>
    [SerializeField]
    private bool isTimedMission;

    /// <summary>
    /// Gets the type of the mission.
    /// </summary>
    /// <value>The type of the mission.</value>
    public MissionType MissionType
    {
        // MoreThan completes once the value reaches the requirement; LessThan counts as complete
        // while the value is below it.
        get { return missionType; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is active.
    /// </summary>
    /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
    public bool IsActive
    {
        get
        {
            return isActive;
        }
        set
        {
            // Handlers are added or removed on every set, so setting true twice in a row may
            // subscribe the handlers twice depending on EventManager.
            isActive = value;
            if (!value)
            {
                // Deactivation removes both the mission event and the game over handler, so an
                // inactive mission ignores both.
                EventManager.Instance.RemoveHandler(eventId, HandleMissionEvent);
                EventManager.Instance.RemoveHandler("GameOver", HandleGameOver);
            }
            else
            {
                EventManager.Instance.AddHandler(eventId, HandleMissionEvent);
                EventManager.Instance.AddHandler("GameOver", HandleGameOver);
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="Mission"/> is timed.
    /// </summary>
    /// <value><c>true</c> if is timed mission; otherwise, <c>false</c>.</value>
    public bool IsTimedMission
    {
        get { return isTimedMission; }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="Mission"/> has completed.
    /// </summary>
    /// <value><c>true</c> if has completed; otherwise, <c>false</c>.</value>
    public bool HasCompleted
    {
        get { return hasCompleted; }
        set { hasCompleted = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Mission"/> is completed.
    /// </summary>
    /// <value><c>true</c> if is completed; otherwise, <c>false</c>.</value>
    public bool IsCompleted
    {
        get { return isCompleted; }
        set { isCompleted = value; }
    }

    /// <summary>
    /// Gets the mission identifier.
    /// </summary>
    /// <value>The mission identifier.</value>
    protected string MissionId
    {
        get { return missionId; }
    }

    /// <summary>
    /// Gets the mission description.
    /// </summary>
    /// <value>The mission description.</value>
    public virtual string MissionDescription
    {
        get
        {
            // The localised text is filled with collected, required and a newline, e.g. "3/10".
            return LocalisationManager.Instance.GetLocalisedText(missionId, ValueCollected, valueRequired, "\n");
        }
    }

    /// <summary>
    /// Gets the mission description without value. (Weird solution, but works.)
    /// </summary>
    /// <value>The mission description without value.</value>
    public virtual string MissionDescriptionWithoutValue
    {
        get
        {
            // Strips the leading "collected/" from the text, e.g. "3/10 rockets" becomes "10
            // rockets"; it is a regex pattern, so the match depends on the text around it.
            return Regex.Replace(LocalisationManager.Instance.GetLocalisedText(missionId, ValueCollected, valueRequired, "\n"), ValueCollected + "/", string.Empty);
        }
    }

    /// <summary>
    /// Gets or sets the value collected.
    /// </summary>
    /// <value>The value collected.</value>
    public int ValueCollected
    {
        get
        {
            return valueCollected;
        }
        set
        {
            // Collected is kept within 0 and ValueRequired, so extra events past the target do not
            // raise it and a required value of 0 pins it to 0.
            valueCollected = Mathf.Clamp(value, 0, ValueRequired);
        }
    }

    /// <summary>
    /// Gets the value required.
    /// </summary>
    /// <value>The value required.</value>
    public int ValueRequired
    {
        get { return valueRequired; }
    }

    /// <summary>
    /// Signifies when mission has progressed.
    /// </summary>
    public delegate void MissionChangedHandler();
    
    /// <summary>
    /// Occurs with a mission has progressed.
    /// </summary>
    public event MissionChangedHandler MissionChanged;

    /// <summary>
    /// Handles the mission event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    protected virtual void HandleMissionEvent(string eventId, object[] args)
    {
        ValueCollected++;
        CheckMissionCompletion();
    }

    /// <summary>
    /// Handles the game over.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="args">Arguments.</param>
    private void HandleGameOver(string eventId, object[] args)
    {
        Reset();
    }

    /// <summary>
    /// Checks the mission completion depending on type. Each mission must implement its own logic.
    /// </summary>
    protected void CheckMissionCompletion()
    {
        // && binds tighter than ||, so this reads (MoreThan and reached) or (LessThan and under).
        if (missionType == MissionType.MoreThan && ValueCollected >= valueRequired || missionType == MissionType.LessThan && ValueCollected < valueRequired)
        {
            // hasCompleted marks a completion made in this session; a mission already completed in
            // saved data still enqueues the event but does not set it again.
            if (!isCompleted)
            {
                hasCompleted = true;
            }
            EventManager.Instance.Enqueue("MissionComplete", this);
            // Deactivates after completing so later events no longer count toward it.
            IsActive = false;
        }
        // Listeners are notified on every check, completed or not, so the UI can show progress.
        FireMissionChanged();
    }

    /// <summary>
    /// Fires the mission changed event.
    /// </summary>
    protected void FireMissionChanged()
    {
        if (MissionChanged != null)
        {
            MissionChanged();
        }
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public virtual void Reset()
    {
        // Reset clears only session state; the saved isCompleted is left alone.
        hasCompleted = false;
        ValueCollected = 0;
        // Going through IsActive unsubscribes the handlers too.
        IsActive = false;
    }

    /// <summary>
    /// Save this instance.
    /// </summary>
    public void Save()
    {
        // Only ever writes true; a completed mission stays completed on disk until ResetData.
        if (hasCompleted)
        {
            isCompleted = true;
            PersistanceManager.Instance.SetBool(MissionId + "IsCompleted", isCompleted);
        }
    }

    /// <summary>
    /// Load this instance.
    /// </summary>
    public void Load()
    {
        if (PlayerPrefs.HasKey(MissionId + "IsCompleted"))
        {
            // IsCompleted is only loaded when the key exists; otherwise the serialized default is
            // kept.
            IsCompleted = PersistanceManager.Instance.GetBool(MissionId + "IsCompleted");
        }
    }

    public void ResetData()
    {
        Reset();
        isCompleted = false;
        // Writes false straight away instead of waiting for Save, which only ever writes true.
        PersistanceManager.Instance.SetBool(MissionId + "IsCompleted", isCompleted);
    }
}
