/*
 * Shapes a goal area from two tube meshes whose cut-away slices add up to its angle. Setting Angle
 * restarts a coroutine. A smaller angle applies at once, and a larger one grows step by step,
 * rebuilding both meshes each time.
 */
using UnityEngine;
using System.Collections;
using PrimitivesPro.GameObjects;

public class GoalArea : MonoBehaviour {
	public static float angleStep = 1;
	public static float areaIncreaseSpeed = 0.05f;

	public Tube leftTube;
	public Tube rightTube;

	private float _angle;

	public float Angle {
		get
		{
			// Each tube contributes what its slice is short of 360, e.g. slices of 340 and 340
			// make 40.
			return (360 - leftTube.slice) + (360 - rightTube.slice); 
		}
		set{
			//Determine increasing or decreasing area
			StopCoroutine("AdjustGoalArea");
			StartCoroutine("AdjustGoalArea", value);
		}
	}
	
	IEnumerator AdjustGoalArea(float newAngle)
	{
		Debug.Log("Angle" + Angle.ToString() + " newAngle:" + newAngle.ToString());
		
		// Shrinking jumps straight to the new angle. Growing adds angleStep every
		// areaIncreaseSpeed seconds, half to each tube, until the angle is reached.
		if(Angle >= newAngle)
		{
			SetGoalAreaAngle(newAngle);
		}
		else
		{
			while(Angle < newAngle)
			{
				AdjustGoalAreaAngle(angleStep);
				yield return new WaitForSeconds(areaIncreaseSpeed);
			}
		}
		
		yield return null;
	}
	
	void AdjustGoalAreaAngle(float step)
	{
		leftTube.slice -= step/2;
		leftTube.GenerateGeometry();
		
		rightTube.slice -= step/2;
		rightTube.transform.Rotate(Vector3.up, step/2);
		rightTube.GenerateGeometry();
	}
	
	void SetGoalAreaAngle(float angle)
	{
		Debug.Log("Directly Setting Area" +angle.ToString());
		leftTube.slice = 360 - angle/2;
		leftTube.GenerateGeometry();
		
		rightTube.slice = 360 - angle/2;
		rightTube.transform.localEulerAngles = new Vector3(0,0,0);
		rightTube.transform.Rotate(new Vector3(0,angle/2,0));
		rightTube.GenerateGeometry();
	}
	
	public float GetMinAreaAngle()
	{
		return transform.localRotation.eulerAngles.y - Angle/2;
	}
	
	public float GetMaxAreaAngle()
	{
		return transform.localRotation.eulerAngles.y + Angle/2;
	}
}
