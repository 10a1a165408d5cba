using UnityEngine;

namespace Soomla.Store {
	/// <summary>
	/// This class defines our game's economy, which includes virtual goods,
	/// virtual currencies and currency packs, virtual categories and NonConsumableItems.
	/// </summary>
	public class GameStoreAssets : IStoreAssets {
		/// <summary>
		/// see parent
		/// </summary>
		public GameStoreAssets() {
		}

		/// <summary>
		/// Currencies and currency packs come from the caller; the parameterless constructor leaves
		/// both null, so GetCurrencies and GetCurrencyPacks then return null.
		/// </summary>
		public GameStoreAssets (VirtualCurrencyPack[] currencyPacks, VirtualCurrency[] virtualCurrency){
			this.currencyPacks = currencyPacks;
			this.virtualCurrency = virtualCurrency;
		}
		
		/// <summary>
		/// Returns a fixed asset version of 19; raise it whenever the goods below change.
		/// </summary>
		public int GetVersion() {
			return 19;
		}

		/// <summary>
		/// see parent
		/// </summary>
		public VirtualCurrency[] GetCurrencies() {
			return virtualCurrency;
		}

		/// <summary>
		/// see parent
		/// </summary>
		public VirtualGood[] GetGoods() {
			// Every good must appear in this list to be part of the economy; a new static good
			// that is left out here is never registered.
			return new VirtualGood[] {BRONZE_ISOTONIC_BOTTLE, SILVER_ISOTONIC_BOTTLE, GOLD_ISOTONIC_BOTTLE, PLATINUM_ISOTONIC_BOTTLE,
									  BOOST_ATTACK, BOOST_ATTACK_TEAM, BOOST_DEFENSE, BOOST_DEFENSE_TEAM, BOOST_GOALKEEPER, BOOST_ALL_TEAM,
									  SHIELD_ALMERIA, SHIELD_ATHLETIC, SHIELD_ATMADRID, SHIELD_BARCELONA, SHIELD_CELTA, SHIELD_CORDOBA, SHIELD_DEPORTIVO,
									  SHIELD_EIBAR, SHIELD_ELCHE, SHIELD_ESPANYOL, SHIELD_GETAFE, SHIELD_GRANADA, SHIELD_LEVANTE, SHIELD_MALAGA, SHIELD_RAYO,
									  SHIELD_REALMADRID, SHIELD_REALSOCIEDAD, SHIELD_SEVILLA, SHIELD_VALENCIA, SHIELD_VILLARREAL, SHIELD_BETIS, SHIELD_LASPALMAS,
									  SHIELD_SPORTING };
		}
		
		/// <summary>
		/// see parent
		/// </summary>
		public VirtualCurrencyPack[] GetCurrencyPacks() {
			return currencyPacks;
		}

		/// <summary>
		/// see parent
		/// </summary>
		public VirtualCategory[] GetCategories() {
			// No categories are defined, even though the team badges below use the CATEGORY
			// equipping model.
			return new VirtualCategory[]{ };
		}

