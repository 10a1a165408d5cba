using UnityEngine;

/// <summary>
/// One cell of the puzzle board. The ball in it is its colour; dragging a ball moves the colours
/// through the cells. NGUI sends the touch events; DragTimer calls TimerEnded when drag time is up.
/// </summary>
public class Item : MonoBehaviour
{
	public int x;
	public int y;
	public ItemColor color;
	public bool collapsed;
	public UISprite sprite;

	public void SetColor(ItemColor c)
	{
		color = c;
		collapsed = false;
		transform.localScale = Vector3.one;
		if(sprite != null)
			sprite.spriteName = "ball_" + c;
	}

	public void TimerEnded()
	{
		LevelManager.Instance.DropItem();
	}

	void OnPress(bool pressed)
	{
		if(pressed)
			LevelManager.Instance.PickItem(this);
		else
			LevelManager.Instance.DropItem();
	}

	void OnDragOver(GameObject dragged)
	{
		LevelManager.Instance.DragOver(this);
	}
}
