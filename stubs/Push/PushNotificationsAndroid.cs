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
}
