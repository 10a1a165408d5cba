using System;
using System.Collections.Generic;
using UnityEngine;
using Parse;

public class MatchmakingManager : MonoBehaviour {
	private static bool isRunning = false;
	private const int startingIndex = 0;

// Called at the beginning, it starts the matchmaking
	void Start () {
		// A low frame rate keeps the polling tool from using much CPU while it waits on the
		// server.
		Application.targetFrameRate = 10;
		StartButton();
	}
	
	public void StartButton() {
		Debug.Log("You pressed Start button");
		
		// The static flag lets only one matchmaking chain run across all instances.
		if (!isRunning) {
			DoMatchmaking(startingIndex);
			isRunning = true;
		}
	}
	
// 1st step of Matchmaking. First, it asks for the server for matchmaking
	private void DoMatchmaking(int searchIndex) {
		ParseManager.instance.CallTask("ServerMatchmaking", new Dictionary<string,object> {{"targetIndex",searchIndex}}, OnServerReply, false, 5);
	}

	private System.DateTime lastTime;

// When server has answered, client program checks if there are any errors	
	private void OnServerReply(Dictionary<string, object> dic) {
		int newIndex = 0;
		bool isCreatedMatch = false;
		
		try {
			if (!bool.Parse(dic["faulted"].ToString())) {
				// It is posible that matchRequest was deleted without creating a Match

				isCreatedMatch = bool.Parse(dic["isCreated"].ToString());
				int oldIndex = int.Parse(dic["oldIndex"].ToString());
				
				// After a match is created the search restarts at the earliest request; otherwise
				// it moves on to the next one.
				if (isCreatedMatch) {
					newIndex = startingIndex; // 0: earliest MR
				}
				else {
					newIndex = oldIndex + 1;
				}	
			}
			else {
				Debug.Log( System.DateTime.Now + " - Something has gone wrong");
				newIndex = startingIndex;
			}
		}
		catch (Exception ex) {
			Debug.Log( System.DateTime.Now + " - Exception thrown: " + ex);			
		}
		finally{
			// Runs even after an exception, with newIndex then 0, so the chain never stops.
			DoMatchmaking(newIndex);
		}
	}

		
}
