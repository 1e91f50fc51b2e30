/*
 * Counts app sessions and forwards analytics events to the Flurry bindings, keeping the session
 * count in PlayerPrefs through the persistence manager. Start registers this object as saveable,
 * opens a session, which also raises the counter, and logs the launch and genuine-or-pirated
 * events. Load adds the stored count onto the current value, and Save writes the running total
 * back under one key. Plain events go through FlurryAndroid by name only, while timed and
 * parameterised events go through FlurryBinding.
 */
using System.Collections.Generic;

using UnityEngine;


public class AnalyticsManager : MonoSingleton<AnalyticsManager>, ISaveable
{
	private const string apiKey = "YOUR_FLURRY_API_KEY";
	
	private const string apiKeyAndroid = "YOUR_FLURRY_ANDROID_API_KEY";
	
	private int numOfSessions;
	
	public int NumOfSessions
	{
		get
		{
			return numOfSessions;
		}
	}
	
	private void Awake()
	{
		// The instance is set in Awake so that other components can reach it from their own Start.
		Instance = this;
	}
	
	private void Start()
	{
		MonoSingleton<PersistanceManager>.Instance.RegisterPersistence(this);
		StartTrackingSession();

		// track some events straight away
		TrackEvent("App Launched", false);
		
		if (Application.genuine)
		{
			TrackEvent("App is Genuine", false);
		}
		else
		{
			TrackEvent("App is Pirated", false);
		}
	}
	
	private void PrintParams(string eventId, Dictionary<string, string> parameters)
	{
		string msg = eventId + ":\n";
		foreach (KeyValuePair<string, string> param in parameters)
		{
			msg += "[" + param.Key + "] = " + param.Value + "\n";
		}
		Debug.Log(msg);
	}
	
	public void StartTrackingSession()
	{
		numOfSessions++;
		FlurryAndroid.onStartSession(apiKeyAndroid, false, false);
	}
	
	public void TrackEvent(string eventId, bool isTimed = false)
	{
		FlurryAndroid.logEvent(eventId);
	}
	
	public void SendReports()
	{
		FlurryAndroid.onEndSession();
	}
	
	public void EndTimedEvent(string eventId)
	{
		FlurryBinding.endTimedEvent(eventId);
	}
	
	public void EndTimedEventWithParams(string eventId, Dictionary<string, string> eventParams)
	{
		FlurryBinding.endTimedEvent(eventId, eventParams);
	}
	
	public void TrackEventWithParams(string eventId, Dictionary<string, string> eventParams, bool isTimed)
	{
		// send it to flurry
		FlurryBinding.logEventWithParameters(eventId, eventParams, isTimed);
		
		// The caller's dictionary is emptied after logging, so a reused dictionary must be
		// refilled before the next call.
		eventParams.Clear();
	}
	
	public static string BinData(float data, float binSize)
	{
		// The remainder is subtracted to round toward zero onto a multiple of binSize: 47 with bin
		// 10 gives 47 - 7 = "40", and -47 gives -47 - (-7) = "-40", since C# % keeps the sign of
		// data.
		return (data - (data % binSize)).ToString();
	}
	
	public void AppBannerClicked()
	{
		TrackEvent("iOS6 App Banner Clicked", false);
	}
	
	public void DeviceIsJailbroken()
	{
		TrackEvent("Running On Jail Broken Device", false);
	}
	
	public void Save()
	{
		PlayerPrefs.SetInt("NumberOfSessions", NumOfSessions);
	}
	
	public void Load()
	{
		// The saved count adds to the session counted at start; with none, numOfSessions keeps its
		// current value.
		if (PlayerPrefs.HasKey("NumberOfSessions"))
		{
			// With a stored 5 and one session already counted at start, the total becomes 6.
			numOfSessions += PlayerPrefs.GetInt("NumberOfSessions");
		}
	}
	
    public void ResetData()
    {
       numOfSessions = 0;
    }
}
