/*
 * Friend entry whose team name is stored upper-cased and whose division also yields a sprite name,
 * such as division3 for 3. The shield map and its generated texture are kept only when the
 * equipped shield is custom and stay null otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Friend {
	public string nickname_;
	public string team_name_;
	public int multiplayer_division_;
	public string division_spritename;
	public Dictionary<string,object> shield_;
	public string equipped_shield_;
	public Texture2D shieldTexture;
	public bool fetched;
	public int friend_goals;
	public int me_goals;
	public int friend_wins;
	public int me_wins;

	public Friend(string nickname, string team_name, int division, Dictionary<string, object> shield, string equipped_shield) {
		nickname_ = nickname;
		team_name_ = team_name.ToUpper();
		multiplayer_division_ = division;
		division_spritename = "division" + division;
		equipped_shield_ = equipped_shield;
		if (equipped_shield_ == "custom") {
			shield_ = shield;
			shieldTexture = ShieldTextureGenerator.Instance.GenerateShield(shield_);
		}
	}
}
