/*
 * Connects the game's store catalog to the Soomla store. Init builds Soomla currencies and
 * currency packs from the RealMoney entries in GenericStoreManager's storeGameElements, then
 * initializes Soomla with them. The name and price lookups query Soomla's StoreInfo by id.
 * BuyPackByPackId records the chosen pack in lastPack before asking Soomla to buy, and
 * VerifyPurchase later sends that pack's id with the purchase token to a Parse cloud task.
 * OnStoreInited hands the positive Soomla balances to GenericStoreManager and then runs the
 * onStoreInited callback, so Init must have run first to set gsAssets.
 */
using UnityEngine;

using Parse;
using System.Collections.Generic;

using I2.Loc;
public class SoomlaStoreManager : IStoreManager
{
    public FailedPurchasePopup failedVerification;

    /// <summary>
    /// Pack chosen by the latest BuyPackByPackId call. VerifyPurchase reads its packId, so a
    /// purchase must be started through this class before it is verified.
    /// </summary>
    VirtualStoreElement _lastPack;

    public VirtualStoreElement lastPack { get { return _lastPack; } set { _lastPack = value; } }

    public System.Action _onStoreInited;

    /// <summary>
    /// Created in Init with this manager passed in, and replaced on each Init call.
    /// </summary>
    static Soomla.Store.GameStoreEventHandler eventHandler;

    /// <summary>
    /// Asset set handed to Soomla in Init. SyncInventoryFromSoomla iterates its goods, so it is
    /// null until Init has run.
    /// </summary>
    Soomla.Store.GameStoreAssets gsAssets;

    public System.Action onStoreInited
    {
        get { return _onStoreInited; }
        set { _onStoreInited = value; }
    }

    public void Init()
	{
        Debug.Log("SoomlaStoreManager - Init");

        // Highway is initialized first, then GrowSync with both flags set to false, and the store
        // itself last.
        Grow.Highway.GrowHighway.Initialize();

        bool osVersionSupported = false;
        bool shouldShowDebugText = false;
        Grow.Sync.GrowSync.Initialize(osVersionSupported, shouldShowDebugText);
        Debug.Log("SoomlaStoreManager - GrowSync.Initialize");

        //Eventhandler
        eventHandler = new Soomla.Store.GameStoreEventHandler(this);

        //Assets
        gsAssets = new Soomla.Store.GameStoreAssets(CreateVirtualCurrencyPacks(), CreateVirtualCurrencies());

        // Packs and currencies are built from the same RealMoney catalog entries, so every pack's
        // itemId has a matching currency in the same asset set.
        Soomla.Store.SoomlaStore.Initialize(gsAssets);
        Debug.Log("SoomlaStoreManager - SoomlaStore.Initialize");
    }

	public string GetPackNameByPackId(string packId)
    {
        Debug.Log("SoomlaStoreManager - GetItemNameByItemId");

        // The pack id is used as the Soomla item id here. The name is the packName captured when
        // the pack was built, in whatever language was current during Init.
        return Soomla.Store.StoreInfo.GetItemByItemId(packId).Name;
    }

	public double GetPackPriceByPackId(string packId)
    {
        Debug.Log("SoomlaStoreManager - GetItemPriceByItemId: " + packId);
        // Looked up by product id. CreateVirtualCurrencyPacks uses each pack's packId as its
        // market product id.
        Soomla.Store.PurchasableVirtualItem pvi = Soomla.Store.StoreInfo.GetPurchasableItemWithProductId(packId);
        
        if (pvi.PurchaseType is Soomla.Store.PurchaseWithMarket)
        {
            Soomla.Store.PurchaseWithMarket pwm = (Soomla.Store.PurchaseWithMarket)pvi.PurchaseType;
            return (double) pwm.MarketItem.Price;
        }
        else
        {
            // Packs not sold on the market give -1.0 in place of a price.
            return -1.0 ;
        }
    }

	/// <summary>
	/// The cast throws if the item is not a VirtualGood. Items bought with a virtual item map to
	/// Bill and market items to AlleRoPoints; anything else gives None.
	/// </summary>
	public VirtualStoreElement.CurrencyType GetPackCurrencyTypeByPackId(string packId)
    {
        Debug.Log("SoomlaStoreManager - GetItemCurrencyTypeByItemId");

        Soomla.Store.VirtualGood vg = (Soomla.Store.VirtualGood)Soomla.Store.StoreInfo.GetItemByItemId(packId);

        if (vg.PurchaseType is Soomla.Store.PurchaseWithVirtualItem)
        {
            return VirtualStoreElement.CurrencyType.Bill;
        }
        else if (vg.PurchaseType is Soomla.Store.PurchaseWithMarket)
        {
            return VirtualStoreElement.CurrencyType.AlleRoPoints;
        }

        return VirtualStoreElement.CurrencyType.None;
    }

