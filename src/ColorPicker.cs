/*
 * Lets a scroll list of colour swatches set one of four shield colours. When the list centres on a
 * swatch, that swatch's colour goes to the button sprite and to the matching field on the shield
 * being customised, and the shield then refreshes. isReady gates this, so centring is ignored
 * until the owning popup arms the picker.
 */
using UnityEngine;

public class ColorPicker : MonoBehaviour
{
    public enum ColorPosition
    {
        TopColor1,
        TopColor2,
        BotColor1,
        BotColor2
    }
    public ColorPosition colorPosition = ColorPosition.TopColor1;
    public Color color;
    public UISprite colorButtonSprite;
    public bool isReady = false;

    public void Start()
    {
        GetComponentInChildren<UICenterOnChild>().onCenter = doOnCenter;
    }

    void OnDisable()
    {
        // Cleared on disable, so after being shown again the picker ignores centring until its
        // owner sets isReady again.
        isReady = false;
    }

    public void SetColor(Color newColor)
    {
        color = newColor;
        colorButtonSprite.color = newColor;
        switch (colorPosition)
        {
            case ColorPosition.TopColor1:
                CustomizeShieldScreen.instance.customizeShield.TopColor1 = newColor;
                break;
            case ColorPosition.TopColor2:
                CustomizeShieldScreen.instance.customizeShield.TopColor2 = newColor;
                break;
            case ColorPosition.BotColor1:
                CustomizeShieldScreen.instance.customizeShield.BotColor1 = newColor;
                break;
            case ColorPosition.BotColor2:
                CustomizeShieldScreen.instance.customizeShield.BotColor2 = newColor;
                break;
        }
        // Runs after the field is stored, so the shield redraws with the new colour.
        CustomizeShieldScreen.instance.customizeShield.UpdateColors();
    }

	public void doOnCenter(GameObject go)
    {
        if (isReady)
        {
            // Takes the swatch's sprite tint as the new colour; the centred object must carry a
            // UISprite.
            SetColor(go.GetComponent<UISprite>().color);
        }
    }
}
