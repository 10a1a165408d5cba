/*
 * Handles an email login form. EmailLogin reads and checks the inputs, shows a loading popup and
 * passes the credentials to LoginManager. LoginManager's callback, OnEmailLogin, closes the popup
 * with Back and shows an error if the login failed.
 */
using UnityEngine;

public class EmailLoginPopup : MonoBehaviour {

	public CustomPopUp registerUserPopup;
	public CustomPanel loadingPanel;
	public UIInput inputUsername;
	public UIInput inputPassword;
	public UIButton buttonLogin;
	public UIButton buttonSignUp;
	public UILabel labelEmailFeedback;

	public string username;
	public string password;

	void OnEnable()
	{
		labelEmailFeedback.gameObject.SetActive (false);
	}

	public void EmailLogin()
	{	
		labelEmailFeedback.gameObject.SetActive (false);
		// The username is sent lowercased, whatever case was typed.
		username = inputUsername.value.ToLower();
		password = inputPassword.value;

		inputUsername.Submit();

		if (CheckIfCanLogin ())
		{			
			// The loading popup opens as a PopUp movement, so the Back in OnEmailLogin closes it
			// with PopUpClose and leaves this form shown.
			MenuManager.instance.MoveToPanel (loadingPanel as CustomPopUp);
			LoginManager.instance.EmailLogin (username,password,OnEmailLogin);
		}
	}

	void OnEmailLogin(bool logged)
	{
		Debug.Log ("EmailLoginPopup - OnEmailLogIn: " + logged);
		if (!logged) {
			MenuManager.instance.Back ();
			labelEmailFeedback.text =  I2.Loc.ScriptLocalization.Get("Usuario o contraseña incorrecta. ¿Eres un usuario BRIBERIX? ¿Has activado tu cuenta BRIBERIX?");
			labelEmailFeedback.gameObject.SetActive (true);
		}
	}

	public void GoToRegisterPopup()
	{
		MenuManager.instance.MoveToPanel (registerUserPopup);
	}

	bool CheckIfCanLogin()
	{
		
		// The email check runs first, so an invalid address shows only its own message even when
		// the password is also empty.
		if(!BZUtils.IsValidEmail(username))
		{
			labelEmailFeedback.text =  I2.Loc.ScriptLocalization.Get("Dirección de correo no válida");
			labelEmailFeedback.gameObject.SetActive (true);
			return false;
		}

		if(string.IsNullOrEmpty(password))
		{
			labelEmailFeedback.text =  I2.Loc.ScriptLocalization.Get("Contraseña vacía");
			labelEmailFeedback.gameObject.SetActive (true);
			return false;
		}

		return true;
	}
}
