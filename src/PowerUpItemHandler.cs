/*
 * Runs two power-up slots held as sprite names, where defaultSpritename marks an empty slot.
 * Clicking an empty slot opens the picker and says whether an attack or defense item is already
 * equipped; the choice comes back through OnRegister1 or OnRegister2.
 */
using UnityEngine;

public class PowerUpItemHandler : MonoBehaviour 
{
	public string spritename1stPowerUp;
	public string spritename2ndPowerUp;
	
	public UISprite sprite1stPowerUp;
	public UISprite sprite2ndPowerUp;
	
	public UsePowerUpPopUp usePowerUpPopUp;

	TweenPosition tween1stPowerUp;
	TweenPosition tween2ndPowerUp;

	public string defaultSpritename = "ico_powerup_single";

	bool hasAttackEquipped
	{
		get
		{
			// A plain substring test on either slot's sprite name. Any name containing "Attack"
			// counts.
			return spritename1stPowerUp.Contains("Attack") || spritename2ndPowerUp.Contains("Attack");
		}
	}
	bool hasDeffenseEquipped
	{
		get
		{
			return spritename1stPowerUp.Contains("Defense") || spritename2ndPowerUp.Contains("Defense");
		}
	}

	void OnEnable()
	{
		// Each tween is taken from the widget two levels above its sprite, and the two tweens
		// always play together.
		tween1stPowerUp = sprite1stPowerUp.parent.parent.GetComponent<TweenPosition>();
		tween2ndPowerUp = sprite2ndPowerUp.parent.parent.GetComponent<TweenPosition>();

		spritename1stPowerUp = defaultSpritename;
		spritename2ndPowerUp = defaultSpritename;
		UpdateSprites ();
	}

	/// <summary>
	/// Removing the first item while a second is held moves the second into slot one, so slot one
	/// is never empty while slot two is filled by this path. Emptying the last item plays the
	/// closing tween.
	/// </summary>
	public void OnItem1Clicked()
	{
		if (spritename1stPowerUp == defaultSpritename)
		{
			usePowerUpPopUp.Enable(hasAttackEquipped, hasDeffenseEquipped);
			UsePowerUpPopUp.RegisterOnItemSelected(OnRegister1);
		}
		else if (spritename2ndPowerUp != defaultSpritename)
		{
			spritename1stPowerUp = spritename2ndPowerUp;
			spritename2ndPowerUp = defaultSpritename;
		}
		else
		{
			spritename1stPowerUp = defaultSpritename;
			PlayCloseAnimation();
		}
		
		UpdateSprites ();
	}
	
	public void OnItem2Clicked()
	{
		if (spritename2ndPowerUp != defaultSpritename)
		{
			spritename2ndPowerUp = defaultSpritename;
		}
		else
		{
			usePowerUpPopUp.Enable(hasAttackEquipped, hasDeffenseEquipped);
			UsePowerUpPopUp.RegisterOnItemSelected(OnRegister2);
		}

		UpdateSprites ();
	}

	/// <summary>
	/// Filling slot one plays the opening tween that reveals both slots.
	/// </summary>
	void OnRegister1(string selected)
	{
		spritename1stPowerUp = selected;

		UpdateSprites ();
		PlayOpenAnimation();
	}
	
	void OnRegister2(string selected)
	{
		spritename2ndPowerUp = selected;
		
		UpdateSprites ();
	}

	void UpdateSprites()
	{
		sprite1stPowerUp.spriteName = spritename1stPowerUp;
		sprite2ndPowerUp.spriteName = spritename2ndPowerUp;
	}

	#region Animation
	void PlayCloseAnimation()
	{
		tween1stPowerUp.PlayReverse();
		tween2ndPowerUp.PlayReverse();
	}

	void PlayOpenAnimation()
	{
		tween1stPowerUp.PlayForward();
		tween2ndPowerUp.PlayForward();
	}
	#endregion
}
