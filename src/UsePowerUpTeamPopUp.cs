/*
 * Popup for team-wide boosts with attack, defense and combined options: Enable fills the three
 * owned counts, and each handler, when the item is owned, passes its boost name to the listener,
 * removes one unit and closes the popup.
 */
using UnityEngine;
using System;

public class UsePowerUpTeamPopUp : MonoBehaviour {

    public UIButton buttonTeamAttackPowerUp;
    public UIButton buttonTeamDefensePowerUp;
    public UIButton buttonTeamBothPowerUp;

    public UILabel labelTeamAttackPowerUpCount;
    public UILabel labelTeamDefensePowerUpCount;
    public UILabel labelTeamBothUpCount;

    public PrematchScreen prematchScreen;

	public static event Action<string> OnItemSelected;
    /// <summary>
    /// Assignment replaces any earlier handler, so only one listener is called.
    /// </summary>
    public static void RegisterOnItemSelected(Action<string> action){
        OnItemSelected = action;
    }

    public void Enable()
    {
        labelTeamAttackPowerUpCount.text = GenericStoreManager.instance.GetItemBalanceByItemId("boost_attack_team").ToString();
        labelTeamDefensePowerUpCount.text = GenericStoreManager.instance.GetItemBalanceByItemId("boost_defense_team").ToString();
        labelTeamBothUpCount.text = GenericStoreManager.instance.GetItemBalanceByItemId("boost_all_team").ToString();
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Store ids differ from the names passed on: "boost_attack_team" is reported as
    /// "Boost_AttackAll", "boost_defense_team" as "Boost_DefenseAll" and "boost_all_team" as
    /// "Boost_All".
    /// </summary>
    public void OnUseTeamAttackPowerUp(){
        // With no unit owned the click does nothing and the popup stays open.
        if (GenericStoreManager.instance.HasItem("boost_attack_team")) {
            if (OnItemSelected != null)
                OnItemSelected ("Boost_AttackAll");
            GenericStoreManager.instance.RemoveItemFromInventory("boost_attack_team", 1);
            gameObject.SetActive (false);
        }
    }

    public void OnUseTeamDefensePowerUp(){
        if (GenericStoreManager.instance.HasItem("boost_defense_team")) {
            if (OnItemSelected != null)
                OnItemSelected ("Boost_DefenseAll");
            GenericStoreManager.instance.RemoveItemFromInventory("boost_defense_team", 1);
            gameObject.SetActive (false);
        }
    }

    public void OnUseTeamAllPowerUp(){
        if (GenericStoreManager.instance.HasItem("boost_all_team")) {
            if (OnItemSelected != null)
                OnItemSelected ("Boost_All");
            GenericStoreManager.instance.RemoveItemFromInventory("boost_all_team", 1);
            gameObject.SetActive (false);
        }
    }
}
