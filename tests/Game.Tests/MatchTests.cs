/*
 * Tests that start each kind of match the way the menu does, then play it through Engine until it
 * ends or saves a turn. StartMatch sets MatchManager.matchType, loads the next scene and waits for
 * GameManager. RunUntil and Play step the engine half a second at a time. Play also makes the
 * user's moves and shots, and MultiplayerTests uses these helpers too. Each test then checks the
 * Match or PvP_Match row in ServerStore against the GameManager's current match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using Parse.Server;
using UnityEngine;

/// Each kind of match started as the game starts it: the menu's MatchManager.matchType, then the
/// scene after it (UnloadAssets, then the match), played to its end or its saved turn.
public class MatchTests
{
	/// <summary>
	/// Data folder shared by every guest NewGuest makes here; TestHost.NewGuest updates it through
	/// ref.
	/// </summary>
	string data;

	string[] NewGuest(string nickname, bool tutorialMade) { return TestHost.NewGuest(ref data, nickname, tutorialMade); }

	void LogIn(string[] guest) { TestHost.LogIn(data, guest); }

	/// The menu starts the match of that type; one move a turn keeps it short.
	GameManager StartMatch(MatchManager.MatchType type)
	{
		MatchManager.instance.matchType = type;
		Application.LoadLevel(Application.loadedLevel + 1);
		// Waits until scene 3 is loaded and a GameManager exists; a scene in between is loaded
		// first.
		RunUntil(() => Application.loadedLevel == 3 && GameManager.Instance != null);
		// Set after the scene is up, so each turn lasts one move and matches stay short.
		GameManager.Instance.movementsPerTurn = 1;
		return GameManager.Instance;
	}

	internal static void RunUntil(Func<bool> done, float seconds = 60f)
	{
		// Steps the engine 0.5 s at a time, up to 120 steps for the default 60 s.
		for (float t = 0; t < seconds && !done(); t += 0.5f) Engine.Run(0.5f);
		// Checked once more after the loop, so running out of time fails the test.
		Assert.True(done());
	}

	/// The user's moves (the first one that lines up tiles) and shots until done.
	internal static void Play(Func<bool> done, float seconds = 900f)
	{
		for (float t = 0; t < seconds && !done(); t += 0.5f)
		{
			LevelManager board = LevelManager.Instance;
			// While the board is Idle on the user's turn, tries up to 60 swaps; the loop stops as
			// soon as one starts a move and the board leaves Idle.
			for (int i = 0; board != null && i < 60 && GameManager.Instance.IsMyTurn() && board.state == LevelManager.BoardState.Idle; i++)
				board.Swap(i % 6, i / 6 % 5, i % 6 + (i < 30 ? 1 : 0), i / 6 % 5 + (i < 30 ? 0 : 1));
			// When the user is shooting, the shot goes through the PvEMatchManager on the
			// GameManager.
			if (GameManager.Instance != null && GameManager.Instance.isUserShooting) GameManager.Instance.GetComponent<PvEMatchManager>().Shoot();
			Engine.Run(0.5f);
		}
		Assert.True(done());
	}

	[Fact]
	public void ASinglePlayerMatchEndsWithItsResultOnTheServer()
	{
		LogIn(NewGuest("ana", true));
		GameManager game = StartMatch(MatchManager.MatchType.singleplayer);
		Play(() => EndMatchPopup.instance.gameObject.activeSelf);

		ParseObject match = ServerStore.All("Match").Single();
		Assert.Equal(3, match.Get<int>("status"));
		Assert.True(match.ContainsKey("endDate"));
		Assert.Equal(game.currentMatch.myTeamGoals, match.Get<int>("goalsTeam1"));
		Assert.Equal(game.currentMatch.opponentTeamGoals, match.Get<int>("goalsTeam2"));
		Assert.Equal(game.currentMatch.myTeamPoints, match.Get<int>("pointsTeam1"));
		Assert.True(match.Get<int>("reward") > 0);
		// A new team starts with 500000 money, so its money now is that plus the match reward.
		Assert.Equal(500000 + match.Get<int>("reward"), CloudFunctions.FindMyTeam().Get<int>("money"));
		Dictionary<string, object> balance = match.Get<Dictionary<string, object>>("balanceValues");
		// The balance values saved with the match must match the AI's weight for a combo of size
		// 6.
		Assert.Equal(Convert.ToSingle(balance["probComboSize_x6"]), game.AIComboSizeProbabilities.weightedList.Single(e => e.value == 6).weight);

		// Level on goals and points, the popup shows a draw and shares one.
		game.currentMatch.opponentTeamGoals = game.currentMatch.myTeamGoals;
		game.currentMatch.opponentTeamPoints = game.currentMatch.myTeamPoints;
		// Redraws the popup from the changed goals and points before the share tap.
		EndMatchPopup.instance.SetValues();
		Assert.Equal("", HostProgram.Execute("call EndMatchPopup.EndMatchPopup.OnShareResultInFacebookClicked"));
		Engine.Run(1f);
		Assert.Equal("¡HAS EMPATADO!", EndMatchPopup.instance.matchResultMessage.text);
		Assert.Equal("He empatado un partido en AlleRo Puzzle", (string)FB.Posts.Single()["name"]);
	}

	[Fact]
	public void TheTutorialRunsOnceAndIsRecordedOnTheUser()
	{
		string[] guest = NewGuest("teo", false);
		LogIn(guest);
		// A guest whose tutorial is not made logs in straight into the match scene.
		Assert.Equal(3, Application.loadedLevel);
		GameManager game = GameManager.Instance;
		game.movementsPerTurn = 1;
		RunUntil(() => game.IsMyTurn());
		// The guided moves on the fixed board: only their cells can be dragged.
		foreach (string move in new[] { "3,3;3,2;3,1", "1,4;1,3;1,2", "1,0;2,0" })
		{
			// Each move is a list of "x,y" cells separated by semicolons, dragged in order.
			LevelManager.Instance.Drag(move);
			// Waits for the move to combine and the board to settle; the list is cleared so the
			// next wait needs a new combine.
			RunUntil(() => LevelManager.Instance.lastMoveCombines.Count > 0 && LevelManager.Instance.state == LevelManager.BoardState.Idle);
			LevelManager.Instance.lastMoveCombines.Clear();
		}
		Play(() => EndMatchPopup.instance.gameObject.activeSelf);

		Assert.True(CloudFunctions.Me().Get<Dictionary<string, object>>("tutorialFlags")["matchTutorialMade"] is true);
		Assert.True(GlobalManager.instance.isPlayingTutorial);

		LogIn(guest);
		// The second log-in lands on scene 1 instead of the match.
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void APvPTurnIsSavedAndReplayedToTheOpponent()
	{
		string[] ann = NewGuest("ann", true), bob = NewGuest("bob", true);
		ParseObject teamA = ServerStore.All("Team").First(t => t["name"] as string == "ann FC"), teamB = ServerStore.All("Team").First(t => t["name"] as string == "bob FC");
		ParseObject match = new ParseObject("PvP_Match");
		foreach (ParseObject team in new[] { teamA, teamB })
		{
			string side = team == teamA ? "1" : "2";
			// Goalkeepers sort first and OrderBy keeps the rest in order, so green gets a
			// goalkeeper when the team has one.
			List<ParseObject> players = CloudFunctions.PlayersOf(team).OrderBy(p => p.Get<ParseObject>("player").Get<int>("position") == 0 ? 0 : 1).Take(5).ToList();
			string[] colors = { "green", "red", "blue", "yellow", "purple" };
			match["team" + side] = team;
			// One map per side with master ids by colour, and a second (the PT key) with
			// PlayerTeam ids.
			match["alignmentTeam" + side] = Enumerable.Range(0, 5).ToDictionary(i => colors[i], i => (object)players[i].Get<ParseObject>("player").ObjectId);
			match["alignmentTeam" + side + "PT"] = Enumerable.Range(0, 5).ToDictionary(i => colors[i], i => (object)players[i].ObjectId);
			match["team" + side + "TurnsLeft"] = 5;
			foreach (string k in new[] { "points", "goals", "goalkeeperShield", "elapsedTime" }) match[k + "Team" + side] = 0;
			match["puzzleTeam" + side] = new List<object>();
			match["combinesTeam" + side] = new List<object>();
		}
		// The match starts at turn 10 with status 1, one move left, and the ball in the middle of
		// a 2000-long field.
		foreach (KeyValuePair<string, object> f in new Dictionary<string, object> { { "status", 1 }, { "turn", 10 }, { "movementsLeft", 1 }, { "fieldLength", 2000 },
			{ "ballPosition", 1000 }, { "matchType", 1 }, { "endingType", 0 }, { "pvpReward", 1000 }, { "matchTurnSecondsDuration", 86400 }, { "startDate", DateTime.UtcNow },
			{ "lastTurnDate", DateTime.UtcNow }, { "lastInfoReady", false }, { "teamToRead", "" },
			{ "lastTurnInfo", new Dictionary<string, object> { { "lastMovements", new List<object>() }, { "lastState", new Dictionary<string, object>() } } } })
			match[f.Key] = f.Value;
		ServerStore.Save(match);

		// Ann plays her turn of one move: it is saved for Bob to read.
		LogIn(ann);
		EnterPvP(match);
		// Plays until it is the opponent's turn and the stored status is 2.
		Play(() => GameManager.Instance.IsOpponentTurn() && ServerStore.Get("PvP_Match", match.ObjectId).Get<int>("status") == 2);
		ParseObject saved = ServerStore.Get("PvP_Match", match.ObjectId);
		List<object> moves = saved.Get<Dictionary<string, object>>("lastTurnInfo")["lastMovements"] as List<object>;
		Assert.NotEmpty(moves);
		// Bob's team is the side asked to read the saved turn.
		Assert.Equal(teamB.ObjectId, saved.Get<string>("teamToRead"));
		Assert.True(saved.Get<int>("pointsTeam1") > 0);

		// Bob sees Ann's turn replayed from its combines, then plays his.
		LogIn(bob);
		GameManager game = EnterPvP(match);
		RunUntil(() => game.IsMyTurn(), 120f);
		Assert.Equal(saved.Get<int>("pointsTeam1"), game.currentMatch.opponentTeamPoints);
		Assert.Equal(saved.Get<int>("goalkeeperShieldTeam1"), game.currentMatch.opponentTeamGoalkeeperShield);
		// Bob sees the field from his side, so the ball position is mirrored: 1200 stored is 800
		// for him.
		Assert.Equal(2000 - saved.Get<int>("ballPosition"), game.currentMatch.ballPosition);
		// Once replayed, nothing is left to read.
		Assert.False(game.HaveInfoToRead());
	}

	/// What the multiplayer list does for an active match.
	GameManager EnterPvP(ParseObject match)
	{
		MatchManager.instance.currentPvPMatch = new Dictionary<string, object>();
		// Single fails unless the logged-in client listed this match in pvpMatches.
		MatchManager.instance.parseObjectMatch = MatchManager.instance.pvpMatches.Single(m => m.ObjectId == match.ObjectId);
		// Always enters as a friendly multiplayer match, whatever the row's matchType says.
		return StartMatch(MatchManager.MatchType.multiplayer_friendly);
	}
}
