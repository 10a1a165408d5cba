/*
 * Ties one store pack id to GenericStoreManager: every getter forwards packId, or the item id
 * looked up from it, to the shared manager instance. BuyPack decides what a tap does. If the item
 * is owned and not consumable, the tap toggles the shield: unequipping re-equips the team's custom
 * shield, and equipping uses spriteName. Otherwise a RealMoney pack is bought at once, and any
 * other currency first goes through a confirmation prompt.
 */
using UnityEngine;

[AddComponentMenu("Store/StoreItem")]
public class StoreItem : MonoBehaviour
{
    /// <summary>
    /// Key used by every lookup and purchase below.
    /// </summary>
    public string packId;

    /// <summary>
    /// Compared with the team's equippedShield to choose between unequip and equip, and passed as
    /// the shield to equip.
    /// </summary>
    public string spriteName;

    public bool isConsumable
    {
        // Read from the manager on each access and never cached.
        get { return GenericStoreManager.instance.IsConsumable(packId); }
    }

    public string GetPackName()
    {
        return GenericStoreManager.instance.GetPackNameByPackId(packId);
    }

    public string GetPackDescription()
    {
        return GenericStoreManager.instance.GetPackDescriptionByPackId(packId);
    }

    public double GetPackPrice()
    {
        return GenericStoreManager.instance.GetPackPriceByPackId(packId);
    }

    public double GetRawPackPrice()
    {
        return GenericStoreManager.instance.GetRawPackPriceByPackId(packId); 
    }

    public VirtualStoreElement.CurrencyType GetCurrencyToBuyPack()
    {
        return GenericStoreManager.instance.GetPackCurrencyTypeByPackId(packId);
    }

    public int GetItemBalance()
    {
        // The balance is looked up by item id, not by pack id, so packs that share an item report
        // the same balance.
        return GenericStoreManager.instance.GetItemBalanceByItemId(GenericStoreManager.instance.GetItemIdByPackId(packId));
    }

    public bool IsDiscounted()
    {
        return GenericStoreManager.instance.IsOfferActive(packId);
    }

    public double GetPriceDiscountMultiplier()
    {
        return GenericStoreManager.instance.GetPriceDiscountMultiplier(packId);
    }

	/// <summary>
	/// Buys the pack.
	/// </summary>
	public void BuyPack()
	{
		// CHECK SI TIENE EL ITEM
		if(GenericStoreManager.instance.HasItem(GenericStoreManager.instance.GetItemIdByPackId(packId)) && !isConsumable)
		{
			// CHECK SI ES EL ESCUDO ACTUAL
            // you have the item
            if (PlayerManager.instance.userTeam.equippedShield == spriteName)
            {
                // DESEQUIPAR
                GenericStoreManager.instance.EquipCustomShield(PlayerManager.instance.userTeam.shield, GenericStoreManager.instance.ShieldSavedCallback);
            }
            else
            {
                // EQUIPAR
                GenericStoreManager.instance.EquipOfficialShield(spriteName);
            }
		}
		else
		{
            // you don't have the item yet
            if (GetCurrencyToBuyPack() == VirtualStoreElement.CurrencyType.RealMoney)
            {
                // Real money skips the confirmation panel. Every other currency type, None
                // included, goes through AskForConfirmationToBuy.
                GenericStoreManager.instance.BuyPackByPackId(packId);
            }
            else
            {
                //  MOSTRAR PANEL DE CONFIRMACION DE COMPRA
                GenericStoreManager.instance.AskForConfirmationToBuy(packId);
            }
        }
    }
}
