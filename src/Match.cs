using System.Collections.Generic;

/// <summary>
/// A single-player match: built from the server's Match row, or locally for testing and the
/// tutorial. The AI's combo chances travel with it.
/// </summary>
public class Match : PveMatch
{
	public int reward;

	public Match() {}

	/// <summary>
	/// A null row (no match found) leaves an empty match.
	/// </summary>
	public Match(MatchParseClass match)
	{
		type = MatchType.Pve;
		if(match == null)
			return;

		myTeam = new Team();
		opponentTeam = new Team();
		myTeamAlignment = new TeamAlignment(match.alignmentTeam1, true, false);
		opponentTeamAlignment = new TeamAlignment(match.alignmentTeam2, false, false);
		Init(match);
		objectId = match.ObjectId;
		myTeam.objectId = PlayerManager.instance.userTeam.ObjectId;
		turn = match.turn;
		reward = moneyReward;
	}

	public static Match CreateTestMatch()
	{
		Match m = new Match();
		m.type = MatchType.Pve;
		m.myTeam = Team.CreateTestTeam();
		m.opponentTeam = Team.CreateIATeam();
		m.myTeamAlignment = new TeamAlignment().CreateTestTeamAlignment(m.myTeam);
		m.opponentTeamAlignment = new TeamAlignment().CreateTestTeam2Alignment(m.opponentTeam);
		m.FillLocal();
		return m;
	}

	public static Match CreateTutorialMatch()
	{
		TutorialMatch t = new TutorialMatch();
		Match m = new Match();
		m.type = MatchType.Tutorial;
		m.myTeam = t.myTeam;
		m.opponentTeam = t.opponentTeam;
		m.myTeamAlignment = t.myTeamAlignment;
		m.opponentTeamAlignment = t.opponentTeamAlignment;
		m.FillLocal();
		m.comboNumberProbabilities = t.comboNumberProbabilities;
		m.comboSizeProbabilities = t.comboSizeProbabilities;
		m.comboBonusProbability = t.comboBonusProbability;
		return m;
	}

	/// <summary>
	/// Kick-off values of a match that has no server row: ball at midfield, 10 turns, no reward.
	/// </summary>
	void FillLocal()
	{
		fieldLength = 2000;
		ballPosition = fieldLength / 2;
		turn = 10;
		reward = moneyReward = 0;
		comboNumberProbabilities = new WeightedList();
		comboNumberProbabilities.weightedList.Add(new WeightedList.WeightedListElement(0, 10));
		comboNumberProbabilities.weightedList.Add(new WeightedList.WeightedListElement(1, 70));
		comboNumberProbabilities.weightedList.Add(new WeightedList.WeightedListElement(2, 20));
		comboSizeProbabilities = new WeightedList();
		comboSizeProbabilities.weightedList.Add(new WeightedList.WeightedListElement(0, 80));
		comboSizeProbabilities.weightedList.Add(new WeightedList.WeightedListElement(1, 15));
		comboSizeProbabilities.weightedList.Add(new WeightedList.WeightedListElement(2, 5));
		comboBonusProbability = 0.1f;
	}
}
