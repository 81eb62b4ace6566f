// Stand-in for the Flurry analytics SDK: each event and error goes to the engine's log.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAgent
{
	public static void LogEvent(string eventName)
	{
		Debug.Log("[analytics] " + eventName);
	}

	public static void LogEvent(string eventName, Dictionary<string, string> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> p in parameters)
		{
			pairs.Add(p.Key + "=" + p.Value);
		}
		Debug.Log("[analytics] " + eventName + " {" + string.Join(", ", pairs) + "}");
	}

	public static void LogError(string message)
	{
		Debug.Log("[analytics error] " + message);
	}
}
