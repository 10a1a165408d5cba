using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The match's puzzle board: 6 columns by 5 rows of coloured balls (cell index = row * 6 +
/// column, row 0 on top). The user picks a ball and drags it through neighbouring cells within the
/// drag time; on release every line of 3 or more, square, L or T of one colour becomes a Combine.
/// A move that makes none is undone. Each combine is scored with GameManager.GiveCombinePoints, the
/// cells refill from the top, and new combines made by the fall count for the same move. The user
/// moves only while GameManager.IsMyTurn(). Events: MatchEventManager.OnItemSwap per step of a
/// drag; once a move (with its falls) is over and the board is idle again, OnCombinesChecked with
/// all its combines, then OnItemDragEnded.
/// </summary>
public class LevelManager : MonoBehaviour
{
	public static LevelManager Instance;

	public const int columns = 6;
	public const int rows = 5;

	public enum BoardState { Generating, Idle, Dragging, Resolving }

	public BoardState state = BoardState.Generating;

	public float itemSize = 100f;
	public float dragTime = 5f;
	public DragTimer dragTimer;
	public UILabel comboLabel;

	/// <summary>
	/// Colours (ItemColor values) GenerateLevel lays out when it holds a whole board: the tutorial's
	/// puzzle or a PvP turn's saved one. Otherwise the board is random with no combine on it.
	/// </summary>
	public List<int> puzzle = new List<int>();
	/// <summary>
	/// Colours the refill takes first, in order, before random ones (the tutorial's scripted falls).
	/// </summary>
	public List<int> nextItems = new List<int>();
	/// <summary>
	/// When it holds a whole board, only the cells marked true can be dragged (tutorial phases).
	/// </summary>
	public List<bool> activatedItems = new List<bool>();

	public Item[] items;
	public Item selectedItem;
	public Item swapTargetItem;
	public Combine lastCombine;
	/// <summary>
	/// Every combine of the last move, falls included.
	/// </summary>
	public List<Combine> lastMoveCombines = new List<Combine>();
	/// <summary>
	/// Points of the user's combines in the current match turn; back to 0 at the first move of the
	/// next one.
	/// </summary>
	public int pointsInTurn;

	int[] boardBeforeMove;
	int turnOfPoints = int.MinValue;

	void Awake()
	{
		Instance = this;
	}

	public Item GetItem(int x, int y)
	{
		if(x < 0 || y < 0 || x >= columns || y >= rows)
			return null;
		return items[y * columns + x];
	}

	public IEnumerator GenerateLevel()
	{
		state = BoardState.Generating;

		if(items == null)
		{
			items = new Item[columns * rows];
			for(int i = 0; i < items.Length; i++)
			{
				GameObject go = new GameObject("Item " + (i % columns) + " " + (i / columns));
				go.tag = "Item";
				go.transform.parent = transform;
				Item item = go.AddComponent<Item>();
				item.sprite = go.AddComponent<UISprite>();
				item.x = i % columns;
				item.y = i / columns;
				items[i] = item;
			}
		}

		for(int i = 0; i < items.Length; i++)
		{
			ItemColor c;
			if(puzzle != null && puzzle.Count == items.Length)
			{
				c = (ItemColor)puzzle[i];
			}
			else
			{
				// Redraw while the new ball would close a line of three to its left or above.
				do
				{
					c = (ItemColor)UnityEngine.Random.Range(0, 5);
				}
				while((i % columns >= 2 && items[i - 1].color == c && items[i - 2].color == c)
					|| (i / columns >= 2 && items[i - columns].color == c && items[i - 2 * columns].color == c)
					|| (i % columns >= 1 && i / columns >= 1 && items[i - 1].color == c && items[i - columns].color == c && items[i - columns - 1].color == c));
			}
			items[i].SetColor(c);
			items[i].transform.localPosition = CellPosition(items[i]);
		}

		AudioManager.instance.ballAppears.FXPlay();
		yield return new WaitForSeconds(0.3f);

		OnIdleState();
	}

	Vector3 CellPosition(Item item)
	{
		return new Vector3((item.x - (columns - 1) * 0.5f) * itemSize, ((rows - 1) * 0.5f - item.y) * itemSize, 0f);
	}

	/// <summary>
	/// The board waits for the user's next move.
	/// </summary>
	public void OnIdleState()
	{
		state = BoardState.Idle;
		selectedItem = null;
		swapTargetItem = null;
		if(dragTimer != null)
			dragTimer.DestroyTimer();
	}

