/*
 * Singleton that applies game-wide settings at start-up, records screen size and quality, picks
 * the interface language, wipes saved player data and reads tutorial completion flags. Awake sets
 * the frame rate and sleep timeout, then classifies the screen. The language lookup queries
 * Facebook, while the tutorial checks read the tutorialFlags map of the current Parse user, some
 * after checking PlayerPrefs first.
 */
using UnityEngine;
using Parse;
using Facebook;
using System.Collections.Generic;
using SimpleJSON;
using System;
using I2.Loc;
using Facebook.MiniJSON;

public class GlobalManager : MonoBehaviour {

	// Global manager singleton
	public static GlobalManager instance;

	// Device parameters
	public enum DeviceAspectRatio {
		None,
		Aspect16_9,
		Aspect16_10,
		Aspect3_2,
		Aspect4_3
	}

	public enum DeviceScreenQuality {
		Sd,
		Hd
	}

	public DeviceScreenQuality currentScreenQuality = DeviceScreenQuality.Hd;
	public DeviceAspectRatio currentAspectRatio;
	public Vector2 aspectRatio;
	public int screenHeight;
	public int screenWidth;
	public float dpi;
	public Vector2 webPlayerResolution;

	//Development parameters
	bool deleteLocalData = false;

	//Game variables
	public bool isPlayingSingleplayer;
	public bool isPlayingMultiplayer;
	public bool isPlayingTutorial;
	public bool showMenuTutorial;
	public bool isTesting;
	public bool autoLogin = true;
	public bool isFirstExecution = true;
	public bool showRatePopUp;
	public bool offerChristmasHasBeenShowed;

	// Awake function from Unity's MonoBehavior
	void Awake() {
		if (deleteLocalData) {
			DeleteLocalData();
		}
		if (instance != null) {
			Destroy(gameObject);
		}
		else {
			instance = this;
		}
		// Runs even on a copy about to be destroyed, because Destroy only takes effect at the end
		// of the frame.
		SetGlobalGameConfiguration();
	}

	#region Global game configuration methods

	// Setting the global game configuration
	void SetGlobalGameConfiguration() {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;
		SetScreenDeviceParameters();
	}

	public void SetDefaultFacebookLanguage() {
		
		Debug.Log("I2 Language: " + PlayerPrefs.GetString("I2 Language", "Not found"));
		// A stored choice wins and no Facebook call is made, so the Facebook locale is only
		// consulted until a language has been saved.
		if (PlayerPrefs.HasKey("I2 Language")) {
			LocalizationManager.CurrentLanguage = PlayerPrefs.GetString("I2 Language");
			return;
		}

		string language = "Spanish";
		FB.API("/me?fields=locale", HttpMethod.GET, fbResult => {
			Debug.Log("Facebook locale: " + fbResult.Text);
			JSONNode result = JSON.Parse(fbResult.Text);
			language = result["locale"];

			// Only the first two letters of the locale count, so fr_FR gives French, and unlisted
			// languages fall back to English. Nothing is applied or stored unless
			// LocalizationManager has that language.
			switch (language.Substring(0, 2).ToLower()) {
				case "es":
					language = "Spanish";
					break;
				case "en":
					language = "English";
					break;
				case "fr":
					language = "French";
					break;
				case "de":
					language = "German";
					break;
				case "it":
					language = "Italian";
					break;
				case "pt":
					language = "Portuguese";
					break;
				default:
					language = "English";
					break;
			}
			Debug.Log("Facebook language: " + language);
			if (LocalizationManager.HasLanguage(language, true, true)) {
				LocalizationManager.CurrentLanguage = language;
				PlayerPrefs.SetString("I2 Language", language);
			}
		});
	}

	// Setting screen device parameters
	void SetScreenDeviceParameters() {
		// Height is fixed at 1920 and width is scaled to the real screen's proportions with
		// integer division, e.g. a 1536 by 2048 screen gives 1536*1920/2048 = 1440.
		screenHeight = 1920;
		screenWidth = (Screen.width * screenHeight) / Screen.height;
		aspectRatio = AspectRatio.GetAspectRatio(screenWidth, screenHeight, false);
		dpi = Screen.dpi;
		// The enum names put the long side first while the checked pairs have it in y, so 9 by 16
		// maps to Aspect16_9; 5 by 8 is the same ratio as 10 by 16 and also maps to Aspect16_10.
		if (aspectRatio.x == 2 && aspectRatio.y == 3) {
			currentAspectRatio = DeviceAspectRatio.Aspect3_2;
		}
		else if (aspectRatio.x == 3 && aspectRatio.y == 4) {
			currentAspectRatio = DeviceAspectRatio.Aspect4_3;
		}
		else if (aspectRatio.x == 10 && aspectRatio.y == 16) {
			currentAspectRatio = DeviceAspectRatio.Aspect16_10;
		}
		else if (aspectRatio.x == 5 && aspectRatio.y == 8) {
			currentAspectRatio = DeviceAspectRatio.Aspect16_10;
		}
		else if (aspectRatio.x == 9 && aspectRatio.y == 16) {
			currentAspectRatio = DeviceAspectRatio.Aspect16_9;
		}
		else {
			currentAspectRatio = DeviceAspectRatio.None;
		}
		// Below 150 dpi counts as Sd; Unity reports 0 when the density is unknown, which also
		// gives Sd.
		if (dpi < 150) {
			currentScreenQuality = DeviceScreenQuality.Sd;
		}
		else {
			currentScreenQuality = DeviceScreenQuality.Hd;
		}
	}

