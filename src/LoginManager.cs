/*
 * Runs the app's guest, email and Facebook sign-in over ParseManager and the AlleRoAPI singleton,
 * then a fixed chain of server checks that picks the first menu panel. Each public entry method
 * stores the caller's callback in one of three fields and starts an async call. The completion
 * handlers all end in OnLogin, which saves the login type, device and session data, fires at most
 * one stored callback and clears all three. After a successful login, the nickname, team, player,
 * league, match, news, achievement and login-date steps run in sequence, each started by the
 * previous one's completion.
 */
using UnityEngine;
using System.Collections;
using System;
using Parse;
using System.Collections.Generic;

public class LoginManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first copy to wake. Later copies destroy their GameObject, so other code always
	/// reaches the first one through this field.
	/// </summary>
	public static LoginManager instance;

	private PushNotificationsAndroid pushNotifications;

	public enum LoginType
	{
		None,
		Guest,
		Email,
		Facebook
	}

	/// <summary>
	/// Restored in Start when auto-login is on. OnUserHasNicknameChecked reads it to send a user
	/// without a nickname to the Facebook registration popup or to the manager creation popup.
	/// </summary>
	public LoginType currentLoginType;

	/// <summary>
	/// Kept from the last email call so OnCheckLFPDBUser can retry as a sign-up with the same
	/// values. OnLogin writes username to PlayerPrefs after every successful login, whatever the
	/// login type.
	/// </summary>
	public string username,
				  password;

	public CustomPanel customizeShieldPanel;
	public CustomPanel homePanel;
	public CustomPanel dailyRewardPanel;

	public CustomPopUp loadingPopup;
	public CustomPopUp managerCreationPopup;
	public CustomPopUp teamCreationPopup;
	public CustomPopUp termsAndConditionsPopup;
	
	public CustomPopUp registerFacebookUserPopup;

	//Callbacks
	public FacebookManager.ExternalCustomDelegateBool onFacebookLoginCallback;
	/// <summary>
	/// OnLogin fires only one of the three callbacks, checking sign-up first, then login, then
	/// Facebook, and clears all of them afterwards.
	/// </summary>
	public ParseManager.ExternalCustomDelegateBool onParseSignUpCallback;
	public ParseManager.ExternalCustomDelegateBool onParseLoginCallback;

	public Action onTeamChecked;

	void Awake()
	{
		if(instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
		}
	}


	// Use this for initialization
	void Start ()
	{
		if(GlobalManager.instance.autoLogin && PlayerPrefs.HasKey("login_type"))
		{
			// The saved int maps to the enum by declaration order: 0 None, 1 Guest, 2 Email, 3
			// Facebook. Reordering the enum would change what already saved values mean.
			currentLoginType = (LoginType) Enum.ToObject(typeof(LoginType), PlayerPrefs.GetInt("login_type"));
		}
	}

	public void ChangeLoginType(LoginType to)
	{
		currentLoginType = to;
		
		// Saved locally for Start on the next launch and also on the Parse user. That save is
		// started without waiting for it.
		PlayerPrefs.SetInt("login_type", (int) to);

		if(ParseManager.instance.parseUser.ContainsKey("loginType"))
		{
			ParseManager.instance.parseUser["loginType"] = currentLoginType.ToString();
		}
		else
		{
			ParseManager.instance.parseUser.Add("loginType", currentLoginType.ToString());
		}

		ParseManager.instance.parseUser.SaveAsync();
	}

#region Guest

	public void GuestSignUp(string name, ParseManager.ExternalCustomDelegateBool callback)
	{
		// The account name is the given name followed by a new GUID, so "Ana" becomes "Ana" plus
		// 36 GUID characters. The password is a second GUID, and both are stored so GuestLogin can
		// sign in again later.
		string user = name + Guid.NewGuid();
		string pass = Guid.NewGuid().ToString();

		PlayerPrefs.SetString("guest_username", user);
		PlayerPrefs.SetString("guest_password", pass);

		// A null callback leaves any callback already stored in place.
		if(callback != null)
		{
			onParseSignUpCallback = callback;
		}

		ParseManager.instance.ParseSignUp(user, pass, OnGuestSignUp);
	}

	public void GuestLogin(ParseManager.ExternalCustomDelegateBool callback)
	{
		string user, pass;

		user = PlayerPrefs.GetString("guest_username");
		pass = PlayerPrefs.GetString("guest_password");

		if(callback != null)
		{
			onParseLoginCallback = callback;
		}

		ParseManager.instance.ParseLogin(user, pass, OnGuestLogin);
	}

