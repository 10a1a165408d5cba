/*
 * Shows a localized one-button message: each public Show method fills the title and text labels,
 * then asks MenuManager to move to this popup's CustomPopUp, and accepting goes back through
 * MenuManager.
 */
using UnityEngine;
using I2.Loc;

/// <summary>
/// A title and message with one accept button, opened over the current panel through MenuManager.
/// </summary>
public class MessagePopup : MonoBehaviour
{
	public static MessagePopup instance;

	public UILabel labelTitle;
	public UILabel labelMessage;

	void Awake()
	{
		instance = this;
		// instance is set before the panel hides, so other code can reach the popup while it is
		// closed.
		gameObject.SetActive(false);
	}

	public void ShowConnectionProblemPopup()
	{
		// The Spanish text itself is the term passed to ScriptLocalization.Get.
		Show(ScriptLocalization.Get("ERROR DE CONEXIÓN"), ScriptLocalization.Get("No se ha podido conectar con el servidor. Comprueba tu conexión a internet e inténtalo de nuevo."));
	}

	public void ShowRejectedPurchasePopup()
	{
		Show(ScriptLocalization.Get("COMPRA RECHAZADA"), ScriptLocalization.Get("No se ha podido verificar la compra, así que no se ha añadido nada a tu cuenta."));
	}

	void Show(string title, string message)
	{
		labelTitle.text = title;
		labelMessage.text = message;
		MenuManager.instance.MoveToPanel(GetComponent<CustomPopUp>());
	}

	public void OnAcceptClicked()
	{
		MenuManager.instance.Back();
	}
}
