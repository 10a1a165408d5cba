using UnityEngine;

/// <summary>
/// The Christmas gift for new users. Showing it tells the server it was seen; collecting it asks
/// the server for the gift through the PromotionParseNotificator beside it.
/// </summary>
public class UserChristmasGiftPromotionPopUp : MonoBehaviour
{
	public void Show()
	{
		gameObject.SetActive(true);
		GetComponent<PromotionParseNotificator>().NotifyPromotionShowed();
	}

	public void OnCollectClicked()
	{
		GetComponent<PromotionParseNotificator>().SetUniquePromotionGot();
		gameObject.SetActive(false);
	}
}
