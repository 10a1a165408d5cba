/*
 * Drives the game through HostProgram.Execute with text commands, then checks panels, labels,
 * PlayerPrefs, files and the server store. The commands are wait, call (an object, a component
 * type and a method, then any arguments) and type (an input's name and its text). TestHost.Boot
 * starts the game and returns its data folder, and passing that folder to a later Boot models a
 * restart that keeps saved prefs, files and server data. Several tests boot twice and delete
 * PlayerPrefs keys in between to model a lost login or another device. The shared command lists
 * must run in order: Register before SignUp, and Nickname before TeamAndCrest, which
 * NewGuestOnHome chains to reach the home panel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Parse;
using Parse.Server;
using UnityEngine;

// The start-up, the accounts, home and the crest, driven with the host's commands from a fresh data folder.
public class AccountAndHomeTests
{
	/// <summary>
	/// Waits sit between steps that depend on earlier ones finishing: the 2 after typing lets the
	/// nickname check run before accept is pressed, and the closing 5 comes before the team popup
	/// is used.
	/// </summary>
	static readonly string[] Nickname = { "wait 6", "call Button - Guest.UIButton.OnClick", "type inputNickname Pepe", "wait 2", "call buttonAcceptNickName.UIButton.OnClick", "wait 5" };
	/// <summary>
	/// Runs only after Nickname has left the team creation popup open, and saves the crest with its
	/// default picks.
	/// </summary>
	static readonly string[] TeamAndCrest = { "type inputTeamName Rayo FC", "call buttonAccept.UIButton.OnClick", "wait 10", "call 18. Customize Shield.CustomizeShieldScreen.SaveShield", "wait 5" };
	/// <summary>
	/// Fills the sign-up form with matching passwords and ticks the terms, but does not submit, so
	/// a test can change a field before SignUp.
	/// </summary>
	static readonly string[] Register = { "wait 6", "call Button - Email.UIButton.OnClick", "call buttonSignUp.CustomButton.OnClick", "type Register - Username ana@example.com",
		"type Register - Password secret1", "type Register - Password Confirmation secret1", "call termsToggle.UIToggle.OnClick" };
	const string SignUp = "call Register User PopUp.RegisterUserPopup.EmailSignup";

	/// <summary>
	/// Every command must answer with an empty string, so a command the host rejects fails the test
	/// at that line.
	/// </summary>
	static void Run(params string[] lines)
	{
		foreach (string line in lines) Assert.Equal("", HostProgram.Execute(line));
	}

	/// What the game prints while the lines run.
	internal static string Output(params string[] lines)
	{
		// Console.Out is restored in finally, so a failing command does not leave later output, or
		// later tests, writing into this StringWriter.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { Run(lines); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	/// <summary>
	/// Reads the panel's own active flag, so a panel counts as shown even while a parent is
	/// inactive.
	/// </summary>
	static bool Shown(string panel) { return MenuManager.instance.GetPanel(panel).gameObject.activeSelf; }
	/// <summary>
	/// GameObject.Find matches only objects active in the hierarchy, so naming a hidden object here
	/// throws a NullReferenceException instead of failing an assert.
	/// </summary>
	static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

	static string NewGuestOnHome()
	{
		string data = TestHost.Boot();
		Run(Nickname);
		Run(TeamAndCrest);
		Assert.True(Shown("3. Home"));
		return data;
	}

	[Fact]
	public void ARequiredUpdateShowsThePopupAndDecliningQuits()
	{
		// Seeds the server data before the first boot. Raising minClientVersion from 1.5 to 2.0 is
		// what the popup assert depends on, and if the seed lacks that exact text, Replace changes
		// nothing and that assert fails.
		string data = Directory.CreateTempSubdirectory("game").FullName;
		File.WriteAllText(Path.Combine(data, "parse.json"), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Parse", "Server", "seed.json"))
			.Replace("\"minClientVersion\":1.5,", "\"minClientVersion\":2.0,"));
		TestHost.Boot(data);
		Run("wait 6");
		Assert.True(Shown("New Version PopUp"));
		// Output captures the OpenURL line that the update button prints, so the market link can
		// be checked.
		Assert.Contains("OpenURL market://", Output("call VersionManager.VersionManager.UpdateApplication"));
		Run("call VersionManager.VersionManager.NotUpdateApplication");
		// Declining the update requests a quit and never goes on to the login panel.
		Assert.True(Engine.QuitRequested);
		Assert.False(Shown("2. Login"));

		// A version check that faults lets the start go on.
		data = Directory.CreateTempSubdirectory("game").FullName;
		// The key is removed together with its trailing comma so that the rest of the JSON still
		// parses.
		File.WriteAllText(Path.Combine(data, "parse.json"), File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Parse", "Server", "seed.json"))
			.Replace("\"minClientVersion\":1.5,", ""));
		TestHost.Boot(data);
		Run("wait 8");
		Assert.True(Shown("2. Login"));
	}

	[Fact]
	public void AGuestWithANicknameButNoTeamGetsTeamCreationAtTheNextStart()
	{
		string data = TestHost.Boot();
		Run(Nickname);
		// A restart on the same folder keeps the guest's login, so the start goes straight to team
		// creation.
		TestHost.Boot(data);
		Run("wait 10");
		Assert.True(Shown("Team Creation PopUp"));
		Assert.False(Find<UIButton>("buttonAccept").isEnabled);
		Run(TeamAndCrest);
		Assert.Equal("Rayo FC", CloudFunctions.FindMyTeam()["name"]);
		// Only one user exists, so the restart reused the guest account instead of registering
		// another.
		Assert.Single(ServerStore.All("_User"));
	}

	[Fact]
	public void AcceptStaysDisabledUntilAFreeNameIsTyped()
	{
		string data = TestHost.Boot();
		Run(Nickname);
		// Deleting the saved guest login makes the next start treat the device as new while the
		// server still holds the first nickname, which is why typing that nickname again is
		// refused.
		foreach (string key in new[] { "login_type", "guest_username", "guest_password" }) PlayerPrefs.DeleteKey(key);
		TestHost.Boot(data);
		Run("wait 6", "call Button - Guest.UIButton.OnClick");
		UIButton accept = Find<UIButton>("buttonAcceptNickName");
		Assert.False(accept.isEnabled);
		// Pressing accept while it is disabled must leave the nickname popup open.
		Run("call buttonAcceptNickName.UIButton.OnClick", "wait 2");
		Assert.True(Shown("Manager Creation PopUp"));
		Run("type inputNickname Pepe", "wait 2");
		Assert.False(accept.isEnabled);
		Assert.Equal("Nombre de mánager ya existente", Find<UILabel>("labelNickNameFeedback").text);
		Run("type inputNickname Pepez", "wait 2");
		Assert.True(accept.isEnabled);
		// A value set directly, without a type command, must still be checked again within the
		// following wait.
		Find<UIInput>("inputNickname").value = "Pepe";
		Run("wait 2");
		Assert.False(accept.isEnabled);
		Run("type inputNickname Pepa", "wait 2");
		Assert.True(accept.isEnabled);
		Run("call buttonAcceptNickName.UIButton.OnClick", "wait 5");
		UIButton teamAccept = Find<UIButton>("buttonAccept");
		Assert.False(teamAccept.isEnabled);
		// A click with an empty team name creates no team.
		Run("call buttonAccept.UIButton.OnClick", "wait 2");
		Assert.Empty(ServerStore.All("Team"));
		// A name made only of a space is refused too, and the loading popup never opens.
		Find<UIInput>("inputTeamName").value = " ";
		Run("call buttonAccept.UIButton.OnClick", "wait 2");
		Assert.True(Shown("Team Creation PopUp"));
		Assert.False(Shown("11. Loading PopUp"));
		Run("type inputTeamName Rayo FC");
		Assert.True(teamAccept.isEnabled);
		// In creation order, the server holds the lost guest and the new guest with the name that
		// was finally free.
		Assert.Equal(new[] { "Pepe", "Pepa" }, ServerStore.All("_User").Select(u => u["nickname"]));
	}

	[Fact]
	public void AFailedGuestLoginAfterAFailedAutoLoginClosesItsLoadingPopup()
	{
		string data = TestHost.Boot();
		Run(Nickname);
		// A wrong saved password makes the automatic login at start fail, and once its message is
		// dismissed, pressing Guest fails too with a connection error.
		PlayerPrefs.SetString("guest_password", "wrong");
		TestHost.Boot(data);
		Run("wait 8", "call Message PopUp.MessagePopup.OnAcceptClicked", "call Button - Guest.UIButton.OnClick", "wait 2");
		Assert.Equal("ERROR DE CONEXIÓN", Find<UILabel>("labelTitle").text);
		Run("call Message PopUp.MessagePopup.OnAcceptClicked");
		// Dismissing that second error must also close the loading popup and leave the login panel
		// shown.
		Assert.False(Shown("11. Loading PopUp"));
		Assert.True(Shown("2. Login"));
	}

	[Fact]
	public void AnEmailAccountIsRegisteredAndTheAccountsServiceAnswersItsCalls()
	{
		TestHost.Boot();
		Run(Register);
		Run("type Register - Password Confirmation secret2", SignUp);
		Assert.Equal("Las contraseñas indicadas no son iguales", Find<UILabel>("labelFeedback").text);
		Run("type Register - Password Confirmation secret1", SignUp, "wait 5");
		Assert.True(Shown("Manager Creation PopUp"));
		// Email sign-up is expected to store login_type 2.
		Assert.Equal(2, PlayerPrefs.GetInt("login_type"));

		// The calls run in order against one account, so each answer depends on the one before:
		// after the password change the old password no longer verifies and the new one does, and
		// a reminder for an unknown address answers False.
		string answers = Output("call AlleRoAPI.AlleRoAPI.CheckBRIBERIXVerifiedUser ana@example.com secret1", "call AlleRoAPI.AlleRoAPI.ChangeUserPassword ana@example.com secret9",
			"call AlleRoAPI.AlleRoAPI.CheckBRIBERIXVerifiedUser ana@example.com secret1", "call AlleRoAPI.AlleRoAPI.CheckBRIBERIXVerifiedUser ana@example.com secret9",
			"call AlleRoAPI.AlleRoAPI.RemindUserPassword ana@example.com", "call AlleRoAPI.AlleRoAPI.RemindUserPassword nobody@example.com",
			"call AlleRoAPI.AlleRoAPI.ResendActivationEmail ana@example.com", "call AlleRoAPI.AlleRoAPI.GetUserData ana@example.com");
		Assert.Equal(new[] { "CheckBRIBERIXVerifiedUser answered: True", "ChangeUserPassword answered: True", "CheckBRIBERIXVerifiedUser answered: False",
			"CheckBRIBERIXVerifiedUser answered: True", "RemindUserPassword answered: True", "RemindUserPassword answered: False",
			"ResendActivationEmail answered: True", "GetUserData answered: True" }, answers.Split('\n').Where(l => l.Contains(" answered: ")).Select(l => l.Trim()));
		// Without the accounts host entry, the same reminder that answered True before now answers
		// False.
		WWW.Hosts.Remove("services.example");
		Assert.Contains("RemindUserPassword answered: False", Output("call AlleRoAPI.AlleRoAPI.RemindUserPassword ana@example.com", "wait 1"));
	}

	[Fact]
	public void AnEmailUserLogsInOnANewDeviceAfterAWrongPassword()
	{
		string data = TestHost.Boot();
		Run(Register);
		Run(SignUp, "wait 5");
		// Deleting the saved email login models another device, while the data folder and the
		// server account stay.
		foreach (string key in new[] { "login_type", "email_username", "email_session" }) PlayerPrefs.DeleteKey(key);
		TestHost.Boot(data);
		// The address is typed in different case, yet the second try finds the account, and the
		// saved username comes back in lower case.
		Run("wait 6", "call Button - Email.UIButton.OnClick", "type inputUsername ANA@example.com", "type inputPassword wrong",
			"call Email Login PopUp.EmailLoginPopup.EmailLogin", "wait 3");
		Assert.StartsWith("Usuario o contraseña incorrecta", Find<UILabel>("labelEmailFeedback").text);
		Run("type inputPassword secret1", "call Email Login PopUp.EmailLoginPopup.EmailLogin", "wait 5");
		Assert.Equal("ana@example.com", PlayerPrefs.GetString("email_username"));
		Assert.Equal(LoginManager.LoginType.Email, LoginManager.instance.currentLoginType);
		Assert.True(Shown("Manager Creation PopUp"));
		// The password must not appear in the saved prefs file.
		Assert.DoesNotContain("secret1", File.ReadAllText(Path.Combine(data, "playerprefs.json")));
		// A further restart logs in from what was saved and reaches the same popup without any
		// typing.
		TestHost.Boot(data);
		Run("wait 8");
		Assert.True(Shown("Manager Creation PopUp"));
	}

	[Fact]
	public void TheTermsOpenOnTheirFirstPageAndFlip()
	{
		TestHost.Boot();
		Run("wait 6", "call Button - Email.UIButton.OnClick", "call buttonSignUp.CustomButton.OnClick", "call Register User PopUp.RegisterUserPopup.GoToTermsPopup");
		TermsAndConditionsPopup terms = UnityEngine.Object.FindObjectOfType<TermsAndConditionsPopup>();
		// The terms open on page 0, and ChangeTermsPage shows page 1 and hides page 0.
		Assert.True(terms.termsPage0.activeSelf);
		Assert.Contains("página 1", terms.termsAndConditionsLabelPage0.text);
		Run("call Terms And Conditions PopUp.TermsAndConditionsPopup.ChangeTermsPage");
		Assert.True(terms.termsPage1.activeSelf);
		Assert.False(terms.termsPage0.activeSelf);
		Assert.Contains("página 2", terms.termsAndConditionsLabelPage1.text);
	}

	[Fact]
	public void AFacebookUserAcceptsTheTermsAndReachesHomeWithTheRequestsBadge()
	{
		TestHost.Boot();
		Run("wait 6", "call Button - Facebook.UIButton.OnClick", "wait 5", "call GlobalManager.GlobalManager.SetDefaultFacebookLanguage", "wait 1");
		// SetDefaultFacebookLanguage must store Spanish under the I2 Language key.
		Assert.Equal("Spanish", PlayerPrefs.GetString("I2 Language"));
		Assert.True(Shown("Register Facebook User PopUp"));
		Run("call Register Facebook User PopUp.RegisterFacebookUserPopup.AcceptTerms");
		// Accepting while the terms toggle is not ticked shows the legal-conditions feedback.
		Assert.Equal("No has aceptado las condiciones legales", Find<UILabel>("labelFeedback").text);
		Run("call termsToggle.UIToggle.OnClick", "call Register Facebook User PopUp.RegisterFacebookUserPopup.AcceptTerms", "type inputNickname Lucia", "wait 2",
			"call buttonAcceptNickName.UIButton.OnClick", "wait 5");
		Run(TeamAndCrest);
		Assert.True(Shown("3. Home"));
		// The server user records Facebook as the login type, and the home badge shows two pending
		// requests.
		Assert.Equal("Facebook", CloudFunctions.Me()["loginType"]);
		Assert.Equal("2", Find<UILabel>("Label - FB Requests Amount").text);
	}

	[Fact]
	public void CleaningTheUserDataShowsTheLoginOptionsAtTheNextStart()
	{
		string data = NewGuestOnHome();
		// CleanUserData must drop the saved guest name and the team file in the data folder, so
		// the next start shows the login options with Guest available.
		Run("call GlobalManager.GlobalManager.CleanUserData");
		Assert.False(PlayerPrefs.HasKey("guest_username"));
		Assert.False(File.Exists(Path.Combine(data, "team")));
		TestHost.Boot(data);
		Run("wait 8");
		Assert.True(Shown("2. Login"));
		Assert.True(GameObject.Find("Button - Guest").activeInHierarchy);
	}

	[Fact]
	public void TheTopBarShowsTheTeamAndOpensProfileAndShop()
	{
		NewGuestOnHome();
		TopPanelHandler top = TopPanelHandler.instance;
		// The bar shows the team name, the starting money with a dot as the thousands separator,
		// 10 league points and the nickname.
		Assert.Equal(new[] { "Rayo FC", "500.000", "10", "Pepe" }, new[] { top.labelTeamName, top.labelMoney, top.labelLigaPoints, top.labelUsername }.Select(l => l.text));
		Run("call Top Bottom Bars.TopPanelHandler.GoToProfile", "wait 1");
		Assert.True(Shown("15. Profile"));
		// Back from the shop returns to the profile it was opened from and hides the shop.
		Run("call Top Bottom Bars.TopPanelHandler.GoToShop", "wait 1", "call UI Root.MenuManager.Back", "wait 1");
		Assert.True(Shown("15. Profile"));
		Assert.False(Shown("8. Shop"));
	}

	[Fact]
	public void TheDailyRewardOpensAtStartAndFromHomeAndIsCollectedOnce()
	{
		string data = NewGuestOnHome();
		ParseUser user = CloudFunctions.Me();
		// Marking the match tutorial as done makes the restart open the daily reward, whereas
		// without this flag a restart goes to the tutorial match, as
		// TheMenuTourFollowsTheTutorialMatch shows.
		user["tutorialFlags"] = new Dictionary<string, object> { { "matchTutorialMade", true } };
		ServerStore.Save(user);
		TestHost.Boot(data);
		Run("wait 17");
		Assert.True(Shown("19. DailyRewardCode"));
		Run("call buttonCollect.UIButton.OnClick", "wait 3");
		Assert.True(Shown("3. Home"));
		Assert.False(Shown("19. DailyRewardCode"));
		int money = CloudFunctions.FindMyTeam().Get<int>("money");
		// Collecting must raise the money above the starting 500000.
		Assert.True(money > 500000);

		// Opened again from home, the reward shows on top of home, and a second collect leaves the
		// money unchanged.
		Run("call 3. Home.HomeScreen.GoToDailyReward", "wait 1");
		Assert.True(Shown("19. DailyRewardCode"));
		Assert.True(Shown("3. Home"));
		Run("call buttonCollect.UIButton.OnClick", "wait 3");
		Assert.False(Shown("19. DailyRewardCode"));
		Assert.Equal(money, CloudFunctions.FindMyTeam().Get<int>("money"));
	}

	[Fact]
	public void TheMenuTourFollowsTheTutorialMatch()
	{
		string data = NewGuestOnHome();
		TestHost.Boot(data);
		// After the restart, the tutorial match is left by giving up, which leads back home and
		// into the menu tour.
		Run("wait 10", "call Button Exit.UIButton.OnClick", "call ExitMatchPopup.ExitMatchPopup.OnGiveUp", "wait 10");
		Assert.True(Shown("3. Home"));
		GameObject[] steps = MenuManager.instance.GetPanel("3. Home").GetComponent<HomeScreen>().menuTutorial.menuSteps;
		for (int i = 0; i < steps.Length; i++)
		{
			// FindIndex returns the first active step, so each round checks that step i is active
			// and every earlier step is not; later steps go unchecked.
			Assert.Equal(i, Array.FindIndex(steps, s => s.activeInHierarchy));
			Run("call Menu Tutorial.MenuTutorialsPopup.OnNextStepClicked");
		}
		// After the last Next, no step is left active.
		Assert.DoesNotContain(steps, s => s.activeInHierarchy);
	}

	[Fact]
	public void MutedSoundStaysMutedAtTheNextStart()
	{
		string data = TestHost.Boot();
		Run("wait 5", "call AudioManager.AudioManager.MuteMusic", "call AudioManager.AudioManager.MuteSounds");
		TestHost.Boot(data);
		// Only the music is unmuted after the restart, so the effects must stay muted and the
		// SoundMute pref must stay at 1.
		Run("wait 5", "call AudioManager.AudioManager.UnmuteMusic");
		Assert.False(AudioManager.instance.musicMute);
		Assert.True(AudioManager.instance.FXMute);
		Assert.Equal(1, PlayerPrefs.GetInt("SoundMute"));
	}

	[Fact]
	public void TheCrestIsDesignedWithEachPickerAndEditedLater()
	{
		TestHost.Boot();
		Run(Nickname);
		// Each SwapPanels click opens one picker, doOnCenter picks an item by its name, and each
		// colour button click is followed by a colour pick.
		Run("type inputTeamName Rayo FC", "call buttonAccept.UIButton.OnClick", "wait 10",
			"call Button - Shape Top.SwapPanels.OnClick", "call Shape Top PopUp.ShapeTopPopUp.doOnCenter ShapeUp2",
			"call Button - Shape Bot.SwapPanels.OnClick", "call Shape Bot PopUp.ShapeBotPopUp.doOnCenter ShapeDown3",
			"call Button - Pattern Top.SwapPanels.OnClick", "call Patterns.PatternPicker.doOnCenter PatternUp4", "call Button - Color 1.UIButton.OnClick", "call Color 3.ColorButton.OnClick",
			"call Button - Pattern Bot.SwapPanels.OnClick", "call Button - Color 2.UIButton.OnClick", "call Color 5.ColorButton.OnClick",
			"call Button - Symbol Top.SwapPanels.OnClick", "call Symbol Top PopUp.SymbolTopPopUp.doOnCenter Crown2",
			"call Button - Symbol Mid.SwapPanels.OnClick", "call Symbol Mid PopUp.SymbolMidPopUp.doOnCenter Detail4");
		Transform panel = MenuManager.instance.GetPanel("18. Customize Shield").transform;
		// Exactly one of the six picker popups is left open after the picks.
		Assert.Single(new[] { "Shape Top PopUp", "Shape Bot PopUp", "Pattern Top PopUp", "Pattern Bot PopUp", "Symbol Top PopUp", "Symbol Mid PopUp" }, n => panel.Find(n).gameObject.activeSelf);
		Run("call 18. Customize Shield.CustomizeShieldScreen.SaveShield", "wait 5");
		Dictionary<string, object> shield = CloudFunctions.FindMyTeam().Get<Dictionary<string, object>>("shield");
		// The outlines are never picked, since each follows its shape's number: OutlineUp2 comes
		// from ShapeUp2 and OutlineDown3 from ShapeDown3.
		Assert.Equal(new object[] { "ShapeUp2", "PatternUp4", "ShapeDown3", "OutlineUp2", "OutlineDown3", "Crown2", "Detail4" },
			new[] { "TopPatternBase", "TopPattern", "BotPatternBase", "TopOutline", "BotOutline", "TopSymbol", "MidSymbol" }.Select(k => shield[k]));
		Assert.Equal(new[] { 1.0, 0.0, 1.0 }, new[] { "TopColor1 r", "TopColor1 g", "BotColor2 g" }.Select(k => Convert.ToDouble(shield[k])));
		Texture2D crest = PlayerManager.instance.userTeamTexture;
		// The built crest texture is 300 wide and 352 high.
		Assert.Equal(new[] { 300, 352 }, new[] { crest.width, crest.height });

		// A later edit goes through the profile: changing only the top symbol saves Crown3 and
		// returns to the profile.
		Run("wait 5", "call Top Bottom Bars.TopPanelHandler.GoToProfile", "call Button - Customize Shield.CustomButton.OnClick", "wait 1",
			"call Button - Symbol Top.SwapPanels.OnClick", "call Symbol Top PopUp.SymbolTopPopUp.doOnCenter Crown3", "call 18. Customize Shield.CustomizeShieldScreen.SaveShield", "wait 5");
		Assert.Equal("Crown3", CloudFunctions.FindMyTeam().Get<Dictionary<string, object>>("shield")["TopSymbol"]);
		Assert.True(Shown("15. Profile"));
	}
}
