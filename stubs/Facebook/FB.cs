// Stand-in for the Facebook SDK for Unity 6.x: signs in the one local user of facebook.json, friends from there, app requests and posts in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook
{
	public enum HttpMethod { GET, DELETE }
}

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);
public enum OGActionType { }

public class FBResult
{
	public FBResult(string text, string error = null) { Text = text; Error = error; }
	public string Text { get; private set; }
	public string Error { get; private set; }
}

public static class FB
{
	static string world;
	static JObject user;
	static bool initialized, loggedIn;
	static DateTime loginTime;
	static int sent;
	/// App requests of this run as Graph API objects: the incoming ones of facebook.json and those sent.
	public static List<JObject> Requests = new List<JObject>();
	/// The posts of this run's Feed dialogs, with their name and description.
	public static List<JObject> Posts = new List<JObject>();

	/// A new data folder (Engine.Init) starts a new device: not initialized, logged out, requests reloaded.
	static void Sync()
	{
		if (world == Engine.DataPath) return;
		world = Engine.DataPath;
		user = (JObject)JsonText.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Facebook", "facebook.json")));
		Requests = user["requests"].Cast<JObject>().ToList();
		user.Remove("requests");
		Posts = new List<JObject>();
		initialized = loggedIn = false;
	}

	static void Later(FacebookDelegate callback, JToken answer, string error = null)
	{
		Engine.Post(() => { if (callback != null) callback(new FBResult(answer == null ? null : answer.ToString(Formatting.None), error)); });
	}

	public static bool IsInitialized { get { Sync(); return initialized; } }
	public static bool IsLoggedIn { get { Sync(); return loggedIn; } }
	public static string UserId { get { return IsLoggedIn ? (string)user["id"] : ""; } }
	public static string AccessToken { get { return IsLoggedIn ? "local-" + user["id"] : ""; } }
	public static DateTime AccessTokenExpiresAt { get { return IsLoggedIn ? loginTime.AddDays(60) : DateTime.MinValue; } }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		Sync();
		Engine.Post(() => { initialized = true; if (onInitComplete != null) onInitComplete(); });
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		Sync();
		Engine.Post(() => {
			loggedIn = true;
			loginTime = DateTime.UtcNow;
			Later(callback, new JObject { ["is_logged_in"] = true, ["user_id"] = UserId, ["access_token"] = AccessToken });
		});
	}

	/// Answers "/me?fields=", "/me/apprequests" and DELETE of a request id.
	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		Sync();
		string path = query.Split('?')[0].Trim('/');
		JObject request = Requests.Find(r => (string)r["id"] == path);
		if (!loggedIn)
			Later(callback, null, "An active access token must be used to query information about the current user.");
		else if (path == "me")
			Later(callback, Fields(query));
		else if (path == "me/apprequests")
			Later(callback, new JObject { ["data"] = new JArray(Requests.Where(r => (string)r["to"]["id"] == UserId)) });
		else if (method == Facebook.HttpMethod.DELETE && request != null) {
			Requests.Remove(request);
			Later(callback, true);
		}
		else
			Later(callback, null, "Unsupported request: " + query);
	}

	static JObject Fields(string query)
	{
		JObject me = new JObject(user.Properties().Where(p => p.Name != "friends"));
		string[] names = query.Substring(query.IndexOf("fields=") + 7).Split('&')[0].Split(',');
		return new JObject(me.Properties().Where(p => p.Name == "id" || names.Contains(p.Name)));
	}

	/// Sends one request to each id of "to"; with no ids the user picks every friend in the dialog.
	public static void AppRequest(string message, OGActionType? actionType, string objectId, string[] to, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Sync();
		string id = (900000000100000 + ++sent).ToString();
		to = to ?? user["friends"].Select(f => (string)f["id"]).ToArray();
		foreach (string friend in to) {
			JToken known = user["friends"].FirstOrDefault(f => (string)f["id"] == friend);
			Requests.Add(new JObject {
				["id"] = id + "_" + friend, ["message"] = message, ["data"] = data ?? "",
				["from"] = new JObject { ["id"] = user["id"], ["name"] = user["name"] },
				["to"] = new JObject { ["id"] = friend, ["name"] = known == null ? "" : known["name"] },
				["created_time"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'+00:00'")
			});
		}
		Later(callback, new JObject { ["request"] = id, ["to"] = new JArray(to) });
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null, FacebookDelegate callback = null)
	{
		Sync();
		Posts.Add(new JObject { ["name"] = linkName, ["description"] = linkDescription });
		Later(callback, new JObject { ["id"] = user["id"] + "_" + Posts.Count });
	}

	public static class Canvas
	{
		/// Payments never go through here: every order answers as cancelled by the user.
		public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate callback = null)
		{
			Later(callback, new JObject { ["error_code"] = 1383010, ["error_message"] = "User canceled the order." });
		}
	}
}
