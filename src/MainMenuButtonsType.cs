/// Indexes of the bottom bar's main menu buttons (BottomTopBarsPanel.mainMenuButtons).
public class MainMenuButtonsType
{
	public const int HOME = 0;
}
