// Stand-in for NGUI's UIGrid: places its active children in cells, in sorted order, and puts them in that order.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public delegate void OnReposition();
	public enum Sorting { None, Custom }
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public Sorting sorting = Sorting.None;
	public Comparison<Transform> onCustomSort;
	public OnReposition onReposition;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update() { if (repositionNow) Reposition(); }

	// Row by row, maxPerLine cells a row (0 = one row); the children are also put in that sibling order.
	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (t.gameObject.activeSelf) list.Add(t);
		// A stable insertion sort: it copes with comparers that never answer 0.
		if (sorting == Sorting.Custom && onCustomSort != null)
			for (int i = 1; i < list.Count; i++)
			{
				Transform t = list[i];
				int j = i - 1;
				for (; j >= 0 && onCustomSort(list[j], t) > 0; j--) list[j + 1] = list[j];
				list[j + 1] = t;
			}
		for (int i = 0; i < list.Count; i++)
		{
			int x = maxPerLine > 0 ? i % maxPerLine : i, y = maxPerLine > 0 ? i / maxPerLine : 0;
			list[i].localPosition = new Vector3(cellWidth * x, cellHeight * -y, list[i].localPosition.z);
			list[i].SetSiblingIndex(i);
		}
		if (onReposition != null) onReposition();
	}
}
