using UnityEngine;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;

/// <summary>
/// Facebook through the Unity SDK: log-in with the user's id, e-mail and location, invitations,
/// and the app requests that carry gifts between friends.
/// </summary>
public class FacebookManager : MonoBehaviour
{
	public static FacebookManager instance;

	public delegate void ExternalCustomDelegateBool(bool result);
	public delegate void ExternalCustomDelegateInt(int result);

	public enum LoginType { UnitySDK }

	public string id;
	public string email;
	public string location;

	public bool facebookLoginStatus { get { return FB.IsLoggedIn && !string.IsNullOrEmpty(id); } }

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
	}

	/// <summary>
	/// Initialises the SDK when needed, logs in and reads the user's data before calling back.
	/// </summary>
	public void FBLogin(ExternalCustomDelegateBool callback, LoginType type)
	{
		if (!FB.IsInitialized)
		{
			FB.Init(delegate { Login(callback); });
		}
		else
		{
			Login(callback);
		}
	}

	void Login(ExternalCustomDelegateBool callback)
	{
		FB.Login("email,user_location,user_friends", delegate (FBResult result) {
			if (!FB.IsLoggedIn)
			{
				callback(false);
				return;
			}
			FB.API("/me?fields=id,email,location", HttpMethod.GET, delegate (FBResult me) {
				Dictionary<string, object> data = string.IsNullOrEmpty(me.Error) ? Json.Deserialize(me.Text) as Dictionary<string, object> : null;
				if (data != null)
				{
					id = data["id"].ToString();
					email = data.ContainsKey("email") ? data["email"].ToString() : string.Empty;
					Dictionary<string, object> place = data.ContainsKey("location") ? data["location"] as Dictionary<string, object> : null;
					location = place != null ? place["name"].ToString() : string.Empty;
				}
				callback(data != null);
			});
		});
	}

	/// <summary>
	/// Invites friends to the game; the callback gets how many were invited.
	/// </summary>
	public void FBRequest(ExternalCustomDelegateInt callback, LoginType type)
	{
		FB.AppRequest(I2.Loc.ScriptLocalization.Get("¡Ven a jugar a Liga Puzzle conmigo!"), null, string.Empty, null, string.Empty,
			I2.Loc.ScriptLocalization.Get("Invita a tus amigos"), delegate (FBResult result) {
			Dictionary<string, object> data = string.IsNullOrEmpty(result.Error) ? Json.Deserialize(result.Text) as Dictionary<string, object> : null;
			List<object> to = data != null && data.ContainsKey("to") ? data["to"] as List<object> : null;
			callback(to != null ? to.Count : 0);
		});
	}

	/// <summary>
	/// Sends the request to its addressee, or lets the user pick friends when it has none.
	/// </summary>
	public void FBUnitySDKRequest(PuzzleFacebookRequest pfr)
	{
		FB.AppRequest(pfr.message, null, string.Empty, pfr.to != null ? new string[] { pfr.to["id"] } : null, pfr.jsonData, pfr.title, pfr.callback);
	}

	public void RetrieveFBUnitySDKRequests(FacebookDelegate callback)
	{
		FB.API("/me/apprequests", HttpMethod.GET, callback);
	}

	public void DeleteFBUnitySDKRequest(PuzzleFacebookRequest pfr, ExternalCustomDelegateBool callback)
	{
		FB.API("/" + pfr.id, HttpMethod.DELETE, delegate (FBResult result) {
			if (callback != null)
			{
				callback(string.IsNullOrEmpty(result.Error));
			}
		});
	}
}
