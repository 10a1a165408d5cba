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
				Dictionary<string, object> lineUp = MyLineUp(team, Param<Dictionary<string, object>>(parameters, "myAlignment")), lineUpPT = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> slot in lineUp)
				{
					ParseObject pt = PlayersOf(team).First(p => p.Get<ParseObject>("player").ObjectId == slot.Value.ToString());
					pt["inUse"] = true;
					ServerStore.Save(pt);
					lineUpPT[slot.Key] = pt.ObjectId;
				}
				ServerStore.Save(NewPvPMatch(requester, request.Get<Dictionary<string, object>>("requesterAlignment"), request.Get<Dictionary<string, object>>("requesterAlignmentPT"),
					team, lineUp, lineUpPT, request.Get<int>("matchTurnSecondsDuration")));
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
		/// of the same match type and turn length; the PvP match is made (the older request's team plays first) and both requests
		/// are gone. An index past the end starts again (oldIndex -1).
		public static object ServerMatchmaking(IDictionary<string, object> parameters)
		{
			List<ParseObject> requests = ServerStore.All("MatchRequest").OrderBy(r => r.CreatedAt).ToList();
			int index = Param<int>(parameters, "targetIndex");
			if (index < 0 || index >= requests.Count) return new Dictionary<string, object> { { "isCreated", false }, { "oldIndex", -1 } };
			ParseObject request = requests[index], team = request.Get<ParseObject>("requesterTeam");
			ParseObject rival = requests.FirstOrDefault(r => !Points(r, "requesterTeam", team) && r.Get<int>("matchType") == request.Get<int>("matchType")
				&& r.Get<int>("matchTurnSecondsDuration") == request.Get<int>("matchTurnSecondsDuration"));
			if (rival == null) return new Dictionary<string, object> { { "isCreated", false }, { "oldIndex", index } };
			ParseObject first = rival.CreatedAt < request.CreatedAt ? rival : request, second = first == rival ? request : rival;
			ParseObject match = NewPvPMatch(first.Get<ParseObject>("requesterTeam"), first["alignmentTeam"], first["alignmentTeamPT"],
				second.Get<ParseObject>("requesterTeam"), second["alignmentTeam"], second["alignmentTeamPT"], request.Get<int>("matchTurnSecondsDuration"));
			match["matchType"] = request.Get<int>("matchType");
			ServerStore.Save(match);
			ServerStore.Delete(request);
			ServerStore.Delete(rival);
			return new Dictionary<string, object> { { "isCreated", true }, { "oldIndex", index } };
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
