/*
 * Forwards a click to the album screen so it shows the stickers for teamId.
 */
using UnityEngine;

public class TeamFilterClicked : MonoBehaviour {

	public AlbumScreen albumScreen;
	public string teamId;

	public void OnClick()
	{
		albumScreen.ShowTeamStickers(teamId);
	}


}
