using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A horizontally scrolling grid that shows any number of items with a fixed pool of cells: the
/// data goes column by column, rows cells a column, and the columns that scroll out of view are
/// moved to the other side with the next data.
/// </summary>
public class InfiniteGrid : MonoBehaviour
{
	public GameObject item_prefab;
	public int initial_offset_x;
	public int initial_offset_y;
	public int cell_width = 300;
	public int cell_height = 400;

	public List<Transform> pool_ = new List<Transform>();

	private int columns_;
	private int rows_;
	private int count_;
	private float start_x_;

	/// <summary>
	/// Pools columns x rows cells and shows the items from the first column on.
	/// </summary>
	public void Init(int columns, int rows, int count)
	{
		columns_ = columns;
		rows_ = rows;
		count_ = count;
		start_x_ = transform.localPosition.x;
		while (pool_.Count < columns * rows)
		{
			GameObject item = NGUITools.AddChild(gameObject, item_prefab);
			item.SetActive(true);
			pool_.Add(item.transform);
		}
		UpdateItems(true);
	}

	public void ForceUpdateItemAtDataIndex(int index)
	{
		foreach (Transform item in pool_)
		{
			InfiniteGridItem gridItem = item.GetComponent<InfiniteGridItem>();
			if (index >= 0 && gridItem.data_index == index && gridItem.OnDataChange != null)
			{
				gridItem.OnDataChange(index);
			}
		}
	}

	void Update()
	{
		if (columns_ > 0)
		{
			UpdateItems(false);
		}
	}

	/// <summary>
	/// Places every cell and gives it its data; force redraws cells whose slot did not change.
	/// </summary>
	void UpdateItems(bool force)
	{
		int total_columns = (count_ + rows_ - 1) / rows_;
		int first = cell_width > 0 ? Mathf.FloorToInt((start_x_ - transform.localPosition.x) / cell_width) : 0;
		first = Mathf.Clamp(first, 0, Mathf.Max(0, total_columns - columns_));

		for (int i = 0; i < pool_.Count; i++)
		{
			int slot = i / rows_;
			int row = i % rows_;
			int column = first + ((slot - first) % columns_ + columns_) % columns_;
			int index = column * rows_ + row;
			if (slot >= columns_ || index >= count_)
			{
				index = -1;
			}

			InfiniteGridItem item = pool_[i].GetComponent<InfiniteGridItem>();
			pool_[i].localPosition = new Vector3(initial_offset_x + column * cell_width, initial_offset_y - row * cell_height, 0f);
			if (force || item.data_index != index)
			{
				item.data_index_ = index;
				if (item.gameObject.activeSelf != (index >= 0))
				{
					item.gameObject.SetActive(index >= 0);
				}
				if (index >= 0 && item.OnDataChange != null)
				{
					item.OnDataChange(index);
				}
			}
		}
	}
}
