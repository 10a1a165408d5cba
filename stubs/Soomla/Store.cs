// Stand-in for the Soomla store: catalogue, balances (kept in the data folder), buying and StoreEvents; no market.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Soomla.Store
{
	public static class SoomlaStore
	{
		/// Real-money purchases answer cancelled; only a test's own call sets this to have them paid.
		public static bool PayMarketPurchases;

		public static bool Initialize(IStoreAssets storeAssets)
		{
			StoreInfo.SetStoreAssets(storeAssets);
			Engine.Post(() => StoreEvents.OnSoomlaStoreInitialized?.Invoke());
			return true;
		}
	}

	public static class StoreInfo
	{
		static Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();

		internal static void SetStoreAssets(IStoreAssets assets)
		{
			items.Clear();
			// Categories and the assets' version are never read, so nothing here knows which
			// category a good is in, unlike Soomla's StoreInfo.
			foreach (VirtualItem item in (assets.GetCurrencies() ?? new VirtualCurrency[0]).Concat<VirtualItem>(assets.GetGoods() ?? new VirtualGood[0]).Concat(assets.GetCurrencyPacks() ?? new VirtualCurrencyPack[0]))
				items[item.ItemId] = item;
		}

		public static VirtualItem GetItemByItemId(string itemId)
		{
			VirtualItem item;
			if (items.TryGetValue(itemId, out item)) return item;
			// Soomla throws its VirtualItemNotFoundException here; this stub throws
			// KeyNotFoundException, so handlers written for one miss the other.
			throw new KeyNotFoundException("No virtual item with id " + itemId);
		}

		public static PurchasableVirtualItem GetPurchasableItemWithProductId(string productId)
		{
			PurchasableVirtualItem item = items.Values.OfType<PurchasableVirtualItem>().FirstOrDefault(p => p.PurchaseType is PurchaseWithMarket && ((PurchaseWithMarket)p.PurchaseType).MarketItem.ProductId == productId);
			// KeyNotFoundException again, where Soomla throws VirtualItemNotFoundException.
			if (item == null) throw new KeyNotFoundException("No market item with product id " + productId);
			return item;
		}
	}

	/// Balances, saved as soomla.json in the data folder.
	public static class StoreInventory
	{
		static string world;
		static Dictionary<string, int> balances;
		static string FilePath { get { return Path.Combine(Engine.DataPath, "soomla.json"); } }

		static void Sync()
		{
			if (world == Engine.DataPath) return;
			world = Engine.DataPath;
			JObject saved = File.Exists(FilePath) ? JObject.Parse(File.ReadAllText(FilePath)) : new JObject();
			balances = saved["balances"] == null ? new Dictionary<string, int>() : saved["balances"].ToObject<Dictionary<string, int>>();
		}

		static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(new { balances })); }

		internal static int Change(string itemId, int amount)
		{
			int balance = GetItemBalance(itemId) + amount;
			balances[itemId] = balance;
			Save();
			return balance;
		}

		public static int GetItemBalance(string itemId)
		{
			Sync();
			int balance;
			return balances.TryGetValue(itemId, out balance) ? balance : 0;
		}

		public static void BuyItem(string itemId)
		{
			PurchasableVirtualItem item = (PurchasableVirtualItem)StoreInfo.GetItemByItemId(itemId);
			item.PurchaseType.Buy(item);
		}
	}

	/// The store's events; subscriptions last until the data folder changes (a new Engine.Init world).
	public static class StoreEvents
	{
		static string world;
		static Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();

		static T Get<T>([CallerMemberName] string name = null) where T : class
		{
			if (world != Engine.DataPath) { world = Engine.DataPath; handlers.Clear(); }
			Delegate d;
			return handlers.TryGetValue(name, out d) ? d as T : null;
		}

		static void Set(Delegate value, [CallerMemberName] string name = null) { Get<Delegate>(name); handlers[name] = value; }

		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase { get { return Get<Action<PurchasableVirtualItem, string, Dictionary<string, string>>>(); } set { Set(value); } }
		public static Action<PurchasableVirtualItem> OnMarketRefund { get { return Get<Action<PurchasableVirtualItem>>(); } set { Set(value); } }
		public static Action<PurchasableVirtualItem, string> OnItemPurchased { get { return Get<Action<PurchasableVirtualItem, string>>(); } set { Set(value); } }
		public static Action<EquippableVG> OnGoodEquipped { get { return Get<Action<EquippableVG>>(); } set { Set(value); } }
		public static Action<EquippableVG> OnGoodUnEquipped { get { return Get<Action<EquippableVG>>(); } set { Set(value); } }
		public static Action<VirtualGood, UpgradeVG> OnGoodUpgrade { get { return Get<Action<VirtualGood, UpgradeVG>>(); } set { Set(value); } }
		public static Action OnBillingSupported { get { return Get<Action>(); } set { Set(value); } }
		public static Action OnBillingNotSupported { get { return Get<Action>(); } set { Set(value); } }
		public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted { get { return Get<Action<PurchasableVirtualItem>>(); } set { Set(value); } }
		public static Action<PurchasableVirtualItem> OnItemPurchaseStarted { get { return Get<Action<PurchasableVirtualItem>>(); } set { Set(value); } }
		public static Action<int> OnUnexpectedStoreError { get { return Get<Action<int>>(); } set { Set(value); } }
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged { get { return Get<Action<VirtualCurrency, int, int>>(); } set { Set(value); } }
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged { get { return Get<Action<VirtualGood, int, int>>(); } set { Set(value); } }
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled { get { return Get<Action<PurchasableVirtualItem>>(); } set { Set(value); } }
		public static Action OnRestoreTransactionsStarted { get { return Get<Action>(); } set { Set(value); } }
		public static Action<bool> OnRestoreTransactionsFinished { get { return Get<Action<bool>>(); } set { Set(value); } }
		public static Action OnSoomlaStoreInitialized { get { return Get<Action>(); } set { Set(value); } }
		public static Action OnIabServiceStarted { get { return Get<Action>(); } set { Set(value); } }
		public static Action OnIabServiceStopped { get { return Get<Action>(); } set { Set(value); } }
	}
}

namespace Grow.Highway
{
	public static class GrowHighway
	{
		public static bool Initialized;
		/// <summary>
		/// Only sets the flag and logs; no connection to the Grow service is made.
		/// </summary>
		public static void Initialize() { Initialized = true; Debug.Log("GrowHighway.Initialize"); }
	}
}

namespace Grow.Sync
{
	public static class GrowSync
	{
		public static bool Initialized;
		/// <summary>
		/// Both switches are only logged; nothing is synchronised.
		/// </summary>
		public static void Initialize(bool modelSync, bool stateSync) { Initialized = true; Debug.Log("GrowSync.Initialize " + modelSync + " " + stateSync); }
	}
}
