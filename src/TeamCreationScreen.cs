/*
 * Creates the user's team from the typed name through the CreateTeam cloud call, then loads the
 * team's players and achievements before moving on to shield customization. Accept is enabled only
 * while the name is not empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;

public class TeamCreationScreen : MonoBehaviour {

	public UIInput inputTeamName;
	
	public UIButton buttonAccept;

	public CustomPanel customizeShieldPanel;
	
	private bool registered = false;
	
	private void OnEnable() {
		// The flag stops repeated enables from adding the change handler more than once.
		if(!registered) {
			inputTeamName.onChange.Add(new EventDelegate(this, "OnTeamNameChange"));
			registered = true;
		}
	}

	public void Accept() {
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		parameters.Add ("teamname", inputTeamName.value);

		parameters.Add ("userid", ParseManager.instance.parseUser.ObjectId);
		
		MenuManager.instance.MoveToPanel(MenuManager.instance.GetPanel("11. Loading PopUp") as CustomPopUp);

		ParseManager.instance.CallTask("CreateTeam", parameters, OnTeamCreation, true);
	}

	private void OnTeamNameChange() {
		CheckIfCanAccept();
	}

	/// <summary>
	/// On success the team is cached in PlayerManager, saved locally and its id stored under
	/// "team", and then the PlayerTeam rows pointing at it are queried. On failure the menu goes
	/// Back from the loading popup.
	/// </summary>
	private void OnTeamCreation(Dictionary<string, object> result) {
		bool faulted = bool.Parse(result["faulted"].ToString());

		if (!faulted) {
			Debug.Log(result["data"] as ParseObject);
            TeamParseClass teamPC = new TeamParseClass(result["data"] as ParseObject);

            TeamParseClass.SaveLocally(teamPC);

            PlayerManager.instance.userTeam = teamPC;

			ES2.Save(teamPC.ObjectId, "team");

			ParseManager.instance.DoFindQuery(ParseManager.instance.GetQueryForClass("PlayerTeam").WhereEqualTo("team", ParseObject.CreateWithoutData("Team", teamPC.ObjectId)), OnPlayerTeamReceived);
		}
		
		else {
			Debug.Log("Team creation failed");
			MenuManager.instance.Back();
		}
	}

	private void OnPlayerTeamReceived(IEnumerable<ParseObject> playerTeams) {
		Debug.Log("OnPlayerTeamReceived");

		// A null result ends the chain here, so the shield panel is not reached.
		if(playerTeams != null) {
			foreach(var playerTeam in playerTeams) {
                PlayerManager.instance.userPlayers.Add(new PlayerTeamParseClass(playerTeam));
			}

			StartCoroutine(AchievementManager.Instance.UpdateAchievements(OnAchievementsUpdated));
		}
	}

    private void OnAchievementsUpdated()
    {
        MenuManager.instance.MoveToPanel(customizeShieldPanel);
    }

	private void CheckIfCanAccept() {
		buttonAccept.isEnabled = !string.IsNullOrEmpty(inputTeamName.value);
	}
}
