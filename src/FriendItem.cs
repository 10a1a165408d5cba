/*
 * Fills one friend row from a Friend object, given directly or built from raw fields, showing
 * nickname, team name, multiplayer division and the equipped shield.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendItem : MonoBehaviour 
{
    public UILabel label_nickname, label_team_name;
    public UISprite sprite_division, sprite_shield;
    public UITexture texture_shield;

    public Friend friend;

    public void Init(Friend friend)
    {
        this.friend = friend;

        UpdateValues();
    }

    public void Init(string nickname, string teamName, int division, Dictionary<string, object> shield, string equippedShield)
    {
        friend = new Friend(nickname, teamName, division, shield, equippedShield);

        UpdateValues();
    }

    public void UpdateValues()
    {
        label_nickname.text = friend.nickname_.ToUpper();
        label_team_name.text = friend.team_name_;
        sprite_division.spriteName = friend.division_spritename;
		// Requires a child named "DivisionLabel" under the division sprite that holds a UILabel.
		sprite_division.transform.Find("DivisionLabel").GetComponent<UILabel>().text = friend.multiplayer_division_.ToString();
        
        // "custom" selects the texture shield; any other value is used as the sprite name. Only
        // one of the two widgets is left visible.
        if(friend.equipped_shield_ == "custom")
        {
            texture_shield.mainTexture = friend.shieldTexture;
            texture_shield.gameObject.SetActive(true);
            sprite_shield.gameObject.SetActive(false);
        }

        else
        {
            sprite_shield.spriteName = friend.equipped_shield_;
            sprite_shield.gameObject.SetActive(true);
            texture_shield.gameObject.SetActive(false);
        }
    }
}
