/*
 * Plays the match's presentation sequences as coroutines on the scene instance: the start, each
 * scored combine, a batch of combines, a goal or save, and the end of the match. Each public Play
 * method starts its coroutine and returns at once, while a caller can yield the Coroutine variants
 * to wait. Each sequence invokes its optional callback when done, except a combine animation while
 * disabled. Combine animations drive card, label and halo coroutines in a fixed order. They then
 * raise MatchEventManager events so that other code learns a combine, or a whole batch, has been
 * shown.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using I2.Loc;

public class MatchAnimationManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it refers to the last instance to wake.
	/// </summary>
	public static MatchAnimationManager instance;

	/// <summary>
	/// When false, PlayCombineAnimationCoroutine only waits one frame: no animation, no
	/// OnCombineMade event and no callback, so a caller waiting on the callback does not continue.
	/// </summary>
	public bool canPlayCombineAnimation = true;

	private void Awake() {
		instance = this;
	}

	public void PlayInit(bool playStartMatch, Action callback = null) {
		StartCoroutine(PlayInitCoroutine(playStartMatch, callback));
	}

	public void PlayCombineAnimation(Combine c, bool myTeam, Action callback = null) {
		StartCoroutine(PlayCombineAnimationCoroutine(c, myTeam, callback));
	}

	public void PlayCombinesAnimations(List<Combine> c, bool myTeam, Action callback = null) {
		StartCoroutine(PlayCombinesAnimationsCoroutine(c, myTeam, callback));
	}

	public void PlayScored(bool hasScored, string scoringPlayerNickname, string goalkeeperName, Action callback = null) {
		StartCoroutine(PlayScoredCoroutine(hasScored, scoringPlayerNickname, goalkeeperName, callback));
	}

	public void PlayEndMatchAnimation(bool victory, Action callback = null) {
		StartCoroutine(PlayEndMatchAnimationCoroutine(victory, callback));
	}

	/// <summary>
	/// Waits for the camera's init animation before the optional start scene, so the callback fires
	/// after both.
	/// </summary>
	public IEnumerator PlayInitCoroutine(bool playStartMatch, Action callback = null) {
		yield return StartCoroutine(Camera3DManager.Instance.InitMatchAnimationCoroutine());
		if (playStartMatch) {
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("inicio", ScriptLocalization.Get("¡COMIENZA EL PARTIDO!")));
		}
		if (callback != null) callback();
	}

	public IEnumerator PlayCombineAnimationCoroutine(Combine combine, bool myTeam, Action callback = null) {
		if (canPlayCombineAnimation) {
			Player scoringPlayer = combine.GetScoringPlayer(myTeam);
			PlayerMatchCard matchCard = AlignmentsHudManager.Instance.GetPlayerGameobjectByPlayer(scoringPlayer, myTeam).GetComponent<PlayerMatchCard>();
			// Computed up front for the info message shown near the end.
			int points = GameManager.Instance.GetComboValue(scoringPlayer, combine, myTeam);
			// My team's branch also collapses the combine, may show power-up scenes, shows the
			// combo label and halos, and sends items to the card; the opponent branch skips these
			// and uses 0.4-second highlights.
			if (myTeam) {
				yield return StartCoroutine(combine.Collapse(0.4f));
				yield return StartCoroutine(ShowCombinePowerUpTV(combine));
				// Not yielded, so the label and the three halos, offset by 0, 0.12 and 0.24
				// seconds, run alongside the card highlight.
				StartCoroutine(LevelManager.Instance.ShowComboLabel(combine));
				StartCoroutine(combine.PlayHalo(0.4f, 0f, true));
				StartCoroutine(combine.PlayHalo(0.4f, 0.12f, false));
				StartCoroutine(combine.PlayHalo(0.4f, 0.24f, false));
				yield return StartCoroutine(matchCard.HightlightCardForCombo(combine, 0.2f));
				matchCard.ZoomIn();
				yield return new WaitForSeconds(0.2f);
				yield return StartCoroutine(matchCard.MoveScoreLabelToCenter(combine));
				yield return new WaitForSeconds(0.4f);
				// Not yielded: the items fly to the card while AddScore runs, and only AddScore is
				// waited for.
				StartCoroutine(combine.SendItemsToPlayer(scoringPlayer, matchCard));
				yield return StartCoroutine(matchCard.AddScore(combine));
				yield return new WaitForSeconds(0.3f);
				matchCard.HidePlayerScore(true, combine);
				yield return StartCoroutine(LevelManager.Instance.HideComboLabel(combine));
				ScoreHudManager.Instance.infoPanel.ShowNewMessage(1.25f, ScoreHudManager.Instance.infoPanel.GetMessageForCombine(points, scoringPlayer, combine, myTeam), combine.GetDescription());
				yield return new WaitForSeconds(0.5f);
				StartCoroutine(matchCard.HightlightOutCardForCombo(0.2f));
				// Only combines by non-goalkeeper players become LevelManager.lastCombine.
				if (scoringPlayer.position != Player.PlayerPosition.portero) LevelManager.Instance.lastCombine = combine;
			}
			else {
				yield return StartCoroutine(matchCard.HightlightCardForCombo(combine, 0.4f));
				matchCard.ZoomIn();
				yield return new WaitForSeconds(0.25f);
				yield return StartCoroutine(matchCard.MoveScoreLabelToCenter(combine));
				yield return new WaitForSeconds(0.4f);
				yield return StartCoroutine(matchCard.AddScore(combine));
				yield return new WaitForSeconds(0.2f);
				matchCard.HidePlayerScore(true, combine);
				ScoreHudManager.Instance.infoPanel.ShowNewMessage(1.25f, ScoreHudManager.Instance.infoPanel.GetMessageForCombine(points, scoringPlayer, combine, myTeam), combine.GetDescription());
				yield return new WaitForSeconds(0.5f);
				// Unlike my team's branch, the highlight-out finishes before the event and
				// callback.
				yield return StartCoroutine(matchCard.HightlightOutCardForCombo(0.4f));
				if (scoringPlayer.position != Player.PlayerPosition.portero) LevelManager.Instance.lastCombine = combine;
			}
			MatchEventManager.ThrowOnCombineMade(combine);
			if (callback != null) callback();
		}
		else {
			yield return null;
		}
	}

	/// <summary>
	/// Plays the combines one after another with no per-combine callback. It waits 0.2 seconds
	/// between combines and another 0.2 at the end, so three combines add 0.6 seconds of pauses. An
	/// empty list only waits 0.2 seconds and raises the checked event.
	/// </summary>
	public IEnumerator PlayCombinesAnimationsCoroutine(List<Combine> combines, bool myTeam, Action callback = null) {
		for (int i = 0; i < combines.Count; i++) {
			yield return StartCoroutine(PlayCombineAnimationCoroutine(combines[i], myTeam));
			if (i < combines.Count - 1) {
				yield return new WaitForSeconds(0.2f);
			}
		}
		yield return new WaitForSeconds(0.2f);
		MatchEventManager.ThrowOnCombinesChecked(combines);
		if (callback != null) callback();
	}

	public IEnumerator PlayScoredCoroutine(bool hasScored, string scoringPlayerNickname, string goalkeeperName, Action callback = null) {
		if (hasScored) {
			string goalMessage = ScriptLocalization.Get ("¡¡GOL DE") + ' ' + scoringPlayerNickname + "!!";
			// Spanish and Portuguese keep the localized prefix before the nickname; every other
			// language puts the nickname first.
			if (LocalizationManager.CurrentLanguage != "Spanish" && LocalizationManager.CurrentLanguage != "Portuguese") {
				goalMessage = scoringPlayerNickname + ' ' + ScriptLocalization.Get ("¡¡GOL DE");
			}
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("gol", goalMessage));
		}
		else {
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("parada", ScriptLocalization.Get ("¡PARADA DE") + " " + goalkeeperName.ToUpper() + "!"));
		}
		if (callback != null) callback();
	}

	public IEnumerator PlayEndMatchAnimationCoroutine(bool victory, Action callback = null) {
		if (victory) {
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("victoria", ScriptLocalization.Get("¡HAS GANADO!")));
		} else {
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("derrota", ScriptLocalization.Get("¡HAS PERDIDO!")));
		}
		if (callback != null) {
			callback();
		}
	}

	/// <summary>
	/// Scenes play one after another, so a combine with several powers shows each in turn; the
	/// attack and defense scenes need hasPowerUpActive, the goalkeeper scene does not.
	/// </summary>
	private IEnumerator ShowCombinePowerUpTV(Combine combine) {
		if (combine.hasAttackPower && combine.hasPowerUpActive) {
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("supertiro", ScriptLocalization.Get("¡SUPER TIRO!")));
		}
		if (combine.hasDefensePower && combine.hasPowerUpActive) {
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("superdefensa", ScriptLocalization.Get("¡SUPER DEFENSA!")));
		}
		if (combine.hasGoalkeeperPower) {
			yield return StartCoroutine(ScoreHudManager.Instance.PlayTVScene("superportero", ScriptLocalization.Get("¡SUPER PORTERO!")));
		}
	}
}
