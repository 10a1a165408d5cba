/*
 * Scales its object once at start by the main camera's width-to-height aspect: 1.05 at 0.563 or
 * below, 1.15 for every other aspect.
 */
using UnityEngine;

public class GridResolutionResizer : MonoBehaviour {

	void Start () {
		// A portrait 9:16 screen gives 0.5625 and takes this first branch.
		if(Camera.main.aspect <= 0.563f)
		{
			Debug.Log("16:9");
			gameObject.transform.localScale = new Vector3(1.05f, 1.05f, 1f);
		}
		else if(Camera.main.aspect <= 0.63f)
		{
			Debug.Log("16:10");
			gameObject.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
		}
		else if(Camera.main.aspect >= 0.67f) //ipad/3:2
		{
			Debug.Log("3:2");
			gameObject.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
		}
		else // 4:3
		{
			Debug.Log("4:3");
			gameObject.transform.localScale = new Vector3(1.15f, 1.15f, 1f);
		}
	}
	
	void Update () {
	
	}
}
