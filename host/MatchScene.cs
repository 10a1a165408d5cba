// Scene 3, the match: GameManager, the puzzle board, the HUD managers and the match popups, wired as the inspector would.
using System.Collections.Generic;
using PrimitivesPro.GameObjects;
using UnityEngine;

/// <summary>
/// Builds the match scene in one static call: a UI root holding the camera and its 3-D field, the
/// board under the Match panel, GameManager on its own root, the HUD managers and the popups, then
/// wires the buttons to their handlers.
/// </summary>
public static class MatchScene
{
	/// <summary>
	/// Order matters where one object is read by another: loadingPopUp must exist before
	/// GameManager and the end popups take it, and the Buttons handler before the exit, quit, help
	/// and menu buttons are placed on it.
	/// </summary>
	public static void Build()
	{
		GameObject root = SceneTools.Make("UI Root");
		// Templates that other code clones, the turn light and the player match card, are parented
		// under this container rather than under the UI root.
		Transform prefabs = Engine.Prefab(SceneTools.Make("Prefabs")).transform;

		Camera camera = SceneTools.Add<Camera>("Camera Game", root.transform);
		camera.tag = "MainCamera";
		Camera3DManager camera3D = camera.gameObject.AddComponent<Camera3DManager>();
		// The field sits two levels below the camera, under a Field Pivot, and the Animator goes
		// on the field itself rather than on the pivot.
		camera3D.field = SceneTools.Make("Field", SceneTools.Make("Field Pivot", camera.transform).transform);
		camera3D.field.AddComponent<Animator>();
		camera3D.greenField = SceneTools.Make("Green Field", camera.transform);
		camera3D.greenField.AddComponent<MeshRenderer>();
		// Fill runs after the explicit assignments, so field, greenField and their components are
		// already in place when it sees the manager.
		SceneTools.Fill(camera3D);
		GoalArea goalArea = SceneTools.Add<GoalArea>("GoalArea", camera.transform);
		SceneTools.Fill(goalArea);

		// Built inactive; the same GameObject later goes to GameManager and to both end popups, so
		// all three share one loading popup.
		GameObject loadingPopUp = SceneTools.Add<CustomPopUp>("Loading PopUp", root.transform, false).gameObject;

		CustomPanel hud = SceneTools.Add<CustomPanel>("Match", root.transform);

		// The board
		LevelManager level = SceneTools.Add<LevelManager>("Board", hud.transform);
		level.gameObject.AddComponent<GridResolutionResizer>();
		level.comboLabel = SceneTools.Add<UILabel>("Combo Label", level.transform, false);
		DragTimer dragTimer = SceneTools.Add<DragTimer>("DragTimer", level.transform, false);
		dragTimer.PreShowTime = 0.3f;
		// Reads level.dragTime as it stands right after LevelManager was added, so the timer
		// starts from the board's own default.
		dragTimer.InitialTimerTime = level.dragTime;
		// The slider is added to the timer's own GameObject, and its foreground is the Foreground
		// sprite child.
		dragTimer.gameObject.AddComponent<UISlider>().foregroundWidget = SceneTools.Add<UISprite>("Foreground", dragTimer.transform);
		level.dragTimer = dragTimer;
		SceneTools.Add<GridBorder>("GridBorder", level.transform);
		GameObject shine = SceneTools.Make("BallShine", level.transform);
		shine.AddComponent<UISprite>();
		shine.AddComponent<UISpriteAnimation>();
		shine.AddComponent<BallShine>();

		// Added without a parent, so GameManager sits on its own top-level object outside the UI
		// root.
		GameManager game = SceneTools.Add<GameManager>("GameManager");
		game.cameraGame = camera;
		game.input = SceneTools.Make("Input", hud.transform);
		game.loadingPopUp = loadingPopUp;
		game.popUpPenaltyHelp = SceneTools.Add<PopUp>("PopUp - Penalty Help", root.transform, false);
		game.popupMatchHelp = SceneTools.Add<PopUp>("PopUp - Match Help", root.transform, false);
		// Weights takes value/weight pairs: here value 0 has weight 10, value 1 weight 70 and
		// value 2 weight 20, which sum to 100.
		game.AIComboNumberProbabilities = Weights(0, 10, 1, 70, 2, 20);
		// Pairs (0,75), (1,18) and (2,7), again summing to 100.
		game.AIComboSizeProbabilities = Weights(0, 75, 1, 18, 2, 7);
		game.AIPowerUpProbability = 0.1f;
		SceneTools.Fill(game);

		// Score HUD
		ScoreHudManager score = SceneTools.Add<ScoreHudManager>("ScoreHud", hud.transform);
		// Each bar is a UIProgressBar with Foreground and Background sprite children; the fields
		// hold the GameObject, not the bar component.
		score.BallBarSlider = Bar("BallBar", score.transform);
		score.MyGoalKeeperBar = Bar("MyGoalKeeperBar", score.transform);
		score.OpponentGoalKeeperBar = Bar("OpponentGoalKeeperBar", score.transform);
		score.pendingTurnsBar = Bar("PendingTurnsBar", score.transform);
		score.TVSet = SceneTools.Make("TVSet", score.transform);
		score.TVSet.AddComponent<Animator>();
		// TVScreen is created inactive under TVSet, next to the TVText label.
		score.TVScreen = SceneTools.Make("TVScreen", score.TVSet.transform, false);
		score.TVText = SceneTools.Add<UILabel>("TVText", score.TVSet.transform);
		score.MyTurnLightsGrid = SceneTools.Add<UIGrid>("MyTurnLights", score.transform).gameObject;
		score.OpponentTurnLightsGrid = SceneTools.Add<UIGrid>("OpponentTurnLights", score.transform).gameObject;
		// The TurnLight template lives under the prefab container, and its lightsSprite is on the
		// same GameObject; the two turn-light lists start empty.
		TurnLight light = SceneTools.Add<TurnLight>("TurnLight", prefabs);
		light.lightsSprite = light.gameObject.AddComponent<UISprite>();
		score.turnLightPrefab = light.gameObject;
		score.myTurnLights = new List<TurnLight>();
		score.opponentTurnLights = new List<TurnLight>();
		// Fill returns the component it was given, which lets the filled InfoPanel be assigned in
		// one line.
		score.infoPanel = SceneTools.Fill(SceneTools.Add<InfoPanel>("InfoPanel", score.transform));
		SceneTools.Fill(score);

		// Line-ups: five slots a side, one per colour (outside the HUD panel, so show leaves the cards out)
		AlignmentsHudManager alignments = SceneTools.Add<AlignmentsHudManager>("Alignments", root.transform);
		alignments.myTeamPlayers = new List<GameObject>();
		alignments.opponentTeamPlayers = new List<GameObject>();
		// Ten spawners, my team's five first and then the opponent's, in this colour order; a name
		// is the team prefix plus the enum name, e.g. "Opponent purple".
		foreach (bool myTeam in new bool[] { true, false })
			foreach (ItemColor color in new ItemColor[] { ItemColor.red, ItemColor.blue, ItemColor.green, ItemColor.yellow, ItemColor.purple })
			{
				PlayerIconSpawner spawner = SceneTools.Add<PlayerIconSpawner>((myTeam ? "My " : "Opponent ") + color, alignments.transform);
				spawner.itemColor = color;
				spawner.MyTeam = myTeam;
			}
		alignments.PlayerMatchCardPrefab = MatchCard(prefabs);
		SceneTools.Fill(alignments);

		SceneTools.Add<MatchAnimationManager>("MatchAnimationManager", hud.transform);
		SceneTools.Add<MatchTutorialManager>("MatchTutorialManager", hud.transform);
		// Kept in a local because the Exit, Quit, Help and Menu buttons are parented to this
		// handler at the end of Build.
		MatchDeployableButtonsHandler buttons = SceneTools.Fill(SceneTools.Add<MatchDeployableButtonsHandler>("Buttons", hud.transform));

		// Popups: the two end popups start active, their Awake hides them
		CustomPopUp endMatch = Popup<EndMatchPopup>("EndMatchPopup", root.transform, true);
		// Both end popups get a Return button that calls GameManager.OnReturnPressed.
		SceneTools.Button("Button Return", endMatch.transform, game, "OnReturnPressed");
		CustomPopUp endFriendly = Popup<EndFriendlyMatchPopup>("EndFriendlyMatchPopup", root.transform, true);
		SceneTools.Button("Button Return", endFriendly.transform, game, "OnReturnPressed");
		// A chained assignment gives both end popups the loading popup created near the start of
		// Build.
		endMatch.GetComponent<EndMatchPopup>().loadingPopUp = endFriendly.GetComponent<EndFriendlyMatchPopup>().loadingPopUp = loadingPopUp;
		CustomPopUp exitMatch = Popup<ExitMatchPopup>("ExitMatchPopup", root.transform, false);
		CustomPopUp exitNetwork = Popup<ExitConfirmationNetwork>("ExitConfirmationNetwork", root.transform, false);
		// Created active, and no reference to it is kept.
		Popup<UserLockPopup>("UserLockPopup", root.transform, true);

		// Exit shows the match exit popup; Quit shows the network exit confirmation, whose Accept
		// and Cancel buttons call that component's handlers.
		SceneTools.Button("Button Exit", buttons.transform, exitMatch, "Show");
		SceneTools.Button("Button Quit", buttons.transform, exitNetwork, "Show");
		SceneTools.Button("Button Accept", exitNetwork.transform, exitNetwork.GetComponent<ExitConfirmationNetwork>(), "OnAcceptClicked");
		SceneTools.Button("Button Cancel", exitNetwork.transform, exitNetwork.GetComponent<ExitConfirmationNetwork>(), "OnCancelClicked");
		SceneTools.Button("Button Help", buttons.transform, game, "ShowHelpPopup");
		// Menu calls ToggleButtons on the handler that the button itself sits under.
		SceneTools.Button("Button Menu", buttons.transform, buttons, "ToggleButtons");
	}

