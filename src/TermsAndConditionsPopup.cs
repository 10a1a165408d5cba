/*
 * Shows a two-page terms popup. Each time it is enabled, it loads the text for both pages from
 * Resources in Spanish or English and resets to page 0. ChangeTermsPage flips between the two
 * pages.
 */
using UnityEngine;

public class TermsAndConditionsPopup : MonoBehaviour {

    public GameObject termsPage0;
    public GameObject termsPage1;
    public UILabel termsAndConditionsLabelPage0;
    public UILabel termsAndConditionsLabelPage1;
    public UIToggle toggle;
    public UIButton acceptButton;

    public int currentPage = 0;

    /// <summary>
    /// Base resource name. For example, "terms" in Spanish loads terms_es_page0 and terms_es_page1.
    /// </summary>
    public string termsFilename;

    string englishLang = "_en";
    string spanishLang = "_es";

	public void OnEnable()
	{
		// Only the exact language name Spanish picks the _es files; every other language falls
		// back to _en.
		if ( I2.Loc.LocalizationManager.CurrentLanguage == "Spanish" ){
			
			TextAsset condiciones_es_page0 = (TextAsset)Resources.Load(termsFilename + spanishLang + "_page0", typeof(TextAsset));
			TextAsset condiciones_es_page1 = (TextAsset)Resources.Load(termsFilename + spanishLang + "_page1", typeof(TextAsset));
			// Resources.Load returns null for a missing asset, so a missing page makes reading
			// .text throw here.
			termsAndConditionsLabelPage0.text = condiciones_es_page0.text;
			termsAndConditionsLabelPage1.text = condiciones_es_page1.text;
		}
		else {
			TextAsset condiciones_en_page0 = (TextAsset)Resources.Load(termsFilename + englishLang + "_page0", typeof(TextAsset));
			TextAsset condiciones_en_page1 = (TextAsset)Resources.Load(termsFilename + englishLang + "_page1", typeof(TextAsset));
			termsAndConditionsLabelPage0.text = condiciones_en_page0.text;
			termsAndConditionsLabelPage1.text = condiciones_en_page1.text;
		}
        
        // Reset on each enable, so reopening the popup always starts at page 0.
        currentPage = 0;
        termsPage0.SetActive(true);
        termsPage1.SetActive(false);
        
    }

    public void ChangeTermsPage()
    {
        // Any value other than 0 counts as page 1, so a press from there always returns to page 0.
        if (currentPage == 0)
        {
            currentPage = 1;
            termsPage0.SetActive(false);
            termsPage1.SetActive(true);
        }
        else
        {
            currentPage = 0;
            termsPage0.SetActive(true);
            termsPage1.SetActive(false);
        }
    }
}
