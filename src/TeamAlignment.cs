/*
 * Maps each of the five item colors to a Player for a team. The constructor fills the map from a
 * dictionary of player ids keyed by color name. It looks the ids up among the user's players,
 * among master players, or, in PvP, among loaded Parse objects. The Create methods return new
 * alignments, either empty or filled with test players, and leave this one unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Parse;
using System;

[System.Serializable]
public class TeamAlignment {

	public Team team;
	/// <summary>
	/// Each color holds one player; Dictionary.Add throws if the color is already present, so
	/// AddPlayer cannot replace a player.
	/// </summary>
	public Dictionary<ItemColor,Player> positions = new Dictionary<ItemColor, Player>();

	public TeamAlignment() {}

	/// <summary>
	/// players must have the keys red, blue, purple, yellow and green; a missing key throws
	/// KeyNotFoundException, and each value is matched by its ToString.
	/// </summary>
	public TeamAlignment(Dictionary<string,object> players,bool my_team,bool is_pvp=false)
	{
		if (my_team) {
			// List.Find returns null when no user player has that ObjectId, and that null is what
			// reaches the Player constructor.
			positions.Add(ItemColor.red ,new Player(PlayerManager.instance.userPlayers.Find(x => x.player.ObjectId == players["red"].ToString())));
			positions.Add(ItemColor.blue ,new Player(PlayerManager.instance.userPlayers.Find(x => x.player.ObjectId == players["blue"].ToString())));
			positions.Add(ItemColor.purple ,new Player(PlayerManager.instance.userPlayers.Find(x => x.player.ObjectId == players["purple"].ToString())));
			positions.Add(ItemColor.yellow ,new Player(PlayerManager.instance.userPlayers.Find(x => x.player.ObjectId == players["yellow"].ToString())));
			positions.Add(ItemColor.green ,new Player(PlayerManager.instance.userPlayers.Find(x => x.player.ObjectId == players["green"].ToString())));
		}
		else
		{
			if(!is_pvp)
			{
				positions.Add(ItemColor.red ,new Player(PlayerManager.instance.GetPlayerMaster(players["red"].ToString())));
				positions.Add(ItemColor.blue ,new Player(PlayerManager.instance.GetPlayerMaster(players["blue"].ToString())));
				positions.Add(ItemColor.green ,new Player(PlayerManager.instance.GetPlayerMaster(players["green"].ToString())));
				positions.Add(ItemColor.yellow ,new Player(PlayerManager.instance.GetPlayerMaster(players["yellow"].ToString())));
				positions.Add(ItemColor.purple ,new Player(PlayerManager.instance.GetPlayerMaster(players["purple"].ToString())));
			}
			else
			{
				// The as cast gives null when the loaded object is not a PlayerTeamParseClass.
				positions.Add(ItemColor.red ,new Player(ParseClass.loadedParseObjects[players["red"].ToString()] as PlayerTeamParseClass));
				positions.Add(ItemColor.blue ,new Player(ParseClass.loadedParseObjects[players["blue"].ToString()] as PlayerTeamParseClass));
				positions.Add(ItemColor.green ,new Player(ParseClass.loadedParseObjects[players["green"].ToString()] as PlayerTeamParseClass));
				positions.Add(ItemColor.yellow ,new Player(ParseClass.loadedParseObjects[players["yellow"].ToString()] as PlayerTeamParseClass));
				positions.Add(ItemColor.purple ,new Player(ParseClass.loadedParseObjects[players["purple"].ToString()] as PlayerTeamParseClass));
			}
			

		}

	}

	public TeamAlignment CreateTeamAlignemnt(Team team)
	{
		// The returned alignment has its team set but no positions, so GetGoalkeeper on it throws
		// until green is added.
		TeamAlignment teamAlignment = new TeamAlignment();
		teamAlignment.team = team;

		return teamAlignment;
	}

	public TeamAlignment CreateTutorialTeamAlignment(Team team)
	{
		return CreateTestTeamAlignment (team);
	}

	public TeamAlignment CreateTestTeamAlignment(Team team)
	{
		TeamAlignment teamAlignment = new TeamAlignment();

		// The second test team uses arguments 6 to 10 where this one uses 1 to 5.
		teamAlignment.positions.Add(ItemColor.green ,new Player().CreateTestPlayer(1));
		teamAlignment.positions.Add(ItemColor.blue ,new Player().CreateTestPlayer(2));
		teamAlignment.positions.Add(ItemColor.red ,new Player().CreateTestPlayer(3));
		teamAlignment.positions.Add(ItemColor.yellow ,new Player().CreateTestPlayer(4));
		teamAlignment.positions.Add(ItemColor.purple ,new Player().CreateTestPlayer(5));

		return teamAlignment;
	}

	public TeamAlignment CreateTutorialTeam2Alignment(Team team)
	{
		return CreateTestTeam2Alignment(team);
	}

	public TeamAlignment CreateTestTeam2Alignment(Team team)
	{
		TeamAlignment teamAlignment = new TeamAlignment();

		teamAlignment.positions.Add(ItemColor.green ,new Player().CreateTestPlayer(6));
		teamAlignment.positions.Add(ItemColor.blue ,new Player().CreateTestPlayer(7));
		teamAlignment.positions.Add(ItemColor.red ,new Player().CreateTestPlayer(8));
		teamAlignment.positions.Add(ItemColor.yellow ,new Player().CreateTestPlayer(9));
		teamAlignment.positions.Add(ItemColor.purple ,new Player().CreateTestPlayer(10));

		return teamAlignment;
	}

	public void AddPlayer(Player player, ItemColor itemColor)
	{
		positions.Add(itemColor, player);
	}

	public Player GetGoalkeeper()
	{
		// Green is the goalkeeper slot; the indexer throws KeyNotFoundException if green was never
		// filled.
		return positions[ItemColor.green];
	}
}
