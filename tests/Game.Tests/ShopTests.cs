/*
 * Plays the shop through host commands from a fresh first start. OpenShop boots the game and opens
 * the store; tests then press tiles, confirm purchases and type codes, waiting engine time after
 * each step. Results are read back from ServerStore, the client managers and the shown panels.
 * Some tests skip the UI and call cloud functions directly through Call, to check offer prices,
 * refusals and inventory removal on the server.
 */
using System.Collections.Generic;
using System.Linq;
using Parse;
using Parse.Server;
using Soomla.Store;
using UnityEngine;

// The shop as the host drives it: a new guest (500.000 bills, 10 points) opens the store and buys, opens envelopes and redeems codes.
public class ShopTests
{
	static void Run(params string[] lines)
	{
		foreach (string line in lines) Assert.Equal("", HostProgram.Execute(line));
	}

	static void OpenShop()
	{
		StartUpTests.FirstStart();
		Run("call Button - Store.UIButton.OnClick", "wait 1");
	}

	/// <summary>
	/// Buying from a tile opens a confirmation pop-up, so each purchase is two clicks with waits
	/// between them.
	/// </summary>
	static void Buy(string packId) { Run("call " + packId + ".StoreItem.BuyPack", "wait 1", "call Buy Confirmation PopUp.BuyConfirmation.OnConfirmClicked", "wait 3"); }

	static ParseObject Team() { return CloudFunctions.FindMyTeam(); }

	/// <summary>
	/// Sums units over every PlayerTeam row in the store.
	/// </summary>
	static int Units() { return ServerStore.All("PlayerTeam").Sum(r => r.Get<int>("units")); }

	/// <summary>
	/// Unlike ParseManagerTests.Call, this does not check that the callback is asynchronous. The
	/// result stays null if the callback has not fired within half a second.
	/// </summary>
	static Dictionary<string, object> Call(string function, Dictionary<string, object> parameters)
	{
		Dictionary<string, object> result = null;
		ParseManager.instance.CallTask(function, parameters, r => result = r);
		Engine.Run(0.5f);
		return result;
	}

	static bool Shown(string panel) { return MenuManager.instance.GetPanel(panel).gameObject.activeSelf; }

	[Fact]
	public void ABronzeEnvelopeBoughtWithBillsOpensFiveStickersThatAreThenInTheAlbum()
	{
		OpenShop();
		Run("call Envelops.StickerShopManager.ShowBronzeStickerPack", "wait 1", "call Envelops.StickerShopManager.BuySelectedSticker", "wait 1",
			"call Buy Confirmation PopUp.BuyConfirmation.OnConfirmClicked", "wait 20");
		// 500000 bills less the envelope's 250000.
		Assert.Equal(250000, Team().Get<int>("money"));
		// Five stickers opened on top of the six units the new team starts with: 6 + 5 = 11.
		Assert.Equal(11, Units());
		Assert.True(EnvelopAnimationManager.Instance.animation_ended_);
		List<string> album = PlayerManager.instance.userPlayers.Select(p => p.parseObject.ObjectId).ToList();
		// Every PlayerTeam row must appear in the album, so the new stickers reached the client.
		Assert.All(ServerStore.All("PlayerTeam"), r => Assert.Contains(r.ObjectId, album));
	}

	[Fact]
	public void ADrinkAndABoostBoughtWithPointsAreInTheInventoryAndAShieldTooDearShowsTheInsufficientFundsPopup()
	{
		OpenShop();
		Run("call 8. Shop.ShopScreen.ShowImprovesPanel");
		Buy("bronze_isotonic");
		Buy("boost_attack_team");
		// The drink tile's stock label shows the single unit just bought.
		Assert.Equal("1", GameObject.Find("bronze_isotonic").transform.Find("Stock/stockLabel").GetComponent<UILabel>().text);
		Run("call 8. Shop.ShopScreen.ShowShieldsPanel");
		Buy("shield_barcelona");
		Assert.True(Shown("Inssuficient Funds PopUp"));
		Assert.Equal("20 ALLEROPOINTS", InssuficientFundsPopup.instance.transform.Find("Recommended Pack/itemName").GetComponent<UILabel>().text);
		// From 10 points the drink and the boost cost 6 together, leaving 4. The refused shield
		// charged nothing.
		Assert.Equal(4, Team().Get<int>("ligaPoints"));
		Assert.Equal(new Dictionary<string, object> { { "bronze_isotonic", 1 }, { "boost_attack_team", 1 } }, Team()["inventory"]);
	}

