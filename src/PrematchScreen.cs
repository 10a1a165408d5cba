/*
 * Runs the pre-match alignment screen, where five colored slots (red, green, yellow, purple, blue)
 * are filled with player cards before a match. On enable every slot is emptied. A coroutine then
 * optionally refreshes the player list and restores the last alignment saved in PlayerPrefs, with
 * green taking only a goalkeeper and the others only outfield players. Clicking a slot either
 * opens the album selection popup, clears the slot, or opens the recover-energy popup, and
 * OnPlayerClicked fills the slot remembered in currentCardType and currentCardItem. The start
 * button is enabled only while all five slots hold players with fatigue above zero. Starting saves
 * the alignment, builds a dictionary of player ids and power-up sprite names, routes it by
 * currentState and hands it once to OnAlignmentSelected subscribers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using System;
using System.Linq;

public class PrematchScreen : MonoBehaviour {
    /// <summary>
    /// Chooses what OnStartMatchClicked does with the built alignment: PvEMatch creates the match
    /// here, SearchPvpMatch and FriendInvitePvPMatch hand it to StartPvPMatchPopUp, and
    /// FriendRequestPvpMatch just navigates back.
    /// </summary>
    public enum State{
        PvEMatch,
        SearchPvpMatch,
        FriendInvitePvPMatch,
        FriendRequestPvpMatch
    };
    /// <summary>
    /// Cached instance; OnEnable also assigns it, so once the panel has been enabled the lookup in
    /// the instance getter is skipped.
    /// </summary>
    private static PrematchScreen _instance;
    public GameObject selectionPopUp;
    public GameObject recoverPopUp;
    /// <summary>
    /// Card placed in each slot; null means the slot is empty. CheckIfCanStart, SaveAlignment and
    /// OnStartMatchClicked read all five.
    /// </summary>
    public PlayerAlbumCard selectedRed, selectedGreen, selectedYellow, selectedPurple, selectedBlue;
    /// <summary>
    /// Card widget per slot; each must have a "PlayerAlbumCard" child, and its parent must have a
    /// "Sprite - NoPlayer" placeholder; the two are always toggled opposite each other.
    /// </summary>
    public PlayerMatchCard red, green, yellow, purple, blue;
    /// <summary>
    /// Tired indicators per slot, toggled by RefreshFatigatedStrips.
    /// </summary>
    public GameObject fatigatedStripRed, fatigatedStripGreen, fatigatedStripYellow, fatigatedStripPurple, fatigatedStripBlue;
    public MenuTutorialsPopup menuTutorial;
    public UIButton buttonStart;
    /// <summary>
    /// Color and card widget of the last clicked slot, set by OnPlayerSelectionClicked and read by
    /// OnPlayerClicked, OnChangePlayerClicked and OnRecoverPlayer, so a slot must be clicked before
    /// those run.
    /// </summary>
    public ItemColor currentCardType;
    public PlayerMatchCard currentCardItem;
    /// <summary>
    /// ObjectId of the player last sent to the recover-energy popup.
    /// </summary>
    public string recoverPlayerId;
    public bool isMultiplayer = false;
    public UIWidget bannerWidget;
    public GameObject bottomBar;
    public GameObject bannerBar;


    //powerUps

    public PowerUpItemHandler redPowerUpItemHandler;
    /// <summary>
    /// Together with redPowerUpItemHandler these hold each slot's power-up choices, whose sprite
    /// names OnStartMatchClicked copies into the match parameters; green uses the goalkeeper
    /// handler, and the team handler's choice is added to every slot.
    /// </summary>
    public PowerUpItemHandler bluePowerUpItemHandler;
    public PowerUpItemHandler yellowPowerUpItemHandler;
    public PowerUpItemHandler purplePowerUpItemHandler;
    public PowerUpGoalkeeperItemHandler greenPowerUpItemHandler;
    public PowerUpTeamHandler teamPowerUpItemHandler;

    public PrematchScreen.State currentState;

    /// <summary>
    /// Shown only while _LoadPlayerTextures runs.
    /// </summary>
    public GameObject loading_panel_;


    /// <summary>
    /// Static, so subscribers outlive any one screen instance; OnStartMatchClicked raises it once
    /// and then sets it to null, so a subscriber receives only the next alignment and must
    /// subscribe again for later ones.
    /// </summary>
    public static event Action<Dictionary<string, object>> OnAlignmentSelected;

    public static PrematchScreen instance{
        get{
            // Unity's bool conversion treats a destroyed component as false, so a stale reference
            // is also replaced by fetching the component from the panel MenuManager finds by name.
            if (!_instance) {
                _instance = MenuManager.instance.GetPanel("6. Prematch Alignment").GetComponent<PrematchScreen>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// True only when all five slot keys exist; if any one is missing nothing is restored.
    /// </summary>
    public bool hasPreviousAlignmentSave{
        get{
            return PlayerPrefs.HasKey("alignmentRed")
            && PlayerPrefs.HasKey("alignmentBlue")
            && PlayerPrefs.HasKey("alignmentPurple")
            && PlayerPrefs.HasKey("alignmentYellow")
            && PlayerPrefs.HasKey("alignmentGreen");
        }
    }


	void OnEnable(){
        AdMobManager.instance.ShowBanner();
        if (!GlobalManager.instance.IsAlignmentTutorialCompleted()) {
            menuTutorial.InitAlignmentTutorial ();
            menuTutorial.Enable ();
        }
        BottomTopBarsPanel.instance.SetSectionColor (ColorManager.UIBlue);
        BottomTopBarsPanel.instance.ShowSectionName (ScriptLocalization.Get ("HAZ TU ALINEACIÓN"));
        _instance = this;
        // Slots are emptied first so each visit starts blank; _LoadPlayerTextures then refills
        // them from the saved alignment once the players are ready.
        SetVoidAlignment ();
        StartCoroutine (_LoadPlayerTextures ());
        bottomBar.SetActive (false);
        bannerBar.SetActive (true);
	}

    /// <summary>
    /// Undoes what OnEnable set: restores the bottom bar, hides the banner and section header, and
    /// closes any open selection popup.
    /// </summary>
    void OnDisable(){
        bottomBar.SetActive (true);
        bannerBar.SetActive (false);
        AdMobManager.instance.HideBanner ();
        BottomTopBarsPanel.instance.HideSectionColor ();
        BottomTopBarsPanel.instance.HideSectionName ();
        selectionPopUp.gameObject.SetActive (false);
    }

    /// <summary>
    /// Covers the load with loading_panel_. When PlayerManager reports changed players it waits for
    /// _UpdatePlayers to finish, so the saved ids are looked up only after that update.
    /// </summary>
    IEnumerator _LoadPlayerTextures(){
        loading_panel_.SetActive (true);
        if (PlayerManager.instance.playersChanged) {
            yield return StartCoroutine (PlayerManager.instance._UpdatePlayers (delegate {
                Debug.Log ("players updated");
            }));
        }
        Debug.Log("HasAlignmentSave: "+hasPreviousAlignmentSave);
        if (hasPreviousAlignmentSave) {
            LoadPreviousAlignment ();
        }
		// Runs even without a saved alignment, which keeps the start button disabled while slots
		// are empty.
		CheckIfCanStart ();
        loading_panel_.SetActive (false);
	}


    /// <summary>
    /// Handler for a slot button. The slot is chosen by the first color found in the button's name,
    /// checked in the order Green, Red, Yellow, Purple, Blue. An empty slot opens the album
    /// selection popup. A filled slot whose player has fatigue above zero is cleared, and one whose
    /// player has fatigue zero or below opens the recover popup with the option to swap. For
    /// example, clicking a red slot holding a player with fatigue 2 empties it and disables start.
    /// </summary>
    public void OnPlayerSelectionClicked(){
        // The clicked button must contain a "NewMatchCard" child and a "Sprite - NoPlayer"
        // placeholder child.
        currentCardItem = UIButton.current.transform.Find ("NewMatchCard").GetComponent<PlayerMatchCard> ();
        GameObject playerNoAlignment = UIButton.current.transform.Find ("Sprite - NoPlayer").gameObject;
        string cardName = UIButton.current.name;
        if (cardName.Contains("Green")) {
            currentCardType = ItemColor.green;
            if (selectedGreen != null) {
                if (selectedGreen.player.fatigue > 0) {
                    currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
                    playerNoAlignment.SetActive(true);
                    selectedGreen.inUse = false;
                    selectedGreen = null;
                } else {
                    recoverPlayerId = selectedGreen.player.ObjectId;
					RecoverPlayerClicked(selectedGreen.player, true);
                }
            } else {
                selectionPopUp.SetActive (true);
            }
        } else if (cardName.Contains("Red")) {
            currentCardType = ItemColor.red;
            if (selectedRed != null) {
                if (selectedRed.player.fatigue > 0) {
                    currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
                    playerNoAlignment.SetActive(true);
                    selectedRed.inUse = false;
                    selectedRed = null;
                } else {
                    recoverPlayerId = selectedRed.player.ObjectId;
					RecoverPlayerClicked(selectedRed.player, true);
                }
            } else {
				selectionPopUp.SetActive (true);
			}
		} else if (cardName.Contains("Yellow")) {
			currentCardType = ItemColor.yellow;
            if (selectedYellow != null) {
                if (selectedYellow.player.fatigue > 0) {
                    currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
                    playerNoAlignment.SetActive(true);
                    selectedYellow.inUse = false;
                    selectedYellow = null;
                } else {
                    recoverPlayerId = selectedYellow.player.ObjectId;
					RecoverPlayerClicked(selectedYellow.player, true);
                }
            } else {
				selectionPopUp.SetActive (true);
			}
		} else if (cardName.Contains("Purple")) {
			currentCardType = ItemColor.purple;
            if (selectedPurple != null) {
                if (selectedPurple.player.fatigue > 0) {
                    currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
                    playerNoAlignment.SetActive(true);
                    selectedPurple.inUse = false;
                    selectedPurple = null;
                } else {
                    recoverPlayerId = selectedPurple.player.ObjectId;
					RecoverPlayerClicked(selectedPurple.player, true);
                }
            } else {
				selectionPopUp.SetActive (true);
			}
		} else if(cardName.Contains("Blue")){
			currentCardType = ItemColor.blue;
            if (selectedBlue != null) {
                if (selectedBlue.player.fatigue > 0) {
                    currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
                    playerNoAlignment.SetActive(true);
                    selectedBlue.inUse = false;
                    selectedBlue = null;
                } else {
                    recoverPlayerId = selectedBlue.player.ObjectId;
					RecoverPlayerClicked(selectedBlue.player, true);
                }
            } else {
				selectionPopUp.SetActive (true);
			}
		}
		CheckIfCanStart ();
    }

    /// <summary>
    /// Callback for the recover popup's change-player option. Back closes that popup, then the slot
    /// in currentCardType is cleared and the selection popup is opened to pick someone else. The
    /// slot must be filled; in this class only OnPlayerSelectionClicked passes canChangePlayer
    /// true, and it does so only for a filled slot.
    /// </summary>
    public void OnChangePlayerClicked(){
        MenuManager.instance.Back ();
        // The placeholder is a sibling of the card widget, so it is reached through the card's
        // parent.
        GameObject playerNoAlignment = currentCardItem.transform.parent.Find ("Sprite - NoPlayer").gameObject;
        string cardName = UIButton.current.name;
        if (currentCardType == ItemColor.green) {
            currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
            playerNoAlignment.SetActive(true);
            selectedGreen.inUse = false;
            selectedGreen = null;
        } else if (currentCardType == ItemColor.red) {
            currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
            playerNoAlignment.SetActive(true);
            selectedRed.inUse = false;
            selectedRed = null;
        } else if (currentCardType == ItemColor.yellow) {
            currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
            playerNoAlignment.SetActive(true);
            selectedYellow.inUse = false;
            selectedYellow = null;
        } else if (currentCardType == ItemColor.purple) {
            currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
            playerNoAlignment.SetActive(true);
            selectedPurple.inUse = false;
            selectedPurple = null;
        } else if (currentCardType == ItemColor.blue) {
            currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
            playerNoAlignment.SetActive(true);
            selectedBlue.inUse = false;
            selectedBlue = null;
        }
        CheckIfCanStart ();
        selectionPopUp.SetActive(true);
    }

    /// <summary>
    /// Dereferences all five slots, so it relies on CheckIfCanStart having disabled the button
    /// until every slot is filled.
    /// </summary>
    public void OnStartMatchClicked(){
        // PlayerPrefs keeps each card's team-entry ObjectId, which LoadPreviousAlignment looks up;
        // the parameters below instead carry the nested player's ObjectId (player.player).
        SaveAlignment ();
        Dictionary<string, object> alignementParameters = new Dictionary<string, object> ();
        alignementParameters ["red"] = selectedRed.player.player.ObjectId;
        alignementParameters ["blue"] = selectedBlue.player.player.ObjectId;
        alignementParameters ["green"] = selectedGreen.player.player.ObjectId;
        alignementParameters ["yellow"] = selectedYellow.player.player.ObjectId;
        alignementParameters ["purple"] = selectedPurple.player.player.ObjectId;

        Dictionary<string, object> powerUpsParameters = new Dictionary<string, object>();
        // Each outfield slot gets [first, second, team] power-up sprite names; green gets
        // [goalkeeper, team], so the team choice is in all five lists.
        powerUpsParameters["red"] = new List<object>() { redPowerUpItemHandler.spritename1stPowerUp, redPowerUpItemHandler.spritename2ndPowerUp, teamPowerUpItemHandler.spritenameTeamPowerUp};
        powerUpsParameters["blue"] = new List<object>() { bluePowerUpItemHandler.spritename1stPowerUp, bluePowerUpItemHandler.spritename2ndPowerUp, teamPowerUpItemHandler.spritenameTeamPowerUp};
        powerUpsParameters["green"] = new List<object>() { greenPowerUpItemHandler.spritenameGoalkeeperPowerUp, teamPowerUpItemHandler.spritenameTeamPowerUp};
        powerUpsParameters["yellow"] = new List<object>() { yellowPowerUpItemHandler.spritename1stPowerUp, yellowPowerUpItemHandler.spritename2ndPowerUp, teamPowerUpItemHandler.spritenameTeamPowerUp };
        powerUpsParameters["purple"] = new List<object>() { purplePowerUpItemHandler.spritename1stPowerUp, purplePowerUpItemHandler.spritename2ndPowerUp, teamPowerUpItemHandler.spritenameTeamPowerUp};
        alignementParameters["powerUps"] = powerUpsParameters;
        switch(currentState){
        case PrematchScreen.State.PvEMatch :
            // The loading popup shows while the match is created; OnStartMatchCallback continues
            // once CreateNewPvEMatch reports the match.
            MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
            MatchManager.instance.CreateNewPvEMatch(alignementParameters, OnStartMatchCallback);
            break;
        case PrematchScreen.State.SearchPvpMatch :
            StartPvPMatchPopUp.instance.ShowWaitingPvp(alignementParameters);
            break;
        case PrematchScreen.State.FriendInvitePvPMatch :
            StartPvPMatchPopUp.instance.ShowWaitingFriend(alignementParameters);
            break;
        case PrematchScreen.State.FriendRequestPvpMatch :
            MenuManager.instance.Back();
            break;
        default :
            break;
        }

        // Raised after the routing for every state, with the same dictionary passed above.
        if (OnAlignmentSelected != null)
            OnAlignmentSelected (alignementParameters);
        OnAlignmentSelected = null;
	
    }

    public void CloseAlbumSelector(){
        selectionPopUp.SetActive (false);
    }


    /// <summary>
    /// For each slot, restores the saved id only if it names a loaded PlayerTeamParseClass that is
    /// not in use and whose position fits: outfield for red, blue, purple and yellow, goalkeeper
    /// for green. A slot failing any check stays empty; only the red slot logs a missing entry.
    /// </summary>
    void LoadPreviousAlignment(){
        string currentId = PlayerPrefs.GetString("alignmentRed");
        if (ParseClass.loadedParseObjects.ContainsKey(currentId))
        {
            PlayerTeamParseClass currentPTPC = ParseClass.loadedParseObjects[currentId] as PlayerTeamParseClass;
            if (currentPTPC != null && (FieldPosition)currentPTPC.player.position != FieldPosition.Goalkeeper && !currentPTPC.inUse) {
                selectedRed = new PlayerAlbumCard(currentPTPC);
                red.UpdateValuesWithPlayer(selectedRed);
                red.transform.Find("PlayerAlbumCard").gameObject.SetActive(true);
                red.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(false);
            }
        }
        else
        {
            Debug.Log("Player Team does not exists");
        }
        currentId = PlayerPrefs.GetString("alignmentBlue");
        if (ParseClass.loadedParseObjects.ContainsKey(currentId))
        {
            PlayerTeamParseClass currentPTPC = ParseClass.loadedParseObjects[currentId] as PlayerTeamParseClass;
            if (currentPTPC != null && (FieldPosition)currentPTPC.player.position != FieldPosition.Goalkeeper && !currentPTPC.inUse) {
                selectedBlue = new PlayerAlbumCard(currentPTPC);
                blue.UpdateValuesWithPlayer(selectedBlue);
                blue.transform.Find("PlayerAlbumCard").gameObject.SetActive(true);
                blue.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(false);
            }
        }
        currentId = PlayerPrefs.GetString("alignmentPurple");
        if (ParseClass.loadedParseObjects.ContainsKey(currentId))
        {
            PlayerTeamParseClass currentPTPC = ParseClass.loadedParseObjects[currentId] as PlayerTeamParseClass;
            if (currentPTPC != null && (FieldPosition)currentPTPC.player.position != FieldPosition.Goalkeeper && !currentPTPC.inUse) {
                selectedPurple = new PlayerAlbumCard(currentPTPC);
                purple.UpdateValuesWithPlayer(selectedPurple);
                purple.transform.Find("PlayerAlbumCard").gameObject.SetActive(true);
                purple.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(false);
            }
        }
        currentId = PlayerPrefs.GetString("alignmentYellow");
        if (ParseClass.loadedParseObjects.ContainsKey(currentId))
        {
            PlayerTeamParseClass currentPTPC = ParseClass.loadedParseObjects[currentId] as PlayerTeamParseClass;
            if (currentPTPC != null && (FieldPosition)currentPTPC.player.position != FieldPosition.Goalkeeper && !currentPTPC.inUse) {
                selectedYellow = new PlayerAlbumCard(currentPTPC);
                yellow.UpdateValuesWithPlayer(selectedYellow);
                yellow.transform.Find("PlayerAlbumCard").gameObject.SetActive(true);
                yellow.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(false);
            }
        }
        currentId = PlayerPrefs.GetString("alignmentGreen");
        if (ParseClass.loadedParseObjects.ContainsKey(currentId))
        {
            PlayerTeamParseClass currentPTPC = ParseClass.loadedParseObjects[currentId] as PlayerTeamParseClass;
            if (currentPTPC != null && (FieldPosition)currentPTPC.player.position == FieldPosition.Goalkeeper && !currentPTPC.inUse) {
                selectedGreen = new PlayerAlbumCard(currentPTPC);
                green.UpdateValuesWithPlayer(selectedGreen);
                green.transform.Find("PlayerAlbumCard").gameObject.SetActive(true);
                green.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(false);
            }
        }
		// Restored players may have no energy left; their strips show here, and the
		// CheckIfCanStart call in _LoadPlayerTextures then keeps start disabled.
		RefreshFatigatedStrips ();
    }

    /// <summary>
    /// Writes all five keys together, reading every slot, so all five must be filled.
    /// </summary>
    void SaveAlignment(){
        PlayerPrefs.SetString("alignmentRed", selectedRed.player.ObjectId);
        PlayerPrefs.SetString("alignmentBlue", selectedBlue.player.ObjectId);
        PlayerPrefs.SetString("alignmentPurple", selectedPurple.player.ObjectId);
        PlayerPrefs.SetString("alignmentYellow", selectedYellow.player.ObjectId);
        PlayerPrefs.SetString("alignmentGreen", selectedGreen.player.ObjectId);
    }

    /// <summary>
    /// Nulls every selection, hides each slot's card and shows its placeholder.
    /// </summary>
    void SetVoidAlignment(){
        selectedRed = null;
        red.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
        red.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(true);
        selectedYellow = null;
        yellow.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
        yellow.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(true);
        selectedPurple = null;
        purple.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
        purple.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(true);
        selectedGreen = null;
        green.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
        green.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(true);
        selectedBlue = null;
        blue.transform.Find("PlayerAlbumCard").gameObject.SetActive(false);
        blue.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(true);
    }

    /// <summary>
    /// Null checks come first, so the fatigue reads are skipped when a slot is empty. Example: four
    /// slots at fatigue 3 with green empty, or green at fatigue 0, leaves the button disabled.
    /// </summary>
    void CheckIfCanStart(){
        buttonStart.isEnabled = 
            selectedRed != null
            && selectedGreen != null
            && selectedBlue != null
            && selectedPurple != null
            && selectedYellow != null
            && selectedRed.player.fatigue > 0
            && selectedGreen.player.fatigue > 0
            && selectedBlue.player.fatigue > 0
            && selectedPurple.player.fatigue > 0
            && selectedYellow.player.fatigue > 0;
    }

	/// <summary>
	/// A strip shows for a filled slot whose player has fatigue zero or below and is not in use,
	/// such as a restored player at fatigue 0.
	/// </summary>
	void RefreshFatigatedStrips(){
		fatigatedStripYellow.gameObject.SetActive (selectedYellow != null && selectedYellow.player.fatigue <= 0 && !selectedYellow.player.inUse);
		fatigatedStripBlue.gameObject.SetActive (selectedBlue != null && selectedBlue.player.fatigue <= 0 && !selectedBlue.player.inUse);
		fatigatedStripRed.gameObject.SetActive (selectedRed != null && selectedRed.player.fatigue <= 0 && !selectedRed.player.inUse);
		fatigatedStripPurple.gameObject.SetActive (selectedPurple != null && selectedPurple.player.fatigue <= 0 && !selectedPurple.player.inUse);
		fatigatedStripGreen.gameObject.SetActive (selectedGreen != null && selectedGreen.player.fatigue <= 0 && !selectedGreen.player.inUse);
	}

    /// <summary>
    /// Handler for a card in the album selection popup; it fills the slot stored in
    /// currentCardType. An in-use player just closes the popup. A player with fatigue exactly 0
    /// goes to the recover popup without the swap option, and the slot stays unassigned. Any other
    /// player is copied into a new PlayerAlbumCard in the matching field, and the slot's card is
    /// shown.
    /// </summary>
    public void OnPlayerClicked(){
        AlbumCardItem albumCardItem = UIButton.current.GetComponent<AlbumCardItem>();
        PlayerAlbumCard selectedPlayer = albumCardItem.card as PlayerAlbumCard;
        if (!selectedPlayer.inUse) {
            currentCardItem.UpdateValuesWithPlayer (selectedPlayer);
            if (selectedPlayer.player.fatigue == 0) {
                Debug.Log ("Fatigated");
                recoverPlayerId = selectedPlayer.player.ObjectId;
                RecoverPlayerClicked (selectedPlayer.player);
            } else {
                selectionPopUp.SetActive (false);
                switch (currentCardType) {
                    case ItemColor.red:
                        {
                            selectedRed = new PlayerAlbumCard(selectedPlayer);
                            break;
                        }
                    case ItemColor.green:
                        {
                            selectedGreen = new PlayerAlbumCard(selectedPlayer);
                            break;
                        }
                    case ItemColor.purple:
                        {
                            selectedPurple = new PlayerAlbumCard(selectedPlayer);
                            break;
                        }
                    case ItemColor.blue:
                        {
                            selectedBlue = new PlayerAlbumCard(selectedPlayer);
                            break;
                        }
                    case ItemColor.yellow:
                        {
                            selectedYellow = new PlayerAlbumCard(selectedPlayer);
                            break;
                        }
                }
                currentCardItem.transform.Find("PlayerAlbumCard").gameObject.SetActive(true);
                currentCardItem.transform.parent.Find("Sprite - NoPlayer").gameObject.SetActive(false);
                RefreshFatigatedStrips();
                selectionPopUp.SetActive(false);
                // Re-applies the section color and title that OnEnable set.
                BottomTopBarsPanel.instance.SetSectionColor (ColorManager.UIBlue);
                BottomTopBarsPanel.instance.ShowSectionName (ScriptLocalization.Get ("HAZ TU ALINEACIÓN"));
                CheckIfCanStart ();
            }
        } else {
            Debug.Log("player in use");
            selectionPopUp.SetActive(false);
        }
    }

    /// <summary>
    /// RecoverEnergyPopup's callbacks are static, so each call replaces handlers set by any earlier
    /// caller; they are assigned before Init and navigation.
    /// </summary>
    public void RecoverPlayerClicked(PlayerTeamParseClass ptpc, bool canChangePlayer = false){
        RecoverEnergyPopup.OnRecoverPlayer = OnRecoverPlayer;
        RecoverEnergyPopup.OnChangePlayer = OnChangePlayerClicked;
        recoverPopUp.GetComponent<RecoverEnergyPopup>().Init(ptpc, canChangePlayer);
        MenuManager.instance.MoveToPanel(recoverPopUp.GetComponent<CustomPopUp>());
    }

    /// <summary>
    /// On success, the PlayerManager.userPlayers entry with the same ObjectId takes the recovered
    /// parse object, and the album list is refreshed by calling its OnEnable. In both cases
    /// navigation goes back one panel, then the remembered slot's tired bars, the strips and the
    /// start button are refreshed.
    /// </summary>
    void OnRecoverPlayer(bool result, PlayerTeamParseClass ptpc)
    {
        if (result)
        {
            int playerIndex = PlayerManager.instance.userPlayers.FindIndex(x => x.ObjectId == ptpc.ObjectId);
            if (playerIndex != -1)
            {
                Debug.Log("replacing player team");
                PlayerManager.instance.userPlayers[playerIndex].parseObject = ptpc.parseObject;
            }
            selectionPopUp.GetComponent<AlbumScreen>().OnEnable();
            MenuManager.instance.Back();
        }
        else
        {
            Debug.Log("Player could not be recovered");
            MenuManager.instance.Back();
        }


        if (currentCardItem != null)
        {
            AlbumCardItem albumCardItem = currentCardItem.transform.GetComponentInChildren<AlbumCardItem>();
            if(albumCardItem != null && albumCardItem.isPlayerCard && albumCardItem.tiredBars != null)
            {
                albumCardItem.tiredBars.Init(albumCardItem.playerCard.player);
            }
        }
        RefreshFatigatedStrips();
        CheckIfCanStart();
    }

    /// <summary>
    /// Returns only the direct children of x in transform order; grandchildren are not included.
    /// </summary>
    private List<GameObject> GetChildListOf (GameObject x){
        List<GameObject> result = new List<GameObject> ();
        for(int i = 0; i < x.transform.childCount; i++){
            result.Add (x.transform.GetChild (i).gameObject);
        }
        return result;
    }

    /// <summary>
    /// Goes back one panel and deactivates the recover popup.
    /// </summary>
    void OnRecoverPlayerSuccess(){
        Debug.Log("Recover succeded");
        
        MenuManager.instance.Back ();
        
        recoverPopUp.SetActive (false);
        
        
    }

    void OnRecoverPlayerFailed(){
        Debug.Log("Recover failed");
        MenuManager.instance.Back();
    }
    
    /// <summary>
    /// Passed to CreateNewPvEMatch as its completion callback.
    /// </summary>
    void OnStartMatchCallback(Match m){
        StartCoroutine (_StartMatch (m));
    }

    /// <summary>
    /// Polls once per frame until SpriteCache is ready, requests the texture for each opponent
    /// position's id and unloads the bundle. It then clears inUse on all five cards, marks the
    /// match single-player and loads the next scene in build order.
    /// </summary>
    IEnumerator _StartMatch(Match m){
        Singleton<SpriteCache>.Instance.Init();
        while(!Singleton<SpriteCache>.Instance.is_ready_){
            yield return null;
        }
        foreach(ItemColor x in m.opponentTeamAlignment.positions.Keys){
            Singleton<SpriteCache>.Instance.GetTexture(m.opponentTeamAlignment.positions[x].id, false);
        }
        Singleton<SpriteCache>.Instance.UnloadBundle(false);
        
        
        selectedRed.inUse = false;
        selectedBlue.inUse = false;
        selectedGreen.inUse = false;
        selectedYellow.inUse = false;
        selectedPurple.inUse = false;

        MatchManager.instance.matchType = MatchManager.MatchType.singleplayer;
        Application.LoadLevel (Application.loadedLevel + 1);
    }


    
}
