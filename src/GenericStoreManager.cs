/*
 * Holds the catalogue of store packs downloaded from the Parse class "VirtualStoreElementMaster"
 * and answers price, currency, offer and affordability questions about it. It also routes each
 * purchase: real-money packs go to the IStoreManager, and virtual-currency packs go to the
 * "BuyVirtualPack" cloud task. Start creates a SoomlaStoreManager but only initialises it once the
 * first catalogue download raises OnVirtualStoreElementsRefreshed. A completed market purchase is
 * logged as a StoreLog row, then verified through the store manager, and the server's userTeam
 * replaces the local one. Inventory and shield cloud calls show the "11. Loading PopUp" panel, and
 * their callbacks pop it and refresh TopPanelHandler.
 */
using UnityEngine;
using System.Collections;
using Soomla.Store;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;


public class GenericStoreManager : MonoBehaviour {

	/// <summary>
	/// Singleton assigned in Awake; any later copy destroys its own GameObject.
	/// </summary>
	public static GenericStoreManager instance;

	/// <summary>
	/// Created in Start and initialised only after the first catalogue refresh. It supplies
	/// real-money prices, market buys and receipt verification.
	/// </summary>
	private IStoreManager storeManager;

	public FailedPurchasePopup failedVerification;

	public GameObject loadingPopup {
		get {
			return ((MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp).gameObject);
		}
	}
	
	/// <summary>
	/// Keyed by packId. It is replaced wholesale on each download, and the getter creates an empty
	/// one on first read so lookups made before the download return the getters' fallback values.
	/// </summary>
	public Dictionary<string, VirtualStoreElement> _storeGameElements;
	public Dictionary<string, VirtualStoreElement> storeGameElements {
		get {
			if(_storeGameElements == null) {
				Debug.Log("_storeGameElements is null, creating...");
				_storeGameElements = new Dictionary<string, VirtualStoreElement>();
			}
			return _storeGameElements;
		}
		set {
			_storeGameElements = value;
		}
	}

	private Dictionary<string, int> _userInventory;
	/// <summary>
	/// Keeps no copy of its own: it reads and writes the inventory dictionary of PlayerManager's
	/// current user team.
	/// </summary>
	public Dictionary<string, int> userInventory {
		get {
			return PlayerManager.instance.userTeam.inventory;
		}
		set {
			PlayerManager.instance.userTeam.inventory = value;
		}
	}

	/// <summary>
	/// Set when the insufficient-funds popup is opened, recording which currency the shortfall is
	/// in.
	/// </summary>
	public VirtualStoreElement.CurrencyType selectedCurrency;

	/// <summary>
	/// Set on every BuyPackByPackId call; OnBoughtFromServer reads its "envelopType" extra
	/// information, so it refers to the most recently requested pack.
	/// </summary>
	public VirtualStoreElement lastPack;

	/// <summary>
	/// Raised after every server reply to a virtual purchase, whether it succeeded or not.
	/// </summary>
	public static Action OnVirtualPurchaseEnded;
	/// <summary>
	/// Raised after every catalogue download; Start hooks InitStore here so the store initialises
	/// only once pack data exists.
	/// </summary>
	public static Action OnVirtualStoreElementsRefreshed;

	#region MONOBEHAVIOUR Handlers

	void Awake(){
		if (instance != null) {
			GameObject.Destroy(this.gameObject);
		} else {
			instance = this;
		}
	}

	// Use this for initialization
	void Start () {

		//Cogemos referencia de la store por defecto
		storeManager = new SoomlaStoreManager();
		OnVirtualStoreElementsRefreshed += InitStore;

	}
	

	private void InitStore() {
		// Unsubscribing first means only the first refresh initialises the store; later downloads
		// just rebuild the catalogue.
		OnVirtualStoreElementsRefreshed -= InitStore;
		storeManager.Init();
	}

	#endregion

	#region HANDLE STORE FLOW
	
	public void AskForConfirmationToBuy(string packId) {
		BuyConfirmation.instance.ShowConfirmationPopup (packId);
		GoogleAnalyticsManager.Instance.LogEvent("Store","BuyConfirmationShowed", GetPackNameByPackId(packId), 1);
	}

