/*
 * Drives the top symbol popup. Each re-enable after Start centres its list on the top symbol's
 * current texture, and centring a swatch puts that swatch's texture on the top symbol.
 */
using UnityEngine;

public class SymbolTopPopUp : MonoBehaviour
{
    private bool _isInited = false;

    void OnEnable()
    {
        if (_isInited)
        {
            CustomizeShieldScreen.instance.PrepareShieldElementsGrid(transform.GetChild(1).gameObject.transform.GetChild(0).gameObject,
                                                                     CustomizeShieldScreen.instance.customizeShield.TopSymbol.material.mainTexture.name);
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
        // Writes the _MainTex slot by name, the slot Material.mainTexture reads by default, so
        // OnEnable can find this choice next time.
        CustomizeShieldScreen.instance.customizeShield.TopSymbol.material.SetTexture("_MainTex", go.GetComponent<UITexture>().mainTexture);
    }
}
