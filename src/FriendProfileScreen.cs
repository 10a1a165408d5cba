/*
 * Shows another player's profile: shield, nickname, team, division and four stat lines, plus a
 * grid of the cards they use most. Init stores the friend and fills the labels with placeholder
 * values. OnEnable resets the stat labels and starts a coroutine. That coroutine fetches the stats
 * through a cloud call, refills the labels, then queries the listed player teams and lays them out
 * as cards. Card objects are recycled through a hidden pool child, so the grid is emptied into the
 * pool on every enable and refilled from it.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

public class FriendProfileScreen : MonoBehaviour {

	public UILabel label_nickname_;
	public UILabel label_team_name_;
	public UILabel label_division_;
	public UILabel label_total_goals_;
	public UILabel label_total_wins_;
	public UILabel label_total_loses_;
	public UILabel label_collection_;
	public Friend friend;
	public ParseObject stat_parse_object_;
	public UITexture textureShield;
	public UISprite spriteShield;
	
	public GameObject cardItemPrefab;
	public UIGrid gridMostUsedPlayers;
	/// <summary>
	/// Created once, inactive, and holds the card objects not currently shown in the grid.
	/// </summary>
	private GameObject pool;

	public void OnEnable() {
		BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIBlue);
		BottomTopBarsPanel.instance.ShowSectionName(ScriptLocalization.Get ("PERFIL DE AMIGO"), false);

		if (pool == null) {
			pool = NGUITools.AddChild(gameObject);
			pool.name = "Pool";
			pool.SetActive(false);
			pool.transform.parent = transform;
		}

		// Always moves child 0, so the loop ends once the grid has no children; each card goes
		// back to the pool for reuse.
		while (gridMostUsedPlayers.transform.childCount > 0) {
			gridMostUsedPlayers.transform.GetChild(0).parent = pool.transform;
		}

		StartCoroutine(_GetFriendStats());

		// Resets each stat label to its bare localized prefix. UpdateValues appends to the
		// existing label text, so without this reset the values would pile up across enables.
		label_total_goals_.text = ScriptLocalization.Get ("GOLES TOTALES:");
		label_total_wins_.text = ScriptLocalization.Get ("PARTIDOS GANADOS:");
		label_collection_.text = ScriptLocalization.Get("COLECCION:");
		label_total_loses_.text = ScriptLocalization.Get ("PARTIDOS PERDIDOS:");
	}

	private void OnDisable() {
		BottomTopBarsPanel.instance.HideSectionColor();
		BottomTopBarsPanel.instance.HideSectionName();
	}

	public void Init(Friend friend) {
		this.friend = friend;
		this.stat_parse_object_ = null;
		UpdateValues();
	}

	private IEnumerator _GetFriendStats() {
		Dictionary<string, object> data = new Dictionary<string, object>();
		Dictionary<string, object> results = new Dictionary<string, object>();
		
		data.Add("nickname", friend.nickname_);

		// Sprite loading is started before the stats call and is only waited on just before the
		// cards are built.
		if (!SpriteCache.Instance.is_ready_) {
			SpriteCache.Instance.Init(-1);
		}

		yield return StartCoroutine(ParseManager.instance.CallTaskCoroutine("GetStatsByNickname", data, results));
		// On a faulted call nothing more happens, so the labels keep whatever was last written to
		// them.
		if(!bool.Parse(results["faulted"].ToString())) {
			this.stat_parse_object_ = results["data"] as ParseObject;
			UpdateValues();

			List<object> mostUsedPlayers = stat_parse_object_.Get<List<object>>("mostUsedPlayers");
			List<string> playersToRetrieve = new List<string>();
			foreach(object player in mostUsedPlayers) {
				playersToRetrieve.Add(player.ToString());
			}
			// Fetches every PlayerTeam whose objectId is in the mostUsedPlayers list; the task is
			// then polled once per frame until it completes.
			ParseQuery<ParseObject> query = ParseObject.GetQuery("PlayerTeam").WhereContainedIn("objectId", playersToRetrieve);
			Task<IEnumerable<ParseObject>> t2 = query.FindAsync();
			while (!t2.IsCompleted) yield return null;
			if (!t2.IsFaulted) {

				while(!SpriteCache.Instance.is_ready_) {
					yield return null;
				}

				foreach (ParseObject po in t2.Result) {
					PlayerTeamParseClass ptpc = new PlayerTeamParseClass(po);
					Transform item = GetItemFromPool();
					item.parent = gridMostUsedPlayers.transform;
					item.GetComponent<AlbumCardItem>().InitAsReward(ptpc.player);
				}
				// Runs only after every card has been initialised, and is skipped when the query
				// faulted.
				SpriteCache.Instance.UnloadBundle();
				gridMostUsedPlayers.repositionNow = true;
			}
		}
	}

	private Transform GetItemFromPool() {
		// Creates a new card only when the pool is empty. The caller must move the returned child
		// out of the pool, otherwise the next call returns the same object.
		if(pool.transform.childCount == 0) {
			GameObject item = NGUITools.AddChild(pool, cardItemPrefab);
			item.GetComponent<UIWidget>().width = 200;
		}
		
		return pool.transform.GetChild(0);
	}

	private void UpdateValues() {

		// A shield value of "custom" uses the friend's own texture; any other value is used as a
		// sprite name on spriteShield.
		if(friend.equipped_shield_ == "custom") {
			textureShield.mainTexture = friend.shieldTexture;
			textureShield.gameObject.SetActive(true);
			spriteShield.gameObject.SetActive(false);
		} else {
			spriteShield.spriteName = friend.equipped_shield_;
			textureShield.gameObject.SetActive(false);
			spriteShield.gameObject.SetActive(true);
		}
		
		label_nickname_.text = friend.nickname_.ToUpper();
		label_team_name_.text = friend.team_name_.ToUpper();
		// For example, division 3 is shown as "3º".
		label_division_.text = friend.multiplayer_division_ + "º";

		// Values are appended after the prefix, so 42 goals gives the prefix followed by " 42";
		// with no stats loaded yet, each line gets " -".
		if(stat_parse_object_ != null) {
			label_total_goals_.text += " " + stat_parse_object_.Get<int>("goals").ToString();
			label_total_wins_.text += " " + stat_parse_object_.Get<int>("victories").ToString();
			label_collection_.text += " " + stat_parse_object_.Get<int>("collectionPercentage").ToString() + "%";
			label_total_loses_.text += " " + stat_parse_object_.Get<int>("defeats").ToString();
		} else {
			label_total_goals_.text += " -";
			label_total_wins_.text += " -";
			label_collection_.text += " -";
			label_total_loses_.text += " -";
		}
	}
}
