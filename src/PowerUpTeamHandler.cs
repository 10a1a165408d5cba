/*
 * Runs one team power-up slot, which counts as empty while its sprite name equals
 * defaultSpritename. Clicking an empty slot opens the picker, which answers through OnRegister;
 * clicking a filled slot empties it.
 */
using UnityEngine;

public class PowerUpTeamHandler : MonoBehaviour 
{
	public string spritenameTeamPowerUp;

	public UISprite spriteTeamPowerUp;

	public UsePowerUpTeamPopUp usePowerUpTeamPopUp;

	public string defaultSpritename = "ico_powerup_single";
	
	void OnEnable()
	{
		spritenameTeamPowerUp = defaultSpritename;
		UpdateSprites ();
	}
	
	void UpdateSprites()
	{
		spriteTeamPowerUp.spriteName = spritenameTeamPowerUp;
	}

	public void OnItemClicked()
	{
		if (spritenameTeamPowerUp == defaultSpritename)
		{
			usePowerUpTeamPopUp.Enable();
			UsePowerUpTeamPopUp.RegisterOnItemSelected(OnRegister);
		}
		else
		{
			spritenameTeamPowerUp = defaultSpritename;
		}
		
		UpdateSprites ();
	}

	void OnRegister(string selected)
	{
		spritenameTeamPowerUp = selected;

		UpdateSprites ();
	}
}
