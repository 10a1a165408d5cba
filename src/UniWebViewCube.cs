/*
 * On each collision with an object named Target, reports the seconds since Start to the web view
 * demo and flags the first hit.
 */
using UnityEngine;

public class UniWebViewCube : MonoBehaviour {
	public UniWebDemo webViewDemo;
	private float startTime;
	private bool firstHit = true;

	// Use this for initialization
	void Start () {
		startTime = Time.time;
	}

	void OnCollisionEnter(Collision col) {
		if (col.gameObject.name == "Target") {
			webViewDemo.ShowAlertInWebview(Time.time - startTime, firstHit);
			firstHit = false;
		}
	}
}