	/// <summary>
	/// Expects an even number of arguments read as (value, weight) pairs; with an odd count the
	/// last read of i + 1 falls outside the array and throws.
	/// </summary>
	static WeightedList Weights(params int[] valueWeight)
	{
		WeightedList list = new WeightedList();
		for (int i = 0; i < valueWeight.Length; i += 2)
			list.weightedList.Add(new WeightedList.WeightedListElement(valueWeight[i], valueWeight[i + 1]));
		return list;
	}

	/// <summary>
	/// Returns the GameObject because the ScoreHudManager bar fields are GameObjects.
	/// </summary>
	static GameObject Bar(string name, Transform parent)
	{
		UIProgressBar bar = SceneTools.Add<UIProgressBar>(name, parent);
		bar.foregroundWidget = SceneTools.Add<UISprite>("Foreground", bar.transform);
		bar.backgroundWidget = SceneTools.Add<UISprite>("Background", bar.transform);
		return bar.gameObject;
	}

	/// <summary>
	/// The CustomPopUp and the T script share one GameObject; only T is filled here, and the popup
	/// is returned so callers can parent buttons under it.
	/// </summary>
	static CustomPopUp Popup<T>(string name, Transform parent, bool active) where T : MonoBehaviour
	{
		CustomPopUp popup = SceneTools.Add<CustomPopUp>(name, parent, active);
		SceneTools.Fill(popup.gameObject.AddComponent<T>());
		return popup;
	}

	/// The player card the line-ups clone: stat labels, halo and the album card inside it.
	static GameObject MatchCard(Transform prefabs)
	{
		PlayerMatchCard card = SceneTools.Add<PlayerMatchCard>("PlayerMatchCard", prefabs);
		card.gameObject.AddComponent<UISprite>();
		card.PlayerHightlightFX = SceneTools.Add<UISprite>("PlayerHightlightFX", card.transform).gameObject;
		SceneTools.Fill(card);
		// playerScore is not assigned in this method; the text is set only after Fill, which
		// supplies the label.
		card.playerScore.text = "0";
		AlbumCardItem album = SceneTools.Add<AlbumCardItem>("PlayerAlbumCard", card.transform);
		album.starsParent = SceneTools.Make("Stars", album.transform).transform;
		// Four empty star children, numbered Star 0 to Star 3, under starsParent.
		for (int i = 0; i < 4; i++)
			SceneTools.Make("Star " + i, album.starsParent);
		// Filled after starsParent is set, so the explicit star container is kept.
		SceneTools.Fill(album);
		return card.gameObject;
	}
}