    public int GetItemBalanceByItemId(string itemId)
    {
        Debug.Log("SoomlaStoreManager - GetItemBalanceByItemId");
        return 0;
    }

    public void BuyPackByPackId(string packId)
    {
        Debug.Log("SoomlaStoreManager - BuyItemByItemId: " + packId);
        // Recorded before the purchase starts so that VerifyPurchase can send the matching packId.
        lastPack = GenericStoreManager.instance.GetVirtualStoreElementByPackId(packId);

        Soomla.Store.StoreInventory.BuyItem(packId);
    }
	// LLAMA A ESTA FUNCION CON LOS DATOS CONSEGUIDOS DEL GOOGLEBILLING
	public void VerifyPurchase(Dictionary<string,object> payload, System.Action<Dictionary<string,object>> callback)
    {
        // Both keys must be present in payload, or the indexer throws KeyNotFoundException before
        // any Parse call is made.
        string androidPurchaseId = payload["purchaseToken"].ToString();
        string storeLogId = payload["storeLogId"].ToString();

        // The server task receives the token, the store log id and the pack from the last
        // BuyPackByPackId call. Its reply is passed straight to callback.
        ParseManager.instance.CallTask("VerifyAndroidMarketPurchase", new Dictionary<string, object>() {
            {"storeLogId", storeLogId},
            {"purchaseToken", androidPurchaseId},
            {"packId", _lastPack.packId}
            }, callback, true, 0);
	}

	Soomla.Store.VirtualCurrencyPack[] CreateVirtualCurrencyPacks()
    {
		List<Soomla.Store.VirtualCurrencyPack> vcList = new List<Soomla.Store.VirtualCurrencyPack>();

		// Only RealMoney catalog entries become Soomla packs. Each one is sold on the market under
		// its own packId at packPrice and grants itemAmount of the currency itemId.
		foreach(VirtualStoreElement vse in GenericStoreManager.instance.storeGameElements.Values)
            if(vse.packCurrencyType == VirtualStoreElement.CurrencyType.RealMoney)
                vcList.Add(new Soomla.Store.VirtualCurrencyPack(vse.packName, vse.packDescription, vse.packId, vse.itemAmount, vse.itemId, new Soomla.Store.PurchaseWithMarket(vse.packId, vse.packPrice)));

        return vcList.ToArray();
    }
    
    Soomla.Store.VirtualCurrency[] CreateVirtualCurrencies()
    {
        List<Soomla.Store.VirtualCurrency> vcList = new List<Soomla.Store.VirtualCurrency>();

        foreach (VirtualStoreElement vse in GenericStoreManager.instance.storeGameElements.Values)
        {
            if (vse.packCurrencyType == VirtualStoreElement.CurrencyType.RealMoney)
            {
                // FindIndex keeps one currency per itemId. For example, a 100-unit pack and a
                // 500-unit pack of the same itemId produce a single currency.
                if (vcList.FindIndex(x => x.ItemId == vse.itemId) < 0)
                {
                    // The item id doubles as the currency's name, and the description is left
                    // empty.
                    vcList.Add(new Soomla.Store.VirtualCurrency(vse.itemId, string.Empty, vse.itemId));
                    Debug.Log("CreateVirtualCurrencyPacks - itemId: " + vse.itemId);
                }
            }
        }

        return vcList.ToArray();
    }

    public void OnStoreInited()
    {
        // Balances are handed to GenericStoreManager before the callback runs, so listeners run
        // after the sync call.
        SyncInventoryFromSoomla();

        if (onStoreInited != null)
            onStoreInited();
    }

    public void SyncInventoryFromSoomla()
    {
        Debug.Log("SyncInventoryFromSoomla - Init");

        Dictionary<string, object> inventoryDictionary = new Dictionary<string,object>();

        // Only goods reported by gsAssets are checked. Items with a zero balance are left out, so
        // the dictionary holds only positive balances.
        foreach(Soomla.Store.VirtualGood vg in gsAssets.GetGoods())
        {
            if (Soomla.Store.StoreInventory.GetItemBalance(vg.ItemId) > 0)
            {
                Debug.Log("ItemId: " + vg.ItemId + " - Balance: " + Soomla.Store.StoreInventory.GetItemBalance(vg.ItemId));
                inventoryDictionary[vg.ItemId] = Soomla.Store.StoreInventory.GetItemBalance(vg.ItemId);
            }
        }

        // SYNC
        GenericStoreManager.instance.SyncInventoryToParse(inventoryDictionary);
    }

}
