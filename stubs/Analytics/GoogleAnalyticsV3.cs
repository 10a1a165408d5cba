// Stand-in for the Google Analytics v3 plugin behind GoogleAnalyticsManager: records each hit as a line; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public List<string> hits = new List<string>();

	public void LogScreen(string title) { hits.Add("screen " + title); }
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { hits.Add("event " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value); }
}
