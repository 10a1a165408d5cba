/*
 * Drives the match camera and the rotating field: it starts the opening animation and ambient
 * audio, then swings the field's parent left or right toward one team's side and back to center
 * using iTween. fieldRotation records which of three positions the field is at, so each call picks
 * the angle that gets it from there to the target. When a rotation finishes,
 * ChangeDepthOfGoalkeeper raises that team's goalkeeper panel and fires MatchEventManager's
 * generic animation-ended event. If no rotation is needed, the same event fires at once. The two
 * panels are switched between depthSelected and depthBackground to bring one to the front.
 */
using UnityEngine;
using System.Collections;

public class Camera3DManager : MonoBehaviour {

	public enum FieldRotation 
	{
		left,
		center,
		right
	}

	/// <summary>
	/// Set in Awake, so each Awake overwrites it and the most recently awakened instance is the one
	/// other code reaches.
	/// </summary>
	public static Camera3DManager Instance;

	public GameObject field;
	public GameObject greenField;

	public UIPanel panelMyGoalkeeperPanel;
	public UIPanel panelOtherGoalkeeperPanel;

	public int depthSelected;
	public int depthBackground;

	/// <summary>
	/// Field angles implied by the tweens: left is -15 degrees, center 0, right +15. Every rotating
	/// branch updates this value.
	/// </summary>
	public FieldRotation fieldRotation = FieldRotation.center;




	void Awake()
	{
		Instance = this;
	}


	void Start () 
	{
	}
	
	void Update () 
	{
	
	}

	public IEnumerator InitMatchAnimationCoroutine()
	{
		AudioManager.instance.StartRandomSecondaryAmbientSounds();
		AudioManager.instance.M_BaseAmbientMusic.LoopedPlay();		
		GetComponent<Camera>().enabled = true;
		field.GetComponent<Animator>  ().SetTrigger ("Init");
		// A caller that yields on this coroutine resumes 2.5 seconds after the Init trigger,
		// giving the field animation time to play.
		yield return new WaitForSeconds(2.5f);
	}

	public void MoveCameraToSideOfTeam(bool myTeam)
	{
		Debug.Log("MoveCameraToSideOfTeam: "+myTeam);
        AudioManager.instance.fieldRotating.FXPlay();
		
		if (myTeam)
		{
			if (fieldRotation == FieldRotation.right)
			{
				// iTween's RotateBy multiplies amount by 360, so -30/360 turns -30 degrees: right
				// (+15) to left (-15).
				iTween.RotateBy(field.transform.parent.gameObject,iTween.Hash("time",0.25f,
				                                                              "amount",new Vector3(0,-30/360.0f,0),
				                                                              "easetype",iTween.EaseType.easeInOutSine,
				                                                              "delay",0.25f,
				                                                              "oncomplete", "ChangeDepthOfGoalkeeper",
				                                                              "oncompletetarget", this.gameObject,						                                                             "oncompleteparams", myTeam));
				fieldRotation = FieldRotation.left;

				// The other team's panel drops to background at once. This team's panel is raised
				// only when the tween completes, 0.25 s delay plus 0.25 s tween later, in
				// ChangeDepthOfGoalkeeper.
				panelOtherGoalkeeperPanel.depth = depthBackground;				
			}
			//真ん中 -> 左に回転
			else if (fieldRotation == FieldRotation.center)
			{
				// -15 degrees, center (0) to left (-15).
				iTween.RotateBy(field.transform.parent.gameObject,iTween.Hash("time",0.25f,
				                                                              "amount",new Vector3(0,-15/360.0f,0),
				                                                              "easetype",iTween.EaseType.easeInOutSine,
				                                                              "delay",0.25f,
				                                                              "oncomplete", "ChangeDepthOfGoalkeeper",
				                                                              "oncompletetarget", this.gameObject,
				                                                              "oncompleteparams", myTeam));
				fieldRotation = FieldRotation.left;

				panelOtherGoalkeeperPanel.depth = depthBackground;			
			}
			else
			{
				// Already on the left, so no tween runs and nothing would call
				// ChangeDepthOfGoalkeeper. The event is raised here so a caller waiting on it
				// still continues.
				MatchEventManager.ThrowOnGenericAnimationEnded();
			}
		}
		else
		{
			if (fieldRotation == FieldRotation.left)
			{
				// +30 degrees, left (-15) to right (+15).
				iTween.RotateBy(field.transform.parent.gameObject,iTween.Hash("time",0.25f,
				                                                              "amount",new Vector3(0,30/360.0f,0),
				                                                              "easetype",iTween.EaseType.easeInOutSine,
				                                                              "delay",0.25f,
				                                                              "oncomplete", "ChangeDepthOfGoalkeeper",
				                                                              "oncompletetarget", this.gameObject,        				                                                      "oncompleteparams", myTeam));
				fieldRotation = FieldRotation.right;

				panelMyGoalkeeperPanel.depth = depthBackground;

			}
			//真ん中 -> 右に回転
			else if (fieldRotation == FieldRotation.center)
			{
				// +15 degrees, center (0) to right (+15).
				iTween.RotateBy(field.transform.parent.gameObject,iTween.Hash("time",0.25f,
				                                                              "amount",new Vector3(0,15/360.0f,0),
				                                                              "easetype",iTween.EaseType.easeInOutSine,
				                                                              "delay",0.25f,
				                                                              "oncomplete", "ChangeDepthOfGoalkeeper",
				                                                              "oncompletetarget", this.gameObject,	                                                                                             "oncompleteparams", myTeam));
				fieldRotation = FieldRotation.right;

				panelMyGoalkeeperPanel.depth = depthBackground;
			}
			else
			{
				// Already on the right: no tween, so the ended event is raised directly.
				MatchEventManager.ThrowOnGenericAnimationEnded();
			}

		}
	}

