/*
 * Holds a score bubble's sprite and text, and lets callers swap the icon's animation, turning
 * autoResize on before the named animation is played.
 */
using UnityEngine;

public class ScoreFeedback : MonoBehaviour
{
	[SerializeField]
	private PackedSprite scoreSprite;
	public PackedSprite ScoreSprite
	{
		get { return scoreSprite; }
	}

	private string rocketDestroyedAnimName;
	private string hitPlanetAnimName;
	
	[SerializeField]
	private SpriteText scoreBubbleText;
	public SpriteText ScoreBubbleText
	{
		get { return scoreBubbleText; }
	}
	
	[SerializeField]
	private PackedSprite iconSprite;

	public void SetIconSprite(string animName)
	{
		iconSprite.autoResize = true;
		iconSprite.PlayAnim(animName);
	}
}
