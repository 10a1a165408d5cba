// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenRotation, TweenAlpha, TweenColor): they jump to their end and call onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>
	/// Unlike NGUI, which animates over the given duration and calls onFinished when the tween
	/// ends, this stub sets the end value and runs onFinished at once, so every Begin here ignores
	/// its duration.
	/// </summary>
	void Play(bool forward)
	{
		Apply(forward);
		EventDelegate.Execute(onFinished);
	}

	// Sets the end value (forward) or the start value (reverse).
	protected abstract void Apply(bool forward);

	protected static T Begin<T>(GameObject go) where T : UITweener
	{
		T tw = go.GetComponent<T>();
		return tw != null ? tw : go.AddComponent<T>();
	}

	protected UIWidget widget { get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w : GetComponentInChildren<UIWidget>(true); } }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	public bool worldSpace;

	protected override void Apply(bool forward)
	{
		if (worldSpace) transform.position = forward ? to : from;
		else transform.localPosition = forward ? to : from;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin(go, duration, pos, false); }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition tw = Begin<TweenPosition>(go);
		tw.worldSpace = worldSpace;
		tw.from = worldSpace ? go.transform.position : go.transform.localPosition;
		tw.to = pos;
		tw.PlayForward();
		return tw;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;

	protected override void Apply(bool forward) { transform.localScale = forward ? to : from; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tw = Begin<TweenScale>(go);
		tw.from = go.transform.localScale;
		tw.to = scale;
		tw.PlayForward();
		return tw;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from, to;

	protected override void Apply(bool forward) { transform.localRotation = Quaternion.Euler(forward ? to : from); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation tw = Begin<TweenRotation>(go);
		tw.from = go.transform.localEulerAngles;
		tw.to = rot.eulerAngles;
		tw.PlayForward();
		return tw;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	protected override void Apply(bool forward) { UIWidget w = widget; if (w != null) w.alpha = forward ? to : from; }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tw = Begin<TweenAlpha>(go);
		UIWidget w = tw.widget;
		tw.from = w != null ? w.alpha : 1f;
		tw.to = alpha;
		tw.PlayForward();
		return tw;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	protected override void Apply(bool forward) { UIWidget w = widget; if (w != null) w.color = forward ? to : from; }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tw = Begin<TweenColor>(go);
		UIWidget w = tw.widget;
		tw.from = w != null ? w.color : Color.white;
		tw.to = color;
		tw.PlayForward();
		return tw;
	}
}
