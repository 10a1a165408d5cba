/// The main menu sections by their bottom bar button index.
public enum GameMainMenu
{
	MULTIPLAYER = 2
}
