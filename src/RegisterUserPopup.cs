/*
 * EmailSignup copies the inputs into fields, then validates them in a fixed order, and the first
 * failure shows its message and stops. On success it calls the registration API with a callback
 * and pushes the loading popup. The callbacks chain: the API result leads to
 * LoginManager.EmailSignUp, which leads to OnEmailSignUp. OnEmailSignUp leaves the loading popup
 * and then either opens manager creation or shows an error.
 */
using UnityEngine;
using System;
using SimpleJSON;
using Facebook.MiniJSON;
using Facebook;
using Parse;
using com.ootii.Messages;
using I2.Loc;

/// <summary>
/// Email signup: validates input, registers first with AlleRoAPI, then signs up through
/// LoginManager.
/// </summary>
public class RegisterUserPopup : MonoBehaviour
{
    public UILabel labelFeedback;
    public UIInput inputUsername;
    public UIInput inputPassword;
    public UIInput inputPasswordConfirmation;
    public UIToggle termsToggle;
    public CustomPopUp loadingPopup;
    public CustomPopUp termsAndConditionsPopup;
    public CustomPopUp managerCreationPopup;

    /// <summary>
    /// Kept in fields because OnRegisterBRIBERIXUser needs the username and password after the
    /// asynchronous registration returns.
    /// </summary>
    public string username;
    public string password;
    public string confirmedPassword;

    private void OnEnable()
    {
        labelFeedback.gameObject.SetActive(false);
    }

    public void EmailSignup()
    {
        username = inputUsername.value.ToLower();
        password = inputPassword.value;
        confirmedPassword = inputPasswordConfirmation.value;

        if (CheckIfCanSignup())
        {
            LoginManager.instance.currentLoginType = LoginManager.LoginType.Email;

            Singleton<AlleRoAPI>.Instance.RegisterUser(OnRegisterBRIBERIXUser, true, password, username, false, false);

            MenuManager.instance.MoveToPanel(loadingPopup);
        }
    }

    void OnRegisterBRIBERIXUser(bool registerResult)
    {
        if (registerResult)
        {
            LoginManager.instance.EmailSignUp(username, password, OnEmailSignUp);
        }
        else
        {
            // An API failure goes straight to the shared failure path and never reaches
            // LoginManager.
            OnEmailSignUp(false);
        }
    }

    void OnEmailSignUp(bool logged)
    {
        Debug.Log("SignUp: " + logged);

        if (logged)
        {
            // Builds a UserParseClass from the current Parse user; the reference is not kept.
            new UserParseClass(ParseManager.instance.parseUser);

            // Back first leaves the loading popup pushed in EmailSignup, so manager creation opens
            // in its place.
            MenuManager.instance.Back();
            MenuManager.instance.MoveToPanel(managerCreationPopup);
        }
        else
        {
            MenuManager.instance.Back();

            labelFeedback.text = ScriptLocalization.Get("Problema registrando el usuario BRIBERIX. Vuelva a intentarlo en unos momentos");
            labelFeedback.gameObject.SetActive(true);
        }
    }

    private bool CheckIfCanSignup()
    {
        // Checks run email, empty password, mismatch, then terms. Only the first failing message
        // is shown.
        if (!BZUtils.IsValidEmail(username))
        {
            labelFeedback.text = ScriptLocalization.Get("Dirección de correo no válida");
            labelFeedback.gameObject.SetActive(true);
            return false;
        }

        if (String.IsNullOrEmpty(password))
        {
            labelFeedback.text = ScriptLocalization.Get("Contraseña vacía");
            labelFeedback.gameObject.SetActive(true);
            return false;
        }

        if (password != confirmedPassword)
        {
            labelFeedback.text = ScriptLocalization.Get("Las contraseñas indicadas no son iguales");
            labelFeedback.gameObject.SetActive(true);
            return false;
        }

        if (!termsToggle.value)
        {
            labelFeedback.text = ScriptLocalization.Get("No has aceptado las condiciones legales");
            labelFeedback.gameObject.SetActive(true);
            return false;
        }

        return true;
    }

    public void GoToTermsPopup()
    {
        MenuManager.instance.MoveToPanel(termsAndConditionsPopup);
    }
}
