/*
 * On start, frees unused assets, forces a garbage collection, then loads the next scene by build
 * index.
 */
using UnityEngine;

public class UnloadAssets : MonoBehaviour {

	// Use this for initialization
	void Start () {

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        Application.LoadLevel(Application.loadedLevel + 1);
	
	}
	
}
