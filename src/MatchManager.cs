/*
 * Runs singleplayer (PvE) and PvP matches against Parse cloud functions and queries, and keeps the
 * match in play plus the per-turn scoring counters. Public entry points start coroutines or fire
 * CallTask requests. Their results come back as dictionaries with a "faulted" flag, and every
 * On-prefixed handler checks that flag before it updates GameManager, the score HUD or
 * PlayerManager. State is shared through fields: match for PvE, currentPvPMatch for PvP, combines
 * for the turn's combos, and stored callbacks that later responses invoke. SaveMatchTurn reads
 * combines, pvpPoints and goalkeeperPvPShield as they stand, and clears or zeroes them once they
 * are in the request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;
using System.Threading.Tasks;
using Enums;

public class MatchManager : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake to run. Any later copy destroys its own GameObject instead, so every
	/// caller reaches this one object.
	/// </summary>
	public static MatchManager instance;
	public ParseObject parseObjectMatch;
	/// <summary>
	/// The PvE match set by _CreateNewPvEMatch and GetMatchCallback. GetMatchCallback sets it to
	/// null when its query finds no rows, and singleplayer SaveMatchTurn sends its ObjectId.
	/// </summary>
	public MatchParseClass match;
	/// <summary>
	/// Stays null until a CheckUserPvPMatches response succeeds.
	/// </summary>
	public List<ParseObject> pvpMatches;
	/// <summary>
	/// Both request lists are cleared and refilled only by a successful _CheckUserMatchRequests. If
	/// that response has completed false, they are left empty.
	/// </summary>
	public List<ParseObject> requestMatches =  new List<ParseObject>();
	public List<ParseObject> friendRequestMatches =  new List<ParseObject>();
	/// <summary>
	/// Combos made this turn. SaveMatchTurn tallies each one into the match counters, sends them on
	/// the PvP path, and then empties the list.
	/// </summary>
	public List<Combine> combines = new List<Combine>();
	public List<Combine> opponentCombines = new List<Combine>();
	/// <summary>
	/// Holds a PvPMatchParseClass under the "match" key. SaveMatchTurn reads it, and the save and
	/// end handlers replace that entry before passing the whole dictionary to SetMultiPlayerMatch.
	/// It must be set before any PvP save or end.
	/// </summary>
	public Dictionary<string, object> currentPvPMatch;

	/// <summary>
	/// Stored because the query result arrives later in GetMatchCallback, which then hands the
	/// found match to this callback.
	/// </summary>
	private Action<Match> getMatchWithStatusCallback;
	private Action<Match> createNewMatchCallback;
	/// <summary>
	/// Run by OnPvPMatchesReceived after pvpMatches is refilled. GetPvPMatches and
	/// RefreshCurrentPvPMatch overwrite it whenever they are given a non-null callback.
	/// </summary>
	private Action pvpMatchesReceivedCallback;
	private Action pendingMatchesReceivedCallback;
	private Action pvpMatchRefreshedCallback;
	private Action<bool> hasMatchInProgressCallback;

	public int points;
	public int IApoints;
	/// <summary>
	/// Built up during a PvP turn. SaveMatchTurn adds it to the request and then resets it to 0.
	/// </summary>
	public int pvpPoints;
	public int goalkeeperPvPShield;

	/// <summary>
	/// Every combo counter is reset to zero by _CreateNewPvEMatch and GetMatchUninitialized.
	/// </summary>
	public int combosx3;
	public int combosx4;
	public int combosx5;
	public int combosxSquarex2;
	public int combosxSquarex3;
	public int combosxT;
	public int combosxL;

	/// <summary>
	/// SaveMatchTurn branches on this value: tutorial saves nothing, singleplayer uses the PvE
	/// cloud call, and every other value takes the PvP path.
	/// </summary>
	public MatchType matchType;




	public enum MatchType
	{
		singleplayer,
		multiplayer_friendly,
		multiplayer_official,
		tutorial,
		multiplayer_fast_friendly,
		multiplayer_fast_official,
	}

	

	// Use this for initialization
	void Awake () {
		// A later copy destroys its whole GameObject and returns before assigning itself, so the
		// first instance stays the shared one.
		if (instance != null) {
			Destroy (this.gameObject);
			return;
		} else {
			instance = this;
		}
	}

	/// <summary>
	/// The callback gets the new Match right after the first cloud call, before the team players
	/// are fetched.
	/// </summary>
	public void CreateNewPvEMatch(Dictionary<string, object> param, Action<Match> callback) {
		StartCoroutine(_CreateNewPvEMatch(param, callback));
	}

	private IEnumerator _CreateNewPvEMatch(Dictionary<string, object> param, Action<Match> callback) {

		// Bot opponents are generated before the cloud call. The resulting dictionary is sent
		// afterwards as objectIDs to GetPvETeamPlayers.
		Dictionary<string, object> playersForLastMatch = BotManager.Instance.GenerateNextMatch(6);
		Dictionary<string,object> cloudResults = new Dictionary<string, object>();
		// CallTaskCoroutine fills cloudResults in place. The coroutine waits here until "faulted"
		// is set and, on success, "ongoingMatch" as well.
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("GetOrCreatePvEMatch", param, cloudResults));

		// On a fault the error is sent to LogManager and the coroutine stops there. The callback
		// never runs, and the counters and team players keep their old values.
		if(!bool.Parse(cloudResults["faulted"].ToString())) {
			MatchParseClass newMatch = new MatchParseClass(cloudResults["ongoingMatch"] as ParseObject);
			match = newMatch;
			// The menu starts the match too, before the match scene (and its GameManager) exists.
			if(GameManager.Instance != null) {
				GameManager.Instance.currentMatch = new Match(newMatch);
			}

		} else {
			LogManager.Instance.SendError(cloudResults);
			yield break;
		}

		if(callback != null) {
			// A new Match wrapper is built from the stored match, separate from the one handed to
			// GameManager above.
			callback(new Match(match));
		}

		if(GameManager.Instance != null) {
			// The input object is raised by 89.8 units from wherever it currently is. Because the
			// offset is added rather than set, each call in the same scene raises it again.
			GameManager.Instance.cameraGame.orthographicSize = 211.5f;
			GameManager.Instance.input.transform.position = new Vector3(
				GameManager.Instance.input.transform.position.x,
				GameManager.Instance.input.transform.position.y + 89.8f,
				GameManager.Instance.input.transform.position.z
			);
		}

		// The score and combo counters restart only after the callback has already run.
		points = 0;
		IApoints = 0;

		combosx3 = 0;
		combosx4 = 0;
		combosx5 = 0;
		combosxSquarex2 = 0;
		combosxSquarex3 = 0;
		combosxT = 0;
		combosxL = 0;

		Dictionary<string, object> playersParams = new Dictionary<string, object>();
		playersParams.Add("objectIDs", playersForLastMatch);

		// match is the one assigned above, so the fetched players are tied to the match just
		// created or resumed.
		playersParams.Add("matchId", match.ObjectId);

		Dictionary <string, object> playersResult = new Dictionary<string, object>();

		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("GetPvETeamPlayers", playersParams, playersResult, true));

		// On a fault, pveTeamPlayersPT keeps its previous value and nothing is logged.
		if(!bool.Parse(playersResult["faulted"].ToString())) {
			 
			PlayerManager.instance.pveTeamPlayersPT = playersResult["players"] as Dictionary<string, object>;
			 
		}
	}

	/// <summary>
	/// Looks up an open PvE match in the player's current league without creating one. The answer
	/// arrives later through GetMatchCallback, and a null callback keeps the one stored by an
	/// earlier call.
	/// </summary>
	public void GetMatchUninitialized(Action<Match> callback) {
		if(callback != null) {
			getMatchWithStatusCallback = callback;
		}

		
		points = 0;
		IApoints = 0;

		combosx3 = 0;
		combosx4 = 0;
		combosx5 = 0;
		combosxSquarex2 = 0;
		combosxSquarex3 = 0;
		combosxT = 0;
		combosxL = 0;

		//Obtém últimas partidas onde o EndDate ainda não foi definido (undefined)
		ParseQuery<ParseObject> query = ParseManager.instance.GetQueryForClass("Match")
			.WhereDoesNotExist("endDate")
			.WhereEqualTo("PvEleague",  ParseObject.CreateWithoutData("PvE_League", LeagueManager.instance.newPvELeague.ObjectId));
		
		// GetMatchCallback receives the rows, keeps the last one, and calls the stored callback.
		ParseManager.instance.DoFindQuery (query, GetMatchCallback);
	}

	//Preenche com os dados iniciais de uma partida de treino
	public Match GetTutorialMatch() {
		return Match.CreateTutorialMatch();
	}

	/// <summary>
	/// The CheckUserPvPMatches response goes to OnPvPMatchesReceived, which refills pvpMatches and
	/// runs the stored callback only on success.
	/// </summary>
	public void GetPvPMatches(string teamId, Action callback) {
		if(callback != null) {
			// As in GetMatchUninitialized, a null callback leaves the earlier one in place.
			pvpMatchesReceivedCallback = callback;
		}

		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("teamId", teamId);
		ParseManager.instance.CallTask("CheckUserPvPMatches", param, OnPvPMatchesReceived);
	}

	/// <summary>
	/// The result goes to callback as true when at least one matching row exists.
	/// </summary>
	public void HasMatchInProgress(Action<bool> callback) {
		StartCoroutine(_HasMatchInProgress(callback));
	}

	/// <summary>
	/// hasScored is sent only when hasShoot is true, so a turn without a shot carries no hasScored
	/// key at all.
	/// </summary>
	public void SaveMatchTurn(bool hasShoot = false, bool hasScored = false, bool hasShootBonus = false) {
		if (matchType == MatchType.tutorial) {
			return;
		}
		Dictionary<string,object> matchParams = new Dictionary<string, object>();
		IList<object> combinesParams = new List<object>();

		// Every combine is tallied into the local counters before the list is cleared. This also
		// happens in singleplayer, even though combinesParams is only sent on the PvP path.
		foreach (Combine combine in combines) {
			combinesParams.Add(combine.ToDictionary());
			AddMyCombines(combine);
		}
		Debug.Log("SaveMatchTurn - combines (count): " + combines.Count);
		// Because the list is cleared here, a second call in the same turn sends an empty combines
		// list.
		combines.Clear ();
		
		if(matchType == MatchType.singleplayer) {
			matchParams.Add("matchid", match.ObjectId);
			matchParams.Add("myGoals", GameManager.Instance.currentMatch.myTeamGoals);
			matchParams.Add("IAgoals", GameManager.Instance.currentMatch.opponentTeamGoals);
			matchParams.Add("ballPosition", GameManager.Instance.currentMatch.ballPosition);
			matchParams.Add("points", GameManager.Instance.currentMatch.myTeamPoints);
			matchParams.Add("IApoints", GameManager.Instance.currentMatch.opponentTeamPoints);
			// Singleplayer always sends turn 0. The reply goes to OnSaveMatchTurn, which ends the
			// match on success.
			matchParams.Add("turn", 0);
			matchParams.Add("team", GameManager.Instance.currentMatch.myTeam.name);

			ParseManager.instance.CallTask("SaveMatchTurn", matchParams, OnSaveMatchTurn, true);


		} else {
			// Every type other than tutorial and singleplayer lands here, so currentPvPMatch must
			// already hold a PvPMatchParseClass under "match".
			matchParams.Add("matchId", (currentPvPMatch["match"] as PvPMatchParseClass).ObjectId);
			matchParams.Add("teamId", GameManager.Instance.currentMatch.myTeam.objectId);
			matchParams.Add("combines", combinesParams);
			matchParams.Add("puzzle", LevelManager.Instance.GetPuzzle());
			matchParams.Add("points", pvpPoints);
			// The int is boxed into the dictionary when added, so resetting the field afterwards
			// does not change the value sent.
			pvpPoints = 0;

			matchParams.Add("goalkeeperShield", goalkeeperPvPShield);
			goalkeeperPvPShield = 0;

			// Sends the stored DeviceNumber, or 0 if none was ever saved. OnSavePvPMatchTurn shows
			// UserLockPopup when the reply carries failCode 1.
			matchParams.Add("userLockedId", PlayerPrefs.GetInt("DeviceNumber"));

			matchParams.Add("hasGotShootBonus", hasShootBonus);
			matchParams.Add("shootBonusPoints", LevelManager.Instance.pointsInTurn);
			if(hasShoot) {
				matchParams.Add("hasScored",hasScored);
			}

			Debug.Log ("Let's save my turn");

			ParseManager.instance.CallTask("SavePvPMatchTurn", matchParams, OnSavePvPMatchTurn, true);
		}
	}

	/// <summary>
	/// Maps each combo shape to a bucket key in myCombinesDic. For example, vertical4 or square2
	/// add one to "x4", every L and T shape adds to "x7", and square3 adds to "x15". Types not
	/// listed change nothing, and each key must already exist in the dictionary.
	/// </summary>
	public void AddMyCombines(Combine c) {
		switch(c.combineType) {
		case Combine.CombineType.horizontal3 :
		case Combine.CombineType.vertical3 :
			GameManager.Instance.currentMatch.myCombinesDic["x3"]++;
			break;
		case Combine.CombineType.horizontal4 :
		case Combine.CombineType.vertical4 :
		case Combine.CombineType.square2:
			GameManager.Instance.currentMatch.myCombinesDic["x4"]++;
			break;
		case Combine.CombineType.horizontal5 :
		case Combine.CombineType.vertical5 :
			GameManager.Instance.currentMatch.myCombinesDic["x5"]++;
			break;
		case Combine.CombineType.horizontal6 :
			GameManager.Instance.currentMatch.myCombinesDic["x6"]++;
			break;
		case Combine.CombineType.lcombine1 :
		case Combine.CombineType.lcombine2 :
		case Combine.CombineType.lcombine3 :
		case Combine.CombineType.lcombine4 :
		case Combine.CombineType.tcombine1 :
		case Combine.CombineType.tcombine2 :
		case Combine.CombineType.tcombine3 :
		case Combine.CombineType.tcombine4 :
			GameManager.Instance.currentMatch.myCombinesDic["x7"]++;
			break;
		case Combine.CombineType.laligacombine :
			GameManager.Instance.currentMatch.myCombinesDic["x10"]++;
			break;
		case Combine.CombineType.square3 :
			GameManager.Instance.currentMatch.myCombinesDic["x15"]++;
			break;
		}
	}

	/// <summary>
	/// Uses the same bucket mapping as AddMyCombines but counts into opponentCombinesDic. Keep the
	/// two switches matching when a combine type is added.
	/// </summary>
	public void AddOpponentCombines(Combine c) {
		switch(c.combineType) {
		case Combine.CombineType.horizontal3 :
		case Combine.CombineType.vertical3 :
			GameManager.Instance.currentMatch.opponentCombinesDic["x3"]++;
			break;
		case Combine.CombineType.horizontal4 :
		case Combine.CombineType.vertical4 :
		case Combine.CombineType.square2:
			GameManager.Instance.currentMatch.opponentCombinesDic["x4"]++;
			break;
		case Combine.CombineType.horizontal5 :
		case Combine.CombineType.vertical5 :
			GameManager.Instance.currentMatch.opponentCombinesDic["x5"]++;
			break;
		case Combine.CombineType.horizontal6 :
			GameManager.Instance.currentMatch.opponentCombinesDic["x6"]++;
			break;
		case Combine.CombineType.lcombine1 :
		case Combine.CombineType.lcombine2 :
		case Combine.CombineType.lcombine3 :
		case Combine.CombineType.lcombine4 :
		case Combine.CombineType.tcombine1 :
		case Combine.CombineType.tcombine2 :
		case Combine.CombineType.tcombine3 :
		case Combine.CombineType.tcombine4 :
			GameManager.Instance.currentMatch.opponentCombinesDic["x7"]++;
			break;
		case Combine.CombineType.laligacombine :
			GameManager.Instance.currentMatch.opponentCombinesDic["x10"]++;
			break;
		case Combine.CombineType.square3 :
			GameManager.Instance.currentMatch.opponentCombinesDic["x15"]++;
			break;
		}
	}

	/// <summary>
	/// Starts the coroutine that reloads pvpMatches, caches the opponents' PlayerTeam objects, and
	/// refreshes the players.
	/// </summary>
	public void CheckUserPvPMatches(string team_id, Action callback)
	{
		StartCoroutine(_CheckUserPvPMatches(team_id, callback));
	}

	public IEnumerator _CheckUserPvPMatches(string team_id, Action callback)
	{
		Dictionary<string,object> data = new Dictionary<string, object>();
		Dictionary<string,object> results = new Dictionary<string, object>();

		data.Add("teamId",team_id);
		// Sends the same device number that SaveMatchTurn passes as userLockedId.
		data.Add("userLockedId", PlayerPrefs.GetInt("DeviceNumber"));

		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("CheckUserPvPMatches",data,results));

		if(!bool.Parse(results["faulted"].ToString()))
		{
			List<string> playerTeamsToRetrieve = new List<string>();

			// pvpMatches is replaced here, not appended to, as in OnPvPMatchesReceived.
			var matches = results["matches"] as List<object>;
			pvpMatches = new List<ParseObject>();

			foreach(var match in matches)
			{
				var match_po = match as ParseObject;
				pvpMatches.Add(match_po);

				Dictionary<string, object> players;

				// The opponent is whichever side is not the user's team: if team1 is ours, team2's
				// alignment is read, otherwise team1's. Each alignment value, as a string, is a
				// PlayerTeam objectId.
				if(match_po.Get<ParseObject>("team1").ObjectId == PlayerManager.instance.userTeam.ObjectId)
					players = match_po.Get<Dictionary<string, object>>("alignmentTeam2PT");
				else
					players = match_po.Get<Dictionary<string, object>>("alignmentTeam1PT");

				foreach(string key in players.Keys)
				{
					// Ids are gathered from every match without removing duplicates.
					playerTeamsToRetrieve.Add(players[key].ToString());
				}
			}

			if(playerTeamsToRetrieve.Count > 0)
			{
					Debug.Log("Retrieving other player PlayerTeams");

					ParseQuery<ParseObject> query = ParseObject.GetQuery("PlayerTeam");
					query = query.WhereContainedIn("objectId", playerTeamsToRetrieve);

					List<ParseObject> results2 = new List<ParseObject>();

					yield return StartCoroutine(ParseManager.instance.DoFindQueryCoroutine(query,results2));

					foreach(var pt_po in results2)
					{
						// The new object is discarded, so only the constructor's own effects
						// matter here.
						new PlayerTeamParseClass(pt_po);
					}
			}
		}

		// Players are updated and the callback runs whether or not the cloud call faulted.
		yield return PlayerManager.instance._UpdatePlayers();

		if(callback != null)
		{
			callback();
		}

	}

	public void CheckUserPvPFastMatches(string team_id, Action callback)
	{
		StartCoroutine(_CheckUserPvPFastMatches(team_id, callback));
	}

	public IEnumerator _CheckUserPvPFastMatches(string team_id, Action callback)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		Dictionary<string, object> results = new Dictionary<string, object>();

		data.Add("teamId", team_id);
		data.Add("userLockedId", PlayerPrefs.GetInt("DeviceNumber"));

		// Unlike _CheckUserPvPMatches, this coroutine never reads the results. Only the player
		// refresh and the callback follow the call.
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("CheckUserPvPFastMatches", data, results));

		yield return StartCoroutine(PlayerManager.instance._UpdatePlayers());

		if (callback != null) {
			callback ();
		}
	}

	public void CheckUserMatchRequests(Action callback)
	{
		StartCoroutine(_CheckUserMatchRequests (callback));
	}

	public IEnumerator _CheckUserMatchRequests(Action callback)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		Dictionary<string, object> results = new Dictionary<string, object>();
		yield return StartCoroutine (ParseManager.instance.CallTaskCoroutine ("GetUserMatchRequests", data, results));
		// Every returned key and value is logged before the fault check.
		foreach(string key in results.Keys) {
			Debug.Log(key + ": " + results[key].ToString());
		}
		if (!bool.Parse(results["faulted"].ToString())) {

			requestMatches.Clear ();
			friendRequestMatches.Clear ();
			List<string> playerTeamsToRetrieve = new List<string>();

			// When completed is false, both lists stay empty after the clears above and no
			// PlayerTeams are fetched.
			bool completed = bool.Parse(results["completed"].ToString());
			if (completed) {


				var requests = results ["matchRequests"] as List<object>;
				foreach (var request in requests) {
					requestMatches.Add (request as ParseObject);
				}

				var friendRequests = results ["friendMatchRequests"] as List<object>;
				foreach (var friendRequest in friendRequests) {
					friendRequestMatches.Add (friendRequest as ParseObject);

					Dictionary<string, object> friendAlignmnet = (friendRequest as ParseObject).Get<Dictionary<string,object>> ("requesterAlignmentPT");
					foreach (string playerKey in friendAlignmnet.Keys) {
						Debug.Log(friendAlignmnet[playerKey].ToString());
						// Only ids not yet in ParseClass.loadedParseObjects are queried, so teams
						// already cached need no fetch. Plain match requests are not scanned; only
						// the friend requests' requesterAlignmentPT is.
						if(!ParseClass.loadedParseObjects.ContainsKey(friendAlignmnet[playerKey].ToString())) {
							Debug.Log("nor downloaded");
							playerTeamsToRetrieve.Add(friendAlignmnet[playerKey].ToString());
						}
					}
				}
			}

			if(playerTeamsToRetrieve.Count > 0)
			{
				Debug.Log("Retrieving other player PlayerTeams");

				ParseQuery<ParseObject> query = ParseObject.GetQuery("PlayerTeam");
				query = query.WhereContainedIn("objectId", playerTeamsToRetrieve);

				List<ParseObject> results2 = new List<ParseObject> ();

				yield return StartCoroutine (ParseManager.instance.DoFindQueryCoroutine (query, results2));

				foreach(var pt_po in results2)
				{
					new PlayerTeamParseClass(pt_po);
				}
			}


		}

		// The callback runs after a faulted call as well as after a successful one.
		if(callback != null) {
			callback();
		}
	}

	public void RefreshCurrentPvPMatch(Action callback) {
		// The call does nothing while refreshingMatchLock is held or opponent points are being
		// given.
		if(!GameManager.Instance.refreshingMatchLock && !GameManager.Instance.givingOpponentPoints) {
			GameManager.Instance.refreshingMatchLock = true;

			if(callback != null) {
				pvpMatchesReceivedCallback = callback;
			}

			if(GameManager.Instance.currentMatch == null || !GameManager.Instance.currentMatch.IsMultiplayer()) {
				GameManager.Instance.refreshingMatchLock = false;
				Debug.Log("There is not PvP_Match loaded");
			}
		}
	}

	public void EndPvPMatch(Match m)
	{
		// The loading popup shown here is hidden by OnTriedEndMatch, whether or not the call
		// faulted.
		GameManager.Instance.SetLoadingPopUpVisibility(true);

		Dictionary<string, object> p = new Dictionary<string, object>();
		p.Add("matchId", m.objectId);
		p.Add("myTeamId", m.myTeam.objectId);

		ParseManager.instance.CallTask("EndPvPMatch",p,OnTriedEndMatch);
	}

	public void LeavePvPFastMatch(GenericMatch m, Action callback = null) {
		StartCoroutine(_LeavePvPFastMatch(m, callback));
	}

	private IEnumerator _LeavePvPFastMatch(GenericMatch m, Action callback = null) {
		Dictionary<string, object> endMatchParams = new Dictionary<string, object>();
		endMatchParams.Add ("matchid", m.parseObject.ObjectId);

		Dictionary<string,object> endMatchResponse = new Dictionary<string, object>();

		// The response is never inspected, so callback runs once the call returns, faulted or not.
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("LeavePvPFastMatch", endMatchParams, endMatchResponse));
	
		if(callback != null) {
			callback();
		}
	}

	private IEnumerator _HasMatchInProgress(Action<bool> callback) {
		// Counts Match rows whose status is above 0 and below 3 in one fixed league. The coroutine
		// polls the task once per frame until it completes.
		ParseQuery<ParseObject> query = ParseObject.GetQuery("Match")
			.WhereGreaterThan ("status", 0)
			.WhereLessThan ("status", 3)
			.WhereEqualTo ("league", ParseObject.CreateWithoutData("PvE_League", "h0WNSm4C2x"));
		Task<int> t = query.CountAsync ();

		while (t.IsCompleted == false) {
			yield return null;
		}
		Debug.Log (t.Result);

		bool matchInProgress = t.Result >= 1;
		// callback is called without a null check, so callers must pass one.
		callback (matchInProgress);
	}

	public void EndPvELeftMatch() {
		Dictionary<string, object> cParams = new Dictionary<string, object>();
		
		// The cloud function is started without waiting for or reading its result.
		ParseCloud.CallFunctionAsync<string>("EndPvELeftMatch", cParams);
		Debug.Log ("You turn off your game before end the match, so you have lost");
	}

	public void LeavePvPMatch(GenericMatch m, Action callback) {
		StartCoroutine(_LeavePvPMatch(m, callback));
	}

	private IEnumerator _LeavePvPMatch(GenericMatch m, Action callback) {
		Dictionary<string, object> cloud_params = new Dictionary<string, object>();
		Dictionary<string, object> cloud_results = new Dictionary<string, object>();

		cloud_params.Add("matchid", m.parseObject.ObjectId);
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine ("LeavePvPMatch", cloud_params, cloud_results));
		// Unlike LeavePvPFastMatch, this callback has no null check, so callers must pass one.
		callback ();
	}

	/// <summary>
	/// Keeps the last object the enumeration yields. With no rows, match becomes null and the
	/// callback receives new Match(null). A null matches argument skips everything, including the
	/// callback.
	/// </summary>
	private void GetMatchCallback( IEnumerable<ParseObject> matches ) {
		if (matches != null) {
			ParseObject getMatch = null;
			foreach (ParseObject o in matches ) {
				getMatch = o;
			}

			if( getMatch != null ) {
				Debug.Log( "Match objectId: " + getMatch.ObjectId);
				match = new MatchParseClass(getMatch);
			} else {
				match = null;
			}

			Debug.Log( "PvE_Match id recovered: " + (match != null ? match.ObjectId : "none") );

			if(getMatchWithStatusCallback != null) {
				getMatchWithStatusCallback(new Match(match));
			}
		}
	}

	private void OnPvPMatchesReceived(Dictionary<string, object> t) {

		// On a fault nothing changes and the stored callback is not run.
		if(!bool.Parse(t["faulted"].ToString())) {
			var matches = t["matches"] as List<object>;
			pvpMatches = new List<ParseObject>();
			foreach(var match in matches) {
				var match_po = match as ParseObject;
				pvpMatches.Add(match_po);
			}

			if(pvpMatchesReceivedCallback != null) {
				pvpMatchesReceivedCallback();
			}

		}
	}

	private void OnSaveMatchTurn(Dictionary<string, object> t)
	{
		if(!bool.Parse(t["faulted"].ToString())) {

			// This local match hides the field, so the stored PvE match is not updated here. The
			// server's goals, points and reward are copied onto the live match before EndMatch.
			MatchParseClass match = new MatchParseClass(t["data"] as ParseObject);
			Match localMatch = new Match(match);
			GameManager.Instance.currentMatch.myTeamGoals = localMatch.myTeamGoals;
			GameManager.Instance.currentMatch.opponentTeamGoals = localMatch.opponentTeamGoals;
			GameManager.Instance.currentMatch.myTeamPoints = localMatch.myTeamPoints;
			GameManager.Instance.currentMatch.opponentTeamPoints = localMatch.opponentTeamPoints;
			GameManager.Instance.currentMatch.moneyReward = localMatch.reward;
			GameManager.Instance.EndMatch();

			Debug.Log("OnSaveMatchTurn: " + t["data"].ToString());
		} else {
			Debug.Log("OnSaveMatchTurn: false");
		}
	}

	private void OnSavePvPMatchTurn(Dictionary<string, object> results) {
		
		// The popup is hidden before the fault check so it clears on every outcome. failCode 1
		// shows UserLockPopup and leaves currentPvPMatch untouched. Otherwise the returned match
		// replaces it, the HUD is redrawn, and CheckPlayerTurn runs.
		GameManager.Instance.SetLoadingPopUpVisibility(false);
		if(!bool.Parse(results["faulted"].ToString())) {

			if(results.ContainsKey("failCode") && int.Parse(results["failCode"].ToString()) == 1) {
				UserLockPopup.instance.Show();
			} else {
				PvPMatchParseClass match = new PvPMatchParseClass(results["match"] as ParseObject);
				currentPvPMatch["match"] = match;
				GameManager.Instance.SetMultiPlayerMatch(currentPvPMatch);
				ScoreHudManager.Instance.UpdateBallBarPosition(false);
				ScoreHudManager.Instance.UpdateGoalLabels();
				ScoreHudManager.Instance.UpdatePoints();
				Debug.Log("OnSavePvPMatchTurn: Saving completed successfully!");
				GameManager.Instance.CheckPlayerTurn();
			}
		} else {
			Debug.Log("OnSavePvPMatchTurn: false");
		}
	}

	private void OnTriedEndMatch(Dictionary<string,object> d){
		GameManager.Instance.SetLoadingPopUpVisibility(false);
		if(!bool.Parse(d["faulted"].ToString())) {

			// ended chooses between two paths. When true, the match finishes and PlayerManager is
			// flagged that players changed. When false, control goes back to CheckPlayerTurn, as
			// it also does after a faulted call.
			bool ended = bool.Parse(d["ended"].ToString());

			PvPMatchParseClass match = new PvPMatchParseClass(d["match"] as ParseObject);

			currentPvPMatch["match"] = match;
			GameManager.Instance.SetMultiPlayerMatch(currentPvPMatch);

			if(ended) {
				GameManager.Instance.EndMatch();
				PlayerManager.instance.playersChanged = true;
			} else {
				GameManager.Instance.CheckPlayerTurn();
			}
			Debug.Log("OnTriedEndMatch: Completed successfully!");
		} else {
			Debug.Log("OnTriedEndMatch: false");
			GameManager.Instance.CheckPlayerTurn();
		}
	}

	private void OnGoalScored(Dictionary<string, object> t) {
		if(!bool.Parse(t["faulted"].ToString())) {
			match = new MatchParseClass(t["data"] as ParseObject);
		}
	}

	private void OnPvPMatchesRetrieved(Dictionary<string, object> results) {
		if(!bool.Parse(results["faulted"].ToString())) {
			var matches = results["matches"] as List<object>;
			pvpMatches = new List<ParseObject>();
			foreach(var match in matches) {
				pvpMatches.Add(match as ParseObject);
			}

			if(pvpMatchesReceivedCallback != null) {
				pvpMatchesReceivedCallback();
			}
		}
	}

	private void OnCurrentPvPMatchRefreshed(Dictionary<string, object> results) {
		if(!bool.Parse(results["faulted"].ToString())) {
			ParseObject refreshedMatch = results["match"] as ParseObject;
		}
	}
}
