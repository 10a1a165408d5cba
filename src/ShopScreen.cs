/*
 * Runs the shop screen. It switches between the envelope, shield, upgrade, currency and code tabs,
 * buys packs with bills and opens reward envelopes through Parse cloud calls. It also drives the
 * promo code flow, which runs in this order: TryToRedeemCode, then CheckIfCodeIsValid (the
 * ExistsCode call), then either the shield picker or the reward popup, then RedeemCode and its
 * callback. The code, the chosen shield and the reward icon are carried between these steps in
 * private fields. Each reward depends on the user's codesRedeemed counter, and envelope rewards
 * hand off to the envelope animation, which hides loadingPopUp when it ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;

public class ShopScreen : MonoBehaviour
{
    ////////////////////////////////////////////////////////////////////////////////
	//																			  //
	//										Static								  //
	//																			  //
	////////////////////////////////////////////////////////////////////////////////

	public static ShopScreen instance;

    ////////////////////////////////////////////////////////////////////////////////
	//																			  //
	//							Attributes, Components							  //
	//																			  //
	////////////////////////////////////////////////////////////////////////////////

	public GameObject storeScreen;
	public GameObject panelEnvelops;
	public GameObject panelShields;
	public GameObject panelImproves;
	public GameObject panelCurrencies;
	public GameObject panelCodes;

	public GameObject panelRedeemCode;
	public GameObject gridRedeemCode;
	public GameObject gridRedeemShield;

	public GameObject panelGetCodeReward;
	public GameObject panelGetCodeShield;

	public GameObject panelError;

	public UIInput inputCode;

	public UISprite spriteRewardCodeGetReward;

	public UILabel labelError;

	public UIButton buttonRedeemShield;

	public UIScrollView scrollviewCodes;
	
	/// <summary>
	/// Normalized code saved by CheckIfCodeIsValid and sent again by RedeemCode, so the later call
	/// does not read the input field.
	/// </summary>
	private string code;

	/// <summary>
	/// Sprite name of the shield picked in the shield picker; RedeemCodeCallback prefixes it with
	/// "shield_" for the 14th and 18th rewards.
	/// </summary>
	private string shieldName;

	/// <summary>
	/// Icon of the code row the user clicked, kept from ShowRedeemCodePopUp until
	/// OnCheckIfCodeIsValid passes it to the reward popup.
	/// </summary>
	private string spriteName;

    public GameObject loadingPopUp;

    /// <summary>
    /// One-shot flag: when it is set before the screen is enabled, the currency tab opens instead
    /// of envelopes and the flag is cleared again.
    /// </summary>
    public bool showCurrenciesFirst = false;

	////////////////////////////////////////////////////////////////////////////////
	//																			  //
	//									Mono Methods							  //
	//																			  //
	////////////////////////////////////////////////////////////////////////////////
	
	private void Awake()
	{
        // Set in Awake so other scripts reach the shop through ShopScreen.instance; the last
        // instance to wake replaces any earlier one.
        instance = this;
	}
	
	public void OnEnable()
	{
        // The bar highlight is skipped when the bars panel has no instance yet, but the tab
        // selection below still runs.
        if (BottomTopBarsPanel.instance != null)
        {
            BottomTopBarsPanel.instance.ActiveMainMenuButton(4);

            BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIYellow);
        }

        if (showCurrenciesFirst)
        {
            ShowOthersPanel();

            showCurrenciesFirst = false;
        }
        else
        {
            ShowEnvelopsPanel();
        }
    }

	private void OnDisable()
	{
		BottomTopBarsPanel.instance.HideSectionColor();
		BottomTopBarsPanel.instance.HideSectionName();
	}

    ////////////////////////////////////////////////////////////////////////////////
	//																			  //
	//									Parse Methods							  //
	//																			  //
	////////////////////////////////////////////////////////////////////////////////

    public void Buy10CoinsWithBills()
    {
        StartCoroutine(BuyPackWithBills("pack10coins_withBills"));
    }

    /// <summary>
    /// Buys a pack through the BuyPack cloud function and waits for it; CallTaskCoroutine fills
    /// result, which is then read for faulted, completed and either userTeam or code. A completed
    /// purchase replaces the cached and locally saved team so the top panel shows the new balances.
    /// Code 1 selects bills and opens the insufficient funds popup. A faulted call or any other
    /// code only closes the loading popup.
    /// </summary>
    IEnumerator BuyPackWithBills(string pack)
    {
        loadingPopUp.SetActive(true);
        
        Dictionary<string, object> result = new Dictionary<string, object>();

        yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("BuyPack",
            new Dictionary<string, object>() { { "packId", pack } }, result));

        Debug.Log("BuyPackWithBills - Function ended");
        
        if (!bool.Parse(result["faulted"].ToString()))
        {
            bool completed = bool.Parse(result["completed"].ToString());

            if (completed)
            {
                TeamParseClass teamPC = new TeamParseClass(result["userTeam"] as ParseObject);

                TeamParseClass.SaveLocally(teamPC);

                PlayerManager.instance.userTeam = teamPC;

                TopPanelHandler.instance.UpdateValues();
            }
            else
            {
                int code = int.Parse(result["code"].ToString());

                Debug.Log("BuyPackWithBills: " + code);
                
                if (code == 1)
                {
                    GenericStoreManager.instance.selectedCurrency = VirtualStoreElement.CurrencyType.Bill;

                    MenuManager.instance.MoveToPanel(InssuficientFundsPopup.instance.gameObject.GetComponent<CustomPopUp>());
                }
            }
        }

        // Reached on every path through the coroutine, so the loading popup is closed whatever the
        // server answered.
        loadingPopUp.SetActive(false);
    }



    ////////////////////////////////////////////////////////////////////////////////
	//																			  //
	//							Envelopes - Open Envelopes/Callbacks			  //
	//																			  //
	////////////////////////////////////////////////////////////////////////////////
	

	public void OpenBronzeEnvelop()
	{
		// Envelope types are sent as 0 to 3, bronze through platinum, in the envelopType
		// parameter.
		OpenFreeEnvelop(0);
	}
	
	public void OpenSilverEnvelop()
	{
		OpenFreeEnvelop(1);
	}

	public void OpenGoldEnvelop()
	{
		OpenFreeEnvelop(2);
	}
	
	public void OpenPlatinumEnvelop()
	{
		OpenFreeEnvelop(3);
	}

    /// <summary>
    /// Type of the envelope last requested; the callback only receives the server result, so it
    /// reads the type from here for the animation.
    /// </summary>
    int current_envelop_type_ = -1;

    void OpenFreeEnvelop(int envelopType)
    {
        Debug.Log("Opening Envelop");
        loadingPopUp.SetActive(true);

        current_envelop_type_ = envelopType;

        ParseManager.instance.CallTask("OpenEnvelop", new Dictionary<string, object>() { { "envelopType", envelopType } },
            OpenFreeEnvelopCallback);
    }

    /// <summary>
    /// A non-faulted answer that is incomplete or has no envelopPlayers only hides the loading
    /// popup, with no message; only a faulted call shows error 5.
    /// </summary>
    void OpenFreeEnvelopCallback(Dictionary<string, object> result)
    {
        loadingPopUp.SetActive(false);

        if (!bool.Parse(result["faulted"].ToString()))
        {
            bool completed = bool.Parse(result["completed"].ToString());

            if (completed)
            {
                if (result.ContainsKey("envelopPlayers"))
                {
                    OpenEnvelop(result["envelopPlayers"] as Dictionary<string, object>, current_envelop_type_);
                }
            }
        }
        else
        {
            ShowError(5);
        }
    }

	/// <summary>
	/// Entry point for showing an envelope from server data. It collects the card ids from
	/// playerMastersId, adds every returned player team to PlayerManager before the animation
	/// starts, then starts the animation coroutine, which hides the loading popup shown here.
	/// </summary>
	public void OpenEnvelop(Dictionary<string, object> envelopPlayers, int envelopType)
	{

        Debug.Log("Shop Screen: Envelop received from Parse");

        loadingPopUp.SetActive(true);

        List<string> loadedPlayers = new List<string>();
        
        List<object> temp = envelopPlayers["playerMastersId"] as List<object>;

		for (int i = 0; i < temp.Count; i++)
		{
			Debug.Log("OpenEnvelop -- playerMasterIds: " + temp[i].ToString());
			loadedPlayers.Add(temp[i].ToString());
		}

		List<object> playerTeams = envelopPlayers["playerTeams"] as List<object>;
		foreach (object pt in playerTeams)
		{
			Debug.Log("OpenEnvelop -- playerTeams: " + (pt as ParseObject).ObjectId);

			PlayerManager.instance.AddPlayer(pt as ParseObject);
		}

        StartCoroutine(OpenEnvelopCoroutine(loadedPlayers, envelopType));
	}

	/// <summary>
	/// Needs at least five ids, and only the first five become cards. It yields one frame at a time
	/// until EnvelopAnimationManager reports animation_ended_, so the loading popup stays up for
	/// the whole animation.
	/// </summary>
	private IEnumerator OpenEnvelopCoroutine(List<string> players, int envelopType)
	{
		string card_1 = players[0].ToString();
		string card_2 = players[1].ToString();
		string card_3 = players[2].ToString();
		string card_4 = players[3].ToString();
		string card_5 = players[4].ToString();

        Debug.Log("ShopScreen: StartAnimation called");

        EnvelopAnimationManager.Instance.StartAnimation(card_1, card_2, card_3, card_4, card_5, false, envelopType);

		while (!EnvelopAnimationManager.Instance.animation_ended_)
		{
			yield return null;
		}

		Debug.Log("Animation Ended");

		loadingPopUp.SetActive(false);
	}
	
	////////////////////////////////////////////////////////////////////////////////
	//																			  //
	//									Panels - Change UI						  //
	//																			  //
	////////////////////////////////////////////////////////////////////////////////
	
	public void ShowEnvelopsPanel()
	{
		// Each tab method first hides every store panel and code popup, so only the chosen tab
		// remains visible.
		CloseAllStorePanels();

		panelEnvelops.SetActive(true);
	}
	
	public void ShowShieldsPanel()
	{
		CloseAllStorePanels();

		panelShields.SetActive(true);
	}
	
	/// <summary>
	/// Opens the shield picker used when a code's reward is a shield; the selection is cleared and
	/// the redeem button stays disabled until a shield is clicked.
	/// </summary>
	public void ShowShieldsCodePanel()
	{
		 RedeemShieldItem.selected = null;
		 buttonRedeemShield.isEnabled = false;
		 buttonRedeemShield.isEnabled = false;

		 // Only when every listed shield is already owned is there nothing to choose, and the code
		 // is redeemed at once.
		 bool haveShields = GenericStoreManager.instance.HasItem("shield_almeria")&&
        GenericStoreManager.instance.HasItem("shield_athletic")&&
        GenericStoreManager.instance.HasItem("shield_atmadrid")&&
        GenericStoreManager.instance.HasItem("shield_barcelona")&&
        GenericStoreManager.instance.HasItem("shield_celta")&&
        GenericStoreManager.instance.HasItem("shield_cordoba")&&
        GenericStoreManager.instance.HasItem("shield_deportivo")&&
        GenericStoreManager.instance.HasItem("shield_eibar")&&
        GenericStoreManager.instance.HasItem("shield_elche")&&
        GenericStoreManager.instance.HasItem("shield_espanyol")&&
        GenericStoreManager.instance.HasItem("shield_getafe")&&
        GenericStoreManager.instance.HasItem("shield_granada")&&
        GenericStoreManager.instance.HasItem("shield_levante")&&
        GenericStoreManager.instance.HasItem("shield_malaga")&&
        GenericStoreManager.instance.HasItem("shield_rayo")&&
        GenericStoreManager.instance.HasItem("shield_realmadrid")&&
        GenericStoreManager.instance.HasItem("shield_realsociedad")&&
        GenericStoreManager.instance.HasItem("shield_sevilla")&&
        GenericStoreManager.instance.HasItem("shield_valencia")&&
        GenericStoreManager.instance.HasItem("shield_villarreal");

		if(haveShields){
			RedeemCode();
		}else{

			foreach (Transform child in gridRedeemShield.transform)
			{
				UIButton b = child.GetComponent<UIButton>();
				RedeemShieldItem r = child.GetComponent<RedeemShieldItem>();
				// Old handlers are cleared first so reopening the picker does not stack
				// duplicates; each click then enables the redeem button and marks that item as
				// selected.
				b.onClick.Clear();
				b.onClick.Add(new EventDelegate(this, "OnShieldSelected"));
				b.onClick.Add(new EventDelegate(r, "Select"));
			}
			
			panelGetCodeShield.SetActive(true);
        }
	}

	public void ShowImprovesPanel()
	{
		CloseAllStorePanels();

		panelImproves.SetActive(true);
	}
	
	public void ShowOthersPanel()
	{
		CloseAllStorePanels();

		panelCurrencies.SetActive(true);
	}

	public void ShowCodesPanel()
	{
		CloseAllStorePanels();

        // Position of the next code in the list: codes already redeemed plus one, with a missing
        // counter counted as zero.
        int codesRedeemed = (ParseManager.instance.parseUser.ContainsKey("codesRedeemed") ? int.Parse(ParseManager.instance.parseUser["codesRedeemed"].ToString()) : 0) + 1;
        float cellHeight = gridRedeemCode.GetComponent<UIGrid>().cellHeight;

        // For next positions 5 to 15 the list is moved down by (next - 4) cell heights. For
        // example, with 7 codes redeemed the next is 8, so the view moves 4 cell heights.
        if (codesRedeemed > 4 && codesRedeemed < 16)
        {
            codesRedeemed -= 4;

            // Awake is called by hand before moving the list, because panelCodes is only activated
            // afterwards.
            scrollviewCodes.Awake();

            scrollviewCodes.MoveRelative(new Vector3(0.0f, codesRedeemed * cellHeight,0.0f));         
        }

		panelCodes.SetActive(true);
	}

	public void ShowErrorPanel()
	{

		panelError.SetActive(true);

	}

	public void CloseErrorPanel()
	{
        // Also hides loadingPopUp, because the errors raised after a server check leave it shown.
        loadingPopUp.gameObject.SetActive(false);

		panelError.SetActive(false);

	}

	public void ShowRedeemCodePopUp()
	{
		// Must run from a button click: UIButton.current is the clicked button, and its
		// RedeemCodeItem sits two parents above it.
		UIButton button = UIButton.current;

		RedeemCodeItem redeemCodeitem = button.transform.parent.transform.parent.GetComponent<RedeemCodeItem>();

		spriteName = redeemCodeitem.spriteIcon.spriteName;

		loadingPopUp.gameObject.SetActive(true);

		panelRedeemCode.gameObject.SetActive(true);
	}

    public void HideRedeemCodePopUp()
    {
        loadingPopUp.gameObject.SetActive(false);

        panelRedeemCode.gameObject.SetActive(false);
    }

    public void ShowRedeemCodeRewardPopUp(string spriteName)
    {
        // Keeps the current height, lets MakePixelPerfect resize to the new sprite with a free
        // aspect, then locks the aspect to height and restores the height. The new icon therefore
        // keeps its own proportions at the old height.
        int newHeight = spriteRewardCodeGetReward.height;

        spriteRewardCodeGetReward.spriteName = spriteName;

        spriteRewardCodeGetReward.keepAspectRatio = UIWidget.AspectRatioSource.Free;

        spriteRewardCodeGetReward.MakePixelPerfect();

        spriteRewardCodeGetReward.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;

        spriteRewardCodeGetReward.height = newHeight;


        loadingPopUp.gameObject.SetActive(true);

        panelGetCodeReward.gameObject.SetActive(true);
    }
    public void HideRedeemCodeRewardPopUp()
    {
        loadingPopUp.gameObject.SetActive(false);

        panelGetCodeReward.gameObject.SetActive(false);
    }


	
	////////////////////////////////////////////////////////////////////////////////
	//																			  //
	//								Redeem Code - Checkers						  //
	//																			  //
	////////////////////////////////////////////////////////////////////////////////
	


	public void TryToRedeemCode()
	{
		// Hides the entry popup but leaves loadingPopUp shown; the length errors below hide it,
		// and the server check path carries it on.
		panelRedeemCode.gameObject.SetActive(false);

		string text = inputCode.value;

		Debug.Log("Submitted: " + text);

		text = text.Trim();

		Debug.Log("Trimmed: " + text);

		// Removes up to three hyphens, each search starting after the previous removal; for
		// example, "ABCD-EFGH-IJKL" becomes "ABCDEFGHIJKL".
		int indexOf = text.IndexOf('-');

		if (indexOf != -1)
		{
			text = text.Remove(indexOf, 1);

			Debug.Log("index of - " + indexOf + ", text1: " + text);

			indexOf = text.IndexOf('-', indexOf + 1);

			if (indexOf != -1)
			{
				text = text.Remove(indexOf, 1);

				Debug.Log("index of - " + indexOf + ", text2: " + text);
			}

			indexOf = text.IndexOf('-', indexOf + 1);

			if (indexOf != -1)
			{
				text = text.Remove(indexOf, 1);

				Debug.Log("index of - " + indexOf + ", text3: " + text);
			}
		}

		Debug.Log("Without -: " + text);

		Debug.Log("Text Length: " + text.Length);

		// Only exactly 12 characters pass; a passing code is uppercased before it is sent.
		if (text.Length < 12)
		{
			ShowError(1);
            loadingPopUp.gameObject.SetActive(false);
            return;
		}

		else if (text.Length > 12)
		{
			ShowError(2);
            loadingPopUp.gameObject.SetActive(false);
            return;
		}

		else
		{
			text = text.ToUpper();

			Debug.Log("Sent: " + text);

			CheckIfCodeIsValid(text);
		}

	}

	private void CheckIfCodeIsValid(string code)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		parameters.Add("code", code);

		// Stored so RedeemCode can send the same code later, after the reward popup or the shield
		// picker.
		this.code = code;

		ParseManager.instance.CallTask("ExistsCode", parameters, OnCheckIfCodeIsValid);
	}

	/// <summary>
	/// Shows error 5 for a failed call, 3 for an unknown code and 4 for a code already used. For a
	/// fresh code the counter decides the next step. With 13 or 17 codes redeemed, the next
	/// redemption is the 14th or 18th, whose reward is a shield, so the picker opens. Otherwise the
	/// reward popup shows the saved icon.
	/// </summary>
	private void OnCheckIfCodeIsValid(Dictionary<string, object> response)
	{
        bool faulted = bool.Parse(response["faulted"].ToString());

		bool completed = bool.Parse(response["completed"].ToString());

		if (!faulted && completed)
		{
			bool exists = bool.Parse(response["exists"].ToString());
			if (exists)
			{
				bool redeemed = bool.Parse(response["redeemed"].ToString());

				if (redeemed)
				{
					ShowError(4);
				}

				else
				{
					// Sets the counter on the local user object only; nothing here saves it.
					if(!ParseManager.instance.parseUser.ContainsKey("codesRedeemed")){
						ParseManager.instance.parseUser["codesRedeemed"] = 0;
					}

					int codesRedeemed = int.Parse(ParseManager.instance.parseUser["codesRedeemed"].ToString());

					if(codesRedeemed == 13 || codesRedeemed == 17){
						ShowShieldsCodePanel();
					}else{
                        ShowRedeemCodeRewardPopUp(spriteName);
					}					
				}
			}
			
			else
			{
				ShowError(3);
			}
		}

		else
		{
			ShowError(5);
		}
	}

	/// <summary>
	/// Sends the saved code to the RedeemCode cloud function and opens the loading popup panel; the
	/// callback grants the reward.
	/// </summary>
	public void RedeemCode()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		parameters.Add("code", code);

        ParseManager.instance.CallTask("RedeemCode", parameters, RedeemCodeCallback);

		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
	}

	private void RedeemCodeCallback(Dictionary<string, object> results)
    {
		bool faulted = bool.Parse(results["faulted"].ToString());

		bool completed = bool.Parse(results["completed"].ToString());
		
		if(!faulted && completed){
			// The reward is chosen by the new count, which is updated on the local user object:
			// the first code gives a bronze isotonic, the fifth a bronze envelope, and so on up to
			// the twentieth. Envelope cases 5, 10, 15 and 20 leave loadingPopUp to the envelope
			// flow, which hides it after the animation. Every other case, including counts above
			// 20, hides it here.
			int codesRedeemed = int.Parse(ParseManager.instance.parseUser["codesRedeemed"].ToString()) + 1;
        	ParseManager.instance.parseUser["codesRedeemed"] = codesRedeemed;

			int codesRedeemed2 =  (int)ParseManager.instance.parseUser["codesRedeemed"];
			
			
			switch (codesRedeemed)
			{
				case 1:
					GenericStoreManager.instance.AddItemToInventory("bronze_isotonic", 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 2:
					GenericStoreManager.instance.AddItemToInventory("silver_isotonic", 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 3:
					GenericStoreManager.instance.AddItemToInventory("gold_isotonic", 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 4:
					GenericStoreManager.instance.AddItemToInventory("boost_attack", 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				
				case 5:
					OpenBronzeEnvelop();
					break;

				case 6:
					GenericStoreManager.instance.AddItemToInventory("boost_defense", 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 7:
					GenericStoreManager.instance.AddItemToInventory("boost_goalkeeper", 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 8:
					GenericStoreManager.instance.AddAlleRoPoints(GenericStoreManager.instance.GetPackAmountByPackId("com.eldalix.laligapuzzle.llppack01"));
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 9:
					GenericStoreManager.instance.AddBills(GenericStoreManager.instance.GetPackAmountByPackId("com.eldalix.laligapuzzle.billpack01"));
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 10:
					OpenSilverEnvelop();
					break;

				case 11:
					GenericStoreManager.instance.AddItemToInventory("boost_attack_team", 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 12:
					GenericStoreManager.instance.AddItemToInventory("boost_defense_team", 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 13:
					GenericStoreManager.instance.AddItemToInventory("boost_all_team", 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 14:
					// Uses the shield chosen in the picker, which OnCheckIfCodeIsValid opened for
					// this count.
					GenericStoreManager.instance.AddItemToInventory("shield_" + this.shieldName, 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 15:
					OpenGoldEnvelop();
					break;

				case 16:
					GenericStoreManager.instance.AddAlleRoPoints(GenericStoreManager.instance.GetPackAmountByPackId("com.eldalix.laligapuzzle.llppack02"));
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 17:
					GenericStoreManager.instance.AddBills(GenericStoreManager.instance.GetPackAmountByPackId("com.eldalix.laligapuzzle.billpack02"));
                    loadingPopUp.gameObject.SetActive(false);
					break;
				case 18:
					GenericStoreManager.instance.AddItemToInventory("shield_" + this.shieldName, 1);
                    loadingPopUp.gameObject.SetActive(false);
					break;
				
				case 19:
					GenericStoreManager.instance.AddAlleRoPoints(GenericStoreManager.instance.GetPackAmountByPackId("com.eldalix.laligapuzzle.llppack04"));
                    loadingPopUp.gameObject.SetActive(false);
					break;

				case 20:
					OpenPlatinumEnvelop();
					break;


				default:
                    loadingPopUp.gameObject.SetActive(false);
					break;
			}
			
			// Calls each row's OnEnable by hand so the list reflects the new count while the panel
			// stays active.
			foreach (Transform child in gridRedeemCode.transform)
			{
				child.GetComponent<RedeemCodeItem>().OnEnable();
			}
		}else{
			ShowError(5);
		}

		// Runs after both success and failure, pairing with the MoveToPanel in RedeemCode, and
		// then closes the reward popup.
		MenuManager.instance.Back();

		panelGetCodeReward.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Opens the error panel and sets its text from a localized key for each code; an unknown code
	/// leaves the previous text in place.
	/// </summary>
	private void ShowError(int code)
	{
		ShowErrorPanel();

		switch (code)
		{
			case 1:
				Debug.Log("El código es muy corto");
				labelError.text = I2.Loc.ScriptLocalization.Get("El código es muy corto").ToUpper();
				break;
			case 2:
				Debug.Log("El código es muy largo");
				labelError.text = I2.Loc.ScriptLocalization.Get("El código es muy largo").ToUpper();
				break;
			case 3:
				Debug.Log("El código no es válido");
				labelError.text = I2.Loc.ScriptLocalization.Get("El código no es válido").ToUpper();
				break;
			case 4:
				Debug.Log("El código ya ha sido usado");
				labelError.text = I2.Loc.ScriptLocalization.Get("El código ya ha sido usado").ToUpper();
				break;
			case 5:
				Debug.Log("El servidor de códigos no esta diponible intentalo de nuevo");
				labelError.text = I2.Loc.ScriptLocalization.Get("El servidor de códigos no esta diponible intentalo de nuevo").ToUpper();
				break;
			default:
				break;
		}
	}
	/// <summary>
	/// Hooked to each shield by ShowShieldsCodePanel, so the redeem button only works after a
	/// shield has been picked.
	/// </summary>
	public void OnShieldSelected(){
		buttonRedeemShield.isEnabled = true;
	}
	
	public void RedeemCodeShield(){
		// Relies on RedeemShieldItem.selected, which a pick sets; its sprite name becomes the
		// shield id used by the reward.
		RedeemShieldItem redeemShieldItem = RedeemShieldItem.selected;

		panelGetCodeShield.gameObject.SetActive(false);
		
		shieldName = redeemShieldItem.spriteShield.spriteName;
		
		RedeemCode();
	}
	
    
	public void CloseAllStorePanels()
	{
		// The error panel and loadingPopUp are not touched here.
		panelEnvelops.gameObject.SetActive(false);
		panelShields.gameObject.SetActive(false);
		panelImproves.gameObject.SetActive(false);
		panelCurrencies.gameObject.SetActive(false);
		panelCodes.gameObject.SetActive(false);
		panelRedeemCode.gameObject.SetActive(false);

		panelGetCodeReward.gameObject.SetActive(false);
		panelGetCodeShield.gameObject.SetActive(false);
	}
}
