using UnityEngine;

/// <summary>
/// A friend picked from the friends list: challenge them (line-up first, then the invitation is
/// sent by StartPvPMatchPopUp) or look at their profile.
/// </summary>
public class PlayWithFriendPopUp : MonoBehaviour
{
	public FriendItem friendItem;
	public CustomPanel panelFriendProfile;

	private Friend friend;

	public void Init(Friend friend)
	{
		this.friend = friend;
		friendItem.Init(friend);
	}

	public void OnPlayClicked()
	{
		StartPvPMatchPopUp.instance.invitedFriend = friend;
		PrematchScreen.instance.currentState = PrematchScreen.State.FriendInvitePvPMatch;
		MenuManager.instance.MoveToPanel(PrematchScreen.instance.GetComponent<CustomPanel>());
	}

	public void OnProfileClicked()
	{
		panelFriendProfile.GetComponent<FriendProfileScreen>().Init(friend);
		MenuManager.instance.MoveToPanel(panelFriendProfile);
	}
}
