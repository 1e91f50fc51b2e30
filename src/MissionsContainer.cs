using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the mission rows of a view. In Start each row is given the current level's mission of the
/// same index (a row past the level's missions gets none), so the rows follow the level that the
/// scene was loaded for.
/// </summary>
public class MissionsContainer : MonoBehaviour
{
	[SerializeField]
	private List<MissionItemView> missionItems = new List<MissionItemView>();

	public List<MissionItemView> MissionItems
	{
		get { return missionItems; }
	}

	private void Start()
	{
		Level level = MonoSingleton<LevelManager>.IsInitialized ? MonoSingleton<LevelManager>.Instance.CurrentLevel : null;
		for (int i = 0; i < missionItems.Count; i++)
		{
			missionItems[i].Mission = level != null && i < level.NumberOfMissions ? level.GetMission(i) : null;
		}
	}

	/// <summary>
	/// Shows the collected count in every row's text ("3/10 ...") or only the requirement.
	/// </summary>
	public void SetDisplayNumCollected(bool display)
	{
		for (int i = 0; i < missionItems.Count; i++)
		{
			missionItems[i].SetDisplayNumCollected(display);
		}
	}
}
