/*
 * Clicking this sprite sends its color to the linked ColorPicker.
 */
using UnityEngine;

public class ColorButton : MonoBehaviour {

	public GameObject ColorPickerButton;

	private void OnClick(){
		ColorPickerButton.GetComponent<ColorPicker>().SetColor(GetComponent<UISprite>().color);
	}
}
