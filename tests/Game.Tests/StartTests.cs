using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using Parse.Server;
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestHost
{
	/// Starts the program as the host does, in a fresh data folder, and runs until the menu scene has started.
	public static string Boot(string data = null)
	{
		data = data ?? Directory.CreateTempSubdirectory("game").FullName;
		// A start is a new process: the game's cache of loaded objects begins empty (each data folder reuses the same ids).
		ParseClass.loadedParseObjects.Clear();
		HostProgram.Boot(data);
		Engine.Frame();
		return data;
	}

	/// A guest signs up through the login screens, makes a team and saves its shield. A guest who has
	/// made the tutorial has it marked in the store. Returns the guest's log-in; data is the folder, a fresh one when null.
	public static string[] NewGuest(ref string data, string nickname, bool tutorialMade)
	{
		if (data == null) data = Boot();
		else
		{
			foreach (string key in new[] { "login_type", "guest_username", "guest_password" }) PlayerPrefs.DeleteKey(key);
			Boot(data);
		}
		Engine.Run(5f);
		UnityEngine.Object.FindObjectOfType<LoginScreen>().GuestLogin();
		Engine.Run(1f);
		NicknameScreen nick = UnityEngine.Object.FindObjectOfType<NicknameScreen>();
		nick.inputNickname.value = nickname;
		Engine.Run(1f);
		nick.AcceptButton();
		Engine.Run(3f);
		TeamCreationScreen team = UnityEngine.Object.FindObjectOfType<TeamCreationScreen>();
		team.inputTeamName.value = nickname + " FC";
		Engine.Run(1f);
		team.Accept();
		Engine.Run(3f);
		UnityEngine.Object.FindObjectOfType<CustomizeShieldScreen>().SaveShield();
		Engine.Run(3f);
		Assert.True(CloudFunctions.FindMyTeam().ContainsKey("shield"));

		if (tutorialMade)
		{
			ParseUser user = CloudFunctions.Me();
			user["tutorialFlags"] = new Dictionary<string, object> { { "matchTutorialMade", true } };
			ServerStore.Save(user);
		}
		return new[] { PlayerPrefs.GetString("guest_username"), PlayerPrefs.GetString("guest_password") };
	}

	/// The next start of the game, logged in as that guest.
	public static void LogIn(string data, string[] guest)
	{
		PlayerPrefs.SetString("guest_username", guest[0]);
		PlayerPrefs.SetString("guest_password", guest[1]);
		TestHost.Boot(data);
		Engine.Run(10f);
	}
}

public class StartTests
{
	[Fact]
	public void SceneZeroLoadsTheMenuWhichShowsItsCurrentPanelAndReturnsToItOnBack()
	{
		TestHost.Boot();
		Assert.Equal(1, Application.loadedLevel);
		MenuManager menu = MenuManager.instance;
		CustomPanel first = menu.currentPanel;
		Assert.True(first.gameObject.activeSelf);
		Assert.All(menu.panels.Where(p => p != first), p => Assert.False(p.gameObject.activeSelf));

		CustomPanel other = menu.panels.First(p => !(p is CustomPopUp) && p != first);
		menu.MoveToPanel(other);
		Assert.True(other.gameObject.activeSelf);
		Assert.False(first.gameObject.activeSelf);
		menu.Back();
		Assert.Same(first, menu.currentPanel);
		Assert.True(first.gameObject.activeSelf);
		Assert.False(other.gameObject.activeSelf);
	}
}
