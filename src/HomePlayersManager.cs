/*
 * Fills the home screen's portrait slots with players picked at random, without repeats, from the
 * user's own players, or from every non-discharged master when the user has none.
 * SelectRandomPlayers makes the pick and then starts a coroutine that waits until SpriteCache is
 * ready and assigns a texture to each slot. If SpriteCache was not ready when the coroutine
 * started, the coroutine initialises it and unloads its bundle again when done, so a cache that
 * was already open stays open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The players shown on the home screen: a random pick from the user's squad, or from the whole
/// catalogue before there is a team.
/// </summary>
public class HomePlayersManager : MonoBehaviour
{
	public static HomePlayersManager instance;

	public List<UITexture> playerTextures = new List<UITexture>();

	private List<PlayerMasterParseClass> selectedPlayers = new List<PlayerMasterParseClass>();

	void Awake()
	{
		// Keeps the first instance; a later copy destroys its own game object, so instance always
		// points at the one that woke first.
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
		}
	}

	public void SelectRandomPlayers()
	{
		// ConvertAll and FindAll both build new lists, so removing picks below never changes
		// PlayerManager's own lists.
		List<PlayerMasterParseClass> candidates = PlayerManager.instance.userPlayers.Count > 0
			? PlayerManager.instance.userPlayers.ConvertAll(x => x.player)
			: PlayerManager.instance.playerMasters.FindAll(x => !x.discharged);

		selectedPlayers.Clear();
		// Stops at whichever runs out first: with 5 slots and 3 candidates, 3 players are picked
		// and the 2 remaining slots are hidden below.
		while (selectedPlayers.Count < playerTextures.Count && candidates.Count > 0)
		{
			int i = Random.Range(0, candidates.Count);
			selectedPlayers.Add(candidates[i]);
			candidates.RemoveAt(i);
		}
		StartCoroutine(_ShowSelectedPlayers());
	}

	IEnumerator _ShowSelectedPlayers()
	{
		bool opened = !SpriteCache.Instance.is_ready_;
		if (opened)
			SpriteCache.Instance.Init(-1);
		while (!SpriteCache.Instance.is_ready_)
		{
			yield return null;
		}
		for (int i = 0; i < playerTextures.Count; i++)
		{
			playerTextures[i].gameObject.SetActive(i < selectedPlayers.Count);
			if (i < selectedPlayers.Count)
			{
				Texture2D texture = SpriteCache.Instance.GetTexture(selectedPlayers[i].id, true);
				playerTextures[i].mainTexture = texture != null ? texture : SpriteCache.Instance.noPlayerTexture;
			}
		}
		if (opened)
			SpriteCache.Instance.UnloadBundle(false);
	}
}
