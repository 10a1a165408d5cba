/*
 * Receives raw push payload strings from the static PushNotificationsAndroid event and pulls a
 * fixed set of keys out of them by text search. For most codes it stores a news item through
 * NewsManager. It then forwards the code, plus a match or achievement id, to a static event chosen
 * by the code's hundreds digit. Awake stores the first instance and subscribes to the event, and
 * OnDestroy unsubscribes. Because the outgoing events are static, their listeners outlive any
 * single PushManager until they unsubscribe or one of the Clear methods wipes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PushManager : MonoBehaviour
{
	/// <summary>
	/// Only the hundreds digit (code / 100) is used for dispatch. A 1xx code still gets a news
	/// entry but matches no switch case, so it raises no event.
	/// </summary>
	public enum PushCodes
	{
		newpendingmatch = 100,
		opponentcancelled = 111,
		opponentaccepted = 112,
		youtimeout = 120,
		opponenttimeout = 121,
		newmatch = 200,
		yourturn = 210,
		endmatch = 211,
		friendmatchrequest = 300,
		friendmatchrequestcanceled = 304,
		friendmatchrequestrefused = 305,
		addedyou = 310,
		achievementAchieved = 400
	}

	public static PushManager instance;

	/// <summary>
	/// Taken from this same GameObject in Awake; if that component is missing, the field is null
	/// and GetPushToken throws.
	/// </summary>
	PushNotificationsAndroid pushNotificationsAndroid;

	/// <summary>
	/// A duplicate destroys its game object; OnDestroy takes its handler off the static event again.
	/// </summary>
	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
		}

		pushNotificationsAndroid = gameObject.GetComponent<PushNotificationsAndroid>();

		PushNotificationsAndroid.OnPushNotificationReceived += ManagePushNotifications;
	}

	void OnDestroy()
	{
		PushNotificationsAndroid.OnPushNotificationReceived -= ManagePushNotifications;
	}

	public string GetPushToken()
	{
		return pushNotificationsAndroid.getPushToken();
	}

	/// <summary>
	/// Extracts values by substring search rather than a JSON parser, using the first occurrence of
	/// each key after the "u": marker. Keys that are absent are simply left out of the result.
	/// </summary>
	private Dictionary<string, object> ParsePayload(string payload)
	{
		Dictionary<string, object> ret = new Dictionary<string, object>();

		// A payload without "u": makes IndexOf return -1, and Substring(-1) throws.
		payload = payload.Substring(payload.IndexOf("\"u\":"));
		int indexStart, indexEnd, firstAux, secondAux;
		string pattern;

		pattern = "code";
		if (payload.IndexOf(pattern) >= 0)
		{
			// The number runs from just after the colon up to the nearer of the next } or the next
			// comma. For example, :210, gives "210". If neither follows, indexEnd is -1 and
			// Substring throws.
			indexStart = payload.IndexOf(":", payload.IndexOf(pattern)) + 1;
			firstAux = payload.IndexOf("}", indexStart);
			secondAux = payload.IndexOf(",", indexStart);

			if (firstAux >= 0 && secondAux >= 0) indexEnd = Math.Min(firstAux, secondAux);
			else if (firstAux >= 0) indexEnd = firstAux;
			else indexEnd = secondAux;

			int auxCode = Int32.Parse(payload.Substring(indexStart, indexEnd - indexStart));

			ret[pattern] = auxCode;
		}

		pattern = "newsId";
		if (payload.IndexOf(pattern) >= 0)
		{
			// String values skip the colon plus two characters and stop two characters before the
			// delimiter. For :\"abc\"}, the colon is at 0, so start is 3; the } is at 8, so end is
			// 6, giving abc. The remaining keys are parsed the same way.
			indexStart = payload.IndexOf(":", payload.IndexOf(pattern)) + 3;
			firstAux = payload.IndexOf("}", indexStart);
			secondAux = payload.IndexOf(",", indexStart);
			
			if (firstAux >= 0 && secondAux >= 0) indexEnd = Math.Min(firstAux, secondAux) - 2;
			else if (firstAux >= 0) indexEnd = firstAux - 2;
			else indexEnd = secondAux - 2;
			
			string auxCode = payload.Substring(indexStart, indexEnd - indexStart);
			
			ret[pattern] = auxCode;
		}

		pattern = "newsText_en";
		if (payload.IndexOf(pattern) >= 0)
		{
			indexStart = payload.IndexOf(":", payload.IndexOf(pattern)) + 3;
			firstAux = payload.IndexOf("}", indexStart);
			secondAux = payload.IndexOf(",", indexStart);

			if (firstAux >= 0 && secondAux >= 0) indexEnd = Math.Min(firstAux, secondAux) - 2;
			else if (firstAux >= 0) indexEnd = firstAux - 2;
			else indexEnd = secondAux - 2;

			string auxCode = payload.Substring(indexStart, indexEnd - indexStart);

			ret[pattern] = auxCode;
		}

		pattern = "newsText_es";
		if (payload.IndexOf(pattern) >= 0)
		{
			indexStart = payload.IndexOf(":", payload.IndexOf(pattern)) + 3;
			firstAux = payload.IndexOf("}", indexStart);
			secondAux = payload.IndexOf(",", indexStart);
			
			if (firstAux >= 0 && secondAux >= 0) indexEnd = Math.Min(firstAux, secondAux) - 2;
			else if (firstAux >= 0) indexEnd = firstAux - 2;
			else indexEnd = secondAux - 2;
			
			string auxCode = payload.Substring(indexStart, indexEnd - indexStart);
			
			ret[pattern] = auxCode;
		}
	
		pattern = "matchId";
		if (payload.IndexOf(pattern) >= 0)
		{
			indexStart = payload.IndexOf(":", payload.IndexOf(pattern)) + 3;
			firstAux = payload.IndexOf("}", indexStart);
			secondAux = payload.IndexOf(",", indexStart);
			
			if (firstAux >= 0 && secondAux >= 0) indexEnd = Math.Min(firstAux, secondAux) - 2;
			else if (firstAux >= 0) indexEnd = firstAux - 2;
			else indexEnd = secondAux - 2;
			
			string auxCode = payload.Substring(indexStart, indexEnd - indexStart);

			ret[pattern] = auxCode;
		}

		pattern = "achievementId";
		if (payload.IndexOf(pattern) >= 0)
		{
			indexStart = payload.IndexOf(":", payload.IndexOf(pattern)) + 3;
			firstAux = payload.IndexOf("}", indexStart);
			secondAux = payload.IndexOf(",", indexStart);

			if (firstAux >= 0 && secondAux >= 0) indexEnd = Math.Min(firstAux, secondAux) - 2;
			else if (firstAux >= 0) indexEnd = firstAux - 2;
			else indexEnd = secondAux - 2;

			string auxCode = payload.Substring(indexStart, indexEnd - indexStart);

			ret[pattern] = auxCode;
		}

		return ret;
	}

	//this method will manage the push notifications.
	void ManagePushNotifications(string payload)
	{

		Debug.Log("ManagePushNotifications: " + payload);

		Dictionary<string, object> push = ParsePayload(payload);

		// Every payload must carry "code"; without it the indexer throws before anything is
		// dispatched.
		int pushCode = Int32.Parse(push["code"].ToString());
		// Only the fields that subscribers need are copied into this fresh dictionary, not the
		// whole parsed payload.
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("code", pushCode);

		Debug.Log("Push received! Code: " + pushCode);

		// Daily-reward pushes (6xx) make no news entry; every other code needs "newsId",
		// "newsText_es" and "newsText_en" present or the indexer throws.
		if(pushCode / 100 != 6)
		{
			Debug.Log("Push received! Content: " + push["newsText_es"].ToString());
			
			// The news type is derived from the push code, and only the Achievement type gets a
			// click action attached.
			News.Type auxType = NewsManager.Instance.GetNewsTypeFromPushCode(pushCode);
			System.Action auxAction = null;

			if(auxType == News.Type.Achievement)
			{
				auxAction += NewsManager.Instance.GoToAchievementPanel;
			}

			// The news item is stamped with local time and carries both language texts under
			// "Spanish" and "English", plus the newsId.
			News auxNews = new News(DateTime.Now, new Dictionary<string, object> { { "Spanish", push["newsText_es"] }, { "English", push["newsText_en"] } }, auxType, push["newsId"].ToString(), auxAction);

			NewsManager.Instance.AddNews(auxNews);
			// Saving after every add means each received push persists, even if the app stops
			// before another save.
			NewsManager.Instance.Save();
		}

		// Case 2 requires "matchId" and case 4 requires "achievementId", or the indexer throws.
		// Case 5 and any unlisted digit raise nothing.
		switch(pushCode / 100)
		{
		case 2:
			data.Add("matchId", push["matchId"].ToString());

			Debug.Log("Push received! (match): " + pushCode + " | Match objectId: " + push["matchId"].ToString());

			// With no subscriber, a match push leaves only its news entry behind.
			if(OnPvPMatchPushReceived != null)
			{
				OnPvPMatchPushReceived(data);
			}
			break;
		case 3:
			if(OnFriendPushReceived != null)
			{
				OnFriendPushReceived(data);
			}
			break;
		case 4:
			data.Add("achievementId", push["achievementId"].ToString());

			if(OnAchievementPushReceived != null)
			{
				OnAchievementPushReceived(data);
			}
			break;
		case 5:
			break;
		case 6:
			if(OnDailyRewardPushReceived != null)
			{
				OnDailyRewardPushReceived();
			}
			break;
		}
	}

	public void ClearOnPvPMatchPushReceived()
	{
		// Assigning null from inside the class drops every subscriber at once, in every scene, not
		// just one handler.
		OnPvPMatchPushReceived = null;
	}

	public void ClearOnFriendPushReceived()
	{
		OnFriendPushReceived = null;
	}

	public void ClearOnAchievementPushReceived()
	{
		OnAchievementPushReceived = null;
	}

	public void ClearOnDailyRewardPushReceived()
	{
		OnDailyRewardPushReceived = null;
	}

	public static event Action<Dictionary<string, object>> OnPvPMatchPushReceived;
	public static event Action<Dictionary<string, object>> OnFriendPushReceived;
	public static event Action<Dictionary<string, object>> OnAchievementPushReceived;
	public static event Action OnDailyRewardPushReceived;
}
