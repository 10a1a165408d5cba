/*
 * Shows a ranking screen with global, friends and own-rank tabs. Picking a tab highlights its
 * button, activates its list, points the shared drag-scroll view at it and calls a named server
 * task through ParseManager. The loadingList flag locks all three buttons and shows a spinner
 * until a callback clears it. Each request takes a number from rankingRequest, and only the
 * callback holding the latest number is acted on. Callbacks move every slot of all three lists
 * back into one inactive pool and refill the target grid from it, assigning a rank or centring the
 * user's own row.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;
using Parse;

public class MultiplayerRankingScreen : MonoBehaviour {

	public GameObject globalRankingButton;
	public GameObject friendsRankingButton;
	public GameObject myRankingButton;

	public GameObject globalRankingList;
	public GameObject friendsRankingList;
	public GameObject myRankingList;


	public GameObject rankingSlotPrefab;
	/// <summary>
	/// Inactive holder for unused ranking slots, shared by all three lists and created on the first
	/// OnEnable.
	/// </summary>
	GameObject pool;

	/// <summary>
	/// Tab flags; the Select methods keep at most one true, and OnDisable clears them all.
	/// </summary>
	public bool globalRankingShow = false;
	public bool friendRankingShow = false;
	public bool myRankingShow = false;
	public bool _loadingList;
	/// <summary>
	/// Raised once per request; each callback compares its captured number with this value, so an
	/// answer to an older request is ignored.
	/// </summary>
	int rankingRequest;
	/// <summary>
	/// Setting this enables or disables all three tab buttons and shows or hides the spinner
	/// together.
	/// </summary>
	public bool loadingList{
		get{
			return _loadingList;
		}
		set{
			_loadingList = value;
			globalRankingButton.GetComponent<UIButton>().isEnabled = !_loadingList;
			friendsRankingButton.GetComponent<UIButton>().isEnabled = !_loadingList;
			myRankingButton.GetComponent<UIButton>().isEnabled = !_loadingList;
			spriteLoading.gameObject.SetActive(_loadingList);
		}
	}

	public Color highlightColor;
	public Color downlightColor;

	public UISprite spriteLoading;
	
	void OnEnable()
	{
		BottomTopBarsPanel.instance.ShowTopBottomBars(true);
		BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIBlue);
		BottomTopBarsPanel.instance.ShowSectionName( ScriptLocalization.Get("RANKING"), false, null);



		if(pool == null){
			pool = NGUITools.AddChild(this.gameObject);
			pool.name = "Pool";
			pool.SetActive(false);
		}
		// Clears lists left over from the last visit before the global tab loads.
		ReturnItemsToPool();

		// Unlocks the tabs; a request still running from before the screen closed can no longer
		// fill a list, because the new request below raises rankingRequest.
		loadingList = false;
		showGlobalRankingList();
	}

	/// <summary>
	/// Snaps the selected tab down and clears its flag, so showGlobalRankingList passes its guard
	/// on the next OnEnable.
	/// </summary>
	void OnDisable(){
		BottomTopBarsPanel.instance.HideSectionColor();
		BottomTopBarsPanel.instance.HideSectionName();

		if(globalRankingShow){
			globalRankingButton.transform.localPosition = globalRankingButton.transform.localPosition + Vector3.down * 10f;
			TweenColor.Begin(globalRankingButton.gameObject,0.0f,ColorManager.UITabButtonDeselected);
			globalRankingShow = false;
		}

		if(friendRankingShow){
			friendsRankingButton.transform.localPosition = friendsRankingButton.transform.localPosition + Vector3.down * 10f;
			TweenColor.Begin(friendsRankingButton.gameObject,0.0f,ColorManager.UITabButtonDeselected);
			friendRankingShow = false;
		}

		if(myRankingShow){
			myRankingButton.transform.localPosition = myRankingButton.transform.localPosition + Vector3.down * 10f;
			TweenColor.Begin(myRankingButton.gameObject,0.0f,ColorManager.UITabButtonDeselected);
			myRankingShow = false;
		}
	}

	/// <summary>
	/// Creates at most one slot per call and returns the first pooled child without detaching it;
	/// the caller must reparent it before asking again.
	/// </summary>
	Transform GetItemFromPool(){
		if(pool.transform.childCount == 0){
			NGUITools.AddChild(pool, rankingSlotPrefab);
		}
		return pool.transform.GetChild(0);
	}

	/// <summary>
	/// Each list's first child is taken as the container whose children are slots. They are
	/// collected first because reparenting while enumerating changes the children.
	/// </summary>
	void ReturnItemsToPool(){
		List<Transform> totalItemList = new List<Transform>();
		foreach(Transform item in globalRankingList.transform.GetChild(0)){
			totalItemList.Add(item);
		}
		foreach(Transform item in friendsRankingList.transform.GetChild(0)){
			totalItemList.Add(item);
		}
		foreach(Transform item in myRankingList.transform.GetChild(0)){
			totalItemList.Add(item);
		}

		foreach(Transform item in totalItemList){
			item.parent = pool.transform;
		}
	}

	/// <summary>
	/// Nothing happens if this tab is already shown or any list is still loading.
	/// </summary>
	public void showFriendsRankingList(){
		if(!friendRankingShow)
			if(!loadingList){
				SelectFriendRankingButton();

				myRankingList.SetActive(false);
				friendsRankingList.SetActive(true);
				globalRankingList.SetActive(false);


				// All three lists share one drag-scroll view, so it is repointed at the list being
				// shown.
				GetComponentInChildren<UIDragScrollView>().scrollView = friendsRankingList.GetComponent<UIScrollView>();

				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("empty", 0 );

				loadingList = true;
				// The pre-incremented value is captured, so this callback runs only if no newer
				// request has been made.
				int request = ++rankingRequest;
				ParseManager.instance.CallTask("GetFriendsRanking",parameters,t => { if(request == rankingRequest) OnFriendRankingLoadedCallback(t); },false,5);
			}
	}

	public void showGlobalRankingList(){
		if(!globalRankingShow)
			if(!loadingList){
				SelectGlobalRankingButton();

				myRankingList.SetActive(false);
				friendsRankingList.SetActive(false);
				globalRankingList.SetActive(true);


				GetComponentInChildren<UIDragScrollView>().scrollView = globalRankingList.GetComponent<UIScrollView>();

				Dictionary<string, object> parameters = new Dictionary<string, object>();
				// Asks the task for up to 100 teams.
				parameters.Add("amount", 100 );

				loadingList = true;

				int request = ++rankingRequest;
				ParseManager.instance.CallTask("GetBestTeams", parameters,t => { if(request == rankingRequest) OnBestRankingLoadedCallback(t); },false,5);
			}
	}

	public void showMyRankingList(){
		if(!myRankingShow)
			if(!loadingList){
				SelectMyRankingButton();

				myRankingList.SetActive(true);
				friendsRankingList.SetActive(false);
				globalRankingList.SetActive(false);


				GetComponentInChildren<UIDragScrollView>().scrollView = myRankingList.GetComponent<UIScrollView>();


				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("amount", 100 );
				// Sends the user's team id so the task can return the teams around it.
				parameters.Add("teamId", PlayerManager.instance.userTeam.ObjectId );

				loadingList = true;

				int request = ++rankingRequest;
				ParseManager.instance.CallTask("GetMyRanking", parameters,t => { if(request == rankingRequest) OnMyRankingLoadedCallback(t); },false,5);
			}

	}

	void OnBestRankingLoadedCallback(Dictionary<string,object> t){
		// The response's "faulted" entry is read as text and parsed; a faulted response or an
		// inactive screen leaves the lists untouched, but loadingList is still cleared below.
		if( !bool.Parse(t["faulted"].ToString() ) && this.gameObject.activeInHierarchy){

			Dictionary<string,object> response = t;
				
			UIGrid grid = globalRankingList.GetComponentInChildren<UIGrid>();
			List<object> teams = response["teams"] as List<object>;


			// Slots from all three lists go back to the pool first, so the grid is refilled from
			// scratch.
			ReturnItemsToPool();

			// Ranks follow list order, e.g. three teams get 1, 2 and 3.
			int rank = 1;
			foreach(object o in teams){
				ParseObject team = o as ParseObject;
				Transform item = GetItemFromPool();
				item.parent = grid.transform;
				RankingSlot script = item.gameObject.GetComponent<RankingSlot>();
				script.assignParseTeamInfo(team, rank, null);
				rank++;
			}

			grid.repositionNow = true;

		}
		loadingList = false;
	}

	void OnFriendRankingLoadedCallback(Dictionary<string,object> t){
		if( !bool.Parse(t["faulted"].ToString() ) && this.gameObject.activeInHierarchy){

			Dictionary<string,object> response = t;

			UIGrid grid = friendsRankingList.GetComponentInChildren<UIGrid>();
			List<object> teams = response["teams"] as List<object>;


			ReturnItemsToPool();
				
			int rank = 1;
			foreach(object o in teams){
				ParseObject team = o as ParseObject;
				Transform item = GetItemFromPool();
				item.parent = grid.transform;
				RankingSlot script = item.gameObject.GetComponent<RankingSlot>();
				script.assignParseTeamInfo(team, rank, null);
				rank++;
			}

			grid.repositionNow = true;

		}
		loadingList = false;
	}

	void OnMyRankingLoadedCallback (Dictionary<string, object> t){
		if( !bool.Parse(t["faulted"].ToString() ) && this.gameObject.activeInHierarchy){

			Dictionary<string,object> response = t;

			UIGrid myGrid = myRankingList.GetComponentInChildren<UIGrid>();
			List<object> myTeams = response["teams"] as List<object>;

			ReturnItemsToPool();

			// If the user's team is not in the response, a placeholder with only its class and id
			// is passed to the slots instead.
			ParseObject userTeam = ParseObject.CreateWithoutData("Team", PlayerManager.instance.userTeam.ObjectId);
			foreach(object o in myTeams){
				ParseObject team = o as ParseObject;
				if(team.ObjectId == PlayerManager.instance.userTeam.ObjectId){
					userTeam = team;
					break;
				}
			}

			foreach(object o in myTeams){
				ParseObject team = o as ParseObject;
				Transform item = GetItemFromPool();
				item.parent = myGrid.transform;
				RankingSlot script = item.gameObject.GetComponent<RankingSlot>();
				// Passes -1 instead of a rank, together with the user's team.
				script.assignParseTeamInfo(team, -1, userTeam);
			}

			// After layout, if the user's row is at index i above 3, the grid's parent panel
			// springs by i-3 cell heights, e.g. cellHeight 100 and i 7 give y 400. Otherwise, or
			// if the row is absent, it springs to zero.
			myGrid.onReposition = (()=>{
				Vector3 springStartPosition = Vector3.zero;

				for(int i=0; i<myGrid.transform.childCount;i++){
					Transform child = myGrid.transform.GetChild(i);
					string parseId = child.GetComponent<RankingSlot>().teamParseObject.ObjectId;
					if( parseId == userTeam.ObjectId){
						if(i>3){
							springStartPosition.y = myGrid.cellHeight * (i-3);
						}
						break;
					}

				}
				SpringPanel.Begin(myGrid.transform.parent.gameObject, springStartPosition , 8);
			});

			myGrid.repositionNow = true;

		}
		loadingList = false;
	}




	/// <summary>
	/// Selects the global tab and lowers whichever other tab was selected; it does nothing if the
	/// global tab is already selected.
	/// </summary>
	void SelectGlobalRankingButton(){
		if(!globalRankingShow){
			TweenColor.Begin(globalRankingButton,0.0f,ColorManager.UITabButtonSelected);
			StartCoroutine(MoveButtonDown(globalRankingButton.transform));

			if(friendRankingShow){
				TweenColor.Begin(friendsRankingButton,0.0f,ColorManager.UITabButtonDeselected);
				StartCoroutine(MoveButtonUp(friendsRankingButton.transform));
				friendRankingShow = false;
			}
			if(myRankingShow){
				TweenColor.Begin(myRankingButton,0.0f,ColorManager.UITabButtonDeselected);
				StartCoroutine(MoveButtonUp(myRankingButton.transform));
				myRankingShow = false;
			}
			globalRankingShow = true;
		}

	}

	/// <summary>
	/// Mirror of SelectGlobalRankingButton for the friends tab.
	/// </summary>
	void SelectFriendRankingButton(){
		if(!friendRankingShow){
			TweenColor.Begin(friendsRankingButton,0.0f,ColorManager.UITabButtonSelected);
			StartCoroutine(MoveButtonDown(friendsRankingButton.transform));

			if(globalRankingShow){
				TweenColor.Begin(globalRankingButton,0.0f,ColorManager.UITabButtonDeselected);
				StartCoroutine(MoveButtonUp(globalRankingButton.transform));
				globalRankingShow = false;
			}
			if(myRankingShow){
				TweenColor.Begin(myRankingButton,0.0f,ColorManager.UITabButtonDeselected);
				StartCoroutine(MoveButtonUp(myRankingButton.transform));
				myRankingShow = false;
			}

			friendRankingShow = true;
		}

	}

	/// <summary>
	/// Mirror of SelectGlobalRankingButton for the own-rank tab.
	/// </summary>
	void SelectMyRankingButton(){
		if(!myRankingShow){
			TweenColor.Begin(myRankingButton,0.0f,ColorManager.UITabButtonSelected);
			StartCoroutine(MoveButtonDown(myRankingButton.transform));

			if(globalRankingShow){
				TweenColor.Begin(globalRankingButton,0.0f,ColorManager.UITabButtonDeselected);
				StartCoroutine(MoveButtonUp(globalRankingButton.transform));
				globalRankingShow = false;
			}
			if(friendRankingShow){
				TweenColor.Begin(friendsRankingButton,0.0f,ColorManager.UITabButtonDeselected);
				StartCoroutine(MoveButtonUp(friendsRankingButton.transform));
				friendRankingShow = false;
			}
			myRankingShow = true;
		}

	}

	/// <summary>
	/// Raises the tab by 10 units: lapsed grows by 2 per second, so the move takes about half a
	/// second, and the last line sets the exact end position.
	/// </summary>
	IEnumerator MoveButtonDown(Transform button){
		float lapsed = 0;
		Vector3 initialPosition = button.localPosition;

		while (lapsed <= 1){
			button.localPosition = Vector3.Lerp(initialPosition, initialPosition + Vector3.up * 10f ,lapsed);
			yield return null;
			lapsed += Time.deltaTime * 2f;
		}
		button.localPosition = initialPosition + Vector3.up * 10f;

	}

	/// <summary>
	/// Lowers the tab by 10 units over about half a second, reversing MoveButtonDown.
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
