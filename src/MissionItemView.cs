using UnityEngine;

/// <summary>
/// One mission row: the mission's localised description and a star that plays "Active" once the
/// mission is completed and "Inactive" before. It refreshes whenever its mission changes.
/// </summary>
public class MissionItemView : MonoBehaviour
{
	[SerializeField]
	private PackedSprite star;

	[SerializeField]
	private SpriteText missionText;

	[SerializeField]
	private bool displayNumCollected = true;

	private Mission mission;

	public PackedSprite Star
	{
		get { return star; }
	}

	public SpriteText MissionText
	{
		get { return missionText; }
	}

	public Mission Mission
	{
		get { return mission; }
		set
		{
			if (mission != null)
			{
				mission.MissionChanged -= SetMissionInfo;
			}
			mission = value;
			if (mission != null)
			{
				mission.MissionChanged += SetMissionInfo;
			}
			SetMissionInfo();
		}
	}

	private void OnDestroy()
	{
		if (mission != null)
		{
			mission.MissionChanged -= SetMissionInfo;
		}
	}

	public void SetVisibility(bool visible)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = visible;
		}
	}

	public void SetDisplayNumCollected(bool display)
	{
		displayNumCollected = display;
		SetMissionInfo();
	}

	/// <summary>
	/// Writes the description, with or without the collected count, and sets the star.
	/// </summary>
	public void SetMissionInfo()
	{
		if (mission == null)
		{
			missionText.Text = string.Empty;
			return;
		}
		missionText.Text = displayNumCollected ? mission.MissionDescription : mission.MissionDescriptionWithoutValue;
		star.PlayAnim(mission.HasCompleted || mission.IsCompleted ? "Active" : "Inactive");
	}
}
