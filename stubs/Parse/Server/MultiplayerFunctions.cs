// Stand-in for the game's cloud functions of online match requests: the caller's requests, the answer to a friend's challenge (which makes the PvP match), a cancelled search and the pairing of searches.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		/// The caller's matchmaking requests, and the friend challenges it sent or received.
		public static object GetUserMatchRequests(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			return new Dictionary<string, object> { { "completed", true },
				{ "matchRequests", ServerStore.All("MatchRequest").Where(r => Points(r, "requesterTeam", team)).Cast<object>().ToList() },
				{ "friendMatchRequests", ServerStore.All("FriendMatchRequest").Where(r => Points(r, "requesterTeam", team) || Points(r, "invitedTeam", team)).Cast<object>().ToList() } };
		}

		/// The invited team accepts with its line-up (the PvP match is made, the challenger plays first) or refuses; either side
		/// may drop it. The request is gone either way; the players of a line-up that will not play are free again.
		public static object ReplyFriendMatchRequest(IDictionary<string, object> parameters)
		{
			ParseObject request = ServerStore.Get("FriendMatchRequest", Param<string>(parameters, "friendMatchRequestId"));
			ParseObject team = MyTeam();
			if (request == null || !(Points(request, "invitedTeam", team) || Points(request, "requesterTeam", team))) throw new ArgumentException("no such request of the caller");
			ParseObject requester = request.Get<ParseObject>("requesterTeam");
			if (Param<bool>(parameters, "boolAccepted") && Points(request, "invitedTeam", team))
			{
				Dictionary<string, object> lineUp = MyLineUp(team, Param<Dictionary<string, object>>(parameters, "myAlignment"));
				ServerStore.Save(NewPvPMatch(requester, request.Get<Dictionary<string, object>>("requesterAlignment"), request.Get<Dictionary<string, object>>("requesterAlignmentPT"),
					team, lineUp, InUse(team, lineUp), request.Get<int>("matchTurnSecondsDuration")));
			}
			else
				Free(requester, request.Get<Dictionary<string, object>>("requesterAlignmentPT"));
			ServerStore.Delete(request);
			return new Dictionary<string, object> { { "completed", true } };
		}

		/// The caller takes back its matchmaking request.
		public static object CancelMatchRequest(IDictionary<string, object> parameters)
		{
			ParseObject request = ServerStore.Get("MatchRequest", Param<string>(parameters, "matchRequestId"));
			ParseObject team = MyTeam();
			if (request == null || !Points(request, "requesterTeam", team)) return new Dictionary<string, object> { { "completed", false } };
			Free(team, request.Get<Dictionary<string, object>>("alignmentTeamPT"));
			ServerStore.Delete(request);
			return new Dictionary<string, object> { { "completed", true } };
		}

		/// The matchmaking tool's step: the open request at targetIndex (oldest first) is paired with the oldest one of another team
		/// of the same match type and turn length; the PvP match is made with both line-ups in use (the team's best players when the
		/// request has none, as the load generator's), the older request's team first, and both requests are gone. An index past the
		/// end starts again (oldIndex -1).
		public static object ServerMatchmaking(IDictionary<string, object> parameters)
		{
			List<ParseObject> requests = ServerStore.All("MatchRequest").OrderBy(r => r.CreatedAt).ToList();
			int index = Param<int>(parameters, "targetIndex");
			if (index < 0 || index >= requests.Count) return new Dictionary<string, object> { { "isCreated", false }, { "oldIndex", -1 } };
			ParseObject request = requests[index], team = request.Get<ParseObject>("requesterTeam");
			ParseObject rival = requests.FirstOrDefault(r => !Points(r, "requesterTeam", team) && r.Get<int>("matchType") == request.Get<int>("matchType") && TurnSeconds(r) == TurnSeconds(request));
			if (rival == null) return new Dictionary<string, object> { { "isCreated", false }, { "oldIndex", index } };
			ParseObject first = rival.CreatedAt < request.CreatedAt ? rival : request, second = first == rival ? request : rival;
			ParseObject team1 = first.Get<ParseObject>("requesterTeam"), team2 = second.Get<ParseObject>("requesterTeam");
			Dictionary<string, object> lineUp1 = MyLineUp(team1, first.Get<Dictionary<string, object>>("alignmentTeam")), lineUp2 = MyLineUp(team2, second.Get<Dictionary<string, object>>("alignmentTeam"));
			ParseObject match = NewPvPMatch(team1, lineUp1, InUse(team1, lineUp1), team2, lineUp2, InUse(team2, lineUp2), TurnSeconds(request));
			match["matchType"] = request.Get<int>("matchType");
			ServerStore.Save(match);
			ServerStore.Delete(request);
			ServerStore.Delete(rival);
			return new Dictionary<string, object> { { "isCreated", true }, { "oldIndex", index } };
		}

		/// A request's time for each team: its turn seconds, or the load generator's match minutes.
		static int TurnSeconds(ParseObject request)
		{
			return request.ContainsKey("matchTurnSecondsDuration") ? request.Get<int>("matchTurnSecondsDuration") : 60 * request.Get<int>("matchDuration");
		}

		/// Marks the team's players of the line-up in use; colour -> their PlayerTeam ids.
		static Dictionary<string, object> InUse(ParseObject team, Dictionary<string, object> lineUp)
		{
			Dictionary<string, object> lineUpPT = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> slot in lineUp)
			{
				ParseObject pt = PlayersOf(team).First(p => p.Get<ParseObject>("player").ObjectId == slot.Value.ToString());
				pt["inUse"] = true;
				ServerStore.Save(pt);
				lineUpPT[slot.Key] = pt.ObjectId;
			}
			return lineUpPT;
		}

		static void Free(ParseObject team, Dictionary<string, object> lineUpPT)
		{
			foreach (ParseObject pt in PlayersOf(team).Where(p => lineUpPT.Values.Any(v => v.ToString() == p.ObjectId)).ToList())
			{
				pt["inUse"] = false;
				ServerStore.Save(pt);
			}
		}

		/// A PvP match at kick-off: team1 on turn, the ball at midfield, five turns a side.
		static ParseObject NewPvPMatch(ParseObject team1, object lineUp1, object lineUpPT1, ParseObject team2, object lineUp2, object lineUpPT2, int turnSeconds)
		{
			ParseObject match = new ParseObject("PvP_Match");
			match["team1"] = team1; match["team2"] = team2;
			match["alignmentTeam1"] = lineUp1; match["alignmentTeam1PT"] = lineUpPT1; match["alignmentTeam2"] = lineUp2; match["alignmentTeam2PT"] = lineUpPT2;
			for (int side = 1; side <= 2; side++)
			{
				foreach (string k in new[] { "points", "goals", "goalkeeperShield", "elapsedTime" }) match[k + "Team" + side] = 0;
				match["puzzleTeam" + side] = new List<object>();
				match["combinesTeam" + side] = new List<object>();
				match["team" + side + "TurnsLeft"] = 5;
			}
			match["status"] = 1; match["turn"] = 10; match["movementsLeft"] = TurnMoves; match["fieldLength"] = FieldLength; match["ballPosition"] = FieldLength / 2;
			match["matchType"] = 1; match["endingType"] = 0; match["pvpReward"] = 1000; match["matchTurnSecondsDuration"] = turnSeconds;
			match["startDate"] = match["lastTurnDate"] = DateTime.UtcNow;
			match["lastInfoReady"] = false; match["teamToRead"] = "";
			match["lastTurnInfo"] = new Dictionary<string, object> { { "lastMovements", new List<object>() }, { "lastState", new Dictionary<string, object>() } };
			return match;
		}
	}
}
