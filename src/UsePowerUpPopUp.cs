/*
 * Popup for a single player's attack and defense boosts: Enable shows both owned counts, and each
 * use handler, when the item is owned, passes its boost name to the listener, removes one unit and
 * hides the popup.
 */
using UnityEngine;
using System;

public class UsePowerUpPopUp : MonoBehaviour {

    public UIButton buttonAttackPowerUp;
    public UIButton buttonDefensePowerUp;

    public UILabel labelAttackPowerUpCount;
    public UILabel labelDefensePowerUpCount;

    public PrematchScreen prematchScreen;

    public static event Action<string> OnItemSelected;
    /// <summary>
    /// Assignment replaces any earlier handler.
    /// </summary>
    public static void RegisterOnItemSelected(Action<string> action){
        OnItemSelected = action;
    }

    /// <summary>
    /// Buttons follow only the flags, not the balance; for example Enable(true, false) leaves only
    /// defense clickable, and a zero balance is caught by HasItem in the handler.
    /// </summary>
    public void Enable(bool hasAttack, bool hasDefense)
    {
        labelAttackPowerUpCount.text = GenericStoreManager.instance.GetItemBalanceByItemId("boost_attack").ToString();
        labelDefensePowerUpCount.text = GenericStoreManager.instance.GetItemBalanceByItemId("boost_defense").ToString();

        buttonAttackPowerUp.isEnabled = !hasAttack;
        buttonDefensePowerUp.isEnabled = !hasDefense;
        gameObject.SetActive(true);
    }

    public void OnUseAttackPowerUp(){
        if (GenericStoreManager.instance.HasItem("boost_attack")) {
            if (OnItemSelected != null)
                OnItemSelected ("Boost_Attack");
            GenericStoreManager.instance.RemoveItemFromInventory("boost_attack", 1);
            gameObject.SetActive (false);
        }
    }

    public void OnUseDeffenseaPowerUp(){
        if (GenericStoreManager.instance.HasItem("boost_defense")) {
            if (OnItemSelected != null)
                OnItemSelected ("Boost_Defense");
            GenericStoreManager.instance.RemoveItemFromInventory("boost_defense", 1);
            gameObject.SetActive (false);
        }
    }
}
