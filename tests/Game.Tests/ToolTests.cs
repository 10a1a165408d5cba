/*
 * Boots each developer tool scene through HostProgram.Boot on a fresh or reused data directory and
 * seeds rows straight into ServerStore with Row and Team. Tools are driven by host commands: call
 * for handlers, type and press for fields and immediate-mode buttons, set for fields. Engine.Log
 * feeds log for the life of each test instance, so assertions can read what the tools print, and
 * Dispose points it back at the console. Some tests edit the stored parse.json between two boots
 * on one directory to reach rows past the first thousand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Parse;
using Parse.Server;
using UnityEngine;

/// The developer tools, each started in its own scene as the host starts it (--scene) and driven by the host's commands.
public class ToolTests : IDisposable
{
	/// <summary>
	/// Every line the engine logs during this test.
	/// </summary>
	List<string> log = new List<string>();

	public ToolTests() { Engine.Log = log.Add; }

	public void Dispose() { Engine.Log = Console.WriteLine; }

	static string Start(string scene, string data = null)
	{
		// With no directory a new temporary one is made. Passing the returned one back boots on
		// the same stored data.
		data = data ?? Directory.CreateTempSubdirectory("tool").FullName;
		HostProgram.Boot(data, -1, scene);
		return data;
	}

	static void Run(params string[] lines)
	{
		foreach (string line in lines) Assert.Equal("", HostProgram.Execute(line));
	}

	static ParseObject Row(string className, params object[] keyValues)
	{
		ParseObject o = ParseObject.Create(className);
		// keyValues alternates a key and its value.
		for (int i = 0; i < keyValues.Length; i += 2) o[(string)keyValues[i]] = keyValues[i + 1];
		ServerStore.Save(o);
		return o;
	}

	/// <summary>
	/// Each team gets its own user whose nickname is the team name in lower case. The tools find
	/// users by that nickname.
	/// </summary>
	static ParseObject Team(string name) { return Row("Team", "name", name, "user", Row("_User", "nickname", name.ToLower())); }

	[Fact]
	public void TheFriendsOfTheUserIdSentAreAddedListedAndRemoved()
	{
		Start("TestAddFriends");
		ParseObject ana = Team("Ana").Get<ParseObject>("user"), bob = Team("Bob").Get<ParseObject>("user");
		// The friend is added by nickname to the user whose id is typed.
		Run("type UserId " + ana.ObjectId, "type FriendName bob", "call Button - AddFriendButton.UIButton.OnClick", "wait 0.2",
			"call Button - GetFriends.UIButton.OnClick", "wait 0.2");
		// The friends list holds that one user and nothing else.
		Assert.Single(CloudFunctions.FriendsOf(ana), bob);
		Assert.Contains("Completed: true | Task: Amigo añadido", log);

		// After the deletion, adding for an unknown user id logs Completed: false.
		Run("call Button - DeleteFriend.UIButton.OnClick", "wait 0.2", "type UserId nobody", "call Button - AddFriendButton.UIButton.OnClick", "wait 0.5");
		Assert.Empty(CloudFunctions.FriendsOf(ana));
		Assert.Equal(new[] { "Completed: true | Task: Amigo eliminado", "Completed: false" }, log.Where(l => l.StartsWith("Completed")).TakeLast(2));
	}

	[Fact]
	public void RewardCodesOfAUserByNicknameAreListed()
	{
		Start("TestRewardCodes");
		ParseObject ana = Team("Ana").Get<ParseObject>("user");
		ParseObject code = ServerStore.All("RewardCodes").First();
		code["user"] = ana;
		ServerStore.Save(code);
		Run("call TestRewardCodes.TestRewardCodes.GetCodesForUser ana", "wait 0.2");
		// The printed line carries the code's id, text and redeemed flag.
		Assert.Equal("ObjectId: " + code.ObjectId + ", code: " + code["code"] + ", redeemed: False", log.Single(l => l.StartsWith("ObjectId")));
	}

	[Fact]
	public void TheUserBecomesAnEmailOrFacebookAccountThroughTheImguiFieldAndButtons()
	{
		Start("TestUpgradeAccount");
		// With no user, the Facebook button logs faulted and no user row is made.
		Run("press TestFacebook", "wait 0.5");
		Assert.Equal("faulted", log.Last());
		Assert.Empty(ServerStore.All("_User"));

		ParseManager.instance.ParseSignUp("guest1", "pw", null);
		Run("wait 0.2", "type test@test.com me@example.com", "press TestEmail", "wait 0.2");
		ParseObject user = ServerStore.Get("_User", ParseUser.CurrentUser.ObjectId);
		// The typed address replaces the username, and loginType becomes Email.
		Assert.Equal("me@example.com", user["username"]);
		Assert.Equal("Email", user["loginType"]);
		Assert.Contains("UserSaved", log);
		Run("press TestFacebook", "wait 0.5");
		// Linking adds a facebook entry to the same user's authData.
		Assert.Equal("linked", log.Last());
		Assert.True(user.Get<Dictionary<string, object>>("authData").ContainsKey("facebook"));
		// Pressing a button that is not drawn makes Execute return an error text.
		Assert.StartsWith("error: no enabled button", HostProgram.Execute("press Nothing"));
	}

	[Fact]
	public void ATeamsPendingMatchesAreListedAndAnswered()
	{
		Start("PendingMatchTestManager");
		ParseObject ana = Team("Ana"), bob = Team("Bob");
		// Two status-0 matches with the first team as team1 and the second as team2. The reversed
		// match and the one with status 1 must not be counted.
		ParseObject[] pending = { Row("PvP_Match", "team1", ana, "team2", bob, "status", 0), Row("PvP_Match", "team1", ana, "team2", bob, "status", 0) };
		Row("PvP_Match", "team1", bob, "team2", ana, "status", 0);
		Row("PvP_Match", "team1", ana, "team2", bob, "status", 1);
		// Selecting the second team lists 2, so only its status-0 matches as team2 count.
		Run("type TeamId " + bob.ObjectId, "call Button - SelectButton.UIButton.OnClick", "call Button - SearchButton.UIButton.OnClick", "wait 0.2");
		Assert.Equal("Bob", GameObject.Find("LoggedAs").GetComponent<UILabel>().text);
		Assert.Equal("There are 2 PendingMatches", GameObject.Find("PendingMatches").GetComponent<UILabel>().text);

		// Accept sets status 1 on the first. Reject on index 0 then reaches the second, which gets
		// status 3, since the accepted match has left the list.
		Run("type PetitionNumber 0", "call Button - AcceptButton.UIButton.OnClick", "wait 0.2", "call Button - RejectButton.UIButton.OnClick", "wait 0.2");
		Assert.Equal(1, pending[0].Get<int>("status"));
		Assert.Equal(3, pending[1].Get<int>("status"));
		Assert.Equal("There are 0 PendingMatches", GameObject.Find("PendingMatches").GetComponent<UILabel>().text);
	}

	[Fact]
	public void MatchRequestsAreMadeInALoopUntilStopped()
	{
		// The teams are saved after this boot, so the button below finds none and warns. The next
		// boot on the same data loads them.
		string data = Start("AutomaticMatchRequests");
		Team("Ana");
		Team("Bob");
		Run("call Button - Create10MatchRequestsButton.UIButton.OnClick", "wait 0.1");
		Assert.Contains("WARNING: There are not teams", log);

		Start("AutomaticMatchRequests", data);
		Run("wait 0.1", "call Button - Create10MatchRequestsButton.UIButton.OnClick", "call Button - IncreaseLoopFreq.UIButton.OnClick",
			"call Button - CreateMatchRequestsLoopButton.UIButton.OnClick", "wait 1", "call Button - StopCreatingMatchRequestsButton.UIButton.OnClick");
		int made = ServerStore.All("MatchRequest").Count();
		Run("wait 1");
		// No request is added in the second after Stop.
		Assert.Equal(made, ServerStore.All("MatchRequest").Count());
		Assert.InRange(made, 13, 14);
		Assert.Equal("State: Stopped", GameObject.Find("LoopState").GetComponent<UILabel>().text);
	}

	[Fact]
	public void ATeamIsUploadedFromTheXmlFileAndTheComputersTeamShown()
	{
		string data = Start("PlayerMasterDataManager"), root = Resources.Root, xml = Path.Combine(data, "players.xml");
		// Only the first row has a picture file, and the second row is not uploaded. id_posicion 4
		// is stored as position 3.
		File.WriteAllText(xml, "<DATA><ROW><id>x101</id><id_equipo>1</id_equipo><nombre>Íker Núñez</nombre><nickname>Iker</nickname>"
			+ "<altura>1,85 m</altura><peso>78 kg</peso><dorsal>9</dorsal><id_posicion>4</id_posicion><slug_posicion>delantero</slug_posicion></ROW>"
			+ "<ROW><id>x102</id><id_equipo>1</id_equipo><nombre>Sin Foto</nombre><id_posicion>1</id_posicion></ROW></DATA>");
		// Resources.Root points at a temporary folder holding the picture under Cromos/1. Both it
		// and the culture are restored in finally.
		string pictures = Resources.Root = Directory.CreateTempSubdirectory("res").FullName;
		Directory.CreateDirectory(Path.Combine(Resources.Root, "Cromos", "1"));
		File.WriteAllBytes(Path.Combine(Resources.Root, "Cromos", "1", "x101_iker.png"), new Texture2D(2, 2).EncodeToPNG());
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The Spanish culture makes the comma in "1,85 m" a decimal separator, so altura reads as
		// 1.85.
		CultureInfo.CurrentCulture = new CultureInfo("es-ES");
		try { Run("wait 0.2", "set PlayerMasterDataManager.PlayerMasterDataManager.file_path " + xml, "type Team id 1", "press Save team", "wait 0.5"); }
		finally { Resources.Root = root; CultureInfo.CurrentCulture = culture; }

		ParseObject player = ServerStore.All("PlayerMaster").Single(p => p["playerID"] as string == "x101");
		Assert.Equal("Iker", player["nickname"]);
		Assert.Equal(3, player["position"]);
		Assert.Equal(1.85, player.Get<double>("altura"), 3);
		Assert.Equal("x101_iker.png", ((ParseFile)player["picture"]).Name);
		Assert.DoesNotContain(ServerStore.All("PlayerMaster"), p => p["playerID"] as string == "x102");

		Run("type IA team division 2", "press Get IA Team", "wait 0.2");
		// GUI.Drawn records each immediate-mode draw as text. The computer's team appears as a red
		// label with its value.
		Assert.Contains(GUI.Drawn, d => d.Value.StartsWith("label \"red ") && d.Value.Contains("Team value: "));

		// The file is rewritten with a new nickname. With force_update set, the existing row is
		// updated in place, as the same player object shows.
		File.WriteAllText(xml, "<DATA><ROW><id>x101</id><id_equipo>1</id_equipo><nombre>Íker Núñez</nombre><nickname>Iker N</nickname><id_posicion>4</id_posicion></ROW></DATA>");
		Resources.Root = pictures;
		try { Run("set PlayerMasterDataManager.PlayerMasterDataManager.force_update true", "press Save team", "wait 0.5"); }
		finally { Resources.Root = root; }
		Assert.Equal("Iker N", player["nickname"]);
	}

	[Fact]
	public void TheTestPlayerPastTheFirstThousandMastersIsSavedWithItsAffinity()
	{
		string data = Start("PlayerMasterDataManager"), file = Path.Combine(data, "parse.json");
		JObject store = JObject.Parse(File.ReadAllText(file));
		JArray masters = (JArray)store["PlayerMaster"];
		// The masters are padded to 1000 rows, so the sample player is row 1001.
		for (int i = masters.Count; i < 1000; i++) masters.Add(new JObject { { "playerID", "filler" + i } });
		masters.Add(new JObject { { "playerID", "sample-player" }, { "idequipo", 1 } });
		File.WriteAllText(file, store.ToString());
		Start("PlayerMasterDataManager", data);
		Run("wait 0.5");
		Assert.Contains(PlayerMasterDataManager.instance.playerMasters, p => p.id == "sample-player");
		// Its affinity list has exactly one entry.
		Assert.Single(ServerStore.All("PlayerMaster").Single(p => p["playerID"] as string == "sample-player").Get<List<ParseObject>>("affinity"));
	}

	[Fact]
	public void ASeasonChangeIsMergedWithItsCompensation()
	{
		Start("MergePlayerMasterTempIntoPlayerMaster");
		ParseObject ana = Team("Ana");
		List<ParseObject> masters = ServerStore.All("PlayerMaster").ToList();
		ParseObject gone = masters[0];
		Row("PlayerTeam", "team", ana, "player", gone, "units", 2);
		// Every master but the first is copied into the temp table, so the merge treats the first
		// as discharged.
		foreach (ParseObject m in masters.Skip(1)) Row("PlayerMasterTemp", "playerID", m["playerID"], "playerName", m["playerName"], "marketValue", m["marketValue"], "type", m["type"]);
		// One league's reward names the discharged master; the other has processed 0.
		ParseObject league = Row("PvE_League", "completed", false, "reward", new Dictionary<string, object> { { "data", new List<object> { gone.ObjectId } } });
		ParseObject unrewarded = Row("PvE_League", "completed", false, "processed", 0);
		// The buttons are pressed in the tool's order with a second each, since each step works on
		// what the previous ones loaded.
		foreach (string button in new[] { "GetPlayerMasters", "GetPlayerMasterTemp", "CheckDifferences", "Merge", "CheckPvELeagues", "RemovePlayerTeams", "SaveSeasonCompensations" })
			Run("press " + button, "wait 1");

		Assert.True(gone.Get<bool>("discharged"));
		// The reward now names the active master whose market value is closest to the discharged
		// one's.
		ParseObject replacement = ServerStore.Get("PlayerMaster", (string)((List<object>)league.Get<Dictionary<string, object>>("reward")["data"])[0]);
		Func<ParseObject, double> gap = m => Math.Abs(m.Get<double>("marketValue") - gone.Get<double>("marketValue"));
		Assert.Equal(ServerStore.All("PlayerMaster").Where(m => !m.Get<bool>("discharged")).Min(gap), gap(replacement));
		Assert.Equal(2, league["processed"]);
		Assert.Equal(2, unrewarded["processed"]);
		ParseObject compensation = ServerStore.All("SeasonCompensation").Single();
		// The team held 2 units of the discharged master, and its compensation carries 500000
		// money.
		Assert.Equal(500000.0, compensation.Get<double>("money"));
		Assert.Equal(compensation.ObjectId, ana.Get<ParseObject>("pendingSeasonCompensation").ObjectId);
		Assert.Contains("Checking Player Teams for master " + gone["nickname"], log);
	}

	[Fact]
	public void TempRowsPastTheFirstThousandAreReadBeforeTheDifferences()
	{
		string data = Start("MergePlayerMasterTempIntoPlayerMaster"), file = Path.Combine(data, "parse.json");
		JObject store = JObject.Parse(File.ReadAllText(file));
		// 1000 new ids come before every existing master id, so the existing ones lie past the
		// first thousand. A count of 0 discharged shows that all of them were read.
		store["PlayerMasterTemp"] = new JArray(Enumerable.Range(0, 1000).Select(i => "new" + i).Concat(ServerStore.All("PlayerMaster").Select(m => m["playerID"] as string))
			.Select(id => new JObject { { "playerID", id } }));
		File.WriteAllText(file, store.ToString());
		Start("MergePlayerMasterTempIntoPlayerMaster", data);
		Run("press GetPlayerMasters", "wait 1", "press GetPlayerMasterTemp", "wait 1", "press CheckDifferences", "wait 1");
		Assert.Contains(GUI.Drawn, d => d.Value == "label \"DischargedPlayers count  : 0\"");
	}

	[Fact]
	public void ATestMatchIsPlayedToItsEndAndReturnStartsItAgain()
	{
		Start("TestMatch");
		Run("wait 5");
		GameManager game = GameManager.Instance;
		Assert.True(game.isTesting);
		// One movement per turn lets turns pass quickly.
		game.movementsPerTurn = 1;
		// At most 400 rounds of half a second. Each round swaps while it is the user's turn and
		// the board is idle, and shoots when the user is shooting.
		for (int i = 0; i < 400 && !EndMatchPopup.instance.gameObject.activeSelf; i++)
		{
			LevelManager board = LevelManager.Instance;
			for (int j = 0; j < 60 && game.IsMyTurn() && board.state == LevelManager.BoardState.Idle; j++)
				board.Swap(j % 6, j / 6 % 5, j % 6 + (j < 30 ? 1 : 0), j / 6 % 5 + (j < 30 ? 0 : 1));
			if (game.isUserShooting) game.GetComponent<PvEMatchManager>().Shoot();
			Engine.Run(0.5f);
		}
		Assert.True(EndMatchPopup.instance.gameObject.activeSelf);
		Assert.True(game.currentMatch.myTeamPoints > 0);

		// Return loads the scene again, making a new GameManager on the same level index.
		Run("call Button Return.UIButton.OnClick", "wait 1");
		Assert.NotSame(game, GameManager.Instance);
		Assert.Equal(ToolScenes.Index("TestMatch"), Application.loadedLevel);
	}
}
