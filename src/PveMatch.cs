/*
 * Builds a player-versus-environment match from a parsed match record. The parsing constructor
 * creates both teams and their alignments, zeroes both goalkeeper shields, sets the turn to 10 and
 * then calls Init to copy the remaining fields. Init writes into myTeam and opponentTeam, so those
 * teams must exist before it runs.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PveMatch : GenericMatch
{
	public WeightedList comboNumberProbabilities;
	public WeightedList comboSizeProbabilities;
	public float comboBonusProbability;

	public PveMatch()
	{
	}

	public PveMatch(MatchParseClass match)
	{
		myTeam = new Team();
		opponentTeam = new Team();
		myTeamAlignment = new TeamAlignment(match.alignmentTeam1, true, false);
		opponentTeamAlignment = new TeamAlignment(match.alignmentTeam2, false, false);
		myTeamGoalkeeperShield = opponentTeamGoalkeeperShield = 0;
		turn = 10;

		Init(match);
	}

	public void Init(MatchParseClass match)
	{
		type = MatchType.Pve;
		parseObject = match.parseObject;
		// The user's side is filled from PlayerManager rather than from the parsed match.
		myTeam.name = PlayerManager.instance.userTeam.teamName;
		myTeam.shield = PlayerManager.instance.userTeam.shield;
		myTeam.equippedShield = PlayerManager.instance.userTeam.equippedShield;
		opponentTeam.name = match.team2["name"].ToString();
		// Using "as" leaves the shield null, instead of throwing, when the stored value is not a
		// Dictionary<string, object>.
		opponentTeam.shield = match.team2["shield"] as Dictionary<string, object>;
		opponentTeam.equippedShield = "custom";
		myTeamPoints = match.pointsTeam1;
		opponentTeamPoints = match.pointsTeam2;
		myTeamGoals = match.goalsTeam1;
		opponentTeamGoals = match.goalsTeam2;
		fieldLength = match.fieldLength;
		ballPosition = match.ballPosition;
		comboNumberProbabilities = match.comboNumberProbabilities;
		comboSizeProbabilities = match.comboSizeProbabilities;
		comboBonusProbability = match.comboBonusProbability;
		moneyReward = match.reward;
	}
}
