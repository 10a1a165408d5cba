/*
 * Shows one redeemable shield and tracks the current choice in the static selected field,
 * deselecting the previously chosen item when another is selected. Shields the player already owns
 * have their button disabled.
 */
using UnityEngine;
using Parse;

public class RedeemShieldItem : MonoBehaviour
{
	public UILabel labelTeam;
	public UISprite spriteShield;
	public UISprite spriteTick;
	public UISprite spriteOutline;
	
	public string shieldSpriteName;
	
	public Color colorSelected;
	public Color colorDeselected;

	public static RedeemShieldItem selected = null;

	void OnEnable(){
		this.Init ();
	}

	void Init(){
		spriteShield.spriteName = shieldSpriteName;
		labelTeam.text = shieldSpriteName.ToUpper ();
		
		if(GenericStoreManager.instance.HasItem("shield_" + shieldSpriteName)){
			GetComponent<UIButton>().isEnabled = false;
		}

		Deselect ();
	}

	public void Select(){
		if (selected != null) {
			// Selecting the current item again returns early, so its state is left unchanged.
			if (selected == this) {
				return;
			} else {
				selected.Deselect ();
			}
		}

		selected = this;

		spriteTick.gameObject.SetActive (true);
		spriteOutline.color = colorSelected;
	}
	

	public void Deselect(){
		spriteTick.gameObject.SetActive (false);
		spriteOutline.color = colorDeselected;
	}
}