	public void ShowFailedVerificationPopUp(int code) {
		failedVerification.ShowIfInStore(code);
	}
	
	public void SetActiveLoadingPopUp(bool active) {
		if(loadingPopup != null)
			loadingPopup.SetActive (active);
	}
	#endregion

	#region DATA USED BY OUTSIDE CLASSES

	public VirtualStoreElement GetVirtualStoreElementByPackId(string packId) {
		if(storeGameElements.ContainsKey(packId))
			return storeGameElements[packId];
		
		return null;
	}

	/// <summary>
	/// Unknown pack ids get the localised "Error" text instead of null, as do the two lookups
	/// below.
	/// </summary>
	public string GetPackNameByPackId(string packId) {
		if(storeGameElements.ContainsKey(packId))
			return storeGameElements[packId].packName;
		
		return I2.Loc.ScriptLocalization.Get("Error", false);
	}

	public string GetItemIdByPackId(string packId) {
		if(storeGameElements.ContainsKey(packId))
			return storeGameElements[packId].itemId;
		
		return I2.Loc.ScriptLocalization.Get("Error", false);
	}

	public string GetPackDescriptionByPackId(string packId) {
		if(storeGameElements.ContainsKey(packId))
			return storeGameElements[packId].packDescription;
		
		return I2.Loc.ScriptLocalization.Get("Error", false);
	}

	/// <summary>
	/// Applies the offer multiplier. For a Bill pack priced 200 with offerDiscount 0.25, this gives
	/// 200 × 0.75 = 150, rounded to a whole number. Real-money prices come from the store manager
	/// and are not rounded. An unknown id has currency None and is absent from the catalogue, so it
	/// returns -1.
	/// </summary>
	public double GetPackPriceByPackId(string packId) {
		if (GetPackCurrencyTypeByPackId (packId) == VirtualStoreElement.CurrencyType.RealMoney) {
			return storeManager.GetPackPriceByPackId (packId) * GetPriceDiscountMultiplier (packId);
		} else if (storeGameElements.ContainsKey (packId)) {
			return Math.Round (storeGameElements [packId].packPrice * GetPriceDiscountMultiplier (packId));
		} else
			return -1;
	}

	/// <summary>
	/// Same lookup as GetPackPriceByPackId but without the offer multiplier or rounding.
	/// </summary>
	public double GetRawPackPriceByPackId(string packId) {
		if (GetPackCurrencyTypeByPackId (packId) == VirtualStoreElement.CurrencyType.RealMoney) {
			return storeManager.GetPackPriceByPackId (packId);
		} else if (storeGameElements.ContainsKey (packId)) {
			return storeGameElements[packId].packPrice;
		} else
			return -1;
	}

	/// <summary>
	/// None for unknown ids, which makes CanAfford return true for them.
	/// </summary>
	public VirtualStoreElement.CurrencyType GetPackCurrencyTypeByPackId(string packId) {
		if(storeGameElements.ContainsKey(packId))
			return storeGameElements[packId].packCurrencyType;
		
		return VirtualStoreElement.CurrencyType.None;
	}

	public int GetPackAmountByPackId(string packId) {
		if(storeGameElements.ContainsKey(packId))
			return storeGameElements[packId].itemAmount;
		
		return -1;
	}

	/// <summary>
	/// Unknown packs are treated as consumable.
	/// </summary>
	public bool IsConsumable(string packId) {
		if(storeGameElements.ContainsKey(packId))
			return storeGameElements[packId].isConsumable;

		return true;
	}

	/// <summary>
	/// An offer counts only if extraInformation exists, "isOfferActive" parses to true and
	/// "offerDiscount" parses above 0. The &amp;&amp; chain stops before reading a key that is
	/// missing; values that do not parse throw.
	/// </summary>
	public bool IsOfferActive(string packId) {
		if (storeGameElements.ContainsKey (packId)) {
			return storeGameElements [packId].extraInformation != null &&
				storeGameElements [packId].extraInformation.ContainsKey ("isOfferActive") &&
				bool.Parse (storeGameElements [packId].extraInformation ["isOfferActive"].ToString ()) &&
				storeGameElements [packId].extraInformation.ContainsKey ("offerDiscount") && 
				double.Parse (storeGameElements [packId].extraInformation ["offerDiscount"].ToString ()) > 0;
		} else {
			return false;
		}
	}

