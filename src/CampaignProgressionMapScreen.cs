/*
 * Animates the campaign map each time the screen is enabled. All chunks are deactivated, then the
 * user's current place is found by matching a division code. The chunks are sorted by their order
 * field and filled one by one, up to that place, with staggered coroutines.
 */
using UnityEngine;
using System.Collections;

public class CampaignProgressionMapScreen : MonoBehaviour
{
	void OnEnable()
	{
		BottomTopBarsPanel.instance.SetSectionColor(ColorManager.UIBlue);

		Init();
	}

	void OnDisable()
	{
		BottomTopBarsPanel.instance.HideSectionColor();
		BottomTopBarsPanel.instance.HideSectionName();
	}

	private void Init()
	{
		//first deactivate all chunks
		int currentDivisionCode = PlayerManager.instance.userTeam.PvE_CurrentDivision * 10 + PlayerManager.instance.userTeam.PvE_CurrentDivisionLevel;
		MapPlace currentPlace = null;

		MapChunk[] mapChunks = GetComponentsInChildren<MapChunk>();
		foreach(MapChunk chunk in mapChunks)
		{
			StartCoroutine(chunk.deactivate());
			// This is an exact type check: a subclass of MapPlace would not match.
			if (chunk.GetType() == typeof(MapPlace))
			{
				if (((MapPlace)chunk).divisionCode == currentDivisionCode)
				{
					currentPlace = ((MapPlace)chunk);
				}
			}
		}
			
		StartCoroutine(PaintMapChunksUntilCurrent(currentPlace.order));
	}

	private IEnumerator PaintMapChunksUntilCurrent(int chunkOrder)
	{
		MapChunk[] mapChunks = GetComponentsInChildren<MapChunk> ();
		IComparer sortByOrder = new orderPaintMapChunks ();

		System.Array.Sort (mapChunks, sortByOrder);
		
		// Fills the first chunkOrder chunks in sorted order. Each step waits 3/Length seconds, so
		// with 30 chunks it waits 0.1 s, and filling every chunk would take about 3 s.
		for (int i = 0; i <= chunkOrder - 1; i++)
		{
			StartCoroutine(mapChunks[i].fill());	

			yield return new WaitForSeconds(3.0f / mapChunks.Length);
		}
	}

	private IEnumerator PaintMapChunksFromTo(int fromChunkOrder, int toChunkOrder)
	{
		MapChunk[] mapChunks = GetComponentsInChildren<MapChunk> ();
		IComparer sortByOrder = new orderPaintMapChunks ();

		System.Array.Sort (mapChunks, sortByOrder);

		// Chunks before the start fill at once. The rest, up to index toChunkOrder-2, are
		// staggered by 2/Length seconds.
		for (int i = 0; i < fromChunkOrder - 1; i++)
		{
			StartCoroutine(mapChunks[i].fill());
		}

		for (int i = fromChunkOrder - 1; i < toChunkOrder - 1; i++)
		{
			StartCoroutine(mapChunks[i].fill());	
			yield return new WaitForSeconds(2.0f / mapChunks.Length);
		}
	}

	/// <summary>
	/// Sorts chunks by ascending order; equal orders compare as 0.
	/// </summary>
	private class orderPaintMapChunks : IComparer  {
		int IComparer.Compare( System.Object a, System.Object b ) {
			int orderA = ((MapChunk) a).order;
			int orderB = ((MapChunk) b).order;
			if( orderA > orderB ) return 1;
			if( orderA < orderB ) return -1;
			
			else return 0;
		}
	}
}
