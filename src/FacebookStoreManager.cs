using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Store backend for the Facebook canvas: purchases go through FB.Canvas.Pay and are then verified
/// through a Parse cloud task.
/// </summary>
public class FacebookStoreManager : IStoreManager
{
	private VirtualStoreElement _lastPack;
	public System.Action _onStoreInited;

	/// <summary>
	/// Holds the pack of the purchase in progress; the pay callback and VerifyPurchase both read
	/// it, so only one purchase at a time is tracked.
	/// </summary>
	public VirtualStoreElement lastPack { get { return _lastPack; } set { _lastPack = value; } }
	public System.Action onStoreInited { get { return _onStoreInited; } set { _onStoreInited = value; } }

	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public void Init() {
		Debug.Log( "FacebookStoreManager - Init" );
		// If Facebook is already initialized, onStoreInited is never called from here.
		if ( !FB.IsInitialized ) {
			FB.Init( OnFacebookInit );
		} else {
			// Already initialized
			Debug.Log( "Facebook was already initialized" );
		}
	}

	private void OnFacebookInit() {
		Debug.Log( "OnFacebookInit" );
		if ( _onStoreInited != null ) {
			_onStoreInited();
		}
	}

	/// <summary>
	/// Gets the name of the pack by pack identifier.
	/// </summary>
	/// <returns>The name by pack identifier.</returns>
	/// <param name="packId">Pack identifier.</param>
	public string GetPackNameByPackId( string packId ) {
		// These lookups return empty, zero or None for every id; pack details come from elsewhere
		// when this manager is in use.
		return string.Empty;
	}

	/// <summary>
	/// Gets the price of the pack by pack identifier.
	/// </summary>
	/// <returns>The price by pack identifier.</returns>
	/// <param name="packId">Pack identifier.</param>
	public double GetPackPriceByPackId( string packId ) {
		return 0;
	}

	/// <summary>
	/// Gets the type of the pack currency by pack identifier.
	/// </summary>
	/// <returns>The pack currency type by pack identifier.</returns>
	/// <param name="packId">Pack identifier.</param>
	public VirtualStoreElement.CurrencyType GetPackCurrencyTypeByPackId( string packId ) {
		return VirtualStoreElement.CurrencyType.None;
	}

	/// <summary>
	/// Gets the item balance by item identifier.
	/// </summary>
	/// <returns>The item balance by item identifier.</returns>
	/// <param name="itemId">Item identifier.</param>
	public int GetItemBalanceByItemId( string itemId ) {
		return 0;
	}

	public void BuyPackByPackId( string packId ) {
		Debug.Log( "FacebookStoreManager - BuyPackByPackId: " + packId );
		lastPack = GenericStoreManager.instance.GetVirtualStoreElementByPackId( packId );
		Debug.Log( "lastPack packId: " + lastPack.packId );
		// The pack is named only by the packId in the product URL, so each packId needs a matching
		// definition page.
		FB.Canvas.Pay(
			"http://store-dev.example/resources/facebook/money/definitions/" + packId + ".html",
			"purchaseitem",
			1,
			1,
			1,
			null,
			null,
			null,
			FBUnitySDKPayCallback );
	}

	private void FBUnitySDKPayCallback( FBResult response ) {
		Debug.Log( "FBUnitySDKPayCallback - Text: " + response.Text );
		Debug.Log( "FBUnitySDKPayCallback - Error: " + response.Error );
		// A response that is not a JSON object, including empty text, is treated as a
		// cancellation.
		var dict = Json.Deserialize( response.Text ) as Dictionary< string, object>;
		if ( dict == null ) {
			GenericStoreManager.instance.OnCancelledMarketPurchase();
			return;
		}
		foreach ( string key in dict.Keys ) {
			Debug.Log( "FBUnitySDKPayCallback - Dictionary: [" + key + "] = " + dict[key] );
		}

		// Check if purchase cancelled or ended
		if ( dict.ContainsKey( "payment_id" ) ) {
			// The payment id is passed as both of the last two arguments.
			GenericStoreManager.instance.OnMarketPurchaseEnded( lastPack.packId, response.Text, dict["payment_id"].ToString(), dict["payment_id"].ToString() );
		} else {
			GenericStoreManager.instance.OnCancelledMarketPurchase();
		}

	}

	/// <summary>
	/// The payload must carry "facebookPaymentId" and "storeLogId", otherwise the lookup throws
	/// before any call is made.
	/// </summary>
	public void VerifyPurchase( Dictionary<string, object> payload, System.Action< Dictionary<string, object> > callback ) {
		string facebookPaymentId = payload[ "facebookPaymentId" ].ToString();
		string storeLogId = payload[ "storeLogId" ].ToString();
		ParseManager.instance.CallTask( "VerifyFacebookMarketPurchase",
									    new Dictionary<string, object> {
														{ "storeLogId", storeLogId },
														{ "facebookPaymentId", facebookPaymentId },
														{ "packId", lastPack.packId }
										},
										callback,
										true
									  );
	}
}