#endregion

#region Email

	public void EmailSignUp(string email, string password, ParseManager.ExternalCustomDelegateBool callback)
	{
		if(callback != null)
		{
			onParseSignUpCallback = callback;
		}

		username = email;
		this.password = password;

		// The email serves as both username and email. Completion goes to OnEmailSignUp, which has
		// no fallback on failure.
		ParseManager.instance.ParseSignUp(email, password, email, OnEmailSignUp);
	}

	public void EmailLogin(string email, string password, ParseManager.ExternalCustomDelegateBool callback)
	{
		if(callback != null)
		{
			onParseLoginCallback = callback;
		}

		username = email;
		this.password = password;

		// A failed login is not final: OnParseEmailLogin then asks the AlleRoAPI service about the
		// email.
		ParseManager.instance.ParseLogin(email, password, OnParseEmailLogin);
	}

	public void EmailSessionLogin(string email, string sessionToken, ParseManager.ExternalCustomDelegateBool callback)
	{
		if(callback != null)
		{
			onParseLoginCallback = callback;
		}

		username = email;

		// A stored session logs in as a sign-up does: no accounts-service check on failure.
		ParseManager.instance.ParseLoginWithSession(sessionToken, OnEmailSignUp);
	}
	
#endregion

#region Facebook

	public void FacebookLogin(FacebookManager.ExternalCustomDelegateBool loginCallback)
	{
		if(loginCallback != null)
		{
			onFacebookLoginCallback = loginCallback;
		}

		// With a live Facebook session the SDK login is skipped. The AlleRoAPI call starts at once
		// with the id, location and email FacebookManager already holds.
		if(FB.IsLoggedIn)
		{
			Debug.Log("Facebook is logged in, trying to login in BRIBERIX...");
			Singleton<AlleRoAPI>.Instance.FacebookLogin(OnBRIBERIXFacebookLogin,
											 FacebookManager.instance.id,
				  							 "ND",
				  							 "ND",
				  							 FacebookManager.instance.location,
				  							 FacebookManager.instance.email,
				  							 true,
				  							 true,
				  							 true);
			
		}
		else
		{
			Debug.Log("Facebook is NOT logged in, trying to login...");
			FacebookManager.instance.FBLogin(OnFacebookLogin, FacebookManager.LoginType.UnitySDK);
		}
	}

	void OnFacebookUserDataReceived(bool b)
	{
		if(b)
		{
			Singleton<AlleRoAPI>.Instance.FacebookLogin(OnBRIBERIXFacebookLogin,
											 FacebookManager.instance.id,
				  							 "ND",
				  							 "ND",
				  							 FacebookManager.instance.location,
				  							 FacebookManager.instance.email,
				  							 true,
				  							 true,
				  							 true);
		}
	}

	void OnBRIBERIXFacebookLogin(int apiResponse)
	{
		// Codes 0 and 1 both continue to the Parse Facebook login. Any other code reports false
		// through the Facebook callback only and never reaches OnLogin.
		switch(apiResponse)
		{
			case 0:
				ParseManager.instance.ParseLoginWithFacebook(OnParseFacebookLogin);
				break;
			case 1:
				ParseManager.instance.ParseLoginWithFacebook(OnParseFacebookLogin);
				break;
			default:
				if(onFacebookLoginCallback != null)
				{
					onFacebookLoginCallback(false);
				}
				break;
		}
	}

	void OnFacebookLogin(bool logged)
	{
		if(logged)
		{
			Singleton<AlleRoAPI>.Instance.FacebookLogin(OnBRIBERIXFacebookLogin,
											 FacebookManager.instance.id,
				  							 "ND",
				  							 "ND",
				  							 FacebookManager.instance.location,
				  							 FacebookManager.instance.email,
				  							 true,
				  							 true,
				  							 true);
		}
		else if(onFacebookLoginCallback != null)
		{
			onFacebookLoginCallback(logged);
		}
	}

	void OnParseFacebookLogin(bool logged)
	{
		if(logged)
		{
			// The login type is saved before the user record is filled with Facebook data and
			// pending Facebook requests are fetched. OnLogin runs on both outcomes.
			ChangeLoginType(LoginType.Facebook);
			ParseManager.instance.UpdateParseUserDataWithFacebookLocalInformation();
			
			FacebookRequestsManager.instance.RetrieveFacebookRequests(true);
			
		}

		OnLogin(logged);
	}
				  
	
