/*
 * Runs the login panel. Each time it is shown it hides the top and bottom bars and both option
 * groups. It then either logs in again automatically with the stored login type or shows the
 * manual options. The isMakingAutologin flag tells the guest, e-mail and Facebook callbacks
 * whether a failure came from an automatic or a manual attempt. A successful login clears the
 * global autoLogin flag. A random localized status line changes every three seconds while the
 * panel is active.
 */
using UnityEngine;
using I2.Loc;
using System.Collections.Generic;

public class LoginScreen : MonoBehaviour {

    private List<string> logMessages;
    public CustomPanel panelManagerCreation;
    public CustomPopUp loadingPopUp;
    public CustomPopUp emailLoginPopup;

    public GameObject loginOptions;
    public GameObject autoLogin;

    public GameObject guestButton;

    /// <summary>
    /// Set before each automatic attempt and cleared by EnableLoginOptions; the callbacks read it
    /// to choose how to handle a failure.
    /// </summary>
    public bool isMakingAutologin = false;
    public UILabel labelProgress;

    void OnEnable()
    {
        BottomTopBarsPanel.instance.ShowTopBottomBars(false);
        loginOptions.SetActive(false);
        autoLogin.SetActive(false);
        SelectAutologinOrLogin();
        // On the first activation Unity calls OnEnable before Start, so the list is still null and
        // Start begins the rotation that time.
        if (logMessages != null)
        {
            ChangeLogMessage();
        }
    }

    /// <summary>
    /// Stops the self-repeating message rotation while the panel is hidden; OnEnable starts it again.
    /// </summary>
    void OnDisable()
    {
        CancelInvoke("ChangeLogMessage");
    }

    void Start()
    {
        logMessages = new List<string>();
        logMessages.Add(ScriptLocalization.Get("Calentando"));
        logMessages.Add(ScriptLocalization.Get("Limpiando vestuarios"));
        logMessages.Add(ScriptLocalization.Get("Preparando la estrategia"));
        logMessages.Add(ScriptLocalization.Get("Practicando tiros libres"));
        logMessages.Add(ScriptLocalization.Get("Activando aspersores"));
        logMessages.Add(ScriptLocalization.Get("Organizando al personal"));
        logMessages.Add(ScriptLocalization.Get("Actualizando datos oficiales"));
        logMessages.Add(ScriptLocalization.Get("Preparando uniformes"));
        logMessages.Add(ScriptLocalization.Get("Practicando pases"));
        logMessages.Add(ScriptLocalization.Get("Preparando campo"));
        logMessages.Add(ScriptLocalization.Get("Clasificando jugadores"));
        logMessages.Add(ScriptLocalization.Get("Preparando ofertas"));
        logMessages.Add(ScriptLocalization.Get("Buscando nuevos talentos"));
        logMessages.Add(ScriptLocalization.Get("Preparando rueda de prensa"));


        // Start runs only once; after the panel is shown again OnEnable restarts the rotation.
        ChangeLogMessage();
    }

    public void FacebookLogin()
    {
        // The login starts before the loading popup is shown; on a manual failure OnFacebookLogin
        // calls MenuManager.Back.
        LoginManager.instance.FacebookLogin(OnFacebookLogin);
        MenuManager.instance.MoveToPanel(loadingPopUp);
    }

    public void EmailLogin()
    {
        MenuManager.instance.MoveToPanel(emailLoginPopup);
    }

    public void GuestLogin()
    {
        // Stored guest credentials allow a direct login. Without them the login type is set to
        // Guest and manager creation opens. The as-cast yields null if that panel is not a
        // CustomPopUp.
        if (PlayerPrefs.HasKey("guest_username") && PlayerPrefs.HasKey("guest_password"))
        {
            MenuManager.instance.MoveToPanel(loadingPopUp);
            LoginManager.instance.GuestLogin(OnGuestLogin);
        }
        else
        {
            LoginManager.instance.currentLoginType = LoginManager.LoginType.Guest;
            MenuManager.instance.MoveToPanel(panelManagerCreation as CustomPopUp);
        }
    }

    void ChangeLogMessage()
    {
        labelProgress.text = logMessages[Random.Range(0, logMessages.Count)];
        // Reschedules itself every 3 s until OnDisable cancels it.
        Invoke("ChangeLogMessage", 3.0f);
    }

    void SelectAutologinOrLogin()
    {
        // Each automatic case shows the auto-login view and sets the flag before starting its
        // login. LoginType.None, or autoLogin being false, shows the manual options.
        if (GlobalManager.instance.autoLogin)
        {
            switch (LoginManager.instance.currentLoginType)
            {
                case LoginManager.LoginType.Guest:
                    EnableAutoLogin();
                    isMakingAutologin = true;
                    LoginManager.instance.GuestLogin(OnGuestLogin);
                    break;
                case LoginManager.LoginType.Email:
                    EnableAutoLogin();
                    isMakingAutologin = true;
                    EmailAutoLogin();
                    break;
                case LoginManager.LoginType.Facebook:
                    EnableAutoLogin();
                    isMakingAutologin = true;
                    LoginManager.instance.FacebookLogin(OnFacebookLogin);
                    break;
                case LoginManager.LoginType.None:
                    EnableLoginOptions();
                    break;
            }
        }
        else
        {
            EnableLoginOptions();
        }
    }

    public void EmailAutoLogin()
    {
        // Reads the stored e-mail and session; a missing key gives PlayerPrefs' default string.
        LoginManager.instance.EmailSessionLogin(PlayerPrefs.GetString("email_username"), PlayerPrefs.GetString("email_session"), OnEmailAutoLogin);
    }

    void EnableLoginOptions()
    {
        isMakingAutologin = false;
        loginOptions.SetActive(true);
        autoLogin.SetActive(false);
    }

    void EnableAutoLogin()
    {
        loginOptions.SetActive(false);
        autoLogin.SetActive(true);
    }

    void OnGuestLogin(bool logged)
    {
        if (logged)
        {
            // Clearing autoLogin means the next OnEnable shows the manual options instead of
            // logging in again.
            GlobalManager.instance.autoLogin = false;
        }
        else
        {
            if (isMakingAutologin)
            {
                EnableLoginOptions();
                MessagePopup.instance.ShowConnectionProblemPopup();
            }
            else
            {
                // A manual attempt had moved to loadingPopUp before this callback, so it steps
                // back before the options and the connection popup are shown.
                MenuManager.instance.Back();
                EnableLoginOptions();
                MessagePopup.instance.ShowConnectionProblemPopup();
            }
        }
    }

    void OnEmailAutoLogin(bool logged)
    {
        if (logged)
        {
            GlobalManager.instance.autoLogin = false;
        }
        else
        {
            // A failed e-mail session login made outside auto-login is not handled here.
            if (isMakingAutologin)
            {
                EnableLoginOptions();
                MessagePopup.instance.ShowConnectionProblemPopup();
            }
        }
    }

    void OnFacebookLogin(bool logged)
    {
        if (logged)
        {
            GlobalManager.instance.autoLogin = false;
        }
        else
        {
            if (isMakingAutologin)
            {
                EnableLoginOptions();
                MessagePopup.instance.ShowConnectionProblemPopup();
            }
            else
            {
                // Unlike the guest path, the manual Facebook failure does not call
                // EnableLoginOptions.
                MenuManager.instance.Back();
                MessagePopup.instance.ShowConnectionProblemPopup();   
            }
        }
    }

}
