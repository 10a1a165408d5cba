/*
 * Shows one incoming Facebook request row and routes its buttons to FacebookRequestsManager. Init
 * reads the action field to decide whether the row is a friend asking for help or a reply that
 * brings help. RefreshGUI then fills the name, message, gift icon and avatar and shows the
 * matching button set. AcceptButton answers a request or redeems a reply, and DeleteButton removes
 * either; both log an analytics event.
 */
using UnityEngine;

public class FBRequestItem : MonoBehaviour 
{
	public RequestType requestType;
	public enum RequestType 
	{ 
		FRIEND_REQUEST, 
		FRIEND_REPLY 
	}
	
	public PuzzleFacebookRequest pfr;
	
	public UILabel userLabel, messageLabel;
	public UISprite requestGiftSprite;
	public UITexture friendAvatarTexture;
	
	public System.Action OnDeleteButtonPressed;
	
	public GameObject requestButtons, replyButtons;
	
	public void Init (PuzzleFacebookRequest pfr)
	{
		this.pfr = pfr;
		Debug.Log("FBRequestItem - Init: " + pfr.data["action"].ToString());
		// Only the exact action "REQUEST" makes a request row; any other action value is treated
		// as a reply.
		requestType = (pfr.data["action"].ToString() == "REQUEST") ? RequestType.FRIEND_REQUEST : RequestType.FRIEND_REPLY;
		
		// Clears any delete handler set earlier, so callers must assign OnDeleteButtonPressed
		// after Init.
		OnDeleteButtonPressed = null;
		RefreshGUI();
		
	}
	
	public void RefreshGUI ()
	{
		if(requestType == RequestType.FRIEND_REQUEST)
		{
			// Names longer than 14 characters are cut to their first 13 plus "...", so a
			// 20-character name shows as 16 characters.
			userLabel.text = (pfr.from["name"].Length > 14) ? pfr.from["name"].Substring(0, 13).ToUpper()+"..." : pfr.from["name"].ToUpper();
			messageLabel.text = I2.Loc.ScriptLocalization.Get("facebook_needsHelp");
			requestGiftSprite.spriteName =  GetSpriteNameForItemId(pfr.data["item"].ToString());
			// A new material is created on each refresh; the avatar comes from the manager's
			// table, keyed by the sender's id.
			friendAvatarTexture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			friendAvatarTexture.material.mainTexture = FacebookRequestsManager.instance.friendsAvatar[pfr.from["id"]];
			requestButtons.SetActive(true);
			replyButtons.SetActive(false);
		}
		else if (requestType == RequestType.FRIEND_REPLY)
		{
			userLabel.text = (pfr.from["name"].Length > 14) ? pfr.from["name"].Substring(0, 13).ToUpper()+"..." : pfr.from["name"].ToUpper();
			messageLabel.text = I2.Loc.ScriptLocalization.Get("facebook_HelpReceived");
			requestGiftSprite.spriteName =  GetSpriteNameForItemId(pfr.data["item"].ToString());
			friendAvatarTexture.material = new Material(Shader.Find("Unlit/Transparent Colored"));
			friendAvatarTexture.material.mainTexture = FacebookRequestsManager.instance.friendsAvatar[pfr.from["id"]];	
			requestButtons.SetActive(false);
			replyButtons.SetActive(true);
			// The first UIButton under the reply buttons is enabled only while the team has
			// replies left today.
			replyButtons.transform.GetComponentInChildren<UIButton>().isEnabled = (PlayerManager.instance.userTeam.todayRemainingFBReplies > 0);
		}
		else
		{
            Debug.Log("Request failed");
			Destroy(this.gameObject);
		}
	}
	
	/// <summary>
	/// Maps the four isotonic item ids to their icon names; any other id gets "all".
	/// </summary>
	public string GetSpriteNameForItemId(string itemId)
	{
		switch(itemId){
		
		case "bronze_isotonic":
			return "Isotonic1";

		case "silver_isotonic":
			return "Isotonic2";

		case "gold_isotonic":
			return "Isotonic3";

		case "platinum_isotonic":
			return "Isotonic4";

		default:
			return "all";
		}
	}
	
	public void AcceptButton ()
	{
		if(requestType == RequestType.FRIEND_REQUEST)
		{
			FacebookRequestsManager.instance.ReplyToRequest(pfr);
            // The analytics value records the item tier, from 1 for bronze to 4 for platinum;
            // other item ids log nothing.
            switch (pfr.data["item"].ToString())
            {
                case "bronze_isotonic":
                    GoogleAnalyticsManager.Instance.LogEvent("Facebook", "FBRequests", "Accepted", 1);
                    break;

                case "silver_isotonic":
                    GoogleAnalyticsManager.Instance.LogEvent("Facebook", "FBRequests", "Accepted", 2);
                    break;

                case "gold_isotonic":
                    GoogleAnalyticsManager.Instance.LogEvent("Facebook", "FBRequests", "Accepted", 3);
                    break;

                case "platinum_isotonic":
                    GoogleAnalyticsManager.Instance.LogEvent("Facebook", "FBRequests", "Accepted", 4);
                    break;
            }
        }
		else if (requestType == RequestType.FRIEND_REPLY)
		{
			FacebookRequestsManager.instance.RedeemReply(pfr);
            GoogleAnalyticsManager.Instance.LogEvent("Facebook", "FBRequests", "Redeemed", 0);
        }
	}
	
	/// <summary>
	/// Deletes through the manager, then logs, then notifies the listener if one is set.
	/// </summary>
	public void DeleteButton ()
	{
		FacebookRequestsManager.instance.DeleteRequestOrReply(pfr);
        GoogleAnalyticsManager.Instance.LogEvent("Facebook", "FBRequests", "Declined", 0);
        if (OnDeleteButtonPressed != null)
			OnDeleteButtonPressed();
	}
}
