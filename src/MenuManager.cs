/*
 * Navigates between CustomPanel screens and keeps a stack of PanelMovement records so that Back
 * can undo them. MakeMovement notifies OnMovement listeners, hides the source unless the target is
 * a popup, shows the target and pushes the movement. Back pops the last movement, reverses it and
 * replays it without saving. Type checks are exact, so subclasses of CustomPopUp or CustomPanel
 * take the other paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MenuManager : MonoBehaviour {

	public const int SCREEN_WIDTH = 2048;
	public const int SCREEN_HEIGHT = 1536;

	public static MenuManager instance;

	public CustomPanel currentPanel;
	[HideInInspector]public int currentPanelIndex;
	public List<CustomPanel> panels = new List<CustomPanel>();

	public Stack<PanelMovement> movements = new Stack<PanelMovement>();

	void Awake()
	{
		instance = this;		
	}

	void Start()
	{
		// ExecuteInEditMode makes Start run in the editor too; returning here keeps panels from
		// being hidden outside play mode.
		if ( !Application.isPlaying)
			return;

		foreach (CustomPanel panel in panels)
		{			
			if(panel != currentPanel)
				panel.Hide ();
			else
				panel.Show ();
		}
	}

    public event MovementAdviser OnMovement;
	public delegate void MovementAdviser(PanelMovement mov);

	public void MoveToPanel(CustomPanel to)
	{
		if(to == null)
		{
			Debug.Log("The panel you are trying to move does not exists or it's null");
			return;
		}

		MakeMovement(new PanelMovement(currentPanel,to,PanelMovement.Type.Panel), true);
	}
	public void MoveToPanel(CustomPopUp to)
	{
		if(to == null)
		{
			Debug.Log("The panel you are trying to move does not exists or it's null");
			return;
		}
		MakeMovement(new PanelMovement(currentPanel,to,PanelMovement.Type.PopUp), true);
	}

	public void MoveToPanel(CustomPanel from, CustomPanel to)
	{
		if(to == null)
		{
			Debug.Log("The panel you are trying to move does not exists or it's null");
			return;
		}
		MakeMovement(new PanelMovement(from,to,PanelMovement.Type.Panel), true);
	}

	public void MakeMovement(PanelMovement mov, bool save)
	{
		if(OnMovement != null)
			OnMovement(mov);

		if(mov.type == PanelMovement.Type.PopUpClose)
		{
			mov.from.Hide();
			currentPanel = mov.to;
			return;
		}

		// Moving from a popup to a plain panel unwinds the popups. For example, with A->B, B->P1
		// and P1->P2 on the stack, moving to C hides P2 and P1 and becomes B->C, leaving A->B and
		// B->C. The stack must hold a movement whose source is not a CustomPopUp, or Pop throws.
		if(mov.from.GetType() == typeof(CustomPopUp) && mov.to.GetType() == typeof(CustomPanel))
		{
			PanelMovement n = movements.Pop();
			while(n.from.GetType() == typeof(CustomPopUp))
			{
				n.to.Hide();
				n = movements.Pop();
			}
			n.to.Hide();
			mov = new PanelMovement(n.from,mov.to,PanelMovement.Type.Panel);
		}

		if(mov.type != PanelMovement.Type.PopUp)
			mov.from.Hide ();

		mov.to.Show();

		if(save)
			movements.Push(mov);

		currentPanel = mov.to;
	}

	public void Back()
	{
		if(movements.Count < 1)
		{
			if(currentPanel != null && currentPanel.GetType() == typeof(CustomPopUp))
			{
				currentPanel.Hide();
				currentPanel = null;
			}
			return;
		}
		PanelMovement mov = movements.Pop();
		CustomPanel panel = mov.from;
		mov.from = mov.to;
		mov.to = panel;

		// Closing a popup only hides it: the panel beneath was never hidden, so it is not shown
		// again, and currentPanel returns to it.
		if(mov.from.GetType() == typeof(CustomPopUp))
			mov.type = PanelMovement.Type.PopUpClose;
		MakeMovement(mov, false);
	}

	public CustomPanel GetPanel(string name)
	{
		return panels.Find(x => x.gameObject.name == name);
	}

	public List<string> GetPanelNames()
	{
		List<string> names = new List<string>();
		panels.ForEach( (obj) => {
			names.Add(obj.gameObject.name);
		});
		return names;
	}
}