		////////////////////////////////////////////////////////////////////////
		//							 ITEMS IDS
		////////////////////////////////////////////////////////////////////////
		public const string BRONZE_ISOTONIC_BOTTLE_ITEM_ID			= "bronze_isotonic";
		public const string SILVER_ISOTONIC_BOTTLE_ITEM_ID			= "silver_isotonic";
		public const string GOLD_ISOTONIC_BOTTLE_ITEM_ID				= "gold_isotonic";
		public const string PLATINUM_ISOTONIC_BOTTLE_ITEM_ID			= "platinum_isotonic";
		public const string BOOST_ATTACK_ITEM_ID						= "boost_attack";
		public const string BOOST_ATTACK_TEAM_ITEM_ID				= "boost_attack_team";
		public const string BOOST_DEFENSE_ITEM_ID					= "boost_defense";
		public const string BOOST_DEFENSE_TEAM_ITEM_ID				= "boost_defense_team";
		public const string BOOST_GOALKEEPER_ITEM_ID					= "boost_goalkeeper";
		public const string BOOST_ALL_TEAM_ITEM_ID					= "boost_all_team";
		public const string SHIELD_ALMERIA_ITEM_ID					= "shield_almeria";
		public const string SHIELD_ATHLETIC_ITEM_ID					= "shield_athletic";
		public const string SHIELD_ATMADRID_ITEM_ID					= "shield_atmadrid";
		public const string SHIELD_BARCELONA_ITEM_ID					= "shield_barcelona";
		public const string SHIELD_CELTA_ITEM_ID						= "shield_celta";
		public const string SHIELD_CORDOBA_ITEM_ID					= "shield_cordoba";
		public const string SHIELD_DEPORTIVO_ITEM_ID					= "shield_deportivo";
		public const string SHIELD_EIBAR_ITEM_ID						= "shield_eibar";
		public const string SHIELD_ELCHE_ITEM_ID						= "shield_elche";
		public const string SHIELD_ESPANYOL_ITEM_ID					= "shield_espanyol";
		public const string SHIELD_GETAFE_ITEM_ID					= "shield_getafe";
		public const string SHIELD_GRANADA_ITEM_ID					= "shield_granada";
		public const string SHIELD_LEVANTE_ITEM_ID					= "shield_levante";
		public const string SHIELD_MALAGA_ITEM_ID					= "shield_malaga";
		public const string SHIELD_RAYO_ITEM_ID						= "shield_rayo";
		public const string SHIELD_REALMADRID_ITEM_ID				= "shield_realmadrid";
		public const string SHIELD_REALSOCIEDAD_ITEM_ID				= "shield_realsociedad";
		public const string SHIELD_SEVILLA_ITEM_ID					= "shield_sevilla";
		public const string SHIELD_VALENCIA_ITEM_ID					= "shield_valencia";
		public const string SHIELD_VILLARREAL_ITEM_ID				= "shield_villarreal";
		public const string SHIELD_BETIS_ITEM_ID						= "shield_betis";
		public const string SHIELD_LASPALMAS_ITEM_ID					= "shield_laspalmas";
		public const string SHIELD_SPORTING_ITEM_ID					= "shield_sporting";

		////////////////////////////////////////////////////////////////////////
		//                      STORE ECONOMY DEFINITION
		////////////////////////////////////////////////////////////////////////
		
	    private VirtualCurrencyPack[] currencyPacks;
		/// <summary>
		/// Set only by the two-argument constructor.
		/// </summary>
		private VirtualCurrency[] virtualCurrency;	
	    
