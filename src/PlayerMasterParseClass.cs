/*
 * Wraps one PlayerMaster record with typed properties whose setters write back into the wrapped
 * Parse object. SaveLocally writes the fields to an ES2 stream in a fixed order, and the reader
 * overload of LoadLocally must read them back in that same order. The other overload rebuilds a
 * player from a flat dictionary. Both loaders start from an id-only pointer, so the base
 * constructor registers the new wrapper and replaces any earlier one with the same id.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Parse;

public class PlayerMasterParseClass : ParseClass {

    public PlayerMasterParseClass(ParseObject parseObject) : base(parseObject)
    {
        
    }
    

    public string  id { get { return Get<string>("playerID"); } set { Set("playerID", value); } }
    public string  playerName { get { return Get<string>("playerName"); } set { Set("playerName", value); } }
    public string  nickname { get { return Get<string>("playerName"); } set { Set("playerName", value); } }
    public string  teamName { get { return Get<string>("teamName"); } set { Set("teamName", value); } }
    public string  teamID { get { return Get<string>("teamID"); } set { Set("teamID", value); } }
    
    /// <summary>
    /// Stored as its int index: Portero 0, Defensa 1, Medio 2, Delantero 3.
    /// </summary>
    public enum Position
    {
        Portero,
        Defensa,
        Medio,
        Delantero
    }

    public Position  position { get { return (Position)Get<int>("position"); }
        set { Set("position", (int)value); } }
    public string positionName { get { return Get<string>("positionName"); } set { Set("positionName", value); } }
    public bool discharged { get { return Get<bool>("discharged"); } set { Set("discharged", value); } }

    public int  attack { get { return Get<int>("attack"); } set { Set("attack", value); } }
    public int  defense { get { return Get<int>("defense"); } set { Set("defense", value); } }
    public float marketValue { get { return Get<float>("marketValue"); } set { Set("marketValue", value); } }
	/// <summary>
	/// The picture lives only in this field and not on the Parse object, so neither saving nor
	/// loading carries it.
	/// </summary>
	public Texture2D _picture;
	public Texture2D picture { get {
			 return _picture;
		}
		set
		{
			_picture = value;
		}
	}
    /// <summary>
    /// Stored as an int, from bronze_sticker 0 up to platinum_sticker 3.
    /// </summary>
    public enum Type { bronze_sticker,silver_sticker,gold_sticker,platinum_sticker }
    public Type type { get { return (Type)Get<int>("type"); } set { Set("type", (int)value); } }



    /// <summary>
    /// Writes twelve values in this order: five strings, the position as an int, the position name,
    /// attack, defense, the market value, the type as an int and the discharged flag.
    /// </summary>
    public static void SaveLocally(PlayerMasterParseClass p,ES2Writer writer)
    {
        writer.Write(p.id);
        writer.Write(p.teamID);
        writer.Write(p.teamName);
        writer.Write(p.playerName);
        writer.Write(p.nickname);
        writer.Write((int)p.position);
        writer.Write(p.positionName);
        writer.Write(p.attack);
        writer.Write(p.defense);
        writer.Write(p.marketValue);
        writer.Write((int)p.type);
        writer.Write(p.discharged);
    }

    public static PlayerMasterParseClass LoadLocally(string ObjectId,Dictionary<String, object> players_info)
    {
        PlayerMasterParseClass p = new PlayerMasterParseClass(ParseObject.CreateWithoutData("PlayerMaster", ObjectId));
        // Keys are the ObjectId followed by the field name, so for id "abc" attack is read from
        // "abcattack". Values go through ToString and are parsed, so 5 and "5" both give 5, and a
        // missing key throws.
        p.Set<string>("playerID", players_info[ObjectId + "id"].ToString());
        p.Set<string>("teamID", players_info[ObjectId + "teamID"].ToString());
        p.Set<string>("teamName", players_info[ObjectId + "teamName"].ToString());
        p.Set<string>("playerName", players_info[ObjectId + "playerName"].ToString());
        p.Set<string>("nickname", players_info[ObjectId + "nickname"].ToString());
        p.Set<int>("position", Int32.Parse(players_info[ObjectId + "position"].ToString()));
        p.Set<string>("positionName", players_info[ObjectId + "positionName"].ToString());
        p.Set<int>("attack", Int32.Parse(players_info[ObjectId + "attack"].ToString()));
        p.Set<int>("defense", Int32.Parse(players_info[ObjectId + "defense"].ToString()));
        p.Set<float>("marketValue", float.Parse(players_info[ObjectId + "marketValue"].ToString()));
        p.Set<int>("type", Int32.Parse(players_info[ObjectId + "type"].ToString()));
        p.Set<bool>("discharged", Boolean.Parse(players_info[ObjectId + "discharged"].ToString()));
        return p;
    }

    public static PlayerMasterParseClass LoadLocally(string ObjectId, ES2Reader players_info)
    {
        PlayerMasterParseClass p = new PlayerMasterParseClass(ParseObject.CreateWithoutData("PlayerMaster", ObjectId));
        // Reads must follow SaveLocally's order and types exactly; a shifted read puts values into
        // the wrong fields or throws.
        try
        {
            p.Set<string>("playerID", players_info.Read<string>());
            p.Set<string>("teamID", players_info.Read<string>());
            p.Set<string>("teamName", players_info.Read<string>());
            p.Set<string>("playerName", players_info.Read<string>());
            p.Set<string>("playerName", players_info.Read<string>());
            p.Set<int>("position", players_info.Read<int>());
            p.Set<string>("positionName", players_info.Read<string>());
            p.Set<int>("attack", players_info.Read<int>());
            p.Set<int>("defense", players_info.Read<int>());
            p.Set<float>("marketValue", players_info.Read<float>());
            p.Set<int>("type", players_info.Read<int>());
            p.Set<bool>("discharged", players_info.Read<bool>());
        }
        catch (Exception)
        {
            Debug.Log("PlayerMaster Load Failed");
            // On failure the partly filled player is still returned, and callers learn of it only
            // from this flag on PlayerManager.instance.
            PlayerManager.instance.playerMasterLoadFailed = true;
        }
        return p;
    }
}
