// Stand-in for the Google Analytics v3 plugin behind GoogleAnalyticsManager: nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void LogScreen(string title) { }
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { }
}
