/*
 * Fills one card of a multiplayer match list from a Parse object, with the user's team on the "my"
 * side and the opponent on the "other" side. The one-argument Init handles a running match. It
 * works out which of team1 and team2 belongs to the user, writes goals, points, turns, shields and
 * the remaining turn time for both sides, and then starts CheckExpirationDate. CheckExpirationDate
 * reschedules itself with Invoke, keeping the clock of the team that holds the turn up to date
 * until the time runs out or the status becomes 3. The two-argument Init fills cards for searches
 * and friend invitations through InitMySide and InitOtherSide, with no scores.
 */
using UnityEngine;
using System.Collections.Generic;
using FullSerializer;
using System;
using Parse;

public class MultiplayerActiveMatchItem : MonoBehaviour
{
    /// <summary>
    /// Chooses which layout the two-argument Init builds; the one-argument Init always sets Active.
    /// </summary>
    public enum ItemType
    {
        Search,
        SearchOfficial,
        FriendInvite,
        FriendRequest,
        Active
    }

    //Esse evento é invocado quando o tempo restante do turno <= 0
    public event Action OnTimeExpired = delegate
                                        {
                                            // This default handler means the event is never null,
                                            // so CheckExpirationDate can raise it without checking
                                            // for subscribers. It fires when a countdown reaches
                                            // zero, and that countdown then stops rescheduling.
                                            Debug.Log("Match Time expired");
                                        };

	public UIButton button;

    [Header("MY SIDE")]
	public UILabel labelMyTeamName;
    public UILabel labelMyGoals;
    public UILabel labelMyPoints;
    public UILabel labelMyTimeLeft;

    public UITexture myShield;
    public UITexture textureMyShield;
    public UISprite spriteMyShield;

    public UISlider sliderMyTimeLeft;

    [Header("OTHER SIDE")]
    public UILabel labelOtherTeamName;
    public UILabel labelOtherGoals;
    public UILabel labelOtherPoints;
    public UILabel labelOtherTimeLeft;
    public UITexture otherShield;
    public UITexture textureOtherShield;
    public UISprite spriteOtherShield;

    public UISlider sliderOtherTimeLeft;

    [Header("SIDE INDEPENDENT")]
    public GameObject gameObjectOfficial;
    public GameObject gameObjectFriend;

    public UILabel labelMyTurns;
    public UILabel labelOtherTurns;

    /// <summary>
    /// Set by both Init overloads. Each CheckExpirationDate tick reads status and the elapsed times
    /// from it, so it must be assigned before the first tick.
    /// </summary>
    public ParseObject matchParseObject;

    /// <summary>
    /// Start of the current turn. Time elapsed since then is measured against DateTime.UtcNow and
    /// subtracted only from the clock of the team whose turn it is.
    /// </summary>
    public DateTime lastTurnDate;
    /// <summary>
    /// Both dates are filled only by the two-argument Init, from the request's CreatedAt and
    /// UpdatedAt.
    /// </summary>
    public DateTime createdAt;
    public DateTime updatedAt;

    public UISprite spriteMyBackground;
    public UISprite spriteOtherBackground;

    public Color colorRed;
    public Color colorBlue;
    /// <summary>
    /// colorHasTurn tints the background of the side holding the turn, and colorBackground tints
    /// the other side; CheckExpirationDate sets both.
    /// </summary>
    public Color colorHasTurn;
    public Color colorBackground;

    /// <summary>
    /// Turn budget per team in seconds, from matchTurnSecondsDuration. Each clock is this value
    /// minus that team's stored elapsed time, and it is also the denominator of the slider
    /// fractions.
    /// </summary>
    private float _totalSeconds;
    /// <summary>
    /// Set only by the one-argument Init. CheckExpirationDate reads it to decide whether the
    /// running clock belongs on the "my" label or the "other" label.
    /// </summary>
    private bool _isTeam1;

    public ItemType currentItemType;


