// Scene 1, the menu: the persistent managers, the NGUI panels and popups, the prefabs, and the inspector references the code reads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the menu scene in one static call, keeping working state in static fields that Build
/// resets first, so a second build starts from empty lists and a fresh album card prefab.
/// </summary>
public static class MenuScene
{
	/// <summary>
	/// Every top-level object made through Root, the prefabs and the album card prefab included;
	/// the final pass in Build walks these, inactive children too, to fill the game components.
	/// </summary>
	static List<GameObject> roots;
	/// <summary>
	/// Each panel and popup made by Panel, in creation order; the same list object is handed to
	/// MenuManager.
	/// </summary>
	static List<CustomPanel> panels;
	/// <summary>
	/// Transform of the UI Root; Panel parents under it, so it has to be set before the first Panel
	/// call.
	/// </summary>
	static Transform ui;
	/// <summary>
	/// Cache for CardPrefab; reset to null at the start of Build so each build makes its own card
	/// prefab.
	/// </summary>
	static GameObject cardPrefab;

	/// <summary>
	/// Order matters: index 0 to 4 maps to the prematch red, blue, yellow, purple and green fields,
	/// and only the first four get ordinary power-up handlers.
	/// </summary>
	static readonly string[] Colors = { "Red", "Blue", "Yellow", "Purple", "Green" };
	/// <summary>
	/// Twenty-three space-separated ids, used for the shop's shield tiles, the album team filters
	/// and, for the first twenty, the redeemable shields.
	/// </summary>
	static readonly string[] Teams = "almeria athletic atmadrid barcelona celta cordoba deportivo eibar elche espanyol getafe granada levante malaga rayo realmadrid realsociedad sevilla valencia villarreal betis laspalmas sporting".Split(' ');

