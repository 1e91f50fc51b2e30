using UnityEngine;

/// <summary>
/// Score view.
/// This view listens for changes to the score attached to the level manager.
/// Create a spritesheet so we don't have to update the mesh, more efficient then changing mesh every time score changes.
/// This is thoeretically more efficient because we update the mesh before the view is shown - removing the need to update it when the score changes.
/// Also is more efficient than pulsing UI, as it doesn't require an update loop.
/// </summary>
public class ScoreView : MonoBehaviour 
{
	
	[SerializeField] private ScoreType scoreType;
	[SerializeField] private SpriteText scoreText;
	[SerializeField] private TextAsset museoFont;
	[SerializeField] private TextAsset museoScoreFont;
	[SerializeField] private Material museoMat;
	[SerializeField] private Material museoScoreMat;
	
	#region Unity Methods
	private void Start()
	{
		if(scoreType == ScoreType.CurrentScore)
		{
			// Only one score is followed per view; which one is fixed by scoreType in Start, and
			// the handler stays attached afterwards.
			MonoSingleton<LevelManager>.Instance.CurrentLevel.CurrentScore.DataChanged += HandleScoreChanged;
		}
		else
		{
			MonoSingleton<LevelManager>.Instance.CurrentLevel.BestScore.DataChanged += HandleBestScoreChanged;
		}
	}
	#endregion
	
	#region Handlers
	private void HandleScoreChanged(int score)
	{
		// Format and display
		if(scoreText)
		{
			FormatScore(score);
			
			// Wobble scale
			scoreText.transform.localScale = new Vector3(1f, 1f, 1f);
			Transition trans = Transition.T(iTween.PunchScale, scoreText.gameObject, 
				iTween.Hash("amount", new Vector3(0.2f, 0.2f, 0.2f), "time", 0.5f));
			trans.BeginTransition();
		}
	}
	
	private void HandleBestScoreChanged(int score)
	{
		// Format and display
		FormatScore(score);
	}
	#endregion
	
	public void FormatScore(int score)
	{
		if(scoreText)
		{
			// Zero shows a dash placeholder except in the scene named "Main", where it shows as
			// 0000000.
			if(score > 0 || Application.loadedLevelName == "Main")
			{
				scoreText.SetFont(museoScoreFont, museoScoreMat);
				// Padded to seven digits, for example 1234 becomes 0001234; wider scores are shown
				// in full.
				scoreText.Text = score.ToString("0000000");
			}
			else
			{
				scoreText.SetFont(museoFont, museoMat);
				scoreText.Text = "- - - - - - -";
			}
		}
	}
	
	public enum ScoreType
	{
		CurrentScore,
		BestScore
	}
}
