// Stand-in for the game's cloud functions of the matches: single-player matches, shots, PvP turns and their end, achievements.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		public const int FieldLength = 2000, MaxShield = 1000, TurnMoves = 10, PvEMatchTurns = 10;
		static readonly string[] LineUpColors = { "red", "blue", "purple", "yellow", "green" };

		/// The caller's open match of its current league, or a new one: its line-up (the one sent, else its best players), the
		/// computer team drawn for it (GetPvETeamPlayers), and the computer's combo odds, higher in the better divisions.
		public static object GetOrCreatePvEMatch(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			ParseObject league = CurrentLeague(team);
			ParseObject match = ServerStore.All("Match").LastOrDefault(m => !m.ContainsKey("endDate") && Points(m, "PvEleague", league));
			if (match == null)
			{
				int s = Strength(league);
				match = new ParseObject("Match");
				match["league"] = league; match["PvEleague"] = league; match["team"] = team;
				match["gamemode"] = "singlePlayer"; match["startDate"] = DateTime.UtcNow; match["status"] = 1;
				match["team1"] = new Dictionary<string, object> { { "name", team["name"] }, { "shield", team.ContainsKey("shield") ? team["shield"] : new Dictionary<string, object>() } };
				match["team2"] = BotTeam();
				match["alignmentTeam1"] = MyLineUp(team, parameters);
				match["alignmentTeam2"] = BotLineUp(league);
				foreach (string k in new[] { "goalsTeam1", "goalsTeam2", "pointsTeam1", "pointsTeam2", "reward" }) match[k] = 0;
				match["fieldLength"] = FieldLength; match["ballPosition"] = FieldLength / 2; match["turn"] = PvEMatchTurns;
				match["division"] = league["division"];
				match["balanceValues"] = new Dictionary<string, object> {
					{ "probComboAmount_0", 15 - 3 * s }, { "probComboAmount_1", 45 }, { "probComboAmount_2", 25 + 2 * s }, { "probComboAmount_3", 10 + s },
					{ "probComboAmount_4", 4 }, { "probComboAmount_5", 1 }, { "probComboSize_x3", 60 - 2 * s }, { "probComboSize_x4", 20 }, { "probComboSize_x5", 10 + s },
					{ "probComboSize_x6", 4 + s }, { "probComboSize_x7", 6 + s }, { "probComboSize_x10", 3 }, { "probComboSize_x15", 1 }, { "probComboBonus", 0.05 + 0.03 * s } };
				ServerStore.Save(match);
			}
			return new Dictionary<string, object> { { "ongoingMatch", match } };
		}

		/// The computer's players of the match, colour -> {player, attack and defence bonus, level}. The team the client drew
		/// (objectIDs, colour -> PlayerMaster id) is kept as the rival of the league's next match.
		public static object GetPvETeamPlayers(IDictionary<string, object> parameters)
		{
			ParseObject match = MyPvEMatch(Param<string>(parameters, "matchId"));
			ParseObject league = match.Get<ParseObject>("PvEleague");
			IDictionary<string, object> next = parameters["objectIDs"] as IDictionary<string, object>;
			if (IsLineUp(next))
			{
				league["nextAlignment"] = LineUpColors.ToDictionary(c => c, c => (object)next[c].ToString());
				ServerStore.Save(league);
			}
			int s = Strength(league);
			Dictionary<string, object> players = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> slot in match.Get<Dictionary<string, object>>("alignmentTeam2"))
				players[slot.Key] = new Dictionary<string, object> { { "player", slot.Value.ToString() }, { "attack", 5 * s }, { "defense", 5 * s }, { "level", s }, { "fatigue", MaxFatigue } };
			return new Dictionary<string, object> { { "players", players } };
		}

		/// The final score of a single-player match: the match closes, its money is paid (more for a win or a draw, and per
		/// goal), the players who played tire, the league table moves on.
		public static object SaveMatchTurn(IDictionary<string, object> parameters)
		{
			ParseObject match = MyPvEMatch(Param<string>(parameters, "matchid"));
			if (match.ContainsKey("endDate")) throw new InvalidOperationException("the match has already ended");
			int goals = Math.Max(0, Param<int>(parameters, "myGoals")), rivalGoals = Math.Max(0, Param<int>(parameters, "IAgoals"));
			int points = Math.Max(0, Param<int>(parameters, "points")), rivalPoints = Math.Max(0, Param<int>(parameters, "IApoints"));
			int result = goals != rivalGoals ? goals.CompareTo(rivalGoals) : points.CompareTo(rivalPoints);
			int reward = (result > 0 ? 3000 : result == 0 ? 1000 : 250) + 100 * goals;
			match["goalsTeam1"] = goals; match["goalsTeam2"] = rivalGoals; match["pointsTeam1"] = points; match["pointsTeam2"] = rivalPoints;
			match["ballPosition"] = Param<int>(parameters, "ballPosition"); match["turn"] = Param<int>(parameters, "turn");
			match["status"] = 3; match["endDate"] = DateTime.UtcNow; match["reward"] = reward;
			ServerStore.Save(match);
			ParseObject team = match.Get<ParseObject>("team");
			team["money"] = team.Get<int>("money") + reward;
			ServerStore.Save(team);
			Tire(team, match.Get<Dictionary<string, object>>("alignmentTeam1").Values, false);
			UpdateTable(match.Get<ParseObject>("PvEleague"));
			return match;
		}

		/// The caller left its open single-player match: it is lost 3-0, unless the score was already worse.
		public static object EndPvELeftMatch(IDictionary<string, object> parameters)
		{
			ParseObject league = CurrentLeague(MyTeam());
			ParseObject match = ServerStore.All("Match").LastOrDefault(m => !m.ContainsKey("endDate") && Points(m, "PvEleague", league));
			if (match == null) return "none";
			if (match.Get<int>("goalsTeam2") - match.Get<int>("goalsTeam1") < 3) { match["goalsTeam1"] = 0; match["goalsTeam2"] = 3; }
			match["status"] = 3; match["reward"] = 0; match["endDate"] = DateTime.UtcNow;
			ServerStore.Save(match);
			UpdateTable(league);
			return "lost";
		}

		/// The computer's shot: a goal when the overshoot and the field's length beat the goalkeeper's shield.
		public static object MakeShoot(IDictionary<string, object> parameters)
		{
			return Param<int>(parameters, "overshoot") + (Param<int>(parameters, "fieldLength") - 1000) / 6 - Param<int>(parameters, "goalkeeperShield") >= 0;
		}

		/// One turn of the caller's team: its points and shield, its shot (hasScored, sent only when it shot: the ball goes back
		/// to midfield and the beaten shield empties) or else the ball pushed by its non-goalkeeper points, its combines and
		/// board, its time; the turn passes to the rival, who replays it from lastTurnInfo. failCode 1: another device holds the team.
		public static object SavePvPMatchTurn(IDictionary<string, object> parameters)
		{
			ParseObject match = PvPMatch(Param<string>(parameters, "matchId"));
			ParseObject team = MyTeam();
			int side = Side(match, team), other = 3 - side;
			if (match.Get<int>("status") != side) throw new InvalidOperationException("it is not the team's turn");
			if (team.ContainsKey("userLockedId") && team.Get<int>("userLockedId") != 0 && team.Get<int>("userLockedId") != Param<int>(parameters, "userLockedId"))
				return new Dictionary<string, object> { { "failCode", 1 } };

			Dictionary<string, object> lastState = new Dictionary<string, object>();
			foreach (string k in new[] { "pointsTeam1", "pointsTeam2", "goalsTeam1", "goalsTeam2", "goalkeeperShieldTeam1", "goalkeeperShieldTeam2", "ballPosition" })
				lastState["old_" + k] = match.Get<int>(k);
			int points = Math.Max(0, Param<int>(parameters, "points")), shield = Math.Max(0, Param<int>(parameters, "goalkeeperShield"));
			int fieldLength = match.Get<int>("fieldLength");
			match["pointsTeam" + side] = match.Get<int>("pointsTeam" + side) + points;
			match["goalkeeperShieldTeam" + side] = Math.Min(MaxShield, match.Get<int>("goalkeeperShieldTeam" + side) + shield);
			if (parameters.ContainsKey("hasScored"))
			{
				bool scored = Param<bool>(parameters, "hasScored");
				if (scored) match["goalsTeam" + side] = match.Get<int>("goalsTeam" + side) + 1;
				match["ballPosition"] = fieldLength / 2;
				match["goalkeeperShieldTeam" + other] = 0;
				lastState["opHasScored"] = scored;
			}
			else
				match["ballPosition"] = Math.Max(0, Math.Min(fieldLength, match.Get<int>("ballPosition") + (side == 1 ? 1 : -1) * (points - shield)));

			List<object> combines = Param<List<object>>(parameters, "combines");
			List<object> turns = match.ContainsKey("combinesTeam" + side) ? match.Get<List<object>>("combinesTeam" + side) : new List<object>();
			turns.Add(combines);
			match["combinesTeam" + side] = turns;
			match["puzzleTeam" + side] = Param<List<object>>(parameters, "puzzle");
			DateTime now = DateTime.UtcNow;
			match["elapsedTimeTeam" + side] = match.Get<int>("elapsedTimeTeam" + side) + (int)(now - (match.ContainsKey("lastTurnDate") ? match.Get<DateTime>("lastTurnDate") : now)).TotalSeconds;
			match["lastTurnDate"] = now;
			match["turn"] = Math.Max(0, match.Get<int>("turn") - 1);
			match["team" + side + "TurnsLeft"] = Math.Max(0, match.Get<int>("team" + side + "TurnsLeft") - 1);
			match["status"] = other;
			match["movementsLeft"] = TurnMoves;
			match["lastTurnInfo"] = new Dictionary<string, object> { { "lastMovements", combines }, { "lastState", lastState }, { "lastBonus", new Dictionary<string, object> {
				{ "shootBonusAchieved", Param<bool>(parameters, "hasGotShootBonus") },
				{ "shootBonusPoints", Param<int>(parameters, "shootBonusPoints") } } } };
			match["lastInfoReady"] = true;
			match["teamToRead"] = match.Get<ParseObject>("team" + other).ObjectId;
			ServerStore.Save(match);
			return new Dictionary<string, object> { { "match", match } };
		}

		/// Closes a PvP match that is over: no turns left, or the side on turn out of its time.
		public static object EndPvPMatch(IDictionary<string, object> parameters)
		{
			ParseObject match = PvPMatch(Param<string>(parameters, "matchId"));
			Side(match, MyTeam());
			int onTurn = match.Get<int>("status");
			bool ended = onTurn == 3;
			if (!ended && match.Get<int>("turn") <= 0)
			{
				Finish(match, 0);
				ended = true;
			}
			else if (!ended && (onTurn == 1 || onTurn == 2))
			{
				DateTime now = DateTime.UtcNow;
				double spent = match.Get<int>("elapsedTimeTeam" + onTurn) + (match.ContainsKey("lastTurnDate") ? (now - match.Get<DateTime>("lastTurnDate")).TotalSeconds : 0);
				bool outOfTime = match.ContainsKey("matchTurnSecondsDuration") && spent > match.Get<float>("matchTurnSecondsDuration");
				if (outOfTime)
				{
					Finish(match, 2 + onTurn);
					ended = true;
				}
			}
			return new Dictionary<string, object> { { "ended", ended }, { "match", match } };
		}

		public static object LeavePvPMatch(IDictionary<string, object> parameters)
		{
			return Surrender(Param<string>(parameters, "matchid"));
		}

		public static object LeavePvPFastMatch(IDictionary<string, object> parameters)
		{
			return Surrender(Param<string>(parameters, "matchid"));
		}

		public static object UnlockAchievement(IDictionary<string, object> parameters)
		{
			string code = Param<string>(parameters, "achievementCode");
			ParseObject master = ServerStore.All("AchievementMaster").FirstOrDefault(a => a.ContainsKey("uniqueIdentifier") && a["uniqueIdentifier"] as string == code);
			if (master == null) throw new ArgumentException("unknown achievement " + code);
			ParseUser me = Me();
			ParseObject achievement = ServerStore.All("AchievementUser").FirstOrDefault(a => Points(a, "user", me) && Points(a, "achievementMaster", master)) ?? new ParseObject("AchievementUser");
			achievement["user"] = me;
			achievement["achievementMaster"] = master;
			achievement["achieved"] = true;
			ServerStore.Save(achievement);
			return new Dictionary<string, object> { { "achievementCode", code }, { "completed", true } };
		}

		/// 0 in the lowest division (3) up to 2 in the best (1).
		static int Strength(ParseObject league) { return Math.Max(0, Math.Min(2, 3 - league.Get<int>("division"))); }

		static ParseObject MyPvEMatch(string id)
		{
			ParseObject match = ServerStore.Get("Match", id);
			if (match == null || !Points(match, "team", MyTeam())) throw new ArgumentException("no such match of the caller");
			return match;
		}

		static ParseObject PvPMatch(string id)
		{
			ParseObject match = ServerStore.Get("PvP_Match", id) ?? ServerStore.Get("PvP_FastMatch", id);
			if (match == null) throw new ArgumentException("no such match");
			return match;
		}

		static int Side(ParseObject match, ParseObject team)
		{
			if (Points(match, "team1", team)) return 1;
			if (Points(match, "team2", team)) return 2;
			throw new InvalidOperationException("the caller's team does not play this match");
		}

		/// A played match's result for that side: above 0 a win, 0 a draw; goals decide, then puzzle points.
		static int Result(ParseObject match, int side)
		{
			int goals = match.Get<int>("goalsTeam" + side).CompareTo(match.Get<int>("goalsTeam" + (3 - side)));
			return goals != 0 ? goals : match.Get<int>("pointsTeam" + side).CompareTo(match.Get<int>("pointsTeam" + (3 - side)));
		}

		static bool IsLineUp(IDictionary<string, object> lineUp)
		{
			return lineUp != null && LineUpColors.All(c => lineUp.ContainsKey(c) && lineUp[c] != null && ServerStore.Get("PlayerMaster", lineUp[c].ToString()) != null);
		}

		/// Colour -> PlayerMaster id: the goalkeeper plays green, the four others the other colours, the strongest first.
		static Dictionary<string, object> LineUp(IEnumerable<ParseObject> masters)
		{
			List<ParseObject> all = masters.OrderByDescending(m => m.Get<int>("attack") + m.Get<int>("defense")).ToList();
			ParseObject keeper = all.FirstOrDefault(m => m.Get<int>("position") == 0);
			List<ParseObject> field = all.Where(m => m.Get<int>("position") != 0).Take(4).ToList();
			if (keeper == null || field.Count < 4) throw new InvalidOperationException("not enough players for a line-up");
			Dictionary<string, object> lineUp = new Dictionary<string, object> { { "green", keeper.ObjectId } };
			for (int i = 0; i < 4; i++) lineUp[LineUpColors[i]] = field[i].ObjectId;
			return lineUp;
		}

		static Dictionary<string, object> MyLineUp(ParseObject team, IDictionary<string, object> chosen)
		{
			List<ParseObject> mine = PlayersOf(team).Select(pt => pt.Get<ParseObject>("player")).ToList();
			if (IsLineUp(chosen) && LineUpColors.All(c => mine.Any(m => m.ObjectId == chosen[c].ToString())))
				return LineUpColors.ToDictionary(c => c, c => (object)chosen[c].ToString());
			return LineUp(mine);
		}

		static Dictionary<string, object> BotLineUp(ParseObject league)
		{
			Dictionary<string, object> next = league.ContainsKey("nextAlignment") ? league.Get<Dictionary<string, object>>("nextAlignment") : null;
			league["nextAlignment"] = new Dictionary<string, object>();
			ServerStore.Save(league);
			if (IsLineUp(next)) return next;
			return DrawnLineUp();
		}

		/// The computer's line-up: four outfield players and a goalkeeper drawn from the masters still playing.
		static Dictionary<string, object> DrawnLineUp()
		{
			List<ParseObject> pool = ServerStore.All("PlayerMaster").Where(m => !(m.ContainsKey("discharged") && m.Get<bool>("discharged"))).OrderBy(m => ServerStore.Random.Next()).ToList();
			return LineUp(pool.Where(m => m.Get<int>("position") != 0).Take(4).Concat(pool.Where(m => m.Get<int>("position") == 0).Take(1)));
		}

		static Dictionary<string, object> BotTeam()
		{
			List<ParseObject> clubs = ServerStore.All("TeamMaster").ToList();
			Dictionary<string, object> shield = new Dictionary<string, object> {
				{ "TopPatternBase", "ShapeUp3" }, { "TopPattern", "PatternUp3" }, { "BotPatternBase", "ShapeDown3" }, { "BotPattern", "PatternDown3" },
				{ "TopOutline", "OutlineUp3" }, { "BotOutline", "OutlineDown3" }, { "TopSymbol", "Crown2" }, { "MidSymbol", "Detail4" } };
			foreach (string part in new[] { "TopColor1", "TopColor2", "BotColor1", "BotColor2" })
				foreach (string channel in new[] { "r", "g", "b", "a" })
					shield[part + " " + channel] = channel == "a" ? 1.0 : Math.Round(ServerStore.Random.NextDouble(), 3);
			return new Dictionary<string, object> { { "name", clubs.Count > 0 ? clubs[ServerStore.Random.Next(clubs.Count)]["name"] : "CPU" }, { "shield", shield } };
		}

		/// A match costs each player who played it a point of fatigue (ids of PlayerMaster or PlayerTeam rows); PvP frees them.
		static void Tire(ParseObject team, IEnumerable<object> played, bool free)
		{
			HashSet<string> ids = new HashSet<string>(played.Select(v => v.ToString()));
			foreach (ParseObject pt in PlayersOf(team).Where(pt => ids.Contains(pt.ObjectId) || ids.Contains(pt.Get<ParseObject>("player").ObjectId)).ToList())
			{
				pt["fatigue"] = Math.Max(0, pt.Get<int>("fatigue") - 1);
				if (pt.Get<int>("fatigue") == 0) pt["recoveryDate"] = DateTime.UtcNow.AddHours(6);
				if (free) pt["inUse"] = false;
				ServerStore.Save(pt);
			}
		}

		/// Closes a PvP match, left for the other side to read (a last turn not yet read by them is not theirs to replay); endingType 0 played out, 1/2 team1/team2 gave up, 3/4 team1/team2 out of time. Money for both sides
		/// (the winner's pvpReward), elo for an official match.
		static void Finish(ParseObject match, int endingType)
		{
			int result = Result(match, 1);
			int reward = Math.Max(match.ContainsKey("pvpReward") ? match.Get<int>("pvpReward") : 0, 1000);
			bool official = match.Get<int>("matchType") == 2 || match.Get<int>("matchType") == 5;
			match["status"] = 3; match["endDate"] = DateTime.UtcNow; match["endingType"] = endingType;
			string reader = match.Get<ParseObject>("team" + (3 - Side(match, MyTeam()))).ObjectId;
			if (match.ContainsKey("teamToRead") && match["teamToRead"] as string != reader) match["lastInfoReady"] = false;
			match["teamToRead"] = reader;
			for (int side = 1; side <= 2; side++)
			{
				ParseObject team = match.Get<ParseObject>("team" + side);
				int mine = side == 1 ? result : -result;
				int money = mine > 0 ? reward : mine == 0 ? reward / 2 : reward / 10;
				match["pvpRewardTeam" + side] = money;
				team["money"] = team.Get<int>("money") + money;
				if (official)
				{
					int increment = mine > 0 ? 25 : mine == 0 ? 0 : -20;
					match["initialDivisionTeam" + side] = team["PvP_CurrentDivision"];
					match["incrementEloTeam" + side] = increment;
					team["elo"] = Math.Max(0, team.Get<int>("elo") + increment);
				}
				ServerStore.Save(team);
				if (match.ContainsKey("alignmentTeam" + side + "PT")) Tire(team, match.Get<Dictionary<string, object>>("alignmentTeam" + side + "PT").Values, true);
			}
			ServerStore.Save(match);
		}

		/// The caller gives up: at least 3-0 against it.
		static object Surrender(string matchId)
		{
			ParseObject match = PvPMatch(matchId);
			int side = Side(match, MyTeam());
			if (match.Get<int>("status") != 3)
			{
				string mine = "goalsTeam" + side, theirs = "goalsTeam" + (3 - side);
				match[theirs] = Math.Max(match.Get<int>(theirs), match.Get<int>(mine) + 3);
				Finish(match, side);
			}
			return new Dictionary<string, object> { { "ended", true } };
		}
	}
}
