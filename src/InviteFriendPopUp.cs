/*
 * Lets the player look up other teams by typed text and send one of them a friend request. A
 * search runs three cloud queries side by side, matching the text against team name, user nickname
 * and username, and turns each hit into a FriendItem row in the grid. Rows are recycled through a
 * hidden pool child, and every enable and every search first returns all rows to the pool.
 * Pressing a row reads its FriendItem and sends AddFriend with that nickname.
 */
using Parse;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InviteFriendPopUp : MonoBehaviour
{
	public UIInput inputFriendName;
	public UILabel labelError;
	public UIButton buttonInvite;
	
	public GameObject loadingAnimation;

	/// <summary>
	/// Inactive holder of the FriendItem rows not currently in the grid; created on the first
	/// enable.
	/// </summary>
	private Transform transformPool;
	public GameObject friendPrefab;
	public Transform transformGrid;

	/// <summary>
	/// Width given to each newly created row.
	/// </summary>
	public int width;
	
	private string _friendName = string.Empty;
	
	private void OnEnable()
	{
		labelError.gameObject.SetActive(false);
		buttonInvite.isEnabled = false;

		if (transformPool == null) {
			GameObject pool = new GameObject();
			pool.name = "Pool";
			pool.transform.parent = transform;
			pool.transform.localScale = Vector3.one;
			pool.SetActive(false);
			transformPool = pool.transform;
		}
		
		inputFriendName.value = string.Empty;
		
		// Children are copied to a list first, because reparenting them while enumerating
		// transformGrid would change the collection being walked.
		List<Transform> transforms = new List<Transform>();
		
		foreach (Transform t in transformGrid) {
			transforms.Add(t);
		}

		foreach (Transform t in transforms) {
			t.parent = transformPool;
		}
	}

	public void OnInputChange()
	{
		Debug.Log("InputChanged");
		// The search uses this cached copy rather than the input field's live value.
		_friendName = inputFriendName.value;
		CheckIfCanInvite();
	}
	
	private void CheckIfCanInvite() {
		// Null or empty text disables the button; any other text, including spaces alone, enables
		// it.
		buttonInvite.isEnabled = !string.IsNullOrEmpty(_friendName);
	}

	public void OnSearchButtonClicked()
	{
		Debug.Log("OnSearchButton Clicked");
		StartCoroutine(SearchFriendsCoroutine(_friendName));
	}
	
	public void TryToInvitePlayer() {
		// UIButton.current is only set during an NGUI click callback. The clicked row must carry a
		// FriendItem, which pool rows do because their onClick is wired in GetItemFromPool.
		UIButton button = UIButton.current;
		FriendItem friendItem = button.GetComponent<FriendItem>();
		StartCoroutine(_TryToInvitePlayer(friendItem.friend.nickname_));
	}
	
	private IEnumerator _TryToInvitePlayer(string nickname){
		loadingAnimation.gameObject.SetActive(true);
		Dictionary<string, object> data = new Dictionary<string, object>();
		Dictionary<string, object> results = new Dictionary<string, object>();
		data["friendNickname"] = nickname;
		
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("AddFriend", data, results));
		
		// Back and refresh happen only on a successful add; on a fault or a refused add the popup
		// stays open.
		if(!bool.Parse(results["faulted"].ToString())) {
			loadingAnimation.gameObject.SetActive(false);
			// friendAdded is read only when the call did not fault; when it is false, the server's
			// description is only logged.
			bool friendAdded = bool.Parse(results["friendAdded"].ToString());
			if (!friendAdded) {
				Debug.Log(results["description"].ToString());
			} else {
				MenuManager.instance.Back();
                MenuManager.instance.GetPanel("12. Play with Friends").GetComponent<PlayWithFriendsScreen>().OnEnable();
			}
		} else {
			loadingAnimation.gameObject.SetActive(false);
		}
	}

	private IEnumerator SearchFriendsCoroutine(string text) {
	
		buttonInvite.isEnabled = false;
		
		// Calling the search methods only builds their enumerators; none of their code runs until
		// MoveNext is called below.
		List<IEnumerator> coroutines = new List<IEnumerator>();
		
		coroutines.Add(SearchInTeamsCoroutine(text));
		coroutines.Add(SearchInNickName(text));
		coroutines.Add(SearchInUserName(text));
		
		// The grid is emptied before any query adds rows, so rows from the previous search are not
		// mixed in.
		List<Transform> transforms = new List<Transform>();

		foreach (Transform t in transformGrid) {
			transforms.Add(t);
		}
		
		foreach (Transform t in transforms) {
			t.parent = transformPool;
		}
		
		int ended = 0;
		
		// Steps each query enumerator once per frame and ignores whatever it yields. A finished
		// enumerator keeps returning false, so the loop exits on the first pass where all three
		// report finished.
		while (ended < coroutines.Count) {
			ended = 0;
			for (int i = 0; i < coroutines.Count; i++) {
				if (!coroutines[i].MoveNext()) {
					ended++;
				}
			}
			Debug.Log("OnSearchCoroutine Ended " + ended);
			yield return null;
		}
		
		Debug.Log("All queries ended");
		labelError.gameObject.SetActive(transformGrid.childCount == 0);
		transformGrid.GetComponent<UIGrid>().repositionNow = true;
		// The button is re-enabled whatever the current text is.
		buttonInvite.isEnabled = true;
	}

	private IEnumerator SearchInTeamsCoroutine(string text) {

		var results = new List<ParseObject>();
		
		// The player's own team is excluded. Include("user") loads the linked user, so its
		// nickname can be read below without another fetch.
		var query = ParseManager.instance.DoFindQueryCoroutine(ParseObject.GetQuery("Team")
		                                                                  .WhereEqualTo("name", text)
		                                                                  .Include("user")
		                                                                  .WhereNotEqualTo("objectId", PlayerManager.instance.userTeam.ObjectId),
		                                                       results);

		// Drives the find coroutine by hand, one step per frame, until it has finished filling
		// results.
		while (query.MoveNext())
			yield return null;
		
		Debug.Log("Results " + results.Count);
		
		// Rows are added with no check against the other queries, so a team matched both by name
		// and by nickname gets two rows.
		foreach (ParseObject parseObjectTeam in results)
		{	
			string nickname = parseObjectTeam.Get<ParseObject>("user").Get<string>("nickname");
			string teamName = parseObjectTeam.Get<string>("name");
			string equippedshield = parseObjectTeam.Get<string>("equippedShield");
			var shield = parseObjectTeam.Get<Dictionary<string, object>>("shield");
			var division = parseObjectTeam.Get<int>("PvP_CurrentDivision");
			AddFriendItem(nickname, teamName, division, shield, equippedshield);
		}
	}
	
	private IEnumerator SearchInNickName(string text)
	{
		var results = new List<ParseObject>();
		
		var query = ParseManager.instance.DoFindQueryCoroutine(ParseObject.GetQuery("Team")
		                                                                  .Include("user")
		                                                                  .WhereMatchesQuery("user", ParseUser.Query.WhereEqualTo("nickname", text))
		                                                                  .WhereNotEqualTo("objectId", PlayerManager.instance.userTeam.ObjectId),
		                                                       results);
		while (query.MoveNext())
			yield return null;

		Debug.Log("Results " + results.Count);

		foreach (ParseObject parseObjectTeam in results)
		{	
			string nickname = parseObjectTeam.Get<ParseObject>("user").Get<string>("nickname");
			string teamName = parseObjectTeam.Get<string>("name");
			string equippedshield = parseObjectTeam.Get<string>("equippedShield");
			var shield = parseObjectTeam.Get<Dictionary<string, object>>("shield");
			var division = parseObjectTeam.Get<int>("PvP_CurrentDivision");
			AddFriendItem(nickname, teamName, division, shield, equippedshield);
		}
	}
	
	private IEnumerator SearchInUserName(string text)
	{		
		var results = new List<ParseObject>();
		
		var query = ParseManager.instance.DoFindQueryCoroutine(ParseObject.GetQuery("Team")
		                                                                  .Include("user")
		                                                                  .WhereMatchesQuery("user", ParseUser.Query.WhereEqualTo("username", text))
		                                                                  .WhereNotEqualTo("objectId", PlayerManager.instance.userTeam.ObjectId),
		                                                       results);
		while (query.MoveNext())
			yield return null;

		Debug.Log("Results " + results.Count);

		foreach (ParseObject parseObjectTeam in results)
		{	
			string nickname = parseObjectTeam.Get<ParseObject>("user").Get<string>("nickname");
			string teamName = parseObjectTeam.Get<string>("name");
			string equippedshield = parseObjectTeam.Get<string>("equippedShield");
			var shield = parseObjectTeam.Get<Dictionary<string, object>>("shield");
			var division = parseObjectTeam.Get<int>("PvP_CurrentDivision");
			AddFriendItem(nickname, teamName, division, shield, equippedshield);
		}
	}
	
	private Transform GetItemFromPool()
	{
		// A fresh row is built only when the pool is empty. AddFriendItem moves the returned row
		// into the grid, so the next call gets a different one.
		if(transformPool.childCount == 0)
		{
			Debug.Log ("Creating item");
			GameObject item = Instantiate(friendPrefab) as GameObject;
			item.transform.parent	 	= transformPool;
			item.transform.localScale	= Vector3.one;
			item.GetComponent<UIWidget>().width = width;
			Destroy(item.GetComponent<ModifyUISpriteSizePerScreen>());
			UIButton button 			= item.GetComponent<UIButton>();
			// Clearing first leaves TryToInvitePlayer as the row's only click handler.
			button.onClick.Clear();
			button.onClick.Add(new EventDelegate(this, "TryToInvitePlayer"));
		}
		
		return transformPool.GetChild(0);
	}
	
	private void AddFriendItem(string nickname, string teamName, int division, Dictionary<string, object> shield, string equippedShield)
	{
		Transform newTransform = GetItemFromPool();
		FriendItem friendItem = newTransform.GetComponent<FriendItem>();
		// The row is filled while it is still in the pool, then moved to the grid.
		friendItem.Init(nickname, teamName, division, shield, equippedShield);
		newTransform.parent = transformGrid;
	}
}
