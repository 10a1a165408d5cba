using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

/// <summary>
/// Runs a turn-based PvP match (friendly or official): replays the opponent's last turn, lets the
/// user play the turn's moves and shot, saves the turn and, once the match is over, asks the
/// server to close it. Each server answer comes back through GameManager.CheckPlayerTurn.
/// </summary>
public class PvPMatchManager : PvEMatchManager {

	public enum PvpState { Starting, ReadingOpponentTurn, MyTurn, Shooting, SavingTurn, OpponentTurn, Ending }

	public PvpState pvpState;

	bool endRequested;

	public void ChangeState(PvpState state, bool force, float delay)
	{
		if(!force && state == pvpState)
		{
			return;
		}

		pvpState = state;
		StartCoroutine(RunPvpState_Coroutine(state, delay));
	}

	IEnumerator RunPvpState_Coroutine(PvpState state, float delay)
	{
		if(delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		switch(state)
		{
		case PvpState.Starting:
			game.currentState = GameState.Starting;
			game.SetLoadingPopUpVisibility(true);
			ListenToMatch();
			yield return game.StartCoroutine("InitiatePvPMatch");
			CheckTurn();
			break;
		case PvpState.ReadingOpponentTurn:
			List<Action<Dictionary<string, object>>> callbacks = new List<Action<Dictionary<string, object>>>();
			callbacks.Add(d => game.gameObject.SendMessage("OnResetLastTurnInfo", d));
			game.StartCoroutine("GivePvPOpponentCombines", callbacks);
			break;
		case PvpState.MyTurn:
			// The turn sends only what is scored in it.
			MatchManager.instance.combines.Clear();
			MatchManager.instance.pvpPoints = 0;
			MatchManager.instance.goalkeeperPvPShield = 0;
			yield return StartCoroutine(PlayMoves_Coroutine(MovementsOfTurn()));
			ChangeState(ReachedGoal(true) ? PvpState.Shooting : PvpState.SavingTurn, true, 0f);
			break;
		case PvpState.Shooting:
			yield return StartCoroutine(PlayerShoot_Coroutine());
			ChangeState(PvpState.SavingTurn, true, 0f);
			break;
		case PvpState.SavingTurn:
			game.currentState = GameState.OpponentTurn;
			game.SetLoadingPopUpVisibility(true);
			MatchManager.instance.SaveMatchTurn(hasShoot, game.hasScored, game.hasGotBonus);
			break;
		case PvpState.OpponentTurn:
			BeginTurn(false, 0);
			yield return StartCoroutine(WaitOpponent_Coroutine());
			break;
		case PvpState.Ending:
			game.currentState = GameState.Ended;
			endRequested = true;
			Match m = new Match();
			m.objectId = game.currentMatch.objectId;
			m.myTeam = game.currentMatch.myTeam;
			MatchManager.instance.EndPvPMatch(m);
			break;
		}
	}

	/// <summary>
	/// Asks the server for the match every few seconds until the opponent has played.
	/// </summary>
	IEnumerator WaitOpponent_Coroutine()
	{
		ParseObject record = game.currentMatch.parseObject;
		int turn = game.currentMatch.turn;

		while(pvpState == PvpState.OpponentTurn)
		{
			yield return new WaitForSeconds(GameManager.refreshingTimerSeconds);

			Task<ParseObject> fetch = ParseObject.GetQuery(record.ClassName).Include("team1").Include("team2").GetAsync(record.ObjectId);
			while(!fetch.IsCompleted)
			{
				yield return null;
			}

			if(pvpState == PvpState.OpponentTurn && !fetch.IsFaulted && (fetch.Result.Get<int>("turn") != turn || fetch.Result.Get<int>("status") == (int)PvPMatchParseClass.Status.finished))
			{
				game.gameObject.SendMessage("RefreshMatch", new Dictionary<string, object> { { "match", new PvPMatchParseClass(fetch.Result) } });
				yield break;
			}
		}
	}

	/// <summary>
	/// Picks the next state from the current match: the replay first, then the end, then whose turn
	/// it is. The server is asked to close a match once; if it refuses, play goes on.
	/// </summary>
	public void CheckTurn()
	{
		if(game.currentState == GameState.Ended && endRequested)
		{
			endRequested = false;
			ChangeState(game.GetMyTurn() ? PvpState.MyTurn : PvpState.OpponentTurn, true, 0f);
		}
		else if(game.HaveInfoToRead())
		{
			ChangeState(PvpState.ReadingOpponentTurn, true, 0f);
		}
		else if(IsOver())
		{
			ChangeState(PvpState.Ending, true, 0f);
		}
		else
		{
			ChangeState(game.GetMyTurn() ? PvpState.MyTurn : PvpState.OpponentTurn, true, 0f);
		}
	}

	/// <summary>
	/// A PvP match goes on without the user; giving up is LeavePvPMatch.
	/// </summary>
	protected override void OnMatchLeft(bool quitting)
	{
	}

	protected virtual bool IsOver()
	{
		PvpMatch match = (PvpMatch)game.currentMatch;
		return match.ended || match.turn <= 0 || match.parseObject.Get<int>("status") == (int)PvPMatchParseClass.Status.finished || (match.isMyTurn && match.myRemainingTime.TotalSeconds <= 0) || (match.isOpponentTurn && match.opponentRemainingTime.TotalSeconds <= 0);
	}

	protected virtual int MovementsOfTurn()
	{
		int movements = ((PvpMatch)game.currentMatch).movementsLeft;
		return movements > 0 ? movements : game.movementsPerTurn;
	}

	protected override bool TurnTimedOut()
	{
		return ((PvpMatch)game.currentMatch).myRemainingTime.TotalSeconds <= 0;
	}
}
