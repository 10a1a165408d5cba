/*
 * Shows the end-of-league popup. ReadLeagueValues takes the old and new leagues from LeagueManager
 * and picks a result message and reward layout from the finished position. Every reward path then
 * ends in PreparePopUp, which writes the division or level change message and turns on one of five
 * division-badge layouts. Player-card rewards are filled later by a coroutine that waits for
 * SpriteCache. The share button first initializes and logs in to Facebook only when needed, then
 * posts the level message that PreparePopUp wrote.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class EndLeaguePopup : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it points at the popup that awoke most recently.
	/// </summary>
	public static EndLeaguePopup instance;

	public UILabel billReward;
	public UILabel leagueMessage;
	public UILabel levelMessage;

	public GameObject billRewardGO;
	public GameObject playerRewardGO;
	public GameObject plusRewardGO;
	public GameObject noRewardGO;

	public GameObject levelGO;
	public GameObject bottomRewardGO;

	public GameObject LevelStay_small;
	public UISprite currentDivisionSprite_small_stay;
	public UILabel currentDivisionLabel_small_stay;
	public GameObject LevelStay_large;
	public UISprite currentDivisionSprite_large_stay;

	public GameObject LevelProgress_small;
	public UISprite currentDivisionSprite_small;
	public UISprite nextDivisionSprite_small;
	public UILabel currentDivisionLabel_small;
	public UILabel nextDivisionLabel_small;

	public GameObject LevelProgress_medium;
	public UISprite currentDivisionSprite_medium;
	public UISprite nextDivisionSprite_medium;
	public UILabel currentDivisionLabel_medium;

	public GameObject LevelProgress_large;
	public UISprite currentDivisionSprite_large;
	public UISprite nextDivisionSprite_large;

	/// <summary>
	/// Set only by ReadLeagueValues. Every SetValues method and PreparePopUp dereferences both
	/// fields, so ReadLeagueValues must run before any of them.
	/// </summary>
	PvE_LeagueParseClass finishedLeague;
	PvE_LeagueParseClass newLeague;

	public GameObject gameObjectNoReward;
	public GameObject gameObjectOnlyPlayer;
	public GameObject gameObjectOnlyMoney;
	public GameObject gameObjectAll;
	public UILabel labelMoneyOnlyMoney;
	public UILabel labelLigaPointsOnlyMoney;
	public UILabel labelMoneyAll;
	public UILabel labelLigaPointsAll;
	public AlbumCardItem albumCardOnlyPlayer;
	public AlbumCardItem albumCardAll;

	private void Awake()
	{
		instance = this;
	}

	public void OnEnable()
	{
		if(instance==null)
		{
			gameObject.SetActive(false);
		}
	}

	public void SetValuesForBillReward()
	{
		levelGO.SetActive(true);
		gameObjectNoReward.SetActive(false);
		gameObjectOnlyPlayer.SetActive(false);
		gameObjectOnlyMoney.SetActive(true);
		gameObjectAll.SetActive(false);

		// Reward values arrive as objects and are turned into strings. int.Parse throws if the
		// money entry is not an integer string; for example "1500" becomes 1500 before money
		// formatting.
		labelLigaPointsOnlyMoney.text = finishedLeague.reward["ligaPoints"].ToString();
		labelMoneyOnlyMoney.text = BZLocalization.Instance.GetStringFormatedForMoneyES(int.Parse(finishedLeague.reward["money"].ToString()));
		PreparePopUp();
	}

	public void SetValuesForPlayerReward()
	{
		levelGO.SetActive(true);
		gameObjectNoReward.SetActive(false);
		gameObjectOnlyPlayer.SetActive(true);
		gameObjectOnlyMoney.SetActive(false);
		gameObjectAll.SetActive(false);
		// The coroutine finishes on a later frame, so PreparePopUp runs before the card is filled.
		StartCoroutine(_InitPlayerReward(albumCardOnlyPlayer));
		PreparePopUp();
	}

	IEnumerator _InitPlayerReward(AlbumCardItem item)
	{
		// playerRewardGO stays hidden here; only the passed card item is activated at the end.
		playerRewardGO.SetActive(false);
		SpriteCache.Instance.Init();
		// Polls once per frame until the cache reports ready.
		while (!SpriteCache.Instance.is_ready_)
		{
			yield return null;
		}
		// The reward's "data" entry must be a list whose first element is a player id present in
		// loadedParseObjects. A missing key throws, and an object of the wrong type leaves pmpc
		// null through the as cast.
		string player_id = ((IList<object>)finishedLeague.reward["data"])[0].ToString();
		PlayerMasterParseClass pmpc = ParseClass.loadedParseObjects[player_id] as PlayerMasterParseClass;
		SpriteCache.Instance.GetTexture(pmpc.id, true);
		item.InitAsReward(pmpc);
		// The bundle is unloaded only after the texture is fetched and the card is initialized
		// from it.
		SpriteCache.Instance.UnloadBundle();
		item.gameObject.SetActive(true);
	}

	public void SetValuesForBillAndPlayerReward()
	{
		// Of the reward paths, only this one activates the popup object itself.
		gameObject.SetActive(true);
		levelGO.SetActive(true);
		gameObjectNoReward.SetActive(false);
		gameObjectOnlyPlayer.SetActive(false);
		gameObjectOnlyMoney.SetActive(false);
		gameObjectAll.SetActive(true);
		labelLigaPointsAll.text = finishedLeague.reward["ligaPoints"].ToString();
		labelMoneyAll.text = BZLocalization.Instance.GetStringFormatedForMoneyES(int.Parse(finishedLeague.reward["money"].ToString()));
		StartCoroutine(_InitPlayerReward(albumCardAll));
		PreparePopUp();
	}

	public void SetValuesForNoReward()
	{
		levelGO.SetActive(true);
		gameObjectNoReward.SetActive(true);
		gameObjectOnlyPlayer.SetActive(false);
		gameObjectOnlyMoney.SetActive(false);
		gameObjectAll.SetActive(false);
		PreparePopUp();
	}

	private void PreparePopUp()
	{
		Debug.Log("finishedLeague.division: " + finishedLeague.division + " | newLeague.division: " + newLeague.division);
		Debug.Log("finishedLeague.divisionLevel: " + finishedLeague.divisionLevel + " | newLeague.divisionLevel: " + newLeague.divisionLevel);

		// True whenever the division number is unchanged, even if divisionLevel moved. It selects
		// the "stay" layouts below instead of the progress layouts.
		bool display_nochange = false;
		// A lower division number is the higher division. Finished 2 and new 3 gives the
		// level-down message; finished 3 and new 2 gives the level-up message.
		if (newLeague.division > finishedLeague.division) {
			// Leveled Down
			levelMessage.text = ScriptLocalization.Get("HAS BAJADO DE DIVISIÓN");
		} else if (newLeague.division < finishedLeague.division) {
			// Leveled Up
			levelMessage.text = ScriptLocalization.Get("¡HAS SUBIDO DE DIVISIÓN!");
		} else {
			// No change
			display_nochange = true;
			// Within the same division, a higher divisionLevel counts as moving up. For example,
			// level 2 to level 3 shows the level-up text followed by 3.
			if (newLeague.divisionLevel == finishedLeague.divisionLevel) {
				// No change in level
				if(newLeague.division < 3) {
					// For divisions 1 and 2 the stay text refers to the division; from division 3
					// upward it refers to the level.
					levelMessage.text = ScriptLocalization.Get("TE MANTIENES EN ESTA DIVISIÓN");
				} else {
					levelMessage.text = ScriptLocalization.Get("TE MANTIENES EN ESTE NIVEL");
				}
			} else if (newLeague.divisionLevel < finishedLeague.divisionLevel) {
				// Leveled Down
				levelMessage.text = ScriptLocalization.Get("HAS BAJADO AL NIVEL")+" "+ newLeague.divisionLevel;
			} else {
				// Leveled Up
				levelMessage.text = ScriptLocalization.Get("¡HAS SUBIDO AL NIVEL")+" "+ newLeague.divisionLevel+"!";
			}
		}
		// Layout choice. If both divisions are below 3, the large layouts are used. If the new
		// division is below 3 and the finished one is 3 or more, the medium progress layout is
		// used. If the new division is 3 or more, the small layouts with number labels are used.
		// For example, finished 4 and new 2 gives the medium layout with "division4", label "4"
		// and "division2".
		if (newLeague.division < 3) {
			if (finishedLeague.division < 3)
			{
				LevelStay_small.SetActive(false);
				LevelStay_large.SetActive(display_nochange);

				LevelProgress_small.SetActive(false);
				LevelProgress_medium.SetActive(false);
				LevelProgress_large.SetActive(!display_nochange);
				// Sprite names are built as "division" plus the number, so division 2 maps to
				// "division2".
				if(display_nochange)
				{
					currentDivisionSprite_large_stay.spriteName = "division" + finishedLeague.division.ToString();
				}
				else
				{
					currentDivisionSprite_large.spriteName = "division" + finishedLeague.division.ToString();
					nextDivisionSprite_large.spriteName = "division" + newLeague.division.ToString();
				}
			}
			else
			{
				LevelStay_small.SetActive(false);
				LevelStay_large.SetActive(false);

				LevelProgress_small.SetActive(false);
				LevelProgress_medium.SetActive(true);
				LevelProgress_large.SetActive(false);
				currentDivisionSprite_medium.spriteName = "division" + finishedLeague.division.ToString();
				currentDivisionLabel_medium.text = finishedLeague.division.ToString();
				nextDivisionSprite_medium.spriteName = "division" + newLeague.division.ToString();
			}
		} else {
			// Reached for new division 3 or more, whichever division was finished. Moving from 2
			// to 3 therefore uses the small progress layout.
			LevelStay_small.SetActive(display_nochange);
			LevelStay_large.SetActive(false);

			LevelProgress_small.SetActive(!display_nochange);
			LevelProgress_medium.SetActive(false);
			LevelProgress_large.SetActive(false);

			if(display_nochange)
			{
				currentDivisionSprite_small_stay.spriteName = "division" + finishedLeague.division.ToString();
				currentDivisionLabel_small_stay.text = finishedLeague.division.ToString();
			}
			else
			{
				currentDivisionSprite_small.spriteName = "division" + finishedLeague.division.ToString();
				currentDivisionLabel_small.text = finishedLeague.division.ToString();

				nextDivisionSprite_small.spriteName = "division" + newLeague.division.ToString();
				nextDivisionLabel_small.text = newLeague.division.ToString();
			}
		}
	}

	public void ReadLeagueValues()
	{
		finishedLeague = LeagueManager.instance.oldPvELeague;
		newLeague = LeagueManager.instance.newPvELeague;
		Debug.Log("Finished position: " + finishedLeague.position.ToString());
		// Only positions 1, 2 and 3 earn rewards. Any other value, including 0 or a negative
		// number, takes the no-reward path.
		if (finishedLeague.position == 3)
		{// 3rd Place
			leagueMessage.text = ScriptLocalization.Get("¡HAS QUEDADO TERCERO!");
			SetValuesForBillReward();
		}
		else if (finishedLeague.position == 2)
		{// 2nd Place
			leagueMessage.text = ScriptLocalization.Get("¡HAS QUEDADO SEGUNDO!");
			SetValuesForPlayerReward();
		}
		else if (finishedLeague.position == 1)
		{// 1st Place
			leagueMessage.text = ScriptLocalization.Get("¡HAS GANADO EL CAMPEONATO!");
			SetValuesForBillAndPlayerReward();
		}
		else
		{// In between neither 1st or 2nd nor 3rd
			leagueMessage.text = ScriptLocalization.Get("¡NO HAS CONSEGUIDO RECOMPENSA!");
			SetValuesForNoReward();
		}
	}

	private void OnDisable()
	{
		// Resets the bottom reward block to its local origin each time the popup is hidden, so the
		// next showing starts from that position.
		bottomRewardGO.transform.localPosition = new Vector3(0, 0, 0);
	}

	public void DisableRecursively(Component component)
	{
		DisableRecursively(component.transform);
	}

	public void DisableRecursively(GameObject gameobject)
	{
		DisableRecursively(gameobject.transform);
	}

	/// <summary>
	/// Deactivates each direct child. The Component and GameObject overloads both funnel into this
	/// one.
	/// </summary>
	public void DisableRecursively(Transform transform)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(false);
		}
	}

	public void ShareResultInFacebookButton()
	{
		// Initialization is asynchronous, so the share continues in the callback; if already
		// initialized, it proceeds straight away.
		if (!FB.IsInitialized)
		{
			FB.Init(OnFacebookInitialized);
		}
		else
		{
			OnFacebookInitialized();
		}
	}

	private void OnFacebookInitialized()
	{
		if (!FB.IsLoggedIn)
		{
			// Logs in with an empty permission string. Sharing happens only if the callback finds
			// the user logged in; otherwise the failure is just logged.
			FB.Login(string.Empty, delegate (FBResult res)
			{
				if (FB.IsLoggedIn)
				{
					this.ShareResultInFacebook();
				}
				else
				{
					Debug.Log("Sth failed");
				}
			});
		}
		else
		{
			this.ShareResultInFacebook();
		}
	}

	private void ShareResultInFacebook()
	{
		string toId = string.Empty;
		string linkURL = "http://www.football-app.example";
		string linkCaption = string.Empty;
		string linkName = ScriptLocalization.Get("ALLERO PUZZLE - APP OFICIAL");
		string linkDescription = string.Empty;
		string mediaSourcePicture = "http://oi58.tinypic.com/14il8if.jpg";
		string link = string.Empty;
		string requestTitle = string.Empty;

		linkCaption =  ScriptLocalization.Get("He terminado un campeonato en AlleRo Puzzle");
		// The post's description reuses the on-screen level message, so it reflects whatever
		// PreparePopUp last wrote.
		linkDescription = levelMessage.text;

		FB.Feed(
			toId,
			linkURL,
			linkCaption,
			linkName,
			linkDescription,
			mediaSourcePicture,
			link,
			null,
			null,
			requestTitle,
			null,
			delegate (FBResult res)
			{
				// The feed result is only logged; success or failure does not change the popup.
				Debug.Log(res.Text);
			});
	}
}
