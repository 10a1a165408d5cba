/*
 * Drives the home menu: on enable it either starts the menu tutorial or shows at most one pending
 * popup, keeps a Facebook request badge in step with the request manager, and moves to other
 * panels from button handlers. The tutorial and the season compensation popup both receive
 * CheckHomePopUps as their callback, so Christmas promotions can still appear after either one.
 * The badge handler is subscribed on enable and removed on disable, in both cases only while
 * logged in to Facebook.
 */
using UnityEngine;
using FacebookAccess;
using System;
using Parse;

public class HomeScreen : MonoBehaviour {

	public CustomPanel panelStartLeague;
	public CustomPanel panelContinueLeague;
	public CustomPanel panelMultiplayer;
	public CustomPanel panelAlbum;
	public CustomPanel panelStore;
	public CustomPanel panelNews;

	public CustomPopUp popUpDailyReward;
	
	public MenuTutorialsPopup menuTutorial;

	public bool leagueChecked;
	public bool secondRound;

	public GameObject seasonCompensationPopUp;
	public GameObject ratePanelPopUp;
	public GameObject androidSeptemberGiftPopUp;
	public GameObject christmasNewUserPromotionPopUp;
	public GameObject christmasOffersPromotionPopUp;
	public GameObject facebookRequestsPopUp;

	public GameObject fbRequestsAmountGO;
	public UILabel fbRequestsAmountLabel;