	public static void Build()
	{
		roots = new List<GameObject>();
		panels = new List<CustomPanel>();
		cardPrefab = null;

		// Persistent managers, one root each; on a return to the menu the copies built here destroy themselves in Awake.
		Keep<GlobalManager>().gameObject.AddComponent<GlobalEventHandler>(); Keep<PlayerManager>(); Keep<MatchManager>(); Keep<DailyRewardManager>(); Keep<AchievementManager>();
		// Each Keep call creates a separate root named after the type, registered in roots and
		// marked DontDestroyOnLoad.
		Keep<NewsManager>(); Keep<FacebookRequestsManager>(); Keep<LeagueManager>(); Keep<FacebookManager>(); Keep<FriendManager>();
		// AdquotaManager shares the AdMobManager root, as GlobalEventHandler shares
		// GlobalManager's.
		Keep<AdMobManager>().gameObject.AddComponent<AdquotaManager>(); Keep<LogManager>();
		// This root is named "PushManager" instead of the type name, and carries both the Android
		// notifications component and PushManager.
		Keep<PushNotificationsAndroid>("PushManager").gameObject.AddComponent<PushManager>();
		LoginManager login = Keep<LoginManager>();
		GenericStoreManager store = Keep<GenericStoreManager>();
		AudioManager audio = Sounds(Keep<AudioManager>());
		VersionManager version = Keep<VersionManager>();
		// Three backend objects, each inactive under the VersionManager and each with its own
		// initializer and ParseManager.
		version.gameObjectParseProd = ParseBackend("Parse Prod", version);
		version.gameObjectParsePre = ParseBackend("Parse Pre", version);
		version.gameObjectParseDev = ParseBackend("Parse Dev", version);

		// The NGUI root, with the menu manager; panels start hidden, except those whose Awake must run at load.
		GameObject root = Root("UI Root");
		// Stored in the static field so Panel can parent every panel under the UI root.
		ui = root.transform;
		MenuManager menu = root.AddComponent<MenuManager>();
		// HomePlayersManager gets a root of its own; its player textures are appended later, when
		// the home panel is built.
		HomePlayersManager homePlayers = Root("HomePlayersManager").AddComponent<HomePlayersManager>();
		GameObject background = Add<UISprite>("Screen Background", ui).gameObject;
		// The bars object is made directly rather than through Panel, so its CustomPanel is not in
		// the panels list handed to MenuManager.
		GameObject bars = Make("Top Bottom Bars", ui);
		bars.AddComponent<CustomPanel>();
		TopPanelHandler top = bars.AddComponent<TopPanelHandler>();
		BottomTopBarsPanel barsPanel = bars.AddComponent<BottomTopBarsPanel>();
		Add<RewardTopPanelHandler>("Reward Top Panel", bars.transform);

		// The only non-popup panel built active, and the one MenuManager starts on.
		LoadingScreen loading = Panel<LoadingScreen>("1. Loading", false, true);
		LoginScreen loginScreen = Panel<LoginScreen>("2. Login");
		HomeScreen home = Panel<HomeScreen>("3. Home");
		ContinueLeagueScreen league = Panel<ContinueLeagueScreen>("4. Single Player");
		league.gameObject.AddComponent<CampaignProgressionMapScreen>();
		StartLeagueScreen startLeague = Panel<StartLeagueScreen>("5. Start League");
		PrematchScreen prematch = Panel<PrematchScreen>("6. Prematch Alignment");
		AlbumScreen album = Panel<AlbumScreen>("7. Album");
		ShopScreen shop = Panel<ShopScreen>("8. Shop");
		MultiplayerGamesScreen multiplayer = Panel<MultiplayerGamesScreen>("9. Multiplayer");
		NewsScreen news = Panel<NewsScreen>("10. News");
		// The loading popup is passed on as a CustomPopUp to many screens, and as a GameObject
		// through loadingPopupGO to others.
		CustomPopUp loadingPopup = Panel<CustomPopUp>("11. Loading PopUp", true);
		PlayWithFriendsScreen friends = Panel<PlayWithFriendsScreen>("12. Play with Friends");
		MultiplayerRankingScreen ranking = Panel<MultiplayerRankingScreen>("13. Ranking");
		PreMatchMultiplayerScreen prematchMulti = Panel<PreMatchMultiplayerScreen>("14. PreMatch Multiplayer");
		CustomPanel profile = Panel<CustomPanel>("15. Profile");
		FriendProfileScreen friendProfile = Panel<FriendProfileScreen>("16. Friend Profile");
		AchievementsScreen achievements = Panel<AchievementsScreen>("17. Achievements");
		CustomizeShieldScreen customize = Panel<CustomizeShieldScreen>("18. Customize Shield");
		DailyRewardScreen daily = Panel<DailyRewardScreen>("19. DailyRewardCode", true);
		FirstEnvelopScreen firstEnvelop = Panel<FirstEnvelopScreen>("20. First Envelop");
		UpgardePlayerScreen upgrade = Panel<UpgardePlayerScreen>("21. Upgrade Player");
		PlayerMarketScreen market = Panel<PlayerMarketScreen>("22. Player Market");

		EmailLoginPopup emailPopup = Panel<EmailLoginPopup>("Email Login PopUp", true);
		RegisterUserPopup registerPopup = Panel<RegisterUserPopup>("Register User PopUp", true);
		RegisterFacebookUserPopup facebookPopup = Panel<RegisterFacebookUserPopup>("Register Facebook User PopUp", true);
		TermsAndConditionsPopup terms = Panel<TermsAndConditionsPopup>("Terms And Conditions PopUp", true);
		NicknameScreen nickname = Panel<NicknameScreen>("Manager Creation PopUp", true);
		TeamCreationScreen teamCreation = Panel<TeamCreationScreen>("Team Creation PopUp", true);
		AlbumPlayerDetailScreen detail = Panel<AlbumPlayerDetailScreen>("Album Player Detail PopUp", true);
		RecoverEnergyPopup recover = Panel<RecoverEnergyPopup>("Recover Energy PopUp", true);
		// Built active, like the message, buy confirmation, PvP start, buy and antihack popups;
		// the rest start hidden.
		InssuficientFundsPopup funds = Panel<InssuficientFundsPopup>("Inssuficient Funds PopUp", true, true);
		InvalidExchangeOperationPopUp invalidExchange = Panel<InvalidExchangeOperationPopUp>("Invalid Exchange PopUp", true);
		PlayWithFriendPopUp playFriend = Panel<PlayWithFriendPopUp>("Play With Friend PopUp", true);
		InviteFriendPopUp invite = Panel<InviteFriendPopUp>("Invite Friend PopUp", true);
		NewVersionPopup newVersion = Panel<NewVersionPopup>("New Version PopUp", true);
		FailedPurchasePopup failedPurchase = Panel<FailedPurchasePopup>("Failed Purchase PopUp", true);
		AntihackPopup antihack = Panel<AntihackPopup>("Antihack PopUp", true, true);
		Panel<MessagePopup>("Message PopUp", true, true);
		Panel<BuyConfirmation>("Buy Confirmation PopUp", true, true);
		Panel<StartPvPMatchPopUp>("Start PvP Match PopUp", true, true);
		Panel<BuyPopUpScreen>("Buy PopUp", true, true);
		// Three plain help popups declared on one line, later handed to the multiplayer, upgrade
		// and market panels.
		PopUp helpMultiplayer = Panel<PopUp>("Multiplayer Help PopUp", true), helpUpgrade = Panel<PopUp>("Upgrade Help PopUp", true), helpMarket = Panel<PopUp>("Market Help PopUp", true);
		menu.currentPanel = P(loading);
		menu.panels = panels;
		// The GameObject form, for the fields typed GameObject: the promotions and the shop.
		GameObject loadingPopupGO = loadingPopup.gameObject;

		// Managers' references into the scene.
		version.versionPopup = newVersion;
		store.failedVerification = failedPurchase;
		// P and Pop fetch the CustomPanel or CustomPopUp on the same GameObject as the screen
		// script.
		login.customizeShieldPanel = P(customize); login.homePanel = P(home); login.dailyRewardPanel = P(daily); login.loadingPopup = loadingPopup;
		login.managerCreationPopup = Pop(nickname); login.teamCreationPopup = Pop(teamCreation); login.termsAndConditionsPopup = Pop(terms);
		login.registerFacebookUserPopup = Pop(facebookPopup);

		// Bars: six main menu buttons (home, single, multi, album, store, news), each with its underline.
		foreach (string b in new[] { "Home", "Singleplayer", "Multiplayer", "Album", "Store", "News" })
		{
			// Each button calls a method built from its label, e.g. "GoToHomePanel" or
			// "GoToSingleplayerPanel", and is added to mainMenuButtons in the array's order.
			GameObject button = Button("Button - " + b, bars.transform, barsPanel, "GoTo" + b + "Panel").gameObject;
			// The underline is a plain sprite child of its button.
			Make("Sprite - Line", button.transform).AddComponent<UISprite>();
			barsPanel.mainMenuButtons.Add(button);
		}
		barsPanel.sectionColor = Add<UISprite>("Section Color", bars.transform).gameObject;
		barsPanel.sectionName = Make("Section Name", bars.transform);
		barsPanel.sectionNameLabel = Add<UILabel>("Label - Section Name", barsPanel.sectionName.transform);
		barsPanel.helpButton = Add<UIButton>("Button - Help", bars.transform).gameObject;
		Add<UISprite>("Sprite - Help", barsPanel.helpButton.transform);
		// The background is the sprite created right after the UI root.
		barsPanel.screenBackground = background;
		// The six panel fields follow the same order as the six buttons.
		barsPanel.homePanel = P(home); barsPanel.singleplayerPanel = P(league); barsPanel.multiplayerPanel = P(multiplayer);
		barsPanel.albumPanel = P(album); barsPanel.storePanel = P(shop); barsPanel.newsPanel = P(news);
		top.profilePanel = profile; top.shopPanel = P(shop);

		// Loading panel, with its looping background and ball.
		loading.loginPanel = P(loginScreen); loading.homePanel = P(home); loading.singleplayerPanel = P(league); loading.multiplayerPanel = P(multiplayer);
		// The loading screen can hand over to login, home, single player, multiplayer, first
		// envelope, daily reward or antihack.
		loading.firstEnvelopPanel = P(firstEnvelop); loading.dailyRewardPanel = P(daily); loading.antihackPanel = P(antihack);
		Parallax parallax = Add<Parallax>("Parallax", loading.transform);
		// Parallax speed set to 20, scrolling two background textures.
		parallax.speed_ = 20f;
		// Each texture is a fresh 64 by 4 Texture2D.
		for (int i = 0; i < 2; i++) Add<UITexture>("Texture - Background " + i, parallax.transform).mainTexture = new Texture2D(64, 4);
		BallSwap ball = Add<UISprite>("Sprite - Ball", loading.transform).gameObject.AddComponent<BallSwap>();
		// Three sprite names for BallSwap, with timeToSwap set to 0.2.
		ball.spriteNames = new List<string> { "ball_1", "ball_2", "ball_3" };
		ball.timeToSwap = 0.2f;
		AnimtationRingHandler ring = Add<UISprite>("Sprite - Ring", loading.transform).gameObject.AddComponent<AnimtationRingHandler>();
		// The ring goes from width 100 to 300, starting at full alpha, and animates when enabled.
		ring.startWidth = 100; ring.endWidth = 300; ring.startAlpha = 1f; ring.animateOnEnable = true;

		// Login panel and the sign-in popups.
		loginScreen.panelManagerCreation = Pop(nickname); loginScreen.loadingPopUp = loadingPopup; loginScreen.emailLoginPopup = Pop(emailPopup);
		loginScreen.loginOptions = Make("Login Options", loginScreen.transform);
		// Only the guest button is kept in a field; the email and Facebook buttons are just wired
		// to their methods.
		loginScreen.guestButton = Button("Button - Guest", loginScreen.loginOptions.transform, loginScreen, "GuestLogin").gameObject;
		Button("Button - Email", loginScreen.loginOptions.transform, loginScreen, "EmailLogin");
		Button("Button - Facebook", loginScreen.loginOptions.transform, loginScreen, "FacebookLogin");
		// The auto-login group sits beside the login options and carries the progress label.
		loginScreen.autoLogin = Make("Auto Login", loginScreen.transform);
		loginScreen.labelProgress = Add<UILabel>("Label - Progress", loginScreen.autoLogin.transform);
		emailPopup.registerUserPopup = Pop(registerPopup); emailPopup.loadingPanel = loadingPopup;
		// Sign Up is a Transition button whose target is the register popup, not an event handler.
		emailPopup.buttonSignUp = Transition("buttonSignUp", emailPopup.transform, Pop(registerPopup));
		registerPopup.inputUsername = Add<UIInput>("Register - Username", registerPopup.transform);
		registerPopup.inputPassword = Add<UIInput>("Register - Password", registerPopup.transform);
		registerPopup.inputPasswordConfirmation = Add<UIInput>("Register - Password Confirmation", registerPopup.transform);
		registerPopup.loadingPopup = loadingPopup; registerPopup.termsAndConditionsPopup = Pop(terms); registerPopup.managerCreationPopup = Pop(nickname);
		facebookPopup.termsAndConditionsPopup = Pop(terms); facebookPopup.managerCreationPopup = Pop(nickname);
		terms.termsFilename = "TermsAndConditions";
		terms.termsPage0 = Make("Page 0", terms.transform);
		terms.termsAndConditionsLabelPage0 = Add<UILabel>("Label - Terms", terms.termsPage0.transform);
		// Page 1 starts inactive while page 0 is active; each page has its own label with the same
		// name.
		terms.termsPage1 = Make("Page 1", terms.transform, false);
		terms.termsAndConditionsLabelPage1 = Add<UILabel>("Label - Terms", terms.termsPage1.transform);
		nickname.panelTeamCreation = Pop(teamCreation);
		nickname.inputNickname = Add<UIInput>("inputNickname", nickname.transform);
		nickname.labelNickNameFeedback = Add<UILabel>("labelNickNameFeedback", nickname.transform);
		nickname.buttonAcceptNickName = Button("buttonAcceptNickName", nickname.transform, nickname, "AcceptButton");
		// The accept button is built disabled, as is the team creation accept button below.
		nickname.buttonAcceptNickName.isEnabled = false;
		teamCreation.customizeShieldPanel = P(customize);
		teamCreation.inputTeamName = Add<UIInput>("inputTeamName", teamCreation.transform);
		teamCreation.buttonAccept = Button("buttonAccept", teamCreation.transform, teamCreation, "Accept");
		teamCreation.buttonAccept.isEnabled = false;
		// Eleven popups each get a Back button with a ButtonState sprite; the other popups get
		// none here.
		foreach (Component c in new Component[] { emailPopup, registerPopup, facebookPopup, terms, detail, recover, funds, invite, invalidExchange, playFriend, failedPurchase })
			BackButton(c.transform);

		// Customize shield: the shield being edited and its pickers; each picker's child 1 holds the scroll view whose child 0 is the grid.
		customize.customizeShield = Add<Shield>("Shield", customize.transform);
		// After the shield is created, its four pickers are built; the title label must be added
		// before the scroll view so that the scroll view is child 1.
		customize.firstEnvelopPanel = P(firstEnvelop);
		// Shape pickers load an outline texture for each element; the symbol pickers pass no
		// outline path, so they get none.
		Elements(Picker<ShapeTopPopUp>("Shape Top PopUp", customize.transform), Shield.TopShapePath, "ShapeUp", Shield.TopOutlinePath, "OutlineUp");
		Elements(Picker<ShapeBotPopUp>("Shape Bot PopUp", customize.transform), Shield.BotShapePath, "ShapeDown", Shield.BotOutlinePath, "OutlineDown");
		Elements(Picker<SymbolTopPopUp>("Symbol Top PopUp", customize.transform), Shield.TopSymbolPath, "Crown");
		Elements(Picker<SymbolMidPopUp>("Symbol Mid PopUp", customize.transform), Shield.MidSymbolPath, "Detail");
		// The two pattern popups use the top or bottom pattern paths and colour positions, chosen
		// by the last argument.
		PatternPopUp("Pattern Top PopUp", customize.transform, true);
		PatternPopUp("Pattern Bot PopUp", customize.transform, false);
		// Looked up by name, so these six strings must match the names given above; a missing name
		// makes Find return null and .gameObject throw.
		GameObject[] pickers = new[] { "Shape Top PopUp", "Shape Bot PopUp", "Pattern Top PopUp", "Pattern Bot PopUp", "Symbol Top PopUp", "Symbol Mid PopUp" }
			.Select(n => customize.transform.Find(n).gameObject).ToArray();
		foreach (GameObject picker in pickers)
		{
			// The button name drops " PopUp", e.g. "Shape Top PopUp" gives "Button - Shape Top".
			SwapPanels swap = Add<UIButton>("Button - " + picker.name.Replace(" PopUp", ""), customize.transform).gameObject.AddComponent<SwapPanels>();
			// Each swap button enables its own picker and disables the other five, so at most one
			// picker is open after any click.
			swap.toDisable = pickers.Where(p => p != picker).ToArray();
			swap.toEnable = picker;
		}
		// The crest texture's size; the placeholder art is sampled to it.
		ShieldTextureGenerator.Instance.shieldWidth = 300; ShieldTextureGenerator.Instance.shieldHeight = 300;
		// The profile panel's only wiring here is this transition into the customize shield panel.
		Transition("Button - Customize Shield", profile.transform, P(customize));

		// Home, with its start-up popups.
		home.panelStartLeague = P(startLeague); home.panelContinueLeague = P(league); home.panelMultiplayer = P(multiplayer);
		// Home reaches the same panels as the bars, plus start league and the daily reward popup.
		home.panelAlbum = P(album); home.panelStore = P(shop); home.panelNews = P(news); home.popUpDailyReward = Pop(daily);
		// The tutorial and every start-up popup below are created inactive under home.
		home.menuTutorial = Add<MenuTutorialsPopup>("Menu Tutorial", home.transform, false);
		home.seasonCompensationPopUp = Add<SeasonCompensationPopUp>("Season Compensation PopUp", home.transform, false).gameObject;
		home.ratePanelPopUp = Make("Rate PopUp", home.transform, false);
		home.androidSeptemberGiftPopUp = Make("Android September Gift PopUp", home.transform, false);
		home.christmasNewUserPromotionPopUp = Add<UserChristmasGiftPromotionPopUp>("User Christmas Gift PopUp", home.transform, false).gameObject;
		// Each promotion popup gets a notificator with its promotion key and the loading popup's
		// GameObject.
		Promotion(home.christmasNewUserPromotionPopUp, "userChristmasGift", loadingPopupGO);
		home.christmasOffersPromotionPopUp = Add<OffersChristmasPromotionPopUp>("Offers Christmas PopUp", home.transform, false).gameObject;
		Promotion(home.christmasOffersPromotionPopUp, "offersChristmas", loadingPopupGO);
		home.christmasOffersPromotionPopUp.GetComponent<OffersChristmasPromotionPopUp>().shopPanel = P(shop);
		FacebookAccess.FacebookRequestPopup requests = Add<FacebookAccess.FacebookRequestPopup>("Facebook Requests PopUp", home.transform, false);
		home.facebookRequestsPopUp = requests.gameObject;
		// The request item prefab has a sprite and the item script; its accept, delete and reply
		// buttons are children in two groups.
		requests.requestItemPrefab = Prefab("FB Request Item", typeof(UISprite), typeof(FBRequestItem));
		FBRequestItem requestItem = requests.requestItemPrefab.GetComponent<FBRequestItem>();
		requestItem.requestButtons = Make("Request Buttons", requestItem.transform);
		Add<UIButton>("Button - Accept", requestItem.requestButtons.transform);
		Add<UIButton>("Button - Delete", requestItem.requestButtons.transform);
		requestItem.replyButtons = Make("Reply Buttons", requestItem.transform);
		Add<UIButton>("Button - Reply", requestItem.replyButtons.transform);
		// Three textures are appended to the manager's existing list, numbered 1 to 3.
		for (int i = 1; i <= 3; i++) homePlayers.playerTextures.Add(Add<UITexture>("Texture - Player " + i, home.transform));
		// Four inactive step labels under the home tutorial.
		home.menuTutorial.menuSteps = Steps(home.menuTutorial, 4);
		home.fbRequestsAmountGO = Make("FB Requests Amount", home.transform, false);
		home.fbRequestsAmountLabel = Add<UILabel>("Label - FB Requests Amount", home.fbRequestsAmountGO.transform);

		// Daily reward: six reward tiles under one parent.
		daily.panelHomeScreen = P(home); daily.loadingPopup = loadingPopup;
		// Six reward tiles go under this parent, and the collect button calls ContinueButton on
		// the daily reward screen.
		daily.transformRewards = Make("Rewards", daily.transform).transform;
		daily.buttonCollect = Add<UIButton>("buttonCollect", daily.transform);
		daily.buttonCollect.onClick.Add(new EventDelegate(daily, "ContinueButton"));
		for (int i = 1; i <= 6; i++) Add<DailyRewardItem>("Reward " + i, daily.transformRewards);

		// League: start screen with three reward cards, and the single-player panel with its map, week bar, table and popups.
		startLeague.panelContinueLeague = P(league); startLeague.loadingPopup = loadingPopup;
		// Three reward cards; each is a full album card with extra Shadow and Tick sprites, and
		// each click calls SelectReward.
		startLeague.items = Enumerable.Range(1, 3).Select(i => RewardCard("Reward " + i, startLeague.transform)).ToList();
		foreach (AlbumCardItem item in startLeague.items) item.GetComponent<UIButton>().onClick.Add(new EventDelegate(startLeague, "SelectReward"));
		WeekBarHandler weeks = Add<WeekBarHandler>("Week Bar", league.transform);
		weeks.selectedNumberColor = ColorManager.UIYellow; weeks.disabledNumberColor = ColorManager.UITabButtonDeselected;
		// The label count comes from the cloud functions' LeagueWeeks; indexing with i - 1 reaches
		// the label just added only while weekNumbers starts empty.
		for (int i = 1; i <= Parse.Server.CloudFunctions.LeagueWeeks; i++)
		{
			weeks.weekNumbers.Add(Add<UILabel>("Label - Week " + i, weeks.transform));
			weeks.weekNumbers[i - 1].text = i.ToString();
		}
		league.divisionCircle = Add<TopBarDivisionCircle>("Division Circle", league.transform);
		// The play button calls OnPlayClicked on the single-player panel.
		Add<CustomButton>("Button - Play", league.transform).onClick.Add(new EventDelegate(league, "OnPlayClicked"));
		Transform table = Add<UIGrid>("Table", league.transform).transform;
		// One TeamItem row per league team under the table grid, each with the same user colour.
		league.teamItems = Enumerable.Range(1, Parse.Server.CloudFunctions.LeagueTeams).Select(i => Add<TeamItem>("Team " + i, table)).ToList();
		foreach (TeamItem row in league.teamItems) row.colorUser = ColorManager.UIYellow;
		CheckRewardPopUp checkReward = Add<CheckRewardPopUp>("Check Reward PopUp", league.transform, false);
		// The check reward popup starts inactive and shows one album card.
		checkReward.itemReward = Card("itemReward", checkReward.transform);
		CustomButton prize = Add<CustomButton>("Button - Prize", league.transform);
		// The prize button is a Toggle whose comp is the check reward popup, with toggleCurrent
		// set.
		prize.buttonType = CustomButton.Type.Toggle; prize.comp = checkReward.gameObject; prize.toggleCurrent = true;
		// The end league popup is stored both in a local and on the league panel.
		EndLeaguePopup endLeague = league.endLeaguePopup = Add<EndLeaguePopup>("End League PopUp", league.transform, false);
		// Each Layout call makes an inactive child named after a GameObject field of the popup and
		// fills that field; the widget children are named after their fields and typed by them.
		Layout(endLeague, "LevelStay_small", "currentDivisionSprite_small_stay", "currentDivisionLabel_small_stay");
		Layout(endLeague, "LevelStay_large", "currentDivisionSprite_large_stay");
		Layout(endLeague, "LevelProgress_small", "currentDivisionSprite_small", "nextDivisionSprite_small", "currentDivisionLabel_small", "nextDivisionLabel_small");
		Layout(endLeague, "LevelProgress_medium", "currentDivisionSprite_medium", "nextDivisionSprite_medium", "currentDivisionLabel_medium");
		Layout(endLeague, "LevelProgress_large", "currentDivisionSprite_large", "nextDivisionSprite_large");
		Layout(endLeague, "gameObjectOnlyMoney", "labelMoneyOnlyMoney", "labelLigaPointsOnlyMoney");
		// Layout returns the layout's transform, so the album card lands inside that layout.
		endLeague.albumCardOnlyPlayer = Card("albumCardOnlyPlayer", Layout(endLeague, "gameObjectOnlyPlayer"));
		endLeague.albumCardAll = Card("albumCardAll", Layout(endLeague, "gameObjectAll", "labelMoneyAll", "labelLigaPointsAll"));
		// The new league button opens the start league panel.
		Transition("Button - New League", endLeague.transform, P(startLeague));
		Transform map = Make("Map", league.transform).transform;
		// Places and roads share one order counter: place 3-1 takes order 1, road 2 and place 3-2
		// take 2 and 3, and so on, giving twelve places on odd orders and eleven roads on even
		// orders, up to place 1-4 with divisionCode 14 and order 23.
		for (int division = 3, order = 1; division >= 1; division--)
			for (int level = 1; level <= 4; level++)
			{
				if (order > 1) Add<UISprite>("Road " + order, map).gameObject.AddComponent<MapChunk>().order = order++;
				MapPlace place = Add<UISprite>("Place " + division + "-" + level, map).gameObject.AddComponent<MapPlace>();
				place.divisionCode = division * 10 + level;
				place.order = order++;
			}

		// Prematch: the selection album is a direct child; five colour slots with their match cards; power-up slots and pickers.
		prematch.selectionPopUp = Album("Selection Album", prematch.transform, true, detail, loadingPopup).gameObject;
		// Hidden only after Album has added its children and set its fields.
		prematch.selectionPopUp.SetActive(false);
		// The start button calls OnStartMatchClicked on the prematch screen.
		prematch.buttonStart = Button("buttonStart", prematch.transform, prematch, "OnStartMatchClicked");
		prematch.recoverPopUp = recover.gameObject;
		prematch.menuTutorial = Add<MenuTutorialsPopup>("Menu Tutorial", prematch.transform, false);
		// Three inactive step labels for the alignment tutorial.
		prematch.menuTutorial.alignmentSteps = Steps(prematch.menuTutorial, 3);
		// One slot per colour, in the Colors order, each a button that calls
		// OnPlayerSelectionClicked on the prematch screen.
		PlayerMatchCard[] slots = Colors.Select(c => Slot(c, prematch.transform)).ToArray();
		prematch.red = slots[0]; prematch.blue = slots[1]; prematch.yellow = slots[2]; prematch.purple = slots[3]; prematch.green = slots[4];
		// All three power-up popups start inactive and get the prematch screen.
		UsePowerUpPopUp usePowerUp = Add<UsePowerUpPopUp>("Use PowerUp PopUp", prematch.transform, false);
		UsePowerUpGoalkeeperPopUp useGoalkeeper = Add<UsePowerUpGoalkeeperPopUp>("Use PowerUp Goalkeeper PopUp", prematch.transform, false);
		UsePowerUpTeamPopUp useTeam = Add<UsePowerUpTeamPopUp>("Use PowerUp Team PopUp", prematch.transform, false);
		usePowerUp.prematchScreen = prematch; useGoalkeeper.prematchScreen = prematch; useTeam.prematchScreen = prematch;
		// Only red, blue, yellow and purple get PowerUpItemHandlers; green uses the goalkeeper
		// handler built next.
		PowerUpItemHandler[] powerUps = Colors.Take(4).Select(c => PowerUps(c, prematch.transform, usePowerUp)).ToArray();
		prematch.redPowerUpItemHandler = powerUps[0]; prematch.bluePowerUpItemHandler = powerUps[1];
		prematch.yellowPowerUpItemHandler = powerUps[2]; prematch.purplePowerUpItemHandler = powerUps[3];
		prematch.greenPowerUpItemHandler = Add<PowerUpGoalkeeperItemHandler>("PowerUps Green", prematch.transform);
		prematch.greenPowerUpItemHandler.usePowerUpGoalkeeperPopUp = useGoalkeeper;
		// The team power-ups get their own handler and popup.
		prematch.teamPowerUpItemHandler = Add<PowerUpTeamHandler>("PowerUps Team", prematch.transform);
		prematch.teamPowerUpItemHandler.usePowerUpTeamPopUp = useTeam;

		// Album, the player detail popup, upgrade and market panels, and the recover popup with one drink per sticker tier.
		Album(null, album.transform, false, detail, loadingPopup);
		// Without a name, Album reuses the AlbumScreen already on the album panel instead of
		// adding a new child.
		detail.album_item = Card("album_item", detail.transform);
		detail.item = Card("item", detail.transform);
		// The detail popup can open the upgrade panel, the market and the recover popup, and keeps
		// the album screen.
		detail.upgradePlayerPanel = P(upgrade); detail.screenPlayerMarket = market; detail.recoverEnergyGO = recover.gameObject; detail.albumScreen = album;
		upgrade.actual_level_player_ = Card("actual_level_player_", upgrade.transform);
		upgrade.nextLevelPlayer = Make("nextLevelPlayer", upgrade.transform);
		upgrade.next_player_level_ = Card("next_player_level_", upgrade.nextLevelPlayer.transform);
		// Upgrade and market both use the insufficient funds popup, each with its own help popup.
		upgrade.helpPopUp = helpUpgrade; upgrade.insufficientFunds = Pop(funds);
		market.buyItem = Card("buyItem", market.transform);
		market.sellItem = Card("sellItem", market.transform);
		market.invalidOperationPanel = invalidExchange; market.helpPopUp = helpMarket; market.insufficientFunds = Pop(funds);
		// The tier order here maps drinks and sticker packs to their bronze, silver, gold and
		// platinum fields.
		string[] tiers = { "bronze", "silver", "gold", "platinum" };
		// Each drink is an inactive StoreItem named and keyed by its id, e.g. "bronze_isotonic".
		GameObject[] drinks = tiers.Select(t => Item(t + "_isotonic", recover.transform, false).gameObject).ToArray();
		recover.useButton = Button("useButton", recover.transform, recover, "UseEnergyDrink").gameObject;
		recover.buyButton = Button("buyButton", recover.transform, recover, "BuyEnergyDrink").gameObject;
		recover.changeButton = Button("changeButton", recover.transform, recover, "ChangePlayer").gameObject;
		recover.requestButton = Button("requestButton", recover.transform, recover, "FBRechargeRequest").gameObject;
		recover.bronzeIsotonic = drinks[0]; recover.silverIsotonic = drinks[1]; recover.goldIsotonic = drinks[2]; recover.platinumIsotonic = drinks[3];
		// The recommended pack is an inactive tile without stock; only its StoreItem is kept.
		funds.recommendedStoreItem = Tile(Item("Recommended Pack", funds.transform, false), false).storeItem;
		funds.shopPanel = P(shop);

		// Shop: sticker packs carousel, tiles of the store's packs, shield and code redemption.
		GameObject envelops = shop.panelEnvelops = Make("Envelops", shop.transform);
		// The envelopes object is the shop's panelEnvelops and carries the sticker shop manager.
		StickerShopManager stickers = envelops.AddComponent<StickerShopManager>();
		stickers.grid = Make("Grid", envelops.transform);
		stickers.grid.AddComponent<UIGrid>();
		stickers.grid.AddComponent<UICenterOnChild>();
		// The index and tier give both names: index 0 with "bronze" gives "0. Bronze Sticker Pack"
		// and pack id "envelop_bronze".
		GameObject[] packs = tiers.Select((t, i) => StickerPack(i + ". " + char.ToUpper(t[0]) + t.Substring(1) + " Sticker Pack", "envelop_" + t, stickers.grid.transform)).ToArray();
		stickers.bronzeStickerPack = packs[0]; stickers.silverStickerPack = packs[1]; stickers.goldStickerPack = packs[2]; stickers.platinumStickerPack = packs[3];
		// One shield tile per team id, each pack id being "shield_" plus the team.
		shop.panelShields = Tiles("Shields", shop.transform, Teams.Select(t => "shield_" + t), false);
		// Only the improves tab shows stock.
		shop.panelImproves = Tiles("Improves", shop.transform, "boost_attack boost_defense boost_goalkeeper boost_attack_team boost_defense_team boost_all_team bronze_isotonic silver_isotonic gold_isotonic platinum_isotonic".Split(' '), true);
		// Five pack ids get a store prefix, and the sixth id is added without it.
		shop.panelCurrencies = Tiles("Currencies", shop.transform, new[] { "llppack01", "llppack02", "llppack04", "billpack01", "billpack02" }.Select(p => "com.eldalix.laligapuzzle." + p).Concat(new[] { "pack10coins_withBills" }), false);
		shop.loadingPopUp = loadingPopupGO;
		shop.panelCodes = Make("Codes", shop.transform, false);
		// The codes panel starts hidden, with its own scroll view and grid.
		shop.scrollviewCodes = Scroll("Scroll View - Codes", shop.panelCodes.transform);
		shop.gridRedeemCode = Add<UIGrid>("Grid - Codes", shop.scrollviewCodes.transform).gameObject;
		// Twenty code rows; each redeem button sits in a Container child and calls
		// ShowRedeemCodePopUp on the shop.
		for (int i = 1; i <= 20; i++)
		{
			RedeemCodeItem code = Add<RedeemCodeItem>("Code " + i, shop.gridRedeemCode.transform);
			code.buttonRedeem = Button("Button - Redeem", Make("Container", code.transform).transform, shop, "ShowRedeemCodePopUp");
		}
		shop.panelRedeemCode = Make("Redeem Code", shop.transform, false);
		shop.inputCode = Add<UIInput>("Input - Code", shop.panelRedeemCode.transform);
		shop.panelGetCodeShield = Make("Get Code Shield", shop.transform, false);
		shop.gridRedeemShield = Add<UIGrid>("Grid - Shields", shop.panelGetCodeShield.transform).gameObject;
		shop.buttonRedeemShield = Button("buttonRedeemShield", shop.panelGetCodeShield.transform, shop, "RedeemCodeShield");
		// Only the first twenty of the twenty-three team ids get redeemable shield buttons.
		foreach (string team in Teams.Take(20))
		{
			RedeemShieldItem shield = Add<UIButton>(team, shop.gridRedeemShield.transform).gameObject.AddComponent<RedeemShieldItem>();
			// The sprite name is the bare team id.
			shield.shieldSpriteName = team;
		}
		shop.panelGetCodeReward = Make("Get Code Reward", shop.transform, false);
		shop.spriteRewardCodeGetReward = Add<UISprite>("spriteRewardCodeGetReward", shop.panelGetCodeReward.transform);
		shop.panelError = Make("Error", shop.transform, false);
		shop.labelError = Add<UILabel>("labelError", shop.panelError.transform);

		// Multiplayer, ranking, the multiplayer prematch, friends.
		multiplayer.multiplayerItemPrefab = Prefab("Multiplayer Match Item", typeof(UISprite), typeof(UIButton), typeof(MultiplayerActiveMatchItem), typeof(ActiveMatchItem));
		// The prefab carries the item components; the two time-left sliders are its children.
		MultiplayerActiveMatchItem matchItem = multiplayer.multiplayerItemPrefab.GetComponent<MultiplayerActiveMatchItem>();
		foreach (string side in new[] { "My", "Other" })
		{
			UISlider slider = Add<UISlider>("slider" + side + "TimeLeft", matchItem.transform);
			slider.foregroundWidget = Add<UISprite>("Foreground", slider.transform);
			// Assigned by reflection as "sliderMyTimeLeft" and "sliderOtherTimeLeft"; GetField
			// returns null for a missing public field, and SetValue on that would throw.
			typeof(MultiplayerActiveMatchItem).GetField("slider" + side + "TimeLeft").SetValue(matchItem, slider);
		}
		multiplayer.grid = Add<UIGrid>("Grid", multiplayer.transform);
		multiplayer.pool = Make("Pool", multiplayer.transform, false);
		multiplayer.panelPrematchMultiplayer = P(prematchMulti); multiplayer.rankingPanel = P(ranking); multiplayer.playWithFriendsPanel = P(friends);
		multiplayer.helpPopUp = helpMultiplayer;
		// The slot prefab is stored on the ranking screen and kept in a local to add its two
		// shield sprites.
		GameObject slotPrefab = ranking.rankingSlotPrefab = Prefab("Ranking Slot", typeof(UISprite), typeof(RankingSlot));
		RankingSlot rankingSlot = slotPrefab.GetComponent<RankingSlot>();
		rankingSlot.divisionShield = Add<UISprite>("divisionShield", slotPrefab.transform).gameObject;
		rankingSlot.officialShield = Add<UISprite>("officialShield", slotPrefab.transform).gameObject;
		ranking.globalRankingButton = Add<UIButton>("Button - Global", ranking.transform).gameObject;
		ranking.friendsRankingButton = Add<UIButton>("Button - Friends", ranking.transform).gameObject;
		ranking.myRankingButton = Add<UIButton>("Button - Mine", ranking.transform).gameObject;
		// Each ranking list is a scroll view with its own grid child.
		ranking.globalRankingList = RankingList("Global Ranking", ranking.transform);
		ranking.friendsRankingList = RankingList("Friends Ranking", ranking.transform);
		ranking.myRankingList = RankingList("My Ranking", ranking.transform);
		Add<UIDragScrollView>("Drag Scroll View", ranking.transform);
		prematchMulti.panelPrematch = P(prematch);
		// Ten cards set by reflection, e.g. "myRedPlayer" through "otherGreenPlayer"; each field
		// name must exist on the screen.
		foreach (string side in new[] { "my", "other" })
			foreach (string c in Colors)
				typeof(PreMatchMultiplayerScreen).GetField(side + c + "Player").SetValue(prematchMulti, Card(side + c + "Player", prematchMulti.transform));
		prematchMulti.labelCount = Add<UILabel>("Label - Count", Make("Count", prematchMulti.transform, false).transform);
		// The friend item prefab gets a FriendItem with a division sprite and label, and is shared
		// by the friends screen and the invite popup.
		GameObject friendPrefab = FriendRow(Prefab("Friend Item", typeof(UISprite), typeof(UIButton), typeof(ModifyUISpriteSizePerScreen))).gameObject;
		ModifyUISpriteSizePerScreen size = friendPrefab.GetComponent<ModifyUISpriteSizePerScreen>();
		// All four aspect ratios get width 600, the same value as the invite popup's width.
		size.width16_9 = size.width16_10 = size.width4_3 = size.width3_2 = 600;
		friends.friend_prefab = friendPrefab;
		// The play-with-friend popup shows a friend row on a plain child, not on a prefab clone.
		playFriend.friendItem = FriendRow(Make("Friend", playFriend.transform));
		playFriend.panelFriendProfile = P(friendProfile);
		friends.friend_grid = Add<UIGrid>("Grid", friends.transform).gameObject;
		friends.playWithFriendPopUp = Pop(playFriend); friends.scriptPlayWithFriendPopUp = playFriend;
		friends.inviteFriendPopup = Pop(invite); friends.loadingPopUp = loadingPopup;
		invite.friendPrefab = friendPrefab;
		invite.inputFriendName = Add<UIInput>("inputFriendName", invite.transform);
		// The name input calls OnInputChange on change, and the invite button calls
		// OnSearchButtonClicked.
		invite.inputFriendName.onChange.Add(new EventDelegate(invite, "OnInputChange"));
		invite.buttonInvite = Button("buttonInvite", invite.transform, invite, "OnSearchButtonClicked");
		invite.transformGrid = Add<UIGrid>("Grid", invite.transform).transform;
		invite.width = 600;
		// The friend profile gets the cached album card prefab, the same one the album grids use.
		friendProfile.cardItemPrefab = CardPrefab();

		// News: rows made from a prefab whose delete button is a direct child.
		news.prefabNews = Prefab("News Item", typeof(UISprite), typeof(NewsItem));
		// The news grid sits inside its scroll view, and the pool starts inactive.
		news.scrollView = Scroll("Scroll View", news.transform);
		news.gridGameObject = Add<UIGrid>("Grid", news.scrollView.transform).gameObject;
		news.poolGameObject = Make("Pool", news.transform, false);

		// Achievements: a row per achievement, its title, description and the achieved mark.
		achievements.prefabAchievement = Prefab("Achievement Item");
		// The achievement prefab is built with no components of its own, just these three
		// children, the achieved sprite named "achieved".
		Add<UILabel>("labelTitle", achievements.prefabAchievement.transform);
		Add<UILabel>("labelDescription", achievements.prefabAchievement.transform);
		Add<UISprite>("spriteAchieved", achievements.prefabAchievement.transform).spriteName = "achieved";
		achievements.grid = Add<UIGrid>("Grid", Scroll("Scroll View", achievements.transform).transform);

		// First envelope and the 3-D envelope scene: camera, animator, box meshes, spotlights and the five cards.
		firstEnvelop.home_panel_ = P(home);
		// The envelope scene is a separate root outside the UI root, so the final fill reaches it
		// too.
		GameObject envelopRoot = Root("Envelop Animation");
		envelopRoot.AddComponent<RepositionGameobjetToZero>();
		EnvelopAnimationManager envelop = envelopRoot.AddComponent<EnvelopAnimationManager>();
		envelop.ui_root_3d_ = Make("UI Root 3D", envelopRoot.transform);
		Transform scene3d = envelop.ui_root_3d_.transform;
		envelop.envelop_animator_ = Add<Animator>("Envelop", scene3d);
		// The animator's state is set to the hash of "Base Layer.Idle".
		envelop.envelop_animator_.currentState = Animator.StringToHash("Base Layer.Idle");
		envelop.envelop_animator_.gameObject.AddComponent<OpenEnvelopAudioHandler>();
		// Camera and open button are active; the stop button starts inactive.
		envelop.envelop_camara_ = Add<Camera>("Envelop Camera", scene3d);
		envelop.open_button_ = Add<UIButton>("Button - Open", scene3d).gameObject;
		envelop.stop_button_ = Add<UIButton>("Button - Stop", scene3d, false).gameObject;
		// Five cards set by reflection into "card_1_" through "card_5_".
		for (int i = 1; i <= 5; i++) typeof(EnvelopAnimationManager).GetField("card_" + i + "_").SetValue(envelop, Card("Card " + i, scene3d));
		// One box material per sticker tier.
		envelop.bronzeBoxMaterial = new Material((Shader)null); envelop.silverBoxMaterial = new Material((Shader)null);
		envelop.goldBoxMaterial = new Material((Shader)null); envelop.platinumBoxMaterial = new Material((Shader)null);

		// Widget fields that only need to exist, and the null GameObject fields, get fresh children.
		foreach (GameObject r in roots)
			foreach (MonoBehaviour mb in r.GetComponentsInChildren<MonoBehaviour>(true))
				if (mb.GetType().Assembly == typeof(MenuManager).Assembly && !(mb is CustomButton || mb is ButtonState || mb is BallSwap || mb is ModifyUISpriteSizePerScreen))
					SceneTools.Fill(mb);
	}

