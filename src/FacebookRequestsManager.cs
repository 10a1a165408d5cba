/*
 * Tracks the player's incoming Facebook app requests, splits them into requests and replies,
 * handles answering, redeeming and deleting them, and downloads the senders' avatars.
 * RetrieveFacebookRequests makes sure there is a session, OnFacebookRequestsRetrieved rebuilds
 * both lists, and GetFriendsAvatar fetches any missing pictures. OnFacebookRequestsReady fires
 * when that chain ends, and again after each delete or redeem. Every public entry point sets the
 * shared ignoreLoadingPanel flag, which also governs the later asynchronous hiding of the loading
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using Facebook.MiniJSON;
using SimpleJSON;

public class FacebookRequestsManager : MonoBehaviour {
	public static FacebookRequestsManager instance;
	public List<PuzzleFacebookRequest> facebookRequests = new List<PuzzleFacebookRequest>();
	public List<PuzzleFacebookRequest> facebookReplies = new List<PuzzleFacebookRequest>();
	/// <summary>
	/// Keyed by sender id; a null value marks an avatar still to download, and only those are
	/// fetched.
	/// </summary>
	public Dictionary<string, Texture2D> friendsAvatar = new Dictionary<string, Texture2D>();
	private int friendsAvatarToRetrieve;
	public Action OnFacebookRequestsReady;

	/// <summary>
	/// Holds the flag of the most recent call, so a later call decides whether an earlier call's
	/// callback hides the panel.
	/// </summary>
	public bool ignoreLoadingPanel;

	public void Awake() {
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
		}
	}

	public GameObject loadingPanel {
		get {
			return (MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp).gameObject;
		}
	}

	#region Facebook requests

	public void SendFBRequest(PuzzleFacebookRequest pfr, bool ignoreLoading = false) {
		ignoreLoadingPanel = ignoreLoading;
		EnableLoadingPanel();
		FacebookManager.instance.FBUnitySDKRequest(pfr);
	}

	public void RetrieveFacebookRequests(bool ignoreLoading = false) {
		ignoreLoadingPanel = ignoreLoading;
		EnableLoadingPanel();
		// Without a session the SDK is initialised and a login is tried. On success the method
		// retries without the caller's flag, which resets ignoreLoadingPanel to false. On cancel
		// the panel is hidden and the ready event still fires, with the lists unchanged.
		if (FB.IsLoggedIn) {
			FacebookManager.instance.RetrieveFBUnitySDKRequests(OnFacebookRequestsRetrieved);
		}
		else {
			FB.Init(delegate {
				if (FB.IsLoggedIn) {
					RetrieveFacebookRequests();
				}
				else {
					FacebookManager.instance.FBLogin(delegate (bool loggedIn) {
						if (loggedIn && FB.IsLoggedIn) {
							RetrieveFacebookRequests();
						}
						else {
							DisableLoadingPanel();
							if (OnFacebookRequestsReady != null) {
								OnFacebookRequestsReady();
							}
							Debug.Log("User cancelled login");
						}
					}, FacebookManager.LoginType.UnitySDK);
				}
			});
		}
	}

	void OnFacebookRequestsRetrieved(FBResult result) {
		// Empty text counts as zero entries, but both lists are still replaced, so earlier results
		// are dropped.
		JSONNode resultAsJson = string.IsNullOrEmpty(result.Text) ? null : JSON.Parse(result.Text);
		int requestsAmount = resultAsJson == null ? 0 : resultAsJson["data"].Count;
		facebookRequests = new List<PuzzleFacebookRequest>();
		facebookReplies = new List<PuzzleFacebookRequest>();
		Debug.Log("OnFacebookRequestsRetrieved - requestsAmount " + requestsAmount);
		for (int i = 0; i < requestsAmount; i++) {
			JSONNode data = JSON.Parse(resultAsJson["data"][i]["data"].Value);
			Dictionary<string, object> info = new Dictionary<string, object>();
			info["action"] = data["action"].Value;
			info["type"] = data["type"].Value;
			info["item"] = data["item"].Value;
			info["amount"] = data["amount"].AsInt;
			JSONNode from = resultAsJson["data"][i]["from"];
			Dictionary<string, string> fromDic = new Dictionary<string, string>();
			fromDic["name"] = from["name"].Value;
			fromDic["id"] = from["id"].Value;
			JSONNode to = resultAsJson["data"][i]["to"];
			Dictionary<string, string> toDic = new Dictionary<string, string>();
			toDic["name"] = to["name"].Value;
			toDic["id"] = to["id"].Value;
			string date = resultAsJson["data"][i]["created_time"].Value;
			Debug.Log("Date: " + date);
			// ParseExact throws a FormatException when created_time does not match this pattern.
			PuzzleFacebookRequest pfr = new PuzzleFacebookRequest(resultAsJson["data"][i]["id"].Value, resultAsJson["data"][i]["message"].Value, data: info, from: fromDic, to: toDic, creationDate: DateTime.ParseExact(date, "yyyy-MM-ddTHH:mm:sszzz", null));
			// Entries sent by the current player, or with any other action, join neither list.
			if (pfr.data["action"].ToString() == "REQUEST" && FB.UserId != pfr.from["id"]) {
				facebookRequests.Add(pfr);
			}
			else if (pfr.data["action"].ToString() == "REPLY" && FB.UserId != pfr.from["id"]) {
				facebookReplies.Add(pfr);
			}
			// Every sender gets a cache slot and so an avatar download, including the current
			// player and senders of skipped entries.
			if (!friendsAvatar.ContainsKey(pfr.from["id"])) {
				friendsAvatar.Add(pfr.from["id"], null);
			}
		}
		GetFriendsAvatar();
	}

	public void GetFriendsAvatar() {
		// All downloads start before any finishes, because GetFriendAvatar yields before it
		// touches the counter or the dictionary; that also keeps the dictionary unchanged while
		// its keys are enumerated.
		friendsAvatarToRetrieve = 0;
		foreach (var key in friendsAvatar.Keys) {
			if (friendsAvatar[key] == null) {
				friendsAvatarToRetrieve++;
				StartCoroutine(GetFriendAvatar(key));
			}
		}

		// With nothing to download, the ready event and the panel hide happen here instead of in
		// GetFriendAvatarCallback.
		if (friendsAvatarToRetrieve == 0) {
			if (OnFacebookRequestsReady != null) {
				OnFacebookRequestsReady();
			}
			DisableLoadingPanel();
		}
	}

	IEnumerator GetFriendAvatar(string friendId) {
		var url = new WWW("https://graph.facebook.com/" + friendId + "/picture?type=large");
		Texture2D avatar = new Texture2D(128, 128, TextureFormat.RGB24, false);

		yield return url;

		url.LoadImageIntoTexture(avatar);
		friendsAvatar[friendId] = avatar;

		GetFriendAvatarCallback();
	}

	void GetFriendAvatarCallback() {
		friendsAvatarToRetrieve--;
		if (friendsAvatarToRetrieve <= 0) {
			if (OnFacebookRequestsReady != null) {
				OnFacebookRequestsReady();
			}
			DisableLoadingPanel();
		}
	}

	public void ReplyToRequest(PuzzleFacebookRequest pfr, bool ignoreLoading = false) {
		ignoreLoadingPanel = ignoreLoading;
		Debug.Log("ReplyToRequest");
		// The reply copies the request data with action set to REPLY, keeps the request id and
		// swaps sender and recipient; once it is sent, the original request is deleted.
		Dictionary<string, object> requestData = new Dictionary<string, object>(pfr.data);
		requestData["action"] = "REPLY";
		PuzzleFacebookRequest pfrReply = new PuzzleFacebookRequest(pfr.id, title: "Aquí tienes lo que me pediste", message: "-", data: requestData, from: new Dictionary<string, string>(pfr.to), to: new Dictionary<string, string>(pfr.from), callback: delegate (FBResult result) {
			Debug.Log("OnRequestReplied");
			DisableLoadingPanel();
			DeleteRequestOrReply(pfr, null);
		});
		// Passes no flag, so SendFBRequest resets ignoreLoadingPanel to false and the panel shows.
		SendFBRequest(pfrReply);
	}

	public void RedeemReply(PuzzleFacebookRequest pfr, bool ignoreLoading = false) {
		ignoreLoadingPanel = ignoreLoading;
		Debug.Log("RedeemReply: " + pfr.data["item"]);
		// With no replies left for today, nothing is deleted or redeemed. Otherwise the cloud task
		// runs only after the deletion succeeds, with the amount parsed back to an int.
		if (PlayerManager.instance.userTeam.todayRemainingFBReplies <= 0) {
			Debug.LogWarning("RedeemReply - todayRemainingFBReplies <= 0");
			return;
		}
		DeleteRequestOrReply(pfr, delegate(bool deleted) {
			Debug.Log("OnDeleteRequestOrReply: " + deleted);
			if (deleted) {
				EnableLoadingPanel();
				ParseManager.instance.CallTask("RedeemFacebookReply", new Dictionary<string, object>() { {"itemId", pfr.data["item"].ToString()}, {"amount", int.Parse(pfr.data["amount"].ToString())} }, OnReplyRedeemed, false, 0);
			}
		});
	}

	void OnReplyRedeemed(Dictionary<string, object> result) {
		// faulted is read through its string form. Only a successful result replaces the team
		// object and refreshes the top panel, while the panel hide and the ready event always
		// happen.
		if (!Boolean.Parse(result["faulted"].ToString())) {
			PlayerManager.instance.userTeam.parseObject = result["userTeam"] as Parse.ParseObject;
			TopPanelHandler.instance.UpdateValues();
		}
		DisableLoadingPanel();
		if (OnFacebookRequestsReady != null) {
			OnFacebookRequestsReady();
		}
	}

	public void DeleteRequestOrReply(PuzzleFacebookRequest pfr, Action<bool> onDeletedRequest = null, bool ignoreLoading = false) {
		ignoreLoadingPanel = ignoreLoading;
		EnableLoadingPanel();
		FacebookManager.instance.DeleteFBUnitySDKRequest(pfr, delegate (bool deleted) {
			if (deleted) {
				// An entry sits in at most one list, so replies are checked first. The callback
				// and ready event fire only when the deletion is reported, but the panel is hidden
				// either way.
				if (facebookReplies.Contains(pfr)) {
					facebookReplies.Remove(pfr);
				}
				else if (facebookRequests.Contains(pfr)) {
					facebookRequests.Remove(pfr);
				}
				if (onDeletedRequest != null) {
					onDeletedRequest(deleted);
				}
				if (OnFacebookRequestsReady != null) {
					OnFacebookRequestsReady();
				}
			}
			DisableLoadingPanel();
		});
	}

	#endregion

	public void EnableLoadingPanel() {
		if (!ignoreLoadingPanel) {
			loadingPanel.SetActive(true);
		}
	}

	public void DisableLoadingPanel() {
		if (!ignoreLoadingPanel) {
			loadingPanel.SetActive(false);
		}
	}

	public void OnFBRequestSent(FBResult fbResult) {
		Debug.Log("OnFBResultSent");
		DisableLoadingPanel();
	}
}

/// <summary>
/// Sender and recipient maps hold name and id keys, and the data map holds action, type, item and
/// amount; a callback is set here only for replies.
/// </summary>
[Serializable]
public class PuzzleFacebookRequest {
	public string id, title, message;
	public Dictionary<string, string> from, to;
	public Dictionary<string, object> data;
	public DateTime creationDate;
	public FacebookDelegate callback;

	public PuzzleFacebookRequest() {}
	public PuzzleFacebookRequest(string id, string title = "", string message = "", Dictionary<string, object> data = null, Dictionary<string, string> from = null, Dictionary<string, string> to = null, DateTime creationDate = new DateTime(), FacebookDelegate callback = null) {
		this.id = id;
		this.title = title;
		this.message = message;
		this.data = data;
		this.from = from;
		this.to = to;
		this.creationDate = creationDate;
		this.callback = callback;
	}
	public string jsonData {
		get { 
			return Json.Serialize(data); 
		}
	}
}
