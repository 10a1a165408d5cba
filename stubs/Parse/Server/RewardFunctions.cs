// Stand-in for the game's cloud functions of the user's news (deleting them), the season compensation and the team promotions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		/// The one-time gift of each promotion that has one: team field -> amount.
		static readonly Dictionary<string, Dictionary<string, int>> PromotionGifts = new Dictionary<string, Dictionary<string, int>> {
			{ "userChristmasGift", new Dictionary<string, int> { { "money", 250000 }, { "ligaPoints", 10 } } } };

		public static object RemoveOneUserNews(IDictionary<string, object> parameters)
		{
			ParseObject news = ServerStore.Get("News", Param<string>(parameters, "newsId"));
			if (news == null || !Points(news, "user", Me())) throw new ArgumentException("no such news of the caller");
			ServerStore.Delete(news);
			return new Dictionary<string, object> { { "completed", true } };
		}

		public static object RemoveAllUserNews(IDictionary<string, object> parameters)
		{
			ParseUser me = Me();
			foreach (ParseObject news in ServerStore.All("News").Where(n => Points(n, "user", me))) ServerStore.Delete(news);
			return new Dictionary<string, object> { { "completed", true } };
		}

		/// Pays the team's pending SeasonCompensation (money and liga points, made by the season-change tool) and clears it.
		public static object RedeemPendingSeasonCompensations(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			if (!team.ContainsKey("pendingSeasonCompensation")) throw new InvalidOperationException("no season compensation to redeem");
			ParseObject pending = ServerStore.Resolve(team.Get<ParseObject>("pendingSeasonCompensation"));
			team["money"] = team.Get<int>("money") + (int)pending.Get<float>("money");
			team["ligaPoints"] = team.Get<int>("ligaPoints") + (int)pending.Get<float>("llp");
			team.fields.Remove("pendingSeasonCompensation");
			ServerStore.Save(team);
			return new Dictionary<string, object> { { "team", team } };
		}

		/// The team's entry of that promotion in Team.teamPromotions.
		static Dictionary<string, object> Promotion(ParseObject team, IDictionary<string, object> parameters)
		{
			object promotion;
			if (!team.Get<Dictionary<string, object>>("teamPromotions").TryGetValue(Param<string>(parameters, "promotion"), out promotion)) throw new ArgumentException("the team has no such promotion");
			return (Dictionary<string, object>)promotion;
		}

		/// The promotion's popup was shown: it is not shown again.
		public static object NotifyPromotionShowed(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			Promotion(team, parameters)["showPromotion"] = false;
			ServerStore.Save(team);
			return new Dictionary<string, object> { { "userTeam", team } };
		}

		/// Gives the team the promotion's one-time gift and marks it taken.
		public static object SetUniquePromotionGot(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			Dictionary<string, object> promotion = Promotion(team, parameters);
			Dictionary<string, int> gift;
			if (!PromotionGifts.TryGetValue(Param<string>(parameters, "promotion"), out gift)) throw new ArgumentException("the promotion has no gift");
			if (promotion.ContainsKey("got")) throw new InvalidOperationException("the promotion's gift is already taken");
			foreach (KeyValuePair<string, int> item in gift) team[item.Key] = team.Get<int>(item.Key) + item.Value;
			promotion["got"] = true;
			promotion["showPromotion"] = false;
			ServerStore.Save(team);
			return new Dictionary<string, object> { { "userTeam", team } };
		}
	}
}
