// Stand-in for the game's cloud functions of the album: a tired card's recovery, energy drinks, level-up and the player market (class PlayerOffer).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Parse.Server
{
	public static partial class CloudFunctions
	{
		public const int MaxPlayerLevel = 4, OfferReRollFee = 1;
		static readonly string[] Tiers = { "bronze", "silver", "gold", "platinum" };

		/// A card (PlayerTeam row) of the caller's team.
		static ParseObject MyPlayer(ParseObject team, string id)
		{
			ParseObject row = ServerStore.Get("PlayerTeam", id);
			if (row == null || !Points(row, "team", team)) throw new ArgumentException("not a card of the caller's team");
			return row;
		}

		static ParseObject MasterOf(ParseObject row) { return ServerStore.Resolve(row.Get<ParseObject>("player")); }

		/// Rests the first of the listed exhausted cards whose recovery date has passed.
		public static object RecoverPlayer(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			ParseObject row = Param<List<object>>(parameters, "players").Select(id => MyPlayer(team, id as string))
				.FirstOrDefault(r => r.Get<int>("fatigue") <= 0 && r.Get<DateTime>("recoveryDate") <= DateTime.UtcNow);
			if (row == null) return new Dictionary<string, object> { { "success", false } };
			row["fatigue"] = MaxFatigue;
			ServerStore.Save(row);
			return new Dictionary<string, object> { { "success", true }, { "player", row } };
		}

		/// Rests a card with one energy drink of its tier (<tier>_isotonic) from the team's inventory.
		public static object RechargePlayerWithEnergyDrink(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			ParseObject row = MyPlayer(team, Param<string>(parameters, "playerTeam"));
			string drink = Tiers[MasterOf(row).Get<int>("type")] + "_isotonic";
			if (ItemBalance(team, drink) <= 0) throw new InvalidOperationException("no " + drink + " in the inventory");
			GrantItem(team, drink, -1);
			row["fatigue"] = MaxFatigue;
			ServerStore.Save(team);
			ServerStore.Save(row);
			return new Dictionary<string, object> { { "playerTeam", row }, { "userTeam", team } };
		}

		/// Raises a card one level for (level + 1) / 2 times its market value in bills; each level adds a tenth of the base attack and defence, rounded up.
		public static object LevelUpPlayerTeam(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			ParseObject row = MyPlayer(team, Param<string>(parameters, "playerTeamId"));
			ParseObject master = MasterOf(row);
			int level = row.Get<int>("level");
			int cost = (int)Math.Ceiling(0.5 * (level + 1) * master.Get<int>("marketValue"));
			if (level >= MaxPlayerLevel) return new Dictionary<string, object> { { "completed", false }, { "message", "the card is at the top level" } };
			if (team.Get<int>("money") < cost) return new Dictionary<string, object> { { "completed", false }, { "message", "not enough bills" } };
			team["money"] = team.Get<int>("money") - cost;
			row["level"] = ++level;
			row["attack"] = (int)Math.Ceiling(master.Get<int>("attack") * level / 10.0);
			row["defense"] = (int)Math.Ceiling(master.Get<int>("defense") * level / 10.0);
			ServerStore.Save(team);
			ServerStore.Save(row);
			return new Dictionary<string, object> { { "completed", true }, { "newPlayerTeam", row } };
		}

		/// Offers another card of the same tier for one of the caller's cards (PlayerMaster id), kept as an open PlayerOffer for a day.
		public static object GetPlayerExchange(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			ParseObject master = ServerStore.Get("PlayerMaster", Param<string>(parameters, "playerid"));
			if (master == null || !PlayersOf(team).Any(r => Points(r, "player", master))) throw new ArgumentException("not a card of the caller's team");
			return Offer(team, master, null);
		}

		/// Turns the open offer down and draws another for the re-roll fee in liga points.
		public static object AskOtherPlayerExchange(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			ParseObject offer = OpenOffer(team, Param<string>(parameters, "offerid"));
			if (team.Get<int>("ligaPoints") < OfferReRollFee) return new Dictionary<string, object> { { "success", false } };
			team["ligaPoints"] = team.Get<int>("ligaPoints") - OfferReRollFee;
			ServerStore.Save(team);
			offer["rejected"] = true;
			ServerStore.Save(offer);
			return Offer(team, ServerStore.Resolve(offer.Get<ParseObject>("player")), ServerStore.Resolve(offer.Get<ParseObject>("offer")));
		}

		/// Swaps one unit of the offered-for card (its row goes with the last unit) for the offered card.
		public static object AcceptPlayerExchange(IDictionary<string, object> parameters)
		{
			ParseObject team = MyTeam();
			ParseObject offer = OpenOffer(team, Param<string>(parameters, "offerid"));
			ParseObject old = PlayersOf(team).FirstOrDefault(r => Points(r, "player", offer.Get<ParseObject>("player")));
			if (old == null) return new Dictionary<string, object> { { "success", false } };
			bool removed = old.Get<int>("units") <= 1;
			if (removed) ServerStore.Delete(old);
			else
			{
				old["units"] = old.Get<int>("units") - 1;
				ServerStore.Save(old);
			}
			ParseObject row = GivePlayer(team, ServerStore.Resolve(offer.Get<ParseObject>("offer")));
			offer["accept"] = true;
			ServerStore.Save(offer);
			return new Dictionary<string, object> { { "success", true }, { "removed", removed }, { "newplayer", row }, { "team", team }, { "oldplayer", old.ObjectId } };
		}

		static ParseObject OpenOffer(ParseObject team, string id)
		{
			ParseObject offer = ServerStore.Get("PlayerOffer", id);
			if (offer == null || !Points(offer, "team", team) || offer.Get<bool>("accept") || offer.Get<bool>("rejected") || offer.Get<DateTime>("expirationDate") < DateTime.UtcNow)
				throw new ArgumentException("no open offer " + id);
			return offer;
		}

		/// Draws a card of the master's tier other than it and the last offer; the offer's value is the drawn card's market value.
		static Dictionary<string, object> Offer(ParseObject team, ParseObject master, ParseObject last)
		{
			List<ParseObject> pool = ServerStore.All("PlayerMaster").Where(m => !m.Get<bool>("discharged") && m.Get<int>("type") == master.Get<int>("type") && m != master && m != last).ToList();
			ParseObject drawn = pool[ServerStore.Random.Next(pool.Count)];
			ParseObject offer = new ParseObject("PlayerOffer");
			offer["team"] = team; offer["player"] = master; offer["offer"] = drawn; offer["value"] = drawn.Get<int>("marketValue");
			offer["accept"] = false; offer["rejected"] = false; offer["expirationDate"] = DateTime.UtcNow.AddDays(1);
			ServerStore.Save(offer);
			return new Dictionary<string, object> { { "success", true }, { "id", drawn.ObjectId }, { "offerid", offer.ObjectId }, { "value", offer["value"] } };
		}
	}
}
