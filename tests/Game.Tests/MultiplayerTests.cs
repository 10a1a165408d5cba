/*
 * Tests of online play between guests that share one data folder: paired searches, friend
 * profiles, the ranking, challenges, Facebook gifts and the end of PvP and fast matches. NewGuest
 * makes each guest through the log-in screens and LogIn switches between them. NewMatch writes
 * PvP_Match rows straight to the store, with the turns and status a test needs. Enter opens a
 * match the way the multiplayer list does, and the RunUntil and Play helpers from MatchTests drive
 * it. Row re-reads a row from the store, since each start reads the store again. Most checks
 * compare those rows with the client's GameManager and panels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using Parse.Server;
using UnityEngine;

/// Online play between guests on one data folder: searches paired by the matchmaking tool, a friend's stats, the ranking,
/// Facebook gifts, the end of a PvP match read by the last side, fast matches.
public class MultiplayerTests
{
	/// <summary>
	/// Line-up colours in slot order; the first, green, goes to the goalkeeper.
	/// </summary>
	static readonly string[] Colors = { "green", "red", "blue", "yellow", "purple" };
	/// <summary>
	/// Data folder that every guest made in a test shares; NewGuest fills it in through ref.
	/// </summary>
	string data;

	/// A guest made through the login screens, its tutorial made. Returns its log-in.
	string[] NewGuest(string nickname) { return TestHost.NewGuest(ref data, nickname, true); }

	void LogIn(string[] guest) { TestHost.LogIn(data, guest); }

	/// The stored row now (a start reads the store again).
	static ParseObject Row(ParseObject o) { return ServerStore.Get(o.ClassName, o.ObjectId); }

	/// <summary>
	/// A guest's team is named after its nickname with " FC" added.
	/// </summary>
	static ParseObject TeamOf(string nickname) { return ServerStore.All("Team").First(t => t["name"] as string == nickname + " FC"); }

	/// Colour -> PlayerTeam row: the goalkeeper green, four others.
	static Dictionary<string, ParseObject> LineUp(ParseObject team)
	{
		// Goalkeepers sort first and OrderBy keeps the others in order; a team with fewer than
		// five players makes the index below throw.
		List<ParseObject> players = CloudFunctions.PlayersOf(team).OrderBy(p => p.Get<ParseObject>("player").Get<int>("position") == 0 ? 0 : 1).Take(5).ToList();
		return Enumerable.Range(0, 5).ToDictionary(i => Colors[i], i => players[i]);
	}

	/// A PvP match row between the two teams as the server makes it, with the turns left and the side on turn.
	static ParseObject NewMatch(ParseObject team1, ParseObject team2, int matchType, int turn, int status)
	{
		ParseObject match = new ParseObject("PvP_Match");
		foreach (ParseObject team in new[] { team1, team2 })
		{
			string side = team == team1 ? "1" : "2";
			Dictionary<string, ParseObject> lineUp = LineUp(team);
			match["team" + side] = team;
			match["alignmentTeam" + side] = lineUp.ToDictionary(p => p.Key, p => (object)p.Value.Get<ParseObject>("player").ObjectId);
			match["alignmentTeam" + side + "PT"] = lineUp.ToDictionary(p => p.Key, p => (object)p.Value.ObjectId);
			// Splits the turns between the sides, side 1 getting the odd one: turn 4 gives 2 and
			// 2, turn 1 gives 1 and 0, turn 0 gives 0 and 0.
			match["team" + side + "TurnsLeft"] = (turn + (side == "1" ? 1 : 0)) / 2;
			foreach (string k in new[] { "points", "goals", "goalkeeperShield", "elapsedTime" }) match[k + "Team" + side] = 0;
			match["puzzleTeam" + side] = new List<object>();
			match["combinesTeam" + side] = new List<object>();
		}
		// Status, turn and match type come from the caller; the rest starts a match with one move
		// left and the ball in the middle of a 2000-long field.
		foreach (KeyValuePair<string, object> f in new Dictionary<string, object> { { "status", status }, { "turn", turn }, { "movementsLeft", 1 }, { "fieldLength", 2000 },
			{ "ballPosition", 1000 }, { "matchType", matchType }, { "endingType", 0 }, { "pvpReward", 1000 }, { "matchTurnSecondsDuration", 86400 }, { "startDate", DateTime.UtcNow },
			{ "lastTurnDate", DateTime.UtcNow }, { "lastInfoReady", false }, { "teamToRead", "" },
			{ "lastTurnInfo", new Dictionary<string, object> { { "lastMovements", new List<object>() }, { "lastState", new Dictionary<string, object>() } } } })
			match[f.Key] = f.Value;
		ServerStore.Save(match);
		return match;
	}

	static void RunUntil(Func<bool> done, float seconds = 60f) { MatchTests.RunUntil(done, seconds); }

	/// <summary>
	/// Matches here get 300 s of play instead of MatchTests' 900 s.
	/// </summary>
	static void Play(Func<bool> done) { MatchTests.Play(done, 300f); }

	/// What the multiplayer list does for an active match: its type decides the match manager.
	GameManager Enter(ParseObject match)
	{
		MatchManager.instance.currentPvPMatch = new Dictionary<string, object>();
		// Single fails unless the logged-in client listed this match.
		MatchManager.instance.parseObjectMatch = MatchManager.instance.pvpMatches.Single(m => m.ObjectId == match.ObjectId);
		// The stored matchType int is cast to the enum, so the row decides which match manager the
		// scene uses.
		MatchManager.instance.matchType = (MatchManager.MatchType)match.Get<int>("matchType");
		Application.LoadLevel(Application.loadedLevel + 1);
		RunUntil(() => Application.loadedLevel == 3 && GameManager.Instance != null);
		GameManager.Instance.movementsPerTurn = 1;
		return GameManager.Instance;
	}

	[Fact]
	public void TwoOfficialSearchesArePairedByTheMatchmakingLoopIntoAMatchBothTeamsSee()
	{
		string[] ann = NewGuest("ann"), bob = NewGuest("bob");
		foreach (string[] guest in new[] { ann, bob })
		{
			LogIn(guest);
			// Opens the search popup for an official match.
			StartPvPMatchPopUp.instance.PreparePvpMatchPopup((int)PvPMatch.GameModeWin.OFFICIAL_LINE);
			// The search takes master ids by colour plus an empty powerUps map.
			Dictionary<string, object> lineUp = LineUp(CloudFunctions.MyTeam()).ToDictionary(p => p.Key, p => (object)p.Value.Get<ParseObject>("player").ObjectId);
			lineUp["powerUps"] = new Dictionary<string, object>();
			StartPvPMatchPopUp.instance.ShowWaitingPvp(lineUp);
			// Each guest's search must reach the store before the next guest logs in.
			Engine.Run(2f);
		}
		// Two searches wait in the store for the matchmaking loop.
		Assert.Equal(2, ServerStore.All("MatchRequest").Count());

		// Adding the component on a fresh GameObject starts the matchmaking loop that pairs the
		// requests.
		new GameObject("Matchmaking").AddComponent<MatchmakingManager>();
		Engine.Run(3f);
		// Paired requests are removed, and a single match of type 2 takes their place.
		Assert.Empty(ServerStore.All("MatchRequest"));
		ParseObject match = ServerStore.All("PvP_Match").Single();
		Assert.Equal(2, match.Get<int>("matchType"));
		Assert.True(CloudFunctions.Points(match, "team1", TeamOf("ann")) && CloudFunctions.Points(match, "team2", TeamOf("bob")));
		// Every PlayerTeam row in the second side's line-up is marked inUse.
		Assert.All(match.Get<Dictionary<string, object>>("alignmentTeam2PT").Values, id => Assert.True(ServerStore.Get("PlayerTeam", id.ToString()).Get<bool>("inUse")));

		LogIn(bob);
		// Bob's client lists the new match after logging in.
		Assert.Contains(MatchManager.instance.pvpMatches, m => m.ObjectId == match.ObjectId);
		// Bob gives up the official match: the elo moves.
		CloudFunctions.LeavePvPMatch(new Dictionary<string, object> { { "matchid", match.ObjectId } });
		// After Bob leaves, the test expects ann's elo at 1025 and bob's at 980.
		Assert.Equal(1025, TeamOf("ann").Get<int>("elo"));
		Assert.Equal(980, TeamOf("bob").Get<int>("elo"));
	}

	[Fact]
	public void AFriendsProfileShowsTheStatsOfTheirFinishedMatches()
	{
		NewGuest("ann");
		string[] bob = NewGuest("bob");
		// A finished match (status 3) at turn 0, saved below with ann winning 2-1.
		ParseObject match = NewMatch(TeamOf("ann"), TeamOf("bob"), 1, 0, 3);
		match["goalsTeam1"] = 2; match["goalsTeam2"] = 1;
		ServerStore.Save(match);

		LogIn(bob);
		CustomPanel panel = MenuManager.instance.GetPanel("16. Friend Profile");
		FriendProfileScreen profile = panel.GetComponent<FriendProfileScreen>();
		profile.Init(new Friend("ann", "ann FC", 10, null, "shield_celta"));
		MenuManager.instance.MoveToPanel(panel);
		Engine.Run(5f);
		// Each label ends with its number: 2 goals, 1 win, 0 losses.
		Assert.EndsWith(" 2", profile.label_total_goals_.text);
		Assert.EndsWith(" 1", profile.label_total_wins_.text);
		Assert.EndsWith(" 0", profile.label_total_loses_.text);
		// The five players of the line-up are listed as most used.
		Assert.Equal(5, profile.gridMostUsedPlayers.transform.childCount);
	}

	[Fact]
	public void TheRankingTabsListTeamsByEloAndMarkMyRowAndTheFriendsListFollowsTheFriendships()
	{
		NewGuest("ann");
		NewGuest("cid");
		string[] bob = NewGuest("bob");
		ParseObject ann = TeamOf("ann");
		// ann is given the highest elo so she heads every list.
		ann["elo"] = 1200;
		ServerStore.Save(ann);
		ParseObject friendship = new ParseObject("Friendship");
		// The friendship runs from the current user to ann's user; the friends tab below is
		// expected to list ann and bob.
		friendship["user"] = CloudFunctions.Me(); friendship["friend"] = ann["user"];
		ServerStore.Save(friendship);

		LogIn(bob);
		foreach (string line in new[] { "call buttonCollect.UIButton.OnClick", "wait 3", "call 3. Home.HomeScreen.GoToMultiPlayer", "wait 1",
			"call 9. Multiplayer.MultiplayerGamesScreen.GoToRanking" })
			Assert.Equal("", HostProgram.Execute(line));
		MultiplayerRankingScreen screen = UnityEngine.Object.FindObjectOfType<MultiplayerRankingScreen>();
		// Each ranking slot as "name position", in the order the slots appear.
		Func<string[]> rows = () => screen.GetComponentsInChildren<RankingSlot>().Select(s => s.playerName.text + " " + s.positionLabel.text).ToArray();
		Engine.Run(3f);
		Assert.Equal(new[] { "ann 1", "cid 2", "bob 3" }, rows());
		screen.showFriendsRankingList();
		Engine.Run(3f);
		Assert.Equal(new[] { "ann 1", "bob 2" }, rows());
		screen.showMyRankingList();
		Engine.Run(3f);
		// On the user's own tab, other rows show a change or "=" next to theirs and the user's row
		// reads "TÚ".
		Assert.Equal(new[] { "ann +200", "cid =", "bob TÚ" }, rows());

		// Left while a tab loads and opened again at once: the late answer is not taken for the new visit.
		screen.showFriendsRankingList();
		MenuManager.instance.Back();
		Assert.Equal("", HostProgram.Execute("call 9. Multiplayer.MultiplayerGamesScreen.GoToRanking"));
		Engine.Run(3f);
		Assert.Empty(Engine.Errors);
		// After the reopening the global list must show with no errors logged.
		Assert.Equal(new[] { "ann 1", "cid 2", "bob 3" }, rows());

		// The friends list drops the row of a friendship that is gone.
		CustomPanel panel = MenuManager.instance.GetPanel("12. Play with Friends");
		PlayWithFriendsScreen friends = panel.GetComponent<PlayWithFriendsScreen>();
		MenuManager.instance.MoveToPanel(panel);
		Engine.Run(3f);
		Assert.Single(friends.friend_grid.GetComponentsInChildren<FriendItem>());
		ServerStore.Delete(friendship);
		// OnEnable is called directly so the list loads again after the friendship row is deleted.
		friends.OnEnable();
		Engine.Run(3f);
		Assert.Empty(friends.friend_grid.GetComponentsInChildren<FriendItem>());
	}

	[Fact]
	public void AListedMatchCountsItsTurnDownOnceAfterTheListIsShownAgain()
	{
		NewGuest("ann");
		string[] bob = NewGuest("bob");
		// Turn 2 with status 1 and a one-day turn time.
		NewMatch(TeamOf("ann"), TeamOf("bob"), 1, 2, 1);
		LogIn(bob);
		foreach (string line in new[] { "call buttonCollect.UIButton.OnClick", "wait 3", "call 3. Home.HomeScreen.GoToMultiPlayer", "wait 3" })
			Assert.Equal("", HostProgram.Execute(line));
		// Going back and opening the list again shows the match a second time.
		MenuManager.instance.Back();
		foreach (string line in new[] { "call 3. Home.HomeScreen.GoToMultiPlayer", "wait 3" })
			Assert.Equal("", HostProgram.Execute(line));
		MultiplayerActiveMatchItem card = UnityEngine.Object.FindObjectOfType<MultiplayerActiveMatchItem>();
		int expired = 0;
		card.OnTimeExpired += () => expired++;
		// The rival's turn time runs out.
		card.lastTurnDate = DateTime.UtcNow.AddDays(-2);
		Engine.Run(1f);
		// The event fires once even though the list was shown twice.
		Assert.Equal(1, expired);
	}

	[Fact]
	public void AChallengeAcceptedAfterASecondTapOnSelectPlayersIsAnsweredOnce()
	{
		NewGuest("bob");
		string[] ann = NewGuest("ann");
		Dictionary<string, ParseObject> bobs = LineUp(TeamOf("bob"));
		ParseObject request = new ParseObject("FriendMatchRequest");
		// A challenge from bob's team to ann's, with bob's line-up by colour in master ids and
		// PlayerTeam ids.
		request["requesterTeam"] = TeamOf("bob"); request["invitedTeam"] = TeamOf("ann"); request["matchTurnSecondsDuration"] = 86400;
		request["requesterAlignment"] = bobs.ToDictionary(p => p.Key, p => (object)p.Value.Get<ParseObject>("player").ObjectId);
		request["requesterAlignmentPT"] = bobs.ToDictionary(p => p.Key, p => (object)p.Value.ObjectId);
		request["powerUps"] = new Dictionary<string, object>();
		ServerStore.Save(request);
		// Keys such as "alignmentGreen" (first letter of the colour upper-cased) hold ann's
		// PlayerTeam ids, so her line-up is ready when she accepts.
		foreach (KeyValuePair<string, ParseObject> p in LineUp(TeamOf("ann"))) PlayerPrefs.SetString("alignment" + char.ToUpper(p.Key[0]) + p.Key.Substring(1), p.Value.ObjectId);

		LogIn(ann);
		foreach (string line in new[] { "call buttonCollect.UIButton.OnClick", "wait 3", "call 3. Home.HomeScreen.GoToMultiPlayer", "wait 3",
			"call Multiplayer Match Item.UIButton.OnClick", "wait 3", "call 14. PreMatch Multiplayer.PreMatchMultiplayerScreen.SelectPlayers", "wait 5" })
			Assert.Equal("", HostProgram.Execute(line));
		// Back after the first SelectPlayers, so the second tap below opens it again before the
		// start.
		MenuManager.instance.Back();
		foreach (string line in new[] { "call 14. PreMatch Multiplayer.PreMatchMultiplayerScreen.SelectPlayers", "wait 5", "call buttonStart.UIButton.OnClick", "wait 6" })
			Assert.Equal("", HostProgram.Execute(line));
		Assert.Empty(Engine.Errors);
		// The request is used up, and a single match has bob's team as team1.
		Assert.Empty(ServerStore.All("FriendMatchRequest"));
		Assert.True(CloudFunctions.Points(ServerStore.All("PvP_Match").Single(), "team1", TeamOf("bob")));
	}

	[Fact]
	public void FacebookGiftsAreAllowedAgainOnTheFirstLogInOfADay()
	{
		string[] ann = NewGuest("ann");
		// A new team starts with 5 Facebook replies for the day.
		Assert.Equal(5, TeamOf("ann").Get<int>("todayRemainingFBReplies"));
		CloudFunctions.RedeemFacebookReply(new Dictionary<string, object> { { "itemId", "silver_isotonic" }, { "amount", 1 } });
		Assert.Equal(1, Convert.ToInt32(TeamOf("ann").Get<Dictionary<string, object>>("inventory")["silver_isotonic"]));

		LogIn(ann);
		// The redeem used one, so the next log-in shows 4.
		Assert.Equal(4, PlayerManager.instance.userTeam.todayRemainingFBReplies);
		ParseUser user = CloudFunctions.Me();
		// The last log-in is set a day back so the next log-in counts as the first of a new day.
		user["lastLoginDate"] = DateTime.UtcNow.AddDays(-1);
		ServerStore.Save(user);
		ParseObject team = TeamOf("ann");
		// The team's CreatedAt is also moved a day back, set through reflection.
		typeof(ParseObject).GetProperty("CreatedAt").SetValue(team, DateTime.UtcNow.AddDays(-1));
		ServerStore.Save(team);
		LogIn(ann);
		// The first log-in of the day brings the count back to 5.
		Assert.Equal(5, PlayerManager.instance.userTeam.todayRemainingFBReplies);
	}

	[Fact]
	public void TheSideReadingTheLastTurnSeesTheFinalScoreAndTheMatchLeavesItsList()
	{
		string[] ann = NewGuest("ann"), bob = NewGuest("bob");
		// Turn 1 and status 2 leave side 1 one turn and side 2 none.
		ParseObject match = NewMatch(TeamOf("ann"), TeamOf("bob"), 1, 1, 2);

		// Bob plays the last turn; his side ends the match.
		LogIn(bob);
		Enter(match);
		Play(() => EndMatchPopup.instance != null && EndMatchPopup.instance.gameObject.activeSelf);
		// After Bob's turn the match is finished and ann's team must read it.
		Assert.Equal(3, Row(match).Get<int>("status"));
		Assert.Equal(TeamOf("ann").ObjectId, Row(match).Get<string>("teamToRead"));

		// Ann replays it and sees the server's final score; the read is saved.
		LogIn(ann);
		GameManager game = Enter(match);
		RunUntil(() => EndMatchPopup.instance != null && EndMatchPopup.instance.gameObject.activeSelf, 120f);
		// Ann's opponent totals come from the stored team2 values.
		Assert.Equal(Row(match).Get<int>("pointsTeam2"), game.currentMatch.opponentTeamPoints);
		Assert.Equal(Row(match).Get<int>("goalsTeam2"), game.currentMatch.opponentTeamGoals);
		// lastInfoReady is false once the read is saved.
		Assert.False(Row(match).Get<bool>("lastInfoReady"));
		LogIn(ann);
		// Another log-in no longer lists the finished match.
		Assert.DoesNotContain(MatchManager.instance.pvpMatches, m => m.ObjectId == match.ObjectId);
	}

	[Fact]
	public void AWaitingSidePlaysOnWhenTheRivalsTurnArrives()
	{
		NewGuest("ann");
		string[] bob = NewGuest("bob");
		ParseObject match = NewMatch(TeamOf("ann"), TeamOf("bob"), 1, 4, 2);
		LogIn(bob);
		// Asks for bob's matches through the host, so the match is in pvpMatches before Enter
		// looks it up.
		Assert.Equal("", HostProgram.Execute("call MatchManager.MatchManager.GetPvPMatches " + TeamOf("bob").ObjectId));
		Engine.Run(1f);
		GameManager game = Enter(match);
		// Plays until his turn is saved and the stored status is 1.
		Play(() => Row(match).Get<int>("status") == 1);
		ParseObject row = Row(match);
		// Status 2 at turn 2 gives bob's side the turn, and the open match is expected to notice
		// it without a restart.
		row["turn"] = 2; row["status"] = 2;
		ServerStore.Save(row);
		RunUntil(() => game.IsMyTurn());
	}

	[Fact]
	public void AGiveUpDuringTheRivalsReplayLeavesTheWinnerTheEndWithoutReplayingItsOwnTurn()
	{
		string[] ann = NewGuest("ann"), bob = NewGuest("bob");
		// The same flow for match types 1 and 4.
		foreach (int matchType in new[] { 1, 4 })
		{
			ParseObject match = NewMatch(TeamOf("ann"), TeamOf("bob"), matchType, 4, 2);
			LogIn(bob);
			Enter(match);
			Play(() => Row(match).Get<int>("status") == 1);

			// Ann gives up while Bob's turn is replayed.
			LogIn(ann);
			Enter(match);
			// Only type 1 asks for a confirmation; the empty line for type 4 must also answer with
			// an empty string.
			foreach (string line in new[] { "call Button Exit.UIButton.OnClick", "call ExitMatchPopup.ExitMatchPopup.OnGiveUp", matchType == 1 ? "call ExitMatchPopup.ExitMatchPopup.OnPvPGiveUpConfirmation" : "" })
				Assert.Equal("", HostProgram.Execute(line));
			// After giving up, ann is back on scene 1.
			RunUntil(() => Application.loadedLevel == 1);

			LogIn(bob);
			GameManager game = Enter(match);
			// The winner has nothing to replay, not even his own saved turn.
			Assert.False(game.HaveInfoToRead());
			RunUntil(() => EndMatchPopup.instance != null && EndMatchPopup.instance.gameObject.activeSelf, 120f);
			Assert.Equal(Row(match).Get<int>("pointsTeam2"), game.currentMatch.myTeamPoints);
			Assert.Equal(0, game.currentMatch.opponentTeamPoints);
			// The winner ends with his own stored points, 0 for the loser and 3 goals.
			Assert.Equal(3, game.currentMatch.myTeamGoals);
		}
	}

	[Fact]
	public void AFastMatchFromTheDataPlaysToItsEndOrIsLeft()
	{
		string[] ann = NewGuest("ann"), bob = NewGuest("bob");
		// A fast match (type 4) to play out, and a type-5 match to leave.
		ParseObject match = NewMatch(TeamOf("ann"), TeamOf("bob"), 4, 2, 1), left = NewMatch(TeamOf("ann"), TeamOf("bob"), 5, 2, 1);

		LogIn(ann);
		Enter(match);
		Play(() => Row(match).Get<int>("status") == 2);
		LogIn(bob);
		GameManager game = Enter(match);
		// The fast match type gets a PvPFastMatchManager.
		Assert.IsType<PvPFastMatchManager>(game.GetComponent<PvPMatchManager>());
		Play(() => EndMatchPopup.instance != null && EndMatchPopup.instance.gameObject.activeSelf);
		Assert.Equal(3, Row(match).Get<int>("status"));
		// endingType 0 for a match played to its end.
		Assert.Equal(0, Row(match).Get<int>("endingType"));

		LogIn(ann);
		Enter(left);
		RunUntil(() => GameManager.Instance.IsMyTurn());
		HostProgram.Execute("call Button Exit.UIButton.OnClick");
		HostProgram.Execute("call ExitMatchPopup.ExitMatchPopup.OnGiveUp");
		RunUntil(() => Application.loadedLevel == 1);
		Assert.Equal(3, Row(left).Get<int>("status"));
		// Giving up ends the match with status 3 and endingType 1.
		Assert.Equal(1, Row(left).Get<int>("endingType"));
	}
}
