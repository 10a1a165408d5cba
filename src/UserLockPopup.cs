using UnityEngine;

/// <summary>
/// Shown in a PvP match when the server refuses the turn because the account is playing on
/// another device (failCode 1). The turn is lost, so the only way on is back to the menu.
/// </summary>
public class UserLockPopup : MonoBehaviour
{
	public static UserLockPopup instance;

	public UILabel labelMessage;

	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}

	public void Show()
	{
		labelMessage.text = I2.Loc.ScriptLocalization.Get("Tu cuenta se está usando en otro dispositivo. Este turno no se ha guardado.");
		NGUITools.SetActive(gameObject, true);
		NGUITools.BringForward(gameObject);
	}

	public void OnAcceptClicked()
	{
		NGUITools.SetActive(gameObject, false);
		GameManager.Instance.GoToMainMenu();
	}
}
