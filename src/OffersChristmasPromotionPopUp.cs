using UnityEngine;

/// <summary>
/// Advertises the Christmas offers of the shop; the player can go straight there or close it.
/// </summary>
public class OffersChristmasPromotionPopUp : MonoBehaviour
{
	public CustomPanel shopPanel;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void GoToShop()
	{
		gameObject.SetActive(false);
		MenuManager.instance.MoveToPanel(shopPanel);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}
