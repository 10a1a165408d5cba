/// <summary>
/// Indexes of the bottom bar's main menu buttons (BottomTopBarsPanel.mainMenuButtons).
/// </summary>
public class MainMenuButtonsType
{
	public const int HOME = 0;
	public const int SINGLEPLAYER = 1;
	public const int MULTIPLAYER = 2;
	public const int ALBUM = 3;
	public const int STORE = 4;
	public const int NEWS = 5;
}
