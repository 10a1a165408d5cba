/// <summary>
/// Kind of a player master, stored as an int in PlayerMaster.type.
/// </summary>
public enum PlayerType
{
	Normal
}
