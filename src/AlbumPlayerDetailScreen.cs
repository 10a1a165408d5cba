/*
 * Shows the detail view for one album card: a display item, the market value and, for player
 * cards, a fatigue state with the energy, market and upgrade buttons. Init must run before the
 * button handlers, because they read the card through playerCard. When fatigue is zero, a
 * countdown re-invokes itself every half second until the recovery time runs out. It then calls
 * the "RecoverPlayer" server task and re-initialises both items and the screen from the returned
 * object. Recovery bought through the popup goes through OnRecoverPlayer instead, which also swaps
 * the cached entry in PlayerManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Parse;


public class AlbumPlayerDetailScreen : MonoBehaviour {
	/// <summary>
	/// The list entry this screen was opened from; it is re-initialised after each recovery so the
	/// album shows the new state, while item is this screen's own display.
	/// </summary>
	public AlbumCardItem album_item;
	public AlbumCardItem item;

	public UILabel labelRecovery;
	public UILabel labelMarketValue;

	public UISprite spritePerfect;
	public UISprite spriteRun;
	public UISprite spriteWalk;
	public UISprite spriteTired;
	public UISprite spriteRecharge;

	public UIButton buttonMarket;
	public UIButton buttonEnergy;
	public UIButton buttonLevel;

	public CustomPanel upgradePlayerPanel;
	public PlayerMarketScreen screenPlayerMarket;
	public GameObject recoverEnergyGO;
	

	public AlbumScreen albumScreen;

	AlbumCard card;

	/// <summary>
	/// Null whenever card is not a PlayerAlbumCard, so callers must check isPlayerCard first.
	/// </summary>
	PlayerAlbumCard playerCard
    {
        get
        {
            return card as PlayerAlbumCard;
        }
    }

    /// <summary>
    /// Exact type comparison: a subclass of PlayerAlbumCard yields false here even though the
    /// as-cast above would succeed.
    /// </summary>
    bool isPlayerCard{
        get{
            return card.GetType() == typeof(PlayerAlbumCard);
        }
    }
	
	/// <summary>
	/// Stops the self-rescheduling countdown so it does not keep polling and firing recovery while
	/// the screen is hidden.
	/// </summary>
	void OnDisable(){
		if(IsInvoking("CheckRecoveryDate")){
			CancelInvoke("CheckRecoveryDate");
		}
	}

	public void OnCheckPlayerMarketClicked(){
		albumScreen.goingToMarket = true;
		screenPlayerMarket.Init(item.card, PlayerTradeReceivedCallback);
		GoogleAnalyticsManager.Instance.LogEvent("PlayerMarket", "OpenPlayerMarket", "", 0);
	}
	public void RecoverPlayerClicked(){
		// A static callback, so it is assigned before Init and is replaced by whichever screen
		// opened the popup last.
		RecoverEnergyPopup.OnRecoverPlayer = OnRecoverPlayer;
		recoverEnergyGO.GetComponent<RecoverEnergyPopup>().Init(playerCard.player, false);
		MenuManager.instance.MoveToPanel(recoverEnergyGO.GetComponent<CustomPopUp>() );
	}


    void OnRecoverPlayer(bool result, PlayerTeamParseClass ptpc)
    {
        if (result)
        {
			// FindIndex gives -1 when the player is not cached, and then the list is left as it
			// is.
			var index = PlayerManager.instance.userPlayers.FindIndex(x=> x.ObjectId == ptpc.ObjectId);
			if(index != -1){
				Debug.Log("replacing player team");
				PlayerManager.instance.userPlayers[index] = ptpc;
			}
            
            Init(playerCard, album_item);
            album_item.Init(ptpc, false, true);
            MenuManager.instance.Back();
        }
        else
        {
            Debug.Log("Player could not be recovered");
        }
    }

	public void OnUpgradePlayerClicked(){
		upgradePlayerPanel.GetComponent<UpgardePlayerScreen>().Init(playerCard);
		MenuManager.instance.MoveToPanel(upgradePlayerPanel);
	}

	public void Init(AlbumCard card, AlbumCardItem album_item){
		item.data_index_ = -1;
		this.card = card;

		Debug.Log(card);
		this.album_item = album_item;
		Debug.Log("Name: " + card.player.playerName + ", Type: " + card.player.type);

		item.Init(card, false, false);

        labelMarketValue.text = BZLocalization.Instance.GetStringFormatedForMoneyES(card.player.marketValue);

		if(isPlayerCard)
        {
            CheckFatigue();
			buttonEnergy.isEnabled = true;
			// Selling is allowed unless the only unit is in use: inUse with 2 units is enabled,
			// inUse with 1 unit is disabled.
			buttonMarket.isEnabled = !playerCard.player.inUse || playerCard.player.units > 1;
			buttonLevel.isEnabled = true;
        }
        else
        {
            // Non-player cards have no fatigue, so every indicator is hidden and all three actions
            // are disabled.
            spritePerfect.gameObject.SetActive(false);
            spriteRun.gameObject.SetActive(false);
            spriteWalk.gameObject.SetActive(false);
            spriteTired.gameObject.SetActive(false);
            labelRecovery.gameObject.SetActive(false);
            item.tiredBars.gameObject.SetActive(false);
            spriteRecharge.gameObject.SetActive(false);

			buttonEnergy.isEnabled = false;
			buttonMarket.isEnabled = false;
			buttonLevel.isEnabled = false;
		}
	}

    void CheckFatigue()
    {
        int fatigue = playerCard.player.fatigue;

        // Fatigue above 4 shows perfect, 3 to 4 shows run, 1 to 2 shows walk, and 0 or below shows
        // tired; only the last case enables the energy button and starts the countdown.
        if(fatigue > 4)
        {
            spritePerfect.gameObject.SetActive(true);
            spriteRun.gameObject.SetActive(false);
            spriteWalk.gameObject.SetActive(false);
            spriteTired.gameObject.SetActive(false);
            item.tiredBars.gameObject.SetActive(true);
            spriteRecharge.gameObject.SetActive(false);
            labelRecovery.gameObject.SetActive(false);
           

			buttonEnergy.isEnabled = false;
            
        }
        else if(fatigue > 2)
        {
            spritePerfect.gameObject.SetActive(false);
            spriteRun.gameObject.SetActive(true);
            spriteWalk.gameObject.SetActive(false);
            spriteTired.gameObject.SetActive(false);
            item.tiredBars.gameObject.SetActive(true);
            spriteRecharge.gameObject.SetActive(false);
            labelRecovery.gameObject.SetActive(false);
           

			buttonEnergy.isEnabled = false;
            
        }
        else if(fatigue > 0)
        {
            spritePerfect.gameObject.SetActive(false);
            spriteRun.gameObject.SetActive(false);
            spriteWalk.gameObject.SetActive(true);
            spriteTired.gameObject.SetActive(false);
            item.tiredBars.gameObject.SetActive(true);
            spriteRecharge.gameObject.SetActive(false);
            labelRecovery.gameObject.SetActive(false);

			buttonEnergy.isEnabled = false;
            
        }
        else
        {
            spritePerfect.gameObject.SetActive(false);
            spriteRun.gameObject.SetActive(false);
            spriteWalk.gameObject.SetActive(false);
            spriteTired.gameObject.SetActive(true);
            item.tiredBars.gameObject.SetActive(false);
            spriteRecharge.gameObject.SetActive(true);
            labelRecovery.gameObject.SetActive(true);

            CheckRecoveryDate();
			buttonEnergy.isEnabled = true;

		}
    }

    void CheckRecoveryDate()
    {
		Debug.Log("Checking Recovery Date");
		(card as PlayerAlbumCard).player.CheckFatigue();
		TimeSpan t = (card as PlayerAlbumCard).player.timeToRecover;
		if((card as PlayerAlbumCard).player.timeToRecover.TotalSeconds <= 0){
			labelRecovery.text = string.Format("{0:D2}:{1:D2}:{2:D2}", 0, 0, 0);
			TryToRecover();
		}else{
			// Days are folded into hours so that waits over a day stay readable, e.g. 1 day 2 h 5
			// m 9 s shows "26:05:09".
			labelRecovery.text = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours + 24 * t.Days, t.Minutes, t.Seconds);
			// The chain ends only when the time reaches zero or OnDisable cancels it.
			Invoke("CheckRecoveryDate", 0.5f);
		}
    }

    void TryToRecover()
    {
		// The loading popup stays up until TryToRecoverCallback calls Back.
		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("players", new List<string>() { playerCard.player.ObjectId });
		ParseManager.instance.CallTask("RecoverPlayer", data, TryToRecoverCallback);
    }

    void TryToRecoverCallback(Dictionary<string, object> data)
    {
        // The flag is parsed from its string form, so a value other than "True" or "False" throws
        // here.
        bool success = bool.Parse(data["success"].ToString());
        if (success)
        {
            ParseObject po = data["player"] as ParseObject;
            PlayerTeamParseClass player;
            // Reuses the cached wrapper for this object id and swaps in the fresh ParseObject so
            // other holders see the update; otherwise it builds a new wrapper.
            if (ParseClass.loadedParseObjects.ContainsKey(po.ObjectId))
            {
                ParseClass.loadedParseObjects[po.ObjectId].parseObject = po;
                player = (ParseClass.loadedParseObjects[po.ObjectId] as PlayerTeamParseClass);
            }
            else
            {
                player = new PlayerTeamParseClass(po);
            }
            album_item.Init(player, false);
            item.Init(player, false);
            // item.Init runs first, so that item.card already holds the recovered player.
            Init(item.card, album_item);
        }
		// Runs on failure too, so the loading popup always closes.
		MenuManager.instance.Back();
    }
	
	void PlayerTradeReceivedCallback(){
		Debug.Log("AlbumPlayerDeatil Callback");
		// After a trade, the market panel is opened again.
		MenuManager.instance.MoveToPanel(screenPlayerMarket.GetComponent<CustomPanel>());
	}	
	
}
