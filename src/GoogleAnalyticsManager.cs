using UnityEngine;

/// <summary>
/// The game's analytics entry point: screens and events go to the Google Analytics tracker on the
/// same GameObject.
/// </summary>
public class GoogleAnalyticsManager : Singleton<GoogleAnalyticsManager>
{
	public GoogleAnalyticsV3 googleAnalytics;

	private GoogleAnalyticsV3 tracker
	{
		get
		{
			if (googleAnalytics == null)
			{
				googleAnalytics = GetComponent<GoogleAnalyticsV3>();
				if (googleAnalytics == null)
				{
					googleAnalytics = gameObject.AddComponent<GoogleAnalyticsV3>();
				}
			}
			return googleAnalytics;
		}
	}

	public void LogScreen(string screenName)
	{
		tracker.LogScreen(screenName);
	}

	public void LogEvent(string category, string action, string label, long value)
	{
		tracker.LogEvent(category, action, label, value);
	}
}