	public void DeleteLocalData() {
	}

	/// <summary>
	/// Removes stored login data and alignments, deletes the ES2 save files and clears the
	/// in-memory team, players, leagues and login type.
	/// </summary>
	public void CleanUserData() {
		PlayerPrefs.DeleteKey("login_type");
		PlayerPrefs.DeleteKey("guest_username");
		PlayerPrefs.DeleteKey("guest_password");
		PlayerPrefs.DeleteKey("email_username");
		PlayerPrefs.DeleteKey("email_session");
		PlayerPrefs.DeleteKey("alignmentRed");
		PlayerPrefs.DeleteKey("alignmentBlue");
		PlayerPrefs.DeleteKey("alignmentPurple");
		PlayerPrefs.DeleteKey("alignmentYellow");
		PlayerPrefs.DeleteKey("alignmentGreen");
		ES2.Delete("achievements_info");
		AchievementManager.Instance.mastersLoaded = false;
		ES2.Delete("achievements");
		ES2.Delete("team");
		ES2.Delete("userplayers");
		ES2.Delete("news");
		// Moves the last daily reward request one day ahead of now.
		DailyRewardManager.instance.lastTimeRequested = DateTime.Now.AddDays(1);
		PlayerManager.instance.userTeam = null;
		PlayerManager.instance.userPlayers.Clear();
		LeagueManager.instance.oldPvELeague = null;
		LeagueManager.instance.newPvELeague = null;
		LoginManager.instance.currentLoginType = LoginManager.LoginType.None;
		// The key was deleted above and is written again here, so login_type exists afterwards
		// holding 0.
		PlayerPrefs.SetInt("login_type", 0);
		PlayerPrefs.DeleteKey("DeviceNumber");
	}

	/// <summary>
	/// Uses only the server-side tutorialFlags map. A missing map or key means not completed, and a
	/// value that is not a boolean string makes bool.Parse throw.
	/// </summary>
	public bool IsMatchTutorialCompleted() {
		bool masterFound = false;
		Dictionary<string, object> d;
		if (!masterFound && ((ParseObject) ParseManager.instance.parseUser).TryGetValue("tutorialFlags", out d)) {
			masterFound = d.ContainsKey("matchTutorialMade") && bool.Parse(d["matchTutorialMade"].ToString());
		}
		return masterFound;
	}

	public bool IsMainMenuTutorialCompleted() {
		bool masterFound = false;
		Dictionary<string, object> d;
		if (!masterFound && ParseManager.instance.parseUser.TryGetValue("tutorialFlags", out d)) {
			return d.ContainsKey("mainMenuTutorialMade") && bool.Parse(d["mainMenuTutorialMade"].ToString());
		}
		return masterFound;
	}

	public bool IsAlbumTutorialCompleted() {
		// A positive local PlayerPrefs value is enough; only otherwise is the server flag read.
		bool masterFound = PlayerPrefs.HasKey("albumTutorialMade") && PlayerPrefs.GetInt("albumTutorialMade") > 0;
		Dictionary<string, object> d;
		if (!masterFound && ParseManager.instance.parseUser.TryGetValue("tutorialFlags", out d)) {
			return d.ContainsKey("albumTutorialMade") && bool.Parse(d["albumTutorialMade"].ToString());
		}
		return masterFound;
	}

	public bool IsAlignmentTutorialCompleted() {
		// Same local-then-server order as IsAlbumTutorialCompleted.
		bool masterFound = PlayerPrefs.HasKey("alignmentTutorialMade") && PlayerPrefs.GetInt("alignmentTutorialMade") > 0;
		Dictionary<string, object> d;
		if (!masterFound && ParseManager.instance.parseUser.TryGetValue("tutorialFlags", out d)) {
			return d.ContainsKey("alignmentTutorialMade") && bool.Parse(d["alignmentTutorialMade"].ToString());
		}
		return masterFound;
	}
	#endregion
}