	/// <summary>
	/// offerDiscount is a fraction parsed as a float, so 0.3 gives a multiplier of about 0.7 with
	/// float precision. Packs without an active offer get 1.
	/// </summary>
	public double GetPriceDiscountMultiplier(string packId) {
		if (storeGameElements.ContainsKey (packId) && IsOfferActive (packId)) {
			return (1.0f - float.Parse (storeGameElements [packId].extraInformation ["offerDiscount"].ToString ()));
		} else {
			return 1.0f;
		}
	}

	/// <summary>
	/// Compares the discounted price with the team's money for Bill or ligaPoints for AlleRoPoints.
	/// Real-money and None (unknown) packs always pass.
	/// </summary>
	public bool CanAfford(string packId) {
		VirtualStoreElement.CurrencyType vsec = GetPackCurrencyTypeByPackId(packId);
		
		switch(vsec)
		{
		case VirtualStoreElement.CurrencyType.Bill:
			return(PlayerManager.instance.userTeam.money >= GetPackPriceByPackId(packId));
		case VirtualStoreElement.CurrencyType.AlleRoPoints:
			return(PlayerManager.instance.userTeam.ligaPoints >= GetPackPriceByPackId(packId));
		case VirtualStoreElement.CurrencyType.RealMoney:
			return true;
		default:
			return true;
		}
	}

	/// <summary>
	/// Among packs granting currencyItemId, keeps the cheapest RealMoney pack by raw packPrice
	/// whose itemAmount covers exactPrice. Needing 150 with packs of 100, 200 and 500 selects the
	/// 200 pack. A cheaper non-RealMoney pack is skipped, not kept.
	/// </summary>
	public VirtualStoreElement GetRecommendedCurrencyPackByAmount(string currencyItemId, double exactPrice) {
		List<VirtualStoreElement> vseList = GetPacksIdThatContainsItemId (currencyItemId);
		VirtualStoreElement recommendedPack = null;

		foreach (VirtualStoreElement vse in vseList) {

			Debug.Log("GetRecommendedCurrencyPackByAmount: " + vse.packName + " - " + vse.itemAmount);

			if (vse.itemAmount >= exactPrice) {
				if (recommendedPack == null || vse.packPrice < recommendedPack.packPrice) {
					if(vse.packCurrencyType == VirtualStoreElement.CurrencyType.RealMoney)
						recommendedPack = vse;
				}
			}
		}

		Debug.Log("GetRecommendedCurrencyPackByAmount - RECOMMENDED " + recommendedPack.packName + " - " + recommendedPack.itemAmount);
		return recommendedPack;
	}

	/// <summary>
	/// Linear scan over every catalogue entry, returning the matching elements in dictionary order.
	/// </summary>
	public List<VirtualStoreElement> GetPacksIdThatContainsItemId(string itemId) {
		List<VirtualStoreElement> packIdList = new List<VirtualStoreElement> ();

		foreach (VirtualStoreElement item in storeGameElements.Values) {
			if (item.itemId == itemId)
				packIdList.Add (item);
		}

		return packIdList;
	}

	#endregion

	#region MARKET INTEGRATION
	
