/*
 * Keeps one scene-wide Facebook session helper that runs through the Android plug-in and caches
 * the signed-in user's name and id. Awake registers the singleton and blanks the cache, Start
 * initialises the plug-in and subscribes to its static login and reauthorization events, and
 * OnDestroy removes those handlers. Login and user lookup are coroutines that poll every 0.1s on a
 * flag until a plug-in or Graph callback clears it. Publishing calls pass through
 * IssueWritePermissions, which either runs the post at once or queues it in
 * postsAwaitingPermission until reauthorization succeeds or fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SocialPlatformsManager : MonoSingleton<SocialPlatformsManager> {

	//Facebook
	//----------------------------------------------------------
	private string facebookAppId = string.Empty;
	/// <summary>
	/// Holds the display name: empty after Awake and logout, then set from the "name" field of the
	/// /me lookup.
	/// </summary>
	private ModelData<string> fb_username;
	/// <summary>
	/// Set from the "id" field of the /me lookup, and empty until that lookup succeeds.
	/// </summary>
	private string fb_userid;
	/// <summary>
	/// IssueWritePermissions compares granted permissions against the first entry only, but
	/// requests the whole array.
	/// </summary>
	private string[] permissionsToCheck = new string[] { "publish_actions" };
	/// <summary>
	/// GetFacebookUserNameCoroutine polls while this is true, and OnUserLookupComplete clears it on
	/// both success and error.
	/// </summary>
	private bool lookingUpUser;
	/// <summary>
	/// Keeps the login coroutine polling; the login success and failure handlers clear it.
	/// </summary>
	private bool loginPending;
	/// <summary>
	/// Multicast delegate of queued posts; it runs once when reauthorization succeeds and is
	/// discarded when it fails.
	/// </summary>
	private System.Action postsAwaitingPermission;
	/// <summary>
	/// Raised by OnPostComplete only on iPhone, and only when the post returned no error.
	/// </summary>
	public PostCompletedHandler OnFacebookPostCompleted;
	//----------------------------------------------------------

	private event System.Action<System.DateTime?> OnAppAccessTokenRetrieved;

	/// <summary>
	/// Returns the cached id with no login check, unlike LoggedInFacebookUserId.
	/// </summary>
	public string FacebookUserId { get { return fb_userid; } set { fb_userid = value; } }

	public ModelData<string> FacebookUsername { get { return fb_username; } }

	public string CurrentFacebookAppID { get { return facebookAppId; } }
	
	#region Setup/Destroy
	/// <summary>
	/// Blanking the name and id here keeps the getters from returning null before any lookup.
	/// </summary>
	void Awake() {
		MonoSingleton<SocialPlatformsManager>.Instance = this;
		
		fb_username = new ModelData<string>();
		fb_username.Data = string.Empty;

		
		fb_userid = string.Empty;
	}
	
	void Start() {
		InitialiseFacebookConnection();
		InitFacebookEvents();
	}
	
	
	
	/// <summary>
	/// The plug-in events are static, so without unsubscribing they would keep calling into this
	/// destroyed component.
	/// </summary>
	void OnDestroy() {
		CleanFacebookEvents();
	}
	#endregion
	
	
	#region Facebook Methods
	//----------------------------------------------------------
	// FACEBOOK STUFF
	//----------------------------------------------------------
	private void InitialiseFacebookConnection() {
		FacebookAndroid.init();
	}
	
	private void InitFacebookEvents() {
		FacebookManager.preLoginSucceededEvent += OnFacebookLogin;
		FacebookManager.loginFailedEvent += OnFacebookLoginFailed;
		FacebookManager.reauthorizationFailedEvent += OnFacebookReauthorizationFailed;
		FacebookManager.reauthorizationSucceededEvent += OnFacebookReauthorization;
	}
	
	private void CleanFacebookEvents() {
		FacebookManager.preLoginSucceededEvent -= OnFacebookLogin;
		FacebookManager.loginFailedEvent -= OnFacebookLoginFailed;
		FacebookManager.reauthorizationFailedEvent -= OnFacebookReauthorizationFailed;
		FacebookManager.reauthorizationSucceededEvent -= OnFacebookReauthorization;
	}
	
	private void OnFacebookLogin() {
		loginPending = false;
		Debug.Log("Successfully logged in to Facebook, session: " + FacebookAndroid.isSessionValid());
	}
	
	private void OnFacebookLoginFailed(string error) {
		loginPending = false;
		Debug.Log("FACEBOOK>>>Could not log in" + error);
	}
	
	/// <summary>
	/// The queued posts are dropped here and never run, even if a later reauthorization succeeds.
	/// </summary>
	private void OnFacebookReauthorizationFailed(string error) {
		postsAwaitingPermission = null;
		Debug.Log("FACEBOOK>>>Reauthorization failed" + error);
	}
	
	/// <summary>
	/// The delegate is copied and cleared before it is invoked, so a post that queues new work
	/// lands in a fresh delegate instead of being wiped afterwards.
	/// </summary>
	private void OnFacebookReauthorization() {
		Debug.Log("FACEBOOK>>>Reauthorization successful");
		System.Action posts = postsAwaitingPermission;
		postsAwaitingPermission = null;
		if(posts != null) {
			posts();
		}
	}
	
	//------------------------------------------------------------------------
	// FACEBOOK (Unity editor does not support Facebook SDK, so we fake it)
	//------------------------------------------------------------------------
	public bool LoggedInToFacebook {
		get {
			// Off Android, or with no network, this reports logged out, so the login-guarded
			// methods below never call the plug-in.
			if(Application.platform == RuntimePlatform.Android && Application.internetReachability != NetworkReachability.NotReachable) {
				return FacebookAndroid.isSessionValid();
			}
			else {
				//LOGGED OUT
				return false;
			}
		}
	}
	
	
	
	public string LoggedInFacebookUserName {
		get {
			if(LoggedInToFacebook) {
				Debug.Log("string: "+fb_username.Data);
				return fb_username.Data;
			}
			else {
				return MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("SocialNotLoggedIn");
			}
			
		}
	}
	
	/// <summary>
	/// When logged out this returns localised text, not an empty string, so anything that uses it
	/// as an id receives that text.
	/// </summary>
	public string LoggedInFacebookUserId {
		get {
			if(LoggedInToFacebook) {
				return fb_userid;
			}
			else {
				return MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("SocialNotLoggedIn");
			}
			
		}
	}
	
	/// <summary>
	/// Returns the started coroutine so that a caller can yield until the login attempt ends.
	/// </summary>
	public YieldInstruction AttemptFacebookLogin() {
		return StartCoroutine(AttemptFacebookLoginCoroutine());
	}
	
	public IEnumerator RefreshFacebookUserName() {
		yield return StartCoroutine(GetFacebookUserNameCoroutine());
	}
	
	private IEnumerator AttemptFacebookLoginCoroutine() {
		
		string[] permissions = new string[] { "email" };
		
		// If no session is valid, a read-only "email" login is requested. If one is valid, only
		// the user data is refreshed.
		if(LoggedInToFacebook == false) {
			
			Debug.Log("Logging in with read permissions");
			// Only the Android plug-in answers the login, with a success or a failure event.
			loginPending = Application.platform == RuntimePlatform.Android;
			FacebookAndroid.loginWithReadPermissions(permissions);
			
			// Tracked as soon as login is requested, whatever the outcome.
			MonoSingleton<AnalyticsManager>.Instance.TrackEvent("FacebookSignedIn", false);
			
			WaitForSeconds wait = new WaitForSeconds(0.1f);
			// Polls every 0.1s until the session becomes valid or the plug-in answers the login.
			while(LoggedInToFacebook == false && loginPending) {
				yield return wait;
			}
			
			// The name is fetched only if a session actually became valid. A failed login leaves
			// the cached name and id as they were.
			if(LoggedInToFacebook) {
				yield return StartCoroutine(RefreshFacebookUserName());
			}
			
		}
		else {
			
			yield return StartCoroutine(RefreshFacebookUserName());
			
			yield return new WaitForSeconds(0.1f);
		}
		
	}
	
	/// <summary>
	/// Works through the singleton instance rather than this component, and does nothing when
	/// logged out.
	/// </summary>
	public void CheckIfRefreshFacebookUsername() {
		if(MonoSingleton<SocialPlatformsManager>.Instance.LoggedInToFacebook) {
			Debug.Log("Refreshing Username");
			MonoSingleton<SocialPlatformsManager>.Instance.StartCoroutine(MonoSingleton<SocialPlatformsManager>.Instance.RefreshFacebookUserName());
		}
	}
	
	/// <summary>
	/// Example: if the session already holds "email" and "publish_actions", the post runs
	/// synchronously. If it holds only "email", the post is queued and runs later from
	/// OnFacebookReauthorization.
	/// </summary>
	private void IssueWritePermissions(System.Action post) {
		
		List<object> sessionPermissions = FacebookAndroid.getSessionPermissions();
		
		foreach(object cPerm in sessionPermissions) 
		{
			// Permissions arrive as objects, so each is compared through its string form.
			if(cPerm.ToString() == permissionsToCheck[0])
			{
				//we have a publish_actions permission already, don't need to reauth...
				post();
				return;
			}
		}
		sessionPermissions.AddRange(permissionsToCheck);
		
		string[] newSessionPermissions = new string[sessionPermissions.Count];
		for(int i = 0, len = sessionPermissions.Count; i < len; i++) 
		{
			newSessionPermissions[i] = (string)sessionPermissions[i];
		}
		
		// Only publish_actions is requested, with the Everyone audience. The call returns before
		// the user answers, so the post waits for the grant.
		postsAwaitingPermission += post;
		FacebookAndroid.reauthorizeWithPublishPermissions(permissionsToCheck, FacebookSessionDefaultAudience.Everyone);
		
		//if our fb userId is empty, retrieve again
		if(string.IsNullOrEmpty(LoggedInFacebookUserId)) {
			StartCoroutine(GetFacebookUserNameCoroutine());
		}
	}
	
	/// <summary>
	/// Clears the cached name and id so that a later user starts from blanks.
	/// </summary>
	public void FacebookLogout() {
		FacebookAndroid.logout();
		
		fb_username.Data = string.Empty;
		
		fb_userid = string.Empty;
	}
	
	/// <summary>
	/// Runs only on iPhone and counts the top-level entries of the result Hashtable, then sends
	/// that count to analytics in bins of 100.
	/// </summary>
	private void OnComplete(string error, object result) {
		
		if(Application.platform == RuntimePlatform.IPhonePlayer) {
			if(result != null) {
				ResultLogger.logObject(result);
				Hashtable obj = (Hashtable)result;
				int numFriends = obj.Count;
				
				Dictionary<string, string> dataToSend = new Dictionary<string, string>();
				dataToSend.Add("NumberOfFriends", AnalyticsManager.BinData(numFriends, 100f));
				MonoSingleton<AnalyticsManager>.Instance.TrackEventWithParams("NumberOfFacebookFriendsWithAppInstalled", dataToSend, false);
			}
			else {
				Debug.Log(error);
			}
		}
		
	}
	
	/// <summary>
	/// On iPhone an error appears as an alert and success raises OnFacebookPostCompleted. On other
	/// platforms nothing happens.
	/// </summary>
	private void OnPostComplete(string error, object result) {
		
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			if(error != null) {
				CocoaUtils.ShowAlert("FBError", error, CocoaButtonType.AB_Okay, new string[]{Facebook.instance.accessToken}, new string[]{string.Empty}, new string[]{string.Empty});
			}
			else if(OnFacebookPostCompleted != null) {
				OnFacebookPostCompleted();
			}
		}
	}
	
	/// <summary>
	/// Starts the /me request, then waits in 0.1s steps until OnUserLookupComplete clears
	/// lookingUpUser.
	/// </summary>
	public IEnumerator GetFacebookUserNameCoroutine() {
		
		lookingUpUser = true;
		
		Facebook.instance.getLoggedInUserData(OnUserLookupComplete);
		
		WaitForSeconds wait = new WaitForSeconds(0.1f);
		while(lookingUpUser) {
			yield return wait;
		}	
	}
	
	/// <summary>
	/// On error the cached id and name stay unchanged. On success only the fields present in the
	/// result are overwritten.
	/// </summary>
	private void OnUserLookupComplete(string error, object result) {
		if(error != null) {
			Debug.LogError(error + " on user lookup");
		}
		else {
			Hashtable data = (Hashtable)result;
			
			if(data["id"] != null) {
				fb_userid = (string)data["id"];
			}
			
			if(data["name"] != null) {
				fb_username.Data = (string)data["name"];
			}
			
			Debug.Log(fb_userid + " " + fb_username.Data);
		}
		
		lookingUpUser = false;
	}
	
	private void RegisterAppAchievement(string url, int displayOrder) {
		Facebook.instance.registerAppAchievement(CurrentFacebookAppID, url, displayOrder, OnRegisterAchievementComplete);
	}
	
	private void OnRegisterAchievementComplete(string error, object result) {
	}
	
	/// <summary>
	/// Does nothing when logged out, and reuses the completion callback used for completing
	/// achievements.
	/// </summary>
	public void DeleteFacebookAchievement(string url) {
		if(LoggedInToFacebook) {
			Facebook.instance.deleteAchievement(LoggedInFacebookUserId, url, OnCompleteAchievementComplete);		
		}
	}
	
	public void CompleteFacebookAchievement(string url) {
		if(LoggedInToFacebook) {
			Facebook.instance.completeAchievement(LoggedInFacebookUserId, url, OnCompleteAchievementComplete);		
		}
	}
	
	private void OnCompleteAchievementComplete(string error, object result) {
	}
	
	private void OnOGCallComplete(string error, object result) {
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
	}
	
	public YieldInstruction CheckForUnpostedFBAchievements() {
		return StartCoroutine(CheckForUnpostedFBAchievementsCoroutine());
	}
	
	/// <summary>
	/// For each completed achievement, posts the localised base URL followed by its FB id, and
	/// yields one frame after each achievement, completed or not.
	/// </summary>
	private IEnumerator CheckForUnpostedFBAchievementsCoroutine() {
		
		string fileUrl = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("fb_connect_achievement_url");
		
		string fbID = string.Empty;
		
		WaitForSeconds wait = new WaitForSeconds(0.1f);
		foreach(Achievement achievement in MonoSingleton<AchievementManager>.Instance.Achievements) {
			if(achievement.IsCompleted) {
				fbID = achievement.FBAchievementID;
				
				CompleteFacebookAchievement(fileUrl+fbID);
			}
			
			yield return null;
		}
		
	}	
	
	/// <summary>
	/// The score is captured in the delegate, so it is posted with the same value even if the post
	/// waits for reauthorization.
	/// </summary>
	public void PostScoreToActivityFeed(int score) {
		if(LoggedInToFacebook) {
			//make sure we have publish_actions permission
			IssueWritePermissions(delegate() {
				Facebook.instance.postScoreViaOG(LoggedInFacebookUserId, score, OnPostOGScoreComplete);
			});
		}
	}
	
	public void PostScoreToActivityFeed(string level, int score) {
		if(LoggedInToFacebook) {
			//make sure we have publish_actions permission
			IssueWritePermissions(delegate() {
				// This extension overload builds its Graph path from LoggedInFacebookUserId itself
				// rather than from the id passed in.
				Facebook.instance.postScoreViaOG(LoggedInFacebookUserId, level, score, OnPostOGScoreComplete);
			});
		}
	}
	
	/// <summary>
	/// A null result counts as failure, and the error text is appended to the log message.
	/// </summary>
	private void OnPostOGScoreComplete(string error, object result) {
		if(result != null) {
			Debug.Log("SCORE POSTED: "+result.ToString());
			ResultLogger.logObject(result);
		}
		else {
			Debug.Log("score not posted" + error);
		}
	}
	public void PlayGameViaOG() {
		if(LoggedInToFacebook) {
			//make sure we have publish_actions permission
			IssueWritePermissions(delegate() {
				Facebook.instance.playGame(LoggedInFacebookUserId, OnPlayGameComplete);
			});
		}
	}
	
	private void OnPlayGameComplete(string error, object result) {
		if(result != null) {
		}
	}
	
	/// <summary>
	/// Takes the text after the first '?', splits it on '&amp;' and each pair on '=', and
	/// URL-decodes both sides. Example: "x?a=1&amp;b%20c=2" gives {a:"1", "b c":"2"}. With no '?',
	/// IndexOf returns -1, so the whole string is parsed.
	/// </summary>
	private Dictionary<string, string> ParseFBRequestURLParams(string url) {
		Dictionary<string, string> HTTPRequestsParams = new Dictionary<string, string>();
		
		string paramsString = url.Substring(url.IndexOf('?') + 1);
		string[] arrParams = paramsString.Split(new char[]{'&'});
		foreach(string paramString in arrParams) {
			string[] param = paramString.Split(new char[]{'='});
			string key = System.Web.HttpUtility.UrlDecode(param[0]);
			string val = System.Web.HttpUtility.UrlDecode(param[1]);
			
			// A repeated key throws here, because Dictionary.Add rejects duplicates.
			HTTPRequestsParams.Add(key, val);
		}
		
		return HTTPRequestsParams;
	}
	/// <summary>
	/// Unlike PlayGameViaOG, this does not check write permission.
	/// </summary>
	public void PlayLevelViaOG(string level) {
		
		// NO PERMISSION REQUIRED
		
		if(LoggedInToFacebook) {
			// Reuses OnPlayGameComplete, and posts even when publish_actions has not been granted.
			Facebook.instance.playLevel(LoggedInFacebookUserId, level, OnPlayGameComplete);
		}
	}
	//-------------------------------------------------------------
	#endregion
	
	#region Delegates
	public delegate void PostCompletedHandler();
	#endregion
}
