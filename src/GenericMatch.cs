/*
 * Holds the state of one match for both sides and applies a few rules to it: teams, alignments,
 * goals, shields, points, movement points, ball position and turns. Callers count turns down with
 * PassTurn and add half of the movement points as a quick-shoot bonus. Each scored combine is
 * tallied into a per-side bucket dictionary. The winner is decided from goals first and then
 * points. CheckCombineAchievements reads the match type and asks the AchievementManager singleton
 * to unlock achievements.
 */
using UnityEngine;
using System.Collections.Generic;

using Parse;

public class GenericMatch {
	public static int GOALKEEPER_MAXSHIELD = 1000;
	public static int MAX_MATCH_TURNS = 10;
	public static float SHOOT_MAX_TIME = 15;

	/// <summary>
	/// IsMultiplayer treats the four Pvp values as multiplayer, and Tutorial also blocks
	/// achievements in CheckCombineAchievements.
	/// </summary>
	public enum MatchType { Pve, Tutorial, Pvp, PvpRanked, PvpFast, PvpFastRanked };

	public ParseObject parseObject;
	public string objectId;
	public MatchType type;
	public Team myTeam;
	public Team opponentTeam;
	public TeamAlignment myTeamAlignment;
	public TeamAlignment opponentTeamAlignment;
	public int myTeamGoals;
	public int opponentTeamGoals;
	public int myTeamGoalkeeperShield;
	public int opponentTeamGoalkeeperShield;
	public int myTeamPoints;
	public int opponentTeamPoints;
	public int myMovementPoints;
	public int opponentMovementPoints;
	public int fieldLength;
	public int ballPosition;
	/// <summary>
	/// Remaining turns, counted down by PassTurn.
	/// </summary>
	public int turn;
	public int myLeftMatchTurns;
	public int opponentLeftMatchTurns;
	/// <summary>
	/// Combine counts per bucket key, filled by AddMyCombines; the keys here must match those used
	/// in the switch, because ++ on an absent key throws KeyNotFoundException.
	/// </summary>
	public Dictionary<string, int> myCombinesDic = new Dictionary<string, int>{
		{"x3", 0},
		{"x4", 0},
		{"x5", 0},
		{"x6", 0},
		{"x7", 0},
		{"x10", 0},
		{"x15", 0}
	};
	public Dictionary<string, int> opponentCombinesDic = new Dictionary<string, int>{
		{"x3", 0},
		{"x4", 0},
		{"x5", 0},
		{"x6", 0},
		{"x7", 0},
		{"x10", 0},
		{"x15", 0}
	};
	public int moneyReward;

	public bool IsMultiplayer() {
		return (type == MatchType.Pvp || type == MatchType.PvpFast || type == MatchType.PvpRanked || type == MatchType.PvpFastRanked);
	}

	/// <summary>
	/// Decrements before testing, so with turn at 1 the call leaves 0 and returns true; further
	/// calls keep returning true as the value goes negative.
	/// </summary>
	public bool PassTurn() {
		turn--;
		return turn <= 0;
	}

	/// <summary>
	/// Adds half of that side's movement points, truncated by the int cast: 7 movement points give
	/// 3 points. The parameter hides the myTeam field and only picks the side.
	/// </summary>
	public void GiveQuickShootReward(bool myTeam) {
		if (myTeam) myTeamPoints += (int)(myMovementPoints * 0.5f);
		else opponentTeamPoints += (int)(opponentMovementPoints * 0.5f);
	}

	/// <summary>
	/// Goals decide first; on equal goals my team wins when its points are greater or equal, so 2-2
	/// goals with 50-50 points returns true.
	/// </summary>
	public bool HasMyTeamWon() {
		bool hasWon = false;
		if (myTeamGoals > opponentTeamGoals) hasWon = true;
		else if (myTeamGoals == opponentTeamGoals) {
			if (myTeamPoints > opponentTeamPoints || myTeamPoints == opponentTeamPoints) hasWon = true;
		}
		return hasWon;
	}

