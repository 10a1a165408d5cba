/*
 * Builds and shows the end-of-match summary for the player's team against the opponent: shields,
 * reward, names, points, goals and per-combo counts, plus an animated win, loss or draw banner.
 * Enable drives the flow: SetShieldTextures, then SetValues (which calls SetRewardValues and
 * SetEndMatchMessage), then activation and an interstitial ad. The winner is decided by goals
 * first and by points only when goals are level. Label text written by SetValues is later read
 * back and parsed, both for the combo colouring and for the Facebook post. So
 * ShareResultInFacebook gives a meaningful result only after SetValues has run. The Facebook path
 * shows a loading overlay that only its login-failure and feed callbacks hide.
 */
using UnityEngine;
using System.Globalization;
using Loc = I2.Loc;

public class EndFriendlyMatchPopup : MonoBehaviour {

	/// <summary>
	/// Set by Awake, so it points at whichever popup ran Awake last.
	/// </summary>
	public static EndFriendlyMatchPopup instance;

	public UITexture textureMyShield;
	public UITexture textureOpponentShield;
	public UISprite spriteMyShield;
	public UISprite spriteOpponentShield;
	public UILabel myGoals;
	public UILabel opponentGoals;
	public UILabel matchResultMessage;
	public UILabel matchResultMessage2;
	public UILabel endingCommentLabel;

	public UILabel myTeamName;
	public UILabel myTeamPoints;
	public UILabel myTeamCombox3;
	public UILabel myTeamCombox4;
	public UILabel myTeamCombox5;
	public UILabel myTeamCombox6;
	public UILabel myTeamCombox7;
	public UILabel myTeamCombox10;
	public UILabel myTeamCombox15;

	public UILabel opponentTeamName;
	public UILabel opponentTeamPoints;
	public UILabel opponentTeamCombox3;
	public UILabel opponentTeamCombox4;
	public UILabel opponentTeamCombox5;
	public UILabel opponentTeamCombox6;
	public UILabel opponentTeamCombox7;
	public UILabel opponentTeamCombox10;
	public UILabel opponentTeamCombox15;

	public UISprite myTeamVictoryCircle;
	public UISprite opponentTeamVictoryCircle;

	public GameObject loadingPopUp;

	public UILabel reward;

	CultureInfo esES = CultureInfo.CreateSpecificCulture("es-ES");

	/// <summary>
	/// Awake hides the popup at once. It stays hidden until Enable is called, and Awake itself is
	/// not run again.
	/// </summary>
	void Awake(){
		instance = this;
		Disable ();
	}

	/// <summary>
	/// The data is filled before SetActive(true), so the first frame shown already holds this
	/// match's values. The ad request comes last, after the popup is active.
	/// </summary>
	public void Enable(){
		SetShieldTextures ();
		SetValues ();
		this.gameObject.SetActive (true);
		AdMobManager.instance.ShowIntersitial ();
	}

