using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs a single-player match from the GameManager's object: the user's turns on the board, the
/// computer's turns, the shots at goal and the save that closes the match on the server. Turns
/// alternate until GenericMatch.PassTurn reports none left; a shot ends the shooter's turn. The
/// other match managers build on its turn and shot helpers.
/// </summary>
public class PvEMatchManager : MonoBehaviour {

	public enum PveState { Starting, PlayerTurn, PlayerShoot, AITurn, AIShoot, Ending }

	public PveState currentState;

	/// <summary>
	/// Moves the user has left in the running turn.
	/// </summary>
	public int movementsLeft;

	protected bool shotTaken;
	protected bool hasShoot;

	protected GameManager game
	{
		get { return GameManager.Instance; }
	}

	/// <summary>
	/// The match events are static: a new match drops the listeners of the last one and counts the
	/// user's moves.
	/// </summary>
	protected void ListenToMatch()
	{
		MatchEventManager.ClearAllMatchEvents();
		MatchEventManager.OnCombinesChecked += OnCombinesChecked;
	}

	void OnDisable()
	{
		MatchEventManager.OnCombinesChecked -= OnCombinesChecked;
	}

	bool quitting;

	/// <summary>
	/// A test match (GameManager.isTesting) is not on the server.
	/// </summary>
	bool Running()
	{
		return GameManager.Instance != null && !GameManager.Instance.isTesting && GameManager.Instance.currentState != GameState.Ended;
	}

	void OnApplicationQuit()
	{
		quitting = true;
		if(Running())
		{
			OnMatchLeft(true);
		}
	}

	void OnDestroy()
	{
		// GameManager.GoToMainMenu keeps the loading popup up while the menu loads.
		if(!quitting && Running() && !GameManager.Instance.canDisableLoadingPopUp)
		{
			OnMatchLeft(false);
		}
	}

	/// <summary>
	/// The user left the running match for the menu, or quit the game in it: a single-player match
	/// is lost 3-0.
	/// </summary>
	protected virtual void OnMatchLeft(bool quitting)
	{
		MatchManager.instance.EndPvELeftMatch();
	}

	public void ChangeState(PveState state, bool force, float delay)
	{
		if(!force && state == currentState)
		{
			return;
		}

		currentState = state;
		StartCoroutine(RunState_Coroutine(state, delay));
	}

