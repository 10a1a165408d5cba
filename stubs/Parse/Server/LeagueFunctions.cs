// Stand-in for the game's cloud functions of the single-player leagues: each team's league, its table, its end with rewards and division change, the reward choice.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		public const int LeagueWeeks = 10, LeagueTeams = 10, LeagueRewardChoices = 3;

		/// The caller's current league (created when there is none; closed and followed by the next once all its weeks are played) and the last finished one.
		public static object GetPvELeagues(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			ParseObject league = CurrentLeague(team);
			bool closed = PlayedMatches(league).Count() >= league.Get<int>("totalWeeks");
			if (closed)
			{
				CloseLeague(team, league);
				league = CurrentLeague(team);
			}
			Dictionary<string, object> result = Leagues(team, league);
			result["closed"] = closed;
			return result;
		}

		/// Starts the current league with the chosen one of its reward players as the prize.
		public static object SelectPvELeagueReward(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			ParseObject league = CurrentLeague(team);
			string id = Param<string>(parameters, "playerMasterId");
			Dictionary<string, object> reward = new Dictionary<string, object>(league.Get<Dictionary<string, object>>("reward"));
			if (league.ObjectId != Param<string>(parameters, "leagueId") || league.Get<bool>("rewardSelected") || !((List<object>)reward["data"]).Contains(id))
				throw new ArgumentException("not a reward player of the league to start");
			reward["data"] = new List<object> { id };
			league["reward"] = reward;
			league["rewardSelected"] = true;
			ServerStore.Save(league);
			return Leagues(team, league);
		}

		static Dictionary<string, object> Leagues(ParseObject team, ParseObject league)
		{
			Dictionary<string, object> result = new Dictionary<string, object> { { "newLeague", league }, { "isNewLeague", !league.Get<bool>("rewardSelected") }, { "team", team } };
			ParseObject old = ServerStore.All("PvE_League").LastOrDefault(l => Points(l, "team", team) && l.ContainsKey("completed") && l.Get<bool>("completed"));
			if (old != null) result["oldLeague"] = old;
			return result;
		}

		/// The team's open league, set up (division, table, reward choices) when it is new.
		static ParseObject CurrentLeague(ParseObject team)
		{
			ParseObject league = ServerStore.All("PvE_League").LastOrDefault(l => Points(l, "team", team) && !(l.ContainsKey("completed") && l.Get<bool>("completed")));
			if (league != null && league.ContainsKey("rewardSelected"))
			{
				UpdateTable(league);
				return league;
			}
			league = league ?? new ParseObject("PvE_League");
			int division = team.Get<int>("PvE_CurrentDivision"), level = Math.Max(1, team.Get<int>("PvE_CurrentDivisionLevel"));
			int tier = Math.Max(1, 4 - division), type = Math.Min(3, tier - 1 + (level >= 3 ? 1 : 0));
			List<ParseObject> masters = ServerStore.All("PlayerMaster").Where(m => !m.Get<bool>("discharged")).ToList();
			List<ParseObject> pool = masters.Where(m => m.Get<int>("type") == type).ToList();
			List<object> choices = (pool.Count >= LeagueRewardChoices ? pool : masters).OrderBy(m => ServerStore.Random.Next()).Take(LeagueRewardChoices).Select(m => (object)m.ObjectId).ToList();
			List<object> table = ServerStore.All("TeamMaster").OrderBy(m => ServerStore.Random.Next()).Take(LeagueTeams - 1)
				.Select(m => (object)new Dictionary<string, object> { { "name", m["name"] }, { "points", 0 }, { "strength", Math.Round(0.5 + 2 * ServerStore.Random.NextDouble(), 2) } }).ToList();
			table.Add(new Dictionary<string, object> { { "name", team["name"] }, { "points", 0 }, { "user", true } });
			league["team"] = team;
			league["division"] = division;
			league["divisionLevel"] = level;
			league["maxDivisionLevel"] = MaxDivisionLevel(division);
			league["currentWeek"] = 1;
			league["totalWeeks"] = LeagueWeeks;
			league["teamCount"] = table.Count;
			league["position"] = table.Count;
			league["teams"] = table;
			league["reward"] = new Dictionary<string, object> { { "money", 250000 * tier + 50000 * (level - 1) }, { "ligaPoints", 5 * tier }, { "data", choices } };
			league["nextRival"] = "";
			league["completed"] = false;
			league["rewardSelected"] = false;
			UpdateTable(league);
			return league;
		}

		static int MaxDivisionLevel(int division) { return division < 3 ? 1 : 4; }

		static IEnumerable<ParseObject> PlayedMatches(ParseObject league)
		{
			return ServerStore.All("Match").Where(m => Points(m, "PvEleague", league) && m.ContainsKey("endDate"));
		}

		/// Points: 3 a win, 1 a draw (goals, then puzzle points, decide); each computer team makes its strength's points a week on average.
		/// The score is the puzzle points; a computer team makes 4000 a strength point a week.
		static void UpdateTable(ParseObject league)
		{
			List<ParseObject> played = PlayedMatches(league).ToList();
			int mine = played.Sum(m => Result(m, 1) > 0 ? 3 : Result(m, 1) == 0 ? 1 : 0);
			List<Dictionary<string, object>> table = league.Get<List<object>>("teams").Select(t => new Dictionary<string, object>((IDictionary<string, object>)t)).ToList();
			foreach (Dictionary<string, object> row in table)
			{
				row["points"] = row.ContainsKey("user") ? mine : (int)Math.Round(Convert.ToDouble(row["strength"]) * played.Count);
				row["score"] = row.ContainsKey("user") ? played.Sum(m => m.Get<int>("pointsTeam1")) : (int)Math.Round(Convert.ToDouble(row["strength"]) * played.Count * 4000);
			}
			table = table.OrderByDescending(r => Convert.ToInt32(r["points"])).ThenBy(r => r.ContainsKey("user") ? 0 : 1).ToList();
			league["teams"] = table.Cast<object>().ToList();
			league["position"] = table.FindIndex(r => r.ContainsKey("user")) + 1;
			league["currentWeek"] = Math.Min(played.Count + 1, league.Get<int>("totalWeeks"));
			ServerStore.Save(league);
		}

		/// Ends the league (its table is up to date): 1st gets money, liga points and the prize player, 2nd the player, 3rd the money and points; 1st goes up a level (or a division), last of the two best divisions goes down.
		static void CloseLeague(ParseObject team, ParseObject league)
		{
			int position = league.Get<int>("position"), division = league.Get<int>("division"), level = league.Get<int>("divisionLevel");
			Dictionary<string, object> reward = league.Get<Dictionary<string, object>>("reward");
			if (position == 1 || position == 3)
			{
				team["money"] = team.Get<int>("money") + Convert.ToInt32(reward["money"]);
				team["ligaPoints"] = team.Get<int>("ligaPoints") + Convert.ToInt32(reward["ligaPoints"]);
			}
			ParseObject prize = ServerStore.Get("PlayerMaster", ((List<object>)reward["data"])[0].ToString());
			if ((position == 1 || position == 2) && prize != null)
				GivePlayer(team, prize);
			if (position == 1)
			{
				team["PvE_CurrentDivisionWonLeagues"] = team.Get<int>("PvE_CurrentDivisionWonLeagues") + 1;
				if (level < league.Get<int>("maxDivisionLevel")) level++;
				else if (division > 1) { division--; level = 1; }
			}
			else if (position == league.Get<int>("teamCount") && division < 3)
			{
				division++;
				level = MaxDivisionLevel(division);
			}
			team["PvE_CurrentDivision"] = division;
			team["PvE_CurrentDivisionLevel"] = level;
			ServerStore.Save(team);
			league["completed"] = true;
			ServerStore.Save(league);
		}
	}
}
