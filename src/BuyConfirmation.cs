using UnityEngine;

/// <summary>
/// Asks the player to confirm a purchase with bills or liga points before it is sent. Confirming
/// hands the pack to GenericStoreManager.BuyPackByPackId, which closes this popup itself.
/// </summary>
public class BuyConfirmation : MonoBehaviour
{
	public static BuyConfirmation instance;

	public UILabel labelPackName;
	public UILabel labelPrice;
	public UISprite spriteCurrency;

	private string packId;

	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}

	public void ShowConfirmationPopup(string packId)
	{
		this.packId = packId;
		labelPackName.text = GenericStoreManager.instance.GetPackNameByPackId(packId).ToUpper();
		labelPrice.text = Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES((float)GenericStoreManager.instance.GetPackPriceByPackId(packId));
		spriteCurrency.spriteName = GenericStoreManager.instance.GetPackCurrencyTypeByPackId(packId) == VirtualStoreElement.CurrencyType.Bill ? "Bill" : "AlleRoPoints";
		MenuManager.instance.MoveToPanel(GetComponent<CustomPopUp>());
	}

	public void OnConfirmClicked()
	{
		GenericStoreManager.instance.BuyPackByPackId(packId);
	}

	public void OnCancelClicked()
	{
		MenuManager.instance.Back();
	}
}
