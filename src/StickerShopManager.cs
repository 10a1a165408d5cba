/*
 * Drives a four-tile sticker-pack carousel held in a grid centred by NGUI's UICenterOnChild, and
 * shows the centred pack's name, description, price and currency. Each Show method centres one
 * tile and fills the labels from the StoreItem on the centred tile. SwitchLeft and SwitchRight
 * step through the enum order, and OnStickerDragFinished maps the centred tile's name to a Show
 * method. OnStickerPackCentered runs on every onCenter event, adds the discount badge and offer
 * price, and is the only place that sets selectedStoreItem, which BuySelectedSticker later passes
 * on.
 */
using System;
using UnityEngine;

public class StickerShopManager : MonoBehaviour {

	/// <summary>
	/// The declared order is the order SwitchLeft and SwitchRight walk, with BRONZE and PLATINUM as
	/// the ends.
	/// </summary>
	public enum StickerPackType {
		BRONZE,
		SILVER,
		GOLD,
		PLATINUM,
	}

	/// <summary>
	/// Written by the Show methods and read by SwitchLeft and SwitchRight to pick the neighbouring
	/// pack.
	/// </summary>
	public StickerPackType selected;
	/// <summary>
	/// Assigned only in OnStickerPackCentered, so BuySelectedSticker uses whatever tile that
	/// handler saw last.
	/// </summary>
	public StoreItem selectedStoreItem;

	/// <summary>
	/// Each centring path leaves exactly one of the four corner objects active.
	/// </summary>
	public GameObject bronzeCorners;
	public GameObject silverCorners;
	public GameObject goldCorners;
	public GameObject platinumCorners;
	public GameObject grid;
	/// <summary>
	/// OnStickerPackCentered makes these two mutually exclusive by discount state; the Show methods
	/// never toggle them.
	/// </summary>
	public GameObject normalPriceGO;
	public GameObject offerPriceGO;

	public GameObject bronzeStickerPack;
	public GameObject silverStickerPack;
	public GameObject goldStickerPack;
	public GameObject platinumStickerPack;

	public UISprite currencySymbol;
	public UILabel title;
	public UILabel description;
	public UILabel price;
	public UILabel rawPrice;
	public UILabel offerPrice;
	/// <summary>
	/// Remembers the discount badge of the last centred tile, so it can be hidden before the next
	/// tile's badge is shown.
	/// </summary>
	public GameObject discountGOAux;

	private void OnEnable() {
		// Both calls are delayed a little so the grid and its UICenterOnChild have run their own
		// setup first; OnDisable removes the handler again.
		Invoke( "SubscribeScrollViewEvents", 0.01f );
		Invoke( "InitStickerStore", 0.01f );
	}

	private void SubscribeScrollViewEvents() {
		grid.GetComponent< UICenterOnChild >().onCenter += OnStickerPackCentered;
	}

	private void OnDisable() {
		grid.GetComponent< UICenterOnChild >().onCenter -= OnStickerPackCentered;
	}

	private void InitStickerStore() {
		ShowBronzeStickerPack();
	}

