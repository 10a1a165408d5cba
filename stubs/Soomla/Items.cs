// Stand-in for the Soomla store's economy model: virtual items, currencies, packs, goods and the ways to buy them.
using System.Collections.Generic;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	/// <summary>
	/// Empty here, unlike Soomla's VirtualCategory, which holds a name and the item ids of its
	/// goods.
	/// </summary>
	public class VirtualCategory { }

	public class VirtualItem
	{
		public string Name, Description, ItemId;
		public VirtualItem(string name, string description, string itemId) { Name = name; Description = description; ItemId = itemId; }
		/// Changes the balance, fires the balance event and gives the new balance.
		internal virtual int Give(int amount)
		{
			int balance = StoreInventory.Change(ItemId, amount);
			if (this is VirtualCurrency) StoreEvents.OnCurrencyBalanceChanged?.Invoke((VirtualCurrency)this, balance, amount);
			else StoreEvents.OnGoodBalanceChanged?.Invoke((VirtualGood)this, balance, amount);
			return balance;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseType PurchaseType;
		public PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId) { PurchaseType = purchaseType; }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { CurrencyAmount = currencyAmount; CurrencyItemId = currencyItemId; }
		/// A pack is not kept: it gives its currency.
		internal override int Give(int amount) { return StoreInfo.GetItemByItemId(CurrencyItemId).Give(CurrencyAmount * amount); }
	}

	public class VirtualGood : PurchasableVirtualItem
	{
		public VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class SingleUseVG : VirtualGood
	{
		public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class UpgradeVG : VirtualGood
	{
		public UpgradeVG(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class EquippableVG : VirtualGood
	{
		/// <summary>
		/// Only CATEGORY exists here, where Soomla also has LOCAL and GLOBAL.
		/// </summary>
		public enum EquippingModel { CATEGORY }
		/// <summary>
		/// The equipping model is dropped, and this class has no equip or unequip as Soomla's does.
		/// </summary>
		public EquippableVG(EquippingModel equippingModel, string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public abstract class PurchaseType
	{
		internal abstract void Buy(PurchasableVirtualItem item);
	}

	public class MarketItem
	{
		public string ProductId;
		public double Price;
		public MarketItem(string productId, double price) { ProductId = productId; Price = price; }
	}

	/// Real money: the market answers on a later frame, cancelled unless SoomlaStore.PayMarketPurchases is set.
	public class PurchaseWithMarket : PurchaseType
	{
		static int orders;
		public MarketItem MarketItem;
		public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem(productId, price); }
		internal override void Buy(PurchasableVirtualItem item)
		{
			StoreEvents.OnMarketPurchaseStarted?.Invoke(item);
			UnityEngine.Engine.Post(() => {
				if (!SoomlaStore.PayMarketPurchases) {
					StoreEvents.OnMarketPurchaseCancelled?.Invoke(item);
					return;
				}
				string order = "TEST." + ++orders;
				item.Give(1);
				// The payload is always empty, since BuyItem here takes none, and the order id and
				// token are made-up test values rather than ones from a store.
				StoreEvents.OnMarketPurchase?.Invoke(item, "", new Dictionary<string, string> { { "orderId", order }, { "purchaseToken", "test-token-" + order } });
				StoreEvents.OnItemPurchased?.Invoke(item, "");
			});
		}
	}

	/// Virtual currency or goods: paid at once from the balance of the target item.
	public class PurchaseWithVirtualItem : PurchaseType
	{
		public string TargetItemId;
		public int Amount;
		public PurchaseWithVirtualItem(string targetItemId, int amount) { TargetItemId = targetItemId; Amount = amount; }
		internal override void Buy(PurchasableVirtualItem item)
		{
			StoreEvents.OnItemPurchaseStarted?.Invoke(item);
			if (StoreInventory.GetItemBalance(TargetItemId) < Amount)
				throw new InsufficientFundsException(TargetItemId);
			StoreInfo.GetItemByItemId(TargetItemId).Give(-Amount);
			item.Give(1);
			StoreEvents.OnItemPurchased?.Invoke(item, "");
		}
	}

	public class InsufficientFundsException : System.Exception
	{
		public InsufficientFundsException(string itemId) : base("Not enough " + itemId) { }
	}
}
