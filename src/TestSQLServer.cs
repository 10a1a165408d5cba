using UnityEngine;

/// <summary>
/// Empty test component; connect does nothing.
/// </summary>
public class TestSQLServer : MonoBehaviour {



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void connect(){
	}
}
