/*
 * Store purchase pop-up with labels and a sprite for one item; it hides itself on Awake and is
 * shown or hidden by toggling its own GameObject.
 */
using UnityEngine;

public class BuyPopUpScreen : MonoBehaviour
{

	public UILabel marketPrice;
	public UILabel virtualPrice;
	public UILabel itemName;
	public UILabel itemDescription;
	public UISprite itemSprite;
	
	private void Awake ()
	{
		HideBuyPopupScreen();
	}

	public void LoadStoreItem (StoreItem storeItem)
	{
		
	}

	public void ShowBuyPopupScreen ()
	{
		gameObject.SetActive(true);
	}


	public void HideBuyPopupScreen ()
	{
		gameObject.SetActive(false);
	}


}