	public void Disable(){
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// A tutorial match shows "-". Otherwise the per-team PvP reward is used only when the match's
	/// Parse object holds both reward keys, and a Parse object without them falls back to
	/// currentMatch.moneyReward. The team is picked by matching the stored team1 ObjectId to the
	/// user's team: equal selects pvpRewardTeam1, and any other id selects pvpRewardTeam2.
	/// </summary>
	void SetRewardValues ()
	{
		if (MatchManager.instance.matchType != MatchManager.MatchType.tutorial) {
			Parse.ParseObject v_pvpMatch = GameManager.Instance.currentMatch.parseObject;
			
			if (v_pvpMatch.ContainsKey ("pvpRewardTeam1") && v_pvpMatch.ContainsKey ("pvpRewardTeam2")) {
				if (v_pvpMatch.Get<Parse.ParseObject> ("team1").ObjectId == PlayerManager.instance.userTeam.ObjectId) {					
					reward.text = Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES (v_pvpMatch.Get<int> ("pvpRewardTeam1"));
				} else {
					reward.text = Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES (v_pvpMatch.Get<int> ("pvpRewardTeam2"));
				}
			} else {
				reward.text = Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES (GameManager.Instance.currentMatch.moneyReward);
			}
		} else {
			reward.text = "-";
		}
	}

	/// <summary>
	/// Victory circles and name colours are reset to white first, so SetEndMatchMessage only has to
	/// turn on the winner's side. Stale highlights from an earlier match cannot survive a
	/// re-Enable.
	/// </summary>
	public void SetValues(){
		SetRewardValues ();
		myTeamVictoryCircle.enabled = false;
		myTeamName.color = ColorManager.baseLabelWhite;
		opponentTeamVictoryCircle.enabled = false;
		opponentTeamName.color = ColorManager.baseLabelWhite;

		myTeamName.text = GameManager.Instance.currentMatch.myTeam.name;
		myTeamPoints.text = GameManager.Instance.currentMatch.myTeamPoints.ToString ();
		myGoals.text =  GameManager.Instance.currentMatch.myTeamGoals.ToString ();
		opponentTeamName.text = GameManager.Instance.currentMatch.opponentTeam.name;
		opponentTeamPoints.text = GameManager.Instance.currentMatch.opponentTeamPoints.ToString ();
		opponentGoals.text = GameManager.Instance.currentMatch.opponentTeamGoals.ToString ();

		// Ambient music and secondary ambient sounds are stopped as soon as the results are shown.
		AudioManager.instance.M_BaseAmbientMusic.stop ();
		AudioManager.instance.StopRandomSecondaryAmbientSounds ();
		SetEndMatchMessage ();

		// The indexer needs all seven keys x3, x4, x5, x6, x7, x10 and x15 in myCombinesDic; a
		// missing key throws. Unlike the opponent's dictionary, this one is never checked for
		// null.
		myTeamCombox3.text = GameManager.Instance.currentMatch.myCombinesDic ["x3"].ToString ();
		myTeamCombox4.text = GameManager.Instance.currentMatch.myCombinesDic ["x4"].ToString ();
		myTeamCombox5.text = GameManager.Instance.currentMatch.myCombinesDic ["x5"].ToString ();
		myTeamCombox6.text = GameManager.Instance.currentMatch.myCombinesDic ["x6"].ToString ();
		myTeamCombox7.text = GameManager.Instance.currentMatch.myCombinesDic ["x7"].ToString ();
		myTeamCombox10.text = GameManager.Instance.currentMatch.myCombinesDic ["x10"].ToString ();
		myTeamCombox15.text = GameManager.Instance.currentMatch.myCombinesDic ["x15"].ToString ();

		// With no opponent combo data, every opponent count is shown as "0". The comparisons below
		// then highlight any non-zero count of the player's.
		if (GameManager.Instance.currentMatch.opponentCombinesDic != null) {
			opponentTeamCombox3.text = GameManager.Instance.currentMatch.opponentCombinesDic ["x3"].ToString ();
			opponentTeamCombox4.text = GameManager.Instance.currentMatch.opponentCombinesDic ["x4"].ToString ();
			opponentTeamCombox5.text = GameManager.Instance.currentMatch.opponentCombinesDic ["x5"].ToString ();
			opponentTeamCombox6.text = GameManager.Instance.currentMatch.opponentCombinesDic ["x6"].ToString ();
			opponentTeamCombox7.text = GameManager.Instance.currentMatch.opponentCombinesDic ["x7"].ToString ();
			opponentTeamCombox10.text = GameManager.Instance.currentMatch.opponentCombinesDic ["x10"].ToString ();
			opponentTeamCombox15.text = GameManager.Instance.currentMatch.opponentCombinesDic ["x15"].ToString ();
		} else {
			opponentTeamCombox3.text = "0";
			opponentTeamCombox4.text = "0";
			opponentTeamCombox5.text = "0";
			opponentTeamCombox6.text = "0";
			opponentTeamCombox7.text = "0";
			opponentTeamCombox10.text = "0";
			opponentTeamCombox15.text = "0";
		}

		// Each combo row is compared by parsing back the text just written, so the dictionary
		// values must render as plain integers. Example: mine 3 against opponent 1 makes mine blue
		// and the opponent white. Equal counts leave both white.
		if (int.Parse (myTeamCombox3.text) > int.Parse (opponentTeamCombox3.text)) {
			myTeamCombox3.color = ColorManager.UIBlue;
			opponentTeamCombox3.color = ColorManager.baseLabelWhite;
		}else if (int.Parse (myTeamCombox3.text) < int.Parse (opponentTeamCombox3.text)) {
			myTeamCombox3.color = ColorManager.baseLabelWhite;
			opponentTeamCombox3.color = ColorManager.UIBlue;
		}else {
			myTeamCombox3.color = ColorManager.baseLabelWhite;
			opponentTeamCombox3.color = ColorManager.baseLabelWhite;
		}


		if (int.Parse (myTeamCombox4.text) > int.Parse (opponentTeamCombox4.text)) {
			myTeamCombox4.color = ColorManager.UIBlue;
			opponentTeamCombox4.color = ColorManager.baseLabelWhite;
		}else if (int.Parse (myTeamCombox4.text) < int.Parse (opponentTeamCombox4.text)) {
			myTeamCombox4.color = ColorManager.baseLabelWhite;
			opponentTeamCombox4.color = ColorManager.UIBlue;
		}else {
			myTeamCombox4.color = ColorManager.baseLabelWhite;
			opponentTeamCombox4.color = ColorManager.baseLabelWhite;
		}

		if (int.Parse (myTeamCombox5.text) > int.Parse (opponentTeamCombox5.text)) {
			myTeamCombox5.color = ColorManager.UIBlue;
			opponentTeamCombox5.color = ColorManager.baseLabelWhite;
		}else if (int.Parse (myTeamCombox5.text) < int.Parse (opponentTeamCombox5.text)) {
			myTeamCombox5.color = ColorManager.baseLabelWhite;
			opponentTeamCombox5.color = ColorManager.UIBlue;
		}else {
			myTeamCombox5.color = ColorManager.baseLabelWhite;
			opponentTeamCombox5.color = ColorManager.baseLabelWhite;
		}

		if (int.Parse (myTeamCombox6.text) > int.Parse (opponentTeamCombox6.text)) {
			myTeamCombox6.color = ColorManager.UIBlue;
			opponentTeamCombox6.color = ColorManager.baseLabelWhite;
		}else if (int.Parse (myTeamCombox6.text) < int.Parse (opponentTeamCombox6.text)) {
			myTeamCombox6.color = ColorManager.baseLabelWhite;
			opponentTeamCombox6.color = ColorManager.UIBlue;
		}else {
			myTeamCombox6.color = ColorManager.baseLabelWhite;
			opponentTeamCombox6.color = ColorManager.baseLabelWhite;
		}

		if (int.Parse (myTeamCombox7.text) > int.Parse (opponentTeamCombox7.text)) {
			myTeamCombox7.color = ColorManager.UIBlue;
			opponentTeamCombox7.color = ColorManager.baseLabelWhite;
		}else if (int.Parse (myTeamCombox7.text) < int.Parse (opponentTeamCombox7.text)) {
			myTeamCombox7.color = ColorManager.baseLabelWhite;
			opponentTeamCombox7.color = ColorManager.UIBlue;
		}else {
			myTeamCombox7.color = ColorManager.baseLabelWhite;
			opponentTeamCombox7.color = ColorManager.baseLabelWhite;
		}

		if (int.Parse (myTeamCombox10.text) > int.Parse (opponentTeamCombox10.text)) {
			myTeamCombox10.color = ColorManager.UIBlue;
			opponentTeamCombox10.color = ColorManager.baseLabelWhite;
		}else if (int.Parse (myTeamCombox10.text) < int.Parse (opponentTeamCombox10.text)) {
			myTeamCombox10.color = ColorManager.baseLabelWhite;
			opponentTeamCombox10.color = ColorManager.UIBlue;
		}else {
			myTeamCombox10.color = ColorManager.baseLabelWhite;
			opponentTeamCombox10.color = ColorManager.baseLabelWhite;
		}

		if (int.Parse (myTeamCombox15.text) > int.Parse (opponentTeamCombox15.text)) {
			myTeamCombox15.color = ColorManager.UIBlue;
			opponentTeamCombox15.color = ColorManager.baseLabelWhite;
		}else if (int.Parse (myTeamCombox15.text) < int.Parse (opponentTeamCombox15.text)) {
			myTeamCombox15.color = ColorManager.baseLabelWhite;
			opponentTeamCombox15.color = ColorManager.UIBlue;
		}else {
			myTeamCombox15.color = ColorManager.baseLabelWhite;
			opponentTeamCombox15.color = ColorManager.baseLabelWhite;
		}
	}

	/// <summary>
	/// The loading overlay is shown first. If the SDK is not yet initialised, FB.Init runs and
	/// calls OnFacebookInitialized when it finishes; otherwise that method is called directly.
	/// </summary>
	public void OnShareResultInFacebookClicked(){
		loadingPopUp.SetActive (true);
		if (!FB.IsInitialized) {
			FB.Init(OnFacebookInitialized, null, null);
		} else {
			OnFacebookInitialized();
		}
	}

	/// <summary>
	/// Login is requested with an empty permission scope string. Success continues to the share,
	/// while a failed or cancelled login hides the overlay and nothing is posted.
	/// </summary>
	void OnFacebookInitialized()
	{
		if (!FB.IsLoggedIn)
			FB.Login (string.Empty, (FBResult res) => {
			if (FB.IsLoggedIn ) {
				ShareResultInFacebook ();
			}else{
				loadingPopUp.SetActive (false);
			}
		});
		else
			ShareResultInFacebook ();
	}

	/// <summary>
	/// The post is built from the popup's labels rather than from currentMatch, so it reflects
	/// whatever SetValues last wrote. Recipient, media source and action link name stay empty; only
	/// the link, picture, caption, name and description carry content.
	/// </summary>
	void ShareResultInFacebook(){
		string l_toId = string.Empty;
		string l_link = "http://www.footballpuzzle.example";
		string l_linkName = string.Empty;
		string l_linkCaption = Loc.ScriptLocalization.Get("ALLERO PUZZLE - APP OFICIAL", false);
		string l_linkDescription = string.Empty;
		string l_picture = "http://oi58.tinypic.com/14il8if.jpg";
		string l_mediaSource = string.Empty;
		string actionLinkName = string.Empty;


		// The winner is decided as in SetEndMatchMessage: goals first, then points. A tie in both
		// goals and points reaches the last branch and is shared as a draw.
		if (int.Parse (myGoals.text) > int.Parse (opponentGoals.text)) {
			l_linkName = Loc.ScriptLocalization.Get("He ganado un partido en AlleRo Puzzle", false);
			// A win or draw prints the score as mine-theirs. The loss branches print it
			// theirs-mine, so my 1 against their 3 reads "3-1".
			l_linkDescription = Loc.ScriptLocalization.Get("Mi equipo", false) + " " + myTeamName.text + " " + Loc.ScriptLocalization.Get("ha ganado un partido", false) + " " + myGoals.text + "-" +opponentGoals.text + " " + Loc.ScriptLocalization.Get("contra", false) + " " + opponentTeamName.text;
		}else if (int.Parse (myGoals.text) < int.Parse (opponentGoals.text)) {
			l_linkName = Loc.ScriptLocalization.Get("He perdido un partido en AlleRo Puzzle", false);
			l_linkDescription = Loc.ScriptLocalization.Get("Mi equipo", false) + " " + myTeamName.text + " " + Loc.ScriptLocalization.Get("ha perdido un partido", false) + " " + opponentGoals.text + "-" + myGoals.text + " " + Loc.ScriptLocalization.Get("contra", false) + " " + opponentTeamName.text;
		}else if (int.Parse (myTeamPoints.text) > int.Parse (opponentTeamPoints.text)) {
			l_linkName = Loc.ScriptLocalization.Get("He ganado un partido en AlleRo Puzzle", false);
			l_linkDescription = Loc.ScriptLocalization.Get("Mi equipo", false) + " " + myTeamName.text + " " + Loc.ScriptLocalization.Get("ha ganado un partido", false) + " " + myGoals.text + "-" + opponentGoals.text + " " + Loc.ScriptLocalization.Get("contra", false) + " " + opponentTeamName.text;
		}else if (int.Parse (myTeamPoints.text) < int.Parse (opponentTeamPoints.text)) {
			l_linkName = Loc.ScriptLocalization.Get("He perdido un partido en AlleRo Puzzle", false);
			l_linkDescription = Loc.ScriptLocalization.Get("Mi equipo", false) + " " + myTeamName.text + " " + Loc.ScriptLocalization.Get("ha perdido un partido", false) + " " + opponentGoals.text + "-" + myGoals.text + " " + Loc.ScriptLocalization.Get("contra", false) + " " + opponentTeamName.text;
		}else {
			l_linkName = Loc.ScriptLocalization.Get("He empatado un partido en AlleRo Puzzle", false);
			l_linkDescription = Loc.ScriptLocalization.Get("Mi equipo", false) + " " + myTeamName.text + " " + Loc.ScriptLocalization.Get("ha empatado un partido", false) + " " + myGoals.text + "-" + opponentGoals.text + " " + Loc.ScriptLocalization.Get("contra", false) + " " + opponentTeamName.text;
		}

		// The feed callback logs the raw response and hides the overlay on every result, whether
		// the post succeeded or was cancelled.
		FB.Feed(
			l_toId,
			l_link,
			l_linkName,
			l_linkCaption,
			l_linkDescription,
			l_picture,
			l_mediaSource,
			null,
			null,
			actionLinkName,
			null,
			(FBResult res) => {
				Debug.Log (res.Text);
				loadingPopUp.SetActive (false);

		});
	}

	/// <summary>
	/// All three result labels start hidden, and each branch enables the ones it fills. The ending
	/// type is read from the Parse object only for multiplayer matches; otherwise it stays 0.
	/// </summary>
	void SetEndMatchMessage(){
		matchResultMessage.enabled = false;
		matchResultMessage2.enabled = false;
		endingCommentLabel.enabled = false;
		bool isMultiplayer = GameManager.Instance.currentMatch.IsMultiplayer ();
		int endingType = 0;
		if (isMultiplayer)
			endingType = GameManager.Instance.currentMatch.parseObject.Get<int> ("endingType");

		// A goal win highlights the player's name, circle and goals, and turns both points labels
		// white. The points do not decide the result here, so they are not highlighted.
		if (GameManager.Instance.currentMatch.myTeamGoals > GameManager.Instance.currentMatch.opponentTeamGoals) {
			myTeamVictoryCircle.enabled = true;
			myTeamName.color = ColorManager.UIBlue;
			myGoals.color = ColorManager.UIBlue;
			opponentGoals.color = ColorManager.baseLabelWhite;
			myTeamPoints.color = ColorManager.baseLabelWhite;
			opponentTeamPoints.color = ColorManager.baseLabelWhite;

			if (isMultiplayer) {
				// For multiplayer, ending types 1 and 2 use the second label plus a comment saying
				// the rival surrendered. Types 3 and 4 use it with a comment saying the rival ran
				// out of time. Type 0 or any other value uses the plain first label.
				switch (endingType) {
				case 1:
				case 2:
					matchResultMessage2.text = Loc.ScriptLocalization.Get("¡HAS GANADO!",false);
					endingCommentLabel.text = Loc.ScriptLocalization.Get("Tu rival se ha rendido",false);
					matchResultMessage2.enabled = true;
					endingCommentLabel.enabled = true;
					break;
				case 3:
				case 4:
					matchResultMessage2.text =  Loc.ScriptLocalization.Get("¡HAS GANADO!",false);
					endingCommentLabel.text = Loc.ScriptLocalization.Get("Tu rival ha agotado su tiempo",false);
					matchResultMessage2.enabled = true;
					endingCommentLabel.enabled = true;
					break;
				case 0:
				default:
					matchResultMessage.text =  Loc.ScriptLocalization.Get("¡HAS GANADO!",false);
					matchResultMessage.enabled = true;
					break;
				}
			} else {
				matchResultMessage.text =  Loc.ScriptLocalization.Get("¡HAS GANADO!",false);
				matchResultMessage.enabled = true;
			}

		} else if (GameManager.Instance.currentMatch.myTeamGoals < GameManager.Instance.currentMatch.opponentTeamGoals) {
			// The loss branch mirrors the win branch on the opponent's side. Its comment lines say
			// that the player surrendered or ran out of time.
			opponentTeamVictoryCircle.enabled = true;
			opponentTeamName.color = ColorManager.UIBlue;
			opponentGoals.color = ColorManager.UIBlue;
			myGoals.color = ColorManager.baseLabelWhite;
			opponentTeamPoints.color = ColorManager.baseLabelWhite;
			myTeamPoints.color = ColorManager.baseLabelWhite;
			if (isMultiplayer) {
				switch (endingType) {
				case 1:
				case 2:
					matchResultMessage2.text = Loc.ScriptLocalization.Get("¡HAS PERDIDO!",false);
					endingCommentLabel.text = Loc.ScriptLocalization.Get("Te has rendido",false);
					matchResultMessage2.enabled = true;
					endingCommentLabel.enabled = true;
					break;
				case 3:
				case 4:
					matchResultMessage2.text =  Loc.ScriptLocalization.Get("¡HAS PERDIDO!",false);
					endingCommentLabel.text = Loc.ScriptLocalization.Get("Has agotado tu tiempo",false);
					matchResultMessage2.enabled = true;
					endingCommentLabel.enabled = true;
					break;
				case 0:
				default:
					matchResultMessage.text =  Loc.ScriptLocalization.Get("¡HAS PERDIDO!",false);
					matchResultMessage.enabled = true;
					break;
				}
			} else {
				matchResultMessage.text =  Loc.ScriptLocalization.Get("¡HAS PERDIDO!",false);
				matchResultMessage.enabled = true;
			}

		} else if (GameManager.Instance.currentMatch.myTeamPoints > GameManager.Instance.currentMatch.opponentTeamPoints) {

			// The points-decided win has no ending-type switch, so it always uses the first label.
			// Example: goals 2-2 with points 150 against 120 gives a win, with the player's points
			// label blue and both goal labels white.
			matchResultMessage.text = Loc.ScriptLocalization.Get("¡HAS GANADO!",false);
			matchResultMessage.enabled = true;
			myTeamVictoryCircle.enabled = true;
			myTeamName.color = ColorManager.UIBlue;
			myGoals.color = ColorManager.baseLabelWhite;
			opponentGoals.color = ColorManager.baseLabelWhite;
			opponentTeamPoints.color = ColorManager.baseLabelWhite;
			myTeamPoints.color = ColorManager.UIBlue;
		} else if (GameManager.Instance.currentMatch.myTeamPoints < GameManager.Instance.currentMatch.opponentTeamPoints) {

			// The points-decided loss mirrors the win: the opponent's circle, name and points are
			// blue, and both goal labels are white.
			matchResultMessage.text = Loc.ScriptLocalization.Get("¡HAS PERDIDO!",false);
			matchResultMessage.enabled = true;
			opponentTeamVictoryCircle.enabled = true;
			opponentTeamName.color = ColorManager.UIBlue;
			opponentGoals.color = ColorManager.baseLabelWhite;
			myGoals.color = ColorManager.baseLabelWhite;
			opponentTeamPoints.color = ColorManager.UIBlue;
			myTeamPoints.color = ColorManager.baseLabelWhite;
		} else {
			// On a draw neither circle is enabled, and both names keep the white set in SetValues.
			matchResultMessage.text = Loc.ScriptLocalization.Get("¡HAS EMPATADO!",false);
			matchResultMessage.enabled = true;
			myGoals.color = ColorManager.baseLabelWhite;
			opponentGoals.color = ColorManager.baseLabelWhite;
			myTeamPoints.color = ColorManager.baseLabelWhite;
			opponentTeamPoints.color = ColorManager.baseLabelWhite;
		}

		// The enabled flag set above tells which label shows the result, whether or not this popup
		// is active yet: Enable calls SetValues before SetActive(true).
		if (matchResultMessage.enabled) {
			// The chosen banner starts at four times its size and fully transparent. It then
			// tweens to normal scale and full opacity over 0.7 seconds.
			matchResultMessage.gameObject.transform.localScale = new Vector3 (4, 4, 4);
			matchResultMessage.alpha = 0;
			TweenAlpha.Begin (matchResultMessage.gameObject, 0.7f, 1);
			TweenScale.Begin (matchResultMessage.gameObject, 0.7f, new Vector3 (1, 1, 1));
		} else {
			// The ending-type layout animates the second label and the comment label together with
			// the same 0.7-second scale and fade.
			matchResultMessage2.gameObject.transform.localScale = new Vector3 (4, 4, 4);
			matchResultMessage2.alpha = 0;
			TweenAlpha.Begin (matchResultMessage2.gameObject, 0.7f, 1);
			TweenScale.Begin (matchResultMessage2.gameObject, 0.7f, new Vector3 (1, 1, 1));

			endingCommentLabel.gameObject.transform.localScale = new Vector3 (4, 4, 4);
			endingCommentLabel.alpha = 0;
			TweenAlpha.Begin (endingCommentLabel.gameObject, 0.7f, 1);
			TweenScale.Begin (endingCommentLabel.gameObject, 0.7f, new Vector3 (1, 1, 1));
		}
	}

	/// <summary>
	/// The value "custom" means a texture is generated from the team's shield data and shown in the
	/// texture widget. Any other value is used as an atlas sprite name. Each branch activates one
	/// widget and deactivates the other, so only one shield shows per side.
	/// </summary>
	void SetShieldTextures(){
		Texture l_previewShieldTexture;
		if (GameManager.Instance.currentMatch.myTeam.equippedShield == "custom") {
			
			l_previewShieldTexture = Singleton<ShieldTextureGenerator>.Instance.GenerateShield (GameManager.Instance.currentMatch.myTeam.shield);
			textureMyShield.mainTexture = l_previewShieldTexture;
			spriteMyShield.gameObject.SetActive (false);
			textureMyShield.gameObject.SetActive (true);
		} else {
			spriteMyShield.spriteName = GameManager.Instance.currentMatch.myTeam.equippedShield; 
			spriteMyShield.gameObject.SetActive (true);
			textureMyShield.gameObject.SetActive (false);
		}

		// The opponent's shield follows the same rule. It reuses the local texture variable, which
		// is safe because the player's texture was already assigned.
		if (GameManager.Instance.currentMatch.opponentTeam.equippedShield == "custom") {
			
			l_previewShieldTexture = Singleton<ShieldTextureGenerator>.Instance.GenerateShield (GameManager.Instance.currentMatch.opponentTeam.shield);
			textureOpponentShield.mainTexture = l_previewShieldTexture;
			spriteOpponentShield.gameObject.SetActive (false);
			textureOpponentShield.gameObject.SetActive (true);
		} else {
			spriteOpponentShield.spriteName = GameManager.Instance.currentMatch.opponentTeam.equippedShield; 
			spriteOpponentShield.gameObject.SetActive (true);
			textureOpponentShield.gameObject.SetActive (false);
		}
	}
}