	/// <summary>
	/// Thin wrappers over SceneTools, active by default, so the calls in Build stay short.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, bool active = true) { return SceneTools.Make(name, parent, active); }
	static T Add<T>(string name, Transform parent, bool active = true) where T : Component { return SceneTools.Add<T>(name, parent, active); }
	/// <summary>
	/// P and Pop look up the panel or popup component on the same GameObject as the given
	/// component.
	/// </summary>
	static CustomPanel P(Component c) { return c.GetComponent<CustomPanel>(); }
	static CustomPopUp Pop(Component c) { return c.GetComponent<CustomPopUp>(); }

	static GameObject Root(string name)
	{
		GameObject go = Make(name);
		// Registered so the final fill pass in Build reaches the root and all its children.
		roots.Add(go);
		return go;
	}

	/// The sounds' manager with a named clip in each of its sound fields.
	public static AudioManager Sounds(AudioManager audio)
	{
		// Every public field of type MyAudioClip gets a new clip whose name is the field name, and
		// the looped source list starts empty.
		audio.LoopedAudioSource = new List<AudioSource>();
		foreach (var f in typeof(AudioManager).GetFields().Where(f => f.FieldType == typeof(MyAudioClip)))
			f.SetValue(audio, new MyAudioClip { clip = new AudioClip { name = f.Name } });
		return audio;
	}

