/// <summary>
/// Phases of a match: start, each side's turn, shooting and the end.
/// </summary>
public enum GameState
{
	Starting,
	MyTurn,
	OpponentTurn,
	Shooting,
	Ended
}
