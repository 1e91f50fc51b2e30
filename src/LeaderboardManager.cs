/*
 * Wraps Unity's Social API. Start authenticates the local user only when the network is reachable.
 * ReportHighScore submits the current level's best score under an id built from the bundle id and
 * the level index. Tutorial and credits levels are excluded both from the id, which is then empty,
 * and from reporting.
 */
using UnityEngine;
using Rand = UnityEngine.Random;
using GameCenter = UnityEngine.SocialPlatforms.GameCenter.GameCenterPlatform;
using UnityEngine.SocialPlatforms;

public class LeaderboardManager : MonoSingleton<LeaderboardManager>
{
	//--------Const----------
	
	
	//------Attributes-------
	
	//------Properties-------
	public string HighScoreLeaderboardId
	{
		get 
		{ 
			if(!LevelManager.Instance.IsTutorial && !LevelManager.Instance.IsCreditsLevel)
			{
				// For level index 3 this is the bundle id followed by "level3.highscore".
				return Settings.bundleId + "level" + LevelManager.Instance.CurrentLevelIndex + ".highscore"; 
			}
			return string.Empty;
		}
	}
	
	//------Initialisation--------
	void Awake()
	{
		Instance = this;	
	}
	
	void Start () 
	{
		AuthenticateUser();	
	}
	
	//-------Engine Inters---------
	public void AuthenticateUser()
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
		{
			Social.localUser.Authenticate(ProcessAuthentication);
		}
	}
	
	//---------Internals---------
	private void ProcessAuthentication(bool success)
	{
		if (success)
		{
		}
		else
		{
			Debug.Log ("Authentication failed");
		}
	}
	
	public void ReportHighScore()
	{
		if(!LevelManager.Instance.IsTutorial && !LevelManager.Instance.IsCreditsLevel)
		{
			Social.ReportScore(LevelManager.Instance.CurrentLevel.BestScore.Data, HighScoreLeaderboardId, ProcessReportScore);
		}
	}
	
	private void ProcessReportScore(bool success)
	{
		if(success)
		{
			print("Score reported successfully");	
		}
		else
		{
			print("Score was not reported successfully");
		}
	}
	
	public string GetLocalUserName()
	{
		if(IsUserAuthenticated())
		{
			// Falls back to the device name whenever authentication has not completed or has
			// failed.
			return Social.localUser.userName;
		}
		else
		{
			return SystemInfo.deviceName;	
		}
	}
	
	public bool IsUserAuthenticated()
	{
		return Social.localUser.authenticated;	
	}
}
