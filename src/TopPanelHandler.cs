/*
 * Keeps a static reference to the most recently awakened panel and refreshes the top bar's team
 * name, money, liga points, nickname and shield from PlayerManager's user team. When the player
 * data isn't loaded yet, UpdateValues reschedules itself every half second until it is. The
 * navigation methods move to the profile or shop panel through MenuManager.
 */
using UnityEngine;

/// <summary>
/// Top panel handler. UI Controller to update each value of the Player on the top panel.
/// </summary>
public class TopPanelHandler : MonoBehaviour
{
	public static TopPanelHandler instance;

	public UILabel labelTeamName;
	public UILabel labelMoney;
	public UILabel labelLigaPoints;
	public UILabel labelUsername;
	public UITexture textureMyShield;
	public UISprite spriteMyShield;
	public CustomPanel profilePanel;
	public CustomPanel shopPanel;

	void Awake ()
	{
		instance = this;
	}

	void OnEnable ()
	{
		this.UpdateValues ();
	}

	/// <summary>
	/// Updaes the player values on the top panel.
	/// </summary>
	public void UpdateValues ()
	{
		if (PlayerManager.instance != null && PlayerManager.instance.userTeam != null) {
			labelTeamName.text = PlayerManager.instance.userTeam.teamName;
			labelMoney.text = Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES (PlayerManager.instance.userTeam.Get<int> ("money"));
			labelUsername.text = ParseManager.instance.parseUser.Get<string> ("nickname");
			labelLigaPoints.text = Singleton<BZLocalization>.Instance.GetStringFormatedForMoneyES (PlayerManager.instance.userTeam.ligaPoints);

			// A null shield leaves both shield views as they were. "custom" shows the generated
			// team texture, and any other value is used as a sprite name.
			if (PlayerManager.instance.userTeam.shield != null) {
				if (PlayerManager.instance.userTeam.equippedShield != "custom") {
					spriteMyShield.spriteName = PlayerManager.instance.userTeam.equippedShield;
					spriteMyShield.gameObject.SetActive (true);
					textureMyShield.gameObject.SetActive (false);
				} else {
					textureMyShield.mainTexture = PlayerManager.instance.userTeamTexture;
					textureMyShield.gameObject.SetActive (true);
					spriteMyShield.gameObject.SetActive (false);
				}
			}

			// An empty formatted string is replaced by "0" so the label is not left blank.
			if (labelMoney.text == string.Empty) {
				labelMoney.text = "0";
			}
			
			if (labelLigaPoints.text == string.Empty) {
				labelLigaPoints.text = "0";
			}
		} else {
			Invoke ("UpdateValues", 0.5f);
		}
	}

	/// <summary>
	/// Goes to profile.
	/// </summary>
	public void GoToProfile ()
	{
		// The profile opens only once the user team and its shield exist; otherwise the call does
		// nothing.
		if (PlayerManager.instance.userTeam != null && PlayerManager.instance.userTeam.shield != null) {
			MenuManager.instance.MoveToPanel (profilePanel);
		}
	}

	/// <summary>
	/// Goes to shop.
	/// </summary>
	public void GoToShop ()
	{
		shopPanel.GetComponent<ShopScreen>().showCurrenciesFirst = true; 
		MenuManager.instance.MoveToPanel (shopPanel);
	}
}
