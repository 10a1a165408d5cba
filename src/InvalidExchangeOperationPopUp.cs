using UnityEngine;

/// <summary>
/// Explains why a player exchange in the market cannot go ahead.
/// </summary>
public class InvalidExchangeOperationPopUp : MonoBehaviour
{
	public UILabel labelMessage;

	public void Show(string message)
	{
		labelMessage.text = message;
		MenuManager.instance.MoveToPanel(GetComponent<CustomPopUp>());
	}
}
