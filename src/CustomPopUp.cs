/*
 * A panel shown as a popup: Show brings it to the front of NGUI's draw order and logs a screen
 * view named after its GameObject before activating it.
 */
using UnityEngine;

public class CustomPopUp : CustomPanel {

    bool playAudio;

    public override void Show()
    {       
        NGUITools.BringForward(gameObject);

        if(playAudio)
            AudioManager.instance.dialogOpen.FXPlay();

        GoogleAnalyticsManager.Instance.LogScreen("PopUp/" + gameObject.name);

        base.Show();
    }

    public override void Hide()
    {
        if (playAudio)
            AudioManager.instance.dialogClose.FXPlay();

        base.Hide();
    }
}
