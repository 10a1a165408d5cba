/*
 * Drives a player exchange market: the user offers one card (sellItem) and the server proposes
 * another (buyItem) with a price and an offer id. Init shows the offered card and calls the
 * GetPlayerExchange cloud task behind a loading popup; GetCardCallback fills in the proposal and
 * offerID, pops the popup and runs the stored callback. OnAskOtherOffer requests a replacement
 * offer once the sprite cache is ready. OnAcceptClicked first checks that the swap still leaves
 * enough goalkeepers and field players, then calls AcceptPlayerExchange and updates the local team
 * and players. Every server reply is read through its "faulted" and "success" flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;
using I2.Loc;

public class PlayerMarketScreen : MonoBehaviour {
	
	public AlbumCardItem buyItem;
	public AlbumCardItem sellItem;
	public string offerID;
	public UILabel marketOfferPrice;
	public UILabel otherOfferPrice;
	public InvalidExchangeOperationPopUp invalidOperationPanel;
	public GameObject loadingPanel;
	public PopUp helpPopUp;
	public CustomPopUp insufficientFunds;

	/// <summary>
	/// GetCard sets this only when it is given a non-null callback, so a null leaves the earlier
	/// one in place. It runs after a successful fetch.
	/// </summary>
	private System.Action marketInitCallback;

	void OnEnable(){
		BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIOrange);
		BottomTopBarsPanel.instance.ShowSectionName(ScriptLocalization.Get("MERCADO"), true, helpPopUp);
	}

	void OnDisable(){
		BottomTopBarsPanel.instance.HideSectionColor();
		BottomTopBarsPanel.instance.HideSectionName();
	}

	public void OnAcceptClicked ()
	{
		if(IsOperationValid())
		{
			// Every branch of OnAcceptOffer calls Back at least once, which removes this loading
			// popup.
			MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
			ParseManager.instance.CallTask("AcceptPlayerExchange",new Dictionary<string, object> {{"offerid",offerID}},OnAcceptOffer);
		}else{
			invalidOperationPanel.Show(ScriptLocalization.Get("Para evitar que te quedes sin los jugadores necesarios para jugar no podemos permitir este cambio."));
			Debug.Log("operation is not valid");
		}
		
	}
	
	public void OnAskOtherOffer(){
		StartCoroutine(_AskOtherOffer());
	}
		
	public void Init(AlbumCard card, System.Action callback){
		sellItem.Init(card, false, false);
		// The proposal is requested by the object id of the offered card's player.
		GetCard(card.player.ObjectId, callback);
		SetOtherOfferPrice(card.player.type);

	}
	
	private void SetOtherOfferPrice(PlayerMasterParseClass.Type cardType){
		switch ( cardType )
		{		
			case(PlayerMasterParseClass.Type.bronze_sticker):
				otherOfferPrice.text = BZLocalization.Instance.GetStringFormatedForMoneyES(1);
				break;
			case(PlayerMasterParseClass.Type.silver_sticker):
				otherOfferPrice.text = BZLocalization.Instance.GetStringFormatedForMoneyES(1);
				break;
			case(PlayerMasterParseClass.Type.gold_sticker):
				otherOfferPrice.text = BZLocalization.Instance.GetStringFormatedForMoneyES(1);
				break;
			case(PlayerMasterParseClass.Type.platinum_sticker):
				otherOfferPrice.text = BZLocalization.Instance.GetStringFormatedForMoneyES(1);
				break;
		}
	}
	
	/// <summary>
	/// The loading popup is popped in GetCardCallback when the reply is faulted, or when it
	/// succeeds.
	/// </summary>
	public void GetCard(string id, System.Action callback){			
		if(callback != null) marketInitCallback = callback;

		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);

		ParseManager.instance.CallTask("GetPlayerExchange",
			                               new Dictionary<string, object> {{"playerid", id}}, GetCardCallback	);

	}
	
	/// <summary>
	/// Swaps that keep the same role, goalkeeper for goalkeeper or field player for field player,
	/// are always allowed. Giving a goalkeeper for a field player needs more than one goalkeeper
	/// entry, or one entry with units above 1. Giving a field player for a goalkeeper needs more
	/// than 4 field player entries, or the given player's entry must have units above 1. For
	/// example, one goalkeeper entry with 2 units allows the swap.
	/// </summary>
	public bool IsOperationValid()
	{
		if(sellItem.card.player.position == PlayerMasterParseClass.Position.Portero)
		{
			if(buyItem.card.player.position == PlayerMasterParseClass.Position.Portero)
			{
				return true;
			}else
			{
				// This counts distinct entries in userPlayers, not units.
				List<PlayerTeamParseClass> goalKeepers = PlayerManager.instance.userPlayers.FindAll(x => x.player.position == PlayerMasterParseClass.Position.Portero);
				Debug.Log("Goalkeepers " + goalKeepers);
				if(goalKeepers.Count > 1 )
				{
					return true;
				}
					

				return goalKeepers[0].units > 1;
			}
		}else	
		{
			if(buyItem.card.player.position == PlayerMasterParseClass.Position.Portero)
			{
				List<PlayerTeamParseClass> otherPlayers = PlayerManager.instance.userPlayers.FindAll(x => x.player.position != PlayerMasterParseClass.Position.Portero);
				Debug.Log("Other players " + otherPlayers);
				if(otherPlayers.Count > 4){
					return true;
				}
				
				return otherPlayers.Find(x => x.player.ObjectId == sellItem.card.player.ObjectId).units > 1;
			
			}else
			{
				return true;
			}
		}
	}
	

	private	IEnumerator _AskOtherOffer(){
		
		loadingPanel.SetActive(true);
		 
		Dictionary<string, object> data = new Dictionary<string, object>();
		Dictionary<string, object> results = new Dictionary<string, object>();
		data["offerid"] = offerID;
		
		// The sprite cache starts loading before the server call, so the two overlap; the loop
		// after the call waits until it is ready.
		if(!Singleton<SpriteCache>.Instance.is_ready_){
			Singleton<SpriteCache>.Instance.Init();
		}
		
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("AskOtherPlayerExchange", data, results));
		while(!Singleton<SpriteCache>.Instance.is_ready_){
			yield return null;
		}
		
		// A faulted reply skips everything inside and only hides the loading panel.
		if(!bool.Parse(results["faulted"].ToString()))
		{
			if(bool.Parse(results["success"].ToString()))
			{ 
				GoogleAnalyticsManager.Instance.LogEvent("PlayerMarket","AskOtherOffer","Success",0);
				while(!Singleton<SpriteCache>.Instance.is_ready_){
					yield return null;
				}
				
				// The proposed player must already be in loadedParseObjects under the returned id,
				// as a PlayerMasterParseClass.
				buyItem.InitAsReward(new AlbumCard(ParseClass.loadedParseObjects[results["id"].ToString()] as PlayerMasterParseClass), true);
				
				offerID = results["offerid"].ToString();  
				
				marketOfferPrice.text = BZLocalization.Instance.GetStringFormatedForMoneyES(float.Parse(results["value"].ToString()));
				
				// The team is reloaded before the top panel values are refreshed, so the panel
				// shows the balance after the charge.
				yield return StartCoroutine(PlayerManager.instance._RetrieveUserTeam());
				
				TopPanelHandler.instance.UpdateValues();
			}
			else
			{
				Debug.Log("Not enough money");
				GoogleAnalyticsManager.Instance.LogEvent("PlayerMarket","AskOtherOffer","NotEnoughMoney",1);
				// Any reply with success false is handled as missing funds: the store currency is
				// chosen first, then the insufficient funds popup opens.
				GenericStoreManager.instance.selectedCurrency = VirtualStoreElement.CurrencyType.AlleRoPoints;
				MenuManager.instance.MoveToPanel(insufficientFunds);
			}
		}
		
		loadingPanel.SetActive(false);
	}
	
	
	private void GetCardCallback( Dictionary<string, object> dic )
	{
		if(!bool.Parse(dic["faulted"].ToString()))
		{
			foreach (string key in dic.Keys)
			{
				Debug.Log("key: "+key+", value: "+dic[key]);
			}
			
			bool newMaster = bool.Parse(dic["success"].ToString());
			if(newMaster)
			{
				buyItem.InitAsReward(new AlbumCard(ParseClass.loadedParseObjects[dic["id"].ToString()] as PlayerMasterParseClass), true);
				
				Singleton<SpriteCache>.Instance.UnloadBundle();
				
				offerID = dic["offerid"].ToString();   
				marketOfferPrice.text = BZLocalization.Instance.GetStringFormatedForMoneyES(float.Parse(dic["value"].ToString()));
				
				MenuManager.instance.Back();
				
				if(marketInitCallback != null){
					marketInitCallback();
				}
			}
		}else{
			MenuManager.instance.Back();
		}
	}

	private IEnumerator LoadAssetBundle(Dictionary<string, object> dic){
		
		Singleton<SpriteCache>.Instance.Init();
		
		while(!Singleton<SpriteCache>.Instance.is_ready_){
			yield return null;
		}
		
		buyItem.InitAsReward(new AlbumCard(ParseClass.loadedParseObjects[dic["id"].ToString()] as PlayerMasterParseClass), true);
		
		offerID = dic["offerid"].ToString();   
		marketOfferPrice.text = BZLocalization.Instance.GetStringFormatedForMoneyES(int.Parse(dic["value"].ToString()));
		
		if(marketInitCallback != null){
			marketInitCallback();
		}
		
	}
	
	public void OnRejectOffer()
	{
		GoogleAnalyticsManager.Instance.LogEvent("PlayerMarket","RejectOffer","",0);
	}

	
	private void OnAcceptOffer(Dictionary<string, object> dic)
	{
		if(!bool.Parse(dic["faulted"].ToString()))
		{
			bool success = bool.Parse(dic["success"].ToString());
			if(success)
			{
				GoogleAnalyticsManager.Instance.LogEvent("PlayerMarket","AcceptOffer","Success",0);
				
				bool removed = bool.Parse(dic["removed"].ToString());
				
				Debug.Log("OnAcceptOffer: " + removed);
				
				PlayerManager.instance.AddPlayer(dic["newplayer"] as Parse.ParseObject);
			
				TeamParseClass team = new TeamParseClass(dic["team"] as Parse.ParseObject);
				TeamParseClass.SaveLocally(team);
				PlayerManager.instance.userTeam = team;
				// The texture key is the "playerID" of the master player that the new entry's
				// "player" pointer refers to, looked up in loadedParseObjects.
				Singleton<SpriteCache>.Instance.PromoteTexture(ParseClass.loadedParseObjects[(dic["newplayer"] as Parse.ParseObject).Get<Parse.ParseObject>("player").ObjectId].Get<string>("playerID"));
				
				StartCoroutine(PlayerManager.instance._UpdatePlayers());
				
				TopPanelHandler.instance.UpdateValues();
				
				// When the old player was removed, two panels are popped at once. Otherwise the
				// old player is fetched again, and that callback pops two panels on success or one
				// on failure.
				if(removed){
					PlayerManager.instance.RemoveUserPlayer(dic["oldplayer"].ToString());
					MenuManager.instance.Back();
					MenuManager.instance.Back();
				}else{
					PlayerManager.instance.FetchPlayer(dic["oldplayer"].ToString(), OnSuccessFetchPlayer, OnFailFetchPlayer);
				}				
			}
			else
			{
				MenuManager.instance.Back();
				GoogleAnalyticsManager.Instance.LogEvent("PlayerMarket","AcceptOffer","Failed",0);
			}
		}
		else
		{
			MenuManager.instance.Back();
		}
		
	}
	
	private void OnSuccessFetchPlayer(){
		MenuManager.instance.Back();
		MenuManager.instance.Back();
	}
	
	private void OnFailFetchPlayer(){
		MenuManager.instance.Back();
	}
	
	private void OnTeamUpdated()
	{
		TopPanelHandler.instance.UpdateValues();
	}
}
