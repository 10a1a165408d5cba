/*
 * Shows the player's division in the top bar. With multiplayerLeague set, the division comes from
 * the user team's PvP division; otherwise it comes from the old or new PvE league, depending on
 * whether the league has ended. Divisions 1 and 2 switch to the best-leagues shield, while higher
 * divisions show the numbered shield, with a roman-numeral level line for PvE only. Init must be
 * called explicitly, since OnEnable is empty.
 */
using UnityEngine;

public class TopBarDivisionCircle : MonoBehaviour {
	public bool multiplayerLeague;
	public GameObject lastLeaguesContainer;
	public UISprite shieldSprite;
	public UILabel divisionLevelNumberLabel;
	public UILabel divisionNumberLabel;

	public GameObject bestLeaguesContainer;
	public UISprite bestLeaguesShield;

	void OnEnable () {
	
	}

	public void Init(){
		if (multiplayerLeague) {
			int division = PlayerManager.instance.userTeam.PvP_CurrentDivision;
			if (division > 2) {
				SetActiveBestLeaguesComponents(false);
				divisionNumberLabel.text = division.ToString();
				divisionLevelNumberLabel.gameObject.SetActive(false);
				shieldSprite.spriteName = "division" + division.ToString();
			} else {
				SetActiveBestLeaguesComponents(true);
				bestLeaguesShield.spriteName = "division" + division.ToString();
			}
		} else {
			PvE_LeagueParseClass league = LeagueManager.instance.leagueEnded ? LeagueManager.instance.oldPvELeague : LeagueManager.instance.newPvELeague;
			if (league.division > 2) {
				SetActiveBestLeaguesComponents(false);
				this.divisionNumberLabel.text = league.division.ToString();
				divisionLevelNumberLabel.text = "Nivel " + GetRomanNumber(league.divisionLevel);
				this.shieldSprite.spriteName = "division" + league.division.ToString();
			}else{
				SetActiveBestLeaguesComponents(true);
				bestLeaguesShield.spriteName = "division"+league.division.ToString();
			}
		}
	}

	/// <summary>
	/// Shows either the best-leagues group (b true) or the regular division group, never both.
	/// </summary>
	void SetActiveBestLeaguesComponents (bool b)
	{
		divisionNumberLabel.gameObject.SetActive(!b);
		divisionLevelNumberLabel.gameObject.SetActive(!b);
		shieldSprite.gameObject.SetActive(!b);
		lastLeaguesContainer.SetActive(!b);

		bestLeaguesContainer.SetActive (b);
		bestLeaguesShield.gameObject.SetActive (b);
	}

	string GetRomanNumber (int num)
	{
		string r;
		switch (num) {
		case 1:
			r = "I";
			break;
		case 2:
			r = "II";
			break;
		case 3:
			r = "III";
			break;
		case 4:
			r = "IV";
			break;
		// Any level outside 1 to 4 falls back to "I".
		default:
			r = "I";
			break;
		}

		return r;
	}
}
