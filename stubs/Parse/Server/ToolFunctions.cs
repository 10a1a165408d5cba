// Stand-in for the game's cloud functions that only the developer tools call: a team's pending matches and its answer to
// one (PendingMatchTestManager), the computer's line-up of a division (PlayerMasterDataManager).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		static ParseObject TeamById(IDictionary<string, object> parameters)
		{
			ParseObject team = ServerStore.Get("Team", Param<string>(parameters, "teamId"));
			if (team == null) throw new ArgumentException("no such team");
			return team;
		}

		/// A match made for two teams (status 0, creating) waits for the answer of the second one; the first plays first.
		static bool WaitsFor(ParseObject match, ParseObject team)
		{
			return match.Get<int>("status") == 0 && Points(match, "team2", team);
		}

		/// The matches waiting for that team's answer.
		public static object CheckUserPendingMatches(IDictionary<string, object> parameters)
		{
			ParseObject team = TeamById(parameters);
			return new Dictionary<string, object> { { "matches", ServerStore.All("PvP_Match").Where(m => WaitsFor(m, team))
				.Select(m => (object)new Dictionary<string, object> { { "match", m } }).ToList() } };
		}

		/// The team accepts a pending match, which starts (team1 on turn), or refuses it: it is over and both line-ups are free.
		public static object ReplyPendingMatch(IDictionary<string, object> parameters)
		{
			ParseObject team = TeamById(parameters);
			ParseObject match = ServerStore.Get("PvP_Match", Param<string>(parameters, "pendingMatchId"));
			if (match == null || !WaitsFor(match, team)) throw new ArgumentException("no such match waiting for the team");
			if (Param<bool>(parameters, "boolAccepted"))
			{
				match["status"] = 1;
				match["startDate"] = match["lastTurnDate"] = DateTime.UtcNow;
			}
			else
			{
				match["status"] = 3;
				match["endDate"] = DateTime.UtcNow;
				match["teamToRead"] = "";
				for (int side = 1; side <= 2; side++)
					if (match.ContainsKey("alignmentTeam" + side + "PT"))
						Free(match.Get<ParseObject>("team" + side), match.Get<Dictionary<string, object>>("alignmentTeam" + side + "PT"));
			}
			ServerStore.Save(match);
			return new Dictionary<string, object> { { "completed", true } };
		}

		/// The computer's line-up for a division, drawn as for a league's match (alike in every division).
		public static object CheckIATeam(IDictionary<string, object> parameters)
		{
			return new Dictionary<string, object> { { "players", DrawnLineUp() } };
		}
	}
}
