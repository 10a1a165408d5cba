/*
 * Lets the player restore one squad member's energy with an isotonic item that matches the
 * player's sticker tier. Init maps the player's type string to a tier, shows that tier's item
 * object and keeps its StoreItem. The item's balance decides whether the use or the buy button
 * shows. Using an item runs a cloud call, swaps the cached Parse objects for the returned ones and
 * reports the outcome through the static OnRecoverPlayer event. Buying goes through the StoreItem,
 * and the store's purchase-ended event refreshes the stock while the popup is enabled. Init must
 * run before any button handler, because they all read currentStoreItem.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Parse;
using I2.Loc;

public class RecoverEnergyPopup : MonoBehaviour
{
    public enum StickerType
    {
        None,
        Bronze,
        Silver,
        Gold,
        Platinum
    }

    /// <summary>
    /// Set only in Init. If the type string matches no case, it keeps its previous value.
    /// </summary>
    public StickerType stickerType;

    public PlayerTeamParseClass playerTeamParseObject;

    public GameObject useButton;
    public GameObject buyButton;
    public GameObject changeButton;
    public GameObject requestButton;
    public GameObject bronzeIsotonic;
    public GameObject silverIsotonic;
    public GameObject goldIsotonic;
    public GameObject platinumIsotonic;
    public GameObject changeButtonBackgroundExtension;
    public GameObject loadingPanelGO;

    public UISprite backgroundSprite;
    public UILabel message;
    public UILabel amountLabel;

    /// <summary>
    /// StoreItem of the isotonic object that Init activated. LoadStockInformation, BuyEnergyDrink
    /// and FBRechargeRequest all read it.
    /// </summary>
    public StoreItem currentStoreItem;

    /// <summary>
    /// Static, so any listener hears every popup instance. A failed recharge is reported as (false,
    /// null).
    /// </summary>
    public static Action<bool, PlayerTeamParseClass> OnRecoverPlayer;
    public static Action OnChangePlayer;
	public static Action OnFBRechargeRequest;

    public void OnEnable()
    {
        // Paired with the unsubscribe in OnDisable, so stock refreshes only while the popup is
        // shown.
        GenericStoreManager.OnVirtualPurchaseEnded += onItemPurchased;
    }

    void OnDisable()
    {
        // Init only ever activates one item object and never hides the others, so all four are
        // reset here to keep a previous tier's item from staying visible.
        bronzeIsotonic.SetActive(false);
        silverIsotonic.SetActive(false);
        goldIsotonic.SetActive(false);
        platinumIsotonic.SetActive(false);

        GenericStoreManager.OnVirtualPurchaseEnded -= onItemPurchased;
    }

	public void Init(PlayerTeamParseClass pt, bool showChangeButton = false)
    {
        playerTeamParseObject = pt;
        Debug.Log("RecoverEnergy Init: " + playerTeamParseObject.player.nickname);

        // A type with no matching case leaves stickerType, currentStoreItem and the item objects
        // exactly as they were.
        switch (playerTeamParseObject.player.type.ToString())
        {
            case "bronze_sticker":
                stickerType = StickerType.Bronze;
                bronzeIsotonic.SetActive(true);
                currentStoreItem = bronzeIsotonic.GetComponent<StoreItem>();
                break;
            case "silver_sticker":
                stickerType = StickerType.Silver;
                silverIsotonic.SetActive(true);
                currentStoreItem = silverIsotonic.GetComponent<StoreItem>();
                break;
            case "gold_sticker":
                stickerType = StickerType.Gold;
                goldIsotonic.SetActive(true);
                currentStoreItem = goldIsotonic.GetComponent<StoreItem>();
                break;
            case "platinum_sticker":
                stickerType = StickerType.Platinum;
                platinumIsotonic.SetActive(true);
                currentStoreItem = platinumIsotonic.GetComponent<StoreItem>();
                break;
        }

        // The change button and its background extension are always shown or hidden together.
        changeButton.SetActive(showChangeButton);
        changeButtonBackgroundExtension.SetActive(showChangeButton);

        LoadStockInformation();
    }

    private void LoadStockInformation()
    {
        amountLabel.text = currentStoreItem.GetItemBalance().ToString();

        // Exactly one of the two buttons is visible. A balance of 3 shows "3" and the use button;
        // a balance of 0 shows "0" and the buy button.
        if (currentStoreItem.GetItemBalance() > 0)
        {
            useButton.SetActive(true);
            buyButton.SetActive(false);
        }
        else
        {
            useButton.SetActive(false);
            buyButton.SetActive(true);
        }
    }

    public void BuyEnergyDrink()
    {
        // The purchase result comes back through OnVirtualPurchaseEnded, then onItemPurchased,
        // then LoadStockInformation, which updates the count and the buttons.
        currentStoreItem.BuyPack();
    }

    public void UseEnergyDrink()
    {
        StartCoroutine(RecoverPlayer());
    }

    private IEnumerator RecoverPlayer()
    {
        Debug.Log("Recover Player Coroutine");
        // Pushes the loading popup. The MenuManager.Back call at the end leaves it on both the
        // success and the failure path.
        MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);

        var data = new Dictionary<string, object>{
            { "playerTeam", playerTeamParseObject.ObjectId }
        };

        var result = new Dictionary<string, object>();

        // Waits for the cloud function to fill result. The code after this expects a "faulted"
        // entry, plus "playerTeam" and "userTeam" entries on success; the dictionary indexer
        // throws if one is missing.
        yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine(
            "RechargePlayerWithEnergyDrink",
            data,
            result,
            false,
            5
        ));

        if (!bool.Parse(result["faulted"].ToString()))
        {
            var po = result["playerTeam"] as ParseObject;
            // Writes the returned object into the cached entry for its id, which must already be
            // in loadedParseObjects. That same cached instance is then handed to listeners.
            ParseClass.loadedParseObjects[po.ObjectId].parseObject = po;

            PlayerManager.instance.userTeam.parseObject = result["userTeam"] as ParseObject;

            if (OnRecoverPlayer != null)
            {
                OnRecoverPlayer(true, ParseClass.loadedParseObjects[po.ObjectId] as PlayerTeamParseClass);
            }
        }
        else
        {
            if (OnRecoverPlayer != null)
            {
                OnRecoverPlayer(false, null);
            }
        }

        // Runs after either branch, so the loading popup is always left.
        MenuManager.instance.Back();
    }

    public void ChangePlayer()
    {
        if (OnChangePlayer != null)
        {
            OnChangePlayer();
        }
    }

	public void FBRechargeRequest()
	{
		Debug.Log ("FBRechargeRequest");

		JSONNode eventData = new JSONNode ();

		// Describes a gift request for one unit of the item id resolved from the active
		// StoreItem's pack id.
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data ["action"] = "REQUEST";
		data ["type"] = "GIFT";
		data ["item"] = GenericStoreManager.instance.GetItemIdByPackId(currentStoreItem.packId);
		data ["amount"] = 1;

		PuzzleFacebookRequest request = new PuzzleFacebookRequest (string.Empty,
            ScriptLocalization.Get("Necesito una bebida isotónica"),
            ScriptLocalization.Get ("¿Podrías enviarme una bebida isotónica para recuperar a mi jugador? ¡Gracias!"), 
			data, null,null, new System.DateTime(), FacebookRequestsManager.instance.OnFBRequestSent);

		FacebookRequestsManager.instance.SendFBRequest (request, false);

		// Logs the tier as the analytics value: bronze 1, silver 2, gold 3, platinum 4. Any other
		// item id logs nothing.
		switch (request.data ["item"].ToString ()) {
		case "bronze_isotonic":
			GoogleAnalyticsManager.Instance.LogEvent ("Facebook", "FBRequests", "Asked", 1);
			break;

		case "silver_isotonic":
			GoogleAnalyticsManager.Instance.LogEvent ("Facebook", "FBRequests", "Asked", 2);
			break;

		case "gold_isotonic":
			GoogleAnalyticsManager.Instance.LogEvent ("Facebook", "FBRequests", "Asked", 3);
			break;

		case "platinum_isotonic":
			GoogleAnalyticsManager.Instance.LogEvent ("Facebook", "FBRequests", "Asked", 4);
			break;

		default:
			break;
		}
	}

    /// <summary>
    /// Hooked up in OnEnable. It re-reads the balance so the label and buttons match the stock
    /// after a purchase.
    /// </summary>
    public void onItemPurchased()
    {
        Debug.Log("RecoverEnergy: onItemPurchase");
        LoadStockInformation();
    }
}
