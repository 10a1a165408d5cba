/*
 * A single navigation step, holding source, target and kind, which MenuManager pushes on its stack
 * and reverses in Back.
 */
using UnityEngine;

[System.Serializable]
public class PanelMovement {

    [HideInInspector] public bool showing = false;
	public CustomPanel from;
	public CustomPanel to;

    public Type type; 
	public enum Type {None, Panel, PopUp, PopUpClose}

	public PanelMovement(CustomPanel from, CustomPanel to, Type type)
	{
		this.from = from;
		this.to = to;
		this.type = type;
	}
}