	/// <summary>
	/// The corner checks and title colour use the event argument, but the StoreItem is read from
	/// the component's centeredObject.
	/// </summary>
	private void OnStickerPackCentered( GameObject centeredObject ) {
		// Turn on the corners of the centered element, turn off the other ones:
		bronzeCorners.SetActive( bronzeStickerPack == centeredObject );
		silverCorners.SetActive( silverStickerPack == centeredObject );
		goldCorners.SetActive( goldStickerPack == centeredObject );
		platinumCorners.SetActive( platinumStickerPack == centeredObject );

		// get StoreItem attached to centered object
		selectedStoreItem = grid.GetComponent< UICenterOnChild >().centeredObject.GetComponent< StoreItem >();

		title.text = selectedStoreItem.GetPackName().ToUpper();
		// Any object matching none of the first three packs falls through to the platinum colour.
		title.color = ( centeredObject == bronzeStickerPack ) ? ColorManager.bronzeColor : 
			( centeredObject == silverStickerPack  ) ? ColorManager.silverColor : 
			( centeredObject == goldStickerPack  ) ? ColorManager.goldColor : 
			ColorManager.platinumColor;

		description.text = selectedStoreItem.GetPackDescription();
		bool discounted = selectedStoreItem.IsDiscounted();
		if ( discountGOAux != null ) discountGOAux.SetActive( false );
		// The badge is taken to be the tile's first child, and its own first child must carry a
		// UILabel.
		discountGOAux = centeredObject.transform.GetChild( 0 ).gameObject;
		discountGOAux.SetActive( discounted );
		normalPriceGO.SetActive( !discounted );
		offerPriceGO.SetActive( discounted );

		if ( discounted ) {
			// For a multiplier of 0.75 this gives (1 - 0.75) * 100 = 25, so "-25%"; the int cast
			// truncates, so 0.667 gives 33.3 and shows "-33%". The [s] tags strike through the raw
			// price in NGUI labels.
			discountGOAux.transform.GetChild( 0 ).GetComponent< UILabel >().text = "-" + (int)( (1 - selectedStoreItem.GetPriceDiscountMultiplier() ) * 100 ) + "%";
			rawPrice.text = "[s]" + BZLocalization.Instance.GetStringFormatedForMoneyES( (float)selectedStoreItem.GetRawPackPrice() ) + "[/s]";
			offerPrice.text = BZLocalization.Instance.GetStringFormatedForMoneyES( (float)selectedStoreItem.GetPackPrice() );
		} else {
			price.text = BZLocalization.Instance.GetStringFormatedForMoneyES( (float)selectedStoreItem.GetPackPrice() );
		}

		AssignCurrencyType( selectedStoreItem.GetCurrencyToBuyPack() );
	}

	/// <summary>
	/// Centres the tile, then reads the StoreItem from centeredObject straight away, so the labels
	/// show whatever tile the component reports. Only the plain price label is written here.
	/// </summary>
	public void ShowBronzeStickerPack() {
		grid.GetComponent< UICenterOnChild >().CenterOn( bronzeStickerPack.transform );
		selected = StickerPackType.BRONZE;
		bronzeCorners.SetActive( true );
		silverCorners.SetActive( false );
		goldCorners.SetActive( false );
		platinumCorners.SetActive( false );
		// get StoreItem attached to centered object
		var storeItem = grid.GetComponent< UICenterOnChild >().centeredObject.GetComponent< StoreItem >();
		title.text = storeItem.GetPackName().ToUpper();
		title.color = ColorManager.bronzeColor;
		description.text = storeItem.GetPackDescription();
		AssignCurrencyType( storeItem.GetCurrencyToBuyPack() );
		price.text = BZLocalization.Instance.GetStringFormatedForMoneyES( (float)storeItem.GetPackPrice() );
	}

	/// <summary>
	/// Same steps as ShowBronzeStickerPack, with the silver tile, corners and colour.
	/// </summary>
	public void ShowSilverStickerPack() {
		grid.GetComponent< UICenterOnChild >().CenterOn( silverStickerPack.transform );
		selected = StickerPackType.SILVER;
		bronzeCorners.SetActive( false );
		silverCorners.SetActive( true );
		goldCorners.SetActive( false );
		platinumCorners.SetActive( false );
		// get StoreItem attached to centered object
		var storeItem = grid.GetComponent< UICenterOnChild >().centeredObject.GetComponent< StoreItem >();
		title.text = storeItem.GetPackName().ToUpper();
		title.color = ColorManager.silverColor;
		description.text = storeItem.GetPackDescription();
		AssignCurrencyType( storeItem.GetCurrencyToBuyPack() );
		price.text = BZLocalization.Instance.GetStringFormatedForMoneyES( (float)storeItem.GetPackPrice() );
	}

	/// <summary>
	/// Same steps as ShowBronzeStickerPack, with the gold tile, corners and colour.
	/// </summary>
	public void ShowGoldStickerPack() {
		grid.GetComponent< UICenterOnChild >().CenterOn( goldStickerPack.transform );
		selected = StickerPackType.GOLD;
		bronzeCorners.SetActive( false );
		silverCorners.SetActive( false );
		goldCorners.SetActive( true );
		platinumCorners.SetActive( false );
		// get StoreItem attached to centered object
		var storeItem = grid.GetComponent< UICenterOnChild >().centeredObject.GetComponent< StoreItem >();
		title.text = storeItem.GetPackName().ToUpper();
		title.color = ColorManager.goldColor;
		description.text = storeItem.GetPackDescription();
		AssignCurrencyType( storeItem.GetCurrencyToBuyPack() );
		price.text = BZLocalization.Instance.GetStringFormatedForMoneyES( (float)storeItem.GetPackPrice() );
	}

