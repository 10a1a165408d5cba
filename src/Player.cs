using System;

/// <summary>
/// A footballer as the match uses him: names, picture id, club shield, stars, tier and the attack
/// and defence values that multiply the combines he scores.
/// </summary>
[Serializable]
public class Player
{
	/// <summary>
	/// One above PlayerMasterParseClass.Position (portero = 1).
	/// </summary>
	public enum PlayerPosition { portero = 1 }

	public enum PlayerCategory { bronze, silver, gold, platinum }

	public string id;
	public string name;
	public string nickname;
	public string realTeamName;
	public int attackValue;
	public int defenseValue;
	public int level;
	public PlayerPosition position;
	public PlayerCategory category;

	public Player() {}

	public Player(PlayerMasterParseClass master)
	{
		id = master.id;
		name = master.playerName;
		nickname = master.nickname;
		realTeamName = master.teamID;
		attackValue = master.attack;
		defenseValue = master.defense;
		position = (PlayerPosition)((int)master.position + 1);
		category = (PlayerCategory)(int)master.type;
	}

	/// <summary>
	/// The user's own player: the master card plus the bonuses and level of his roster entry.
	/// </summary>
	public Player(PlayerTeamParseClass playerTeam) : this(playerTeam.player)
	{
		attackValue = playerTeam.attack;
		defenseValue = playerTeam.defense;
		level = playerTeam.level;
	}

	/// <summary>
	/// Test players 1 and 6 are goalkeepers (they fill the green slot of the test alignments).
	/// </summary>
	public Player CreateTestPlayer(int n)
	{
		id = "test" + n;
		name = "Test Player " + n;
		nickname = "Jugador " + n;
		realTeamName = "shield_test";
		position = (PlayerPosition)((n - 1) % 5 == 0 ? 1 : 2 + (n - 1) % 3);
		attackValue = position == PlayerPosition.portero ? 5 : 4 + (n % 4);
		defenseValue = position == PlayerPosition.portero ? 8 : 3 + (n % 3);
		level = n % 5;
		category = (PlayerCategory)(n % 4);
		return this;
	}
}
