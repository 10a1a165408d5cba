using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;

/// <summary>
/// Test tool that writes MatchRequest rows for random teams, once in batches of ten or on a
/// repeating timer.
/// </summary>
public class AutomaticMatchRequests : MonoBehaviour {
	public GameObject goLoopState;
	public GameObject goLoopFrequency;
	
	private int randomNum;
	private static bool isRunning = false;
	
	private List<ParseObject> teamsList = new List<ParseObject>();
	
	private int loopFreq = 1;
	
// Function called when matchmaker is opened. Gets all teams from Parse.
	void Start () {
		ParseManager.instance.GetParseClass("Team", OnTeamsReceived);
		changeLoopFrequencyLabel(loopFreq);
	}
	
	private void OnTeamsReceived(IEnumerable<ParseObject> parseobjects) {
		teamsList = new List<ParseObject>(parseobjects);
	}
	
// Creates 10 new MatchRequests, each one from a random team.
	public void Create10MatchRequestsButton() {
		Debug.Log("You are going to create 10 MatchRequests");
		if (teamsList.Count == 0) {
			Debug.Log("WARNING: There are not teams");
			return;
		}
		
		for (int i = 0; i < 10; i++) {
			randomNum = UnityEngine.Random.Range(0, teamsList.Count);
			// The match type comes from the random index parity: an even index gives 1, an odd one
			// gives 2.
			CreateMatchRequest(teamsList[randomNum], DateTime.UtcNow, randomNum%2+1);
		}
	}
	
// Starts to create MatchRequests continuously. (freq: 1-10 req/sec)
	public void CreateMatchRequestsLoopButton() {
		Debug.Log("You are going to create a lot of new MatchRequests");
		if (teamsList.Count == 0) {
			Debug.Log("WARNING: There are not teams");
			return;
		}
		
		// If Matchmaking was working, it is stopped
		CancelInvoke("CreateMatchRequestsInLoop");
		// The interval is the inverse of the rate: 4 req/sec repeats every 0.25 seconds.
		InvokeRepeating("CreateMatchRequestsInLoop", 0.0f, 1.0f/loopFreq);
		changeLoopStateLabel("State: Running");
	}
	
// Stops the loop of MatchRequest generation.
	public void StopCreatingMatchRequestsButton() {
		Debug.Log("You pressed Stop button");
		CancelInvoke("CreateMatchRequestsInLoop");
		changeLoopStateLabel("State: Stopped");
	}
	
// Increases loop frequency in maximun 10 times per second.
	public void IncreaseLoopFreq() {
		// A rate change only applies the next time the loop is started.
		loopFreq = Mathf.Min(loopFreq+1,10);
		changeLoopFrequencyLabel(loopFreq);
	}
	
// Decreases loop frequency in minimun 1 time per second.
	public void DecreaseLoopFreq() {
		loopFreq = Mathf.Max(loopFreq-1,1);
		changeLoopFrequencyLabel(loopFreq);
	}
		
	
// Change text in goLoopState label
	private void changeLoopStateLabel(string newText) {
		if (goLoopState != null && goLoopState.GetComponent<UILabel>() != null) {
			goLoopState.GetComponent<UILabel>().text = newText;
		}
	}
	
// Change text in goLoopFrequency label
	private void changeLoopFrequencyLabel(int freq) {
		if (goLoopFrequency != null && goLoopFrequency.GetComponent<UILabel>() != null) {
			goLoopFrequency.GetComponent<UILabel>().text = freq + "\nreq/sec";
		}
	}
	
	
// Creates a new MatchRequest from a random team
	private void CreateMatchRequestsInLoop() {
		randomNum = UnityEngine.Random.Range(0, teamsList.Count);
		CreateMatchRequest(teamsList[randomNum], DateTime.UtcNow, randomNum%2+1);
	}
	
// Creates a new MatchRequest from a team and saves in Parse
	private void CreateMatchRequest(ParseObject team, System.DateTime date, int matchType) {
		ParseObject matchRequest = new ParseObject("MatchRequest");
		matchRequest["requesterTeam"] = ParseObject.CreateWithoutData("Team", team.ObjectId);
		matchRequest["matchType"] = matchType;
		matchRequest["requestDate"] = date;
		matchRequest["alignmentTeam"] = new Dictionary<string, object>(); // Empty dictionary
		matchRequest["matchDuration"] = UnityEngine.Random.Range(1, 4)*5; // 5, 10 or 15 minutes.

		// The save is not awaited; failures go unreported.
		matchRequest.SaveAsync();
	}
}