	/// <summary>
	/// Board state saved with a PvP turn: the colour of each cell.
	/// </summary>
	public List<object> GetPuzzle()
	{
		List<object> p = new List<object>();
		foreach(Item item in items)
			p.Add((int)item.color);
		return p;
	}

	#region User move
	/// <summary>
	/// A one-step move, as typed to the host: the ball at (x1, y1) goes to the next cell (x2, y2).
	/// </summary>
	public void Swap(int x1, int y1, int x2, int y2)
	{
		PickItem(GetItem(x1, y1));
		DragOver(GetItem(x2, y2));
		DropItem();
	}

	/// <summary>
	/// A whole drag: "x,y;x,y;..." cells from the picked ball through each cell it passes.
	/// </summary>
	public void Drag(string path)
	{
		string[] cells = path.Split(';');
		for(int i = 0; i < cells.Length; i++)
		{
			string[] xy = cells[i].Split(',');
			Item item = GetItem(int.Parse(xy[0]), int.Parse(xy[1]));
			if(i == 0)
				PickItem(item);
			else
				DragOver(item);
		}
		DropItem();
	}

	public void PickItem(Item item)
	{
		if(state != BoardState.Idle || item == null || !GameManager.Instance.IsMyTurn() || !IsActivated(item))
		{
			Debug.Log("LevelManager - the board is not waiting for a move");
			return;
		}

		if(GameManager.Instance.currentMatch.turn != turnOfPoints)
		{
			turnOfPoints = GameManager.Instance.currentMatch.turn;
			pointsInTurn = 0;
		}

		state = BoardState.Dragging;
		selectedItem = item;
		boardBeforeMove = new int[items.Length];
		for(int i = 0; i < items.Length; i++)
			boardBeforeMove[i] = (int)items[i].color;

		AudioManager.instance.pickBall.FXPlay();
		if(dragTimer != null)
			dragTimer.InitTimer(item, dragTime);
	}

	/// <summary>
	/// The dragged ball enters a neighbouring cell (swapTargetItem) and the ball there moves back
	/// into the cell it left.
	/// </summary>
	public void DragOver(Item target)
	{
		if(state != BoardState.Dragging || target == null)
			return;

		swapTargetItem = target;
		if(!IsActivated(target) || Mathf.Abs(target.x - selectedItem.x) + Mathf.Abs(target.y - selectedItem.y) != 1)
		{
			swapTargetItem = null;
			return;
		}

		ItemColor c = selectedItem.color;
		selectedItem.SetColor(swapTargetItem.color);
		swapTargetItem.SetColor(c);
		selectedItem = swapTargetItem;
		swapTargetItem = null;

		AudioManager.instance.swapBall.FXPlay();
		MatchEventManager.ThrowOnItemSwap();
	}

	bool IsActivated(Item item)
	{
		return activatedItems == null || activatedItems.Count != items.Length || activatedItems[item.y * columns + item.x];
	}

	/// <summary>
	/// Ends the drag (release, or DragTimer ran out): the combines it made are played, or the board
	/// goes back to how it was.
	/// </summary>
	public void DropItem()
	{
		if(state != BoardState.Dragging)
			return;

		if(dragTimer != null)
			dragTimer.DestroyTimer();
		AudioManager.instance.releaseBall.FXPlay();
		selectedItem = null;

		List<Combine> combines = FindCombines();
		if(combines.Count == 0)
		{
			Debug.Log("LevelManager - no combine, move undone");
			for(int i = 0; i < items.Length; i++)
				items[i].SetColor((ItemColor)boardBeforeMove[i]);
			OnIdleState();
			return;
		}

		lastMoveCombines = new List<Combine>();
		StartCoroutine(ResolveCombines(combines, true));
	}
	#endregion

	/// <summary>
	/// Scores each wave of combines for the side that made it, refills, and goes on while the fall
	/// makes new ones. The user's move ends idle with OnItemDragEnded; the computer's stays busy
	/// until its turn calls OnIdleState.
	/// </summary>
	IEnumerator ResolveCombines(List<Combine> combines, bool myTeam)
	{
		state = BoardState.Resolving;

		while(combines.Count > 0)
		{
			lastMoveCombines.AddRange(combines);
			foreach(Combine c in combines)
			{
				// The user's combines collapse in their animation, the computer's here.
				if(!myTeam)
					yield return StartCoroutine(c.Collapse(0.4f));
				yield return StartCoroutine(GameManager.Instance.GiveCombinePoints(c, myTeam));
				if(myTeam)
					pointsInTurn += c.value * c.baseValueBeforeMultiply * (c.hasPowerUpActive ? 2 : 1);
			}

			yield return StartCoroutine(Refill(combines));
			combines = FindCombines();
		}

		if(myTeam)
		{
			OnIdleState();
			MatchEventManager.ThrowOnCombinesChecked(lastMoveCombines);
			MatchEventManager.ThrowOnItemDragEnded();
		}
	}

