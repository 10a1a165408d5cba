/*
 * Drives a leave-match popup whose panels and localized message depend on the current match type
 * held by GameManager.Instance. OnEnable resets the popup each time it is shown and picks the PvE
 * or PvP panel. The button handlers then leave the match, go to the main menu, or, for Pvp and
 * PvpRanked, first swap to a confirmation panel that OnPvPGiveUpConfirmation completes.
 */
using UnityEngine;

public class ExitMatchPopup : MonoBehaviour
{
    public UILabel message;
    public GameObject panelPvE;
    public GameObject panelPvP;
    public GameObject panelPvPConfirmation;
    public GameObject buttonClosePopUp;

    private void OnEnable()
    {
        // Without a GameManager the method stops before touching any panel, so the popup keeps
        // whatever state it was last left in.
        if (GameManager.Instance == null)
        {
            return;
        }

        Debug.Log("ExitMatchPopup - " + GameManager.Instance.currentMatch.type);

        // Only Pvp and PvpRanked count as PvP here; PvpFast, PvpFastRanked, Pve and Tutorial all
        // get the PvE panel.
        bool isPvp = (GameManager.Instance.currentMatch.type == GenericMatch.MatchType.Pvp || GameManager.Instance.currentMatch.type == GenericMatch.MatchType.PvpRanked);

        panelPvE.SetActive(!isPvp);
        panelPvP.SetActive(isPvp);

        // Undoes what OnGiveUp does on the PvP path, so reopening the popup always starts at the
        // first step with the close button visible.
        panelPvPConfirmation.SetActive(false);
        buttonClosePopUp.gameObject.SetActive(true);

        // A match type not listed in these cases leaves the label text from the previous showing.
        switch (GameManager.Instance.currentMatch.type)
        {
            case GenericMatch.MatchType.Pve:
                message.text = I2.Loc.ScriptLocalization.Get("Si abandonas el partido lo perderás con un resultado de 3-0 a no ser que tu puntuación sea peor.", false);
                break;

            case GenericMatch.MatchType.Pvp:
            case GenericMatch.MatchType.PvpRanked:
                message.text = I2.Loc.ScriptLocalization.Get("Al ser un partido online podrás volver más tarde. Ten en cuenta que el tiempo no se para.", false);
                break;

            case GenericMatch.MatchType.PvpFast:
            case GenericMatch.MatchType.PvpFastRanked:
                message.text = I2.Loc.ScriptLocalization.Get("Si abandonas el partido lo perderás con un resultado de 3-0 a no ser que tu puntuación sea peor.", false);
                break;

            case GenericMatch.MatchType.Tutorial:
                message.text = I2.Loc.ScriptLocalization.Get("Cuando abandones el tutorial no se te volverá a mostrar, ¿estás seguro de querer saltártelo?", false);
                break;
        }
    }

    public void OnGiveUp()
    {
        // Pvp and PvpRanked need a second step: the match is not left here, only after
        // confirmation in OnPvPGiveUpConfirmation, and the close button is hidden meanwhile.
        if (GameManager.Instance.currentMatch.type == GenericMatch.MatchType.Pvp || GameManager.Instance.currentMatch.type == GenericMatch.MatchType.PvpRanked)
        {
            panelPvP.SetActive(false);
            panelPvPConfirmation.SetActive(true);
            buttonClosePopUp.gameObject.SetActive(false);
            message.text = I2.Loc.ScriptLocalization.Get("¿Estás seguro de que quieres abandonar el partido? \n Perderás con un resultado mínimo de 3-0", false);
        }
        else if (GameManager.Instance.currentMatch.type == GenericMatch.MatchType.PvpFast || GameManager.Instance.currentMatch.type == GenericMatch.MatchType.PvpFastRanked)
        {
            GameManager.Instance.LeavePvPFastMatch();
        }
        else
        {
            // Pve, Tutorial and any other type go straight to the main menu.
            GameManager.Instance.GoToMainMenu();
        }
    }

    public void OnPvPGiveUpConfirmation()
    {
        if (GameManager.Instance.currentMatch.type == GenericMatch.MatchType.PvpFast || GameManager.Instance.currentMatch.type == GenericMatch.MatchType.PvpFastRanked)
        {
            GameManager.Instance.LeavePvPFastMatch();
        }
        else if (GameManager.Instance.currentMatch.type == GenericMatch.MatchType.Pvp || GameManager.Instance.currentMatch.type == GenericMatch.MatchType.PvpRanked)
        {
            GameManager.Instance.LeavePvPMatch();
        }

        // The popup is hidden after leaving; for a type outside both branches nothing is left and
        // the popup only closes.
        OnExit();
    }

    public void OnPvPExit()
    {
        // Unlike the give-up path this calls no leave method, matching the PvP message that the
        // online match can be resumed later.
        GameManager.Instance.GoToMainMenu();
    }

    public void OnExit()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Same effect as OnExit; both only deactivate this object.
    /// </summary>
    public void ClosePopup()
    {
        this.gameObject.SetActive(false);
    }
}
