/*
 * Fills one store entry's labels and sprites from its StoreItem and redraws them whenever a
 * purchase, a shield change or a player recovery is reported. OnEnable draws once and subscribes
 * to four static events, and OnDisable removes the same four handlers so a disabled entry stops
 * redrawing. Each handler just calls SetStoreItemInfo. That method sets the name, the description,
 * the price with its currency marker, the optional colours, the stock and, for non-consumables,
 * the equip label.
 */
using UnityEngine;

public class StoreItemGUI : MonoBehaviour
{
    public StoreItem        storeItem;
    public UISprite         storeItemSprite;
    public UILabel          price;
    public UILabel          itemName;
    public UILabel          itemDescription;
    public UILabel          stockLabel;
    public GameObject       stockGO;
    /// <summary>
    /// Only consulted when stockGO is set. When false, the stock object is hidden.
    /// </summary>
    public bool             showStock;
    // Premium money
    public GameObject       realMoneyLabelGO;
    /// <summary>
    /// Shown only for AlleRoPoints prices, while billsSpriteGO is shown only for Bill prices and
    /// realMoneyLabelGO only for RealMoney.
    /// </summary>
    public GameObject       ligaPointsSpriteGO;
    public GameObject       billsSpriteGO;

    public Color            outlineColor;
    public Color            backgroundColor;
    public UISprite         outlineSprite;
    public UISprite         backgroundSprite;
    /// <summary>
    /// When false, both sprites keep their existing colours and outlineColor and backgroundColor
    /// are ignored.
    /// </summary>
    public bool             overrideColor;

    /// <summary>
    /// Hidden, with equipLabel shown instead, once a non-consumable is owned. Nothing in this class
    /// reactivates them.
    /// </summary>
    public GameObject       currencyGO;
    public GameObject       priceGO;
    public UILabel          equipLabel;


    void Awake()
    {
        // Awake runs before OnEnable, so the fallback StoreItem is in place before the first
        // SetStoreItemInfo.
        if (storeItem == null)
        {
            storeItem = this.gameObject.GetComponent<StoreItem>();
        }
    }

    void OnEnable()
    {
        // Drawn once before subscribing, then kept current by the events below.
        SetStoreItemInfo();

        // Each += here has a matching -= in OnDisable. Without it, the static events would keep
        // calling a disabled or destroyed entry.
        GenericStoreManager.OnVirtualPurchaseEnded += OnPurchaseMade;
        GenericStoreManager.OnOfficialShieldEquipped += OnOfficialShieldEquipped;
        GenericStoreManager.OnOfficialShieldUnequipped += OnOfficialShieldUnequipped;

        RecoverEnergyPopup.OnRecoverPlayer += OnRecoverPlayer;
    }

    void OnDisable()
    {
        GenericStoreManager.OnVirtualPurchaseEnded -= OnPurchaseMade;
        GenericStoreManager.OnOfficialShieldEquipped -= OnOfficialShieldEquipped;
        GenericStoreManager.OnOfficialShieldUnequipped -= OnOfficialShieldUnequipped;

        RecoverEnergyPopup.OnRecoverPlayer -= OnRecoverPlayer;
    }

    public void SetStoreItemInfo()
    {
        Debug.Log("Setting StoreInfo: " + this.gameObject.name);

        //DESCRIPTION
		
		if(itemName)
        	itemName.text = storeItem.GetPackName().ToUpper();
		// The name and description labels are optional and are skipped when unassigned. The price
		// label and the three currency objects must be assigned.
		if(itemDescription)
       	 	itemDescription.text = storeItem.GetPackDescription();

		//PRICE
        switch (storeItem.GetCurrencyToBuyPack())
        {
            // Bill and AlleRoPoints share the money formatter and differ only in which currency
            // sprite shows.
            case VirtualStoreElement.CurrencyType.Bill:
                price.text = BZLocalization.Instance.GetStringFormatedForMoneyES((float)storeItem.GetPackPrice());
                realMoneyLabelGO.SetActive(false);
                ligaPointsSpriteGO.SetActive(false);
                billsSpriteGO.SetActive(true);
                break;
            case VirtualStoreElement.CurrencyType.AlleRoPoints:
                price.text = BZLocalization.Instance.GetStringFormatedForMoneyES((float)storeItem.GetPackPrice());
                realMoneyLabelGO.SetActive(false);
                ligaPointsSpriteGO.SetActive(true);
                billsSpriteGO.SetActive(false);
                break;
            case VirtualStoreElement.CurrencyType.RealMoney:
                // Real money is shown with two decimals, for example 0.99 as "0.99", using the
                // current culture's decimal separator.
                price.text = storeItem.GetPackPrice().ToString("F2");
                realMoneyLabelGO.SetActive(true);
                ligaPointsSpriteGO.SetActive(false);
                billsSpriteGO.SetActive(false);
                break;
            default:
                // Any other currency, None included, shows the localized Error text and hides all
                // three currency markers.
                price.text = I2.Loc.ScriptLocalization.Get("Error", false);
                realMoneyLabelGO.SetActive(false);
                ligaPointsSpriteGO.SetActive(false);
                billsSpriteGO.SetActive(false);
                break;
        }

        //COLOR OVERRIDE
        if (overrideColor)
        {
            outlineSprite.color = outlineColor;
            backgroundSprite.color = backgroundColor;
        }

        //STOCK
        UpdateStoreItemBalance();

        //EQUIPABLE ITEM INFO
		if(!storeItem.isConsumable)
		{
            // Only non-consumables can be equipped, so consumables keep their price display.
            SetEquipableItemInformation();
		}
    }



    public void UpdateStoreItemBalance()
    {
        Debug.Log("Updating Item Balance...");
        //STOCK
        if (stockGO != null)
        {
            if (showStock)
            {
                stockGO.SetActive(true);
                stockLabel.text = storeItem.GetItemBalance().ToString();
            }
            else
            {
                stockGO.SetActive(false);
            }
        }
    }

    public void SetEquipableItemInformation()
    {
        // Owning at least one unit switches the entry from a price to an equip action. At zero,
        // the price stays visible.
        if (storeItem.GetItemBalance() > 0)
        {
            // Matches BuyPack: when this sprite is the equipped shield, a press unequips, so the
            // label offers that action.
            if (PlayerManager.instance.userTeam.equippedShield == storeItem.spriteName)
            {
                equipLabel.text = I2.Loc.ScriptLocalization.Get("DESEQUIPAR", false);
            }
            else
            {
                equipLabel.text = I2.Loc.ScriptLocalization.Get("EQUIPAR", false);
            }

            currencyGO.SetActive(false);
            priceGO.SetActive(false);
            equipLabel.gameObject.SetActive(true);
        }
    }

	public void OnPurchaseMade()
	{
        SetStoreItemInfo();
	}

    public void OnOfficialShieldEquipped()
    {
        SetStoreItemInfo();
    }

    public void OnOfficialShieldUnequipped()
    {
        SetStoreItemInfo();
    }

    public void OnRecoverPlayer(bool b, PlayerTeamParseClass ptpc)
    {
        SetStoreItemInfo();
    }
}
