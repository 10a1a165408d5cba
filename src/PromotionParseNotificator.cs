/*
 * Sends the current promotion name to server-side calls through ParseManager. On a successful
 * reply it replaces the player's team ParseObject with the one returned. Neither call does
 * anything while promotion is null. SetUniquePromotionGot also shows loadingPanel until its reply
 * arrives, then refreshes the top panel.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;

public class PromotionParseNotificator : MonoBehaviour {

	public string promotion;
	public GameObject loadingPanel;
	
	public void NotifyPromotionShowed(){
		if(promotion != null){
			Dictionary<string, object> args = new Dictionary<string, object>(){
				{"promotion", promotion},
			};
			ParseManager.instance.CallTask("NotifyPromotionShowed",args, OnPromotionShowedNotified, false, 0);
		}
	}
	
	void OnPromotionShowedNotified(Dictionary<string, object> result){
		// The reply dictionary carries a "faulted" flag, and the returned team is adopted only
		// when that flag parses to false.
		if(!bool.Parse(result["faulted"].ToString())){
			PlayerManager.instance.userTeam.parseObject = result["userTeam"] as ParseObject;
		}
	}
	
	public void SetUniquePromotionGot(){
		if(promotion != null){
			if(loadingPanel != null)loadingPanel.SetActive(true);
			Dictionary<string, object> args = new Dictionary<string, object>(){
				{"promotion", promotion},
			};
			ParseManager.instance.CallTask("SetUniquePromotionGot",args, OnUniquePromotionGot, false, 0);
		}
	}
	
	void OnUniquePromotionGot(Dictionary<string, object> result){
		if(loadingPanel != null)loadingPanel.SetActive(false);
		if(!bool.Parse(result["faulted"].ToString())){
			PlayerManager.instance.userTeam.parseObject = result["userTeam"] as ParseObject;
			TopPanelHandler.instance.UpdateValues();
		}
	}
	
}
