/*
 * Sets up a fixed offline tutorial match that has no Parse record behind it. Both teams, both
 * alignments and both custom shields come from hard-coded data. Scores start at zero, the ball
 * sits in the middle of a 2000-long field, and the match has 10 turns and no money reward. The
 * class also holds a fixed puzzle, per-phase lists of activated items and alpha values, weighted
 * lists for combo count and combo size, and a combo bonus chance.
 */
using UnityEngine;
using System;

using System.Collections.Generic;

[Serializable]
public class TutorialMatch : GenericMatch
{
	/// <summary>
	/// Weighted values for how many combos and how large they are; both are filled in the
	/// constructor.
	/// </summary>
	public WeightedList comboNumberProbabilities;
	public WeightedList comboSizeProbabilities;
	public float comboBonusProbability;
	/// <summary>
	/// A fixed 30-entry layout with values 0 to 4, so the tutorial board is the same on every run.
	/// </summary>
	public List<int> tutorialPuzzle = new List<int>(){ 2, 3, 0, 3, 3, 2, 4, 3, 1, 1, 2, 2, 3, 0, 3, 1, 0, 4, 0, 4, 3, 2, 3, 1, 2, 3, 1, 0, 0, 4 };
	public List<bool> activatedItemsPhase_1 = new List<bool>(){ false, false, false, false, false, false, false, false, false, true, false, false, false, false, false, true, false, false, false, false, false, true, false, false, false, false, false, false, false, false };
	public List<bool> activatedItemsPhase_2 = new List<bool>(){ false, false, false, false, false, false, false, false, false, false, false, false, false, true, false, false, false, false, false, true, false, false, false, false, false, true, false, false, false, false };
	public List<bool> activatedItemsPhase_3 = new List<bool>(){ false, true, true, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false };
	/// <summary>
	/// Each alpha entry is either 0.5 or 1.
	/// </summary>
	public List<float> alphaItemsPhase_1 = new List<float>(){0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,1,1,1,0.5f,0.5f,0.5f,1,0.5f,0.5f,0.5f,0.5f,0.5f,1,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f};
	public List<float> alphaItemsPhase_2 = new List<float>(){0.5f,1,0.5f,0.5f,0.5f,0.5f,0.5f,1,0.5f,0.5f,0.5f,0.5f,1,1,1,0.5f,0.5f,0.5f,0.5f,1,0.5f,0.5f,0.5f,0.5f,0.5f,1,0.5f,0.5f,0.5f,0.5f};
	
	public List<float> alphaItemsPhase_3 = new List<float>(){0.5f,1,1,1,1,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f,0.5f};
	
