/// <summary>
/// Kinds of online match a player can ask for.
/// </summary>
public class PvPMatch
{
	/// <summary>
	/// Stored as the matchType of MatchRequest rows, with the numbers of MatchManager.MatchType:
	/// a casual match is friendly, an official one counts for the ranking.
	/// </summary>
	public enum GameModeWin
	{
		CASUAL = 1,
		OFFICIAL_LINE = 2
	}
}
