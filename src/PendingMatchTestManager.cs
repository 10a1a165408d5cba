/*
 * Test panel for answering pending matches on behalf of one team. SelectButton takes a team id
 * from a label, resets the cached list and fetches the team to show its name. SearchButton asks
 * the CheckUserPendingMatches server function for that team's pending matches and lists them with
 * 0-based numbers. Accept and Reject read one of those numbers and send a ReplyPendingMatch call
 * for that match, and each reply triggers a new search so the list is refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;

public class PendingMatchTestManager : MonoBehaviour {
	public GameObject goTeamIdInput;
	public GameObject goLoggedAsLabel;
	public GameObject goPendingMatchesLabel ;
	public GameObject goPetitionNumberInput;
	public GameObject goInfoText;
	/// <summary>
	/// Entries from the last search, each a dictionary whose "match" key holds the pending match
	/// object; the on-screen numbers index into this list.
	/// </summary>
	private List<object> _lPendingMatchList;
	
	private string teamId = string.Empty;

// Button select teamId
	public void SelectButton()
	{
		UILabel lb = goTeamIdInput.GetComponent<UILabel>();
		teamId = lb.text;
		// Empty list of pending matches.
		_lPendingMatchList = new List<object>();
		goInfoText.GetComponent<UILabel>().text = string.Empty;
		// Call server to obtain TeamName
		StartCoroutine( GetTeam(teamId, OnTeamReceived));
	}

	/// <summary>
	/// Polls the query task once per frame so the fetch does not block the frame loop, then hands
	/// the result to the callback.
	/// </summary>
	IEnumerator GetTeam(string teamid, System.Action<ParseObject> callback)
	{
		var query = ParseObject.GetQuery("Team");
		var t =  query.GetAsync(teamid);
		while(!t.IsCompleted)
			yield return null;
		callback(t.Result);
	}

	void OnTeamReceived( ParseObject team )
	{
		string name = team.Get<string>("name");
		// Display name of the team
		goLoggedAsLabel.GetComponent<UILabel>().text = name;
	}

// Search button: call the server for check PendingMatch list for the selected team
	public void SearchButton()
	{
		// Params.
		Dictionary<string,object> param = new Dictionary<string, object>();
		param.Add("teamId", teamId);

		// Call server
		ParseManager.instance.CallTask("CheckUserPendingMatches", param, OnPendingMatchesFound,false,5);
	}

	/// <summary>
	/// Expects "faulted" as text parseable to a bool; when it is false, "matches" must be a list of
	/// dictionaries whose "match" object has team1 and team2 pointers.
	/// </summary>
	void OnPendingMatchesFound( Dictionary<string,object> t )
	{
		if( !bool.Parse( t["faulted"].ToString()))
		{
			_lPendingMatchList = new List<object>( t["matches"] as List<object> );

			// Cleare text
			goInfoText.GetComponent<UILabel>().text = string.Empty;
			// Display info in text panel
			int index = 0;
			// Each line starts with its list position, e.g. the third match is written as "2.
			// Match: ...", which is the number a user types before pressing Accept or Reject.
			foreach( object o in _lPendingMatchList)
			{
				Dictionary<string, object> dic = o as Dictionary<string, object>;

				ParseObject pendingMatch = dic["match"] as ParseObject;
				goInfoText.GetComponent<UILabel>().text +=( index + ". Match: "+ pendingMatch.ObjectId + 
				                                                        " | Team1: " + pendingMatch.Get<ParseObject>("team1").ObjectId + 
				                                                        " | Team 2: " + pendingMatch.Get<ParseObject>("team2").ObjectId + "\n");
				index ++;
			}
			goPendingMatchesLabel.GetComponent<UILabel>().text = ("There are "+ _lPendingMatchList.Count + " PendingMatches");
		}
		else
		{
			Debug.Log( "OnPendingMatches not completed");
		}
	}

// Accept and reject Buttons.
	public void AcceptButton()
	{
		string index = goPetitionNumberInput.GetComponent<UILabel>().text;
		// Rejects an empty team, an empty or non-numeric index, and any index outside the listed
		// matches.
		int number;
		if( teamId == string.Empty | index == string.Empty || !int.TryParse(index, out number) || int.Parse(index) < 0 || int.Parse(index) >= _lPendingMatchList.Count)
			return;
		// Get matchId
		ParseObject matchId = (_lPendingMatchList[int.Parse(index)] as Dictionary<string,object>)["match"] as ParseObject;
		Debug.Log("Accept button: " + matchId.ObjectId + " | " + teamId);
		// Call server
		Dictionary<string,object> param = new Dictionary<string, object>();
		param.Add("pendingMatchId", matchId.ObjectId);
		param.Add("teamId", teamId);
		// Accept and Reject send the same ReplyPendingMatch call; only this flag differs.
		param.Add("boolAccepted", true);
		ParseManager.instance.CallTask("ReplyPendingMatch", param, OnServerReply,false,5);
	}

	public void RejectButton()
	{
		string index = goPetitionNumberInput.GetComponent<UILabel>().text;
		int number;
		if( teamId == string.Empty | index == string.Empty || !int.TryParse(index, out number) || int.Parse(index) < 0 || int.Parse(index) >= _lPendingMatchList.Count)
			return;
		// Get matchId
		ParseObject matchId = (_lPendingMatchList[int.Parse(index)] as Dictionary<string,object>)["match"] as ParseObject;
		Debug.Log("Reject button: " + matchId.ObjectId + " | " + teamId);
		// Call server
		Dictionary<string,object> param = new Dictionary<string, object>();
		param.Add("pendingMatchId", matchId.ObjectId);
		param.Add("teamId", teamId);
		param.Add("boolAccepted", false);
		ParseManager.instance.CallTask("ReplyPendingMatch", param, OnServerReply,false,5);
	}

	/// <summary>
	/// The reply content is ignored; searching again reloads the list, so numbers shown before the
	/// reply no longer apply.
	/// </summary>
	void OnServerReply(Dictionary<string, object> t)
	{
		SearchButton();
	}

}
