/*
 * Shows the reward cards offered at the start of a league, lets the user pick one and sends the
 * pick to LeagueManager. On each enable the cards are hidden, the sprite cache is awaited, one
 * card is filled per reward, and then the bundle is unloaded. The start button stays disabled
 * until a card is selected. After the server accepts the pick, a new league reloads the choices;
 * otherwise the continue-league panel opens.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartLeagueScreen : MonoBehaviour {

    public List<AlbumCardItem> items;

    public UIButton buttonStart;

    public CustomPanel panelContinueLeague;

    public CustomPopUp loadingPopup;

    private string selectedId;

    void OnEnable()
    {
        Init();

        BottomTopBarsPanel.instance.ActiveMainMenuButton(1);

        BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIBlue);

        BottomTopBarsPanel.instance.ShowSectionName(I2.Loc.ScriptLocalization.Get("NUEVA LIGA: ELIGE RECOMPENSA"));
    }

    private void OnDisable()
    {
        BottomTopBarsPanel.instance.HideSectionColor();
        BottomTopBarsPanel.instance.HideSectionName();
    }

    public void SelectReward()
    {
        // Called from a card's button: the chosen card shows the tick and drops the shadow, every
        // other card gets the shadow, and the chosen player's ObjectId is kept for StartLeague.
        AlbumCardItem card = UIButton.current.GetComponent<AlbumCardItem>();

        foreach (AlbumCardItem item in items)
        {
            if (item != card)
            {
                item.transform.FindChild("Sprite - Shadow").gameObject.SetActive(true);
                item.transform.FindChild("Sprite - Tick").gameObject.SetActive(false);
            }
            else
            {
                item.transform.FindChild("Sprite - Tick").gameObject.SetActive(true);
                item.transform.FindChild("Sprite - Shadow").gameObject.SetActive(false);
            }
        }

        selectedId = card.card.player.ObjectId;

        buttonStart.isEnabled = true;
    }

    public void StartLeague()
    {
        MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);

        LeagueManager.instance.SelectReward(selectedId, OnRewardSelected);
    }

    void Init()
    {
        buttonStart.isEnabled = false;

        StartCoroutine(_Init());
    }

    IEnumerator _Init()
    {
        this.loadingPopup.gameObject.SetActive(true);

        foreach (AlbumCardItem item in items)
        {
            item.gameObject.SetActive(false);
        }

        SpriteCache.Instance.Init();

        while (!SpriteCache.Instance.is_ready_)
        {
            yield return null;
        }

        for (int i = 0; i < items.Count; i++)
        {
            // Card i shows LeagueManager.instance.rewards[i], so there must be at least as many
            // rewards as cards.
            items[i].InitAsReward(new AlbumCard(LeagueManager.instance.rewards[i]), false);

            items[i].transform.FindChild("Sprite - Shadow").gameObject.SetActive(false);
            items[i].transform.FindChild("Sprite - Tick").gameObject.SetActive(false);

            items[i].gameObject.SetActive(true);
        }

        SpriteCache.Instance.UnloadBundle();

        this.loadingPopup.gameObject.SetActive(false);
    }

    private void OnRewardSelected()
    {
        // Leaves the loading popup opened by StartLeague before choosing where to go next.
        MenuManager.instance.Back();

        if (LeagueManager.instance.isNewLeague)
        {
            Init();
        }
        else
        {
            MenuManager.instance.MoveToPanel(panelContinueLeague);
        }
    }
}
