/*
 * Gives an NGUI widget press and disabled feedback by shifting its local position and changing its
 * alpha in step with a CustomButton. Start finds the button on the parent and the widget on this
 * object, subscribes to the button's press, drag and enable events, and then syncs to the button's
 * current state. OnEnable runs all of this again each time the component is enabled.
 */
using UnityEngine;

public class ButtonState : MonoBehaviour
{
    public CustomButton button;
    public UIWidget widget;

    public Vector3 initialPosition;

    /// <summary>
    /// This flag guards clickedPosition so that repeated press or drag-over events shift the widget
    /// only once. For example, clickedPosition (0,-5,0) moves (10,20,0) to (10,15,0), and
    /// ReleaseClick moves it back.
    /// </summary>
    public bool clicked;
    public Vector3 clickedPosition = new Vector3(0, 0, 0);
    public float initialAlpha = 1f;
    public float clickedAlpha = 0.7f;

    public bool disabled;
    public Vector3 disabledPosition = new Vector3(0, 0, 0);
    public float disabledAlpha = 0.7f;

    private void Start()
    {
        if (button == null)
            button = transform.parent.GetComponent<CustomButton>();

        if (widget == null)
            widget = GetComponent<UIWidget>();

        if (button != null)
        {
            button.OnDragOutEvent += ReleaseClick;
            button.OnDragOverEvent += OnClick;
            // A press counts as a click and a release as a release; OnOff and Group buttons raise
            // this event with their On value.
            button.OnPressEvent += (pressed => { if (pressed) OnClick(); else ReleaseClick(); });
            button.OnEnableEvent += (enabled => { if (enabled) OnButtonEnabled(); else OnButtonDisabled();});
        }
        if (widget != null)
            widget.alpha = initialAlpha;


        if (button.On)
            OnClick();
        if (button.state == UIButtonColor.State.Disabled)
            OnButtonDisabled();
        if (button.state == UIButtonColor.State.Normal)
        {
            ReleaseClick();
            OnButtonEnabled();
        }
        initialPosition = transform.localPosition;
    }

    private void OnEnable()
    {
        Start();
    }

    void OnClick()
    {
        if (!clicked)
        {
            clicked = true;
            transform.localPosition += clickedPosition;
            widget.alpha = clickedAlpha;
        }
    }

    void ReleaseClick()
    {
        if (clicked)
        {
            clicked = false;
            transform.localPosition -= clickedPosition;
            widget.alpha = initialAlpha;
        }
    }

    void OnButtonEnabled()
    {
        if (disabled)
        {
            disabled = false;
            transform.localPosition -= disabledPosition;
            widget.alpha = initialAlpha;
        }
    }

    void OnButtonDisabled()
    {
        if (!disabled)
        {
            disabled = true;
            transform.localPosition += disabledPosition;
            widget.alpha = disabledAlpha;
        }
    }
}
