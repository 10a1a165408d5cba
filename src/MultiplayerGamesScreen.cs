/*
 * Builds the online-mode match list. On enable it sets up the top bar, fills the league shield
 * from the player's current division and starts loading the active tab. ShowGridCorroutine moves
 * listed items back into a hidden pool and waits for MatchManager's match and request queries.
 * InitPvPMatches or InitPendingMatches then binds a reused or new item to each ParseObject with an
 * item type. Clicking an item routes on that type to the prematch panel, to a friend-request
 * sprite loader, or to PrepareMatch. The isLoading flag is shared by the loader and the two tab
 * buttons and stops a second load from starting while one runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;
using I2.Loc;
using System;

public class MultiplayerGamesScreen : MonoBehaviour {

	/// <summary>
	/// Instantiated by GetObjectFromPool when the pool is empty; the code reads a UIButton and a
	/// MultiplayerActiveMatchItem from each instance, so the prefab needs both.
	/// </summary>
	public GameObject multiplayerItemPrefab;
	public UIGrid grid;
	public UIButton buttonActiveMatches;
	public UIButton buttonPendingMatches;

	public GameObject loadingPanel;
	public GameObject loadingGizmo;

	/// <summary>
	/// Inactive holder for items not shown in the grid; because it is inactive, anything parented
	/// here is hidden. OnEnable creates it if none was assigned.
	/// </summary>
	public GameObject pool;

	public Color colorSelected;
	public Color colorUnselect;

	public CustomPanel panelPrematchMultiplayer;
	public CustomPanel rankingPanel;
	PreMatchMultiplayerScreen scriptPrematchMultiplayer;
	public PopUp helpPopUp;

	/// <summary>
	/// Tab flags set by SelectActiveButton and SelectPendingButton, which keep at most one true;
	/// OnDisable clears both.
	/// </summary>
	public bool _isShowingActive = false;
	public bool _isShowingPending = false;

	public bool _isLoading = false;
	/// <summary>
	/// Setting this also enables or disables both tab buttons, so assigning the property rather
	/// than _isLoading is what locks the tabs during a load.
	/// </summary>
	public bool isLoading
	{
		get{
			return _isLoading;
		}
		set{
			_isLoading = value;
			buttonActiveMatches.isEnabled = !_isLoading;
			buttonPendingMatches.isEnabled = !_isLoading;
		}
	}
			
	/// <summary>
	/// Set on the first OnEnable so the prematch script lookup below runs once per component.
	/// </summary>
	public bool _isFirstTime = false;
	Vector3 _initialActiveButtonPosition;
	Vector3 _initialPendingButtonPosition;

	public CustomPanel playWithFriendsPanel;


	public GameObject lastLeaguesContainer;
	public UISprite shieldSprite;
	public UILabel divisionLevelNumberLabel;
	public UILabel divisionNumberLabel;

	public GameObject bestLeaguesContainer;
	public UISprite bestLeaguesShield;

	public void OnEnable(){

		// Only the top-bar setup is skipped when the shared bar panel does not exist yet; the rest
		// of OnEnable still runs.
		if(BottomTopBarsPanel.instance != null){
			BottomTopBarsPanel.instance.ShowTopBottomBars(true);
			BottomTopBarsPanel.instance.ActiveMainMenuButton((int)GameMainMenu.MULTIPLAYER);
			BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIBlue);
			BottomTopBarsPanel.instance.ShowSectionName( ScriptLocalization.Get("MODO ONLINE"), true, helpPopUp);
		}

		if(!_isFirstTime){
			_isFirstTime = true;

			if(scriptPrematchMultiplayer == null){
				scriptPrematchMultiplayer = panelPrematchMultiplayer.GetComponent<PreMatchMultiplayerScreen>();
			}
		}

		// Created here rather than in Awake, so the pool exists before ShowActiveMatches reparents
		// grid items into it.
		if(pool == null){
			pool = NGUITools.AddChild(this.gameObject);
			pool.name = "Pool";
			pool.SetActive(false);
		}

		PrepareMultiplayerLeagueShield();

		// Every time the screen opens it reloads the active tab from the server.
		ShowActiveMatches();
	}

	public void OnDisable(){

		BottomTopBarsPanel.instance.HideSectionColor();
		BottomTopBarsPanel.instance.HideSectionName();

		// Children are copied into a list first because reparenting while enumerating
		// grid.transform changes the collection being walked.
		List<Transform> itemList = new List<Transform>();
		foreach(Transform item in grid.transform){
			itemList.Add(item);
		}
		foreach(Transform item in itemList){
			item.parent = pool.transform;
		}

		// Clears the flag and re-enables both tab buttons; ShowGridCorroutine only runs when the
		// flag is false, so the next OnEnable can load.
		isLoading = false;

		// Undoes the 10-unit raise of the selected tab at once, with no animation, and recolors it
		// as deselected, so the next selection starts from the resting position.
		if(_isShowingActive){
			buttonActiveMatches.transform.localPosition = buttonActiveMatches.transform.localPosition + Vector3.down * 10f;
			TweenColor.Begin(buttonActiveMatches.gameObject,0.0f,ColorManager.UITabButtonDeselected);
			_isShowingActive = false;
		}
	
		if(_isShowingPending){
			buttonPendingMatches.transform.localPosition = buttonPendingMatches.transform.localPosition + Vector3.down * 10f;
			TweenColor.Begin(buttonPendingMatches.gameObject,0.0f,ColorManager.UITabButtonDeselected);
			_isShowingPending = false;
		}
	}

	void OnApplicationPause( bool pauseStatus)
	{
	    //when we become active again
	    if( !pauseStatus )
	    {
		// If a load is already running, ShowGridCorroutine does nothing, so no second request is
		// made.
		ShowActiveMatches();
	    }
	}

	/// <summary>
	/// Divisions above 2 use the numbered container, e.g. division 5 sets the label to "5" and the
	/// sprite to "division5"; any value of 2 or less, including 0 or negatives, goes to the other
	/// container, e.g. 2 gives "division2".
	/// </summary>
	void PrepareMultiplayerLeagueShield(){
		int division = PlayerManager.instance.userTeam.PvP_CurrentDivision;
		if( division > 2){
			lastLeaguesContainer.SetActive(true);
			bestLeaguesContainer.SetActive(false);
			divisionNumberLabel.text = division.ToString();
			divisionLevelNumberLabel.gameObject.SetActive(false);
			shieldSprite.spriteName = "division" + division.ToString();
		}else{
			lastLeaguesContainer.SetActive(false);
			bestLeaguesContainer.SetActive(true);
			bestLeaguesShield.spriteName = "division" + division.ToString();
		}

	}

	/// <summary>
	/// Maps 1 to 4 to numerals; any other value, such as 0 or 5, falls to the default and returns
	/// "I".
	/// </summary>
	string GetRomanNumber(int num){
		string answer = string.Empty;
		switch(num){
		case 1:{
			answer = "I";
		}break;
		case 2:{
			answer = "II";
		}break;
		case 3:{
			answer = "III";
		}break;
		case 4:{
			answer = "IV";
		}break;
		default:{
			answer = "I";
		}break;

		}
		return answer;

	}

	public void startOfficialMatchSelection(){
		StartPvPMatchPopUp.instance.PreparePvpMatchPopup( (int)PvPMatch.GameModeWin.OFFICIAL_LINE);
	}

	public void startFriendlyMatchSelection(){
		StartPvPMatchPopUp.instance.PreparePvpMatchPopup( (int)PvPMatch.GameModeWin.CASUAL);
	}

	public void ShowActiveMatches(){
		// Both tabs share one coroutine; the state id only picks which Init method fills the grid.
		StartCoroutine(ShowGridCorroutine((int)PreMatchMultiplayerScreen.State.ACTIVE_MATCH));
	}

	public void ShowPendingMatches(){
		StartCoroutine(ShowGridCorroutine((int)PreMatchMultiplayerScreen.State.PENDING_MATCH));
	}



	/// <summary>
	/// When a load is already running, the call ends at once and the requested tab is not shown; it
	/// does not queue.
	/// </summary>
	IEnumerator ShowGridCorroutine(int id){
		if(!isLoading){
			loadingGizmo.SetActive(true);
			isLoading = true;




			// GetChild(0) is used in a loop because each reparent removes that child from the
			// grid, so the next one moves to index 0.
			while(grid.transform.childCount>0){
				grid.transform.GetChild(0).parent = pool.transform;
			}


			//Get all my matches

			Coroutine pvpMatchesCorroutine = StartCoroutine(MatchManager.instance._CheckUserPvPMatches(PlayerManager.instance.userTeam.ObjectId,null));

			//Get All my mactch requests
			Coroutine requestMatchesCorroutine = StartCoroutine(MatchManager.instance._CheckUserMatchRequests(null));


			// Both queries were started before either is awaited, so they run side by side; the
			// grid is filled only after both finish because the Init methods read pvpMatches,
			// friendRequestMatches and requestMatches.
			yield return pvpMatchesCorroutine;
			yield return requestMatchesCorroutine;


			// Any id other than PENDING_MATCH, not only ACTIVE_MATCH, builds the active list.
			if(id == (int)PreMatchMultiplayerScreen.State.PENDING_MATCH){
				InitPendingMatches();
			}else{
				InitPvPMatches();
			}



			isLoading = false; 
			loadingGizmo.SetActive(false);

		}

	}

	/// <summary>
	/// Adds items in three passes: PvP matches with Init's default type, then friend requests, then
	/// search requests.
	/// </summary>
	void InitPvPMatches(){
		foreach(ParseObject matchParseObject in MatchManager.instance.pvpMatches){
			GameObject newItem = GetObjectFromPool();
			// Reparenting takes the item out of the pool; without it, GetObjectFromPool would hand
			// back the same object on the next pass.
			newItem.transform.parent = grid.transform;

			MultiplayerActiveMatchItem script = newItem.GetComponent<MultiplayerActiveMatchItem>();
			script.Init(matchParseObject);
		}

		foreach(ParseObject matchParseObject in MatchManager.instance.friendRequestMatches){
			GameObject newItem = GetObjectFromPool();
			newItem.transform.parent = grid.transform;

			MultiplayerActiveMatchItem script = newItem.GetComponent<MultiplayerActiveMatchItem>();

			MultiplayerActiveMatchItem.ItemType friendItemType = MultiplayerActiveMatchItem.ItemType.FriendInvite;
			ParseObject requesterTeam = matchParseObject.Get<ParseObject>("requesterTeam");
			// A request sent by the user's own team shows as FriendInvite; one from any other team
			// shows as FriendRequest.
			if(requesterTeam.ObjectId != PlayerManager.instance.userTeam.ObjectId){
				friendItemType = MultiplayerActiveMatchItem.ItemType.FriendRequest;
			}

			script.Init(matchParseObject, friendItemType);
		}

		foreach(ParseObject matchParseObject in MatchManager.instance.requestMatches){
			GameObject newItem = GetObjectFromPool();
			newItem.transform.parent = grid.transform;

			MultiplayerActiveMatchItem script = newItem.GetComponent<MultiplayerActiveMatchItem>();

			MultiplayerActiveMatchItem.ItemType friendItemType = MultiplayerActiveMatchItem.ItemType.SearchOfficial;
			int matchType = matchParseObject.Get<int>("matchType");
			// Only CASUAL requests become Search; every other matchType value is treated as
			// SearchOfficial.
			if(matchType == (int)PvPMatch.GameModeWin.CASUAL){
				friendItemType = MultiplayerActiveMatchItem.ItemType.Search;
			}
			script.Init(matchParseObject, friendItemType);
		}




		// With Custom sorting the grid orders children through onCustomSort; a negative result
		// places a first, so items are laid out oldest createdAt first.
		grid.sorting = UIGrid.Sorting.Custom;
		// updatedAt only chooses the branch. Both branches order by createdAt, and equal dates
		// return 0.
		grid.onCustomSort = (a,b)=>{




			DateTime aDate = a.GetComponent<MultiplayerActiveMatchItem>().updatedAt;
			DateTime bDate = b.GetComponent<MultiplayerActiveMatchItem>().updatedAt;

			if(aDate < bDate){
				aDate = a.GetComponent<MultiplayerActiveMatchItem>().createdAt;
				bDate = b.GetComponent<MultiplayerActiveMatchItem>().createdAt;

				if(aDate < bDate)
				{
					return -1;
				}
				else
				{
					return aDate > bDate ? 1 : 0;
				}

			}
			else
			{
				aDate = a.GetComponent<MultiplayerActiveMatchItem>().createdAt;
				bDate = b.GetComponent<MultiplayerActiveMatchItem>().createdAt;
				if(aDate < bDate)
				{
					return -1;
				}
				else
				{
					return aDate > bDate ? 1 : 0;
				}
			}
		};
		// The grid lays out again with the new children and the sort above.
		grid.repositionNow = true;



	}

	/// <summary>
	/// Same as the last two passes of InitPvPMatches, without the PvP matches.
	/// </summary>
	void InitPendingMatches(){
		foreach(ParseObject matchParseObject in MatchManager.instance.friendRequestMatches){
			GameObject newItem = GetObjectFromPool();
			newItem.transform.parent = grid.transform;

			MultiplayerActiveMatchItem script = newItem.GetComponent<MultiplayerActiveMatchItem>();

			MultiplayerActiveMatchItem.ItemType friendItemType = MultiplayerActiveMatchItem.ItemType.FriendInvite;
			ParseObject requesterTeam = matchParseObject.Get<ParseObject>("requesterTeam");
			if(requesterTeam.ObjectId != PlayerManager.instance.userTeam.ObjectId){
				friendItemType = MultiplayerActiveMatchItem.ItemType.FriendRequest;
			}
				
			script.Init(matchParseObject, friendItemType);
		}

		foreach(ParseObject matchParseObject in MatchManager.instance.requestMatches){
			GameObject newItem = GetObjectFromPool();
			newItem.transform.parent = grid.transform;

			MultiplayerActiveMatchItem script = newItem.GetComponent<MultiplayerActiveMatchItem>();

			MultiplayerActiveMatchItem.ItemType friendItemType = MultiplayerActiveMatchItem.ItemType.SearchOfficial;
			int matchType = matchParseObject.Get<int>("matchType");
			if(matchType == (int)PvPMatch.GameModeWin.CASUAL){
				friendItemType = MultiplayerActiveMatchItem.ItemType.Search;
			}

			script.Init(matchParseObject, friendItemType);
		}

		grid.sorting = UIGrid.Sorting.Custom;
		// Oldest createdAt first; items created at the same moment compare as 0 and keep no
		// defined order.
		grid.onCustomSort = (a,b)=>{

			DateTime aDate = a.GetComponent<MultiplayerActiveMatchItem>().createdAt;
			DateTime bDate = b.GetComponent<MultiplayerActiveMatchItem>().createdAt;
			if(aDate<bDate)
			{
				return -1;
			}
			else if(aDate > bDate){
				return 1;
			}

			return 0;
		};
		grid.repositionNow = true;


	}

	/// <summary>
	/// Returns the first pooled child without detaching it, so each caller must reparent the result
	/// before asking again. Only newly created items get the click handler, so reused ones keep the
	/// single handler they already have.
	/// </summary>
	GameObject GetObjectFromPool(){
		if(pool.transform.childCount>0){
			return pool.transform.GetChild(0).gameObject;
		}else{
			UIButton newItem = NGUITools.AddChild(pool, multiplayerItemPrefab).GetComponent<UIButton>();
			// The handler is bound by method name, so renaming OnItemClicked would silently stop
			// item clicks.
			newItem.onClick.Add(new EventDelegate(this,"OnItemClicked"));
			return newItem.gameObject;
		}
	}

	void OnItemClicked(){
		// UIButton.current is the button whose click fired this delegate, which is how one handler
		// serves every item.
		MultiplayerActiveMatchItem itemScript = UIButton.current.GetComponent<MultiplayerActiveMatchItem>();
		ParseObject selectedMatchParseObject = itemScript.matchParseObject;

		Debug.Log ("OnItemClicked: " + itemScript.currentItemType);

		switch(itemScript.currentItemType){
		case MultiplayerActiveMatchItem.ItemType.Search:{
			scriptPrematchMultiplayer.Init(selectedMatchParseObject, PreMatchMultiplayerScreen.State.MATCHMAKING);
			MenuManager.instance.MoveToPanel( panelPrematchMultiplayer );
		}break;

		case MultiplayerActiveMatchItem.ItemType.SearchOfficial:{
			scriptPrematchMultiplayer.Init(selectedMatchParseObject, PreMatchMultiplayerScreen.State.MATCHMAKING);
			MenuManager.instance.MoveToPanel( panelPrematchMultiplayer );
		}break;

		case MultiplayerActiveMatchItem.ItemType.FriendInvite:{
			MenuManager.instance.MoveToPanel( panelPrematchMultiplayer );
			scriptPrematchMultiplayer.Init(selectedMatchParseObject, PreMatchMultiplayerScreen.State.FRIEND_INVITE);
		}break;

		case MultiplayerActiveMatchItem.ItemType.FriendRequest:{
			// Friend requests first load the requester's sprites, so the panel opens only after
			// that coroutine ends.
			StartCoroutine(PrepareFriendRequest(selectedMatchParseObject));
		}break;

		case MultiplayerActiveMatchItem.ItemType.Active:{
			PvPMatchParseClass pvpmpc = new PvPMatchParseClass(selectedMatchParseObject);
			// Match state is stored on MatchManager before PrepareMatch starts, because
			// PrepareMatch rebuilds the match from parseObjectMatch.
			MatchManager.instance.currentPvPMatch = new Dictionary<string, object>();
			MatchManager.instance.matchType = pvpmpc.matchType;
			MatchManager.instance.parseObjectMatch = selectedMatchParseObject;
			StartCoroutine(PrepareMatch());
		}break;
		default:{

		}break;

		}


	}

	IEnumerator PrepareFriendRequest(ParseObject friendRequestParseObject){
		// The cache is initialised only if it is not ready yet.
		if(!SpriteCache.Instance.is_ready_)
			SpriteCache.Instance.Init(-1);
		
		List<string> texture_names = new List<string>();
		// Each value of the requester alignment is an object id, used as a key into
		// loadedParseObjects to get the player's id for its texture.
		Dictionary<string, object> friendAlignment = friendRequestParseObject.Get<Dictionary<string,object>>("requesterAlignment");
		foreach(string key in friendAlignment.Keys){
			Debug.Log(key);
			texture_names.Add( (ParseClass.loadedParseObjects[friendAlignment[key].ToString()] as PlayerMasterParseClass).id );
		}

		// Waits one frame at a time until the sprite cache reports ready, then loads the textures
		// and unloads the bundle.
		while(!SpriteCache.Instance.is_ready_){
			yield return null;
		}
		SpriteCache.Instance.LoadTemporalFromBundle( texture_names.ToArray() );
		SpriteCache.Instance.UnloadBundle();

		scriptPrematchMultiplayer.Init(friendRequestParseObject, PreMatchMultiplayerScreen.State.FRIEND_REQUEST);
		MenuManager.instance.MoveToPanel( panelPrematchMultiplayer );
	}

	IEnumerator PrepareMatch(){

		// The loading panel stays up until the coroutine hides it below, or until the scene
		// changes.
		loadingPanel.SetActive(true);

		// Unlike PrepareFriendRequest, this calls Init every time, even when the cache is already
		// ready.
		SpriteCache.Instance.Init(-1);

		while(!SpriteCache.Instance.is_ready_){
			yield return null;
		}

		PvPMatchParseClass pvpmpc = new PvPMatchParseClass(MatchManager.instance.parseObjectMatch);
		PvpMatch pvpMatch = new PvpMatch();
		pvpMatch.Init(pvpmpc);
		// Filled with the opponent's position ids first, then the user's, each in the key order of
		// its positions dictionary.
		string[] texture_names = new string[10];

		int i = 0;
		foreach(ItemColor key in pvpMatch.opponentTeamAlignment.positions.Keys){
			texture_names[i++] = pvpMatch.opponentTeamAlignment.positions[key].id;
		}

		foreach(ItemColor key in pvpMatch.myTeamAlignment.positions.Keys){
			texture_names[i++] = pvpMatch.myTeamAlignment.positions[key].id;
		}
		SpriteCache.Instance.LoadTemporalFromBundle( texture_names );
		SpriteCache.Instance.UnloadBundle();


		Debug.Log("My Puzzle Count "+ pvpMatch.myTeamPuzzle.Count);
		// With no entries in myTeamPuzzle it opens the prematch panel in START_MATCH state;
		// otherwise it loads the scene after the current one in build order, leaving the loading
		// panel shown.
		if(pvpMatch.myTeamPuzzle.Count == 0 ){
			scriptPrematchMultiplayer.Init(MatchManager.instance.parseObjectMatch, PreMatchMultiplayerScreen.State.START_MATCH);
			loadingPanel.SetActive(false);
			MenuManager.instance.MoveToPanel( panelPrematchMultiplayer );
		}else{
			Application.LoadLevel(Application.loadedLevel+1);
		}
	}



	public void PlayWithFriends(){
		MenuManager.instance.MoveToPanel( playWithFriendsPanel );
	}


	public void GoToRanking(){
		MenuManager.instance.MoveToPanel( rankingPanel );
	}
				

	/// <summary>
	/// Does nothing if the tab is already selected, so repeated calls cannot raise it twice;
	/// otherwise it selects this tab and lowers the other one if it was selected.
	/// </summary>
	void SelectActiveButton(){
		if(!_isShowingActive){

			TweenColor.Begin(buttonActiveMatches.gameObject,0.0f,ColorManager.UITabButtonSelected);
			StartCoroutine(MoveButtonDown(buttonActiveMatches.transform));


			if(_isShowingPending){
				TweenColor.Begin(buttonPendingMatches.gameObject,0.0f,ColorManager.UITabButtonDeselected);
				StartCoroutine(MoveButtonUp(buttonPendingMatches.transform));
				_isShowingPending = false;
			}

			_isShowingActive = true;
		}


	}

	/// <summary>
	/// Mirror of SelectActiveButton for the pending tab.
	/// </summary>
	void SelectPendingButton(){
		if(!_isShowingPending){


			TweenColor.Begin(buttonPendingMatches.gameObject,0.0f,ColorManager.UITabButtonSelected);
			StartCoroutine(MoveButtonDown(buttonPendingMatches.transform));




			if(_isShowingActive){
				TweenColor.Begin(buttonActiveMatches.gameObject,0.0f,ColorManager.UITabButtonDeselected);
				StartCoroutine(MoveButtonUp(buttonActiveMatches.transform));
				_isShowingActive = false;
			}


			_isShowingPending = true;
		}


	}

	/// <summary>
	/// Raises the tab by 10 units. lapsed grows by 2 per second, so the move takes about half a
	/// second, and the button ends exactly 10 units up.
	/// </summary>
	IEnumerator MoveButtonDown(Transform button){
		float lapsed = 0;
		Vector3 initialPosition = button.localPosition;

		while (lapsed <= 1){
			button.localPosition = Vector3.Lerp(initialPosition, initialPosition + Vector3.up * 10f ,lapsed);
			yield return null;
			// lapsed grows after the yield, so the first frame draws the start position; at 60
			// frames per second each step adds about 0.033, so the loop runs for about 30 frames.
			lapsed += Time.deltaTime * 2f;
		}
		button.localPosition = initialPosition + Vector3.up * 10f;
	}

	/// <summary>
	/// Lowers the tab by 10 units over about half a second; it reverses MoveButtonDown and ends
	/// exactly 10 units below where it started.
	/// </summary>
	IEnumerator MoveButtonUp(Transform button){
		float lapsed = 0;
		Vector3 initialPosition = button.localPosition;

		while (lapsed <= 1){
			button.localPosition = Vector3.Lerp(initialPosition, initialPosition + Vector3.down * 10f ,lapsed);
			yield return null;
			lapsed += Time.deltaTime * 2f;
		}
		button.localPosition = initialPosition + Vector3.down * 10f;
	}



}