	public TutorialMatch()
	{
		// No Parse object exists for this match, so code that reads parseObject has to handle
		// null.
		parseObject = null;
		type = GenericMatch.MatchType.Tutorial;
	
		myTeam = Team.CreateTutorialTeam();
		
		opponentTeam = Team.CreateTutorialIATeam();
		
		myTeamAlignment = new TeamAlignment().CreateTutorialTeamAlignment(myTeam);
		opponentTeamAlignment = new TeamAlignment().CreateTutorialTeam2Alignment(opponentTeam);
		
		myTeamPoints = 0;
		opponentTeamPoints = 0;
		
		// This chained assignment zeroes goals, goalkeeper shields and points for both sides in
		// one statement.
		myTeamGoals = opponentTeamGoals = myTeamGoalkeeperShield = opponentTeamGoalkeeperShield = myTeamPoints = opponentTeamPoints = 0;
		

		
		myTeam.equippedShield = "custom";
		
		// Keys ending in r, g, b or a hold numbers, and the others hold part names. The numbers
		// are boxed as a mix of int (1) and double, so code reading them has to convert rather
		// than cast to one type.
		myTeam.shield = new Dictionary<string, object>()
		{
			{"BotColor1 a", 1},
			{"BotColor1 b", 1 },
			{"BotColor1 g", 1 },
			{"BotColor1 r", 1 },
			{"BotColor2 a", 1 },
			{"BotColor2 b", 1 },
			{"BotColor2 g", 1 },
			{"BotColor2 r", 1 },
			{"BotOutline","OutlineDown7" },
			{"BotPattern","PatternDown4" },
			{"BotPatternBase","ShapeDown7" },
			{"MidSymbol","Detail13" },
			{"TopColor1 a",1 },
			{"TopColor1 b",0.003622408 },
			{"TopColor1 g",0.4926471 },
			{"TopColor1 r",0.02048525 },
			{"TopColor2 a",1 },
			{"TopColor2 b",0.003622408 },
			{"TopColor2 g",0.4926471 },
			{"TopColor2 r",0.02048525 },
			{"TopOutline","OutlineUp1"},
			{"TopPattern","PatternUp1" },
			{"TopPatternBase","ShapeUp1" },
			{"TopSymbol","Crown10" }
		};
		
		opponentTeam.equippedShield = "custom";
		
		opponentTeam.shield = new Dictionary<string, object>()
		{
			{ "BotColor1 a", 1 },
			{ "BotColor1 b", 0.003622408 },
			{ "BotColor1 g", 0.4926471 },
			{ "BotColor1 r", 0.02048525 },
			{ "BotColor2 a", 1 },
			{ "BotColor2 b", 0.4039216 },
			{ "BotColor2 g", 0.9960784 },
			{ "BotColor2 r", 0.6156863 },
			{ "BotOutline", "OutlineDown3" },
			{ "BotPattern", "PatternDown3" },
			{ "BotPatternBase", "ShapeDown3" },
			{ "MidSymbol", "Detail4" },
			{ "TopColor1 a", 1 },
			{ "TopColor1 b", 0.01102942 },
			{ "TopColor1 g", 0.01102942 },
			{ "TopColor1 r", 0.375 },
			{ "TopColor2 a", 1 },
			{ "TopColor2 b", 0.01102942 },
			{ "TopColor2 g", 0.01102942 },
			{ "TopColor2 r", 0.375 },
			{ "TopOutline", "OutlineUp3" },
			{ "TopPattern", "PatternUp3" },
			{ "TopPatternBase", "ShapeUp3" },
			{ "TopSymbol", "Crown2" }
		};
		
		fieldLength = 2000;
		// 2000 × 0.5 = 1000, so the ball starts at the midpoint.
		ballPosition = (int)( fieldLength * 0.5f );
		
		comboNumberProbabilities = new WeightedList();
		comboNumberProbabilities.weightedList = new List<WeightedList.WeightedListElement>();
		// These weights add up to 100, with 75 of them on value 1.
		comboNumberProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 0, 5 ) );
		comboNumberProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 1, 75 ) );
		comboNumberProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 2, 15 ) );
		comboNumberProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 3, 4 ) );
		comboNumberProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 4, 1 ) );
		// A weight of 0 keeps value 5 in the list while giving it no share of the total.
		comboNumberProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 5, 0 ) );
		
		comboSizeProbabilities = new WeightedList();
		comboSizeProbabilities.weightedList = new List<WeightedList.WeightedListElement>();
		// These weights also add up to 100: size 3 has 70, and size 15 has 0.
		comboSizeProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 3, 70 ) );
		comboSizeProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 4, 15 ) );
		comboSizeProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 5, 9 ) );
		comboSizeProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 6, 2 ) );
		comboSizeProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 7, 3 ) );
		comboSizeProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 10, 1 ) );
		comboSizeProbabilities.weightedList.Add( new WeightedList.WeightedListElement( 15, 0 ) );
		
		comboBonusProbability = 0.1f;
		
		// The match has ten turns, and moneyReward 0 means finishing the tutorial pays nothing.
		turn = 10;
		moneyReward = 0;
	}
}
