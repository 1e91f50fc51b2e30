// Stand-in for the Prime31 Facebook plug-in: a local session for one local user and a local graph that records and answers each request.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class FacebookRequest
	{
		public string Method;
		public string Path;
		public Dictionary<string, object> Parameters;
		public string Error;
		public object Result;
	}
}

public enum FacebookSessionDefaultAudience
{
	Everyone
}

public class Facebook
{
	private static readonly Facebook shared = new Facebook();
	private readonly List<Prime31.FacebookRequest> requests = new List<Prime31.FacebookRequest>();
	private readonly List<Hashtable> objects = new List<Hashtable>();
	private int counter;
	internal bool initialised;
	internal string userId;
	internal string userName;
	internal readonly List<object> permissions = new List<object>();

	public static Facebook instance
	{
		get { return shared; }
	}

	public string accessToken { get; set; }

	public List<Prime31.FacebookRequest> Requests
	{
		get { return requests; }
	}

	public void get(string path, Action<string, object> completionHandler)
	{
		Send("GET", path, null, completionHandler);
	}

	public void post(string path, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		Send("POST", path, parameters, completionHandler);
	}

	public void graphRequest(string path, Action<string, object> completionHandler)
	{
		Send("GET", path, null, completionHandler);
	}

	internal void SignIn(string name, IEnumerable<string> granted)
	{
		userName = name;
		uint hash = 2166136261;
		foreach (char c in name)
		{
			hash = (hash ^ c) * 16777619;
		}
		// The id is made locally from a hash of the name, so a name always gives the same id; with
		// Facebook it comes from the account.
		userId = "1000" + hash.ToString("D10");
		permissions.Clear();
		Grant(granted);
	}

	internal void Grant(IEnumerable<string> granted)
	{
		foreach (string permission in granted)
		{
			if (!permissions.Contains(permission))
			{
				permissions.Add(permission);
			}
		}
		accessToken = "local-" + userId + "-" + (++counter);
	}

	internal void SignOut()
	{
		userId = null;
		userName = null;
		accessToken = null;
		permissions.Clear();
	}

	private void Send(string method, string path, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		Prime31.FacebookRequest request = new Prime31.FacebookRequest
		{
			Method = method,
			Path = path,
			Parameters = parameters == null ? new Dictionary<string, object>() : new Dictionary<string, object>(parameters)
		};
		request.Error = Answer(request, out request.Result);
		requests.Add(request);
		Debug.Log("Facebook " + method + " " + path + " " + ResultLogger.Format(request.Parameters) + " -> " + (request.Error ?? ResultLogger.Format(request.Result)));
		if (completionHandler != null)
		{
			// The handler runs before get or post returns, unlike the Prime31 plug-in, which calls
			// it once the Graph API answers.
			completionHandler(request.Error, request.Result);
		}
	}

	private string Answer(Prime31.FacebookRequest request, out object result)
	{
		result = null;
		if (userId == null)
		{
			return "No open Facebook session";
		}
		object token;
		if (request.Parameters.TryGetValue("access_token", out token) && (string)token != accessToken)
		{
			return "Invalid OAuth access token";
		}
		string path = request.Path.Split('?')[0].Trim('/');
		if (path.StartsWith("me/") || path == "me")
		{
			path = userId + path.Substring(2);
		}
		if (request.Method == "GET")
		{
			// A GET only answers the signed-in user's own node, with id and name; any other path
			// fails, where Facebook would return its data.
			if (path == userId)
			{
				Hashtable me = new Hashtable();
				me["id"] = userId;
				me["name"] = userName;
				result = me;
				return null;
			}
			return "Unknown path: /" + path;
		}
		Dictionary<string, object> fields = new Dictionary<string, object>(request.Parameters);
		fields.Remove("access_token");
		object verb;
		if (fields.TryGetValue("method", out verb) && (string)verb == "delete")
		{
			fields.Remove("method");
			int removed = objects.RemoveAll(stored => (string)stored["path"] == path && Matches(stored, fields));
			if (removed == 0)
			{
				return "Object does not exist: /" + path;
			}
			result = true;
			return null;
		}
		// A POST is stored locally under its path and answered with a locally counted id; nothing
		// reaches Facebook.
		Hashtable posted = new Hashtable();
		foreach (KeyValuePair<string, object> field in fields)
		{
			posted[field.Key] = field.Value;
		}
		posted["id"] = userId + "_" + (++counter);
		posted["path"] = path;
		objects.Add(posted);
		Hashtable answer = new Hashtable();
		answer["id"] = posted["id"];
		result = answer;
		return null;
	}

