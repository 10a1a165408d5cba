/*
 * Lets the player pick a nickname and blocks acceptance until a server check confirms that no user
 * already holds it. Every edit marks the name as taken, disables the accept button and restarts a
 * one-second timer. When the timer fires, a coroutine counts users with that nickname and then
 * re-enables the button if the name is free and non-empty. Accepting saves the nickname through
 * the "SetUserNickname" cloud call. For guest logins, a guest sign-up runs first, and its callback
 * then performs the same save.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;
using I2.Loc;
using System.Threading.Tasks;

public class NicknameScreen : MonoBehaviour {

	public UIInput inputNickname;
	public UILabel labelNickNameFeedback;
	public UIButton buttonAcceptNickName;
	public CustomPanel panelTeamCreation;

	public bool nickNameExists;

	#region MonoBehaviour
	void OnEnable()
	{
		// Text changes and per-character validation both lead to the same debounced check.
		inputNickname.onChange.Add(new EventDelegate(this,"OnNicknameChanged"));
		inputNickname.onValidate += OnNicknameValidation;

		labelNickNameFeedback.gameObject.SetActive(false);
	}
	#endregion

	#region UICallbacks
	public void AcceptButton()
	{
		if(LoginManager.instance.currentLoginType == LoginManager.LoginType.Guest)
		{
			GuestSignup();
		}else
		{
			SetNickname();
		}
	}
	#endregion

	#region Logic
	private void GuestSignup()
	{
		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
		// OnGuestSignUp closes the loading popup opened here, whether sign-up succeeds or fails.
		LoginManager.instance.GuestSignUp(inputNickname.value,OnGuestSignUp);
	}
	private void SetNickname()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("nickname",inputNickname.value);

		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);
		ParseManager.instance.CallTask("SetUserNickname",dictionary,OnNicknameSaved,true,5);		
	}
	private void CheckIfCanAcceptNickName()
	{
		buttonAcceptNickName.isEnabled = !nickNameExists && !string.IsNullOrEmpty(inputNickname.value); 
	}
	#endregion

	#region Callbacks
	private void OnNicknameSaved(Dictionary<string, object> d)
	{
		// The user refresh is started but not awaited, so the menu changes below do not wait for
		// it.
		ParseManager.instance.parseUser.FetchAsync();
		MenuManager.instance.Back();
		MenuManager.instance.Back();
		MenuManager.instance.MoveToPanel(panelTeamCreation as CustomPopUp);
	}
	private void OnNicknameChanged()
	{
		// The name counts as taken until the delayed query proves otherwise, which keeps the
		// button disabled while the user types.
		nickNameExists = true;
		CheckIfCanAcceptNickName();
		CancelInvoke("CheckIfNicknameExists");
		// Cancelling first gives a debounce: typing five characters quickly leaves one check, run
		// one second after the last keystroke.
		Invoke("CheckIfNicknameExists",1f);
	}
	private char OnNicknameValidation(string text, int charIndex, char charAdded)
	{
		nickNameExists = true;
		CheckIfCanAcceptNickName();
		CancelInvoke("CheckIfNicknameExists");		
		Invoke("CheckIfNicknameExists",1f);
		// The character is returned unchanged, so this hook only triggers the check and never
		// rejects input.
		return charAdded;
	}
	private void OnGuestSignUp(bool logged)
	{
		Debug.Log("NicknameScreen - OnGuestSignUp: " + logged);
		if(logged)
		{
			new UserParseClass(ParseManager.instance.parseUser);
			// The loading popup is closed before SetNickname opens it again.
			MenuManager.instance.Back();
			SetNickname();	
		}
		else
		{
			MenuManager.instance.Back();
		}
	}
	#endregion

	#region Coroutines
	private void CheckIfNicknameExists()
	{
		StartCoroutine(_CheckIfNicknameExists());
	}
	private IEnumerator _CheckIfNicknameExists()
	{
		// The button is disabled while the query is in flight.
		buttonAcceptNickName.isEnabled = false;
		var query = ParseUser.Query.WhereEqualTo("nickname", inputNickname.value);
		Task<int> t = query.CountAsync(); 
		// The task is polled once per frame, so the main thread is not blocked waiting for the
		// server.
		while(!t.IsCompleted)
		{
			yield return null;
		}							
		// Any user holding the name marks it as taken.
		nickNameExists = (t.Result > 0);
		if(nickNameExists)
		{
			labelNickNameFeedback.gameObject.SetActive(true);
			labelNickNameFeedback.text = ScriptLocalization.Get("Nombre de mánager ya existente", false);
		}else
		{	
			labelNickNameFeedback.gameObject.SetActive(false);
		}

		CheckIfCanAcceptNickName();
	}
	#endregion


}