		/**  Virtual goods are the objects sold in the game's store in exchange for
		   virtual currency items.
		*/
		public static VirtualGood BRONZE_ISOTONIC_BOTTLE = new SingleUseVG (
			"Bebida Isotónica Bronce", // name
			"Recupera la energía de tus jugadores de Bronce", // description
			"bronze_isotonic", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 1) // the way this virtual good is purchased
			);
		public static VirtualGood SILVER_ISOTONIC_BOTTLE = new SingleUseVG (
			"Bebida Isotónica Plata", // name
			"Recupera la energía de tus jugadores de Plata", // description
			"silver_isotonic", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 2) // the way this virtual good is purchased
			);
		public static VirtualGood GOLD_ISOTONIC_BOTTLE = new SingleUseVG (
			"Bebida Isotónica Oro", // name
			"Recupera la energía de tus jugadores de Oro", // description
			"gold_isotonic", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 3) // the way this virtual good is purchased
			);
		public static VirtualGood PLATINUM_ISOTONIC_BOTTLE = new SingleUseVG (
			"Bebida Isotónica Platino", // name
			"Recupera la energía de tus jugadores de Platino", // description
			"platinum_isotonic", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 4) // the way this virtual good is purchased
			);

		/// <summary>
		/// Boosts also cost points: 2 for a single-player boost, 5 for a whole-team boost.
		/// </summary>
		public static VirtualGood BOOST_ATTACK = new SingleUseVG (
			"Boost de Ataque Individual", // name
			"Aumenta los puntos de ataque de un jugador", // description
			"boost_attack", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 2) // the way this virtual good is purchased
			);
		public static VirtualGood BOOST_ATTACK_TEAM = new SingleUseVG (
			"Boost de Ataque Colectivo", // name
			"Aumenta los puntos de ataque de todo el equipo", // description
			"boost_attack_team", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 5) // the way this virtual good is purchased
			);			 
		public static VirtualGood BOOST_DEFENSE = new SingleUseVG (
			"Boost de Defensa Individual", // name
			"Aumenta los puntos de defensa de un jugador", // description
			"boost_defense", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 2) // the way this virtual good is purchased
			);
		public static VirtualGood BOOST_DEFENSE_TEAM = new SingleUseVG (
			"Boost de Defense Colectivo", // name
			"Aumenta los puntos de defensa de todo el equipo", // description
			"boost_defense_team", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 5) // the way this virtual good is purchased
			);
		public static VirtualGood BOOST_GOALKEEPER = new SingleUseVG (
			"Boost de Portero", // name
			"Aumenta los puntos de portero", // description
			"boost_goalkeeper", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 2) // the way this virtual good is purchased
			);
		public static VirtualGood BOOST_ALL_TEAM = new SingleUseVG (
			"Boost Global Colectivo", // name
			"Aumenta los puntos de ataque, defensa y portero de todo tu equipo", // description
			"boost_all_team", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 5) // the way this virtual good is purchased
			);
		/// <summary>
		/// Team badges are equippable and all cost 20 points.
		/// </summary>
		public static VirtualGood SHIELD_ALMERIA = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Almería", // name
			"Consigue el escudo oficial del Almería", // description
			"shield_almeria", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_ATHLETIC = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Athletic de Bilbao", // name
			"Consigue el escudo oficial del Athletic de Bilbao", // description
			"shield_athletic", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_ATMADRID = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Atlético de Madrid", // name
			"Consigue el escudo oficial del Atlético de Madrid", // description
			"shield_atmadrid", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_BARCELONA = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Barcelona", // name
			"Consigue el escudo oficial del Barcelona", // description
			"shield_barcelona", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_CELTA = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Celta de Vigo", // name
			"Consigue el escudo oficial del Celta", // description
			"shield_celta", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_CORDOBA = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Córdoba", // name
			"Consigue el escudo oficial del Córdoba", // description
			"shield_cordoba", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_DEPORTIVO = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Deportivo", // name
			"Consigue el escudo oficial del Deportivo", // description
			"shield_deportivo", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_EIBAR = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Eibar", // name
			"Consigue el escudo oficial del Eibar", // description
			"shield_eibar", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_ELCHE = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Elche", // name
			"Consigue el escudo oficial del Elche", // description
			"shield_elche", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_ESPANYOL = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Espanyol", // name
			"Consigue el escudo oficial del Espanyol", // description
			"shield_espanyol", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_GETAFE = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Getafe", // name
			"Consigue el escudo oficial del Getafe", // description
			"shield_getafe", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_GRANADA = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Granada", // name
			"Consigue el escudo oficial del Granada", // description
			"shield_granada", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_LEVANTE = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Levante", // name
			"Consigue el escudo oficial del Levante", // description
			"shield_levante", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_MALAGA = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Málaga", // name
			"Consigue el escudo oficial del Málaga", // description
			"shield_malaga", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_RAYO = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Rayo Vallecano", // name
			"Consigue el escudo oficial del Rayo", // description
			"shield_rayo", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_REALMADRID = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Real Madrid", // name
			"Consigue el escudo oficial del Real Madrid", // description
			"shield_realmadrid", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_REALSOCIEDAD = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Real Sociedad", // name
			"Consigue el escudo oficial de la Real Sociedad", // description
			"shield_realsociedad", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_SEVILLA = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Sevilla", // name
			"Consigue el escudo oficial del Sevilla", // description
			"shield_sevilla", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_VALENCIA = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Valencia", // name
			"Consigue el escudo oficial del Valencia", // description
			"shield_valencia", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_VILLARREAL = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Villarreal", // name
			"Consigue el escudo oficial del Villarreal", // description
			"shield_villarreal", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_BETIS = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Betis", // name
			"Consigue el escudo oficial del Betis", // description
			"shield_betis", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_LASPALMAS = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Las Palmas", // name
			"Consigue el escudo oficial de Las Palmas", // description
			"shield_laspalmas", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
		public static VirtualGood SHIELD_SPORTING = new EquippableVG(
			EquippableVG.EquippingModel.CATEGORY, // equipping model
			"Escudo Sporting", // name
			"Consigue el escudo oficial del Sporting", // description
			"shield_sporting", // item id 
			new PurchaseWithVirtualItem("currency_laligapoints", 20) // the way this virtual good is purchased
			);
	}
}
