/*
 * Shows a player card at its current level beside its next level and the upgrade price, and levels
 * the player up through the LevelUpPlayerTeam cloud call. Init fills the view. After a successful
 * upgrade, the server's object replaces the cached one and Init runs again with the refreshed
 * player. An incomplete result is shown as insufficient bills.
 */
using System.Collections;
using System.Collections.Generic;
using Parse;
using UnityEngine;

public class UpgardePlayerScreen : MonoBehaviour
{
	public AlbumCardItem actual_level_player_;

	public AlbumCardItem next_player_level_;

	public UILabel label_money_cost_;

	public UILabel label_current_level_;

    public UILabel label_next_level_;

	public UIButton button_money_cost_;

	public GameObject loading_panel_;

    public GameObject nextLevelPlayer;
    public GameObject currentLevelArrow;

    public PopUp helpPopUp;


    public CustomPopUp insufficientFunds;

    private void OnEnable()
    {
        BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIOrange);

        BottomTopBarsPanel.instance.ShowSectionName(I2.Loc.ScriptLocalization.Get("MEJORA DE NIVEL"), true, helpPopUp);
    }

    private void OnDisable()
    {
        BottomTopBarsPanel.instance.HideSectionColor();
        BottomTopBarsPanel.instance.HideSectionName();
    }
    
	public void Init(PlayerAlbumCard player_card)
	{
		Debug.Log("[UPGRADE PANEL] - Init");

		int level = player_card.player.level;

		actual_level_player_.Init(player_card, false, false);

        label_current_level_.text = level.ToString();

        // Level 4 is the highest level handled: the next-level card and the arrow are hidden and
        // the upgrade button is disabled.
        if (level >= 4)
        {
            nextLevelPlayer.SetActive(false);

            currentLevelArrow.SetActive(false);

            label_money_cost_.text = string.Empty;

            button_money_cost_.isEnabled = false;
        }
        else
        {
            nextLevelPlayer.SetActive(true);
            currentLevelArrow.SetActive(true);
            label_next_level_.gameObject.SetActive(true);
            next_player_level_.gameObject.SetActive(true);
            next_player_level_.Init(player_card, true, false);

            // The shown price is marketValue × 0.5 × (level + 1), so a player worth 2,000,000 at
            // level 2 shows 3,000,000.
            switch (level)
            {
                case 0:
                    label_money_cost_.text = BZLocalization.Instance.GetStringFormatedForMoneyES(0.5f * player_card.player.player.marketValue);
                    break;
                case 1:
                    label_money_cost_.text = BZLocalization.Instance.GetStringFormatedForMoneyES(player_card.player.player.marketValue);
                    break;
                case 2:
                    label_money_cost_.text = BZLocalization.Instance.GetStringFormatedForMoneyES(1.5f * player_card.player.player.marketValue);
                    break;
                case 3:
                    label_money_cost_.text = BZLocalization.Instance.GetStringFormatedForMoneyES(2.0f * player_card.player.player.marketValue);
                    break;
            }

            label_next_level_.text = (level + 1).ToString();

            button_money_cost_.isEnabled = true;
        }
	}

	public void OnLevelUpClicked()
	{
        StartCoroutine(_LevelUpCall());
	}

	IEnumerator _LevelUpCall()
	{
        loading_panel_.SetActive(true);

		Dictionary<string, object> data = new Dictionary<string, object>();

		Dictionary<string, object> results = new Dictionary<string, object>();

		// Identifies the card by its player team ObjectId; premium is always sent as false.
		data.Add("playerTeamId", actual_level_player_.playerCard.player.ObjectId);
		data.Add("premium", false);

        yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("LevelUpPlayerTeam", data, results));

		bool completed = bool.Parse(results["completed"].ToString());

		if (completed)
		{
			ParseObject parse_object = results["newPlayerTeam"] as ParseObject;

            // Puts the returned object into the loadedParseObjects entry for its id, so the
            // PlayerTeamParseClass found next and passed to Init reads the upgraded data.
            ParseClass.loadedParseObjects[parse_object.ObjectId].parseObject = parse_object;

            PlayerTeamParseClass ptpc = PlayerManager.instance.userPlayers.Find(x => x.ObjectId == actual_level_player_.playerCard.player.ObjectId);

            Init(new PlayerAlbumCard(ptpc));

            // The team is fetched again before the top panel refreshes, so the panel shows the
            // updated values.
            yield return StartCoroutine(PlayerManager.instance._RetrieveUserTeam());

			TopPanelHandler.instance.UpdateValues();

			loading_panel_.SetActive(false);
		}
		else
		{
            // Any incomplete result is treated as a lack of bills: the message is only logged,
            // bills are selected and the insufficient funds popup opens.
            Debug.Log(results["message"].ToString());

            GenericStoreManager.instance.selectedCurrency = VirtualStoreElement.CurrencyType.Bill;

            MenuManager.instance.MoveToPanel(insufficientFunds);

			loading_panel_.SetActive(false);
		}
	}

}
