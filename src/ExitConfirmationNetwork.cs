/*
 * Exit-confirmation dialog: each time it is shown, it sets a localized warning chosen by the
 * current match type. Accepting quits the application; cancelling only hides the dialog.
 */
using UnityEngine;
using I2.Loc;

public class ExitConfirmationNetwork : MonoBehaviour {

	public UILabel message;

	/// <summary>
	/// Runs on every activation, so the text follows the current match; a match type with no case
	/// leaves the label's previous text.
	/// </summary>
	void OnEnable(){

		switch (GameManager.Instance.currentMatch.type) {
		case GenericMatch.MatchType.Pve:
			message.text = ScriptLocalization.Get("Si abandonas el partido lo perderás con un resultado de 3-0 a no ser que tu puntuación sea peor.");
			break;
		case GenericMatch.MatchType.Pvp:
		case GenericMatch.MatchType.PvpRanked:
			message.text = ScriptLocalization.Get("Al ser un partido online podrás volver más tarde. Ten en cuenta que el tiempo no se para.");
			break;
		case GenericMatch.MatchType.PvpFast:
		case GenericMatch.MatchType.PvpFastRanked:
			message.text = ScriptLocalization.Get("Si abandonas el partido lo perderás con un resultado de 3-0 a no ser que tu puntuación sea peor.");
			break;
		case GenericMatch.MatchType.Tutorial:
			message.text = ScriptLocalization.Get("El tutorial se te volverá a mostrar cuando vuelvas a inciiar la aplicación.");
			break;
		}
	}

	public void OnAcceptClicked() {
		Debug.Log ("Exit application");
		Application.Quit ();
	}

	public void OnCancelClicked() {
		Debug.Log ("Exit application");
		// Only deactivates this object, so reopening runs OnEnable again.
		gameObject.SetActive (false);
	}
	
}
