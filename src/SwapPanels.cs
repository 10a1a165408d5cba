/*
 * On click, deactivates each object in toDisable and then activates toEnable.
 */
using UnityEngine;

public class SwapPanels : MonoBehaviour {

	public GameObject[] toDisable;
	public GameObject toEnable;
	void OnClick()
	{
		foreach (GameObject obj in toDisable)
		{
			obj.SetActive(false);
		}

		toEnable.SetActive(true);
	}
}
