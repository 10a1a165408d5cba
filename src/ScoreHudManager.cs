/*
 * Drives the match HUD from the state in GameManager.Instance.currentMatch: goal and point labels,
 * the ball-position bar, goalkeeper shield bars, turn lights, pending-turn counters and the two
 * turn timers. Awake publishes the component through the static Instance, so it has to run before
 * other code uses ScoreHudManager.Instance. UpdateAllGenericLabels chains the goal, point,
 * ball-bar and pending-turn updates into one refresh. Bar animations go through iTween, which
 * calls updateBarFromValue and OnColorUpdated back by name on this GameObject. The TV sequence
 * runs as chained coroutines in PlayTVScene: show the set, start a delayed sound, then wait for
 * the Spine animation to end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Spine;

public class ScoreHudManager : MonoBehaviour {
	/// <summary>
	/// Singleton reference set in Awake; any later instance overwrites it.
	/// </summary>
	public static ScoreHudManager Instance;
	
	public UILabel myGoals;
	public UILabel opponentGoals;
	public UILabel myPoints;
	public UILabel opponentPoints;
	public UILabel ballPosition;
	public UILabel BallPositionL;
	public UILabel BallPositionR;
	public UILabel TVText;
	public UILabel myPendingTimeLabel;
	public UILabel opponentPendingTimeLabel;
	public UISprite myPendingTimeSprite;
	public UISprite opponentPendingTimeSprite;
	public GameObject BallBarSlider;
	public GameObject MyGoalKeeperBar;
	public GameObject OpponentGoalKeeperBar;
	public GameObject TVSet;
	public GameObject TVScreen;
	public GameObject MyTurnLightsGrid;
	public GameObject OpponentTurnLightsGrid;
	public GameObject turnLightPrefab;
	public GameObject pendingTurnsBar;
	public UILabel pendingMyTurnsLabel;
	public UILabel pendingOtherTurnsLabel;
	/// <summary>
	/// CreateTurnLights fills this list and UpdateTurnLights reads it; each light's turn_number
	/// runs from 1 to movementsPerTurn.
	/// </summary>
	public List<TurnLight> myTurnLights;
	public List<TurnLight> opponentTurnLights;
	public SkeletonAnimation spine;
	public InfoPanel infoPanel;

	void Awake () {
		Instance = this;
	}
	
	public void UpdateAllGenericLabels() {
		UpdateGoalLabels();
		UpdatePoints();
		// Passes the raw position and field length; UpdateBallBarPosition divides them into the
		// bar value, and no sound is played here.
		UpdateBallBarPosition(false,GameManager.Instance.currentMatch.ballPosition,GameManager.Instance.currentMatch.fieldLength);
		UpdatePendingTurns(GameManager.Instance.currentMatch.myLeftMatchTurns, GameManager.Instance.currentMatch.opponentLeftMatchTurns);
	}

	public void UpdateGoalLabels() {
		myGoals.text = GameManager.Instance.currentMatch.myTeamGoals.ToString();
		opponentGoals.text = GameManager.Instance.currentMatch.opponentTeamGoals.ToString();
	}

	public void UpdatePoints() {
		myPoints.text = GameManager.Instance.currentMatch.myTeamPoints.ToString();
		opponentPoints.text = GameManager.Instance.currentMatch.opponentTeamPoints.ToString();
		// The left and right ball labels are handled as a pair: only BallPositionL is null-checked
		// before both are written.
		if (BallPositionL!=null) {
			BallPositionL.text = GameManager.Instance.currentMatch.ballPosition.ToString () + " / " + GameManager.Instance.currentMatch.fieldLength.ToString ();
			BallPositionR.text = GameManager.Instance.currentMatch.ballPosition.ToString () + " / " + GameManager.Instance.currentMatch.fieldLength.ToString ();
			// Only one label of the pair is shown: a position at or below half the field length
			// enables BallPositionR, and anything above it enables BallPositionL. With fieldLength
			// 10, position 5 shows R and position 6 shows L.
			if (GameManager.Instance.currentMatch.ballPosition <= GameManager.Instance.currentMatch.fieldLength/2) {
				BallPositionL.enabled = false;
				BallPositionR.enabled = true;
			} else {
				BallPositionL.enabled = true;
				BallPositionR.enabled = false;
			} 
		}
	}

	/// <summary>
	/// Target of the value tween started in UpdateBallBarPosition; iTween finds it by name and
	/// calls it with each interpolated float, so renaming it stops the bar from moving.
	/// </summary>
	public void updateBarFromValue(float newValue)
	{
		BallBarSlider.GetComponent<UIProgressBar>().value = newValue;
	}

	/// <summary>
	/// Receives each interpolated Color from the colour tween in UpdateBallBarPosition and tints
	/// the bar's foreground widget.
	/// </summary>
	void OnColorUpdated(Color color)
	{
		BallBarSlider.GetComponent<UIProgressBar>().foregroundWidget.color = color;
	}

	/// <summary>
	/// Animates the ball bar from its current value to actualValue / maxValue over one second while
	/// fading its colour. For example, 6 of 10 gives 0.6, which is at least 0.5, so the target is
	/// attackRed; 4 of 10 gives 0.4 and defenseBlue. The defaults 0 and 1 send the bar to 0.
	/// </summary>
	public void UpdateBallBarPosition(bool playSound, float actualValue = 0f, float maxValue = 1f) {
		Debug.Log("Update Ball Bar Poisiton");
		float barActualValue = BallBarSlider.GetComponent<UIProgressBar>().value;
		float barNewValue = actualValue / maxValue;
		Color barNewColor;

		Color actualColor = BallBarSlider.GetComponent<UIProgressBar>().foregroundWidget.color;

		if ( barNewValue >= 0.5f) {
			barNewColor = ColorManager.attackRed;
		}else {
			barNewColor = ColorManager.defenseBlue;
		}

		// The sound choice compares against the bar value read before the tween starts; an equal
		// value plays the down sound.
		if (playSound) {
			if ( barNewValue > barActualValue) {
				AudioManager.instance.ballBarUp.FXPlay();
			}else {
				AudioManager.instance.ballBarDown.FXPlay();
			}
		}

		// Both tweens run on this GameObject with the same time and easing, so colour and fill
		// move together; their onupdate callbacks are found by name.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", actualColor,
			"to", barNewColor,
			"onupdate", "OnColorUpdated",
			"time", 1f,
			"easetype", iTween.EaseType.easeInOutSine));

		iTween.ValueTo(this.gameObject, iTween.Hash("from", barActualValue, "to", barNewValue, "onupdate", "updateBarFromValue","time", 1f, "easetype", iTween.EaseType.easeInOutSine));
	}

	public void UpdateGoalKeeperBar(bool myTeam, int point = 0) {
		if (myTeam) {
			// The shield is divided by GOALKEEPER_MAXSHIELD and set at once without tweening; a
			// shield of 3 with a maximum of 5 gives 0.6. The punch scale only shakes the
			// background widget.
			float normalizedPoint = (float)GameManager.Instance.currentMatch.myTeamGoalkeeperShield / (float)GenericMatch.GOALKEEPER_MAXSHIELD;
			MyGoalKeeperBar.GetComponent<UIProgressBar>().value = normalizedPoint;
			iTween.PunchScale(MyGoalKeeperBar.GetComponent<UIProgressBar>().backgroundWidget.gameObject, new Vector3(1.1f,1.1f,1.1f), 2f);
		} else {
			float normalizedPoint = (float)GameManager.Instance.currentMatch.opponentTeamGoalkeeperShield / (float)GenericMatch.GOALKEEPER_MAXSHIELD;
			OpponentGoalKeeperBar.GetComponent<UIProgressBar>().value = normalizedPoint;
			iTween.PunchScale(OpponentGoalKeeperBar.GetComponent<UIProgressBar>().backgroundWidget.gameObject, new Vector3(1.1f,1.1f,1.1f), 2f);
		}
	}

	/// <summary>
	/// Sets the text, fires the Animator's showTV trigger and enables the screen, then yields a
	/// single frame, so a caller that yields on it continues on the next frame.
	/// </summary>
	public IEnumerator ShowTVSet(string text) {
		TVText.text = (text);
		TVSet.GetComponent<Animator>().SetTrigger("showTV");
		TVScreen.SetActive(true);
		yield return null;
	}

	/// <summary>
	/// Toggles the TV text alpha num times, 0.2 s apart. isShown starts true and flips before the
	/// first tween, so the first step fades out: num 4 gives out, in, out, in and ends visible,
	/// while an odd num ends hidden.
	/// </summary>
	public IEnumerator FlashTVText(int num) {
		bool isShown = true;
		for (int i = num; i > 0; i--) {
			isShown = !isShown;
			if (isShown) {
				TweenAlpha.Begin(TVText.gameObject,0.2f,1f);
			}else {
				TweenAlpha.Begin(TVText.gameObject,0.2f,0f);
			}
			yield return new WaitForSeconds(0.2f);
		}
	}

	/// <summary>
	/// Disables the screen, then starts a 0.5 s move of the set to y = 1000.
	/// </summary>
	public IEnumerator HideTVSet() {
		TVScreen.SetActive(false);
		yield return TweenPosition.Begin(TVSet,0.5f,new Vector3(0f,1000f,0f));
	}

	/// <summary>
	/// Sets the requested animation on track 0 with TimeScale 0, which holds it while the TV is
	/// shown. The sound coroutine is then started without being awaited, and TimeScale 1 lets the
	/// animation play.
	/// </summary>
	public IEnumerator PlayTVScene(string animationName, string tvText) {
		Spine.Animation animationToPlay = spine.skeleton.data.FindAnimation(animationName);
		spine.state.SetAnimation(0, animationToPlay, false);
		spine.state.TimeScale = 0f;
		yield return StartCoroutine(ShowTVSet(tvText));
		StartCoroutine(playTVAudio(animationName));
		spine.state.TimeScale = 1f;
		// After a half-second wait, track 0 is polled every 0.1 s until GetCurrent(0) returns
		// null.
		yield return new WaitForSeconds(0.5f);
		while (spine.state.GetCurrent(0) != null) {
			yield return new WaitForSeconds(0.1f);
		}
		// Afterwards the supertiro animation is set on track 0 and run at ten times speed,
		// whichever animation was played.
		Spine.Animation animationToClear = spine.skeleton.data.FindAnimation("supertiro");
		spine.state.SetAnimation(0, animationToClear, false);
		spine.state.TimeScale = 10f;
	}

	/// <summary>
	/// Waits a delay chosen per animation, then plays the matching clip. Names must match the case
	/// labels exactly, and an unknown name logs an error.
	/// </summary>
	private IEnumerator playTVAudio(string animationName) {
		float waitTimeTvAudioFX = 0.3f;
		MyAudioClip tvAudioFXClip;
		switch (animationName)
		{
		case "supertiro":
			tvAudioFXClip = AudioManager.instance.powerUpShot;
			waitTimeTvAudioFX = 0.4f;
			break;
		case "superdefensa":
			tvAudioFXClip = AudioManager.instance.powerUpDefense;
			waitTimeTvAudioFX = 0.45f;
			break;
		case "superportero":
			tvAudioFXClip = AudioManager.instance.powerUpGoalKeeper;
			waitTimeTvAudioFX = 0.3f;
			break;
		case "inicio":
			tvAudioFXClip = AudioManager.instance.matchStart;
			waitTimeTvAudioFX = 0.3f;
			break;
		case "victoria":
			tvAudioFXClip = AudioManager.instance.victory;
			waitTimeTvAudioFX = 0.3f;
			break;
		case "derrota":
			tvAudioFXClip = AudioManager.instance.defeat;
			waitTimeTvAudioFX = 0.3f;
			break;
		case "parada":
			tvAudioFXClip = AudioManager.instance.miss;
			waitTimeTvAudioFX = 0.3f;
			break;
		case "gol":
			tvAudioFXClip = AudioManager.instance.goal;
			waitTimeTvAudioFX = 0.1f;
			break;
		default:
			tvAudioFXClip = null;
			Debug.LogError ("TV Audio FX not assigned");
			break;
		}
		yield return new WaitForSeconds(waitTimeTvAudioFX);
		tvAudioFXClip.FXPlay ();
	}

	/// <summary>
	/// Destroys the existing TurnLight children under both grids, then adds movementsPerTurn new
	/// lights to each grid, numbered from 1 and switched off, and repositions both grids.
	/// </summary>
	public void CreateTurnLights() {
		foreach(TurnLight tl in MyTurnLightsGrid.GetComponentsInChildren<TurnLight>())
		{
			Destroy (tl.gameObject);
		}
		foreach(TurnLight tl in OpponentTurnLightsGrid.GetComponentsInChildren<TurnLight>())
		{
			Destroy (tl.gameObject);
		}
		for (int a = 0; a < GameManager.Instance.movementsPerTurn; a++) {
			TurnLight tl = NGUITools.AddChild(MyTurnLightsGrid, turnLightPrefab).GetComponent<TurnLight>();
			myTurnLights.Add(tl);
			tl.turn_number = a+1;
			tl.SetOff();
		}
		for (int a = 0; a < GameManager.Instance.movementsPerTurn; a++) {
			TurnLight tl = NGUITools.AddChild(OpponentTurnLightsGrid, turnLightPrefab).GetComponent<TurnLight>();
			opponentTurnLights.Add(tl);
			tl.turn_number = a+1;
			tl.SetOff();
		}
		MyTurnLightsGrid.GetComponent<UIGrid>().Reposition();
		OpponentTurnLightsGrid.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Only the side whose turn it is shows lights, and each of its lights numbered up to
	/// leftMovements is on. With 3 lights and leftMovements 2, lights 1 and 2 are on and light 3 is
	/// off; every light on the other side is off, and 0 turns all lights off.
	/// </summary>
	public void UpdateTurnLights(bool myTurn, int leftMovements) {
		if (myTurn == true) {
			foreach (TurnLight tl in myTurnLights) {
				if (tl.turn_number <= leftMovements) tl.SetOn();
				else tl.SetOff();
			}
			foreach (TurnLight tl in opponentTurnLights) {
				tl.SetOff();
			}
		}
		else {
			foreach (TurnLight tl in opponentTurnLights) {
				if (tl.turn_number <= leftMovements) tl.SetOn();
				else tl.SetOff();
			}
			foreach (TurnLight tl in myTurnLights) {
				tl.SetOff();
			}
		}
	}
	
	/// <summary>
	/// Derives both counters from the match turn. For odd turn 5 with MaxMatchTurns 20, (int)5 / 2
	/// is 2 and Ceil(2.5) is 3, so the side whose turn it is shows 3/10 and the other side 2/10.
	/// Even turn 6 gives 3/10 to both sides.
	/// </summary>
	public void UpdatePendingTurns()
	{
		float actualTurn = GameManager.Instance.currentMatch.turn;
		if (actualTurn % 2 != 0) {
			if (GameManager.Instance.IsOpponentTurn() == true) {
				pendingMyTurnsLabel.text = ((int)actualTurn / 2).ToString() + "/" + GameManager.Instance.MaxMatchTurns/2;
				pendingOtherTurnsLabel.text = ((int)Mathf.Ceil(actualTurn / 2f)).ToString() + "/" + GameManager.Instance.MaxMatchTurns/2;
			}else {
				pendingMyTurnsLabel.text = ((int)Mathf.Ceil(actualTurn / 2f)).ToString() + "/" + GameManager.Instance.MaxMatchTurns/2;
				pendingOtherTurnsLabel.text = ((int)actualTurn / 2).ToString() + "/" + GameManager.Instance.MaxMatchTurns/2;
			}
		}else {
			pendingMyTurnsLabel.text = ((int)actualTurn / 2).ToString() + "/" + GameManager.Instance.MaxMatchTurns/2;
			pendingOtherTurnsLabel.text = pendingMyTurnsLabel.text;
		}
		// Fill is leftMatchTurns as a fraction of MaxMatchTurns; 14 of 20 gives 0.7.
		pendingTurnsBar.GetComponent<UIProgressBar>().value = (float)GameManager.Instance.leftMatchTurns / (float)GameManager.Instance.MaxMatchTurns;
	}

	/// <summary>
	/// Writes the given counts over half of MAX_MATCH_TURNS. That half is a float, so 20 prints as
	/// 10 and 21 prints as 10.5.
	/// </summary>
	public void UpdatePendingTurns(int myLeftTurns, int opponentLeftTurns) {
		pendingMyTurnsLabel.text = myLeftTurns.ToString() + "/" + (GenericMatch.MAX_MATCH_TURNS * 0.5f);
		pendingOtherTurnsLabel.text = opponentLeftTurns.ToString() + "/" + (GenericMatch.MAX_MATCH_TURNS * 0.5f);
	}

	/// <summary>
	/// Clamps negative remaining time to zero, shows it as hours:minutes:seconds, and fills the
	/// sprite with the fraction of totalTurnSeconds that is left.
	/// </summary>
	public void SetMyTimer(TimeSpan myTimeRemaining, float totalTurnSeconds) {
		TimeSpan remainingTimeSpan = TimeSpan.FromSeconds(Mathf.Max((float)myTimeRemaining.TotalSeconds,0));

		if (myPendingTimeLabel != null) {
			// Under one day the Hours field is used; from one day on, the truncated TotalHours
			// carries the days into the hour field, so 1 day 2 h 5 min shows 26:05:00.
			myPendingTimeLabel.text = string.Format ("{0:00}:{1:00}:{2:00}",
			                                         remainingTimeSpan.Days == 0 ? remainingTimeSpan.Hours : (int)remainingTimeSpan.TotalHours, remainingTimeSpan.Minutes, remainingTimeSpan.Seconds);
		}

		float timeSpanNormalized = (float)remainingTimeSpan.TotalSeconds / totalTurnSeconds;

		// At or below 20 % of the turn the sprite turns red: 50 s of 300 is about 0.17 and shows
		// red, while 120 s of 300 is 0.4 and shows blue.
		if (timeSpanNormalized > 0.2f) {
			myPendingTimeSprite.color = ColorManager.UIBlue;
		}else {
			myPendingTimeSprite.color = ColorManager.UIRed;
		}

		myPendingTimeSprite.fillAmount = timeSpanNormalized;

	}

	/// <summary>
	/// Same clamping, formatting and 20 % colour threshold as SetMyTimer, applied to the opponent's
	/// label and sprite.
	/// </summary>
	public void SetOpponentTimer(TimeSpan opponentTimeRemaining, float totalTurnSeconds) {
		TimeSpan remainingTimeSpan = TimeSpan.FromSeconds(Mathf.Max((float)opponentTimeRemaining.TotalSeconds,0));

		if (opponentPendingTimeLabel != null) {
			opponentPendingTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", 
			                                              remainingTimeSpan.Days == 0 ? remainingTimeSpan.Hours : (int)remainingTimeSpan.TotalHours, remainingTimeSpan.Minutes, remainingTimeSpan.Seconds);
		}

		float timeSpanNormalized = (float)remainingTimeSpan.TotalSeconds / totalTurnSeconds;
		
		if (timeSpanNormalized > 0.2f) {
			opponentPendingTimeSprite.color = ColorManager.UIBlue;
		}else {
			opponentPendingTimeSprite.color = ColorManager.UIRed;
		}
		
		opponentPendingTimeSprite.fillAmount = timeSpanNormalized;
	}
}
