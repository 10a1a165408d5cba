using UnityEngine;
using I2.Loc;

/// <summary>
/// Tells the player a newer version is out. Its buttons call VersionManager.UpdateApplication and
/// VersionManager.NotUpdateApplication; a required update turns the second one into "exit".
/// </summary>
public class NewVersionPopup : MonoBehaviour
{
	public UILabel labelMessage;
	public UILabel labelNotUpdateButton;

	public void SetRequiredUpdatePopup(bool isRequired)
	{
		if (isRequired)
		{
			labelMessage.text = ScriptLocalization.Get("Hay una nueva versión disponible. Tienes que actualizar el juego para seguir jugando.");
			labelNotUpdateButton.text = ScriptLocalization.Get("SALIR");
		}
		else
		{
			labelMessage.text = ScriptLocalization.Get("Hay una nueva versión disponible. ¿Quieres actualizar ahora?");
			labelNotUpdateButton.text = ScriptLocalization.Get("MÁS TARDE");
		}
		NGUITools.SetActive(gameObject, true);
		NGUITools.BringForward(gameObject);
	}

	public void Hide()
	{
		NGUITools.SetActive(gameObject, false);
	}
}
