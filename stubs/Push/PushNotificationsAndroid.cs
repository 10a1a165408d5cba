// Stand-in for the Android push-notification plugin (PushNotificationsAndroid component): a fixed local token; pushes arrive only through onPushNotificationsReceived.
using System;
using UnityEngine;

public class PushNotificationsAndroid : MonoBehaviour
{
	public static event Action<string> OnPushNotificationReceived;

	public string getPushToken() { return "local-push-token"; }

	/// What the native side calls (by UnitySendMessage) with a push's JSON payload.
	public void onPushNotificationsReceived(string payload)
	{
		if (OnPushNotificationReceived != null) OnPushNotificationReceived(payload);
	}

	/// A push as the game's server sends it: the payload's "u" holds the code and the fields given, each value quoted between spaces.
	public void Deliver(int code, string newsId = null, string newsTextEn = null, string newsTextEs = null, string matchId = null, string achievementId = null)
	{
		string u = "\"code\":" + code;
		string[] keys = { "newsId", "newsText_en", "newsText_es", "matchId", "achievementId" }, values = { newsId, newsTextEn, newsTextEs, matchId, achievementId };
		for (int i = 0; i < keys.Length; i++)
			if (values[i] != null) u += ", \"" + keys[i] + "\": \"" + values[i] + "\" ";
		onPushNotificationsReceived("{\"alert\":\"\",\"u\":{" + u + "}}");
	}
}
