/*
 * Fills in and shows the end-of-match popup. When Enable runs, SetValues reads the current match
 * from GameManager and writes goals, points, per-combo counts, the reward and, for ranked PvP, the
 * Elo change onto the UI labels. It then colours the winning side and animates the result message.
 * The winner is decided by goals first, and by points only when goals are level. Awake stores the
 * component in the static instance and hides it, so the popup stays hidden until Enable. The
 * Facebook share path initialises and logs in when needed, then builds the post from the label
 * texts SetValues wrote, so it depends on SetValues having run first.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Globalization;
using UnityEngine.SceneManagement;
using Parse;
using I2.Loc;


public class EndMatchPopup : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so it points at the most recently awakened popup; other code reaches the
	/// popup through this field.
	/// </summary>
	public static EndMatchPopup instance;
    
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

    public UILabel labelPvEReward;
    public UILabel labelPvPReward;
    public UISprite spriteEloIncrementFilled;
    public UISprite spriteEloBeforeFilled;
    public UISprite spriteEloDivision;
    public UILabel labelEloDivision;
    public UILabel labelEloReward;

    /// <summary>
    /// True for both ranked PvP match types; it decides whether the Elo panel and the PvP reward
    /// label are used instead of the PvE ones.
    /// </summary>
    public bool isMultiplayerOfficial
    {
        get 
        {
            return GameManager.Instance.currentMatch.type == GenericMatch.MatchType.PvpRanked || GameManager.Instance.currentMatch.type == GenericMatch.MatchType.PvpFastRanked;
        }
    }

    /// <summary>
    /// Resolves to whichever reward label matches the match type, so SetValues can write the money
    /// reward without branching again.
    /// </summary>
    public UILabel reward
    {
        get
        {
            return isMultiplayerOfficial ? labelPvPReward : labelPvEReward;
        }
    }

    public GameObject pveReward;
    public GameObject pvpReward;

    /// <summary>
    /// Write-only: setting 3 writes "3" to the label and selects the sprite named "division3", so a
    /// sprite must exist for every division value the match can hold.
    /// </summary>
    private int EloDivision
    {
        set
        {
            labelEloDivision.text = value.ToString();
            spriteEloDivision.spriteName = "division" + value.ToString();
        }
    }

    CultureInfo esES = CultureInfo.CreateSpecificCulture("es-ES");

	//___________________________________________________________
	void Awake() {
		instance = this;
		
		Disable();
	}

    /// <summary>
    /// Values are filled before the object is activated, so the popup never shows a frame with
    /// stale or empty labels; an interstitial ad is requested on every call.
    /// </summary>
    public void Enable()
    {
        SetValues();
        gameObject.SetActive(true);
		AdMobManager.instance.ShowIntersitial();
	}

	public void Disable() {
		gameObject.SetActive(false);
	}

    /// <summary>
    /// Picks the team1 or team2 fields of the match by comparing the team1 id with the user's team;
    /// any other id is treated as team2, so the user is assumed to be one of the two teams.
    /// </summary>
    public void SetEloValues()
    {
        ParseObject match = GameManager.Instance.currentMatch.parseObject;

        int increment;
        int division;
        int eloValue;

        if (match.Get<ParseObject>("team1").ObjectId == PlayerManager.instance.userTeam.ObjectId)
        {
            // Try-style reads do not throw on a missing field; the out value stays at its default
            // of 0, which shows as "+0" and skips the fill below.
            match.TryGetValue<int>("incrementEloTeam1", out increment);
            match.TryGetValue<int>("initialDivisionTeam1", out division);
            match.Get<ParseObject>("team1").TryGetValue<int>("elo", out eloValue);


        }
        
        else
        {
            match.TryGetValue<int>("incrementEloTeam2", out increment);
            match.TryGetValue<int>("initialDivisionTeam2", out division);
            match.Get<ParseObject>("team2").TryGetValue<int>("elo", out eloValue);
        }

        EloDivision = division;
        // Non-negative values get an explicit plus sign and negatives keep the minus from
        // ToString: 12 gives "+12", 0 gives "+0" and -5 gives "-5".
        labelEloReward.text = (increment < 0 ? string.Empty : "+") + increment.ToString();

        // Thresholds are indexed by division - 2, so division 2 reads 1800, division 3 reads 1600
        // and division 10 reads 0.
        List<int> divisionValues = new List<int>() { 1800, 1600, 1400, 1200, 1000, 800, 600, 400, 0 };

        // Division 1 or lower, including the 0 from a missing field, skips the fill, so the sprite
        // keeps whatever fill amount it already had.
        if (division > 1)
        {
            Debug.Log(eloValue);
            Debug.Log(divisionValues[division - 2]);

            // Fill is Elo divided by the threshold, clamped to 0..1; for example, division 3 with
            // Elo 1200 gives 1200 / 1600 = 0.75, and Elo 2000 in the same division clamps to 1.
            spriteEloBeforeFilled.fillAmount = Mathf.Clamp((float)eloValue / (float)divisionValues[division - 2], 0, 1);
        }
    }

    public void SetValues() {

        // Exactly one reward panel is shown for ranked PvP or other matches, and none for the
        // tutorial, which pays no reward.
        if (isMultiplayerOfficial)
        {
            SetEloValues();

            pvpReward.SetActive(true);
            pveReward.SetActive(false);
        }
        else if (GameManager.Instance.currentMatch.type == GenericMatch.MatchType.Tutorial)
        {
            pveReward.SetActive(false);
            pvpReward.SetActive(false);
        }
        else
        {
            pveReward.SetActive(true);
            pvpReward.SetActive(false);
        }

        //THEME COLORS SETTINGS
        myTeamVictoryCircle.enabled = false;
        // Names start white and circles hidden, and only a winning branch below turns one side
        // blue, so a draw leaves both sides neutral.
        myTeamName.color = ColorManager.baseLabelWhite;
        opponentTeamVictoryCircle.enabled = false;
        opponentTeamName.color = ColorManager.baseLabelWhite;

        SetShieldSizeAndPosition();

        // In testing mode the goal and reward labels are not written and keep their previous text.
        if (!GameManager.Instance.isTesting)
        {
            myGoals.text = GameManager.Instance.currentMatch.myTeamGoals.ToString();
            opponentGoals.text = GameManager.Instance.currentMatch.opponentTeamGoals.ToString();

            if (MatchManager.instance.matchType != MatchManager.MatchType.tutorial)
            {
                // The money reward is formatted by the localization helper before being placed on
                // the label picked by the reward property.
                reward.text = Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES(GameManager.Instance.currentMatch.moneyReward);
            }
        }

        AudioManager.instance.M_BaseAmbientMusic.stop();
        AudioManager.instance.StopRandomSecondaryAmbientSounds();

        // All messages are hidden first and each outcome branch re-enables only the main result
        // message; endingCommentLabel stays hidden on every path here.
        matchResultMessage.enabled = false;
        matchResultMessage2.enabled = false;
        endingCommentLabel.enabled = false;

        // Goals decide first; the point comparisons below are reached only when goals are level,
        // and the plain draw branch only when both goals and points are equal.
        if (GameManager.Instance.currentMatch.myTeamGoals > GameManager.Instance.currentMatch.opponentTeamGoals) {
            matchResultMessage.text = ScriptLocalization.Get("¡HAS GANADO!", false);
            matchResultMessage.enabled = true;

            myTeamVictoryCircle.enabled = true;
            myTeamName.color = ColorManager.UIBlue;

			myGoals.color = ColorManager.UIBlue;
            opponentGoals.color = ColorManager.baseLabelWhite;
            myTeamPoints.color = ColorManager.baseLabelWhite;
            opponentTeamPoints.color = ColorManager.baseLabelWhite;


        } else if(GameManager.Instance.currentMatch.myTeamGoals < GameManager.Instance.currentMatch.opponentTeamGoals) {
            matchResultMessage.text = ScriptLocalization.Get("¡HAS PERDIDO!", false);
            matchResultMessage.enabled = true;

            opponentTeamVictoryCircle.enabled = true;
            opponentTeamName.color = ColorManager.UIBlue;

			opponentGoals.color = ColorManager.UIBlue;
            myGoals.color = ColorManager.baseLabelWhite;
            opponentTeamPoints.color = ColorManager.baseLabelWhite;
            myTeamPoints.color = ColorManager.baseLabelWhite;
            


        } else if (GameManager.Instance.currentMatch.myTeamPoints > GameManager.Instance.currentMatch.opponentTeamPoints) {
            // Goals are level here, so points break the tie. For example, 1-1 with 900 points
            // against 750 is a win, and the points label turns blue instead of the goals label.
            matchResultMessage.text = ScriptLocalization.Get("¡HAS GANADO!", false);
            matchResultMessage.enabled = true;

            myTeamVictoryCircle.enabled = true;
            myTeamName.color = ColorManager.UIBlue;

            opponentGoals.color = ColorManager.baseLabelWhite;
            myGoals.color = ColorManager.baseLabelWhite;
            opponentTeamPoints.color = ColorManager.baseLabelWhite;
            myTeamPoints.color = ColorManager.UIBlue;


        } else if(GameManager.Instance.currentMatch.myTeamPoints < GameManager.Instance.currentMatch.opponentTeamPoints) {
            matchResultMessage.text = ScriptLocalization.Get("¡HAS PERDIDO!", false);
            matchResultMessage.enabled = true;

            opponentTeamVictoryCircle.enabled = true;
            opponentTeamName.color = ColorManager.UIBlue;

            opponentGoals.color = ColorManager.baseLabelWhite;
            myGoals.color = ColorManager.baseLabelWhite;
            opponentTeamPoints.color = ColorManager.UIBlue;
            myTeamPoints.color = ColorManager.baseLabelWhite;
            

        } else {
            // Equal goals and equal points: no circle is shown and every score label stays white.
            matchResultMessage.text = ScriptLocalization.Get("¡HAS EMPATADO!", false);
            matchResultMessage.enabled = true;

            myGoals.color = ColorManager.baseLabelWhite;
            opponentGoals.color = ColorManager.baseLabelWhite;
            myTeamPoints.color = ColorManager.baseLabelWhite;
            opponentTeamPoints.color = ColorManager.baseLabelWhite;
        }


        //NEW MATCH END SCREEN ANIMATION
        matchResultMessage.gameObject.transform.localScale = new Vector3(4.0f, 4.0f, 4.0f);
        matchResultMessage.alpha = 0.0f;

        // Starting from four times size and zero alpha set just above, these tweens shrink the
        // message to normal size and fade it in over 0.7 seconds. Because the reset runs on every
        // SetValues call, the animation replays each time the popup opens.
        TweenAlpha.Begin(matchResultMessage.gameObject, 0.7f, 1.0f);
        TweenScale.Begin(matchResultMessage.gameObject, 0.7f, new Vector3(1.0f, 1.0f, 1.0f));
        //END NEW MATCH END SCREEN ANIMATION


        myTeamName.text = GameManager.Instance.currentMatch.myTeam.name;
        myTeamPoints.text = GameManager.Instance.currentMatch.myTeamPoints.ToString();
        // myCombinesDic is read without a null check and must hold every key from "x3" to "x15".
        myTeamCombox3.text = GameManager.Instance.currentMatch.myCombinesDic["x3"].ToString();
        myTeamCombox4.text = GameManager.Instance.currentMatch.myCombinesDic["x4"].ToString();
        myTeamCombox5.text = GameManager.Instance.currentMatch.myCombinesDic["x5"].ToString();
        myTeamCombox6.text = GameManager.Instance.currentMatch.myCombinesDic["x6"].ToString();
        myTeamCombox7.text = GameManager.Instance.currentMatch.myCombinesDic["x7"].ToString();
        myTeamCombox10.text = GameManager.Instance.currentMatch.myCombinesDic["x10"].ToString();
        myTeamCombox15.text = GameManager.Instance.currentMatch.myCombinesDic["x15"].ToString();

        opponentTeamName.text = GameManager.Instance.currentMatch.opponentTeam.name;
        opponentTeamPoints.text = GameManager.Instance.currentMatch.opponentTeamPoints.ToString();
        // When the opponent has no combo data, every opponent count shows "0", which keeps the
        // int.Parse comparisons below working.
        if(GameManager.Instance.currentMatch.opponentCombinesDic != null)
        {
            opponentTeamCombox3.text = GameManager.Instance.currentMatch.opponentCombinesDic["x3"].ToString();
            opponentTeamCombox4.text = GameManager.Instance.currentMatch.opponentCombinesDic["x4"].ToString();
            opponentTeamCombox5.text = GameManager.Instance.currentMatch.opponentCombinesDic["x5"].ToString();
            opponentTeamCombox6.text = GameManager.Instance.currentMatch.opponentCombinesDic["x6"].ToString();
            opponentTeamCombox7.text = GameManager.Instance.currentMatch.opponentCombinesDic["x7"].ToString();
            opponentTeamCombox10.text = GameManager.Instance.currentMatch.opponentCombinesDic["x10"].ToString();
            opponentTeamCombox15.text = GameManager.Instance.currentMatch.opponentCombinesDic["x15"].ToString();
        }
        else
        {
            opponentTeamCombox3.text = "0";
            opponentTeamCombox4.text = "0";
            opponentTeamCombox5.text = "0";
            opponentTeamCombox6.text = "0";
            opponentTeamCombox7.text = "0";
            opponentTeamCombox10.text = "0";
            opponentTeamCombox15.text = "0";
        }

        //THEME COLORS SETTINGS
        if (int.Parse(myTeamCombox3.text) > int.Parse(opponentTeamCombox3.text))
        {
            // Each combo pair is compared by parsing back the label text written above, which must
            // therefore be integer text. The higher count turns blue, and equal counts, including
            // zero against the zero-filled opponent, stay white. The same three-way block repeats
            // for x4, x5, x6, x7, x10 and x15.
            myTeamCombox3.color = ColorManager.UIBlue;
            opponentTeamCombox3.color = ColorManager.baseLabelWhite;
        }
        else if (int.Parse(myTeamCombox3.text) < int.Parse(opponentTeamCombox3.text))
        {
            myTeamCombox3.color = ColorManager.baseLabelWhite;
            opponentTeamCombox3.color = ColorManager.UIBlue;
        }
        else
        {
            myTeamCombox3.color = ColorManager.baseLabelWhite;
            opponentTeamCombox3.color = ColorManager.baseLabelWhite;
        }
        if (int.Parse(myTeamCombox4.text) > int.Parse(opponentTeamCombox4.text))
        {
            myTeamCombox4.color = ColorManager.UIBlue;
            opponentTeamCombox4.color = ColorManager.baseLabelWhite;
        }
        else if (int.Parse(myTeamCombox4.text) < int.Parse(opponentTeamCombox4.text))
        {
            myTeamCombox4.color = ColorManager.baseLabelWhite;
            opponentTeamCombox4.color = ColorManager.UIBlue;
        }
        else
        {
            myTeamCombox4.color = ColorManager.baseLabelWhite;
            opponentTeamCombox4.color = ColorManager.baseLabelWhite;
        }
        if (int.Parse(myTeamCombox5.text) > int.Parse(opponentTeamCombox5.text))
        {
            myTeamCombox5.color = ColorManager.UIBlue;
            opponentTeamCombox5.color = ColorManager.baseLabelWhite;
        }
        else if (int.Parse(myTeamCombox5.text) < int.Parse(opponentTeamCombox5.text))
        {
            myTeamCombox5.color = ColorManager.baseLabelWhite;
            opponentTeamCombox5.color = ColorManager.UIBlue;
        }
        else
        {
            myTeamCombox5.color = ColorManager.baseLabelWhite;
            opponentTeamCombox5.color = ColorManager.baseLabelWhite;
        }
        if (int.Parse(myTeamCombox6.text) > int.Parse(opponentTeamCombox6.text))
        {
            myTeamCombox6.color = ColorManager.UIBlue;
            opponentTeamCombox6.color = ColorManager.baseLabelWhite;
        }
        else if (int.Parse(myTeamCombox6.text) < int.Parse(opponentTeamCombox6.text))
        {
            myTeamCombox6.color = ColorManager.baseLabelWhite;
            opponentTeamCombox6.color = ColorManager.UIBlue;
        }
        else
        {
            myTeamCombox6.color = ColorManager.baseLabelWhite;
            opponentTeamCombox6.color = ColorManager.baseLabelWhite;
        }
        if (int.Parse(myTeamCombox7.text) > int.Parse(opponentTeamCombox7.text))
        {
            myTeamCombox7.color = ColorManager.UIBlue;
            opponentTeamCombox7.color = ColorManager.baseLabelWhite;
        }
        else if (int.Parse(myTeamCombox7.text) < int.Parse(opponentTeamCombox7.text))
        {
            myTeamCombox7.color = ColorManager.baseLabelWhite;
            opponentTeamCombox7.color = ColorManager.UIBlue;
        }
        else
        {
            myTeamCombox7.color = ColorManager.baseLabelWhite;
            opponentTeamCombox7.color = ColorManager.baseLabelWhite;
        }
        if (int.Parse(myTeamCombox10.text) > int.Parse(opponentTeamCombox10.text))
        {
            myTeamCombox10.color = ColorManager.UIBlue;
            opponentTeamCombox10.color = ColorManager.baseLabelWhite;
        }
        else if (int.Parse(myTeamCombox10.text) < int.Parse(opponentTeamCombox10.text))
        {
            myTeamCombox10.color = ColorManager.baseLabelWhite;
            opponentTeamCombox10.color = ColorManager.UIBlue;
        }
        else
        {
            myTeamCombox10.color = ColorManager.baseLabelWhite;
            opponentTeamCombox10.color = ColorManager.baseLabelWhite;
        }
        if (int.Parse(myTeamCombox15.text) > int.Parse(opponentTeamCombox15.text))
        {
            myTeamCombox15.color = ColorManager.UIBlue;
            opponentTeamCombox15.color = ColorManager.baseLabelWhite;
        }
        else if (int.Parse(myTeamCombox15.text) < int.Parse(opponentTeamCombox15.text))
        {
            myTeamCombox15.color = ColorManager.baseLabelWhite;
            opponentTeamCombox15.color = ColorManager.UIBlue;
        }
        else
        {
            myTeamCombox15.color = ColorManager.baseLabelWhite;
            opponentTeamCombox15.color = ColorManager.baseLabelWhite;
        }
        // END THEME COLORS SETTINGS
        
       

	}

    void SetShieldSizeAndPosition()
    {
    }

    /// <summary>
    /// Entry point of the share button. It shows the loading popup, then runs OnFacebookInitialized
    /// either directly or as the Init callback, so later steps can assume the SDK is initialised.
    /// </summary>
    public void OnShareResultInFacebookClicked()
    {
        // The loading popup is hidden again when login fails or when the feed dialog returns its
        // callback.
        loadingPopUp.SetActive(true);
        if (!FB.IsInitialized)
        {
            FB.Init(OnFacebookInitialized);
        }
        else
        {
            OnFacebookInitialized();
        }
    }

    void OnFacebookInitialized()
    {
        if (!FB.IsLoggedIn)
        {
            // Logs in with an empty permission string. The callback checks FB.IsLoggedIn instead
            // of the result object, so any outcome that leaves the user logged out just closes the
            // loading popup.
            FB.Login(string.Empty, res =>
                {
                    if (FB.IsLoggedIn)
                    {
                        ShareResultInFacebook();
                    }
                    else
                    {
                        loadingPopUp.SetActive(false);
                    }
                });
        }
        else
        {
            ShareResultInFacebook();
        }
    }

    /// <summary>
    /// Builds the post from the popup's labels rather than from the match object, so the text
    /// matches what the player sees, provided SetValues has already filled the labels.
    /// </summary>
    void ShareResultInFacebook()
    {
        string toId = string.Empty;
        string link = "http://www.match-puzzle.example";
        string linkName = string.Empty;
        string linkCaption = ScriptLocalization.Get("ALLERO PUZZLE - APP OFICIAL", false);
        string linkDescription = string.Empty;

        string picture = "http://images.match-puzzle.example/result.jpg";
        string mediaSource = string.Empty;

        string reference = string.Empty;


        // Uses the same goals-then-points order as SetValues, reading back the label text. On a
        // loss the score is printed opponent first, so a 1-3 defeat reads "3-1", while wins and
        // draws print the user's goals first.
        if (int.Parse(myGoals.text) > int.Parse(opponentGoals.text))
        {
            linkName = ScriptLocalization.Get("He ganado un partido en AlleRo Puzzle", false);
            linkDescription = ScriptLocalization.Get("Mi equipo", false) + " " + myTeamName.text + ScriptLocalization.Get("ha ganado un partido", false) + " " + myGoals.text + "-" + opponentGoals.text + " " + ScriptLocalization.Get("contra", false) + " " + opponentTeamName.text;
		
		}
        else if (int.Parse(myGoals.text) < int.Parse(opponentGoals.text))
        {
            linkName = ScriptLocalization.Get("He perdido un partido en AlleRo Puzzle", false);
            linkDescription = ScriptLocalization.Get("Mi equipo", false) + " " + myTeamName.text + ScriptLocalization.Get("ha perdido un partido", false) + " " + opponentGoals.text + "-" + myGoals.text + " " + ScriptLocalization.Get("contra", false) + " " + opponentTeamName.text;
            
		} else if (int.Parse(myTeamPoints.text) > int.Parse(opponentTeamPoints.text))
        {
            linkName = ScriptLocalization.Get("He ganado un partido en AlleRo Puzzle", false);
            linkDescription = ScriptLocalization.Get("Mi equipo", false) + " " + myTeamName.text + ScriptLocalization.Get("ha ganado un partido", false) + " " + myGoals.text + "-" + opponentGoals.text + " " + ScriptLocalization.Get("contra", false) + " " + opponentTeamName.text;
			
		}
        else if (int.Parse(myTeamPoints.text) < int.Parse(opponentTeamPoints.text))
        {
            linkName = ScriptLocalization.Get("He perdido un partido en AlleRo Puzzle", false);
            linkDescription = ScriptLocalization.Get("Mi equipo", false) + " " + myTeamName.text + ScriptLocalization.Get("ha perdido un partido", false) + " " + opponentGoals.text + "-" + myGoals.text + " " + ScriptLocalization.Get("contra", false) + " " + opponentTeamName.text;
        }
        else{
            linkName = ScriptLocalization.Get("He empatado un partido en AlleRo Puzzle", false);
            linkDescription = ScriptLocalization.Get("Mi equipo", false) + " " + myTeamName.text + ScriptLocalization.Get("ha empatado un partido", false) + " " + myGoals.text + "-" + opponentGoals.text + " " + ScriptLocalization.Get("contra", false) + " " + opponentTeamName.text;
        }

        // Unused feed arguments are passed as empty strings or null; the callback is the only
        // place the loading popup is closed after a successful login.
        FB.Feed(
            toId,
            link,
            linkName,
            linkCaption,
            linkDescription,
            picture,
            mediaSource,
            null,
            null,
            reference,
            null,
            e => 
            {
				// Logs the raw response text from the feed dialog whatever its outcome, then
				// closes the loading popup.
				Debug.Log(e.Text);
				loadingPopUp.SetActive(false);
            });
    }
}
