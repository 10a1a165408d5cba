/*
 * Tests that drive the single-player league through the host. NewGuest makes a guest up to home
 * and keeps the data string. Restart boots the game from that same data, so a test can change
 * store rows between starts and see what the client reads from them. StartLeague and PlayedMatch
 * put the league into a known state: a chosen reward player, or a finished match on the latest
 * league. Assertions read both the panels' labels and colours and the PvE_League and Match rows in
 * ServerStore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using Parse.Server;
using UnityEngine;

/// The single-player league as the host drives it: a new team's first league, the league panel after a
/// match and at the end of a league, the campaign map, a line-up kept across starts, and quitting a league match.
public class LeagueTests
{
	/// <summary>
	/// Data from the first start; every Restart boots from it again.
	/// </summary>
	string data;

	static void Run(params string[] lines)
	{
		// A command that answers with anything but an empty string fails the test.
		foreach (string line in lines) Assert.Equal("", HostProgram.Execute(line));
	}

	static CustomPanel Panel(string name) { return MenuManager.instance.GetPanel(name); }

	/// A new guest's first start, up to home after the shield; the tutorial is marked made.
	void NewGuest()
	{
		data = StartUpTests.FirstStart(true);
	}

	/// The next start of the game, logged in by itself.
	void Restart()
	{
		// Boots from the saved data and waits 15 s, so the automatic log-in has finished before
		// the test goes on.
		TestHost.Boot(data);
		Run("wait 15");
	}

	/// Single Player opens Start League, where the new league starts with the second reward player; returns that player.
	static string StartLeague()
	{
		// Calls the home screen's handler directly; the test expects a new team to land on Start
		// League.
		Panel("3. Home").GetComponent<HomeScreen>().OnStartLeagueClicked();
		Run("wait 3");
		Assert.Equal("5. Start League", MenuManager.instance.currentPanel.name);
		// items[1] is the second reward, the one the "Reward 2" tap below selects.
		string picked = Panel("5. Start League").GetComponent<StartLeagueScreen>().items[1].card.player.ObjectId;
		Run("call Reward 2.UIButton.OnClick", "call 5. Start League.StartLeagueScreen.StartLeague", "wait 5");
		return picked;
	}

	/// A league match played to its end, as SaveMatchTurn leaves it.
	static void PlayedMatch(int goals, int rivalGoals, int points)
	{
		ParseObject match = new ParseObject("Match");
		// Ties the match to the most recently stored PvE_League, the league StartLeague just made.
		match["PvEleague"] = ServerStore.All("PvE_League").Last();
		match["goalsTeam1"] = goals; match["goalsTeam2"] = rivalGoals; match["pointsTeam1"] = points; match["pointsTeam2"] = 0;
		// Status 3 and an endDate stand for a match played to its end; the rival side always
		// scores 0 points.
		match["status"] = 3; match["endDate"] = DateTime.UtcNow;
		ServerStore.Save(match);
	}

	[Fact]
	public void ANewTeamsFirstSinglePlayerTapStartsALeagueWithTheChosenPlayer()
	{
		NewGuest();
		string picked = StartLeague();

		// Single fails if the tap made no league or more than one.
		ParseObject league = ServerStore.All("PvE_League").Single();
		Assert.True(league.Get<bool>("rewardSelected"));
		// The league's reward data holds only the picked player's id.
		Assert.Equal(picked, ((List<object>)league.Get<Dictionary<string, object>>("reward")["data"]).Single());
		Assert.Equal("4. Single Player", MenuManager.instance.currentPanel.name);
	}

	[Fact]
	public void AfterAMatchTheLeaguePanelShowsTheTableWithTheTeamMarkedTheWeekTheDivisionAndThePrize()
	{
		NewGuest();
		StartLeague();
		// A 2-1 win with 9000 points, saved before the restart so the client reads it at start.
		PlayedMatch(2, 1, 9000);
		Restart();
		Panel("3. Home").GetComponent<HomeScreen>().OnStartLeagueClicked();
		Run("call Button - Prize.CustomButton.OnClick");

		ContinueLeagueScreen screen = Panel("4. Single Player").GetComponent<ContinueLeagueScreen>();
		Assert.True(screen.gameObject.activeSelf);
		TeamItem mine = screen.teamItems.Single(t => t.labelName.text == "Rayo FC");
		// The team's row must read 3 points in the table and 9000 in its scores column.
		Assert.Equal(new[] { "3", "9000" }, new[] { mine.labelPoints.text, mine.labelScores.text });
		// Only the user's own row is drawn in colorUser; every other row is white.
		Assert.All(screen.teamItems, t => Assert.Equal(t == mine ? mine.colorUser : Color.white, t.labelName.color));
		WeekBarHandler weeks = screen.GetComponentInChildren<WeekBarHandler>();
		// After one played match the second week number is selected and the first and third are
		// shown disabled.
		Assert.Equal(new[] { weeks.disabledNumberColor, weeks.selectedNumberColor, weeks.disabledNumberColor }, weeks.weekNumbers.Take(3).Select(w => w.color));
		Assert.Equal(new[] { "3", "Nivel I" }, new[] { screen.divisionCircle.divisionNumberLabel.text, screen.divisionCircle.divisionLevelNumberLabel.text });
		CheckRewardPopUp prize = screen.GetComponentInChildren<CheckRewardPopUp>();
		// The prize money uses a dot as its thousands separator.
		Assert.Equal("250.000", prize.labelMoney.text);
		Assert.False(screen.endLeaguePopup.gameObject.activeSelf);
	}

	[Fact]
	public void TheMapIsPaintedUpToTheTeamsDivisionAndLevel()
	{
		NewGuest();
		ParseObject team = CloudFunctions.FindMyTeam();
		// Division level 2 is saved before the restart, so the map is painted from it.
		team["PvE_CurrentDivisionLevel"] = 2;
		ServerStore.Save(team);
		Restart();
		MenuManager.instance.MoveToPanel(Panel("4. Single Player"));
		Run("wait 4");

		MapChunk[] chunks = Panel("4. Single Player").GetComponentsInChildren<MapChunk>().OrderBy(c => c.order).ToArray();
		// Exactly three chunks are filled, and every chunk after the third in order stays empty.
		Assert.Equal(3, chunks.Count(c => c.GetComponent<UIWidget>().color == c.filledColor));
		Assert.All(chunks.Skip(3), c => Assert.Equal(c.emptyColor, c.GetComponent<UIWidget>().color));
	}

	[Fact]
	public void AWonLeagueShowsItsEndThenANewLeagueStarts()
	{
		NewGuest();
		StartLeague();
		ParseObject league = ServerStore.All("PvE_League").Single();
		// A one-week league, so the single played match completes it.
		league["totalWeeks"] = 1;
		ServerStore.Save(league);
		PlayedMatch(3, 0, 9000);
		Restart();
		Panel("3. Home").GetComponent<HomeScreen>().OnStartLeagueClicked();
		Run("wait 2");

		EndLeaguePopup end = Panel("4. Single Player").GetComponent<ContinueLeagueScreen>().endLeaguePopup;
		Assert.True(end.gameObject.activeInHierarchy);
		Assert.Equal("¡HAS GANADO EL CAMPEONATO!", end.leagueMessage.text);
		Assert.Equal("¡HAS SUBIDO AL NIVEL 2!", end.levelMessage.text);
		Assert.Equal("250.000", end.labelMoneyAll.text);
		Assert.True(end.albumCardAll.gameObject.activeSelf);

		// A league ended at a higher level than the next one tells of the drop.
		ParseObject finished = ServerStore.All("PvE_League").First(l => l.Get<bool>("completed"));
		// Its level is raised above the next league's, which the end popup is expected to report
		// as a drop.
		finished["divisionLevel"] = 3;
		ServerStore.Save(finished);
		Restart();
		Panel("3. Home").GetComponent<HomeScreen>().OnStartLeagueClicked();
		Run("wait 2");
		end = Panel("4. Single Player").GetComponent<ContinueLeagueScreen>().endLeaguePopup;
		Assert.Equal("HAS BAJADO AL NIVEL 2", end.levelMessage.text);

		Run("call Button - New League.CustomButton.OnClick", "wait 3");
		Assert.Equal("5. Start League", MenuManager.instance.currentPanel.name);
		StartLeagueScreen start = Panel("5. Start League").GetComponent<StartLeagueScreen>();
		// Every reward slot of the new league is shown.
		Assert.All(start.items, i => Assert.True(i.gameObject.activeSelf));
		Run("call Reward 1.UIButton.OnClick", "call 5. Start League.StartLeagueScreen.StartLeague", "wait 5");
		// Each of the two leagues now has a reward selected.
		Assert.Equal(2, ServerStore.All("PvE_League").Count(l => l.Get<bool>("rewardSelected")));
		Assert.False(end.gameObject.activeInHierarchy);
	}

	[Fact]
	public void AChosenLineUpSurvivesTheNextStartUnlessTheMastersWereDumped()
	{
		NewGuest();
		// Keys run from "alignmentRed" to "alignmentGreen", each holding a placeholder player
		// string.
		foreach (string color in new[] { "Red", "Blue", "Purple", "Yellow", "Green" }) PlayerPrefs.SetString("alignment" + color, "player" + color);
		Restart();
		// The kept line-up is still there after a normal restart.
		Assert.Equal("playerRed", PlayerPrefs.GetString("alignmentRed"));

		// A renamed master is fetched at the next start; the start after reads the whole catalogue from the local save.
		ParseObject master = ServerStore.All("PlayerMaster").First();
		master["playerName"] = "Renamed";
		ServerStore.Save(master);
		ParseObject parameters = ServerStore.All("Parameters").Single();
		// Moving updatePlayerMaster makes the next start fetch the masters again.
		parameters["updatePlayerMaster"] = DateTime.UtcNow;
		ServerStore.Save(parameters);
		Restart();
		// A second start checks that the renamed master is still read and that loading did not
		// fail.
		Restart();
		Assert.False(PlayerManager.instance.playerMasterLoadFailed);
		Assert.Equal("Renamed", PlayerManager.instance.GetPlayerMaster(master.ObjectId).playerName);

		// A dump time a minute ahead; the next start is expected to drop the saved line-up keys.
		parameters["dumpPlayerMaster"] = DateTime.UtcNow.AddMinutes(1);
		ServerStore.Save(parameters);
		Restart();
		Assert.False(PlayerPrefs.HasKey("alignmentRed"));
	}

	[Fact]
	public void QuittingInALeagueMatchLosesIt3To0AndEndsTheProgram()
	{
		NewGuest();
		Restart();
		MatchManager.instance.matchType = MatchManager.MatchType.singleplayer;
		// Sets the match type and loads the next scene, as the menu does.
		Application.LoadLevel(Application.loadedLevel + 1);
		Run("wait 15", "call Button Quit.UIButton.OnClick");
		Assert.StartsWith("Si abandonas el partido lo perderás con un resultado de 3-0", UnityEngine.Object.FindObjectOfType<ExitConfirmationNetwork>().message.text);

		Run("call Button Accept.UIButton.OnClick");
		Assert.True(Engine.QuitRequested);
		ParseObject match = ServerStore.All("Match").Single();
		// Leaving records 0 goals for the team, 3 for the rival and status 3.
		Assert.Equal(new[] { 0, 3, 3 }, new[] { match.Get<int>("goalsTeam1"), match.Get<int>("goalsTeam2"), match.Get<int>("status") });
	}
}
