/*
 * Shows the player's pending season compensation. On continue it redeems the compensation through
 * a cloud call, swaps in the returned team object, then closes and runs the stored callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Parse;

public class SeasonCompensationPopUp : MonoBehaviour {

	public UILabel labelBronze;
	public UILabel labelSilver;
	public UILabel labelGold;
	public UILabel labelPlatinum;
	public UILabel labelMoney;
	public UILabel labelLigaPoints;

	public GameObject background;
	
	public Action endCallback;

	public void InitSeasonCompensationPopUp(System.Action callback = null) {

		ParseObject pc = PlayerManager.instance.userTeam.pendingSeasonCompensation;

		foreach(string key in pc.Keys)
		{
			Debug.Log(key);
		}

		// Each count is shown with a leading minus; for example, 3 platinum gives "-3".
		labelPlatinum.text = "-" + pc.Get<int>("platinum");
		labelBronze.text = "-" + pc.Get<int>("bronze");
		labelSilver.text = "-" + pc.Get<int>("silver");
		labelGold.text = "-" + pc.Get<int>("gold");
		// Money is truncated to an int, and anything that truncates to 0, such as 0.4, shows a
		// plain "0" instead of the formatted amount.
		labelMoney.text = ((int) pc.Get<float>("money")) == 0 ? "0" : Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES((int) pc.Get<float>("money"));
		labelLigaPoints.text = pc.Get<float>("llp").ToString();

		// A null callback keeps any callback stored by an earlier call.
		if (callback != null) {
			endCallback = callback;	
		}

		background.gameObject.SetActive(true);
		gameObject.SetActive(true);
	}
	
	public void OnContinueClicked()
	{
		background.gameObject.SetActive(false);
		ParseManager.instance.CallTask("RedeemPendingSeasonCompensations", new Dictionary<string, object>(), OnRedeemPendingSeasonCompensation);
	}

	private void OnRedeemPendingSeasonCompensation(Dictionary<string, object> response)
	{
		var faulted = bool.Parse(response["faulted"].ToString());
		
		if(!faulted && response.ContainsKey("data"))
		{
			PlayerManager.instance.userTeam.parseObject = (response["data"] as Dictionary<string, object>)["team"] as ParseObject;
			TopPanelHandler.instance.UpdateValues();
		}
		
		// The popup closes and the callback runs even when the redeem call faulted.
		gameObject.SetActive(false);

		if (endCallback != null) {
			endCallback();
		}
	}
}