	/// <summary>
	/// Maps each combine type to a size bucket: lines of three to x3, lines of four and square2 to
	/// x4, the L and T shapes to x7, and so on; unlisted types are not counted.
	/// </summary>
	public void AddMyCombines(Combine c) {
		switch (c.combineType) {
			case Combine.CombineType.horizontal3:
			case Combine.CombineType.vertical3:
				myCombinesDic["x3"]++;
				break;
			case Combine.CombineType.horizontal4:
			case Combine.CombineType.vertical4:
			case Combine.CombineType.square2:
				myCombinesDic["x4"]++;
				break;
			case Combine.CombineType.horizontal5:
			case Combine.CombineType.vertical5:
				myCombinesDic["x5"]++;
				break;
			case Combine.CombineType.horizontal6:
				myCombinesDic["x6"]++;
				break;
			case Combine.CombineType.lcombine1:
			case Combine.CombineType.lcombine2:
			case Combine.CombineType.lcombine3:
			case Combine.CombineType.lcombine4:
			case Combine.CombineType.tcombine1:
			case Combine.CombineType.tcombine2:
			case Combine.CombineType.tcombine3:
			case Combine.CombineType.tcombine4:
				myCombinesDic["x7"]++;
				break;
			case Combine.CombineType.laligacombine:
				myCombinesDic["x10"]++;
				break;
			case Combine.CombineType.square3:
				myCombinesDic["x15"]++;
				break;
		}
	}

	public void AddOpponentCombines(Combine c) {
		switch (c.combineType) {
			case Combine.CombineType.horizontal3:
			case Combine.CombineType.vertical3:
				opponentCombinesDic["x3"]++;
				break;
			case Combine.CombineType.horizontal4:
			case Combine.CombineType.vertical4:
			case Combine.CombineType.square2:
				opponentCombinesDic["x4"]++;
				break;
			case Combine.CombineType.horizontal5:
			case Combine.CombineType.vertical5:
				opponentCombinesDic["x5"]++;
				break;
			case Combine.CombineType.horizontal6:
				opponentCombinesDic["x6"]++;
				break;
			case Combine.CombineType.lcombine1:
			case Combine.CombineType.lcombine2:
			case Combine.CombineType.lcombine3:
			case Combine.CombineType.lcombine4:
			case Combine.CombineType.tcombine1:
			case Combine.CombineType.tcombine2:
			case Combine.CombineType.tcombine3:
			case Combine.CombineType.tcombine4:
				opponentCombinesDic["x7"]++;
				break;
			case Combine.CombineType.laligacombine:
				opponentCombinesDic["x10"]++;
				break;
			case Combine.CombineType.square3:
				opponentCombinesDic["x15"]++;
				break;
		}
	}

	/// <summary>
	/// Runs two independent checks, and neither runs in Tutorial matches. An active power-up
	/// unlocks the achievement for its score type, and a laligacombine unlocks supercombo, so one
	/// combine can trigger both.
	/// </summary>
	public void CheckCombineAchievements(Combine c) {
		Debug.Log ("CheckCombineAchievement: " + c.ToJSON() + " | hasPowerUpActive = " + c.hasPowerUpActive + " | typeOfScore = " + c.typeOfScore + " | combineType = " + c.combineType);
		string achievementToCheck = string.Empty;
		if (c.hasPowerUpActive && type != MatchType.Tutorial) {
			switch (c.typeOfScore) {
			case Combine.TypeOfScore.attack: achievementToCheck = "supershot"; break;
			case Combine.TypeOfScore.defense: achievementToCheck = "superdefense"; break;
			case Combine.TypeOfScore.goalkeeper: achievementToCheck = "supergoalkeeperdefense"; break;
			}
			
			// ContainsKey skips ids the manager has no info for, and the achieved flag keeps an
			// unlocked achievement from being unlocked again.
			if (AchievementManager.Instance.achievementsInfo.ContainsKey(achievementToCheck) && !AchievementManager.Instance.achievementsInfo[achievementToCheck].achieved) {
				Debug.Log ("CheckCombineAchievement: " + achievementToCheck + " achievement unlocked!");
				AchievementManager.Instance.UnlockAchievement (achievementToCheck);
			}
		}

		if (c.combineType == Combine.CombineType.laligacombine && type != MatchType.Tutorial) {
			achievementToCheck = "supercombo";
			if (AchievementManager.Instance.achievementsInfo.ContainsKey(achievementToCheck) && !AchievementManager.Instance.achievementsInfo[achievementToCheck].achieved) {
				Debug.Log ("CheckCombineAchievement: " + achievementToCheck + " achievement unlocked!");
				AchievementManager.Instance.UnlockAchievement (achievementToCheck);
			}
		}
	}
}
