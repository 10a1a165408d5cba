using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Parse;
using I2.Loc;

/// <summary>
/// Starts an online match. PreparePvpMatchPopup presents the kind of match and leads to the
/// line-up; with the line-up chosen, ShowWaitingPvp leaves a MatchRequest for the matchmaking and
/// ShowWaitingFriend a FriendMatchRequest for the invited friend. The chosen players are marked in
/// use. Once the request is saved the player goes back to the screen the search started from,
/// which lists it.
/// </summary>
public class StartPvPMatchPopUp : MonoBehaviour
{
	public static StartPvPMatchPopUp instance;

	public UILabel labelTitle;
	public UILabel labelMessage;
	public GameObject buttonSelectAlignment;
	public GameObject buttonClose;
	public GameObject loadingGizmo;

	public int matchTurnSecondsDuration = 86400;
	public Friend invitedFriend;

	private int gameModeWin;

	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);
	}

	public void PreparePvpMatchPopup(int gameModeWin)
	{
		this.gameModeWin = gameModeWin;
		bool official = gameModeWin == (int)PvPMatch.GameModeWin.OFFICIAL_LINE;
		Show(ScriptLocalization.Get(official ? "PARTIDO OFICIAL" : "PARTIDO AMISTOSO"),
			ScriptLocalization.Get(official ? "Los partidos oficiales cuentan para la clasificación online." : "Los partidos amistosos no cuentan para la clasificación online."));
		SetState(true, true, false);
	}

	public void OnSelectAlignmentClicked()
	{
		PrematchScreen.instance.currentState = PrematchScreen.State.SearchPvpMatch;
		MenuManager.instance.MoveToPanel(PrematchScreen.instance.GetComponent<CustomPanel>());
	}

	public void OnCloseClicked()
	{
		MenuManager.instance.Back();
	}

	public void ShowWaitingPvp(Dictionary<string, object> alignment)
	{
		Show(ScriptLocalization.Get("BUSCANDO RIVAL"), ScriptLocalization.Get("Estamos buscando un rival para tu equipo."));
		ParseObject request = new ParseObject("MatchRequest");
		request["matchType"] = gameModeWin;
		request["requestDate"] = DateTime.UtcNow;
		StartCoroutine(_SendRequest(request, "alignmentTeam", alignment));
	}

	public void ShowWaitingFriend(Dictionary<string, object> alignment)
	{
		Show(ScriptLocalization.Get("INVITANDO A TU AMIGO"), ScriptLocalization.Get("Estamos enviando la invitación a") + " " + invitedFriend.nickname_.ToUpper());
		StartCoroutine(_SendFriendRequest(alignment));
	}

	void Show(string title, string message)
	{
		labelTitle.text = title;
		labelMessage.text = message;
		SetState(false, false, true);
		MenuManager.instance.MoveToPanel(GetComponent<CustomPopUp>());
	}

	void SetState(bool selectAlignment, bool close, bool loading)
	{
		buttonSelectAlignment.SetActive(selectAlignment);
		buttonClose.SetActive(close);
		loadingGizmo.SetActive(loading);
	}

	IEnumerator _SendFriendRequest(Dictionary<string, object> alignment)
	{
		List<ParseObject> teams = new List<ParseObject>();
		yield return StartCoroutine(ParseManager.instance.DoFindQueryCoroutine(ParseObject.GetQuery("Team")
			.WhereMatchesQuery("user", ParseUser.Query.WhereEqualTo("nickname", invitedFriend.nickname_)), teams));

		if (teams.Count == 0)
		{
			ShowFailure();
			yield break;
		}
		ParseObject request = new ParseObject("FriendMatchRequest");
		request["invitedTeam"] = ParseObject.CreateWithoutData("Team", teams[0].ObjectId);
		yield return StartCoroutine(_SendRequest(request, "requesterAlignment", alignment));
	}

	/// <summary>
	/// The line-up goes twice: by player master (alignmentKey) and by the team's own players
	/// (alignmentKey + "PT"), with the power-ups apart.
	/// </summary>
	IEnumerator _SendRequest(ParseObject request, string alignmentKey, Dictionary<string, object> alignment)
	{
		Dictionary<string, object> lineUp = new Dictionary<string, object>();
		Dictionary<string, object> lineUpPT = new Dictionary<string, object>();
		List<PlayerTeamParseClass> players = new List<PlayerTeamParseClass>();
		List<ParseObject> objectsToSave = new List<ParseObject>() { request };

		foreach (KeyValuePair<string, object> slot in alignment)
		{
			if (slot.Key == "powerUps")
				continue;
			PlayerTeamParseClass player = PlayerManager.instance.userPlayers.Find(x => x.player.ObjectId == slot.Value.ToString());
			lineUp[slot.Key] = slot.Value;
			lineUpPT[slot.Key] = player.ObjectId;
			player.inUse = true;
			players.Add(player);
			objectsToSave.Add(player.parseObject);
		}

		request["requesterTeam"] = ParseObject.CreateWithoutData("Team", PlayerManager.instance.userTeam.ObjectId);
		request[alignmentKey] = lineUp;
		request[alignmentKey + "PT"] = lineUpPT;
		request["powerUps"] = alignment["powerUps"];
		request["matchTurnSecondsDuration"] = matchTurnSecondsDuration;

		Task save = ParseObject.SaveAllAsync(objectsToSave);
		while (!save.IsCompleted)
			yield return null;

		if (save.IsFaulted || save.IsCanceled)
		{
			foreach (PlayerTeamParseClass player in players)
				player.inUse = false;
			ShowFailure();
			yield break;
		}

		PlayerManager.instance.playersChanged = true;
		// Closes this popup, then leaves the line-up for the screen the search started from.
		MenuManager.instance.Back();
		MenuManager.instance.Back();
	}

	void ShowFailure()
	{
		labelMessage.text = ScriptLocalization.Get("No se ha podido enviar la petición. Inténtalo de nuevo.");
		SetState(false, true, false);
	}
}
