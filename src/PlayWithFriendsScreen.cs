/*
 * Lists the user's friends as rows in an NGUI grid and opens the popups for playing with a friend
 * or inviting one. On enable it shows a loading overlay and asks FriendManager for friends.
 * OnFriendsRetrieved resizes the row list to the friend count, binds every row in order, hides the
 * overlay and flags the grid for layout. Invitations follow two paths: one calls the Facebook SDK
 * directly, chaining initialization, login and an app request dialog behind a loading popup, and
 * the other goes through FacebookManager.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using Facebook.MiniJSON;


public class PlayWithFriendsScreen : MonoBehaviour {
	
	public GameObject friend_prefab;
	public GameObject friend_grid;
	public GameObject pop_up_loading;
	public CustomPopUp playWithFriendPopUp;
	public CustomPopUp inviteFriendPopup;
	public PlayWithFriendPopUp scriptPlayWithFriendPopUp;
	public CustomPopUp loadingPopUp;
	
	/// <summary>
	/// After OnFriendsRetrieved, row i shows friend i, and the list is exactly as long as
	/// FriendManager's friend list.
	/// </summary>
	public List<FriendItem> friend_instances = new List<FriendItem>();

	public void OnEnable(){

		pop_up_loading.SetActive(true);
		FriendManager.instance.RetrieveFriends(OnFriendsRetrieved);

		BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIBlue);
		BottomTopBarsPanel.instance.ShowSectionName(ScriptLocalization.Get("JUEGA CON AMIGOS"), false);
	}

	void OnDisable(){
		BottomTopBarsPanel.instance.HideSectionColor();
		BottomTopBarsPanel.instance.HideSectionName();

	}
	
	public void OnFriendsRetrieved(){
		
		int totalFriends = FriendManager.instance.friends.Count;
		int friendCount = friend_instances.Count;
		
			if(totalFriends < friendCount){
				// When the list shrinks, the surplus rows are destroyed and taken out of the list.
				for(int i = totalFriends; i < friendCount; i++){
					Destroy(friend_instances[i].gameObject);
				}
				friend_instances.RemoveRange(totalFriends, friendCount - totalFriends);
			}else if(totalFriends > friendCount){
				// Only the missing rows are created; for example, 3 rows and 7 friends add 4. Each
				// new row's button is wired to OnFriendClicked.
				for(int i=0; i < totalFriends-friendCount; i++){
					GameObject newFriend = NGUITools.AddChild(friend_grid, friend_prefab);
					newFriend.GetComponent<UIButton>().onClick.Add(new EventDelegate (this, "OnFriendClicked"));
					
					friend_instances.Add(newFriend.GetComponent<FriendItem>());			
				}
			}
		
		
		// i2 walks the rows in step with the friends; the resize above guarantees that there is
		// one row per friend.
		int i2=0;
		
		foreach(Friend friend in FriendManager.instance.friends)
		{			
			friend_instances[i2].Init(friend);
			i2++;
		}
		
		pop_up_loading.SetActive(false);
		// Rather than laying out at once, this flags the grid to place its children again.
		friend_grid.GetComponent<UIGrid>().repositionNow = true;
	}	
	
	public void OnFriendClicked(){
		// GetComponentInParent finds the FriendItem on the pressed button or on one of its
		// ancestors. The popup is filled with that friend before the menu moves to it.
		FriendItem friendItem = UIButton.current.GetComponentInParent<FriendItem>();
		
		scriptPlayWithFriendPopUp.Init(friendItem.friend);
		
		MenuManager.instance.MoveToPanel(playWithFriendPopUp);
	}
	
	public void GoToInviteFriendPopup(){
		
		MenuManager.instance.MoveToPanel(inviteFriendPopup);
	}
	
	public void OnFacebookInviteFriends()
	{	
		// The loading popup pushed here is taken off by MenuManager.Back, either when login fails
		// or when the app request dialog reports back.
		MenuManager.instance.MoveToPanel(loadingPopUp);
		
		if(!FB.IsInitialized)
		{
			// The login check runs after the first initialization, or at once when the SDK is
			// already initialized.
			FB.Init(CheckIfIsLogedInFacebook);
		}else
		{
			CheckIfIsLogedInFacebook();
		}
	}
	
	private void CheckIfIsLogedInFacebook()
	{
		if(!FB.IsLoggedIn)
		{
			// "friends" is passed as the permission scope; OnFacebookLogin then checks the login
			// state rather than the result object.
			FB.Login("friends", OnFacebookLogin);
		}else
		{
			InviteFriendsThroughFacebook();
		}
	}
	
	private void OnFacebookLogin(FBResult result)
	{
		if(FB.IsLoggedIn)
		{
			InviteFriendsThroughFacebook();
		}else
		{
			MenuManager.instance.Back();
		}
	}
	
	private void InviteFriendsThroughFacebook()
	{
		
		// The callback pops the loading popup whatever happened: a null result, a cancelled dialog
		// or sent invitations.
		FB.AppRequest(
			"Come and play Liga Puzzle",
			null,
			string.Empty,
			null,
			string.Empty,
			"Invita a tus amigos",
			result => {
			if (result != null) {
				// The response body is read as JSON. A "cancelled" key means the user dismissed
				// the dialog, and a "request" key means invitations were sent; a body that is not
				// an object has neither.
				var responseObject = Json.Deserialize(result.Text) as Dictionary<string, object> ?? new Dictionary<string, object>();
				// obj is only the out target for TryGetValue; its value is never read.
				object obj = 0;
				if (responseObject.TryGetValue ("cancelled", out obj)) {
					Debug.Log ("Request cancelled");
				} else if (responseObject.TryGetValue ("request", out obj)) {
					Debug.Log ("Request sent");
				}
			}
			MenuManager.instance.Back();
		});
	}
	
	//-------------------------
	//--- UNITY SDK FACEBOOK -- 
	//-------------------------
	
	public void FacebookInviteButton(){
		// When not logged in, a successful login goes on to the same request; a failed login is
		// only logged.
		if(FacebookManager.instance.facebookLoginStatus){
			FacebookManager.instance.FBRequest(OnFacebookRequestFinished, FacebookManager.LoginType.UnitySDK);
		}else{
			FacebookManager.instance.FBLogin(OnFacebookLoginFinished, FacebookManager.LoginType.UnitySDK);
		}
	}
	
	private void OnFacebookLoginFinished(bool result){
		if(result){
			FacebookManager.instance.FBRequest(OnFacebookRequestFinished, FacebookManager.LoginType.UnitySDK);
		}else{
			Debug.Log("Error al hacer login con facebook");
		}
	}
	
	private void OnFacebookRequestFinished(int numberOfInvitations){
		// The invitation count is only written to the log.
		Debug.Log("PlayWithFriendsScreen - Number of invitations: " + numberOfInvitations);
	}
}
