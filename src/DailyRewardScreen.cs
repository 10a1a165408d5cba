/*
 * Shows the daily reward screen. It locks the top and bottom bars while open and fills six reward
 * tiles around the player's progress. The Continue button asks the server for the reward, stores
 * the returned user and team on success, and returns to the home screen either way.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyRewardScreen : MonoBehaviour {

	public Transform transformRewards;
	public UIButton buttonCollect;
	public CustomPanel panelHomeScreen;
	public CustomPopUp loadingPopup;

	void OnEnable()
	{
		Debug.Log ("DailyRewardScreen - OnEnable");

		BottomTopBarsPanel.instance.ShowTopBottomBars(true);
		BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIBlue);
		BottomTopBarsPanel.instance.ShowSectionName(I2.Loc.ScriptLocalization.Get ("RECOMPENSA DIARIA"), false);

		//Just to stop any other panel bottom/top input while this screen is shown
		BottomTopBarsPanel.instance.bottomSecurityCollider.SetActive(true);
		BottomTopBarsPanel.instance.DisableTopAndBottomBarInputs();

		InitRewards();

		// The flag is cleared as soon as the screen is shown, before any reward is actually
		// claimed.
		DailyRewardManager.instance.hasDailyRewardToCollect = false;
	}

	void OnDisable()
	{
		BottomTopBarsPanel.instance.HideSectionName();

		BottomTopBarsPanel.instance.bottomSecurityCollider.SetActive(false);
		BottomTopBarsPanel.instance.EnableTopAndBottomBarInputs();
	}


	/// <summary>
	/// 初期化報酬
	/// </summary>
	private void InitRewards()
	{
		//每行显示3个
		int rewardsCollected = DailyRewardManager.instance.rewardsCollected;
		// Rewards sit three per row, and six tiles show two rows. C# integer division truncates,
		// so 0 collected gives row 0. If that row is the last one, the window moves up a row so
		// both rows are filled. With 9 rewards and 8 collected: row 7/3=2 equals (9-1)/3=2, so row
		// becomes 1 and tiles show rewards 3 to 8.
		int row = (rewardsCollected - 1)/3;
		if (row == (DailyRewardManager.instance.rewards.Count - 1)/3)
		{
			row--;
		}
		Debug.Log("Row: " + row);

		int startReward = row * 3;
		int j = 0;
		for (int i = startReward; 
		     i < startReward + 6; 
		     i++)
		{
			// transformRewards must have at least six children, filled in order by j.
			InitItem (transformRewards.GetChild(j++), DailyRewardManager.instance.rewards[i]);
		}
	}

	private void InitItem(Transform t, DailyReward reward)
	{		
		t.GetComponent<DailyRewardItem>().Init(reward);
	}



	//BUTTON_下一条键
	public void ContinueButton()
	{
		Debug.Log ("GetDailyReward - ContinueButton");

		loadingPopup.Show ();

		ParseManager.instance.CallTask("GetDailyReward",new Dictionary<string,object>(),OnDailyRewardGot, true, 5);
	}

	void OnDailyRewardGot(Dictionary<string,object> result)
	{
		Debug.Log ("GetDailyReward - OnDailyRewardGot");

		loadingPopup.Hide ();

		// Both flags arrive as objects and are parsed from their string form. The cached user and
		// team are replaced only when the task did not fault and completed.
		if (!bool.Parse(result["faulted"].ToString())  
		    && bool.Parse(result["completed"].ToString())) 
		{	
			ParseManager.instance.parseUser = result["user"] as Parse.ParseUser;
			PlayerManager.instance.userTeam.parseObject = result["team"] as Parse.ParseObject;

			TopPanelHandler.instance.UpdateValues();
		} 	

		// Runs on failure too, so the player always leaves this screen.
		GoToHomeScreen ();
	}

	public void GoToHomeScreen()
	{
		MenuManager.instance.MoveToPanel(panelHomeScreen);
	}
}
