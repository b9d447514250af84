/*
 * Fills the not-enough-gems dialog's title, message, close button and open-store button labels
 * from Texts once, when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughGemsTextSetter : MonoBehaviour {
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text infoText;
    [SerializeField]
    private Text openShopButtonText;
    [SerializeField]
    private Text exitButtonText;

    // Use this for initialization
    public void Start()
    {
        titleText.text = Texts.NotEnoughGemsTitle;
        infoText.text = Texts.NotEnoughGemsText;
        // The close button uses the same Close string as the other dialogs.
        exitButtonText.text = Texts.Close;
        openShopButtonText.text = Texts.OpenStore;
    }
}
