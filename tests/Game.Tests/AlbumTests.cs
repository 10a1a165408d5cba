/*
 * Tests for the album screens a guest reaches on a second start: the position filter, a tired
 * card's recovery, energy drinks, level-ups and the player market. Each test calls OpenAlbum with
 * an edit that changes the team, or hands it a card, before the store is saved and the game is
 * booted, so the client reads the edited rows when it starts. The team and card fields carry those
 * rows from the edit to the assertions and are read again once the album is open. HostProgram
 * command lines then tap the screens. Assertions check both the client panels and the rows in
 * ServerStore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Parse;
using Parse.Server;
using UnityEngine;

// The album from a guest's second start: the position filter, a tired card's recovery, energy drinks, level-up and the player market.
public class AlbumTests
{
	/// <summary>
	/// The current Team row and the card under test; card stays null unless GivePlatinum ran, and
	/// OpenAlbum fetches both again after the start.
	/// </summary>
	ParseObject team, card;

	/// A guest's second start up to the album; edit changes the team (and its cards) in the store before it.
	void OpenAlbum(Action edit)
	{
		// Returns the data string that TestHost.Boot below starts the game from.
		string data = StartUpTests.FirstStart(true);
		// Fetched before edit runs, so the edit lambda has a team to change.
		team = CloudFunctions.MyTeam();
		edit();
		// Saved after the edit and before Boot, so team changes such as money or inventory are
		// already in the store when the client first loads the team.
		ServerStore.Save(team);
		TestHost.Boot(data);
		// Collects at home and then opens the album; each "wait" lets the host run that long so
		// the next panel has time to appear.
		Run("wait 15", "call buttonCollect.UIButton.OnClick", "wait 5", "call 3. Home.HomeScreen.GoToAlbum", "wait 5");
		team = CloudFunctions.MyTeam();
		// Only refreshed when a test gave a card; other tests leave it null.
		if (card != null) card = ServerStore.Get("PlayerTeam", card.ObjectId);
	}

	/// <summary>
	/// Every command must answer with an empty string, so a failing command fails the test at its
	/// own step and shows its output.
	/// </summary>
	static void Run(params string[] lines) { foreach (string line in lines) Assert.Equal("", HostProgram.Execute(line)); }

	/// <summary>
	/// Follows the PlayerTeam row's "player" pointer to that player's PlayerMaster row in the
	/// store.
	/// </summary>
	static ParseObject Master(ParseObject row) { return ServerStore.Get("PlayerMaster", row.Get<ParseObject>("player").ObjectId); }

	/// Gives the team the most valuable platinum card, the album's first; tired cards rest at that many seconds from now.
	void GivePlatinum(int? restIn = null)
	{
		// Picks the type-3 master with the highest marketValue; First throws if the catalogue has
		// no type-3 master.
		card = CloudFunctions.GivePlayer(team, ServerStore.All("PlayerMaster").Where(m => m.Get<int>("type") == 3).OrderByDescending(m => m.Get<int>("marketValue")).First());
		// Without restIn the card is left exactly as GivePlayer made it.
		if (restIn == null) return;
		card["fatigue"] = 0;
		// GivePlatinum(3) makes the card recover about 3 s from now; GivePlatinum(7200) keeps it
		// tired for the whole test.
		card["recoveryDate"] = DateTime.UtcNow.AddSeconds(restIn.Value);
		ServerStore.Save(card);
	}

	static T Screen<T>(string name) where T : Component { return MenuManager.instance.GetPanel(name).GetComponent<T>(); }
	static bool Shown(string name) { return MenuManager.instance.GetPanel(name).gameObject.activeSelf; }

	[Fact]
	public void PositionFilterListsTheTeamsGoalkeepers()
	{
		OpenAlbum(() => { });
		Run("call 7. Album.AlbumScreen.PositionFilterClicked", "call 7. Album.AlbumScreen.ShowGoalkeeperPositionStickers", "wait 2");
		// Show's text lists one indented labelPosition line per visible card, so counting those
		// lines counts the filtered cards.
		string[] positions = HostProgram.Show().Split('\n').Where(l => l.StartsWith("  labelPosition: ")).ToArray();
		// Position 0 is the value the filter is expected to keep, so the card count must equal the
		// team's position-0 players.
		Assert.Equal(CloudFunctions.PlayersOf(team).Count(r => Master(r).Get<int>("position") == 0), positions.Length);
		Assert.All(positions, p => Assert.Equal("  labelPosition: \"PORTERO\"", p));
	}

	[Fact]
	public void ATiredCardRecoversWhenItsCountdownEnds()
	{
		OpenAlbum(() => GivePlatinum(3));
		Run("call Album Card Item.UIButton.OnClick", "wait 1");
		AlbumPlayerDetailScreen detail = Screen<AlbumPlayerDetailScreen>("Album Player Detail PopUp");
		Assert.True(detail.labelRecovery.gameObject.activeSelf);
		// Sleeps until the stored recoveryDate plus a 100 ms margin, so the countdown has ended
		// before the host runs again.
		Thread.Sleep(card.Get<DateTime>("recoveryDate") - DateTime.UtcNow + TimeSpan.FromMilliseconds(100));
		Run("wait 3");
		// Once the countdown ends the card's fatigue goes back to full.
		Assert.Equal(CloudFunctions.MaxFatigue, card.Get<int>("fatigue"));
		Assert.False(detail.labelRecovery.gameObject.activeSelf);

		// The manager's own recovery call fails here (the server wants a list of players): its caller still gets an answer.
		Assert.Contains("RecoverPlayer answered: ", AccountAndHomeTests.Output("call PlayerManager.PlayerManager.RecoverPlayer " + card.ObjectId, "wait 1"));
	}

	[Fact]
	public void ADrinkOfTheCardsTierRestsItAndLeavesTheInventory()
	{
		// The card rests for two hours and the team owns exactly one platinum_isotonic.
		OpenAlbum(() => { GivePlatinum(7200); team["inventory"] = new Dictionary<string, object> { { "platinum_isotonic", 1 } }; });
		Run("call Album Card Item.UIButton.OnClick", "wait 1", "call Album Player Detail PopUp.AlbumPlayerDetailScreen.RecoverPlayerClicked", "wait 1",
			"call useButton.UIButton.OnClick", "wait 5");
		Assert.Equal(CloudFunctions.MaxFatigue, card.Get<int>("fatigue"));
		// The client's own inventory must drop from 1 to 0, not only the server's.
		Assert.Equal(0, PlayerManager.instance.userTeam.inventory["platinum_isotonic"]);
		Assert.False(Screen<AlbumPlayerDetailScreen>("Album Player Detail PopUp").labelRecovery.gameObject.activeSelf);

		// Without a drink left the server refuses: the card stays tired.
		card["fatigue"] = 0;
		// The card is made tired again and saved, so the second attempt starts with no drink left.
		ServerStore.Save(card);
		Run("call Album Player Detail PopUp.AlbumPlayerDetailScreen.RecoverPlayerClicked", "wait 1", "call Recover Energy PopUp.RecoverEnergyPopup.UseEnergyDrink", "wait 5");
		Assert.Equal(0, card.Get<int>("fatigue"));
		Assert.Equal(0, Convert.ToInt32(team.Get<Dictionary<string, object>>("inventory")["platinum_isotonic"]));
	}

	[Fact]
	public void ALevelUpTakesTheBillsAndATeamShortOfThemGetsTheInsufficientFundsPopup()
	{
		int value = 0;
		// value is read inside the edit because the master is only known after GivePlatinum; money
		// equal to it pays for one level-up and leaves half.
		OpenAlbum(() => { GivePlatinum(); value = Master(card).Get<int>("marketValue"); team["money"] = value; });
		Run("call Album Card Item.UIButton.OnClick", "wait 1", "call Album Player Detail PopUp.AlbumPlayerDetailScreen.OnUpgradePlayerClicked", "wait 1");
		// Taken after the upgrade screen is open; the price is checked against this amount.
		int money = team.Get<int>("money");
		Run("call 21. Upgrade Player.UpgardePlayerScreen.OnLevelUpClicked", "wait 5");
		// The level-up costs half the market value in integer division: with value 1001 the money
		// drops by 500.
		Assert.Equal(money - value / 2, team.Get<int>("money"));
		Assert.Equal(1, card.Get<int>("level"));
		// The card's attack after the first level is the master's attack divided by 10, rounded
		// up: 87 gives 9.
		Assert.Equal((int)Math.Ceiling(Master(card).Get<int>("attack") / 10.0), card.Get<int>("attack"));
		UpgardePlayerScreen upgrade = Screen<UpgardePlayerScreen>("21. Upgrade Player");
		Assert.Equal("1", upgrade.label_current_level_.text);
		Assert.Equal(PlayerManager.instance.userTeam.money, team.Get<int>("money"));

		// Only the half left from the first level-up remains, so the test expects the next
		// level-up to be refused.
		Run("call 21. Upgrade Player.UpgardePlayerScreen.OnLevelUpClicked", "wait 5");
		Assert.True(Shown("Inssuficient Funds PopUp"));
		Assert.Equal(1, card.Get<int>("level"));
	}

	[Fact]
	public void ALevelFourCardShowsNoNextLevelAndIsNotRaised()
	{
		// Level 4 with ample money: the test expects money not to be what blocks the raise.
		OpenAlbum(() => { GivePlatinum(); card["level"] = 4; team["money"] = 100000000; });
		Run("call Album Card Item.UIButton.OnClick", "wait 1", "call Album Player Detail PopUp.AlbumPlayerDetailScreen.OnUpgradePlayerClicked", "wait 1");
		UpgardePlayerScreen upgrade = Screen<UpgardePlayerScreen>("21. Upgrade Player");
		Assert.False(upgrade.button_money_cost_.isEnabled);
		Assert.False(upgrade.next_player_level_.gameObject.activeInHierarchy);
		// Read after the screen opened, so any charge from the tap below would show as a
		// difference.
		int money = team.Get<int>("money");
		Run("call 21. Upgrade Player.UpgardePlayerScreen.OnLevelUpClicked", "wait 5");
		Assert.Equal(4, card.Get<int>("level"));
		Assert.Equal(money, team.Get<int>("money"));
	}

	[Fact]
	public void AMarketSwapGivesTheOfferedCardAndTakesTheOldOneAfterAReRollForItsFee()
	{
		OpenAlbum(() => GivePlatinum());
		ParseObject old = Master(card);
		Run("call Album Card Item.UIButton.OnClick", "wait 1", "call Album Player Detail PopUp.AlbumPlayerDetailScreen.OnCheckPlayerMarketClicked", "wait 5");
		PlayerMarketScreen market = Screen<PlayerMarketScreen>("22. Player Market");
		Assert.True(Shown("22. Player Market"));
		// The first offer, kept to check that a re-roll brings a different player.
		string first = market.buyItem.card.player.ObjectId;
		int points = team.Get<int>("ligaPoints");
		Run("call 22. Player Market.PlayerMarketScreen.OnAskOtherOffer", "wait 5");
		string offered = market.buyItem.card.player.ObjectId;
		Assert.NotEqual(first, offered);
		// A re-roll costs OfferReRollFee liga points, taken from the amount read before it.
		Assert.Equal(points - CloudFunctions.OfferReRollFee, team.Get<int>("ligaPoints"));
		// The new offer has the same type as the card being swapped.
		Assert.Equal(Master(card).Get<int>("type"), ServerStore.Get("PlayerMaster", offered).Get<int>("type"));

		Run("call 22. Player Market.PlayerMarketScreen.OnAcceptClicked", "wait 5");
		// The old master must be gone from both the server team and the client's userPlayers list.
		Assert.DoesNotContain(CloudFunctions.PlayersOf(team), r => Master(r) == old);
		Assert.Contains(CloudFunctions.PlayersOf(team), r => Master(r).ObjectId == offered);
		Assert.DoesNotContain(PlayerManager.instance.userPlayers, p => p.player.ObjectId == old.ObjectId);
		// The PlayerOffer row the screen used is marked accepted.
		Assert.True(ServerStore.Get("PlayerOffer", market.offerID).Get<bool>("accept"));
	}

	[Fact]
	public void AnOfferThatRanOutBeforeItsAcceptClosesTheLoadingPopUp()
	{
		OpenAlbum(() => GivePlatinum());
		Run("call Album Card Item.UIButton.OnClick", "wait 1", "call Album Player Detail PopUp.AlbumPlayerDetailScreen.OnCheckPlayerMarketClicked", "wait 5");
		ParseObject offer = ServerStore.Get("PlayerOffer", Screen<PlayerMarketScreen>("22. Player Market").offerID);
		// The offer expires a second ago, before accept is tapped.
		offer["expirationDate"] = DateTime.UtcNow.AddSeconds(-1);
		ServerStore.Save(offer);
		Run("call 22. Player Market.PlayerMarketScreen.OnAcceptClicked", "wait 5");
		// The loading popup must close while the market panel stays open.
		Assert.False(Shown("11. Loading PopUp"));
		Assert.True(Shown("22. Player Market"));
	}

	[Fact]
	public void TheMarketKeepsTheOnlyGoalkeeperAndAReRollWantsItsFee()
	{
		OpenAlbum(() => { });
		Run("call 7. Album.AlbumScreen.PositionFilterClicked", "call 7. Album.AlbumScreen.ShowGoalkeeperPositionStickers", "wait 2",
			"call Album Card Item.UIButton.OnClick", "wait 1", "call Album Player Detail PopUp.AlbumPlayerDetailScreen.OnCheckPlayerMarketClicked", "wait 5");
		PlayerMarketScreen market = Screen<PlayerMarketScreen>("22. Player Market");
		while (market.buyItem.card.player.position == PlayerMasterParseClass.Position.Portero) Run("call 22. Player Market.PlayerMarketScreen.OnAskOtherOffer", "wait 5");
		// The loop above re-rolled until the offer is not a goalkeeper; accepting it would leave
		// the team without a position-0 player.
		Run("call 22. Player Market.PlayerMarketScreen.OnAcceptClicked", "wait 1");
		Assert.True(Shown("Invalid Exchange PopUp"));
		Assert.Single(CloudFunctions.PlayersOf(team), r => Master(r).Get<int>("position") == 0);

		// No liga points left, so the next re-roll cannot pay its fee.
		team["ligaPoints"] = 0;
		ServerStore.Save(team);
		string offer = market.offerID;
		// Back closes the Invalid Exchange popup before the re-roll is asked for.
		Run("call UI Root.MenuManager.Back", "wait 1", "call 22. Player Market.PlayerMarketScreen.OnAskOtherOffer", "wait 5");
		Assert.True(Shown("Inssuficient Funds PopUp"));
		// A refused re-roll keeps the offer that was already shown.
		Assert.Equal(offer, market.offerID);
	}
}