	void OnEnable()
	{
		if (BottomTopBarsPanel.instance != null)
		{
			BottomTopBarsPanel.instance.ShowTopBottomBars(true);
			BottomTopBarsPanel.instance.ActiveMainMenuButton(MainMenuButtonsType.HOME);
		}
		if (GlobalManager.instance.showMenuTutorial)
		{
			GlobalManager.instance.showMenuTutorial = false;
			menuTutorial.InitMenuTutorial(CheckHomePopUps);
			menuTutorial.Enable();
		}
		else
		{
			BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIBlue);
			// EndedLeagueAdvised is set to 0 when a new league begins and an old PvE league
			// exists, and deleted when the current league is not new.
			if (LeagueManager.instance.isNewLeague)
			{
				if (LeagueManager.instance.oldPvELeague != null)
				{
					PlayerPrefs.SetInt("EndedLeagueAdvised", 0);
				}
			}
			else
			{
				PlayerPrefs.DeleteKey("EndedLeagueAdvised");
			}
			// The else-if chain picks at most one popup per enable, in this priority: season
			// compensation, Christmas gift, Christmas offers, rating.
			if (PlayerManager.instance.userTeam.pendingSeasonCompensation != null)
			{
				seasonCompensationPopUp.GetComponent<SeasonCompensationPopUp>().InitSeasonCompensationPopUp(CheckHomePopUps);
			}
			else if (PlayerManager.instance.userTeam.CanShowPromotion("userChristmasGift")
				&& !menuTutorial.gameObject.activeInHierarchy)
			{
				christmasNewUserPromotionPopUp.GetComponent<UserChristmasGiftPromotionPopUp>().Show();
			}
			else if (PlayerManager.instance.userTeam.CanShowPromotion("offersChristmas") && !menuTutorial.gameObject.activeInHierarchy
				&& !GlobalManager.instance.offerChristmasHasBeenShowed)
			{
				System.Random random = new System.Random();
				// Next(100) yields 0 to 99, so values below 20 give a 20% chance. The flag is set
				// only on a hit, so a miss rolls again on the next enable, and the rate popup is
				// not reached on that enable.
				int roll = random.Next(100);
				Debug.Log("offersChristmas - random: " + roll);
				if (roll < 20)
				{
					GlobalManager.instance.offerChristmasHasBeenShowed = true;
					christmasOffersPromotionPopUp.GetComponent<OffersChristmasPromotionPopUp>().Show();
				}
			}
			else if (GlobalManager.instance.showRatePopUp && !menuTutorial.gameObject.activeInHierarchy)
			{
				Debug.Log("showRatePopUp: " + GlobalManager.instance.showRatePopUp);
				ratePanelPopUp.gameObject.SetActive(true);
				// Cleared after showing, so the rate popup appears once until something sets the
				// flag again.
				GlobalManager.instance.showRatePopUp = false;
			}
		}
		if (FB.IsLoggedIn)
		{
			FacebookRequestsManager.instance.RetrieveFacebookRequests();
			// The badge is set from the current counts now, and again whenever the manager raises
			// OnFacebookRequestsReady.
			SetFBRequestsAmount();
			
			FacebookRequestsManager.instance.OnFacebookRequestsReady += SetFBRequestsAmount;
		}
	}

	void OnDisable()
	{
		if (FB.IsLoggedIn)
		{
			FacebookRequestsManager.instance.OnFacebookRequestsReady -= SetFBRequestsAmount;
		}
	}

	public void CheckHomePopUps()
	{
		// Unlike OnEnable, this path activates the popups directly, reports the gift as shown, and
		// neither checks nor sets offerChristmasHasBeenShowed.
		if (PlayerManager.instance.userTeam.CanShowPromotion("userChristmasGift")
			&& !menuTutorial.gameObject.activeInHierarchy)
		{
			christmasNewUserPromotionPopUp.SetActive(true);
			christmasNewUserPromotionPopUp.GetComponent<PromotionParseNotificator>().NotifyPromotionShowed();
		}
		else if (PlayerManager.instance.userTeam.CanShowPromotion("offersChristmas") && !menuTutorial.gameObject.activeInHierarchy)
		{
			System.Random random = new System.Random();
			int roll = random.Next(100);
			Debug.Log("offersChristmas - random: " + roll);
			if (roll < 20)
			{
				christmasOffersPromotionPopUp.SetActive(true);
			}
		}
	}

	public void SetFBRequestsAmount()
	{
		// Each category is capped at requestLimitByCategory before summing; with a limit of 10, 12
		// replies and 3 requests show 13.
		int amount =
			Math.Min(FacebookRequestsManager.instance.facebookReplies.Count, FacebookRequestPopup.requestLimitByCategory) +
				Math.Min(FacebookRequestsManager.instance.facebookRequests.Count, FacebookRequestPopup.requestLimitByCategory);
		// The badge is hidden at zero, but its label is still written.
		fbRequestsAmountGO.SetActive(amount > 0);
		fbRequestsAmountLabel.text = amount.ToString();
	}
	
	public void OnStartLeagueClicked()
	{
		if (LeagueManager.instance.isNewLeague)
		{
			// A new league goes to the continue panel only when the previous PvE league exists and
			// is completed, and otherwise to the start panel. A league that is not new always goes
			// to the continue panel.
			if (LeagueManager.instance.oldPvELeague != null && LeagueManager.instance.oldPvELeague.completed)
			{
				MenuManager.instance.MoveToPanel(panelContinueLeague);
			}
			else
			{
				MenuManager.instance.MoveToPanel(panelStartLeague);
			}
		}
		else
		{
			MenuManager.instance.MoveToPanel(panelContinueLeague);
		}
	}

	public void GoToMultiPlayer() {
		
		MenuManager.instance.MoveToPanel(panelMultiplayer);
	}

	public void GoToAlbum() 
	{	
		MenuManager.instance.MoveToPanel(panelAlbum);
	}

	public void GoToDailyReward()
	{
		MenuManager.instance.MoveToPanel(popUpDailyReward);
	}

	public void GoToStore() 
	{
		MenuManager.instance.MoveToPanel(panelStore);
	}

	public void GoToNews() 
	{
		MenuManager.instance.MoveToPanel(panelNews);
	}

	public void ShowFBRequests()
	{
		facebookRequestsPopUp.SetActive(true);
		GoogleAnalyticsManager.Instance.LogEvent("Facebook", "FBRequests", "MenuOpened", 0);
	}
}
