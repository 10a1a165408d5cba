/*
 * Describes one store catalog pack. The constructor fixes every value, and the properties only
 * read them, with no setters. A pack grants itemAmount of itemId and costs packPrice in
 * packCurrencyType. Its name and description are per-language maps, resolved at read time against
 * the current I2 language, falling back to English and then to the text ERROR.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VirtualStoreElement
{
    public enum VirtualItemType
    {
        None,
        Shield,
        PowerUp,
        EnergyDrink,
        Currency,
		StickerPack,
    }

    public enum CurrencyType
    {
        None,
        Bill,
        AlleRoPoints,
        /// <summary>
        /// Only RealMoney packs become Soomla currency packs, and StoreItem.BuyPack buys them
        /// without a confirmation step.
        /// </summary>
        RealMoney
    }

    private string                          _packId;
    private string                          _itemId;
    /// <summary>
    /// Keyed by language name, such as English. Values are turned into text with ToString.
    /// </summary>
    private Dictionary<string, object>      _packName;
    private Dictionary<string, object>      _packDescription;
    private bool                            _isConsumable;
    private double                          _packPrice;
    private CurrencyType                    _packCurrencyType;
    private VirtualItemType                 _itemType;
    private int                             _itemAmount;
    private Dictionary<string, object>      _extraInformation;

    public VirtualStoreElement(string packId, string itemId, Dictionary<string, object> name, Dictionary<string, object> description, bool isConsumable, 
        double price, CurrencyType currencyType, VirtualItemType type, int amount, Dictionary<string, object> extraInformation)
    {
        _packId = packId;
        _itemId = itemId;
        // The maps are stored as passed and not copied, so later changes made by the caller show
        // through packName and packDescription.
        _packName = name;
        _packDescription = description;
        _isConsumable = isConsumable;
        _packPrice = price;
        _packCurrencyType = currencyType;
        _itemType = type;
        _itemAmount = amount;
        _extraInformation = extraInformation;
    }

	public string packId { get { return _packId; } }
    public string itemId { get { return _itemId; } }
    public string packName { 
		get{ 
			// For example, with French current and keys English and Spanish, the English text is
			// returned; with neither key present, ERROR is returned. A null map throws on this
			// line.
			if( _packName.ContainsKey(I2.Loc.LocalizationManager.CurrentLanguage))
				return _packName[I2.Loc.LocalizationManager.CurrentLanguage].ToString();
			else if( _packName.ContainsKey("English"))
				return _packName["English"].ToString();
			else 
				return "ERROR"; 
		}
	}
    public string packDescription { 
		get{ 
			// Resolved exactly like packName: current language first, then English, then ERROR.
			if( _packDescription.ContainsKey(I2.Loc.LocalizationManager.CurrentLanguage))
				return _packDescription[I2.Loc.LocalizationManager.CurrentLanguage].ToString();
			else if( _packDescription.ContainsKey("English"))
				return _packDescription["English"].ToString();
			else 
				return "ERROR"; 
		}
	}
    public bool isConsumable { get { return _isConsumable; } }
    public double packPrice { get { return _packPrice; } }
    public CurrencyType packCurrencyType { get { return _packCurrencyType; } }
    public VirtualItemType itemType { get { return _itemType; } }
    public int itemAmount { get { return _itemAmount; } }
    /// <summary>
    /// Returns the stored dictionary itself, so callers can change its contents.
    /// </summary>
    public Dictionary<string, object> extraInformation { get { return _extraInformation;} }
}