	[Fact]
	public void AClubShieldBoughtWithPointsShowsItsEquipLabelInsteadOfItsPriceAndIsEquipped()
	{
		OpenShop();
		// Twenty points are added first so the shield can be afforded.
		GenericStoreManager.instance.AddAlleRoPoints(20);
		Run("wait 1", "call 8. Shop.ShopScreen.ShowShieldsPanel");
		Buy("shield_barcelona");
		Transform tile = GameObject.Find("shield_barcelona").transform;
		Assert.False(tile.Find("Price").gameObject.activeSelf);
		Assert.Equal("EQUIPAR", tile.Find("equipLabel").GetComponent<UILabel>().text);
		// Pressing the owned shield's tile again equips it instead of buying. Since 10 + 20 − 20 =
		// 10, the shield cost 20 and the second press spent nothing.
		Run("call shield_barcelona.StoreItem.BuyPack", "wait 2");
		Assert.Equal(10, Team().Get<int>("ligaPoints"));
		Assert.Equal("barcelona", Team()["equippedShield"]);
	}

	[Fact]
	public void TenCoinsForBillsNeedAMillionBillsAndChangeBothBalances()
	{
		OpenShop();
		// Ten coins cost a million bills. With 500000 the purchase is refused and money is
		// unchanged.
		Run("call 8. Shop.ShopScreen.ShowOthersPanel", "call 8. Shop.ShopScreen.Buy10CoinsWithBills", "wait 3");
		Assert.True(Shown("Inssuficient Funds PopUp"));
		Assert.Equal(500000, Team().Get<int>("money"));
		Run("call Button - Back.CustomButton.OnClick");
		GenericStoreManager.instance.AddBills(1000000);
		Run("wait 1", "call 8. Shop.ShopScreen.Buy10CoinsWithBills", "wait 3");
		// After the 1000000 added, the balance is 1500000, and the purchase takes it back to
		// 500000. Points go from 10 to 20, on the server and in the client team.
		Assert.Equal(500000, Team().Get<int>("money"));
		Assert.Equal(20, Team().Get<int>("ligaPoints"));
		Assert.Equal(20, PlayerManager.instance.userTeam.ligaPoints);
	}

	[Fact]
	public void AFreeEnvelopeOpensFiveCardsOfItsTier()
	{
		OpenShop();
		Run("call 8. Shop.ShopScreen.OpenPlatinumEnvelop", "wait 20");
		Assert.Equal(11, Units());
		// All five new units are of players of type 3, and money is untouched because the envelope
		// is free.
		Assert.Equal(5, ServerStore.All("PlayerTeam").Where(r => r.Get<ParseObject>("player").Get<int>("type") == 3).Sum(r => r.Get<int>("units")));
		Assert.Equal(500000, Team().Get<int>("money"));
		Assert.True(EnvelopAnimationManager.Instance.animation_ended_);
	}

	/// <summary>
	/// Types the code and asks for a check. Returns the error label text if the error panel is
	/// shown, otherwise null. The error panel is always closed so the next try starts clean.
	/// </summary>
	static string Try(string code)
	{
		Run("call Button - Redeem.UIButton.OnClick", "type Input - Code " + code, "call 8. Shop.ShopScreen.TryToRedeemCode", "wait 2");
		string error = ShopScreen.instance.panelError.activeSelf ? ShopScreen.instance.labelError.text : null;
		Run("call 8. Shop.ShopScreen.CloseErrorPanel");
		return error;
	}

	[Fact]
	public void ACodeGivesItsRewardOnceAndAShortLongOrUnknownCodeGetsItsMessage()
	{
		OpenShop();
		Run("call 8. Shop.ShopScreen.ShowCodesPanel");
		// Length is checked first: 11 characters is too short and 13 too long. The accepted
		// dashed, lower-case form below later matches the upper-case code, so dashes and case are
		// not counted.
		Assert.Equal("EL CÓDIGO ES MUY CORTO", Try("GOLAZO7K2M9"));
		Assert.Equal("EL CÓDIGO ES MUY LARGO", Try("golazo7k2m9qx"));
		Assert.Equal("EL CÓDIGO NO ES VÁLIDO", Try("ZZZZ-ZZZZ-ZZZZ"));
		Assert.Null(Try("gola-zo7k-2m9q"));
		// A passed check leaves the code pending, and RedeemCode then spends it.
		Run("call 8. Shop.ShopScreen.RedeemCode", "wait 3");
		Assert.Equal("EL CÓDIGO YA HA SIDO USADO", Try("GOLAZO7K2M9Q"));
		Assert.Null(Try("campeon4x8rt"));
		Run("call 8. Shop.ShopScreen.RedeemCode", "wait 3");
		Assert.Equal(2, CloudFunctions.Me().Get<int>("codesRedeemed"));
		Assert.Equal(new Dictionary<string, object> { { "bronze_isotonic", 1 }, { "silver_isotonic", 1 } }, Team()["inventory"]);
		// The spent code's row points to this user.
		Assert.Same(CloudFunctions.Me(), ServerStore.All("RewardCodes").First(c => c["code"] as string == "CAMPEON4X8RT")["user"]);

		// A code used elsewhere between its check and its redeem gets the server's message.
		Assert.Null(Try("TIKITAKA5N3W"));
		ParseObject taken = ServerStore.All("RewardCodes").First(c => c["code"] as string == "TIKITAKA5N3W");
		taken["redeemed"] = true;
		ServerStore.Save(taken);
		Run("call 8. Shop.ShopScreen.RedeemCode", "wait 3");
		Assert.Equal("EL SERVIDOR DE CÓDIGOS NO ESTA DIPONIBLE INTENTALO DE NUEVO", ShopScreen.instance.panelError.activeSelf ? ShopScreen.instance.labelError.text : null);
	}

