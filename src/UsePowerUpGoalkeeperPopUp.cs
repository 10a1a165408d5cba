/*
 * Popup for using a goalkeeper boost: Enable shows the owned count, and if one is owned the use
 * button tells the registered listener "Boost_Goalkeeper", removes one unit and hides the popup.
 */
using UnityEngine;
using System;

public class UsePowerUpGoalkeeperPopUp : MonoBehaviour {

    public UIButton buttonGoalkeeperPowerUp;
    public UILabel labelGoalkeeperPowerUpCount;

    public PrematchScreen prematchScreen;

    public static event Action<string> OnItemSelected;
    /// <summary>
    /// Assignment replaces any earlier handler, so only the last one registered is called.
    /// </summary>
    public static void RegisterOnItemSelected(Action<string> action){
        OnItemSelected = action;
    }

    public void Enable()
    {
        labelGoalkeeperPowerUpCount.text = GenericStoreManager.instance.GetItemBalanceByItemId("boost_goalkeeper").ToString();
        gameObject.SetActive(true);
    }

    public void OnUseGoalkeeperPowerUp(){
        if (GenericStoreManager.instance.HasItem("boost_goalkeeper")) {
            if (OnItemSelected != null)
                OnItemSelected ("Boost_Goalkeeper");
            GenericStoreManager.instance.RemoveItemFromInventory("boost_goalkeeper", 1);
            gameObject.SetActive (false);
        }
    }
}
