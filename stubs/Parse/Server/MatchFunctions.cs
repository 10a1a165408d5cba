// Stand-in for the game's Cloud Code: single-player and PvP match functions and achievement unlocks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		public static object GetOrCreatePvEMatch(IDictionary<string, object> parameters)
		{
			ParseObject team = MatchServer.MyTeam();
			ParseObject league = MatchServer.MyLeague(team);
			ParseObject match = MatchServer.OpenPvEMatch(league);
			if (match == null)
			{
				int division = MatchServer.Int(league, "division");
				match = new ParseObject("Match");
				match["league"] = league;
				match["PvEleague"] = league;
				match["team"] = team;
				match["gamemode"] = "singlePlayer";
				match["startDate"] = DateTime.UtcNow;
				match["status"] = 1;
				match["team1"] = new Dictionary<string, object> { { "name", team.ContainsKey("name") ? team["name"] : "" }, { "shield", team.ContainsKey("shield") ? team["shield"] : new Dictionary<string, object>() } };
				match["team2"] = MatchServer.BotTeam();
				match["alignmentTeam1"] = MatchServer.MyAlignment(team, parameters);
				match["alignmentTeam2"] = MatchServer.BotAlignment(league);
				foreach (string k in new[] { "goalsTeam1", "goalsTeam2", "pointsTeam1", "pointsTeam2", "reward" }) match[k] = 0;
				match["fieldLength"] = MatchServer.FieldLength;
				match["ballPosition"] = MatchServer.FieldLength / 2;
				match["turn"] = 10;
				match["division"] = division;
				// The computer makes more and longer combos in the higher divisions (lower numbers).
				int d = Math.Max(0, 10 - division);
				match["balanceValues"] = new Dictionary<string, object> {
					{ "probComboAmount_0", 15 - d }, { "probComboAmount_1", 45 }, { "probComboAmount_2", 25 + d }, { "probComboAmount_3", 10 + d },
					{ "probComboAmount_4", 4 }, { "probComboAmount_5", 1 },
					{ "probComboSize_x3", 60 - 2 * d }, { "probComboSize_x4", 20 }, { "probComboSize_x5", 10 + d }, { "probComboSize_x7", 6 + d },
					{ "probComboSize_x10", 3 }, { "probComboSize_x15", 1 }, { "probComboBonus", Math.Round(0.05 + 0.01 * d, 2) } };
				ServerStore.Save(match);
			}
			return new Dictionary<string, object> { { "ongoingMatch", match } };
		}

		public static object GetPvETeamPlayers(IDictionary<string, object> parameters)
		{
			ParseObject match = MatchServer.MyPvEMatch(MatchServer.Str(parameters, "matchId"));
			ParseObject league = match.Get<ParseObject>("PvEleague");
			// The bot drawn now plays the next match of the league.
			IDictionary<string, object> next = parameters.ContainsKey("objectIDs") ? parameters["objectIDs"] as IDictionary<string, object> : null;
			if (next != null && MatchServer.Colors.All(c => next.ContainsKey(c) && ServerStore.Get("PlayerMaster", next[c].ToString()) != null))
			{
				league["nextAlignment"] = MatchServer.Colors.ToDictionary(c => c, c => (object)next[c].ToString());
				ServerStore.Save(league);
			}
			int bonus = Math.Max(0, 10 - MatchServer.Int(match, "division"));
			Dictionary<string, object> players = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> kv in match.Get<Dictionary<string, object>>("alignmentTeam2"))
			{
				players[kv.Key] = new Dictionary<string, object> { { "player", kv.Value.ToString() }, { "attack", bonus }, { "defense", bonus },
					{ "level", Math.Min(4, bonus / 2) }, { "fatigue", 6 } };
			}
			return new Dictionary<string, object> { { "players", players } };
		}

		public static object SaveMatchTurn(IDictionary<string, object> parameters)
		{
			ParseObject match = MatchServer.MyPvEMatch(MatchServer.Str(parameters, "matchid"));
			if (match.ContainsKey("endDate")) throw new InvalidOperationException("match already ended");
			int myGoals = Math.Max(0, MatchServer.Int(parameters, "myGoals")), iaGoals = Math.Max(0, MatchServer.Int(parameters, "IAgoals"));
			int points = Math.Max(0, MatchServer.Int(parameters, "points")), iaPoints = Math.Max(0, MatchServer.Int(parameters, "IApoints"));
			match["goalsTeam1"] = myGoals;
			match["goalsTeam2"] = iaGoals;
			match["pointsTeam1"] = points;
			match["pointsTeam2"] = iaPoints;
			match["ballPosition"] = MatchServer.Int(parameters, "ballPosition");
			match["turn"] = MatchServer.Int(parameters, "turn");
			match["status"] = 3;
			match["endDate"] = DateTime.UtcNow;
			int result = myGoals != iaGoals ? myGoals.CompareTo(iaGoals) : points.CompareTo(iaPoints);
			int reward = (result > 0 ? 3000 : result == 0 ? 1000 : 250) + 100 * myGoals;
			match["reward"] = reward;
			ServerStore.Save(match);

			ParseObject team = match.Get<ParseObject>("team");
			team["money"] = MatchServer.Int(team, "money") + reward;
			ServerStore.Save(team);
			MatchServer.Tire(team, match.Get<Dictionary<string, object>>("alignmentTeam1"), false);

			ParseObject league = match.Get<ParseObject>("PvEleague");
			league["currentWeek"] = Math.Min(MatchServer.Int(league, "currentWeek") + 1, Math.Max(1, MatchServer.Int(league, "totalWeeks")));
			ServerStore.Save(league);
			return match;
		}

		public static object EndPvELeftMatch(IDictionary<string, object> parameters)
		{
			ParseObject league = MatchServer.MyLeague(MatchServer.MyTeam());
			ParseObject match = MatchServer.OpenPvEMatch(league);
			if (match == null) return "none";
			// A left match is lost 3-0, unless the score was already worse.
			if (MatchServer.Int(match, "goalsTeam2") - MatchServer.Int(match, "goalsTeam1") < 3)
			{
				match["goalsTeam1"] = 0;
				match["goalsTeam2"] = 3;
			}
			match["status"] = 3;
			match["reward"] = 0;
			match["endDate"] = DateTime.UtcNow;
			ServerStore.Save(match);
			return "lost";
		}

		public static object MakeShoot(IDictionary<string, object> parameters)
		{
			return MatchServer.Int(parameters, "overshoot") + (MatchServer.Int(parameters, "fieldLength") - 1000) / 6 - MatchServer.Int(parameters, "goalkeeperShield") >= 0;
		}

		public static object SavePvPMatchTurn(IDictionary<string, object> parameters)
		{
			ParseObject match = MatchServer.PvPMatch(MatchServer.Str(parameters, "matchId"));
			ParseObject team = MatchServer.MyTeam();
			int side = MatchServer.Side(match, team), other = 3 - side;
			if (MatchServer.Int(match, "status") != side) throw new InvalidOperationException("not this team's turn");
			int lockId;
			if (team.TryGetValue("userLockedId", out lockId) && lockId != 0 && lockId != MatchServer.Int(parameters, "userLockedId"))
				return new Dictionary<string, object> { { "failCode", 1 } };

			Dictionary<string, object> lastState = new Dictionary<string, object>();
			foreach (string k in new[] { "pointsTeam1", "pointsTeam2", "goalsTeam1", "goalsTeam2", "goalkeeperShieldTeam1", "goalkeeperShieldTeam2", "ballPosition" })
				lastState["old_" + k] = MatchServer.Int(match, k);

			int points = Math.Max(0, MatchServer.Int(parameters, "points")), shield = Math.Max(0, MatchServer.Int(parameters, "goalkeeperShield"));
			int fieldLength = MatchServer.Int(match, "fieldLength");
			match["pointsTeam" + side] = MatchServer.Int(match, "pointsTeam" + side) + points;
			match["goalkeeperShieldTeam" + side] = Math.Min(MatchServer.MaxShield, MatchServer.Int(match, "goalkeeperShieldTeam" + side) + shield);
			if (parameters.ContainsKey("hasScored"))
			{
				// A shot ends the turn: the ball goes back to midfield and the beaten goalkeeper's shield empties.
				bool scored = Convert.ToBoolean(parameters["hasScored"]);
				if (scored) match["goalsTeam" + side] = MatchServer.Int(match, "goalsTeam" + side) + 1;
				match["ballPosition"] = fieldLength / 2;
				match["goalkeeperShieldTeam" + other] = 0;
				lastState["opHasScored"] = scored;
			}
			else
			{
				int ball = MatchServer.Int(match, "ballPosition") + (side == 1 ? 1 : -1) * (points - shield);
				match["ballPosition"] = Math.Max(0, Math.Min(fieldLength, ball));
			}

			List<object> combines = parameters.ContainsKey("combines") ? ((IEnumerable<object>)parameters["combines"]).ToList() : new List<object>();
			List<object> allCombines = match.ContainsKey("combinesTeam" + side) ? match.Get<List<object>>("combinesTeam" + side) : new List<object>();
			allCombines.Add(combines);
			match["combinesTeam" + side] = allCombines;
			if (parameters.ContainsKey("puzzle")) match["puzzleTeam" + side] = ((IEnumerable<object>)parameters["puzzle"]).ToList();

			DateTime now = DateTime.UtcNow;
			DateTime last = match.ContainsKey("lastTurnDate") ? match.Get<DateTime>("lastTurnDate") : now;
			match["elapsedTimeTeam" + side] = MatchServer.Int(match, "elapsedTimeTeam" + side) + (int)(now - last).TotalSeconds;
			match["lastTurnDate"] = now;
			match["turn"] = Math.Max(0, MatchServer.Int(match, "turn") - 1);
			match["team" + side + "TurnsLeft"] = Math.Max(0, MatchServer.Int(match, "team" + side + "TurnsLeft") - 1);
			match["status"] = other;
			match["movementsLeft"] = MatchServer.Moves;
			match["lastTurnInfo"] = new Dictionary<string, object> {
				{ "lastMovements", combines },
				{ "lastState", lastState },
				{ "lastBonus", new Dictionary<string, object> {
					{ "shootBonusAchieved", parameters.ContainsKey("hasGotShootBonus") && Convert.ToBoolean(parameters["hasGotShootBonus"]) },
					{ "shootBonusPoints", MatchServer.Int(parameters, "shootBonusPoints") } } } };
			match["lastInfoReady"] = true;
			match["teamToRead"] = match.Get<ParseObject>("team" + other).ObjectId;
			ServerStore.Save(match);
			return new Dictionary<string, object> { { "match", match } };
		}

		public static object EndPvPMatch(IDictionary<string, object> parameters)
		{
			ParseObject match = MatchServer.PvPMatch(MatchServer.Str(parameters, "matchId"));
			MatchServer.Side(match, MatchServer.MyTeam());
			bool ended = MatchServer.Int(match, "status") == 3;
			if (!ended)
			{
				float budget = match.ContainsKey("matchTurnSecondsDuration") ? match.Get<float>("matchTurnSecondsDuration") : float.MaxValue;
				int turnSide = MatchServer.Int(match, "status");
				double spent = MatchServer.Int(match, "elapsedTimeTeam" + turnSide)
					+ (match.ContainsKey("lastTurnDate") ? (DateTime.UtcNow - match.Get<DateTime>("lastTurnDate")).TotalSeconds : 0);
				// A fast match also ends when its whole time is up, against the side on turn.
				bool matchTimeout = match.ContainsKey("matchTimeoutSecondsDuration") && match.ContainsKey("startDate")
					&& (DateTime.UtcNow - match.Get<DateTime>("startDate")).TotalSeconds > match.Get<float>("matchTimeoutSecondsDuration");
				if (MatchServer.Int(match, "turn") <= 0) { MatchServer.Finish(match, 0); ended = true; }
				else if ((turnSide == 1 || turnSide == 2) && (spent > budget || matchTimeout)) { MatchServer.Finish(match, 2 + turnSide); ended = true; }
			}
			return new Dictionary<string, object> { { "ended", ended }, { "match", match } };
		}

		public static object LeavePvPMatch(IDictionary<string, object> parameters)
		{
			return MatchServer.Surrender(MatchServer.Str(parameters, "matchid"));
		}

		public static object LeavePvPFastMatch(IDictionary<string, object> parameters)
		{
			return MatchServer.Surrender(MatchServer.Str(parameters, "matchid"));
		}

		public static object UnlockAchievement(IDictionary<string, object> parameters)
		{
			string code = MatchServer.Str(parameters, "achievementCode");
			ParseObject master = ServerStore.All("AchievementMaster").FirstOrDefault(a => a.ContainsKey("uniqueIdentifier") && a["uniqueIdentifier"].ToString() == code);
			if (master == null) throw new ArgumentException("unknown achievement " + code);
			ParseUser me = ServerStore.CurrentUser;
			ParseObject achievement = ServerStore.All("AchievementUser").FirstOrDefault(a => MatchServer.Id(a, "user") == me.ObjectId && MatchServer.Id(a, "achievementMaster") == master.ObjectId);
			if (achievement == null)
			{
				achievement = new ParseObject("AchievementUser");
				achievement["user"] = me;
				achievement["achievementMaster"] = master;
			}
			achievement["achieved"] = true;
			ServerStore.Save(achievement);
			return new Dictionary<string, object> { { "achievementCode", code }, { "completed", true } };
		}
	}

	static class MatchServer
	{
		public const int FieldLength = 2000, MaxShield = 1000, Moves = 10;
		public static readonly string[] Colors = { "red", "blue", "purple", "yellow", "green" };

		public static string Id(ParseObject o, string key)
		{
			ParseObject p = o.ContainsKey(key) ? o[key] as ParseObject : null;
			return p == null ? null : p.ObjectId;
		}
		public static int Int(ParseObject o, string key) { return o.ContainsKey(key) && o[key] != null ? Convert.ToInt32(o[key]) : 0; }
		public static int Int(IDictionary<string, object> p, string key) { return p != null && p.ContainsKey(key) && p[key] != null ? Convert.ToInt32(p[key]) : 0; }
		public static string Str(IDictionary<string, object> p, string key)
		{
			if (p == null || !p.ContainsKey(key) || p[key] == null) throw new ArgumentException("missing " + key);
			return p[key].ToString();
		}

		public static ParseObject MyTeam()
		{
			ParseUser me = ServerStore.CurrentUser;
			if (me == null) throw new InvalidOperationException("not logged in");
			ParseObject team = ServerStore.All("Team").LastOrDefault(t => Id(t, "user") == me.ObjectId);
			if (team == null) throw new InvalidOperationException("no team");
			return team;
		}

		public static ParseObject MyLeague(ParseObject team)
		{
			ParseObject league = ServerStore.All("PvE_League").LastOrDefault(l => Id(l, "team") == team.ObjectId && !(l.ContainsKey("completed") && Convert.ToBoolean(l["completed"])));
			if (league != null) return league;
			league = new ParseObject("PvE_League");
			league["team"] = team;
			league["division"] = team.ContainsKey("PvE_CurrentDivision") ? Int(team, "PvE_CurrentDivision") : 10;
			league["divisionLevel"] = Int(team, "PvE_CurrentDivisionLevel");
			league["maxDivisionLevel"] = 3;
			league["currentWeek"] = 1;
			league["totalWeeks"] = 10;
			league["teamCount"] = 10;
			league["position"] = 10;
			league["reward"] = new Dictionary<string, object> { { "money", 0 }, { "ligaPoints", 0 }, { "data", new List<object>() } };
			league["teams"] = new List<object>();
			league["nextRival"] = "";
			league["completed"] = false;
			ServerStore.Save(league);
			return league;
		}

		public static ParseObject OpenPvEMatch(ParseObject league)
		{
			return ServerStore.All("Match").LastOrDefault(m => !m.ContainsKey("endDate") && Id(m, "PvEleague") == league.ObjectId);
		}

		public static ParseObject MyPvEMatch(string id)
		{
			ParseObject match = ServerStore.Get("Match", id);
			if (match == null || Id(match, "team") != MyTeam().ObjectId) throw new ArgumentException("no such match");
			return match;
		}

		public static ParseObject PvPMatch(string id)
		{
			ParseObject match = ServerStore.Get("PvP_Match", id) ?? ServerStore.Get("PvP_FastMatch", id);
			if (match == null) throw new ArgumentException("no such match");
			return match;
		}

		public static int Side(ParseObject match, ParseObject team)
		{
			if (Id(match, "team1") == team.ObjectId) return 1;
			if (Id(match, "team2") == team.ObjectId) return 2;
			throw new InvalidOperationException("not a team of this match");
		}

		static List<ParseObject> Masters(Func<ParseObject, bool> filter)
		{
			return ServerStore.All("PlayerMaster").Where(p => !(p.ContainsKey("discharged") && Convert.ToBoolean(p["discharged"])) && filter(p)).ToList();
		}

		static int Strength(ParseObject master) { return Int(master, "attack") + Int(master, "defense"); }

		/// Colour -> PlayerMaster id of the goalkeeper (green) and the four best of the others.
		static Dictionary<string, object> LineUp(IEnumerable<ParseObject> masters)
		{
			List<ParseObject> all = masters.OrderByDescending(Strength).ToList();
			ParseObject keeper = all.FirstOrDefault(m => Int(m, "position") == 0);
			List<ParseObject> field = all.Where(m => Int(m, "position") != 0).Take(4).ToList();
			if (keeper == null || field.Count < 4) throw new InvalidOperationException("not enough players for a line-up");
			Dictionary<string, object> lineUp = new Dictionary<string, object> { { "green", keeper.ObjectId } };
			for (int i = 0; i < 4; i++) lineUp[Colors[i]] = field[i].ObjectId;
			return lineUp;
		}

		public static Dictionary<string, object> MyAlignment(ParseObject team, IDictionary<string, object> chosen)
		{
			HashSet<string> mine = new HashSet<string>(ServerStore.All("PlayerTeam").Where(pt => Id(pt, "team") == team.ObjectId).Select(pt => Id(pt, "player")));
			if (chosen != null && Colors.All(c => chosen.ContainsKey(c) && chosen[c] != null && mine.Contains(chosen[c].ToString())))
				return Colors.ToDictionary(c => c, c => (object)chosen[c].ToString());
			return LineUp(mine.Select(id => ServerStore.Get("PlayerMaster", id)).Where(m => m != null));
		}

		public static Dictionary<string, object> BotAlignment(ParseObject league)
		{
			Dictionary<string, object> next;
			if (league.TryGetValue("nextAlignment", out next) && next != null && Colors.All(c => next.ContainsKey(c) && ServerStore.Get("PlayerMaster", next[c].ToString()) != null))
			{
				league["nextAlignment"] = new Dictionary<string, object>();
				ServerStore.Save(league);
				return next;
			}
			List<ParseObject> pool = Masters(m => true).OrderBy(m => UnityEngine.Random.value).ToList();
			ParseObject keeper = pool.FirstOrDefault(m => Int(m, "position") == 0);
			return LineUp(pool.Where(m => Int(m, "position") != 0).Take(4).Concat(new[] { keeper }).Where(m => m != null));
		}

		public static Dictionary<string, object> BotTeam()
		{
			List<ParseObject> clubs = ServerStore.All("TeamMaster").ToList();
			string name = clubs.Count > 0 ? clubs[UnityEngine.Random.Range(0, clubs.Count)]["name"].ToString() : "CPU";
			Dictionary<string, object> shield = new Dictionary<string, object> {
				{ "TopPatternBase", "ShapeUp3" }, { "TopPattern", "PatternUp3" }, { "BotPatternBase", "ShapeDown3" }, { "BotPattern", "PatternDown3" },
				{ "TopOutline", "OutlineUp3" }, { "BotOutline", "OutlineDown3" }, { "TopSymbol", "Crown2" }, { "MidSymbol", "Detail4" } };
			foreach (string part in new[] { "TopColor1", "TopColor2", "BotColor1", "BotColor2" })
				foreach (string channel in new[] { "r", "g", "b", "a" })
					shield[part + " " + channel] = channel == "a" ? 1.0 : Math.Round(UnityEngine.Random.value, 3);
			return new Dictionary<string, object> { { "name", name }, { "shield", shield } };
		}

		/// Each match costs the players who played it one point of fatigue; a freed PvP player is no longer in use.
		public static void Tire(ParseObject team, Dictionary<string, object> alignment, bool free)
		{
			HashSet<string> played = new HashSet<string>(alignment.Values.Select(v => v.ToString()));
			foreach (ParseObject pt in ServerStore.All("PlayerTeam").Where(pt => Id(pt, "team") == team.ObjectId && (played.Contains(Id(pt, "player")) || played.Contains(pt.ObjectId))).ToList())
			{
				int fatigue = Math.Max(0, Int(pt, "fatigue") - 1);
				pt["fatigue"] = fatigue;
				if (fatigue == 0) pt["recoveryDate"] = DateTime.UtcNow.AddHours(6);
				if (free) pt["inUse"] = false;
				ServerStore.Save(pt);
			}
		}

		/// Closes a PvP match; endingType 0 = played out, 1/2 = team1/team2 gave up, 3/4 = team1/team2 out of time.
		public static void Finish(ParseObject match, int endingType)
		{
			int g1 = Int(match, "goalsTeam1"), g2 = Int(match, "goalsTeam2");
			int result = g1 != g2 ? g1.CompareTo(g2) : Int(match, "pointsTeam1").CompareTo(Int(match, "pointsTeam2"));
			int reward = Math.Max(Int(match, "pvpReward"), 1000);
			bool official = Int(match, "matchType") == 2 || Int(match, "matchType") == 5;
			match["status"] = 3;
			match["endDate"] = DateTime.UtcNow;
			match["endingType"] = endingType;
			match["teamToRead"] = "";
			for (int side = 1; side <= 2; side++)
			{
				ParseObject team = match.Get<ParseObject>("team" + side);
				int mine = side == 1 ? result : -result;
				int money = mine > 0 ? reward : mine == 0 ? reward / 2 : reward / 10;
				match["pvpRewardTeam" + side] = money;
				team["money"] = Int(team, "money") + money;
				if (official)
				{
					int elo = team.ContainsKey("elo") ? Int(team, "elo") : 1000;
					int increment = mine > 0 ? 25 : mine == 0 ? 0 : -20;
					match["initialDivisionTeam" + side] = team.ContainsKey("PvP_CurrentDivision") ? Int(team, "PvP_CurrentDivision") : 10;
					match["incrementEloTeam" + side] = increment;
					team["elo"] = Math.Max(0, elo + increment);
				}
				ServerStore.Save(team);
				Dictionary<string, object> alignment;
				if (match.TryGetValue("alignmentTeam" + side + "PT", out alignment) && alignment != null) Tire(team, alignment, true);
			}
			ServerStore.Save(match);
		}

		public static object Surrender(string matchId)
		{
			ParseObject match = PvPMatch(matchId);
			int side = Side(match, MyTeam());
			if (Int(match, "status") == 3) return new Dictionary<string, object> { { "ended", true } };
			// Giving up loses at least 3-0.
			string mine = "goalsTeam" + side, theirs = "goalsTeam" + (3 - side);
			if (Int(match, theirs) < Int(match, mine) + 3) match[theirs] = Int(match, mine) + 3;
			Finish(match, side);
			return new Dictionary<string, object> { { "ended", true } };
		}
	}
}
