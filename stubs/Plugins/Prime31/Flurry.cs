// Stand-in for the Prime31 Flurry analytics plug-in: logs and keeps each session start and end and each event with its parameters.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class FlurryEntry
	{
		public string Kind;
		public string Name;
		public Dictionary<string, string> Parameters;
		public bool Timed;
	}
}

public static class FlurryAndroid
{
	private static readonly List<Prime31.FlurryEntry> events = new List<Prime31.FlurryEntry>();

	public static List<Prime31.FlurryEntry> Events
	{
		get { return events; }
	}

	public static void onStartSession(string apiKey, bool initializeInAppPurchase, bool enableTestAds)
	{
		Record("session start", apiKey, null, false);
	}

	public static void logEvent(string eventName)
	{
		Record("event", eventName, null, false);
	}

	public static void onEndSession()
	{
		Record("session end", null, null, false);
	}

	internal static void Record(string kind, string name, Dictionary<string, string> parameters, bool timed)
	{
		Prime31.FlurryEntry entry = new Prime31.FlurryEntry
		{
			Kind = kind,
			Name = name,
			Parameters = parameters == null ? new Dictionary<string, string>() : new Dictionary<string, string>(parameters),
			Timed = timed
		};
		// Entries stay in this list for the whole run and are never sent, unlike Flurry, which
		// uploads sessions and events.
		events.Add(entry);
		Debug.Log("Flurry " + kind + (timed ? " (timed)" : string.Empty) + (name == null ? string.Empty : ": " + name) + (entry.Parameters.Count == 0 ? string.Empty : " " + ResultLogger.Format(entry.Parameters)));
	}
}

public static class FlurryBinding
{
	public static void endTimedEvent(string eventName)
	{
		FlurryAndroid.Record("end timed event", eventName, null, false);
	}

	public static void endTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		FlurryAndroid.Record("end timed event", eventName, parameters, false);
	}

	public static void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		FlurryAndroid.Record("event", eventName, parameters, isTimed);
	}
}