	/// <summary>
	/// Logs the click, shows loading and records lastPack. Real-money packs hand off to the store
	/// manager, and loading stays up until a store event ends it. Affordable virtual packs close
	/// the top panel and call the server. Otherwise loading is hidden and the insufficient-funds
	/// popup opens.
	/// </summary>
	public void BuyPackByPackId(string packId) {
		GoogleAnalyticsManager.Instance.LogEvent("Store","BuyConfirmationClicked", GetPackNameByPackId(packId), 1);
		SetActiveLoadingPopUp (true);
		lastPack = GetVirtualStoreElementByPackId (packId);
		if (GetPackCurrencyTypeByPackId (packId) == VirtualStoreElement.CurrencyType.RealMoney) {
			storeManager.BuyPackByPackId (packId);
		} else if (CanAfford (packId)) {

			MenuManager.instance.Back ();
			BuyFromServer (packId);

		} else {
			MenuManager.instance.Back();
			SetActiveLoadingPopUp(false);
			VirtualStoreElement.CurrencyType vsec = GetPackCurrencyTypeByPackId(packId);
			GoogleAnalyticsManager.Instance.LogEvent("Store","NotEnoughMoneyShowed", GetPackNameByPackId(packId), 1);
			
			// Only the two virtual currencies can reach this switch, because CanAfford returns
			// true for RealMoney and None. Example: price 150 with 100 ligaPoints sets
			// neededAmount to 50.
			switch(vsec)
			{
			case VirtualStoreElement.CurrencyType.AlleRoPoints:
				instance.selectedCurrency = VirtualStoreElement.CurrencyType.AlleRoPoints;
				(InssuficientFundsPopup.instance.neededAmount) = GetPackPriceByPackId(packId) - PlayerManager.instance.userTeam.ligaPoints;
				MenuManager.instance.MoveToPanel(InssuficientFundsPopup.instance.gameObject.GetComponent<CustomPopUp>());
				break;
			case VirtualStoreElement.CurrencyType.Bill:
				instance.selectedCurrency = VirtualStoreElement.CurrencyType.Bill;
				(InssuficientFundsPopup.instance.neededAmount) = GetPackPriceByPackId(packId) - PlayerManager.instance.userTeam.money;
				MenuManager.instance.MoveToPanel(InssuficientFundsPopup.instance.gameObject.GetComponent<CustomPopUp>());
				break;
			}
		}
	}

	/// <summary>
	/// Shows loading again because this is also reachable directly. The server reply is handled by
	/// OnBoughtFromServer.
	/// </summary>
	public void BuyFromServer(string packId) {

		SetActiveLoadingPopUp (true);
	
		ParseManager.instance.CallTask("BuyVirtualPack",
			new Dictionary<string, object>(){
				{"packId", packId}},
			(result)=>OnBoughtFromServer(result), 
			true, 
			TaskResultErrorBehaviour.DisplayMessageAndCallbackWithError
		);
	}

	/// <summary>
	/// Success needs "faulted" false and "completed" true; the team is then replaced by the server
	/// copy. An envelope opens only when the reply carries "envelopPlayers". Loading is hidden and
	/// the event raised in every case.
	/// </summary>
	private void OnBoughtFromServer(Dictionary<string, object> result) {

		if (!bool.Parse (result ["faulted"].ToString ()) && bool.Parse (result ["completed"].ToString ())) {
			PlayerManager.instance.userTeam.parseObject = result ["userTeam"] as Parse.ParseObject;
			
			TopPanelHandler.instance.UpdateValues();

			if(result.ContainsKey("envelopPlayers")) {
				int envelopType = int.Parse(lastPack.extraInformation["envelopType"].ToString());
				ShopScreen.instance.OpenEnvelop(result["envelopPlayers"] as Dictionary<string, object>, envelopType);
			}

		}
		
		SetActiveLoadingPopUp (false);

		if (OnVirtualPurchaseEnded != null)
			OnVirtualPurchaseEnded ();
	}
	
	/// <summary>
	/// Cancellation only hides the loading popup; lastPack is left as it was.
	/// </summary>
	public void OnCancelledMarketPurchase() {
		Debug.Log ("La compra no se ha completado");
		SetActiveLoadingPopUp(false);
	}
	
	public void OnFailedMarketPurchase() {
		Debug.Log ("La compra no se ha completado");
		SetActiveLoadingPopUp(false);
	}
	
	/// <summary>
	/// Runs as a coroutine so waiting for the Parse save spreads over frames.
	/// </summary>
	public void OnMarketPurchaseEnded(string packId, string payload, string orderId, string purchaseToken) {
		StartCoroutine(OnMarketPurchaseEndedCoroutine(packId, payload, orderId, purchaseToken));
	}
	
