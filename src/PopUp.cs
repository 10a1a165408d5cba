/// <summary>
/// A help popup. Help buttons and the match HUD open it straight through Show, not through
/// MenuManager, and its close button calls Hide.
/// </summary>
public class PopUp : CustomPopUp
{
}
