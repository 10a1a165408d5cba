/*
 * Holds a division label reference; enabling the component does nothing.
 */
using UnityEngine;

public class RewardTopPanelHandler : MonoBehaviour {

	public UILabel divisionLabel;

	void OnEnable () 
	{

	}
}
