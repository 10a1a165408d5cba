/*
 * Extends the NGUI button with an action chosen by buttonType: moving to a panel or popup through
 * MenuManager, going back, toggling a GameObject, an on/off switch, or a radio-style group. Group
 * buttons share the static GroupButtonsByID list, indexed by groupID, which RegisterInGroup and
 * SwitchOtherButtons use to turn other buttons off when one turns on. Press, enable and drag
 * changes are re-raised as events for listeners such as ButtonState. OnOff and Group buttons raise
 * the press event from Switch with their On value rather than from the pointer.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CustomButton : UIButton
{
    public Type buttonType = Type.None;

    //		ID PARA TODOS
    public CustomPanel target;
    public int index = 0;

    //		ID PARA GAMEOBJECT Y BOOL
    public GameObject comp;
    public bool toggleObjective;
    public bool toggleCurrent;

    //		ID PARA ON-OFF Y GROUP
    public UIAtlas mAtlas;
    public string mOnSpriteName;
    public string mOffSpriteName;
    public bool On;

    //		ID PARA GROUP
    public int groupID;
	public bool first;

    /// <summary>
    /// RegisterInGroup grows this list on demand, so groupID must be zero or more; a negative index
    /// is never grown and indexing it throws. Entries are removed in OnDestroy, because a static
    /// list lives on across scene loads.
    /// </summary>
    public static List<List<CustomButton>> GroupButtonsByID = new List<List<CustomButton>>();
    public bool registered;

    public override bool isEnabled
    {
        get { return base.isEnabled; }
        // OnEnableEvent is raised after the base setter with the assigned value, so ButtonState
        // applies or removes its disabled offset.
        set { base.isEnabled = value; if (OnEnableEvent != null)OnEnableEvent(value); }
    }

    public event Action<bool> OnPressEvent;
    public event Action<bool> OnEnableEvent;
    public event Action OnDragOutEvent;
    public event Action OnDragOverEvent;

    void Awake()
    {
        if (buttonType == Type.OnOff)
            SetState(State.Normal, true);

        if (buttonType == Type.Group)
        {            
            On = first;
			// The group's first button starts pressed, and RegisterInGroup then switches off any
			// other button in that group that is already on.
			SetState(On?State.Pressed:State.Normal, true);
            RegisterInGroup();            
        }
    }

    protected override void OnClick()
    {
        // A group button that is already on ignores clicks, so a click never leaves its group with
        // none on.
        if (buttonType == Type.Group && On)
            return;
        
        base.OnClick();
        AudioManager.instance.baseButton.FXPlay();

        switch (buttonType)
        {

            case Type.Transition:
                // This is an exact type check: a CustomPopUp goes through the popup overload,
                // whose movement leaves the current panel shown, while a subclass of CustomPopUp
                // takes the panel overload.
                if (target.GetType() == typeof(CustomPopUp))
                    MenuManager.instance.MoveToPanel(target as CustomPopUp);
                else
                    MenuManager.instance.MoveToPanel(target);
                break;

            case Type.Back:
                MenuManager.instance.Back();
                break;

            case Type.Toggle:
                // The flip is based on activeInHierarchy, so a comp whose parent is inactive is
                // set active rather than inactive.
                if (toggleCurrent)
                    comp.gameObject.SetActive(!comp.activeInHierarchy);
                else
                    comp.gameObject.SetActive(toggleObjective);
                break;
            case Type.OnOff:
                Switch();
                break;
            case Type.Group:
                SwitchOtherButtons();
                break;
        }
    }

    public void Switch()
    {
        On = !On;
        SetState(On ? State.Pressed : State.Normal,true);
        // Matching the hover sprite to the current state stops hovering from changing the look of
        // a toggled button.
        hoverSprite = On ? pressedSprite : normalSprite;
        if (buttonType == Type.OnOff || buttonType == Type.Group)
        {
            if (On && OnPressEvent != null)
                OnPressEvent(true);
            else if(!On && OnPressEvent != null)
                OnPressEvent(false);
        }

    }

    public void RegisterInGroup()
    {
        // Empty lists are added up to groupID; for example, with Count 1 and groupID 3, lists for
        // indices 1, 2 and 3 are added.
        if (GroupButtonsByID.Count <= groupID)
        {
            for (int i = GroupButtonsByID.Count; i <= groupID; i++)
                GroupButtonsByID.Add(new List<CustomButton>());
        }

		GroupButtonsByID[groupID].Add(this); 
		if(On)
		{
			if(OnPressEvent!=null)
				OnPressEvent(true);
			
			// Every other button in the group that is on is switched off, and each of them raises
			// OnPressEvent(false).
			List<CustomButton> ctrl = GroupButtonsByID[groupID].FindAll(x => x.On && x!=this);
			
			ctrl.ForEach((button) => { button.Switch(); });
			
		}
		else if (!GroupButtonsByID[groupID].Exists(x => x.On))
		{
			// A button that is not first starts off; the first of them to register in a group with
			// none on is switched on, and a later first button then turns it off again.
			Switch();
		}
    }

    void OnDestroy()
    {
        if (buttonType == Type.Group)
            GroupButtonsByID[groupID].Remove(this);
    }

    public void SwitchOtherButtons()
    {
        if (On)
            return;

        // Only the first other button found on is switched off before this one switches on.
        CustomButton button = GroupButtonsByID[groupID].Find(x => x.On && x!=this);
        if (button != null)
            button.Switch();

        Switch();
    }

    public void ForceOnClick()
    {
        // This lets other code run the buttonType action without pointer input, since OnClick is
        // protected.
        OnClick();
    }

    protected override void OnHover(bool isOver)
    {
        // OnOff and Group buttons ignore hover; the others run the base hover and then reset to
        // Normal, so they never show a hover state.
        if (buttonType != Type.Group && buttonType != Type.OnOff)
        {
            base.OnHover(isOver);
            SetState(State.Normal, true);
        }
    }

    protected override void OnPress(bool isPressed)
    {
        base.OnPress(isPressed);
        // OnOff and Group buttons report their On value from Switch, so the raw press is not
        // forwarded for them.
        if (buttonType != Type.OnOff && buttonType != Type.Group)
            if (OnPressEvent != null)
                OnPressEvent(isPressed);
    }

    protected override void OnDragOut()
    {
        base.OnDragOut();
        if (OnDragOutEvent != null)
            OnDragOutEvent();
    }

    protected override void OnDragOver()
    {
        base.OnDragOver();
        if (OnDragOverEvent != null)
            OnDragOverEvent();
    }

    public enum Type
    {
        None,
        Transition,
        Back,
        Toggle,
        OnOff,
        Group
    }
}
