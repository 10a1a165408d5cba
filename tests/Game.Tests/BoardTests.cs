using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// The match board's rules: a move that lines up tiles gives a Combine, a move that makes none is
/// undone, and GameManager scores combines as attack, defence or goalkeeper points.
public class BoardTests
{
	// The tutorial's board (6 columns, 5 rows, ItemColor values).
	static readonly List<int> Puzzle = new List<int> { 2, 3, 0, 3, 3, 2, 4, 3, 1, 1, 2, 2, 3, 0, 3, 1, 0, 4, 0, 4, 3, 2, 3, 1, 2, 3, 1, 0, 0, 4 };

	/// The match scene in the game's test mode, with the audio the menu scene leaves behind, on the
	/// user's turn of a test match.
	static LevelManager StartBoard()
	{
		Engine.Init(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), 7);
		Engine.Build(() =>
		{
			AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
			foreach (FieldInfo f in typeof(AudioManager).GetFields())
				if (f.FieldType == typeof(MyAudioClip)) f.SetValue(audio, new MyAudioClip());
				else if (f.FieldType == typeof(List<AudioSource>)) f.SetValue(audio, new List<AudioSource>());
			MatchScene.Build();
		});
		GameManager game = GameManager.Instance;
		game.enabled = false;
		game.isTesting = true;
		game.currentMatch = Match.CreateTestMatch();
		game.currentMatch.ballPosition = game.currentMatch.fieldLength / 2 + 100;
		game.currentState = GameState.MyTurn;
		AlignmentsHudManager.Instance.CreateAllPlayerIcons();
		LevelManager board = LevelManager.Instance;
		board.puzzle = Puzzle;
		board.StartCoroutine(board.GenerateLevel());
		Engine.Run(1f);
		return board;
	}

	[Fact]
	public void LiningUpThreeGivesACombineOfThatColour()
	{
		LevelManager board = StartBoard();
		List<Combine> checkedCombines = null;
		MatchEventManager.OnCombinesChecked += c => checkedCombines = c;

		// The green ball at (3,3) is dragged up through (3,2) to (3,1), next to the two greens of row 1.
		board.Drag("3,3;3,2;3,1");
		Engine.Run(20f);

		Combine combine = board.lastMoveCombines[0];
		Assert.Equal(Combine.CombineType.horizontal3, combine.combineType);
		Assert.Equal(ItemColor.green, combine.color);
		Assert.Equal(3, combine.size);
		Assert.Equal(new[] { 9, 10, 11 }, combine.myCombine.Select(i => i.y * 6 + i.x).OrderBy(i => i));
		Assert.Same(board.lastMoveCombines, checkedCombines);
		// A green combine is the goalkeeper's: 3 tiles times his defence of 8.
		Assert.Equal(24, board.pointsInTurn);
		Assert.Equal(LevelManager.BoardState.Idle, board.state);
		MatchEventManager.ClearAllMatchEvents();
	}

	[Fact]
	public void AMoveWithoutCombineIsUndone()
	{
		LevelManager board = StartBoard();
		List<object> before = board.GetPuzzle();

		board.Swap(0, 0, 1, 0);
		Engine.Run(1f);

		Assert.Equal(before, board.GetPuzzle());
		Assert.Empty(board.FindCombines());
		Assert.Equal(LevelManager.BoardState.Idle, board.state);
	}

	[Fact]
	public void ComboValueFollowsBallAndColour()
	{
		StartBoard();
		GameManager game = GameManager.Instance;
		GenericMatch match = game.currentMatch;
		Player player = new Player().CreateTestPlayer(3);
		Combine line = new Combine(new Dictionary<string, object> { { "type", (int)Combine.CombineType.horizontal4 }, { "color", (int)ItemColor.red } });

		match.ballPosition = match.fieldLength / 2 + 1;
		Assert.Equal(4 * player.attackValue, game.GetComboValue(player, line, true));
		Assert.Equal(Combine.TypeOfScore.attack, line.typeOfScore);
		Assert.Equal(4 * player.defenseValue, game.GetComboValue(player, line, false));
		Assert.Equal(Combine.TypeOfScore.defense, line.typeOfScore);

		match.ballPosition = match.fieldLength / 2 - 1;
		line.hasDefensePower = true;
		Assert.Equal(2 * 4 * player.defenseValue, game.GetComboValue(player, line, true));
		Assert.True(line.hasPowerUpActive);

		Combine keeper = new Combine(new Dictionary<string, object> { { "type", (int)Combine.CombineType.square3 }, { "color", (int)ItemColor.green } });
		Assert.Equal(15 * player.defenseValue, game.GetComboValue(player, keeper, false));
		Assert.Equal(Combine.TypeOfScore.goalkeeper, keeper.typeOfScore);
	}
}
