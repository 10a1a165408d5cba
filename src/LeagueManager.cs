using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;

/// <summary>
/// The single-player leagues: the current one (newPvELeague) and the last finished one
/// (oldPvELeague). A new league starts when the user picks one of its reward players.
/// </summary>
public class LeagueManager : MonoBehaviour
{
	public static LeagueManager instance;

	public PvE_LeagueParseClass oldPvELeague;
	public PvE_LeagueParseClass newPvELeague;

	// The current league still waits for its reward to be chosen. A team whose league has not been
	// read yet (the session that made it) has a new one: it is read now.
	public bool isNewLeague
	{
		get
		{
			if (newPvELeague == null)
			{
				UpdateLeagues(null);
			}
			return newLeague;
		}
	}
	bool newLeague = true;
	// The old league has just ended and its result has not given way to the new league yet.
	public bool leagueEnded;

	public List<PlayerMasterParseClass> rewards = new List<PlayerMasterParseClass>();

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
		}
	}

	public void UpdateLeagues(Action callback)
	{
		StartCoroutine(_UpdateLeagues(callback));
	}

	IEnumerator _UpdateLeagues(Action callback)
	{
		Dictionary<string, object> results = new Dictionary<string, object>();
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("GetPvELeagues", new Dictionary<string, object>(), results, false, 5));

		if (!bool.Parse(results["faulted"].ToString()))
		{
			ReadLeagues(results);
			if (bool.Parse(results["closed"].ToString()))
			{
				PlayerManager.instance.playersChanged = true;
			}
		}

		if (callback != null)
		{
			callback();
		}
	}

	public void SelectReward(string playerMasterId, Action callback)
	{
		StartCoroutine(_SelectReward(playerMasterId, callback));
	}

	IEnumerator _SelectReward(string playerMasterId, Action callback)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("leagueId", newPvELeague.ObjectId);
		data.Add("playerMasterId", playerMasterId);
		Dictionary<string, object> results = new Dictionary<string, object>();
		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("SelectPvELeagueReward", data, results, true));

		if (!bool.Parse(results["faulted"].ToString()))
		{
			ReadLeagues(results);
		}

		if (callback != null)
		{
			callback();
		}
	}

	void ReadLeagues(Dictionary<string, object> results)
	{
		newPvELeague = new PvE_LeagueParseClass(results["newLeague"] as ParseObject);
		oldPvELeague = results.ContainsKey("oldLeague") ? new PvE_LeagueParseClass(results["oldLeague"] as ParseObject) : null;
		newLeague = bool.Parse(results["isNewLeague"].ToString());
		leagueEnded = newLeague && oldPvELeague != null;
		PlayerManager.instance.userTeam.parseObject = results["team"] as ParseObject;

		rewards.Clear();
		if (newLeague)
		{
			foreach (object id in newPvELeague.reward["data"] as IList)
			{
				PlayerMasterParseClass master = PlayerManager.instance.playerMasters.Find(x => x.ObjectId == id.ToString());
				if (master != null)
				{
					rewards.Add(master);
				}
			}
		}
	}
}
