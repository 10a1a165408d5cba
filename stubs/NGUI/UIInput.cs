// Stand-in for NGUI's UIInput and UIToggle: they hold the text or the tick; typed characters pass onValidate; the input's label shows its value.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public OnValidate onValidate;
	public UILabel label;
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			if (label != null) label.text = value;
			EventDelegate.Execute(onChange);
		}
	}

	// Typing: each character goes through onValidate (a returned 0 drops it) and is added as its own edit.
	public void Insert(string text)
	{
		foreach (char typed in text)
		{
			char c = onValidate != null ? onValidate(mValue, mValue.Length, typed) : typed;
			if (c != 0) value = mValue + c;
		}
	}

	public void Submit() { }
}

public class UIToggle : MonoBehaviour
{
	public bool value;

	// A tap flips the tick.
	void OnClick() { value = !value; }
}
