/*
 * Runs one goalkeeper power-up slot, which counts as empty while its sprite name equals
 * defaultSpritename. Enabling the slot empties it. Clicking an empty slot opens the picker, and
 * the picker sends the chosen sprite name back through OnRegister; clicking a filled slot empties
 * it again.
 */
using UnityEngine;

public class PowerUpGoalkeeperItemHandler : MonoBehaviour 
{
	public string spritenameGoalkeeperPowerUp;

	public UISprite spriteGoalkeeperPowerUp;

	public UsePowerUpGoalkeeperPopUp usePowerUpGoalkeeperPopUp;

	public string defaultSpritename = "ico_powerup_single";
	
	void OnEnable()
	{
		spritenameGoalkeeperPowerUp = defaultSpritename;
		UpdateSprites ();
	}
	
	void UpdateSprites()
	{
		spriteGoalkeeperPowerUp.spriteName = spritenameGoalkeeperPowerUp;
	}

	public void OnItemClicked()
	{
		if (spritenameGoalkeeperPowerUp == defaultSpritename)
		{
			usePowerUpGoalkeeperPopUp.Enable();
			UsePowerUpGoalkeeperPopUp.RegisterOnItemSelected(OnRegister);
		}
		else
		{
			spritenameGoalkeeperPowerUp = defaultSpritename;
		}
		
		UpdateSprites ();
	}

	void OnRegister(string selected)
	{
		spritenameGoalkeeperPowerUp = selected;

		UpdateSprites ();
	}
}
