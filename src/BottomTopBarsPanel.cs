/*
 * Runs the shared top and bottom menu bars. A static instance set in Awake lets any screen
 * highlight its main menu button, color and name the section, wire the help button and block bar
 * input, while the GoTo methods send MenuManager to fixed panels. Awake hides the bars, so a
 * screen must call ShowTopBottomBars or ShowSectionName to bring them back.
 */
using UnityEngine;
using System.Collections.Generic;

public class BottomTopBarsPanel : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so screens can reach it only after this object has awoken.
	/// </summary>
	public static BottomTopBarsPanel instance;

	public UILabel sectionNameLabel;
	public GameObject sectionColor;
	public GameObject sectionName;
	public GameObject screenBackground;
	public GameObject helpButton;
	public GameObject bottomSecurityCollider;
	public GameObject topShieldSecurityCollider;
	public GameObject topCurrenciesSecurityCollider;

	public List<GameObject> mainMenuButtons = new List<GameObject>();

	public CustomPanel homePanel;
	public CustomPanel singleplayerPanel;
	public CustomPanel multiplayerPanel;
	public CustomPanel albumPanel;
	public CustomPanel storePanel;
	public CustomPanel newsPanel;

	private void Awake ()
	{
		instance = this;

		// Deactivates this GameObject together with the screen background.
		ShowTopBottomBars(false);
		sectionName.SetActive(false);
	}

	private void OnEnable ()
	{
		
	}

	private void OnDisable ()
	{
		
	}


	public void ShowTopBottomBars (bool active = true)
	{
		gameObject.SetActive(active);
		screenBackground.SetActive(active);
	}

	public void ActiveMainMenuButton (int index)
	{
		foreach (GameObject button in mainMenuButtons)
		{
			// The button at index gets its "Sprite - Line" child and the pressed state; all the
			// others go back to normal. An index outside the list throws.
			bool activeButton = button == mainMenuButtons[index];
			button.transform.FindChild("Sprite - Line").gameObject.SetActive(activeButton);
			button.GetComponent<UIButton>().SetState(activeButton ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal, false);
		}
	}

	public void SetSectionColor (Color color)
	{
		sectionColor.GetComponent<UISprite>().color = color;
		sectionColor.SetActive(true);
	}

	public void HideSectionColor ()
	{
		sectionColor.SetActive(false);
	}

	public void ShowSectionName (string name, bool showHelpButton = false, PopUp helpPopUp = null)
	{
		ShowTopBottomBars();

		sectionNameLabel.text = name;
		sectionName.SetActive(true);
		helpButton.SetActive(showHelpButton);
		// The help icon copies the current section color, so SetSectionColor should run first; the
		// old click handlers are cleared so the button opens only this pop-up.
		if (showHelpButton && helpPopUp != null)
		{
			helpButton.transform.GetChild(0).GetComponent<UISprite>().color = sectionColor.GetComponent<UISprite>().color;
			helpButton.GetComponent<UIButton>().onClick.Clear();
			helpButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(helpPopUp, "Show"));
		}
	}

	public void HideSectionName ()
	{
		sectionName.SetActive(false);
	}


	/// <summary>
	/// Bar input is turned on by deactivating the three collider objects and turned off by
	/// activating them.
	/// </summary>
	public void EnableTopAndBottomBarInputs ()
	{
		bottomSecurityCollider.SetActive(false);
		topShieldSecurityCollider.SetActive(false);
		topCurrenciesSecurityCollider.SetActive(false);
	}

	public void DisableTopAndBottomBarInputs ()
	{
		bottomSecurityCollider.SetActive(true);
		topShieldSecurityCollider.SetActive(true);
		topCurrenciesSecurityCollider.SetActive(true);
	}

	public void GoToHomePanel ()
	{
		MenuManager.instance.MoveToPanel(homePanel);
	}

	public void GoToSingleplayerPanel ()
	{
		MenuManager.instance.MoveToPanel(singleplayerPanel);
	}

	public void GoToMultiplayerPanel ()
	{
		MenuManager.instance.MoveToPanel(multiplayerPanel);
	}

	public void GoToAlbumPanel ()
	{
		MenuManager.instance.MoveToPanel(albumPanel);
	}

	public void GoToStorePanel ()
	{
		MenuManager.instance.MoveToPanel(storePanel);
	}

	public void GoToNewsPanel()
	{
		MenuManager.instance.MoveToPanel(newsPanel);
	}
}
