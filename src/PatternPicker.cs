/*
 * Applies the centred pattern swatch to the shield being customised. The scroll list's centring
 * callback copies the swatch's texture into the _Shield_Pattern slot of the top or bottom pattern
 * material, as chosen by patternPosition.
 */
using UnityEngine;

public class PatternPicker : MonoBehaviour
{
    public enum PatternPosition
    {
        Top,
        Bottom
    }
    private void Start()
    {
        // Assigning the delegate replaces any handler already set on the first UICenterOnChild
        // found.
        GetComponentInChildren<UICenterOnChild>().onCenter = doOnCenter;
    }
    public PatternPosition patternPosition=PatternPosition.Top;
	public void doOnCenter(GameObject go)
    {
        switch (patternPosition)
        {
            case PatternPosition.Top:
                CustomizeShieldScreen.instance.customizeShield.TopPattern.material.SetTexture("_Shield_Pattern", go.GetComponent<UITexture>().mainTexture);
                break;
            case PatternPosition.Bottom:
                CustomizeShieldScreen.instance.customizeShield.BotPattern.material.SetTexture("_Shield_Pattern", go.GetComponent<UITexture>().mainTexture);
                break;
            default:
                break;
        }
    }
}
