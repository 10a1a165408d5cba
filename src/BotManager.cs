using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks the computer team of a single-player match from the loaded player catalogue.
/// </summary>
public class BotManager : Singleton<BotManager> {

	static readonly string[] fieldColors = { "red", "blue", "yellow", "purple" };

	/// <summary>
	/// Draws a goalkeeper and squadSize - 1 outfield players at random; the goalkeeper plays green
	/// and the four strongest outfield players the other colours. Gives colour -> PlayerMaster id.
	/// </summary>
	public Dictionary<string, object> GenerateNextMatch(int squadSize)
	{
		List<PlayerMasterParseClass> pool = PlayerManager.instance.playerMasters.FindAll(p => !p.discharged);
		for(int i = pool.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			PlayerMasterParseClass t = pool[i]; pool[i] = pool[j]; pool[j] = t;
		}

		Dictionary<string, object> players = new Dictionary<string, object>();
		PlayerMasterParseClass goalkeeper = pool.Find(p => p.position == PlayerMasterParseClass.Position.Portero);
		if(goalkeeper != null)
		{
			players["green"] = goalkeeper.ObjectId;
		}

		List<PlayerMasterParseClass> squad = pool.FindAll(p => p.position != PlayerMasterParseClass.Position.Portero);
		if(squad.Count > squadSize - 1)
		{
			squad.RemoveRange(squadSize - 1, squad.Count - squadSize + 1);
		}
		squad.Sort((a, b) => (b.attack + b.defense).CompareTo(a.attack + a.defense));

		for(int i = 0; i < fieldColors.Length && i < squad.Count; i++)
		{
			players[fieldColors[i]] = squad[i].ObjectId;
		}
		return players;
	}
}