	private static bool Matches(Hashtable stored, Dictionary<string, object> fields)
	{
		foreach (KeyValuePair<string, object> field in fields)
		{
			if (!Equals(stored[field.Key], field.Value))
			{
				return false;
			}
		}
		return true;
	}
}

public static class FacebookAndroid
{
	public static void init()
	{
		Facebook.instance.initialised = true;
		Debug.Log("FacebookAndroid: initialised");
	}

	public static bool isSessionValid()
	{
		return Facebook.instance.userId != null;
	}

	public static void loginWithReadPermissions(string[] permissions)
	{
		Facebook fb = Facebook.instance;
		if (!fb.initialised)
		{
			FacebookManager.LoginFailed("FacebookAndroid.init() was not called");
			return;
		}
		// Login is decided by environment variables rather than a Facebook dialog: FACEBOOK_LOGIN
		// set to cancel fails it, and FACEBOOK_USER_NAME names the user.
		if (Environment.GetEnvironmentVariable("FACEBOOK_LOGIN") == "cancel")
		{
			FacebookManager.LoginFailed("The user cancelled the login dialog");
			return;
		}
		string name = Environment.GetEnvironmentVariable("FACEBOOK_USER_NAME");
		fb.SignIn(string.IsNullOrEmpty(name) ? "Local Player" : name, permissions);
		Debug.Log("FacebookAndroid: signed in " + fb.userName + " (" + fb.userId + ") with " + string.Join(", ", permissions));
		FacebookManager.LoginSucceeded();
	}

	public static List<object> getSessionPermissions()
	{
		return new List<object>(Facebook.instance.permissions);
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
	{
		Facebook fb = Facebook.instance;
		if (fb.userId == null)
		{
			FacebookManager.ReauthorizationFailed("No open Facebook session");
			return;
		}
		// The permission dialog opens and the call returns; the user grants the permissions on a later frame.
		GameObject dialog = new GameObject("Facebook permission dialog");
		UnityEngine.Object.DontDestroyOnLoad(dialog);
		dialog.AddComponent<FacebookPermissionDialog>().Open(permissions, defaultAudience);
	}

	public static void logout()
	{
		Facebook.instance.SignOut();
		Debug.Log("FacebookAndroid: signed out");
	}
}

internal class FacebookPermissionDialog : MonoBehaviour
{
	private string[] permissions;
	private FacebookSessionDefaultAudience audience;

	internal void Open(string[] requested, FacebookSessionDefaultAudience defaultAudience)
	{
		permissions = requested;
		audience = defaultAudience;
	}

	private void Update()
	{
		Destroy(gameObject);
		Facebook fb = Facebook.instance;
		if (fb.userId == null)
		{
			FacebookManager.ReauthorizationFailed("No open Facebook session");
			return;
		}
		fb.Grant(permissions);
		Debug.Log("FacebookAndroid: granted " + string.Join(", ", permissions) + " (audience " + audience + ")");
		FacebookManager.ReauthorizationSucceeded();
	}
}

public static class FacebookManager
{
	public static event Action preLoginSucceededEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action<string> reauthorizationFailedEvent;
	public static event Action reauthorizationSucceededEvent;

	internal static void LoginSucceeded()
	{
		if (preLoginSucceededEvent != null) preLoginSucceededEvent();
	}

	internal static void LoginFailed(string error)
	{
		Debug.Log("FacebookManager: login failed: " + error);
		if (loginFailedEvent != null) loginFailedEvent(error);
	}

	internal static void ReauthorizationSucceeded()
	{
		if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent();
	}

	internal static void ReauthorizationFailed(string error)
	{
		Debug.Log("FacebookManager: reauthorization failed: " + error);
		if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(error);
	}
}
