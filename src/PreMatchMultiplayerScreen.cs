/*
 * Shows the pre-match screen for online play, with the user's team and the rival team's names,
 * shields and five-card lineups read from a Parse object, and sends the user's reply or
 * cancellation to the server. Init must run first: it stores the object and state, calls a Prepare
 * method to switch buttons and containers on or off, then calls an Init method that fills labels
 * and cards from the object's fields. Replies and cancellations run as coroutines around
 * ParseManager.CallTaskCoroutine, with loadingPanel shown while they run. When the screen is
 * enabled in START_MATCH, BeginMatch slides the teams in and loads the next scene after a
 * countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;
using I2.Loc;

public class PreMatchMultiplayerScreen : MonoBehaviour {
	/// <summary>
	/// Init has cases only for the first four values; ACTIVE_MATCH and PENDING_MATCH reach its
	/// default branch, so for them only the user's shield, currentState and requestParseObject
	/// change.
	/// </summary>
	public enum State {
		FRIEND_REQUEST, FRIEND_INVITE, MATCHMAKING, START_MATCH, ACTIVE_MATCH, PENDING_MATCH
	}

	/// <summary>
	/// The five "my" cards match the alignment keys green, purple, red, yellow and blue read in
	/// InitMyPlayers; the "other" cards below match InitOtherPlayers in the same way.
	/// </summary>
	public UILabel labelMyTeamName;
	public UISprite spriteMyDivision;
	public AlbumCardItem myGreenPlayer;
	public AlbumCardItem myPurplePlayer;
	public AlbumCardItem myRedPlayer;
	public AlbumCardItem myYellowPlayer;
	public AlbumCardItem myBluePlayer;

	public UILabel labelOtherTeamName;
	public UISprite spriteOtherDivision;
	public AlbumCardItem otherGreenPlayer;
	public AlbumCardItem otherPurplePlayer;
	public AlbumCardItem otherRedPlayer;
	public AlbumCardItem otherYellowPlayer;
	public AlbumCardItem otherBluePlayer;

	public UIButton buttonReject;
	public UIButton buttonCancel;
	public UIButton buttonSelectPlayers;
	public UILabel labelRivalMessage;

	public GameObject myPlayersContainer;
	public GameObject otherPlayersContainer;
	public GameObject loadingPanel;

	public CustomPanel panelPrematch;

	public GameObject myTeamAnimationTarget;
	public GameObject otherTeamAnimationTarget;
	public GameObject vsAnimationTarget;

	public UILabel labelCount;

	public UITexture textureMyShield;
	public UISprite spriteMyShield;
	public UITexture textureOtherShield;
	public UISprite spriteOtherShield;
    
    /// <summary>
    /// Set by Init and read by OnEnable and CancelRequest to decide what starts and which server
    /// call a cancel makes.
    /// </summary>
    public State currentState;

	/// <summary>
	/// The object handed to Init; its ObjectId is the request or match id that ReplyFriendRequest
	/// and CancelMatchRequest send, so Init must run before either of them.
	/// </summary>
	private ParseObject requestParseObject;

	/// <summary>
	/// BeginMatch starts only here, so for a match Init with START_MATCH has to run before the
	/// GameObject is activated; Init alone does not start the countdown.
	/// </summary>
	void OnEnable(){
		BottomTopBarsPanel.instance.SetSectionColor (ColorManager.UIBlue);
		BottomTopBarsPanel.instance.ShowSectionName(ScriptLocalization.Get("PARTIDO ONLINE", false), false);
		if (currentState == State.START_MATCH) {
			StartCoroutine (BeginMatch ());
		}
	}

	void OnDisable(){
		BottomTopBarsPanel.instance.HideSectionColor ();
		BottomTopBarsPanel.instance.HideSectionName ();
	}

	public void Init(ParseObject po, State state = State.START_MATCH){
        Debug.Log("PreMatchMultiplayerScreen - Init");
        // The string "custom" selects the texture from PlayerManager instead of a sprite named
        // after the equipped shield; each branch turns the other display off so just one of them
        // shows.
        if (PlayerManager.instance.userTeam.equippedShield != "custom")
        {
            spriteMyShield.spriteName = PlayerManager.instance.userTeam.equippedShield;
            spriteMyShield.gameObject.SetActive(true);
            textureMyShield.gameObject.SetActive(false);
        }
        else
        {
            textureMyShield.mainTexture = PlayerManager.instance.userTeamTexture;
            textureMyShield.gameObject.SetActive(true);
            spriteMyShield.gameObject.SetActive(false);
        }

        currentState = state;
		requestParseObject = po;
		// Each case runs its Prepare method before its Init method, because the Init methods
		// switch some of the same objects again for the case they find, and those later settings
		// must win.
		switch (state) {
		case State.FRIEND_REQUEST:
			PrepareFriendRequest ();
			InitFriendRequest (po);
			break;
		case State.FRIEND_INVITE:
			PrepareFriendInviteAndMatchmaking ();
			InitFriendRequest (po);
			break;
		case State.MATCHMAKING:
			PrepareFriendInviteAndMatchmaking ();
			InitForMatchmaking (po);
			break;
		case State.START_MATCH:
			PrepareStartMatch ();
			InitForMatch (po);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Loads the scene at the next build index in the background and holds its activation back, so
	/// the scene cannot switch until the intro animation and countdown below are finished.
	/// </summary>
	IEnumerator BeginMatch(){
		AsyncOperation opLoadLevel = Application.LoadLevelAsync (Application.loadedLevel + 1);
		opLoadLevel.allowSceneActivation = false;
		float lapsedTime = 5f;

		Vector3 targetPosition = myTeamAnimationTarget.transform.localPosition;
		// Subtracting Vector3.left moves this target 1000 units toward positive x; it then tweens
		// back to its saved position over 1.5 s. The other team is moved 1000 units toward
		// negative x and returns over 1.55 s.
		myTeamAnimationTarget.transform.localPosition -= Vector3.left * 1000f;
		TweenPosition.Begin (myTeamAnimationTarget, 1.5f, targetPosition);
		targetPosition = otherTeamAnimationTarget.transform.localPosition;
		otherTeamAnimationTarget.transform.localPosition -= Vector3.right * 1000f;
		TweenPosition.Begin (otherTeamAnimationTarget, 1.55f, targetPosition);

		TweenAlpha.Begin (vsAnimationTarget, 2f, 1f);

		// While activation is held back, Unity keeps isDone false, so in practice this loop ends
		// when the five seconds are used up.
		while (!opLoadLevel.isDone && lapsedTime > 0f) {
			// The count drops by fixedDeltaTime once per fixed step; with a 0.02 s step the loop
			// runs about 250 times.
			lapsedTime -= Time.fixedDeltaTime;
			// Casting truncates toward zero: 4.98 gives 4 + 1 = 5, 0.3 gives 0 + 1 = 1, and -0.01
			// also gives 1, so the clamp keeps the label between 1 and 5.
			labelCount.text = Mathf.Clamp ((int)lapsedTime + 1, 1, 5).ToString ();
			yield return new WaitForFixedUpdate ();
		}
		opLoadLevel.allowSceneActivation = true;
	}

	/// <summary>
	/// An invite or request is answered as a rejection and matchmaking is cancelled on the server;
	/// in any other state the call does nothing.
	/// </summary>
	public void CancelRequest(){
        if (currentState == State.FRIEND_INVITE || currentState == State.FRIEND_REQUEST)
        {
            StartCoroutine(ReplyFriendRequest(false));
        }
		else if (currentState == State.MATCHMAKING) {
			StartCoroutine(CancelMatchRequest());
		}
	}

	public void AcceptRequest(){
	}

	public void SelectPlayers(){
		// This is a static event, so the handler stays subscribed after this screen closes; it is
		// taken off first so that a second tap does not add it twice. Once a lineup is picked in
		// PrematchScreen, it sends an accepting reply for requestParseObject.
		PrematchScreen.OnAlignmentSelected -= HandleOnAlignmentSelected;
		PrematchScreen.OnAlignmentSelected += HandleOnAlignmentSelected;
		// Sets the state PrematchScreen will have when its panel opens through MoveToPanel on the
		// next line.
		PrematchScreen.instance.currentState = PrematchScreen.State.FriendRequestPvpMatch;
		MenuManager.instance.MoveToPanel (panelPrematch);
	}

	/// <summary>
	/// The alignment passed in must hold a "powerUps" entry, because ReplyFriendRequest reads that
	/// key before it sends the lineup.
	/// </summary>
	void HandleOnAlignmentSelected (Dictionary<string, object> alignment)
	{
		StartCoroutine (ReplyFriendRequest (true, alignment));
	}

	/// <summary>
	/// Layout for answering a request: reject and lineup-selection buttons, the rival's lineup, and
	/// no own lineup or countdown.
	/// </summary>
	private void PrepareFriendRequest(){
		buttonReject.gameObject.SetActive (true);
		buttonSelectPlayers.gameObject.SetActive (true);
		buttonCancel.gameObject.SetActive (false);

		otherPlayersContainer.SetActive (true);

		labelRivalMessage.gameObject.SetActive (false);
		myPlayersContainer.SetActive (false);
		labelCount.transform.parent.gameObject.SetActive (false);
	}

    /// <summary>
    /// Layout while waiting on the other side: only the cancel button, the user's lineup, and a
    /// message in place of the rival's lineup.
    /// </summary>
    private void PrepareFriendInviteAndMatchmaking()
    {
        buttonCancel.gameObject.SetActive(true);
        buttonReject.gameObject.SetActive(false);
        buttonSelectPlayers.gameObject.SetActive(false);

        otherPlayersContainer.SetActive(false);

        labelRivalMessage.gameObject.SetActive(true);
        myPlayersContainer.SetActive(true);

        labelCount.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Layout for a match about to start: no buttons, both lineups, and the countdown panel.
    /// </summary>
    private void PrepareStartMatch()
    {
        
        buttonCancel.gameObject.SetActive(false);
        buttonReject.gameObject.SetActive(false);
        buttonSelectPlayers.gameObject.SetActive(false);

        otherPlayersContainer.SetActive(true);

        labelRivalMessage.gameObject.SetActive(false);
        myPlayersContainer.SetActive(true);

        labelCount.transform.parent.gameObject.SetActive(true);
    }

	

	/// <summary>
	/// The user is the requester when the request's requesterTeam has the user's team id. Then the
	/// user's own lineup and a waiting message are shown, and the rival shield comes from
	/// invitedTeam. Otherwise the user is the invited team: the requester's lineup fills the rival
	/// cards and the select button lets the user pick a lineup. otherPlayersContainer is left as
	/// the Prepare method set it.
	/// </summary>
	private void InitFriendRequest(ParseObject friendMatchRequest){
		bool isMe = friendMatchRequest.Get<ParseObject> ("requesterTeam").ObjectId == PlayerManager.instance.userTeam.ObjectId;

		if (isMe) {
			labelMyTeamName.text = friendMatchRequest.Get<ParseObject> ("requesterTeam").Get<string>("name");
			labelOtherTeamName.text = friendMatchRequest.Get<ParseObject> ("invitedTeam").Get<string> ("name");

			myPlayersContainer.SetActive (true);
			buttonSelectPlayers.gameObject.SetActive (false);

			InitMyPlayers (friendMatchRequest.Get<Dictionary<string, object>> ("requesterAlignmentPT"));

			labelRivalMessage.gameObject.SetActive (true);
			labelRivalMessage.text = ScriptLocalization.Get("NO HA RESPONDIDO TODAVÍA", false);

            if (friendMatchRequest.Get<ParseObject>("invitedTeam").Get<string>("equippedShield") != "custom")
            {
                spriteOtherShield.spriteName = friendMatchRequest.Get<ParseObject>("invitedTeam").Get<string>("equippedShield");
                spriteOtherShield.gameObject.SetActive(true);
                textureOtherShield.gameObject.SetActive(false);
            }
            else
            {
                // A custom shield is drawn by ShieldTextureGenerator from the team's "shield"
                // dictionary instead of taken from a sprite.
                textureOtherShield.mainTexture = Singleton<ShieldTextureGenerator>.Instance.GenerateShield(friendMatchRequest.Get<ParseObject>("invitedTeam").Get<Dictionary<string, object>>("shield"));
                textureOtherShield.gameObject.SetActive(true);
                spriteOtherShield.gameObject.SetActive(false);
            }
		} else {
			labelMyTeamName.text = friendMatchRequest.Get<ParseObject> ("invitedTeam").Get<string> ("name");
			labelOtherTeamName.text = friendMatchRequest.Get<ParseObject>("requesterTeam").Get<string>("name");

			myPlayersContainer.SetActive (false);
			labelRivalMessage.gameObject.SetActive (false);
			InitOtherPlayers (friendMatchRequest.Get<Dictionary<string, object>> ("requesterAlignmentPT"));

			buttonSelectPlayers.gameObject.SetActive (true);

            if (friendMatchRequest.Get<ParseObject>("requesterTeam").Get<string>("equippedShield") != "custom")
            {
                spriteOtherShield.spriteName = friendMatchRequest.Get<ParseObject>("requesterTeam").Get<string>("equippedShield");
                spriteOtherShield.gameObject.SetActive(true);
                textureOtherShield.gameObject.SetActive(false);
            }
            else
            {
                textureOtherShield.mainTexture = Singleton<ShieldTextureGenerator>.Instance.GenerateShield(friendMatchRequest.Get<ParseObject>("requesterTeam").Get<Dictionary<string, object>>("shield"));
                textureOtherShield.gameObject.SetActive(true);
                spriteOtherShield.gameObject.SetActive(false);
            }
		}
	}

	/// <summary>
	/// No rival exists yet, so only the user's side is filled: the name comes from the local
	/// PlayerManager team and the lineup from "alignmentTeamPT". The rival's name and shield are
	/// not set here.
	/// </summary>
	private void InitForMatchmaking(ParseObject matchRequest){
		myPlayersContainer.SetActive (true);
		buttonSelectPlayers.gameObject.SetActive (false);
		labelMyTeamName.text = PlayerManager.instance.userTeam.teamName;

		InitMyPlayers (matchRequest.Get<Dictionary<string, object>> ("alignmentTeamPT"));

		spriteOtherDivision.gameObject.SetActive (false);

		labelRivalMessage.gameObject.SetActive (true);
		labelRivalMessage.text = ScriptLocalization.Get("RIVAL NO ENCONTRADO", false);
	}

	/// <summary>
	/// The user's side is chosen by comparing team1's id with the user's team id. Both branches
	/// mirror each other: the matching team's name and alignment go to the "my" side and the other
	/// team's go to the rival side with its shield.
	/// </summary>
	private void InitForMatch(ParseObject matchParseObject){
		bool isTeam1 = matchParseObject.Get<ParseObject> ("team1").ObjectId == PlayerManager.instance.userTeam.ObjectId;
		
		if (isTeam1) {
			Dictionary<string, object> alignment = matchParseObject.Get<Dictionary<string, object>>("alignmentTeam1PT");
			labelMyTeamName.text = matchParseObject.Get<ParseObject>("team1").Get<string>("name");
			InitMyPlayers(alignment);
			labelOtherTeamName.text = matchParseObject.Get<ParseObject>("team2").Get<string>("name");
			alignment = matchParseObject.Get<Dictionary<string, object>>("alignmentTeam2PT");
			InitOtherPlayers(alignment);

            if (matchParseObject.Get<ParseObject>("team2").Get<string>("equippedShield") != "custom")
            {
                spriteOtherShield.spriteName = matchParseObject.Get<ParseObject>("team2").Get<string>("equippedShield");
                spriteOtherShield.gameObject.SetActive(true);
                textureOtherShield.gameObject.SetActive(false);
            }
            else
            {
                textureOtherShield.mainTexture = Singleton<ShieldTextureGenerator>.Instance.GenerateShield(matchParseObject.Get<ParseObject>("team2").Get<Dictionary<string, object>>("shield"));
                textureOtherShield.gameObject.SetActive(true);
                spriteOtherShield.gameObject.SetActive(false);
            }
		} else {
			Dictionary<string, object> alignment = matchParseObject.Get<Dictionary<string, object>>("alignmentTeam2PT");
			labelMyTeamName.text = matchParseObject.Get<ParseObject>("team2").Get<string>("name");
			InitMyPlayers(alignment);
			labelOtherTeamName.text = matchParseObject.Get<ParseObject>("team1").Get<string>("name");
			alignment = matchParseObject.Get<Dictionary<string, object>>("alignmentTeam1PT");
			InitOtherPlayers(alignment);

            if (matchParseObject.Get<ParseObject>("team1").Get<string>("equippedShield") != "custom")
            {
                spriteOtherShield.spriteName = matchParseObject.Get<ParseObject>("team1").Get<string>("equippedShield");
                spriteOtherShield.gameObject.SetActive(true);
                textureOtherShield.gameObject.SetActive(false);
            }
            else
            {
                textureOtherShield.mainTexture = Singleton<ShieldTextureGenerator>.Instance.GenerateShield(matchParseObject.Get<ParseObject>("team1").Get<Dictionary<string, object>>("shield"));
                textureOtherShield.gameObject.SetActive(true);
                spriteOtherShield.gameObject.SetActive(false);
            }

		}
	}

	/// <summary>
	/// Each color key maps to an id that is looked up in ParseClass.loadedParseObjects, so those
	/// players must already be loaded; a missing color or id throws KeyNotFoundException, and an
	/// object of another type reaches Init as null through "as". Own cards pass true as the third
	/// argument, rival cards false.
	/// </summary>
	private void InitMyPlayers(Dictionary<string, object> alignment){
        Debug.Log("PreMatchMultiplayerScreen - InitMyPlayers");
		myGreenPlayer.Init ((ParseClass.loadedParseObjects [alignment["green"].ToString()] as PlayerTeamParseClass), false, true);

		myPurplePlayer.Init ((ParseClass.loadedParseObjects [alignment["purple"].ToString()] as PlayerTeamParseClass), false, true);

		myRedPlayer.Init ((ParseClass.loadedParseObjects [alignment["red"].ToString()] as PlayerTeamParseClass), false, true);

		myYellowPlayer.Init ((ParseClass.loadedParseObjects [alignment["yellow"].ToString()] as PlayerTeamParseClass), false, true);

		myBluePlayer.Init ((ParseClass.loadedParseObjects [alignment["blue"].ToString()] as PlayerTeamParseClass), false, true);
	}

	private void InitOtherPlayers(Dictionary<string, object> alignment){
		otherGreenPlayer.Init ((ParseClass.loadedParseObjects [alignment["green"].ToString()] as PlayerTeamParseClass), false, false);
		
		otherPurplePlayer.Init ((ParseClass.loadedParseObjects [alignment["purple"].ToString()] as PlayerTeamParseClass), false, false);
		
		otherRedPlayer.Init ((ParseClass.loadedParseObjects [alignment["red"].ToString()] as PlayerTeamParseClass), false, false);
		
		otherYellowPlayer.Init ((ParseClass.loadedParseObjects [alignment["yellow"].ToString()] as PlayerTeamParseClass), false, false);

		otherBluePlayer.Init ((ParseClass.loadedParseObjects [alignment["blue"].ToString()] as PlayerTeamParseClass), false, false);
	}

	/// <summary>
	/// On acceptance, "powerUps" is sent as its own field and removed from the caller's alignment
	/// dictionary, so the rest goes as myAlignment; alignment must not be null when accepted is
	/// true.
	/// </summary>
	private IEnumerator ReplyFriendRequest(bool accepted, Dictionary<string, object> alignment = null){
		loadingPanel.SetActive (true);
		Dictionary<string, object> data = new Dictionary<string, object> ();
		Dictionary<string, object> results = new Dictionary<string, object> ();

		data ["friendMatchRequestId"] = requestParseObject.ObjectId;
		data ["boolAccepted"] = accepted;
		if (accepted) {
			data ["powerUps"] = alignment["powerUps"];
			alignment.Remove("powerUps");
			data ["myAlignment"] = alignment;
		}

		// Waits for the nested coroutine, which fills results with "faulted" and "completed"
		// values that are read back as text through bool.Parse.
		yield return StartCoroutine (ParseManager.instance.CallTaskCoroutine("ReplyFriendMatchRequest", data, results));
		
		// When the call did not fault, the menu goes back whether or not the server completed the
		// reply; playersChanged is set only on completion. On a faulted call the screen stays
		// open.
		if (!bool.Parse(results["faulted"].ToString())) {
			bool completed = bool.Parse (results["completed"].ToString());
			if (completed) {
				Debug.Log ("Friend match request canceled");
				PlayerManager.instance.playersChanged = true;
			} else {
				Debug.Log("Failed in server");
			}
			MenuManager.instance.Back ();
		} else {
			Debug.Log ("Connection fail");
		}
		// Reached on every path after the server call, so the loading panel is always hidden
		// again.
		loadingPanel.SetActive (false);
	}
	
	/// <summary>
	/// Sends matchRequestId; unlike ReplyFriendRequest, the menu goes back only when the server
	/// reports the cancel as completed.
	/// </summary>
	private IEnumerator CancelMatchRequest(){
		loadingPanel.SetActive (true);
		Dictionary<string, object> data = new Dictionary<string, object> ();
		Dictionary<string, object> results = new Dictionary<string, object> ();
		
		data ["matchRequestId"] = requestParseObject.ObjectId;
		
		yield return StartCoroutine (ParseManager.instance.CallTaskCoroutine("CancelMatchRequest", data, results));
		
		if (!bool.Parse(results["faulted"].ToString())) {
			bool completed = bool.Parse (results["completed"].ToString());
			if (completed) {
				Debug.Log ("Match request canceled");
				MenuManager.instance.Back();
				PlayerManager.instance.playersChanged = true;
			} else {
				Debug.Log("Cancelation failed in server");
			}
		} else {
			Debug.Log ("Connection fail");
		}
		loadingPanel.SetActive (false);
	}
}
