/*
 * Drives the bottom shape popup. Each re-enable after Start centres its list, the second child's
 * first child, on the current bottom base texture by name. Centring a swatch copies its texture
 * into the bottom material's _Shield_Base slot, and any child texture named with Outline goes to
 * the bottom outline.
 */
using UnityEngine;

public class ShapeBotPopUp : MonoBehaviour
{
    private bool _isInited = false;
	
    void OnEnable()
    {
        if (_isInited)
        {
            CustomizeShieldScreen.instance.PrepareShieldElementsGrid(transform.GetChild(1).gameObject.transform.GetChild(0).gameObject,
                                                                     CustomizeShieldScreen.instance.customizeShield.BotPattern.material.GetTexture("_Shield_Base").name);
        }
    }

    // Use this for initialization
    void Start()
    {
        GetComponentInChildren<UICenterOnChild>().onCenter = doOnCenter;
        _isInited = true;
        gameObject.SetActive(false);
    }
	
	public void doOnCenter(GameObject go)
    {
        Debug.Log("doOnCenter: "+go.GetComponent<UITexture>().mainTexture.name);

        CustomizeShieldScreen.instance.customizeShield.BotPattern.material.SetTexture("_Shield_Base", go.GetComponent<UITexture>().mainTexture);

        UITexture[] textures = go.GetComponentsInChildren<UITexture>();
        foreach (UITexture texture in textures)
        {
            // GetComponentsInChildren also returns go's own UITexture. With several matches, each
            // is applied in turn, so the last one found stays.
            if (texture.name.Contains("Outline"))
            {
                CustomizeShieldScreen.instance.customizeShield.BotOutline.material.mainTexture = texture.mainTexture;
            }
        }
    }
}
