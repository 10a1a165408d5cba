using UnityEngine;

/// <summary>
/// Both handlers are empty; the component carries no behaviour.
/// </summary>
public class ActiveMatchItem : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
