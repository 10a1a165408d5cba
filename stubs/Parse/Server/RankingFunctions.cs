// Stand-in for the game's cloud functions of the online ranking (teams by elo) and of a manager's stats from the finished PvP matches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		/// The best teams by elo.
		public static object GetBestTeams(IDictionary<string, object> parameters)
		{
			return new Dictionary<string, object> { { "teams", Ranking().Take(Param<int>(parameters, "amount")).Cast<object>().ToList() } };
		}

		/// My team and my friends' teams, by elo.
		public static object GetFriendsRanking(IDictionary<string, object> parameters)
		{
			List<ParseObject> users = FriendsOf(Me());
			users.Add(Me());
			return new Dictionary<string, object> { { "teams", Ranking().Where(t => users.Any(u => Points(t, "user", u))).Cast<object>().ToList() } };
		}

		/// The amount teams around mine, by elo.
		public static object GetMyRanking(IDictionary<string, object> parameters)
		{
			List<ParseObject> teams = Ranking();
			int amount = Param<int>(parameters, "amount"), mine = teams.FindIndex(t => t.ObjectId == Param<string>(parameters, "teamId"));
			return new Dictionary<string, object> { { "teams", teams.Skip(Math.Max(0, Math.Min(mine - amount / 2, teams.Count - amount))).Take(amount).Cast<object>().ToList() } };
		}

		/// The players' teams that have their shield, the highest elo first.
		static List<ParseObject> Ranking()
		{
			return ServerStore.All("Team").Where(t => t["type"] as string == "Player" && t.ContainsKey("shield")).OrderByDescending(t => t.Get<int>("elo")).ToList();
		}

		/// The manager's goals, victories and defeats in its finished PvP matches, the share of the cards it owns, and its five
		/// most used players (PlayerTeam ids).
		public static object GetStatsByNickname(IDictionary<string, object> parameters)
		{
			string nickname = Param<string>(parameters, "nickname");
			ParseObject user = ServerStore.All("_User").FirstOrDefault(u => u.ContainsKey("nickname") && u["nickname"] as string == nickname);
			ParseObject team = user == null ? null : ServerStore.All("Team").FirstOrDefault(t => Points(t, "user", user));
			if (team == null) throw new ArgumentException("no manager with that nickname");
			ParseObject stats = new ParseObject("Stats");
			int goals = 0, victories = 0, defeats = 0;
			List<object> played = new List<object>();
			foreach (ParseObject match in ServerStore.All("PvP_Match").Where(m => m.Get<int>("status") == 3 && (Points(m, "team1", team) || Points(m, "team2", team))))
			{
				int side = Side(match, team), result = Result(match, side);
				goals += match.Get<int>("goalsTeam" + side);
				if (result > 0) victories++;
				if (result < 0) defeats++;
				played.AddRange(match.Get<Dictionary<string, object>>("alignmentTeam" + side + "PT").Values);
			}
			stats["goals"] = goals; stats["victories"] = victories; stats["defeats"] = defeats;
			stats["collectionPercentage"] = 100 * PlayersOf(team).Count() / Math.Max(1, ServerStore.All("PlayerMaster").Count(m => !m.Get<bool>("discharged")));
			stats["mostUsedPlayers"] = played.GroupBy(id => id.ToString()).OrderByDescending(g => g.Count()).Take(5).Select(g => (object)g.Key).ToList();
			return stats;
		}
	}
}