	/// A manager on its own root, kept across loads as the game's persistent services are.
	static T Keep<T>(string name = null) where T : Component
	{
		// Named after the type unless a name is given; the root is registered like every other
		// root.
		T c = Root(name ?? typeof(T).Name).AddComponent<T>();
		Object.DontDestroyOnLoad(c.gameObject);
		return c;
	}

	/// One backend's initialiser with the game's ParseManager, inactive until VersionManager picks it.
	static GameObject ParseBackend(string name, VersionManager version)
	{
		// Created inactive under the VersionManager.
		GameObject go = Make(name, version.transform, false);
		go.AddComponent<Parse.ParseInitializeBehaviour>();
		go.AddComponent<ParseManager>();
		return go;
	}

	/// A panel (or popup) under the UI root: its CustomPanel/CustomPopUp and its script on one GameObject.
	static T Panel<T>(string name, bool popup = false, bool active = false) where T : Component
	{
		GameObject go = Make(name, ui, active);
		// A T that is itself a CustomPanel type gets no extra component; otherwise the object gets
		// a CustomPopUp when popup is set, else a CustomPanel.
		if (!typeof(CustomPanel).IsAssignableFrom(typeof(T))) go.AddComponent(popup ? typeof(CustomPopUp) : typeof(CustomPanel));
		T t = go.AddComponent<T>();
		// Whatever GetComponent<CustomPanel> finds on the object is recorded in panels.
		panels.Add(go.GetComponent<CustomPanel>());
		return t;
	}