	/// <summary>
	/// iTween completion callback. The bool passed as oncompleteparams arrives boxed as object and
	/// is cast back. It raises the same ended event as the no-rotation branches, so each side move
	/// ends with this event.
	/// </summary>
	void ChangeDepthOfGoalkeeper(object myTeam)
	{
		if ((bool)myTeam)
		{
			panelMyGoalkeeperPanel.depth = depthSelected;
		}
		else
		{
			panelOtherGoalkeeperPanel.depth = depthSelected;
		}

		MatchEventManager.ThrowOnGenericAnimationEnded();
	}

	/// <summary>
	/// Rotates by 15 degrees back to 0 and lowers both panels to background. Unlike the side moves,
	/// it has no completion callback and raises no event. If the field is already centered, nothing
	/// happens.
	/// </summary>
	public void CenterCamera()
	{
		//左から中央に回転
		if (fieldRotation == FieldRotation.left)
		{
			iTween.RotateBy(field.transform.parent.gameObject,iTween.Hash("time",0.24f,
			                                                              "amount",new Vector3(0,15/360.0f,0),
			                                                              "easetype",iTween.EaseType.easeInOutSine));
			fieldRotation = FieldRotation.center;

			panelMyGoalkeeperPanel.depth = depthBackground;
			panelOtherGoalkeeperPanel.depth = depthBackground;
		}
		//右から中央に回転
		else if (fieldRotation == FieldRotation.right)
		{
			iTween.RotateBy(field.transform.parent.gameObject,iTween.Hash("time",0.24f,
			                                                              "amount",new Vector3(0,-15/360.0f,0),
			                                                              "easetype",iTween.EaseType.easeInOutSine));
			fieldRotation = FieldRotation.center;

			panelMyGoalkeeperPanel.depth = depthBackground;
			panelOtherGoalkeeperPanel.depth = depthBackground;	
		}	
		
	}

	/// <summary>
	/// Passes f unchanged to the "_grasTiling" float property of greenField's material.
	/// </summary>
	public void ChangeTiling(float f)
	{
		greenField.renderer.material.SetFloat("_grasTiling",f);
	}
	
}