    /// <summary>
    /// Builds an Active card. The steps run in order: the user's shield, the team perspective,
    /// scores and clocks, slider colours, turns left, and last the start of the countdown.
    /// </summary>
    public void Init(ParseObject match)
    {
        // "custom" means the user's shield is the texture held by PlayerManager; any other value
        // is taken as a sprite name. Only one of the two widgets is left active.
        if(PlayerManager.instance.userTeam.equippedShield != "custom")
        {
            spriteMyShield.spriteName = PlayerManager.instance.userTeam.equippedShield;
            spriteMyShield.gameObject.SetActive(true);
            textureMyShield.gameObject.SetActive(false);
        }
        else
        {
            textureMyShield.mainTexture = PlayerManager.instance.userTeamTexture;
            textureMyShield.gameObject.SetActive(true);
            spriteMyShield.gameObject.SetActive(false);
        }

        currentItemType = ItemType.Active;

        var status = match.Get<int>("status");
        // Status 3 means the match has ended. Statuses 1 and 2 say whether team1 or team2 holds
        // the turn.
        bool hasEnded = status == 3;

        if (!hasEnded)
        {
            lastTurnDate = match.Get<DateTime>("lastTurnDate");
            Debug.Log("Not has ended");
        }
        else
        {
            // For an ended match, neither switch below has a case for status 3. Both clocks
            // therefore stay at zero, and neither switch reads this value.
            lastTurnDate = DateTime.Now;
        }

        this.matchParseObject = match;

        var team1 = matchParseObject.Get<ParseObject>("team1");
        var team2 = matchParseObject.Get<ParseObject>("team2");

        // Read as an int and stored as a float. A zero here would make the slider divisions below
        // produce infinity or NaN instead of throwing.
        _totalSeconds = matchParseObject.Get<int>("matchTurnSecondsDuration");
        Debug.Log("Total Seconds " + _totalSeconds);

        TimeSpan timeLeftToPlayForMyTeam = TimeSpan.Zero;
        TimeSpan timeLeftToPlayForOtherTeam = TimeSpan.Zero;

        //_isTeam1 é usado pra detrminar se esse match existe na perspectiva do team1 ou team2, dessa forma assinando os valores de My e Other
        _isTeam1 = team1.ObjectId == PlayerManager.instance.userTeam.ObjectId;

        //Se esse match existe na perspectiva do usuario (ele tem um dos times)
        if (_isTeam1)
        {
            labelMyTeamName.text = team1.Get<string>("name");
            labelMyGoals.text = matchParseObject.Get<int>("goalsTeam1").ToString();
            labelMyPoints.text = matchParseObject.Get<int>("pointsTeam1").ToString();
            labelOtherTeamName.text = team2.Get<string>("name");
            labelOtherGoals.text = matchParseObject.Get<int>("goalsTeam2").ToString();
            labelOtherPoints.text = matchParseObject.Get<int>("pointsTeam2").ToString();

            //Se for status Create, o Turn esta com o team1, caso contrario, esta com o team2
            int statusValue = matchParseObject.Get<int>("status");
            switch (statusValue)
            {
                case 1:
                    // Only the team holding the turn has the time since lastTurnDate taken off.
                    // For example, a budget of 86400 s with elapsedTimeTeam1 = 3600 and the turn
                    // starting 2 h ago gives 82800 − 7200 = 75600 s, which shows as 21:00:00.
                    timeLeftToPlayForMyTeam = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam1")) - (DateTime.UtcNow - lastTurnDate);
                    timeLeftToPlayForOtherTeam = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam2"));
                    break;
                case 2:
                    timeLeftToPlayForMyTeam = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam1"));
                    timeLeftToPlayForOtherTeam = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam2")) - (DateTime.UtcNow - lastTurnDate);
                    break;
            }
            // Hours come from (int)TotalHours, so they don't wrap at 24. For example, 30 h 5 min
            // shows as 30:05:00.
            labelMyTimeLeft.text =
                string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeftToPlayForMyTeam.TotalHours, timeLeftToPlayForMyTeam.Minutes, timeLeftToPlayForMyTeam.Seconds);
            labelOtherTimeLeft.text =
                string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeftToPlayForOtherTeam.TotalHours, timeLeftToPlayForOtherTeam.Minutes, timeLeftToPlayForOtherTeam.Seconds);
            