	/// A prefab: never woken, only cloned.
	static GameObject Prefab(string name, params Type[] components)
	{
		// Registered through Root so the prefab's components are filled by the final pass.
		GameObject go = Engine.Prefab(Root(name));
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// An album card: widget, button, the units label inside its badge, four stars and the tiredness bars.
	static AlbumCardItem Card(string name, Transform parent)
	{
		GameObject go = Make(name, parent);
		go.AddComponent<UISprite>();
		go.AddComponent<UIButton>();
		AlbumCardItem card = go.AddComponent<AlbumCardItem>();
		// The units label sits inside the Units badge sprite, the first child.
		card.labelUnits = Add<UILabel>("labelUnits", Add<UISprite>("Units", go.transform).transform);
		card.starsParent = Make("Stars", go.transform).transform;
		// Four stars numbered 1 to 4, and ten tiredness bars under the grid.
		for (int i = 1; i <= 4; i++) Add<UISprite>("Star " + i, card.starsParent);
		card.tiredBars = Add<TiredBarHandler>("Tired Bars", go.transform);
		card.tiredBars.grid = Add<UIGrid>("Grid", card.tiredBars.transform);
		for (int i = 1; i <= 10; i++) Add<UISprite>("Bar " + i, card.tiredBars.grid.transform);
		return card;
	}

	/// One layout of the end-of-league popup, holding the widgets it shows.
	static Transform Layout(EndLeaguePopup popup, string layout, params string[] widgets)
	{
		GameObject go = Make(layout, popup.transform, false);
		// The layout's name must be a GameObject field of the popup, and each widget name a field
		// whose type is a Component.
		typeof(EndLeaguePopup).GetField(layout).SetValue(popup, go);
		foreach (System.Reflection.FieldInfo f in widgets.Select(w => typeof(EndLeaguePopup).GetField(w)))
			f.SetValue(popup, Make(f.Name, go.transform).AddComponent(f.FieldType));
		return go.transform;
	}

	/// A friend row: FriendItem with the division sprite and its "DivisionLabel" child.
	static FriendItem FriendRow(GameObject go)
	{
		FriendItem item = go.AddComponent<FriendItem>();
		item.sprite_division = Add<UISprite>("Sprite - Division", go.transform);
		// The division label is a child of the division sprite.
		Add<UILabel>("DivisionLabel", item.sprite_division.transform);
		return item;
	}

	/// The steps of a tutorial overlay, shown one at a time.
	static GameObject[] Steps(MenuTutorialsPopup tutorial, int count)
	{
		// Each step is an inactive label numbered from 1.
		return Enumerable.Range(1, count).Select(i => Add<UILabel>("Step " + i, tutorial.transform, false).gameObject).ToArray();
	}

	/// The album card prefab the grids clone, made once per build.
	static GameObject CardPrefab()
	{
		// The first call builds the card, registers it in roots and returns it through
		// Engine.Prefab; later calls in the same build return the cached object.
		if (cardPrefab != null) return cardPrefab;
		cardPrefab = Card("Album Card Item", null).gameObject;
		roots.Add(cardPrefab);
		return Engine.Prefab(cardPrefab);
	}

	static AlbumCardItem RewardCard(string name, Transform parent)
	{
		AlbumCardItem card = Card(name, parent);
		// Shadow and Tick come after the card's own children, so they are its fourth and fifth
		// children.
		Add<UISprite>("Sprite - Shadow", card.transform);
		Add<UISprite>("Sprite - Tick", card.transform);
		return card;
	}

	/// A prematch slot button named after its colour, with the match card (and its album card) and the empty-slot sprite.
	static PlayerMatchCard Slot(string color, Transform parent)
	{
		// The parent must carry the PrematchScreen, which the slot button calls.
		GameObject button = Button("Button - " + color, parent, parent.GetComponent<PrematchScreen>(), "OnPlayerSelectionClicked").gameObject;
		PlayerMatchCard card = Add<PlayerMatchCard>("NewMatchCard", button.transform);
		// The album card inside the match card starts inactive, and the empty-slot sprite is a
		// sibling of the match card.
		Card("PlayerAlbumCard", card.transform).gameObject.SetActive(false);
		Add<UISprite>("Sprite - NoPlayer", button.transform);
		return card;
	}

	/// Two power-up slots; each sprite's grandparent carries the tween that opens the slot.
	static PowerUpItemHandler PowerUps(string color, Transform parent, UsePowerUpPopUp popup)
	{
		PowerUpItemHandler handler = Add<PowerUpItemHandler>("PowerUps " + color, parent);
		handler.usePowerUpPopUp = popup;
		// Each slot is Slot n, then Background, then the sprite, so the sprite's grandparent is
		// the slot with the TweenPosition.
		UISprite[] sprites = new[] { "1st", "2nd" }.Select(n =>
		{
			GameObject slot = Add<UIWidget>("Slot " + n, handler.transform).gameObject;
			slot.AddComponent<TweenPosition>();
			return Add<UISprite>("Sprite - PowerUp", Add<UIWidget>("Background", slot.transform).transform);
		}).ToArray();
		handler.sprite1stPowerUp = sprites[0]; handler.sprite2ndPowerUp = sprites[1];
		return handler;
	}

	/// An album view: infinite grid of cards in a scroll view, filters and the team selector.
	static AlbumScreen Album(string name, Transform parent, bool selection, AlbumPlayerDetailScreen detail, CustomPopUp loadingPopup)
	{
		// With a name, a new AlbumScreen child is made; with null, the parent's existing
		// AlbumScreen is used.
		AlbumScreen album = name == null ? parent.GetComponent<AlbumScreen>() : Add<AlbumScreen>(name, parent);
		album.isSelectionAlbum = selection;
		album.playerDetailScreen = detail; album.loadingPopup = loadingPopup;
		album.menuTutorial = Add<MenuTutorialsPopup>("Menu Tutorial", album.transform, false);
		album.scrollview = Scroll("Scroll View", album.transform);
		album.infinite_grid_ = album.scrollview.gameObject.AddComponent<InfiniteGrid>();
		// Both albums use the same cached card prefab for their grids.
		album.infinite_grid_.item_prefab = CardPrefab();
		album.teamFilterSelector = Make("Team Filter", album.transform, false);
		album.teamGrid = Add<UIGrid>("Grid - Teams", album.teamFilterSelector.transform);
		// One filter button per team id plus "all", each pointing back at this album.
		foreach (string team in Teams.Concat(new[] { "all" }))
		{
			TeamFilterClicked filter = Add<UIButton>(team, album.teamGrid.transform).gameObject.AddComponent<TeamFilterClicked>();
			filter.albumScreen = album;
			filter.teamId = team;
		}
		// The position, value and level filters are empty inactive objects.
		album.positionFilterSelector = Make("Position Filter", album.transform, false);
		album.valueFilterSelector = Make("Value Filter", album.transform, false);
		album.levelFilterSelector = Make("Level Filter", album.transform, false);
		return album;
	}

	/// A tab of store tiles (button, StoreItem and StoreItemGUI), each named by its pack id.
	static GameObject Tiles(string name, Transform parent, IEnumerable<string> packIds, bool showStock)
	{
		GameObject panel = Make(name, parent, false);
		Transform grid = Add<UIGrid>("Grid", panel.transform).transform;
		foreach (string packId in packIds)
		{
			// Tiles are active StoreItems with a button, named and keyed by their pack id.
			StoreItem item = Item(packId, grid, true);
			item.gameObject.AddComponent<UIButton>();
			Tile(item, showStock);
		}
		return panel;
	}

	/// A tile's labels: name and description, the price and the currency sprites in the objects hidden when an owned shield
	/// shows its equip label (hidden until then), and the stock count.
	static StoreItemGUI Tile(StoreItem item, bool showStock)
	{
		// Price and currency objects sit apart from the equip label, which starts inactive.
		StoreItemGUI gui = item.gameObject.AddComponent<StoreItemGUI>();
		gui.storeItem = item;
		gui.itemName = Add<UILabel>("itemName", item.transform);
		gui.itemDescription = Add<UILabel>("itemDescription", item.transform);
		gui.priceGO = Make("Price", item.transform);
		gui.price = Add<UILabel>("price", gui.priceGO.transform);
		gui.currencyGO = Make("Currency", item.transform);
		gui.realMoneyLabelGO = Make("realMoneyLabel", gui.currencyGO.transform);
		gui.ligaPointsSpriteGO = Make("ligaPointsSprite", gui.currencyGO.transform);
		gui.billsSpriteGO = Make("billsSprite", gui.currencyGO.transform);
		gui.showStock = showStock;
		gui.stockGO = Make("Stock", item.transform);
		gui.stockLabel = Add<UILabel>("stockLabel", gui.stockGO.transform);
		gui.equipLabel = Add<UILabel>("equipLabel", item.transform, false);
		return gui;
	}

	static StoreItem Item(string packId, Transform parent, bool active)
	{
		StoreItem item = Add<StoreItem>(packId, parent, active);
		item.packId = packId;
		// A "shield_" id loses that seven-character prefix, so a shield's sprite is the bare team
		// id; other ids use the whole id.
		item.spriteName = packId.StartsWith("shield_") ? packId.Substring(7) : packId;
		return item;
	}

	/// A sticker pack in the carousel: its StoreItem and, as child 0, the discount badge whose child 0 is the label.
	static GameObject StickerPack(string name, string packId, Transform grid)
	{
		StoreItem item = Item(packId, grid, true);
		// Renamed after Item named it by pack id; packId and spriteName keep the id.
		item.name = name;
		// The discount badge starts inactive and is the pack's first child.
		Add<UILabel>("Label - Discount", Make("Discount", item.transform, false).transform);
		return item.gameObject;
	}

	/// A scroll view with its panel, which the code reads before the scroll view wakes.
	static UIScrollView Scroll(string name, Transform parent)
	{
		UIScrollView scroll = Add<UIScrollView>(name, parent);
		// The panel is a component on the scroll view itself, not a child, so a grid added next is
		// child 0.
		scroll.panel = scroll.gameObject.AddComponent<UIPanel>();
		return scroll;
	}

	static GameObject RankingList(string name, Transform parent)
	{
		GameObject list = Scroll(name, parent).gameObject;
		// The list is the scroll view GameObject with a grid child.
		Add<UIGrid>("Grid", list.transform);
		return list;
	}

	/// A shield picker: child 0 the title, child 1 the scroll view whose child 0 is the centring grid; returns the grid.
	static Transform Picker<T>(string name, Transform parent) where T : Component
	{
		T picker = Add<T>(name, parent);
		Add<UILabel>("Label - Title", picker.transform);
		// Taking child 0 of the scroll view gives the grid that ScrollGrid just made.
		return ScrollGrid("Scroll View", picker.transform).transform.GetChild(0);
	}

	/// The elements of a shield grid: a texture each, named as the Resources texture the shield loads (with its outline for shapes).
	static void Elements(Transform grid, string path, string prefix, string outlinePath = null, string outlinePrefix = null)
	{
		// Four elements numbered 1 to 4; the texture path is ShieldPath + path + prefix + i, and
		// Resources.Load returns null when no texture is there.
		for (int i = 1; i <= 4; i++)
		{
			UITexture element = Add<UITexture>(prefix + i, grid);
			element.mainTexture = Resources.Load<Texture2D>(Shield.ShieldPath + path + prefix + i);
			// Shapes get an Outline child with the matching outline texture.
			if (outlinePath != null) Add<UITexture>("Outline", element.transform).mainTexture = Resources.Load<Texture2D>(Shield.ShieldPath + outlinePath + outlinePrefix + i);
		}
	}

	/// A pattern popup: the patterns scroll view (PatternPicker) and two colour scroll views (ColorPicker), each grid as child 0, with their buttons.
	static void PatternPopUp(string name, Transform parent, bool top)
	{
		PatternPopup popup = Add<PatternPopup>(name, parent);
		popup.isTop = top;
		popup.patternsScrollView = ScrollGrid("Patterns", popup.transform);
		Elements(popup.patternsScrollView.transform.GetChild(0), top ? Shield.TopPatternPath : Shield.BotPatternPath, top ? "PatternUp" : "PatternDown");
		// The pattern picker sits on the patterns scroll view and gets a top or bottom position.
		popup.patternsScrollView.AddComponent<PatternPicker>().patternPosition = top ? PatternPicker.PatternPosition.Top : PatternPicker.PatternPosition.Bottom;
		GameObject[] pickers = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject scroll = pickers[i] = ScrollGrid("Color Picker " + (i + 1), popup.transform);
			ColorPicker picker = scroll.AddComponent<ColorPicker>();
			// Top popups take colour positions 0 and 1, bottom ones 2 and 3.
			picker.colorPosition = (ColorPicker.ColorPosition)((top ? 0 : 2) + i);
			// Eight swatches per colour picker, each in the grid and each pointing back at its
			// scroll view.
			Color[] colors = { Color.white, Color.black, Color.red, new Color(0.1f, 0.3f, 0.8f, 1f), Color.green, Color.yellow, new Color(1f, 0.5f, 0f, 1f), new Color(0.5f, 0f, 0.5f, 1f) };
			for (int j = 0; j < colors.Length; j++)
			{
				UISprite swatch = Add<UISprite>("Color " + (j + 1), scroll.transform.GetChild(0));
				swatch.color = colors[j];
				swatch.gameObject.AddComponent<ColorButton>().ColorPickerButton = scroll;
			}
			// The two buttons call ShowColorPicker1 and ShowColorPicker2, and each picker shows
			// its colour on the sprite child of its button.
			GameObject button = Button("Button - Color " + (i + 1), popup.transform, popup, "ShowColorPicker" + (i + 1)).gameObject;
			picker.colorButtonSprite = Add<UISprite>("Sprite - Color", button.transform);
		}
		popup.colorPicker1ScrollView = pickers[0]; popup.colorPicker2ScrollView = pickers[1];
		// Found by the names given in the loop above, so those names must stay in step.
		popup.colorPicker1Button = popup.transform.Find("Button - Color 1").gameObject;
		popup.colorPicker2Button = popup.transform.Find("Button - Color 2").gameObject;
	}

