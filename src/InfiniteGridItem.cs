using UnityEngine;

/// <summary>
/// A recycled cell of an InfiniteGrid: data_index is the slot of the data it shows (-1 for none),
/// and OnDataChange is called with the new slot whenever the grid moves the cell to another one.
/// </summary>
public class InfiniteGridItem : MonoBehaviour
{
	public int data_index_ = -1;

	public System.Action<int> OnDataChange;

	public int data_index { get { return data_index_; } }
}