#endregion

	void OnGuestSignUp(bool logged)
	{
		if(logged)
		{
			ChangeLoginType(LoginType.Guest);
		}

		OnLogin(logged);
	}

	void OnParseEmailLogin(bool logged)
	{
		if(logged)
		{
			ChangeLoginType(LoginType.Email);
			OnLogin(logged);
		}
		else
		{
			// Covers an email the AlleRoAPI service knows but Parse rejected. The answer goes to
			// OnCheckLFPDBUser, which reuses the email kept in username.
			Singleton<AlleRoAPI>.Instance.CheckDBVerifiedUser(OnCheckLFPDBUser, username);	
		}
	}


	void OnCheckLFPDBUser(bool isBRIBERIXUser)
	{
		if(isBRIBERIXUser)
		{
			// Retries as a sign-up with a null callback, so the callback stored by EmailLogin
			// stays in place and is the one OnLogin finally calls.
			EmailSignUp(username, password, null);
		}
		else
		{
			OnLogin(false);
		}
	}

	void OnEmailSignUp(bool logged)
	{
		if(logged)
		{
			ChangeLoginType(LoginType.Email);
		}

		OnLogin(logged);
	}
	
	void OnGuestLogin(bool logged)
	{
		if(logged)
		{
			ChangeLoginType(LoginType.Guest);
		}
		
		OnLogin(logged);
	}

	void OnLogin(bool isLogged)
	{
		if(isLogged)
		{
			#region On any login

			// Requested once per install, because OnDeviceNumberAssigned stores the number under
			// this key and later logins then skip the call.
			if(!PlayerPrefs.HasKey("DeviceNumber"))
				ParseManager.instance.CallTask("AssignDeviceNumber", 
											   new Dictionary<string, object>(), 
											   OnDeviceNumberAssigned,
				                               true);

			SavePushDeviceId();

			PlayerPrefs.SetString("email_username", username);
			PlayerPrefs.SetString("email_session", ParseManager.instance.parseUser.SessionToken);
			// Keeps the email and the current session token and drops any saved password key.
			PlayerPrefs.DeleteKey("email_password");

			new UserParseClass(ParseManager.instance.parseUser);
			// Starts the post-login chain. It runs alongside the callback fired below, not after
			// it.
			CheckIfUserHasNickname();
			#endregion
		}

		if(onParseSignUpCallback != null)
		{
			onParseSignUpCallback(isLogged);
		}
		else if(onParseLoginCallback != null)
		{
			onParseLoginCallback(isLogged);
		}
		else if(onFacebookLoginCallback != null)
		{
			onFacebookLoginCallback(isLogged);
		}
		
		// Cleared on every result, success or failure, so the next login starts with no stored
		// callback.
		onParseSignUpCallback = null;
		onParseLoginCallback = null;
		onFacebookLoginCallback = null;
	}

	void SavePushDeviceId()
	{
		Debug.Log("SavePushDeviceId: " + PushManager.instance.GetPushToken());
		Dictionary<string, object> d = new Dictionary<string, object>();
		d.Add("deviceId", PushManager.instance.GetPushToken());

		ParseManager.instance.CallTask("SaveRegisteredDevice", d, OnPushTokenSaved, false);
	}

	void SaveLoginDate()
	{
		ParseManager.instance.CallTask("RegisterLoginDate", new Dictionary<string, object>(), OnLoginDateSaved, false);
	}

	void OnLoginDateSaved(Dictionary<string, object> d)
	{
		// Task results carry faulted and completed flags as strings. Unless the result is not
		// faulted and completed, nothing happens here and no panel opens.
		if(!bool.Parse(d["faulted"].ToString()))	
		{
			if(bool.Parse(d["completed"].ToString()))
			{
				DailyRewardManager.instance.CheckDailyReward(d["rewards"] as Dictionary<string, object>);
				// Replaces the local user and team object with the records the server returned.
				ParseManager.instance.parseUser = d["user"] as ParseUser;
				PlayerManager.instance.userTeam.parseObject = d["team"] as ParseObject;
				GlobalManager.instance.showRatePopUp = bool.Parse(d["showRate"].ToString());
				OnAllCheckingsMade ();
			}
		}
	}

	void OnDeviceNumberAssigned(Dictionary<string, object> d)
	{
		if(!bool.Parse(d["faulted"].ToString()))	
		{
			if(bool.Parse(d["completed"].ToString()))
			{
				int deviceNumber = int.Parse(d["deviceNumber"].ToString());
				PlayerPrefs.SetInt("DeviceNumber", deviceNumber);
			}
		}
	}

	void OnPushTokenSaved(Dictionary<string, object> t)
	{

	}

	#region

	void CheckIfUserHasNickname()
	{
		ParseManager.instance.CallTask("CheckIfUserHasNickname", new Dictionary<string, object>(), OnUserHasNicknameChecked, true);
	}

	void OnUserHasNicknameChecked(Dictionary<string, object> result)
	{
		if (!bool.Parse (result ["faulted"].ToString()))	
		{
			// data says whether the user has a nickname. If so, the query for a Team row pointing
			// at this user decides the next step.
			if (bool.Parse(result["data"].ToString()))	
			{
				ParseManager.instance.DoFirstQuery (ParseManager.instance.GetQueryForClass ("Team").WhereEqualTo ("user", ParseObject.CreateWithoutData ("_User", ParseManager.instance.parseUser.ObjectId)), CheckIfTeamExists, false);
			}
			else
			{
				// A user without a nickname leaves the chain here for a creation popup. Facebook
				// users get the registration popup instead.
				if(currentLoginType == LoginType.Facebook)
				{
					MenuManager.instance.Back();
					MenuManager.instance.MoveToPanel(registerFacebookUserPopup);
				}
				else
				{
					MenuManager.instance.Back();
					MenuManager.instance.MoveToPanel(managerCreationPopup);
				}
			}
		}
	}

	void CheckIfTeamExists(IEnumerable<ParseObject> results)
	{
		if(results != null)
		{
			using(IEnumerator<ParseObject> em = results.GetEnumerator())
			{
				// Only the first result is read: a non-null Current after one MoveNext means a
				// team exists.
				em.MoveNext();
				OnTeamChecked(em.Current == null? false : true);
			}
		}
	}

	void OnTeamChecked(bool teamExists)
	{
		if(!teamExists)
		{
			MenuManager.instance.Back();
			MenuManager.instance.MoveToPanel(teamCreationPopup);
		}
		else
		{
			// The chain continues to leagues, fast and regular PvP matches, news, achievements and
			// finally the login date.
			PlayerManager.instance.UpdatePlayers(OnTeamAndPlayersUpdated);
		}
	}

	void OnTeamAndPlayersUpdated()
	{
		if(onTeamChecked != null)
		{
			onTeamChecked();
		}
		LeagueManager.instance.UpdateLeagues(OnLeagueUpdate);
	}

	void OnLeagueUpdate()
	{
		MatchManager.instance.CheckUserPvPFastMatches(PlayerManager.instance.userTeam.ObjectId, OnUserPvPFastMatchesChecked);
	}

	void OnUserPvPFastMatchesChecked()
	{
		MatchManager.instance.CheckUserPvPMatches(PlayerManager.instance.userTeam.ObjectId, OnUserPvPMatchesChecked);
	}

	void OnUserPvPMatchesChecked()
	{
		NewsManager.Instance.UpdateNews(UpdateAchievements);
	}

	void UpdateAchievements()
	{
		// Runs as a coroutine on this component and calls SaveLoginDate when it finishes.
		StartCoroutine(AchievementManager.Instance.UpdateAchievements(SaveLoginDate));
	}

	void OnAllCheckingsMade()
	{
		// Routing order: a team with no shield goes to shield customization. Otherwise an
		// unfinished match tutorial sets the tutorial match type and loads scene index 2.
		// Otherwise a pending daily reward opens its panel, and in every other case the home panel
		// opens.
		if(PlayerManager.instance.userTeam.shield == null)
		{
			MenuManager.instance.MoveToPanel(customizeShieldPanel);
		}
		else
		{
			if(!GlobalManager.instance.IsMatchTutorialCompleted())
			{
				MatchManager.instance.matchType = MatchManager.MatchType.tutorial;
				Application.LoadLevel(2);
			}
			else
			{
				if(DailyRewardManager.instance.hasDailyRewardToCollect)
				{
					MenuManager.instance.MoveToPanel(dailyRewardPanel);
				}
				else
				{
					MenuManager.instance.MoveToPanel(homePanel);
				}
			}
		}
	}

	#endregion
}
