// Stand-in for the game's cloud functions of friends (class Friendship, both ways: user, friend) and of gifts redeemed from Facebook friends.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		/// The users the caller is friends with, whoever added whom.
		public static List<ParseObject> FriendsOf(ParseObject user)
		{
			return ServerStore.All("Friendship").Where(f => Points(f, "user", user) || Points(f, "friend", user))
				.Select(f => ServerStore.Get("_User", f.Get<ParseObject>(Points(f, "user", user) ? "friend" : "user").ObjectId)).ToList();
		}

		static ParseObject Friendship(ParseObject a, ParseObject b)
		{
			return ServerStore.All("Friendship").FirstOrDefault(f => (Points(f, "user", a) && Points(f, "friend", b)) || (Points(f, "user", b) && Points(f, "friend", a)));
		}

		/// The user a call acts for: the userId it sends (the developer tool's), else the caller.
		static ParseUser Caller(IDictionary<string, object> parameters)
		{
			if (!parameters.ContainsKey("userId")) return Me();
			ParseUser user = ServerStore.Get("_User", Param<string>(parameters, "userId")) as ParseUser;
			if (user == null) throw new ArgumentException("no such user");
			return user;
		}

		static ParseUser UserByNickname(IDictionary<string, object> parameters)
		{
			string nickname = Param<string>(parameters, "friendNickname");
			return (ParseUser)ServerStore.All("_User").FirstOrDefault(u => u.ContainsKey("nickname") && u["nickname"] as string == nickname);
		}

		public static object AddFriend(IDictionary<string, object> parameters)
		{
			ParseUser me = Caller(parameters), friend = UserByNickname(parameters);
			string refused = friend == null ? "No existe ningún mánager con ese nombre" : friend == me ? "No puedes añadirte a ti mismo"
				: Friendship(me, friend) != null ? "Ya sois amigos" : null;
			if (refused == null)
			{
				ParseObject friendship = new ParseObject("Friendship");
				friendship["user"] = me;
				friendship["friend"] = friend;
				ServerStore.Save(friendship);
			}
			return new Dictionary<string, object> { { "friendAdded", refused == null }, { "description", refused ?? "Amigo añadido" } };
		}

		/// The friends' teams (with their users), by nickname.
		public static object GetFriendsList(IDictionary<string, object> parameters)
		{
			return new Dictionary<string, object> { { "friendsList", FriendsOf(Caller(parameters)).OrderBy(u => u["nickname"] as string, StringComparer.OrdinalIgnoreCase)
				.Select(u => ServerStore.All("Team").FirstOrDefault(t => Points(t, "user", u))).Where(t => t != null).Cast<object>().ToList() } };
		}

		public static object GetFriendInfo(IDictionary<string, object> parameters)
		{
			ParseUser friend = UserByNickname(parameters);
			if (friend == null || Friendship(Caller(parameters), friend) == null) throw new ArgumentException("not a friend");
			return new Dictionary<string, object> { { "friendInfo", ServerStore.All("Team").First(t => Points(t, "user", friend)) } };
		}

		public static object DeleteFriend(IDictionary<string, object> parameters)
		{
			ParseUser friend = UserByNickname(parameters);
			ParseObject friendship = friend == null ? null : Friendship(Caller(parameters), friend);
			if (friendship != null) ServerStore.Delete(friendship);
			return new Dictionary<string, object> { { "description", friendship != null ? "Amigo eliminado" : "No era tu amigo" } };
		}

		/// Adds an energy drink a friend sent through Facebook to the inventory, within the gifts left for today (Team.todayRemainingFBReplies).
		public static object RedeemFacebookReply(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			string item = Param<string>(parameters, "itemId");
			int amount = Param<int>(parameters, "amount");
			if (amount != 1 || !ServerStore.All("VirtualStoreElementMaster").Any(e => e["itemId"] as string == item && e["itemType"] as string == "EnergyDrink"))
				throw new ArgumentException("not a gift");
			if (!team.ContainsKey("todayRemainingFBReplies") || team.Get<int>("todayRemainingFBReplies") <= 0) throw new InvalidOperationException("no more gifts today");
			GrantItem(team, item, amount);
			team["todayRemainingFBReplies"] = team.Get<int>("todayRemainingFBReplies") - 1;
			ServerStore.Save(team);
			return new Dictionary<string, object> { { "userTeam", team } };
		}
	}
}