	/// <summary>
	/// Saves the receipt as a StoreLog row marked unverified and unchecked. After the save it sends
	/// the row id, pack id and token to verification. The pack comes from the catalogue, so packId
	/// must be a catalogue key. If the save faults or is cancelled, nothing further happens.
	/// </summary>
	private IEnumerator OnMarketPurchaseEndedCoroutine(string packId, string payload, string orderId, string purchaseToken) {
		VirtualStoreElement vse = GetVirtualStoreElementByPackId(packId);
		
		Parse.ParseObject storeLogObject = Parse.ParseObject.Create("StoreLog");
		Parse.ParseObject user = Parse.ParseObject.CreateWithoutData("_User",
		                                                             ParseManager.instance.parseUser.ObjectId); 
		storeLogObject["userPointer"] = user;
		storeLogObject["packId"] = vse.packId;
		storeLogObject["itemType"] = "Market";
		storeLogObject["packName"] = vse.packName;
		storeLogObject["transactionType"] = "Purchase";
		storeLogObject["payload"] = payload;
		storeLogObject["verified"] = false;
		storeLogObject["checked"] = false;
		
		Debug.Log("PackId: " + vse.packId);
		Debug.Log("PackName: " + vse.packName);
		Debug.Log("Order ID: " + orderId);
		Debug.Log("Purchase Token received: " + !string.IsNullOrEmpty(purchaseToken));
		
		storeLogObject["orderId"] = orderId;
		storeLogObject["purchaseToken"] = purchaseToken;
		storeLogObject["OS"] = "Android";
		
		Task t = storeLogObject.SaveAsync();

		// The Task cannot be awaited in a coroutine, so it is polled once per frame.
		while (!t.IsCompleted)
			yield return null;
		
		if (!t.IsFaulted && !t.IsCanceled) {	
			
			Debug.Log("onMarketPurchase - storeLogObject");
			
			// ObjectId is assigned by the save, so it is read only after the task succeeded.
			string objectId = storeLogObject.ObjectId;
			
			Debug.Log ("onMarketPurchase - storeLogObject.ObjectId: " + storeLogObject.ObjectId);
			
			GoogleAnalyticsManager.Instance.LogEvent("Store","MarketPurchaseFinished", vse.packName, 1);
			
			Debug.Log("onMarketPurchase - Verifying purchase");
			
			instance.VerifyMarketPurchase(
				new Dictionary<string, object>(){
					{"storeLogId", objectId},
					{"packId", vse.packId},
					{"purchaseToken", purchaseToken}});
			
			
		}
	}
	
	/// <summary>
	/// Shows loading and closes the buy confirmation if it is still open, then lets the store
	/// manager verify and call OnVerifyPurchase.
	/// </summary>
	public void VerifyMarketPurchase(Dictionary<string,object> purchaseInfo) {
		
		SetActiveLoadingPopUp (true);
		
		if (BuyConfirmation.instance.gameObject.activeInHierarchy) {
			MenuManager.instance.Back();
		}

		storeManager.VerifyPurchase(purchaseInfo, OnVerifyPurchase);
	}
	
	/// <summary>
	/// Loading is hidden first. A faulted result does nothing else; an unverified one, or one
	/// without "userTeam", shows the rejected-purchase popup.
	/// </summary>
	public void OnVerifyPurchase(Dictionary<string, object> result) {

		SetActiveLoadingPopUp (false);

		if(!bool.Parse(result["faulted"].ToString())) {
			if(bool.Parse(result["verified"].ToString()) && result.ContainsKey("userTeam")) {
				Debug.Log("OnVerifyPurchase - Purchase verified!");
				
				PlayerManager.instance.userTeam.parseObject = result["userTeam"] as Parse.ParseObject;
				
				TopPanelHandler.instance.UpdateValues();
			}
			else {
				Debug.Log("OnVerifyPurchase - Purchase could not be verified!");
				MessagePopup.instance.ShowRejectedPurchasePopup();
			}
		}
	}

	#endregion

	#region HANDLING INVENTORY
	
	
	/// <summary>
	/// An item missing from the inventory counts as 0.
	/// </summary>
	public int GetItemBalanceByItemId(string itemId) {
		
		if(userInventory.ContainsKey(itemId)) {
			Debug.Log("You have " + userInventory[itemId] + " " + itemId);
			return userInventory[itemId];
		}
		
		Debug.Log("You have 0(*) " + itemId);
		return 0;
	}
	
	public bool HasItem(string itemId) {
		return GetItemBalanceByItemId(itemId) > 0;
	}
	