	static GameObject ScrollGrid(string name, Transform parent)
	{
		GameObject scroll = Scroll(name, parent).gameObject;
		// The grid is the scroll view's first child, which Picker and PatternPopUp rely on.
		GameObject grid = Make("Grid", scroll.transform);
		grid.AddComponent<UIGrid>();
		grid.AddComponent<UICenterOnChild>();
		return scroll;
	}

	static void Promotion(GameObject popup, string promotion, GameObject loadingPanel)
	{
		// The notificator sits on the popup itself and gets the promotion key and the loading
		// panel.
		PromotionParseNotificator notificator = popup.AddComponent<PromotionParseNotificator>();
		notificator.promotion = promotion;
		notificator.loadingPanel = loadingPanel;
	}

	/// A button that closes the popup it sits in (CustomButton of type Back), with a ButtonState on its sprite.
	static void BackButton(Transform popup)
	{
		CustomButton button = Add<CustomButton>("Button - Back", popup);
		// A Back button needs no target; only Transition buttons are given one.
		button.buttonType = CustomButton.Type.Back;
		Add<UISprite>("Sprite", button.transform).gameObject.AddComponent<ButtonState>();
	}

	/// <summary>
	/// Wires the click to the named method on target through SceneTools.
	/// </summary>
	static UIButton Button(string name, Transform parent, MonoBehaviour target, string method) { return SceneTools.Button(name, parent, target, method); }

	/// A button that opens target (CustomButton of type Transition).
	static CustomButton Transition(string name, Transform parent, CustomPanel target)
	{
		CustomButton button = Add<CustomButton>(name, parent);
		// The target is the panel this button opens.
		button.buttonType = CustomButton.Type.Transition;
		button.target = target;
		return button;
	}
}
