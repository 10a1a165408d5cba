/*
 * Shows the player's sticker album as a pooled, scrolling card grid, either as the standalone
 * album or as a match selection list inside a PrematchScreen parent. The static players_showing_
 * list is the shared state: OnEnable fills it with the user's non-discharged team players, the
 * filter handlers rebuild it from all player masters and narrow it again, and InitGrid sorts it
 * and hands its count to the grid. Each filter is kept as a flag and a key, so any change can
 * reapply every active filter from scratch. While the screen is enabled, a coroutine asks a server
 * task which tired players have recovered and redraws their cards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Parse;
using I2.Loc;

public class AlbumScreen : MonoBehaviour
{
	public AlbumPlayerDetailScreen playerDetailScreen;

	public MenuTutorialsPopup menuTutorial;

	public UIScrollView scrollview;
	public InfiniteGrid infinite_grid_;

	public bool orderedByTeam;
	public string orderedTeamName;
	public string orderedTeamId;

	public bool orderedByValue;
	public string orderedValue;

	public bool orderedByMyTeam;

	public bool orderedByPosition;
	public string orderedPosition;


	public bool isSelectionAlbum;

	public CustomPopUp loadingPopup;

	/// <summary>
	/// When true, OnDisable keeps the sprite cache bundle loaded; OnEnable sets it back to false on
	/// every visit.
	/// </summary>
	public bool goingToMarket;

	/// <summary>
	/// Static, so every AlbumScreen shares it. InitGrid passes its Count to the grid, and the
	/// rested-player coroutine redraws cards by their index in this list, so its order must match
	/// the grid's data indices.
	/// </summary>
	public static List<PlayerMasterParseClass> players_showing_ = new List<PlayerMasterParseClass>();

	public UILabel positionFilterLabel;
	public UILabel myTeamFilterLabel;
	public GameObject positionFilterSelector;
	public GameObject valueFilterSelector;
	public GameObject teamFilterSelector;
	public GameObject levelFilterSelector;
	public UISprite selectedValueFilterSprite;
	public UISprite selectedTeamFilterSprite;
	public UISprite selectedLevelFilterSprite;
	public UISprite albumProgressionSprite;
	public UILabel albumProgressionLabel;
	public UIGrid teamGrid;
	public UISprite teamGridBackgroundSprite;
	public GameObject loadingPopUp;

	/// <summary>
	/// True only inside a prematch screen whose current card type is green; InitGrid then limits
	/// the list to goalkeepers.
	/// </summary>
	bool isShowingGoalkeeperGrid
	{
		get {
			if (prematchScreen != null)
				return prematchScreen.currentCardType == ItemColor.green;
			return false;
		}
	}

	PrematchScreen _prematchScreen;

	/// <summary>
	/// Fetched from the parent transform on first use and cached; while the parent has no
	/// PrematchScreen it stays null and GetComponent runs again on each access.
	/// </summary>
	private PrematchScreen prematchScreen
	{
		get {
			if (_prematchScreen == null) {
				_prematchScreen = transform.parent.GetComponent<PrematchScreen>();
			}
			return _prematchScreen;
		}
	}

	public void OnEnable ()
	{
		// Started by name because OnDisable stops it with the string overload, which in Unity only
		// stops coroutines that were started by name.
		StartCoroutine("CheckIfPlayersHaveRested");
		BottomTopBarsPanel.instance.ActiveMainMenuButton(3);
		BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIOrange);

		// Cleared before ResetAlbumFilters, so the filters it applies run on an empty list; the
		// list is rebuilt from the user's team a few lines below.
		players_showing_.Clear();

		scrollview.ResetPosition();
	
		ResetAlbumFilters();

		goingToMarket = false;

		// Hides every pooled card so cards left from the last visit don't show before InitGrid
		// lays the grid out again.
		if (infinite_grid_.pool_.Count > 0) {
			for (int i = 0; i < infinite_grid_.pool_.Count; i++) {
				infinite_grid_.pool_ [i].gameObject.SetActive (false);
			}
		}

		// Only the standalone album starts loading the sprite cache here; the selection album
		// leaves it as it is.
		if (!isSelectionAlbum && !Singleton<SpriteCache>.Instance.is_ready_) {
			Singleton<SpriteCache>.Instance.Init ();
		}

		// Cogemos los jugadores que aparecen en el equipo del jugador
		var player_master_ids_in_my_team = PlayerManager.instance.GetPlayerMasterIDsInPlayerTeam();
		// Example: with 30 masters, 12 of them in the user's team and 2 of those discharged, 10
		// cards remain.
		players_showing_ = PlayerManager.instance.playerMasters.FindAll(x => player_master_ids_in_my_team.Contains(x.ObjectId));
		// Eliminamos los jugadores discharged
		int result = players_showing_.RemoveAll(x => x.discharged == true);
		Debug.Log(result+" players were dischared");


		// The standalone album always opens filtered to the user's team, while the value, team and
		// position filters are switched off below.
		if (!isSelectionAlbum)
		{
			orderedByMyTeam = true;
		}

		orderedByValue = false;
		orderedByTeam = false;
		orderedByPosition = false;
	

		// Para asegurarnos que tenemos guardadas todas las playerteams que
		// el jugador tiene en su cuenta y son constantes
		if (PlayerManager.instance.playersChanged)
		{
			// The loading pop-up stays up until UpdatePlayers calls InitGrid back, and InitGrid
			// hides it at its end; with no changes the grid is built at once.
			loadingPopUp.SetActive(true);
			PlayerManager.instance.UpdatePlayers(InitGrid);
		}
		else 
		{
			InitGrid();
		}

		ShowAlbumProgress();
	
	}

	public void OnDisable ()
	{
		if (!isSelectionAlbum)
		{
			BottomTopBarsPanel.instance.HideSectionColor();
			BottomTopBarsPanel.instance.HideSectionName();
		}
		else
		{
			// Inside the prematch flow the header keeps a blue section color instead of being
			// hidden.
			BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIBlue);
		}
		if (!goingToMarket)
		{
			// Skipped when leaving for the market, so the bundle is still loaded when the player
			// comes back.
			Singleton<SpriteCache>.Instance.UnloadBundle();
		}
		StopCoroutine("CheckIfPlayersHaveRested");
	}

	private void InitGrid ()
	{
		// Esto esta extraño, pero era necesario. Relacionado a los cambios de resolución
		// porque este screen puede ser el primero del stack y esta esperando por la inicialización del UIScrollView panel
		if (scrollview.panel == null)
		{
			// Invoke finds the method by its name, so renaming InitGrid silently breaks this
			// retry; it repeats every 0.01 s until the scroll view's panel exists.
			Invoke("InitGrid", 0.01f);
			return;
		}

		float t;

		// Si es la pantalla de seleccion relacionado al partido
		if (isSelectionAlbum)
		{

			// Cuando la seleccion es del portero, solo aparecen los porteros disponibles
			if (isShowingGoalkeeperGrid)
			{	
				t = Time.realtimeSinceStartup;
				// Goalkeeper slot: only goalkeepers are kept.
				players_showing_ = players_showing_.FindAll(x => x.position == PlayerMasterParseClass.Position.Portero);
				float time1 = Time.realtimeSinceStartup - t;
			}
			// Para las otras selecciones no aparecen los jugadores que ya han sido seleccionados
			else
			{
				t = Time.realtimeSinceStartup;
				// Outfield slots: goalkeepers are dropped, then each player already placed in one
				// of the four colored slots is removed so it can't be picked twice. List.Remove
				// does nothing for a player not in the list.
				players_showing_ = players_showing_.FindAll(x => !(x.position == PlayerMasterParseClass.Position.Portero));

				if (prematchScreen.selectedBlue != null)
				{
					Debug.Log("Removing "+prematchScreen.selectedBlue.player.player.nickname);
					Debug.Log("ID "+prematchScreen.selectedBlue.GetHashCode());
					players_showing_.Remove(prematchScreen.selectedBlue.player.player);
				}
				if (prematchScreen.selectedRed != null)
				{
					Debug.Log("Removing "+prematchScreen.selectedRed.player.player.nickname);
					Debug.Log("ID "+prematchScreen.selectedRed.GetHashCode());
					players_showing_.Remove(prematchScreen.selectedRed.player.player);
				}
				if (prematchScreen.selectedPurple != null)
				{
					Debug.Log("Removing "+prematchScreen.selectedPurple.player.player.nickname);
					Debug.Log("ID "+prematchScreen.selectedPurple.GetHashCode());
					players_showing_.Remove(prematchScreen.selectedPurple.player.player);
				}
				if (prematchScreen.selectedYellow != null)
				{
					Debug.Log("Removing "+prematchScreen.selectedYellow.player.player.nickname);
					Debug.Log("ID "+prematchScreen.selectedYellow.GetHashCode());
					players_showing_.Remove(prematchScreen.selectedYellow.player.player);
				}
				float time1 = Time.realtimeSinceStartup - t;
			}
			t = Time.realtimeSinceStartup;
			// Applied after the slot removals, so the selection list always ends up limited to the
			// user's team.
			SelectMyPlayers();
			float time2 = Time.realtimeSinceStartup - t;
		} 

		// Ordenamos primero por tipo de jugador y luego por valor de mercado
		t = Time.realtimeSinceStartup;
		// Both comparisons are b against a, so the order is descending. When each CompareTo gives
		// -1, 0 or 1, the doubled type term outweighs the value term: a with the higher type and
		// lower value gives 2*(-1)+1 = -1, so a comes first. Market value only decides between
		// cards of the same type.
		players_showing_.Sort((a, b) => (2 * b.type.CompareTo(a.type) + b.marketValue.CompareTo(a.marketValue)));
		float time3 = Time.realtimeSinceStartup - t;

		// Pasamos al GridControl los jugadores a mostrar
		// Cambio el número de celdas por fila debido al tema de los diferentes tamaños
		// en función de la resolución del dispositivo.
		switch (GlobalManager.instance.currentAspectRatio)
		{
		case GlobalManager.DeviceAspectRatio.Aspect3_2:
		case GlobalManager.DeviceAspectRatio.Aspect4_3:
			infinite_grid_.Init(7, 4 , players_showing_.Count);
			infinite_grid_.initial_offset_x = -430;
			infinite_grid_.cell_width = 300;
			break;
		case GlobalManager.DeviceAspectRatio.Aspect16_9:
		case GlobalManager.DeviceAspectRatio.Aspect16_10:
			infinite_grid_.Init(7, 3 , players_showing_.Count);
			infinite_grid_.initial_offset_x = -340;
			infinite_grid_.cell_width = 350;
			break;
		default:
			infinite_grid_.Init(10, 3 , players_showing_.Count);
			break;
		}

		t = Time.realtimeSinceStartup;
		for (int i = 0; i < infinite_grid_.pool_.Count; i++)
		{	
			// Solo se debe hacer una primera vez, mejor mirar si tiene algun evento guardado
			Transform cardTransform = infinite_grid_.pool_[i];
			UIButton buttonCard = cardTransform.GetComponent<UIButton>();
			// InitGrid runs again on every filter change over the same pool, so a handler is added
			// only to a card with no listener yet; otherwise one click would fire several times.
			// Whichever mode registers first keeps the card's handler.
			if (buttonCard.onClick.Count == 0) {
				if (isSelectionAlbum)
				{
					// Through EventDelegate, the method is looked up by name on the prematch
					// screen.
					buttonCard.onClick.Add(new EventDelegate(prematchScreen, "OnPlayerClicked"));
				}
				else
				{
					buttonCard.onClick.Add(new EventDelegate(this, "OnPlayerClicked"));
				}
			}
		
			// Si el aspectratio es >= 16/10, el tamaño se mantiene
			UIWidget cardWidget = cardTransform.GetComponent<UIWidget>();

			switch (GlobalManager.instance.currentAspectRatio)
			{
			case GlobalManager.DeviceAspectRatio.Aspect3_2:
			case GlobalManager.DeviceAspectRatio.Aspect4_3:
				cardWidget.width = 280;
				break;
			case GlobalManager.DeviceAspectRatio.Aspect16_9:
			case GlobalManager.DeviceAspectRatio.Aspect16_10:
				cardWidget.width = 300;
				break;
			default:
				cardWidget.width = 300;
				break;
			}

			// Font sizes scale with card width against a 750 base: width 280 gives 280/750*42 =
			// 15.68, cast to 15 for the name and 14 for the position; width 300 gives 16 and 15.
			cardTransform.GetComponent<AlbumCardItem>().labelName.fontSize = 
				(int)((float)cardWidget.width/750f * 42f);
			cardTransform.GetComponent<AlbumCardItem>().labelPosition.fontSize = 
				(int)((float)cardWidget.width/750f * 38f);
		}

		// Colocando la vista en la posición inicial del UIScrollView.
		infinite_grid_.GetComponent<UIScrollView>().MoveAbsolute(-infinite_grid_.transform.position);

		float time6 = Time.realtimeSinceStartup - t;

		// Hides the pop-up that OnEnable shows while waiting for UpdatePlayers.
		loadingPopUp.SetActive(false);
	}

	private void ShowAlbumProgress ()
	{
		// Cogemos los jugadores que aparecen en el equipo del jugador
		int totalPlayers = PlayerManager.instance.playerMasters.FindAll(x => x.discharged==false).Count;
		// Comparamos jugadores tenidos vs playerMasters
		float result = (float)PlayerManager.instance.userPlayers.Count/(float)totalPlayers;
		// Colocamos la barra de progreso para saber cuanto porcentaje del album tiene.
		albumProgressionSprite.fillAmount = result;
		albumProgressionLabel.text = (result*100).ToString("F0")+"%";
	}

	/// <summary>
	/// Sets every filter key to its show-all value, updates the labels and sprites and closes all
	/// selectors. It leaves orderedByMyTeam true, so each caller decides whether the team filter
	/// stays on.
	/// </summary>
	private void ResetAlbumFilters ()
	{
		orderedTeamId = "all";
		SelectPlayersByTeam(orderedTeamId);
		teamFilterSelector.SetActive(false);
		selectedTeamFilterSprite.spriteName = "all";	

		orderedValue = "All";
		SelectPlayersByValue(orderedValue);
		valueFilterSelector.SetActive(false);
		selectedValueFilterSprite.spriteName = "AlbumSubmenu_Icon_All";

		orderedPosition = "Todos";
		SelectPlayersByPosition(orderedPosition);
		positionFilterSelector.SetActive(false);
		positionFilterLabel.text = ScriptLocalization.Get("TODOS");

		SelectMyPlayers();
		orderedByMyTeam = true;
		myTeamFilterLabel.text = ScriptLocalization.Get("MI EQUIPO");

		DisableFilterSelectors();
	}

	private void DisableFilterSelectors ()
	{
		positionFilterSelector.SetActive(false);
		valueFilterSelector.SetActive(false);
		teamFilterSelector.SetActive(false);
	}


	private void PrepareTeamGrid ()
	{
		// Only 3:2 and 4:3 get a separate layout (7 per line, lower and shorter background); every
		// other ratio shares one layout. Setting repositionNow asks the UIGrid to lay its children
		// out again.
		switch (GlobalManager.instance.currentAspectRatio)
		{
		case GlobalManager.DeviceAspectRatio.Aspect3_2:
		case GlobalManager.DeviceAspectRatio.Aspect4_3:
			teamGrid.maxPerLine = 7;
			teamGrid.transform.localPosition = new Vector3(0, -400, 0);
			teamGrid.repositionNow = true;
			teamGridBackgroundSprite.height = 560;
			teamGridBackgroundSprite.gameObject.transform.localPosition = new Vector3(0, -124, 0);
			break;
		case GlobalManager.DeviceAspectRatio.Aspect16_9:
		case GlobalManager.DeviceAspectRatio.Aspect16_10:
			teamGrid.maxPerLine = 6;
			teamGrid.transform.localPosition = new Vector3(0, -450, 0);
			teamGrid.repositionNow = true;
			teamGridBackgroundSprite.height = 700;
			teamGridBackgroundSprite.gameObject.transform.localPosition = new Vector3(0, -124, 0);	
			break;
		default:
			teamGrid.maxPerLine = 6;
			teamGrid.transform.localPosition = new Vector3(0, -450, 0);
			teamGrid.repositionNow = true;
			teamGridBackgroundSprite.height = 700;
			teamGridBackgroundSprite.gameObject.transform.localPosition = new Vector3(0, -124, 0);	
			break;
		}

	}

	public void OnPlayerClicked ()
	{
		// UIButton.current is the button whose click NGUI is dispatching, so the pooled card
		// reports itself; a button without an AlbumCardItem is ignored.
		UIButton button = UIButton.current;
		AlbumCardItem albumItem = button.GetComponent<AlbumCardItem>();

		if (albumItem != null)
		{
			playerDetailScreen.Init(albumItem.card, albumItem);
			MenuManager.instance.MoveToPanel(playerDetailScreen.GetComponent<CustomPanel>() as CustomPopUp);
		}
	}

	public void MyTeamFilterClicked ()
	{
		// Toggles between the user's team and every non-discharged player.
		if (orderedByMyTeam == true)
		{
			// Creamos una nueva lista sin referencia a players_showing_
			players_showing_ = new List<PlayerMasterParseClass>(PlayerManager.instance.playerMasters);
			// Eliminamos los jugadores discharged
			int result = players_showing_.RemoveAll(x => x.discharged == true);
			Debug.Log(result+" players were dischared");
			if (orderedByPosition)
			{
				SelectPlayersByPosition(orderedPosition);
			}
			if (orderedByValue)
			{
				SelectPlayersByValue(orderedValue);
			}
			if (orderedByTeam)
			{
				SelectPlayersByTeam(orderedTeamId);
			}
			orderedByMyTeam = false;
			myTeamFilterLabel.text = ScriptLocalization.Get("TODOS");
			// The wider list may need sprites that aren't cached yet; the coroutine shows a
			// loading pop-up and redraws the cards once they are.
			if (!Singleton<SpriteCache>.Instance.is_ready_)
			{
				StartCoroutine(WaitUntilSpriteCacheReadyCoroutine());
			}
		}
		else
		{	
			// Narrows the current list instead of rebuilding it, so the other active filters stay
			// applied.
			SelectMyPlayers();
			orderedByMyTeam = true;
			myTeamFilterLabel.text = ScriptLocalization.Get("MI EQUIPO");
		}
		InitGrid();
	}

	IEnumerator WaitUntilSpriteCacheReadyCoroutine ()
	{
		loadingPopup.gameObject.SetActive(true);

		while (!Singleton<SpriteCache>.Instance.is_ready_)
		{
			yield return null;
		}

		for (int i = 0 ; i < infinite_grid_.pool_.Count ; i++)
		{
			Transform item_transform = infinite_grid_.pool_[i];
			InfiniteGridItem item = item_transform.GetComponent<InfiniteGridItem>();
			item.OnDataChange.Invoke(item.data_index);
		}
		loadingPopup.gameObject.SetActive(false);
	}

	public void PositionFilterClicked ()
	{
		// Toggles its selector; opening it closes the others first, so at most one selector is
		// open at a time.
		if (positionFilterSelector.activeInHierarchy)
		{
			positionFilterSelector.SetActive(false);
		}
		else
		{
			DisableFilterSelectors();
			positionFilterSelector.SetActive(true);
		}
	}

	public void ValueFilterClicked ()
	{
		// Same toggle rule as the position selector.
		if (valueFilterSelector.activeInHierarchy)
		{
			valueFilterSelector.SetActive(false);
		}
		else
		{
			DisableFilterSelectors();
			valueFilterSelector.SetActive(true);
		}
	}

	public void TeamFilterClicked ()
	{
		// Same toggle rule as the position selector.
		if (teamFilterSelector.activeInHierarchy)
		{
			teamFilterSelector.SetActive(false);
		}
		else
		{
			DisableFilterSelectors();
			teamFilterSelector.SetActive(true);
		}
	}


	public void ShowGoalkeeperPositionStickers ()
	{
		orderedPosition = "Portero";
		OrderByPosition();
		positionFilterSelector.SetActive(false);
		positionFilterLabel.text = ScriptLocalization.Get("PORTERO");
	}

	public void ShowDefensePositionStickers ()
	{
		orderedPosition = "Defensa";
		OrderByPosition();
		positionFilterSelector.SetActive(false);
		positionFilterLabel.text = ScriptLocalization.Get("DEFENSA");
	}

	public void ShowMidfielderPositionStickers ()
	{
		orderedPosition = "Centrocampista";
		OrderByPosition();
		positionFilterSelector.SetActive(false);
		positionFilterLabel.text = ScriptLocalization.Get("MEDIO");
	}

	public void ShowStrikersPositionStickers ()
	{
		orderedPosition = "Delantero";
		OrderByPosition();
		positionFilterSelector.SetActive(false);
		positionFilterLabel.text = ScriptLocalization.Get("DELANTERO");
	}

	public void ShowAllPositionStickers ()
	{
		orderedPosition = "Todos";
		OrderByPosition();
		positionFilterSelector.SetActive(false);
		positionFilterLabel.text = ScriptLocalization.Get("TODOS");
	}

	public void ShowBronzeStickers ()
	{
		// Each value key is compared with the player's type.ToString(), so it must match that text
		// exactly; "All" switches the value filter off.
		orderedValue = "bronze_sticker";
		OrderByValue();
		valueFilterSelector.SetActive(false);
		selectedValueFilterSprite.spriteName = "AlbumSubmenu_Icon_Bronze";
	}

	public void ShowSilverStickers ()
	{
		orderedValue = "silver_sticker";
		OrderByValue();
		valueFilterSelector.SetActive(false);
		selectedValueFilterSprite.spriteName = "AlbumSubmenu_Icon_Silver";
	}

	public void ShowGoldStickers ()
	{
		orderedValue = "gold_sticker";
		OrderByValue();
		valueFilterSelector.SetActive(false);
		selectedValueFilterSprite.spriteName = "AlbumSubmenu_Icon_Gold";
	}

	public void ShowPlatinumStickers ()
	{
		orderedValue = "platinum_sticker";
		OrderByValue();
		valueFilterSelector.SetActive(false);
		selectedValueFilterSprite.spriteName = "AlbumSubmenu_Icon_Platinum";
	}

	public void ShowAllValueStickers ()
	{
		orderedValue = "All";
		OrderByValue();
		valueFilterSelector.SetActive(false);
		selectedValueFilterSprite.spriteName = "AlbumSubmenu_Icon_All";
	}

	public void ShowTeamStickers (string teamId)
	{
		// The team id is also the sprite name of the selected team icon; "all" switches the team
		// filter off.
		orderedTeamId = teamId;
		OrderByTeam();
		teamFilterSelector.SetActive(false);
		selectedTeamFilterSprite.spriteName = teamId;
	}


	private void OrderByTeam ()
	{
		// Rebuilds from all masters instead of narrowing, then applies every active filter again
		// with the changed one last. Every filter is a FindAll, so their order doesn't change the
		// result.
		orderedByTeam = (orderedTeamId != "all");
		// Creamos una nueva lista sin referencia a players_showing_
		players_showing_ = new List<PlayerMasterParseClass>(PlayerManager.instance.playerMasters);
		// Eliminamos los jugadores discharged
		int result = players_showing_.RemoveAll(x => x.discharged == true);
		Debug.Log(result+" players were dischared");
		if (orderedByMyTeam)
		{
			SelectMyPlayers();
		}
		if (orderedByPosition)
		{
			SelectPlayersByPosition(orderedPosition);
		}
		if (orderedByValue)
		{
			SelectPlayersByValue(orderedValue);
		}
		if (orderedByTeam)
		{
			SelectPlayersByTeam(orderedTeamId);
			orderedByTeam = true;
		}
		InitGrid();
	}

	private void OrderByValue ()
	{
		// Same rebuild-and-reapply steps as OrderByTeam, with value as the changed filter.
		orderedByValue = (orderedValue != "All");
		// Creamos una nueva lista sin referencia a players_showing_
		players_showing_ = new List<PlayerMasterParseClass>(PlayerManager.instance.playerMasters);
		// Eliminamos los jugadores discharged
		int result = players_showing_.RemoveAll(x => x.discharged == true);
		Debug.Log(result+" players were dischared");
		if (orderedByMyTeam)
		{
			SelectMyPlayers();
		}
		if (orderedByPosition)
		{
			SelectPlayersByPosition(orderedPosition);
		}
		if (orderedByTeam)
		{
			SelectPlayersByTeam(orderedTeamId);
		}
		if (orderedByValue)
		{
			SelectPlayersByValue(orderedValue);
			orderedByValue = true;
		}
		InitGrid();
	}


	private void OrderByPosition ()
	{
		// Same rebuild-and-reapply steps as OrderByTeam, with position as the changed filter.
		orderedByPosition = (orderedPosition != "Todos");
		// Creamos una nueva lista sin referencia a players_showing_
		players_showing_ = new List<PlayerMasterParseClass>(PlayerManager.instance.playerMasters);
		// Eliminamos los jugadores discharged
		int result = players_showing_.RemoveAll(x => x.discharged == true);
		Debug.Log(result+" players were dischared");
		if (orderedByMyTeam)
		{
			SelectMyPlayers();
		}
		if (orderedByValue)
		{
			SelectPlayersByValue(orderedValue);
		}
		if (orderedByTeam)
		{
			SelectPlayersByTeam(orderedTeamId);
		}

		if (orderedByPosition)
		{
			SelectPlayersByPosition(orderedPosition);
			orderedByPosition = true;
		}
		InitGrid();
	}
	
	private void SelectPlayersByTeam (string teamId)
	{
		// Each Select method replaces players_showing_ with a new FindAll list, so it can only
		// narrow it.
		players_showing_ = players_showing_.FindAll(x => x.teamID == teamId);
	}

	private void SelectMyPlayers ()
	{
		// Cogemos los jugadores que aparecen en el equipo del jugador
		var player_master_ids_in_my_team = PlayerManager.instance.GetPlayerMasterIDsInPlayerTeam();
		// A master counts as the user's when its ObjectId is among the ids
		// GetPlayerMasterIDsInPlayerTeam returns.
		players_showing_ = players_showing_.FindAll(x => player_master_ids_in_my_team.Contains(x.ObjectId));
	}

	private void SelectPlayersByPosition (string position)
	{
		players_showing_ = players_showing_.FindAll(x => x.positionName == position);
	}

	private void SelectPlayersByValue (string value)
	{
		players_showing_ = players_showing_.FindAll(x => x.type.ToString() == value);
	}

	// Esta función comprueba si los jugadores del usuario han descansado lo suficiente como para tener su fatiga al 100%.
	// Si es así, actualiza sus datos y el album si fuera necesario.
	private IEnumerator CheckIfPlayersHaveRested ()
	{
		// The work is time-sliced: once more than 0.1 s of real time has passed since the last
		// yield, it waits one frame, so a large team doesn't stall the UI.
		float timeToPause = 0.1f;
		float time1 = Time.realtimeSinceStartup;
		List<PlayerTeamParseClass> players = new List<PlayerTeamParseClass>();
		List<string> playerIdRecovered = new List<string>();
		var player_master_ids_in_my_team = PlayerManager.instance.GetPlayerMasterIDsInPlayerTeam();
		players = PlayerManager.instance.userPlayers.FindAll(x => player_master_ids_in_my_team.Contains(x.player.ObjectId));

		for (int i = 0; i < players.Count; i++)
		{
			float time2 = Time.realtimeSinceStartup;
			float lapsed = time2-time1;
			if (lapsed > timeToPause)
			{
				Debug.Log("Waiting");
				yield return null;
				time1 = Time.realtimeSinceStartup;
			}
			// Only players at fatigue 0 are checked; after CheckFatigue, a non-positive
			// timeToRecover.Seconds queues the player's id for the server check.
			if (players[i].fatigue == 0)
			{
				players[i].CheckFatigue();
				if (players[i].timeToRecover.Seconds <= 0)
				{
					playerIdRecovered.Add(players[i].ObjectId);
					Debug.Log("Player "+players[i].player.nickname+" recovered");
				}
			}
		}

		if (playerIdRecovered.Count > 0)
		{
			Debug.Log("Players pending of recovering "+playerIdRecovered.Count);
			Dictionary<string, object> data = new Dictionary<string, object>();
			Dictionary<string, object> result = new Dictionary<string, object>();
			data.Add("players", playerIdRecovered);
			data.Add("forceRecovery", false);
			// Waits for the cloud task, which fills result; its "players" entry is read as a list
			// of dictionaries, each holding the updated player ParseObject.
			yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("CheckRecoveryOfPlayer", data, result));
			List<object> recoverResults = result["players"] as List<object>;
			foreach (object recoverResult in recoverResults)
			{
				float time2 = Time.realtimeSinceStartup;
				float lapsed = time2-time1;
				if (lapsed > timeToPause)
				{
					Debug.Log("Waiting");
					yield return null;
					time1 = Time.realtimeSinceStartup;
				}
				ParseObject po = (recoverResult as Dictionary<string,object>)["player"] as ParseObject;
				// Puts the returned ParseObject into the cached ParseClass with the same ObjectId,
				// so code reading that object sees the server's data.
				ParseClass player = ParseClass.loadedParseObjects[po.ObjectId];
				player.parseObject = po;
				// The card is found through the master pointer stored under "player", the same ids
				// players_showing_ holds, and only that grid item is redrawn.
				int index = players_showing_.FindIndex (x => x.ObjectId == player.Get<ParseObject>("player").ObjectId);
				Debug.Log("Changed ObjectId "+player.ObjectId+" index "+index);
				Debug.Log("Fatigue at ParseClass "+(ParseClass.loadedParseObjects[po.ObjectId] as PlayerTeamParseClass).fatigue);
				Debug.Log("Fatigue at results "+po.Get<float>("fatigue"));
				infinite_grid_.ForceUpdateItemAtDataIndex(index);
			}
		}
	}
}
