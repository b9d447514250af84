/*
 * Accepting cookie consent saves all game stats and then shows the main menu. Details opens the
 * privacy policy page in a browser.
 */
using UnityEngine;

public class CookiesConsentDialogController : MonoBehaviour
{

    public void Accept ()
    {
        Controller.c.GetGameStats ().SaveAll ();
        UIController.uic.ShowMainMenu ();
    }

    public void Details ()
    {
        Application.OpenURL ("http://www.dravodex.com/legal/dravodex_privacy_policy.xhtml");
    }
}
