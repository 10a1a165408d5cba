/*
 * Fills in an insufficient-funds popup: on enable, it picks currency icons and a recommended pack
 * for neededAmount in the store's selected currency, then shows that pack. On disable, the pack is
 * hidden again. neededAmount must be set before the popup is enabled.
 */
using UnityEngine;

public class InssuficientFundsPopup : MonoBehaviour
{
    public static InssuficientFundsPopup instance;
    public UISprite popupCurrencySymbol;
    public UISprite storeItemIcon;
    public StoreItem recommendedStoreItem;
    public double neededAmount;
    public CustomPanel shopPanel;
    
    void Awake()
    {
        instance = this;
    }
    void OnEnable()
    {
        // Without a store manager, nothing is set and the recommended item stays hidden.
        if (GenericStoreManager.instance == null)
            return;

        // Other currency types leave the sprites and packId unchanged, yet the item is still shown
        // below.
        switch(GenericStoreManager.instance.selectedCurrency)
        {
            case VirtualStoreElement.CurrencyType.Bill:
                this.popupCurrencySymbol.spriteName = "Bill";
                this.storeItemIcon.spriteName = "Bill";
                this.recommendedStoreItem.packId = GenericStoreManager.instance.GetRecommendedCurrencyPackByAmount("bills", neededAmount).packId;
                this.recommendedStoreItem.spriteName = "currency2";
                break;
            case VirtualStoreElement.CurrencyType.AlleRoPoints:
                this.popupCurrencySymbol.spriteName = "AlleRoPoints";
                this.storeItemIcon.spriteName = "AlleRoPoints";
                this.recommendedStoreItem.packId = GenericStoreManager.instance.GetRecommendedCurrencyPackByAmount("laligapoints", neededAmount).packId;
                this.recommendedStoreItem.spriteName = "LLP2";
                break;
        }

        this.popupCurrencySymbol.width = 130;
        this.popupCurrencySymbol.height = 137;
        this.recommendedStoreItem.gameObject.SetActive(true);
    }

    void OnDisable()
    {
        this.recommendedStoreItem.gameObject.SetActive(false);
    }

    public void GoToShop()
    {
        // Set before moving, so the shop opens with currencies listed first.
        shopPanel.GetComponent<ShopScreen>().showCurrenciesFirst = true;
        MenuManager.instance.MoveToPanel(shopPanel);
    }
}
