using UnityEngine;

/// <summary>
/// Tells the player that a store purchase could not be verified, with the failure code. It only
/// appears while the shop is on screen.
/// </summary>
public class FailedPurchasePopup : MonoBehaviour
{
	public UILabel labelMessage;

	public void ShowIfInStore(int code)
	{
		if (ShopScreen.instance == null || !ShopScreen.instance.gameObject.activeInHierarchy)
		{
			return;
		}
		labelMessage.text = I2.Loc.ScriptLocalization.Get("No se ha podido verificar la compra.") + " (" + code + ")";
		MenuManager.instance.MoveToPanel(GetComponent<CustomPopUp>());
	}
}
