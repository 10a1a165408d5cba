/*
 * Gates the Facebook sign-up on the terms toggle. It shows a localized message if the toggle is
 * unchecked, otherwise moves to manager creation.
 */
using UnityEngine;
using SimpleJSON;
using Facebook.MiniJSON;
using Facebook;
using Parse;
using com.ootii.Messages;
using I2.Loc;

public class RegisterFacebookUserPopup : MonoBehaviour
{
    public UILabel labelFeedback;
    public UIToggle termsToggle;
    public CustomPopUp termsAndConditionsPopup;
    public CustomPopUp managerCreationPopup;

    private void OnEnable()
    {
        // Hidden on every enable so a message from an earlier attempt does not linger.
        labelFeedback.gameObject.SetActive(false);
    }

    public void GoToTermsPopup()
    {
        MenuManager.instance.MoveToPanel(termsAndConditionsPopup);
    }

    public void AcceptTerms()
    {
        if (CheckIfCanSignup())
        {
            MenuManager.instance.MoveToPanel(managerCreationPopup);
        }
    }

    private bool CheckIfCanSignup()
    {
        // Only the terms toggle is checked here; no other input exists on this popup.
        if (!termsToggle.value)
        {
            labelFeedback.text = ScriptLocalization.Get("No has aceptado las condiciones legales");
            labelFeedback.gameObject.SetActive(true);
            return false;
        }

        return true;
    }
}