	IEnumerator RunState_Coroutine(PveState state, float delay)
	{
		if(delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		switch(state)
		{
		case PveState.Starting:
			yield return StartCoroutine(Starting_Coroutine());
			break;
		case PveState.PlayerTurn:
			yield return StartCoroutine(PlayerTurn_Coroutine());
			break;
		case PveState.PlayerShoot:
			yield return StartCoroutine(PlayerShoot_Coroutine());
			EndTurn(PveState.AITurn);
			break;
		case PveState.AITurn:
			yield return StartCoroutine(AITurn_Coroutine());
			break;
		case PveState.AIShoot:
			yield return StartCoroutine(game.MakeAIShoot(false, -game.currentMatch.ballPosition));
			EndTurn(PveState.PlayerTurn);
			break;
		case PveState.Ending:
			yield return StartCoroutine(Ending_Coroutine());
			break;
		}
	}

	protected virtual IEnumerator Starting_Coroutine()
	{
		game.currentState = GameState.Starting;
		game.SetLoadingPopUpVisibility(true);
		ListenToMatch();

		Match match = null;
		if(game.isTesting)
		{
			match = Match.CreateTestMatch();
		}
		else
		{
			GlobalManager.instance.isPlayingMultiplayer = false;
			GlobalManager.instance.isPlayingSingleplayer = true;
			GlobalManager.instance.isPlayingTutorial = false;
			MatchManager.instance.combines.Clear();
			MatchManager.instance.CreateNewPvEMatch(null, m => match = m);
		}
		while(match == null)
		{
			yield return null;
		}

		game.SetSinglePlayerMatch(match);
		yield return StartCoroutine(Kickoff_Coroutine());

		ChangeState(PveState.PlayerTurn, true, 0f);
	}

	protected IEnumerator Kickoff_Coroutine()
	{
		game.StartCoroutine(LevelManager.Instance.GenerateLevel());
		yield return new WaitForSeconds(0.1f);
		yield return game.StartCoroutine(game.FirstTurn());
	}

	protected virtual IEnumerator PlayerTurn_Coroutine()
	{
		yield return StartCoroutine(PlayMoves_Coroutine(game.movementsPerTurn));

		if(ReachedGoal(true))
		{
			ChangeState(PveState.PlayerShoot, true, 0f);
		}
		else
		{
			EndTurn(PveState.AITurn);
		}
	}

	IEnumerator AITurn_Coroutine()
	{
		BeginTurn(false, 0);

		yield return game.StartCoroutine("MakeAIMovement");

		if(ReachedGoal(false))
		{
			ChangeState(PveState.AIShoot, true, 0f);
		}
		else
		{
			EndTurn(PveState.PlayerTurn);
		}
	}

	/// <summary>
	/// Closes the match on the server; the answer ends it (MatchManager.OnSaveMatchTurn). A test
	/// match just ends.
	/// </summary>
	protected virtual IEnumerator Ending_Coroutine()
	{
		game.currentState = GameState.Ended;
		yield return StartCoroutine(MatchAnimationManager.instance.PlayEndMatchAnimationCoroutine(game.currentMatch.HasMyTeamWon()));
		if(game.isTesting)
		{
			game.EndMatch();
			yield break;
		}
		game.SetLoadingPopUpVisibility(true);
		MatchManager.instance.SaveMatchTurn();
	}

	/// <summary>
	/// Passes the turn on, or ends the match when no turns are left.
	/// </summary>
	protected void EndTurn(PveState next)
	{
		bool ended = game.currentMatch.PassTurn();
		game.leftMatchTurns = game.currentMatch.turn;

		ChangeState(ended ? PveState.Ending : next, true, 0.5f);
	}

	protected void BeginTurn(bool myTeam, int movements)
	{
		game.currentState = myTeam ? GameState.MyTurn : GameState.OpponentTurn;
		movementsLeft = movements;
		hasShoot = false;
		game.hasScored = false;
		game.hasGotBonus = false;

		game.SetPvPCamera(myTeam);
		AlignmentsHudManager.Instance.ClearAllLabels();
		AlignmentsHudManager.Instance.EnableTeam(myTeam);
		AlignmentsHudManager.Instance.DisableTeam(!myTeam);
		ScoreHudManager.Instance.UpdateTurnLights(myTeam, movements);
		ScoreHudManager.Instance.UpdatePendingTurns();
	}

	/// <summary>
	/// The user's part of a turn: moves on the board until none are left or the ball reaches the
	/// rival goal; a move under way is played out first.
	/// </summary>
	protected IEnumerator PlayMoves_Coroutine(int movements)
	{
		BeginTurn(true, movements);
		yield return StartCoroutine(WaitMoves_Coroutine(0));
	}

	protected IEnumerator WaitMoves_Coroutine(int left)
	{
		while((game.currentState == GameState.MyTurn && movementsLeft > left && !TurnTimedOut()) || LevelManager.Instance.state != LevelManager.BoardState.Idle)
		{
			yield return null;
		}
	}

	protected virtual bool TurnTimedOut()
	{
		return false;
	}

	protected bool ReachedGoal(bool myTeam)
	{
		return myTeam ? game.currentMatch.ballPosition >= game.currentMatch.fieldLength : game.currentMatch.ballPosition <= 0;
	}

	protected virtual void OnCombinesChecked(List<Combine> combines)
	{
		if(game.currentState != GameState.MyTurn || combines.Count == 0)
		{
			return;
		}

		movementsLeft--;
		ScoreHudManager.Instance.UpdateTurnLights(true, movementsLeft);

		if(movementsLeft <= 0 || ReachedGoal(true))
		{
			game.currentState = GameState.OpponentTurn;
		}
	}

	/// <summary>
	/// The user's shot: the aim sweeps across the goal line and Shoot() fires it; the goal opening
	/// grows with the overshoot and shrinks with the goalkeeper's shield. A quick goal earns the
	/// turn's bonus.
	/// </summary>
	protected IEnumerator PlayerShoot_Coroutine()
	{
		GenericMatch match = game.currentMatch;
		int overshoot = match.ballPosition - match.fieldLength;
		float opening = Mathf.Clamp(90f + overshoot * 0.1f - match.opponentTeamGoalkeeperShield * 0.08f, 10f, 170f);

		GoalArea goalArea = FindObjectOfType<GoalArea>();
		if(goalArea != null)
		{
			goalArea.Angle = opening;
		}

		game.currentState = GameState.Shooting;
		game.isUserShooting = true;
		shotTaken = false;
		MatchEventManager.ThrowOnShootStarted();

		float start = Time.time;
		while(!shotTaken && Time.time - start < GenericMatch.SHOOT_MAX_TIME)
		{
			yield return null;
		}

		float aim = ((Time.time - start) * 120f) % 360f;
		aim = aim < 180f ? aim : 360f - aim;
		bool isGoal = shotTaken && Mathf.Abs(aim - 90f) <= opening * 0.5f;

		game.isUserShooting = false;
		hasShoot = true;
		game.hasGotBonus = isGoal && Time.time - start < GenericMatch.SHOOT_MAX_TIME / 3f;

		yield return game.StartCoroutine(game.MakePlayerShoot(isGoal));

		if(game.hasGotBonus)
		{
			game.AddBonusPoints(true, LevelManager.Instance.pointsInTurn);
		}

		MatchEventManager.ThrowOnShootEnded(isGoal);
	}

	/// <summary>
	/// The tap that fires the shot at goal.
	/// </summary>
	public void Shoot()
	{
		if(game.isUserShooting)
		{
			shotTaken = true;
		}
	}
}