	/// <summary>
	/// Each inventory method opens the loading panel by navigation and then runs a cloud task.
	/// OnInventoryRefreshed closes the panel and adopts the returned team.
	/// </summary>
	public void AddAlleRoPoints(int amount) {

		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
		
		ParseManager.instance.CallTask("AddAlleRoPoints",
			new Dictionary<string, object>(){
				{"amount", amount}},
			(result)=>OnInventoryRefreshed(result), 
			true, 
			TaskResultErrorBehaviour.ForwardWithErrorAndEmptyDataToCallback
		);
	}
	
	public void AddBills(int amount) {

		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
		
		ParseManager.instance.CallTask("AddBills",
			new Dictionary<string, object>(){
				{"amount", amount}},
		    (result)=>OnInventoryRefreshed(result), 
			true, 
			TaskResultErrorBehaviour.ForwardWithErrorAndEmptyDataToCallback
		);
	}
	
	public void TestDeleteMe() {
		AddAlleRoPoints (100);
	}
	
	public void AddItemToInventory(string itemId, int amount = 1) {

		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
		
		ParseManager.instance.CallTask("AddItemToInventory",
			new Dictionary<string, object>(){
				{"itemId", itemId},
				{"amount", amount}},
			(result)=>OnInventoryRefreshed(result), 
			true, 
			TaskResultErrorBehaviour.ForwardWithErrorAndEmptyDataToCallback
		);
	}
	
	public void RemoveItemFromInventory(string itemId, int amount = 1) {

		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
		
		ParseManager.instance.CallTask("RemoveItemFromInventory",
			new Dictionary<string, object>(){
				{"itemId", itemId},
				{"amount", amount}},
			(result)=>OnInventoryRefreshed(result), 
			true, 
			TaskResultErrorBehaviour.ForwardWithErrorAndEmptyDataToCallback
		);
	}
	
	/// <summary>
	/// Uploads only when the team is loaded and its inventory is undefined on the server. With no
	/// team yet and a Soomla store, it defers by subscribing SyncInventoryFromSoomla to
	/// onTeamChecked; each such call adds one more subscription.
	/// </summary>
	public void SyncInventoryToParse(Dictionary<string, object> items) {
		if(PlayerManager.instance.userTeam != null) {
			if(PlayerManager.instance.userTeam.inventoryIsUndefined) {
				ParseManager.instance.CallTask("SyncSoomlaInventoryToParse",
				    new Dictionary<string, object>(){
						{"items", items}},
				    (result)=>OnInventoryRefreshed(result),
				    true, 
					TaskResultErrorBehaviour.DisplayMessageAndCallbackWithError);
			}
		} else {

			Debug.Log ("SyncInventoryToParse - userTeam is null");

			// Exact type comparison, so a subclass of SoomlaStoreManager does not match.
			if(storeManager.GetType() == typeof(SoomlaStoreManager)) {
				Debug.Log("SyncInventoryToParse - storeManager: " + storeManager);
				LoginManager.instance.onTeamChecked += (storeManager as SoomlaStoreManager).SyncInventoryFromSoomla;
			}
		}
	}
	
	/// <summary>
	/// Backs out only when the loading panel is showing, because the sync path never opened it.
	/// </summary>
	private void OnInventoryRefreshed(Dictionary<string, object> result) {
		if(!bool.Parse(result["faulted"].ToString())) {
			
			PlayerManager.instance.userTeam.parseObject = result["userTeam"] as Parse.ParseObject;
			
			TopPanelHandler.instance.UpdateValues();
		}
		
		if((MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp).gameObject.activeInHierarchy) {
			MenuManager.instance.Back();
		}
	}
	#endregion

	#region STORE ELEMENTS MANAGEMENT

	/// <summary>
	/// Fetches every row of the class; the callback rebuilds the catalogue.
	/// </summary>
	public void DownloadVirtualStoreElements() {
		ParseManager.instance.GetParseClass("VirtualStoreElementMaster", OnVirtualStoreElementDownloaded);
	}

