using UnityEngine;

/// <summary>
/// Runs a fast PvP match: the same turns as PvPMatchManager, with the short turn clock and the
/// record read through PvpFastMatch.
/// </summary>
public class PvPFastMatchManager : PvPMatchManager {

	protected override bool IsOver()
	{
		PvpFastMatch match = (PvpFastMatch)game.currentMatch;
		return match.ended || match.turn <= 0 || (match.isMyTurn && match.myRemainingTime.TotalSeconds <= 0) || (match.isOpponentTurn && match.opponentRemainingTime.TotalSeconds <= 0);
	}

	protected override int MovementsOfTurn()
	{
		int movements = ((PvpFastMatch)game.currentMatch).movementsLeft;
		return movements > 0 ? movements : game.movementsPerTurn;
	}

	protected override bool TurnTimedOut()
	{
		return ((PvpFastMatch)game.currentMatch).myRemainingTime.TotalSeconds <= 0;
	}
}
