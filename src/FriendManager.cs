using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;

/// <summary>
/// The user's friends, read from the server with their team, division and shield.
/// </summary>
public class FriendManager : MonoBehaviour
{
	public static FriendManager instance;

	public List<Friend> friends = new List<Friend>();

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

	/// <summary>
	/// A failed call keeps the list already known.
	/// </summary>
	public void RetrieveFriends(Action callback)
	{
		ParseManager.instance.CallTask("GetFriendsList", new Dictionary<string, object>(), delegate (Dictionary<string, object> result) {
			if (!bool.Parse(result["faulted"].ToString()))
			{
				friends.Clear();
				foreach (object o in result["friendsList"] as IList)
				{
					ParseObject team = o as ParseObject;
					Dictionary<string, object> shield = team.ContainsKey("shield") ? team.Get<Dictionary<string, object>>("shield") : new Dictionary<string, object>();
					friends.Add(new Friend(team.Get<ParseObject>("user").Get<string>("nickname"), team.Get<string>("name"),
						team.Get<int>("PvP_CurrentDivision"), shield, team.Get<string>("equippedShield")));
				}
			}
			if (callback != null)
			{
				callback();
			}
		});
	}
}
