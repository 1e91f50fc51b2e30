/*
 * Keeps a serialized list of achievements, reports each one's completion through Unity's Social
 * API, and passes save, load and reset calls on to every achievement in the list. Awake sets the
 * singleton instance and Start registers the manager with the persistence manager. Reporting is
 * asynchronous: Social.ReportProgress answers through a callback that only prints the outcome.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : MonoSingleton<AchievementManager>, ISaveable {
    [SerializeField] private List<Achievement> achievements;

    public List<Achievement> Achievements
    {
        get { return achievements; }
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        PersistanceManager.Instance.RegisterPersistence(this);
    }

    /// <summary>
    /// Sends one progress report per achievement in list order, and each report gets its own
    /// callback.
    /// </summary>
    public void ReportAchievements()
    {
        foreach(var achievement in achievements)
        {
            PostAchievement(achievement.AchievementId, achievement.CompletionPercentage);
        }
    }

    public void PostAchievement(string achievementId, float completionPercentage)
    {
        // completionPercentage is passed on unchanged; Social.ReportProgress reads it as a
        // percent, where 100 marks the achievement as unlocked.
        Social.ReportProgress(achievementId, completionPercentage, ProcessReportAchievement);
    }

    private void ProcessReportAchievement(bool success)
    {
        if (success)
        {
            print("Achievement successfully reported");
        }
        else
        {
            print("Achievement report failed");
        }
    }

    private void ResetAchievements(bool success)
    {
        if (success)
        {
            print("Achievements successfully reseted");
        }
        else
        {
            print("Achievements reset failed");
        }
    }

    private void DisplayAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }

    #region ISaveable implementation

    /// <summary>
    /// Save, Load and ResetData each hand the call to the achievement objects in list order, and
    /// the manager holds no data of its own.
    /// </summary>
    public void Save()
    {
        foreach (Achievement achievement in achievements)
        {
            achievement.Save();
        }
    }

    public void Load()
    {
        foreach (Achievement achievement in achievements)
        {
            achievement.Load();
        }
    }

    public void ResetData()
    {
        foreach(Achievement achievement in achievements)
        {
            achievement.ResetData();
        }
    }

    #endregion
}
