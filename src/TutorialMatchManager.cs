using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;

/// <summary>
/// Runs the tutorial match against the built-in team on TutorialMatch's fixed board: three guided
/// moves, where only the phase's cells can be dragged, the others are dimmed and the hand shows
/// the move, then turns as in a single-player match with nothing saved on the server. Finishing
/// or leaving it records tutorialFlags.matchTutorialMade on the user, so it is not offered again.
/// </summary>
public class TutorialMatchManager : PvEMatchManager {

	public enum TutorialState { Starting, Phase1, Phase2, Phase3, Playing }

	public TutorialState tutorialState;

	public Animator tutorialHand;

	/// <summary>
	/// The balls that fall in after the first two guided moves, so that each phase finds its move
	/// on the board.
	/// </summary>
	static readonly int[] scriptedFalls = { 1, 1, 0, 0, 0, 1, 1, 0 };

	TutorialMatch tutorial;
	bool tutorialRecorded;

	public void ChangeState(TutorialState state, bool force, float delay)
	{
		if(!force && state == tutorialState)
		{
			return;
		}

		tutorialState = state;
		StartCoroutine(RunTutorialState_Coroutine(state, delay));
	}

	IEnumerator RunTutorialState_Coroutine(TutorialState state, float delay)
	{
		if(delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		switch(state)
		{
		case TutorialState.Starting:
			yield return StartCoroutine(Starting_Coroutine());
			BeginTurn(true, 3);
			ChangeState(TutorialState.Phase1, true, 0f);
			break;
		case TutorialState.Phase1:
			yield return StartCoroutine(Phase_Coroutine(1, tutorial.activatedItemsPhase_1, tutorial.alphaItemsPhase_1));
			ChangeState(TutorialState.Phase2, true, 0f);
			break;
		case TutorialState.Phase2:
			yield return StartCoroutine(Phase_Coroutine(2, tutorial.activatedItemsPhase_2, tutorial.alphaItemsPhase_2));
			ChangeState(TutorialState.Phase3, true, 0f);
			break;
		case TutorialState.Phase3:
			yield return StartCoroutine(Phase_Coroutine(3, tutorial.activatedItemsPhase_3, tutorial.alphaItemsPhase_3));
			ChangeState(TutorialState.Playing, true, 0f);
			break;
		case TutorialState.Playing:
			ShowPhase(0, new List<bool>(), null);
			EndTurn(PveState.AITurn);
			break;
		}
	}

	protected override IEnumerator Starting_Coroutine()
	{
		GlobalManager.instance.isPlayingMultiplayer = false;
		GlobalManager.instance.isPlayingSingleplayer = false;
		GlobalManager.instance.isPlayingTutorial = true;

		game.currentState = GameState.Starting;
		ListenToMatch();

		tutorial = new TutorialMatch();
		game.currentMatch = tutorial;
		game.AIComboNumberProbabilities = tutorial.comboNumberProbabilities;
		game.AIComboSizeProbabilities = tutorial.comboSizeProbabilities;
		game.AIPowerUpProbability = tutorial.comboBonusProbability;

		LevelManager.Instance.puzzle = new List<int>(tutorial.tutorialPuzzle);
		LevelManager.Instance.nextItems = new List<int>(scriptedFalls);

		yield return StartCoroutine(Kickoff_Coroutine());
	}

	/// <summary>
	/// One guided move of the first turn (three moves in all).
	/// </summary>
	IEnumerator Phase_Coroutine(int phase, List<bool> activated, List<float> alpha)
	{
		ShowPhase(phase, activated, alpha);
		yield return StartCoroutine(WaitMoves_Coroutine(3 - phase));
	}

	void ShowPhase(int phase, List<bool> activated, List<float> alpha)
	{
		LevelManager.Instance.activatedItems = activated;

		Item[] items = LevelManager.Instance.items;
		for(int i = 0; i < items.Length; i++)
		{
			items[i].sprite.alpha = alpha != null ? alpha[i] : 1f;
		}

		if(tutorialHand != null)
		{
			tutorialHand.gameObject.SetActive(phase > 0);
			if(phase > 0)
			{
				tutorialHand.SetTrigger("Phase" + phase);
			}
		}
	}

	protected override IEnumerator Ending_Coroutine()
	{
		game.currentState = GameState.Ended;
		RecordTutorialMade();
		yield return StartCoroutine(MatchAnimationManager.instance.PlayEndMatchAnimationCoroutine(game.currentMatch.HasMyTeamWon()));
		game.EndMatch();
	}

	/// <summary>
	/// Going back to the menu skips the rest of the tutorial; quitting the game shows it again.
	/// </summary>
	protected override void OnMatchLeft(bool quitting)
	{
		if(!quitting)
		{
			RecordTutorialMade();
		}
	}

	void RecordTutorialMade()
	{
		if(tutorialRecorded)
		{
			return;
		}
		tutorialRecorded = true;

		ParseUser user = ParseManager.instance.parseUser;
		Dictionary<string, object> flags;
		flags = user.TryGetValue("tutorialFlags", out flags) && flags != null ? new Dictionary<string, object>(flags) : new Dictionary<string, object>();
		flags["matchTutorialMade"] = true;
		user["tutorialFlags"] = flags;
		user.SaveAsync();
	}
}
