/*
 * Fills a reward popup from the PvE league's reward data: the old league when the league has
 * ended, otherwise the new one. The first entry of the reward's "data" list picks a player master,
 * whose texture is looked up in SpriteCache. If the texture is already available the reward item
 * is shown at once. Otherwise the item is hidden and a coroutine readies the cache, loads the
 * texture, initializes the item and then shows it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheckRewardPopUp : MonoBehaviour
{
	public UILabel labelMoney;
	public UILabel labelLigaPoints;

	public AlbumCardItem itemReward;

	private PlayerMasterParseClass pmpc;

	void OnEnable ()
	{
		IList reward;
		string money;
		string ligaPoints;

		if(LeagueManager.instance.leagueEnded){
			reward = LeagueManager.instance.oldPvELeague.reward ["data"] as IList;
			money = LeagueManager.instance.oldPvELeague.reward ["money"].ToString();
			ligaPoints = LeagueManager.instance.oldPvELeague.reward ["ligaPoints"].ToString();		
		}else {
			reward = LeagueManager.instance.newPvELeague.reward ["data"] as IList;
			money = LeagueManager.instance.newPvELeague.reward ["money"].ToString();
			ligaPoints = LeagueManager.instance.newPvELeague.reward ["ligaPoints"].ToString();
		}

		// Only the first entry of the reward list is used, matched against each player master's
		// ObjectId.
		pmpc = PlayerManager.instance.playerMasters.Find (x => x.ObjectId == reward [0].ToString ());
		
		labelMoney.text = Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES (int.Parse (money));
		labelLigaPoints.text = Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES (int.Parse (ligaPoints));
		
		Texture playerTexture = Singleton<SpriteCache>.Instance.GetTexture (pmpc.id, false);
		
		if (playerTexture == null) {
			itemReward.gameObject.SetActive (false);
			
			StartCoroutine ("_GetPlayerTexture");
		} else {
			itemReward.texturePlayer.mainTexture = playerTexture;
			itemReward.InitAsReward (pmpc);
			itemReward.gameObject.SetActive (true);
		}
	}
	
	IEnumerator _GetPlayerTexture ()
	{
		Debug.Log ("CheckRewardPopUp - _GetPlayerTexture");

		if (!Singleton<SpriteCache>.Instance.is_ready_) {
			Debug.Log ("CheckRewardPopUp - not ready");

			Singleton<SpriteCache>.Instance.Init (-1);		
			while (!Singleton<SpriteCache>.Instance.is_ready_) {
				yield return null;					
			}
		}
		
		Debug.Log ("CheckRewardPopUp - ready");
		
		// Passes true here, unlike the lookup in OnEnable which passes false; the returned texture
		// is not kept.
		Singleton<SpriteCache>.Instance.GetTexture (pmpc.id, true);
		
		itemReward.InitAsReward (pmpc);
		
		Singleton<SpriteCache>.Instance.UnloadBundle (false);
		
		itemReward.gameObject.SetActive (true);
	}
}