            //Define equipped shield para cada lado da partida -> <se != "custom", equippedShield = "shieldName", se nao o shield e criado atraves do Dictionary da Parse>
            if (team2.Get<string>("equippedShield") != "custom")
            {
                spriteOtherShield.spriteName = team2.Get<string>("equippedShield");
                spriteOtherShield.gameObject.SetActive(true);
                textureOtherShield.gameObject.SetActive(false);
            }
            else
            {
                textureOtherShield.mainTexture = ShieldTextureGenerator.Instance.GenerateShield(team2.Get<Dictionary<string, object>>("shield"));
                textureOtherShield.gameObject.SetActive(true);
                spriteOtherShield.gameObject.SetActive(false);
            }
        }
        else
        {
            // Any user team that is not team1 ends up in this branch, so team2's fields fill the
            // "my" side and team1's fill the "other" side.
            labelMyTeamName.text = team2.Get<string>("name");
            labelMyGoals.text = matchParseObject.Get<int>("goalsTeam2").ToString();
            labelMyPoints.text = matchParseObject.Get<int>("pointsTeam2").ToString();
            labelOtherTeamName.text = team1.Get<string>("name");
            labelOtherGoals.text = matchParseObject.Get<int>("goalsTeam1").ToString();
            labelOtherPoints.text = matchParseObject.Get<int>("pointsTeam1").ToString();
            
            int statusValue = matchParseObject.Get<int>("status");
            switch (statusValue)
            {
                case 1:
                    // In status 1, team1 (the opponent here) holds the turn, so the running time
                    // is taken off the other side's clock.
                    timeLeftToPlayForMyTeam = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam2"));
                    timeLeftToPlayForOtherTeam = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam1")) - (DateTime.UtcNow - lastTurnDate);
                    break;
                case 2:
                    timeLeftToPlayForMyTeam = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam2")) - (DateTime.UtcNow - lastTurnDate);
                    timeLeftToPlayForOtherTeam = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam1"));
                    break;
            }

            labelMyTimeLeft.text =
                string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeftToPlayForMyTeam.TotalHours, timeLeftToPlayForMyTeam.Minutes, timeLeftToPlayForMyTeam.Seconds);
            labelOtherTimeLeft.text =
                string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeftToPlayForOtherTeam.TotalHours, timeLeftToPlayForOtherTeam.Minutes, timeLeftToPlayForOtherTeam.Seconds);

            //Define equipped shield para cada lado da partida -> <se != "custom", equippedShield = "shieldName", se nao o shield e criado atraves do Dictionary da Parse>
            if (team1.Get<string>("equippedShield") != "custom")
            {
                spriteOtherShield.spriteName = team1.Get<string>("equippedShield");
                spriteOtherShield.gameObject.SetActive(true);
                textureOtherShield.gameObject.SetActive(false);
            }
            else
            {
                textureOtherShield.mainTexture = ShieldTextureGenerator.Instance.GenerateShield(team1.Get<Dictionary<string, object>>("shield"));
                textureOtherShield.gameObject.SetActive(true);
                spriteOtherShield.gameObject.SetActive(false);
            }
        }

        // Fraction of the budget left. For example, 75600 / 86400 = 0.875 fills 87.5% of the
        // slider. Once the time has passed, the fraction is zero or negative.
        float timeForMyTeam     = (float)timeLeftToPlayForMyTeam.TotalSeconds / _totalSeconds;
        float timeForOtherTeam  = (float)timeLeftToPlayForOtherTeam.TotalSeconds / _totalSeconds;

        sliderMyTimeLeft.value = timeForMyTeam;
        sliderOtherTimeLeft.value = timeForOtherTeam;

        // At 20% or less the slider and label turn red. For example, 17280 / 86400 = 0.2 is
        // already red.
        if (timeForMyTeam <= 0.20f)
        {
            sliderMyTimeLeft.foregroundWidget.color = colorRed;
            labelMyTimeLeft.color = colorRed;
        }
        else
        {
            sliderMyTimeLeft.foregroundWidget.color = colorBlue;
            labelMyTimeLeft.color = colorBlue;
        }

        if (timeForOtherTeam <= 0.20f)
        {
            sliderOtherTimeLeft.foregroundWidget.color = colorRed;
            labelOtherTimeLeft.color = colorRed;
        }
        else
        {
            sliderOtherTimeLeft.foregroundWidget.color = colorBlue;
            labelOtherTimeLeft.color = colorBlue;
        }
        
        int currentTurn = matchParseObject.Get<int>("turn");
        if (_isTeam1)
        {
            // Turns left for each team are shown out of a fixed 5, for example "3/5".
            labelMyTurns.text = matchParseObject.Get<int>("team1TurnsLeft") + "/5";
            labelOtherTurns.text = matchParseObject.Get<int>("team2TurnsLeft") + "/5";
        }
        else
        {
            labelMyTurns.text = matchParseObject.Get<int>("team2TurnsLeft") + "/5";
            labelOtherTurns.text = matchParseObject.Get<int>("team1TurnsLeft") + "/5";
        }


        // This starts the repeating countdown, which rechecks every 0.16 s. A recycled card may
        // still run the countdown of its earlier match, which is stopped first.
        CancelInvoke("CheckExpirationDate");
        // The first call updates the labels straight away, and later ticks come from its own
        // Invoke.
        CheckExpirationDate();
        gameObject.SetActive(true);
    }

	/// <summary>
	/// Builds a pending card (a search or a friend invitation) with no score. Each side gets dashes
	/// for goals, points and turns.
	/// </summary>
	public void Init(ParseObject request, ItemType type)
    {
        matchParseObject = request;
        // A card reused from an Active match would otherwise keep ticking and overwrite the labels
        // set below.
        CancelInvoke("CheckExpirationDate");
        currentItemType = type;
        string teamName = string.Empty;
        string durationText = string.Empty;
        TimeSpan duration = TimeSpan.Zero;

        switch (type)
        {
            // Search and SearchOfficial put only the user's team on the card and show the turn
            // length as its time. They differ only in the official marker, and the opponent side
            // is left blank.
            case ItemType.Search:
                {
                    teamName = PlayerManager.instance.userTeam.teamName.ToUpper();
                    duration = TimeSpan.FromSeconds(request.Get<int>("matchTurnSecondsDuration"));
                    // For example, 172800 s gives "48:00:00".
                    durationText = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)duration.TotalHours, duration.Minutes, duration.Seconds);
                    InitMySide(teamName, PlayerManager.instance.userTeam.equippedShield, durationText, false, false);

                    InitOtherSide();
                }
                break;
            case ItemType.SearchOfficial:
                {
                    teamName = PlayerManager.instance.userTeam.teamName.ToUpper();
                    duration = TimeSpan.FromSeconds(request.Get<int>("matchTurnSecondsDuration"));
                    durationText = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)duration.TotalHours, duration.Minutes, duration.Seconds);
                    InitMySide(teamName, PlayerManager.instance.userTeam.equippedShield, durationText, true, false);

                    InitOtherSide();
                }
                break;
            case ItemType.FriendInvite:
                {
                    teamName = PlayerManager.instance.userTeam.teamName.ToUpper();
                    duration = TimeSpan.FromSeconds(request.Get<int>("matchTurnSecondsDuration"));
                    durationText = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)duration.TotalHours, duration.Minutes, duration.Seconds);
                    InitMySide(teamName, PlayerManager.instance.userTeam.equippedShield, durationText, false, true);

                    teamName = request.Get<ParseObject>("invitedTeam").Get<string>("name").ToUpper();
                    // GenerateShield is called for the invited team in every case, but
                    // InitOtherSide uses its result only when that team's equippedShield is
                    // "custom".
                    InitOtherSide(teamName, ShieldTextureGenerator.Instance.GenerateShield(request.Get<ParseObject>("invitedTeam").Get<Dictionary<string, object>>("shield")), request.Get<ParseObject>("invitedTeam").Get<string>("equippedShield"));
                }
                break;
            // For an incoming request, the requester goes on the other side with the turn length,
            // and the user's side shows "--:--:--".
            case ItemType.FriendRequest:
                {
                    teamName = request.Get<ParseObject>("requesterTeam").Get<string>("name").ToUpper();
                    duration = TimeSpan.FromSeconds(request.Get<int>("matchTurnSecondsDuration"));
                    durationText = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)duration.TotalHours, duration.Minutes, duration.Seconds);
                    InitOtherSide(teamName, ShieldTextureGenerator.Instance.GenerateShield(request.Get<ParseObject>("requesterTeam").Get<Dictionary<string, object>>("shield")), request.Get<ParseObject>("requesterTeam").Get<string>("equippedShield"), durationText);

                    teamName = PlayerManager.instance.userTeam.teamName.ToUpper();
                    InitMySide(teamName, PlayerManager.instance.userTeam.equippedShield, "--:--:--", false, false);
                }
                break;
        }

        // These read Value on the request's nullable dates, so the request must carry both.
        createdAt = request.CreatedAt.Value;
        updatedAt = request.UpdatedAt.Value;
    }
    
    /// <summary>
    /// Resets the user's side to a pending state: dash scores, a "-/5" turn count, a blue clock and
    /// an empty slider. The official marker shows only when isOfficial is true and isFriend is
    /// false, and the friend marker follows isFriend.
    /// </summary>
    private void InitMySide(string teamName, string equippedShield, string time = "--:--:--", bool isOfficial = false, bool isFriend = false, string goals = "-", string points = "-")
    {
        labelMyTeamName.text = teamName;
        labelMyGoals.text = goals;
        labelMyPoints.text = points;
        labelMyTimeLeft.text = time;
        labelMyTimeLeft.color = colorBlue;
        labelMyTurns.text = "-/5";

        if (equippedShield == "custom")
        {
            textureMyShield.mainTexture = PlayerManager.instance.userTeamTexture;
            textureMyShield.gameObject.SetActive(true);
            spriteMyShield.gameObject.SetActive(false);
        }
        else
        {
            spriteMyShield.spriteName = equippedShield;
            textureMyShield.gameObject.SetActive(false);
            spriteMyShield.gameObject.SetActive(true);
        }

        sliderMyTimeLeft.value = 0;

        gameObjectOfficial.SetActive(isOfficial && !isFriend);
        gameObjectFriend.SetActive(isFriend);
    }

    /// <summary>
    /// With every default, the name is blank and equippedShield is "custom" with a null shield. A
    /// Search card therefore shows the texture widget with no texture.
    /// </summary>
    private void InitOtherSide(string teamName = "", Texture2D shield = null, string equippedShield = "custom", string time = "--:--:--", string goals = "-", string points = "-")
    {
        labelOtherTeamName.text = teamName;
        labelOtherGoals.text = goals;
        labelOtherPoints.text = points;
        labelOtherTimeLeft.text = time;
        labelOtherTimeLeft.color = colorBlue;
        labelOtherTurns.text = "-/5";

        if (equippedShield == "custom")
        {
            textureOtherShield.mainTexture = shield;
            textureOtherShield.gameObject.SetActive(true);
            spriteOtherShield.gameObject.SetActive(false);
        }
        else
        {
            spriteOtherShield.spriteName = equippedShield;
            textureOtherShield.gameObject.SetActive(false);
            spriteOtherShield.gameObject.SetActive(true);
        }

        sliderOtherTimeLeft.value = 0;
    }
    
    //Essa função verifica quanto tempo o turno atual tem restante!
    private void CheckExpirationDate()
    {
        TimeSpan timeLeftToWait = TimeSpan.Zero;
        TimeSpan timeLeftToWait2 = TimeSpan.Zero;
        bool invoke = true;

        var status = matchParseObject.Get<int>("status");
        switch (status)
        {
            case 1:
                    // In status 1 with the user as team1, the user's own clock is running, so the
                    // "my" label and background are updated.
                    if (_isTeam1)
                    {
                        timeLeftToWait = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam1")) - (DateTime.UtcNow - lastTurnDate);
                        // At zero or below the event fires, but the label is still written with
                        // that final value before the loop stops.
                        if (timeLeftToWait.TotalSeconds <= 0)
                        {
                            OnTimeExpired();
                            invoke = false;
                        }
                        labelMyTimeLeft.text =
                            string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeftToWait.TotalHours, timeLeftToWait.Minutes, timeLeftToWait.Seconds);
                        spriteMyBackground.color = colorHasTurn;
                        spriteOtherBackground.color = colorBackground;
                    }
                    else
                    {
                        // The user is team2 here, so team1's running clock is shown on the
                        // opponent's label.
                        timeLeftToWait2 = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam1")) - (DateTime.UtcNow - lastTurnDate);
                        if (timeLeftToWait2.TotalSeconds <= 0)
                        {
                            OnTimeExpired();
                            invoke = false;
                        }
                        labelOtherTimeLeft.text =
                            string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeftToWait2.TotalHours, timeLeftToWait2.Minutes, timeLeftToWait2.Seconds);
                        spriteOtherBackground.color = colorHasTurn;
                        spriteMyBackground.color = colorBackground;
                    }
                break;
            case 2:
                    // In status 2 with the user as team2, the user's own clock runs on the "my"
                    // side.
                    if (!_isTeam1)
                    {
                        timeLeftToWait = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam2")) - (DateTime.UtcNow - lastTurnDate);
                        if (timeLeftToWait.TotalSeconds <= 0)
                        {
                            OnTimeExpired();
                            invoke = false;
                        }
                        labelMyTimeLeft.text =
                            string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeftToWait.TotalHours, timeLeftToWait.Minutes, timeLeftToWait.Seconds);
                        spriteMyBackground.color = colorHasTurn;
                        spriteOtherBackground.color = colorBackground;
                    }
                    else
                    {
                        timeLeftToWait2 = TimeSpan.FromSeconds(_totalSeconds - matchParseObject.Get<int>("elapsedTimeTeam2")) - (DateTime.UtcNow - lastTurnDate);
                        if (timeLeftToWait2.TotalSeconds <= 0)
                        {
                            OnTimeExpired();
                            invoke = false;
                        }
                        labelOtherTimeLeft.text =
                            string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeftToWait2.TotalHours, timeLeftToWait2.Minutes, timeLeftToWait2.Seconds);
                        spriteOtherBackground.color = colorHasTurn;
                        spriteMyBackground.color = colorBackground;
                    }
                break;
            case 3:
                // Returning here skips the reschedule below, so polling stops for an ended match.
                return;
        }

        // Every status except 3 reschedules while time remains, including values other than 1 and
        // 2, which change no labels.
        if (invoke)
            Invoke("CheckExpirationDate", 0.16f);
    }
}
