using UnityEngine;

public class GridBorder : MonoBehaviour {
	void OnTriggerEnter2D(Collider2D coll)
	{
		//Cancel Drag Event when the Item to drag is on the border of the grid
		if(coll.gameObject.tag == "Item")
		{
			LevelManager.Instance.swapTargetItem = null;
		}
	}
}
