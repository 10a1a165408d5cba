// Stand-in for the game's Parse Cloud Code: the team's shield functions, the shop's purchases (catalogue VirtualStoreElementMaster), envelopes, reward codes (class RewardCodes) and the inventory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		public const int EnvelopeCards = 5;

		public static object SaveShield(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			team["shield"] = Param<Dictionary<string, object>>(parameters, "shield");
			team["equippedShield"] = "custom";
			ServerStore.Save(team);
			return new Dictionary<string, object> { { "userTeam", team } };
		}

		public static object SetOfficialShield(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			string shield = Param<string>(parameters, "officialShield");
			team["equippedShield"] = shield;
			ServerStore.Save(team);
			return shield;
		}

		/// Draws one card of that tier (PlayerMaster.type 0 bronze .. 3 platinum, not discharged) and gives it to the team
		/// (GivePlayer: a new PlayerTeam row, or one more unit); returns the row.
		public static ParseObject DrawPlayer(ParseObject team, int type)
		{
			List<ParseObject> masters = ServerStore.All("PlayerMaster").Where(m => m.Get<int>("type") == type && !m.Get<bool>("discharged")).ToList();
			if (masters.Count == 0) throw new ArgumentException("no cards of type " + type);
			return GivePlayer(team, masters[ServerStore.Random.Next(masters.Count)]);
		}

		/// An envelope of that tier opened into the team: the five masters drawn and the rows they went into.
		static Dictionary<string, object> DrawEnvelope(ParseObject team, int type)
		{
			List<ParseObject> rows = Enumerable.Range(0, EnvelopeCards).Select(i => DrawPlayer(team, type)).ToList();
			return new Dictionary<string, object> {
				{ "playerMastersId", rows.Select(r => (object)r.Get<ParseObject>("player").ObjectId).ToList() },
				{ "playerTeams", rows.Distinct().Cast<object>().ToList() } };
		}

		static ParseObject StorePack(string packId)
		{
			ParseObject pack = ServerStore.All("VirtualStoreElementMaster").FirstOrDefault(e => e["packId"] as string == packId);
			if (pack == null) throw new ArgumentException("no pack " + packId);
			return pack;
		}

		/// The price the client shows: packPrice less offerDiscount while isOfferActive, rounded half to even.
		static int PackPrice(ParseObject pack)
		{
			Dictionary<string, object> extra = pack.Get<Dictionary<string, object>>("extraInformation");
			bool offer = extra.ContainsKey("isOfferActive") && Convert.ToBoolean(extra["isOfferActive"]) && extra.ContainsKey("offerDiscount");
			return (int)Math.Round(pack.Get<double>("packPrice") * (offer ? 1.0f - Convert.ToSingle(extra["offerDiscount"]) : 1.0f));
		}

		static int ItemBalance(ParseObject team, string item)
		{
			object amount;
			return team.ContainsKey("inventory") && team.Get<Dictionary<string, object>>("inventory").TryGetValue(item, out amount) ? Convert.ToInt32(amount) : 0;
		}

		/// Adds amount (less than 0 takes) of the item to Team.inventory, or of the currencies to ligaPoints and money; not saved.
		static void GrantItem(ParseObject team, string item, int amount)
		{
			string field = item == "laligapoints" ? "ligaPoints" : item == "bills" ? "money" : null;
			if (field != null)
			{
				team[field] = team.Get<int>(field) + amount;
				return;
			}
			Dictionary<string, object> inventory = team.ContainsKey("inventory") ? new Dictionary<string, object>(team.Get<Dictionary<string, object>>("inventory")) : new Dictionary<string, object>();
			inventory[item] = ItemBalance(team, item) + amount;
			team["inventory"] = inventory;
		}

		/// Buys a pack with money (Bill) or ligaPoints: its amount of the item, or for a sticker pack an envelope of its
		/// envelopType; completed false, with nothing changed, when the team is short or already has the shield.
		public static object BuyVirtualPack(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			ParseObject pack = StorePack(Param<string>(parameters, "packId"));
			string currency = pack["currencyType"] as string == "Bill" ? "money" : pack["currencyType"] as string == "AlleRoPoints" ? "ligaPoints" : null;
			if (currency == null) throw new ArgumentException("the pack is not sold for bills or points");
			string item = pack["itemId"] as string;
			Dictionary<string, object> result = new Dictionary<string, object> { { "completed", false }, { "userTeam", team } };
			if (team.Get<int>(currency) < PackPrice(pack) || (!pack.Get<bool>("consumable") && ItemBalance(team, item) > 0)) return result;
			if (pack["itemType"] as string == "StickerPack")
				result["envelopPlayers"] = DrawEnvelope(team, Convert.ToInt32(pack.Get<Dictionary<string, object>>("extraInformation")["envelopType"]));
			else GrantItem(team, item, pack.Get<int>("amount"));
			team[currency] = team.Get<int>(currency) - PackPrice(pack);
			ServerStore.Save(team);
			result["completed"] = true;
			return result;
		}

		/// Coins bought with bills; code 1 when the bills are short.
		public static object BuyPack(IDictionary<string, object> parameters)
		{
			ParseObject pack = StorePack(Param<string>(parameters, "packId"));
			if (pack["currencyType"] as string != "Bill" || pack["itemType"] as string != "Currency") throw new ArgumentException("not a pack of coins for bills");
			Dictionary<string, object> result = (Dictionary<string, object>)BuyVirtualPack(parameters);
			return (bool)result["completed"] ? result : new Dictionary<string, object> { { "completed", false }, { "code", 1 } };
		}

		/// A free envelope (a code's reward).
		public static object OpenEnvelop(IDictionary<string, object> parameters)
		{
			return new Dictionary<string, object> { { "completed", true }, { "envelopPlayers", DrawEnvelope(MyTeam(), Param<int>(parameters, "envelopType")) } };
		}

		static ParseObject RewardCode(IDictionary<string, object> parameters)
		{
			string code = Param<string>(parameters, "code");
			return ServerStore.All("RewardCodes").FirstOrDefault(c => c["code"] as string == code);
		}

		public static object ExistsCode(IDictionary<string, object> parameters)
		{
			ParseObject code = RewardCode(parameters);
			return new Dictionary<string, object> { { "completed", true }, { "exists", code != null }, { "redeemed", code != null && code.Get<bool>("redeemed") } };
		}

		/// Marks the code redeemed by the caller and counts it in _User.codesRedeemed; the client then grants the reward of that count.
		public static object RedeemCode(IDictionary<string, object> parameters)
		{
			ParseUser me = Me();
			ParseObject code = RewardCode(parameters);
			if (code == null || code.Get<bool>("redeemed")) return new Dictionary<string, object> { { "completed", false } };
			code["redeemed"] = true;
			code["user"] = me;
			ServerStore.Save(code);
			me.Increment("codesRedeemed", 1);
			ServerStore.Save(me);
			return new Dictionary<string, object> { { "completed", true } };
		}

		static object AddToTeam(string item, int amount)
		{
			ParseObject team = MyTeam();
			if (amount <= 0) throw new ArgumentException("the amount must be positive");
			GrantItem(team, item, amount);
			ServerStore.Save(team);
			return new Dictionary<string, object> { { "userTeam", team } };
		}

		public static object AddItemToInventory(IDictionary<string, object> parameters)
		{
			return AddToTeam(Param<string>(parameters, "itemId"), Param<int>(parameters, "amount"));
		}

		public static object AddAlleRoPoints(IDictionary<string, object> parameters)
		{
			return AddToTeam("laligapoints", Param<int>(parameters, "amount"));
		}

		public static object AddBills(IDictionary<string, object> parameters)
		{
			return AddToTeam("bills", Param<int>(parameters, "amount"));
		}

		public static object RemoveItemFromInventory(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			string item = Param<string>(parameters, "itemId");
			int amount = Param<int>(parameters, "amount");
			if (amount <= 0 || ItemBalance(team, item) < amount) throw new InvalidOperationException("the team has not that many " + item);
			GrantItem(team, item, -amount);
			ServerStore.Save(team);
			return new Dictionary<string, object> { { "userTeam", team } };
		}

		/// The stand-in cannot check a store's receipt: the purchase's StoreLog is marked checked, not verified, and nothing is credited.
		static object Unverified(IDictionary<string, object> parameters)
		{
			ParseObject log = ServerStore.Get("StoreLog", Param<string>(parameters, "storeLogId"));
			if (log != null && Points(log, "userPointer", Me()))
			{
				log["checked"] = true;
				ServerStore.Save(log);
			}
			return new Dictionary<string, object> { { "verified", false } };
		}

		public static object VerifyAndroidMarketPurchase(IDictionary<string, object> parameters) { return Unverified(parameters); }

		public static object VerifyFacebookMarketPurchase(IDictionary<string, object> parameters) { return Unverified(parameters); }
	}
}
