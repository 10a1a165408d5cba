// Stand-in for the game's cloud functions of the start-up and the log-in: version, device, nickname, team, squad, fatigue, login date, daily reward, matches, inventory, news.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		/// <summary>
		/// Cloud functions for start-up and log-in, read and written through ServerStore for the
		/// caller given by Me and MyTeam. Settings takes the first Parameters row, which supplies
		/// the version limits, the new-team values and the daily-reward calendar. CreateTeam builds
		/// a team from Parameters.newTeam and fills its squad through GivePlayer, picking masters
		/// at random by position. RegisterLoginDate and GetDailyReward both read the calendar state
		/// computed by DailyRewards, and GetDailyReward then advances _User.dailyRewardsCollected.
		/// The other functions list or update the caller's cards, matches, inventory and news.
		/// </summary>
		public const int MaxFatigue = 6;

		/// The one Parameters row: versions, master-data dates, bundle version, daily-reward calendar, new-team values, Facebook gifts a day.
		public static ParseObject Settings() { return ServerStore.All("Parameters").First(); }

		public static IEnumerable<ParseObject> PlayersOf(ParseObject team) { return ServerStore.All("PlayerTeam").Where(r => Points(r, "team", team)); }

		/// Gives the team one card of that master: a new PlayerTeam row, or one more unit of the row it has.
		public static ParseObject GivePlayer(ParseObject team, ParseObject master)
		{
			ParseObject row = PlayersOf(team).FirstOrDefault(r => Points(r, "player", master));
			if (row != null) row["units"] = row.Get<int>("units") + 1;
			else
			{
				row = new ParseObject("PlayerTeam");
				row["team"] = team; row["player"] = master; row["attack"] = 0; row["defense"] = 0; row["level"] = 0; row["units"] = 1;
				row["inUse"] = false; row["fatigue"] = MaxFatigue; row["recoveryDate"] = DateTime.UtcNow; row["activePowerUps"] = new Dictionary<string, object>();
			}
			ServerStore.Save(row);
			return row;
		}

		public static object GetClientVersionInfo(IDictionary<string, object> parameters)
		{
			ParseObject p = Settings();
			float version = Param<float>(parameters, "clientVersion");
			DateTime last = Param<DateTime>(parameters, "lastDateConnected");
			return new Dictionary<string, object> {
				{ "required", version < p.Get<float>("minClientVersion") },
				{ "recommended", version < p.Get<float>("recommendedClientVersion") },
				{ "playerMasterData", new Dictionary<string, object> { { "update", p.Get<DateTime>("updatePlayerMaster") > last }, { "delete", p.Get<DateTime>("dumpPlayerMaster") > last } } },
				{ "bundleVersion", p.Get<int>("bundleVersion") } };
		}

		public static object AssignDeviceNumber(IDictionary<string, object> parameters)
		{
			ParseObject device = new ParseObject("DeviceNumber");
			device["user"] = Me();
			device["number"] = ServerStore.All("DeviceNumber").Select(d => d.Get<int>("number")).DefaultIfEmpty(0).Max() + 1;
			ServerStore.Save(device);
			return new Dictionary<string, object> { { "completed", true }, { "deviceNumber", device["number"] } };
		}

		public static object SaveRegisteredDevice(IDictionary<string, object> parameters)
		{
			ParseUser me = Me();
			ParseObject row = ServerStore.All("RegisteredDevice").FirstOrDefault(d => Points(d, "user", me)) ?? new ParseObject("RegisteredDevice");
			row["user"] = me;
			row["deviceId"] = parameters["deviceId"] as string ?? "";
			ServerStore.Save(row);
			return new Dictionary<string, object> { { "completed", true } };
		}

		public static object CheckIfUserHasNickname(IDictionary<string, object> parameters)
		{
			ParseUser me = Me();
			return me.ContainsKey("nickname") && !string.IsNullOrEmpty(me["nickname"] as string);
		}

		public static object SetUserNickname(IDictionary<string, object> parameters)
		{
			ParseUser me = Me();
			string nickname = Param<string>(parameters, "nickname");
			if (string.IsNullOrWhiteSpace(nickname)) throw new ArgumentException("the nickname is empty");
			if (ServerStore.All("_User").Any(u => u != me && u.ContainsKey("nickname") && u["nickname"] as string == nickname)) throw new ArgumentException("the nickname is taken");
			me["nickname"] = nickname;
			ServerStore.Save(me);
			return new Dictionary<string, object> { { "completed", true } };
		}

		/// Creates the caller's team with the starting values and squad of Parameters.newTeam (bronze cards of the listed positions).
		public static object CreateTeam(IDictionary<string, object> parameters)
		{
			ParseUser me = Me();
			string name = Param<string>(parameters, "teamname");
			if (Param<string>(parameters, "userid") != me.ObjectId) throw new ArgumentException("a team is created only for the calling user");
			if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("the team name is empty");
			ParseObject team = FindMyTeam();
			if (team != null) return team;
			Dictionary<string, object> start = Settings().Get<Dictionary<string, object>>("newTeam");
			team = new ParseObject("Team");
			team["user"] = me; team["name"] = name; team["type"] = "Player";
			foreach (string key in new[] { "money", "ligaPoints", "elo", "PvE_CurrentDivision", "PvE_CurrentDivisionLevel", "PvP_CurrentDivision" }) team[key] = start[key];
			team["PvE_CurrentDivisionWonLeagues"] = 0;
			team["teamPromotions"] = new Dictionary<string, object>();
			team["equippedShield"] = "custom";
			team["todayRemainingFBReplies"] = Settings().Get<int>("dailyFBReplies");
			ServerStore.Save(team);
			List<ParseObject> masters = ServerStore.All("PlayerMaster").Where(m => m.Get<int>("type") == 0 && !m.Get<bool>("discharged")).ToList();
			foreach (object position in (List<object>)start["squad"])
			{
				List<ParseObject> choice = masters.Where(m => m.Get<int>("position") == Convert.ToInt32(position)).ToList();
				if (choice.Count == 0) continue;
				ParseObject master = choice[ServerStore.Random.Next(choice.Count)];
				masters.Remove(master);
				GivePlayer(team, master);
			}
			return team;
		}

		public static object RetrievePlayerTeams(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			return new Dictionary<string, object> { { "players", PlayersOf(team).Cast<object>().ToList() }, { "team", team } };
		}

		/// Rests the listed cards of the caller that are exhausted and whose recovery date has passed.
		public static object CheckRecoveryOfPlayer(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			List<object> recovered = new List<object>();
			foreach (object id in Param<List<object>>(parameters, "players"))
			{
				ParseObject row = ServerStore.Get("PlayerTeam", id as string);
				if (row == null || !Points(row, "team", team) || row.Get<int>("fatigue") > 0 || row.Get<DateTime>("recoveryDate") > DateTime.UtcNow) continue;
				row["fatigue"] = MaxFatigue;
				ServerStore.Save(row);
				recovered.Add(new Dictionary<string, object> { { "player", row } });
			}
			return new Dictionary<string, object> { { "success", true }, { "players", recovered } };
		}

		/// The first log-in of a day counts a login day and gives the team the day's Facebook gifts (Parameters.dailyFBReplies;
		/// a team made today has them from CreateTeam).
		public static object RegisterLoginDate(IDictionary<string, object> parameters)
		{
			ParseUser me = Me();
			ParseObject team = MyTeam();
			DateTime now = DateTime.UtcNow;
			bool newDay = !me.ContainsKey("lastLoginDate") || me.Get<DateTime>("lastLoginDate").Date < now.Date;
			if (newDay)
			{
				me["loginDays"] = (me.ContainsKey("loginDays") ? me.Get<int>("loginDays") : 0) + 1;
				if (team.CreatedAt.Value.Date < now.Date)
				{
					team["todayRemainingFBReplies"] = Settings().Get<int>("dailyFBReplies");
					ServerStore.Save(team);
				}
			}
			me["lastLoginDate"] = now;
			ServerStore.Save(me);
			return new Dictionary<string, object> { { "completed", true }, { "rewards", DailyRewards(me) }, { "user", me }, { "team", team }, { "showRate", newDay && me.Get<int>("loginDays") == 3 } };
		}

		/// Credits today's reward of the calendar (type 0 money, 1 ligaPoints) to my team and marks the day collected.
		public static object GetDailyReward(IDictionary<string, object> parameters)
		{
			ParseUser me = Me();
			ParseObject team = MyTeam();
			Dictionary<string, object> calendar = DailyRewards(me);
			if (!(bool)calendar["hasDailyRewardToCollect"]) throw new InvalidOperationException("today's reward is already collected");
			int collected = (int)calendar["rewardsCollected"];
			Dictionary<string, object> day = (Dictionary<string, object>)((List<object>)calendar["rewards"])[collected];
			string field = Convert.ToInt32(day["type"]) == 0 ? "money" : "ligaPoints";
			team[field] = team.Get<int>(field) + Convert.ToInt32(day["amount"]);
			me["dailyRewardsCollected"] = collected + 1;
			me["lastDailyRewardDate"] = DateTime.UtcNow;
			ServerStore.Save(team);
			ServerStore.Save(me);
			return new Dictionary<string, object> { { "completed", true }, { "user", me }, { "team", team } };
		}

		/// The caller's daily-reward calendar (Parameters.dailyRewards): days collected in a row are _User.dailyRewardsCollected,
		/// the last one taken on _User.lastDailyRewardDate; a missed day or a full calendar starts again.
		public static Dictionary<string, object> DailyRewards(ParseUser me)
		{
			List<object> calendar = Settings().Get<List<object>>("dailyRewards");
			DateTime today = DateTime.UtcNow.Date;
			int collected = me.ContainsKey("dailyRewardsCollected") ? me.Get<int>("dailyRewardsCollected") : 0;
			DateTime? last = me.ContainsKey("lastDailyRewardDate") ? me.Get<DateTime>("lastDailyRewardDate").Date : (DateTime?)null;
			bool toCollect = last == null || last < today;
			if (toCollect && (last < today.AddDays(-1) || collected >= calendar.Count)) collected = 0;
			int current = toCollect ? collected : collected - 1;
			List<object> rewards = new List<object>();
			for (int i = 0; i < calendar.Count; i++)
			{
				Dictionary<string, object> day = (Dictionary<string, object>)calendar[i];
				int status = i < current ? 0 : i == current ? 1 : i == current + 1 ? 2 : 3;
				rewards.Add(new Dictionary<string, object> { { "type", day["type"] }, { "status", status }, { "day", i + 1 }, { "amount", day["amount"] } });
			}
			return new Dictionary<string, object> { { "hasDailyRewardToCollect", toCollect }, { "rewardsCollected", collected }, { "count", calendar.Count }, { "rewards", rewards } };
		}

		static List<object> ActiveMatches(string className, IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			if (Param<string>(parameters, "teamId") != team.ObjectId) throw new ArgumentException("not the caller's team");
			return ServerStore.All(className).Where(m => (Points(m, "team1", team) || Points(m, "team2", team))
				&& (m.Get<int>("status") != 3 || (m.ContainsKey("teamToRead") && m["teamToRead"] as string == team.ObjectId))).Cast<object>().ToList();
		}

		/// The caller's open PvP matches and the finished ones whose result it has not read yet.
		public static object CheckUserPvPMatches(IDictionary<string, object> parameters)
		{
			return new Dictionary<string, object> { { "matches", ActiveMatches("PvP_Match", parameters) } };
		}

		public static object CheckUserPvPFastMatches(IDictionary<string, object> parameters)
		{
			return new Dictionary<string, object> { { "matches", ActiveMatches("PvP_FastMatch", parameters) } };
		}

		/// Takes the device's store balances as the team's inventory, only while the team has none.
		public static object SyncSoomlaInventoryToParse(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			if (!team.ContainsKey("inventory"))
			{
				Dictionary<string, object> inventory = new Dictionary<string, object>();
				foreach (KeyValuePair<string, object> item in Param<Dictionary<string, object>>(parameters, "items"))
					inventory[item.Key] = Math.Max(0, Convert.ToInt32(item.Value));
				team["inventory"] = inventory;
				ServerStore.Save(team);
			}
			return new Dictionary<string, object> { { "userTeam", team } };
		}

		/// The caller's news (class News, pointer user), newest first.
		public static object GetUserNews(IDictionary<string, object> parameters)
		{
			ParseUser me = Me();
			return ServerStore.All("News").Where(n => Points(n, "user", me)).OrderByDescending(n => n.CreatedAt).Cast<object>().ToList();
		}
	}
}
