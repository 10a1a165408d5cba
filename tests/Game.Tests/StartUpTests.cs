using System.Collections.Generic;
using System.Linq;
using Parse;
using Parse.Server;
using UnityEngine;

// The first start as a guest up to the saved shield, and the automatic login of the next start.
public class StartUpTests
{
	/// A guest's first start up to home after the shield; a guest who has made the tutorial has it marked in the store.
	internal static string FirstStart(bool tutorialMade = false)
	{
		string data = TestHost.Boot();
		foreach (string line in new[] { "wait 10", "call 2. Login.LoginScreen.GuestLogin", "wait 2", "type inputNickname Pepe", "wait 2",
			"call Manager Creation PopUp.NicknameScreen.AcceptButton", "wait 5", "type inputTeamName Rayo FC", "wait 1",
			"call Team Creation PopUp.TeamCreationScreen.Accept", "wait 10", "call 18. Customize Shield.CustomizeShieldScreen.SaveShield", "wait 5" })
			Assert.Equal("", HostProgram.Execute(line));
		if (tutorialMade)
		{
			ParseUser user = CloudFunctions.Me();
			user["tutorialFlags"] = new Dictionary<string, object> { { "matchTutorialMade", true } };
			ServerStore.Save(user);
		}
		return data;
	}

	[Fact]
	public void FirstStartAsGuestSavesTheTeamWithItsShield()
	{
		FirstStart();
		ParseObject team = ServerStore.All("Team").Single();
		Assert.Equal("Pepe", team.Get<ParseUser>("user")["nickname"]);
		Assert.Equal("Rayo FC", team["name"]);
		Assert.NotEmpty(team.Get<Dictionary<string, object>>("shield"));
		Assert.True(MenuManager.instance.GetPanel("3. Home").gameObject.activeSelf);
	}

	[Fact]
	public void SecondStartLogsInByItselfAndStartsTheTutorialMatch()
	{
		string data = FirstStart();
		TestHost.Boot(data);
		Engine.Run(20f);
		Assert.Equal(LoginManager.LoginType.Guest, LoginManager.instance.currentLoginType);
		Assert.Equal("Pepe", ParseManager.instance.parseUser["nickname"]);
		Assert.Equal(MatchManager.MatchType.tutorial, MatchManager.instance.matchType);
		Assert.Equal(3, Application.loadedLevel);
	}
}
