/*
 * Drives the top shape popup. Once started, each re-enable centres the list under the second child
 * on the current top base texture by name. Centring a swatch copies its texture into the top
 * material's _Shield_Base slot, and an Outline-named child texture goes to the top outline.
 */
using UnityEngine;

public class ShapeTopPopUp : MonoBehaviour
{
    private bool _isInited = false;

    void OnEnable()
    {
        if (_isInited)
        {
            CustomizeShieldScreen.instance.PrepareShieldElementsGrid(transform.GetChild(1).gameObject.transform.GetChild(0).gameObject,
                                                                     CustomizeShieldScreen.instance.customizeShield.TopPattern.material.GetTexture("_Shield_Base").name);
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
        Debug.Log(go.GetComponent<UITexture>().mainTexture.name);

        CustomizeShieldScreen.instance.customizeShield.TopPattern.material.SetTexture("_Shield_Base", go.GetComponent<UITexture>().mainTexture);

        UITexture[] textures = go.GetComponentsInChildren<UITexture>();
        foreach (UITexture texture in textures)
        {
            // Matches by substring on object names, including go itself. When several match, the
            // last one processed ends up on the outline.
            if (texture.name.Contains("Outline"))
            {
                CustomizeShieldScreen.instance.customizeShield.TopOutline.material.mainTexture = texture.mainTexture;
            }
        }
    }
}
