/*
 * Forwards Soomla StoreEvents into GenericStoreManager. The constructor subscribes one handler per
 * event, and most handlers are empty. A completed market purchase is passed on with its order id
 * and purchase token for logging and verification. Cancellations and store errors only clear the
 * loading popup, and store initialisation is reported back to the owning SoomlaStoreManager.
 */
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;

/// <summary>
/// Game store event handler.
/// </summary>
namespace Soomla.Store
{
	/// <summary>
	/// Instances are not MonoBehaviours: the handlers live for as long as the static StoreEvents
	/// delegates reference them.
	/// </summary>
	public class GameStoreEventHandler {
	
		public SoomlaStoreManager storeManager;

		/// <summary>
		/// Subscriptions are added here and not removed in this class, so every instance keeps
		/// receiving every event.
		/// </summary>
		public GameStoreEventHandler(SoomlaStoreManager storeManager) {
			
			//Actualizamos referencia al StoreManager de Soomla
			this.storeManager = storeManager;
			
			StoreEvents.OnMarketPurchase += onMarketPurchase;
			StoreEvents.OnMarketRefund += onMarketRefund;
			StoreEvents.OnItemPurchased += onItemPurchased;
			StoreEvents.OnGoodEquipped += onGoodEquipped;
			StoreEvents.OnGoodUnEquipped += onGoodUnequipped;
			StoreEvents.OnGoodUpgrade += onGoodUpgrade;
			StoreEvents.OnBillingSupported += onBillingSupported;
			StoreEvents.OnBillingNotSupported += onBillingNotSupported;
			StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
			StoreEvents.OnItemPurchaseStarted += onItemPurchaseStarted;
			StoreEvents.OnUnexpectedStoreError += onUnexpectedStoreError;
			StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
			StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
			StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
			StoreEvents.OnRestoreTransactionsStarted += onRestoreTransactionsStarted;
			StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;
			StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
			StoreEvents.OnIabServiceStarted += onIabServiceStarted;
			StoreEvents.OnIabServiceStopped += onIabServiceStopped;

		}
	 
		public static bool updateInParse = true;
	
		/// <summary>
		/// Prefers the "purchaseToken" key and falls back to "token". A missing "token" or
		/// "orderId" key throws. The item id is passed as packId, so catalogue pack ids must equal
		/// store item ids.
		/// </summary>
		public void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string,string> extra) {
			
			Debug.Log ("Item Purchased: " + pvi.Name);
			Debug.Log ("Payload: " + payload);
			
			string token = string.Empty;
			if ( extra.ContainsKey("purchaseToken") ) {
				token = extra["purchaseToken"];
			} else {
				token = extra["token"];
			}
			
			GenericStoreManager.instance.OnMarketPurchaseEnded(pvi.ItemId, payload, extra["orderId"], token);
		}
	
		public void onMarketRefund(PurchasableVirtualItem pvi) {}
	
		public void onItemPurchased(PurchasableVirtualItem pvi, string payload) {

		}
	
		public void onGoodEquipped(EquippableVG good) {}
	
		public void onGoodUnequipped(EquippableVG good) {}
	
		public void onGoodUpgrade(VirtualGood good, UpgradeVG currentUpgrade) {}
	
		public void onBillingSupported(){}
	
		public void onBillingNotSupported() {}
	
		public void onMarketPurchaseStarted(PurchasableVirtualItem pvi) {
			GoogleAnalyticsManager.Instance.LogEvent("Store", "MarketPurchaseStarted", pvi.Name, 1);
		}
	
		public void onItemPurchaseStarted(PurchasableVirtualItem pvi) {}
	
		/// <summary>
		/// Logs the cancellation, then hides the loading popup through the manager.
		/// </summary>
		public void onMarketPurchaseCancelled(PurchasableVirtualItem pvi) {
			GoogleAnalyticsManager.Instance.LogEvent("Store", "MarketPurchaseCancelled", pvi.Name, 1);
			GenericStoreManager.instance.OnCancelledMarketPurchase();
		}
	 
		public void onUnexpectedErrorInStore(string message) {
		}
	
		/// <summary>
		/// The error code is ignored; every store error takes the same path as a failed purchase.
		/// </summary>
		public void onUnexpectedStoreError(int errorCode) {
			GenericStoreManager.instance.OnFailedMarketPurchase();
		}
	
		public void onCurrencyBalanceChanged(VirtualCurrency virtualCurrency, int balance, int amountAdded)  {
		}
	
		public void onGoodBalanceChanged(VirtualGood vg, int balance, int amountAdded)  {}
	
		public void onRestoreTransactionsStarted() {}
	
		public void onRestoreTransactionsFinished(bool success) {}
	
		/// <summary>
		/// Tells the owning store manager that Soomla has finished initialising.
		/// </summary>
		public void onSoomlaStoreInitialized() {
			Debug.Log("GameStoreEventHandler.onSoomlaStoreInitialized");
			storeManager.OnStoreInited();
		}
	
		public void onIabServiceStarted() {}
	
		public void onIabServiceStopped() {}
	
	}
}
