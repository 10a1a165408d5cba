/*
 * Drives the home screen as a returning guest. NewGuest creates the account through the
 * first-start flow; each test then writes server rows directly with ServerStore and calls Restart
 * to boot the host on the same data. Restart waits until home is shown, after which UI actions are
 * played through host commands. Assertions read both the server rows and the in-game managers, and
 * a second Restart checks that a deletion, payment or promotion does not come back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using Parse.Server;
using UnityEngine;

// News deleted, the achievements panel, pushes, the season compensation and the promotions, as a guest meets them on home.
public class RewardTests
{
	/// <summary>
	/// The data directory of the first start, reused by every Restart so the game reads the rows
	/// saved between boots.
	/// </summary>
	string data;

	/// A guest made through the login screens, its tutorial made and today's reward taken, so the next start goes home.
	void NewGuest()
	{
		data = StartUpTests.FirstStart(true);
		ParseUser me = CloudFunctions.Me();
		// Saved through ServerStore.Save, so the next boot reads it.
		me["lastDailyRewardDate"] = DateTime.UtcNow;
		me["dailyRewardsCollected"] = 1;
		ServerStore.Save(me);
	}

	void Restart()
	{
		TestHost.Boot(data);
		// Fifteen seconds of engine time covers start-up. The test fails if home is not the active
		// panel by then.
		Engine.Run(15f);
		Assert.True(MenuManager.instance.GetPanel("3. Home").gameObject.activeSelf);
	}

	static void Run(params string[] lines)
	{
		// Execute returns an empty string on success and an error text otherwise, so any failed
		// command fails the test.
		foreach (string line in lines) Assert.Equal("", HostProgram.Execute(line));
	}

	static ParseObject AddNews(ParseObject user, int code, string spanish)
	{
		ParseObject news = new ParseObject("News");
		// Both languages carry the same text, so the check does not depend on the active language.
		news["user"] = user; news["code"] = code; news["message"] = new Dictionary<string, object> { { "Spanish", spanish }, { "English", spanish } };
		ServerStore.Save(news);
		return news;
	}

	/// <summary>
	/// Filters on the user pointer, so news of other users is left out.
	/// </summary>
	static List<ParseObject> MyNews() { return ServerStore.All("News").Where(n => CloudFunctions.Points(n, "user", CloudFunctions.Me())).ToList(); }

	static GameObject HomePopUp(string name) { return MenuManager.instance.GetPanel("3. Home").transform.Find(name).gameObject; }

	[Fact]
	public void OneNewsDeletedThenAllStayDeletedAfterARestart()
	{
		NewGuest();
		ParseObject me = CloudFunctions.Me(), other = ParseObject.CreateWithoutData("_User", "otherUser01");
		// News of another user, which must survive the delete-all below.
		ParseObject othersNews = AddNews(other, 210, "De otro");
		foreach (int code in new[] { 210, 310, 400 }) AddNews(me, code, "Noticia " + code);
		Restart();
		// Deleting one item leaves two of the three rows, both on the server and in NewsManager.
		Run("call Button - News.UIButton.OnClick", "wait 1", "call buttonDelete.UIButton.OnClick", "wait 2");
		Assert.Equal(2, MyNews().Count);
		Assert.Equal(2, NewsManager.Instance.news.Count);

		// Closing all removes the rest of this user's rows only.
		Run("call 10. News.NewsScreen.OnAllNewsCloseClicked", "wait 2");
		Assert.Empty(MyNews());
		Assert.NotNull(ServerStore.Get("News", othersNews.ObjectId));
		Restart();
		// After a restart NewsManager reloads from the server and finds nothing.
		Assert.Empty(NewsManager.Instance.news);
	}

	[Fact]
	public void AnAchievementNewsOpensTheAchievementsWithTheUnlockedOnesMarked()
	{
		NewGuest();
		AddNews(CloudFunctions.Me(), 400, "Logro: Supertiro");
		// Unlocked on the server before the restart, so the loaded achievements show it achieved.
		CloudFunctions.UnlockAchievement(new Dictionary<string, object> { { "achievementCode", "supershot" } });
		Restart();
		Run("call Button - News.UIButton.OnClick", "wait 1", "call News Item.NewsItem.OnClick", "wait 1");
		Transform grid = MenuManager.instance.GetPanel("17. Achievements").GetComponent<AchievementsScreen>().grid.transform;
		Assert.True(grid.gameObject.activeInHierarchy);
		// Titles are checked in grid order. Only the first one, the unlocked one, has its achieved
		// sprite active.
		Assert.Equal(new[] { "Supertiro", "Superdefensa", "Superparada", "Supercombo" },
			Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).Find("labelTitle").GetComponent<UILabel>().text));
		Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).Find("spriteAchieved").gameObject.activeSelf));
	}

	/// A push as the native side hands it on, typed as one quoted argument: each value quoted between spaces.
	static string Push(int code, string id, string en, string es, string more)
	{
		// Extra fields in more go before the closing braces and carry their own trailing comma, as
		// the matchId and achievementId cases show. Every field list therefore ends with a comma.
		return "call PushManager.PushNotificationsAndroid.onPushNotificationsReceived \"{\"alert\":\"\",\"u\":{\"code\":" + code + ", \"newsId\": \"" + id
			+ "\" , \"newsText_en\": \"" + en + "\" , \"newsText_es\": \"" + es + "\" , " + more + " }}\"";
	}

	[Fact]
	public void TurnFriendAndAchievementPushesBecomeNewsInTheCurrentLanguageAndFireTheirEvents()
	{
		NewGuest();
		// The push events are static: earlier starts in this test process left their managers on them.
		PushManager.instance.ClearOnAchievementPushReceived();
		// Start runs again after the handlers were cleared, so the achievement push below has a
		// listener.
		AchievementManager.Instance.Start();
		List<Dictionary<string, object>> fired = new List<Dictionary<string, object>>();
		Action<Dictionary<string, object>> heard = d => fired.Add(d);
		PushManager.OnPvPMatchPushReceived += heard;
		PushManager.OnFriendPushReceived += heard;
		// Handlers are removed in finally, so a failing assertion does not leave them on the
		// static events for later tests.
		try
		{
			// English is set so the expected news texts are the English ones.
			I2.Loc.LocalizationManager.CurrentLanguage = "English";
			Run(Push(210, "pushTurn01", "Your turn against Ana", "Te toca jugar contra Ana", "\"matchId\": \"m0001\" ,"),
				Push(310, "pushFriend1", "Luis added you", "Luis te ha añadido", ""),
				Push(400, "pushAchiev1", "Super shot", "Supertiro", "\"achievementId\": \"supershot\" ,"));
		}
		finally
		{
			PushManager.OnPvPMatchPushReceived -= heard;
			PushManager.OnFriendPushReceived -= heard;
		}
		// One news per push, read back in the order the pushes arrived.
		Assert.Equal(new[] { "Your turn against Ana", "Luis added you", "Super shot" }, NewsManager.Instance.news.Values.Select(n => n.GetLocalizedText()));
		Assert.Equal(News.Type.Achievement, NewsManager.Instance.news["pushAchiev1"].type);
		// Only the turn and friend codes are heard here. Distinct collapses repeated firings of
		// one push.
		Assert.Equal(new object[] { 210, 310 }, fired.Select(d => d["code"]).Distinct());
		// The first event is the turn push, and it carries its matchId.
		Assert.Equal("m0001", fired[0]["matchId"]);
		Assert.True(AchievementManager.Instance.achievementsInfo["supershot"].achieved);

		// The menu built again after a match hears a push as often as before.
		fired.Clear();
		PushManager.OnFriendPushReceived += heard;
		try
		{
			Run(Push(310, "pushFriend2", "Eva added you", "Eva te ha añadido", ""));
			// Friend events heard for a single push before the scene reload.
			int before = fired.Count;
			// Reloading level 1 rebuilds the menu. One more push must exactly double the count, so
			// the rebuilt menu neither drops nor duplicates its subscription.
			Application.LoadLevel(1);
			Run("wait 10", Push(310, "pushFriend3", "Leo added you", "Leo te ha añadido", ""));
			Assert.Equal(2 * before, fired.Count);
		}
		finally
		{
			PushManager.OnFriendPushReceived -= heard;
		}
	}

	[Fact]
	public void ASeasonCompensationPaysOnceAndDoesNotReturn()
	{
		NewGuest();
		ParseObject team = CloudFunctions.MyTeam(), compensation = new ParseObject("SeasonCompensation");
		foreach (var f in new Dictionary<string, object> { { "team", team }, { "bronze", 2 }, { "silver", 1 }, { "gold", 3 }, { "platinum", 1 }, { "money", 1750000 }, { "llp", 100 } })
			compensation[f.Key] = f.Value;
		ServerStore.Save(compensation);
		// The pointer on the team is what makes home show the pop-up on the next boot.
		team["pendingSeasonCompensation"] = compensation;
		ServerStore.Save(team);
		Restart();
		SeasonCompensationPopUp popUp = HomePopUp("Season Compensation PopUp").GetComponent<SeasonCompensationPopUp>();
		Assert.True(popUp.gameObject.activeSelf);
		// The bronze count is shown with a leading minus.
		Assert.Equal("-2", popUp.labelBronze.text);

		Run("call Season Compensation PopUp.SeasonCompensationPopUp.OnContinueClicked", "wait 3");
		team = CloudFunctions.MyTeam();
		// A new guest starts with 500000 money and 10 points. That gives 500000 + 1750000 =
		// 2250000 and 10 + 100 = 110.
		Assert.Equal(new[] { 2250000, 110 }, new[] { team.Get<int>("money"), team.Get<int>("ligaPoints") });
		// The pending pointer is removed, which is why the pop-up does not return after the
		// restart.
		Assert.False(team.ContainsKey("pendingSeasonCompensation"));
		// The client's cached team is updated as well as the server row.
		Assert.Equal(2250000, PlayerManager.instance.userTeam.Get<int>("money"));
		Restart();
		Assert.False(HomePopUp("Season Compensation PopUp").activeSelf);
	}

	[Fact]
	public void TheChristmasGiftIsShownOnceAndGivenOnce()
	{
		NewGuest();
		ParseObject team = CloudFunctions.MyTeam();
		// The promotion flag is nested under teamPromotions by promotion name.
		team["teamPromotions"] = new Dictionary<string, object> { { "userChristmasGift", new Dictionary<string, object> { { "showPromotion", true } } } };
		ServerStore.Save(team);
		Restart();
		Assert.True(HomePopUp("User Christmas Gift PopUp").activeSelf);
		Engine.Run(1f);
		// Once the pop-up is shown, the promotion can no longer be shown, even before it is
		// collected.
		Assert.False(PlayerManager.instance.userTeam.CanShowPromotion("userChristmasGift"));

		Run("call User Christmas Gift PopUp.UserChristmasGiftPromotionPopUp.OnCollectClicked", "wait 2");
		team = CloudFunctions.MyTeam();
		// From 500000 and 10, the gift adds 250000 money and 10 points.
		Assert.Equal(new[] { 750000, 20 }, new[] { team.Get<int>("money"), team.Get<int>("ligaPoints") });
		Assert.Equal(750000, PlayerManager.instance.userTeam.Get<int>("money"));
		Restart();
		Assert.False(HomePopUp("User Christmas Gift PopUp").activeSelf);
	}
}