	[Fact]
	public void APackCostsItsOfferPriceAndNothingChangesWhenTheTeamIsShortOrHasTheShield()
	{
		OpenShop();
		// With 80 added the team holds 90 points. The gold envelope leaves 68, so it cost 22.
		Call("AddAlleRoPoints", new Dictionary<string, object> { { "amount", 80 } });
		Dictionary<string, object> gold = Call("BuyVirtualPack", new Dictionary<string, object> { { "packId", "envelop_gold" } });
		List<object> drawn = (List<object>)((Dictionary<string, object>)gold["envelopPlayers"])["playerMastersId"];
		Assert.Equal(5, drawn.Count);
		// Every drawn master is of type 2.
		Assert.All(drawn, id => Assert.Equal(2, ServerStore.Get("PlayerMaster", (string)id).Get<int>("type")));
		Assert.Equal(68, Team().Get<int>("ligaPoints"));
		Call("BuyVirtualPack", new Dictionary<string, object> { { "packId", "shield_celta" } });
		// A second shield of the same club is refused with completed false.
		Assert.False((bool)Call("BuyVirtualPack", new Dictionary<string, object> { { "packId", "shield_celta" } })["completed"]);
		Assert.False((bool)Call("BuyVirtualPack", new Dictionary<string, object> { { "packId", "envelop_platinum" } })["completed"]);
		// Only the first shield was charged, 68 − 20 = 48. The refused calls changed nothing, and
		// units stay at 6 + 5 = 11.
		Assert.Equal(48, Team().Get<int>("ligaPoints"));
		Assert.Equal(new Dictionary<string, object> { { "shield_celta", 1 } }, Team()["inventory"]);
		Assert.Equal(11, Units());
	}

	[Fact]
	public void AnItemIsTakenFromTheInventoryOnlyWhileTheTeamHasIt()
	{
		OpenShop();
		Call("AddItemToInventory", new Dictionary<string, object> { { "itemId", "boost_attack" }, { "amount", 1 } });
		// Removing more than is held faults and leaves the item. Removing the exact amount
		// succeeds and the client balance drops to 0.
		Assert.True((bool)Call("RemoveItemFromInventory", new Dictionary<string, object> { { "itemId", "boost_attack" }, { "amount", 2 } })["faulted"]);
		Assert.False((bool)Call("RemoveItemFromInventory", new Dictionary<string, object> { { "itemId", "boost_attack" }, { "amount", 1 } })["faulted"]);
		Assert.Equal(0, GenericStoreManager.instance.GetItemBalanceByItemId("boost_attack"));
	}

	[Fact]
	public void APaidRealMoneyPurchaseIsNotVerifiedSoItIsRejectedAndNothingIsCredited()
	{
		OpenShop();
		Run("call 8. Shop.ShopScreen.ShowOthersPanel");
		// PayMarketPurchases is static and is reset in finally, so later tests do not see paid
		// purchases.
		SoomlaStore.PayMarketPurchases = true;
		try { Run("call com.eldalix.laligapuzzle.llppack01.StoreItem.BuyPack", "wait 3"); }
		finally { SoomlaStore.PayMarketPurchases = false; }
		// Exactly one store log row exists: checked but not verified. A message pop-up is shown
		// and the points stay at 10.
		ParseObject log = ServerStore.All("StoreLog").Single();
		Assert.True(log.Get<bool>("checked"));
		Assert.False(log.Get<bool>("verified"));
		Assert.True(Shown("Message PopUp"));
		Assert.Equal(10, Team().Get<int>("ligaPoints"));
	}
}