	/// <summary>
	/// Balls above the emptied cells fall into them; new balls come in from the top.
	/// </summary>
	IEnumerator Refill(List<Combine> combines)
	{
		foreach(Combine c in combines)
			foreach(Item item in c.myCombine)
				item.collapsed = true;

		for(int x = 0; x < columns; x++)
		{
			List<ItemColor> kept = new List<ItemColor>();
			for(int y = rows - 1; y >= 0; y--)
				if(!GetItem(x, y).collapsed)
					kept.Add(GetItem(x, y).color);

			for(int y = rows - 1, k = 0; y >= 0; y--, k++)
			{
				Item item = GetItem(x, y);
				item.SetColor(k < kept.Count ? kept[k] : NextColor());
				item.transform.localPosition = CellPosition(item);
			}
		}

		AudioManager.instance.moveBallsDown.FXPlay();
		yield return new WaitForSeconds(0.3f);
	}

	ItemColor NextColor()
	{
		if(nextItems.Count > 0)
		{
			int c = nextItems[0];
			nextItems.RemoveAt(0);
			return (ItemColor)c;
		}
		return (ItemColor)UnityEngine.Random.Range(0, 5);
	}

	#region Combines
	/// <summary>
	/// Cells in a line of three or more or in a 2x2 square of one colour, grouped by colour into
	/// touching shapes, one Combine each.
	/// </summary>
	public List<Combine> FindCombines()
	{
		bool[] marked = new bool[items.Length];

		for(int y = 0; y < rows; y++)
			for(int x = 0; x < columns; x++)
			{
				ItemColor c = GetItem(x, y).color;
				int run = 1;
				while(x + run < columns && GetItem(x + run, y).color == c) run++;
				if(run >= 3)
					for(int i = 0; i < run; i++) marked[y * columns + x + i] = true;
				run = 1;
				while(y + run < rows && GetItem(x, y + run).color == c) run++;
				if(run >= 3)
					for(int i = 0; i < run; i++) marked[(y + i) * columns + x] = true;
				if(x + 1 < columns && y + 1 < rows && GetItem(x + 1, y).color == c && GetItem(x, y + 1).color == c && GetItem(x + 1, y + 1).color == c)
					marked[y * columns + x] = marked[y * columns + x + 1] = marked[(y + 1) * columns + x] = marked[(y + 1) * columns + x + 1] = true;
			}

		List<Combine> combines = new List<Combine>();
		bool[] used = new bool[items.Length];

		for(int i = 0; i < items.Length; i++)
		{
			if(!marked[i] || used[i])
				continue;

			List<Item> shape = new List<Item>();
			Queue<Item> open = new Queue<Item>();
			used[i] = true;
			open.Enqueue(items[i]);
			while(open.Count > 0)
			{
				Item item = open.Dequeue();
				shape.Add(item);
				foreach(Item n in new Item[] { GetItem(item.x + 1, item.y), GetItem(item.x - 1, item.y), GetItem(item.x, item.y + 1), GetItem(item.x, item.y - 1) })
				{
					int k = n == null ? -1 : n.y * columns + n.x;
					if(n != null && marked[k] && !used[k] && n.color == items[i].color)
					{
						used[k] = true;
						open.Enqueue(n);
					}
				}
			}

			combines.Add(new Combine(GetShapeType(shape), items[i].color, shape));
		}

		return combines;
	}

