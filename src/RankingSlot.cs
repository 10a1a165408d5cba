/*
 * Fills one ranking row from a team ParseObject. The position picks the badge styling: 1 to 3 get
 * a crown tinted with their own color, -1 shows the elo gap to the user's team or a "TÚ" marker on
 * the user's own row, and any other value shows the plain number. The rest of the row takes the
 * division shield, the owner's nickname, the team shield and the elo score from fields of the same
 * object.
 */
using UnityEngine;
using Parse;
using System.Collections.Generic;

public class RankingSlot : MonoBehaviour
{
	public ParseObject teamParseObject;
	public UILabel positionLabel;
	public UISprite positionBackground;
	public UISprite positionCrown;
	public UISprite positionCrownbackground;
	public GameObject divisionShield;
	public GameObject officialShield;
	public UILabel teamName;
	public UILabel playerName;
	public UILabel divisionLabel;
	public UILabel eloPoints;
	public UITexture textureTeam;
	public UISprite spriteTeam;
	public Color position1;
	public Color position2;
	public Color position3;
	public Color positionN;
	public Color grayTextcolor;
	public Color whiteTextcolor;
	
	/// <summary>
	/// userTeamObject is read only in the -1 case, where it is the reference for the elo
	/// difference.
	/// </summary>
	public void assignParseTeamInfo (ParseObject teamObject, int position, ParseObject userTeamObject)
	{
		teamParseObject = teamObject;

		teamName.text = teamParseObject.Get <string> ("name");
		switch (position) {
		case 1:
			positionLabel.gameObject.SetActive (true);
			positionBackground.gameObject.SetActive (true);
			positionCrown.gameObject.SetActive (true);
			positionCrownbackground.gameObject.SetActive (true);
			
			positionLabel.color = grayTextcolor;
			positionBackground.color = position1;
			positionCrownbackground.color = position1;
			positionCrown.color = position1;
			positionLabel.text = position.ToString ();
			break;
		case 2:

			positionLabel.gameObject.SetActive (true);
			positionBackground.gameObject.SetActive (true);
			positionCrown.gameObject.SetActive (true);
			positionCrownbackground.gameObject.SetActive (true);
			positionLabel.color = grayTextcolor;
			positionBackground.color = position2;
			positionCrown.color = position2;
			positionCrownbackground.color = position2;
			positionLabel.text = position.ToString ();
			break;
		case 3:
			positionLabel.gameObject.SetActive (true);
			positionBackground.gameObject.SetActive (true);
			positionCrown.gameObject.SetActive (true);
			positionCrownbackground.gameObject.SetActive (true);
			positionLabel.color = grayTextcolor;
			positionBackground.color = position3;
			positionCrown.color = position3;
			positionCrownbackground.color = position3;
			positionLabel.text = position.ToString ();
			break;
		// Position -1 shows the signed elo difference instead of a rank: a team at 1250 against a
		// user at 1200 shows "+50", one at 1150 shows "-50", and an equal score shows "=".
		case -1:
			positionLabel.gameObject.SetActive (true);
			positionBackground.gameObject.SetActive (true);
			positionCrown.gameObject.SetActive (false);
			positionCrownbackground.gameObject.SetActive (false);
			positionBackground.color = positionN;
			// Rows are matched to the user's team by ObjectId, not by object reference.
			if (teamParseObject.ObjectId != userTeamObject.ObjectId) {
				positionLabel.color = ColorManager.baseLabelWhite;
				if (teamParseObject.Get<int> ("elo") > userTeamObject.Get<int> ("elo")) {
					positionLabel.text = "+" + (teamParseObject.Get<int> ("elo") - userTeamObject.Get<int> ("elo")).ToString ();
				} else if (teamParseObject.Get<int> ("elo") < userTeamObject.Get<int> ("elo")) {
					positionLabel.text = "-" + (userTeamObject.Get<int> ("elo") - teamParseObject.Get<int> ("elo")).ToString ();
				} else {
					positionLabel.text = "=";
				}
			} else {
				positionLabel.color = positionN;
				positionBackground.color = ColorManager.UIBlue;
				positionLabel.text = "TÚ";
			}


			break;
		default:
			positionLabel.gameObject.SetActive (true);
			positionBackground.gameObject.SetActive (true);
			positionLabel.color = ColorManager.baseLabelWhite;
			positionBackground.color = positionN;
			positionCrown.gameObject.SetActive (false);
			positionCrownbackground.gameObject.SetActive (false);
			positionLabel.text = position.ToString ();
			break;
		}

		// Divisions 1 and 2 use the official shield sprite with no number label; higher divisions
		// show the numbered division shield. Both sprite names are "division" plus the number, so
		// division 4 uses "division4".
		if (teamParseObject.Get<int> ("PvP_CurrentDivision") <= 2) {
			divisionShield.SetActive (false);
			officialShield.SetActive (true);
			officialShield.GetComponent<UISprite> ().spriteName = "division" + teamParseObject.Get<int> ("PvP_CurrentDivision");
		} else {
			divisionShield.SetActive (true);
			officialShield.SetActive (false);
			divisionLabel.text = teamParseObject.Get<int> ("PvP_CurrentDivision").ToString ();
			divisionShield.GetComponent<UISprite> ().spriteName = "division" + teamParseObject.Get<int> ("PvP_CurrentDivision").ToString ();
		}

		// The "user" field is first read as a dictionary, and it is read as a ParseUser only when
		// that attempt leaves the dictionary null.
		if (teamParseObject.ContainsKey ("user")) {
			Dictionary<string, object> userGenericData = new Dictionary<string, object> ();
			teamParseObject.TryGetValue<Dictionary<string, object>> ("user", out userGenericData);
			if (userGenericData != null) {
				if (userGenericData.ContainsKey ("nickname")) {
					playerName.text = teamParseObject.Get<Dictionary<string, object>> ("user") ["nickname"].ToString ();
				} else {
					playerName.text = "Nickname Not Found";
				}
			} else {
				ParseUser tempUser;
				teamParseObject.TryGetValue<ParseUser> ("user", out tempUser);
				if (tempUser != null) {
					playerName.text = tempUser.Get<string> ("nickname");
				} else {
					playerName.text = "Nickname Not Found";
				}
			}
		} else if (teamParseObject.ObjectId == PlayerManager.instance.userTeam.ObjectId) {
			playerName.text = ParseManager.instance.parseUser.Get<string> ("nickname");
		} else {
			playerName.text = "Nickname Error";
		}

		// A "custom" shield is rendered into a texture from the team's "shield" data; any other
		// value is used directly as a sprite name. With no equippedShield, both shield views are
		// hidden.
		if (teamObject.ContainsKey ("equippedShield")) {
			if (teamObject.Get<string> ("equippedShield") == "custom") {
				textureTeam.mainTexture = Singleton<ShieldTextureGenerator>.Instance.GenerateShield (teamObject.Get<Dictionary<string, object>> ("shield"));
				spriteTeam.gameObject.SetActive (false);
				textureTeam.gameObject.SetActive (true);
			} else {
				spriteTeam.spriteName = teamObject.Get<string> ("equippedShield");
				spriteTeam.gameObject.SetActive (true);
				textureTeam.gameObject.SetActive (false);
			}
		} else {
			textureTeam.gameObject.SetActive (false);
			spriteTeam.gameObject.SetActive (false);
		}

		eloPoints.text = teamObject.Get<int> ("elo").ToString ();
	}

}
