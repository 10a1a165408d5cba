using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The single player league panel: the table, the week and the division of the current league,
/// or of the one just ended with its result over them.
/// </summary>
public class ContinueLeagueScreen : MonoBehaviour
{
	public List<TeamItem> teamItems;

	public TopBarDivisionCircle divisionCircle;

	public EndLeaguePopup endLeaguePopup;

	void OnEnable()
	{
		BottomTopBarsPanel.instance.ShowTopBottomBars(true);
		BottomTopBarsPanel.instance.ActiveMainMenuButton(1);

		PvE_LeagueParseClass league = LeagueManager.instance.leagueEnded ? LeagueManager.instance.oldPvELeague : LeagueManager.instance.newPvELeague;

		// The teams come sorted by position.
		for (int i = 0; i < league.teams.Count; i++)
		{
			Dictionary<string, object> team = league.teams[i] as Dictionary<string, object>;
			string position = (i + 1).ToString();

			if (team.ContainsKey("user"))
			{
				teamItems[i].InitAsUser(position, team["name"].ToString(), team["score"].ToString(), team["points"].ToString());
			}
			else
			{
				teamItems[i].Init(position, team["name"].ToString(), team["score"].ToString(), team["points"].ToString());
			}
			teamItems[i].SetPosition(position);
		}

		divisionCircle.Init();

		endLeaguePopup.gameObject.SetActive(LeagueManager.instance.leagueEnded);
		if (LeagueManager.instance.leagueEnded)
		{
			endLeaguePopup.ReadLeagueValues();
		}
	}

	public void OnPlayClicked()
	{
		PrematchScreen.instance.currentState = PrematchScreen.State.PvEMatch;

		MenuManager.instance.MoveToPanel(PrematchScreen.instance.GetComponent<CustomPanel>());
	}
}
