/*
 * Wraps a player owned by a team, adding this record's own bonuses to the linked master player's
 * base stats and keeping fatigue and recovery state. Each field is saved locally under its own ES2
 * tag keyed by ObjectId. LoadLocally rebuilds the record from those tags and reuses a registered
 * wrapper when one exists.
 */
using System;
using System.Collections.Generic;
using Parse;
using UnityEngine;

public class PlayerTeamParseClass : ParseClass
{
    public const int MAX_FATIGUE = 6;

	/// <summary>
	/// Only refreshed by CheckFatigue, so it keeps its last value until that is called.
	/// </summary>
	public TimeSpan timeToRecover;

	public PlayerTeamParseClass(ParseObject parseObject) : base(parseObject)
    {

    }

    public PlayerMasterParseClass player
    {
        get { return loadedParseObjects[Get<ParseObject>("player").ObjectId] as PlayerMasterParseClass; }
        set { Set("player", value.parseObject); }
    }

    public int attack
    {
        // Base stat plus this record's own value: a master attack of 40 and a stored 5 give 45.
        // The master wrapper must already be in the registry.
        get { return player.attack + parseObject.Get<int>("attack"); }
        set { }
    }
    
    
    public int defense
    {
        get { return player.defense + parseObject.Get<int>("defense"); }
        set { }
    }

    public Dictionary<String, object> powerUps
    {
        get { return Get<Dictionary<String, object>>("activePowerUps"); }
    }

    public int level
    {
        get { return parseObject.Get<int>("level"); }
        set { }
    }

    public TeamParseClass team
    {
        get { return loadedParseObjects[Get<ParseObject>("team").ObjectId] as TeamParseClass; }
        set { Set("team", value.parseObject); }
    }

    public int units { get { return Get<int>("units"); } set { Set("units", value); } }

    public bool inUse { get { return Get<bool>("inUse"); } set { Set("inUse", value); } }

	public DateTime recoveryDate { get { return Get<DateTime>("recoveryDate"); } set { Set("recoveryDate", value); } }
	
	public int fatigue { get { return Get<int>("fatigue"); } set { Set("fatigue", value); } }

	public void CheckFatigue ()
	{
		// Recovery date minus the current UTC time. Thirty minutes before the date this is 30
		// minutes; once the date has passed, the span is negative.
		timeToRecover = recoveryDate.Subtract(DateTime.UtcNow);
	}
	

	public static void SaveLocally(PlayerTeamParseClass p)
	{
		ES2.Save(p.Get<ParseObject>("team").ObjectId, p.ObjectId + "?tag=teamid");
		ES2.Save(p.Get<ParseObject>("player").ObjectId, p.ObjectId + "?tag=playerid");
		ES2.Save(p.recoveryDate.ToString(), p.ObjectId + "?tag=recoveryDate");
		ES2.Save(p.units, p.ObjectId + "?tag=units");
		ES2.Save(p.inUse, p.ObjectId + "?tag=inUse");
		Debug.Log("Saving player with fatigue "+p.fatigue);
		ES2.Save(p.fatigue, p.ObjectId + "?tag=fatigue");
	}

	public static PlayerTeamParseClass LoadLocally(string ObjectId)
    {
        ParseObject o = ParseObject.CreateWithoutData("PlayerTeam", ObjectId);
		PlayerTeamParseClass p;
		
		//Reuse the already loaded instance if there is one
		if (loadedParseObjects.ContainsKey(ObjectId))
		{
			// Swapping the pointer inside the registered wrapper keeps every existing reference to
			// it current, instead of creating a second wrapper for the same id.
			loadedParseObjects[ObjectId].parseObject = o;
			p = loadedParseObjects[ObjectId] as PlayerTeamParseClass;
		}
		else
		{
			p = new PlayerTeamParseClass(o);
		}
		
		// Team and player come back as id-only pointers, so the team and player getters work only
		// once those wrappers are registered.
		p.Set("team", ParseObject.CreateWithoutData("Team", ES2.Load<string>(ObjectId + "?tag=teamid")));
        p.Set("player", ParseObject.CreateWithoutData("PlayerMaster", ES2.Load<string>(ObjectId + "?tag=playerid")));
		p.Set("recoveryDate", DateTime.Parse(ES2.Load<string>(ObjectId + "?tag=recoveryDate")));
		p.Set("units", ES2.Load<int>(ObjectId + "?tag=units"));
		p.Set("inUse", ES2.Load<bool>(ObjectId + "?tag=inUse"));
		p.Set("fatigue", ES2.Load<int>(ObjectId + "?tag=fatigue"));
		return p;
	}
}