	private void OnVirtualStoreElementDownloaded(IEnumerable<Parse.ParseObject> l) {
		List<Parse.ParseObject> virtualStoreElementList = new List<Parse.ParseObject>(l);
		
		Debug.Log("OnVirtualStoreElementDownloaded - " + virtualStoreElementList.Count + " elements downloaded");

		// A fresh dictionary drops packs removed on the server. Add throws if two rows share a
		// packId.
		storeGameElements = new Dictionary<string, VirtualStoreElement>();
		foreach(Parse.ParseObject obj in virtualStoreElementList) {

			Dictionary<string, object> extraInfo = new Dictionary<string, object>();
			obj.TryGetValue<Dictionary<string, object>>("extraInformation", out extraInfo);

			// currencyType and itemType must be exact enum member names, otherwise Enum.Parse
			// throws.
			VirtualStoreElement vse = new VirtualStoreElement(obj.Get<string>("packId"),
			                                                  			 obj.Get<string>("itemId"),
			                                                  			 obj.Get<Dictionary<string, object>>("packName"),
			                                                  			 obj.Get<Dictionary<string, object>>("packDescription"),
			                                                  			 obj.Get<bool>("consumable"),
			                                                  			 obj.Get<double>("packPrice"),
																		 (VirtualStoreElement.CurrencyType) Enum.Parse(typeof(VirtualStoreElement.CurrencyType), obj.Get<string>("currencyType")),
																		 (VirtualStoreElement.VirtualItemType) Enum.Parse(typeof(VirtualStoreElement.VirtualItemType), obj.Get<string>("itemType")),
			                                                  			 obj.Get<int>("amount"),
			                                                  			 extraInfo);
			
			storeGameElements.Add(vse.packId, vse);
		}

		if(OnVirtualStoreElementsRefreshed != null)
			OnVirtualStoreElementsRefreshed();
	}
	#endregion

	#region PLAYER SHIELD HANDLING
	
	public static  Action OnOfficialShieldEquipped;
	public static  Action OnOfficialShieldUnequipped;

	/// <summary>
	/// Sends the team name to "SetOfficialShield" behind the loading panel.
	/// </summary>
	public void EquipOfficialShield(string teamName) {
		
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		parameters.Add ("officialShield", teamName);
		
		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
		
		ParseManager.instance.CallTask("SetOfficialShield", parameters, EquipOfficialShieldCallback, false, TaskResultErrorBehaviour.ForwardWithErrorAndEmptyDataToCallback);
		
	}
	
	/// <summary>
	/// Back pops the loading panel. On success the returned "data" becomes equippedShield, and the
	/// event fires either way.
	/// </summary>
	private void EquipOfficialShieldCallback(Dictionary<string, object> taskResult){
		
		MenuManager.instance.Back();
		
		if(!bool.Parse(taskResult["faulted"].ToString())) {
			
			PlayerManager.instance.userTeam.Set<string>("equippedShield", taskResult["data"].ToString());
			TopPanelHandler.instance.UpdateValues();
			
				
		}
		
		if(OnOfficialShieldEquipped != null)
			OnOfficialShieldEquipped();
		
	}

	/// <summary>
	/// The shield is applied and saved locally before the server call, so the local change stays
	/// even if the call fails. ShieldSavedCallback fits the callback's signature.
	/// </summary>
	public void EquipCustomShield(Dictionary<string, object> shieldDic, Action<Dictionary<string, object>> callback) {

		PlayerManager.instance.userTeam.shield = shieldDic;

		TeamParseClass.SaveShieldLocally (PlayerManager.instance.userTeam);
		
		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
		
		ParseManager.instance.CallTask("SaveShield",
			new Dictionary<string, object>(){
				{"shield", shieldDic}},
			callback, 
			true, 
			TaskResultErrorBehaviour.ForwardWithErrorAndEmptyDataToCallback
		);

	}
	
	/// <summary>
	/// On success it regenerates the team texture from the shield already stored and marks the
	/// equipped shield as "custom". OnOfficialShieldUnequipped fires either way.
	/// </summary>
	public void ShieldSavedCallback(Dictionary<string, object> t) {
		
		MenuManager.instance.Back();
		
		if(!bool.Parse(t["faulted"].ToString())) {
			PlayerManager.instance._userTeamTexture = ShieldTextureGenerator.Instance.GenerateShield(PlayerManager.instance.userTeam.shield);
			PlayerManager.instance.userTeam.Set<string>("equippedShield", "custom");
			TopPanelHandler.instance.UpdateValues();
		}
		
		if(OnOfficialShieldUnequipped != null)
			OnOfficialShieldUnequipped();
	}
	
	#endregion
}
