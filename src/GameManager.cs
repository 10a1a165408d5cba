/*
 * Runs one match scene as a singleton MonoBehaviour. Start picks a match-manager component from
 * the match type (single player, PvP, fast PvP or tutorial) and sets it to its Starting state;
 * that manager then drives the turns through the public coroutines here. They share currentMatch,
 * currentState and the lock flags. Each combine is valued by GetComboValue and then either charges
 * a goalkeeper shield or moves the ball. A shot resets the ball to midfield and zeroes the shield
 * it faced. Leaving a match ends in GoToMainMenu, which loads the menu scene asynchronously behind
 * the loading pop-up.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;

public partial class GameManager : MonoBehaviour {
	/// <summary>
	/// Seconds RefreshTimerCoroutine waits before it asks the server for the refreshed PvP match.
	/// </summary>
	public const int refreshingTimerSeconds = 5;
	/// <summary>
	/// Used in MakeAIShoot's local shot formula when the server task fails; the shield caps in
	/// AddPointAndUpdateGoalKeeper use GenericMatch.GOALKEEPER_MAXSHIELD instead.
	/// </summary>
	private const int MAX_GOALKEEPER_SHIELD = 1000;

	//Change the matchType to Testing
	public bool isTesting = false;

	public int testCode = 210;

	#region Level Control Variables
	/// <summary>
	/// While false, SetLoadingPopUpVisibility does nothing. GoToMainMenu clears it after showing
	/// the pop-up, so the pop-up stays up until the scene changes.
	/// </summary>
	public bool canDisableLoadingPopUp = true;
	/// <summary>
	/// True ends _GoToMainMenu's wait loop at once, even if the load and the two-second minimum
	/// aren't done. LeavePvPFastMatch clears it, and OnLeavePvPFastMatch sets it when the server
	/// leave finishes.
	/// </summary>
	public bool canChangeLevel = false;
	/// <summary>
	/// Handed to the TutorialMatchManager created in InitiateTutorialMatch.
	/// </summary>
	public Animator tutorialHand = null;
	#endregion

	#region Loading Pop Up
	public GameObject loadingPopUp = null;
	#endregion
	
	//Ad Widget
	public UIWidget widgetAd;

	#region Game State
	/// <summary>
	/// FirstTurn sets Starting, and the PvP replay sets OpponentTurn. IsMyTurn, IsOpponentTurn and
	/// the single-player branch of GetMyTurn read it.
	/// </summary>
	public GameState currentState;
	#endregion

	//Common Match in Cache
	public int MaxMatchTurns = 20;

	/// <summary>
	/// Copied from currentMatch.turn by SetSinglePlayerMatch, SetMultiPlayerMatch and FirstTurn.
	/// </summary>
	public int leftMatchTurns = 0;

	public float comboCountTime = 5f;
	
	public int explosionCount = 0;
	public int comboCount = 0;

	public int movementsPerTurn = 10;

	public Player scoringPlayer;
	/// <summary>
	/// Holds the last shot's outcome, written by the PvP replay, MakeAIShoot and MakePlayerShoot.
	/// MakePlayerShoot writes it only when the shot is a goal.
	/// </summary>
	public bool hasScored = false;
	public bool hasGotBonus = false;

	/// <summary>
	/// Each shield has a sprite and a texture; SetShieldTextures activates exactly one of each
	/// pair.
	/// </summary>
	public UISprite spriteMyShield;
	public UISprite spriteOtherShield;

	public UITexture textureMyShield;
	public UITexture textureOtherShield;
	#region Pop up Penalty

	public PopUp popUpPenaltyHelp;
	#endregion

	#region Pop up How to Play
	public PopUp popupMatchHelp;
	#endregion

	#region Global Match Components
	public GenericMatch currentMatch;

	/// <summary>
	/// Set in SetMultiPlayerMatch from the match's last turn date plus the time the current turn
	/// still has.
	/// </summary>
	public DateTime expirationTurnDate;
	#endregion
	#region AI General Values
	/// <summary>
	/// Replaced by the single-player match's values when it has them. MakeAIMovement draws the
	/// number of combines from the first list and the extra length of a line combine from the
	/// second.
	/// </summary>
	public WeightedList AIComboNumberProbabilities;
	public WeightedList AIComboSizeProbabilities;
	/// <summary>
	/// MakeAIMovement compares it with a draw between 0 and 1.001, so it acts as the chance of a
	/// power-up per combine.
	/// </summary>
	public float AIPowerUpProbability;
	#endregion


	/// <summary>
	/// True while GivePvPOpponentCombines replays the opponent's turn; GetMyTurn returns false for
	/// the whole replay.
	/// </summary>
	public bool givingOpponentPoints = false;
	/// <summary>
	/// Cleared by CheckPlayerTurn once a PvP refresh or save has been answered.
	/// </summary>
	public bool refreshingMatchLock = false;
	/// <summary>
	/// Set by EndMatch so later calls return at once; nothing in this class clears it.
	/// </summary>
	public bool showingAnimationLock = false;

	/// <summary>
	/// True while either help pop-up is active in the hierarchy.
	/// </summary>
	public bool isShowingHelpPopup
	{
		get
		{
			return popUpPenaltyHelp.gameObject.activeInHierarchy || popupMatchHelp.gameObject.activeInHierarchy;
		}
	}

	/// <summary>
	/// Chooses which help pop-up ShowHelpPopup opens.
	/// </summary>
	public bool isUserShooting = false;

	/// <summary>
	/// Assigned in Awake, so the last GameManager to wake is the one every other class reaches.
	/// </summary>
	public static GameManager Instance = null;
	
	/// <summary>
	/// Awake runs before any Start, so other components can use Instance from their own Start.
	/// </summary>
	void Awake(){ 
		Screen.fullScreen = true; 
		Instance = this; 
	}
	
	
	// Use this for initialization
	void Start () {	
		// When isTesting is set, the match type from MatchManager is ignored and a test match is
		// built locally; the single-player manager plays it.
		if(isTesting)
		{
			// The test path skips MatchManager entirely; the single-player manager builds the test
			// match.
			PvEMatchManager manager = gameObject.AddComponent<PvEMatchManager>();
			manager.ChangeState(PvEMatchManager.PveState.Starting, true, 0.0f);
		}
		else{

			// Friendly and official variants share a manager; only the fast and tutorial types get
			// other ones, and any unknown type falls through to single player.
			if(MatchManager.instance.matchType == MatchManager.MatchType.multiplayer_friendly ||
			   MatchManager.instance.matchType == MatchManager.MatchType.multiplayer_official)
			{
				GoogleAnalyticsManager.Instance.LogScreen("Match: Multiplayer");

				PvPMatchManager manager = gameObject.AddComponent<PvPMatchManager>();
				manager.ChangeState(PvPMatchManager.PvpState.Starting, true, 0.0f);
			}
			else if(MatchManager.instance.matchType == MatchManager.MatchType.multiplayer_fast_friendly ||
			   		MatchManager.instance.matchType == MatchManager.MatchType.multiplayer_fast_official)
			{
				GoogleAnalyticsManager.Instance.LogScreen("Match: Fast Multiplayer");

				PvPFastMatchManager manager = gameObject.AddComponent<PvPFastMatchManager>();
				manager.ChangeState(PvPFastMatchManager.PvpState.Starting, true, 0.0f);
			}
			else if(MatchManager.instance.matchType == MatchManager.MatchType.tutorial)
			{
				GoogleAnalyticsManager.Instance.LogScreen("Match: Tutorial");

				StartCoroutine(InitiateTutorialMatch());
			}
			else
			{
				GoogleAnalyticsManager.Instance.LogScreen("Match: SinglePlayer");

				PvEMatchManager manager = gameObject.AddComponent<PvEMatchManager>();
				manager.ChangeState(PvEMatchManager.PveState.Starting, true, 0.0f);
			}
		}
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Only on resume (pauseStatus false) of a multiplayer match. A pending refresh timer is
		// dropped and the match refreshed at once, so the turn shown can't be stale. currentMatch
		// must already be set when this runs.
		if(currentMatch.IsMultiplayer() && !pauseStatus)
		{
			Debug.Log("OnApplicationPause - Application resumed and match refreshing (" + refreshingMatchLock + ")");

			// StopCoroutine by name only stops coroutines that were started by that same name.
			StopCoroutine("RefreshTimerCoroutine");
			MatchManager.instance.RefreshCurrentPvPMatch(CheckPlayerTurn);
		}
	}

	void OnDestroy()
	{
	}

	/// <summary>
	/// Sets the global play-mode flags, starts level generation, waits briefly, then starts the
	/// match. The match is built locally when testing; otherwise it is fetched from MatchManager,
	/// which calls StartSinglePlayerMatch.
	/// </summary>
	private IEnumerator InitiateMatch(){
		if(!isTesting)
		{
			GoogleAnalyticsManager.Instance.LogEvent("Match", "Starting", string.Empty, 0);

			GlobalManager.instance.isPlayingMultiplayer = false;
			GlobalManager.instance.isPlayingSingleplayer = true;

			GlobalManager.instance.isPlayingTutorial = false;
		}

		// Level generation is started but not awaited; the 0.1 s wait that follows is all the time
		// it gets before the match starts.
		StartCoroutine(LevelManager.Instance.GenerateLevel());

		yield return new WaitForSeconds(0.1f);

		if(isTesting)
		{
			StartSinglePlayerMatch(Match.CreateTestMatch());
		}
		else
		{
			MatchManager.instance.GetMatchUninitialized(StartSinglePlayerMatch);
		}
	}

	/// <summary>
	/// Initialises the sprite cache and polls it once per frame until it reports ready, and only
	/// then adds the tutorial manager.
	/// </summary>
	private IEnumerator InitiateTutorialMatch()
	{
		//Generic InitMatch (Common parameters)
		Singleton<SpriteCache>.Instance.Init(-1);

		while(!Singleton<SpriteCache>.Instance.is_ready_)
		{
			yield return null;
		}

		TutorialMatchManager manager = gameObject.AddComponent<TutorialMatchManager>();
		manager.tutorialHand = tutorialHand;
		manager.ChangeState(TutorialMatchManager.TutorialState.Starting, true, 0.0f);
	}

	/// <summary>
	/// Wraps the stored server record, builds currentMatch from it, lays out this team's saved
	/// board and waits for FirstTurn to finish.
	/// </summary>
	private IEnumerator InitiatePvPMatch()
	{
		GlobalManager.instance.isPlayingMultiplayer = true;
		GlobalManager.instance.isPlayingSingleplayer = false;
		GlobalManager.instance.isPlayingTutorial = false;

		if(MatchManager.instance.currentPvPMatch == null)
		{
			MatchManager.instance.currentPvPMatch = new Dictionary<string, object>();
		}
		MatchManager.instance.currentPvPMatch["match"] = new PvPMatchParseClass(MatchManager.instance.parseObjectMatch);
		SetMultiPlayerMatch(MatchManager.instance.currentPvPMatch);

		// The board is laid out as this team left it at the end of its last turn.
		PvpMatch pvpMatch = currentMatch as PvpMatch;
		// Any match that isn't a PvpMatch is cast to PvpFastMatch, so another type would throw
		// here.
		LevelManager.Instance.puzzle = pvpMatch != null ? pvpMatch.myTeamPuzzle : ((PvpFastMatch)currentMatch).myTeamPuzzle;
		StartCoroutine(LevelManager.Instance.GenerateLevel());

		yield return new WaitForSeconds(0.1f);

		yield return StartCoroutine(FirstTurn());
	}

	/// <summary>
	/// The callback handed to MatchManager.GetMatchUninitialized; it sets the match and then plays
	/// the first turn.
	/// </summary>
	private void StartSinglePlayerMatch(Match m)
	{
		SetSinglePlayerMatch(m);
		StartCoroutine(FirstTurn());
	}

	public void SetSinglePlayerMatch(Match m)
	{ 
		currentMatch = m;

		// The AI lists are only replaced when the match carries combo-number probabilities;
		// otherwise the Inspector values stay, and the size list and power-up chance are kept with
		// them.
		if(m.comboNumberProbabilities != null)
		{
			AIComboNumberProbabilities = m.comboNumberProbabilities;
			AIComboSizeProbabilities = m.comboSizeProbabilities;
			AIPowerUpProbability = m.comboBonusProbability;
		}

		leftMatchTurns = m.turn;
	}

	public void SetShieldTextures()
	{
		Texture tempTexture;

		// A "custom" shield is drawn into a generated texture; any other value is used as the
		// sprite name.
		if(currentMatch.myTeam.equippedShield == "custom")
		{
			tempTexture = Singleton<ShieldTextureGenerator>.Instance.GenerateShield(currentMatch.myTeam.shield);

			textureMyShield.mainTexture = tempTexture;

			spriteMyShield.gameObject.SetActive(false);
			textureMyShield.gameObject.SetActive(true);
		}
		else
		{
			spriteMyShield.spriteName =  currentMatch.myTeam.equippedShield;
			spriteMyShield.gameObject.SetActive(true);
			textureMyShield.gameObject.SetActive(false);
		}

		if(currentMatch.opponentTeam.equippedShield == "custom")
		{
			tempTexture = Singleton<ShieldTextureGenerator>.Instance.GenerateShield(currentMatch.opponentTeam.shield);

			textureOtherShield.mainTexture = tempTexture;

			spriteOtherShield.gameObject.SetActive(false);
			textureOtherShield.gameObject.SetActive(true);
		}
		else
		{
			spriteOtherShield.spriteName = currentMatch.opponentTeam.equippedShield;
			spriteOtherShield.gameObject.SetActive(true);
			textureOtherShield.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// d["match"] is the PvP_Match record; fast matches read the same record through their own
	/// wrapper.
	/// </summary>
	public void SetMultiPlayerMatch(Dictionary<string, object> d)
	{
		// The "as" cast gives null for any other type, which would fail on the ObjectId and
		// parseObject reads below.
		PvPMatchParseClass match = d["match"] as PvPMatchParseClass;

		if(MatchManager.instance.matchType == MatchManager.MatchType.multiplayer_fast_friendly ||
		   MatchManager.instance.matchType == MatchManager.MatchType.multiplayer_fast_official)
		{
			PvpFastMatch fastMatch = new PvpFastMatch();
			fastMatch.Init(new PvPFastMatchParseClass(match.parseObject));
			// The official fast type becomes the ranked match type; the friendly one becomes plain
			// PvpFast.
			fastMatch.type = MatchManager.instance.matchType == MatchManager.MatchType.multiplayer_fast_official ? GenericMatch.MatchType.PvpFastRanked : GenericMatch.MatchType.PvpFast;
			// A fast turn expires a fixed totalTurnSeconds after the last turn, e.g. 60 s after it
			// for totalTurnSeconds = 60.
			expirationTurnDate = fastMatch.lastTurnDate.AddSeconds(fastMatch.totalTurnSeconds);
			currentMatch = fastMatch;
		}
		else
		{
			PvpMatch pvpMatch = new PvpMatch();
			pvpMatch.Init(match);
			// A regular match expires when this player's remaining time runs out, e.g.
			// totalSeconds 86400 and myElapsedTime 3600 give 82800 s after the last turn date.
			expirationTurnDate = pvpMatch.lastTurnDate.AddSeconds(pvpMatch.totalSeconds - pvpMatch.myElapsedTime);
			currentMatch = pvpMatch;
		}

		currentMatch.objectId = match.ObjectId;
		leftMatchTurns = currentMatch.turn;
	}

	/// <summary>
	/// Plays a TV scene for each power-up that applies. Attack counts at or past midfield, defence
	/// counts before it, and goalkeeper power counts anywhere, so one combine can play two scenes.
	/// </summary>
	public IEnumerator ShowCombinePowerUpTV(Combine combine)
	{
		if(combine.hasAttackPower && currentMatch.ballPosition >= currentMatch.fieldLength/2)
		{
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("supertiro",ScriptLocalization.Get("¡SUPER TIRO!")));
		}
		
		if(combine.hasDefensePower && currentMatch.ballPosition < currentMatch.fieldLength/2)
		{
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("superdefensa",ScriptLocalization.Get("¡SUPER DEFENSA!")));
		}

		if(combine.hasGoalkeeperPower)
		{
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("superportero",ScriptLocalization.Get("¡SUPER PORTERO!")));
		}
	}

	/// <summary>
	/// Goalkeeper combines charge the shield; the others push the ball toward the rival goal.
	/// </summary>
	public IEnumerator GiveCombinePoints(Combine combine, bool myTeam)
	{
		// The combine animation finishes before any points move, so the HUD updates only after it.
		yield return StartCoroutine(MatchAnimationManager.instance.PlayCombineAnimationCoroutine(combine, myTeam));

		// GetComboValue also sets combine.typeOfScore, which the branch below reads; it must run
		// first.
		int points = GetComboValue(combine.GetScoringPlayer(myTeam), combine, myTeam);

		if(combine.typeOfScore == Combine.TypeOfScore.goalkeeper)
		{
			AddPointAndUpdateGoalKeeper(myTeam, points);
		}
		else
		{
			UpdateScoreAndBallPosition(myTeam, points);
		}

		if(myTeam)
		{
			// Only this player's combines can unlock achievements.
			currentMatch.CheckCombineAchievements(combine);
		}

		// Saved after scoring, so the stored combine carries the typeOfScore and power-up flags
		// set above.
		SaveCombine(myTeam, combine);

		ScoreHudManager.Instance.UpdatePoints();
		ScoreHudManager.Instance.UpdateBallBarPosition(true, currentMatch.ballPosition, currentMatch.fieldLength);
	}

	/// <summary>
	/// Replays the opponent's last PvP turn from its saved combines, then its shot, then calls each
	/// callback. Started by name so that EndMatch can stop it.
	/// </summary>
	private IEnumerator GivePvPOpponentCombines(List<Action<Dictionary<string, object>>> callbackList)
	{
		// Shoot, scored and bonus flags are copied from whichever PvP match type is current. The
		// shot is replayed only when the record still has info to read.
		givingOpponentPoints = true;
		currentState = GameState.OpponentTurn;

		List<Combine> combines;
		bool shoot, scored, bonus;
		int bonusPoints;
		PvpMatch pvpMatch = currentMatch as PvpMatch;
		if(pvpMatch != null)
		{
			combines = pvpMatch.lastTurnOpponentCombines;
			shoot = pvpMatch.lastTurnOpponentShoot && pvpMatch.hasToRead;
			scored = pvpMatch.lastTurnOpponentScored;
			bonus = pvpMatch.lastTurnOpponentQuickShootBonus;
			bonusPoints = pvpMatch.lastTurnOpponentQuickShootBonusPoints;
		}
		else
		{
			PvpFastMatch fastMatch = (PvpFastMatch)currentMatch;
			combines = fastMatch.lastTurnOpponentCombines;
			shoot = fastMatch.lastTurnOpponentShoot && fastMatch.hasToRead;
			scored = fastMatch.lastTurnOpponentScored;
			bonus = fastMatch.lastTurnOpponentQuickShootBonus;
			bonusPoints = fastMatch.lastTurnOpponentQuickShootBonusPoints;
		}

		// Camera and alignment HUD switch to the opponent's side for the replay.
		SetPvPCamera(false);
		AlignmentsHudManager.Instance.EnableTeam(false);
		AlignmentsHudManager.Instance.DisableTeam(true);

		for(int i = 0; i < combines.Count; i++)
		{
			// The turn lights count down: with 3 combines they show 3, 2 and 1, then 0 after the
			// loop.
			ScoreHudManager.Instance.UpdateTurnLights(false, combines.Count - i);
			yield return StartCoroutine(GiveCombinePoints(combines[i], false));
		}
		ScoreHudManager.Instance.UpdateTurnLights(false, 0);

		if(shoot)
		{
			hasScored = scored;
			// ScoreGoal needs LevelManager.lastCombine for the scorer's name. Without it, the goal
			// is counted directly and the generic scored animation plays instead.
			if(scored && LevelManager.Instance.lastCombine != null)
			{
				yield return StartCoroutine(ScoreGoal(false));
			}
			else
			{
				if(scored)
				{
					currentMatch.opponentTeamGoals++;
				}
				yield return StartCoroutine(MatchAnimationManager.instance.PlayScoredCoroutine(scored, currentMatch.opponentTeam.name.ToUpper(), currentMatch.myTeamAlignment.GetGoalkeeper().nickname));
				ScoreHudManager.Instance.UpdateGoalLabels();
			}

			// Resets the ball to midfield and zeroes this team's goalkeeper shield, before any
			// bonus is added.
			ResetAfterShoot(false);

			if(bonus)
			{
				AddBonusPoints(false, bonusPoints);
			}
		}

		givingOpponentPoints = false;

		// Each callback gets a non-faulted, completed result only after givingOpponentPoints is
		// cleared, so turn checks made in them already see the replay as over.
		foreach(Action<Dictionary<string, object>> callback in callbackList)
		{
			callback(new Dictionary<string, object> { { "faulted", false }, { "completed", true } });
		}
	}

	/// <summary>
	/// Adds the points to the team's score and its goalkeeper shield, and caps the shield at
	/// GenericMatch.GOALKEEPER_MAXSHIELD. The score keeps the full amount. The copy in MatchManager
	/// is raised without the cap and only for this player's team.
	/// </summary>
	private void AddPointAndUpdateGoalKeeper(bool myTeam, int points)
	{
		if(myTeam)
		{
			Instance.currentMatch.myTeamPoints += points;
			Instance.currentMatch.myTeamGoalkeeperShield += points;

			if(MatchManager.instance != null)
			{
				MatchManager.instance.pvpPoints += points;
				MatchManager.instance.goalkeeperPvPShield += points;
			}
			
			if(Instance.currentMatch.myTeamGoalkeeperShield >= GenericMatch.GOALKEEPER_MAXSHIELD)
			{
				Instance.currentMatch.myTeamGoalkeeperShield = GenericMatch.GOALKEEPER_MAXSHIELD;
			}
		}
		else
		{
			Instance.currentMatch.opponentTeamPoints += points;
			Instance.currentMatch.opponentTeamGoalkeeperShield += points;			
			
			if(Instance.currentMatch.opponentTeamGoalkeeperShield >= GenericMatch.GOALKEEPER_MAXSHIELD)
			{
				Instance.currentMatch.opponentTeamGoalkeeperShield = GenericMatch.GOALKEEPER_MAXSHIELD;
			}
		}

		ScoreHudManager.Instance.UpdateGoalKeeperBar(myTeam, points);
	}

	/// <summary>
	/// The ball position runs toward the opponent's goal: this team's points raise it and the
	/// opponent's lower it. For example, 500 plus 120 of my points gives 620.
	/// </summary>
	private void UpdateScoreAndBallPosition(bool myTeam, int points)
	{
		if(myTeam)
		{
			Instance.currentMatch.myTeamPoints += points;
			Instance.currentMatch.ballPosition += points;

			if(MatchManager.instance != null)
			{
				MatchManager.instance.pvpPoints += points;
			}
		}
		else
		{
			Instance.currentMatch.opponentTeamPoints += points;
			Instance.currentMatch.ballPosition -= points;
		}
	}

	/// <summary>
	/// Adds the bonus points to ball position
	/// </summary>
	/// <param name="myTeam">If set to <c>true</c> my team.</param>
	/// <param name="points">Points.</param>
	public void AddBonusPoints(bool myTeam, int points)
	{
		// Each team gets half the points by integer division (25 gives 12). Only the scores
		// change; the ball position isn't touched here.
		Debug.Log("AddBonusPoints - (myTeam = " + myTeam + ", points = " + points + ")");

		//Add Points 50% for each team
		if(myTeam)
		{
			Instance.currentMatch.myTeamPoints += points/2;

			if(MatchManager.instance != null)
			{
				MatchManager.instance.pvpPoints += points/2;
			}
		}
		else
		{
			Instance.currentMatch.opponentTeamPoints += points/2;
		}

		ScoreHudManager.Instance.UpdatePoints();
	}

	/// <summary>
	/// Sets up the HUD for the current match and plays the kick-off; the match manager that started
	/// it runs the turns afterwards.
	/// </summary>
	public IEnumerator FirstTurn()
	{
		// The HUD is built before the loading pop-up is hidden, so the player never sees it empty.
		currentState = GameState.Starting;
		leftMatchTurns = currentMatch.turn;

		AlignmentsHudManager.Instance.InitiateHUDs();
		AlignmentsHudManager.Instance.CreateAllPlayerIcons();
		ScoreHudManager.Instance.UpdateAllGenericLabels();
		ScoreHudManager.Instance.UpdateGoalKeeperBar(true);
		ScoreHudManager.Instance.UpdateGoalKeeperBar(false);
		SetShieldTextures();

		SetLoadingPopUpVisibility(false);

		// Kick-off only when scores and goals are all zero; a resumed match with any score plays
		// the other opening.
		bool kickOff = currentMatch.myTeamPoints == 0 && currentMatch.opponentTeamPoints == 0 && currentMatch.myTeamGoals == 0 && currentMatch.opponentTeamGoals == 0;
		yield return StartCoroutine(MatchAnimationManager.instance.PlayInitCoroutine(kickOff));

		// Listeners hear that the match started only after the opening animation.
		MatchEventManager.ThrowOnMatchStarted();
	}

	public void SetPvPCamera(bool myTeam)
	{
		Camera3DManager.Instance.MoveCameraToSideOfTeam(myTeam);
	}

	/// <summary>
	/// Whose turn the match says it is; a PvP replay of the opponent's turn counts as theirs.
	/// </summary>
	public bool GetMyTurn()
	{
		// PvP turns come from the server record, and a replay in progress counts as the opponent's
		// turn.
		PvpMatch pvpMatch = currentMatch as PvpMatch;
		if(pvpMatch != null)
		{
			return pvpMatch.isMyTurn && !givingOpponentPoints;
		}

		PvpFastMatch fastMatch = currentMatch as PvpFastMatch;
		if(fastMatch != null)
		{
			return fastMatch.isMyTurn && !givingOpponentPoints;
		}

		// Outside PvP, the shooting phase also counts as the player's turn.
		return currentState == GameState.MyTurn || currentState == GameState.Shooting;
	}

	public bool HaveInfoToRead()
	{
		// Single-player and tutorial matches never have info to read.
		PvpMatch pvpMatch = currentMatch as PvpMatch;
		if(pvpMatch != null)
		{
			return pvpMatch.hasToRead;
		}

		PvpFastMatch fastMatch = currentMatch as PvpFastMatch;
		return fastMatch != null && fastMatch.hasToRead;
	}

	/// <summary>
	/// Runs after the server answers a PvP save, end or refresh: the PvP manager picks the next
	/// state from the updated match.
	/// </summary>
	public void CheckPlayerTurn()
	{
		// Without a PvPMatchManager (fast matches use another manager) only the pending-turn
		// labels are updated here.
		refreshingMatchLock = false;

		ScoreHudManager.Instance.UpdatePendingTurns(currentMatch.myLeftMatchTurns, currentMatch.opponentLeftMatchTurns);

		PvPMatchManager manager = GetComponent<PvPMatchManager>();
		if(manager != null)
		{
			manager.CheckTurn();
		}
	}

	/// <summary>
	/// True while the user may move on the board.
	/// </summary>
	public bool IsMyTurn()
	{ 	
		// Unlike GetMyTurn, the Shooting state doesn't count.
		return currentState == GameState.MyTurn;
	}
	
	public bool IsOpponentTurn()
	{ 
		return currentState == GameState.OpponentTurn;
	}

	public void EndMatch()
	{
		// Runs once: the lock stays set, so later calls return early. It also stops a running
		// replay and opens the end pop-up after 4 s.
		Debug.Log("EndMatch - ShowingAnimationLock: " + showingAnimationLock);

		//Not allow run if animation is running
		if(showingAnimationLock)
			return;

		//Lock it and wait 2 secs
		showingAnimationLock = true;

		// This only works because the replay coroutine is started by name.
		StopCoroutine("GivePvPOpponentCombines");

		EndMatchPopup.instance.Invoke("Enable", 4.0f);
	}

	public void OnReturnPressed()
	{
		if(Instance.isTesting)
		{
			// Testing just reloads the current scene.
			Application.LoadLevel(Application.loadedLevel);
        }
		else
		{
			Debug.Log("Return Pressed");

			SetLoadingPopUpVisibility(true);

			GoToMainMenu();
		}
	}

	#region Actions taked by server
	/// <summary>
	/// The value is combine.value times a player stat, doubled when the matching power-up is on;
	/// typeOfScore and baseValueBeforeMultiply are stored on the combine. Green combines always use
	/// defence and charge the goalkeeper. Otherwise the ball's side decides. Example: ball past
	/// midfield, my team, value 4, attack 30, attack power gives 4 × 30 × 2 = 240 as attack. The
	/// scoringPlayer parameter hides the field of the same name.
	/// </summary>
	public int GetComboValue(Player scoringPlayer,Combine combine, bool myTeam)
	{
		int temporalValue = 0;
		
		if(combine.color == ItemColor.green)
		{
			temporalValue = combine.value * scoringPlayer.defenseValue;

			//Save this value for find out what kind of score was (Goalkeeper, Attack or defense)
			combine.typeOfScore = Combine.TypeOfScore.goalkeeper;

			//Save this value for animation
			combine.baseValueBeforeMultiply = scoringPlayer.defenseValue;

			if(combine.hasGoalkeeperPower == true)
			{
				temporalValue = temporalValue * 2;
				combine.hasPowerUpActive = true;
			}

			Debug.Log("Defense of (goalkeeper) " 
		          + scoringPlayer.name 
		          + " Defense with: " 
		          + temporalValue 
		          + " (" + scoringPlayer.defenseValue + "*"  + combine.value + " Powerup: " + combine.hasPowerUpActive + ") - Combine: " + combine.ToJSON());
		}
		else if(currentMatch.ballPosition> currentMatch.fieldLength/2)
		{
			// Past midfield my team is attacking, while the opponent defends with its defence
			// stat.
			if(myTeam)
			{
				temporalValue = combine.value * scoringPlayer.attackValue;

				//Save this value for find out what kind of score was (Goalkeeper, Attack or defense)
				combine.typeOfScore = Combine.TypeOfScore.attack;

				//Save this value for animation
				combine.baseValueBeforeMultiply = scoringPlayer.attackValue;

				if(combine.hasAttackPower == true)
				{
					temporalValue = temporalValue * 2;

					combine.hasPowerUpActive = true;
				}
			}
			else
			{
				temporalValue = combine.value * scoringPlayer.defenseValue;
				
				//Save this value for find out what kind of score was (Goalkeeper, Attack or defense)
				combine.typeOfScore = Combine.TypeOfScore.defense;

				//Save this value for animation
				combine.baseValueBeforeMultiply = scoringPlayer.defenseValue;

				if(combine.hasDefensePower == true)
				{
					temporalValue = temporalValue * 2;

					combine.hasPowerUpActive = true;
				}

				Debug.Log("Defense of " 
			          + scoringPlayer.name 
			          + " Attack with: " 
			          + temporalValue
			          + " (" + scoringPlayer.defenseValue + "*"  + combine.value + " Powerup: " + combine.hasPowerUpActive + ") - Combine: " + combine.ToJSON());
			}
		}
		else if(currentMatch.ballPosition < currentMatch.fieldLength/2)
		{
			// Before midfield my team defends, while the opponent attacks with its attack stat.
			if(myTeam)
			{
				temporalValue = combine.value * scoringPlayer.defenseValue;

				//Save this value for animation
				combine.baseValueBeforeMultiply = scoringPlayer.defenseValue;

				//Save this value for find out what kind of score was (Goalkeeper, Attack or defense)
				combine.typeOfScore = Combine.TypeOfScore.defense;

				if(combine.hasDefensePower == true)
				{
					temporalValue = temporalValue * 2;

					combine.hasPowerUpActive = true;
				}

				Debug.Log("Defense of " 
			          + scoringPlayer.name 
			          + " Defense with: " 
			          + temporalValue
			          + " (" + scoringPlayer.defenseValue + "*"  + combine.value + " Powerup: " + combine.hasPowerUpActive + ") - Combine: " + combine.ToJSON());
			}
			else
			{
				temporalValue = combine.value * scoringPlayer.attackValue;

				//Save this value for animation
				combine.baseValueBeforeMultiply = scoringPlayer.attackValue;

				//Save this value for find out what kind of score was (Goalkeeper, Attack or defense)
				combine.typeOfScore = Combine.TypeOfScore.attack;

				if(combine.hasAttackPower == true)
				{
					temporalValue = temporalValue * 2;

					combine.hasPowerUpActive = true;
				}

				Debug.Log("Attack of " 
			          + scoringPlayer.name 
			          + " Attack with: " 
			          + temporalValue
			          + " (" + scoringPlayer.attackValue + "*"  + combine.value + " Powerup: " + combine.hasPowerUpActive + ") - Combine: " + combine.ToJSON());
			}
		}
		else if(currentMatch.ballPosition == currentMatch.fieldLength/2)
		{
			// At exactly midfield, either team scores as an attack.
			temporalValue = combine.value * scoringPlayer.attackValue;

			//Save this value for find out what kind of score was (Goalkeeper, Attack or defense)
			combine.typeOfScore = Combine.TypeOfScore.attack;
			
			//Save this value for animation
			combine.baseValueBeforeMultiply = scoringPlayer.attackValue;

			if(combine.hasAttackPower == true)
			{
				temporalValue = temporalValue * 2;
				combine.hasPowerUpActive = true;
			}

			Debug.Log("First movement of " 
		          + scoringPlayer.name 
		          + " Attack with: " 
		          + temporalValue
		          + " (" + scoringPlayer.attackValue + "*"  + combine.value + " Powerup: " + combine.hasPowerUpActive + ") - Combine: " + combine.ToJSON());
		}
		
		return temporalValue;
	}	
	#endregion

	/// <summary>
	/// Nothing is stored while testing. My combines go to the online list, or to the offline store
	/// in the tutorial; opponent combines are stored only outside multiplayer.
	/// </summary>
	public void SaveCombine(bool myTeam, Combine combine)
	{
		if(!isTesting)
		{
			//If the combine is comming from my team save it to the local list
			if(myTeam)
			{
				//Online
				if(MatchManager.instance.matchType != MatchManager.MatchType.tutorial)
				{
					MatchManager.instance.combines.Add(combine);
				}
				else //Offline
				{
				   	MatchManager.instance.AddMyCombines(combine);
				}
			}
			else if(!Instance.currentMatch.IsMultiplayer())
			{
				MatchManager.instance.AddOpponentCombines(combine);
			}
			else{
				//Don't save opponent combos on relational memory (If its multiplayer)
			}
		}
	}

	#region AI Feature
	/// <summary>
	/// After 0.8 s it draws how many combines the computer makes. For each one it rolls for a
	/// power-up, picks a line or square combo, builds it on the board, shows its TV scene and
	/// applies it before the next.
	/// </summary>
	IEnumerator MakeAIMovement()
	{
		yield return new WaitForSeconds(0.5f);
		
		//Wait for the animation to end
		yield return new WaitForSeconds(0.3f);
		
		//Generate the probabilities and the results based
		WeightedList weightedListNumberChance = AIComboNumberProbabilities;
		
		int result = weightedListNumberChance.GetRandom();
		
		for(int i = 0; i < result; ++i)
		{
			// Random.Range with floats includes both ends, so the draw lies in 0 to 1.001; a
			// chance of 0.25 gives a power-up about a quarter of the time.
			float probabilityForPowerUp = UnityEngine.Random.Range(0.0f, 1001.0f)/1000.0f;
			bool containsPowerUp = false;
			
			if(probabilityForPowerUp < AIPowerUpProbability)
			{
				containsPowerUp = true;
			}
			
			WeightedList weightedListComboSN = AIComboSizeProbabilities;
			
			// The integer Random.Range excludes its maximum, so this is 0 or 1.
			int selectorForCombo = UnityEngine.Random.Range(0, 2);
			int resultSizeCombo = 0;
			
			switch(selectorForCombo)
			{
			case 0: //Line Combo
			{
				// A line has at least 3 items; a draw of 2 makes a line of 5.
				resultSizeCombo = 3 + weightedListComboSN.GetRandom();
				GenerateCombine(Combine.CombineType.laligacombine, resultSizeCombo, containsPowerUp, false, false, false);
				
				if(I2.Loc.LocalizationManager.CurrentLanguage != "Español")
				{
					//Show on Second Team: Line!
					yield return ScoreHudManager.Instance.PlayTVScene("combocorto",ScriptLocalization.Get("COMBO DE") + " " + resultSizeCombo);
				}
				else
				{
					//Show on Second Team: Combo de Resultado!
					yield return ScoreHudManager.Instance.PlayTVScene("combocorto",ScriptLocalization.Get("¡COMBO DE") + " " + resultSizeCombo + "!");
				}
			}
				break;
			case 1: //Square Combo
			{
				//This is static always must be for this kind of combo
				resultSizeCombo = 4;
				// Square combos always have 4 items.
				GenerateCombine(Combine.CombineType.squarecombine, resultSizeCombo, containsPowerUp, false, false, false);
				
				if(I2.Loc.LocalizationManager.CurrentLanguage != "Español")
				{
					//Show on Second Team: Line!
					yield return ScoreHudManager.Instance.PlayTVScene("combocuadrado",ScriptLocalization.Get("COMBO DE") + " " + resultSizeCombo);
				}
				else
				{
					//Show on Second Team: Combo de Resultado!
					yield return ScoreHudManager.Instance.PlayTVScene("combocuadrado",ScriptLocalization.Get("¡COMBO DE") + " " + resultSizeCombo + "!");
				}
			}
				break;
			}
			
			// Applies the board cells kept by GenerateCombine in lastCombine just above.
			yield return StartCoroutine(LevelManager.Instance.ApplyCombineToBoard(LevelManager.Instance.lastCombine.myCombine));

			// The board returns to idle before the next combine is generated.
			LevelManager.Instance.OnIdleState();
		}
		
		yield return null;
	}
	#endregion

	/// <summary>
	/// The shot is decided by the server task "MakeShoot". If the task faults, a local formula
	/// decides. Testing always scores.
	/// </summary>
	public IEnumerator MakeAIShoot(bool myTeam, int overshoot)
	{
		int goalkeeperShield = 0;
		// The shield read is always this player's keeper's, whatever myTeam says.
		goalkeeperShield = currentMatch.myTeamGoalkeeperShield;

		bool shootResult = false;

		if(!isTesting)
		{
			Dictionary<string, object> shootParams = new Dictionary<string, object>();
			shootParams.Add("overshoot", overshoot);
			shootParams.Add("goalkeeperShield", goalkeeperShield);
			shootParams.Add("fieldLength", currentMatch.fieldLength);
			
			Dictionary<string, object> shootResults = new Dictionary<string, object>();
	
			// The loading pop-up covers the wait for the server task.
			SetLoadingPopUpVisibility(true);

			//Always run this function offline
			yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("MakeShoot", shootParams, shootResults, false, 5));
	
			SetLoadingPopUpVisibility(false);

			Debug.Log("MakeAIShoot - makeShoot -> t.IsFaulted: " + shootResults["faulted"]);
			
			// The result dictionary holds strings or booleans, so both entries are read through
			// ToString and parsed.
			if(bool.Parse(shootResults["faulted"].ToString()) == false)
			{
				shootResult = bool.Parse(shootResults["data"].ToString());
			}
			else
			{
				// Local fallback. With fieldLength 1600 the middle term is (1600 − 1000) / 6 =
				// 100; overshoot 50 and shield 120 give 30 ≥ 0, a goal.
				shootResult = (overshoot + (currentMatch.fieldLength - MAX_GOALKEEPER_SHIELD)/6 - goalkeeperShield) >= 0;
			}
		}
		else
		{
			shootResult = true;
		}

		hasScored = shootResult;
		
		if(shootResult == true)
		{
			// The computer's goal counts for the opponent.
			yield return StartCoroutine(ScoreGoal(false));
		}
		else
		{
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("parada", ScriptLocalization.Get("¡PARADA DE") + " " + currentMatch.myTeamAlignment.GetGoalkeeper().nickname.ToUpper() + "!"));
		}

		// Called as ResetAfterShoot(myTeam), so the caller's flag picks which keeper's shield is
		// zeroed.
		ResetAfterShoot(myTeam);

		yield return null;
	}
	
	/// <summary>
	/// Needs LevelManager.lastCombine for the scorer's name. The goal is counted only after the TV
	/// scene ends.
	/// </summary>
	public IEnumerator ScoreGoal(bool myTeam)
	{
		if(!isTesting)
		{
			GoogleAnalyticsManager.Instance.LogEvent("Match","Goal", "MyTeam", 0);
		}

		Debug.Log("GOAL! of the team: " + myTeam);
		string scoringPlayerNickname = LevelManager.Instance.lastCombine.GetScoringPlayer(myTeam).nickname.ToUpper();

		if(myTeam)
		{
			string goalMessage = ScriptLocalization.Get("¡¡GOL DE") + " " + scoringPlayerNickname + "!!";

			// Outside Spanish the nickname comes before the localised text.
			if(I2.Loc.LocalizationManager.CurrentLanguage != "Español")
			{
				goalMessage = scoringPlayerNickname + " " + ScriptLocalization.Get("¡¡GOL DE");
			}

			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("gol", goalMessage));
			currentMatch.myTeamGoals++;
		}
		else
		{
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("gol", ScriptLocalization.Get("¡GOL DE") + " " + scoringPlayerNickname + "!"));
			currentMatch.opponentTeamGoals++;
		}
		
		ScoreHudManager.Instance.UpdateGoalLabels();
		
		ScoreHudManager.Instance.UpdatePoints();
	}

	/// <summary>
	/// On a miss, the opponent's keeper is named in the save scene.
	/// </summary>
	public IEnumerator MakePlayerShoot(bool isGoal)
	{
		if(isGoal)
		{
			hasScored = isGoal;

			//You make goal
			yield return StartCoroutine(Instance.ScoreGoal(true));
		}
		else
		{
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("parada", ScriptLocalization.Get("¡PARADA DE") + " " + currentMatch.opponentTeamAlignment.GetGoalkeeper().nickname.ToUpper() + "!"));
		}

		ResetAfterShoot(true);
	}

	/// <summary>
	/// After any shot the ball returns to midfield, and the shield of the keeper who faced the shot
	/// drops to 0, as does its HUD bar. The ball bar is set to 0 of 1 without animation.
	/// </summary>
	private void ResetAfterShoot(bool myTeam)
	{
		currentMatch.ballPosition = currentMatch.fieldLength/2;

		//Reset Goalkeeper Bar
		if(myTeam)
		{
			currentMatch.opponentTeamGoalkeeperShield = 0;
		}
		else
		{
			currentMatch.myTeamGoalkeeperShield = 0;
		}

		ScoreHudManager.Instance.UpdateGoalKeeperBar(!myTeam, 0);

		//UPdate Ball position
		ScoreHudManager.Instance.UpdateBallBarPosition(false, 0f, 1f);
	}
	
	/// <summary>
	/// Waits refreshingTimerSeconds and then refreshes the PvP match. OnApplicationPause stops it
	/// by name, so it must be started by name.
	/// </summary>
	private IEnumerator RefreshTimerCoroutine()
	{
		Debug.Log("RefreshTimerCoroutine - Init");

		yield return new WaitForSeconds(refreshingTimerSeconds);

		Debug.Log("RefreshTimerCoroutine - Refreshing match (" + refreshingMatchLock + ")");
		
		MatchManager.instance.RefreshCurrentPvPMatch(CheckPlayerTurn);
	}

	/// <summary>
	/// Takes a refreshed PvP_Match record ("match") as the current match and checks whose turn it
	/// is.
	/// </summary>
	private void RefreshMatch(Dictionary<string, object> content)
    {
		// Accepts the record already wrapped or as a raw ParseObject. Without a "match" key the
		// stored record is reused.
		if(content.ContainsKey("match"))
		{
			PvPMatchParseClass match = content["match"] as PvPMatchParseClass;
			MatchManager.instance.currentPvPMatch["match"] = match != null ? match : new PvPMatchParseClass(content["match"] as Parse.ParseObject);
		}

		SetMultiPlayerMatch(MatchManager.instance.currentPvPMatch);
		ScoreHudManager.Instance.UpdateAllGenericLabels();

		CheckPlayerTurn();
	}

	/// <summary>
	/// Only logs; a failed save isn't retried.
	/// </summary>
	private void OnPuzzleSaved(Dictionary<string, object> t)
	{
		//Do nothing if get errors
		if(bool.Parse(t["faulted"].ToString()) == false)
		{
			Debug.Log("OnPuzzleSaved: " + t["info"].ToString());
		}
		else
		{
			Debug.Log("OnPuzzleSaved: Not completed");
		}
	}

	/// <summary>
	/// The opponent's turn has been replayed: the record, saved, no longer has info to read, and the
	/// match takes the record's current values.
	/// </summary>
	private void OnResetLastTurnInfo(Dictionary<string, object> t)
	{
		// Marks the record as read and saves it without waiting, then refreshes from t at once.
		PvPMatchParseClass match = MatchManager.instance.currentPvPMatch["match"] as PvPMatchParseClass;
		match.parseObject["lastInfoReady"] = false;
		match.parseObject["teamToRead"] = "";
		match.parseObject.SaveAsync();

		RefreshMatch(t);
	}

	/// <summary>
	/// The timing log measures only the synchronous part; the scene load runs in _GoToMainMenu.
	/// </summary>
	public void GoToMainMenu()
	{
		float t1 = Time.time;

		Debug.Log("Go to Main Menu");

		SetLoadingPopUpVisibility(true);

		// Locks the pop-up visible so nothing hides it during the scene change.
		canDisableLoadingPopUp = false;

		AudioManager.instance.M_BaseAmbientMusic.stop();
		AudioManager.instance.StopRandomSecondaryAmbientSounds();
		
		// Clears the PvP push handler before the scene goes away.
		PushManager.instance.ClearOnPvPMatchPushReceived();

		StartCoroutine(_GoToMainMenu());

		float t2 = Time.time - t1;

		Debug.Log("GoToMainMenu cost " + t2);
	}

	private IEnumerator _GoToMainMenu()
	{
		float startTime = Time.time;

		// Loads the scene two build indices below the current one.
		AsyncOperation async = Application.LoadLevelAsync(Application.loadedLevel-2);

		// _RunMatchTimers is started by name in RunMatchTimers, so it can be stopped by name here.
		StopCoroutine("_RunMatchTimers");

		// Activation is held back; Unity's progress then stops at 0.9 until it is allowed.
		async.allowSceneActivation = false;

		float lapsed = 0f;

		float endTime = Time.time - startTime;

		Debug.Log("GoToMainMenu cost " + endTime);

		// Waits until the load reaches 0.9 and at least 2 s have passed, unless canChangeLevel
		// ends the wait first.
		while ((async.progress < 0.9f || lapsed < 2f) && !canChangeLevel) {

			Debug.Log("Changing to menu scene progress " + async.progress);

			lapsed += Time.deltaTime;
			yield return null;
		}

		async.allowSceneActivation = true;
	}

	public void SetLoadingPopUpVisibility(bool b)
	{
		// Once GoToMainMenu has cleared canDisableLoadingPopUp, every call is ignored.
		if(canDisableLoadingPopUp)
		{
			loadingPopUp.SetActive(b);
		}
	}

	/// <summary>
	/// The server leave runs first; the menu loads only in its callback.
	/// </summary>
	public void LeavePvPMatch()
	{
		SetLoadingPopUpVisibility(true);

		//Modify match and go to main menu
		MatchManager.instance.LeavePvPMatch(currentMatch, GoToMainMenu);
	}

	/// <summary>
	/// The menu starts loading at once while the server leave runs in parallel; the scene switches
	/// after 2 s and the load, or as soon as the leave returns.
	/// </summary>
	public void LeavePvPFastMatch()
	{
		SetLoadingPopUpVisibility(true);

		canChangeLevel = false;
		
		//Modify match and go to main menu
		GoToMainMenu();

		MatchManager.instance.LeavePvPFastMatch(currentMatch, OnLeavePvPFastMatch);
	}

	void OnLeavePvPFastMatch()
	{
		canChangeLevel = true;
	}

	/// <summary>
	/// The penalty help shows while the user is shooting, the match help otherwise.
	/// </summary>
	public void ShowHelpPopup()
	{
		if(isUserShooting)
		{
			popUpPenaltyHelp.Show();
		}
		else
		{
			popupMatchHelp.Show();
		}
	}

	/// <summary>
	/// A combine with its power-up active unlocks the super achievement for its typeOfScore. Any
	/// line combo unlocks "supercombo". Each unlocks only if it is listed and not yet achieved.
	/// </summary>
	public void CheckCombineAchievement(Combine c)
	{
		Debug.Log("CheckCombineAchievement: " + c.ToJSON() + " | hasPowerUpActive = " + c.hasPowerUpActive + " | typeOfScore = " + c.typeOfScore + " | combineType = " + c.combineType);

		string achievement = string.Empty;

		if(c.hasPowerUpActive)
		{
			switch(c.typeOfScore)
			{
			case Combine.TypeOfScore.attack:
				achievement = "supershot";
				break;
			case Combine.TypeOfScore.defense:
				achievement = "superdefense";
				break;
			case Combine.TypeOfScore.goalkeeper:
				achievement = "supergoalkeeperdefense";
				break;
			}
			
			if(AchievementManager.Instance.achievementsInfo.ContainsKey(achievement))
			{
				if(AchievementManager.Instance.achievementsInfo[achievement].achieved == false)
				{
					Debug.Log("CheckCombineAchievement: " + achievement + " achievement unlocked!");
					AchievementManager.Instance.UnlockAchievement(achievement);
				}
			}
		}

		if(c.combineType == Combine.CombineType.laligacombine)
		{
			achievement = "supercombo";
			
			if(AchievementManager.Instance.achievementsInfo.ContainsKey(achievement))
			{
				if(AchievementManager.Instance.achievementsInfo[achievement].achieved == false)
				{
					Debug.Log("CheckCombineAchievement: " + achievement + " achievement unlocked!");
					AchievementManager.Instance.UnlockAchievement(achievement);
				}
			}
		}
	}

	/// <summary>
	/// Started by name so that _GoToMainMenu can stop it.
	/// </summary>
	public void RunMatchTimers()
	{
		StartCoroutine("_RunMatchTimers");
	}

	/// <summary>
	/// Waits 0.1 s and ends.
	/// </summary>
	private IEnumerator _RunMatchTimers()
	{
		yield return new WaitForSeconds(0.1f);
	}

	#region Board
	public Camera cameraGame;
	/// <summary>
	/// The board's input area.
	/// </summary>
	public GameObject input;

	/// <summary>
	/// Builds the computer's combine on the board in a random colour and keeps it in
	/// LevelManager.lastCombine, for MakeAIMovement to apply. A power-up gives the goalkeeper's power
	/// to a green combine and attack and defence power to the others; the three flags force one.
	/// </summary>
	public void GenerateCombine(Combine.CombineType type, int size, bool containsPowerUp, bool attackPower, bool defensePower, bool goalkeeperPower)
	{
		// The integer range gives colour values 0 to 4.
		ItemColor color = (ItemColor)UnityEngine.Random.Range(0, 5);
		Combine combine = new Combine(type, color, LevelManager.Instance.BuildCombineOnBoard(type, size, color));
		// A power-up on a green combine gives only goalkeeper power. On any other colour it gives
		// attack and defence power together.
		combine.hasAttackPower = attackPower || (containsPowerUp && color != ItemColor.green);
		combine.hasDefensePower = defensePower || (containsPowerUp && color != ItemColor.green);
		combine.hasGoalkeeperPower = goalkeeperPower || (containsPowerUp && color == ItemColor.green);
		LevelManager.Instance.lastCombine = combine;
	}
	#endregion
}
