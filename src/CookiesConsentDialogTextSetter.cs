/*
 * Fills the cookie consent dialog's title, body, accept button and details button labels from the
 * shared Texts strings when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class CookiesConsentDialogTextSetter : MonoBehaviour {
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text privacyPolicyText;
    [SerializeField]
    private Text acceptButtonText;
    [SerializeField]
    private Text detailsButtonText;

    // Use this for initialization
    public void Start () {
        // Every label must be assigned in the inspector, and this runs once, so later changes to
        // Texts are not applied to the dialog.
        titleText.text = Texts.CookieConsentTitle;
        privacyPolicyText.text = Texts.CookieConsentText;
        acceptButtonText.text = Texts.CookieConsentAccept;
        detailsButtonText.text = Texts.CookieConsentInfo;
    }
}
