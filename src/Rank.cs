/// <summary>
/// Rank of a player master, stored as an int in PlayerMaster.rank.
/// </summary>
public enum Rank
{
	None
}
