using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;


/// <summary>
/// Graph helpers for the Prime31 Facebook object. Each reports back through an (error, result)
/// handler.
/// </summary>
public static class FacebookExtensions
{
	/// <summary>
	/// makes a request for a specific page and requests the page the access_token field
	/// </summary>
	public static void getPageById(this Facebook fb, string pageId, Action<string,object> onComplete )
	{
		// The fields filter makes the response hold only the page's access_token.
		string path = "/" + pageId + "?fields=access_token";
		fb.graphRequest( path, onComplete );
	}
	
	
	/// <summary>
	/// makes a request for a Facebook object information
	/// </summary>
	public static void getImage(this Facebook fb, string imageId, Action<string,object> onComplete )
	{
		var path = "/" + imageId;
		fb.get( path, onComplete );
	}

	/// <summary>
	/// gets data about the logged in user
	/// </summary>
	/// <param name="completionHandler">Completion handler.</param>
	public static void getLoggedInUserData( this Facebook fb, Action<string,object> onComplete )
	{
		fb.get( "/me", onComplete );
	}
	

	/// <summary>
	/// gets a thumbnail of the logged in user
	/// </summary>
	/// <param name="completionHandler">Completion handler.</param>
	public static void getLoggedInUserThumbnail( this Facebook fb, Action<string,object> onComplete )
	{
		fb.get( "/me/picture", onComplete );
	}

	/// <summary>
	/// Pass the url of a TCO that describes the achievement the user will receive when they complete it and the display order
	/// (all achievements can be seen on http://www.facebook.com/USERID/achievements) tied to your game.
	/// http://developers.facebook.com/docs/games/achievements
	/// </summary>
	public static void registerAppAchievement(this Facebook fb, string appId, string url, int displayOrder, Action<string,object> onComplete )
	{
		var parameters = new Dictionary<string,object>()
		{
			{ "achievement", url },
			{ "display_order", displayOrder },
			{ "access_token", fb.accessToken }
		};
		// Posted under the app id, so it needs an app access token rather than a user token.
		fb.post( appId + "/achievements", parameters, onComplete );
	}


	/// <summary>
	/// The user completed an achievement
	/// </summary>
	public static void completeAchievement(this Facebook fb, string userid, string url, Action<string,object> onComplete )
	{
		var parameters = new Dictionary<string,object>()
		{
			{ "achievement", url },
			{ "access_token", fb.accessToken }
		};
		fb.post(userid + "/achievements", parameters, onComplete);
	}


	/// <summary>
	/// deletes an achievement for the user
	/// </summary>
	public static void deleteAchievement(this Facebook fb, string userid, string url, Action<string,object> onComplete )
	{
		var parameters = new Dictionary<string,object>()
		{
			{ "achievement", url },
			{ "method", "delete" }
		};
		// Deletion is sent as a POST with method=delete. No access_token is added here.
		fb.post(userid + "/achievements", parameters, onComplete);
	}
	
	
	/// <summary>
	/// sends a FQL query
	/// </summary>
	public static void sendFqlQuery( this Facebook fb, string query, Action<string,object> completionHandler )
	{
		// Without a token, the handler still runs once, with "error" and a false result, and
		// nothing is sent.
		if( fb.accessToken == null )
		{
			Debug.Log( "you must first retrieve the app access token before sending an fql query" );
			completionHandler( "error", false );
			return;
		}
		
		var parameters = new Dictionary<string,object>()
		{
			{ "query", query },
			{ "access_token", fb.accessToken }
		};
		fb.post("fql.query", parameters, completionHandler);
	}
	
	
	/// <summary>
	/// Posts the score via open graph. The scores are tracked by time but sorted by 
	/// score in descending order. This is a record of all the user's highscores
	/// </summary>
	public static void postScoreViaOG(this Facebook fb, string userId, int score, Action<string,object> completionHandler )
	{
		if( fb.accessToken == null )
		{
			Debug.Log( "you must first retrieve the app access token before posting a score" );
			completionHandler( "error", false );
			return;
		}
		// Action path is the user id plus the namespaced action. The score travels in the object
		// URL, e.g. score 1200 gives "...highscore.php?ns=1200".
		var path = userId + "/astroshark:get";
		var parameters = new Dictionary<string,object>()
		{
			{ "newscore", "http://games.example/app/astro-shark/highscore.php?ns=" + score },
			{ "access_token", fb.accessToken }
		};
		fb.post(path, parameters, completionHandler );
	}
	
	public static void postScoreViaOG(this Facebook fb, string userId, string level, int score, Action<string,object> completionHandler )
	{
		if( fb.accessToken == null )
		{
			Debug.Log( "you must first retrieve the app access token before posting a score" );
			completionHandler( "error", false );
			return;
		}
		
		
		// The path comes from the manager's logged-in id; the userId argument isn't used here.
		var path = MonoSingleton<SocialPlatformsManager>.Instance.LoggedInFacebookUserId + "/astroshark:get";
		var parameters = new Dictionary<string,object>()
		{
			{ "newscore", "http://games.example/app/astro-shark/highscore.php?ns=" + score + "&ln=" + level },
			{ "access_token", fb.accessToken }
		};
		Debug.Log("site "+parameters["newscore"]);
		fb.post(path, parameters, completionHandler );
	}
	
	

	
	///<summary>
	/// THIS ONLY WORKS IF YOU HAVE AN OG OBJECT CALLED "astroshark"!!!
	/// </summary>
	public static void playGame(this Facebook fb, string userId, Action<string,object> completionHandler )
	{
		if( fb.accessToken == null )
		{
			Debug.Log( "you must first retrieve the app access token before sending a play notification" );
			completionHandler( "error", false );
			return;
		}
		
		// Same play action as playLevel; only the attached object (game vs level) differs.
		var path = userId + "/astroshark:play";
		var parameters = new Dictionary<string,object>()
		{
			{ "game", "http://games.example/app/astro-shark/game.html" },
			{ "access_token", fb.accessToken}
		};
		ResultLogger.logObject(completionHandler);
		fb.post(path, parameters, completionHandler );
	}
	
	///<summary>
	/// THIS ONLY WORKS IF YOU HAVE AN OG OBJECT CALLED "astroshark"!!!
	/// </summary>
	public static void playLevel(this Facebook fb, string userId, string level, Action<string,object> completionHandler )
	{
		if( fb.accessToken == null )
		{
			Debug.Log( "you must first retrieve the app access token before sending a level notification" );
			completionHandler( "error", false );
			return;
		}
		
		var path = userId + "/astroshark:play";
		var parameters = new Dictionary<string,object>()
		{
			{ "level", "http://games.example/app/astro-shark/level.php?ln=" + level },
			{ "access_token", fb.accessToken}
		};
		Debug.Log("Path: "+path + " Param: "+parameters["level"]);
		fb.post(path, parameters, completionHandler );
	}
	
}
