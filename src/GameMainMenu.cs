/// <summary>
/// The main menu sections, in the order of the bottom bar buttons.
/// </summary>
public enum GameMainMenu
{
	HOME,
	SINGLEPLAYER,
	MULTIPLAYER,
	ALBUM,
	STORE,
	NEWS
}
