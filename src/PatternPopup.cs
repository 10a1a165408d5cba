/*
 * Runs a popup that switches between a pattern list and two colour lists for one half of the
 * shield, chosen by isTop. Each time it is re-enabled after Start, it shows the pattern list,
 * centres it on the current pattern and tints the two colour buttons with the current colours. The
 * colour buttons act as toggles. Opening a list centres it on the swatch that matches the current
 * colour and only then arms that list's ColorPicker. Pressing the button of the list already open
 * returns to the patterns.
 */
using UnityEngine;

public class PatternPopup : MonoBehaviour
{
    public GameObject patternsScrollView;
    public GameObject colorPicker1ScrollView;
    public GameObject colorPicker2ScrollView;
    public GameObject colorPicker1Button;
    public GameObject colorPicker2Button;

    public bool isTop = false;

    /// <summary>
    /// Stays false until Start, so the OnEnable that runs before Start builds no grids; Start then
    /// hides the popup until something activates it.
    /// </summary>
    private bool _isInited = false;
    void OnEnable()
    {
        if (_isInited)
        {
            ShowPatternPicker();
        }
    }

	void Start ()
    {
        _isInited = true;
        gameObject.SetActive(false);
	}

    public void ShowPatternPicker()
    {
        // Exactly one of the three lists is active after each switch.
        patternsScrollView.SetActive(true);
        colorPicker1ScrollView.SetActive(false);
        colorPicker2ScrollView.SetActive(false);


        PrepareShieldPatternsGrid();
    }

    public void ShowColorPicker1()
    {
        // If this list is already showing, the press goes back to the pattern list instead.
        if (!colorPicker1ScrollView.activeInHierarchy)
        {
            patternsScrollView.SetActive(false);
            colorPicker1ScrollView.SetActive(true);
            colorPicker2ScrollView.SetActive(false);

            if (isTop)
            {
                // The scroll view's first child is used as the grid holding the swatches.
                PrepareShieldColorsGrid(colorPicker1ScrollView.transform.GetChild(0).gameObject, CustomizeShieldScreen.instance.customizeShield.TopColor1);
            }
            else
            {
                PrepareShieldColorsGrid(colorPicker1ScrollView.transform.GetChild(0).gameObject, CustomizeShieldScreen.instance.customizeShield.BotColor1);
            }
            // Set only after the grid is centred on the current colour; ColorPicker ignores
            // centring until this flag is true.
            colorPicker1ScrollView.transform.GetComponent<ColorPicker>().isReady=true;
        }
        else
        {
            ShowPatternPicker();
        }
    }

    public void ShowColorPicker2()
    {
        if (!colorPicker2ScrollView.activeInHierarchy)
        {
            patternsScrollView.SetActive(false);
            colorPicker1ScrollView.SetActive(false);
            colorPicker2ScrollView.SetActive(true);

            if (isTop)
            {
                PrepareShieldColorsGrid(colorPicker2ScrollView.transform.GetChild(0).gameObject, CustomizeShieldScreen.instance.customizeShield.TopColor2);
            }
            else
            {
                PrepareShieldColorsGrid(colorPicker2ScrollView.transform.GetChild(0).gameObject, CustomizeShieldScreen.instance.customizeShield.BotColor2);
            }
            colorPicker2ScrollView.transform.GetComponent<ColorPicker>().isReady = true;
        }
        else
        {
            ShowPatternPicker();
        }
    }

    private void PrepareShieldPatternsGrid()
    {
        if (isTop)
        {
            // The current pattern is identified by the name of the texture in the material's
            // _Shield_Pattern slot.
            CustomizeShieldScreen.instance.PrepareShieldElementsGrid(patternsScrollView.transform.GetChild(0).gameObject, CustomizeShieldScreen.instance.customizeShield.TopPattern.material.GetTexture("_Shield_Pattern").name);
            // Each button's first child sprite shows the colour it edits.
            colorPicker1Button.transform.GetChild(0).GetComponent<UISprite>().color = CustomizeShieldScreen.instance.customizeShield.TopColor1;
            colorPicker2Button.transform.GetChild(0).GetComponent<UISprite>().color = CustomizeShieldScreen.instance.customizeShield.TopColor2;
        }
        else
        {
            CustomizeShieldScreen.instance.PrepareShieldElementsGrid(patternsScrollView.transform.GetChild(0).gameObject, CustomizeShieldScreen.instance.customizeShield.BotPattern.material.GetTexture("_Shield_Pattern").name);
            colorPicker1Button.transform.GetChild(0).GetComponent<UISprite>().color = CustomizeShieldScreen.instance.customizeShield.BotColor1;
            colorPicker2Button.transform.GetChild(0).GetComponent<UISprite>().color = CustomizeShieldScreen.instance.customizeShield.BotColor2;
        }        
    }

    /// <summary>
    /// Centres the grid on the first child whose sprite matches myColor in red, green and blue.
    /// Alpha is ignored, the loop stops at the first match, and nothing is centred when no child
    /// matches.
    /// </summary>
    private void PrepareShieldColorsGrid(GameObject grid, Color myColor)
    {
        bool found = false;
        GameObject button = null;
        for (int i = 0; i < grid.transform.childCount&&!found; i++)
        {
            button = grid.transform.GetChild(i).gameObject;
            // The channels are compared as Color32 bytes, so tiny float differences that round to
            // the same byte still count as a match.
            if (((Color32)button.GetComponent<UISprite>().color).r == ((Color32)myColor).r)
            {
                if (((Color32)button.GetComponent<UISprite>().color).g == ((Color32)myColor).g)
                {
                    if (((Color32)button.GetComponent<UISprite>().color).b == ((Color32)myColor).b)
                    {
                        found = true;
                        grid.GetComponent<UICenterOnChild>().CenterOn(button.transform);
                    }
                }
            }
        }
    }
}