	/// <summary>
	/// L and T are numbered by where their full edges are: L1 top-left corner, L2 top-right, L3
	/// bottom-left, L4 bottom-right; T1 bar on top, T2 bar below, T3 bar left, T4 bar right. Any
	/// other shape is the big laligacombine.
	/// </summary>
	Combine.CombineType GetShapeType(List<Item> shape)
	{
		int minX = columns, maxX = 0, minY = rows, maxY = 0;
		foreach(Item item in shape)
		{
			minX = Mathf.Min(minX, item.x); maxX = Mathf.Max(maxX, item.x);
			minY = Mathf.Min(minY, item.y); maxY = Mathf.Max(maxY, item.y);
		}
		int w = maxX - minX + 1, h = maxY - minY + 1, n = shape.Count;

		if(n == w * h && w == h && (w == 2 || w == 3))
			return w == 2 ? Combine.CombineType.square2 : Combine.CombineType.square3;
		if(h == 1)
			return n == 3 ? Combine.CombineType.horizontal3 : n == 4 ? Combine.CombineType.horizontal4 : n == 5 ? Combine.CombineType.horizontal5 : Combine.CombineType.horizontal6;
		if(w == 1)
			return n == 3 ? Combine.CombineType.vertical3 : n == 4 ? Combine.CombineType.vertical4 : Combine.CombineType.vertical5;

		if(n == 5 && w == 3 && h == 3)
		{
			int top = 0, bottom = 0, left = 0, right = 0;
			foreach(Item item in shape)
			{
				if(item.y == minY) top++;
				if(item.y == maxY) bottom++;
				if(item.x == minX) left++;
				if(item.x == maxX) right++;
			}
			if(top == 3 && left == 3) return Combine.CombineType.lcombine1;
			if(top == 3 && right == 3) return Combine.CombineType.lcombine2;
			if(bottom == 3 && left == 3) return Combine.CombineType.lcombine3;
			if(bottom == 3 && right == 3) return Combine.CombineType.lcombine4;
			if(top == 3) return Combine.CombineType.tcombine1;
			if(bottom == 3) return Combine.CombineType.tcombine2;
			if(left == 3) return Combine.CombineType.tcombine3;
			if(right == 3) return Combine.CombineType.tcombine4;
		}

		return Combine.CombineType.laligacombine;
	}
	#endregion

	#region Computer's combines
	/// <summary>
	/// Paints a combine of the computer's on the board: a 2x2 square, or a chain of `size` cells
	/// that snakes through the rows. Returns its cells.
	/// </summary>
	public List<Item> BuildCombineOnBoard(Combine.CombineType type, int size, ItemColor color)
	{
		List<Item> cells = new List<Item>();

		if(type == Combine.CombineType.squarecombine)
		{
			int x = UnityEngine.Random.Range(0, columns - 1), y = UnityEngine.Random.Range(0, rows - 1);
			cells.Add(GetItem(x, y)); cells.Add(GetItem(x + 1, y)); cells.Add(GetItem(x, y + 1)); cells.Add(GetItem(x + 1, y + 1));
		}
		else
		{
			size = Mathf.Min(size, items.Length);
			int start = UnityEngine.Random.Range(0, items.Length - size + 1);
			for(int i = start; i < start + size; i++)
			{
				int y = i / columns;
				cells.Add(GetItem(y % 2 == 0 ? i % columns : columns - 1 - i % columns, y));
			}
		}

		foreach(Item item in cells)
			item.SetColor(color);

		return cells;
	}

	/// <summary>
	/// Plays the computer's combine (LevelManager.lastCombine, whose cells these are) on the board:
	/// the cells collapse, the combine is scored for the opponent, the board refills. The board
	/// stays busy until OnIdleState.
	/// </summary>
	public IEnumerator ApplyCombineToBoard(List<Item> combineItems)
	{
		Combine combine = lastCombine != null && lastCombine.myCombine == combineItems ? lastCombine
			: new Combine(GetShapeType(combineItems), combineItems[0].color, combineItems);
		lastMoveCombines = new List<Combine>();
		yield return StartCoroutine(ResolveCombines(new List<Combine>() { combine }, false));
	}
	#endregion

	#region Combo label
	public IEnumerator ShowComboLabel(Combine combine)
	{
		comboLabel.text = "x" + (combine.hasPowerUpActive ? combine.value * 2 : combine.value);
		comboLabel.gameObject.SetActive(true);
		TweenAlpha.Begin(comboLabel.gameObject, 0.2f, 1f);
		TweenScale.Begin(comboLabel.gameObject, 0.2f, Vector3.one);
		yield return new WaitForSeconds(0.2f);
	}

	public IEnumerator HideComboLabel(Combine combine)
	{
		AudioManager.instance.comboLabelDisappear.FXPlay();
		TweenAlpha.Begin(comboLabel.gameObject, 0.2f, 0f);
		yield return new WaitForSeconds(0.2f);
		comboLabel.gameObject.SetActive(false);
	}
	#endregion
}