	/// <summary>
	/// Same steps as ShowBronzeStickerPack, with the platinum tile, corners and colour.
	/// </summary>
	public void ShowPlatinumStickerPack() {
		grid.GetComponent< UICenterOnChild >().CenterOn( platinumStickerPack.transform );
		selected = StickerPackType.PLATINUM;
		bronzeCorners.SetActive( false );
		silverCorners.SetActive( false );
		goldCorners.SetActive( false );
		platinumCorners.SetActive( true );
		// get StoreItem attached to centered object
		var storeItem = grid.GetComponent< UICenterOnChild >().centeredObject.GetComponent< StoreItem >();
		title.text = storeItem.GetPackName().ToUpper();
		title.color = ColorManager.platinumColor;
		description.text = storeItem.GetPackDescription();
		AssignCurrencyType( storeItem.GetCurrencyToBuyPack() );
		price.text = BZLocalization.Instance.GetStringFormatedForMoneyES( (float)storeItem.GetPackPrice() );
	}

	/// <summary>
	/// Moves one tier up; at PLATINUM nothing happens, so the carousel does not wrap.
	/// </summary>
	public void SwitchRight() {
		switch( selected ) {
		case StickerPackType.BRONZE:
			ShowSilverStickerPack();
			break;
		case StickerPackType.SILVER:
			ShowGoldStickerPack();
			break;
		case StickerPackType.GOLD:
			ShowPlatinumStickerPack();
			break;
		case StickerPackType.PLATINUM:
			break;
		}
	}

	/// <summary>
	/// Moves one tier down; at BRONZE nothing happens.
	/// </summary>
	public void SwitchLeft() {
		switch( selected ) {
		case StickerPackType.BRONZE:
			break;
		case StickerPackType.SILVER:
			ShowBronzeStickerPack();
			break;
		case StickerPackType.GOLD:
			ShowSilverStickerPack();
			break;
		case StickerPackType.PLATINUM:
			ShowGoldStickerPack();
			break;
		}
	}

	public void OnStickerDragFinished() {
		Debug.Log( "Drag finished.." );
		// Matching goes by the exact scene object names, so a renamed tile matches no case and the
		// drag leaves the display unchanged.
		switch( grid.GetComponent< UICenterOnChild >().centeredObject.name ) {
		case "0. Bronze Sticker Pack":
			ShowBronzeStickerPack();
			break;
		case "1. Silver Sticker Pack":
			ShowSilverStickerPack();
			break;
		case "2. Gold Sticker Pack":
			ShowGoldStickerPack();
			break;
		case "3. Platinum Sticker Pack":
			ShowPlatinumStickerPack();
			break;
		}
	}

	public void BuySelectedSticker() {
		// Sends the packId of the tile last handled by OnStickerPackCentered to
		// GenericStoreManager, which asks the player to confirm.
		GenericStoreManager.instance.AskForConfirmationToBuy( selectedStoreItem.packId );
	}

	/// <summary>
	/// Every currency other than Bill, including None, shows the AlleRoPoints sprite.
	/// MakePixelPerfect runs after each sprite change so the symbol is resized to suit the new
	/// sprite.
	/// </summary>
	private void AssignCurrencyType( VirtualStoreElement.CurrencyType currencyType ) {
		switch ( currencyType ) {
		case VirtualStoreElement.CurrencyType.Bill:
			currencySymbol.spriteName = "Bill";
			currencySymbol.MakePixelPerfect();
			break;
		case VirtualStoreElement.CurrencyType.AlleRoPoints:
			currencySymbol.spriteName = "AlleRoPoints";
			currencySymbol.MakePixelPerfect();
			break;
		default:
			currencySymbol.spriteName = "AlleRoPoints";
			currencySymbol.MakePixelPerfect();
			break;
		}
	}
}
