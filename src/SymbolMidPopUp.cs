/*
 * Drives the middle symbol popup. Once started, each re-enable centres the list under the second
 * child on the current middle symbol texture by name. Centring a swatch makes its texture the
 * middle symbol's main texture.
 */
using UnityEngine;

public class SymbolMidPopUp : MonoBehaviour
{
    private bool _isInited = false;

    void OnEnable()
    {
        if (_isInited)
        {
            CustomizeShieldScreen.instance.PrepareShieldElementsGrid(transform.GetChild(1).gameObject.transform.GetChild(0).gameObject,
                                                                     CustomizeShieldScreen.instance.customizeShield.MidSymbol.material.mainTexture.name);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Start hides the popup after wiring the callback, so later activations trigger the
        // OnEnable lookup.
        GetComponentInChildren<UICenterOnChild>().onCenter = doOnCenter;
        _isInited = true;
        gameObject.SetActive(false);
    }

    public void doOnCenter(GameObject go)
    {
        Debug.Log(go.GetComponent<UITexture>().mainTexture.name);
        CustomizeShieldScreen.instance.customizeShield.MidSymbol.material.mainTexture = go.GetComponent<UITexture>().mainTexture;
    }
}
