/*
 * One row of a league table. Init writes the values in white, and InitAsUser writes them in
 * colorUser to mark the user's row. SetPosition updates the rank and the reward icon shown beside
 * it.
 */
using UnityEngine;

public class TeamItem : MonoBehaviour
{
	public UILabel labelPosition;
	public UILabel labelName;
	public UILabel labelScores;
	public UILabel labelPoints;
	public UISprite reward;

	public Color colorUser;

	public void Init (string position, string name, string score, string points)
	{
		labelName.color = Color.white;
		labelScores.color = Color.white;
		labelPoints.color = Color.white;
		labelPosition.color = Color.white;

		SetValues (position, name, score, points);
	}

	public void InitAsUser (string position, string name, string score, string points)
	{
		labelName.color = colorUser;
		labelScores.color = colorUser;
		labelPoints.color = colorUser;
		labelPosition.color = colorUser;

		SetValues (position, name, score, points);
	}

	public void SetValues (string position, string name, string score, string points)
	{
		labelName.text = name;
		labelScores.text = score;
		labelPoints.text = points;
		labelPosition.text = position;
	}

	public void SetPosition (string position)
	{
		labelPosition.text = position;

		// int.Parse throws on a non-numeric string, so position must be a plain integer.
		int positionNumber = int.Parse(position);

		// Ranks above 3 hide the icon; 3 shows "Bill", 2 shows "Icon_Sticker", and 1 or anything
		// lower shows "Icon_Sticker+Bill" at its native pixel size.
		if (positionNumber > 3) {
			reward.gameObject.SetActive (false);
		} else if (positionNumber > 2) {
			reward.gameObject.SetActive (true);
			reward.spriteName = "Bill";
			reward.height = 49;
			reward.width = 61;
		} else if (positionNumber > 1) {
			reward.gameObject.SetActive (true);
			reward.spriteName = "Icon_Sticker";
			reward.height = 51;
			reward.width = 39;
		} else {
			reward.gameObject.SetActive (true);
			reward.spriteName = "Icon_Sticker+Bill";
			reward.MakePixelPerfect();
		}
	}
}
